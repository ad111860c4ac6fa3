/*
 * Marks a model property read-only when its name is ID, or the model type's name followed by ID,
 * compared without regard to case. Any other property gets the base rule's answer.
 */
namespace Allavik.Pattern.Mvvm {
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;

	/// <summary>
	/// Provides rule for a ID property.
	/// </summary>
	public class IdPropertyBindingRule : ModelPropertyBindingRule {
		private delegate bool Match(Type modelType, Type propertyType, string propertyName);

		/// <inheritdoc />
		public override bool? AsReadOnly(PropertyDescriptor prop) {
			if (prop == null) {
				throw Error.ArgumentNull("prop");
			}
			var modelType = prop.ComponentType;
			var valueType = prop.PropertyType;

			foreach (Match m in new Match[] { Id, TypeId }) {
				if (m(modelType, valueType, prop.Name)) {
					return true;
				}
			}
			return base.AsReadOnly(prop);
		}

		private static bool Id(Type modelType, Type propertyType, string propertyName) {
			return StringComparer.OrdinalIgnoreCase.Equals("ID", propertyName);
		}

		private static bool TypeId(Type modelType, Type propertyType, string propertyName) {
			// For a model type named Order, both OrderID and orderId match; only the simple type
			// name is used, not its namespace.
			return StringComparer.OrdinalIgnoreCase.Equals(modelType.Name + "ID", propertyName);
		}
	}
}

using System.ComponentModel;

namespace Allavik.Pattern.Mvvm {
	/// <summary>
	/// Provides a way to control properties binding.
	/// </summary>
	/// <remarks>
	/// <para>
	/// A <see cref="ModelPropertyBindingRule"/> is used to control how the properties of a model object should be bound.
	/// It can be binded multiple rules using <see cref="ModelPropertyBindingRuleSet"/>.
	/// </para>
	/// </remarks>
	public abstract class ModelPropertyBindingRule  {

		/// <summary>
		/// Initializes a new instance of the <see cref="ModelPropertyBindingRule"/> class.
		/// </summary>
		protected ModelPropertyBindingRule() {

		}

		/// <summary>
		/// Gets a property binding whether to apply read-only property <see cref="PropertyDescriptor.IsReadOnly"/>.
		/// </summary>
		/// <param name="prop">The property descriptor.</param>
		/// <returns>If it can be handled to true or false, otherwise returns null.</returns>
		public virtual bool? AsReadOnly(PropertyDescriptor prop) {
			// Returning null means this rule has no opinion, leaving the decision to other rules.
			if (prop == null) {
				throw Error.ArgumentNull("prop");
			}
			return null;
		}

		/// <summary>
		/// Gets a property binding whether model property is shared.
		/// </summary>
		/// <param name="prop">The property descriptor.</param>
		/// <returns>If it can be handled to true or false, otherwise returns null.</returns>
		public virtual bool? IsModelShared(PropertyDescriptor prop) {
			if (prop == null) {
				throw Error.ArgumentNull("prop");
			}
			return null;
		}


	}
}

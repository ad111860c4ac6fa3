using System;

namespace Allavik.Pattern.Mvvm {
	/// <summary>
	/// This class cannot be inherited.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
	public sealed class PropertyDependsOnAttribute : Attribute {

		/// <summary>
		/// Initializes a new instance of the <see cref="PropertyDependsOnAttribute"/> class.
		/// </summary>
		/// <param name="dependsOn">The property name that specified property depends on.</param>
		public PropertyDependsOnAttribute(params string[] dependsOn) {
			// Null elements are rejected here so later lookups by name never meet a null entry.
			if (dependsOn == null) {
				throw Error.ArgumentNull("dependsOn");
			}
			foreach (string item in dependsOn) {
				if (item == null) {
					throw Error.ArgumentElementNull("dependsOn");
				}
			}
			DependsOn = dependsOn;
		}
		internal string[] DependsOn { get; private set; }
	}
}

namespace Allavik.Pattern.Mvvm.DragDrop.Utilities
{
	using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// Type related utlities.
    /// </summary>
    public class TypeUtilities
    {
        #region Object Conversion

        /// <summary>
        /// Creates a dynamically typed List based on the actual types.
        /// Creates the most explicit type that every element of the original list can be assigned to.
        /// Used to dynamically set the type when dragging/dropping multiple items, especially when
        /// executing a mixed selection of items.
        /// </summary>
        /// <param name="source">
        /// The original source collection.
        /// </param>
        /// <returns>
        /// An IEnumberable of the original collection, but a dynamically typed list.
        /// </returns>
        public static IEnumerable CreateDynamicallyTypedList(IEnumerable source)
        {
            // Find the most explicit type that all original items can be
            // assigned to from the original source.
            Type commonBaseClass = GetCommonBaseClass(source);

            // Create a new collection of the most explicit type.
            Type dynamicType = typeof(List<>).MakeGenericType(new Type[] { commonBaseClass });
            // List<T>.Add is called by reflection because T is known only at run time. Every item
            // is assignable to T by how T was chosen.
            MethodInfo addMethod = dynamicType.GetMethod("Add");
            object dynamicList =
                dynamicType.GetConstructor(Type.EmptyTypes).Invoke(null);

            // Add each item from the original list into the new list.
            foreach (object o in source)
            {
                addMethod.Invoke(dynamicList, new object[] { o });
            }

            // The result is a new list; the source is not changed.
            return dynamicList as IEnumerable;
        }

        /// <summary>
        /// Returns the most explicit common base of all items in an IEnumerable.
        /// </summary>
        /// <param name="e">
        /// The sequence to find the common base type.
        /// </param>
        /// <returns>
        /// The most explicit type that every item in the sequence can be assigned to. May be
        /// interfaces.
        /// </returns>
        public static Type GetCommonBaseClass(IEnumerable e)
        {
            // Convert the original source to a type array for easier processing.
            Type[] types = e.Cast<object>().Select(o => o.GetType()).ToArray();
            // Items must not be null, since each one is asked for its runtime type.
            return GetCommonBaseClass(types);
        }

        /// <summary>
        /// Returns the most explicit common base of all classes in a type array.
        /// </summary>
        /// <param name="types">
        /// The type array to find the common base of.
        /// </param>
        /// <returns>
        /// The most explicit type that every item in the array can be assigned to.
        /// </returns>
        public static Type GetCommonBaseClass(Type[] types)
        {
            if (types.Length == 0)
            {
                // An empty sequence yields object.
                return typeof(object);
            }

            Type ret = types[0];

            // Types fold pairwise into one result. For example, Button then CheckBox climbs from
            // Button to ButtonBase, which CheckBox derives from.
            for (int i = 1; i < types.Length; ++i)
            {
                // If the next type is a base of the current result, it becomes the result.
                if (types[i].IsAssignableFrom(ret))
                {
                    ret = types[i];
                }
                else
                {
                    // This type is not derived from ret, so crawl the graph of types
                    // to see if this type is an interface of ret's base types.
                    while (!ret.IsAssignableFrom(types[i]))
                    {
                        // For runtime types of objects, this climb ends at object at the latest,
                        // since object is assignable from every type.
                        ret = ret.BaseType;
                    }
                }
            }

            return ret;
        }
        #endregion
    }
}

/*
 * Sorts ContentItemModel items by the property named in a SortDescription. The property is found
 * by reflection, first on the item and then on each model from its Models(). Values that are
 * missing or turn into empty text always sort after non-empty ones in either direction. Non-empty
 * values are compared as values when both have the same IComparable type, and as text otherwise.
 */
using System;
using System.Collections;
using System.ComponentModel;
using Allavik.Pattern.Mvvm;

namespace Allavik.ELibrary.ViewModels.Bookshelf
{
    /// <summary>
    /// 값이 누락 된 컨텐츠는 항상 마지막으로 정렬 되도록 처리합니다.
    /// </summary>
    public class EmptyIsLastSortComparer : IComparer
    {
        private SortDescription _Desc;

        public EmptyIsLastSortComparer(SortDescription desc)
        {
            _Desc = desc;
        }

        #region IComparer 멤버

        /// <summary>
        /// 정렬 조건을 비교합니다. 
        /// 실제 Value 에서 데이터를 가져와 정렬에 필요한 데이터인지 검사합니다.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public int Compare(object x, object y)
        {
            ContentItemModel val1 = x as ContentItemModel;
            ContentItemModel val2 = y as ContentItemModel;

            object objectX = GetModelPropertyValue(val1, _Desc.PropertyName);
            object objectY = GetModelPropertyValue(val2, _Desc.PropertyName);
            string valueX = objectX.ToString();
            string valueY = objectY.ToString();

            // This runs before the direction is applied, so empties stay last when sorting
            // descending too. Example: X empty and Y "B" gives 1, which puts X after Y. Two
            // empties give 0.
            if (string.IsNullOrEmpty(valueX)) return string.IsNullOrEmpty(valueY) ? 0 : 1;
            if (string.IsNullOrEmpty(valueY)) return -1;


            // Values of one comparable type (dates, numbers) are compared as values, others as text.
            int result = objectX.GetType() == objectY.GetType() && objectX is IComparable ? ((IComparable)objectX).CompareTo(objectY) : valueX.CompareTo(valueY);
            // Only comparisons between two non-empty values are negated for descending order.
            if (_Desc.Direction == ListSortDirection.Ascending)
                return result;
            else
                return -result;
        }

        /// <summary>
        /// The first non-null value wins, taken from the item itself and then from its sub-models
        /// in order. When none has it, string.Empty is returned and sorts last. With an empty name,
        /// every item gives string.Empty and all compare equal.
        /// </summary>
        public object GetModelPropertyValue(ContentItemModel model,string name)
        {
            object val = GetPropertyValue(model, name);
            if (val != null)
                return val;

            foreach(var item in model.Models())
            {
                val = GetPropertyValue(item, name);
                if (val != null)
                    return val;
            }

            return string.Empty;

        }

        /// <summary>
        /// An empty name or a missing public property gives null, which lets the caller go on to
        /// the next model.
        /// </summary>
        public object GetPropertyValue(object obj,string name)
        {
            if (string.IsNullOrEmpty(name)) return null;

            var info = obj.GetType().GetProperty(name);
            if (info != null)
                return info.GetValue(obj, null);

            return null;
        }

        #endregion
    }
}

/*
 * Wraps a sort description (a property name plus a direction) as a bindable view model with an
 * optional display label. Every constructor ends in the first one, which rejects a null name
 * before binding the model. The expression-based constructors turn a lambda into its property name
 * first, and an omitted direction defaults to ascending.
 */
namespace Allavik.ELibrary.ViewModels.Bookshelf
{
    using System;
    using System.ComponentModel;
    using System.Linq.Expressions;
    using Allavik.Pattern.Mvvm;

    public class SortDescriptionViewModel : ViewModel
    {
        public SortDescriptionViewModel(string propertyName, ListSortDirection direction)
        {
            if (propertyName == null)
            {
                throw Error.ArgumentNull("propertyName");
            }

            this.Bind(new SortDescription(propertyName, direction));
        }

        public SortDescriptionViewModel(string propertyName)
            : this(propertyName, ListSortDirection.Ascending)
        {
        }

        public SortDescriptionViewModel(Expression<Func<object>> propertyNameResolver, ListSortDirection direction)
            : this(PropertyName.Of(propertyNameResolver), direction)
        {
        }

        public SortDescriptionViewModel(Expression<Func<object>> propertyNameResolver)
            : this(PropertyName.Of(propertyNameResolver), ListSortDirection.Ascending)
        {
        }

        string label;

        public string Label
        {
            get { return label; }
            set
            {
                // An equal value returns early, so no change notification fires.
                if (label == value)
                {
                    return;
                }

                label = value;
                OnPropertyChanged(() => Label);
            }
        }

        /// <summary>
        /// Falls back to the bound model's property name when no label is set; a sort on "Title"
        /// with no label shows "Title".
        /// </summary>
        public override string ToString()
        {
            return
                Label ??
                this.Model<SortDescription>().PropertyName;
        }
    }
}

// Stand-in for gong-wpf-dragdrop's DragInfo: what is being dragged, taken from the drag source under the mouse.
namespace Allavik.Pattern.Mvvm.DragDrop
{
    using System.Collections;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;

    /// <summary>
    /// Holds the context of a drag started on a drag source.
    /// </summary>
    public class DragInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DragInfo"/> class from the mouse press on
        /// the drag source.
        /// </summary>
        /// <param name="sender">The element marked as drag source.</param>
        /// <param name="e">The mouse press that may start the drag.</param>
        public DragInfo(object sender, MouseButtonEventArgs e)
        {
            this.VisualSource = (UIElement)sender;
            this.DragStartPosition = e.GetPosition(this.VisualSource);
            this.SourceItems = Enumerable.Empty<object>();

            var itemsControl = sender as ItemsControl;
            if (itemsControl != null)
            {
                var container = ItemsControl.ContainerFromElement(itemsControl, e.OriginalSource as DependencyObject) as FrameworkElement;
                if (container != null)
                {
                    this.SourceItem = itemsControl.ItemContainerGenerator.ItemFromContainer(container);

                    // Several selected items are dragged together when the pressed item is one of them.
                    var listBox = itemsControl as ListBox;
                    var multiSelector = itemsControl as MultiSelector;
                    IList selectedItems = (listBox != null) ? listBox.SelectedItems : (multiSelector != null) ? multiSelector.SelectedItems : null;
                    if (selectedItems != null && selectedItems.Count > 1 && selectedItems.Contains(this.SourceItem))
                    {
                        this.SourceItems = selectedItems.Cast<object>().ToList();
                    }
                    else
                    {
                        this.SourceItems = new[] { this.SourceItem };
                    }
                }
            }
            else
            {
                var element = sender as FrameworkElement;
                if (element != null && element.DataContext != null)
                {
                    this.SourceItem = element.DataContext;
                    this.SourceItems = new[] { this.SourceItem };
                }
            }
        }

        /// <summary>
        /// Gets or sets the data to drag; the drag handler sets it.
        /// </summary>
        public object Data { get; set; }

        /// <summary>
        /// Gets or sets the allowed effects of the drag; the drag handler sets them.
        /// </summary>
        public DragDropEffects Effects { get; set; }

        /// <summary>
        /// Gets the items to drag.
        /// </summary>
        public IEnumerable SourceItems { get; private set; }

        /// <summary>
        /// Gets the item under the mouse when the drag started, or null.
        /// </summary>
        public object SourceItem { get; private set; }

        /// <summary>
        /// Gets the element marked as drag source.
        /// </summary>
        public UIElement VisualSource { get; private set; }

        /// <summary>
        /// Gets the mouse position relative to <see cref="VisualSource"/> when the drag started.
        /// </summary>
        public Point DragStartPosition { get; private set; }
    }
}

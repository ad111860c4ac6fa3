// Stand-in for gong-wpf-dragdrop's DropInfo: where and what is being dropped on a drop target.
namespace Allavik.Pattern.Mvvm.DragDrop
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// Holds the context of a drag over, or a drop on, a drop target.
    /// </summary>
    public class DropInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DropInfo"/> class.
        /// </summary>
        /// <param name="sender">The element marked as drop target.</param>
        /// <param name="e">The drag event.</param>
        /// <param name="format">The data format under which a drag source of this application stores its data.</param>
        public DropInfo(object sender, DragEventArgs e, string format)
        {
            this.Data = e.Data.GetDataPresent(format) ? e.Data.GetData(format) : e.Data;
            this.VisualTarget = (UIElement)sender;
            this.VisualTargetOrientation = Orientation.Vertical;

            var itemsControl = sender as ItemsControl;
            if (itemsControl == null)
            {
                return;
            }

            this.InsertIndex = itemsControl.Items.Count;

            var position = e.GetPosition(itemsControl);
            var hit = itemsControl.InputHitTest(position) as DependencyObject;
            var container = (hit != null) ? ItemsControl.ContainerFromElement(itemsControl, hit) as FrameworkElement : null;
            if (container == null)
            {
                return;
            }

            this.VisualTargetItem = container;

            var panel = VisualTreeHelper.GetParent(container);
            if (panel is StackPanel)
            {
                this.VisualTargetOrientation = ((StackPanel)panel).Orientation;
            }
            else if (panel is VirtualizingStackPanel)
            {
                this.VisualTargetOrientation = ((VirtualizingStackPanel)panel).Orientation;
            }
            else if (panel is WrapPanel)
            {
                this.VisualTargetOrientation = ((WrapPanel)panel).Orientation;
            }

            // The drop goes before the item, or after it when the mouse is past the item's middle.
            var index = itemsControl.ItemContainerGenerator.IndexFromContainer(container);
            var itemPosition = e.GetPosition(container);
            var pastMiddle = (this.VisualTargetOrientation == Orientation.Vertical)
                ? itemPosition.Y > container.ActualHeight / 2
                : itemPosition.X > container.ActualWidth / 2;
            this.InsertIndex = pastMiddle ? index + 1 : index;
        }

        /// <summary>
        /// Gets the dragged data.
        /// </summary>
        public object Data { get; private set; }

        /// <summary>
        /// Gets or sets the effects of the drop; the drop handler sets them in DragOver.
        /// </summary>
        public DragDropEffects Effects { get; set; }

        /// <summary>
        /// Gets or sets the type of the <see cref="DropTargetAdorner"/> to show; the drop handler sets it in DragOver.
        /// </summary>
        public Type DropTargetAdorner { get; set; }

        /// <summary>
        /// Gets the element marked as drop target.
        /// </summary>
        public UIElement VisualTarget { get; private set; }

        /// <summary>
        /// Gets the item container under the mouse, or null.
        /// </summary>
        public UIElement VisualTargetItem { get; private set; }

        /// <summary>
        /// Gets the orientation of the panel that holds the target's items.
        /// </summary>
        public Orientation VisualTargetOrientation { get; private set; }

        /// <summary>
        /// Gets the index in the target's items at which the data would be inserted.
        /// </summary>
        public int InsertIndex { get; private set; }
    }
}

/*
 * Draws a thin gray rounded outline around the drop info's visual target item while dragging over
 * an adorned element.
 */
namespace Allavik.Pattern.Mvvm.DragDrop
{
    using System.Windows;
    using System.Windows.Media;

    public class DropTargetHighlightAdorner : DropTargetAdorner
    {

        public DropTargetHighlightAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // With no target item, nothing is drawn.
            if (this.DropInfo.VisualTargetItem == null)
            {
                return;
            }

            // The rectangle's origin is the item's top-left translated into the adorned element's
            // coordinates, and its size comes from the bounds of the item's visual descendants.
            var adornedElementRect = new Rect(
                this.DropInfo.VisualTargetItem.TranslatePoint(new Point(), this.AdornedElement),
                VisualTreeHelper.GetDescendantBounds(this.DropInfo.VisualTargetItem).Size);

            var brush = Brushes.Gray;
            const double thickness = 2;

            drawingContext.DrawRoundedRectangle(
                null,
                new Pen(brush, thickness),
                adornedElementRect,
                2,
                2);
        }
    }
}

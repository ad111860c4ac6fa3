// Stand-in for gong-wpf-dragdrop's DropTargetAdorner: base of the adorners that mark a drop target.
namespace Allavik.Pattern.Mvvm.DragDrop
{
    using System.Windows;
    using System.Windows.Documents;

    /// <summary>
    /// Base of the adorners drawn over a drop target while something is dragged over it.
    /// </summary>
    public abstract class DropTargetAdorner : Adorner
    {
        private AdornerLayer adornerLayer;

        /// <summary>
        /// Initializes a new instance of the <see cref="DropTargetAdorner"/> class and adds it to
        /// the adorner layer of the element.
        /// </summary>
        /// <param name="adornedElement">The drop target to adorn.</param>
        protected DropTargetAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            this.IsHitTestVisible = false;
            this.AllowDrop = false;
            this.SnapsToDevicePixels = true;
            this.adornerLayer = AdornerLayer.GetAdornerLayer(adornedElement);
            if (this.adornerLayer != null)
            {
                this.adornerLayer.Add(this);
            }
        }

        /// <summary>
        /// Gets or sets the drop context to draw.
        /// </summary>
        public DropInfo DropInfo { get; set; }

        /// <summary>
        /// Removes the adorner from its adorner layer.
        /// </summary>
        public void Detach()
        {
            if (this.adornerLayer != null)
            {
                this.adornerLayer.Remove(this);
            }
        }
    }
}

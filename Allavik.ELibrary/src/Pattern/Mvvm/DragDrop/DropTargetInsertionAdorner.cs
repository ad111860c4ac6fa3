namespace Allavik.Pattern.Mvvm.DragDrop
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// Adorner that renders the insert location when an item is dropped.
    /// </summary>
    public class DropTargetInsertionAdorner : DropTargetAdorner
	{
		/// <summary>
		/// Used to render the location where the item would be dropped.
		/// </summary>
		private static Pen m_Pen;
		/// <summary>
		/// Used to render the end points of the insert location.
		/// </summary>
		private static PathGeometry m_Triangle;

        /// <summary>
        /// Constructs an instance of DropTargetInsertionAdorner.
        /// </summary>
        /// <param name="adornedElement">The element that this adorner will adorn.</param>
        public DropTargetInsertionAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
        }

        /// <summary>
        /// Does the actual rendering of the drop target location adorner.
        /// </summary>
        /// <param name="drawingContext">The drawing context to use for rendering the adorner.</param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // Only an ItemsControl target gets an insertion mark; any other visual target draws
            // nothing.
            ItemsControl itemsControl = this.DropInfo.VisualTarget as ItemsControl;
            if (itemsControl != null)
            {
                // Attempt to identify an items control to render against.
                ItemsControl parent;
                if (this.DropInfo.VisualTargetItem != null)
                {
                    // When over an item, the mark is measured against the control that owns that
                    // item's container, which can be a nested control rather than the drop target
                    // itself.
                    parent = ItemsControl.ItemsControlFromItemContainer(this.DropInfo.VisualTargetItem);
                }
                else
                {
                    parent = itemsControl;
                }

                // Try to find the item container that the item would be dropped on.
                // If we didn't find any items, just render against the items control itself.
                // Render location down at the lsat node.
                int index = Math.Min(this.DropInfo.InsertIndex, parent.Items.Count - 1);
                // InsertIndex is clamped to the last item so an insert past the end still finds a
                // container. For example, 4 items with InsertIndex 4 use container 3. When no
                // container comes back, nothing is drawn.
                UIElement container = (UIElement)parent.ItemContainerGenerator.ContainerFromIndex(index);
                if (container != null)
                {
                    // Bounds are taken in the adorned element's coordinates, because the drawing
                    // context draws relative to that element.
                    Rect bounds = new Rect(container.TranslatePoint(new Point(), this.AdornedElement), container.RenderSize);

                    // Adjust rendering based on orientation.
                    Point start;
                    Point end;
                    double rotation = 0;
                    if (this.DropInfo.VisualTargetOrientation == System.Windows.Controls.Orientation.Vertical)
                    {
                        // Inserting after the last item moves the line to the far edge of that
                        // item, since the index was clamped onto it.
                        if (this.DropInfo.InsertIndex == parent.Items.Count)
                        {
                            bounds.Y += container.RenderSize.Height;
                        }

                        start = new Point(bounds.X, bounds.Y);
                        end = new Point(bounds.Right, bounds.Y);
                    }
                    else
                    {
                        if (this.DropInfo.InsertIndex == parent.Items.Count)
                        {
                            bounds.X += container.RenderSize.Width;
                        }

                        start = new Point(bounds.X, bounds.Y);
                        end = new Point(bounds.X, bounds.Bottom);
                        // A horizontal layout gets a vertical line, so the triangles turn 90
                        // degrees clockwise to lie along it.
                        rotation = 90;
                    }

                    drawingContext.DrawLine(m_Pen, start, end);
                    this.DrawTriangle(drawingContext, start, rotation);
                    // With 180 more degrees, both triangles point inward along the line.
                    this.DrawTriangle(drawingContext, end, 180 + rotation);
                }
            }
        }

        /// <summary>
        /// Actual rendering of the triangle endpoint.
        /// </summary>
        /// <param name="drawingContext">The drawing context to use for rendering the adorner.</param>
        /// <param name="origin">The origin of the target triangle.</param>
        /// <param name="rotation">The rotation (in degrees, clockwise) to point the traingle in. 0 = right.</param>
        private void DrawTriangle(DrawingContext drawingContext, Point origin, double rotation)
        {
            // Translate is pushed before rotate, so the triangle turns about the line end and not
            // the adorner origin. Each Push needs its own Pop, or later drawing keeps the
            // transform.
            drawingContext.PushTransform(new TranslateTransform(origin.X, origin.Y));
            drawingContext.PushTransform(new RotateTransform(rotation));
            drawingContext.DrawGeometry(m_Pen.Brush, null, m_Triangle);
            drawingContext.Pop();
			drawingContext.Pop();
		}

		/// <summary>
		/// Static construction of instances for renering the insertion location adorner.
		/// </summary>
		static DropTargetInsertionAdorner()
		{
			m_Pen = new Pen(Brushes.Gray, 2);
			// Frozen so the shared static pen and geometry cannot change and can be used by every
			// instance.
			m_Pen.Freeze();

			// The segments are not stroked and the figure is only filled. Its tip is at (3,0) and
			// its base runs from (0,-3) to (0,3), so at rotation 0 it points right.
			LineSegment firstLine = new LineSegment(new Point(0, -3), false);
			firstLine.Freeze();

			LineSegment secondLine = new LineSegment(new Point(0, +3), false);
			secondLine.Freeze();

			PathFigure figure = new PathFigure();
			figure.StartPoint = new Point(3, 0);
			figure.Segments.Add(firstLine);
			figure.Segments.Add(secondLine);
			figure.Freeze();

			m_Triangle = new PathGeometry();
			m_Triangle.Figures.Add(figure);
			m_Triangle.Freeze();
		}
    }
}

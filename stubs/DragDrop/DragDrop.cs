// Stand-in for gong-wpf-dragdrop's attached DragDrop behaviour: marks drag sources and drop targets and calls IDragSource (DefaultDragHandler) / IDropTarget.
namespace Allavik.Pattern.Mvvm.DragDrop
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    /// Attached properties through which a view marks a drag source and a drop target.
    /// </summary>
    public static class DragDrop
    {
        /// <summary>
        /// The data format under which a drag source stores its data.
        /// </summary>
        private static readonly string DataFormat = typeof(DragDrop).FullName;

        private static readonly IDragSource DefaultDragHandler = new DefaultDragHandler();

        private static DragInfo dragInfo;
        private static bool dragInProgress;
        private static object clickSupressItem;
        private static DropTargetAdorner dropTargetAdorner;

        public static readonly DependencyProperty IsDragSourceProperty =
            DependencyProperty.RegisterAttached("IsDragSource", typeof(bool), typeof(DragDrop),
            new UIPropertyMetadata(false, IsDragSourceChanged));

        public static readonly DependencyProperty IsDropTargetProperty =
            DependencyProperty.RegisterAttached("IsDropTarget", typeof(bool), typeof(DragDrop),
            new UIPropertyMetadata(false, IsDropTargetChanged));

        public static readonly DependencyProperty DropHandlerProperty =
            DependencyProperty.RegisterAttached("DropHandler", typeof(IDropTarget), typeof(DragDrop));

        public static bool GetIsDragSource(UIElement target)
        {
            return (bool)target.GetValue(IsDragSourceProperty);
        }

        public static void SetIsDragSource(UIElement target, bool value)
        {
            target.SetValue(IsDragSourceProperty, value);
        }

        public static bool GetIsDropTarget(UIElement target)
        {
            return (bool)target.GetValue(IsDropTargetProperty);
        }

        public static void SetIsDropTarget(UIElement target, bool value)
        {
            target.SetValue(IsDropTargetProperty, value);
        }

        /// <summary>
        /// Gets the drop handler of the target; a target without one accepts nothing.
        /// </summary>
        public static IDropTarget GetDropHandler(UIElement target)
        {
            return (IDropTarget)target.GetValue(DropHandlerProperty);
        }

        public static void SetDropHandler(UIElement target, IDropTarget value)
        {
            target.SetValue(DropHandlerProperty, value);
        }

        private static void IsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            element.PreviewMouseLeftButtonDown -= DragSource_PreviewMouseLeftButtonDown;
            element.PreviewMouseLeftButtonUp -= DragSource_PreviewMouseLeftButtonUp;
            element.PreviewMouseMove -= DragSource_PreviewMouseMove;

            if ((bool)e.NewValue)
            {
                element.PreviewMouseLeftButtonDown += DragSource_PreviewMouseLeftButtonDown;
                element.PreviewMouseLeftButtonUp += DragSource_PreviewMouseLeftButtonUp;
                element.PreviewMouseMove += DragSource_PreviewMouseMove;
            }
        }

        private static void IsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            element.PreviewDragEnter -= DropTarget_PreviewDragOver;
            element.PreviewDragOver -= DropTarget_PreviewDragOver;
            element.PreviewDragLeave -= DropTarget_PreviewDragLeave;
            element.PreviewDrop -= DropTarget_PreviewDrop;

            element.AllowDrop = (bool)e.NewValue;
            if ((bool)e.NewValue)
            {
                element.PreviewDragEnter += DropTarget_PreviewDragOver;
                element.PreviewDragOver += DropTarget_PreviewDragOver;
                element.PreviewDragLeave += DropTarget_PreviewDragLeave;
                element.PreviewDrop += DropTarget_PreviewDrop;
            }
        }

        private static void DragSource_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            dragInfo = null;
            clickSupressItem = null;

            // Presses on buttons and scroll bars keep their own meaning and start no drag.
            if (e.ClickCount != 1 || IsWithin<ButtonBase>(e.OriginalSource) || IsWithin<ScrollBar>(e.OriginalSource))
            {
                return;
            }

            dragInfo = new DragInfo(sender, e);

            // A press on one of several selected items would select it alone; that is postponed to
            // the release, so the whole selection can be dragged.
            var listBox = sender as ListBox;
            if (listBox != null && dragInfo.SourceItem != null && listBox.SelectedItems.Count > 1
                && listBox.SelectedItems.Contains(dragInfo.SourceItem)
                && Keyboard.Modifiers == ModifierKeys.None)
            {
                clickSupressItem = dragInfo.SourceItem;
                e.Handled = true;
            }
        }

        private static void DragSource_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var listBox = sender as ListBox;
            if (listBox != null && clickSupressItem != null)
            {
                listBox.SelectedItem = clickSupressItem;
            }

            clickSupressItem = null;
            dragInfo = null;
        }

        private static void DragSource_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (dragInfo == null || dragInProgress || e.LeftButton != MouseButtonState.Pressed
                || !ReferenceEquals(dragInfo.VisualSource, sender))
            {
                return;
            }

            var start = dragInfo.DragStartPosition;
            var position = e.GetPosition(dragInfo.VisualSource);
            if (Math.Abs(position.X - start.X) < SystemParameters.MinimumHorizontalDragDistance
                && Math.Abs(position.Y - start.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }

            var info = dragInfo;
            dragInfo = null;
            clickSupressItem = null;

            DefaultDragHandler.StartDrag(info);

            if (info.Effects == DragDropEffects.None || info.Data == null)
            {
                return;
            }

            dragInProgress = true;
            try
            {
                System.Windows.DragDrop.DoDragDrop(info.VisualSource, new DataObject(DataFormat, info.Data), info.Effects);
            }
            finally
            {
                dragInProgress = false;
            }
        }

        private static void DropTarget_PreviewDragOver(object sender, DragEventArgs e)
        {
            var dropInfo = new DropInfo(sender, e, DataFormat);
            var dropHandler = GetDropHandler((UIElement)sender);
            if (dropHandler != null)
            {
                dropHandler.DragOver(dropInfo);
            }

            UpdateAdorner(dropInfo);

            e.Effects = dropInfo.Effects;
            e.Handled = true;
        }

        private static void DropTarget_PreviewDragLeave(object sender, DragEventArgs e)
        {
            RemoveAdorner();
            e.Handled = true;
        }

        private static void DropTarget_PreviewDrop(object sender, DragEventArgs e)
        {
            RemoveAdorner();

            var dropInfo = new DropInfo(sender, e, DataFormat);
            var dropHandler = GetDropHandler((UIElement)sender);
            if (dropHandler != null)
            {
                // The drop is handed on only when the handler accepts it in DragOver.
                dropHandler.DragOver(dropInfo);
                if (dropInfo.Effects != DragDropEffects.None)
                {
                    dropHandler.Drop(dropInfo);
                }
            }

            e.Effects = dropInfo.Effects;
            e.Handled = true;
        }

        private static void UpdateAdorner(DropInfo dropInfo)
        {
            if (dropInfo.DropTargetAdorner == null)
            {
                RemoveAdorner();
                return;
            }

            if (dropTargetAdorner == null
                || dropTargetAdorner.GetType() != dropInfo.DropTargetAdorner
                || dropTargetAdorner.AdornedElement != dropInfo.VisualTarget)
            {
                RemoveAdorner();
                dropTargetAdorner = (DropTargetAdorner)Activator.CreateInstance(dropInfo.DropTargetAdorner, dropInfo.VisualTarget);
            }

            dropTargetAdorner.DropInfo = dropInfo;
            dropTargetAdorner.InvalidateVisual();
        }

        private static void RemoveAdorner()
        {
            if (dropTargetAdorner != null)
            {
                dropTargetAdorner.Detach();
                dropTargetAdorner = null;
            }
        }

        private static bool IsWithin<T>(object source)
            where T : DependencyObject
        {
            var element = source as DependencyObject;
            while (element != null)
            {
                if (element is T)
                {
                    return true;
                }

                element = (element is Visual) ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            }

            return false;
        }
    }
}

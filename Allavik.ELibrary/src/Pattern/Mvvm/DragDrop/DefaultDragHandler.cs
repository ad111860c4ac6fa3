namespace Allavik.Pattern.Mvvm.DragDrop
{
    using System.Linq;
    using System.Windows;
    using Allavik.Pattern.Mvvm.DragDrop.Utilities;

    /// <summary>
    /// Default implementation of IDragSource.
    /// </summary>
    public class DefaultDragHandler : IDragSource
    {
        /// <summary>
        /// Initiates a drag operation started by the drag source.
        /// </summary>
        /// <param name="dragInfo">
        /// An <see cref="Allavik.Pattern.Mvvm.DragDrop.DragInfo"/>
        /// that contains the context for the current drag operation.
        /// </param>
        public virtual void StartDrag(DragInfo dragInfo)
        {
			// One item is dragged as itself, and several go as one list typed to their common
			// base. With no items, Data is left as it was, and Effects is None only if Data is
			// still null.
			if (dragInfo.SourceItems.Cast<object>().Count() == 1)
            {
				dragInfo.Data = dragInfo.SourceItems.Cast<object>().First();
            }
			else if (dragInfo.SourceItems.Cast<object>().Count() > 1)
            {
                dragInfo.Data = TypeUtilities.CreateDynamicallyTypedList(dragInfo.SourceItems);
            }

            dragInfo.Effects = (dragInfo.Data != null) ?
                DragDropEffects.Copy | DragDropEffects.Move : DragDropEffects.None;
        }
    }
}

/*
 * Declares a drag source that is notified through StartDrag with a DragInfo.
 */
namespace Allavik.Pattern.Mvvm.DragDrop {
    public interface IDragSource {
        void StartDrag(DragInfo dragInfo);
    }
}

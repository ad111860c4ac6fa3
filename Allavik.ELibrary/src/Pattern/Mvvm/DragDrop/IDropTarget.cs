/*
 * Declares a drop target that receives a DropInfo for both drag-over and drop.
 */
namespace Allavik.Pattern.Mvvm.DragDrop {
    public interface IDropTarget {
        void DragOver(DropInfo dropInfo);
        void Drop(DropInfo dropInfo);
    }
}

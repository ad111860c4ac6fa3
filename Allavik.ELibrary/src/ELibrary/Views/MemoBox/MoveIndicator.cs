/*
 * Internal two-member enum with values 0 and 99999.
 */
namespace Allavik.ELibrary.Views.MemoBox {
    
    
    internal enum MoveIndicator : int {
        Preview = 0,
        Next = 99999,
    }
}

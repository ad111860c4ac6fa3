/*
 * Lists five transfer states in declaration order, with no explicit values, so Waiting is zero and
 * Cancel is four.
 */
using System.ComponentModel;

namespace Allavik.ELibrary.ViewModels.Transfer
{
    public enum TrasferStatus
    {
        [Description("")]
        Waiting,
        [Description("")]
        Progress,
        [Description("")]
        Completed,
        [Description("")]
        Failed,
        [Description("")]
        Cancel
    }
}

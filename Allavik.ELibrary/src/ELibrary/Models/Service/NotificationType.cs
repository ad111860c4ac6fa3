namespace Allavik.ELibrary.Models.Service
{
    /// <summary>
    /// Kind of a notice.
    /// </summary>
    public enum NotificationType
    {
        /// <summary>
        /// A notice of no particular kind.
        /// </summary>
        General = 0,

        AutoLoan,

        AutoReturn,

        Reservation,

        LoanExpire,
    }
}

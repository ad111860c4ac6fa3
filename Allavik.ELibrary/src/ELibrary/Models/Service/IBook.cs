namespace Allavik.ELibrary.Models.Service
{
    /// <summary>
    /// A book.
    /// </summary>
    public interface IBook : IMedia
    {
    }
}

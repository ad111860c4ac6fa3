namespace Allavik.ELibrary.Models.Service
{
    /// <summary>
    /// A book in ePub.
    /// </summary>
    public interface IEpubBook : IBook
    {
    }
}

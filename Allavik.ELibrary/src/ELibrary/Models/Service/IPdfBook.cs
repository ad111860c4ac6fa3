namespace Allavik.ELibrary.Models.Service
{
    /// <summary>
    /// A book in PDF.
    /// </summary>
    public interface IPdfBook : IBook
    {
    }
}

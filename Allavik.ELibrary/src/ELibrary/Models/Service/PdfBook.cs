namespace Allavik.ELibrary.Models.Service
{
    using System.Runtime.Serialization;

    /// <summary>
    /// A book in PDF.
    /// </summary>
    [DataContract]
    public class PdfBook : Media, IPdfBook
    {
    }
}

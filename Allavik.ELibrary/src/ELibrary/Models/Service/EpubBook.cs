namespace Allavik.ELibrary.Models.Service
{
    using System.Runtime.Serialization;

    /// <summary>
    /// A book in ePub.
    /// </summary>
    [DataContract]
    public class EpubBook : Media, IEpubBook
    {
    }
}

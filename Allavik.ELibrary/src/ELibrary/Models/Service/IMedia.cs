namespace Allavik.ELibrary.Models.Service
{
    /// <summary>
    /// One file form of a content (a PDF or ePub book, an audio, a video or a Flash medium).
    /// </summary>
    public interface IMedia
    {
        object MediaId { get; }

        /// <summary>
        /// The version of the media file on the service; a new version is downloaded again.
        /// </summary>
        object Version { get; }

        /// <summary>
        /// Size of the media file in bytes.
        /// </summary>
        long Size { get; }

        /// <summary>
        /// File extension without the dot, e.g. "pdf" or "epub".
        /// </summary>
        string TypeExtension { get; }

        /// <summary>
        /// null or "nondrm" for a file without DRM, "msdrm" for Windows Media DRM, otherwise Fasoo.
        /// </summary>
        string DrmProvider { get; }
    }
}

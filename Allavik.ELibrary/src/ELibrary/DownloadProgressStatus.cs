/*
 * Lists seven download states with explicit values, so Processing is four even though it is
 * declared after Cancelled.
 */
namespace Allavik.ELibrary
{
    public enum DownloadProgressStatus
    {
        Preparing = 0
        , Downloading = 1
        , Completed = 2
        , Cancelled = 3
        , Processing = 4
        , Failed = 5
        , DeviceNotFound = 6
    }
}

/*
 * Declares file operations addressed by relative path: an existence check, full-path resolution,
 * opening with explicit mode, access and share flags, and removal.
 */
using System.IO;

using Allavik.Pattern.Mvvm.ApplicationServices;


namespace Allavik.ELibrary.Models.Service
{
    public interface IStorageManager : IApplicationService
    {
        bool FileExists(string relativePath);

        string FullPath(string relativePath);

        Stream OpenFile(string relativePath, FileMode mode, FileAccess access, FileShare share);

        void RemoveFile(string relativePath);
    }
}

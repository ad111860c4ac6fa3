/*
 * Maps relative paths onto an "AppData" folder beside the entry assembly's file and checks, opens
 * or deletes files there. Every method combines its argument with the base path fixed in the
 * constructor. OpenFile also creates any missing parent folders before opening.
 */
using System.IO;
using System.Reflection;
using Allavik.ELibrary.Models.Service;
using Allavik.Pattern.Mvvm.ApplicationServices;
using IO = System.IO;

namespace Allavik.ELibrary
{
    public class ApplicationDataStorageManager : IStorageManager, IApplicationService
    {
        readonly string basePath;

        public ApplicationDataStorageManager()
        {
            // The base path is computed once here, so every later call resolves against the same
            // folder next to the entry executable.
            this.basePath = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "AppData");
        }

        public bool FileExists(string relativePath)
        {
            var path = this.FullPath(relativePath);
            return IO.File.Exists(path);
        }

        public string FullPath(string relativePath)
        {
            return Path.Combine(this.basePath, relativePath);
        }

        public IO.Stream OpenFile(string relativePath, IO.FileMode mode, IO.FileAccess access, IO.FileShare share)
        {
            var path = Path.Combine(this.basePath, relativePath);

            // Creating the parent folders first lets a creating file mode work in a subfolder that
            // does not exist yet; CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            return IO.File.Open(path, mode, access, share);
        }

        public void RemoveFile(string relativePath)
        {
            var path = Path.Combine(this.basePath, relativePath);

            IO.File.Delete(path);
        }
    }
}

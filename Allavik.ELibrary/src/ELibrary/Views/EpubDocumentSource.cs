/*
 * Builds an EPUB document source for a rental. Create checks its inputs, gets the local media file
 * from the service manager, opens it with the Fasoo rights manager, and extracts the detached
 * bytes as a zip into a "temp" folder beside the file. ZipAndEncrypt then walks that folder with
 * GetFileList, opens each file through its own Fasoo content access, and writes the detached bytes
 * into a new in-memory zip, whose bytes become the base MediaSource content. The temp folder is
 * the state these steps share; it is cleared before extraction and again in Create's finally
 * block. A missing user, a missing file or a cancellation makes Create return null instead of
 * throwing.
 */
using System;
using System.ComponentModel;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Allavik.ELibrary.DigitalRights.Fasoo;
using Allavik.ELibrary.Models.Service;
using Allavik.ELibrary.ViewModels.Bookstand;
using Allavik.Pattern.Mvvm.ApplicationServices;
using Allavik.Pattern.Mvvm;

namespace Allavik.ELibrary.Views
{
    /// <summary>
    /// EPUB 문서 원본을 나타냅니다.
    /// </summary>
    /// <seealso cref="MediaSource" />
    /// <seealso cref="Allavik.ELibrary.ViewModels.Bookstand.IEpubDocumentSource" />
    public class EpubDocumentSource : MediaSource, IEpubDocumentSource
    {
        /// <summary>
        /// Set only by the private constructor, so it stays null on an instance made with the
        /// parameterless constructor.
        /// </summary>
        IContentAccess access;

        /// <summary>
        /// 문서에 대한 콘텐츠 접근 개체를 가져옵니다.
        /// </summary>
        /// <value>문서에 대한 콘텐츠 접근 개체입니다.</value>
        public IContentAccess Access
        {
            get { return this.access; }
        }

        /// <summary>
        /// EPUB 문서에 대한 북마크 지원 여부를 나타내는 Json 파일 이름을 가져옵니다.
        /// </summary>
        /// <value>EPUB 문서에 대한 북마크 지원 여부를 나타내는 Json 파일 이름입니다.</value>
        public string BookmarkFileName
        {
            get { return this.bookmarkFileName; }
        }
        /// <summary>
        /// Full path in the media file's folder, named by the rental id followed by the barcode and
        /// sub barcode; null for a parameterless instance.
        /// </summary>
        string bookmarkFileName;

        IContent content;

        /// <summary>
        /// 문서와 연관된 콘텐츠 정보를 가져옵니다.
        /// </summary>
        /// <value>문서와 연관된 콘텐츠 정보입니다.</value>
        public override IContent Content
        {
            get { return this.content; }
        }

        IMedia media;

        /// <summary>
        /// 문서와 연관된 미디어 원본 정보를 가져옵니다.
        /// </summary>
        /// <value>문서와 연관된 미디어 원본 정보입니다.</value>
        public IMedia Media
        {
            get { return this.media; }
        }

        Stream stream;

        /// <summary>
        /// EPUB 문서에 대한 스트림를 가져옵니다.
        /// </summary>
        /// <value>EPUB 문서에 대한 스트림입니다.</value>
        public Stream Stream
        {
            get { return this.stream; }
        }

        /// <summary>
        /// <see cref="EpubDocumentSource"/> 클래스의 새 인스턴스를 초기화합니다.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public EpubDocumentSource() : base()
        {
            this.content = null;
            this.media = null;
        }

        /// <summary>
        /// Only used by Create, which builds bookmarkFileName from the rental and barcodes rather than
        /// from the download file.
        /// </summary>
        private EpubDocumentSource(
            IContent content,
            IMedia media,
            IContentAccess access,
            byte[] contentBytes,
            string bookmarkFileName)
            : base(contentBytes, access)
        {
            this.bookmarkFileName = bookmarkFileName;
            this.content = content;
            this.media = media;
            this.access = access;
        }

        /// <summary>
        /// 디지털 권한 관리자로부터 문서를 다운로드하여 <see cref="EpubDocumentSource"/> 형식의 개체를 만듭니다.
        /// </summary>
        /// <param name="rental">다운로드 할 문서에 대한 콘텐츠 대여 정보입니다.</param>
        /// <param name="media">다운로드 할 문서를 나타내는 콘텐츠 미디어 원본 정보입니다.</param>
        /// <param name="progress">데이터의 다운로드 진행 상태를 수신하는 인터페이스입니다.</param>
        /// <returns>지정된 문서를 나타낼 수 있는 <see cref="EpubDocumentSource"/> 형식의 개체입니다.</returns>
        public static EpubDocumentSource Create(IContentRental rental, IMedia media, IProgressMonitor progress)
        {
            if (rental == null) { throw Error.ArgumentNull("rental"); }
            if (media == null) { throw Error.ArgumentNull("media"); }
            if (progress == null) { throw Error.ArgumentNull("progress"); }

            // Every Fasoo access below is keyed by the current user's ServiceId and Name, so
            // without a service manager or a signed-in user there is nothing to open and null is
            // returned.
            var serviceManager = ApplicationServiceManager.Get<IServiceManager>();
            if (serviceManager == null || serviceManager.CurrentUser == null)
            {
                return null;
            }

            var userIdentity = serviceManager.CurrentUser;
            var content = rental.Content;
            ContentIdentifier contentId = content.ContentId;
            // The returned local path is the file opened below and also fixes the folder for the
            // bookmark name and temp folder; null is treated as failure.
            var contentPath = serviceManager.DownloadMediaIfNeed(content, media, progress);
            if (contentPath == null)
            {
                return null;
            }

            // Checked after the download step so that a cancelled download does not go on to the
            // rights manager.
            if (progress.CancellationToken.IsCancellationRequested)
            {
                return null;
            }

            // The three parts are joined with no separator: rental id 12, barcode "B1" and sub
            // barcode "01" give the file name "12B101" next to the media file.
            string bookmarkFileName = Path.Combine(
                Path.GetDirectoryName(contentPath),
                string.Format("{0}{1}{2}", rental.RentalId.ToString(), contentId.Barcode, contentId.SubBarcode));
            string tempPath = Path.Combine(
                Path.GetDirectoryName(contentPath),
                "temp");
            // A leftover folder is removed so that extraction starts empty and GetFileList later
            // picks up only this document's files.
            if (Directory.Exists(tempPath))
            {
                Directory.Delete(tempPath, true);
            }

            // The rental id is passed as the order id, and the same values are reused for each
            // extracted file in ZipAndEncrypt.
            IContentAccess contentAccess = FasooDigitalRightsManager.GetContentAccess(
                serviceId: userIdentity.ServiceId,
                userId: userIdentity.Name,
                barcode: contentId.Barcode,
                subBarcode: contentId.SubBarcode,
                orderId: rental.RentalId.ToString(),
                path: contentPath,
                usage: ContentUsage.Download,
                progress: progress);

            // No source will own the access on this path, so it is disposed here.
            if (progress.CancellationToken.IsCancellationRequested)
            {
                contentAccess.Dispose();
                return null;
            }

            try
            {
                // Detach yields the bytes of the opened content, which are read as a zip archive
                // and written under tempPath; false means the copy was cancelled.
                if (!UnzipAndSaveContent(new MemoryStream(contentAccess.Detach()), tempPath, progress))
                {
                    contentAccess.Dispose();
                    return null;
                }

                // Null here means cancellation during repacking.
                MemoryStream zipStreamAndEncrypt = ZipAndEncrypt(userIdentity, rental, tempPath, progress);
                if (zipStreamAndEncrypt == null)
                {
                    contentAccess.Dispose();
                    return null;
                }

                // contentAccess is handed to the new source, so it is not disposed on the success
                // path. ToArray takes only the written bytes, not the stream's spare capacity.
                return new EpubDocumentSource(content, media, contentAccess, zipStreamAndEncrypt.ToArray(), bookmarkFileName);
            }
            catch (Exception e)
            {
                // The access is disposed before the exception is wrapped by Error.Aggregate, since
                // no source will own it.
                contentAccess.Dispose();
                throw Error.Aggregate(e);
            }
            finally
            {
                // Runs on success, on null returns and on exceptions, so no extracted files stay
                // on disk.
                if (Directory.Exists(tempPath))
                {
                    Directory.Delete(tempPath, true);
                }
            }
        }
        /// <summary>
        /// The returned stream is positioned after the written data; Create reads it only through
        /// ToArray. Each file's access is disposed as soon as its bytes are detached, and
        /// cancellation is checked once per entry.
        /// </summary>
        private static MemoryStream ZipAndEncrypt(
            IIdentity user,
            IContentRental rental,
            string tempPath,
            IProgressMonitor progress)
        {
            MemoryStream contentBinary = new MemoryStream();
            ZipOutputStream outputStream = new ZipOutputStream(contentBinary);
            // SharpZipLib levels run from 0 (store) to 9 (best compression).
            outputStream.SetLevel(8);

            string[] fileList = GetFileList(tempPath);

            foreach (string filePath in fileList)
            {
                byte[] contentBytes;
                using (IContentAccess contentAccess = FasooDigitalRightsManager.GetContentAccess(
                    serviceId: user.ServiceId,
                    userId: user.Name,
                    barcode: rental.Content.ContentId.Barcode,
                    subBarcode: rental.Content.ContentId.SubBarcode,
                    orderId: rental.RentalId.ToString(),
                    path: filePath,
                    usage: ContentUsage.Download,
                    progress: progress))
                {
                    contentBytes = contentAccess.Detach();
                }

                // Entry names are paths relative to tempPath: "C:\x\temp\OEBPS\a.html" becomes
                // "OEBPS\a.html". The prefix removal matches only a backslash after tempPath, the
                // separator Directory.GetFiles returns on Windows.
                ZipEntry entry = new ZipEntry(filePath.Replace(tempPath + @"\", ""));
                outputStream.PutNextEntry(entry);
                outputStream.Write(contentBytes, 0, contentBytes.Length);
                outputStream.CloseEntry();

                // The current file is fully written before this check, so cancellation takes
                // effect between entries.
                if (progress.CancellationToken.IsCancellationRequested)
                {
                    contentBinary = null;
                    outputStream = null;

                    if (Directory.Exists(tempPath))
                        Directory.Delete(tempPath, true);

                    return null;
                }
            }

            // Finish writes the central directory; it leaves contentBinary open.
            outputStream.Finish();
            return contentBinary;
        }

        /// <summary>
        /// Extracts every zip entry under tempPath, creating subfolders as needed; an entry with an
        /// empty file name, such as a directory marker, only gets its folder created. Returns false
        /// if cancelled during a copy, true once all entries are read.
        /// </summary>
        private static bool UnzipAndSaveContent(
            Stream zipStream,
            string tempPath,
            IProgressMonitor progress)
        {
            ZipInputStream inputStream = new ZipInputStream(zipStream);
            ZipEntry entry;

            while ((entry = inputStream.GetNextEntry()) != null)
            {
                string fullPath = Path.Combine(tempPath, entry.Name);
                // An entry whose combined path resolves outside tempPath, for example
                // "..\..\x.dll", is skipped instead of extracted.
                if (!IsInsideFolder(fullPath, tempPath))
                {
                    continue;
                }

                string directoryName = Path.GetDirectoryName(fullPath);
                string fileName = Path.GetFileName(fullPath);

                if (!Directory.Exists(directoryName))
                {
                    Directory.CreateDirectory(directoryName);
                }

                if (fileName != String.Empty)
                {
                    var stream = File.Create(fullPath);
                    // Copies in 2048-byte chunks; Read returning 0 marks the end of the current
                    // entry's data.
                    int size = 2048;
                    byte[] buffer = new byte[2048];

                    while (true)
                    {
                        size = inputStream.Read(buffer, 0, buffer.Length);
                        if (size > 0)
                        {
                            stream.Write(buffer, 0, size);
                        }
                        else
                        {
                            break;
                        }

                        // Checked after each chunk; both streams are closed first so that the
                        // partly written file is not held open when Create's finally deletes the
                        // folder.
                        if (progress.CancellationToken.IsCancellationRequested)
                        {
                            stream.Close();
                            inputStream.Close();
                            return false;
                        }
                    }
                    stream.Close();
                }
            }

            inputStream.Close();
            return true;
        }

        /// <summary>
        /// Both paths go through GetFullPath and the base gets exactly one trailing separator, so
        /// "C:\temp2\a" does not count as inside "C:\temp"; the comparison ignores case.
        /// </summary>
        private static bool IsInsideFolder(string fullPath, string basePath)
        {
            string root = Path.GetFullPath(basePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                + Path.DirectorySeparatorChar;
            return Path.GetFullPath(fullPath).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Collects file paths recursively: files directly in path come first, then each
        /// subfolder's files in GetDirectories order. A folder tree with no files yields an empty
        /// array.
        /// </summary>
        private static string[] GetFileList(string path)
        {
            string[] fileList = Directory.GetFiles(path);
            string[] dirList = Directory.GetDirectories(path);

            if (dirList.Length > 0)
            {
                foreach (string dirPath in dirList)
                {
                    string[] subFolderFiles = GetFileList(dirPath);

                    if (subFolderFiles.Length > 0)
                    {
                        // For example, 3 files here plus 2 from a subfolder give a 5-slot array
                        // with the subfolder files at indices 3 and 4.
                        int oldLen = fileList.Length;
                        string[] newList = new string[oldLen + subFolderFiles.Length];
                        fileList.CopyTo(newList, 0);
                        subFolderFiles.CopyTo(newList, fileList.Length);
                        fileList = newList;
                    }
                }

            }
            return fileList;
        }
    }
}

// Stand-in for the Fasoo DRM SDK's content access (FasooDigitalRightsManager): the stand-in service serves plain files, so the file's bytes are handed back; the WM-DRM licence server is not reachable and always refuses.
namespace Allavik.ELibrary.DigitalRights.Fasoo
{
    using System;
    using System.IO;
    using Allavik.Pattern.Mvvm;

    public static class FasooDigitalRightsManager
    {
        /// <summary>
        /// Opens the protected file at <paramref name="path"/> for the given usage and returns its plain bytes.
        /// </summary>
        /// <exception cref="FasooADKExceptionException">The file cannot be opened.</exception>
        public static IContentAccess GetContentAccess(string serviceId, string userId, string barcode, string subBarcode,
            string orderId, string path, ContentUsage usage, IProgressMonitor progress)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                throw new FasooADKExceptionException(string.Format("콘텐츠 파일을 열 수 없습니다. ({0})", path));
            }

            try
            {
                return new FasooContentAccess(File.ReadAllBytes(path));
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                throw new FasooADKExceptionException(string.Format("콘텐츠 파일을 열 수 없습니다. ({0})", path));
            }
        }

        /// <summary>
        /// Asks the licence server for a Windows Media DRM licence. There is no licence server here: always refused.
        /// </summary>
        public static bool GetMsDrmLisence(string contentId, string userId, string fileName, string barcode, string subBarcode,
            string serviceId, string orderNo, IProgressMonitor progress)
        {
            return false;
        }
    }
}

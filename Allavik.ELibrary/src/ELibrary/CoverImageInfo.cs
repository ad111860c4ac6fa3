/*
 * Keeps cover images in local storage and remembers which ones were written. AddImageToLocal
 * encodes an image in its own format and saves it under a path built from the agent and content
 * ids, then records that id pair in a serializable set. HaveImageInLocal answers from that set
 * alone, and GetImage reads the file back from the same path. Writes, set updates and set lookups
 * share one lock on the instance, so the set only gains a key after a file was saved.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using Allavik.ELibrary.Models.Service;
using Allavik.Pattern.Mvvm.ApplicationServices;
using System.Windows.Media;

namespace Allavik.ELibrary
{
    /// <summary>
    /// 표지 이미지 파일 정보을 제공합니다.
    /// </summary>
    [DataContract]
    public class CoverImageInfo
    {

        /// <summary>
        /// Keys are agentId and contentId joined with no separator, the same text that ends the
        /// file path. Because the set is serialized, it can carry the record of saved covers
        /// between sessions. Assigning it replaces the whole set.
        /// </summary>
        [XmlElement("entry"), DataMember]
        public HashSet<string> LocalCoverImageSet
        {
            get
            {
                return localCoverImageSet;
            }
            set
            {
                localCoverImageSet = value;
            }
        }

        /// <summary>
        /// 이미지를 로컬에 저장 시킵니다.
        /// </summary>
        /// <param name="agentId"></param>
        /// <param name="contentId"></param>
        /// <param name="img"></param>
        public void AddImageToLocal(string agentId, string contentId, Image img)
        {
            try
            {
                // The lock on this instance makes the save and the set update one step as seen by
                // HaveImageInLocal, which takes the same lock.
                lock (this)
                {
                    IStorageManager storageMng = Pattern.Mvvm.ApplicationServices.ApplicationServiceManager.Get<IStorageManager>();
                    string path = CoverImageFilePath + agentId + contentId;

                    // Formats other than JPEG, BMP, GIF, PNG and TIFF return before any file is
                    // opened, so nothing is written and no key is added.
                    BitmapEncoder encoder = GetBitmapEncoder(img);

                    // 지원하지 않는 포맷입니다.
                    if (encoder == null) return;

                    // FileMode.Create overwrites an existing cover for the same ids instead of
                    // failing.
                    using (Stream fs = storageMng.OpenFile(path, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
                    {
                        encoder.Frames.Add(BitmapFrame.Create(img.CreateBitmapSource()));
                        encoder.Save(fs);
                    }

                    // This key is only added after Save completes, because any exception above
                    // jumps to the empty catch and skips it. The caller gets no signal either way.
                    localCoverImageSet.Add(agentId + contentId);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 파라메터 값과 일치하는 이미지 경로가 로컬에 존재하는지 검사합니다.
        /// </summary>
        /// <param name="agentId"></param>
        /// <param name="contentId"></param>
        /// <returns></returns>
        public bool HaveImageInLocal(string agentId, string contentId)
        {
            lock (this)
            {
                return localCoverImageSet.Contains(agentId + contentId);
            }

        }

        /// <summary>
        /// Gets the loaded image source.
        /// </summary>
        /// <param name="agentId"></param>
        /// <param name="contentId"></param>
        /// <returns></returns>
        public ImageSource GetImage(string agentId, string contentId)
        {
            // No lock is taken and the set is not checked, so a missing file shows up as an
            // exception caught below.
            try
            {
                IStorageManager storageMng = Pattern.Mvvm.ApplicationServices.ApplicationServiceManager.Get<IStorageManager>();
                string path = CoverImageFilePath + agentId + contentId;

                using (Stream fs = storageMng.OpenFile(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (Image img = Image.FromStream(fs))
                {
                    return img.CreateBitmapSource();
                }
            }
            catch(Exception)
            {
                // A missing file, an unreadable stream or a decode failure all give null to the
                // caller.
                return null;
            }
        }

        /// <summary>
        /// BitmapEncoder을 이미지 인스턴스에 맞는 BitmapEncoder로 반환 시킵니다.
        /// </summary>
        /// <param name="img"></param>
        /// <returns></returns>
        BitmapEncoder GetBitmapEncoder(Image img)
        {
            // Each check compares the image's RawFormat with one format, so the file is saved in
            // the format the image was loaded in. Example: a PNG gets a PngBitmapEncoder.
            if (img.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Jpeg))
                return new JpegBitmapEncoder();
            if (img.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Bmp))
                return new BmpBitmapEncoder();
            if (img.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Gif))
                return new GifBitmapEncoder();
            if (img.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Png))
                return new PngBitmapEncoder();
            if (img.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Tiff))
                return new TiffBitmapEncoder();

            return null;
        }


        /// <summary>
        /// This relative path is opened through the storage manager, and the ids are appended
        /// directly after the final backslash.
        /// </summary>
        private const string CoverImageFilePath = "App\\CorverImages\\";

        private HashSet<string> localCoverImageSet = new HashSet<string>();

    }

}

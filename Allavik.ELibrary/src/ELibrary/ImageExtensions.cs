using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;
using Image = System.Drawing.Image;

namespace Allavik.ELibrary
{
    /// <summary>
    /// Turns GDI+ images into WPF images.
    /// </summary>
    public static class ImageExtensions
    {
        /// <summary>
        /// Creates a frozen <see cref="BitmapSource"/> with the pixels of the image. The result
        /// holds its own copy, so the image may be disposed afterwards, and being frozen it can be
        /// handed to another thread.
        /// </summary>
        public static BitmapSource CreateBitmapSource(this Image image)
        {
            if (image == null) throw Error.ArgumentNull("image");

            using (var stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Png);
                stream.Position = 0;

                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.StreamSource = stream;
                bitmap.EndInit();
                bitmap.Freeze();
                return bitmap;
            }
        }
    }
}

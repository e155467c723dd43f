/*
 * Image helpers over System.Drawing: fitting a size into a box, saving over an existing file, and
 * loading or decoding images into new Bitmaps that no longer need their source stream.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Quadalor_Common.Util
{
    public static class Images
    {
        /// <summary>
        /// The largest size of the same aspect ratio that fits in the box.
        /// </summary>
        public static Size CalculateScale(Size oldSize, Size box)
        {
            // A zero or negative source size has no ratio, so the box itself is returned.
            if (oldSize.Width <= 0 || oldSize.Height <= 0)
            {
                return box;
            }
            // The smaller of the two ratios keeps both sides inside the box, e.g. 400x200 into
            // 100x100 gives scale 0.25 and so 100x50; the casts truncate toward zero.
            double scale = Math.Min((double)box.Width / oldSize.Width, (double)box.Height / oldSize.Height);
            return new Size((int)(oldSize.Width * scale), (int)(oldSize.Height * scale));
        }

        public static void SafetySave(Image image, string fileName)
        {
            // The folder is made first so that Save has a place to write.
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
            image.Save(fileName);
        }

        /// <summary>
        /// Loads a copy of the image, so the file is not held open.
        /// </summary>
        public static Image LoadImage(string fileName)
        {
            if (!File.Exists(fileName))
            {
                return null;
            }
            using (MemoryStream stream = new MemoryStream(File.ReadAllBytes(fileName)))
            {
                // The Bitmap copy is made while the stream is still open, so the returned image
                // does not need the stream that is disposed next.
                return new Bitmap(Image.FromStream(stream));
            }
        }

        public static Image Base64StringToImage(string base64, ImageFormat format)
        {
            using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(base64)))
            using (Image image = Image.FromStream(stream))
            using (MemoryStream converted = new MemoryStream())
            {
                // The image is re-encoded in the requested format before the copy is taken from
                // that encoding.
                image.Save(converted, format);
                return new Bitmap(converted);
            }
        }
    }
}

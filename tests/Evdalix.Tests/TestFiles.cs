using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

using Evdalix.Utils;
using Xunit;

// The error log is one static file, so tests that read it run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Evdalix.Tests
{
    /// <summary>
    /// A temp folder of small images made with System.Drawing; the error log is sent there too.
    /// </summary>
    static class TestFiles
    {
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "evdalix-tests-" + Guid.NewGuid().ToString("N"));

        static TestFiles()
        {
            Directory.CreateDirectory(Folder);
            ErrorLog.FileName = Path.Combine(Folder, "error.log");
        }

        public static string[] LogLines()
        {
            return File.Exists(ErrorLog.FileName) ? File.ReadAllLines(ErrorLog.FileName) : new string[0];
        }

        public static string InFolder(string name)
        {
            return Path.Combine(Folder, name);
        }

        /// <summary>
        /// A 20x10 image of one colour, saved as PNG or, for a .jpg name, as JPEG.
        /// </summary>
        public static string Solid(string name, Color color)
        {
            using (Bitmap bitmap = new Bitmap(20, 10, PixelFormat.Format24bppRgb))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                    graphics.Clear(color);
                return Save(bitmap, name);
            }
        }

        /// <summary>
        /// Red at the top row to blue at the bottom, the same along each row.
        /// </summary>
        public static string VerticalGradient(string name, int width, int height)
        {
            using (Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb))
            {
                for (int i = 0; i < height; i++)
                {
                    int blue = 255 * i / (height - 1);
                    for (int j = 0; j < width; j++)
                        bitmap.SetPixel(j, i, Color.FromArgb(255 - blue, 0, blue));
                }
                return Save(bitmap, name);
            }
        }

        static string Save(Bitmap bitmap, string name)
        {
            string file = InFolder(name);
            bitmap.Save(file, name.EndsWith(".jpg") ? ImageFormat.Jpeg : ImageFormat.Png);
            return file;
        }
    }
}

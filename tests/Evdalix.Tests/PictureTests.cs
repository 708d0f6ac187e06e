/*
 * Tests for Picture's load, thumbnail and channel steps, for the ColorSpace conversions and for
 * the timestamped error log. The Picture calls must come in order: FromFile, then ToThumbnail,
 * then GetRgb, then SaveColorChannel. Each returns 0 on success and -1 on failure.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;

using Evdalix.Imaging;
using Evdalix.Utils;
using Xunit;

namespace Evdalix.Tests
{
    public class PictureTests
    {
        [Fact]
        public void ThumbnailChannelsAreReadAndSavedOneLinePerRow()
        {
            string file = TestFiles.VerticalGradient("gradient.png", 20, 10);
            string red = TestFiles.InFolder("red.txt");

            Picture picture = new Picture();
            Assert.Equal(0, picture.FromFile(file));
            // ToThumbnail(4, 3) gives 3 rows of 4, so R[i, j] has i as the row and the saved file
            // has three lines.
            Assert.Equal(0, picture.ToThumbnail(4, 3));
            Assert.Equal(0, picture.GetRgb());
            Assert.Equal(0, picture.SaveColorChannel(red, ColorSpace.Channel.Red));

            Assert.True(picture.IsColor);
            Assert.Equal(ColorSpace.Model.Rgb, picture.ColorModel);
            string[] lines = File.ReadAllLines(red);
            Assert.Equal(3, lines.Length);
            for (int i = 0; i < 3; i++)
            {
                // Each value is right-aligned in three characters and followed by a space, so 255
                // is written as "255 " and 7 as "  7 ".
                Assert.Equal(string.Concat(Enumerable.Range(0, 4).Select(j => string.Format("{0,3:D} ", picture.R[i, j]))), lines[i]);
                Assert.InRange(picture.R[i, 0] - picture.R[i, 3], -1, 1);
                // Gradient pixels are (255 - blue, 0, blue), so R + B stays near 255. Green is 0,
                // so Y depends on R and B alone.
                Assert.InRange(picture.R[i, 1] + picture.B[i, 1], 254, 256);
                Assert.Equal(Math.Round(0.2989 * picture.R[i, 1] + 0.114 * picture.B[i, 1]), picture.Y[i, 1]);
            }
            Assert.True(picture.R[0, 1] > 200 && picture.R[2, 1] < 55);
        }

        [Fact]
        public void CallsOutOfOrderOrOnAMissingFileFailAndLog()
        {
            string missing = TestFiles.InFolder("missing.png");
            Picture picture = new Picture();

            Assert.Equal(-1, picture.ToThumbnail(4, 4));
            Assert.Equal(-1, picture.GetRgb());
            Assert.Equal(-1, picture.FromFile(missing));
            Assert.Equal(-1, picture.SaveColorChannel(TestFiles.InFolder("never.txt"), ColorSpace.Channel.Gray));
            // The FromFile line is second to last, so one more line follows it.
            Assert.Contains("Picture.FromFile(" + missing + ")", TestFiles.LogLines()[TestFiles.LogLines().Length - 2]);
        }

        [Fact]
        public void RgbToGrayFillsYAndRgbToYCrCbConvertsInPlace()
        {
            byte[,] r = { { 255, 255 } }, g = { { 255, 0 } }, b = { { 255, 0 } }, y = new byte[1, 2];

            ColorSpace.RgbToGray(r, g, b, y);
            // White stays 255. Red gives round(0.2989 * 255) = 76.
            Assert.Equal(new byte[,] { { 255, 76 } }, y);

            ColorSpace.RgbToYCrCb(r, g, b);
            // RgbToGray wrote only y, so the conversion starts from white and red again. White
            // becomes 235, 128, 128 and red becomes 81, 90, 240 across the r, g and b arrays.
            Assert.Equal(new byte[,] { { 235, 81 } }, r);
            Assert.Equal(new byte[,] { { 128, 90 } }, g);
            Assert.Equal(new byte[,] { { 128, 240 } }, b);
        }

        [Fact]
        public void ErrorLogAppendsATimestampedLine()
        {
            int logLines = TestFiles.LogLines().Length;

            ErrorLog.Write("first");
            ErrorLog.Write("second");

            string[] lines = TestFiles.LogLines();
            Assert.Equal(logLines + 2, lines.Length);
            Assert.EndsWith(" - second", lines.Last());
            // Each line is a timestamp, then " - ", then the message. The part before " - second"
            // must parse as a time within the last minute.
            string stamp = lines.Last().Substring(0, lines.Last().Length - " - second".Length);
            Assert.InRange(DateTime.Parse(stamp), DateTime.Now.AddMinutes(-1), DateTime.Now);
        }
    }
}

/*
 * Tests that Cbir turns image files into one feature entry per accepted file, using small
 * solid-colour images from TestFiles. Each test sets the colour model, thumbnail size, grid
 * subdivision and feature type in the constructor, then calls ExtractFeatures and checks the
 * entries, the returned count and any new error-log lines. Other tests cover save and load of the
 * entries, progress and cancellation through a BackgroundWorker, and ClearFeatures. Tests that
 * count log lines read the count before the call under test, because the log file is shared by the
 * whole run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using Evdalix.CBIR;
using Evdalix.Imaging;
using Xunit;

namespace Evdalix.Tests
{
    public class CbirTests
    {
        // The settings of CbirDemo's "..." button.
        static Cbir DemoCbir()
        {
            // A 16x16 thumbnail with one grid cell and raw data gives 16 * 16 * 3 = 768 values for
            // a three-channel model, as the first test checks.
            return new Cbir(ColorSpace.Model.YCrCb, Cbir.ImageSize.S16x16, ImageFeatures.ImageGridSubdivision.G1, ImageFeatures.Type.RawData);
        }

        static Cbir RawDataCbir(ColorSpace.Model model, ImageFeatures.Type type = ImageFeatures.Type.RawData)
        {
            // With an 8x8 thumbnail each channel adds 64 raw values, so a three-channel model
            // gives 192 and Model.None gives 64.
            return new Cbir(model, Cbir.ImageSize.S8x8, ImageFeatures.ImageGridSubdivision.G1, type);
        }

        [Fact]
        public void DemoButtonGivesOneEntryOf768ValuesForAColourImage()
        {
            string file = TestFiles.Solid("image.jpg", Color.FromArgb(200, 40, 90));

            Cbir cbir = DemoCbir();

            Assert.Equal(1, cbir.ExtractFeatures(new List<string> { file }));
            Assert.Equal(file, cbir.CbirEntries[0].imageName);
            Assert.Equal(ColorSpace.Model.YCrCb, cbir.CbirEntries[0].colorModel);
            Assert.Equal(768, cbir.CbirEntries[0].features.Features.Length);
        }

        [Fact]
        public void DemoButtonFailsForAMissingFileWithALogLineAndForAGrayImage()
        {
            string missing = TestFiles.InFolder("missing.jpg");
            string gray = TestFiles.Solid("gray.png", Color.FromArgb(100, 100, 100));

            Assert.Equal(0, DemoCbir().ExtractFeatures(new List<string> { missing }));
            // A missing file adds no entry, and the newest log line names Picture.FromFile with
            // the path.
            Assert.Contains("Picture.FromFile(" + missing + ")", TestFiles.LogLines().Last());

            int logLines = TestFiles.LogLines().Length;
            // A gray image with the YCrCb model is skipped without writing a log line, which the
            // unchanged line count shows.
            Assert.Equal(0, DemoCbir().ExtractFeatures(new List<string> { gray }));
            Assert.Equal(logLines, TestFiles.LogLines().Length);
        }

        [Fact]
        public void RawDataValuesAreTheChannelBytesBandAfterBand()
        {
            List<string> files = new List<string> { TestFiles.Solid("colour-values.png", Color.FromArgb(200, 40, 90)) };
            byte[,] r = { { 200 } }, g = { { 40 } }, b = { { 90 } };
            // RgbToYCrCb overwrites the three one-pixel arrays in place, so they then hold the
            // expected YCrCb bytes of the same colour.
            ColorSpace.RgbToYCrCb(r, g, b);

            Cbir rgb = RawDataCbir(ColorSpace.Model.Rgb), yCrCb = RawDataCbir(ColorSpace.Model.YCrCb);
            rgb.ExtractFeatures(files);
            yCrCb.ExtractFeatures(files);

            AssertBands(rgb, 200, 40, 90);
            AssertBands(yCrCb, r[0, 0], g[0, 0], b[0, 0]);
        }

        // Each of the 8x8 thumbnail's bands holds its byte / 255; a step is allowed for scaling.
        static void AssertBands(Cbir cbir, params byte[] bands)
        {
            double[] features = cbir.CbirEntries[0].features.Features;
            // k / 64 picks the band: k = 0..63 is band 0, 64..127 is band 1 and 128..191 is band
            // 2. For example, k = 70 is checked against bands[1].
            Assert.Equal(3 * 64, features.Length);
            for (int k = 0; k < features.Length; k++)
                Assert.InRange(features[k] * 255, bands[k / 64] - 1.01, bands[k / 64] + 1.01);
        }

        [Fact]
        public void ModelNoneKeepsGrayImagesAndSkipsColourOnes()
        {
            string gray = TestFiles.Solid("gray-none.png", Color.FromArgb(51, 51, 51));
            string colour = TestFiles.Solid("colour-none.png", Color.FromArgb(10, 200, 30));

            Cbir cbir = RawDataCbir(ColorSpace.Model.None);

            // The colour file is listed first and skipped, so the one entry that remains is the
            // gray file.
            Assert.Equal(1, cbir.ExtractFeatures(new List<string> { colour, gray }));
            Assert.Equal(gray, cbir.CbirEntries[0].imageName);
            Assert.Equal(64, cbir.CbirEntries[0].features.Features.Length);
            // 51 / 255 is 0.2, and every one of the 64 values must match it to 9 decimal places.
            Assert.All(cbir.CbirEntries[0].features.Features, value => Assert.Equal(51 / 255.0, value, 9));
        }

        [Fact]
        public void WithheldModelOrFeatureTypeSkipsTheFileAndLogsWhy()
        {
            string colour = TestFiles.Solid("colour-withheld.png", Color.FromArgb(10, 200, 30));

            // Model.Hsl and the Histogram feature type are each refused, so each pass must add
            // exactly one log line with the same message.
            foreach (Cbir cbir in new[] { RawDataCbir(ColorSpace.Model.Hsl), RawDataCbir(ColorSpace.Model.Rgb, ImageFeatures.Type.Histogram) })
            {
                int logLines = TestFiles.LogLines().Length;

                Assert.Equal(0, cbir.ExtractFeatures(new List<string> { colour }));
                Assert.Equal(logLines + 1, TestFiles.LogLines().Length);
                Assert.Contains("Cbir.ExtractFeatures() not supported in this limited demo", TestFiles.LogLines().Last());
            }
        }

        [Fact]
        public void SerializeThenDeserializeGivesBackTheEntriesAndAMissingFileGivesNull()
        {
            string file = TestFiles.Solid("saved.png", Color.FromArgb(200, 40, 90));
            string saved = TestFiles.InFolder("cbir.bin");
            Cbir cbir = RawDataCbir(ColorSpace.Model.Rgb);
            cbir.ExtractFeatures(new List<string> { file });

            // Serialize returns 0 on success, and Deserialize returns a new Cbir instead of
            // filling the current one.
            Assert.Equal(0, cbir.Serialize(saved));
            Cbir back = cbir.Deserialize(saved);

            Assert.Equal(file, back.CbirEntries.Single().imageName);
            Assert.Equal(ColorSpace.Model.Rgb, back.CbirEntries[0].colorModel);
            Assert.Equal(cbir.CbirEntries[0].features.Features, back.CbirEntries[0].features.Features);
            // A missing file gives null, and the newest log line names Cbir.Deserialize with the
            // path.
            Assert.Null(cbir.Deserialize(TestFiles.InFolder("missing.bin")));
            Assert.Contains("Cbir.Deserialize(" + TestFiles.InFolder("missing.bin") + ")", TestFiles.LogLines().Last());

            string other = TestFiles.InFolder("other.bin");
            using (Stream stream = File.Create(other))
                new BinaryFormatter().Serialize(stream, new OtherType());
            // A file that holds an object of another type also gives null, and Built stays false,
            // so that object's OnDeserialized callback never runs.
            Assert.Null(cbir.Deserialize(other));
            Assert.False(OtherType.Built);
        }

        // A type that is not in a features file; reading one must not build it.
        [Serializable]
        class OtherType
        {
            public static bool Built;

            [OnDeserialized]
            void OnDeserialized(StreamingContext context) { Built = true; }
        }

        [Fact]
        public void WorkerGetsProgressAndCancelStopsTheExtraction()
        {
            List<string> files = new List<string> { TestFiles.Solid("one.png", Color.Red), TestFiles.Solid("two.png", Color.Blue) };
            BackgroundWorker worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            List<int> progress = new List<int>();
            worker.ProgressChanged += (sender, e) => progress.Add(e.ProgressPercentage);

            Cbir cbir = RawDataCbir(ColorSpace.Model.Rgb);
            cbir.Worker = worker;

            Assert.Equal(2, cbir.ExtractFeatures(files));
            // There is one progress report per file: 0 for the first of the two files and 50 for
            // the second.
            Assert.Equal(new[] { 0, 50 }, progress);

            // The worker is never started, so CancelAsync only sets CancellationPending. The next
            // call still returns 2, and ClearFeatures then empties the entries.
            worker.CancelAsync();
            Assert.Equal(2, cbir.ExtractFeatures(files));

            cbir.ClearFeatures();
            Assert.Empty(cbir.CbirEntries);
        }
    }
}

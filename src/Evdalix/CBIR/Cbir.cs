using System;
using System.Collections.Generic;
using System.ComponentModel;                // For BackgroundWorker class
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Diagnostics;                   // For Trace.WriteLine()
using System.IO;                            // For file operations: copy, move, etc...

using Evdalix.Utils;
using Evdalix.Imaging;

namespace Evdalix.CBIR
{
    /// <summary>
    ///  CBIR : content based image retrieval - see description in ImageFeatures.cs
    /// </summary>
    [Serializable]
    public class Cbir
    {
        /// <summary>
        /// A struct, so reading an element of CbirEntries yields a copy; changing its fields leaves
        /// the stored entry unchanged.
        /// </summary>
        [Serializable]
        public struct CbirEntry
        {
            public string imageName;                    // With or without the path
            /// <summary>
            /// Nullable; ExtractFeatures fills it with the colorModel in force when the features
            /// were taken.
            /// </summary>
            public ColorSpace.Model? colorModel;        // Only while extracting the features
            public ImageFeatures features;
        }

        /// <summary>
        /// BackgroundWorker used to raise progress events during the extraction phase.
        /// It is set by the caller but not serialized
        /// </summary>
        [NonSerialized()]
        private BackgroundWorker worker;
        /// <summary>
        /// Not serialized, so a deserialized Cbir has no worker until the caller sets one again.
        /// </summary>
        public BackgroundWorker Worker
        {
            get { return worker; }
            set { worker = value;  }
        }

        /// <summary>
        /// Color space used for the features extraction (in the Cbir class, Gray scale is 'missing color')
        /// </summary>
        private readonly ColorSpace.Model colorModel = ColorSpace.Model.Rgb;
        public ColorSpace.Model ColorModel
        {
            get { return colorModel; }
        }

        /// <summary>
        /// Size of the thumbnail to create - see Picture.ToThumbNail()
        /// </summary>
        public enum ImageSize { S8x8=8, S16x16=16, S32x32=32,  S64x64=64, S128x128=128 } // IMPORTANT! DO NOT change the set (the definition is a cast)
        /// <summary>
        /// The enum values are the thumbnail edge length in pixels, e.g. S64x64 casts to 64.
        /// </summary>
        private readonly ImageSize thumbnailSize = ImageSize.S64x64;
        public ImageSize ThumbnailSize
        {
            get { return thumbnailSize; }
        }

        /// <summary>
        /// Grid-Subdivision. Many of the features are a whole imlage summary (like histogram or size).
        /// Simple segmentation: an image might be summarize by segments x segments in order to get more details, depending on available memory.
        /// With segmentation less. A smarter segmentation could be applied, but with some normalization, most of the features are invariant of image size.
        /// </summary>
        private readonly ImageFeatures.ImageGridSubdivision imageGridSubdivision = ImageFeatures.ImageGridSubdivision.G1;
        public ImageFeatures.ImageGridSubdivision ImageGridSubdivision
        {
            get { return imageGridSubdivision; }
        }

        /// <summary>
        /// Metric used to calculate the similarity (distance) of two features. Default value is 'L2norm'
        /// </summary>
        public enum SimilarityMetric { L1norm, L2norm, Correlation, Harmonic, Geometric, Cauchy, Rbf }
        /// <summary>
        /// The only setting that can change after construction; the others are fixed by the
        /// constructors.
        /// </summary>
        private SimilarityMetric imageSimilarityMetric = SimilarityMetric.L2norm;               // Default
        public SimilarityMetric ImageSimilarityMetric
        {
            get { return imageSimilarityMetric; }
            set { imageSimilarityMetric = value; }
        }

        /// <summary>
        /// Type of features to extract
        /// </summary>
        private readonly ImageFeatures.Type featuresType = ImageFeatures.Type.Histogram;
        public ImageFeatures.Type FeaturesType
        {
            get { return featuresType; }
        }

        /// <summary>
        /// Number of 'bins' used for the Histogram or the Entropy feature. IMPORTANT! do not change the set - see Histogram (B*)
        /// </summary>
        private readonly Histogram.Bins histogramBins = Histogram.Bins.B64;
        public Histogram.Bins HistogramBins
        {
            get { return histogramBins; }
        }

        /// <summary>
        /// (Optional) Transform the histogram to log scale. This is pure statistical transformation without implications to the color space.
        /// </summary>
        private readonly bool histogramLogScale;
        public bool HistogramLogScale
        {
            get { return histogramLogScale; }
        }

        /// <summary>
        ///  One at a time... Note that Cbir is serializable, so we actually use the last one only.
        /// </summary>
        private List<CbirEntry> cbirEntries = new List<CbirEntry>();
        /// <summary>
        /// Returns the live list, not a copy, so callers' changes affect this Cbir directly.
        /// </summary>
        public List<CbirEntry> CbirEntries
        {
            get { return cbirEntries; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// 
        public Cbir()
        {
            // Use default values... there is no point of changing anything other than the similarity metric
            this.colorModel          = ColorSpace.Model.Rgb;
            this.thumbnailSize       = ImageSize.S64x64;
            this.imageGridSubdivision= ImageFeatures.ImageGridSubdivision.G1;
            this.featuresType        = ImageFeatures.Type.Histogram;
            this.histogramBins       = Histogram.Bins.B64;
            this.histogramLogScale   = false;
        }


        /// <summary>
        /// Constructor
        /// </summary>
        public Cbir(ColorSpace.Model colorModel, ImageSize imageSize, ImageFeatures.ImageGridSubdivision imageGridSubdivision, ImageFeatures.Type featuresType)
        {
            this.colorModel = colorModel;
            this.thumbnailSize = imageSize;
            this.imageGridSubdivision = imageGridSubdivision;
            this.featuresType = featuresType;
            // This constructor always uses 64 bins on a linear scale.
            this.histogramBins = Histogram.Bins.B64;
            this.histogramLogScale = false;
        }


        /// <summary>
        /// Constructor
        /// </summary>
        public Cbir(ColorSpace.Model colorModel, ImageSize imageSize, ImageFeatures.ImageGridSubdivision imageGridSubdivision, ImageFeatures.Type featuresType, Histogram.Bins histogramBins, bool histogramLogScale)
        {
            this.colorModel = colorModel;
            this.thumbnailSize = imageSize;
            this.imageGridSubdivision = imageGridSubdivision;
            this.featuresType = featuresType;
            this.histogramBins = histogramBins;
            this.histogramLogScale = histogramLogScale;
        }


        /// <summary>
        /// Clear old cbir data (if any)
        /// </summary>
        /// 
        public void ClearFeatures()
        {
            // Only the entries are removed; the extraction settings stay as they are.
            cbirEntries.Clear();
        }


        /// <summary>
        /// Extract features: call the private method Extractfeatures do most the work of this class.
        /// It might take some time, so we use a BackgroundWorker for 1)progress event and 2) cancel operation
        /// (the ongoing image is finished, no need to deal with thread abort. It's a list of files we are talking about, so the overhead is mainly in the extraction phase)
        /// </summary>
        /// <param name="files"></param>
        /// <returns></returns>
        public int ExtractFeatures(List<string> files)
        {
            // files must not be null: the loop header sits outside the try, so only per-file
            // failures are caught and logged.
            for (int i = 0; i < files.Count; ++i)
            {

                try
                {
                    // The worker is optional; without one the loop runs to the end with no
                    // progress reports and no way to cancel.
                    if (worker != null)
                    {
                        // Checked before each file, so the file in progress always finishes and
                        // entries already added are kept.
                        if (worker.CancellationPending)         // If user cancel process report---
                            break;

                        // Invoke the BackgroundWorker.ProgressChanged event and report back to the main thread

                        double progress = 100 * ((double)i / files.Count);  // Progress in %
                        // Progress is reported before the file is processed, so it runs from 0 up
                        // to but never reaching 100; with 4 files it reports 0, 25, 50 and 75.
                        worker.ReportProgress(
                            (int)progress,
                            string.Format("({0} from {1}). Extracting: {2}", i, files.Count, files[i]));
                    }

                    // A null result means the file could not be loaded, thumbnailed or read, or
                    // its colour kind does not match colorModel; it is skipped without logging.
                    ImageFeatures features = Extractfeatures(files[i]);         // Get features...
                    if (features == null)                                       // Incompatible image for this features type...
                        continue;

                    // Save
                    CbirEntry cbirEntry = new CbirEntry();
                    cbirEntry.imageName = files[i];
                    cbirEntry.colorModel = colorModel;
                    cbirEntry.features = features;

                    // Entries accumulate across calls and duplicate file names give duplicate
                    // entries; call ClearFeatures first to start over.
                    cbirEntries.Add(cbirEntry);                                 // One at a time... Note that Cbir is serializable, so we actually use the last one only.
                }

                catch (Exception e)     // File read error or features extraction error...
                {
                    // One failing file is logged and the loop moves on to the next one.
                    System.Diagnostics.Trace.WriteLine(string.Format("Cbir.ExtractFeatures() {0}", e.Message));
                    ErrorLog.Write(string.Format("Cbir.ExtractFeatures() {0}", e.Message));
                }
            } // For all files list


            // This is the total held in cbirEntries, including entries from earlier calls, not the
            // number added by this call.
            return cbirEntries.Count;
        }



        /// <summary>
        /// Find 'limit' closest images
        /// </summary>
        /// <param name="file">Image to search for</param>
        /// <returns>number of similar images. On error or nothing found (already in CbirEntries - see CbirEntry)</returns>
        public int FindSimilarImages(string file)
        {
            throw new Exception("not supported in this limited demo. contact www.imagevendor.example for more details");
        }


        /// <summary>
        /// Save the extracted features to file (not available in this demo)
        /// </summary>
        /// <returns></returns>
        public int SaveFeatures(string fileName)
        {
            throw new Exception("not supported in this limited demo. contact www.imagevendor.example for more details");
        }


        /// <summary>
        /// Serialize features to file using a BinaryFormatter.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public int Serialize(string fileName)
        {
            try
            {
                // FileMode.Create replaces any existing file, and FileShare.None keeps other
                // handles off it while it is written.
                using (Stream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    IFormatter formatter = new BinaryFormatter();
                    formatter.Serialize(stream, this);      // Serialize this image
                }

                // 0 on success and -1 on any failure; the error goes to the trace and to the error
                // log.
                return 0;
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("Cbir.Serialize({0}) {1}", fileName, e.Message));
                ErrorLog.Write(string.Format("Cbir.Serialize({0}) {1}", fileName, e.Message));

                return -1;
            }
        }


        /// <summary>
        /// Lets Deserialize build only the types that Serialize writes: this library's own, and
        /// lists and nullables of them. A file naming any other type is refused unread.
        /// </summary>
        sealed class FeaturesBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName);
                // Any type outside the allowed set, or one that cannot be resolved, ends
                // deserialization with an exception before the object is built.
                if (type == null || !IsFeaturesType(type))
                    throw new SerializationException(string.Format("{0} is not a type of a features file", typeName));
                return type;
            }

            static bool IsFeaturesType(Type type)
            {
                // Generics are allowed only as List<> or Nullable<>, and only when their argument
                // passes the same test, e.g. List<CbirEntry> and ColorSpace.Model?.
                if (type.IsGenericType)
                    return (type.GetGenericTypeDefinition() == typeof(List<>) || type.GetGenericTypeDefinition() == typeof(Nullable<>))
                        && IsFeaturesType(type.GetGenericArguments()[0]);
                // Non-generic types must come from the assembly that defines Cbir.
                return type.Assembly == typeof(Cbir).Assembly;
            }
        }


        /// <summary>
        /// Deserialize Cbir data (including all the images features) from file (to Cbir object)
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public Cbir Deserialize(string fileName)
        {
            try
            {
                using (Stream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    IFormatter formatter = new BinaryFormatter();
                    // The binder must be attached before Deserialize is called so that every type
                    // name in the stream passes through it.
                    formatter.Binder = new FeaturesBinder();
                    // A root object of another type from this assembly fails the cast, which is
                    // caught below.
                    return (Cbir)(formatter.Deserialize(stream));
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("Cbir.Deserialize({0}) {1}", fileName, e.Message));
                ErrorLog.Write(string.Format("Cbir.Deserialize({0}) {1}", fileName, e.Message));
                // Callers get null on any failure and must check for it; the current instance is
                // never changed.
                return null;
            }
        }


        /// <summary>
        /// Extract features for an image.
        /// Create a thumbnail for efficiency. Load the minimum information (RED channel for gray scale or all three for 'colors' using a generic 'GetRgb() method')
        /// Upon completion the method calls a specific features extraction class - Histogram, Profile, Size, Edges etc...
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        private ImageFeatures Extractfeatures(string file)
        {
            // The enum value is the pixel size, so S64x64 gives a 64x64 thumbnail.
            int thumbnailSize = (int)this.thumbnailSize;
            Picture image = new Picture();

            // We need an RGB image anyway (like sketches... yes we don't want to calculate the entropy of the sketch)
            if (image.FromFile(file) < 0)
                return null;

            // Create a thumbnail. Use smaller image for faster extraction?
            if (image.ToThumbnail(thumbnailSize, thumbnailSize) < 0)
                return null;

            // Get RGB channels... if needed convert to new color space
            if (image.GetRgb() < 0)         // 'GetRgb' or 'GetFirstChannel'
                return null;                // (see GetRgb() and GetFirstChannel() in Picture.cs) 

            // Color <-> color
            if (image.IsColor == true && colorModel != ColorSpace.Model.None)
            {
                // Rgb and any model not listed keep the channels as loaded; ColorModel on the
                // image is set together with each conversion so that Calculate sees the model that
                // was applied.
                switch (colorModel)
                {
                    case ColorSpace.Model.YCrCb: image.ColorModel = ColorSpace.Model.YCrCb; ColorSpace.RgbToYCrCb(image.R, image.G, image.B); break;
                    case ColorSpace.Model.Hsl: image.ColorModel = ColorSpace.Model.Hsl; ColorSpace.RgbToHsl(image.R, image.G, image.B); break;
                    case ColorSpace.Model.Hsv: image.ColorModel = ColorSpace.Model.Hsv; ColorSpace.RgbToHsv(image.R, image.G, image.B); break;
                    case ColorSpace.Model.Yiq: image.ColorModel = ColorSpace.Model.Yiq; ColorSpace.RgbToYiq(image.R, image.G, image.B); break;
                    // Hmmd is the only conversion that is also given the Y channel.
                    case ColorSpace.Model.Hmmd: image.ColorModel = ColorSpace.Model.Hmmd; ColorSpace.RgbToHmmd(image.R, image.G, image.B, image.Y); break;
                    case ColorSpace.Model.CieXyz: image.ColorModel = ColorSpace.Model.CieXyz; ColorSpace.RgbToCieXyz(image.R, image.G, image.B); break;
                    case ColorSpace.Model.CiexyY: image.ColorModel = ColorSpace.Model.CiexyY; ColorSpace.RgbToCiexyY(image.R, image.G, image.B); break;
                    case ColorSpace.Model.CieLab: image.ColorModel = ColorSpace.Model.CieLab; ColorSpace.RgbToCieLab(image.R, image.G, image.B); break;
                    case ColorSpace.Model.CieLuv: image.ColorModel = ColorSpace.Model.CieLuv; ColorSpace.RgbToCieLuv(image.R, image.G, image.B); break;
                }
            }

            // Incompatible models (no correction needed in a demo...)
            if (image.IsColor == true && this.ColorModel == ColorSpace.Model.None)
                return null;

            // Typo... no problem
            if (image.IsColor == false && colorModel != ColorSpace.Model.None)
                return null;

            // Create and instance of the derived ImageFeatures class
            ImageFeatures features;
            // RawData and any type not listed fall back to RawData.
            switch (featuresType)
            {
                // Histogram and Entropy share histogramBins, so changing it affects both.
                case ImageFeatures.Type.Histogram: features = new Histogram(histogramBins, histogramLogScale); break;
                case ImageFeatures.Type.Profile: features = new Profile(); break;
                case ImageFeatures.Type.Size: features = new Size(); break;
                case ImageFeatures.Type.Edges: features = new Edges(); break;
                case ImageFeatures.Type.Entropy: features = new Entropy(histogramBins); break;
                case ImageFeatures.Type.Wavelets: features = new Wavelets(); break;
                case ImageFeatures.Type.Statistics: features = new Statistics(); break;
                case ImageFeatures.Type.RawData:
                default:                        // Raw data for any other type
                    features = new RawData(); break;
            }

            // Calculate the required image features...
            features.Subdivision = imageGridSubdivision;

            // Subdivision is set just before this call so Calculate works on the right grid; a
            // negative result drops the image.
            if (features.Calculate(image) < 0)
                return null;

            return features;
        }
    }
}

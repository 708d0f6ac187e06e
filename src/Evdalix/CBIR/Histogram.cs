/*
 * Holds the bin count and log-scale flag that Cbir.Extractfeatures passes in before calling
 * Calculate; Calculate always throws, so every histogram extraction fails, and
 * Cbir.ExtractFeatures logs the error and skips that file.
 */
using System;


using Evdalix.Imaging;
using Evdalix.Utils;

namespace Evdalix.CBIR
{
    [Serializable]
    public class Histogram : ImageFeatures
    {
        private Histogram.Bins binsNumber = Histogram.Bins.B64;
        /// <summary>
        /// Each value equals its number of bins, so casting to int gives the bin count.
        /// </summary>
        public enum Bins { B2 = 2, B4 = 4, B8 = 8, B16 = 16, B32 = 32, B64 = 64, B128 = 128, B256 = 256 }
        public Histogram.Bins BinsNumber
        {
            get { return binsNumber; }
        }

        private bool logScale;
        public bool LogScale
        {
            get { return logScale; }
        }


        public Histogram()
        {
            this.binsNumber = Histogram.Bins.B64;
            this.logScale = false;
        }



        public Histogram(Histogram.Bins binsNumber, bool logScale)
        {
            this.binsNumber = binsNumber;
            this.logScale = logScale;
        }

        public override int Calculate(Picture image)
        {
            throw new Exception("not supported in this limited demo. contact www.imagevendor.example for more details");
        }
    }
}

/*
 * Entropy feature type that stores a histogram bin count, 64 unless another is passed in, and
 * exposes it read-only; Calculate always throws, so no feature vector is produced.
 */
using System;

using Evdalix.Utils;

using Evdalix.Imaging;

namespace Evdalix.CBIR
{
  [Serializable()]
  public class Entropy : ImageFeatures
  {
    double[]        histogram = null;
    Histogram.Bins  binsNumber = Histogram.Bins.B64;

    public Entropy()
    {
      this.binsNumber = Histogram.Bins.B64;
    }

    public Entropy(Histogram.Bins binsNumber)
    {
      this.binsNumber = binsNumber;
    }

    public Histogram.Bins BinsNumber
    {
      get
      {
        return (binsNumber);
      }
    }

    /// <summary>
    /// not supported in this limited demo.
    /// </summary>
    /// <param name="image">not used</param>
    /// <returns></returns>
    public override int Calculate(Picture image)
    {
      // The exception escapes instead of becoming the -1 error code, so callers must catch it.
      throw (new Exception("not supported in this limited demo. contact www.vendor.example for more details"));
    }
  }
}

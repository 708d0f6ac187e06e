using System;

using Evdalix.Utils;

using Evdalix.Imaging;

namespace Evdalix.CBIR
{
  [Serializable()]
  public class Wavelets : ImageFeatures
  {
    /// <summary>
    /// not supported in this limited demo.
    /// </summary>
    /// <param name="image"></param>
    /// <returns></returns>
    public override int Calculate(Picture image)
    {
      // Always throws, so choosing wavelet features ends in the caller's exception handling.
      throw (new Exception("not supported in this limited demo. contact www.vendor.example for more details"));
    }
  }
}

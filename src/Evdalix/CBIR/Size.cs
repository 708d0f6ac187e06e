/*
 * Size feature type whose Calculate always throws, so selecting it yields an exception, not a
 * feature vector.
 */
using System;

using Evdalix.Utils;

using Evdalix.Imaging;

namespace Evdalix.CBIR
{
  [Serializable()]
  public class Size : ImageFeatures
  {
    public override int Calculate(Picture image)
    {
      throw (new Exception("not supported in this limited demo. contact www.vendor.example for more details"));
    }
  }
}

/*
 * Statistics feature type that declares the option sets for texture statistics: angles in degrees,
 * first-order and second-order measure names, and run-length measures. Calculate always throws, so
 * none of them is computed here.
 */
using System;

using Evdalix.Utils;

using Evdalix.Imaging;

namespace Evdalix.CBIR
{
  [Serializable()]
  public class Statistics : ImageFeatures
  {
    /// <summary>
    /// Each member's value is its angle in degrees, so casting to int gives 0, 45, 90 or 135.
    /// </summary>
    public enum Angle
    {
      Theta0 = 0,
      Theta45 = 45,
      Theta90 = 90,
      Theta135 = 135
    };

    /// <summary>
    /// Members are numbered from 0 in declaration order, e.g. Mean is 2 and Kurtosis 5.
    /// </summary>
    public enum Stats1stOrder
    {
      Min,
      Max,
      Mean,
      Std,
      Skewness,
      Kurtosis
    };

    /// <summary>
    /// Fourteen members numbered 0 to 13; Entropy here is an enum member, distinct from the Entropy
    /// feature class in this namespace.
    /// </summary>
    public enum Stats2ndOrder
    {
      Angular2ndMomentum,
      Contrast,
      Correlation,
      SumOfSquaresVars,
      InverseDifferenceMoment,
      Homogeneity,
      SumAverage,
      SumVariance,
      SumEntropy,
      Entropy,
      DifferenceVariance,
      DifferenceEntropy,
      InformationMeasures1,
      InformationMeasures2
    };

    /// <summary>
    /// RunLength Method for Texture Classification
    /// </summary>
    public enum StatsRunLength
    {
      ShortRunEmphasis,
      LongRunEmphasis,
      GrayLevelNonUniformity,
      RunLengthNonUniformity,
      RunPercentage,
      LowGrayLevelRunEmphasis,
      HighGrayLevelRunEmphasis,
      ShortRunLowGrayLevelEmphasis,
      ShortRunHighGrayLevelEmphasis,
      LongRunLowGrayLevelEmphasis,
      LongRunHighGrayLevelEmphasis
    };

    /// <summary>
    /// not supported in this limited demo.
    /// </summary>
    /// <param name="image"></param>
    /// <returns></returns>
    public override int Calculate(Picture image)
    {
      throw (new Exception("not supported in this limited demo. contact www.vendor.example for more details"));
    }
  }
}

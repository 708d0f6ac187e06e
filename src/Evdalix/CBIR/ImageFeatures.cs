using System;

namespace Evdalix.CBIR
{
  /// <summary>
  /// Base class for all feature kinds. Calculate fills features, which stays null until a
  /// successful run.
  /// </summary>
  [Serializable()]
  public abstract class ImageFeatures
  {
    /// <summary>
    /// Each value is the number of grid cells per side, e.g. G4x4 = 4 means 16 cells. G1 means the
    /// whole image.
    /// </summary>
    public enum ImageGridSubdivision
    {
      G1 = 1,
      G2x2 = 2,
      G4x4 = 4,
      G8x8 = 8,
      G16x16 = 16
    };

    public enum Type
    {
      RawData,
      Histogram,
      Profile,
      Size,
      Edges,
      Entropy,
      Wavelets,
      Statistics
    };

    protected double[]              features;
    protected ImageGridSubdivision  subdivision = ImageGridSubdivision.G1;

    /// <summary>
    /// calculates features
    /// </summary>
    /// <param name="image">Picture instance</param>
    /// <returns>-1 for ERROR, 0 for OK</returns>
    public abstract int Calculate(Imaging.Picture image);

    /* ==================== PROPERTIES ==================== */

    /// <summary>
    /// calculated features as a single vector
    /// </summary>
    public double[] Features
    {
      get
      {
        return (features);
      }
    }

    /// <summary>
    /// image subdivisions
    /// </summary>
    public ImageGridSubdivision Subdivision
    {
      get
      {
        return (subdivision);
      }
      set
      {
        this.subdivision = value;
      }
    }
  }
}

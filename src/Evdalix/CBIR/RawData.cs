/*
 * Flattens a picture's channel matrices into one feature vector of values scaled to 0..1.
 * Calculate chooses the gray or color layout from the picture's color model, which GetRgb sets;
 * any exception is traced, written to the error log and turned into -1.
 */
using System;

using System.Diagnostics;
using Evdalix.Utils;

using Evdalix.Imaging;

namespace Evdalix.CBIR
{
  /// <summary>
  /// Raw Data
  /// </summary>
  [Serializable()]
  public class RawData : ImageFeatures
  {
    /// <summary>
    /// calculates features using RawData method
    /// </summary>
    /// <param name="image">Picture instance</param>
    /// <returns>-1 for ERRORS, 0 otherwise</returns>
    public override int Calculate(Picture image)
    {
      int result;
      try
      {
        // ColorModel stays null until GetRgb has filled the channel matrices, hence the null case
        // below.
        switch (image.ColorModel)
        {
          case ColorSpace.Model.Gray: GrayData(image); break;
          case ColorSpace.Model.Rgb:
          // Every color model goes through ColorData, which reads whatever R, G and B currently
          // hold; after RgbToYCrCb, for instance, they hold Y, Cr and Cb.
          case ColorSpace.Model.YCrCb:
          case ColorSpace.Model.Hsl:
          case ColorSpace.Model.Hsv:
          case ColorSpace.Model.Yiq:
          case ColorSpace.Model.Hmmd:
          case ColorSpace.Model.CieXyz:
          case ColorSpace.Model.CiexyY:
          case ColorSpace.Model.CieLab:
          case ColorSpace.Model.CieLuv: ColorData(image); break;
          case null: throw (new Exception("image.ColorModel = null. Call image.GetRgb() first."));
          default: throw (new Exception("unsupported image.ColorModel."));
        }
        result = (0);
      }
      catch (Exception ex)
      {
        Trace.WriteLine(
          String.Format(
          "ImageFeatures.RawData.Calculate({0}) {1}", image.Name, ex.Message));

        ErrorLog.Write(
          String.Format(
          "ImageFeatures.RawData.Calculate({0}) {1}", image.Name, ex.Message));

        // On failure features keeps an earlier vector, or a freshly allocated one only partly
        // filled if the copy loop threw.
        result = (-1);
      }
      return (result);
    }

    void GrayData(Picture image)
    {
      // The gray layout sizes itself from Y alone.
      int rows = image.Y.GetLength(0);
      int cols = image.Y.GetLength(1);

      features = new double[rows * cols];
      int k = 0;

      for (int i = 0; i < rows; i++)
      {
        for (int j = 0; j < cols; j++)
        {
          // Row-major order puts pixel (i, j) at i*cols + j, so a 16x16 image gives 256 values;
          // dividing by 255.0 maps 0..255 to 0..1, e.g. 128 becomes about 0.502.
          features[k++] = image.Y[i, j] / 255.0;
        }
      }
    }

    void ColorData(Picture image)
    {
      // Dimensions come from R, and G, B and Y are assumed to have the same size.
      int rows = image.R.GetLength(0);
      int cols = image.R.GetLength(1);
      int bands = 3;

      // Hmmd adds a fourth band read from Y, so a 16x16 image gives 1024 values instead of 768.
      if (image.ColorModel == ColorSpace.Model.Hmmd)
      {
        bands = 4;
      }

      features = new double[bands * rows * cols];
      int k = 0;

      // Band-major order: all of band 0, then band 1, and so on, so value (b, i, j) sits at
      // b*rows*cols + i*cols + j.
      for (int b = 0; b < bands; b++)
      {
        for (int i = 0; i < rows; i++)
        {
          for (int j = 0; j < cols; j++)
          {
            if (b == 0) { features[k++] = image.R[i, j] / 255.0; }
            else if (b == 1) { features[k++] = image.G[i, j] / 255.0; }
            else if (b == 2) { features[k++] = image.B[i, j] / 255.0; }
            else if (b == 3) { features[k++] = image.Y[i, j] / 255.0; }
          }
        }
      }
    }
  }
}

using System;

namespace Evdalix.Imaging
{
  /// <summary>
  /// Static RGB conversions over per-channel byte matrices indexed [row, column]. Each channel
  /// passed in must be at least as large as r, because r alone sets the loop bounds.
  /// </summary>
  public static class ColorSpace
  {
    public enum Model
    {
      Gray,
      None = Gray,
      Rgb,
      YCrCb,
      Hsl,
      Hsv,
      Yiq,
      Hmmd,
      CieXyz,
      CiexyY,
      CieLab,
      CieLuv
    };

    public enum Channel
    {
      Gray,
      Red,
      Green,
      Blue
    };

    /// <summary>
    /// Luma weights for gray. They sum to 0.9999, so white (255,255,255) gives 254.97, which rounds
    /// to 255 and never overflows a byte.
    /// </summary>
    static readonly double[] Rgb2Gray = new double[] 
      {0.2989, 0.587, 0.114};

    /// <summary>
    /// http://en.wikipedia.org/wiki/YCbCr
    /// http://www.mathworks.com/access/helpdesk/help/toolbox/images/color_space_co.html#376254
    /// std def
    /// RgbToYCrCb[0,0] = 0.299d;RgbToYCrCb[0,1] = 0.587d;RgbToYCrCb[0,2] = 0.114d;
    /// RgbToYCrCb[1,0] = -0.168736d;RgbToYCrCb[1,1] = -0.331264d;RgbToYCrCb[1,2] = 0.5d;
    /// RgbToYCrCb[2,0] = 0.5d;RgbToYCrCb[2,1] = -0.418688d;RgbToYCrCb[2,2] = -0.081312d;
    /// </summary>
    static readonly double[,] Rgb2YCrCb = new double[,] 
      {{0.2567882352941176,0.5041294117647058,0.09790588235294118},
       {-0.1482235294117647,-0.2909921568627451,0.4392156862745098},
       {0.4392156862745098,-0.36778823529411764,-0.07142745098039215}};

    /// <summary>
    /// With the matrix above, the weights are the standard ones scaled by 219/255 for the first row
    /// and 224/255 for the others, e.g. 0.299*219/255 = 0.25679. Adding these offsets maps 0..255
    /// input to 16..235 for the first output and 16..240 for the other two.
    /// </summary>
    static readonly double[] Rgb2YCrCbOffset = new double[] 
      {16,128,128};

    /// <summary>
    /// convert RGB to GRAY using 0.2989*R + 0.587*G + 0.114*B,
    /// store the result in the Y channel
    /// </summary>
    /// <param name="r">red</param>
    /// <param name="g">green</param>
    /// <param name="b">blue</param>
    public static void RgbToGray(byte[,] r, byte[,] g, byte[,] b, byte[,] y)
    {
      // g, b and y must have at least r's dimensions, or indexing throws.
      int nrRows = r.GetLength(0);
      int nrCols = r.GetLength(1);

      double sum;

      for (int i = 0; i < nrRows; i++)
      {
        for (int j = 0; j < nrCols; j++)
        {
          sum = Rgb2Gray[0]*Convert.ToDouble(r[i,j]) +
                Rgb2Gray[1]*Convert.ToDouble(g[i,j]) +
                Rgb2Gray[2]*Convert.ToDouble(b[i,j]);

          // Convert.ToByte rounds to nearest, with halves going to the even value. It would throw
          // outside 0..255, which these weights cannot reach.
          y[i, j] = Convert.ToByte(sum);
        }
      }
    }

    /// <summary>
    /// convert RGB to YCrCb using the Rgb2YCrCb matrix and offsets,
    /// replace RGB with YCrCb
    /// </summary>
    /// <param name="r">red</param>
    /// <param name="g">green</param>
    /// <param name="b">blue</param>
    public static void RgbToYCrCb(byte[,] r, byte[,] g, byte[,] b)
    {
      // Converts in place. Afterwards r holds the first matrix row's result, g the second and b
      // the third, so the RGB values are lost. ColorModel is not changed here; the caller must set
      // it.
      int nrRows = r.GetLength(0);
      int nrCols = r.GetLength(1);

      double y, cr, cb;

      for (int i = 0; i < nrRows; i++)
      {
        for (int j = 0; j < nrCols; j++)
        {
          // Worked example: white gives 219 + 16 = 235. Each of the other two rows sums to zero,
          // so they give exactly 128.
          y = Rgb2YCrCb[0, 0] * Convert.ToDouble(r[i, j]) +
              Rgb2YCrCb[0, 1] * Convert.ToDouble(g[i, j]) +
              Rgb2YCrCb[0, 2] * Convert.ToDouble(b[i, j]) +
              Rgb2YCrCbOffset[0];

          cr = Rgb2YCrCb[1, 0] * Convert.ToDouble(r[i, j]) +
               Rgb2YCrCb[1, 1] * Convert.ToDouble(g[i, j]) +
               Rgb2YCrCb[1, 2] * Convert.ToDouble(b[i, j]) +
               Rgb2YCrCbOffset[1];

          cb = Rgb2YCrCb[2, 0] * Convert.ToDouble(r[i, j]) +
               Rgb2YCrCb[2, 1] * Convert.ToDouble(g[i, j]) +
               Rgb2YCrCb[2, 2] * Convert.ToDouble(b[i, j]) +
               Rgb2YCrCbOffset[2];

          // Results are stored only after all three sums are computed, because each sum still
          // needs this pixel's original r, g and b.
          r[i,j] = Convert.ToByte(y);
          g[i,j] = Convert.ToByte(cr);
          b[i,j] = Convert.ToByte(cb);
        }
      }
    }

    /// <summary>
    /// not supported in this limited demo.
    /// </summary>
    /// <param name="r"></param>
    /// <param name="g"></param>
    /// <param name="b"></param>
    public static void RgbToHsl(byte[,] r, byte[,] g, byte[,] b)
    {
      // This and every conversion below always throw, so choosing any of these models always
      // fails.
      throw (new Exception("not supported in this limited demo. contact www.vendor.example for more details"));
    }

    /// <summary>
    /// not supported in this limited demo.
    /// </summary>
    /// <param name="r"></param>
    /// <param name="g"></param>
    /// <param name="b"></param>
    public static void RgbToHsv(byte[,] r, byte[,] g, byte[,] b)
    {
      throw (new Exception("not supported in this limited demo. contact www.vendor.example for more details"));
    }

    /// <summary>
    /// not supported in this limited demo.
    /// </summary>
    /// <param name="r"></param>
    /// <param name="g"></param>
    /// <param name="b"></param>
    public static void RgbToYiq(byte[,] r, byte[,] g, byte[,] b)
    {
      throw (new Exception("not supported in this limited demo. contact www.vendor.example for more details"));
    }

    /// <summary>
    /// not supported in this limited demo.
    /// </summary>
    /// <param name="r"></param>
    /// <param name="g"></param>
    /// <param name="b"></param>
    /// <param name="d"></param>
    public static void RgbToHmmd(byte[,] r, byte[,] g, byte[,] b, byte[,] d)
    {
      throw (new Exception("not supported in this limited demo. contact www.vendor.example for more details"));
    }

    /// <summary>
    /// not supported in this limited demo.
    /// </summary>
    /// <param name="r"></param>
    /// <param name="g"></param>
    /// <param name="b"></param>
    public static void RgbToCieXyz(byte[,] r, byte[,] g, byte[,] b)
    {
      throw (new Exception("not supported in this limited demo. contact www.vendor.example for more details"));
    }

    /// <summary>
    /// not supported in this limited demo.
    /// </summary>
    /// <param name="r"></param>
    /// <param name="g"></param>
    /// <param name="b"></param>
    public static void RgbToCiexyY(byte[,] r, byte[,] g, byte[,] b)
    {
      throw (new Exception("not supported in this limited demo. contact www.vendor.example for more details"));
    }

    /// <summary>
    /// not supported in this limited demo.
    /// </summary>
    /// <param name="r"></param>
    /// <param name="g"></param>
    /// <param name="b"></param>
    public static void RgbToCieLab(byte[,] r, byte[,] g, byte[,] b)
    {
      throw (new Exception("not supported in this limited demo. contact www.vendor.example for more details"));
    }

    /// <summary>
    /// not supported in this limited demo.
    /// </summary>
    /// <param name="r"></param>
    /// <param name="g"></param>
    /// <param name="b"></param>
    public static void RgbToCieLuv(byte[,] r, byte[,] g, byte[,] b)
    {
      throw (new Exception("not supported in this limited demo. contact www.vendor.example for more details"));
    }
  }
}

using System;

using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

using Evdalix.Utils;

namespace Evdalix.Imaging
{
  /// <summary>
  /// An image loaded from disk together with its channel matrices. Call FromFile, optionally
  /// ToThumbnail, then GetRgb before reading R, G, B, Y or ColorModel.
  /// </summary>
  public class Picture
  {
    string                name = String.Empty;
    Bitmap                image;
    int                   width;
    int                   height;

    /// <summary>
    /// Null until GetRgb runs or a caller sets it. Other code treats null as "channel matrices not
    /// filled yet".
    /// </summary>
    ColorSpace.Model?     colorModel = null;

    byte[,]               r;
    byte[,]               g;
    byte[,]               b;
    byte[,]               y;

    bool?                 isColor = null;
    bool?                 isThumbnail = null;

    /// <summary>
    /// file name
    /// </summary>
    public string Name
    {
      get
      {
        return (name);
      }
    }

    /// <summary>
    /// Bitmap
    /// </summary>
    public Bitmap Image
    {
      get
      {
        return (image);
      }
    }

    /// <summary>
    /// image width
    /// </summary>
    public int Width
    {
      get
      {
        return (this.width);
      }
    }

    /// <summary>
    /// image height
    /// </summary>
    public int Height
    {
      get
      {
        return (this.height);
      }
    }

    /// <summary>
    /// color model of this instance
    /// </summary>
    public ColorSpace.Model? ColorModel
    {
      get
      {
        return (this.colorModel);
      }
      set
      {
        this.colorModel = value;
      }
    }

    /// <summary>
    /// red channel
    /// </summary>
    public byte[,] R
    {
      get
      {
        return (r);
      }
    }

    /// <summary>
    /// green channel
    /// </summary>
    public byte[,] G
    {
      get
      {
        return (g);
      }
    }

    /// <summary>
    /// blue channel
    /// </summary>
    public byte[,] B
    {
      get
      {
        return (b);
      }
    }

    /// <summary>
    /// grayscale channel
    /// </summary>
    public byte[,] Y
    {
      get
      {
        return (y);
      }
    }

    /// <summary>
    /// true if the image is a color image (i.e., R, G and B differ somewhere)
    /// </summary>
    public bool? IsColor
    {
      get
      {
        return (this.isColor);
      }
    }

    /// <summary>
    /// true if this instance is a thumbnail of the original image
    /// </summary>
    public bool? IsThumbnail
    {
      get
      {
        return (this.isThumbnail);
      }
    }

    /// <summary>
    /// read a file from disk
    /// </summary>
    /// <param name="name">file to open</param>
    /// <returns>0 if OK, -1 if ERROR</returns>
    public int FromFile(string name)
    {
      // Cleared first so that a failed load does not keep the previous file's name.
      this.name = String.Empty;
      this.image = null;

      try
      {
        image = new Bitmap(name);

        // convert any bitmap in 24 bbp RGB format
        if (image.PixelFormat != PixelFormat.Format24bppRgb)
        {
          // GetRgb reads exactly 3 bytes per pixel, so every other format, including 32bpp and
          // indexed ones, is converted here. The bitmap read from the file is then released.
          Bitmap original = image;
          this.image = image.Clone(
            new Rectangle(0, 0, this.image.Width, this.image.Height), 
            PixelFormat.Format24bppRgb);
          original.Dispose();
        }

        this.name = name;
        this.isThumbnail = false;

        this.width = image.Width;
        this.height = image.Height;
        
        return (0);
      }
      catch (Exception ex)
      {
        Trace.WriteLine(
          String.Format(
          "Picture.FromFile({0}) {1}", name, ex.Message));

        ErrorLog.Write(
          String.Format(
          "Picture.FromFile({0}) {1}", name, ex.Message));

        return (-1);
      }
    }

    /// <summary>
    /// GetThumbnailImage requires this delegate. Returning false means the thumbnail is never
    /// aborted.
    /// </summary>
    bool ThumbnailCallback()
    {
      return false;
    }

    /// <summary>
    /// computes a thumbnail using GetThumbnailImage() method
    /// </summary>
    /// <param name="width">thumbnail width </param>
    /// <param name="height">thumbnail width </param>
    /// <returns></returns>
    public int ToThumbnail(int width, int height)
    {
      try
      {
        if (this.image == null)
        {
          throw (
            new Exception(
            "this.image = null. Call Picture.FromFile(name) first."));
        }

        Image.GetThumbnailImageAbort callback =
          new Image.GetThumbnailImageAbort(this.ThumbnailCallback);

        // The full-size bitmap, the thumbnail and its copy are released once the 24bpp clone exists.
        Bitmap previous = image;
        Image newImage =
          image.GetThumbnailImage(width, height, callback, IntPtr.Zero);

        // Width and Height keep the values set by FromFile. GetRgb sizes the channels from the
        // bitmap itself, so the channels follow the thumbnail size.
        image = new Bitmap(newImage);
        newImage.Dispose();

        // convert any bitmap in 24 bbp RGB format
        Bitmap copy = image;
        this.image = image.Clone(
          new Rectangle(0, 0, this.image.Width, this.image.Height),
          PixelFormat.Format24bppRgb);
        copy.Dispose();
        previous.Dispose();

        this.isThumbnail = true;

        return (0);
      }
      catch (Exception ex)
      {
        Trace.WriteLine(
          String.Format(
          "Picture.ToThumbnail() {0}", ex.Message));

        ErrorLog.Write(
          String.Format(
          "Picture.ToThumbnail() {0}", ex.Message));

        return (-1);
      }
    }

    /// <summary>
    /// gets 24bbp RGB image and fill in R,G,B and Y matrices
    /// </summary>
    /// <returns>-1 for ERROR, 0 otherwise</returns>
    public int GetRgb()
    {
      int result;
      try
      {
        if (this.image == null)
        {
          throw (
            new Exception(
            "this.image = null. Call Picture.FromFile(name) first."));
        }

        // Locks as 24bpp whatever the bitmap's own format (a Clone or a thumbnail may keep 32bpp),
        // so GDI+ hands over the 3-bytes-per-pixel layout the loop below depends on.
        BitmapData imageData = image.LockBits(
          new Rectangle(0, 0, image.Width, image.Height),
          ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);

        IntPtr pointer = imageData.Scan0;

        // Declare an array to hold the bytes of the bitmap. 
        int length = imageData.Height * imageData.Stride;
        // Stride includes row padding up to a multiple of 4 bytes. A 10-pixel row uses 30 bytes
        // but has stride 32, and length counts that padding too.
        byte[] rgbValues = new byte[length];

        // copy the RGB values into the array
        try
        {
          Marshal.Copy(pointer, rgbValues, 0, length);
        }
        finally
        {
          // Unlocked in finally so a failed copy never leaves the bitmap locked. imageData's
          // Width, Height and Stride remain readable afterwards.
          image.UnlockBits(imageData);
        }

        // =================================================

        r = new byte[imageData.Height, imageData.Width];
        g = new byte[imageData.Height, imageData.Width];
        b = new byte[imageData.Height, imageData.Width];
        y = new byte[imageData.Height, imageData.Width];

        // isColor
        isColor = false;
        // Starts as gray and switches to Rgb at the first pixel whose channels differ. Once color
        // is found, later pixels are not checked again.
        colorModel = ColorSpace.Model.Gray;

        for (int i = 0; i < imageData.Height; i++)
        {
          // Each row starts at i * Stride rather than i * Width * 3, which skips the padding
          // bytes.
          int indxStart = i * imageData.Stride;

          for (int j = 0; j < imageData.Width; j++)
          {
            // Windows bitmaps are stored in BGR format !!!
            b[i, j] = rgbValues[indxStart++];
            g[i, j] = rgbValues[indxStart++];
            r[i, j] = rgbValues[indxStart++];

            // if this instance is not already color, check if it is
            if (isColor == false)
            {
              if (r[i, j] != g[i, j] ||
                  r[i, j] != b[i, j] ||
                  g[i, j] != b[i, j])
              {
                isColor = true;
                colorModel = ColorSpace.Model.Rgb;
              }
            }
          }
        }

        // grayscale intensity: the weighted luma of R, G and B (equal to R for a gray image)
        ColorSpace.RgbToGray(r, g, b, y);

        result = (0);
      }
      catch (Exception ex)
      {
        Trace.WriteLine(
          String.Format(
          "Picture.GetRgb() {0}", ex.Message));

        ErrorLog.Write(
          String.Format(
          "Picture.GetRgb() {0}", ex.Message));

        result = (-1);
      }
      return (result);
    }

    /// <summary>
    /// saves as TXT a color channel
    /// </summary>
    /// <param name="fileName">full path of file to save</param>
    /// <param name="colorChannel">color channel to save</param>
    /// <returns></returns>
    public int SaveColorChannel(string fileName, ColorSpace.Channel colorChannel)
    {
      int result;
      try
      {
        // Only GetRgb or a caller sets ColorModel, so null means the channel matrices were never
        // filled.
        if (this.colorModel == null)
        {
          throw (
            new Exception(
            "this.r,g,b,y = null. Call Picture.GetRgb() first."));
        }

        // Gray, and any channel not listed below, writes the Y matrix.
        byte[,] channel = y;

        // check the color channel of interest
        switch (colorChannel)
        {
          case ColorSpace.Channel.Red: channel = r; break;
          case ColorSpace.Channel.Green: channel = g; break;
          case ColorSpace.Channel.Blue: channel = b; break;
        }

        // An existing file is overwritten. Each image row becomes one text line.
        using (StreamWriter streamWriter = new StreamWriter(fileName))
        {
          for (int i = 0; i < this.image.Height; i++)
          {
            for (int j = 0; j < this.image.Width; j++)
            {
              // Each value is right-aligned in 3 characters and followed by a space, e.g. 7 is
              // written as "  7 ".
              streamWriter.Write("{0,3:D} ", channel[i, j]);
            }
            streamWriter.WriteLine();
          }
        }

        result = (0);
      }
      catch (Exception ex)
      {
        Trace.WriteLine(
          String.Format(
          "Picture.SaveChannel({0}) {1}", fileName, ex.Message));

        ErrorLog.Write(
          String.Format(
          "Picture.GetRgb({0}) {1}", fileName, ex.Message));

        result = (-1);
      }
      return (result);
    }
  }
}

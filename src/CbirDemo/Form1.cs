/*
 * Runs a one-off feature extraction when the button is clicked: builds a list holding one file
 * name, configures a Cbir instance with YCrCb color, 16x16 size, one grid cell and raw-data
 * features, and shows the returned code.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Evdalix;
using Evdalix.Imaging;
using Evdalix.CBIR;
using Evdalix.Utils;

namespace CbirDemo
{
  public partial class Form1 : Form
  {
    public Form1()
    {
      InitializeComponent();
    }

    private void openImageButton_Click(object sender, EventArgs e)
    {
      List<string> filenames = new List<string>();
      filenames.Add("image.jpg");
      
      Cbir cbir = new Cbir(
        ColorSpace.Model.YCrCb,
        Cbir.ImageSize.S16x16,
        ImageFeatures.ImageGridSubdivision.G1,
        ImageFeatures.Type.RawData);

      int result = cbir.ExtractFeatures(filenames);

      // Only a result of exactly 1 shows "ok"; every other value shows "failed".
      if (result == 1)
      {
        MessageBox.Show("ok");
      }
      else
      {
        MessageBox.Show("failed");
      }
    }
  }
}

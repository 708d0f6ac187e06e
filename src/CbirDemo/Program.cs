/*
 * Enables visual styles, makes new controls default to GDI text rendering, then runs Form1 until
 * it closes.
 */
using System;
using System.Windows.Forms;

namespace CbirDemo
{
  static class Program
  {
    [STAThread]
    static void Main()
    {
      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);
      Application.Run(new Form1());
    }
  }
}

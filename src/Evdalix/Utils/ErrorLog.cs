/*
 * Appends timestamped messages to a log file, error.log in the startup folder unless FileName is
 * changed. Each Write opens, appends and closes the file; if that fails, the error is traced and
 * shown in a message box.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;

namespace Evdalix.Utils
{
  public static class ErrorLog
  {
    static string fileName = Application.StartupPath + @"\error.log";

    public static string FileName
    {
      get
      {
        return (ErrorLog.fileName);
      }

      set
      {
        ErrorLog.fileName = value;
      }
    }

    public static void Write(string message)
    {
      try
      {
        using (StreamWriter streamWriter = new StreamWriter(fileName, true))
        {
          streamWriter.WriteLine(
            "{0} - {1}",
            DateTime.Now.ToString(),
            message);
        }
      }
      catch (Exception ex)
      {
        Trace.WriteLine(ex.Message);
        MessageBox.Show(ex.Message, "Error.");
      }
    }
  }
}

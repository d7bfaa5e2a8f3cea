/*
 * Appends error and message entries to a text log under a fixed folder on drive C, creating the
 * folder and file when needed. Both methods build the same file name and catch every exception, so
 * a logging failure never reaches the caller.
 */
using System;
using System.IO;

namespace LANLEFEN
{
    /// <summary>
    /// Writes exception details to a daily text file under C:\VALVANIX_ADDIN_Logs\.
    /// </summary>
    public class LogManager
    {
        public static void LogError(Exception exception, string method = "")
        {
            try
            {

                StreamWriter logWriter;
                FileStream logStream = null;
                DirectoryInfo logDirInfo = null;
                FileInfo logFileInfo;
                string logFilePath = @"C:\VALVANIX_ADDIN_Logs\";
                // Today is midnight, so the hh_mm part always renders as 12_00, and the file name
                // changes only once per day.
                logFilePath = logFilePath + "Log-" + System.DateTime.Today.ToString("MM-dd-yyyy_hh_mm") + ".txt";
                logFileInfo = new FileInfo(logFilePath);
                logDirInfo = new DirectoryInfo(logFileInfo.DirectoryName);
                if (!logDirInfo.Exists)
                    logDirInfo.Create();
                // A missing file is created; an existing one is opened in append mode so earlier
                // entries are kept.
                if (!logFileInfo.Exists)
                    logStream = logFileInfo.Create();
                else
                    logStream = new FileStream(logFilePath, FileMode.Append);

                logWriter = new StreamWriter(logStream);

                logWriter.WriteLine("------");
                logWriter.WriteLine("Date Time: " + System.DateTime.Now.ToString("MM-dd-yyyy - hh:mm:ss tt"));
                logWriter.WriteLine(exception.ToString());
                logWriter.WriteLine("------");

                logWriter.Flush();
                // Closing the writer also closes the underlying stream, which releases the file.
                logWriter.Close();
            }
            catch (Exception)
            { }
        }

        public static void LogMessage(string Message, string method = "")
        {
            try
            {
                // Same daily file as LogError.
                string logFilePath = @"C:\VALVANIX_ADDIN_Logs\Log-" + System.DateTime.Today.ToString("MM-dd-yyyy_hh_mm") + ".txt";
                Directory.CreateDirectory(Path.GetDirectoryName(logFilePath));
                // Each call writes one line holding the timestamp, the method, then the message;
                // AppendAllText creates the file if it is absent.
                File.AppendAllText(logFilePath, System.DateTime.Now.ToString("MM-dd-yyyy - hh:mm:ss tt") + " " + method + " " + Message + Environment.NewLine);
            }
            catch (Exception)
            { }
        }


    }
}

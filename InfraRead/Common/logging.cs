/*
 * Appends one timestamped INFO or ERROR line per call to a daily log file in a log folder under
 * the local application data directory, named after the entry assembly.
 */
using System;
using System.IO;
using System.Reflection;

namespace TelmeRa
{
    /// <summary>
    /// Appends lines to %LOCALAPPDATA%\InfraRead\log\yyyyMMdd.log.
    /// </summary>
    public class logging
    {
        private static readonly object locker = new object();

        public void WriterLine(string message, bool isError)
        {
            try
            {
                string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                string dir = Path.Combine(folder, Assembly.GetEntryAssembly().GetName().Name, "log");
                Directory.CreateDirectory(dir);
                string line = string.Format("{0:yyyy-MM-dd HH:mm:ss} {1} {2}", DateTime.Now, isError ? "ERROR" : "INFO", message);
                // The static lock serialises appends from all instances in the process; every
                // failure inside the try is swallowed, so a call never throws.
                lock (locker)
                {
                    File.AppendAllText(Path.Combine(dir, DateTime.Now.ToString("yyyyMMdd") + ".log"), line + Environment.NewLine);
                }
            }
            catch
            {
            }
        }
    }
}

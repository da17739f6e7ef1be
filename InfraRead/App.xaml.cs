using System;
using System.IO;
using System.Windows;
using DBUtility;

namespace TelmeRa
{
    /// <summary>
    /// Start: InfraRead.exe [file.hir | file.rephir]
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            //the file as a full path, then the program's folder as the current one: PageMain loads "Resource\X.png" relative to it
            string file = e.Args.Length > 0 ? Path.GetFullPath(e.Args[0]) : null;
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            xmlConfig.EnsureConfig();
            // Created only for its constructor's side effects; the instance is discarded.
            new SQLiteOpenHelper();
            TelmeRa.MainWindow main = new TelmeRa.MainWindow();
            // Null when started without an argument; set before Show.
            main.StartupFile = file;
            MainWindow = main;
            main.Show();
        }
    }
}

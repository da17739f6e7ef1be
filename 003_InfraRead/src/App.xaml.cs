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
            xmlConfig.EnsureConfig();
            new SQLiteOpenHelper();
            TelmeRa.MainWindow main = new TelmeRa.MainWindow();
            main.TempDuty = e.Args.Length > 0 ? e.Args[0] : null;
            MainWindow = main;
            main.Show();
        }
    }
}

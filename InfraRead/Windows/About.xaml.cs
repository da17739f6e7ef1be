/*
 * Fills the window on load with the running assembly's name and version, the version after the
 * "lblVersion" resource text. The logo is loaded from the pack resource Resource/<assembly
 * name>.png, so renaming the assembly needs a matching image.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;

namespace TelmeRa
{
    /// <summary>
    /// Name, version and logo of the program.
    /// </summary>
    public partial class About : Window
    {
        public About()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            AssemblyName name = Assembly.GetExecutingAssembly().GetName();
            txtName.Text = name.Name;
            txtVersion.Text = (FindResource("lblVersion") as string) + " " + name.Version;
            imgLogo.Source = new BitmapImage(new Uri(string.Format("pack://application:,,,/Resource/{0}.png", name.Name)));
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}

using System.Windows;

namespace TelmeRa
{
    /// <summary>
    /// Tells that a report takes at most 400 images.
    /// </summary>
    public partial class D400Window : Window
    {
        public D400Window()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Closing by the title bar instead makes ShowDialog return false.
            DialogResult = true;
        }
    }
}

/*
 * Modal quit confirmation read through ShowDialog: OK sets DialogResult true, which also closes
 * it, and Cancel sets false.
 */
using System.Windows;

namespace TelmeRa
{
    /// <summary>
    /// Asks whether to quit; DialogResult true = quit.
    /// </summary>
    public partial class QuitWindow : Window
    {
        public QuitWindow()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}

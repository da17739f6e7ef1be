using System.ComponentModel;
using System.Windows;

namespace TelmeRa
{
    /// <summary>
    /// Shows the progress of a picture coming from the Bluetooth meter (lbl_Progess); MainWindow shows and hides it.
    /// </summary>
    public partial class IRImageProcess : Window
    {
        public IRImageProcess()
        {
            InitializeComponent();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // reused for every transfer: hide instead of closing
            e.Cancel = true;
            // A closed Window cannot be shown again, so it has to survive the close.
            Visibility = Visibility.Hidden;
        }
    }
}

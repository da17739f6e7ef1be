using System.Windows;

namespace TelmeRa
{
    /// <summary>
    /// Tells that videos and reports among the selected files are left out of a new report; DialogResult true = go on.
    /// </summary>
    public partial class CreatWindow : Window
    {
        public CreatWindow()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window. Closing by the title bar makes ShowDialog
            // return false, which means stop.
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}

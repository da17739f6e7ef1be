using System.Windows;

namespace TelmeRa
{
    /// <summary>
    /// Asks whether to save the changed image; DialogResult true = save.
    /// </summary>
    public partial class SaveWindow : Window
    {
        public SaveWindow()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog then returns false, the same as closing by the title bar.
            DialogResult = false;
        }
    }
}

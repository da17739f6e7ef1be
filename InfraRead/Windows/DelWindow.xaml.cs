using System.Windows;

namespace TelmeRa
{
    /// <summary>
    /// Asks whether to move the selected files to the recycle bin (TipText names them); DialogResult true = delete.
    /// </summary>
    public partial class DelWindow : Window
    {
        public DelWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// what is to be deleted
        /// </summary>
        public string TipText
        {
            get { return txtTip.Text; }
            // The text is shown as given; the caller builds the list of file names.
            set { txtTip.Text = value; }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing by the title bar also makes ShowDialog return false, so the files stay.
            DialogResult = false;
        }
    }
}

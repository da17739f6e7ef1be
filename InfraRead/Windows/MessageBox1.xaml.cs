/*
 * Builds a modal OK/Cancel question box in one static call and returns ShowDialog's result. OK
 * gives true and Cancel gives false, and closing the window any other way also gives false because
 * DialogResult is then never set.
 */
using System.Windows;

namespace TelmeRa
{
    /// <summary>
    /// A question with OK/Cancel: MessageBox1.Show(content, message) is true for OK.
    /// </summary>
    public partial class MessageBox1 : Window
    {
        public MessageBox1()
        {
            InitializeComponent();
        }

        public static bool? Show(string content, string message)
        {
            MessageBox1 box = new MessageBox1();
            box.txtMessage.Text = message;
            box.txtContent.Text = content;
            // An empty or null content hides the upper text, so only the message shows.
            box.txtContent.Visibility = string.IsNullOrEmpty(content) ? Visibility.Collapsed : Visibility.Visible;
            // Only a main window that is showing is made the owner, since a window that was never
            // shown cannot own a dialog; otherwise the box centres on the screen.
            if (Application.Current != null && Application.Current.MainWindow != null && Application.Current.MainWindow.IsVisible)
            {
                box.Owner = Application.Current.MainWindow;
            }
            else
            {
                box.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            return box.ShowDialog();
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

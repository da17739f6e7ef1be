using System.Windows;

namespace TelmeRa
{
    /// <summary>
    /// Progress of a long job (report loading, data export); testPro runs 0-100, the job closes it.
    /// </summary>
    public partial class ProgressWin : Window
    {
        public ProgressWin()
        {
            InitializeComponent();
        }
    }
}

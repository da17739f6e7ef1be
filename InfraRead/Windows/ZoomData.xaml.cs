using System;
using System.Windows;
using ZedGraph;

namespace TelmeRa
{
    /// <summary>
    /// ZoomData.xaml 的交互逻辑: shows the page's chart large; the chart control goes back to its caller on close
    /// </summary>
    public partial class ZoomData : Window
    {
        public ZoomData(ZedGraphControl zedGraphControl)
        {
            InitializeComponent();
            zedHost.Child = zedGraphControl;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Detaches the chart so the caller can host it again, since a control can have only
            // one parent.
            zedHost.Child = null;
        }
    }
}

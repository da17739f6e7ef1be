using System.Windows.Controls;

namespace TelmeRa
{
    /// <summary>
    /// ReportVisImage.xaml 的交互逻辑: 报告页的可见光图像 (PageRpt2 PART_VL)
    /// </summary>
    public partial class ReportVisImage : UserControl
    {
        public ReportVisImage()
        {
            InitializeComponent();
        }
    }
}

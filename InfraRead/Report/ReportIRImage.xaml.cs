using System.Windows.Controls;

namespace TelmeRa
{
    /// <summary>
    /// ReportIRImage.xaml 的交互逻辑: 报告页的红外图像和色带 (PageRpt2 PART_IR)
    /// </summary>
    public partial class ReportIRImage : UserControl
    {
        public ReportIRImage()
        {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace TelmeRa
{
    /// <summary>
    /// ReportFuseImage.xaml 的交互逻辑: 报告页的融合图像 (PageRpt2 PART_FUSE)
    /// </summary>
    public partial class ReportFuseImage : UserControl
    {
        public ReportFuseImage()
        {
            InitializeComponent();
        }
    }
}

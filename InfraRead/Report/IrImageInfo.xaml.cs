using System.Windows.Controls;

namespace TelmeRa
{
    /// <summary>
    /// IrImageInfo.xaml 的交互逻辑: 报告页的红外图像信息表 (PageRpt2 PART_INF)
    /// </summary>
    public partial class IrImageInfo : UserControl
    {
        /// <summary>
        /// PageRpt2.InitIR creates one instance per report page, and PageRpt2.InitIRInfo fills its
        /// labels.
        /// </summary>
        public IrImageInfo()
        {
            InitializeComponent();
        }
    }
}

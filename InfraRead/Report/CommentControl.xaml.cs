using System.Windows.Controls;

namespace TelmeRa
{
    /// <summary>
    /// CommentControl.xaml 的交互逻辑: 报告页的备注 (PageRpt2 PART_COMMENT)
    /// </summary>
    public partial class CommentControl : UserControl
    {
        /// <summary>
        /// Holds txtComment, which PageRpt2 fills from its Comment field whenever chk_Comment is
        /// checked.
        /// </summary>
        public CommentControl()
        {
            InitializeComponent();
        }
    }
}

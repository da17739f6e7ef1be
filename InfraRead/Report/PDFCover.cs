using System.Collections;
using System.Drawing;

namespace TelmeRa
{
    /// <summary>
    /// 封面导出时的对象集合 (ImageObj / TextBoxObj), ExcelWriter/WordsWriter 逐个写入
    /// </summary>
    public class PDFCover
    {
        /// <summary>
        /// This is an untyped list that mixes ImageObj and TextBoxObj entries, so each reader has
        /// to test an item's type before casting it.
        /// </summary>
        public IList ObjCollect = new ArrayList();
    }

    /// <summary>
    /// 封面上的图片 (文本框也按图片导出), 页面坐标
    /// </summary>
    public class ImageObj
    {
        public double X;
        public double Y;
        public double Width;
        public double Height;
        public Bitmap Image;
    }

    /// <summary>
    /// 封面上的文本框, 页面坐标; HorizontalAlignment 0 左, 1 中, 2 右
    /// </summary>
    public class TextBoxObj
    {
        public double X;
        public double Y;
        public double Width;
        public double Height;
        public string Text;
        public double FontSize;
        public string FontName;
        public bool IsBold;
        public bool IsItalic;
        public bool IsUnderLine;
        public int HorizontalAlignment;
    }
}

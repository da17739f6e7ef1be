using System.Runtime.InteropServices;
using System.Windows;

namespace TelmeRa
{
    /// <summary>
    /// Record head of each file packed in a report (.rephir): [RPControl][Length bytes of the file].
    /// Name is the packed file (cover.xml or *.Hir); the page's show options, comment and layout are kept here.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct RPControl
    {
        /// <summary>
        /// SizeConst counts characters. With CharSet.Unicode, Name takes 520 bytes of the record
        /// and Comment 2048. Longer strings are cut to fit when marshalled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string Name;
        /// <summary>
        /// Byte count of the packed file that follows this head. The next head starts right after
        /// those bytes.
        /// </summary>
        public int Length;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string Comment;
        /// <summary>
        /// I1 stores each bool in one byte instead of the default four. Changing it changes the
        /// record size.
        /// </summary>
        [MarshalAs(UnmanagedType.I1)]
        public bool IsShowIR;
        [MarshalAs(UnmanagedType.I1)]
        public bool IsShowVL;
        [MarshalAs(UnmanagedType.I1)]
        public bool IsShowData;
        [MarshalAs(UnmanagedType.I1)]
        public bool IsShowComment;
        [MarshalAs(UnmanagedType.I1)]
        public bool IsShowFuse;
        /// <summary>
        /// number of valid entries in Controls; 0 = default layout
        /// </summary>
        public int ControlCount;
        /// <summary>
        /// layout of the report page (Id 1 IR, 2 visible, 3 info, 4 comment, 5 data, 6 fused)
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public RPControlXY[] Controls;
    }

    /// <summary>
    /// position of one part on a report page
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RPControlXY
    {
        public int Id;
        /// <summary>
        /// System.Windows.Rect is four doubles, stored inline in each entry.
        /// </summary>
        public Rect coordinate;
    }

    /// <summary>
    /// layout of one report page; controlXY null = default layout
    /// </summary>
    public class RPPageControls
    {
        public RPControlXY[] controlXY;
    }
}

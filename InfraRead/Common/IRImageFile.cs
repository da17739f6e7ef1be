namespace TelmeRa
{
    /// <summary>
    /// A .hir file of the folder shown, with its 1-based index and its list entry.
    /// </summary>
    public class IRImageFile
    {
        public string Path { get; set; }
        /// <summary>
        /// 1-based, like ImageManage.SelectIndex and the values GetPreIndex and GetNextIndex
        /// return.
        /// </summary>
        public int Index { get; set; }
        public ImageControl ImgControl { get; set; }
    }
}

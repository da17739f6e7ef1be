using System.Collections.Generic;

namespace TelmeRa
{
    /// <summary>
    /// The folders listed, the .hir files of the folder shown and the one opened (1-based).
    /// </summary>
    public static class ImageManage
    {
        public static List<IRFold> LstFoldList = new List<IRFold>();
        public static List<IRImageFile> FileList = new List<IRImageFile>();
        /// <summary>
        /// Starts at 0, before any 1-based file is selected.
        /// </summary>
        public static int SelectIndex = 0;

        /// <summary>
        /// Wraps from the first file to the last: SelectIndex 1 with 5 files gives 5. An empty list
        /// gives 0.
        /// </summary>
        public static int GetPreIndex()
        {
            int index = SelectIndex - 1;
            if (index < 1)
            {
                index = FileList.Count;
            }
            return index;
        }

        /// <summary>
        /// Wraps from the last file to the first: SelectIndex 5 of 5 gives 1.
        /// </summary>
        public static int GetNextIndex()
        {
            int index = SelectIndex + 1;
            if (index > FileList.Count)
            {
                index = 1;
            }
            return index;
        }
    }
}

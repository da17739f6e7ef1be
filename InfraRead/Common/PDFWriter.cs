namespace TelmeRa
{
    /// <summary>
    /// Captions of the report tables in the current language (set by MainWindow when the language changes).
    /// </summary>
    public static class PDFWriter
    {
        /// <summary>
        /// All empty until MainWindow sets them, so captions read before the first language change
        /// come out blank.
        /// </summary>
        public static string strFileName = "";
        public static string strSaveDate = "";
        public static string strSaveHour = "";
        public static string strMaxTemp = "";
        public static string strMinTemp = "";
        public static string strEmis = "";
        public static string strAmbient = "";
        public static string strRefTemp = "";
        public static string strHum = "";
        public static string strDistance = "";
        public static string strNo = "";
        public static string strAvgTemp = "";
        public static string strComment = "";
    }
}

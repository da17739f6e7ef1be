namespace TelmeRa
{
    /// <summary>
    /// What MainWindow shows: the file list, one image of a folder, a single image/video, the report.
    /// </summary>
    public enum PageTypeEnum
    {
        /// <summary>
        /// Members take the values 0 to 3 in this order. Inserting a member shifts the values of
        /// those after it.
        /// </summary>
        File,
        Edit,
        EditOne,
        Report,
    }
}

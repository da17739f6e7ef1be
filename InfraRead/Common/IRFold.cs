namespace TelmeRa
{
    /// <summary>
    /// A folder in the list of PageMain (table Path of the database).
    /// </summary>
    public class IRFold
    {
        public string Name { get; set; }
        /// <summary>
        /// Folder path as read from table Path of the database.
        /// </summary>
        public string Path { get; set; }
    }
}

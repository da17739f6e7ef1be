namespace IRMeterLibrary
{
    /// <summary>
    /// 文件类型
    /// </summary>
    public enum IrFileType
    {
        /// <summary>
        /// Used for unknown extensions and after CloseFile.
        /// </summary>
        None,
        Image,
        Video
    }
}

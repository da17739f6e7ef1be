namespace IRMeterLibrary
{
    /// <summary>
    /// 保存文件的客户类型：Tallafen 使用 *_EX 数据块代码
    /// </summary>
    public enum IRCustomerType
    {
        /// <summary>
        /// Default is the zero value, so an unset field means Default.
        /// </summary>
        Default,
        Tallafen
    }
}

namespace IRMeterLibrary.IRObject
{
    /// <summary>
    /// 温度范围条模式，存于 IR_UserBasic_Struct.Reserved（255 表示未设置）
    /// </summary>
    public enum IR_Range_Mode
    {
        /// <summary>
        /// New values must stay below 255, which marks the mode unset.
        /// </summary>
        Auto = 0,
        Full = 1
    }
}

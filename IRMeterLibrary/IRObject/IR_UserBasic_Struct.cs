/*
 * Fixed binary layout of the image-wide display settings written after the version in user data.
 * Default alignment pads it to 48 marshalled bytes, with gaps after IrTransparency, UserImageType,
 * ShowDataType and VersionCode.
 */
namespace IRMeterLibrary.IRObject
{
    /// <summary>
    /// 用户显示设置
    /// </summary>
    public struct IR_UserBasic_Struct
    {
        /// <summary>温度范围条模式 IR_Range_Mode，255 表示未设置</summary>
        public byte Reserved;
        public byte ShowMax;
        public byte ShowMin;
        public byte Direction;
        public byte IrTransparency;
        public ushort UserColor;
        public ushort UserImageType;
        public float IrUserOfficeX;
        public float IrUserOfficeY;
        public float VisZoom;
        public float MaxTemp;
        public float MinTemp;
        public short ShowDataType;
        public int UserLevel;
        public int UserSpan;
        public ushort VersionCode;
    }
}

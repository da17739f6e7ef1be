/*
 * Fixed binary layout of one rectangle measurement. It has the same shape as the line struct, with
 * edges in place of end points, and marshals to 64 bytes, so field order and types must stay as
 * they are for saved data to read back.
 */
namespace IRMeterLibrary.IRObject
{
    /// <summary>
    /// 区域测温对象
    /// </summary>
    public struct IR_Rect_Struct
    {
        public float Left;
        public float Top;
        public float Right;
        public float Bottom;
        public float Dist;
        public float Env;
        public float humd;
        public float Reflec;
        public float MaxTemp;
        public float MinTemp;
        public float AvgTemp;
        public int Eess;
        public int Offset;
        public ushort Lock;
        public ushort ID;
        public byte ShowMark;
        public byte ShowMax;
        public byte ShowMin;
        public byte ShowAvg;
        public byte R;
        public byte G;
        public byte B;
    }
}

/*
 * Fixed binary layout of one point measurement. Unlike the other objects, Lock is a byte and ID
 * comes last, which gives 44 marshalled bytes with no padding.
 */
namespace IRMeterLibrary.IRObject
{
    /// <summary>
    /// 点测温对象
    /// </summary>
    public struct IR_Point_Struct
    {
        public float PointX;
        public float PointY;
        public float Temp;
        public float Dist;
        public float Env;
        public float humd;
        public float Reflec;
        public int Eess;
        public int Offset;
        public byte Lock;
        public byte ShowPoint;
        public byte Direction;
        public byte R;
        public byte G;
        public byte B;
        public ushort ID;
    }
}

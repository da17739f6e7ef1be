/*
 * Fixed binary layout of one point-to-point measurement: both ends, the two point temperatures and
 * their difference, parameters, lock and id, flags and colour. It marshals to 64 bytes under
 * default sequential layout, so reordering fields changes saved data.
 */
namespace IRMeterLibrary.IRObject
{
    /// <summary>
    /// 点到点温差对象
    /// </summary>
    public struct IR_PointToPoint_Struct
    {
        public float StartPointX;
        public float StartPointY;
        public float EndPointX;
        public float EndPointY;
        public float PointATemp;
        public float PointBTemp;
        public float DeltaTemp;
        public float Dist;
        public float Env;
        public float humd;
        public float Reflec;
        public int Eess;
        public int Offset;
        public ushort Lock;
        public ushort ID;
        public byte ShowMark;
        public byte showDelta;
        public byte showPointA;
        public byte showPointB;
        public byte R;
        public byte G;
        public byte B;
    }
}

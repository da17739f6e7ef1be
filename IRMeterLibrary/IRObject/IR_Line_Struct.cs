/*
 * Fixed binary layout of one line measurement: end points, parameters, readings, lock and id, show
 * flags and colour. Field order and types set the marshalled bytes, 64 under default sequential
 * layout, so changing them changes saved user data.
 */
namespace IRMeterLibrary.IRObject
{
    /// <summary>
    /// 线测温对象
    /// </summary>
    public struct IR_Line_Struct
    {
        public float StartPointX;
        public float StartPointY;
        public float EndPointX;
        public float EndPointY;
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

/*
 * Result of a line or rectangle measurement: extremes, average, distance and where the extremes
 * lie. Clear resets every value to 0 and both points to PointF.Empty, which is (0,0).
 */
using System.Drawing;

namespace IRMeterLibrary.IRObject
{
    /// <summary>
    /// 区域（线、框）测温结果
    /// </summary>
    public class IrRectDataObj
    {
        public float MaxTemp { get; set; }
        public float MinTemp { get; set; }
        public float AvgTemp { get; set; }
        public float Dist { get; set; }
        public PointF MaxTempPoint { get; set; }
        public PointF MinTempPoint { get; set; }

        public void Clear()
        {
            MaxTemp = 0;
            MinTemp = 0;
            AvgTemp = 0;
            Dist = 0;
            MaxTempPoint = PointF.Empty;
            MinTempPoint = PointF.Empty;
        }
    }
}

/*
 * Carries the measurement settings and results of drawn objects, the temperature under the mouse,
 * and the part of an object a press hits. Ir_Temp_obj holds one object's parameters and readings,
 * ShowTempObj holds the cursor reading text with its position, and PointRect is the value the hit
 * tests write.
 */
using System.Drawing;

namespace IRImageView.DrawIRObj
{
    /// <summary>
    /// 绘图对象的测温参数与结果
    /// </summary>
    public class Ir_Temp_obj
    {
        /// <summary>
        /// 发射率 0-1
        /// </summary>
        public float Eess { get; set; }
        public float Dist { get; set; }
        public float Offset { get; set; }
        public float Env { get; set; }
        /// <summary>
        /// 湿度 %
        /// </summary>
        public float Humid { get; set; }
        public float Reflec { get; set; }
        public float AvgTemp { get; set; }
        public float MaxTemp { get; set; }
        public float MinTemp { get; set; }
        public PointF MaxTempPoint { get; set; }
        public PointF MinTempPoint { get; set; }
        /// <summary>
        /// The four display flags start true, so a new object shows its mark and all three readings
        /// until they are turned off.
        /// </summary>
        public bool ShowMark { get; set; } = true;
        public bool ShowAvgTemp { get; set; } = true;
        public bool ShowMaxTemp { get; set; } = true;
        public bool ShowMinTemp { get; set; } = true;
    }

    /// <summary>
    /// 鼠标处温度
    /// </summary>
    public class ShowTempObj
    {
        public string MouseTemp { get; set; } = "";
        public float MouseX { get; set; }
        public float MouseY { get; set; }
    }

    /// <summary>
    /// 鼠标所在的对象部位
    /// </summary>
    public enum PointRect
    {
        /// <summary>
        /// None is 0, the default of any unset PointRect, and it is the value the hit tests treat
        /// as a miss.
        /// </summary>
        None = 0,
        Move,
        Point1,
        Point2,
        Point3,
        Point4,
        PointRecLeft,
        PointRecTop,
        PointRecRight,
        PointRecBottom
    }
}

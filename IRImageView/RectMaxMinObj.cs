/*
 * Plain data for the whole-image maximum, minimum and centre markers, each with a show flag, an
 * integer pixel position and a value. Nothing here computes them.
 */
using System.Drawing;

namespace IRImageView
{
    /// <summary>
    /// 整幅图像的最高、最低、中心温度标记
    /// </summary>
    public class RectMaxMinObj
    {
        public bool ShowMaxTemp { get; set; }
        public bool ShowMinTemp { get; set; }
        public bool ShowMidTemp { get; set; }
        public Point MaxTempPoint { get; set; }
        public Point MinTempPoint { get; set; }
        public Point MidTempPoint { get; set; }
        public float MaxTemp { get; set; }
        public float MinTemp { get; set; }
        public float MidTemp { get; set; }
    }
}

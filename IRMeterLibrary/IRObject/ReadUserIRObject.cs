/*
 * Holds the user data read from a saved image: one basic settings struct plus separate lists of
 * point, line, rectangle and point-to-point measurement objects, with their format version.
 */
using System.Collections.Generic;

namespace IRMeterLibrary.IRObject
{
    /// <summary>
    /// 图像中保存的用户数据（测温对象和显示设置）
    /// </summary>
    public class ReadUserIRObject
    {
        /// <summary>数据格式版本，大于 2 时带有对象颜色 R,G,B</summary>
        public int Version;
        public IR_UserBasic_Struct IRBaseData;
        public List<IR_Point_Struct> PointListData;
        public List<IR_Line_Struct> LineListData;
        public List<IR_Rect_Struct> RectListData;
        public List<IR_PointToPoint_Struct> PointToPointListData;
    }
}

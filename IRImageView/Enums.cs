/*
 * Shared enumerations for drawn objects, display filters, text placement, rotation, units, image
 * modes and mouse phases. Several enums give one value more than one name. Such names compare
 * equal, but ToString or Enum.GetName on that value may return any of them, so code that prints
 * names cannot count on which one appears.
 */
namespace IRImageView
{
    /// <summary>
    /// 绘图对象类型（大写名称为同值别名）
    /// </summary>
    public enum IRObjType
    {
        None,
        Point,
        Line,
        Rect,
        PointToPoint,
        MulLine,
        NONE = None,
        POINT = Point,
        LINE = Line,
        RECT = Rect,
        POINTTOPOINT = PointToPoint
    }

    /// <summary>
    /// 绘图对象显示类型，保存时减一
    /// RealIR、RealNocolor、EditableObjs：报告图片，对象同 All 全部绘制
    /// </summary>
    public enum IRObjShowType
    {
        None,
        All,
        Point,
        Line,
        Rect,
        PointToPoint,
        NONE = None,
        ALL = All,
        POINT = Point,
        LINE = Line,
        RECT = Rect,
        POINTTOPOINT = PointToPoint,
        /// <summary>
        /// These three equal All, which is 1, so they are saved as 0 after the subtraction.
        /// </summary>
        RealIR = All,
        RealNocolor = All,
        EditableObjs = All
    }

    /// <summary>
    /// 点温度文字方位（以字节保存）
    /// </summary>
    public enum IRDirection
    {
        Mid_Right = 0,
        Up_Left = 1,
        Up_Mid = 2,
        Up_Right = 3,
        Mid_Left = 4,
        Mid_Mid = 5,
        Down_Left = 6,
        Down_MiD = 7,
        Down_Right = 8
    }

    /// <summary>
    /// 图像旋转角度（以字节保存）
    /// </summary>
    public enum IRRotationType
    {
        Default,
        Angle_90,
        Angle_180,
        Angle_270
    }

    /// <summary>
    /// 温度单位，值为 IR_Tools 的单位代码
    /// </summary>
    public enum TempType
    {
        /// <summary>
        /// The values run 0, 1, 2 for C, F and K, and every other name is an alias of one of them.
        /// </summary>
        C,
        F,
        K,
        Celsiues = C,
        Faherenbeit = F,
        Kelvin = K,
        Celsius = C,
        Fahrenheit = F,
        TempC = C,
        TempF = F,
        TempK = K
    }

    /// <summary>
    /// 图像显示类型（ImageShowType 的值）
    /// </summary>
    public enum ImageType
    {
        IR = 0,
        VISIBLE = 1,
        SYNTHESIS = 2,
        PIP = 3
    }

    public enum MouseType
    {
        Down,
        Move,
        Up
    }

    public enum DrawTextShowType
    {
        None,
        LeftTop,
        RightTop
    }
}

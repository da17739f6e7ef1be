/*
 * Holds integer points that can be moved only through setPoint, plus the result of a point
 * selection: the kind of hit and the point's index.
 */
using System.Drawing;

namespace IRImageView.DrawIRObj
{
    /// <summary>
    /// 用户绘制的点（userPoint 为 false 时为自动添加的点）
    /// </summary>
    public class MyPoint
    {
        private int x;
        private int y;
        private bool userPoint;

        /// <summary>
        /// The two-argument constructor marks the point as drawn by the user.
        /// </summary>
        public MyPoint(int x, int y) : this(x, y, true) { }

        public MyPoint(int x, int y, bool userPoint)
        {
            this.x = x;
            this.y = y;
            this.userPoint = userPoint;
        }

        public int X
        {
            get { return x; }
        }

        public int Y
        {
            get { return y; }
        }

        public void setPoint(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>
        /// Returns a new Point value, so changing it does not move this object.
        /// </summary>
        public Point toPoint()
        {
            return new Point(x, y);
        }
    }

    public enum PointSelectType
    {
        None,
        Point,
        Move
    }

    /// <summary>
    /// 点选结果：选中类型与点序号
    /// </summary>
    public class MouseSelectType
    {
        /// <summary>
        /// Type and Index are set only here and cannot change afterwards.
        /// </summary>
        public MouseSelectType(PointSelectType type, int index)
        {
            Type = type;
            Index = index;
        }

        public PointSelectType Type { get; }
        public int Index { get; }
    }
}

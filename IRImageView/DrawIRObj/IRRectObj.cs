/*
 * Models a measurement rectangle in infrared coordinates. getAllPoint lists every unit-spaced
 * point inside it into the shared allpoint list while holding LockAllPoint. isContainsPoint copies
 * the four edges into the MouthDwon fields, then classifies a cursor position as outside, a
 * corner, an edge or the interior, and stores the result in _pointRect. Edges may be given in
 * either order, because Min and Max are used wherever order matters.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace IRImageView.DrawIRObj
{
    /// <summary>
    /// 矩形框对象（红外坐标）
    /// </summary>
    public class IRRectObj : IRDrawBaseObj
    {
        private float left;
        private float top;
        private float right;
        private float bottom;

        /// <summary>
        /// These are copies of the edges taken at the last isContainsPoint call. They can be read
        /// from outside, but only that method sets them.
        /// </summary>
        private float mouthDwonleft;
        private float mouthDwontop;
        private float mouthDwonright;
        private float mouthDwonbottom;

        public IRRectObj()
        {
            this.type = IRObjType.Rect;
        }

        /// <summary>
        /// 设置矩形，新建时拖动右下角(Point4)展开
        /// </summary>
        public void setRect(float left, float top, float right, float bottom)
        {
            this.left = left;
            this.top = top;
            this.right = right;
            this.bottom = bottom;
            this._pointRect = PointRect.Point4;
        }

        public float Left
        {
            get { return left; }
            set { left = value; }
        }

        public float Top
        {
            get { return top; }
            set { top = value; }
        }

        public float Right
        {
            get { return right; }
            set { right = value; }
        }

        public float Bottom
        {
            get { return bottom; }
            set { bottom = value; }
        }

        public float MouthDwonleft
        {
            get { return mouthDwonleft; }
        }

        public float MouthDwontop
        {
            get { return mouthDwontop; }
        }

        public float MouthDwonright
        {
            get { return mouthDwonright; }
        }

        public float MouthDwonbottom
        {
            get { return mouthDwonbottom; }
        }

        /// <summary>
        /// 矩形内的全部像素点
        /// </summary>
        public override List<PointF> getAllPoint()
        {
            lock (this.LockAllPoint)
            {
                if (this.allpoint == null)
                    this.allpoint = new List<PointF>();
                this.allpoint.Clear();
                // Steps of 1 start at the smaller coordinate, so fractional edges shift the grid.
                // Example: left 2.5, right 5, top 1, bottom 2 gives x = 2.5, 3.5, 4.5 and y = 1,
                // 2, so six points are added row by row.
                for (float y = Math.Min(top, bottom); y <= Math.Max(top, bottom); y++)
                {
                    for (float x = Math.Min(left, right); x <= Math.Max(left, right); x++)
                    {
                        this.allpoint.Add(new PointF(x, y));
                    }
                }
                return base.getAllPoint();
            }
        }

        public override bool isContainsPoint(float x, float y)
        {
            this.mouthDwonleft = this.left;
            this.mouthDwontop = this.top;
            this.mouthDwonright = this.right;
            this.mouthDwonbottom = this.bottom;

            float rs = this.recsize / 2;
            // Each flag tests one edge within rs. A corner needs two flags, and corners follow the
            // field names, so with left greater than right, Point1 is still the (left, top)
            // corner.
            bool nearLeft = Math.Abs(x - left) <= rs;
            bool nearTop = Math.Abs(y - top) <= rs;
            bool nearRight = Math.Abs(x - right) <= rs;
            bool nearBottom = Math.Abs(y - bottom) <= rs;

            // Anything beyond the box widened by rs on all sides is a miss. After that, corners
            // are checked before single edges, and the remaining interior counts as Move. Example:
            // with edges 10, 10, 50, 40 and rs 3, a press at (51,12) is near right and top and
            // gives Point2, while (30,25) gives Move.
            if (x < Math.Min(left, right) - rs || x > Math.Max(left, right) + rs || y < Math.Min(top, bottom) - rs || y > Math.Max(top, bottom) + rs)
                this._pointRect = PointRect.None;
            else if (nearLeft && nearTop)
                this._pointRect = PointRect.Point1;
            else if (nearRight && nearTop)
                this._pointRect = PointRect.Point2;
            else if (nearLeft && nearBottom)
                this._pointRect = PointRect.Point3;
            else if (nearRight && nearBottom)
                this._pointRect = PointRect.Point4;
            else if (nearLeft)
                this._pointRect = PointRect.PointRecLeft;
            else if (nearTop)
                this._pointRect = PointRect.PointRecTop;
            else if (nearRight)
                this._pointRect = PointRect.PointRecRight;
            else if (nearBottom)
                this._pointRect = PointRect.PointRecBottom;
            else
                this._pointRect = PointRect.Move;
            return this._pointRect != PointRect.None;
        }
    }
}

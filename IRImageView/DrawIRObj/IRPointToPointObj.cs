/*
 * Models a two-point temperature-difference line in infrared coordinates so it can be sampled and
 * hit-tested. getAllPoint fills the shared allpoint list with points along the segment while
 * holding LockAllPoint. isContainsPoint first copies both ends into the MouthDown properties, then
 * uses those samples and stores the part that was hit in _pointRect.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace IRImageView.DrawIRObj
{
    /// <summary>
    /// 点到点温差对象（红外坐标）
    /// </summary>
    public class IRPointToPointObj : IRDrawBaseObj
    {
        private float startX;
        private float startY;
        private float endX;
        private float endY;

        public IRPointToPointObj()
        {
            this.type = IRObjType.PointToPoint;
        }

        /// <summary>
        /// 设置两点，新建时拖动终点(Point2)
        /// </summary>
        public void setLine(float startX, float startY, float endX, float endY)
        {
            this.startX = startX;
            this.startY = startY;
            this.endX = endX;
            this.endY = endY;
            this._pointRect = PointRect.Point2;
        }

        public float StartX
        {
            get { return startX; }
            set { startX = value; }
        }

        public float StartY
        {
            get { return startY; }
            set { startY = value; }
        }

        public float EndX
        {
            get { return endX; }
            set { endX = value; }
        }

        public float EndY
        {
            get { return endY; }
            set { endY = value; }
        }

        public float MouthDownStartX { get; set; }
        public float MouthDownStartY { get; set; }
        public float MouthDownEndX { get; set; }
        public float MouthDownEndY { get; set; }

        /// <summary>
        /// 两点连线上的像素点
        /// </summary>
        public override List<PointF> getAllPoint()
        {
            lock (this.LockAllPoint)
            {
                if (this.allpoint == null)
                    this.allpoint = new List<PointF>();
                this.allpoint.Clear();
                // The larger axis span, truncated, sets the step count, so samples are at most one
                // unit apart on each axis. Example: (0,0) to (4,2) gives n = 4 and the points
                // (0,0), (1,0.5), (2,1), (3,1.5), (4,2), which are not rounded.
                int n = (int)Math.Max(Math.Abs(endX - startX), Math.Abs(endY - startY));
                for (int i = 0; i <= n; i++)
                {
                    // Ends less than one unit apart give n = 0, and t is held at 0 to avoid
                    // dividing by zero, so only the start point is added.
                    float t = n == 0 ? 0 : (float)i / n;
                    this.allpoint.Add(new PointF(startX + (endX - startX) * t, startY + (endY - startY) * t));
                }
                return base.getAllPoint();
            }
        }

        public override bool isContainsPoint(float x, float y)
        {
            MouthDownStartX = this.startX;
            MouthDownStartY = this.startY;
            MouthDownEndX = this.endX;
            MouthDownEndY = this.endY;

            float rs = this.recsize / 2;
            this._pointRect = PointRect.None;
            // The hit area is a square reaching half of recsize each way. Start is tested before
            // end, so when the two ends overlap, Point1 is selected.
            if (Math.Abs(x - startX) <= rs && Math.Abs(y - startY) <= rs)
                this._pointRect = PointRect.Point1;
            else if (Math.Abs(x - endX) <= rs && Math.Abs(y - endY) <= rs)
                this._pointRect = PointRect.Point2;
            else
            {
                // A press beside the line that is further than rs from every sample leaves None.
                foreach (PointF p in getAllPoint())
                {
                    if (Math.Abs(x - p.X) <= rs && Math.Abs(y - p.Y) <= rs)
                    {
                        this._pointRect = PointRect.Move;
                        break;
                    }
                }
            }
            return this._pointRect != PointRect.None;
        }
    }
}

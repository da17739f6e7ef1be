/*
 * Describes a shape by the points a user places, up to a per-shape limit, and derives its pixels
 * and mouse hits from a path through those points. getAllPoint and isContainsPoint both rebuild
 * the single GraphicsPath field from UserAddPoint before using it. Each call therefore reflects
 * the current points, but two calls on one object must not run at the same time. Hit tests check
 * the point handles first and the body second, and report a MouseSelectType holding a selection
 * kind and an index.
 */
using IRImageView.DrawIRObj;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace IRImageView.DrawIRObj
{
    public class IRDrawBaseInfo
    {
        /// <summary>
        /// Shared by getAllPoint, isContainsPoint and the private tests; each public call resets
        /// and refills it.
        /// </summary>
        private GraphicsPath graphics;

        private IRObjType type;
        private string name;
        private string remark;
        private bool islock;
        private int key;
        //计算出的物体上的实际像素点                                                                                                                                                            
        protected List<Point> allpoint;

        private Ir_Temp_obj tempobj;
        private int index;
        /// <summary>
        /// Upper bound on points added through addMyPoint; addAutoPoint ignores it.
        /// </summary>
        private int userPointCount;

        protected float recsize = 4;
        private List<MyPoint> userAddPoint;

        /// <summary>
        /// One-unit black pen used only to widen the outline for hit tests.
        /// </summary>
        private Pen pen;

        public IRDrawBaseInfo(IRObjType type, int userPointCount)
        {
            this.type = type;
            this.userPointCount = userPointCount;
            this.tempobj = new Ir_Temp_obj();
            this.userAddPoint = new List<MyPoint>();
            this.graphics = new GraphicsPath();
            this.pen = new Pen(Color.Black, 1);
        }
        public IRObjType Type
        {
            get
            {
                return this.type;
            }
        }
        public string Name
        {
            get
            {
                return name;
            }
        }
        public void setName(int index)
        {
            this.index = index;
            this.name = this.type.ToString() + index.ToString();
        }

        public string Remark
        {
            get
            {
                return remark;
            }
            set
            {
                remark = value;
            }
        }
        public bool Islock
        {
            get
            {
                return islock;
            }
            set
            {
                islock = value;
            }
        }
        public float Recsize
        {
            get
            {
                return recsize;
            }
            set
            {
                recsize = value;
            }
        }
        public int Key
        {
            get { return key; }
            set { key = value; }
        }
        public int Index
        {
            get
            {
                return index;
            }
            set
            {
                index = value;
            }
        }
        public Ir_Temp_obj Tempobj
        {
            get
            {
                return this.tempobj;
            }
            set
            {
                tempobj = value;
            }
        }
        public List<MyPoint> UserAddPoint { get => userAddPoint; }

        /// <summary>
        /// Closes the polygon through the user points and scans each integer pixel of its bounding
        /// box, keeping those inside the fill or on the pen's outline. Example: points (0,0),
        /// (4,0), (4,4) give bounds 0 to 4, so x and y from 0 to 3 are tested, and pixels along the
        /// diagonal edge are kept through the outline test. The result is the allpoint field,
        /// refilled on every call.
        /// </summary>
        public List<Point> getAllPoint()
        {
            if (allpoint == null)
                allpoint = new List<Point>();
            allpoint.Clear();
            graphics.Reset();
            graphics.AddLines(this.userPoint2Point());
            graphics.CloseFigure();
            RectangleF bunds = graphics.GetBounds();
            // Top and Left are truncated to int, and both loops end strictly below Bottom and
            // Right.
            for (int y = (int)bunds.Top; y < bunds.Bottom; y++)
            {
                for (int x = (int)bunds.Left; x < bunds.Right; x++)
                {
                    if (hasPoint(x, y))
                    {
                        allpoint.Add(new Point(x, y));
                    }
                }
            }
            return allpoint;
        }
        /// <summary>
        /// 判读点是否在该物体上
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public MouseSelectType isContainsPoint(int x, int y)
        {
            // Built here without CloseFigure, unlike in getAllPoint, so the edge from the last
            // point back to the first is not part of the outline tested.
            graphics.Reset();

            graphics.AddLines(this.userPoint2Point());
            return containsPoint(x, y);

        }
        public override bool Equals(object obj)
        {
            IRDrawBaseInfo temp = (IRDrawBaseInfo)obj;
            if (key == temp.key)
                return true;
            else
                return false;
        }

        /// <summary>
        /// True when the point lies in the filled path or on its outline as drawn with the one-unit
        /// pen.
        /// </summary>
        private bool hasPoint(float x, float y)
        {
            return graphics.IsVisible(x, y) || graphics.IsOutlineVisible(x, y, pen);
        }

        /// <summary>
        /// 点是否在图形内
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        private MouseSelectType containsPoint(float x, float y)
        {
            int userSelectIndex = -99;
            GraphicsPath tempPath = new GraphicsPath();
            PointSelectType pointRectType = PointSelectType.None;

            for (int i = 0; i < this.userAddPoint.Count; i++)
            {
                MyPoint point = this.userAddPoint[i];
                tempPath.Reset();
                // The ellipse has its top-left corner at the user point, so the handle reaches
                // recsize units to the right and below instead of being centred on it.
                tempPath.AddEllipse(point.X, point.Y, recsize, recsize);

                bool isSel = tempPath.IsVisible(x, y) || tempPath.IsOutlineVisible(x, y, pen);

                if (isSel)
                {
                    pointRectType = PointSelectType.Point;
                    userSelectIndex = i;
                    break;
                }
            }
            tempPath.Dispose();
            if (userSelectIndex == -99)
            {
                bool isSel = graphics.IsVisible(x, y) || graphics.IsOutlineVisible(x, y, pen);
                if (isSel)
                {
                    pointRectType = PointSelectType.Move;
                   userSelectIndex = 1000;
                }


            }
            return new MouseSelectType(pointRectType, userSelectIndex);

        }

        /// <summary>
        /// Keeps the order of UserAddPoint, because the path joins consecutive entries with lines.
        /// </summary>
        private Point[] userPoint2Point()
        {
            Point[] points = new Point[this.userAddPoint.Count];
            for (int i = 0; i < this.userAddPoint.Count; i++)
            {
                points[i] = this.userAddPoint[i].toPoint();
            }

            return points;
        }
        /// <summary>
        /// 添加用户画的点
        /// </summary>
        /// <param name="point"></param>
        public void addMyPoint(MyPoint point)
        {
            // Points beyond userPointCount are dropped silently.
            if (this.userAddPoint.Count < this.userPointCount)
                this.userAddPoint.Add(point);
        }
        public void addMyPoint(int x, int y)
        {
            this.addMyPoint(new MyPoint(x, y));
        }
        /// <summary>
        /// Adds a MyPoint built with false as its third argument, bypassing the userPointCount
        /// limit.
        /// </summary>
        protected void addAutoPoint(int x, int y)
        {
            this.userAddPoint.Add(new MyPoint(x, y, false));
        }
        /// <summary>
        /// Returns false without changing anything when index is at or beyond the number of points.
        /// </summary>
        public bool updateUserPoint(int index, int x, int y)
        {
            if (index < this.userAddPoint.Count)
            {
                this.userAddPoint[index].setPoint(x, y);
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Shifts every point, automatic ones included, by w horizontally and h vertically.
        /// </summary>
        public void moveUserPoint(int w,int h)
        {
            foreach (var item in this.userAddPoint)
            {
                item.setPoint(item.X + w, item.Y + h);
            }
        }

    }
}

/*
 * Models shapes drawn over an image: a base class that holds the state shared by every shape, plus
 * line, polyline and single-point shapes. A shape's getAllPoint turns its geometry into image
 * coordinates. It writes them into the inherited allpoint list under the per-object LockAllPoint
 * lock and returns that list through the base implementation. isContainsPoint tests a mouse
 * position against a shape. The line and point shapes also save their coordinates at mouse-down in
 * the MouthDown fields, and record in _pointRect which handle was hit, so a caller can then drag
 * one end or the whole shape. Equality between shapes rests on Key alone.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace IRImageView.DrawIRObj
{
    /// <summary>
    /// Base for the line, polyline and point shapes. Subclasses set type in their constructors,
    /// because setName and Type read it and the base leaves it at its default value.
    /// </summary>
    public class IRDrawBaseObj
    {
        protected IRObjType type;
        private string name;
        private string remark;
        private bool islock;
        private int key;
        /// <summary>
        /// 计算出的物体上的实际像素点
        /// </summary>
        protected List<PointF> allpoint;

        /// <summary>
        /// Handle chosen by the last hit test or by setLine: Point1 for the start, Point2 for the
        /// end, Move for the body, None for a miss.
        /// </summary>
        protected PointRect _pointRect;
        private Ir_Temp_obj tempobj;
        private int index;


        /// <summary>
        /// Side of the square, or diameter of the circle, used as the hit area around a point; with
        /// the default 4, a hit counts within 2 units of the point.
        /// </summary>
        protected float recsize = 4;

        /// <summary>
        /// 锁--点计算
        /// </summary>
        protected object LockAllPoint = 1;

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

        private IRDirection irDirection;

        public IRDirection IRDirection
        {
            get { return irDirection; }
            set { irDirection = value; }
        }


        private byte r;
        public byte R
        {
            get { return r; }
            set { r = value; }
        }

        private byte g;
        public byte G
        {
            get { return g; }
            set { g = value; }
        }

        private byte b;
        public byte B
        {
            get { return b; }
            set { b = value; }
        }
        /// <summary>
        /// New shapes get their own Ir_Temp_obj, the Mid_Right direction and white (255, 255, 255)
        /// as their RGB color.
        /// </summary>
        public IRDrawBaseObj()
        {
            this.tempobj = new Ir_Temp_obj();
            this.irDirection = IRDirection.Mid_Right;
            this.r = 255;
            this.g = 255;
            this.b = 255;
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
        /// <summary>
        /// Stores the index and builds the name from the type name and the index, so a Line with
        /// index 3 is named Line3. Name has no setter, so this is the only way to set it.
        /// </summary>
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

        public PointRect PointRect
        {
            get
            {
                return this._pointRect;
            }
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
        /// <summary>
        /// Returns allpoint as it stands. Overrides fill it first and then call this, and it stays
        /// null until a subclass creates it.
        /// </summary>
        public virtual List<PointF> getAllPoint()
        {
            return allpoint;
        }
        /// <summary>
        /// A base shape never reports a hit; subclasses override this.
        /// </summary>
        public virtual bool isContainsPoint(float x, float y)
        {
            return false;
        }
        /// <summary>
        /// Two shapes are equal when their Key values match, whatever their type or geometry; obj
        /// is cast directly to IRDrawBaseObj.
        /// </summary>
        public override bool Equals(object obj)
        {
            IRDrawBaseObj temp = (IRDrawBaseObj)obj;
            if (key == temp.key)
                return true;
            else
                return false;
        }


  
    }

/// <summary>
/// Single-point shape built on IRDrawBaseInfo, whose limit of 1 lets addMyPoint keep only the first
/// point.
/// </summary>
public class IrDrawPoint : IRDrawBaseInfo
{
        public IrDrawPoint() : base(IRObjType.Point, 1) { }
    }

    /// <summary>
    /// 不建议使用这个方法缩放比例会导致线的长度与实际图像长度相差巨大
    /// </summary>
    public class IRLineObj : IRDrawBaseObj
    {
        /// <summary>
        /// 线的起点
        /// </summary>
        private float startX;
        private float startY;
        private float endX;
        private float endY;

        private float mouthDownStartX;
        private float mouthDownStartY;
        private float mouthDownEndX;
        private float mouthDownEndY;

        private List<PointF> listpoint;
        /// <summary>
        /// Hit box reused for every test. isContainsPoint resets its size to recsize on each call,
        /// so the recsize * 2 set here is only its starting size.
        /// </summary>
        private RectangleF rectLine;
        public IRLineObj()
        {
            this.type = IRObjType.Line;
            this.listpoint = new List<PointF>();
            this.rectLine = new RectangleF(0, 0, recsize * 2, recsize * 2);
        }
        /// <summary>
        /// Sets both end points at once and marks the end point as the selected handle, without
        /// recomputing allpoint; body hit tests use the points from the last getAllPoint call.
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
            get
            {
                return startX;
            }

            set
            {
                startX = value;
            }
        }

        public float StartY
        {
            get
            {
                return startY;
            }

            set
            {
                startY = value;
            }
        }

        public float EndX
        {
            get
            {
                return endX;
            }

            set
            {
                endX = value;
            }
        }

        public float EndY
        {
            get
            {
                return endY;
            }

            set
            {
                endY = value;
            }
        }

        public float MouthDownStartX
        {
            get
            {
                return mouthDownStartX;
            }

            set
            {
                mouthDownStartX = value;
            }
        }

        public float MouthDownStartY
        {
            get
            {
                return mouthDownStartY;
            }

            set
            {
                mouthDownStartY = value;
            }
        }

        public float MouthDownEndX
        {
            get
            {
                return mouthDownEndX;
            }

            set
            {
                mouthDownEndX = value;
            }
        }

        public float MouthDownEndY
        {
            get
            {
                return mouthDownEndY;
            }

            set
            {
                mouthDownEndY = value;
            }
        }

        /// <summary>
        /// Rasterizes the segment by stepping one unit along the axis with the larger extent and
        /// taking the other coordinate from the slope. Example: (0,0) to (4,2) has |dx| 4 &gt; |dy|
        /// 2, so k = 0.5, giving (0,0), (1,0.5), (2,1), (3,1.5), (4,2). Points always run from the
        /// smaller coordinate to the larger, whichever way the line was drawn.
        /// </summary>
        public override List<PointF> getAllPoint()
        {
            lock (this.LockAllPoint)
            {
                if (this.allpoint == null)
                    this.allpoint = new List<PointF>();
                this.allpoint.Clear();
                float startX = this.startX;
                float startY = this.startY;
                float endX = this.endX;
                float endY = this.endY;

                int i = 0;

                // Equal extents, including a zero-length line, take the else branch and step along
                // y; a zero-length line yields only its start point.
                if (Math.Abs(endX - startX) > Math.Abs(endY - startY))
                {
                    double k = 0;
                    if (endX - startX != 0)
                        k = (double)(endY - startY) / (endX - startX);
                    float minX = Math.Min(startX, endX);
                    float maxX = Math.Max(startX, endX);
                    // j starts at minX itself, not at a rounded value, so a start of 0.5 gives x =
                    // 0.5, 1.5 and so on, and the last step stops short of maxX when the extent is
                    // not a whole number.
                    for (float j = minX; j <= maxX; j++)
                    {
                        float y = (float)((j - startX) * k + startY);
                        PointF po;
                        if (this.listpoint.Count > i)
                        {
                            po = this.listpoint[i];
                        }
                        else
                        {
                            po = new PointF();
                            this.listpoint.Add(po);
                        }
                        po.X = j;
                        po.Y = y;
                        this.allpoint.Add(po);
                        i++;
                    }
                }
                else
                {
                    double k = 0;
                    // In this branch dy is zero only when dx is zero too, which leaves k = 0 and x
                    // fixed at startX.
                    if (endY - startY != 0)
                        k = (double)(endX - startX) / (endY - startY);
                    float minY = Math.Min(startY, endY);
                    float maxY = Math.Max(startY, endY);

                    for (float j = minY; j <= maxY; j++)
                    {
                        float x = (float)((j - startY) * k + startX);

                        PointF po;
                        if (this.listpoint.Count > i)
                        {
                            po = this.listpoint[i];
                        }
                        else
                        {
                            po = new PointF();
                            this.listpoint.Add(po);
                        }
                        po.X = x;
                        po.Y = j;
                        this.allpoint.Add(po);
                        i++;
                    }

                }

                // Returns the list just filled, while still holding the lock.
                return base.getAllPoint();
            }
        }

        /// <summary>
        /// Tests the start handle, then the end handle, then each rasterized point, each with a
        /// recsize square centred on it, and stops at the first hit. A click near both ends
        /// therefore selects the start. With recsize 4, the start box spans startX - 2 to startX +
        /// 2; RectangleF.Contains includes the left and top edges but not the right and bottom.
        /// </summary>
        public override bool isContainsPoint(float x, float y)
        {
            bool isHit = false;
            // Saves the end points as they are at mouse-down, so a drag can be applied relative to
            // them.
            this.mouthDownStartX = this.startX;
            this.mouthDownStartY = this.startY;
            this.mouthDownEndX = this.endX;
            this.mouthDownEndY = this.endY;

            float rs = this.recsize / 2;
            rectLine.Width = recsize;
            rectLine.Height = recsize;

            this.rectLine.X = this.startX - rs;
            this.rectLine.Y = this.startY - rs;
            if (rectLine.Contains(x, y))
            {
                this._pointRect = PointRect.Point1;
                isHit = true;
            }
            else
            {
                this.rectLine.X = this.endX - rs;
                this.rectLine.Y = this.endY - rs;
                if (rectLine.Contains(x, y))
                {
                    this._pointRect = PointRect.Point2;
                    isHit = true;
                }
                else
                {
                    // The body test uses allpoint from the last getAllPoint call, and builds it
                    // only when it has never been built.
                    if (allpoint == null)
                        getAllPoint();
                    for (int i = 0; i < allpoint.Count; i++)
                    {
                        rectLine.X = allpoint[i].X - rs;
                        rectLine.Y = allpoint[i].Y - rs;

                        if (rectLine.Contains(x, y))
                        {
                            this._pointRect = PointRect.Move;
                            isHit = true;
                            break;
                        }
                    }
                    if (!isHit)
                        this._pointRect = PointRect.None;
                }
            }
            return isHit;
        }

    }
    /// <summary>
    /// Polyline of integer points kept in insertion order. Its getAllPoint and isContainsPoint only
    /// forward to the base, so it returns whatever allpoint holds and never reports a hit.
    /// </summary>
    public class IRMulLineObj : IRDrawBaseObj
    {

        //可变数组记录坐标点
        List<System.Drawing.Point> pointlist;
        public IRMulLineObj()
        {
            this.type = IRObjType.MulLine;
            this.pointlist = new List<Point>();
        }

        public List<Point> Pointlist { get => pointlist;}
        /// <summary>
        /// AddPoint
        /// 依次将坐标点中的坐标放入数组中。
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void addPoint(int x,int y)
        {
            pointlist.Add(new Point(x, y));
        }
        /// <summary>
        /// MovePoint
        /// 坐标点左右、上下移动
        /// </summary>
        /// <param name="w"></param>
        /// <param name="h"></param>
        public void MovePoint(int w, int h)
        {
            // Point is a struct, so each element is copied, shifted and written back; shifting the
            // copy alone would leave the list unchanged. Example: w = 5, h = -2 moves (10,10) to
            // (15,8).
            for (int i = 0; i < pointlist.Count; i++)
            {
                System.Drawing.Point p = pointlist[i];
                p.X += w;
                p.Y += h;
                pointlist[i] = p;
            }
        }
        /// <summary>
        /// 改变某个节点的数值
        /// </summary>
        /// <param name="index">下标</param>
        /// <param name="newX"></param>
        /// <param name="newY"></param>
        public void ChangePoint(int index,int newX,int newY)
        {
            // An index at or beyond Count is ignored without an error.
            if(index < pointlist.Count)
            {
                System.Drawing.Point p = pointlist[index];
                p.X = newX;
                p.Y = newY;
                pointlist[index] = p;
            }
        }

        public override List<PointF> getAllPoint()
        {
            return base.getAllPoint();
        }
        public override bool isContainsPoint(float x, float y)
        {
            return base.isContainsPoint(x, y);
        }

    }
    /// <summary>
    /// Single-point shape whose hit area is the square that bounds a circle of diameter recsize
    /// centred on the point.
    /// </summary>
    public class IRPointObj : IRDrawBaseObj
    {
        private float pointX;
        private float pointY;

        private float mouthDownx;
        private float mouthDowny;
        private GraphicsPath objpath;
        public IRPointObj()
        {
            this.type = IRObjType.Point;
        }
        public float PointX
        {
            get
            {
                return pointX;
            }

            set
            {
                pointX = value;
            }
        }

        public float PointY
        {
            get
            {
                return pointY;
            }

            set
            {
                pointY = value;
            }
        }

        public float MouthDownx
        {
            get
            {
                return mouthDownx;
            }

            set
            {
                mouthDownx = value;
            }
        }

        public float MouthDowny
        {
            get
            {
                return mouthDowny;
            }

            set
            {
                mouthDowny = value;
            }
        }

        /// <summary>
        /// 设置点坐标 X Y
        /// </summary>
        /// <param name="pointX"></param>
        /// <param name="pointY"></param>
        public void setPoint(float pointX, float pointY)
        {

            this.pointX = pointX;
            this.pointY = pointY;

        }
        /// <summary>
        /// The list always holds exactly one entry, the current point.
        /// </summary>
        public override List<PointF> getAllPoint()
        {
            lock (this.LockAllPoint)
            {
                if (this.allpoint == null)
                    this.allpoint = new List<PointF>();
                this.allpoint.Clear();
                this.allpoint.Add(new PointF(this.pointX, this.pointY));

                return base.getAllPoint();
            }
        }
        public override bool isContainsPoint(float x, float y)
        {
            bool isHit = false;
            this.mouthDownx = this.pointX;
            this.mouthDowny = this.pointY;
            // The path is created once and reset on later calls, so one GraphicsPath serves every
            // test.
            if (this.objpath == null)
                this.objpath = new GraphicsPath();
            else
                this.objpath.Reset();
            this.objpath.AddEllipse(this.pointX - recsize / 2, this.pointY - recsize / 2, recsize, recsize);
            // Testing the bounds instead of the ellipse makes the whole square count, corners
            // included: with recsize 4 at (10,10), the hit area runs from 8 to 12 on each axis.
            if (this.objpath.GetBounds().Contains(x, y))
            {
                this._pointRect = PointRect.Move;
                isHit = true;
            }
            else
                this._pointRect = PointRect.None;
            return isHit;
        }
    }
} 

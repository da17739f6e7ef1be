/*
 * Provides an editable thermal-image view. Users can place, drag, nudge, lock and delete point,
 * line, rectangle and point-to-point measurement objects, all kept in one shared list,
 * baseAllDrawList. Mouse events go through MousePoss. A press either hit-tests existing objects
 * through containsObj or creates a new object for the current draw mode. Drags then reshape or
 * move it in possSelectObj, and release resets the draw mode. Keyboard arrows move the clicked
 * object through updataSelectObjPos. Every change sets updataObj, raises the matching onDrawOver,
 * onMoveObj or onDeleteObj callback, and usually requests a repaint. Device parameter blocks can
 * also be turned into objects through AddDeviceData.
 */
using System;
using System.Collections.Generic;

using System.Drawing;
using System.Windows.Forms;
using IRMeterLibrary;
using IRImageView.DrawIRObj;

namespace IRImageView
{
    /// <summary>
    ///  红外属性视图
    /// </summary>
    public class PossIRImagData : BaseEditView
    {

        /// <summary>
        /// 绘图对象
        /// </summary>
        protected List<IRDrawBaseObj> baseAllDrawList;

        /// <summary>
        /// Counter behind the Key given to each object passed to AddDrawObj. It is incremented
        /// before the capacity check, so keys keep rising even when an object is rejected, and keys
        /// are never reused after removals.
        /// </summary>
        protected int keyid = 0;
        /// <summary>
        /// Extra switch that OnKeyDown needs, together with enableKeyDown and haveFocus, before it
        /// handles Delete and arrow keys; exposed through PossKeyDown.
        /// </summary>
        private bool possKeyDown = true;
        /// <summary>
        /// 构造
        /// </summary>
        public PossIRImagData()
        {
            // The pen and the object list must exist before any mouse or paint handling touches
            // them.
            initview();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void initview()
        {
            // The pen is built once from drawIRobjColor at construction, so changing that color
            // later does not change this pen.
            paint = new Pen(drawIRobjColor);
            // Single store for every drawing object. Hit-testing, the typed List properties and
            // removal all iterate it in insertion order.
            baseAllDrawList = new List<IRDrawBaseObj>();
        }


        /// <summary>
        /// 添加绘图对象
        /// </summary>
        /// <param name="obj"></param>
        public virtual void AddDrawObj(IRDrawBaseObj obj)
        {
            // Scales the object's marker size by image width relative to 80 pixels. For example, a
            // width of 160 gives a factor of 2, so a Recsize of 4 becomes 8. The scaling happens
            // on every call, so adding the same object twice scales it twice.
            float baseZoomX = (float)iRImageWith / 80;
            obj.Recsize = baseZoomX * obj.Recsize;

            // The key is assigned even if the list is full and the object is then dropped.
            keyid++;
            obj.Key = keyid;

            // A maxDrawObjLength of zero or less means no limit. Otherwise the object is accepted
            // only while the list holds fewer than that many objects.
            if (maxDrawObjLength <= 0 || baseAllDrawList.Count < maxDrawObjLength)
            {
                updataObj = true;
                baseAllDrawList.Add(obj);
                // Only objects without an index get an automatic name. This runs after the Add,
                // which is harmless because getDrawIndex starts searching at 1 and ignores index
                // 0.
                if (obj.Index == 0)
                {
                    obj.setName(getDrawIndex(obj.Type));
                }
                // Notifies listeners only for accepted objects; rejected ones never reach
                // onDrawOver.
                onDrawOver(obj);
            }
            else
            {
                // MousePoss points clickObj and selectobj at a new object before calling here. A
                // rejected object must be cleared from both so the drag and key handlers do not
                // act on an object that is not in the list.
                if (clickObj == obj) clickObj = null;
                if (selectobj == obj) selectobj = null;
            }
        }

        /// <summary>
        /// 获取索引
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        int getDrawIndex(IRObjType type)
        {
            // Finds the smallest positive index not yet used by objects of the same type. For
            // example, with used indexes {1, 2, 4}, index moves 1 to 2 to 3 and stops at 3.
            int index = 1;

            List<int> list = new List<int>();
            foreach (IRDrawBaseObj d in baseAllDrawList)
                if (d.Type == type) list.Add(d.Index);

            // The loop runs at most once per used index. That is enough, because n used values
            // leave a free number no greater than n + 1.
            foreach (int l in list)
            {
                if (list.Contains(index))
                {
                    index++;
                }
                else
                {
                    break;
                }
            }

            return index;
        }

        /// <summary>
        /// 删除绘图对象
        /// </summary>
        /// <param name="obj"></param>
        public void RemoveDrawObj(IRDrawBaseObj obj)
        {
            // A null argument does nothing. This matters for the Delete key, which passes clickObj
            // whether or not anything is clicked.
            if (obj != null)
            {
                updataObj = true;
                baseAllDrawList.Remove(obj);
                // Clears both references so later drags or arrow keys do not move a removed
                // object.
                if (clickObj == obj) clickObj = null;
                if (selectobj == obj) selectobj = null;
                onDeleteObj(obj);
                Invalidate();
            }
        }


        /// <summary>
        /// 删除绘图对象
        /// </summary>
        /// <param name="type"></param>
        public void ClearObj(IRObjType type)
        {
            // Walks the list by index while removing entries that match the type.
            for (int i = 0; i < baseAllDrawList.Count; i++)
            {
                IRDrawBaseObj obj = baseAllDrawList[i];
                if (obj.Type == type)
                {
                    updataObj = true;
                    baseAllDrawList.RemoveAt(i);
                    if (clickObj == obj) clickObj = null;
                    if (selectobj == obj) selectobj = null;
                    // RemoveAt shifts the next element into slot i, so i is stepped back to
                    // examine that slot again instead of skipping it. Unlike RemoveDrawObj, this
                    // path raises no onDeleteObj callback and does not call Invalidate.
                    i--;
                }
            }
        }


        /// <summary>
        /// 删除绘图对象
        /// </summary>
        public void ClearAllObj()
        {
            // updataObj is raised only when something was actually removed, but both selection
            // references are cleared either way.
            if (baseAllDrawList.Count > 0)
            {
                updataObj = true;
                baseAllDrawList.Clear();
            }
            selectobj = null;
            clickObj = null;
        }

        /// <summary>
        /// 鼠标拖动查找 选择对象
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        private void possSelectObj(float x, float y)
        {
            // Locked objects and a missing selection ignore drags entirely. x and y are image
            // coordinates already clamped by MousePoss.
            if (selectobj != null && !selectobj.Islock)
            {
                switch (selectobj.Type)
                {
                    case IRObjType.Point:
                        IRPointObj po = (IRPointObj)selectobj;

                        // The point keeps its offset from the press position. Its new position is
                        // its position at press time plus the mouse travel, clamped to the image.
                        float tx = x - mouthDownX + po.MouthDownx;
                        float ty = y - mouthDownY + po.MouthDowny;

                        if (tx < 0) tx = 0;
                        else if (tx > iRImageWith) tx = iRImageWith;

                        if (ty < 0) ty = 0;
                        else if (ty > irImageHight) ty = irImageHight;

                        po.setPoint(tx, ty);
                        break;
                    case IRObjType.Line:
                        IRLineObj lo = (IRLineObj)selectobj;
                        // PointRect records which handle of the object was grabbed: the whole body
                        // (Move) or one endpoint.
                        switch (selectobj.PointRect)
                        {
                            case PointRect.Move:
                                // Both endpoints shift by the same mouse travel from their
                                // press-time positions.
                                float tx1 = x - mouthDownX + lo.MouthDownStartX;
                                float ty1 = y - mouthDownY + lo.MouthDownStartY;

                                float tx2 = x - mouthDownX + lo.MouthDownEndX;
                                float ty2 = y - mouthDownY + lo.MouthDownEndY;
                                // Each axis is checked on its own. If either endpoint would leave
                                // the image horizontally, the X part of the move is skipped while
                                // Y can still change. For example, with width 160, an end at 155
                                // dragged by +10 would reach 165, so X stays put.
                                if (tx1 >= 0 && tx2 <= iRImageWith && tx2 >= 0 && tx1 <= iRImageWith)
                                {
                                    lo.StartX = tx1;
                                    lo.EndX = tx2;
                                }
                                if (ty1 >= 0 && ty2 <= irImageHight && ty2 >= 0 && ty1 <= irImageHight)
                                {
                                    lo.StartY = ty1;
                                    lo.EndY = ty2;
                                }
                                break;
                            // Dragging an endpoint places it directly at the cursor, with no press
                            // offset; the other endpoint stays fixed.
                            case PointRect.Point1:
                                lo.StartX = x;
                                lo.StartY = y;
                                break;
                            case PointRect.Point2:
                                lo.EndX = x;
                                lo.EndY = y;
                                break;
                        }
                        break;
                    case IRObjType.Rect:
                        IRRectObj ro = (IRRectObj)selectobj;
                        // Handles are the four corners, Point1 to Point4 (top-left, top-right,
                        // bottom-left, bottom-right, going by the edges each one sets), the four
                        // edges, and the whole body.
                        switch (selectobj.PointRect)
                        {
                            // The body move uses the same per-axis rule as lines: all four edges
                            // shift together, or that axis is left unchanged.
                            case PointRect.Move:
                                float tx1 = x - mouthDownX + ro.MouthDwonleft;
                                float ty1 = y - mouthDownY + ro.MouthDwontop;

                                float tx2 = x - mouthDownX + ro.MouthDwonright;
                                float ty2 = y - mouthDownY + ro.MouthDwonbottom;

                                if (tx1 >= 0 && tx2 <= iRImageWith && tx2 >= 0 && tx1 <= iRImageWith)
                                {
                                    ro.Left = tx1;
                                    ro.Right = tx2;
                                }
                                if (ty2 <= irImageHight && ty1 >= 0 && ty2 >= 0 && ty1 <= irImageHight)
                                {
                                    ro.Top = ty1;
                                    ro.Bottom = ty2;
                                }
                                break;
                            // Corner and edge handles set the grabbed edges to the cursor.
                            // Dragging past the opposite edge is not prevented here.
                            case PointRect.Point1:
                                ro.Left = x;
                                ro.Top = y;
                                break;
                            case PointRect.Point2:
                                ro.Right = x;
                                ro.Top = y;
                                break;
                            case PointRect.Point3:
                                ro.Left = x;
                                ro.Bottom = y;
                                break;
                            case PointRect.Point4:
                                ro.Right = x;
                                ro.Bottom = y;
                                break;
                            case PointRect.PointRecLeft:
                                ro.Left = x;
                                break;
                            case PointRect.PointRecTop:
                                ro.Top = y;
                                break;
                            case PointRect.PointRecRight:
                                ro.Right = x;
                                break;
                            case PointRect.PointRecBottom:
                                ro.Bottom = y;
                                break;
                        }
                        break;
                    case IRObjType.PointToPoint:
                        IRPointToPointObj ppo = (IRPointToPointObj)selectobj;
                        switch (selectobj.PointRect)
                        {
                            case PointRect.Move:
                                // Same body-move rule as the line case, applied to the
                                // point-to-point object's two endpoints.
                                float tx1 = x - mouthDownX + ppo.MouthDownStartX;
                                float ty1 = y - mouthDownY + ppo.MouthDownStartY;

                                float tx2 = x - mouthDownX + ppo.MouthDownEndX;
                                float ty2 = y - mouthDownY + ppo.MouthDownEndY;
                                Console.WriteLine("==>" + tx1.ToString() + "," + tx2.ToString());
                                if (tx1 >= 0 && tx2 <= iRImageWith && tx2 >= 0 && tx1 <= iRImageWith)
                                {
                                    ppo.StartX = tx1;
                                    ppo.EndX = tx2;
                                }


                                if (ty1 >= 0 && ty2 <= irImageHight && ty2 >= 0 && ty1 <= irImageHight)
                                {
                                    ppo.StartY = ty1;
                                    ppo.EndY = ty2;
                                }

                                break;
                            case PointRect.Point1:
                                ppo.StartX = x;
                                ppo.StartY = y;
                                break;
                            case PointRect.Point2:
                                ppo.EndX = x;
                                ppo.EndY = y;
                                break;
                        }
                        break;
                }
                // Marks the data as changed and notifies listeners after every drag step, even one
                // where a bounds check froze both axes.
                updataObj = true;
                onMoveObj(selectobj);
                Invalidate();
            }
        }


        /// <summary>
        /// The object last chosen by a click or just created. It is the target of Delete, the arrow
        /// keys and the parameter setters, and it survives hover changes that replace selectobj.
        /// </summary>
        protected IRDrawBaseObj clickObj;

        /// <summary>
        /// 寻找有包含点击区域的对象
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        private IRDrawBaseObj containsObj(float x, float y)
        {

            // Holds the first locked object under the point, returned only when no unlocked object
            // is hit.
            IRDrawBaseObj lockObj = null;

            // Under IRObjShowType.All this returns None, but the All test below accepts every type
            // first, so None is never compared.
            IRObjType type = getShowDrawType();

            // Returns the earliest-added unlocked object whose isContainsPoint accepts the point,
            // skipping objects of types that are not currently shown. For example, if a locked
            // rectangle and a later unlocked point both contain the cursor, the point is returned.
            foreach (IRDrawBaseObj d in baseAllDrawList)
            {
                if (showIrObjType == IRObjShowType.All || d.Type == type)
                {
                    if (d.isContainsPoint(x, y))
                    {
                        if (!d.Islock)
                        {
                            return d;
                        }
                        else
                        {
                            if (lockObj == null) lockObj = d;
                        }
                    }
                }
            }

            return lockObj;
        }

        /// <summary>
        /// Maps the single-type display mode to the matching object type. Any other mode, including
        /// All, gives IRObjType.None.
        /// </summary>
        protected IRObjType getShowDrawType()
        {
            IRObjType type = IRObjType.None;
            switch (showIrObjType)
            {
                case IRObjShowType.Point:
                    type = IRObjType.Point;
                    break;
                case IRObjShowType.Line:
                    type = IRObjType.Line;
                    break;
                case IRObjShowType.Rect:
                    type = IRObjType.Rect;
                    break;
                case IRObjShowType.PointToPoint:
                    type = IRObjType.PointToPoint;
                    break;
            }
            return type;
        }


        /// <summary>
        /// 重写
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Recomputes the zoom and the image rectangle for the new control size.
            // ConvertCoordinateControl2IR presumably depends on these, so mouse mapping follows
            // resizes.
            getZoomScale(Width, Height, ref IrImageRect);
        }


        /// <summary>
        /// 鼠标离开
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseLeave(EventArgs e)
        {
            // Losing the mouse also disables keyboard handling until the next hover while focused
            // or the next press.
            haveFocus = false;
            // The temperature readout object is created on demand so its text can be cleared even
            // before any reading has been shown.
            if (mouseTemp == null) mouseTemp = new ShowTempObj();
            mouseTemp.MouseTemp = "";
            Invalidate();

            base.OnMouseLeave(e);
        }



        /// <summary>
        /// 鼠标停留
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseHover(EventArgs e)
        {
            // Keys work again only if the control still has input focus when the mouse rests over
            // it.
            if (Focused) haveFocus = true;
            base.OnMouseHover(e);
        }

        /// <summary>
        /// 获取焦点
        /// </summary>
        private bool haveFocus;
        /// <summary>
        /// 鼠标按下
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Taking focus on press lets OnKeyDown receive arrow and Delete keys for the object
            // just clicked.
            if (!Focused) Focus();
            haveFocus = true;

            base.OnMouseDown(e);
            MousePoss(e, MouseType.Down);
        }

        /// <summary>
        /// 鼠标按键弹起
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            MousePoss(e, MouseType.Up);
        }


        /// <summary>
        /// 鼠标移动
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // A left-button drag edits objects; any other movement only updates the hover target
            // and cursor.
            if (e.Button == MouseButtons.Left)
                MousePoss(e, MouseType.Move);
            else
            {
                // Hover hit-testing runs only when the view shows more than the plain IR image and
                // drawing objects are visible. The image coordinates are truncated to whole pixels
                // first.
                if (imageShowType != (int)ImageType.IR && showDrawObj)
                {
                    PointF p = ConvertCoordinateControl2IR(e.X, e.Y);
                    selectobj = containsObj((int)p.X, (int)p.Y);
                }
                // PossCursor can clear selectobj again when the hovered object is locked.
                PossCursor(selectobj);
                Invalidate();
            }
        }


        /// <summary>
        /// 光标样式
        /// </summary>
        /// <param name="obj"></param>
        private void PossCursor(IRDrawBaseObj obj)
        {
            // No target, or a locked one, drops the selection. The cursor is a crosshair only when
            // a non-plain view with both images loaded is shown, and the default arrow otherwise.
            if (obj == null || obj.Islock)
            {
                selectobj = null;
                if (imageShowType != (int)ImageType.IR && Image != null && iRImage != null)
                    Cursor = Cursors.Cross;
                else
                    Cursor = Cursors.Default;
            }
            else
            {
                switch (obj.Type)
                {
                    case IRObjType.Point:
                        Cursor = Cursors.SizeAll;
                        break;
                    case IRObjType.Line:
                        IRLineObj lo = (IRLineObj)obj;
                        switch (lo.PointRect)
                        {
                            case PointRect.Move:
                                Cursor = Cursors.SizeAll;
                                break;
                            case PointRect.Point1:
                            case PointRect.Point2:
                                Cursor = Cursors.Arrow;
                                break;
                        }
                        break;
                    case IRObjType.Rect:
                        IRRectObj ro = (IRRectObj)obj;
                        // When the image is rotated by 90 or 270 degrees, screen axes are swapped
                        // relative to image axes. The diagonal cursors trade places, and vertical
                        // edges get the north-south cursor instead of west-east.
                        switch (IRRotationAngle)
                        {
                            case IRRotationType.Default:
                            case IRRotationType.Angle_180:
                                switch (ro.PointRect)
                                {
                                    case PointRect.Point1:
                                    case PointRect.Point4:
                                        Cursor = Cursors.SizeNWSE;
                                        break;
                                    case PointRect.Point2:
                                    case PointRect.Point3:
                                        Cursor = Cursors.SizeNESW;
                                        break;
                                    case PointRect.Move:
                                        Cursor = Cursors.SizeAll;
                                        break;
                                    case PointRect.PointRecTop:
                                    case PointRect.PointRecBottom:
                                        Cursor = Cursors.SizeNS;
                                        break;
                                    case PointRect.PointRecLeft:
                                    case PointRect.PointRecRight:
                                        Cursor = Cursors.SizeWE;
                                        break;
                                }
                                break;
                            case IRRotationType.Angle_90:
                            case IRRotationType.Angle_270:
                                switch (ro.PointRect)
                                {
                                    case PointRect.Point1:
                                    case PointRect.Point4:
                                        Cursor = Cursors.SizeNESW;
                                        break;
                                    case PointRect.Point2:
                                    case PointRect.Point3:
                                        Cursor = Cursors.SizeNWSE;
                                        break;
                                    case PointRect.Move:
                                        Cursor = Cursors.SizeAll;
                                        break;
                                    case PointRect.PointRecTop:
                                    case PointRect.PointRecBottom:
                                        Cursor = Cursors.SizeWE;
                                        break;
                                    case PointRect.PointRecLeft:
                                    case PointRect.PointRecRight:
                                        Cursor = Cursors.SizeNS;
                                        break;
                                }
                                break;
                        }
                        break;
                    case IRObjType.PointToPoint:
                        IRPointToPointObj ppo = (IRPointToPointObj)obj;
                        switch (ppo.PointRect)
                        {
                            case PointRect.Move:
                                Cursor = Cursors.SizeAll;
                                break;
                            case PointRect.Point1:
                            case PointRect.Point2:
                                Cursor = Cursors.Arrow;
                                break;
                        }
                        break;
                }
            }
        }

        protected IRDrawBaseObj selectobj;

        /// <summary>
        /// 选择对象
        /// </summary>
        /// <param name="e"></param>
        /// <param name="type"></param>
        private void MousePoss(MouseEventArgs e, MouseType type)
        {
            // Only the left button creates, selects or drags objects. Other buttons leave all
            // state untouched, including on release.
            if (e.Button == MouseButtons.Left)
            {
                float cx = 0;
                float cy = 0;
                PointF p = ConvertCoordinateControl2IR(e.X, e.Y);
                cx = p.X;
                cy = p.Y;

                switch (type)
                {
                    case MouseType.Down:
                        // A press counts only strictly inside the image, from 0 to width-1 and 0
                        // to height-1. A press outside clears the hover selection instead.
                        if (cx >= 0 && cx < iRImageWith && cy >= 0 && cy < irImageHight)
                        {
                            // Resets the drag distance and stores the press in control pixels,
                            // which the move branch measures against.
                            mouthMoveLength = 0;
                            TothDownX = e.X;
                            TothDownY = e.Y;
                            hasMouseDown = true;
                            // mDrawmode None means select mode. Any other value creates one object
                            // of that type at the press point.
                            switch (mDrawmode)
                            {
                                case IRObjType.None:
                                    // A hit becomes both the drag target and the clicked object.
                                    // Its press position anchors the Move offsets in
                                    // possSelectObj.
                                    selectobj = containsObj(cx, cy);
                                    if (selectobj == null)
                                    {
                                        clickObj = null;
                                        Invalidate();
                                    }
                                    else
                                    {
                                        clickObj = selectobj;
                                        //响应对象选择
                                        onClickObj(selectobj);
                                        mouthDownX = cx;
                                        mouthDownY = cy;
                                    }
                                    break;
                                case IRObjType.Point:
                                    // A new object starts at the press point in the default color.
                                    // It is made the drag target right away so the same drag can
                                    // position or stretch it.
                                    IRPointObj irPoint = new IRPointObj();
                                    irPoint.R = defaultDrawIRobjColor.R;
                                    irPoint.G = defaultDrawIRobjColor.G;
                                    irPoint.B = defaultDrawIRobjColor.B;
                                    irPoint.setPoint(cx, cy);
                                    selectobj = irPoint;
                                    // Press offsets are zeroed for new objects. Drags then rely on
                                    // the handle state the object itself carries.
                                    mouthDownX = 0;
                                    mouthDownY = 0;
                                    clickObj = irPoint;
                                    updataObj = true;
                                    AddDrawObj(irPoint);
                                    Invalidate();
                                    break;
                                case IRObjType.Line:
                                    IRLineObj line = new IRLineObj();
                                    line.R = defaultDrawIRobjColor.R;
                                    line.G = defaultDrawIRobjColor.G;
                                    line.B = defaultDrawIRobjColor.B;
                                    // Starts as a zero-length line at the press point, to be
                                    // stretched by the following drag.
                                    line.setLine(cx, cy, cx, cy);
                                    selectobj = line;
                                    mouthDownX = 0;
                                    mouthDownY = 0;
                                    clickObj = line;

                                    updataObj = true;
                                    AddDrawObj(line);
                                    Invalidate();
                                    break;
                                case IRObjType.Rect:
                                    IRRectObj rect = new IRRectObj();
                                    rect.R = defaultDrawIRobjColor.R;
                                    rect.G = defaultDrawIRobjColor.G;
                                    rect.B = defaultDrawIRobjColor.B;
                                    // Starts as a zero-size rectangle at the press point, to be
                                    // stretched by the following drag.
                                    rect.setRect(cx, cy, cx, cy);
                                    selectobj = rect;
                                    mouthDownX = 0;
                                    mouthDownY = 0;
                                    clickObj = rect;

                                    updataObj = true;
                                    AddDrawObj(rect);
                                    Invalidate();
                                    break;
                                case IRObjType.PointToPoint:
                                    IRPointToPointObj pointToPoint = new IRPointToPointObj();
                                    pointToPoint.R = defaultDrawIRobjColor.R;
                                    pointToPoint.G = defaultDrawIRobjColor.G;
                                    pointToPoint.B = defaultDrawIRobjColor.B;
                                    // Starts with both endpoints at the press point, to be
                                    // stretched by the following drag.
                                    pointToPoint.setLine(cx, cy, cx, cy);
                                    selectobj = pointToPoint;
                                    mouthDownX = 0;
                                    mouthDownY = 0;
                                    clickObj = pointToPoint;

                                    updataObj = true;
                                    AddDrawObj(pointToPoint);
                                    Invalidate();
                                    break;
                            }
                        }
                        else
                        {
                            selectobj = null;
                            Invalidate();
                        }
                        break;
                    case MouseType.Move:
                        // Moves count only after a press that landed inside the image. The cursor
                        // is clamped to 0 to width and 0 to height here, which includes the far
                        // edge, unlike the press test.
                        if (hasMouseDown)
                        {
                            if (cx < 0) cx = 0;
                            else if (cx > iRImageWith) cx = iRImageWith;
                            if (cy < 0) cy = 0;
                            else if (cy > irImageHight) cy = irImageHight;
                            if (selectobj != null)
                            {
                                // Tracks the largest single-axis travel from the press in control
                                // pixels. For example, a travel of (12, 5) raises mouthMoveLength
                                // to 12 when it was smaller.
                                float differx = Math.Abs(e.X - TothDownX);
                                float differy = Math.Abs(e.Y - TothDownY);

                                if (differx > differy && differx > mouthMoveLength)
                                {
                                    mouthMoveLength = differx;
                                }
                                else if (differy > mouthMoveLength)
                                {
                                    mouthMoveLength = differy;
                                }
                            }

                            possSelectObj(cx, cy);
                        }
                        break;
                    case MouseType.Up:
                        // Release returns to select mode, so each chosen draw mode creates exactly
                        // one object per press.
                        mDrawmode = IRObjType.None;
                        hasMouseDown = false;
                        break;
                }
            }

        }

        /// <summary>
        /// 鼠标双击事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);

            // With doubleLock enabled, a double-click toggles the lock on the hovered or dragged
            // object. A freshly locked object is deselected at once, since locked objects cannot
            // be dragged.
            if (doubleLock && selectobj != null)
            {
                selectobj.Islock = !selectobj.Islock;
                if (selectobj.Islock) selectobj = null;
                Invalidate();
            }
        }


        /// <summary>
        /// Image-space cursor position at the press, the origin for body moves; it is zero for
        /// newly created objects.
        /// </summary>
        private float mouthDownX;
        private float mouthDownY;

        /// <summary>
        /// Control-space press position used only to measure drag distance.
        /// </summary>
        private float TothDownX;
        private float TothDownY;
        /// <summary>
        /// Largest axis travel in control pixels since the last press inside the image.
        /// </summary>
        private float mouthMoveLength;
        /// <summary>
        /// 当前是否有鼠标按下
        /// </summary>
        private bool hasMouseDown = false;


        /// <summary>
        /// Applies all six measurement parameters to the clicked object; nothing happens when no
        /// object is clicked.
        /// </summary>
        public void setClickObjParameter(float ess, float dist, float offset, float env, float humid, float reflec)
        {
            setObjParameter(clickObj, ess, dist, offset, env, humid, reflec);
        }


        /// <summary>
        /// Changes only the emissivity and carries over the clicked object's other current
        /// parameters unchanged.
        /// </summary>
        public void setClickObjParameter(float ess)
        {
            if (clickObj != null)
                setObjParameter(clickObj, ess, clickObj.Tempobj.Dist, clickObj.Tempobj.Offset, clickObj.Tempobj.Env, clickObj.Tempobj.Humid, clickObj.Tempobj.Reflec);
        }

        /// <summary>
        /// Writes the parameters into the object's Tempobj and flags the data as changed. A null
        /// object is ignored.
        /// </summary>
        public virtual void setObjParameter(IRDrawBaseObj obj, float ess, float dist, float offset, float env, float humid, float reflec)
        {
            if (obj != null)
            {
                obj.Tempobj.Eess = ess;
                obj.Tempobj.Dist = dist;
                obj.Tempobj.Offset = offset;
                obj.Tempobj.Env = env;
                obj.Tempobj.Humid = humid;
                obj.Tempobj.Reflec = reflec;

                updataObj = true;
            }
        }


        /// <summary>
        /// Each read builds a new list, so callers get a snapshot; adding to or removing from it
        /// does not affect the view. Entries are cast by their Type tag.
        /// </summary>
        public List<IRPointObj> ListPoint
        {
            get
            {
                List<IRPointObj> list = new List<IRPointObj>();
                foreach (IRDrawBaseObj obj in baseAllDrawList)
                {
                    if (obj != null && obj.Type == IRObjType.Point)
                        list.Add((IRPointObj)obj);
                }
                return list;
            }
        }

        public List<IRLineObj> ListLine
        {
            get
            {
                List<IRLineObj> list = new List<IRLineObj>();
                foreach (IRDrawBaseObj obj in baseAllDrawList)
                {
                    if (obj != null && obj.Type == IRObjType.Line)
                        list.Add(((IRLineObj)obj));
                }
                return list;
            }
        }

        public List<IRRectObj> ListRect
        {
            get
            {
                List<IRRectObj> list = new List<IRRectObj>();

                foreach (IRDrawBaseObj obj in baseAllDrawList)
                {
                    if (obj != null && obj.Type == IRObjType.Rect)
                        list.Add(((IRRectObj)obj));
                }
                return list;
            }
        }

        public List<IRPointToPointObj> ListPointToPoint
        {
            get
            {

                List<IRPointToPointObj> list = new List<IRPointToPointObj>();

                foreach (IRDrawBaseObj obj in baseAllDrawList)
                {
                    if (obj != null && obj.Type == IRObjType.PointToPoint)
                        list.Add((IRPointToPointObj)obj);
                }
                return list;
            }
        }

        /// <summary>
        /// Same snapshot behavior as the typed lists, but returns base-type objects of any
        /// requested type.
        /// </summary>
        public List<IRDrawBaseObj> getListDrawTypeObj(IRObjType type)
        {
            List<IRDrawBaseObj> list = new List<IRDrawBaseObj>();

            foreach (IRDrawBaseObj obj in baseAllDrawList)
            {
                if (obj != null && obj.Type == type)
                    list.Add(obj);
            }
            return list;
        }


        /// <summary>
        /// 选择的对象
        /// </summary>
        public IRDrawBaseObj ClickObj
        {
            get { return clickObj; }
            set { clickObj = value; }
        }


        /// <summary>
        /// Lets the host turn off keyboard editing without touching enableKeyDown.
        /// </summary>
        public bool PossKeyDown
        {
            get { return possKeyDown; }
            set { possKeyDown = value; }
        }

        /// <summary>
        /// 快捷键按下事件
        /// e.KeyCode == Keys.Delete //删除
        /// Keys.Left
        /// Keys.Up
        /// Keys.Right
        /// Keys.Down
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Keys act only when keyboard editing is enabled both ways and the mouse interaction
            // has given this control focus.
            if (enableKeyDown && haveFocus && possKeyDown)
            {
                int mx = 0;
                int my = 0;
                switch (e.KeyCode)
                {
                    case Keys.Delete:
                        // Delete with any modifier is ignored, so modified shortcuts do not remove
                        // objects.
                        if (!(e.Control || e.Shift || e.Alt))
                        {
                            RemoveDrawObj(clickObj);
                        }

                        break;
                    // Arrow keys move by 1 image pixel, or by 10 with Shift held.
                    case Keys.Left:
                        mx = -1;
                        if (e.Shift) mx = -10;
                        break;
                    case Keys.Up:
                        my = -1;
                        if (e.Shift) my = -10;
                        break;
                    case Keys.Right:
                        mx = 1;
                        if (e.Shift) mx = 10;
                        break;
                    case Keys.Down:
                        my = 1;
                        if (e.Shift) my = 10;
                        break;
                }
                // Runs for every key that passes the gate. Keys other than arrows pass (0, 0),
                // which moves nothing but still raises onMoveObj and repaints when an object is
                // clicked.
                updataSelectObjPos(mx, my);
            }
        }

        /// <summary>
        /// 更新所选对象的位置
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void updataSelectObjPos(int x, int y)
        {
            // Moves the clicked object, not the hovered one, so the keyboard keeps working after
            // the mouse moves away.
            if (clickObj != null)
            {
                switch (clickObj.Type)
                {
                    case IRObjType.Point:
                        IRPointObj po = (IRPointObj)clickObj;
                        // A point moves and is then clamped into the image, 0 to width-1 and 0 to
                        // height-1, so it always ends up inside.
                        po.PointX += x;
                        po.PointY += y;
                        if (po.PointX < 0) po.PointX = 0;
                        if (po.PointY < 0) po.PointY = 0;
                        if (po.PointX >= iRImageWith) po.PointX = iRImageWith - 1;
                        if (po.PointY >= irImageHight) po.PointY = irImageHight - 1;
                        break;
                    case IRObjType.Line:
                        IRLineObj lo = (IRLineObj)clickObj;
                        // Multi-point objects move only if every shifted coordinate stays in
                        // bounds; otherwise the whole step is rejected on both axes. For example,
                        // with width 160 an EndX of 159 plus 1 gives 160, which fails the strict
                        // end test.
                        if ((lo.StartX + x >= 0 && lo.EndX + x >= 0 && lo.StartY + y >= 0 && lo.EndY + y >= 0)
                            && (lo.StartX + x <= iRImageWith && lo.EndX + x < iRImageWith && lo.EndY + y <= irImageHight && lo.StartY + y <= irImageHight))
                        {
                            lo.StartX = lo.StartX + x;
                            lo.StartY = lo.StartY + y;
                            lo.EndX += x;
                            lo.EndY += y;
                        }
                        break;
                    case IRObjType.Rect:
                        IRRectObj ro = (IRRectObj)clickObj;

                        // Same all-or-nothing rule as for lines, applied to the four rectangle
                        // edges.
                        if ((ro.Left + x >= 0 && ro.Right + x >= 0 && ro.Top + y >= 0 && ro.Bottom + y >= 0)
                            && (ro.Left + x <= iRImageWith && ro.Right + x < iRImageWith && ro.Top + y <= irImageHight && ro.Bottom + y <= irImageHight))
                        {

                            ro.Left += x;
                            ro.Top += y;
                            ro.Right += x;
                            ro.Bottom += y;
                        }
                        break;
                    case IRObjType.PointToPoint:
                        IRPointToPointObj ppo = (IRPointToPointObj)clickObj;
                        if ((ppo.StartX + x >= 0 && ppo.EndX + x >= 0 && ppo.StartY + y >= 0 && ppo.EndY + y >= 0)
                            && (ppo.StartX + x <= iRImageWith && ppo.EndX + x < iRImageWith && ppo.EndY + y <= irImageHight && ppo.StartY + y <= irImageHight))
                        {
                            ppo.StartX += x;
                            ppo.StartY += y;
                            ppo.EndX += x;
                            ppo.EndY += y;
                        }
                        break;
                }
                // The flag and the move notification are raised even when a bounds check rejected
                // the step.
                updataObj = true;
                onMoveObj(clickObj);
                Invalidate();
            }
        }




        /// <summary>
        /// Recreates the device's enabled measurement items as drawing objects. Each passes through
        /// AddDrawObj, so the capacity limit, key numbering and marker scaling all apply.
        /// </summary>
        public void AddDeviceData(IRMeterLibrary.IR160struct.IR_Para_t ir_para)
        {

            for (int n = 0; n < ir_para.Spot.Length; n++)
            {
                IRMeterLibrary.IR160struct.Spot_Para_t point = ir_para.Spot[n];
                // Only entries whose Opened_Flag equals 1 are imported; the others are skipped.
                if (point.Opened_Flag == 1)
                {
                    IRPointObj irpoint = new IRPointObj();
                    irpoint.setPoint(point.Posx, point.Posy);
                    AddDrawObj(irpoint);
                }
            }

            for (int n = 0; n < ir_para.Line.Length; n++)
            {
                IRMeterLibrary.IR160struct.Line_Para_t line = ir_para.Line[n];
                if (line.Opened_Flag == 1)
                {
                    IRLineObj irline = new IRLineObj();
                    // Column 0 means a horizontal line across the full width at Row. Any other
                    // column gives a vertical line across the full height at that column. For
                    // example, with width 160, Column 0 and Row 30 give (0,30)-(159,30), while
                    // Column 40 on height 120 gives (40,0)-(40,119).
                    irline.setLine(line.Column, line.Column == 0 ? line.Row : 0, line.Column == 0 ? iRImageWith - 1 : line.Column, line.Column == 0 ? line.Row : irImageHight - 1);
                    AddDrawObj(irline);
                }
            }

            for (int n = 0; n < ir_para.Area.Length; n++)
            {
                IRMeterLibrary.IR160struct.Area_Para_t rect = ir_para.Area[n];
                if (rect.Opened_Flag == 1)
                {
                    IRRectObj irRect = new IRRectObj();
                    // A device area becomes a rectangle from its two corner coordinates.
                    irRect.setRect(rect.Posx1, rect.Posy1, rect.Posx2, rect.Posy2);
                    AddDrawObj(irRect);
                }
            }
            updataObj = true;
            this.Invalidate();
        }
    }
}

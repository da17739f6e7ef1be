/*
 * Paints an infrared view and its measurement overlays onto a picture-box control. OnPaint either
 * stretches one transparent IR frame into IrImageRect (MJPG mode) or calls drawAllImage, which
 * composes IR, visible, picture-in-picture or blended images according to imageShowType and then
 * adds overlays and the mouse temperature. drawIrObj walks baseAllDrawList and hands each object
 * to a painter for its type (point, line, rectangle, point-to-point). Each painter turns infrared
 * pixel coordinates into control coordinates through ConvertCoordinateIR2Control before drawing.
 * All of them share the paint pen and the textBrush field, so each step sets paint.Color first and
 * the text helpers copy that colour. GetIRDrawImage and GetIRDrawImageHasDate run the same
 * composition into a new bitmap, after saving the frame, selection and lock state and before
 * restoring it.
 */
using System;
using IRImageView.DrawIRObj;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
namespace IRImageView
{
    /// <summary>
    /// Every image field, rectangle, colour, flag, the paint pen and ConvertCoordinateIR2Control
    /// used below come from PossIRImagData; this class only reads and combines them to paint.
    /// </summary>
    public class IRPictureBox : PossIRImagData
    {
        #region 绘图所用画笔与字体
        /// <summary>
        /// One brush serves every text draw; its Color is overwritten just before each use, so text
        /// takes the colour of the pen the caller last set, or the translucent white of the meter
        /// panel.
        /// </summary>
        private SolidBrush textBrush = new SolidBrush(Color.Black);
        /// <summary>
        /// Only DrawAngleText uses this format, and it sets Near alignment each time so the string
        /// starts exactly at the rotated anchor point.
        /// </summary>
        private StringFormat textformat = new StringFormat();
        #endregion




        #region 测量绘制界面

        /// <summary>
        /// A failure while painting is caught and written to the console, so one bad frame does not
        /// escape the WinForms paint handler.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe)
        {
            try
            {
                // The base PictureBox paints first, so anything in its Image property lies under
                // everything drawn below.
                base.OnPaint(pe);
                // In MJPG mode only the IR frame is drawn: no visible image, no overlays and no
                // mouse temperature.
                if (!IsMJPG)
                {
                    drawAllImage(pe.Graphics, IrImageRect, drawIRimageRect);
                }
                else
                {
                    if (IRtransparencyImage != null)
                    {
                        pe.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        pe.Graphics.CompositingQuality = CompositingQuality.HighQuality;
                        pe.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                        this.SizeMode = PictureBoxSizeMode.CenterImage;
                        pe.Graphics.DrawImage(IRtransparencyImage, IrImageRect.X, IrImageRect.Y, IrImageRect.Width, IrImageRect.Height);

                    }
                }
               
            }
            catch (Exception e)
            {
                Console.WriteLine("绘图错误：" + e.Message);
            }
        }
        /// <summary>
        /// Takes any Graphics, so on-screen painting and both bitmap exports go through the same
        /// code. imagerect is where the IR image goes, and drawIRimageRect decides whether its
        /// outline is drawn.
        /// </summary>
        private void drawAllImage(Graphics canvas,RectangleF imagerect ,bool drawIRimageRect)
        {
            // The shared pen's width is set again at the start of each pass, so every outline
            // drawn below uses lineWith.
            paint.Width = lineWith;
            canvas.InterpolationMode = InterpolationMode.HighQualityBicubic;
            canvas.CompositingQuality = CompositingQuality.HighQuality;
            canvas.SmoothingMode = SmoothingMode.AntiAlias;
            this.SizeMode = PictureBoxSizeMode.CenterImage;
            // imageShowType is an int compared against ImageType casts; any other value draws no
            // image and no overlays, but the mouse temperature below is still drawn.
            switch (imageShowType)
            {
                case (int)ImageType.IR:
                    if (IRtransparencyImage != null)
                    {
                        // A copy with alpha forced to 255 is drawn in pure IR mode, so the image
                        // shows fully opaque even though IRtransparencyImage carries alpha for
                        // blending; the using block disposes the temporary copy.
                        using (Bitmap opaqueImage = SetBitmapAlpha(IRtransparencyImage, 255))
                            canvas.DrawImage(opaqueImage, imagerect.X, imagerect.Y, imagerect.Width, imagerect.Height);

                    }
                    if (showDrawObj)
                    {
                        // Lock icons are turned on whenever overlays are drawn, so their
                        // visibility follows showDrawObj, including during the exports, which put
                        // the earlier value back afterwards.
                        showLock = true;
                        drawIrObj(canvas, imagerect, drawIRimageRect);
                    }
                    break;
                // Visible-only mode draws the visible frame and nothing from drawIrObj.
                case (int)ImageType.VISIBLE:
                    if (VistransparencyImage != null)
                    {
                        canvas.DrawImage(VistransparencyImage, imagerect.X, imagerect.Y, imagerect.Width, imagerect.Height);

                    }
                    break;
                // Picture-in-picture draws images only when isMerge is set; the overlays below are
                // drawn in either case.
                case (int)ImageType.PIP:

                    if (isMerge)
                    {
                        if (VistransparencyImage != null)
                        {
                            canvas.DrawImage(VistransparencyImage, VisImageRect.X, VisImageRect.Y, VisImageRect.Width, VisImageRect.Height);

                        }
                        if (IRtransparencyImage != null)
                        {

                            // CutImageTransparent gets an origin at 20% and a size of 60% of the
                            // IR image, and the result fills the middle 60% of imagerect. Example:
                            // a 640x480 IR image gives (128,96) and 384x288; with imagerect at
                            // (0,0) and 800x600 it is drawn at (160,120) with size 480x360.
                            using (Bitmap centerImage = CutImageTransparent(IRtransparencyImage, (int)(IRtransparencyImage.Width * 0.2), (int)(IRtransparencyImage.Height * 0.2), (int)(IRtransparencyImage.Width * 0.6), (int)(IRtransparencyImage.Height * 0.6)))
                                canvas.DrawImage(centerImage, (int)((imagerect.Width * 0.2) + imagerect.X), (int)((imagerect.Height * 0.2) + imagerect.Y), (int)(imagerect.Width * 0.6), (int)(imagerect.Height * 0.6));
                        }
                    }
                    if (showDrawObj)
                    {
                        showLock = true;
                        drawIrObj(canvas,imagerect, drawIRimageRect);
                    }

                    break;
                // Blended mode draws the visible image in VisImageRect and then the whole IR
                // image, with its own alpha, over imagerect; how much of the visible image shows
                // depends only on that alpha.
                case (int)ImageType.SYNTHESIS:
                    if (isMerge)
                    {
                        if (VistransparencyImage != null)
                        {
                            canvas.DrawImage(VistransparencyImage, VisImageRect.X, VisImageRect.Y, VisImageRect.Width, VisImageRect.Height);

                        }
                        if (IRtransparencyImage != null)
                        {
                            canvas.DrawImage(IRtransparencyImage, imagerect.X, imagerect.Y, imagerect.Width, imagerect.Height);


                        }
                    }
                    if (showDrawObj)
                    {
                        showLock = true;
                        drawIrObj(canvas, imagerect, drawIRimageRect);
                    }
                    break;
            }
            // The mouse reading is drawn only when it is non-empty and its pixel lies inside
            // 0..iRImageWith and 0..irImageHight, both bounds included, before it is converted to
            // control space.
            if (showMouseTemp)
            {
                if ((mouseTemp != null) && (mouseTemp.MouseTemp != ""))
                {
                    paint.Color = mouseTempColor;
                    if ((mouseTemp.MouseX >= 0) && (mouseTemp.MouseX <= iRImageWith) && (mouseTemp.MouseY >= 0) && (mouseTemp.MouseY <= irImageHight))
                    {
                        PointF point = ConvertCoordinateIR2Control(mouseTemp.MouseX, mouseTemp.MouseY);
                        DrawTemp(canvas,imagerect, paint, point.X, point.Y, mouseTemp.MouseTemp);
                    }
                }
            }
        }
        /// <summary>
        /// Renders the current composition into a new control-sized bitmap that the caller owns. If
        /// IrImage is null, the new bitmap is returned without any drawing.
        /// </summary>
        public Bitmap GetIRDrawImage()
        {
            bool tempdrawIRimageRect = drawIRimageRect;
            bool tempshowLock = showLock;
            IRDrawBaseObj tempselectobj = selectobj;
            // The outline flag and selectobj are cleared and restored at the end, so the export
            // has no IR frame outline and no selection handles for selectobj; clickObj is left as
            // it is and can still highlight.
            drawIRimageRect = false;
            selectobj = null;
            showLock = false;
            Console.WriteLine("控件大小：" + this.Width.ToString() + "," + this.Height.ToString());
            Bitmap temimage;

                // The bitmap matches the control size, so the control coordinates that
                // ConvertCoordinateIR2Control returns map one-to-one onto its pixels.
                Rectangle _imageSize = new Rectangle(0, 0, this.Width, this.Height);
                temimage = new Bitmap(_imageSize.Width, _imageSize.Height);
                if (IrImage != null)
                {
                    Graphics g = Graphics.FromImage(temimage);
                    g.Clear(Color.Transparent);
                    drawAllImage(g,IrImageRect, drawIRimageRect);
                    g.Dispose();
                }
            
            drawIRimageRect = tempdrawIRimageRect;
            showLock = tempshowLock;
            selectobj = tempselectobj;
            return temimage;
        }


        /// <summary>
        /// Like GetIRDrawImage, but stamps the given time text at the bottom-right of the drawn
        /// image area. In visible-only mode it returns the visibleImage field itself, with no stamp
        /// and no new bitmap.
        /// </summary>
        public Bitmap GetIRDrawImageHasDate(string time)
        {
            if (imageShowType == (int)ImageType.VISIBLE)
            {
                return visibleImage;

            }
            bool tempdrawIRimageRect = drawIRimageRect;
            bool tempshowLock = showLock;
            IRDrawBaseObj tempselectobj = selectobj;
            drawIRimageRect = false;
            selectobj = null;
            showLock = false;
            Console.WriteLine("控件大小：" + this.Width.ToString() + "," + this.Height.ToString());
            Bitmap temimage;

            Rectangle _imageSize = new Rectangle(0,0, this.Width, this.Height);
            temimage = new Bitmap(_imageSize.Width, _imageSize.Height);
            
            // The control is first captured into the bitmap; when IrImage is null this capture is
            // what is returned, with no stamp, and otherwise the bitmap is cleared and redrawn
            // below.
            this.DrawToBitmap(temimage, _imageSize);
            // These are the image's displayed width and height: a 90 or 270 degree rotation swaps
            // them, so the letterbox offsets below match what is on screen.
            float irwidth = IrImage != null ? IrImage.Width : 0;
            float irhight = IrImage != null ? IrImage.Height : 0;
            if (IrImage != null)
            {
                switch (IRRotationAngle)
                {
                    case IRRotationType.Default:
                    case IRRotationType.Angle_180:
                        irwidth = IrImage.Width;
                        irhight = IrImage.Height;
                        break;
                    case IRRotationType.Angle_90:
                    case IRRotationType.Angle_270:
                        irwidth = IrImage.Height;
                        irhight = IrImage.Width;
                        break;
                }
            }
            int offset_x = 0;
            int offset_y = 0;
            // The offsets assume the image fills the bitmap's width when it is wider than tall,
            // and its height otherwise. Example: a 800x800 bitmap and a 640x480 image give
            // drawnHeight 800/640*480 = 600 and offset_y = 100; a 480x640 image gives drawnWidth
            // 600 and offset_x = 100.
            if (irwidth > irhight)
            {
                float drawnHeight = temimage.Width / irwidth * irhight;
                offset_y = (int)((temimage.Height - drawnHeight) / 2);
            }
            else
            {
                float drawnWidth = temimage.Height / irhight * irwidth;
                offset_x = (int)((temimage.Width - drawnWidth) / 2);
            }
            if (IrImage != null)
            {
                Graphics g = Graphics.FromImage(temimage);
                g.Clear(Color.Transparent);
                drawAllImage(g,IrImageRect, drawIRimageRect);

                SolidBrush timeTextBrush = new SolidBrush(Color.White);
                SolidBrush timeBackBrush = new SolidBrush(Color.FromArgb(128, 0, 0, 0));

                // The text size sets both the box behind the time and its position.
                SizeF size = g.MeasureString(time, drawFont);

                PointF[] timeBackCorners = new PointF[4];
                // The four corners form a box the size of the text, whose bottom-right corner sits
                // on the bottom-right of the letterboxed image region; it is filled with black at
                // alpha 128 and the white time is drawn on top.
                timeBackCorners[0] = new PointF(temimage.Width - size.Width - offset_x, temimage.Height - size.Height - offset_y);
                timeBackCorners[1] = new PointF(temimage.Width - offset_x, temimage.Height - size.Height - offset_y);
                timeBackCorners[2] = new PointF(temimage.Width - offset_x, temimage.Height - offset_y);
                timeBackCorners[3] = new PointF(temimage.Width - size.Width - offset_x, temimage.Height - offset_y);
                g.FillPolygon(timeBackBrush, timeBackCorners);

                g.DrawString(time, drawFont, timeTextBrush, temimage.Width - size.Width - offset_x, temimage.Height - size.Height - offset_y);
                timeTextBrush.Dispose();
                timeBackBrush.Dispose();
                g.Dispose();

            }
            // The saved state is put back so the on-screen view keeps its outline, lock icons and
            // selection after the export.
            drawIRimageRect = tempdrawIRimageRect;
            showLock = tempshowLock;
            selectobj = tempselectobj;
            return temimage;
        }


        /// <summary>
        /// Draws every overlay in this order, so later ones cover earlier ones: frame outline,
        /// global max/min/mid markers, measurement objects, the Max/Min/Mid panel, the colour bar,
        /// then GPS text. Nothing is drawn in visible-only mode or when IrImage is null.
        /// </summary>
        private void drawIrObj(Graphics canvas, RectangleF imagerect ,bool drawIRimageRect)
        {
            if ((imageShowType != (int)ImageType.VISIBLE) && (IrImage!=null))
            {
                //红外图像框选
                paint.Color = drawIRRecCOlor;
                if (drawIRimageRect)
                    canvas.DrawRectangle(paint, imagerect.Left, imagerect.Top, imagerect.Width, imagerect.Height);
                if (rectMaxMinObj != null)
                {

                    // Each global marker needs both showDefaulGlobal and its own flag on
                    // rectMaxMinObj; its label also needs showTemp.
                    if (showDefaulGlobal && rectMaxMinObj.ShowMaxTemp)
                    {
                        paint.Color = maxTempColor;
                        PointF point = ConvertCoordinateIR2Control(rectMaxMinObj.MaxTempPoint.X, rectMaxMinObj.MaxTempPoint.Y);
                        DrawMarkPoint(canvas, point, paint);
                        if (showTemp)
                            DrawTemp(canvas, imagerect, paint, point.X, point.Y, tempToString(rectMaxMinObj.MaxTemp));
                    }
                    if (showDefaulGlobal &&rectMaxMinObj.ShowMinTemp)
                    {
                        paint.Color = minTempColor;
                        PointF point = ConvertCoordinateIR2Control(rectMaxMinObj.MinTempPoint.X, rectMaxMinObj.MinTempPoint.Y);
                        DrawMarkPoint(canvas, point, paint);
                        if (showTemp)
                            DrawTemp(canvas, imagerect,paint, point.X, point.Y, tempToString(rectMaxMinObj.MinTemp));

                    }
                    if (showDefaulGlobal &&rectMaxMinObj.ShowMidTemp)
                    {
                        paint.Color = midTempColor;
                        PointF point = ConvertCoordinateIR2Control(rectMaxMinObj.MidTempPoint.X, rectMaxMinObj.MidTempPoint.Y);
                        DrawMarkPoint(canvas, point, paint);
                        if (showTemp)
                            DrawTemp(canvas, imagerect, paint, point.X, point.Y, tempToString(rectMaxMinObj.MidTemp));
                    }
                }
                // The filter passes every object when showIrObjType is All, and otherwise only
                // objects whose Type equals the one getShowDrawType returns.
                IRObjType showDrawType = getShowDrawType();
                //绘制各个画图对象
                foreach (IRDrawBaseObj darwobj in baseAllDrawList)
                {
                    if (showIrObjType == IRObjShowType.All || darwobj.Type == showDrawType)
                    {
                        //判断对象类型
                        switch (darwobj.Type)
                        {
                            case IRObjType.Point://绘制点对象
                                // A point object is drawn only while its Tempobj.ShowAvgTemp is
                                // set; otherwise neither its crosshair nor its label appears.
                                if (darwobj.Tempobj.ShowAvgTemp)
                                    darwIRPoint(canvas, paint, (IRPointObj)darwobj, imagerect);
                                break;
                            case IRObjType.Line://绘制线对象
                                drawIRLine(canvas, paint, (IRLineObj)darwobj, imagerect);
                                break;
                            case IRObjType.Rect://绘制框选
                                drawIRRect(canvas, paint, (IRRectObj)darwobj, imagerect);
                                break;
                            case IRObjType.PointToPoint://绘制点与点
                                drawIRPointToPoint(canvas, paint, (IRPointToPointObj)darwobj, imagerect);
                                break;
                        }
                    }
                }

                #region 绘制测温颜色结果条
                // The panel is a white box at alpha 50, inset 5 px from the top-left of imagerect.
                // It is as wide as the Max text plus 5 and three text lines tall. The three
                // readings are placed one line apart, and DrawTemp then shifts each one right by
                // drawPointLineLength.
                if (showMeterDefData)
                {
                    textBrush.Color = Color.FromArgb(50, 255, 255, 255);
                    string maxtemp = "Max:" + tempToString(rectMaxMinObj.MaxTemp);
                    string mintemp = "Min:" + tempToString(rectMaxMinObj.MinTemp);
                    string midtemp = "Mid:" + tempToString(rectMaxMinObj.MidTemp);
                    SizeF maxsize = canvas.MeasureString(maxtemp, drawFont);
                    int offset = 5;
                    canvas.FillRectangle(textBrush, imagerect.Left + offset, imagerect.Top + offset, maxsize.Width + offset, maxsize.Height * 3 + offset);
                    paint.Color = maxTempColor;
                    DrawTemp(canvas,imagerect, paint, imagerect.Left + offset, imagerect.Top + offset, maxtemp);
                    paint.Color = minTempColor;
                    DrawTemp(canvas, imagerect, paint, imagerect.Left + offset, imagerect.Top + offset + maxsize.Height, mintemp);
                    paint.Color = Color.White;
                    DrawTemp(canvas, imagerect, paint, imagerect.Left + offset, imagerect.Top + offset + maxsize.Height * 2, midtemp);
                }
                #endregion
                #region 绘制图像渲染
                if (showIrColorBMP)
                {
                    if (irColorBmp != null)
                    {
                        // The colour bar is drawn at its own pixel size, 10 px in from the right
                        // edge of imagerect and centred vertically.
                        canvas.DrawImage(irColorBmp, imagerect.Right - irColorBmp.Width - 10, imagerect.Top + (imagerect.Height - irColorBmp.Height) / 2);
                    }
                }
                #endregion

                #region 绘制GPS
                // The pen width is reset here because the overlay painters above share the pen.
                paint.Width = lineWith;
                if (showGPS && gpsAddress != null)
                {
                    paint.Color = gpsTextColor;
                    // The GPS text is anchored at the bottom-right corner, so DrawTemp always
                    // flips it up and left to about 5 px inside imagerect; the returned rectangle
                    // then places the GPS icon flush with the text's bottom-right corner.
                    Rectangle rect = DrawTemp(canvas, imagerect,paint, imagerect.Right, imagerect.Bottom, gpsAddress);
                    if (gpsbmp != null)
                    {
                        canvas.DrawImage(gpsbmp, rect.Right - gpsbmp.Width, rect.Bottom - gpsbmp.Height);
                    }
                }
                #endregion
            }


        }
        /// <summary>
        /// 绘制点对象，绘制为图像中心点而非图像左上角起点坐标与原来像素坐标
        /// </summary>
        private void darwIRPoint(Graphics canvas, Pen paint, IRPointObj obj, RectangleF imagerect)
        {

            // Both branches use the object's RGB colour; ischoose only records whether the point
            // is the hovered/selected object or the clicked one, for the extra square drawn below.
            bool ischoose = false;
            if ((selectobj != null && obj.Key == selectobj.Key) || (clickObj != null && obj.Key == clickObj.Key))
            {
                paint.Color = Color.FromArgb(obj.R, obj.G, obj.B);
                ischoose = true;
            }
            else
            {
                paint.Color = Color.FromArgb(obj.R, obj.G, obj.B);
            }
            PointF tempPoint=ConvertCoordinateIR2Control(obj.PointX, obj.PointY);//转换坐标:红外画图坐标转换成控件坐标
            float x = tempPoint.X;
            float y = tempPoint.Y;
            float pointSize = drawPointSize;
            float pointlenth = drawPointLineLength;
            float offset = pointSize / 2;
            // A circle of diameter drawPointSize with four arms of drawPointLineLength that start
            // at its edge. Example: size 10 and length 6 give a circle from x-5 to x+5 and a left
            // arm from x-11 to x-5.
            canvas.DrawEllipse(paint, x - offset, y - offset, pointSize, pointSize);
            canvas.DrawLine(paint, x - offset - pointlenth, y, x - offset, y);
            canvas.DrawLine(paint, x, y - offset - pointlenth, x, y - offset);
            canvas.DrawLine(paint, x + offset + pointlenth, y, x + offset, y);
            canvas.DrawLine(paint, x, y + offset + pointlenth, x, y + offset);
            if (ischoose)
            {
                // A chosen point gets a black square outline and then a white filled square over
                // the circle's bounding box.
                canvas.DrawRectangle(new Pen(Brushes.Black), x - offset, y - offset, pointSize, pointSize);
                canvas.FillRectangle(Brushes.White, x - offset, y - offset, pointSize, pointSize);
            }
            if (obj.Islock && showLock && lockbmp != null)
            {
                canvas.DrawImage(lockbmp, x, y);
            }
            // The rectangle encloses circle and arms, (offset + length) * 2 on each side (22 px in
            // the example above); the label is placed around it.
            Rectangle tempRect=new Rectangle();
            tempRect.X=(int)(x-offset-pointlenth);
            tempRect.Y=(int)(y-offset-pointlenth);
            tempRect.Width=(int)((offset + pointlenth)*2);
            tempRect.Height=(int)((offset + pointlenth)*2);
            DrawPointTempDirection(obj, canvas, tempRect, drawFont, paint.Brush);
        }
        /// <summary>
        /// Builds the label from the name (if showObjName) and the average temperature (if showTemp
        /// and Tempobj is set), on two lines when both are present, and places it on the side given
        /// by obj.IRDirection.
        /// </summary>
        private void DrawPointTempDirection(IRPointObj obj, Graphics canvas, Rectangle rect, Font font, Brush brush)
        {
            string show = "";
            if (showObjName)
            {
                show = getObjName(obj);
            }
            if ((obj.Tempobj != null) && (showTemp))
            {
                if (string.IsNullOrEmpty(show))
                {
                    show = tempToString(obj.Tempobj.AvgTemp);
                }
                else
                {
                    show += "\r\n" + tempToString(obj.Tempobj.AvgTemp);
                }
            }
            float xpoint = 0;
            float ypoint = 0;
            SizeF size = canvas.MeasureString(show, font);
            // Horizontal placement for the Left and centred cases uses the name's width, while
            // vertical placement and Mid_Left use the whole label's size, so a two-line label is
            // aligned by its first line.
            SizeF nameSize = canvas.MeasureString(getObjName(obj), font);
            switch (obj.IRDirection)
            {
                case IRDirection.Up_Left:
                    xpoint = rect.X - nameSize.Width;
                    ypoint = rect.Y - size.Height;
                    break;
                case IRDirection.Up_Right:
                    xpoint = rect.X + rect.Width;
                    ypoint = rect.Y - size.Height;
                    break;
                case IRDirection.Mid_Left:
                    xpoint = rect.X - size.Width;
                    ypoint = rect.Y + rect.Height * 0.5f - size.Height * 0.5f;
                    break;
                case IRDirection.Mid_Right:
                    xpoint = rect.X + rect.Width;
                    ypoint = rect.Y + rect.Height * 0.5f - size.Height * 0.5f;
                    break;
                case IRDirection.Down_Left:
                    xpoint = rect.X - nameSize.Width;
                    ypoint = rect.Y + rect.Height;
                    break;
                case IRDirection.Down_MiD:
                    xpoint = rect.X + rect.Width * 0.5f - nameSize.Width * 0.5f;
                    ypoint = rect.Y + rect.Height;
                    break;
                case IRDirection.Down_Right:
                    xpoint = rect.X + rect.Width;
                    ypoint = rect.Y + rect.Height;
                    break;
                // Any direction not listed, including Up_Mid if it exists, centres the label above
                // the point.
                default:
                    xpoint = rect.X + rect.Width * 0.5f - nameSize.Width * 0.5f;
                    ypoint = rect.Y - size.Height;
                    break;
            }
            // The label is clamped into the IrImageRect field, not the imagerect argument, with a
            // 1 px margin on the right and bottom. The right and bottom checks run last, so a
            // label wider than the area is pinned to the right. Example: Left 0, width 400, label
            // 60 wide at x 370 gives x = 339.
            xpoint = xpoint > IrImageRect.Left ? xpoint : IrImageRect.Left;
            xpoint = xpoint + size.Width > IrImageRect.Left + IrImageRect.Width ? IrImageRect.Left + IrImageRect.Width - size.Width - 1 : xpoint;
            ypoint = ypoint > IrImageRect.Top ? ypoint : IrImageRect.Top;
            ypoint = ypoint + size.Height > IrImageRect.Top + IrImageRect.Height ? IrImageRect.Top + IrImageRect.Height - size.Height - 1 : ypoint;
            canvas.DrawString(show, font, brush, xpoint, ypoint);
        }



        /// <summary>
        /// 绘制线对象,绘制为图像中心点而非图像左上角起点坐标与原来像素坐标
        /// </summary>
        private void drawIRLine(Graphics canvas, Pen paint, IRLineObj obj, RectangleF imagerect)
        {
            // Line ends are stored in IR pixels and converted separately; the converted start
            // point also anchors the name label.
            PointF point = ConvertCoordinateIR2Control(obj.StartX, obj.StartY);//转换坐标:红外画图坐标转换成控件坐标
            float pointStartX = point.X;
            float pointStartY = point.Y;
            PointF point1 = ConvertCoordinateIR2Control(obj.EndX, obj.EndY);
            float pointEndX = point1.X;
            float pointEndY = point1.Y;
            // A hovered or clicked line gets a circle of diameter drawClickRec around each end as
            // a grab handle.
            if ((selectobj != null && obj.Key == selectobj.Key) || (clickObj != null && obj.Key == clickObj.Key))
            {
                paint.Color = Color.FromArgb(obj.R, obj.G, obj.B);
                GraphicsPath tempClichPath = new GraphicsPath();
                tempClichPath.AddEllipse(pointStartX - drawClickRec / 2, pointStartY - drawClickRec / 2, drawClickRec, drawClickRec);
                tempClichPath.AddEllipse(pointEndX - drawClickRec / 2, pointEndY - drawClickRec / 2, drawClickRec, drawClickRec);
                canvas.DrawPath(paint, tempClichPath);
                tempClichPath.Dispose();
            }
            else
            {
                paint.Color = Color.FromArgb(obj.R, obj.G, obj.B);
            }
            canvas.DrawLine(paint, pointStartX, pointStartY, pointEndX, pointEndY);
            if (showObjName)
                drawName(canvas, paint, obj, point);
            // The max/min markers need Tempobj.ShowMark plus each marker's own flag; their text
            // also needs showTemp.
            if (obj.Tempobj.ShowMark)
            {
                if (obj.Tempobj.ShowMaxTemp)
                {
                    paint.Color = maxTempColor;
                    PointF maxpoint = obj.Tempobj.MaxTempPoint;


                    PointF irpoint = ConvertCoordinateIR2Control(maxpoint.X, maxpoint.Y);
                    DrawMarkPoint(canvas, irpoint, paint);
                    if (showTemp)
                        DrawTemp(canvas, imagerect, paint, irpoint.X, irpoint.Y, tempToString(obj.Tempobj.MaxTemp));

                }
                if (obj.Tempobj.ShowMinTemp)
                {
                    paint.Color = minTempColor;
                    PointF minpoint = obj.Tempobj.MinTempPoint;



                    PointF irpoint = ConvertCoordinateIR2Control(minpoint.X, minpoint.Y);
                    DrawMarkPoint(canvas, irpoint, paint);
                    if (showTemp)
                        DrawTemp(canvas, imagerect, paint, irpoint.X, irpoint.Y, tempToString(obj.Tempobj.MinTemp));
                }

            }
            // The lock icon sits on the left-most end, and on the start point when both ends share
            // an X.
            if (obj.Islock && showLock && lockbmp != null)
            {
                if (Math.Min(pointStartX, pointEndX) == pointStartX)
                    canvas.DrawImage(lockbmp, pointStartX, pointStartY);
                else
                    canvas.DrawImage(lockbmp, pointEndX, pointEndY);
            }
        }
        /// <summary>
        /// Gives the short on-screen name: P, L, R or D followed by the object's Index; any other
        /// type gives an empty string.
        /// </summary>
        private string getObjName(IRDrawBaseObj obj)
        {
            string show="";
             switch (obj.Type)
             {
                 case IRObjType.Point:
                     show = "P" + obj.Index.ToString();
                     break;
                 case IRObjType.Line:
                     show = "L" + obj.Index.ToString();
                     break;
                 case IRObjType.Rect:
                     show = "R" + obj.Index.ToString();
                     break;
                 case IRObjType.PointToPoint:
                     show = "D" + obj.Index.ToString();
                     break;

             }
             return show;
        }
        /// <summary>
        /// 绘制框选对象,绘制为图像中心点而非图像左上角起点坐标与原来像素坐标
        /// </summary>
        private void drawIRRect(Graphics canvas, Pen paint, IRRectObj obj, RectangleF imagerect)
        {
            // If the IR image size fields are not yet positive, they are set from imagerect. This
            // changes shared state that the mouse-temperature bounds check in drawAllImage also
            // reads.
            if (!(iRImageWith > 0))
                iRImageWith = (int)imagerect.Width;
            if (!(irImageHight > 0))
            {
                irImageHight = (int)imagerect.Height;
            }
            PointF leftTop = new PointF();
            PointF rightBottom = new PointF();
            // For each rotation a different pair of corners is converted, so the two results are
            // opposite corners of the drawn rectangle; any other IRRotationType leaves both at
            // (0,0).
            switch (this.IRRotationAngle)
            {
                case IRRotationType.Default:
                    leftTop = ConvertCoordinateIR2Control(obj.Left , obj.Top );//转换坐标:红外画图坐标转换成控件坐标
                    rightBottom = ConvertCoordinateIR2Control(obj.Right, obj.Bottom);
                    break;
                case IRRotationType.Angle_90:
                    leftTop = ConvertCoordinateIR2Control(obj.Left, obj.Bottom);//转换坐标:红外画图坐标转换成控件坐标
                    rightBottom = ConvertCoordinateIR2Control(obj.Right , obj.Top );
                    break;
                case IRRotationType.Angle_180:
                    leftTop = ConvertCoordinateIR2Control(obj.Right , obj.Top );//转换坐标:红外画图坐标转换成控件坐标
                    rightBottom = ConvertCoordinateIR2Control(obj.Left, obj.Bottom);
                    break;
                case IRRotationType.Angle_270:
                    leftTop = ConvertCoordinateIR2Control(obj.Right , obj.Top );//转换坐标:红外画图坐标转换成控件坐标
                    rightBottom = ConvertCoordinateIR2Control(obj.Left , obj.Bottom );
                    break;

            }
            float pointStartX = leftTop.X;
            float pointStartY = leftTop.Y;
            float pointEndX = rightBottom.X;
            float pointEndY = rightBottom.Y;
            float handleHeight = drawPointSize;
            float handleWidth = handleHeight;
            // For a hovered or clicked rectangle, the handles shrink to the rectangle's width or
            // height when it is smaller than drawPointSize, so they never exceed the box.
            if ((selectobj != null && obj.Key == selectobj.Key) || (clickObj != null && obj.Key == clickObj.Key))
            {
                paint.Color = Color.FromArgb(obj.R, obj.G, obj.B);
                if (Math.Abs(pointStartX - pointEndX) < handleWidth)
                {
                    handleWidth = Math.Abs(pointStartX - pointEndX);
                }
                if (Math.Abs(pointStartY - pointEndY) < handleHeight)
                {
                    handleHeight = Math.Abs(pointStartY - pointEndY);
                }
                // drawRec anchors each corner handle at its first point and grows it toward the
                // opposite corner, so all four handles sit inside the box.
                canvas.DrawRectangle(paint, drawRec(pointStartX, pointStartY, pointEndX, pointEndY, handleWidth, handleHeight));
                canvas.DrawRectangle(paint, drawRec(pointEndX, pointStartY, pointStartX, pointEndY, handleWidth, handleHeight));
                canvas.DrawRectangle(paint, drawRec(pointStartX, pointEndY, pointEndX, pointStartY, handleWidth, handleHeight));
                canvas.DrawRectangle(paint, drawRec(pointEndX, pointEndY, pointStartX, pointStartY, handleWidth, handleHeight));
                float pointXOffset = (pointEndX - pointStartX) / 2;
                float pointYOffset = (pointEndY - pointStartY) / 2;
                // For the edge-midpoint handles the two points passed have equal X (or Y), so
                // drawRec takes its "not less" branch and moves back a full handle. Together with
                // the +handleWidth/2 this centres the handle on the edge line, for example the top
                // handle's y becomes pointStartY - handleHeight/2.
                canvas.DrawRectangle(paint, drawRec(pointStartX + handleWidth / 2, pointStartY + pointYOffset, pointStartX + handleWidth / 2, pointEndY + pointYOffset, handleWidth, handleHeight));//左(上)
                canvas.DrawRectangle(paint, drawRec(pointStartX + pointXOffset, pointStartY + handleWidth / 2, pointEndX + pointXOffset, pointStartY + handleWidth / 2, handleWidth, handleHeight));//上（右）
                canvas.DrawRectangle(paint, drawRec(pointEndX + handleWidth / 2, pointStartY + pointYOffset, pointEndX + handleWidth / 2, pointEndY + pointYOffset, handleWidth, handleHeight));//右（上）
                canvas.DrawRectangle(paint, drawRec(pointStartX + pointXOffset, pointEndY + handleWidth / 2, pointEndX + pointXOffset, pointEndY + handleWidth / 2, handleWidth, handleHeight));//下（右）
            }
            else
            {
                paint.Color = Color.FromArgb(obj.R, obj.G, obj.B);
            }
            GraphicsPath path = new GraphicsPath();
            path.AddLine(pointStartX, pointStartY, pointEndX , pointStartY);
            path.AddLine(pointEndX, pointStartY, pointEndX , pointEndY);
            path.AddLine(pointEndX , pointEndY, pointStartX , pointEndY);
            path.AddLine(pointStartX , pointEndY, pointStartX , pointStartY);
            path.CloseFigure();
            // The name is drawn at the converted first corner before the outline, so the outline
            // lies over it.
            if (showObjName)
                drawName(canvas, paint, obj, new PointF(pointStartX, pointStartY));
            canvas.DrawPath(paint, path);
            path.Dispose();
            if (obj.Tempobj.ShowMark)
            {
                if (obj.Tempobj.ShowMaxTemp)
                {
                    paint.Color = maxTempColor;
                    PointF maxpoint = obj.Tempobj.MaxTempPoint;
                    
                    
                    
                    PointF irpoint = ConvertCoordinateIR2Control(maxpoint.X, maxpoint.Y);
                    DrawMarkPoint(canvas, irpoint, paint);
                    if (showTemp)
                        DrawTemp(canvas,imagerect, paint, irpoint.X, irpoint.Y, tempToString(obj.Tempobj.MaxTemp));

                }
                if (obj.Tempobj.ShowMinTemp)
                {
                    paint.Color = minTempColor;
                    PointF minpoint = obj.Tempobj.MinTempPoint;
                    
                    
                    
                    PointF irpoint = ConvertCoordinateIR2Control(minpoint.X, minpoint.Y);
                    DrawMarkPoint(canvas, irpoint, paint);
                    if (showTemp)
                        DrawTemp(canvas, imagerect, paint, irpoint.X, irpoint.Y,tempToString(obj.Tempobj.MinTemp));
                }

            }

            // The lock icon goes at the top-left of the box as drawn, whatever the corner order.
            if (obj.Islock && showLock && lockbmp != null)
            {
                canvas.DrawImage(lockbmp, Math.Min(pointStartX, pointEndX), Math.Min(pointStartY, pointEndY));
            }
        }

        /// <summary>
        /// Draws a distance measure: a plus marker at each end, a 5-on/5-off dashed line between
        /// them, and a label with the name and the max-minus-min difference laid along the line.
        /// </summary>
        private void drawIRPointToPoint(Graphics canvas, Pen paint, IRPointToPointObj obj, RectangleF imagerect)
        {
            PointF point = ConvertCoordinateIR2Control(obj.StartX, obj.StartY);//转换坐标:红外画图坐标转换成控件坐标
            float pointStartX = point.X;
            float pointStartY = point.Y;
            PointF point1 = ConvertCoordinateIR2Control(obj.EndX, obj.EndY);
            float pointEndX = point1.X;
            float pointEndY = point1.Y;
            if ((selectobj != null && obj.Key == selectobj.Key) || (clickObj != null && obj.Key == clickObj.Key))
            {
                paint.Color = Color.FromArgb(obj.R, obj.G, obj.B);
                GraphicsPath tempClichPath = new GraphicsPath();
                tempClichPath.AddEllipse(pointStartX - drawClickRec / 2, pointStartY - drawClickRec / 2, drawClickRec, drawClickRec);
                tempClichPath.AddEllipse(pointEndX - drawClickRec / 2, pointEndY - drawClickRec / 2, drawClickRec, drawClickRec);
                canvas.DrawPath(paint, tempClichPath);
                tempClichPath.Dispose();
            }
            else
            {
                paint.Color = Color.FromArgb(obj.R, obj.G, obj.B);
            }
            DrawMarkPoint(canvas, point, paint);
            DrawMarkPoint(canvas, point1, paint);
            // The pen's DashStyle is saved and put back because the pen is shared, so later
            // painters draw with their earlier style.
            DashStyle tempstyle = paint.DashStyle;
            paint.DashStyle = DashStyle.Custom;
            paint.DashPattern = new float[] { 5, 5 };
            canvas.DrawLine(paint, pointStartX, pointStartY, pointEndX, pointEndY);
            paint.DashStyle = tempstyle;
            string drawText ="";
            if (showObjName)
            {
               drawText=getObjName(obj);
            }
            if (obj.Tempobj.ShowMark)
            {
                
                // The difference is taken after Temp2TempUnit on both readings and printed with
                // one decimal and the unit for tempType; for any other tempType no difference is
                // added.
                float detaTemp = Temp2TempUnit(obj.Tempobj.MaxTemp) - Temp2TempUnit(obj.Tempobj.MinTemp);
                switch (tempType)
                {
                    case TempType.C:
                        drawText += "[△=" + detaTemp.ToString("F1") + "°C]";
                        break;
                    case TempType.F:
                        drawText += "[△=" + detaTemp.ToString("F1") + "°F]";
                        break;
                    case TempType.K:
                        drawText += "[△=" + detaTemp.ToString("F1") + "K]";
                        break;
                }
            }
                // The label call runs even when drawText is empty.
                DrawAngleText(canvas, drawText, point, point1);
            if (obj.Islock && showLock && lockbmp != null)
            {
                if (Math.Min(pointStartX, pointEndX) == pointStartX)
                    canvas.DrawImage(lockbmp, pointStartX, pointStartY);
                else
                    canvas.DrawImage(lockbmp, pointEndX, pointEndY);
            }
        }
        /// <summary>
        /// Rotates the text to follow the segment from point1 to point2. k = dx/dy, and 90 -
        /// atan(k) in degrees is the angle from the horizontal. Example: dx = dy = 10 gives 45, so
        /// the text turns 45 degrees clockwise in y-down space. When dy is 0, k is infinite and
        /// atan gives ±90 degrees, so the angle is 0 or 180.
        /// </summary>
        private void DrawAngleText(Graphics canvas, string str, PointF point1, PointF point2)
        {
            if (point2.Y - point1.Y == 0 && point2.X - point1.X == 0)//the same point twice: no direction to draw along
            {
                return;
            }
            float k = (point2.X - point1.X) / (point2.Y - point1.Y);
            float angle1 = (float)Math.Atan(k);
            float angle = (float)(90 - (angle1 * (180 / Math.PI)));
            // Graphics.Transform returns a copy, so the change is made on tempMatrix, applied by
            // assignment, and the saved copy is assigned back afterwards.
            System.Drawing.Drawing2D.Matrix old = canvas.Transform;
            PointF pointBegin = point1;
            // atan keeps the angle within 0..180; values above 90 get 180 added (for example 135
            // becomes 315, which is -45) so the text is not upside down. The anchor becomes the
            // left-most end so the text reads left to right.
            if (angle>90)
            angle += 180;
            if (point2.X < point1.X)
            {
                pointBegin = point2;
            }
            System.Drawing.Drawing2D.Matrix tempMatrix = canvas.Transform;
            tempMatrix.RotateAt(angle, pointBegin);
            // The translate comes after RotateAt, so it moves along the rotated axes:
            // drawClickRec/2 along the line and 3 px to its side, which keeps the text clear of
            // the end handle.
            tempMatrix.Translate(drawClickRec/2, 3);
            canvas.Transform = tempMatrix;
            textBrush.Color = paint.Color;
            textformat.Alignment = StringAlignment.Near;
            textformat.LineAlignment = StringAlignment.Near;
            canvas.DrawString(str, drawFont, textBrush, pointBegin, textformat);
            canvas.Transform = old;

        }
        /// <summary>
        /// A plain plus marker whose arms reach drawPointLineLength + drawPointSize from the
        /// centre; with size 10 and length 6 each line is 32 px long.
        /// </summary>
        private void DrawMarkPoint(Graphics canvas, PointF point, Pen paint)
        {
            float pointSize = drawPointSize;
            float pointlenth = drawPointLineLength;
            float startx = point.X-pointlenth-pointSize;
            float starty = point.Y- pointlenth - pointSize ;
            float endx = point.X + pointlenth + pointSize;
            float endy = point.Y + pointlenth + pointSize;
            canvas.DrawLine(paint, startx, point.Y, endx, point.Y);
            canvas.DrawLine(paint, point.X, starty, point.X, endy);
        }

        /// <summary>
        /// Default formatting is one decimal with no unit; subclasses can override it to add units
        /// or convert.
        /// </summary>
        protected virtual string tempToString(float temp)
        {
	        return temp.ToString("F1");
        }
        /// <summary>
        /// Returns the value unchanged unless overridden; the point-to-point difference is computed
        /// from its results.
        /// </summary>
        protected virtual float Temp2TempUnit(float temp)
        {
            return temp;
        }

        /// <summary>
        /// Places text drawPointLineLength to the right of the point. If it would come within 5 px
        /// of the right or bottom of imagerect, it flips to 5 px left or above the point. Example:
        /// Right 640, x 600, length 6, width 50 gives 606 + 50 &gt; 635, so x = 545.
        /// </summary>
        private Rectangle DrawTemp(Graphics canvas,RectangleF imagerect, Pen paint, float pointx, float pointy, string temp)
        {
            Rectangle temprect = new Rectangle();
            SizeF size = canvas.MeasureString(temp, drawFont);
            temprect.Width = (int)size.Width;
            temprect.Height = (int)size.Height;
            float pointOffset = drawPointLineLength;
            float pointStartX = pointx + pointOffset;
            float pointStartY = pointy;
            float showwidth = size.Width;
            float showheight = size.Height;
            if (pointStartX + size.Width > imagerect.Right - 5)
            {
                pointStartX = pointx - size.Width - 5;
            }
            if (pointStartY + size.Height > imagerect.Bottom - 5)
            {
                pointStartY = pointy - size.Height - 5;
            }
            temprect.X = (int)pointStartX;
            temprect.Y =(int)Math.Abs(pointStartY-0.5);
            temprect.Width = (int)showwidth;
            temprect.Height =(int)(showheight+0.5);
            textBrush.Color = paint.Color;

            // LeftTop and RightTop draw at a fixed y of 10 rather than relative to imagerect, and
            // any other showType draws nothing. In every case the rectangle returned describes the
            // placed position.
            switch (showType)
            {
                case DrawTextShowType.None:
                    canvas.DrawString(temp, drawFont, textBrush, pointStartX, pointStartY);
                    break;
                case DrawTextShowType.LeftTop:
                    canvas.DrawString(temp, drawFont, textBrush, imagerect.Left + 10, 10);
                    break;
                case DrawTextShowType.RightTop:
                    canvas.DrawString(temp, drawFont, textBrush, imagerect.Right - size.Width - 10, 10);
                    break;
            }
            return temprect;
        }

        /// <summary>
        /// Draws the short name at the given point in the pen's current colour, with no offset or
        /// clamping.
        /// </summary>
        private void drawName(Graphics canvas, Pen paint, IRDrawBaseObj obj, PointF point)
        {
            string show = getObjName(obj);
            textBrush.Color = paint.Color;
            canvas.DrawString(show, drawFont, textBrush, point);
        }

        private void drawRectBackground(IRDrawBaseObj iRDrawBase)
        {
            switch (iRDrawBase.Type)
            {
                case IRObjType.Point:
                    break;
                case IRObjType.Line:
                    break;
                case IRObjType.Rect:
                    break;
                case IRObjType.PointToPoint:
                    break;
            }

        }
        /// <summary>
        /// Builds a width x height handle with one corner at the start point, growing toward the
        /// end point on each axis; equal coordinates count as "not less" and grow toward negative.
        /// Example: start (100,50), end (200,150), 8x8 gives (100,50,8,8); start (200,150), end
        /// (100,50) gives (192,142,8,8).
        /// </summary>
        private Rectangle drawRec(float pointStartX, float pointStartY, float pointEndX, float pointEndY, float width, float height)
        {
            Rectangle temrect = new Rectangle();
            if (pointStartX < pointEndX)
            {
                if (pointStartY < pointEndY)
                {
                    temrect.X = (int)pointStartX;
                    temrect.Y = (int)pointStartY;
                    temrect.Width = (int)width;
                    temrect.Height = (int)height;
                }
                else
                {
                    temrect.X = (int)pointStartX;
                    temrect.Y = (int)(pointStartY - height);
                    temrect.Width = (int)width;
                    temrect.Height = (int)height;
                }
            }
            else
            {
                if (pointStartY < pointEndY)
                {
                    temrect.X = (int)(pointStartX - width);
                    temrect.Y = (int)pointStartY;
                    temrect.Width = (int)width;
                    temrect.Height = (int)height;
                }
                else
                {
                    temrect.X = (int)(pointStartX - width);
                    temrect.Y = (int)(pointStartY - height);
                    temrect.Width = (int)width;
                    temrect.Height =(int) height;
                }
            }
            return temrect;
        }
        #endregion
    }
}

/*
 * Displays an infrared image, optionally together with a visible-light image, inside a PictureBox,
 * and works out where each image is drawn for the current rotation, scale and user offset. Most
 * property setters store a value, set updataObj, and call Invalidate so the control repaints.
 * Setters that change geometry call getZoomScale. Under lockImage, it recomputes zoomScale,
 * IrImageRect and VisImageRect, then rebuilds the rotated, alpha-adjusted copies
 * IRtransparencyImage and VistransparencyImage through PossMerge and PossMergeVis. The two
 * coordinate converters use IrImageRect and the IR pixel size to map points between image space
 * and control space.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using IRImageView.DrawIRObj;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace IRImageView
{
    /// <summary>
    /// PictureBox subclass holding the shared layout, display settings, events and coordinate
    /// mapping for infrared editing views.
    /// </summary>
    public class BaseEditView : PictureBox
    {
        /// <summary>
        /// Set by setters whose change affects how measurement objects are shown, so the next
        /// redraw can rebuild them.
        /// </summary>
        protected bool updataObj = false;
        //选中标志
        protected Bitmap lockbmp;//选中标记
        /// <summary>
        /// Icon and text used to draw a location label when showGPS is true.
        /// </summary>
        protected Bitmap gpsbmp;//gps图标
        protected string gpsAddress;//gps文本
        protected bool showGPS = false;
        /// <summary>
        /// Pen and temperature unit shared by drawing code; tempType is exposed through IrTempType.
        /// </summary>
        protected Pen paint;
        protected TempType tempType;
        /// <summary>
        /// Source visible-light frame; getZoomScale reads its size, and PossMergeVis makes a
        /// rotated copy of it.
        /// </summary>
        protected Bitmap visibleImage;//原图（可见光）
        /// <summary>
        /// Source infrared frame behind IrImage; each layout pass copies it, sets its alpha and
        /// rotates the copy into IRtransparencyImage.
        /// </summary>
        protected Bitmap iRImage;//红外PICTBOX图
        /// <summary>
        /// Current display mode, compared against ImageType values; the ImageShowType setter may
        /// force it back to IR.
        /// </summary>
        protected int imageShowType = (int)ImageType.IR;//0.合成 1. 可见光 2.红外 3.重叠区
        /// <summary>
        /// Zoom factors and pixel offsets used only by the overlap crop in CutImage().
        /// </summary>
        protected float iR_Zoom;//缩放比
        protected float visible_Zoom;//缩放比
        protected int iR_Hor_Offset;//偏移X
        protected int iR_Ver_Offset;//偏移Y
        protected int visible_Hor_Offset;//偏移X
        protected int visible_ver_Offset;//偏移Y
        /// <summary>
        /// Read through IsMerge; while false, the ImageShowType setter rejects every mode above
        /// VISIBLE.
        /// </summary>
        protected bool isMerge = false;
        protected DrawIRObj.ShowTempObj mouseTemp = null;
        /// <summary>
        /// Rotated infrared copy with alpha applied, rebuilt by PossMerge or PossMergeMJPG and
        /// disposed before each rebuild.
        /// </summary>
        protected Bitmap IRtransparencyImage = null;
        /// <summary>
        /// Holds the show flags for the image's max, min and mid temperature markers; created in
        /// the constructor so the ShowRect* properties can use it at once.
        /// </summary>
        protected RectMaxMinObj rectMaxMinObj = null;
        /// <summary>
        /// User alignment of the visible image relative to the infrared image, in unrotated
        /// infrared pixels; each is clamped to plus or minus the IR width or height.
        /// </summary>
        protected float IRUserOffsetx = 0;//偏移X
        protected float IRUserOffsety = 0;//偏移Y
        protected bool showMeterDefData = false;//仪表类默认不加载业务代码
        protected bool showIrColorBMP = false;
        protected Bitmap irColorBmp = null;//仪表排版业务相关
        //重叠图绘制
        protected Bitmap VistransparencyImage;
        //视频模式 面板不支持透明
        protected bool videoaMode = false;

        //绘制区域
        protected System.Drawing.RectangleF VisImageRect = new System.Drawing.RectangleF();

        /// <summary>
        /// Raised by onDrawOver when a measurement object finishes being drawn.
        /// </summary>
        public event IrOverDrawObjCallbackEventHandler ondrawOverObj;

        /// <summary>
        /// Raised by onMoveObj, onClickObj and onDeleteObj for the matching action on a measurement
        /// object.
        /// </summary>
        public event IrOverDrawObjCallbackEventHandler onDrawMoveObj;

        public event IrOverDrawObjCallbackEventHandler onDrawClickObj;

        public event IrOverDrawObjCallbackEventHandler onDrawDeleteObj;

        /// <summary>
        /// Raised by the IrTempType setter with the newly chosen unit.
        /// </summary>
        public event IrTempUnitEventHandler onTempUnitEvent;

        /// <summary>
        /// Line width, colours, control-point sizes and hit-test box size read when measurement
        /// objects are drawn; each has a public property that repaints on change.
        /// </summary>
        protected int lineWith = 1;

        protected Color drawIRobjColor = Color.FromArgb(255, 255, 255, 255);

        protected Color drawIRobjSelectColor = Color.FromArgb(208, 190, 66);

        protected Color defaultDrawIRobjColor = Color.FromArgb(255, 255, 255, 255);

        protected Color drawIRRecCOlor = Color.FromArgb(0, 0, 255);
        protected int drawPointSize = 5;

        protected int drawPointLineLength = 5;

        protected bool drawIRimageRect = true;


        /// <summary>
        /// Infrared frame size in pixels, set by setIRImageSize; used to clamp user offsets and to
        /// scale the coordinate conversions.
        /// </summary>
        protected int iRImageWith = 0;
        protected int irImageHight = 0;

        protected int drawClickRec = 20;

        /// <summary>
        /// Kind of measurement object the next mouse drawing creates, exposed through DrawMode.
        /// </summary>
        protected IRObjType mDrawmode = IRObjType.None;

        /// <summary>
        /// Colours for the max, min and mid temperature markers.
        /// </summary>
        protected Color maxTempColor = Color.FromArgb(255, 0, 0);

        protected Color minTempColor = Color.FromArgb(0, 0, 255);
        protected Color midTempColor = Color.FromArgb(255, 255, 255);
        protected bool showDrawObj = true;

        protected bool showLock = true;
        protected bool showTemp = true;

        protected Color gpsTextColor = Color.FromArgb(255, 255, 255);

        protected bool doubleLock = true;

        /// <summary>
        /// Control pixels per displayed image pixel, equal to the smaller of width and height fit
        /// ratios; recomputed by getZoomScale and PossMergeMJPG.
        /// </summary>
        protected float zoomScale = 1;//缩放系数
        /// <summary>
        /// Control-space rectangle where the infrared image is drawn, centred in the control; both
        /// coordinate converters read it.
        /// </summary>
        protected RectangleF IrImageRect = new RectangleF();

        protected bool showMouseTemp = true;
        protected Color mouseTempColor = Color.White;

        /// <summary>
        /// Limit on the number of measurement objects, stored through MaxDrawObjLength.
        /// </summary>
        protected int maxDrawObjLength = 0;
        protected Font drawFont = new Font("Arial", 14);
        protected bool enableKeyDown = true;
        protected bool showObjName = true;
        protected IRObjShowType showIrObjType = IRObjShowType.All;
        /// <summary>
        /// Alpha value, 0 to 255, applied to the infrared copy when it is blended over the visible
        /// image.
        /// </summary>
        protected int IRtransparency = 175;
        protected bool showDefaulGlobal = true;
        /// <summary>
        /// 同步锁
        /// </summary>
        public object lockImage = true;
        /// <summary>
        /// When true, getZoomScale returns at once without touching the layout.
        /// </summary>
        public bool closeImage = false;
        /// <summary>
        /// 视频流的红外和可见光对齐参数开关
        /// </summary>
        public bool IsMJPG = false;
        /// <summary>
        /// Current rotation; assigning it directly does not recompute the layout, while
        /// ImageRotateLeft and ImageRotateRight do.
        /// </summary>
        public IRRotationType IRRotationAngle = IRRotationType.Default;
        /// <summary>
        /// Turns on double buffering to reduce flicker when repainting, and creates the marker
        /// holder. It then tries to load the lock icon from the current working directory.
        /// </summary>
        public BaseEditView()
        {
            DoubleBuffered = true;
            rectMaxMinObj = new RectMaxMinObj();
            // A missing or unreadable icon file is swallowed, and lockbmp stays null.
            try
            {
                lockbmp = (Bitmap)Bitmap.FromFile(Environment.CurrentDirectory + "\\drawobj_lock.png", false);

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Appends a line to a log file only when enableLog is true; that flag is private and
        /// starts false.
        /// </summary>
        protected void writeLog(string msg)
        {
            if (enableLog == false)
                return;
            System.IO.File.AppendAllText("d:\\ThermalLog.txt", msg + "\r\n");
        }

        /// <summary>
        /// Each raise method checks for subscribers before calling, and is virtual so subclasses
        /// can add handling around the event.
        /// </summary>
        protected virtual void onDrawOver(IRDrawBaseObj obj)
        {
            if (ondrawOverObj != null)
                ondrawOverObj(this, obj);
        }

        protected virtual void onMoveObj(IRDrawBaseObj obj)
        {
            if (onDrawMoveObj != null)
                onDrawMoveObj(this, obj);
        }

        protected virtual void onClickObj(IRDrawBaseObj obj)
        {
            if (onDrawClickObj != null)
                onDrawClickObj(this, obj);
        }


        protected virtual void onDeleteObj(IRDrawBaseObj obj)
        {
            if (onDrawDeleteObj != null)
                onDrawDeleteObj(this, obj);
        }

        /// <summary>
        /// 是否显示绘制区域名称
        /// </summary>
        public bool ShowObjName
        {
            // Repaints so object names appear or disappear at once.
            set
            {
                this.showObjName = value;
                this.Invalidate();
                Console.WriteLine("--:ShowObjName");

            }
            get
            {
                return showObjName;
            }
        }

        /// <summary>
        /// 是否显示默认全局区域
        /// </summary>
        public bool ShowDefaulGlobal
        {
            get
            {
                return showDefaulGlobal;
            }
            set
            {
                this.showDefaulGlobal = value;
                this.Invalidate();
                Console.WriteLine("--:ShowDefaulGlobal");
            }
        }
        /// <summary>
        /// 是否显示仪表红外默认数据
        /// </summary>
        public bool ShowMeterDefData
        {
            // Switches between a meter layout and the normal editing layout by setting several
            // flags together. Example: true forces the IR display mode, shows max and min markers,
            // hides all measurement objects and their temperatures, and turns on the coloured
            // bitmap. False hides those markers and restores all objects and temperatures, but
            // keeps the current display mode.
            set
            {
                this.showMeterDefData = value;
                if (showMeterDefData == false)
                {
                    rectMaxMinObj.ShowMaxTemp = false;
                    rectMaxMinObj.ShowMinTemp = false;
                    showIrObjType = IRObjShowType.All;
                    showTemp = true;
                }
                else
                {
                    // Going through the ImageShowType property rather than the field also
                    // recomputes the layout and repaints.
                    ImageShowType = (int)ImageType.IR;
                    rectMaxMinObj.ShowMaxTemp = true;
                    rectMaxMinObj.ShowMinTemp = true;
                    showIrObjType = IRObjShowType.None;
                    showTemp = false;
                }
                showIrColorBMP = showMeterDefData;
                this.Invalidate();
                Console.WriteLine("--:ShowMeterDefData");
                updataObj = true;
            }
            get
            {
                return showMeterDefData;
            }
        }
        /// <summary>
        /// 绘制区域显示类型
        /// </summary>
        public IRObjShowType ShowIrObjType
        {
            // Also keeps showDrawObj in step: None hides objects, and any other value shows them.
            set
            {
                this.showIrObjType = value;
                updataObj = true;
                if (showIrObjType == IRObjShowType.None)
                    showDrawObj = false;
                else
                    showDrawObj = true;
                this.Invalidate();
                Console.WriteLine("--:ShowIrObjType");

            }
            get
            {
                return showIrObjType;
            }
        }

        /// <summary>
        /// 温度显示类型
        /// </summary>
        public TempType IrTempType
        {
            // Subscribers are told the new unit before the control repaints.
            set
            {
                this.tempType = value;
                updataObj = true;
                if (onTempUnitEvent != null)
                    onTempUnitEvent(this, value);

                this.Invalidate();
                Console.WriteLine("--:IrTempType");
            }
            get
            {
                return tempType;
            }
        }

        public IRObjType DrawMode
        {
            get
            {
                return mDrawmode;
            }
            set
            {
                mDrawmode = value;
            }
        }

        /// <summary>
        /// 是否显示红外区域最高温
        /// </summary>
        public bool ShowRectMaxTemp
        {
            // The three ShowRect* properties forward to rectMaxMinObj, so the flags live in that
            // shared object and are also reachable through ImageRectMaxMinObj.
            set
            {
                updataObj = true;
                rectMaxMinObj.ShowMaxTemp = value;
                this.Invalidate();
                Console.WriteLine("--:ShowRecMaxTemp");
            }
            get
            {
                return rectMaxMinObj.ShowMaxTemp;
            }
        }
        /// <summary>
        /// 是否显示红外区域最低温
        /// </summary>
        public bool ShowRectMinTemp
        {
            set
            {
                rectMaxMinObj.ShowMinTemp = value;
                updataObj = true;
                this.Invalidate();
                Console.WriteLine("--:ShowRectMinTemp");
            }
            get
            {
                return rectMaxMinObj.ShowMinTemp;
            }
        }
        /// <summary>
        /// 是否显示红外区域中间温度
        /// </summary>
        public bool ShowRectMidTemp
        {
            set
            {
                rectMaxMinObj.ShowMidTemp = value;
                updataObj = true;
                this.Invalidate();
                Console.WriteLine("--:ShowRectMidTemp");
            }
            get
            {
                return rectMaxMinObj.ShowMidTemp;
            }
        }
        public RectMaxMinObj ImageRectMaxMinObj
        {
            get
            {
                return rectMaxMinObj;
            }
        }

        /// <summary>
        /// 增加图像的偏移量
        /// </summary>
        public float IRUserOffsetX
        {
            // Clamps to plus or minus the IR width; for example, with a width of 320, a value of
            // 400 becomes 320 and -500 becomes -320. The layout is recomputed only in SYNTHESIS or
            // PIP mode, because only those modes place the visible image by this offset.
            set
            {
                IRUserOffsetx = value;
                updataObj = true;
                if (IRUserOffsetx > iRImageWith)
                    IRUserOffsetx = iRImageWith;
                else if (IRUserOffsetx < -iRImageWith)
                    IRUserOffsetx = -iRImageWith;

                if ((int)ImageType.SYNTHESIS == ImageShowType || (int)ImageType.PIP == ImageShowType)
                {
                    getZoomScale(this.Width, this.Height, ref this.IrImageRect);
                    this.Invalidate();
                    Console.WriteLine("--:IRUserOffsetX");
                }
            }
            get { return IRUserOffsetx; }
        }

        /// <summary>
        /// 增加图像的偏移量
        /// </summary>
        public float IRUserOffsetY
        {
            // Same as IRUserOffsetX, but clamped to plus or minus the IR height.
            set
            {
                IRUserOffsety = value;
                updataObj = true;
                if (IRUserOffsety > irImageHight)
                    IRUserOffsety = irImageHight;
                else if (IRUserOffsety < -irImageHight)
                    IRUserOffsety = -irImageHight;
                if ((int)ImageType.SYNTHESIS == ImageShowType || (int)ImageType.PIP == ImageShowType)
                {
                    getZoomScale(this.Width, this.Height, ref this.IrImageRect);
                    this.Invalidate();
                    Console.WriteLine("--:IRUserOffsetY");
                }
            }
            get { return IRUserOffsety; }
        }

        private float zoomIR = 1;

        /// <summary>
        /// 增加图像的放大比
        /// </summary>
        public float ZoomIR
        {
            // Stores the factor, then recomputes the layout and repaints.
            set
            {
                zoomIR = value;
                getZoomScale(this.Width, this.Height, ref this.IrImageRect);
                this.Invalidate();
                Console.WriteLine("--:ZoomIR");
            }
            get {
                return zoomIR;
            }
        }

        private float zoomVisibleImage = 1;

        private float visibleImageangle = 0;

        //是否启用日志记录
        private bool enableLog = false;

        /// <summary>
        /// 增加图像的放大比
        /// </summary>
        public float ZoomVisibleImage
        {
            // Factor multiplied into the visible image's drawn size in SYNTHESIS and PIP modes. At
            // 1, the visible image is drawn at the same on-screen scale as the infrared image; at
            // 2, it is twice that size.
            set
            {
                zoomVisibleImage = value;
                getZoomScale(this.Width, this.Height, ref this.IrImageRect);
                this.Invalidate();
                Console.WriteLine("--:ZoomVisbleImage");
            }
            get
            {
                return zoomVisibleImage;
            }
        }

        /// <summary>
        /// Records the infrared pixel size used by the offset clamps and coordinate conversions,
        /// then recomputes the layout for it.
        /// </summary>
        public void setIRImageSize(int w, int h)
        {
            iRImageWith = w;
            irImageHight = h;
            getZoomScale(this.Width, this.Height, ref this.IrImageRect);
        }

        protected DrawTextShowType showType = DrawTextShowType.None;

        /// <summary>
        /// 根据控件大小计算缩放系数
        /// </summary>
        /// <param name="w"></param>
        /// <param name="h"></param>
        /// <param name="IrImageRect"></param>
        protected void getZoomScale(int w, int h, ref RectangleF IrImageRect)
        {
            try
            {
                lock (lockImage)
                {
                    // A closed view, an empty control or a missing infrared frame leaves the
                    // layout unchanged.
                    if (closeImage == true || w <= 0 || h <= 0)
                        return;
                    if (IrImage == null)
                        return;
                    float zx = 0;
                    float zy = 0;
                    int iw = IrImage.Width;
                    int ih = IrImage.Height;
                    int x1 = w;
                    int y1 = h;
                    // For 90 and 270 degrees, width and height are swapped so the fit uses the
                    // image as it appears on screen.
                    switch (IRRotationAngle)
                    {
                        case IRRotationType.Default:
                        case IRRotationType.Angle_180:
                            iw = IrImage.Width;
                            ih = IrImage.Height;
                            break;
                        case IRRotationType.Angle_90:
                        case IRRotationType.Angle_270:
                            ih = IrImage.Width;
                            iw = IrImage.Height;
                            break;
                    }
                    zx = (x1 * 1f) / iw;
                    zy = (y1 * 1f) / ih;
                    // The smaller ratio keeps the whole image visible. Example: a 320x240 image in
                    // an 800x480 control gives zx 2.5 and zy 2, so zoomScale is 2.
                    zoomScale = Math.Min(zx, zy);
                    switch (ImageShowType)
                    {
                        case (int)ImageType.IR:
                            IrImageRect.X = 0;
                            IrImageRect.Y = 0;
                            IrImageRect.Width = iw * zoomScale;
                            IrImageRect.Height = ih * zoomScale;
                            // Because the fit ratio is the minimum, the scaled size never exceeds
                            // the control, so the absolute value gives the centring margin.
                            // Example: (640 - 800) * 0.5 gives X 80. Rotated 90 degrees, the fit
                            // is 1.5, the rect is 360x480, and X is 220.
                            IrImageRect.X = Math.Abs((IrImageRect.Width - w) * 0.5f);
                            IrImageRect.Y = Math.Abs((IrImageRect.Height - h) * 0.5f);
                            // Plain IR mode builds a fully opaque infrared copy.
                            PossMerge(IrImageRect, false);
                            break;
                        // Visible-only mode fits the visible image the same way and stores its
                        // rectangle in IrImageRect, so drawing code and the converters then work
                        // in visible-image space.
                        case (int)ImageType.VISIBLE:
                            {
                                if (visibleImage != null)
                                {
                                    int vw = visibleImage.Width;
                                    int vh = visibleImage.Height;
                                    switch (IRRotationAngle)
                                    {
                                        case IRRotationType.Default:
                                        case IRRotationType.Angle_180:
                                            vw = visibleImage.Width;
                                            vh = visibleImage.Height;
                                            break;
                                        case IRRotationType.Angle_90:
                                        case IRRotationType.Angle_270:
                                            vw = visibleImage.Height;
                                            vh = visibleImage.Width;
                                            break;
                                    }
                                    zx = (x1 * 1f) / vw;
                                    zy = (y1 * 1f) / vh;
                                    zoomScale = Math.Min(zx, zy);
                                    IrImageRect.X = 0;
                                    IrImageRect.Y = 0;
                                    IrImageRect.Width = vw * zoomScale;
                                    IrImageRect.Height = vh * zoomScale;
                                    IrImageRect.X = Math.Abs((IrImageRect.Width - w) * 0.5f);
                                    IrImageRect.Y = Math.Abs((IrImageRect.Height - h) * 0.5f);
                                    PossMergeVis(IrImageRect);
                                }
                            }
                            break;
                        case (int)ImageType.SYNTHESIS:
                        case (int)ImageType.PIP:
                            {
                                if (visibleImage != null)
                                {
                                    int vw = visibleImage.Width;
                                    int vh = visibleImage.Height;
                                    switch (IRRotationAngle)
                                    {
                                        case IRRotationType.Default:
                                        case IRRotationType.Angle_180:
                                            vw = visibleImage.Width;
                                            vh = visibleImage.Height;
                                            break;
                                        case IRRotationType.Angle_90:
                                        case IRRotationType.Angle_270:
                                            vw = visibleImage.Height;
                                            vh = visibleImage.Width;
                                            break;
                                    }
                                    // vzc is how many visible pixels match one infrared pixel,
                                    // taking the smaller axis ratio. Example: a 1280x960 visible
                                    // image and a 320x240 infrared image give vzc 4.
                                    float vzx = (vw * 1f) / iw;
                                    float vzy = (vh * 1f) / ih;
                                    float vzc = Math.Min(vzx, vzy);
                                    // Scales the visible image so its pixels line up with infrared
                                    // pixels on screen, then applies zoomVisibleImage. Example:
                                    // zoomScale 2, zoomVisibleImage 1 and vzc 4 give finZoom 0.5,
                                    // so 1280x960 is drawn at 640x480, the same size as the
                                    // infrared rect.
                                    float finZoom = (zoomScale * zoomVisibleImage) / vzc;

                                    VisImageRect.X = 0;
                                    VisImageRect.Y = 0;
                                    VisImageRect.Width = vw * finZoom;
                                    VisImageRect.Height = vh * finZoom;
                                    VisImageRect.X = 0;
                                    VisImageRect.Y = 0;
                                    // The user offset is stored in unrotated infrared pixels, so
                                    // each rotation swaps or negates its components and scales
                                    // them by zoomScale into control pixels. Example: with no
                                    // rotation and zoomScale 2, an offset X of 10 moves the
                                    // visible rect 20 pixels right.
                                    switch (IRRotationAngle)
                                    {
                                        case IRRotationType.Default:
                                            VisImageRect.X = IRUserOffsetx * zoomScale + Math.Abs((VisImageRect.Width - w) * 0.5f);
                                            VisImageRect.Y = IRUserOffsety * zoomScale + Math.Abs((VisImageRect.Height - h) * 0.5f);
                                            break;
                                        case IRRotationType.Angle_180:
                                            VisImageRect.X = -IRUserOffsetx * zoomScale + Math.Abs((VisImageRect.Width - w) * 0.5f);
                                            VisImageRect.Y = -IRUserOffsety * zoomScale + Math.Abs((VisImageRect.Height - h) * 0.5f);
                                            break;
                                        case IRRotationType.Angle_90:
                                            VisImageRect.X = -IRUserOffsety * zoomScale + Math.Abs((VisImageRect.Width - w) * 0.5f);
                                            VisImageRect.Y = IRUserOffsetx * zoomScale + Math.Abs((VisImageRect.Height - h) * 0.5f);
                                            break;
                                        case IRRotationType.Angle_270:
                                            VisImageRect.X = IRUserOffsety * zoomScale + Math.Abs((VisImageRect.Width - w) * 0.5f);
                                            VisImageRect.Y = -IRUserOffsetx * zoomScale + Math.Abs((VisImageRect.Height - h) * 0.5f);
                                            break;
                                    }
                                    // The visible copy is rebuilt before the infrared rectangle
                                    // below is recomputed; in these modes the infrared rectangle
                                    // itself ignores the user offset.
                                    PossMergeVis(VisImageRect);
                                }

                                IrImageRect.X = 0;
                                IrImageRect.Y = 0;
                                IrImageRect.Width = iw * zoomScale;
                                IrImageRect.Height = ih * zoomScale;
                                IrImageRect.X = Math.Abs((IrImageRect.Width - w) * 0.5f);
                                IrImageRect.Y = Math.Abs((IrImageRect.Height - h) * 0.5f);

                                // Blended modes build the infrared copy with IRtransparency alpha
                                // so the visible image shows through.
                                PossMerge(IrImageRect, true);
                            }
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("ZoomScale Error：" + e.Message);
            }
        }

        /// <summary>
        /// Replaces IRtransparencyImage with a copy of the infrared frame. The copy gets alpha
        /// IRtransparency when blending, or 255 otherwise, and is then rotated by IRRotationAngle.
        /// The old image is disposed first; an empty rectangle leaves no new copy.
        /// </summary>
        private void PossMerge(RectangleF IrImageRect, bool IsMergeImg = true)
        {
            if (IRtransparencyImage != null)
                IRtransparencyImage.Dispose();
            if (IrImageRect.Width > 0 && IrImageRect.Height > 0)
            {
                Console.WriteLine("PossMerge:" + IsMergeImg.ToString());
                Bitmap tmpImage = null;
                if (IsMergeImg)
                {
                    tmpImage = SetBitmapAlpha(iRImage, IRtransparency);
                }
                else
                {
                    tmpImage = SetBitmapAlpha(iRImage, 255);
                }
                switch (IRRotationAngle)
                {
                    case IRRotationType.Default:
                        break;
                    case IRRotationType.Angle_90:
                        // RotateFlip changes the temporary bitmap in place, which is why it works
                        // on a copy and never on iRImage.
                        tmpImage.RotateFlip(RotateFlipType.Rotate90FlipNone);
                        break;
                    case IRRotationType.Angle_180:
                        tmpImage.RotateFlip(RotateFlipType.Rotate180FlipNone);
                        break;
                    case IRRotationType.Angle_270:
                        tmpImage.RotateFlip(RotateFlipType.Rotate270FlipNone);
                        break;
                }
                // The rotated result is copied into a new bitmap and the temporary one is
                // disposed, so this class owns exactly one copy.
                IRtransparencyImage = new Bitmap(tmpImage);
                tmpImage.Dispose();
            }
        }

        /// <summary>
        /// 视频流的图片对齐
        /// </summary>
        public void PossMergeMJPG()
        {
            int iw = IrImage.Width;
            int ih = IrImage.Height;
            int x1 = this.Width;
            int y1 = this.Height;
            float zx = (x1 * 1f) / iw;
            float zy = (y1 * 1f) / ih;
            zoomScale = Math.Min(zx, zy);
            IrImageRect.X = 0;
            IrImageRect.Y = 0;
            IrImageRect.Width = iw * zoomScale;
            IrImageRect.Height = ih * zoomScale;
            IrImageRect.X = Math.Abs((IrImageRect.Width - x1) * 0.5f);
            IrImageRect.Y = Math.Abs((IrImageRect.Height - y1) * 0.5f);

            if (this.Width > 0 && this.Height > 0)
            {
                if (IRtransparencyImage != null)
                    IRtransparencyImage.Dispose();
                IRtransparencyImage = new Bitmap(iRImage);
            }
        }

        /// <summary>
        /// Same as PossMerge for the visible frame, always fully opaque; the result goes to
        /// VistransparencyImage.
        /// </summary>
        private void PossMergeVis(RectangleF VisImageRect)
        {
            if (VistransparencyImage != null)
                VistransparencyImage.Dispose();
            if (VisImageRect.Width > 0 && VisImageRect.Height > 0)
            {
                Console.WriteLine("PossMergeVis");
                Bitmap tmpImage = SetBitmapAlpha(visibleImage, 255);
                switch (IRRotationAngle)
                {
                    case IRRotationType.Default:
                        break;
                    case IRRotationType.Angle_90:
                        tmpImage.RotateFlip(RotateFlipType.Rotate90FlipNone);
                        break;
                    case IRRotationType.Angle_180:
                        tmpImage.RotateFlip(RotateFlipType.Rotate180FlipNone);
                        break;
                    case IRRotationType.Angle_270:
                        tmpImage.RotateFlip(RotateFlipType.Rotate270FlipNone);
                        break;
                }
                VistransparencyImage = new Bitmap(tmpImage);
                tmpImage.Dispose();
            }
        }

        /// <summary>
        /// Returns a new 32-bit ARGB copy of the bitmap with every pixel's alpha set to the given
        /// value; the caller owns and disposes it. Pixels are stored in blue, green, red, alpha
        /// byte order, so the alpha bytes sit at indexes 3, 7, 11 and so on.
        /// </summary>
        public Bitmap SetBitmapAlpha(Bitmap bitmap, int alpha)
        {
            lock (bitmap)
            {
                if (bitmap != null)
                {
                    Bitmap NewBitmap = new Bitmap(bitmap);
                    Rectangle rect = new Rectangle(0, 0, NewBitmap.Width, NewBitmap.Height);
                    BitmapData bmp = NewBitmap.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                    IntPtr ptr = bmp.Scan0;
                    // Whole locked buffer size. Example: a 2x1 image has stride 8, giving 8 bytes,
                    // and the loop writes indexes 3 and 7.
                    int bytes = Math.Abs(bmp.Stride) * NewBitmap.Height;
                    byte[] rgbValues = new byte[bytes];
                    System.Runtime.InteropServices.Marshal.Copy(ptr, rgbValues, 0, bytes);
                    for (int i = 3; i < rgbValues.Length; i += 4)
                    {
                        rgbValues[i] = (byte)alpha;
                    }
                    // The changed bytes must be copied back before UnlockBits, or the bitmap keeps
                    // its old alpha.
                    System.Runtime.InteropServices.Marshal.Copy(rgbValues, 0, ptr, bytes);
                    NewBitmap.UnlockBits(bmp);
                    return NewBitmap;
                }
                return bitmap;
            }
        }


        /// <summary>
        /// 截取重叠区域
        /// </summary>
        /// <returns></returns>
        private Bitmap CutImage()
        {
            float visw = visibleImage.Width * visible_Zoom;
            float vish = visibleImage.Height * visible_Zoom;
            float irw = iRImage.Width * iR_Zoom;
            float irh = iRImage.Height * iR_Zoom;
            RectangleF rect = new System.Drawing.RectangleF();
            float scale = visible_Zoom;
            int mirror = 1;
            rect.X = ((visw - irw) / 2f + (iR_Hor_Offset - visible_Hor_Offset * mirror)) / scale + IRUserOffsetx * zoomScale;
            rect.Y = ((vish - irh) / 2f + (iR_Ver_Offset - visible_ver_Offset * mirror)) / scale + IRUserOffsety * zoomScale;
            rect.Width = irw / scale;
            rect.Height = irh / scale;
            return CutImage(visibleImage, (int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);//vis
        }
        /// <summary>
        /// 截取图片
        /// </summary>
        /// <param name="b">原始图片</param>
        /// <param name="StartX">开始坐标X</param>
        /// <param name="StartY">开始坐标Y</param>
        /// <param name="iWidth">宽度</param>
        /// <param name="iHeight">高度(</param>
        /// <returns>图片</returns>
        protected Bitmap CutImage(Bitmap b, int StartX, int StartY, int iWidth, int iHeight)
        {
            if (b == null)
            {
                return null;
            }
            int w = b.Width;
            int h = b.Height;
            if (StartX >= w || StartY >= h)
            {
                return null;
            }
            if (StartX + iWidth > w)
            {
                iWidth = w - StartX;
            }
            if (StartY + iHeight > h)
            {
                iHeight = h - StartY;
            }
            try
            {
                Bitmap bmp = new Bitmap(iWidth, iHeight, PixelFormat.Format24bppRgb);
                Graphics g = Graphics.FromImage(bmp);
                g.DrawImage(b, new Rectangle(0, 0, iWidth, iHeight), new Rectangle(StartX, StartY, iWidth, iHeight), GraphicsUnit.Pixel);

                g.Dispose();
                return bmp;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// 截取图片
        /// </summary>
        /// <param name="b">原始图片</param>
        /// <param name="StartX">开始坐标X</param>
        /// <param name="StartY">开始坐标Y</param>
        /// <param name="iWidth">宽度</param>
        /// <param name="iHeight">高度(</param>
        /// <returns>图片</returns>
        protected Bitmap CutImageTransparent(Bitmap b, int StartX, int StartY, int iWidth, int iHeight)
        {
            if (b == null)
            {
                return null;
            }
            int w = b.Width;
            int h = b.Height;
            if (StartX >= w || StartY >= h)
            {
                return null;
            }
            if (StartX + iWidth > w)
            {
                iWidth = w - StartX;
            }
            if (StartY + iHeight > h)
            {
                iHeight = h - StartY;
            }
            try
            {
                Bitmap bmp = new Bitmap(iWidth, iHeight, PixelFormat.Format32bppArgb);
                Graphics g = Graphics.FromImage(bmp);
                g.DrawImage(b, new Rectangle(0, 0, iWidth, iHeight), new Rectangle(StartX, StartY, iWidth, iHeight), GraphicsUnit.Pixel);

                g.Dispose();
                return bmp;
            }
            catch
            {
                return null;
            }
        }


        /// <summary>
        /// 红外图像透过值
        /// </summary>
        public int IrTransparency
        {
            // Clamps to 0 to 255, so 300 becomes 255 and -5 becomes 0. The blended copy is rebuilt
            // only if one already exists.
            set
            {
                IRtransparency = value;
                if (IRtransparency < 0)
                    IRtransparency = 0;
                if (IRtransparency > 255)
                    IRtransparency = 255;

                if (IRtransparencyImage != null)
                {
                    getZoomScale(this.Width, this.Height, ref IrImageRect);

                    this.Invalidate();
                }
            }
            get
            {
                return IRtransparency;
            }
        }

        /// <summary>
        /// 原图
        /// </summary>
        public Bitmap VisibleImage
        {
            // Only stores the frame; the layout and bitmap copies are rebuilt the next time
            // getZoomScale runs.
            set
            {
                visibleImage = value;
            }
            get
            {
                return visibleImage;
            }
        }

        /// <summary>
        /// 处理后图像
        /// </summary>
        public Bitmap IrImage
        {
            // Only stores the frame; call setIRImageSize or a layout-changing setter to refit and
            // rebuild the copies.
            set
            {
                iRImage = value;
            }
            get
            {
                return iRImage;
            }
        }

        public bool IsMerge
        {
            get
            {
                return isMerge;
            }
        }

        /// <summary>
        /// 图像显示效果，当加载可见光图像后可用
        /// 0表示默认效果（全合成图像）；、
        /// 1表示以可见光显示；
        /// 2表示以红外图像显示；、
        /// 3表示只显示二者的合成区域；
        /// </summary>
        public int ImageShowType
        {
            // Values above VISIBLE fall back to IR until images are merged, and video mode always
            // forces IR. The layout is then recomputed for the chosen mode.
            set
            {
                imageShowType = value;
                if ((this.isMerge == false && imageShowType > (int)ImageType.VISIBLE) || videoaMode)
                    imageShowType = (int)ImageType.IR;

                getZoomScale(this.Width, this.Height, ref this.IrImageRect);
                this.Invalidate();
                Console.WriteLine("--:ImageShowType");
            }
            get
            {
                return imageShowType;
            }
        }

        /// <summary>
        /// 是否显示鼠标处温度
        /// </summary>
        public bool ShowMouseTemp
        {
            set
            {
                showMouseTemp = value;
            }
            get
            {
                return showMouseTemp;
            }
        }
        /// <summary>
        /// 鼠标处温度文本颜色
        /// </summary>
        public Color MouseTempColor
        {
            set
            {
                mouseTempColor = value;
            }
            get
            {
                return mouseTempColor;
            }
        }
        /// <summary>
        /// 文字大小
        /// </summary>
        public float TextSize
        {
            // Disposes the old font before creating the new one at the given size; the face stays
            // Arial.
            set
            {
                drawFont.Dispose();
                drawFont = new Font("Arial", value);
                this.Invalidate();
                Console.WriteLine("--:TextSize");
            }
            get
            {
                return drawFont.Size;
            }
        }
        /// <summary>
        /// 设置绘制线段的宽度
        /// </summary>
        public int PenLineWidth
        {
            set
            {
                lineWith = value;
                this.Invalidate();
                Console.WriteLine("--:PenLineWidth");
            }
            get
            {
                return lineWith;
            }
        }
        /// <summary>
        /// 绘制控件普通颜色
        /// </summary>
        public Color DrawIRobjColor
        {
            set
            {
                drawIRobjColor = value;
                this.Invalidate();
                Console.WriteLine("--:DrawIRobjColor");
            }
            get
            {
                return drawIRobjColor;
            }
        }

        /// <summary>
        /// 绘制控件超过设置温度颜色
        /// </summary>
        public Color DefaultDrawIRobjColor
        {
            set
            {
                defaultDrawIRobjColor = value;
                this.Invalidate();
                Console.WriteLine("--:DefaultDrawIRobjColor");
            }
            get
            {
                return defaultDrawIRobjColor;
            }
        }

        /// <summary>
        /// 绘制控件选中颜色
        /// </summary>
        public Color DrawIRobjSelectColor
        {
            set
            {
                drawIRobjSelectColor = value;
                this.Invalidate();
                Console.WriteLine("--:DrawIRobjSelectColor");
            }
            get
            {
                return drawIRobjSelectColor;
            }
        }
        public Color DrawIRRecColor
        {
            set
            {
                drawIRRecCOlor = value;
                this.Invalidate();
                Console.WriteLine("--:DrawIRRectColor");
            }
            get
            {
                return drawIRRecCOlor;
            }
        }
        /// <summary>
        /// 是否显示红外矩形框
        /// </summary>
        public bool ShowDrawIRimageRect
        {
            get
            {
                return drawIRimageRect;
            }
            set
            {
                drawIRimageRect = value;
                this.Invalidate();
                Console.WriteLine("--:ShowDrawIRimageRect");
            }
        }
        /// <summary>
        /// 绘制控点尺寸
        /// </summary>
        public int DrawPointSize
        {
            set
            {
                drawPointSize = value;
                this.Invalidate();
                Console.WriteLine("--:DrawPointSize");
            }
            get
            {
                return drawPointSize;
            }
        }
        public int DrawPointLineLength
        {
            set
            {
                drawPointLineLength = value;
                this.Invalidate();
                Console.WriteLine("--:DrawPointLineLength");
            }
            get
            {
                return drawPointLineLength;
            }
        }

        public int DrawSelectObjRec
        {
            set
            {
                drawClickRec = value;
                this.Invalidate();
                Console.WriteLine("--:DrawSelectObjRec");
            }
            get
            {
                return drawClickRec;
            }
        }

        public Color MaxTempColor
        {
            set
            {
                maxTempColor = value;
                this.Invalidate();
                Console.WriteLine("--:MaxTempColor");
            }
            get
            {
                return maxTempColor;
            }
        }

        public Color MinTempColor
        {
            set
            {
                minTempColor = value;
                this.Invalidate();
                Console.WriteLine("--:MinTempColor");
            }
            get
            {
                return minTempColor;
            }
        }

        /// <summary>
        /// 是否显示绘制控件
        /// </summary>
        public bool ShowDrawObj
        {
            set
            {
                showDrawObj = value;
                this.Invalidate();
                Console.WriteLine("--:ShowDrawObj");
            }
            get
            {
                return showDrawObj;
            }
        }
        /// <summary>
        /// 是否开启锁定绘制控件
        /// </summary>
        public bool ShowLockIco
        {
            set
            {
                showLock = value;
                this.Invalidate();
                Console.WriteLine("--:ShowLockIco");
            }
            get
            {
                return showLock;
            }
        }
        /// <summary>
        /// 是否红外图显示温度
        /// </summary>
        public bool ShowTemp
        {
            set
            {
                showTemp = value;
                this.Invalidate();
                Console.WriteLine("--:ShowTemp");
            }
            get
            {
                return showTemp;
            }
        }

        public bool DoubleLock
        {
            set
            {
                doubleLock = value;
            }
            get
            {
                return doubleLock;
            }
        }
        /// <summary>
        /// 获取图像绘制的区域
        /// </summary>
        public RectangleF IrDrawRect
        {
            // Returns a copy of the current drawing rectangle; it changes only when the layout is
            // recomputed.
            get { return IrImageRect; }
        }

        /// <summary>
        /// 是否允许快捷键操作
        /// </summary>
        public bool EnableKeyDown
        {
            set
            {
                enableKeyDown = value;
            }
            get
            {
                return enableKeyDown;
            }
        }

        /// <summary>
        /// 绘制对象数量
        /// </summary>
        public int MaxDrawObjLength
        {
            set
            {
                maxDrawObjLength = value;
            }
            get
            {
                return maxDrawObjLength;
            }
        }

        /// <summary>
        /// 坐标转换
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public PointF ConvertCoordinateIR2Control(float x, float y)
        {
            RectangleF rect = IrImageRect;
            // Without a recorded image size, the rect size is used and written back into the
            // fields, so later conversions and offset clamps use it too.
            if (iRImageWith <= 0)
                iRImageWith = (int)rect.Width;
            if (irImageHight <= 0)
                irImageHight = (int)rect.Height;
            float XC = 0;
            float YC = 0;
            float X2 = 0;
            float Y2 = 0;
            switch (IRRotationAngle)
            {
                case IRRotationType.Default:
                    XC = rect.Width / iRImageWith * x;
                    YC = rect.Height / irImageHight * y;
                    X2 = XC + rect.Left;
                    Y2 = YC + rect.Top;
                    break;
                case IRRotationType.Angle_90:
                    XC = rect.Width / irImageHight * (irImageHight - y);
                    YC = rect.Height / iRImageWith * x;
                    X2 = XC + rect.Left;
                    Y2 = YC + rect.Top;
                    break;
                case IRRotationType.Angle_180:
                    XC = rect.Width / iRImageWith * (iRImageWith - x);
                    YC = rect.Height / irImageHight * (irImageHight - y);
                    X2 = XC + rect.Left;
                    Y2 = YC + rect.Top;
                    break;
                case IRRotationType.Angle_270:
                    XC = rect.Width / irImageHight * y;
                    YC = rect.Height / iRImageWith * (iRImageWith - x);
                    X2 = XC + rect.Left;
                    Y2 = YC + rect.Top;
                    break;
            }
            return new PointF(X2, Y2);
        }

        /// <summary>
        /// 控件坐标转换成IR坐标
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public PointF ConvertCoordinateControl2IR(float x, float y)
        {
            RectangleF rect = IrImageRect;
            if (iRImageWith <= 0)
                iRImageWith = (int)rect.Width;
            if (irImageHight <= 0)
                irImageHight = (int)rect.Height;
            float xc = 0;
            float yc = 0;
            float x2 = 0;
            float y2 = 0;
            switch (IRRotationAngle)
            {
                case IRRotationType.Default:
                    xc = x - rect.Left;
                    yc = y - rect.Top;
                    x2 = xc * iRImageWith / rect.Width;
                    y2 = yc * irImageHight / rect.Height;
                    break;
                case IRRotationType.Angle_90:
                    xc = x - rect.Left;
                    yc = y - rect.Top;
                    x2 = yc * iRImageWith / rect.Height;
                    y2 = irImageHight - xc * irImageHight / rect.Width;
                    break;
                case IRRotationType.Angle_180:
                    xc = x - rect.Left;
                    yc = y - rect.Top;
                    x2 = iRImageWith - xc * iRImageWith / rect.Width;
                    y2 = irImageHight - yc * irImageHight / rect.Height;
                    break;
                case IRRotationType.Angle_270:
                    xc = x - rect.Left;
                    yc = y - rect.Top;
                    x2 = iRImageWith - yc * iRImageWith / rect.Height;
                    y2 = xc * irImageHight / rect.Width;
                    break;
            }
            return new PointF(x2, y2);
        }

        /// <summary>
        /// 图像左旋
        /// </summary>
        public void ImageRotateLeft()
        {
            // Steps the rotation one quarter turn anticlockwise (Default, 270, 180, 90, Default).
            // Then it refits and rebuilds the copies, because rotation swaps the fitted width and
            // height.
            switch (IRRotationAngle)
            {
                case IRRotationType.Default:
                    IRRotationAngle = IRRotationType.Angle_270;
                    break;
                case IRRotationType.Angle_270:
                    IRRotationAngle = IRRotationType.Angle_180;
                    break;
                case IRRotationType.Angle_180:
                    IRRotationAngle = IRRotationType.Angle_90;
                    break;
                case IRRotationType.Angle_90:
                    IRRotationAngle = IRRotationType.Default;
                    break;
            }
            getZoomScale(this.Width, this.Height, ref this.IrImageRect);
            this.Invalidate();
        }
        /// <summary>
        /// 图像右旋
        /// </summary>
        public void ImageRotateRight()
        {
            // Steps the rotation one quarter turn clockwise (Default, 90, 180, 270, Default), then
            // refits and repaints.
            switch (IRRotationAngle)
            {
                case IRRotationType.Default:
                    IRRotationAngle = IRRotationType.Angle_90;
                    break;
                case IRRotationType.Angle_90:
                    IRRotationAngle = IRRotationType.Angle_180;
                    break;
                case IRRotationType.Angle_180:
                    IRRotationAngle = IRRotationType.Angle_270;
                    break;
                case IRRotationType.Angle_270:
                    IRRotationAngle = IRRotationType.Default;
                    break;
            }
            getZoomScale(this.Width, this.Height, ref this.IrImageRect);
            this.Invalidate();
        }
        /// <summary>
        /// 图像向上移动，根据图像旋转方式而定
        /// </summary>
        public void ImageOffsetUp()
        {
            // Nudges the alignment offset by one infrared pixel so the visible rectangle moves up
            // on screen. The axis and sign are picked per rotation to match the offset mapping in
            // getZoomScale. Example: at 180 degrees the offset Y increases, and the visible rect
            // Y, which uses -offsetY, decreases. Going through the properties applies their clamp
            // and, in SYNTHESIS or PIP mode, refits.
            switch (IRRotationAngle)
            {
                case IRRotationType.Default:
                    IRUserOffsetY -= 1;
                    break;
                case IRRotationType.Angle_90:
                    IRUserOffsetX -= 1;
                    break;
                case IRRotationType.Angle_180:
                    IRUserOffsetY += 1;
                    break;
                case IRRotationType.Angle_270:
                    IRUserOffsetX += 1;
                    break;
            }
        }
        /// <summary>
        /// 图像向下移动，根据图像旋转方式而定
        /// </summary>
        public void ImageOffsetDown()
        {
            // Opposite of ImageOffsetUp for each rotation, so the visible rectangle moves down on
            // screen.
            switch (IRRotationAngle)
            {
                case IRRotationType.Default:
                    IRUserOffsetY += 1;
                    break;
                case IRRotationType.Angle_90:
                    IRUserOffsetX += 1;
                    break;
                case IRRotationType.Angle_180:
                    IRUserOffsetY -= 1;
                    break;
                case IRRotationType.Angle_270:
                    IRUserOffsetX -= 1;
                    break;
            }
        }
        /// <summary>
        /// 图像向左移动，根据图像旋转方式而定
        /// </summary>
        public void ImageOffsetLeft()
        {
            // Moves the visible rectangle left on screen. Example: at 90 degrees the offset Y
            // increases, and the visible rect X, which uses -offsetY, decreases.
            switch (IRRotationAngle)
            {
                case IRRotationType.Default:
                    IRUserOffsetX -= 1;
                    break;
                case IRRotationType.Angle_90:
                    IRUserOffsetY += 1;
                    break;
                case IRRotationType.Angle_180:
                    IRUserOffsetX += 1;
                    break;
                case IRRotationType.Angle_270:
                    IRUserOffsetY -= 1;
                    break;
            }
        }
        /// <summary>
        /// 图像向右移动，根据图像旋转方式而定
        /// </summary>
        public void ImageOffsetRight()
        {
            // Opposite of ImageOffsetLeft for each rotation, so the visible rectangle moves right
            // on screen.
            switch (IRRotationAngle)
            {
                case IRRotationType.Default:
                    IRUserOffsetX += 1;
                    break;
                case IRRotationType.Angle_90:
                    IRUserOffsetY -= 1;
                    break;
                case IRRotationType.Angle_180:
                    IRUserOffsetX -= 1;
                    break;
                case IRRotationType.Angle_270:
                    IRUserOffsetY += 1;
                    break;
            }
        }


        /// <summary>
        /// Signature for onTempUnitEvent, carrying the sender and the new temperature unit.
        /// </summary>
        public delegate void IrTempUnitEventHandler(Object sendr, TempType type);

        /// <summary>
        /// Signature shared by the four measurement-object events, carrying the sender and the
        /// affected object.
        /// </summary>
        public delegate void IrOverDrawObjCallbackEventHandler(Object sendr, IRDrawBaseObj obj);
    }
}

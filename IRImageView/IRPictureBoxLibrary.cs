/*
 * Extends an infrared picture box with an IrImageLibrary that holds the loaded radiometric image.
 * With it the control can open a file, show it, read temperatures under the mouse and inside drawn
 * shapes, and save shapes and view settings back into the file. Opening resets view state, closes
 * the previous image and has the library parse the file. It then copies the mixing and measurement
 * parameters into the base control and rebuilds point, line, rectangle and point-to-point shapes
 * from any user data stored with the file. Bitmap updates arrive through a library event, are kept
 * in iRImage, and are re-applied on the UI thread through BeginInvoke; each update also recomputes
 * the temperatures of every drawn shape. Saving turns the shapes and view settings back into the
 * library's stored structures, and in auto mode it skips the write when nothing has changed since
 * opening.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using IRMeterLibrary;

namespace IRImageView
{
    /// <summary>
    /// 红外图片控件
    /// </summary>
    public class IRPictureBoxLibrary : IRImageView.IRPictureBox
    {


        /// <summary>
        /// Loaded image and temperature engine. It is created in the constructor, read by most
        /// members here, and set to null when the control is disposed, so it is only usable between
        /// construction and disposal.
        /// </summary>
        protected IRMeterLibrary.IrImageLibrary irdata;

        /// <summary>
        /// Filled from the file on open and reused by SaveImage, which creates it when null and
        /// rewrites its shape lists. Its IRBaseData block also carries the view settings that
        /// openImage restores.
        /// </summary>
        public IRMeterLibrary.IRObject.ReadUserIRObject userData;//异常时锅可用于，检查是否有用户自定义数据

        /// <summary>
        /// Image-wide default measurement parameters captured on open. The shorter
        /// setIrImageParameter overloads edit this copy and push the whole struct back, so any
        /// value they don't take keeps its opened or last-set value.
        /// </summary>
        private IRMeterLibrary.IR160struct._IR_Para_Setup irSetup;

        /// <summary>
        /// Together with openColorType, compared in SaveImage against the current show type and
        /// palette to decide whether an auto save has anything to write.
        /// </summary>
        int openUserImageType = 0;//打开图片显示类型
        /// <summary>
        /// Applied to irdata at the end of a successful open. It comes from the saved user settings
        /// or, without them, from the library's own palette.
        /// </summary>
        int openColorType = 0;//打开图片调色板类型
        string ipath;

        /// <summary>
        /// Subscribes to the library's bitmap-update and open events before any image is opened, so
        /// the first update after OpenImage reaches irdata_IrBimapUpdata. Zoom mode keeps the image
        /// aspect ratio, and the Disposed hook closes the image and drops the library.
        /// </summary>
        public IRPictureBoxLibrary()
            : base()
        {
            irdata = new IRMeterLibrary.IrImageLibrary();

            irdata.IrBimapUpdata += new Irimage_data.IrImageUpdataEventHandler(irdata_IrBimapUpdata);
            irdata.IrOpenEvent += new Irimage_data.IrOpenEventHandler(Irdata_IrOpenEvent);
            this.SizeMode = PictureBoxSizeMode.Zoom;
            this.Disposed += IRPictureBoxLibrary_Disposed;
        }
        /// <summary>
        /// Only logs the file name the library reports as opened; the display is refreshed by the
        /// bitmap-update handler, not here.
        /// </summary>
        private void Irdata_IrOpenEvent(UInt32 fileHandle, String fileName)
        {
            writeLog("图片打开完成：" + fileName);
        }

        /// <summary>
        /// CloseImage must run before irdata is cleared, because it calls irdata.CloseImage.
        /// </summary>
        void IRPictureBoxLibrary_Disposed(object sender, EventArgs e)
        {
            CloseImage();
            irdata = null;
        }


        /// <summary>
        /// 关闭图片
        /// </summary>
        public void CloseImage()
        {
            // Releases the image resources once per opened image. closeImage is set before the
            // work, so a second call does nothing until openImage clears the flag; this covers an
            // explicit close followed by the one in the Disposed handler. Holding lockImage keeps
            // the release from overlapping other code that takes the same lock.
            lock (lockImage)
            {
                if (!closeImage)
                {

                    closeImage = true;
                    // The shown image and all shapes are detached before the library is told to
                    // close. Each cached bitmap (visible, infrared, both transparency layers and
                    // the colour bar) is then disposed and its field set to null, so later code
                    // sees it as absent.
                    this.Image = null;
                    ClearAllObj();
                    IrImage = null;

                    irdata.CloseImage();

                    if (visibleImage != null) visibleImage.Dispose();
                    visibleImage = null;

                    if (iRImage != null)
                        iRImage.Dispose();
                    iRImage = null;

                    if (VistransparencyImage != null)
                        VistransparencyImage.Dispose();
                    VistransparencyImage = null;
                    if (IRtransparencyImage != null)
                        IRtransparencyImage.Dispose();
                    IRtransparencyImage = null;
                    if (irColorBmp != null)
                    {
                        irColorBmp.Dispose();
                        irColorBmp = null;
                    }
                }
            }
        }

        /// <summary>
        /// Handles each new infrared bitmap from the library. It first recomputes the frame
        /// extremes and every shape's temperatures, then keeps the bitmap in iRImage; a null bitmap
        /// leaves the previous one in place. When the window handle exists, the view refresh is
        /// queued with BeginInvoke so it runs on the UI thread. Otherwise the bitmap waits in
        /// iRImage until OnCreateControl replays it.
        /// </summary>
        void irdata_IrBimapUpdata(uint fileHandle, string filename, Bitmap bmp)
        {
            updataVideoTemp();
            if (bmp != null)
            {
                iRImage = bmp;
                if (this.IsHandleCreated)
                {
                    writeLog(imageShowType.ToString() + "更新图片信息：" + (bmp != null ? bmp.Width + "," + bmp.Height : Boolean.FalseString));
                    this.BeginInvoke(new MethodInvoker(() =>
                    {
                        // Assigns the current show type back to ImageShowType for the setter's
                        // effect on the display. This is skipped in visible-only mode, which does
                        // not show the infrared bitmap.
                        if (imageShowType != (int)ImageType.VISIBLE)
                        {
                            ImageShowType = imageShowType;
                        }
                    }));
                }
                else
                {
                    writeLog("窗口句柄尚未创建：" + filename);
                }
            }
        }
        /// <summary>
        /// Replays a bitmap that arrived before the window handle existed. It passes handle 0 and
        /// an empty file name, because the handler uses the name only for logging in the no-handle
        /// branch.
        /// </summary>
        protected override void OnCreateControl()
        {
            if (iRImage != null)
            {
                writeLog("窗口句柄尚已创建");

                irdata_IrBimapUpdata(0, "", iRImage);
            }
        }



        /// <summary>
        /// Returns true only when the library opened the file and all settings and shapes loaded
        /// without an exception.
        /// </summary>
        public Boolean OpenImage(String imagepath)
        {
            return openImage(imagepath);
        }




        Boolean openImage(String imagepath)
        {
            writeLog(imagepath + "打开图片 句柄" + this.IsHandleCreated.ToString());
            try
            {
                // Selection, click target, user offsets, palette and show type (back to infrared)
                // are reset before the previous image is closed, so no view state from the last
                // file carries over.
                keyid = 0;
                selectobj = null;
                clickObj = null;
                updataObj = false;
                imageShowType = (int)ImageType.IR;
                openUserImageType = 0;
                openColorType = 0;
                IRUserOffsetx = 0;
                IRUserOffsety = 0f;



                // CloseImage sets closeImage, so the flag is cleared right after it; otherwise the
                // next CloseImage call would skip releasing this new image.
                CloseImage();
                closeImage = false;



                // If the library cannot open the file, the method falls through and returns false,
                // with the previous image already closed.
                if (irdata.OpenImage(imagepath))
                {
                    writeLog("图片类库：3:" + irdata.IRHeader.templibtype);
                    // Kept in irSetup for getIrImageParameter and the setIrImageParameter
                    // overloads.
                    irSetup = irdata.IrParaSetupAll();

                    loadBaseData();
                    rectMaxMinObj.MaxTempPoint = irdata.RectMaxTempPoint;
                    rectMaxMinObj.MinTempPoint = irdata.RectMinTempPoint;
                    rectMaxMinObj.MidTempPoint = irdata.RectMidTempPoint;

                    setIRImageSize(irdata.FilePara.IR_Width, irdata.FilePara.IR_Height);
                    VisibleImage = irdata.VisibleImage;

                    // The file stores the mix zoom factors as percentages, so a stored 120 becomes
                    // 1.2; the offsets are copied as stored.
                    iR_Zoom = irdata.FilePara.Mix_IR_Zoom / 100f;
                    visible_Zoom = irdata.FilePara.Mix_Visible_Zoom / 100f;
                    iR_Hor_Offset = irdata.FilePara.Mix_IR_Hor_Offset;
                    iR_Ver_Offset = irdata.FilePara.Mix_IR_Ver_Offset;
                    visible_Hor_Offset = irdata.FilePara.Mix_Visible_Hor_Offset;
                    visible_ver_Offset = irdata.FilePara.Mix_Visible_Ver_Offset;
                    isMerge = irdata.isMerge;



                    // User data holds previously saved shapes and view settings. Without it,
                    // updataObj is raised so that the first auto save writes a user block.
                    userData = irdata.getUserSaveObject();

                    if (userData != null)
                    {
                        // A fresh copy of the image defaults, used to fill any measurement
                        // parameter that a stored shape left as zero.
                        IRMeterLibrary.IR160struct._IR_Para_Setup ipara = irdata.IrParaSetupAll();
                        //  写入坐标系
                        if (userData.PointListData != null && userData.PointListData.Count > 0)
                        {
                            // Each stored point becomes a point shape. The same decoding is
                            // repeated below for lines, rectangles and point-to-point shapes.
                            foreach (var m in userData.PointListData)
                            {
                                IRImageView.DrawIRObj.IRPointObj p = new DrawIRObj.IRPointObj();
                                p.Islock = (m.Lock == 1 ? true : false);
                                p.PointX = m.PointX;
                                p.PointY = m.PointY;
                                p.Tempobj.AvgTemp = m.Temp;
                                p.Tempobj.ShowAvgTemp = (m.ShowPoint == 1 ? true : false);
                                p.Tempobj.Dist = m.Dist;

                                // Emissivity may be stored as a percentage: a value above 1 is
                                // divided by 100, so 95 becomes 0.95, while 0.95 or exactly 1 is
                                // kept.
                                float eess = m.Eess;
                                if (eess > 1) eess = m.Eess / 100f;

                                p.Tempobj.Eess = eess;
                                // Offsets are stored as (offset + 100) * 10, so a stored 1020
                                // decodes to 2.0. A stored 0 decodes to -100 and a stored 1000
                                // decodes to 0; both are treated as unset and replaced by the
                                // image default offset.
                                p.Tempobj.Offset = m.Offset / 10f - 100f;
                                if (p.Tempobj.Offset == -100f || p.Tempobj.Offset == 0)
                                    p.Tempobj.Offset = ipara.Offset;

                                // Colours are taken from user data only above version 2; older
                                // data gets the control's default shape colour.
                                if (userData.Version > 2)
                                {
                                    p.R = m.R;
                                    p.G = m.G;
                                    p.B = m.B;

                                }
                                else
                                {
                                    p.R = defaultDrawIRobjColor.R;
                                    p.G = defaultDrawIRobjColor.G;
                                    p.B = defaultDrawIRobjColor.B;
                                }
                                p.Tempobj.Env = m.Env;
                                if (p.Tempobj.Env == 0)
                                    p.Tempobj.Env = ipara.Env;
                                // Shapes keep humidity as a percentage, so the default fraction is
                                // multiplied by 100; it is divided by 100 again for every
                                // temperature query.
                                p.Tempobj.Humid = m.humd;
                                if (p.Tempobj.Humid == 0)
                                    p.Tempobj.Humid = ipara.Humid * 100f;
                                p.Tempobj.Reflec = m.Reflec;
                                if (p.Tempobj.Reflec == 0)
                                    p.Tempobj.Reflec = ipara.Reflec;

                                p.Index = m.ID;

                                // Cast straight from the stored byte, so stored values must match
                                // the IRDirection enum.
                                p.IRDirection = (IRDirection)m.Direction;
                                // The AddDrawObj override runs possObjPam first, which fills any
                                // parameter still zero, such as distance, from the image defaults.
                                this.AddDrawObj(p);
                            }
                        }

                        // Lines decode like points and also carry marker, average, maximum and
                        // minimum show flags and stored max, min and average temperatures.
                        if (userData.LineListData != null && userData.LineListData.Count > 0)
                        {
                            //  写入线
                            foreach (var m in userData.LineListData)
                            {
                                IRImageView.DrawIRObj.IRLineObj p = new DrawIRObj.IRLineObj();
                                p.Islock = (m.Lock == 1 ? true : false);
                                p.StartX = m.StartPointX;
                                p.StartY = m.StartPointY;
                                p.EndX = m.EndPointX;
                                p.EndY = m.EndPointY;
                                p.Tempobj.MaxTemp = m.MaxTemp;
                                p.Tempobj.MinTemp = m.MinTemp;
                                p.Tempobj.AvgTemp = m.AvgTemp;
                                p.Tempobj.ShowMark = (m.ShowMark == 1 ? true : false);
                                p.Tempobj.ShowAvgTemp = (m.ShowAvg == 1 ? true : false);
                                p.Tempobj.ShowMaxTemp = (m.ShowMax == 1 ? true : false);
                                p.Tempobj.ShowMinTemp = (m.ShowMin == 1 ? true : false);
                                p.Tempobj.Dist = m.Dist;

                                float eess = m.Eess;
                                if (eess > 1) eess = m.Eess / 100f;

                                p.Tempobj.Eess = eess;
                                p.Tempobj.Offset = m.Offset / 10f - 100f;
                                if (p.Tempobj.Offset == -100f || p.Tempobj.Offset == 0)
                                    p.Tempobj.Offset = ipara.Offset;

                                if (userData.Version > 2)
                                {
                                    p.R = m.R;
                                    p.G = m.G;
                                    p.B = m.B;
                                }
                                else
                                {
                                    p.R = defaultDrawIRobjColor.R;
                                    p.G = defaultDrawIRobjColor.G;
                                    p.B = defaultDrawIRobjColor.B;
                                }
                                p.Index = m.ID;

                                p.Tempobj.Env = m.Env;
                                if (p.Tempobj.Env == 0)
                                    p.Tempobj.Env = ipara.Env;
                                p.Tempobj.Humid = m.humd;
                                if (p.Tempobj.Humid == 0)
                                    p.Tempobj.Humid = ipara.Humid * 100f;
                                p.Tempobj.Reflec = m.Reflec;
                                if (p.Tempobj.Reflec == 0)
                                    p.Tempobj.Reflec = ipara.Reflec;
                                PointF[] point = p.getAllPoint().ToArray();
                                // Only the locations of the extremes are recomputed here, from the
                                // pixels along the line with the decoded parameters and humidity
                                // as a fraction. The stored max, min and average values set above
                                // are kept as read.
                                IRMeterLibrary.IRObject.IrRectDataObj td = irdata.getRectTemp(point, p.Tempobj.Eess, m.Dist, p.Tempobj.Offset, p.Tempobj.Env, p.Tempobj.Humid / 100f, p.Tempobj.Reflec);
                                p.Tempobj.MaxTempPoint = td.MaxTempPoint;
                                p.Tempobj.MinTempPoint = td.MinTempPoint;

                                this.AddDrawObj(p);
                            }
                        }

                        if (userData.RectListData != null && userData.RectListData.Count > 0)
                        {
                            //  写入方框
                            foreach (var m in userData.RectListData)
                            {
                                IRImageView.DrawIRObj.IRRectObj p = new DrawIRObj.IRRectObj();
                                p.Islock = (m.Lock == 1 ? true : false);
                                p.Left = m.Left;
                                p.Top = m.Top;
                                p.Right = m.Right;
                                p.Bottom = m.Bottom;
                                p.Tempobj.MaxTemp = m.MaxTemp;
                                p.Tempobj.MinTemp = m.MinTemp;
                                p.Tempobj.AvgTemp = m.AvgTemp;
                                p.Tempobj.ShowMark = (m.ShowMark == 1 ? true : false);
                                p.Tempobj.ShowAvgTemp = (m.ShowAvg == 1 ? true : false);
                                p.Tempobj.ShowMaxTemp = (m.ShowMax == 1 ? true : false);
                                p.Tempobj.ShowMinTemp = (m.ShowMin == 1 ? true : false);
                                p.Tempobj.Dist = m.Dist;

                                float eess = m.Eess;
                                if (eess > 1) eess = m.Eess / 100f;

                                p.Tempobj.Eess = eess;
                                p.Tempobj.Offset = m.Offset / 10f - 100f;
                                // Unlike the other shapes, any decoded offset at or below -100
                                // falls back to the default here, which also catches negative
                                // stored values.
                                if (p.Tempobj.Offset <= -100f || p.Tempobj.Offset == 0)
                                    p.Tempobj.Offset = ipara.Offset;

                                if (userData.Version > 2)
                                {
                                    p.R = m.R;
                                    p.G = m.G;
                                    p.B = m.B;
                                }
                                else
                                {
                                    p.R = defaultDrawIRobjColor.R;
                                    p.G = defaultDrawIRobjColor.G;
                                    p.B = defaultDrawIRobjColor.B;
                                }
                                p.Index = m.ID;

                                p.Tempobj.Env = m.Env;
                                if (p.Tempobj.Env == 0)
                                    p.Tempobj.Env = ipara.Env;
                                p.Tempobj.Humid = m.humd;
                                if (p.Tempobj.Humid == 0)
                                    p.Tempobj.Humid = ipara.Humid * 100f;
                                p.Tempobj.Reflec = m.Reflec;
                                if (p.Tempobj.Reflec == 0)
                                    p.Tempobj.Reflec = ipara.Reflec;

                                PointF[] point = p.getAllPoint().ToArray();
                                IRMeterLibrary.IRObject.IrRectDataObj td = irdata.getRectTemp(point, p.Tempobj.Eess, m.Dist, p.Tempobj.Offset, p.Tempobj.Env, p.Tempobj.Humid / 100f, p.Tempobj.Reflec);

                                p.Tempobj.MaxTempPoint = td.MaxTempPoint;
                                p.Tempobj.MinTempPoint = td.MinTempPoint;

                                this.AddDrawObj(p);
                            }
                        }

                        if (userData.PointToPointListData != null && userData.PointToPointListData.Count > 0)
                        {
                            //  写入点到点
                            foreach (var m in userData.PointToPointListData)
                            {
                                IRImageView.DrawIRObj.IRPointToPointObj p = new DrawIRObj.IRPointToPointObj();
                                p.Islock = (m.Lock == 1 ? true : false);
                                p.StartX = m.StartPointX;
                                p.StartY = m.StartPointY;
                                p.EndX = m.EndPointX;
                                p.EndY = m.EndPointY;
                                // Point-to-point shapes reuse the generic fields: MaxTemp holds
                                // point A, MinTemp holds point B and AvgTemp holds the difference.
                                // The three show flags map the same way.
                                p.Tempobj.MaxTemp = m.PointATemp;
                                p.Tempobj.MinTemp = m.PointBTemp;
                                p.Tempobj.AvgTemp = m.DeltaTemp;
                                p.Tempobj.ShowMark = (m.ShowMark == 1 ? true : false);
                                p.Tempobj.ShowAvgTemp = (m.showDelta == 1 ? true : false);
                                p.Tempobj.ShowMaxTemp = (m.showPointA == 1 ? true : false);
                                p.Tempobj.ShowMinTemp = (m.showPointB == 1 ? true : false);
                                p.Tempobj.Dist = m.Dist;

                                float eess = m.Eess;
                                if (eess > 1) eess = m.Eess / 100f;

                                p.Tempobj.Eess = eess;
                                p.Tempobj.Offset = m.Offset / 10f - 100f;
                                if (p.Tempobj.Offset == -100f || p.Tempobj.Offset == 0)
                                    p.Tempobj.Offset = ipara.Offset;

                                if (userData.Version > 2)
                                {
                                    p.R = m.R;
                                    p.G = m.G;
                                    p.B = m.B;
                                }
                                else
                                {
                                    p.R = defaultDrawIRobjColor.R;
                                    p.G = defaultDrawIRobjColor.G;
                                    p.B = defaultDrawIRobjColor.B;
                                }
                                p.Index = m.ID;

                                p.Tempobj.Env = m.Env;
                                if (p.Tempobj.Env == 0)
                                    p.Tempobj.Env = ipara.Env;
                                p.Tempobj.Humid = m.humd;
                                if (p.Tempobj.Humid == 0)
                                    p.Tempobj.Humid = ipara.Humid * 100f;
                                p.Tempobj.Reflec = m.Reflec;
                                if (p.Tempobj.Reflec == 0)
                                    p.Tempobj.Reflec = ipara.Reflec;
                                this.AddDrawObj(p);
                            }
                        }

                        if (userData != null)
                        {
                            // A Reserved value of 255 is handled as a block not yet filled in,
                            // which is rebuilt from the current view. Any other value means its
                            // stored view settings are applied.
                            if (userData.IRBaseData.Reserved != 255)
                            {
                                // Show flags are stored inverted: 0 means show, matching the
                                // encoding SaveImage writes.
                                rectMaxMinObj.ShowMaxTemp = (userData.IRBaseData.ShowMax == 0 ? true : false);
                                rectMaxMinObj.ShowMinTemp = (userData.IRBaseData.ShowMin == 0 ? true : false);
                                openColorType = userData.IRBaseData.UserColor;
                                openUserImageType = userData.IRBaseData.UserImageType;
                                IRUserOffsetx = userData.IRBaseData.IrUserOfficeX;
                                IRUserOffsety = userData.IRBaseData.IrUserOfficeY;
                                // ShowDataType is stored one lower than the IRObjShowType value,
                                // so a stored 0 becomes enum value 1.
                                showIrObjType = (IRObjShowType)(userData.IRBaseData.ShowDataType + 1);
                                ImageShowType = openUserImageType;
                                // A stored transparency of 0 falls back to 175 and a stored
                                // visible zoom of 0 falls back to 1, so blocks without these
                                // fields still give a usable view.
                                IrTransparency = userData.IRBaseData.IrTransparency == 0 ? 175 : userData.IRBaseData.IrTransparency;
                                ZoomVisibleImage = userData.IRBaseData.VisZoom == 0 ? 1 : userData.IRBaseData.VisZoom;
                                // Restores the saved display range on the library, with the
                                // minimum temperature first.
                                irdata.SetLevel_Span(userData.IRBaseData.MinTemp, userData.IRBaseData.MaxTemp);
                                IRRotationAngle = (IRRotationType)userData.IRBaseData.Direction;
                            }
                            else
                            {
                                // Fills the block from the current view and library state with
                                // Reserved 0, version code 4 and direction 0, in the layout
                                // SaveImage writes, and stores it back into userData.
                                IRMeterLibrary.IRObject.IR_UserBasic_Struct bs = userData.IRBaseData;
                                bs.Reserved = 0;
                                bs.UserImageType = (ushort)imageShowType;
                                bs.MaxTemp = irdata.LevelSpanMaxTemp;
                                bs.MinTemp = irdata.LevelSpanMinTemp;
                                bs.UserColor = (ushort)irdata.ColorType;
                                bs.UserLevel = irdata.UserLevel;
                                bs.UserSpan = irdata.UserSpan;
                                bs.ShowMax = (Byte)(rectMaxMinObj.ShowMaxTemp == true ? 0 : 1);
                                bs.ShowMin = (Byte)(rectMaxMinObj.ShowMinTemp == true ? 0 : 1);
                                bs.IrUserOfficeX = IRUserOffsetx;
                                bs.IrUserOfficeY = IRUserOffsety;
                                bs.ShowDataType = (short)((int)showIrObjType - 1);
                                bs.VersionCode = 4;
                                bs.Direction = 0; //角度
                                bs.IrTransparency = (byte)IrTransparency;
                                bs.VisZoom = ZoomVisibleImage;
                                userData.IRBaseData = bs;
                                openColorType = irdata.ColorType;
                            }
                        }
                    }
                    else
                    {
                        // Without user data the next auto save must write, so updataObj is raised;
                        // the palette stays whatever the library chose.
                        updataObj = true;
                        openColorType = irdata.ColorType;
                    }
                    // The palette is applied last, after the show type has been set, and the
                    // colour bar is rebuilt from it.
                    irdata.ColorType = openColorType;
                    ColorToBmp();
                    return true;
                }
            }
            catch (Exception e)
            {
                // Any exception during loading is logged and false is returned; by then the
                // previous image has already been closed.
                writeLog("错误信息：" + e.Message);
                Console.WriteLine("打开图片失败：" + e.Message);
            }
            return false;
        }
        void loadBaseData()
        {
            // Copies only the frame max, min and mid temperatures into the overlay, not their
            // locations; openImage sets the locations separately.
            rectMaxMinObj.MaxTemp = irdata.RectMaxTemp;
            rectMaxMinObj.MinTemp = irdata.RectMinTemp;
            rectMaxMinObj.MidTemp = irdata.RectMidTemp;
        }
        /// <summary>
        /// 图片类库
        /// </summary>
        public IRMeterLibrary.IrImageLibrary IRImageLibrary
        {
            get
            {
                // Gives callers the live library instance. Changing its palette through this
                // property does not rebuild the colour bar the way the ColorType setter does.
                return irdata;
            }
        }
        /// <summary>
        /// 刷新红外图
        /// </summary>
        public void IRRefresh()
        {
            Console.WriteLine("IRRefresh()");
            // Redrawing is left to the library; this control shows a new bitmap only when the
            // library raises IrBimapUpdata.
            irdata.RefreshBitmap();
        }
        /// <summary>
        /// 调色板
        /// </summary>
        public int ColorType
        {
            get
            {

                // Read straight from the library, so it also reflects palette changes made through
                // IRImageLibrary.
                return irdata.ColorType;
            }
            set
            {
                // Setting the palette rebuilds the colour bar. The zoom rectangle is recomputed
                // only for show types numbered above the visible type, and then the control
                // repaints.
                irdata.ColorType = value;
                ColorToBmp();
                if (imageShowType > (int)ImageType.VISIBLE)
                    getZoomScale(this.Width, this.Height, ref IrImageRect);
                this.Invalidate();
            }
        }

        void ColorToBmp()
        {


            // Disposes the previous colour bar before replacing it. The new bar is labelled with
            // the frame maximum and minimum, formatted in the current temperature unit, with white
            // passed as its colour.
            if (irColorBmp != null)
                irColorBmp.Dispose();
            irColorBmp = IRMeterLibrary.Colordata.getColorImage(irdata.ColorType, tempToString(irdata.RectMaxTemp), tempToString(irdata.RectMinTemp), Color.White);
        }
        /// <summary>
        /// 温度转换为温度单位
        /// </summary>
        /// <param name="temp"></param>
        /// <returns></returns>
        protected override string tempToString(float temp)
        {
            // Formats with the control's current tempType, so labels follow a unit change the next
            // time they are built.
            return IR_Tools.TempToString(temp, (int)tempType);
        }
        /// <summary>
        /// 把温度转换为温度单位
        /// </summary>
        /// <param name="temp"></param>
        /// <returns></returns>
        protected override float Temp2TempUnit(float temp)
        {
            // Converts a temperature into the unit selected by tempType.
            return IR_Tools.Temp2TempUint(temp, (int)tempType);
        }
        /// <summary>
        /// 保存文件
        /// </summary>
        /// <returns></returns>
        public Boolean SaveImage()
        {
            // Saves back to the path the library reports for the open file, in auto mode.
            return this.SaveImage(irdata.FilePath);
        }
        /// <summary>
        /// 保存文件 将红外图片保存到指定位置并携带相应的温度数据 若指定位置文件不存在则新建，若存在则覆盖。
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public Boolean SaveImage(String path)
        {
            // Auto mode: the write is skipped when nothing has changed since opening.
            return SaveImage(path, true);
        }
        /// <summary>
        /// 保存文件
        /// </summary>
        /// <param name="auto"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public Boolean SaveImage(String path, Boolean auto)
        {
            // A null or empty path returns false without writing. In auto mode the file is written
            // only if updataObj is set or the current show type or palette differs from what was
            // loaded; otherwise true is returned at once.
            if (path != null && path != "")
                if (auto == false || updataObj == true || openUserImageType != imageShowType || openColorType != irdata.ColorType)
                {

                    // updataObj is cleared before the write and raised again below if SaveAs
                    // reports a failure.
                    updataObj = false;
                    IRMeterLibrary.IRObject.IR_UserBasic_Struct userBasic;
                    // Without existing user data, a new object and an empty basic block are
                    // created. Otherwise the loaded block is reused, so any field not set below
                    // keeps its stored value.
                    if (userData == null)
                    {
                        userData = new IRMeterLibrary.IRObject.ReadUserIRObject();
                        userBasic = new IRMeterLibrary.IRObject.IR_UserBasic_Struct();
                    }
                    else
                        userBasic = userData.IRBaseData;
                    List<IRImageView.DrawIRObj.IRPointObj> point = this.ListPoint;

                    // An empty shape list is stored as null, so a later open skips it. A non-empty
                    // list is cleared and refilled, replacing whatever was loaded.
                    if (point != null && point.Count > 0)
                    {
                        if (userData.PointListData == null)
                            userData.PointListData = new List<IRMeterLibrary.IRObject.IR_Point_Struct>();

                        userData.PointListData.Clear();

                        for (int ii = 0; ii < point.Count; ii++)
                        {
                            IRMeterLibrary.IRObject.IR_Point_Struct irpointobject = new IRMeterLibrary.IRObject.IR_Point_Struct();
                            IRImageView.DrawIRObj.IRPointObj myobj = point[ii];
                            irpointobject.Lock = (Byte)(myobj.Islock ? 1 : 0);
                            irpointobject.ShowPoint = (Byte)(myobj.Tempobj.ShowAvgTemp ? 1 : 0);
                            irpointobject.PointX = myobj.PointX; irpointobject.PointY = myobj.PointY;


                            irpointobject.Temp = myobj.Tempobj.AvgTemp;
                            irpointobject.Dist = myobj.Tempobj.Dist;
                            irpointobject.Env = myobj.Tempobj.Env;
                            irpointobject.humd = myobj.Tempobj.Humid;
                            irpointobject.Reflec = myobj.Tempobj.Reflec;
                            irpointobject.Direction = (Byte)myobj.IRDirection;
                            irpointobject.R = myobj.R;
                            irpointobject.G = myobj.G;
                            irpointobject.B = myobj.B;

                            // An emissivity below 1 is written as a percentage and truncated to an
                            // integer, so 0.5 becomes 50. A value of 1 or more is truncated as it
                            // is.
                            Single eess = myobj.Tempobj.Eess;
                            if (eess < 1) eess = myobj.Tempobj.Eess * 100f;

                            irpointobject.Eess = (int)eess;

                            // The inverse of the load decoding: an offset of 2.0 is written as (2
                            // + 100) * 10 = 1020, and the cast drops any fraction beyond one
                            // decimal.
                            irpointobject.Offset = (int)((myobj.Tempobj.Offset + 100f) * 10f);

                            irpointobject.ID = (UInt16)myobj.Index;
                            userData.PointListData.Add(irpointobject);
                        }
                    }
                    else
                    {
                        userData.PointListData = null;
                    }



                    List<IRImageView.DrawIRObj.IRLineObj> line = this.ListLine;

                    if (line != null && line.Count > 0)
                    {
                        if (userData.LineListData == null)
                            userData.LineListData = new List<IRMeterLibrary.IRObject.IR_Line_Struct>();

                        userData.LineListData.Clear();

                        for (int ii = 0; ii < line.Count; ii++)
                        {
                            IRMeterLibrary.IRObject.IR_Line_Struct irlineobject = new IRMeterLibrary.IRObject.IR_Line_Struct();
                            IRImageView.DrawIRObj.IRLineObj myobj = line[ii];
                            irlineobject.Lock = (Byte)(myobj.Islock ? 1 : 0);
                            irlineobject.StartPointX = myobj.StartX; irlineobject.StartPointY = myobj.StartY;
                            irlineobject.EndPointX = myobj.EndX; irlineobject.EndPointY = myobj.EndY;
                            irlineobject.MaxTemp = myobj.Tempobj.MaxTemp;
                            irlineobject.MinTemp = myobj.Tempobj.MinTemp;
                            irlineobject.AvgTemp = myobj.Tempobj.AvgTemp;
                            irlineobject.ShowMark = (Byte)(myobj.Tempobj.ShowMark ? 1 : 0);
                            irlineobject.ShowAvg = (Byte)(myobj.Tempobj.ShowAvgTemp ? 1 : 0);
                            irlineobject.ShowMax = (Byte)(myobj.Tempobj.ShowMaxTemp ? 1 : 0);
                            irlineobject.ShowMin = (Byte)(myobj.Tempobj.ShowMinTemp ? 1 : 0);


                            irlineobject.R = myobj.R;
                            irlineobject.G = myobj.G;
                            irlineobject.B = myobj.B;
                            irlineobject.Dist = myobj.Tempobj.Dist;

                            Single eess = myobj.Tempobj.Eess;
                            if (eess < 1) eess = myobj.Tempobj.Eess * 100f;

                            irlineobject.Eess = (int)eess;

                            irlineobject.Offset = (int)((myobj.Tempobj.Offset + 100f) * 10f);

                            irlineobject.Env = (myobj.Tempobj.Env);
                            irlineobject.humd = myobj.Tempobj.Humid;
                            irlineobject.Reflec = myobj.Tempobj.Reflec;
                            irlineobject.ID = (UInt16)myobj.Index;
                            userData.LineListData.Add(irlineobject);
                        }
                    }
                    else
                    {
                        userData.LineListData = null;
                    }

                    List<IRImageView.DrawIRObj.IRRectObj> rect = this.ListRect;

                    if (rect != null && rect.Count > 0)
                    {
                        if (userData.RectListData == null)
                            userData.RectListData = new List<IRMeterLibrary.IRObject.IR_Rect_Struct>();
                        userData.RectListData.Clear();

                        for (int ii = 0; ii < rect.Count; ii++)
                        {
                            IRMeterLibrary.IRObject.IR_Rect_Struct irrectobject = new IRMeterLibrary.IRObject.IR_Rect_Struct();
                            IRImageView.DrawIRObj.IRRectObj myobj = rect[ii];
                            irrectobject.Lock = (Byte)(myobj.Islock ? 1 : 0);
                            irrectobject.Top = myobj.Top; irrectobject.Left = myobj.Left;
                            irrectobject.Right = myobj.Right; irrectobject.Bottom = myobj.Bottom;
                            irrectobject.MaxTemp = myobj.Tempobj.MaxTemp;
                            irrectobject.MinTemp = myobj.Tempobj.MinTemp;
                            irrectobject.AvgTemp = myobj.Tempobj.AvgTemp;
                            irrectobject.ShowMark = (Byte)(myobj.Tempobj.ShowMark ? 1 : 0);
                            irrectobject.ShowAvg = (Byte)(myobj.Tempobj.ShowAvgTemp ? 1 : 0);
                            irrectobject.ShowMax = (Byte)(myobj.Tempobj.ShowMaxTemp ? 1 : 0);
                            irrectobject.ShowMin = (Byte)(myobj.Tempobj.ShowMinTemp ? 1 : 0);


                            irrectobject.R = myobj.R;
                            irrectobject.G = myobj.G;
                            irrectobject.B = myobj.B;
                            irrectobject.Dist = myobj.Tempobj.Dist;
                            irrectobject.Env = myobj.Tempobj.Env;
                            irrectobject.humd = myobj.Tempobj.Humid;
                            irrectobject.Reflec = myobj.Tempobj.Reflec;

                            Single eess = myobj.Tempobj.Eess;
                            // Rectangles add 0.005 before scaling, so the percentage is rounded
                            // rather than truncated: 0.946 gives 0.951 * 100 = 95.1, stored as 95.
                            if (eess < 1) eess = (myobj.Tempobj.Eess + 0.005f) * 100f;

                            irrectobject.Eess = (int)eess;

                            irrectobject.Offset = (int)((myobj.Tempobj.Offset + 100f) * 10f);

                            irrectobject.ID = (UInt16)myobj.Index;
                            userData.RectListData.Add(irrectobject);
                        }
                    }
                    else
                    {
                        userData.RectListData = null;
                    }

                    List<IRImageView.DrawIRObj.IRPointToPointObj> PointToPoint = this.ListPointToPoint;

                    if (PointToPoint != null && PointToPoint.Count > 0)
                    {
                        if (userData.PointToPointListData == null)
                            userData.PointToPointListData = new List<IRMeterLibrary.IRObject.IR_PointToPoint_Struct>();
                        userData.PointToPointListData.Clear();

                        for (int ii = 0; ii < PointToPoint.Count; ii++)
                        {
                            IRMeterLibrary.IRObject.IR_PointToPoint_Struct irpointtopointobject = new IRMeterLibrary.IRObject.IR_PointToPoint_Struct();
                            IRImageView.DrawIRObj.IRPointToPointObj myobj = PointToPoint[ii];
                            irpointtopointobject.Lock = (Byte)(myobj.Islock ? 1 : 0);
                            irpointtopointobject.StartPointX = myobj.StartX; irpointtopointobject.StartPointY = myobj.StartY;
                            irpointtopointobject.EndPointX = myobj.EndX; irpointtopointobject.EndPointY = myobj.EndY;
                            // Point A, point B and their difference come from MaxTemp, MinTemp and
                            // AvgTemp, the same fields openImage fills from them.
                            irpointtopointobject.PointATemp = myobj.Tempobj.MaxTemp;
                            irpointtopointobject.PointBTemp = myobj.Tempobj.MinTemp;
                            irpointtopointobject.DeltaTemp = myobj.Tempobj.AvgTemp;
                            irpointtopointobject.ShowMark = (Byte)(myobj.Tempobj.ShowMark ? 1 : 0);
                            irpointtopointobject.showDelta = (Byte)(myobj.Tempobj.ShowAvgTemp ? 1 : 0);
                            irpointtopointobject.showPointA = (Byte)(myobj.Tempobj.ShowMaxTemp ? 1 : 0);
                            irpointtopointobject.showPointB = (Byte)(myobj.Tempobj.ShowMinTemp ? 1 : 0);

                            irpointtopointobject.R = myobj.R;
                            irpointtopointobject.G = myobj.G;
                            irpointtopointobject.B = myobj.B;
                            irpointtopointobject.Dist = myobj.Tempobj.Dist;
                            irpointtopointobject.Env = myobj.Tempobj.Env;
                            irpointtopointobject.humd = myobj.Tempobj.Humid;
                            irpointtopointobject.Reflec = myobj.Tempobj.Reflec;

                            Single eess = myobj.Tempobj.Eess;
                            if (eess < 1) eess = myobj.Tempobj.Eess * 100f;

                            irpointtopointobject.Eess = (int)eess;

                            irpointtopointobject.Offset = (int)((myobj.Tempobj.Offset + 100f) * 10f);


                            irpointtopointobject.ID = (UInt16)myobj.Index;
                            userData.PointToPointListData.Add(irpointtopointobject);
                        }
                    }
                    else
                    {
                        userData.PointToPointListData = null;
                    }
                    // The basic block records the current view: show type, display range, palette,
                    // user level and span, inverted show flags, user offsets, show data type minus
                    // one, rotation, transparency and visible zoom, with version code 4.
                    userBasic.UserImageType = (ushort)imageShowType;
                    userBasic.MaxTemp = irdata.LevelSpanMaxTemp;
                    userBasic.MinTemp = irdata.LevelSpanMinTemp;
                    userBasic.UserColor = (ushort)irdata.ColorType;
                    userBasic.UserLevel = irdata.UserLevel;
                    userBasic.UserSpan = irdata.UserSpan;
                    userBasic.ShowMax = (Byte)(rectMaxMinObj.ShowMaxTemp == true ? 0 : 1);
                    userBasic.ShowMin = (Byte)(rectMaxMinObj.ShowMinTemp == true ? 0 : 1);
                    userBasic.IrUserOfficeX = IRUserOffsetx;
                    userBasic.IrUserOfficeY = IRUserOffsety;
                    userBasic.ShowDataType = (short)((int)showIrObjType - 1);
                    userBasic.VersionCode = 4;
                    userBasic.Direction = (byte)IRRotationAngle; //角度
                    userBasic.IrTransparency = (byte)IrTransparency;
                    userBasic.VisZoom = ZoomVisibleImage;
                    userData.IRBaseData = userBasic;
                    // SaveAs writes the composed drawing from GetIRDrawImage, the user data and
                    // the current show type, and returns 0 on success.
                    int saveResult = irdata.SaveAs(path, GetIRDrawImage(), userData, imageShowType);
                    updataObj = saveResult != 0;//what failed to save is still to be saved
                    return saveResult == 0 ? true : false;
                }
                else
                    return true;
            return false;
        }



        /// <summary>
        /// 新加一个图元
        /// </summary>
        /// <param name="obj"></param>
        public override void AddDrawObj(IRImageView.DrawIRObj.IRDrawBaseObj obj)
        {
            // Fills zero parameters from the image defaults before the base class takes the shape,
            // so each added shape has measurement settings to compute with.
            possObjPam(obj);
            base.AddDrawObj(obj);
        }
        /// <summary>
        ///  图元移动中，需要修改图元的温度
        /// </summary>
        /// <param name="obj"></param>
        protected override void onMoveObj(IRImageView.DrawIRObj.IRDrawBaseObj obj)
        {
            // Temperatures are recomputed for the shape's new position before the base class
            // handles the move.
            possTemp(obj);
            base.onMoveObj(obj);
        }
        protected override void onDrawOver(IRImageView.DrawIRObj.IRDrawBaseObj obj)
        {
            // When a drawing is finished, the shape's temperatures are computed with its final
            // geometry.
            possTemp(obj);
            base.onDrawOver(obj);
        }
        protected override void onClickObj(IRImageView.DrawIRObj.IRDrawBaseObj obj)
        {
            // A click fills any parameters still zero before the base handling runs.
            possObjPam(obj);
            base.onClickObj(obj);
        }

        private void possObjPam(IRImageView.DrawIRObj.IRDrawBaseObj obj)
        {
            // Any parameter left at 0 is replaced by the image default from IrParaSetupAll, so 0
            // cannot be kept as a real value. Emissivity is converted after its default is filled,
            // so a percentage from either source ends as a fraction, e.g. 95 becomes 0.95. The
            // humidity default is multiplied by 100 to match the percentage form shapes keep.
            if (obj.Tempobj == null)
                obj.Tempobj = new DrawIRObj.Ir_Temp_obj();
            if (obj.Tempobj.Eess == 0)
                obj.Tempobj.Eess = irdata.IrParaSetupAll().Emiss;
            if (obj.Tempobj.Dist == 0)
                obj.Tempobj.Dist = irdata.IrParaSetupAll().Dist;
            if (obj.Tempobj.Eess > 1)
                obj.Tempobj.Eess = obj.Tempobj.Eess / 100.00f;
            if (obj.Tempobj.Env == 0)
                obj.Tempobj.Env = irdata.IrParaSetupAll().Env;
            if (obj.Tempobj.Humid == 0)
                obj.Tempobj.Humid = irdata.IrParaSetupAll().Humid * 100f;
            if (obj.Tempobj.Reflec == 0)
                obj.Tempobj.Reflec = irdata.IrParaSetupAll().Reflec;
            if (obj.Tempobj.Offset == 0)
                obj.Tempobj.Offset = irdata.IrParaSetupAll().Offset;

        }

        protected override void OnMouseMove(MouseEventArgs e)
        {

            // The hover temperature updates only when no button is held, so dragging does not
            // change the readout.
            if (e.Button == MouseButtons.None)
            {
                float x = 0, y = 0;

                PointF p = ConvertCoordinateControl2IR(e.X, e.Y);
                x = p.X;
                y = p.Y;


                // Negative coordinates from ConvertCoordinateControl2IR are treated as outside the
                // image and leave the last readout. Other coordinates are truncated to whole
                // pixels for the lookup, so 10.7 reads pixel 10.
                if (x >= 0 && y >= 0)
                {
                    if (mouseTemp == null) mouseTemp = new DrawIRObj.ShowTempObj();
                    mouseTemp.MouseTemp = tempToString(irdata.getPointTemp((int)x, (int)y));
                    mouseTemp.MouseX = x;
                    mouseTemp.MouseY = y;
                }

            }
            base.OnMouseMove(e);
        }
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Pressing a button clears the hover readout text, which stays empty until the next
            // move with no button held.
            if (mouseTemp == null)
                mouseTemp = new DrawIRObj.ShowTempObj();
            mouseTemp.MouseTemp = "";
            base.OnMouseDown(e);
        }
        protected void updataVideoTemp()
        {
            // Copies the frame's max, min and mid temperatures and their locations into the
            // overlay, then recomputes every drawn shape against the current data; called on each
            // bitmap update.
            rectMaxMinObj.MaxTempPoint = irdata.RectMaxTempPoint;
            rectMaxMinObj.MinTempPoint = irdata.RectMinTempPoint;
            rectMaxMinObj.MidTempPoint = irdata.RectMidTempPoint;
            rectMaxMinObj.MaxTemp = irdata.RectMaxTemp;
            rectMaxMinObj.MinTemp = irdata.RectMinTemp;
            rectMaxMinObj.MidTemp = irdata.RectMidTemp;
            foreach (var mm in baseAllDrawList)
            {
                possTemp(mm);
            }
        }
        /// <summary>
        /// 重新计算图元的最高最低温度
        /// </summary>
        /// <param name="obj"></param>
        private void possTemp(IRImageView.DrawIRObj.IRDrawBaseObj obj)
        {

            if (obj != null)
            {
                // Both ends are read as single spots, truncated to whole pixels, using the shape's
                // parameters with humidity as a fraction. Max and min take the larger and smaller
                // reading and AvgTemp takes their midpoint: 30 and 40 give max 40, min 30 and
                // average 35.
                if (obj.Type == IRObjType.PointToPoint)
                {
                    IRImageView.DrawIRObj.IRPointToPointObj pp = obj as IRImageView.DrawIRObj.IRPointToPointObj;

                    Single temp1 = irdata.getSpotTemp_para(new Point((int)pp.StartX, (int)pp.StartY), obj.Tempobj.Eess, obj.Tempobj.Dist, obj.Tempobj.Offset, obj.Tempobj.Env, obj.Tempobj.Humid / 100f, obj.Tempobj.Reflec);
                    Single temp2 = irdata.getSpotTemp_para(new Point((int)pp.EndX, (int)pp.EndY), obj.Tempobj.Eess, obj.Tempobj.Dist, obj.Tempobj.Offset, obj.Tempobj.Env, obj.Tempobj.Humid / 100f, obj.Tempobj.Reflec);

                    pp.Tempobj.MaxTemp = Math.Max(temp1, temp2);
                    pp.Tempobj.MinTemp = Math.Min(temp1, temp2);
                    pp.Tempobj.AvgTemp = (pp.Tempobj.MaxTemp + pp.Tempobj.MinTemp) / 2f;
                }
                else
                {
                    // Every other shape is measured over all its points in one query; a null
                    // result leaves the previous values untouched.
                    PointF[] point = obj.getAllPoint().ToArray();
                    IRMeterLibrary.IRObject.IrRectDataObj td = irdata.getRectTemp(point, obj.Tempobj.Eess, obj.Tempobj.Dist, obj.Tempobj.Offset, obj.Tempobj.Env, obj.Tempobj.Humid / 100f, obj.Tempobj.Reflec);
                    if (td != null)
                    {
                        obj.Tempobj.MaxTempPoint = td.MaxTempPoint;
                        obj.Tempobj.MinTempPoint = td.MinTempPoint;
                        obj.Tempobj.MaxTemp = td.MaxTemp;
                        obj.Tempobj.MinTemp = td.MinTemp;
                        obj.Tempobj.AvgTemp = td.AvgTemp;
                    }
                }
            }
        }

        /// <summary>
        /// 设置obj的温度参数
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="ess"></param>
        /// <param name="dist"></param>
        /// <param name="offset"></param>
        /// <param name="env"></param>
        /// <param name="humid"></param>
        /// <param name="reflec"></param>
        public override void setObjParameter(IRImageView.DrawIRObj.IRDrawBaseObj obj, float ess, float dist, float offset, float env, float humid, float reflec)
        {
            // The base class stores the parameters first; the temperatures are then recomputed
            // with them before repainting.
            base.setObjParameter(obj, ess, dist, offset, env, humid, reflec);
            possTemp(obj);
            Invalidate();
            Console.WriteLine("--:setOnjParameter");
        }
        /// <summary>
        /// 得到图片默认温度参数
        /// </summary>
        /// <returns></returns>
        public IRMeterLibrary.IR160struct._IR_Para_Setup getIrImageParameter()
        {
            // Returns the copy cached on open or by the last setIrImageParameter call, not a fresh
            // read from the library.
            return this.irSetup;
        }
        /// <summary>
        /// 设置图片默认温度参数
        /// </summary>
        /// <param name="irSetup"></param>
        public void setIrImageParameter(IRMeterLibrary.IR160struct._IR_Para_Setup irSetup)
        {
            // Caches and applies the parameters, then refreshes only the frame max, min and mid
            // values before repainting; shape temperatures are not recomputed here.
            this.irSetup = irSetup;
            irdata.SetIrParaSetupAll(irSetup);

            loadBaseData();
            Invalidate();
            Console.WriteLine("--:setIrImageParameter");
        }



        public void setIrImageParameter(float emiss, float env, float humid, float reflec, float dist, float offset)
        {
            // Updates the cached struct one field at a time and applies it, so any other fields
            // keep their current values.
            irSetup.Emiss = emiss;
            irSetup.Env = env;
            irSetup.Humid = humid;
            irSetup.Reflec = reflec;
            irSetup.Dist = dist;
            irSetup.Offset = offset;

            setIrImageParameter(irSetup);
        }
        public void setIrImageParameter(float emiss)
        {
            // Changes only emissivity and keeps the other cached defaults.
            irSetup.Emiss = emiss;
            setIrImageParameter(irSetup);
        }

    }

}

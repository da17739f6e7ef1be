/*
 * Displays and records thermal video from one of three sources. A recorded file is played through
 * the inherited irdata object. A USB camera can send raw YUV422 frames that carry temperature
 * headers, or MJPG frames that are only decoded to bitmaps. InitVideoControl must run before any
 * playback call; it subscribes to camera frames or forwards irdata's file events to this control's
 * own events. Raw camera headers reach irdata by serializing UVCService structs and reading the
 * bytes back as IRMeterLibrary structs. Recording state is static, and measurement objects are
 * packed into userData for recordings and snapshots.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using IRMeterLibrary;
using DirectShowLib;
using System.Drawing;
using IRMeterLibrary.IRObject;
using UVCService;
using static IRMeterLibrary.IR160struct;
using System.Threading;
using System.IO;
using System.Drawing.Imaging;

namespace IRImageView
{
    /// <summary>
    /// The constructor only stores the mode and file name, so nothing is opened until
    /// InitVideoControl is called.
    /// </summary>
    public class IRVideoPictureBox : IRPictureBoxLibrary
    {
        #region  视频控制相关事件
        /// <summary>
        /// 视频文件更新进度
        /// </summary>
        /// <param name="fileName">播放文件</param>
        /// <param name="time">播放时间</param>
        /// <param name="count">总帧数</param>
        /// <param name="index">当前序号</param>
        /// <param name="length">视频总长度</param>
        public delegate void IrVideoInfoUpdataEventHandler(string fileName, int time, int count, long index, long length);
        /// <summary>
        /// 开始播放文件事件
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="fps">帧率</param>
        /// <param name="videoLen"></param>
        public delegate void IrVideoStartEventHandler(string fileName, int fps, long videoLen, long len);
        /// <summary>
        /// Raised with the file name when file playback stops.
        /// </summary>
        public delegate void IrVideoStopEventHandler(string fileName);
        /// <summary>
        /// Carries the file name, the frame index, the total video length and the thumbnail bitmap
        /// produced by irdata.
        /// </summary>
        public delegate void IrVideoThumbnailEventHandler(string fileName,int index,long videoLen,Bitmap bitmap);
        /// <summary>
        /// Carries no data; handlers read the updated temperatures and parameters from the control
        /// itself.
        /// </summary>
        public delegate void IrRawCallbackEvent();
        /// <summary>
        /// Raised when a raw camera frame cannot be decoded.
        /// </summary>
        public delegate void IrBadRawCallbackEvent();
        #endregion

        /// <summary>
        /// File plays a recording through irdata, Camera decodes raw YUV422 frames into
        /// temperatures, and CameraMJPG shows decoded JPEG pictures without temperature data.
        /// </summary>
        public enum VideoTypeEnum
        {
            File,
            Camera,
            CameraMJPG
        }
        /// <summary>
        /// Becomes true only after a YUV422 camera reports a nonzero IR width during iniDev.
        /// </summary>
        private bool IsDeviceOpen = false;
        /// <summary>
        /// Reflects only the most recent raw camera frame.
        /// </summary>
        public bool IsBadFrame = false;
        public bool saveImg = false;
        /// <summary>
        /// These recording fields are static, so all instances share one recording file name and
        /// one frame counter.
        /// </summary>
        public static bool IsRecording = false;
        public static string recordFileName = null;
        public static long frameCount = 0;
        /// <summary>
        /// Updated from the index of each file progress event.
        /// </summary>
        public long currentFrame = 0;
        /// <summary>
        /// Taken from the fourth argument of the file start event.
        /// </summary>
        public long VideoFrameCount = 0;
        public string FileName { get; set; }
        public VideoTypeEnum VideoType { get; set; }
        /// <summary>
        /// While true, camera frames still arrive but the frame handler drops them.
        /// </summary>
        private bool CameraStop = false;
        public bool RepeatPlay = false;
        /// <summary>
        /// IRWidth and IRHeight stay 0 until iniDev reads them from the device; the raw handler
        /// ignores frames while both are 0.
        /// </summary>
        private int IRWidth = 0;
        private int IRHeight = 0;

        /// <summary>
        /// Raised for every good camera frame and for each file start and progress event.
        /// </summary>
        public event IrRawCallbackEvent IrRawEvent = null;//温度库图像更新事件
        public event IrBadRawCallbackEvent IrBadRawEvent = null;//图像或温度库损坏


        /// <summary>
        /// These four events are forwarded from irdata and are raised only in File mode.
        /// </summary>
        public event IrVideoInfoUpdataEventHandler IrVideoProgressUpdata = null;//文件播放进度
        public event IrVideoStopEventHandler IrVideoStopEnvnt = null;//停止播放事件
        public event IrVideoStartEventHandler IrVideoStartEnvnt = null;   //开始播放事件
        public event IrVideoThumbnailEventHandler IrVideoThumbnailEnvnt = null;
        /// <summary>
        /// Created on each camera InitVideoControl call and null in File mode. For that reason
        /// SetPalette, SetImageMode and CloseVideo test it, but StartRecording and StopRecording do
        /// not.
        /// </summary>
        private USBCamTools uSBCamTools;
        public IRVideoPictureBox(VideoTypeEnum type, string fileName)
        {
            this.VideoType = type;
            this.FileName = fileName;

        }
        /// <summary>
        /// Returns iniDev's opened flag for camera modes or OpenImage's result for a file. Any
        /// other value leaves the result false.
        /// </summary>
        public bool InitVideoControl(VideoTypeEnum type)
        {
            // Clears the inherited closeImage flag before a new source is opened.
            this.closeImage = false;
            this.VideoType = type;
            bool RevValue = false;
            switch (VideoType)
            {
                case VideoTypeEnum.Camera:
                    // IsMJPG records which camera format this instance opened.
                    IsMJPG = false;
                    uSBCamTools = new USBCamTools(VideoMode.YUV422);
                    uSBCamTools.IrRawEvent += uSBCamTools_IrRawEvent;
                    RevValue = iniDev();
                    break;
                case VideoTypeEnum.CameraMJPG:
                    IsMJPG = true;
                    uSBCamTools = new USBCamTools(VideoMode.MJPG);
                    uSBCamTools.IrRawEvent += uSBCamTools_IrRawEvent;
                    RevValue = iniDev();
                    break;
                case VideoTypeEnum.File:
                    irdata.DebugLib = true;
                    // The handlers are attached before OpenImage so that events raised while the
                    // file opens are not missed.
                    irdata.IrVideoStartEnvnt += Irdata_IrVideoStartEnvnt;
                    irdata.IrVideoStopEnvnt += Irdata_IrVideoStopEnvnt;
                    irdata.IrVideoProgressUpdata += Irdata_IrVideoProgressUpdata;
                    irdata.IrVideoThumbnailEnvnt += Irdata_IrVideoThumbnailEnvnt;
                    RevValue = OpenImage(FileName);
                    break;
            }
            return RevValue;
        }

        /// <summary>
        /// Passes irdata's thumbnail straight through to this control's subscribers.
        /// </summary>
        void Irdata_IrVideoThumbnailEnvnt(string fileName,int index, long videoLen, Bitmap bitmap)
        {
            if (this.IrVideoThumbnailEnvnt != null)
            {
                this.IrVideoThumbnailEnvnt(fileName,index,videoLen,bitmap);
            }
        }

        /// <summary>
        /// Forwards the progress, raises IrRawEvent so temperature views refresh for each played
        /// frame, and then stores the index as currentFrame.
        /// </summary>
        void Irdata_IrVideoProgressUpdata(string fileName, int time, int count, long index, long length)
        {
            if (this.IrVideoProgressUpdata != null)
            {
                this.IrVideoProgressUpdata(fileName, time, count, index, length);
            }
            if (this.IrRawEvent != null)
            {
                this.IrRawEvent();
            }
            this.currentFrame = index;
            // The timestamp uses the 12-hour "hh" pattern, so morning and evening times print
            // alike.
            Console.WriteLine(string.Format("{5} IRVideoPictureBox:播放进度 \r\n文件名:{0}\r\n时间：{1} 总帧数：{2} 当前序号：{3} 长度：{4}", fileName, time, count, index, length, DateTime.Now.ToString("hhmmss.fff")));
        }

        void Irdata_IrVideoStopEnvnt(string fileName)
        {
            if (this.IrVideoStopEnvnt != null)
            {
                this.IrVideoStopEnvnt(fileName);
            }
            Console.WriteLine(string.Format("IRVideoPictureBox:停止播放 \r\n文件名:{0}", fileName));
        }

        /// <summary>
        /// Forwards the start event and raises IrRawEvent. VideoFrameCount takes len, not videoLen.
        /// </summary>
        void Irdata_IrVideoStartEnvnt(string fileName, int fps, long videoLen, long len)
        {
            if (this.IrVideoStartEnvnt != null)
            {
                this.IrVideoStartEnvnt(fileName, fps, videoLen, len);
            }
            if (this.IrRawEvent != null)
            {
                this.IrRawEvent();
            }
            VideoFrameCount = len;
            Console.WriteLine("IRVideoPictureBox:开始播放 \r\n文件名:{0}\r\n帧率：{1} 总帧数：{2} 长度：{3}", fileName, fps, videoLen, len);
        }

        /// <summary>
        /// Applies only to camera modes; in File mode uSBCamTools is null and the call does
        /// nothing.
        /// </summary>
        public void SetPalette(UVCService.IRPalette palette)
        {
            if (this.uSBCamTools != null)
            {
                this.uSBCamTools.SetPalette(palette);
            }
        }


        #region FS2视频控制
        /// <summary>
        /// Receives every camera buffer. In Camera mode the raw bytes become an image plus header
        /// and temperature table, which are pushed into irdata. In CameraMJPG mode the bytes are
        /// decoded as a JPEG and shown directly.
        /// </summary>
        private void uSBCamTools_IrRawEvent(object sendr, byte[] bytes)
        {
            if (VideoType == VideoTypeEnum.Camera)
            {
                if (IRWidth == 0 && IRHeight == 0) return;

                if (this.CameraStop) return;
                byte[] ads = null; UVCService.IR_Header_t hader; UVCService.Temp_Tab_t temp;
                // Decodes the raw buffer with the Normal palette into image bytes (ads), a header
                // and a temperature table, and returns false for a frame it cannot read.
                bool isGoodFrame = TemporaryLib.GetIRBmp(IRWidth, IRHeight, bytes, out ads, out hader, out temp, UVCService.IRPalette.Normal);
                if (isGoodFrame)
                {
                    // A header color of 8 or more is not applied, so the previous ColorType stays
                    // in effect.
                    if (hader.Color < 8)
                    {
                        ColorType = hader.Color;
                    }
                    // These are written into uvcService's UVCImg_para so that the Image_Para_t
                    // conversion below carries this frame's header and table.
                    this.uSBCamTools.uvcService.UVCImg_para.IR_Header = hader;
                    this.uSBCamTools.uvcService.UVCImg_para.Temp_Tab = temp;
                    // The byte round trip requires the UVCService and IRMeterLibrary header
                    // structs to share one layout; a mismatch would shift every field read back.
                    byte[] headerBytes = Tools.StructToBytes(hader);
                    IRMeterLibrary.IR160struct.IR_Header_t IRHader = (IRMeterLibrary.IR160struct.IR_Header_t)Tools.BytesToStruct(headerBytes, typeof(IRMeterLibrary.IR160struct.IR_Header_t));
                    irdata.IRHeader = IRHader;
                    byte[] imageParaBytes = Tools.StructToBytes(this.uSBCamTools.uvcService.UVCImg_para);
                    IRMeterLibrary.IR160struct.Image_Para_t UVCImg_para = (IRMeterLibrary.IR160struct.Image_Para_t)Tools.BytesToStruct(imageParaBytes, typeof(IRMeterLibrary.IR160struct.Image_Para_t));
                    irdata.SetCalculateSetImageParam(UVCImg_para);
                    // Subscribers are notified after irdata has the new header and parameters, and
                    // before the bitmap is refreshed from ads.
                    if (this.IrRawEvent != null)
                    {
                        this.IrRawEvent();
                    }
                    irdata.RefreshBitmapForVideo(ads);
                    IsBadFrame = false;
                }
                else
                {
                    IsBadFrame = true;
                    if (this.IrBadRawEvent != null && IsBadFrame)
                    {
                        this.IrBadRawEvent();
                    }
                }
            }
            else if (VideoType == VideoTypeEnum.CameraMJPG)
            {
                // An empty buffer or a paused camera leaves the displayed image unchanged.
                if (bytes.Length > 0 && !this.CameraStop)
                {
                    MemoryStream ms = new MemoryStream(bytes);
                    Bitmap bitmap;
                    // A Bitmap built on a stream needs that stream for its whole life under GDI+,
                    // so a copy is taken and the stream can then be closed.
                    using (Bitmap decoded = new Bitmap(ms))
                        bitmap = new Bitmap(decoded);//a copy that outlives the stream
                    ms.Close();
                    this.iRImage = bitmap;
                    this.PossMergeMJPG();

                    // Requests a repaint so the new iRImage is drawn.
                    this.Invalidate();
                }
            }
        }
        #endregion
        #region 录制视频相关操作


        /// <summary>
        /// Stamps TemporaryLib.SlampleTime, writes the file header through uvcService, resets the
        /// shared frame counter and sets the flag last. It needs a camera mode, because uSBCamTools
        /// is used without a null check.
        /// </summary>
        public void StartRecording(string fileName)
        {
            TemporaryLib.SlampleTime = DateTime.Now;
            recordFileName = fileName;
            this.uSBCamTools.uvcService.UVC_Video_AddHeader(recordFileName);
            frameCount = 0;
            IRVideoPictureBox.IsRecording = true;


        }
        /// <summary>
        /// Clears the flag first and rebuilds userData from the current measurement objects. It
        /// then writes the file end with the shared frameCount and the serialized user data to the
        /// name StartRecording stored.
        /// </summary>
        public void StopRecording()
        {

            IRVideoPictureBox.IsRecording = false;
            SaveUserDataTest("Test", false);
            byte[] userDataBytes = IR_UserData_tools.UserObjToBytes(userData);
            this.uSBCamTools.uvcService.UVC_Video_AddEnd(recordFileName, frameCount, userDataBytes);

            frameCount = 0;
        }
        #endregion

        #region 暂不测试用户数据访问
        /// <summary>
        /// Forces a user data rebuild, since auto is false.
        /// </summary>
        public void SaveUserData()
        {
            SaveUserDataTest("Test", false);
        }
        /// <summary>
        /// Rebuilds userData when auto is false, or when auto is true and updataObj is set. Path is
        /// only checked for null or empty. It returns false only for that empty path; every other
        /// path returns true, because userLen stays 0.
        /// </summary>
        public bool SaveUserDataTest(string path, bool auto)
        {
            if (path == null || path == "") return false;
            if (auto == false || updataObj == true)//自动保存用户数据 或强制保存用户数据

            {
                updataObj = false;
                IR_UserBasic_Struct baseData;
                // The first call creates userData and a blank base struct. Later calls reuse
                // IRBaseData, so fields not set below, such as VersionCode once set, carry over.
                if (userData == null)
                {
                    userData = new ReadUserIRObject();
                    baseData = new IR_UserBasic_Struct();
                }
                else
                {
                    baseData = userData.IRBaseData;
                }
                // 点修改
                List<DrawIRObj.IRPointObj> listPoint = ListPoint;
                // Each list is cleared and rebuilt from the live objects; a null or empty source
                // list sets the stored list to null rather than to an empty list.
                if (listPoint != null && listPoint.Count > 0)
                {
                    if (userData.PointListData == null)
                        userData.PointListData = new List<IR_Point_Struct>();
                    userData.PointListData.Clear();
                    for (int i = 0; i < listPoint.Count; i++)
                    {
                        IR_Point_Struct point = new IR_Point_Struct();
                        DrawIRObj.IRPointObj p = listPoint[i];
                        point.Lock = (byte)(p.Islock == true ? 1 : 0);
                        point.ShowPoint = (byte)(p.Tempobj.ShowAvgTemp == true ? 1 : 0);
                        point.PointX = p.PointX;
                        point.PointY = p.PointY;
                        point.Temp = p.Tempobj.AvgTemp;
                        point.Dist = p.Tempobj.Dist;
                        point.Env = p.Tempobj.Env;
                        point.humd = p.Tempobj.Humid;
                        point.Reflec = p.Tempobj.Reflec;
                        // An emissivity below 1 is treated as a fraction and scaled to percent,
                        // e.g. 0.5 becomes 50. Values of 1 or more are stored as is, and the int
                        // cast truncates.
                        float Eess = p.Tempobj.Eess;
                        if (Eess < 1) Eess = p.Tempobj.Eess * 100;
                        point.Eess = (int)Eess;
                        // Offset is shifted by 100 and stored in tenths, e.g. -2.5 becomes 975.
                        // iniDev reverses this with Offset_Temp / 10f - 100.
                        point.Offset = (int)((p.Tempobj.Offset + 100) * 10);
                        point.ID = (ushort)p.Index;
                        userData.PointListData.Add(point);
                    }
                }
                else
                {
                    userData.PointListData = null;
                }
                // 线修改
                List<DrawIRObj.IRLineObj> listLine = ListLine;
                if (listLine != null && listLine.Count > 0)
                {
                    if (userData.LineListData == null)
                        userData.LineListData = new List<IR_Line_Struct>();
                    userData.LineListData.Clear();
                    for (int i = 0; i < listLine.Count; i++)
                    {
                        IR_Line_Struct line = new IR_Line_Struct();
                        DrawIRObj.IRLineObj l = listLine[i];
                        //保存数据
                        line.Lock = (ushort)(l.Islock == true ? 1 : 0);
                        line.StartPointX = l.StartX;
                        line.StartPointY = l.StartY;
                        line.EndPointX = l.EndX;
                        line.EndPointY = l.EndY;
                        line.MaxTemp = l.Tempobj.MaxTemp;
                        line.MinTemp = l.Tempobj.MinTemp;
                        line.AvgTemp = l.Tempobj.AvgTemp;
                        line.ShowMark = (byte)(l.Tempobj.ShowMark == true ? 1 : 0);
                        line.ShowAvg = (byte)(l.Tempobj.ShowAvgTemp == true ? 1 : 0);
                        line.ShowMax = (byte)(l.Tempobj.ShowMaxTemp == true ? 1 : 0);
                        line.ShowMin = (byte)(l.Tempobj.ShowMinTemp == true ? 1 : 0);
                        line.Dist = l.Tempobj.Dist;

                        float Eess = l.Tempobj.Eess;
                        if (Eess < 1) Eess = l.Tempobj.Eess * 100;
                        line.Eess = (int)Eess;
                        line.Offset = (int)((l.Tempobj.Offset + 100) * 10);
                        line.Env = l.Tempobj.Env;
                        line.humd = l.Tempobj.Humid;
                        line.Reflec = l.Tempobj.Reflec;
                        line.ID = (ushort)l.Index;
                        userData.LineListData.Add(line);
                    }
                }
                else
                {
                    userData.LineListData = null;
                }
                // Rectangles are encoded the same way, but with Top/Left/Right/Bottom bounds.
                List<DrawIRObj.IRRectObj> listRect = ListRect;
                if (listRect != null && listRect.Count > 0)
                {
                    if (userData.RectListData == null)
                        userData.RectListData = new List<IR_Rect_Struct>();
                    userData.RectListData.Clear();

                    for (int i = 0; i < listRect.Count; i++)
                    {
                        IR_Rect_Struct rect = new IR_Rect_Struct();
                        DrawIRObj.IRRectObj r = listRect[i];
                        // 保存数据
                        rect.Lock = (ushort)(r.Islock == true ? 1 : 0);
                        rect.Top = r.Top;
                        rect.Left = r.Left;
                        rect.Right = r.Right;
                        rect.Bottom = r.Bottom;
                        rect.MaxTemp = r.Tempobj.MaxTemp;
                        rect.MinTemp = r.Tempobj.MinTemp;
                        rect.AvgTemp = r.Tempobj.AvgTemp;
                        rect.ShowMark = (byte)(r.Tempobj.ShowMark == true ? 1 : 0);
                        rect.ShowAvg = (byte)(r.Tempobj.ShowAvgTemp == true ? 1 : 0);
                        rect.ShowMax = (byte)(r.Tempobj.ShowMaxTemp == true ? 1 : 0);
                        rect.ShowMin = (byte)(r.Tempobj.ShowMinTemp == true ? 1 : 0);
                        rect.Dist = r.Tempobj.Dist;
                        rect.Env = r.Tempobj.Env;
                        rect.humd = r.Tempobj.Humid;
                        rect.Reflec = r.Tempobj.Reflec;

                        float Eess = r.Tempobj.Eess;
                        // Adding 0.005 before scaling rounds to the nearest percent instead of
                        // truncating, e.g. 0.944 gives 94 and 0.946 gives 95. The other object
                        // kinds do not add it.
                        if (Eess < 1) Eess = (r.Tempobj.Eess + 0.005f) * 100;
                        rect.Eess = (int)Eess;
                        rect.Offset = (int)((r.Tempobj.Offset + 100) * 10);

                        rect.ID = (ushort)r.Index;
                        userData.RectListData.Add(rect);
                    }
                }
                else
                {
                    userData.RectListData = null;
                }
                List<DrawIRObj.IRPointToPointObj> listPointToPoint = ListPointToPoint;
                if (listPointToPoint != null && listPointToPoint.Count > 0)
                {
                    if (userData.PointToPointListData == null)
                        userData.PointToPointListData = new List<IR_PointToPoint_Struct>();
                    userData.PointToPointListData.Clear();
                    for (int i = 0; i < listPointToPoint.Count; i++)
                    {
                        IR_PointToPoint_Struct pointTopoint = new IR_PointToPoint_Struct();
                        DrawIRObj.IRPointToPointObj p2p = listPointToPoint[i];
                        //保存数据
                        pointTopoint.Lock = (ushort)(p2p.Islock == true ? 1 : 0);
                        pointTopoint.StartPointX = p2p.StartX;
                        pointTopoint.StartPointY = p2p.StartY;
                        pointTopoint.EndPointX = p2p.EndX;
                        pointTopoint.EndPointY = p2p.EndY;
                        // The point-to-point object reuses Tempobj: MaxTemp is stored as point A,
                        // MinTemp as point B and AvgTemp as the delta, with the show flags mapped
                        // the same way.
                        pointTopoint.PointATemp = p2p.Tempobj.MaxTemp;
                        pointTopoint.PointBTemp = p2p.Tempobj.MinTemp;
                        pointTopoint.DeltaTemp = p2p.Tempobj.AvgTemp;
                        pointTopoint.ShowMark = (byte)(p2p.Tempobj.ShowMark == true ? 1 : 0);
                        pointTopoint.showDelta = (byte)(p2p.Tempobj.ShowAvgTemp == true ? 1 : 0);
                        pointTopoint.showPointA = (byte)(p2p.Tempobj.ShowMaxTemp == true ? 1 : 0);
                        pointTopoint.showPointB = (byte)(p2p.Tempobj.ShowMinTemp == true ? 1 : 0);
                        pointTopoint.Dist = p2p.Tempobj.Dist;
                        pointTopoint.Env = p2p.Tempobj.Env;
                        pointTopoint.humd = p2p.Tempobj.Humid;
                        pointTopoint.Reflec = p2p.Tempobj.Reflec;

                        float Eess = p2p.Tempobj.Eess;
                        if (Eess < 1) Eess = p2p.Tempobj.Eess * 100;
                        pointTopoint.Eess = (int)Eess;
                        pointTopoint.Offset = (int)((p2p.Tempobj.Offset + 100) * 10);
                        pointTopoint.ID = (ushort)p2p.Index;
                        userData.PointToPointListData.Add(pointTopoint);
                    }
                }
                else
                {
                    userData.PointToPointListData = null;
                }

                // The base record captures display mode, level/span range, palette, offsets,
                // transparency and visible zoom from the current view state.
                baseData.UserImageType = (ushort)imageShowType;
                baseData.MaxTemp = irdata.LevelSpanMaxTemp;
                baseData.MinTemp = irdata.LevelSpanMinTemp;
                baseData.UserColor = (ushort)(irdata.ColorType);
                baseData.UserLevel = irdata.UserLevel;
                baseData.UserSpan = irdata.UserSpan;

                // These flags are inverted, so 0 is stored when the max or min is shown and 1 when
                // it is hidden.
                baseData.ShowMax = (byte)(rectMaxMinObj.ShowMaxTemp == true ? 0 : 1);
                baseData.ShowMin = (byte)(rectMaxMinObj.ShowMinTemp == true ? 0 : 1);
                baseData.IrUserOfficeX = IRUserOffsetx;
                baseData.IrUserOfficeY = IRUserOffsety;
                // Stored one lower than showIrObjType.
                baseData.ShowDataType = (short)(showIrObjType - 1);
                // VersionCode is set to 1 only when it is still unset.
                if (baseData.VersionCode == 0)
                    baseData.VersionCode = 1;
                baseData.IrTransparency = (byte)IrTransparency;
                baseData.VisZoom = ZoomVisibleImage;
                userData.IRBaseData = baseData;
                int userLen = 0;
                byte[] userBytes = IR_UserData_tools.UserObjToBytes(userData);
                updataObj = false;
                return userLen == 0;
            }
            else
            {
                return true;
            }
        }
        #endregion

        #region FS2 Camera Control
        /// <summary>
        /// Opens the first listed device whose name matches one of the two accepted names, and
        /// stops at that match. Only a YUV422 camera that reports a nonzero IR width has its size,
        /// level/span and measurement parameters copied into irdata. MJPG mode opens the device
        /// without this setup, so IRWidth stays 0. Returns openDevice's flag, or false when no name
        /// matches.
        /// </summary>
        private bool iniDev()
        {
            bool opened = false;
            string[] deviceNames = this.uSBCamTools.getDevices();
            // "Device not found" is logged only when getDevices returns null; a list with no
            // matching name returns false silently.
            if (deviceNames != null)
            {
                for (int i = 0; i < deviceNames.Length; i++)
                {
                    if (deviceNames[i] == "EVDARIA Camera" || deviceNames[i]=="UVC Camera")
                    {
                        log("打开设备");
                        UVCService.UVC_VERSION_STRUCT uvc_version = this.uSBCamTools.openDevice(i, out opened);
                        if (uvc_version.ir_ad_width > 0 && VideoType == VideoTypeEnum.Camera)
                        {
                            IRWidth = uvc_version.ir_ad_width;
                            IRHeight = uvc_version.ir_ad_height;
                            // irdata is initialized for video before FilePara is assigned, and the
                            // image size is then taken from that converted FilePara.
                            irdata.initVideoInfo();
                            videoaMode = true;
                            byte[] fileParaBytes = Tools.StructToBytes(this.uSBCamTools.uvcService.file_para);
                            irdata.FilePara = (IRMeterLibrary.IR160struct.File_Para_t)Tools.BytesToStruct(fileParaBytes, typeof(IRMeterLibrary.IR160struct.File_Para_t));
                            setIRImageSize(irdata.FilePara.IR_Width, irdata.FilePara.IR_Height);
                            irdata.SetLevel_Span((int)this.uSBCamTools.uvcService.UVCImg_para.IR_Header.FPGA_Level, (int)this.uSBCamTools.uvcService.UVCImg_para.IR_Header.FPGA_Span);
                            IRMeterLibrary.IR160struct._IR_Para_Setup par_setp = new IRMeterLibrary.IR160struct._IR_Para_Setup();
                            // Emissivity and humidity arrive in hundredths, e.g. 95 becomes 0.95.
                            // Environment, reflected and offset temperatures arrive as tenths
                            // shifted by 100, e.g. 1250 becomes 25.0.
                            par_setp.Emiss = (float)this.uSBCamTools.uvcService.UVCImg_para.IR_Header.Emiss / 100;
                            par_setp.Humid = (float)this.uSBCamTools.uvcService.UVCImg_para.IR_Header.Humid / 100;
                            par_setp.Dist = this.uSBCamTools.uvcService.UVCImg_para.IR_Header.Dist;
                            par_setp.Env = this.uSBCamTools.uvcService.UVCImg_para.IR_Header.Env / 10f - 100;
                            par_setp.Reflec = this.uSBCamTools.uvcService.UVCImg_para.IR_Header.Ref_Temp / 10f - 100;
                            par_setp.Offset = this.uSBCamTools.uvcService.UVCImg_para.IR_Header.Offset_Temp / 10f - 100;
                            irdata.SetIrParaSetupAll(par_setp);
                            byte[] imageParaBytes = Tools.StructToBytes(this.uSBCamTools.uvcService.UVCImg_para);
                            IRMeterLibrary.IR160struct.Image_Para_t image_para = (IRMeterLibrary.IR160struct.Image_Para_t)Tools.BytesToStruct(imageParaBytes, typeof(IRMeterLibrary.IR160struct.Image_Para_t));
                            // templibtype is set to 1 on the converted copies only; uvcService's
                            // own header is left unchanged.
                            image_para.IR_Header.templibtype = 1;
                            irdata.SetCalculateSetImageParam(image_para);
                            IsDeviceOpen = true;
                            // ColorType starts at 0 until a good frame supplies a header color
                            // below 8.
                            ColorType = 0;

                            byte[] headerBytes = Tools.StructToBytes(this.uSBCamTools.uvcService.UVCImg_para.IR_Header);
                            IRMeterLibrary.IR160struct.IR_Header_t IRHader = (IRMeterLibrary.IR160struct.IR_Header_t)Tools.BytesToStruct(headerBytes, typeof(IRMeterLibrary.IR160struct.IR_Header_t));
                            IRHader.templibtype = 1;
                            irdata.IRHeader = IRHader;
                            irdata.DebugLib = true;
                        }
                        break;
                    }
                }
            }
            else
            {
                log("未找到设备");
            }
            return opened;
        }

        private void log(string msg)
        {
            Console.WriteLine(msg);
        }

        #endregion

        #region 视频播放控制方法
        /// <summary>
        /// 播放视频
        /// </summary>
        public void Play()
        {
            // In camera modes play only clears CameraStop; the device itself is never stopped or
            // started here.
            switch (VideoType)
            {
                case VideoTypeEnum.File:
                    irdata.PlayMode = VideoPlayMode.PLAY;
                    break;
                case VideoTypeEnum.Camera:
                case VideoTypeEnum.CameraMJPG:
                    this.CameraStop = false;
                    break;
            }
        }
        /// <summary>
        /// 暂停播放视频
        /// </summary>
        public void Pause()
        {
            // Pausing a camera only drops incoming frames; the device keeps streaming.
            switch (VideoType)
            {
                case VideoTypeEnum.File:
                    irdata.PlayMode = VideoPlayMode.PAUSE;
                    break;
                case VideoTypeEnum.Camera:
                case VideoTypeEnum.CameraMJPG:
                    this.CameraStop = true;
                    break;
            }

        }
        /// <summary>
        /// 下一帧
        /// </summary>
        public void NextFrame()
        {
            // NextFrame, Stop and PreviousFrame set irdata's mode without checking VideoType.
            irdata.PlayMode = VideoPlayMode.NEXTFRAME;
        }

        /// <summary>
        /// 停止播放视频
        /// </summary>
        public void Stop()
        {
            irdata.PlayMode = VideoPlayMode.STOP;

        }
        /// <summary>
        /// 上一帧
        /// </summary>
        public void PreviousFrame()
        {
            irdata.PlayMode = VideoPlayMode.PREVIOUSFRAME;

        }
        /// <summary>
        /// Both this and VideoFrameSeek pass straight through to irdata.setPlayPosition.
        /// </summary>
        public void setPlayPosition(int videoSeek)
        {
            irdata.setPlayPosition(videoSeek);
        }


        /// <summary>
        /// Reports irdata's mode only, so a camera paused with CameraStop is not reflected here.
        /// </summary>
        public bool isPlay()
        {
            return (irdata.PlayMode == VideoPlayMode.PLAY);
        }
        /// <summary>
        /// 播放速度
        /// </summary>
        /// <returns></returns>
        public float VideoSpeed()
        {
            return irdata.VideoSpeed;
        }
        /// <summary>
        /// 视频帧定位到具体序号
        /// </summary>
        /// <param name="index"></param>
        public void VideoFrameSeek(int index)
        {
            irdata.setPlayPosition(index);
        }
        #endregion

        #region 视频关闭操作
        /// <summary>
        /// The camera handler is detached before CloseInterfaces, so no frame callback runs during
        /// teardown. uSBCamTools keeps its reference afterwards.
        /// </summary>
        public void CloseVideo()
        {
            switch (VideoType)
            {
                case VideoTypeEnum.File:
                    Stop();
                    break;
                case VideoTypeEnum.Camera:
                case VideoTypeEnum.CameraMJPG:
                    if (uSBCamTools != null)
                    {

                        uSBCamTools.IrRawEvent -= uSBCamTools_IrRawEvent;
                        uSBCamTools.CloseInterfaces();
                    }
                    CloseImage();
                    break;
            }
        }
        #endregion


        /// <summary>
        /// Renders the current drawing to JPEG bytes and disposes the bitmap. It then rebuilds
        /// userData and hands the image, the user data and fileType to irdata.SaveVideoBmp.
        /// </summary>
        public void SaveVideoBmp(string path,IRCustomerType fileType)
        {
            Bitmap bitmap = this.GetIRDrawImage();
            MemoryStream Ms = new MemoryStream();
            bitmap.Save(Ms, ImageFormat.Jpeg);
            byte[] jpegs = new byte[Ms.Length];
            // The stream is rewound before reading, because Save leaves the position at its end.
            Ms.Seek(0, SeekOrigin.Begin);
            Ms.Read(jpegs, 0, jpegs.Length);
            Ms.Flush();
            Ms.Close();
            Ms.Dispose();
            bitmap.Dispose();
            SaveUserDataTest("Test", false);
            byte[] userDataBytes = IR_UserData_tools.UserObjToBytes(userData);
            irdata.SaveVideoBmp(path, jpegs, userDataBytes, fileType);
        }

        /// <summary>
        /// Applies only to camera modes; without uSBCamTools the call does nothing.
        /// </summary>
        public void  SetImageMode(UVCService.ImageMode mode){
            if (this.uSBCamTools != null)
            {
                this.uSBCamTools.SetImageMode(mode);
            }
        }
    }

}

/*
 * Loads a thermal-camera image or video file and turns its raw 16-bit sensor (AD) samples into
 * coloured bitmaps and temperatures. OpenImage lets the base class open the file, then walks the
 * type-data table to pick up the IR header, AD block, audio, visible-light picture, user data or
 * video header, and opens a handle in one of two native temperature libraries chosen by
 * IR_head.templibtype. RefreshBitmap picks level and span, and an AdToBmp variant maps each AD
 * value to a palette index, tracks extreme pixels, builds histograms and raises IrBimapUpdata with
 * a copy. Temperature queries convert AD values through getSpotTemp_para using irParaSetup, so
 * they need an open handle (or video mode) and loaded samples first. In video mode a worker thread
 * runs readVideo, sharing playMode, videoSeek, irAdBytes and IR_head with callers, while SaveAs
 * and CloseImage write back and release the file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Timers;
namespace IRMeterLibrary
{
    public class Irimage_data : Base_Irimage_data
    {
        public delegate void IrImageUpdataEventHandler(uint fileHandle, string fileName, Bitmap bmp);
        /// <summary>
        /// Raised at the end of each AdToBmp variant with a separate Bitmap copied from irImage, so
        /// handlers can keep it while the next frame is drawn; the bitmap is null when there are no
        /// AD bytes to draw.
        /// </summary>
        public event IrImageUpdataEventHandler IrBimapUpdata;
        public delegate void IrVideoInfoUpdataEventHandler(string fileName, int time, int count, long index, long length);
        /// <summary>
        /// Raised from the playback thread after each frame with elapsed seconds (frame index
        /// divided by fps), total seconds, the frame index and the frame count, so handlers run on
        /// that worker thread, not the caller's.
        /// </summary>
        public event IrVideoInfoUpdataEventHandler IrVideoProgressUpdata;
        public delegate void IrVideoStopEventHandler(string fileName);
        /// <summary>
        /// Raised once when readVideo finishes for any reason, including when the header's fps is
        /// zero and nothing is played.
        /// </summary>
        public event IrVideoStopEventHandler IrVideoStopEnvnt;
        public delegate void IrVideoStartEventHandler(string fileName, int fps, long videoLen, long len);
        /// <summary>
        /// Raised once playback starts, with fps, whole seconds (frame count divided by fps,
        /// truncated) and the frame count.
        /// </summary>
        public event IrVideoStartEventHandler IrVideoStartEnvnt;
        public delegate void IrVideoThumbnailEventHandler(string fileName, int index, long videoLen, Bitmap bitmap);
        /// <summary>
        /// Raised from the thumbnail thread for each sampled frame; the index argument is the frame
        /// position in the video, not the thumbnail's ordinal.
        /// </summary>
        public event IrVideoThumbnailEventHandler IrVideoThumbnailEnvnt;
        public delegate void IrColorUpdataEventHandler(uint fileHandle, string fileName,int colorIndex,int[,] colorArr);
        /// <summary>
        /// Raised by the ColorType setter only after the palette has been reloaded and the image
        /// redrawn with it.
        /// </summary>
        public event IrColorUpdataEventHandler IrColorUpdata;
        
        public delegate void IrEqualTempUpdataEventHandler(uint fileHandle, string fileName, EqualTempObj eobj);
        /// <summary>
        /// Raised by UpataEqualTemp for each isotherm whose isUpdata flag is set, before the image
        /// is redrawn.
        /// </summary>
        public event IrEqualTempUpdataEventHandler IrEqualTempUpdata;

        public delegate void IrOpenEventHandler(uint fileHandle, string fileName);
        /// <summary>
        /// Raised near the end of OpenImage whenever the base class opened the file, even when the
        /// result is then turned to false because no native handle was obtained.
        /// </summary>
        public event IrOpenEventHandler IrOpenEvent;


        public delegate void IrLevelSpanEventHandler(uint fileHandle, string fileName, float maxTemp, float minTemp);
        /// <summary>
        /// Raised by both SetLevel_Span(float, float) and DefaultLevel_Span; the maximum
        /// temperature is passed before the minimum.
        /// </summary>
        public event IrLevelSpanEventHandler IrLevelSpanEvent;

        /// <summary>
        /// OpenImage sets this to -1 so that the later ColorType assignment from the header always
        /// counts as a change, which reloads colorArray and draws the first image.
        /// </summary>
        private int colortype = 0;

        public IR160struct.IR_Para_t IR_Para;
        public IR160struct.IR_Para_ext_t IR_Para_ext;

        private bool debugLib = false;

        /// <summary>
        /// Native library handle; 0 means none is open, and most native calls are skipped while it
        /// is 0 unless video mode is on and the new library is in use.
        /// </summary>
        private UInt32 fileHandle;
        private byte[] audioFile;
        private string userstr;
        private Bitmap visibleImage;
        private Bitmap irImage;
        private byte[] userByres;
        /// <summary>
        /// Byte offset in the file where AD samples start: the header block pointer plus 1792 for
        /// images, or the video header pointer plus 2048 for frames.
        /// </summary>
        private int irStartIndex;
        private IR160struct.IR_Header_t IR_head;
        private List<UInt16> adList;
        /// <summary>
        /// Multiplier on the sleep between frames, so 2 doubles the wait and 0.5 halves it; the
        /// setter turns 0 into 1.
        /// </summary>
        private float videoSpeed = 1;
        /// <summary>
        /// userLevel and userSpan hold a manual display window in AD units; RefreshBitmap uses them
        /// only when both are non-zero and otherwise falls back to the header's FPGA_Level and
        /// FPGA_Span.
        /// </summary>
        private int userLevel;
        private int userSpan;
        private int maxRange;
        private int minRange;
        /// <summary>
        /// Palette from Colordata.getColorData, read as [index, channel] with index 0 to 255 and
        /// channels 0, 1, 2 as red, green and blue.
        /// </summary>
        private int[,] colorArray;
        private IRMeterLibrary.IRObject.IrRectDataObj tempobj;

        /// <summary>
        /// Cached temperatures; the value -99999 marks them as stale so RectMaxTemp and RectMinTemp
        /// recompute on the next read.
        /// </summary>
        private float rectMaxtemp;
        private float rectMintemp;
        private float rectMidtemp;

        private Point rectMaxtempPoint;
        private Point rectMintempPoint;
        private Point rectMidtempPoint;

        /// <summary>
        /// Highest and lowest AD value of the whole frame, found while drawing; pixels equal to
        /// 0xffff are left out of both.
        /// </summary>
        private Int32 rectMaxAD;
        private Int32 rectMinAD;

        /// <summary>
        /// Temperatures that match the current display window, shown through LevelSpanMaxTemp and
        /// LevelSpanMinTemp.
        /// </summary>
        private float levelSpanMaxTemp;
        private float levelSpanMinTemp;

        /// <summary>
        /// Map from AD value to pixel count taken from the last AdToBmp or AdToBmp3 pass;
        /// AdTempList reads it.
        /// </summary>
        Dictionary<Int32, int> CopyADNDictionary;
        private Dictionary<string, int> adTempList;

        /// <summary>
        /// Rebuilds the temperature histogram on each read and returns the same dictionary
        /// instance, so earlier references see it change. Counts are merged twice: first for AD
        /// values that give the same float temperature, then for floats that format to the same
        /// one-decimal string. For example, 25.03 and 25.04 both become "25.0" and their counts add
        /// up.
        /// </summary>
        public Dictionary<string, int> AdTempList
        {
            get
            {
                // objlock is static, so reads of this property on every instance wait for each
                // other.
                lock (objlock)
                {
                    if (adTempList != null)
                    {
                        adTempList.Clear();
                        if (CopyADNDictionary != null && CopyADNDictionary.Count > 0)
                        {
                            // Counts for different AD values that convert to exactly the same
                            // temperature are summed here before any rounding.
                            Dictionary<float, int> tempDics = new Dictionary<float, int>();
                            foreach (KeyValuePair<Int32, int> item in CopyADNDictionary)//将旧的ad值列表计算安然后添加到 tempDics
                            {
                                float temp = getSpotTemp(item.Key);
                                if (!tempDics.ContainsKey(temp))
                                    tempDics.Add(temp, item.Value);
                                else
                                {
                                    tempDics[temp] += item.Value;
                                }
                            }
                            // Formatting with "F1" can make several distinct floats share one key,
                            // which is why counts are added again instead of replaced.
                            foreach (KeyValuePair<float, int> item in tempDics)
                            {
                                string temp = item.Key.ToString("F1");
                                if (!adTempList.ContainsKey(temp))
                                {
                                    adTempList.Add(temp, item.Value);
                                }
                                else//累加次数
                                {
                                    adTempList[temp] += item.Value;
                                }
                                // maxTempcount is only raised here and never lowered, so it holds
                                // the largest bucket seen across reads.
                                if (adTempList[temp] > maxTempcount)
                                    maxTempcount = adTempList[temp];
                            }
                            // In video mode the AD counts are used once per frame, so a second
                            // read before the next frame returns an empty histogram.
                            if (videoMode)
                                CopyADNDictionary.Clear();
                        }
                    }
                }
                return adTempList;
            }
        }

        private int maxTempcount;

        private IR160struct._IR_Para_Setup irParaSetup;


        private System.Drawing.Imaging.ImageFormat saveImageFormat;

        private int tempSpan;// 有效温度范围和跨度
        private byte[] multimeter;//五位数显万用表信息

        /// <summary>
        /// Shared by every instance; only the AdTempList getter takes it.
        /// </summary>
        private static Object objlock = new object();//锁对象 加强用的

        private LockBitmap lockBitmap;
        /// <summary>
        /// Set while an AdToBmp or AdToBmp3 pass has lockBitmap locked; a render call that finds it
        /// set draws nothing and raises no event.
        /// </summary>
        private volatile bool bmpisLock = false;

        /// <summary>
        /// Raw samples of the current image or video frame, two bytes per pixel in row order;
        /// replaced per frame by readVideo, by AdToBmp(byte[]) and by RefreshBitmapForVideo.
        /// </summary>
        private byte[] irAdBytes;

        private static readonly object locker = new object();

        /// <summary>
        /// Its image_Para_T is updated for each frame and passed to the new native library; saveBmp
        /// also writes it out as the image header of a saved frame.
        /// </summary>
        private IR160struct.IR_Video_Header iVideoHeader;
        private bool videoMode = false;
        /// <summary>
        /// Set by callers and read by the playback thread; 0 means no seek is pending.
        /// </summary>
        private int videoSeek;
        /// <summary>
        /// File offset of the TYPE_DEFINE entry in the type table, so SaveAs can rewrite it in
        /// video mode; 0 means no such entry was found.
        /// </summary>
        private int userTypeIndex;

        private IR160struct.Type_Data_t usetType;


        private List<EqualTempObj> equalList;
        /// <summary>
        /// True once the native setImageMap call accepts an IR_USERDAT block; it changes how
        /// getSpotTemp_para converts AD values to temperatures.
        /// </summary>
        private bool enableIrMapTemp = false;//是否是新图层
        
        public bool isVideoMode
        {
            get
            {
                return videoMode;
            }
        }

        /// <summary>
        /// The collections are created up front so OpenImage, CloseImage and AdTempList can clear
        /// them without null checks; saved images default to JPEG.
        /// </summary>
        public Irimage_data()
        {
            equalList = new List<EqualTempObj>();
            adTempList = new Dictionary<string, int>();
            saveImageFormat = ImageFormat.Jpeg;
        }

        /// <summary>
        /// Setting the header also recomputes the display window temperatures through
        /// getSpotTempdefaul, which only gives non-zero results once a native handle is open or
        /// video mode is on.
        /// </summary>
        public IR160struct.IR_Header_t IRHeader//在设置头信息时候同时设置，温度范围
        {
            get
            {
                return IR_head;
            }
            set
            {
                IR_head = value;
                levelSpanMaxTemp = MaxTempHead();
                levelSpanMinTemp = MinTempHead();
            }
        }

        /// <summary>
        /// Pixel count for each palette index 0 to 255 in the last rendered image;
        /// ColorStatisticsMaxNumber holds its largest value so callers can scale bars to 0 to 1.
        /// </summary>
        int[] colorStatistics = new int[256];//颜色统计表
        int colorStatisticsMaxNumber = -1;//颜色统计表中的最大颜色数量 为了转换到[0:1]

        public Bitmap VisibleImage
        {
            get
            {
                return visibleImage;
            }
        }

        public Bitmap IrImage
        {
            get
            {
                return irImage;
            }
        }

        /// <summary>
        /// Rebuilds the list from irAdBytes row by row, giving width times height entries; pixels
        /// past the end of a short buffer read as 0, and the same list instance is cleared and
        /// reused.
        /// </summary>
        public List<UInt16> AdList
        {
            get
            {
                if (adList == null)
                    adList = new List<UInt16>();
                else
                    adList.Clear();
                for (int y = 0; y < headdata.IR_Height; y++)
                {
                    for (int x = 0; x < headdata.IR_Width; x++)
                    {
                        UInt16 pixel = ADbytesToAD(x, y);
                        adList.Add(pixel);
                    }
                }
                return adList;
            }
        }

        public int MaxTempCount //相同温度数量最大值
        {
            get
            {
                return maxTempcount;
            }
        }

        public byte[] AudioFile
        {
            get
            {
                return audioFile;
            }
        }

        public byte[] UserBytes
        {
            get
            {
                return userByres;
            }
        }

        public uint FileHandle //句柄
        {
            get
            {
                return fileHandle;
            }
        }

        public int MinRange//最小量程
        {
            get
            {
                return minRange;
            }
        }

        public int MaxRange//最大量程
        {
            get
            {
                return maxRange;
            }
        }

        public int UserSpan
        {
            get
            {
                return userSpan;
            }
        }

        public int UserLevel
        {
            get
            {
                return userLevel;
            }
        }

        public string getUserStr
        {
            get
            {
                return userstr;
            }
        }

        /// <summary>
        /// Only opens a handle in the new native library; nothing in the file is parsed and no
        /// state is reset.
        /// </summary>
        public void OpenImage3(string path)
        {
            if (enIrLib)
            {
                fileHandle = FPGAFuntionClass966.FPGA_open(path);
            }
        }

        /// <summary>
        /// Decides the templibtype written into IR_head during OpenImage: true selects the
        /// FPGAFuntionClass library (0), false selects FPGAFuntionClass966 (1), overriding what the
        /// file holds.
        /// </summary>
        public bool OldLibType { set; get; }
        bool enIrLib = true;
        /// <summary>
        /// When false every native call is skipped, so temperatures and AD conversions return 0 and
        /// SaveAs writes nothing.
        /// </summary>
        public bool EnableIrLib
        {
            get { return enIrLib; }
            set { enIrLib = value; }
        }

        /// <summary>
        /// Selects the renderer used by AdToBmp(int, int, int): 1 picks the histogram-equalised
        /// AdToBmp3, any other value picks AdToBmp.
        /// </summary>
        int imagePossMode = 0;
        /// <summary>
        /// Per-file state is reset before base.OpenImage so nothing from the previous file survives
        /// a failed open. On success each type-table entry is read in turn and dispatched by type.
        /// The method returns false when the base open fails, or when the native library is on but
        /// no handle was obtained for a still image.
        /// </summary>
        public bool OpenImage(string path)//打开文件
        {
            videoMode = false;
            if (irImage != null)
                irImage.Dispose();
            irImage = null;
            rectMaxAD = 0;
            rectMinAD = 999999;
            rectMaxtemp = -99999;
            rectMintemp = -99999;
            colorStatisticsMaxNumber = -1;
            userTypeIndex = 0;
            //画图对象初始化：
            equalList.Clear();
            audioFile = null;
            visibleImage = null;
            userstr = "";
            userByres = null;
            // -1 forces the later ColorType assignment to reload the palette and render, even when
            // the new file uses the same palette as the last one.
            colortype = -1;
            // The base class reads the file header into headdata and leaves nowdatanum pointing at
            // the first type-table entry.
            bool trans_suc = base.OpenImage(path);

            // 继续常规操作：
            if (trans_suc)
            {
                enableIrMapTemp = false;
                userLevel = 0;
                userSpan = 0;
                adTempList.Clear();
                IR_head = new IR160struct.IR_Header_t();
                iVideoHeader = new IR160struct.IR_Video_Header();
                // Each entry gives a type, an absolute file offset (pointer) and a length;
                // nowdatanum moves forward by one entry size per step, and entries with zero
                // length are skipped.
                for (int i = 0; i < headdata.TypeNum; i++)
                {
                    IR160struct.Type_Data_t typeData = (IR160struct.Type_Data_t)BytesToStruct(typeof(IR160struct.Type_Data_t), nowdatanum);
                    nowdatanum += Marshal.SizeOf(typeData);
                    showLog("数据类型：" + typeData.type + "地址：" + typeData.pointer + " 长度：" + typeData.length);
                    if (typeData.length == 0)
                        continue;
                    switch ((IR160struct.DataType)typeData.type)
                    {
                        case IR160struct.DataType.IR_DAT_NORMAL:
                        case IR160struct.DataType.IR_DAT_NORMAL_EX:
                            // The header's templibtype is replaced by the OldLibType choice, so
                            // the library used for every later call depends on that property and
                            // not on the file.
                            IR_head = (IR160struct.IR_Header_t)BytesToStruct(typeof(IR160struct.IR_Header_t), typeData.pointer);
                            if (OldLibType)
                                IR_head.templibtype = 0;
                            else
                                IR_head.templibtype = 1;
                            // The native library is given the path and reads the file itself; the
                            // handle it returns is logged when DebugLib is on.
                            if (enIrLib)
                            {
                                if (IR_head.templibtype == 1)
                                {
                                    fileHandle = FPGAFuntionClass966.FPGA_open(path);
                                    showLog("调用新库打开:" + fileHandle.ToString());
                                }
                                else
                                {
                                    fileHandle = FPGAFuntionClass.FPGA_open(path);
                                    showLog("调用旧库打开:" + fileHandle.ToString());
                                }
                            }

                            // irParaSetup must be loaded before MaxTempHead and MinTempHead,
                            // because getSpotTempdefaul reads emissivity, distance and the other
                            // settings from it.
                            IrParaSetupAll();

                            levelSpanMaxTemp = MaxTempHead();
                            levelSpanMinTemp = MinTempHead();
                            // The AD block is width times height times two bytes, for example 160
                            // by 120 gives 38400. It is read only when it ends before the end of
                            // the file; otherwise irAdBytes keeps whatever it held.
                            irStartIndex = typeData.pointer + 1792;
                            Int32 adlen = headdata.IR_Width * headdata.IR_Height * 2;
                            if (irStartIndex + adlen < irFileInfo.FileLength)
                                irAdBytes = irFileInfo.file2byte(irStartIndex, adlen);
                            // Temp_Range 0 gives -20 to 150, 1 gives 0 to 400 or 0 to 800 when the
                            // Flag string contains "H" in either case, 2 gives 0 to 800, and any
                            // other value gives -20 to 150.
                            switch (IR_head.Temp_Range)
                            {
                                case 0:
                                    maxRange = 150;
                                    minRange = -20;
                                    break;
                                case 1:
                                    string flag = byte2str(headdata.Flag);
                                    if (flag.ToUpper().Contains("H"))//高温机
                                    {
                                        maxRange = 800;
                                        minRange = 0;
                                    }
                                    else
                                    {
                                        maxRange = 400;
                                        minRange = 0;
                                    }
                                    break;
                                case 2:
                                    maxRange = 800;
                                    minRange = 0;
                                    break;
                                default:
                                    maxRange = 150;
                                    minRange = -20;
                                    break;
                            }
                            // Both parameter layouts start 256 bytes into the header block; only
                            // the one that matches File_version is refreshed, and the other keeps
                            // its earlier value.
                            if (headdata.File_version >= 100)
                            {
                                IR_Para_ext = (IR160struct.IR_Para_ext_t)BytesToStruct(typeof(IR160struct.IR_Para_ext_t), 256 + typeData.pointer);

                            }
                            else
                            {
                                IR_Para = (IR160struct.IR_Para_t)BytesToStruct(typeof(IR160struct.IR_Para_t), 256 + typeData.pointer);
                            }
                            break;
                        case IR160struct.DataType.IR_DAT_VOICE:
                        case IR160struct.DataType.IR_DAT_VOICE_EX:
                            audioFile = SoundFile(typeData.pointer, typeData.length);
                            break;
                        case IR160struct.DataType.IR_DAT_INFO:
                        case IR160struct.DataType.IR_DAT_INFO_EX:
                            // ASCII decoding turns bytes above 0x7F into '?', and those are then
                            // removed from the string together with any '?' stored in the file.
                            userstr = System.Text.Encoding.ASCII.GetString(irFileInfo.file2byte(typeData.pointer, typeData.length));
                            userstr = userstr.Replace("?", "");
                            break;
                        case IR160struct.DataType.VL_DAT_NORMAL:
                        case IR160struct.DataType.VL_DAT_NORMAL_EX:
                            if (typeData.length > 0)
                            {
                                // A decode failure is swallowed and visibleImage stays null, so
                                // the rest of the file still loads.
                                try
                                {
                                    visibleImage = DealVisibleLightImage(typeData.pointer, typeData.length);
                                }
                                catch (Exception)
                                {
                                }
                            }
                            break;
                        case IR160struct.DataType.TYPE_DEFINE:
                        case IR160struct.DataType.TYPE_DEFINE_EX:
                            // Offset of this entry in the file, counting the header size plus i
                            // entries before it; for example the fourth entry (i = 3) sits three
                            // entry sizes after the header.
                            userTypeIndex = Marshal.SizeOf(headdata.GetType()) + i * Marshal.SizeOf(typeData.GetType());
                            usetType = typeData;
                            userByres = CustomData(typeData.pointer, typeData.length);
                            break;
                        case IR160struct.DataType.IR_DUMM_INFO:
                        case IR160struct.DataType.IR_DUMM_INFO_EX:
                            multimeter = CustomData(typeData.pointer, typeData.length);
                            break;
                        case IR160struct.DataType.IR_IMAGE:
                        case IR160struct.DataType.IR_IMAGE_EX:
                            // The decoded bitmap is not stored.
                            DealVisibleLightImage(typeData.pointer, typeData.length);
                            break;
                        case IR160struct.DataType.IR_HEAD:
                        case IR160struct.DataType.IR_HEAD_EX:
                            // Raw YUV bytes are decoded at the visible image size from headdata.
                            byte[] idbytes = CustomData(typeData.pointer, typeData.length);
                            if (typeData.length > 0)
                            {
                                visibleImage = rawByteArray2RGBABitmap2(idbytes, headdata.Image_Width, headdata.Image_Height);
                            }
                            break;
                        case IR160struct.DataType.IR_USERDAT:
                        case IR160struct.DataType.IR_USERDAT_EX:
                            byte[] bytes = CustomData(typeData.pointer, typeData.length);
                            // The map is always handed to the FPGAFuntionClass library with the
                            // fileHandle opened by an earlier header entry, so the result depends
                            // on table order.
                            enableIrMapTemp = FPGAFuntionClass.setImageMap(fileHandle, bytes, bytes.Length);
                            break;
                        case IR160struct.DataType.VIDEO_HEAD:
                        case IR160struct.DataType.VIDEO_HEAD_EX:
                            // Video files carry their image header inside the video header;
                            // initVideoInfo then turns on video mode and the new library before
                            // the parameters are pushed.
                            iVideoHeader = (IR160struct.IR_Video_Header)BytesToStruct(typeof(IR160struct.IR_Video_Header), typeData.pointer);
                            IR_head = iVideoHeader.image_Para_T.IR_Header;
                            initVideoInfo();//初始化视频信息
                            IR160struct._IR_Para_Setup irPare = new IR160struct._IR_Para_Setup();
                            // Stored values are scaled: Emiss 95 becomes 0.95, Offset_Temp 1005
                            // becomes 0.5 and Humid 60 becomes 0.6, while Env is divided by 10 and
                            // has 100 taken off.
                            irPare.Emiss = (float)iVideoHeader.image_Para_T.IR_Header.Emiss / 100;
                            irPare.Offset = ((float)iVideoHeader.image_Para_T.IR_Header.Offset_Temp) / 10 - 100;
                            irPare.Humid = (float)iVideoHeader.image_Para_T.IR_Header.Humid / 100;
                            irPare.Dist = iVideoHeader.image_Para_T.IR_Header.Dist;
                            irPare.Env = iVideoHeader.image_Para_T.IR_Header.Env / 10 - 100;
                            SetIrParaSetupAll(irPare);
                            // Frames start 2048 bytes after the video header block; readVideo and
                            // siphonVideoThumbnail both count from here.
                            irStartIndex = typeData.pointer + 2048;
                            break;
                        case IR160struct.DataType.IR_MAP_T:
                        case IR160struct.DataType.IR_MAP_T_EX:
                            // The block is read as length/4 four-byte floats in the platform's
                            // byte order; any trailing bytes short of a multiple of four are not
                            // read.
                            byte[] irmapdata = CustomData(typeData.pointer, typeData.length);
                            float[] irmaptemps = new float[typeData.length/4];
                            for(int i2=0; i2 < irmaptemps.Length; i2++)
                            {  
                                irmaptemps[i2] = BitConverter.ToSingle(irmapdata, i2 * 4);
                            }
                            break;
                    }

                }

                // A still image with the native library on fails without a handle; video mode is
                // exempt because the new library is used there without a file handle.
                if (fileHandle == 0 && enIrLib && !videoMode)
                    trans_suc = false;
                else
                {
                    // Assigning the header's palette triggers the first render through the
                    // ColorType setter, since colortype was set to -1 above.
                    ColorType = IR_head.Color;
                    switch (irFileInfo.FileType)
                    {
                        case IrFileType.Image:
                            break;
                        case IrFileType.Video:
                            videoMode = true;
                            startPlayVideo();
                            break;
                    }
                }

                // IrOpenEvent is raised only on the success path of the base open, whatever
                // trans_suc ends up as.
                if (IrOpenEvent != null)
                {
                    IrOpenEvent(fileHandle, filename);
                }
            }
            else if (irFileInfo != null)
                irFileInfo.CloseFile();
            return trans_suc;
        }

        public float VideoSpeed
        {
            set
            {
                videoSpeed = value;
                if (videoSpeed == 0)
                    videoSpeed = 1;
            }
            get
            {
                return videoSpeed;
            }
        }

        /// <summary>
        /// Switching a paused player to NextFrame lets the pause wait end so the sought frame is
        /// shown. For example, paused at frame 10 and seeking 50: position becomes 50, then 49,
        /// then 50 after the increment, frame 50 is drawn, and playback pauses again.
        /// </summary>
        public void setPlayPosition(int videoSeek)
        {
            this.videoSeek = videoSeek == 0 ? -1 : videoSeek;//0 means no seek: frame 0 is asked for as -1 (clamped to 0)
            if (playMode == VideoPlayMode.Pause)
                playMode = VideoPlayMode.NextFrame;
        }

        VideoPlayMode playMode = VideoPlayMode.None;
        /// <summary>
        /// While stopped or never started, any assignment starts a new playback thread instead of
        /// being stored; otherwise the value is stored and the running loop acts on it.
        /// </summary>
        public VideoPlayMode PlayMode
        {
            get
            {
                return playMode;
            }
            set
            {
                if (playMode == VideoPlayMode.None || playMode == VideoPlayMode.Stop)
                {
                    startPlayVideo();
                }
                else
                    playMode = value;
            }
        }

        /// <summary>
        /// Runs on its own thread. Each frame is adLen AD bytes followed by an IR_Header_t and a
        /// Temp_Tab_t, so frame n starts at irStartIndex + n × (adLen + frameHeaderLen). The loop
        /// ends on Stop, after the last frame, when the file is closed or no longer a video, or
        /// when a read returns null.
        /// </summary>
        private void readVideo()
        {
            long position = 0;//当前帧
            int fps = iVideoHeader.Fps;
            int startIndex = irStartIndex;
            // Both per-frame structures are counted, so the stride skips them even though the loop
            // reads only the header and the table after the samples.
            int frameHeaderLen = Marshal.SizeOf(typeof(IR160struct.Temp_Tab_t)) + Marshal.SizeOf(typeof(IR160struct.IR_Header_t));//每帧头信息长度
            int adLen = headdata.IR_Height * headdata.IR_Width * 2;
            if (fps > 0)
            {
                // Nothing is played when fps is 0, which also avoids dividing by it; the method
                // goes straight to the stop event.
                int totalTime = (int)(iVideoHeader.VideoLength / fps);
                // Whole milliseconds per frame: 25 fps gives 40, 30 fps gives 33.
                int frameTime = (int)(1f / fps * 1000f);//每帧时间
                // Thumbnails are read on a second thread that reads the same file while playback
                // runs.
                Thread thread = new Thread(() => siphonVideoThumbnail(iVideoHeader.VideoLength, adLen, frameHeaderLen));
                thread.Start();
                Console.WriteLine(DateTime.Now.ToString("HH: mm:ss.fff") + "开始播放：" + totalTime);
                // Set before the start event so a PlayMode assignment made in a handler is stored
                // rather than starting another thread.
                playMode = VideoPlayMode.Player;//设置为正在播放
                if (IrVideoStartEnvnt != null)
                    IrVideoStartEnvnt(irFileInfo.FileName, fps, totalTime, iVideoHeader.VideoLength);
                while (playMode != VideoPlayMode.Stop && position < iVideoHeader.VideoLength && !irFileInfo.isClose && irFileInfo.FileType == IrFileType.Video)
                {
                    long time = DateTime.Now.Ticks;
                    // NextFrame draws one frame and then pauses.
                    if (playMode == VideoPlayMode.NextFrame)//下一帧
                    {
                        playMode = VideoPlayMode.Pause;
                    }
                    else if (playMode == VideoPlayMode.UpFrame)//上一帧
                    {
                        // Going back two makes up for the increment after the last frame; if frame
                        // 10 was shown, position is 11, and this brings it to 9, the frame before.
                        playMode = VideoPlayMode.Pause;
                        position -= 2;
                    }
                    // Stepping back from frame 0 would give -1, so the position is held at 0.
                    if (position < 0)
                        position = 0;

                    // A long offset, so large videos do not overflow while the frame number is
                    // multiplied by the stride.
                    long index = startIndex + position * (adLen + frameHeaderLen);
                    byte[] ads = irFileInfo.file2byte(index, adLen);
                    if (ads != null)
                    {
                        // The frame header sits straight after the samples, and the temperature
                        // table after the header.
                        object headObj = BytesToStruct(typeof(IR160struct.IR_Header_t), index + ads.Length);
                        IR160struct.IR_Header_t frameHead = (IR160struct.IR_Header_t)headObj;
                        IR160struct.Temp_Tab_t tempTab = (IR160struct.Temp_Tab_t)BytesToStruct(typeof(IR160struct.Temp_Tab_t), index + ads.Length + Marshal.SizeOf(headObj.GetType()));
                        irAdBytes = ads;
                        // The file may be closed from another thread during the read; then the
                        // frame is not drawn and the loop ends on its next check.
                        if (!irFileInfo.isClose)//如果文件已关闭了就取消
                        {
                            IR_head = frameHead;
                            iVideoHeader.image_Para_T.IR_Header = frameHead;
                            iVideoHeader.image_Para_T.Temp_Tab = tempTab;
                            // The frame's header and table go to the new library before
                            // RefreshBitmap so temperatures computed while drawing match this
                            // frame.
                            SetCalculateSetImageParam(iVideoHeader.image_Para_T);
                            RefreshBitmap();//更新图像
                            // Ticks count 100-nanosecond units, so dividing by 10000 gives the
                            // render time in ms; with 40 ms per frame and a 15 ms render the wait
                            // is 25 ms times videoSpeed.
                            time = (long)((DateTime.Now.Ticks - time) / 10000.0);
                            int sleeptime = frameTime - (int)time;
                            int sec = (int)(position / fps);
                            if (IrVideoProgressUpdata != null)
                            {
                                IrVideoProgressUpdata(filename, sec, totalTime, position, iVideoHeader.VideoLength);
                            }
                            // When drawing took longer than a frame, the next frame follows with
                            // no wait.
                            if (sleeptime > 0)
                                AccurateTimer.Sleep((int)(sleeptime * videoSpeed));
                            // Pause polls every 10 ms; a seek made while paused takes effect as
                            // soon as the pause ends.
                            while (playMode == VideoPlayMode.Pause)//暂停
                            {
                                AccurateTimer.Sleep(10);
                            }
                            // The target is clamped to 0 to VideoLength − 1 and consumed, so it
                            // applies once.
                            if (videoSeek != 0)
                            {
                                position = videoSeek;
                                if (position <= 0)
                                    position = 0;
                                else if (position >= iVideoHeader.VideoLength)
                                    position = iVideoHeader.VideoLength - 1;
                                videoSeek = 0;
                                position--;//position++ below moves onto the frame sought
                            }
                        }
                        position++;
                    }
                    else
                    {
                        // A failed read ends playback, for example past the end of a truncated
                        // file.
                        break;
                    }
                }
            }
            // Stop is set on every exit so the next PlayMode assignment starts a fresh thread.
            playMode = VideoPlayMode.Stop;
            if (IrVideoStopEnvnt != null)
                IrVideoStopEnvnt(irFileInfo.FileName);
            Console.WriteLine(DateTime.Now.ToString("HH: mm:ss.fff") + "播放结束：" + position);
        }

        private int videoHumbnailLen = 12;//视频图像的长度
        /// <summary>
        /// Takes up to videoHumbnailLen frames spread evenly: 300 frames give an interval of 25 and
        /// positions 0, 25, …, 275. Shorter videos give one thumbnail per frame, and 0 frames give
        /// none. Each frame is drawn by ad2bitmap with its own palette, level and span, apart from
        /// irImage.
        /// </summary>
        private void siphonVideoThumbnail(uint videoLen, int adLen, int frameHeaderLen)
        {
            int startIndex = irStartIndex;
            int count = videoHumbnailLen;
            // Integer division: 11 frames give 0 here, which the next check turns into an interval
            // of 1 and a count of 11.
            int interval = (int)(videoLen / count);
            if (interval < 1)
            {
                interval = 1;
                count = (int)videoLen;
            }

            for (int i = 0; i < count; i++)
            {
                int position = i * interval;
                // Uses the same frame stride as readVideo, cast to long before multiplying.
                long index = startIndex + (long)position * (adLen + frameHeaderLen);
                byte[] ads = irFileInfo.file2byte(index, adLen);
                if (ads != null)
                {
                    IR160struct.IR_Header_t frameHead = (IR160struct.IR_Header_t)BytesToStruct(typeof(IR160struct.IR_Header_t), index + ads.Length);
                    Bitmap bitmap = ad2bitmap(ads, frameHead.Color, frameHead.FPGA_Level, frameHead.FPGA_Span);
                    if (IrVideoThumbnailEnvnt != null)
                    {
                        IrVideoThumbnailEnvnt(irFileInfo.FileName, position, videoLen, bitmap);
                    }
                }
            }
        }

 
        /// <summary>
        /// Pixel (x, y) is at byte (y × IR_Width + x) × 2; for width 160, (3, 2) is at 646. A
        /// missing buffer or an index past its end gives 0.
        /// </summary>
        private ushort ADbytesToAD(byte[] adBytes, int x, int y)
        {
            UInt16 ad = 0;
            if (adBytes != null)
            {
                int index = (y * headdata.IR_Width + x) * 2;
                if (index + 1 < adBytes.Length)
                    ad = getShort(adBytes, index);
            }
            return ad;
        }

        /// <summary>
        /// Reads the current image or frame held in irAdBytes.
        /// </summary>
        private ushort ADbytesToAD(int x, int y)
        {
            return ADbytesToAD(irAdBytes, x, y);
        }

        /// <summary>
        /// Each call starts a new foreground thread, which keeps the process running until
        /// readVideo ends.
        /// </summary>
        private void startPlayVideo()
        {
            Thread thread = new Thread(readVideo);
            thread.Start();
        }

        public byte[] getMultimeterData()
        {
            return multimeter;
        }

        /// <summary>
        /// The data holds a full-resolution luma plane of width × height bytes followed by
        /// interleaved chroma pairs at half resolution, so it needs width × height × 3 / 2 bytes.
        /// Each 2×2 block shares one pair, with the first byte used as U and the second as V.
        /// Errors are written to the console and the bitmap built so far, or null, is returned.
        /// </summary>
        private Bitmap rawByteArray2RGBABitmap2(byte[] data, int width, int height)//老版本 的h264可见光解析
        {
            Bitmap bitmap = null;
            try
            {
                int frameSize = width * height;
                bitmap = new Bitmap(width, height);
                for (int j = 0; j < height; j++)
                {
                    for (int i = 0; i < width; i++)
                    {
                        // For a 4×2 image, pixel (3, 1) takes luma from byte 7 and its chroma pair
                        // from bytes 8 + 0 × 4 + 2 = 10 and 11.
                        int nv21_val = 255 & data[j * width + i];
                        int U = 255 & data[frameSize + (j >> 1) * width + (i & ~1)];
                        int V = 255 & data[frameSize + (j >> 1) * width + (i & ~1) + 1];
                        // Luma below 16 is raised to 16 so the 1.164 term never goes negative;
                        // these are the BT.601 limited-range coefficients.
                        nv21_val = nv21_val < 16 ? 16 : nv21_val;
                        int R = (int)Math.Round(1.164f * (nv21_val - 16) + 1.596f * (V - 128));
                        int G = (int)Math.Round(1.164f * (nv21_val - 16) - 0.813f * (V - 128) - 0.391f * (U - 128));
                        int B = (int)Math.Round(1.164f * (nv21_val - 16) + 2.018f * (U - 128));
                        R = R < 0 ? 0 : (R > 255 ? 255 : R);
                        G = G < 0 ? 0 : (G > 255 ? 255 : G);
                        B = B < 0 ? 0 : (B > 255 ? 255 : B);
                        // SetPixel is called once per pixel, so large images decode slowly.
                        bitmap.SetPixel(i, j, System.Drawing.Color.FromArgb(0xff, R, G, B));
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("可见光转换错误：" + ex.Message);
            }
            return bitmap;
        }

        /// <summary>
        /// Reads the current settings from whichever native library the header selects; when no
        /// call can be made, the last stored irParaSetup is returned unchanged.
        /// </summary>
        public IR160struct._IR_Para_Setup IrParaSetupAll()
        {
            if (enIrLib)
            {
                switch (IR_head.templibtype)
                {
                    case 1:
                        // The new library is called in video mode even when fileHandle is 0.
                        if (fileHandle != 0 || videoMode)
                            irParaSetup = FPGAFuntionClass966.getIRParaSetup(fileHandle);
                        break;
                    default:
                        if (fileHandle != 0)
                            irParaSetup = FPGAFuntionClass.getIRParaSetup(fileHandle);
                        break;
                }
                showLog("获取全局参数：" + irParaSetup.Dist + "," + irParaSetup.Emiss + "," + irParaSetup.Env + "," + irParaSetup.Humid + "," + irParaSetup.Offset + "," + irParaSetup.Reflec + "," + irParaSetup.reversed_1 + "," + irParaSetup.reversed_2);
            }

            return irParaSetup;
        }

        /// <summary>
        /// Always goes to the new library, whatever templibtype is; the parameters are also kept in
        /// iVideoHeader so saveBmp writes them.
        /// </summary>
        public void SetCalculateSetImageParam(IR160struct.Image_Para_t tSet)
        {
            if (enIrLib)
            {
                iVideoHeader.image_Para_T = tSet;
                FPGAFuntionClass966.CalculateSetImageParam(tSet);
            }
            else
            {
                showLog("无法设置，未启用底层算温库");
            }
        }
        /// <summary>
        /// The settings are stored here even when the native library is off, so later getSpotTemp
        /// calls use them.
        /// </summary>
        public void SetIrParaSetupAll(IR160struct._IR_Para_Setup irParaSetup)//设置完后图片 会进行刷新
        {
            this.irParaSetup = irParaSetup;
            // Marks the cached extreme temperatures as stale so the next RectMaxTemp and
            // RectMinTemp reads use the new settings.
            rectMaxtemp = -99999;
            rectMintemp = -99999;
            if (enIrLib)
            {
                switch (IR_head.templibtype)
                {
                    case 1:
                        if (fileHandle != 0 || videoMode)
                            FPGAFuntionClass966.setIRParaSetup(fileHandle, irParaSetup);
                        break;
                    default:
                        if (fileHandle != 0)
                            FPGAFuntionClass.setIRParaSetup(fileHandle, irParaSetup);
                        break;
                }
            }
            showLog("设置全局参数：" + irParaSetup.Dist + "," + irParaSetup.Emiss + "," + irParaSetup.Env + "," + irParaSetup.Humid + "," + irParaSetup.Offset + "," + irParaSetup.Reflec + "," + irParaSetup.reversed_1 + "," + irParaSetup.reversed_2);
        }



        /// <summary>
        /// A null object is ignored; Index is the object's position in the list, which
        /// GetEqualTempObj later uses.
        /// </summary>
        public void AddEqualTemp(EqualTempObj obj)
        {
            if (obj != null)
            {
                obj.Index = equalList.Count;
                equalList.Add(obj);
                UpataEqualTemp();
            }
        }
        /// <summary>
        /// An index with no matching object does nothing, with no event and no redraw.
        /// </summary>
        public void UpataEqualTemp(int index, bool enable, float temp1, float temp2, Color color, EqualTempObj.EqualMode mode)
        {
            EqualTempObj etoj = GetEqualTempObj(index);
            if (etoj != null)
            {
                etoj.Enable = enable;
                etoj.Color = color;
                etoj.Mode = mode;
                etoj.Temp1 = temp1;
                etoj.Temp2 = temp2;
                UpataEqualTemp();
            }
        }

        /// <summary>
        /// RefreshBitmap converts each isotherm's temperatures to AD values again before drawing,
        /// so changes to Temp1 or Temp2 show up.
        /// </summary>
        public void UpataEqualTemp()
        {

            foreach (EqualTempObj item in equalList)
            {
                if (IrEqualTempUpdata != null && item.isUpdata)
                    IrEqualTempUpdata(fileHandle, filename, item);
            }
            RefreshBitmap();

        }

        /// <summary>
        /// Indexes at or past the count give null; a negative index passes the check and the list
        /// indexer throws.
        /// </summary>
        public EqualTempObj GetEqualTempObj(int index)
        {
            EqualTempObj etobj = null;
            if (equalList.Count > index)
                etobj = equalList[index];
            return etobj;
        }

        public int EqualTempObjCount
        {
            get
            {
                return equalList.Count;
            }
        }
        /// <summary>
        /// The getter writes to the console on every read.
        /// </summary>
        public int ColorType//设置彩条
        {
            get
            {
                Console.WriteLine("彩条设置：" + colortype);
                return colortype;
            }
            set
            {
                // Setting the same palette again only redraws when no palette is loaded yet;
                // otherwise it just logs.
                if (colortype != value||colorArray==null)
                {
                    colortype = value;
                    colorArray = Colordata.getColorData(colortype);
                    RefreshBitmap();
                    if (IrColorUpdata != null)
                        IrColorUpdata(fileHandle, filename, value, colorArray);
                }
                else
                {
                    showLog("设置彩条颜色无法更新图像");
                }
            }
        }

        /// <summary>
        /// Two zeros reset the window to the header's. Otherwise both temperatures become AD values
        /// through the native library: if 20 and 40 degrees give 7000 and 8000, level is 7000 and
        /// span 1000. Without a native library both become 0, so RefreshBitmap falls back to the
        /// header window.
        /// </summary>
        public void SetLevel_Span(float minTemp, float maxTemp)
        {
            if (minTemp == 0 && maxTemp == 0)
            {
                DefaultLevel_Span();
            }
            else
            {
                levelSpanMaxTemp = maxTemp;
                levelSpanMinTemp = minTemp;
                // The arguments are ordered minimum then maximum, the reverse of the event's.
                int maxAD = TempToAD(maxTemp);//最大值 对应ad
                int minAD = TempToAD(minTemp);//最小值 对应ad
                int span = maxAD - minAD;
                int level = minAD;
                SetLevel_Span(level, span);
                if (IrLevelSpanEvent != null)
                    IrLevelSpanEvent(fileHandle, filename, maxTemp, minTemp);
            }
        }

        /// <summary>
        /// Values are in AD units; RefreshBitmap uses them only when both are non-zero.
        /// </summary>
        public void SetLevel_Span(int level, int span)//在图像上限 图像下限 调整的时候调用 修改红外索设置 调用完成后会自动刷新 RefreshBitmap();
        {
            userLevel = level;
            userSpan = span;
            RefreshBitmap();
        }

        /// <summary>
        /// Zeroing the user window makes RefreshBitmap use the header's FPGA_Level and FPGA_Span
        /// again.
        /// </summary>
        public void DefaultLevel_Span()//这个功能之后 更新图像会用 红外索设置中修改的值。
        {
            levelSpanMaxTemp = MaxTempHead();
            levelSpanMinTemp = MinTempHead();
            SetLevel_Span(0, 0);
            if (IrLevelSpanEvent != null)
                IrLevelSpanEvent(fileHandle, filename, levelSpanMaxTemp, levelSpanMinTemp);
        }

        public float LevelSpanMaxTemp//LevelSpanMaxTemp的温度 之一旦改变此值跟着改变
        {
            get
            {
                return levelSpanMaxTemp;
            }
        }

        public float LevelSpanMinTemp//LevelSpanMaxTemp的温度 之一旦改变此值跟着改变
        {
            get
            {
                return levelSpanMinTemp;
            }
        }

        /// <summary>
        /// In video mode the value is recomputed on every read because rectMaxAD changes per frame;
        /// otherwise it is cached until marked stale.
        /// </summary>
        public float RectMaxTemp
        {
            get
            {
                if (rectMaxtemp == -99999 || videoMode)
                    rectMaxtemp = getSpotTemp(rectMaxAD);
                return rectMaxtemp;
            }
        }

        /// <summary>
        /// Uses getSpotTempdefaul, which skips the body-temperature conversion even when the image
        /// map is on.
        /// </summary>
        public float RectMaxTempSrc
        {
            get
            {
                return getSpotTempdefaul(rectMaxAD);
            }
        }

        public float RectMinTemp
        {
            get
            {
                if (rectMintemp == -99999 || videoMode)
                    rectMintemp = getSpotTemp(rectMinAD);
                return rectMintemp;
            }
        }

        public float RectMinTempSrc
        {
            get
            {
                return getSpotTempdefaul(rectMinAD);
            }
        }

        /// <summary>
        /// Reads the centre pixel each time; a 160 by 120 image gives (80, 60).
        /// </summary>
        public float RectMidTemp
        {
            get
            {
                rectMidtempPoint = new Point(headdata.IR_Width / 2, headdata.IR_Height / 2);
                rectMidtemp = getPointTemp(rectMidtempPoint);
                return rectMidtemp;
            }
        }

        public Point RectMaxTempPoint
        {
            get
            {
                return rectMaxtempPoint;
            }
        }

        public Point RectMinTempPoint
        {
            get
            {
                return rectMintempPoint;
            }
        }

        public Point RectMidTempPoint
        {
            get
            {
                return rectMidtempPoint;
            }
        }


        /// <summary>
        /// Draws only in video mode or when a file path is set. Returns the render time in ms from
        /// AdToBmp, or 0 when nothing was drawn.
        /// </summary>
        public int RefreshBitmap()//根据当前 redlevel redspan 更新红外图像
        {
            int value = 0;
            if (videoMode||(irFileInfo != null && !string.IsNullOrEmpty(irFileInfo.FilePath)))
            {
                int level, span;
                // Both values must be non-zero; a user level with a zero span still uses the
                // header window.
                if (userLevel != 0 && userSpan != 0)
                {
                    level = userLevel;
                    span = userSpan;
                }
                else
                {
                    level = IR_head.FPGA_Level;
                    span = IR_head.FPGA_Span;
                }
                value = AdToBmp(colortype, level, span);
            }
            return value;
        }

        /// <summary>
        /// These dimensions drive all AD indexing and bitmap sizes, so they must match the sample
        /// buffer that is later drawn.
        /// </summary>
        public void setIrBaseParms(short irW, short irH)
        {
            headdata.IR_Width = irW;
            headdata.IR_Height = irH;
        }

        /// <summary>
        /// Turns on video mode and the new library, which lets native temperature calls run without
        /// a file handle.
        /// </summary>
        public void initVideoInfo()
        {
            IR_head.templibtype = 1; //默认为新库
            IR_head.thermal_type = 1; //视频默认为640
            videoMode = true;
        }

        /// <summary>
        /// Draws AD samples supplied by the caller using the new library's temperature conversion.
        /// </summary>
        public void RefreshBitmapForVideo(byte[] ads)
        {
            IR_head.templibtype = 1;
            irAdBytes = ads;
            RefreshBitmap();
        }

        /// <summary>
        /// Maps a temperature to a palette index with the same window choice as TempToAD, but with
        /// both values zero as the test for falling back to the header. Example: level 7000, span
        /// 1000 and a temperature at AD 7500 give 500 × 255 / 1000 = 127.5, cast to 127; results
        /// are clamped to 0 to 255.
        /// </summary>
        public int TempToColorIndex(float temp)//温度转彩条 下标
        {
            int level = UserLevel;
            int span = UserSpan;
            if (level == 0 && span == 0)
            {
                level = IR_head.FPGA_Level;
                span = IR_head.FPGA_Span;
            }
            int color = (int)((TempToAD(temp) - level) * 255.0 / span);
            if (color >= ColorStatistics.Length)
                color = ColorStatistics.Length - 1;
            else if (color < 0)
                color = 0;
            return color;
        }

        public System.Drawing.Imaging.ImageFormat SaveImageFormat
        {
            get
            {
                return saveImageFormat;
            }
            set
            {
                saveImageFormat = value;
            }
        }

        /// <summary>
        /// Replaces the current samples and draws with userLevel and userSpan as they are, without
        /// the header fallback RefreshBitmap applies.
        /// </summary>
        public int AdToBmp(byte[] irdata)
        {
            irAdBytes = irdata;
            return AdToBmp(colortype, userLevel, userSpan);
        }

        /// <summary>
        /// 将ad流转换为图像
        /// </summary>
        /// <param name="colortype">色柱类型</param>
        /// <param name="level">图像下限</param>
        /// <param name="span">图像跨度</param>
        private int AdToBmp(int colortype, int level, int span)
        {
            // Returns whatever the chosen renderer returns, the elapsed time in ms.
            int time = 0;
            switch (imagePossMode)
            {
                case 1:
                    time = AdToBmp3(irAdBytes, colortype, level, span);
                    break;
                default:
                    time = AdToBmp(irAdBytes, colortype, level, span);
                    break;
            }
            return time;
        }

        /// <summary>
        /// 将ad流换图像
        /// </summary>
        /// <param name="imagebytes">ad数据</param>
        /// <param name="colortype">彩条</param>
        /// <param name="level">下限</param>
        /// <param name="span">跨度</param>
        /// <returns>更行图像所花费的时间</returns>
        private int AdToBmp2(byte[] imagebytes, int colortype, int level, int span)
        {
            // Draws into an 8-bit indexed bitmap: pixels become palette indexes, and isotherms
            // recolour palette entries rather than single pixels, so they match on palette index
            // instead of raw AD. A new bitmap is made each call and a clone is passed to handlers.
            long time = System.DateTime.Now.Ticks;
            Dictionary<Int32, int> newDictinary = new Dictionary<Int32, int>();
            if (imagebytes != null)
            {
                if (equalList != null && equalList.Count > 0)
                {
                    foreach (EqualTempObj item in equalList)
                    {
                        item.Temp1AD = TempToAD(item.Temp1);
                        item.Temp2AD = TempToAD(item.Temp2);
                    }
                }
                if (headdata.IR_Width > 0 && headdata.IR_Height > 0)
                {
                    UInt16 ad = 0;//当前ad值

                    int x = 0;
                    int y = 0;

                    // With no window given, the window spans the smallest non-zero and the largest
                    // AD value: samples 0, 7000 and 7600 give level 7000 and span 600.
                    if (level == 0 && span == 0)//当无法获取图像需对数据处理时，下限和跨度为0
                    {
                        int min = 65535;
                        int max = 0;
                        int index = 0;
                        for (int yh = 0; yh < headdata.IR_Height; yh++)
                        {
                            for (int xh = 0; xh < headdata.IR_Width; xh++)
                            {
                                int pixelAD = getShort(imagebytes, index);
                                min = min > pixelAD && pixelAD != 0 ? pixelAD : min;
                                max = max > pixelAD ? max : pixelAD;
                                index = index + 2;
                            }
                        }
                        level = min;
                        span = max - min;
                    }


                    // The bitmap is rebuilt on every call, unlike AdToBmp, which reuses irImage.
                    irImage = new Bitmap((int)headdata.IR_Width, (int)headdata.IR_Height, PixelFormat.Format8bppIndexed);
                    int imageindex = 0;
                    bool getsum = true;
                    colorStatisticsMaxNumber = 0;//颜色统计表中的最大颜色数量 为了转换到[0:1]
                    Array.Clear(colorStatistics, 0, colorStatistics.Length);
                    bool isupatanewad = false;

                    // The dictionary was just created, so this is always true here and every pixel
                    // is counted.
                    if (newDictinary.Count == 0)//存储ad值统计
                        isupatanewad = true;
                    ColorPalette cp = irImage.Palette;
                    // Each row gets this many extra copies of its last index; a width of 162 gives
                    // 2 extra bytes per row.
                    int supplementaryWidth = 4 - headdata.IR_Width % 4;//补充的列数
                    byte[] bytes = new byte[(headdata.IR_Width + supplementaryWidth) * headdata.IR_Height];
                    for (y = 0; y < headdata.IR_Height; y++)
                    {
                        for (x = 0; x < headdata.IR_Width; x++)
                        {
                            ad = ADbytesToAD(imagebytes, x, y);
                            if (ad != 0xffff)
                            {
                                if (ad > rectMaxAD)
                                {
                                    rectMaxAD = ad;
                                    rectMaxtempPoint.X = x;
                                    rectMaxtempPoint.Y = y;
                                }

                                if (ad < rectMinAD)
                                {
                                    rectMinAD = ad;
                                    rectMintempPoint.X = x;
                                    rectMintempPoint.Y = y;
                                }
                            }
                            if (isupatanewad)
                                if (!newDictinary.ContainsKey(ad))
                                    newDictinary.Add(ad, 1);
                                else
                                    newDictinary[ad] += 1;
                            // Index = (AD − level) × 256 / span, rounded: level 7000, span 1000
                            // and AD 7500 give 128.5, cast to 128; AD 8100 gives 284, clamped to
                            // 255.
                            int c = (int)((ad - level) * 256.0 / span + 0.5);
                            if (c > 255)
                                c = 255;
                            if (c < 0)
                                c = 0;
                            if (getsum)
                                cloorStatistics(c);
                            bytes[imageindex] = (byte)c;
                            // At the last column of a row the pad bytes are filled with that
                            // pixel's index.
                            if (x == headdata.IR_Width - 1)
                            {
                                for (int i = 0; i < supplementaryWidth; i++)
                                {
                                    imageindex = imageindex + 1;
                                    bytes[imageindex] = (byte)c;//见末尾的补充行
                                }
                            }
                            imageindex = imageindex + 1;
                        }
                    }

                    // The palette is loaded here only when none is set yet, and no colour event is
                    // raised.
                    if (colorArray == null)
                        colorArray = Colordata.getColorData(colortype);
                    for (int i = 0; i < 256; i++)//上色 parallel.for 会导致 Below is a informational message only. No user action is required
                    {
                        int r = colorArray[i, 0];
                        int g = colorArray[i, 1];
                        int b = colorArray[i, 2];
                        cp.Entries[i] = Color.FromArgb(r, g, b);
                        // Isotherm thresholds are converted to palette indexes with the same
                        // formula as pixels; later isotherms in the list override earlier ones for
                        // the same entry.
                        if (equalList != null && equalList.Count > 0)
                        {
                            foreach (EqualTempObj eitem in equalList)
                            {
                                if (eitem == null || !eitem.Enable)
                                    continue;
                                switch (eitem.Mode)
                                {
                                    case EqualTempObj.EqualMode.Above:
                                        // Above uses Temp1, Less uses Temp2 and Between uses both;
                                        // all bounds are inclusive.
                                        int ad1 = (int)((eitem.Temp1AD - level) * 256.0 / span + 0.5);
                                        if (i >= ad1)
                                            cp.Entries[i] = AdjustBrightness(eitem.Color, Color.FromArgb(0xff, r, g, b));
                                        break;
                                    case EqualTempObj.EqualMode.Less:
                                        int ad2 = (int)((eitem.Temp2AD - level) * 256.0 / span + 0.5);
                                        if (i <= ad2)
                                            cp.Entries[i] = AdjustBrightness(eitem.Color, Color.FromArgb(0xff, r, g, b));
                                        break;
                                    case EqualTempObj.EqualMode.Between:
                                        int ad3 = (int)((eitem.Temp1AD - level) * 256.0 / span + 0.5);
                                        int ad4 = (int)((eitem.Temp2AD - level) * 256.0 / span + 0.5);
                                        if (i >= ad3 && i <= ad4)
                                            cp.Entries[i] = AdjustBrightness(eitem.Color, Color.FromArgb(0xff, r, g, b));
                                        break;
                                }
                            }
                        }
                    }
                    // The index buffer is copied in one block into the locked bitmap memory.
                    BitmapData bmpData = irImage.LockBits(new Rectangle(0, 0, (int)headdata.IR_Width, (int)headdata.IR_Height), ImageLockMode.ReadWrite, PixelFormat.Format8bppIndexed);
                    System.Runtime.InteropServices.Marshal.Copy(bytes, 0, bmpData.Scan0, bytes.Length);
                    irImage.UnlockBits(bmpData);
                    // Bitmap.Palette returns a copy, so the edited entries take effect only when
                    // it is assigned back.
                    irImage.Palette = cp;
                    // A clone goes to handlers so they never hold the bitmap the next call
                    // replaces.
                    if (IrBimapUpdata != null)
                        IrBimapUpdata(fileHandle, filename, (Bitmap)irImage.Clone());
                }
            }
            else
            {
                if (IrBimapUpdata != null)
                    IrBimapUpdata(fileHandle, filename, null);
            }
            time = (long)((DateTime.Now.Ticks - time) / 10000.0);
            return (int)time;

        }

        /// <summary>
        /// Default renderer: writes true-colour pixels into the reused irImage through lockBitmap,
        /// colouring isotherms per pixel by raw AD value. Along the way it records the extreme
        /// pixels, the palette-index histogram and the AD histogram that AdTempList reads.
        /// </summary>
        private int AdToBmp(byte[] imagebytes, int colortype, int level, int span)
        {
            long time = System.DateTime.Now.Ticks;
            Dictionary<Int32, int> newDictinary = new Dictionary<Int32, int>();
            if (imagebytes != null)
            {
                if (equalList != null && equalList.Count > 0)
                {
                    foreach (EqualTempObj item in equalList)
                    {
                        item.Temp1AD = TempToAD(item.Temp1);
                        item.Temp2AD = TempToAD(item.Temp2);
                    }
                }
                if (headdata.IR_Width > 0 && headdata.IR_Height > 0)
                {
                    showLog("更新图像：" + System.DateTime.Now.ToString("HH:mm:ss.fff"));
                    // The bitmap and its lock helper are made once and reused for every later
                    // frame.
                    if (irImage == null)
                    {
                        irImage = new Bitmap((int)headdata.IR_Width, (int)headdata.IR_Height);
                        lockBitmap = new LockBitmap(irImage);
                    }
                    try
                    {
                        // A call that arrives while a pass is running, including the nested one
                        // set off by ColorType below, skips drawing and raises no event.
                        if (!bmpisLock)
                        {
                            // Extremes start outside any 16-bit value, so the first valid pixel
                            // sets both.
                            rectMaxAD = -999999;
                            rectMinAD = 999999;
                            bmpisLock = true;
                            lockBitmap.LockBits();//锁定一个位图到系统内存
                            // The setter loads palette 0 and calls RefreshBitmap, which finds
                            // bmpisLock set and returns at once, so only this pass draws;
                            // IrColorUpdata is still raised.
                            if (colorArray == null)
                                ColorType = 0;
                            int r = 0;
                            int g = 0;
                            int b = 0;
                            bool getsum = true;
                            colorStatisticsMaxNumber = 0;//颜色统计表中的最大颜色数量 为了转换到[0:1]
                            Array.Clear(colorStatistics, 0, colorStatistics.Length);
                            for (int yh = 0; yh < headdata.IR_Height; yh++)
                            {
                                for (int xh = 0; xh < headdata.IR_Width; xh++)
                                {
                                    UInt16 ad = ADbytesToAD(imagebytes, xh, yh);
                                    // 0xffff samples are left out of the extremes but still
                                    // counted in the AD histogram and coloured like any other
                                    // value.
                                    if (ad != 0xffff)
                                    {
                                        if (ad > rectMaxAD)
                                        {
                                            rectMaxAD = ad;
                                            rectMaxtempPoint.X = xh;
                                            rectMaxtempPoint.Y = yh;
                                        }

                                        if (ad < rectMinAD)
                                        {
                                            rectMinAD = ad;
                                            rectMintempPoint.X = xh;
                                            rectMintempPoint.Y = yh;
                                        }
                                    }
                                    // Counts every AD value, including 0xffff, for
                                    // CopyADNDictionary.
                                    if (!newDictinary.ContainsKey(ad))
                                        newDictinary.Add(ad, 1);
                                    else
                                        newDictinary[ad] += 1;

                                    // Same rounding as in AdToBmp2; span 1000, level 7000 and AD
                                    // 7500 give index 128.
                                    int c = (int)((ad - level) * 256.0 / span + 0.5);
                                    if (c > 255)
                                        c = 255;
                                    if (c < 0)
                                        c = 0;

                                    if (colorArray != null)
                                    {
                                        r = colorArray[c, 0];
                                        g = colorArray[c, 1];
                                        b = colorArray[c, 2];
                                        if (getsum)
                                            cloorStatistics(c);
                                        Color fcolor = Color.FromArgb(r, g, b);
                                        // Isotherms compare the raw AD against Temp1AD and Temp2AD
                                        // computed at the top of this call; when several match,
                                        // the last one in the list wins.
                                        if (equalList != null && equalList.Count > 0)
                                        {
                                            foreach (EqualTempObj eitem in equalList)
                                            {
                                                if (eitem == null || !eitem.Enable)
                                                    continue;
                                                switch (eitem.Mode)
                                                {
                                                    case EqualTempObj.EqualMode.Above:
                                                        if (ad >= eitem.Temp1AD)
                                                            fcolor = AdjustBrightness(eitem.Color, Color.FromArgb(0xff, r, g, b));
                                                        break;
                                                    case EqualTempObj.EqualMode.Less:
                                                        if (ad <= eitem.Temp2AD)
                                                            fcolor = AdjustBrightness(eitem.Color, Color.FromArgb(0xff, r, g, b));
                                                        break;
                                                    case EqualTempObj.EqualMode.Between:
                                                        if (ad >= eitem.Temp1AD && ad <= eitem.Temp2AD)
                                                            fcolor = AdjustBrightness(eitem.Color, Color.FromArgb(0xff, r, g, b));
                                                        break;
                                                }
                                            }
                                        }
                                        // With no palette even after loading palette 0, pixels are
                                        // left as they were.
                                        lockBitmap.SetPixel(xh, yh, fcolor);
                                    }
                                }
                            }
                            // A copy is stored so AdTempList can read and, in video mode, clear it
                            // without touching the next render's counts.
                            CopyADNDictionary = new Dictionary<Int32, int>(newDictinary);//复制一份当前的dictonary值
                            lockBitmap.UnlockBits();
                            if (irImage != null)
                            {
                                // The copy is made before the flag is cleared, so handlers get a
                                // bitmap that a new pass cannot change.
                                Bitmap bitmapCopy = new Bitmap(irImage);
                                bmpisLock = false;
                                if (IrBimapUpdata != null)
                                    IrBimapUpdata(fileHandle, filename, bitmapCopy);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Any error unlocks the bitmap and clears the flag so later calls can
                        // draw; no event is raised for that call.
                        lockBitmap.UnlockBits();
                        bmpisLock = false;
                    }
                }
            }
            else
            {
                // Handlers get null when there are no samples, so they can blank their view.
                if (IrBimapUpdata != null)
                    IrBimapUpdata(fileHandle, filename, null);
            }
            // Elapsed time in whole ms, from 100-ns ticks.
            time = (long)((DateTime.Now.Ticks - time) / 10000.0);
            return (int)time;
        }

        private int poseit = 2;

        /// <summary>
        /// 将ad流换图像
        /// </summary>
        /// <param name="imagebytes">ad数据</param>
        /// <param name="colortype">彩条</param>
        /// <param name="level">下限</param>
        /// <param name="span">跨度</param>
        /// <returns>更行图像所花费的时间</returns>
        private int AdToBmp3(byte[] imagebytes, int colortype, int level, int span)
        {
            // Same flow as AdToBmp, but applies histogram equalisation before colouring: each
            // pixel's linear index is mapped through the cumulative distribution of all indexes,
            // so crowded ranges get more palette entries.
            long time = System.DateTime.Now.Ticks;
            Dictionary<Int32, int> newDictinary = new Dictionary<Int32, int>();
            if (imagebytes != null)
            {
                if (equalList != null && equalList.Count > 0)
                {
                    foreach (EqualTempObj item in equalList)
                    {
                        item.Temp1AD = TempToAD(item.Temp1);
                        item.Temp2AD = TempToAD(item.Temp2);
                    }
                }
                if (headdata.IR_Width > 0 && headdata.IR_Height > 0)
                {
                    showLog("更新图像：" + System.DateTime.Now.ToString("HH:mm:ss.fff"));
                    if (irImage == null)
                    {
                        irImage = new Bitmap((int)headdata.IR_Width, (int)headdata.IR_Height);
                        lockBitmap = new LockBitmap(irImage);
                    }
                    try
                    {

                        if (!bmpisLock)
                        {
                            rectMaxAD = -999999;
                            rectMinAD = 999999;
                            bmpisLock = true;
                            lockBitmap.LockBits();//锁定一个位图到系统内存
                            if (colorArray == null)
                                ColorType = 0;
                            int r = 0;
                            int g = 0;
                            int b = 0;
                            bool getsum = true;
                            colorStatisticsMaxNumber = 0;//颜色统计表中的最大颜色数量 为了转换到[0:1]
                            Array.Clear(colorStatistics, 0, colorStatistics.Length);

                            // The histogram of linear indexes; the grey used for each pixel has a
                            // brightness equal to c / 255, so lum equals c.
                            int[] luminosity = new int[256];//统计亮度
                            Color[,] colors = new Color[(int)headdata.IR_Width, (int)headdata.IR_Height];
                            for (int yh = 0; yh < headdata.IR_Height; yh++)
                            {
                                for (int xh = 0; xh < headdata.IR_Width; xh++)
                                {
                                    UInt16 ad = ADbytesToAD(imagebytes, xh, yh);
                                    if (ad != 0xffff)
                                    {
                                        if (ad > rectMaxAD)
                                        {
                                            rectMaxAD = ad;
                                            rectMaxtempPoint.X = xh;
                                            rectMaxtempPoint.Y = yh;
                                        }

                                        if (ad < rectMinAD)
                                        {
                                            rectMinAD = ad;
                                            rectMintempPoint.X = xh;
                                            rectMintempPoint.Y = yh;
                                        }
                                    }
                                    if (!newDictinary.ContainsKey(ad))
                                        newDictinary.Add(ad, 1);
                                    else
                                        newDictinary[ad] += 1;

                                    int c = (int)((ad - level) * 256.0 / span + 0.5);
                                    if (c > 255)
                                        c = 255;
                                    if (c < 0)
                                        c = 0;

                                    // The colours array is indexed [x, y], matching the loops
                                    // below.
                                    Color color = Color.FromArgb(c, c, c);
                                    colors[xh, yh] = color;
                                    int lum = (int)Math.Round(color.GetBrightness() * 255.0);
                                    luminosity[lum]++;
                                }
                            }
                            //统计直方图 得到新的亮度值

                            int sum = headdata.IR_Width * headdata.IR_Height;//总面积;
                            // Example with four pixels of index 0, 0, 100 and 200: the cumulative
                            // counts are 2, 3 and 4, so equalisation maps 0 to round(0.5 × 255) =
                            // 128, 100 to 191 and 200 to 255.
                            int cumulative = 0;//累积量;
                            int[] cumulativesum = new int[256];
                            for (int i = 0; i < 256; i++)
                            {
                                cumulative += luminosity[i];
                                cumulativesum[i] = cumulative;
                            }
                            double[] normalization = new double[256];//除以总面积做归一化处理;
                            for (int i = 0; i < 256; i++)
                            {
                                normalization[i] = (double)cumulativesum[i] / (double)(sum);
                            }
                            // Math.Round rounds halves to even, so 127.5 becomes 128.
                            int[] equalization = new int[256];
                            for (int i = 0; i < 256; i++)
                            {
                                equalization[i] = (int)Math.Round(normalization[i] * 255);//乘上灰度值计算每个值的新的位置;
                            }


                            // The second pass colours each pixel by its equalised index and counts
                            // that index in colorStatistics.
                            for (int yh = 0; yh < headdata.IR_Height; yh++)
                            {
                                for (int xh = 0; xh < headdata.IR_Width; xh++)
                                {
                                    Color newColor = colors[xh, yh];
                                    int lumin = (int)Math.Round(newColor.GetBrightness() * 255.0);
                                    int newLumin = equalization[lumin];//p(i)=pr(r(k)); 映射u

                                    if (newLumin > 255)
                                        newLumin = 255;
                                    if (newLumin < 0)
                                        newLumin = 0;

                                    if (colorArray != null)
                                    {
                                        r = colorArray[newLumin, 0];
                                        g = colorArray[newLumin, 1];
                                        b = colorArray[newLumin, 2];
                                        if (getsum)
                                            cloorStatistics(newLumin);
                                        Color fcolor = Color.FromArgb(r, g, b);
                                        if (equalList != null && equalList.Count > 0)
                                        {
                                            // Isotherms use the raw AD read through PointToAD from
                                            // irAdBytes, the same buffer the dispatcher passes in
                                            // as imagebytes.
                                            int ad = PointToAD(xh, yh);
                                            foreach (EqualTempObj eitem in equalList)
                                            {
                                                if (eitem == null || !eitem.Enable)
                                                    continue;
                                                switch (eitem.Mode)
                                                {
                                                    case EqualTempObj.EqualMode.Above:
                                                        if (ad >= eitem.Temp1AD)
                                                            fcolor = AdjustBrightness(eitem.Color, Color.FromArgb(0xff, r, g, b));
                                                        break;
                                                    case EqualTempObj.EqualMode.Less:
                                                        if (ad <= eitem.Temp2AD)
                                                            fcolor = AdjustBrightness(eitem.Color, Color.FromArgb(0xff, r, g, b));
                                                        break;
                                                    case EqualTempObj.EqualMode.Between:
                                                        if (ad >= eitem.Temp1AD && ad <= eitem.Temp2AD)
                                                            fcolor = AdjustBrightness(eitem.Color, Color.FromArgb(0xff, r, g, b));
                                                        break;
                                                }
                                            }
                                        }
                                        lockBitmap.SetPixel(xh, yh, fcolor);
                                    }
                                }
                            }
                            // The AD histogram counts raw values, not equalised indexes, so
                            // AdTempList gives the same result as after AdToBmp.
                            CopyADNDictionary = new Dictionary<Int32, int>(newDictinary);//复制一份当前的dictonary值
                            lockBitmap.UnlockBits();
                            if (irImage != null)
                            {
                                Bitmap bitmapCopy = new Bitmap(irImage);
                                bmpisLock = false;
                                if (IrBimapUpdata != null)
                                    IrBimapUpdata(fileHandle, filename, bitmapCopy);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        lockBitmap.UnlockBits();
                        bmpisLock = false;
                    }
                }
            }
            else
            {
                if (IrBimapUpdata != null)
                    IrBimapUpdata(fileHandle, filename, null);
            }
            time = (long)((DateTime.Now.Ticks - time) / 10000.0);
            return (int)time;
        }

        /// <summary>
        /// Makes a new standalone bitmap for the given samples and window, with no isotherms,
        /// extremes or statistics, so the thumbnail thread can use it without touching irImage or
        /// the shared counters.
        /// </summary>
        private Bitmap ad2bitmap(byte[] imagebytes, int colortype, int level, int span)
        {
            Bitmap bitmap = new Bitmap((int)headdata.IR_Width, (int)headdata.IR_Height);
            LockBitmap lockbitmap = new LockBitmap(bitmap);
            lockbitmap.LockBits();
            // The palette is looked up on every call; if it comes back null, pixels stay blank.
            int[,] colorTable = Colordata.getColorData(colortype);
            for (int yh = 0; yh < headdata.IR_Height; yh++)
            {
                for (int xh = 0; xh < headdata.IR_Width; xh++)
                {
                    UInt16 ad = ADbytesToAD(imagebytes, xh, yh);
                    int value = (int)((ad - level) * 256.0 / span + 0.5);
                    if (value > 255)
                        value = 255;
                    if (value < 0)
                        value = 0;
                    if (colorTable != null)
                    {
                        int r = colorTable[value, 0];
                        int g = colorTable[value, 1];
                        int b = colorTable[value, 2];
                        Color fcolor = Color.FromArgb(r, g, b);
                        lockbitmap.SetPixel(xh, yh, fcolor);
                    }
                }
            }
            lockbitmap.UnlockBits();
            return bitmap;
        }



        /// <summary>
        /// Keeps the isotherm colour's RGB and uses the underlying pixel's brightness as alpha: a
        /// grey pixel of 200 has brightness about 0.784 and gives alpha 200, so dark pixels get a
        /// faint overlay.
        /// </summary>
        private Color AdjustBrightness(Color c1, Color c2)
        {
            return Color.FromArgb((int)(255.0f * c2.GetBrightness()), c1);
        }

        /// <summary>
        /// Reads every given point, clamped into the image, and converts the largest, smallest and
        /// mean AD values with the given settings. One IrRectDataObj is reused across calls, so a
        /// returned result changes on the next call. Temperatures are filled only with a native
        /// handle or in video mode; a null list returns null.
        /// </summary>
        public IRMeterLibrary.IRObject.IrRectDataObj getRectTemp(PointF[] pointList, float emiss, float dist, float offset, float env, float humid, float reflec)
        {
            if (pointList != null)
            {
                // An emissivity of 0 means the header's stored Emiss is used as it is.
                if (emiss == 0)
                    emiss = IR_head.Emiss;
                int maxAD = -900000;
                int minAD = 900000;
                PointF maxpoint = new PointF();
                PointF minpoint = new PointF();
                long adSum = 0;
                int adCount = 0;
                if (tempobj == null)
                    tempobj = new IRMeterLibrary.IRObject.IrRectDataObj();
                tempobj.Clear();
                foreach (PointF item in pointList)
                {
                    // PointF.IsEmpty is true for (0, 0), so a point at the image origin is
                    // skipped.
                    if (!item.IsEmpty)
                    {
                        // Coordinates are truncated, so 3.9 reads pixel 3; the reported max and
                        // min points are the original unclamped points.
                        int x = (int)item.X;
                        int y = (int)item.Y;
                        if (y >= headdata.IR_Height)
                            y = headdata.IR_Height - 1;
                        else if (y < 0)
                            y = 0;
                        if (x >= headdata.IR_Width)
                            x = headdata.IR_Width - 1;
                        else if (x < 0)
                            x = 0;
                        UInt16 ad = ADbytesToAD(x, y);
                        if (ad > maxAD)
                        {
                            maxAD = ad;
                            maxpoint = item;
                        }
                        if (ad < minAD)
                        {
                            minAD = ad;
                            minpoint = item;
                        }
                        adSum += ad;
                        adCount++;
                    }
                }



                // Integer mean of the AD values; Math.Max keeps the divisor at least 1 when every
                // point was skipped.
                int avgAD = (int)(adSum * 1.0 / Math.Max(adCount, 1));
                // Without a handle outside video mode, the object keeps only what Clear left in
                // it.
                if (fileHandle != 0 || videoMode)
                {
                    float max = getSpotTemp_para(maxAD, emiss, dist, offset, env, humid, reflec);

                    float min = getSpotTemp_para(minAD, emiss, dist, offset, env, humid, reflec);
                    float avg = getSpotTemp_para(avgAD, emiss, dist, offset, env, humid, reflec);
                    tempobj.MaxTemp = max;
                    tempobj.MinTemp = min;
                    tempobj.AvgTemp = avg;
                    tempobj.MaxTempPoint = maxpoint;
                    tempobj.MinTempPoint = minpoint;
                    tempobj.Dist = dist;
                }
                return tempobj;
            }
            else
            {
                return null;
            }
        }

        public int[] ColorStatistics
        {
            get
            {
                return colorStatistics;
            }
        }

        public int ColorStatisticsMaxNumber
        {
            get
            {
                return colorStatisticsMaxNumber;
            }
        }

        public int[,] ColorArray
        {
            get
            {
                return colorArray;
            }
        }

        /// <summary>
        /// Increments one palette bucket and keeps colorStatisticsMaxNumber equal to the largest
        /// bucket; colorIndex must already be clamped to 0 to 255.
        /// </summary>
        private void cloorStatistics(int colorIndex)
        {
            int count = colorStatistics[colorIndex] + 1;
            colorStatistics[colorIndex] = count;
            if (count > colorStatisticsMaxNumber)//更新 每种颜色的数量的最大值 为了箔纸渐变
            {
                colorStatisticsMaxNumber = count;
            }
        }

        /// <summary>
        /// Returns 0 when no samples are loaded, or when no handle is open outside video mode.
        /// </summary>
        public float getPointTemp(int x, int y)
        {
            float temp = 0;
            if (irAdBytes != null)
            {
                int ad = PointToAD(x,y);
                if (fileHandle != 0 || videoMode)
                    temp = getSpotTemp(ad);
            }
            return temp;
        }

        /// <summary>
        /// Returns 0, so subtracting it in getSpotTemp_para leaves temperatures unchanged.
        /// </summary>
        private float possTempRevise() //温度修正 跳转使用调用库
        {
            return 0;
        }

        /// <summary>
        /// Uses the stored settings with the body-temperature conversion forced off, for header
        /// limits and the Src properties.
        /// </summary>
        private float getSpotTempdefaul(int ad)//获取温度
        {
            return getSpotTemp_para(ad, irParaSetup.Emiss, irParaSetup.Dist, irParaSetup.Offset, irParaSetup.Env, irParaSetup.Humid, irParaSetup.Reflec, false);
        }

        public float getSpotTemp(int ad)  //获取温度
        {
            return getSpotTemp_para(ad, irParaSetup.Emiss, irParaSetup.Dist, irParaSetup.Offset, irParaSetup.Env, irParaSetup.Humid, irParaSetup.Reflec);
        }
        public float getSpotTemp_para(System.Drawing.Point point, float emiss, float dist, float offset, float env, float humid, float reflec)
        {
            return getSpotTemp_para(point.X, point.Y, emiss, dist, offset, env, humid, reflec);
        }

        public float getSpotTemp_para(int x, int y, float emiss, float dist, float offset, float env, float humid, float reflec)
        {
            float temp = 0;
            if (irAdBytes != null)
            {
                int ad = PointToAD(x,y);
                temp = getSpotTemp_para(ad, emiss, dist, offset, env, humid, reflec);
            }
            return temp;
        }
        public float getSpotTemp_para(int ad, float emiss, float dist, float offset, float env, float humid, float reflec)
        {
            return getSpotTemp_para(ad, emiss, dist, offset, env, humid, reflec, enableIrMapTemp);
        }
        /// <summary>
        /// With the new library, the native call needs a handle or video mode, and when the map
        /// flag is on the result also goes through the body-temperature conversion. With the old
        /// library, the map flag sends the AD straight to getIrMapTemp and ignores the other
        /// settings. With the native library off the result is 0.
        /// </summary>
        public float getSpotTemp_para(int ad, float emiss, float dist, float offset, float env, float humid, float reflec, bool enableIrMapTemp)
        {
            float temp = 0;
            if (enIrLib)
            {
                switch (IR_head.templibtype)
                {
                    case 1:
                        if (fileHandle != 0 || videoMode)
                        {
                            temp = FPGAFuntionClass966.CalculateGetSpotTemp(fileHandle, ad, emiss, dist, offset, env, humid, reflec);
                            showLog(String.Format("采用新库算温:ad={0},emiss={1},dist={2},offset={3},env={4},humid={5},reflec={6},enableIrMapTemp={7},temp={8}", ad, emiss, dist, offset, env, humid, reflec, enableIrMapTemp, temp));
                            // This parameter shadows the field, so callers can turn the conversion
                            // off for one query.
                            if (enableIrMapTemp)
                            {
                                temp = FPGAFuntionClass966.bodyinner_temperature_encode(temp); //转换体内
                                showLog(String.Format("转换人体温度：{0}", temp));
                            }
                        }
                        break;
                    // The map path calls getIrMapTemp without first checking that fileHandle is
                    // non-zero.
                    default:
                        if (enableIrMapTemp)
                            temp = FPGAFuntionClass.getIrMapTemp(fileHandle, ad);
                        else
                        {
                            if (fileHandle != 0)
                                temp = FPGAFuntionClass.getSpotTemp_para(fileHandle, ad, emiss, dist, offset, env, humid, reflec);
                        }
                        break;
                }
            }
            return temp - possTempRevise();
        }
        public bool DebugLib
        {
            get => debugLib;
            set => debugLib = value;
        }
        /// <summary>
        /// Messages go to the console only while DebugLib is true.
        /// </summary>
        private void showLog(string msg)
        {
            if (debugLib)
                Console.WriteLine(msg);
        }
        /// <summary>
        /// Appends one timestamped line to a fixed log path on each call, opening and closing the
        /// file every time.
        /// </summary>
        private void log2File(string msg)
        {
            StreamWriter sw = new StreamWriter("D:\\thermview.log", true);
            sw.Write(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + msg + "\r\n");
            sw.Flush();
            sw.Close();
            sw.Dispose();
        }
        public float getPointTemp(Point point)
        {
            return getPointTemp(point.X, point.Y);
        }

        /// <summary>
        /// Converts a temperature back to an AD value through the native library; it returns 0
        /// whenever the library can't be called, which SetLevel_Span passes on as a zero window.
        /// </summary>
        public int TempToAD(float temp)
        {
            int ad = 0;
            if (enIrLib)
            {
                switch (IR_head.templibtype)
                {
                    case 1:
                        if (fileHandle != 0 || videoMode)
                            ad = FPGAFuntionClass966.getAD(fileHandle, temp);
                        break;
                    default:
                        if (fileHandle != 0)
                            ad = FPGAFuntionClass.getAD(fileHandle, temp);
                        break;
                }
            }
            return ad;
        }

        /// <summary>
        /// Clamps the coordinates into the image before reading: on 160 by 120, (−5, 200) reads (0,
        /// 119).
        /// </summary>
        public int PointToAD(int x, int y)
        {
            if (x >= headdata.IR_Width)
                x = headdata.IR_Width - 1;
            else if (x < 0)
                x = 0;
            if (y >= headdata.IR_Height)
                y = headdata.IR_Height - 1;
            else if (y < 0)
                y = 0;
            return ADbytesToAD(x, y);
        }

        public int PointToAD(Point point)
        {
            return PointToAD(point.X, point.Y);
        }

        public bool EnableIrMapTemp
        {
            get
            {
                return enableIrMapTemp;
            }
        }

        /// <summary>
        /// The header window's top AD is level plus span; with level 7000 and span 1000 the
        /// temperature of AD 8000 is returned, using irParaSetup, which IrParaSetupAll fills.
        /// </summary>
        public float MaxTempHead()//头信息上的温度上限
        {
            return getSpotTempdefaul(IR_head.FPGA_Level + IR_head.FPGA_Span);
        }

        /// <summary>
        /// Temperature of the header window's lowest AD value.
        /// </summary>
        public float MinTempHead()//头信息上的温度下限
        {
            return getSpotTempdefaul(IR_head.FPGA_Level);
        }

        /// <summary>
        /// 将当前内存中的图像保存文件
        /// </summary>
        /// <param name="_fileName"></param>
        /// <param name="bmp"></param>
        /// <param name="userBytes"></param>
        /// <param name="imagetype"></param>
        /// <returns></returns>
        public int SaveAs(string _fileName, Bitmap bmp, byte[] userBytes, int imagetype)
        {
            // Result stays 0 unless a native library save runs.
            int result = 0;
            // With no bitmap given, the current IR image is saved and the IR sizing rules apply.
            if (bmp == null)
            {
                bmp = irImage;
                imagetype = 0;
            }
            if (bmp != null)
            {
                int width, height;
                // Types 0 and 3 size the output from the IR image; any other type takes the
                // visible image's size, so visibleImage must be loaded.
                if (imagetype == 0 || imagetype == 3)//存储空间不足 为了保证图片质量 如果存储按画屏截图的 大小 （大小可调）
                {
                    // 0 and 65535 both mean no fixed save size is stored in the header.
                    if (headdata.SaveAs_JPEG_Width != 0 && headdata.SaveAs_JPEG_Height != 0 && headdata.SaveAs_JPEG_Width != 65535 && headdata.SaveAs_JPEG_Height != 65535)//带调节画屏和 图像等比缩放
                    {
                        width = headdata.SaveAs_JPEG_Width;
                        height = headdata.SaveAs_JPEG_Height;
                    }
                    else
                    {
                        // When the visible size's aspect differs from the IR image's, the smaller
                        // scale is applied to both sides: visible 320 by 240 with IR 80 by 80
                        // gives scales 4 and 3, so 240 by 240.
                        width = headdata.Image_Width;
                        height = headdata.Image_Height;
                        double scaleX = width * 1.0 / headdata.IR_Width;
                        double scaleY = height * 1.0 / headdata.IR_Height;
                        if (scaleX != scaleY)
                        {
                            double scale = Math.Min(scaleX, scaleY);
                            width = (int)(headdata.IR_Width * scale);
                            height = (int)(headdata.IR_Height * scale);
                        }

                        // An 80 by 80 result becomes 640 by 640; a 32 by 31 IR sensor gives 640 by
                        // 620.
                        if (width == 80 && height == 80)//保存图像时的边框适当调整
                        {
                            width = width * 8;
                            height = height * 8;
                        }
                        else if (headdata.IR_Width == 32 && headdata.IR_Height == 31)
                        {
                            width = headdata.IR_Width * 20;
                            height = headdata.IR_Height * 20;
                        }
                    }
                }
                else
                {
                    width = visibleImage.Width;
                    height = visibleImage.Height;
                }
                // Narrow outputs are tripled: 160 by 120 becomes 480 by 360.
                if (width < 200)//保存图像比较模糊 适当放大
                {
                    width = width * 3;
                    height = height * 3;
                }
                // bmp now refers to the resized copy, so the Dispose at the end frees that copy
                // and not the caller's bitmap.
                bmp = new Bitmap(bmp, width, height);
                // Nothing is written when encoding gives an empty array.
                byte[] jpeg = Bitmap2Bytes(bmp);
                if (jpeg.Length != 0)
                {
                    bool delfile = false;
                    string diskFileName = _fileName;
                    // Read-only is cleared first so the file can be overwritten; a failure is only
                    // logged.
                    if (File.Exists(_fileName))
                    {
                        delfile = true;
                        try
                        {
                            FileAttributes fileAttributes = File.GetAttributes(_fileName);
                            if ((fileAttributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                            {
                                File.SetAttributes(_fileName, FileAttributes.Normal);
                            }
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("去除只读属性失败：" + ex.Message);
                        }
                    }
                    // In video mode only the user data is updated in place: the TYPE_DEFINE entry
                    // is rewritten, and the user bytes are written at its pointer.
                    if (videoMode)
                    {
                        // With no existing entry, the user data goes four bytes before the end of
                        // the file, and the entry goes into the table slot just after the last
                        // existing one.
                        if (userTypeIndex == 0)
                        {
                            usetType = new IR160struct.Type_Data_t();
                            usetType.pointer = (int)(irFileInfo.FileLength - 4);
                            userTypeIndex = Marshal.SizeOf(headdata.GetType()) + headdata.TypeNum * Marshal.SizeOf(usetType.GetType());
                        }
                        usetType.length = (userBytes == null ? 0 : userBytes.Length);
                        // The entry is rewritten with its new length before the data so the table
                        // matches what follows.
                        irFileInfo.WriteFile(userTypeIndex, StructToBytes(usetType));
                        irFileInfo.WriteFile(usetType.pointer, (userBytes == null ? new byte[0] : userBytes));

                    }
                    else
                    {
                        // The file is closed before the native library writes the same path.
                        irFileInfo.CloseFile();
                        if (enIrLib)
                        {
                            switch (IR_head.templibtype)
                            {
                                case 1:
                                    showLog("调用新保存库");
                                    result = FPGAFuntionClass966.saveas(fileHandle, diskFileName, jpeg, jpeg.Length, (userBytes == null ? new byte[0] : userBytes), (userBytes == null ? 0 : userBytes.Length));
                                    break;
                                default:
                                    showLog("调用旧保存库");
                                    result = FPGAFuntionClass.saveas(fileHandle, diskFileName, jpeg, jpeg.Length, (userBytes == null ? new byte[0] : userBytes), (userBytes == null ? 0 : userBytes.Length));
                                    break;
                            }
                        }
                        else
                        {
                            showLog("无法保存，未启用底层算温库");
                        }
                    }
                    // After saving, a companion copy is made: pic.hir gets pic.jpg and pic.jpg
                    // gets pic.hir, while other extensions map to the same name, so no copy is
                    // made.
                    if (File.Exists(diskFileName))
                    {
                        try
                        {
                            FileAttributes fileAttributes = File.GetAttributes(diskFileName);
                            if ((fileAttributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                            {
                                File.SetAttributes(diskFileName, FileAttributes.Normal);
                            }
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("保存去除只读属性失败：" + ex.Message);
                        }
                        //同时生成另一扩展名的副本
                        string extension = diskFileName.Substring(diskFileName.LastIndexOf(".") + 1);
                        // The directory is everything up to the last backslash, so only
                        // backslash-separated paths are split.
                        int nameStart = diskFileName.LastIndexOf("\\") + 1;
                        string directory = diskFileName.Substring(0, nameStart);
                        string name = diskFileName.Substring(nameStart, diskFileName.LastIndexOf(".") - nameStart);
                        if (extension.ToLower() == "hir")
                        {
                            name += ".jpg";
                        }
                        else if (extension.ToLower() == "jpg")
                        {
                            name += ".hir";
                        }
                        else
                        {
                            name = diskFileName.Substring(nameStart);//.vir: no copy
                        }
                        string copyFileName = directory + name;
                        // An existing companion is made writable, deleted and replaced; failures
                        // are logged and don't affect the result.
                        if (copyFileName != diskFileName)
                        {
                            try
                            {
                                if (File.Exists(copyFileName))
                                {
                                    try
                                    {
                                        FileAttributes copyAttributes = File.GetAttributes(copyFileName);
                                        if ((copyAttributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                                        {
                                            File.SetAttributes(copyFileName, FileAttributes.Normal);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Console.WriteLine("更改扩展文件只读属性错误：" + ex.Message);
                                    }
                                    File.Delete(copyFileName);
                                }
                                File.Copy(diskFileName, copyFileName);
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine("删除或复制扩展文件错误：" + ex.Message);
                            }
                        }
                    }
                }
                // Frees the resized copy made above.
                bmp.Dispose();
            }
            return result;
        }

        /// <summary>
        /// Saves the current frame's samples with the given visible JPEG and user data.
        /// </summary>
        public void SaveVideoBmp(string path, byte[] jpg, byte[] user, IRCustomerType userType)
        {
            saveBmp(path, irAdBytes, jpg, user, userType);
        }

        /// <summary>
        /// 将保存视频截图
        /// </summary>
        /// <param name="path">保存路径</param>
        /// <param name="idbytes">红外数据</param>
        /// <param name="jpg">可见光数据</param>
        /// <param name="user">自定义数据</param>
        /// <param name="userType">自定义图片接口</param>
        private void saveBmp(string path, byte[] idbytes, byte[] jpg, byte[] user, IRCustomerType userType)
        {
            // Layout written: JPEG bytes, file header, a 16-entry type table, image parameters, AD
            // bytes, user bytes, then the JPEG length as four bytes. TypeNum is set to 2 in the
            // shared headdata before it is written, so it stays changed afterwards. jpg and user
            // must not be null.
            headdata.TypeNum = 2;
            using (FileStream stream = File.Create(path))
            {
                stream.Write(jpg, 0, jpg.Length);//可见光数据
                byte[] headData = StructToBytes(headdata);//文件头数据
                stream.Write(headData, 0, headData.Length);
                byte[] imageHeadData = StructToBytes(iVideoHeader.image_Para_T);//图像头数据

                //写第一个数据分块数据信息
                IR160struct.Type_Data_t[] dataTypes = new IR160struct.Type_Data_t[16];
                // Only the first two table entries are filled; the other 14 are written zeroed.
                dataTypes[0] = new IR160struct.Type_Data_t();
                dataTypes[0].type = (UInt32)(userType == IRCustomerType.Tallafen ? IR160struct.DataType.IR_DAT_NORMAL_EX : IR160struct.DataType.IR_DAT_NORMAL);
                // Pointers are absolute: with a JPEG of J bytes, a header of H and entries of E,
                // the image block starts at J + H + 16 × E.
                dataTypes[0].pointer = jpg.Length + headData.Length + dataTypes.Length * Marshal.SizeOf(typeof(IR160struct.Type_Data_t));
                dataTypes[0].length = imageHeadData.Length + idbytes.Length;
                //将自定义数据写入文件
                dataTypes[1] = new IR160struct.Type_Data_t();
                dataTypes[1].type = (UInt32)(userType == IRCustomerType.Tallafen ? IR160struct.DataType.TYPE_DEFINE_EX : IR160struct.DataType.TYPE_DEFINE);
                dataTypes[1].pointer = dataTypes[0].pointer + dataTypes[0].length;
                // The user data follows the image parameters and AD bytes directly.
                dataTypes[1].length = user.Length;

                byte[] dataTypeBytes = StructToBytes(dataTypes);
                stream.Write(dataTypeBytes, 0, dataTypeBytes.Length);
                stream.Write(imageHeadData, 0, imageHeadData.Length);
                stream.Write(idbytes, 0, idbytes.Length);
                stream.Write(user, 0, user.Length);
                // The trailing four bytes hold the JPEG length in the platform's byte order.
                byte[] lenBytes = BitConverter.GetBytes(jpg.Length);
                stream.Write(lenBytes, 0, lenBytes.Length);
                stream.Flush();
                stream.Close();
                stream.Dispose();
            }
        }
        /// <summary>
        /// Closes the native handle with the library the header selects, returning -1 when none is
        /// open or the library is off. The bitmaps, file, palette and loaded blocks are then
        /// released. A running playback loop sees the closed file and stops.
        /// </summary>
        public int CloseImage()
        {
            int result = -1;
            if (enIrLib)
            {
                if (fileHandle != 0)
                {
                    if (IR_head.templibtype == 1)
                    {
                        result = FPGAFuntionClass966.FPGA_close(fileHandle);
                    }
                    else
                    {
                        result = FPGAFuntionClass.FPGA_close(fileHandle);
                    }
                }
            }
            if (irImage != null)
                irImage.Dispose();
            if (visibleImage != null)
                visibleImage.Dispose();
            irImage = null;
            visibleImage = null;
            if (irFileInfo != null)
                irFileInfo.CloseFile();
            // The image map is closed through the FPGAFuntionClass library, whichever library
            // opened the file.
            if (enableIrMapTemp && fileHandle != 0)
                FPGAFuntionClass.CloseIrMap(fileHandle);
            audioFile = null;
            userByres = null;
            colorArray = null;
            adTempList.Clear();
            multimeter = null;
            return result;
        }

        /// <summary>
        /// Always encodes as JPEG, whatever SaveImageFormat holds; SaveAs passes these bytes to the
        /// native library.
        /// </summary>
        private Byte[] Bitmap2Bytes(System.Drawing.Bitmap bmp)
        {
            MemoryStream ms = new MemoryStream();
            bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
            byte[] bmpBytes = ms.ToArray();
            ms.Close();
            return bmpBytes;
        }
    }
}

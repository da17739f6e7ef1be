/*
 * Opens an infrared USB camera through the UVCService wrapper and streams its frames through a
 * DirectShow capture graph. openDevice initializes the device by index. CaptureVideo then builds a
 * graph from the capture source into a sample grabber, picks a format and runs it. The grabber
 * calls BufferCB for each frame, which copies the buffer into a new byte array and raises
 * IrRawEvent. Events stop once CloseInterfaces sets StopFlag and releases the graph. The graph
 * interfaces live in fields between those calls; a failed build leaves them null, which openDevice
 * reports as a failed open.
 */
using DirectShowLib;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using UVCService;

namespace IRImageView
{
    public class USBCamTools : ISampleGrabberCB
    {
        public delegate void IrBmpCallbackEvent(object sendr, bool isVisible, Bitmap bitmap);
        public delegate void IrRawCallbackEvent(object sendr, byte[] bytes);

        /// <summary>
        /// UVC service used for device listing, initialization, video and image modes, version and
        /// palette; it is created in the constructor.
        /// </summary>
        public UVCServiceClass uvcService;
        private DsROTEntry rot;
        private bool isVisible;
        public event IrRawCallbackEvent IrRawEvent;

        private IVideoWindow videoWindow = null;
        private IMediaControl mediaControl = null;
        private IFilterGraph2 graphBuilder = null;
        private ICaptureGraphBuilder2 captureGraphBuilder = null;

        /// <summary>
        /// Preferred width used to choose a capture format; SetConfigParams overwrites width and
        /// height with the chosen format's size.
        /// </summary>
        private int _previewWidth = 640;
        private int _previewHeight = 360;
        /// <summary>
        /// Bytes per row, computed by SaveSizeInfo once the grabber is connected.
        /// </summary>
        private int _previewStride = 0;
        /// <summary>
        /// Frame rate written into the chosen format as AvgTimePerFrame.
        /// </summary>
        private int _previewFPS = 30;

        private VideoMode videoDataType = VideoMode.YUY2;
        private object lockObj = 0;
        /// <summary>
        /// Cleared at the start of CaptureVideo and set by CloseInterfaces; while it is true,
        /// BufferCB raises no event.
        /// </summary>
        private bool StopFlag = false;

        public USBCamTools(VideoMode mode)
        {
            this.videoDataType = mode;
            this.uvcService = new UVCServiceClass();
        }

        public string[] getDevices()
        {
            return uvcService.GetUVCDevices();
        }

        public void SetImageMode(ImageMode mode)
        {
            uvcService.UVCSetImageMode(mode);
        }

        public void SetPalette(IRPalette palette)
        {
            uvcService.UVCSystemSet(palette);
        }

        /// <summary>
        /// mediaControl and videoWindow are the filter graph itself cast to other interfaces; the
        /// capture graph builder is a separate object.
        /// </summary>
        private void GetInterfaces()
        {
            int hr = 0;
            this.graphBuilder = (IFilterGraph2)new FilterGraph();
            this.captureGraphBuilder = (ICaptureGraphBuilder2)new CaptureGraphBuilder2();
            this.mediaControl = (IMediaControl)this.graphBuilder;
            this.videoWindow = (IVideoWindow)this.graphBuilder;
            DsError.ThrowExceptionForHR(hr);
        }

        /// <summary>
        /// The version is filled only on the YUY2 path; on the MJPG path, or when the device does
        /// not open, it stays default. The same index selects both the UVCService device and the
        /// entry in the DirectShow video input list.
        /// </summary>
        public UVC_VERSION_STRUCT openDevice(int index, out bool openState)
        {
            bool isOpen = uvcService.InitUVC(index) >= 0;
            UVC_VERSION_STRUCT version = default(UVC_VERSION_STRUCT);
            openState = isOpen;
            if (isOpen)
            {
                // YUY2 also sets the video mode, reads the version and switches the image mode to
                // IR before capturing; MJPG only starts the capture.
                switch (videoDataType)
                {
                    case VideoMode.YUY2:
                        {
                            DsDevice[] devices = DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice);
                            if (devices != null && devices.Length > index)
                            {
                                uvcService.UVCSetVideoMode(videoDataType);
                                uvcService.UVCGetVersion(out version);
                                uvcService.UVCSetImageMode(ImageMode.IR);
                                CaptureVideo(devices[index]);
                            }
                            else
                            {
                                Console.WriteLine("未找到设备信息");
                            }
                            break;
                        }
                    case VideoMode.MJPG:
                        {
                            DsDevice[] devices = DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice);
                            if (devices != null && devices.Length > index)
                            {
                                CaptureVideo(devices[index]);
                            }
                            else
                            {
                                Console.WriteLine("未找到设备信息");
                            }
                            break;
                        }
                }
                openState = this.mediaControl != null;//false when no capture graph runs
            }
            return version;
        }

        /// <summary>
        /// Returns the index of the first device named UVC Camera when InitUVC succeeds on it,
        /// otherwise -1. The search stops at the first name match even when that initialization
        /// fails.
        /// </summary>
        public int FindeDevice()
        {
            int result = -1;
            string[] devices = getDevices();
            if (devices != null)
            {
                for (int i = 0; i < devices.Length; i++)
                {
                    if (devices[i] == "UVC Camera")
                    {
                        if (uvcService.InitUVC(i) >= 0)
                        {
                            return i;
                        }
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Steps run in this order: attach the builder to the graph, add the source and grabber,
        /// pick a format from the source's first output pin, render the preview path from source to
        /// grabber, record the stride, set up the video window, register the graph in the running
        /// object table, and run. Any exception is written to the console and tears the graph down
        /// through CloseInterfaces, leaving mediaControl null. The finally block releases only the
        /// local filter references, since the graph holds its own references to the filters added
        /// to it.
        /// </summary>
        public void CaptureVideo(DsDevice device)
        {
            int hr = 0;
            IBaseFilter sourceFilter = null;
            ISampleGrabber sampleGrabber = null;
            try
            {
                StopFlag = false;
                GetInterfaces();
                hr = this.captureGraphBuilder.SetFiltergraph(this.graphBuilder);
                DsError.ThrowExceptionForHR(hr);

                sourceFilter = SelectCaptureDevice(device);
                hr = this.graphBuilder.AddFilter(sourceFilter, "Video Capture");
                DsError.ThrowExceptionForHR(hr);

                sampleGrabber = new SampleGrabber() as ISampleGrabber;
                ConfigureSampleGrabber(sampleGrabber);
                hr = this.graphBuilder.AddFilter(sampleGrabber as IBaseFilter, "Frame Callback");
                DsError.ThrowExceptionForHR(hr);

                IPin outputPin = DsFindPin.ByDirection(sourceFilter, PinDirection.Output, 0);
                List<VideoInfoHeader> resolutions = GetResolutionsAvailable(outputPin);
                if (Marshal.IsComObject(outputPin))
                    Marshal.ReleaseComObject(outputPin);
                // Defaults to the first listed format. The loop replaces it with the first format
                // wider than 100 whose width equals _previewWidth, which is 640 by default.
                VideoInfoHeader selected = resolutions[0];
                foreach (VideoInfoHeader item in resolutions)
                {
                    if (item.BmiHeader.Width > 100 && _previewWidth == item.BmiHeader.Width)
                    {
                        selected = item;
                        break;
                    }
                }
                // Width and height are only checked for being positive; the selected header's own
                // size is what gets applied.
                SetConfigParams(this.captureGraphBuilder, sourceFilter, _previewFPS, _previewWidth, _previewHeight, selected);

                hr = this.captureGraphBuilder.RenderStream(PinCategory.Preview, MediaType.Video, sourceFilter, sampleGrabber as IBaseFilter, null);
                DsError.ThrowExceptionForHR(hr);

                // Must follow RenderStream, because the grabber has a connected media type only
                // once it is connected.
                SaveSizeInfo(sampleGrabber);
                SetupVideoWindow();

                // Registers the graph in the running object table, where graph tools can inspect
                // it while it runs; CloseInterfaces disposes the entry.
                this.rot = new DsROTEntry(this.graphBuilder);
                hr = this.mediaControl.Run();
                DsError.ThrowExceptionForHR(hr);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                CloseInterfaces();
            }
            finally
            {
                if (sourceFilter != null && Marshal.IsComObject(sourceFilter))
                {
                    Marshal.ReleaseComObject(sourceFilter);
                    sourceFilter = null;
                }
                if (sampleGrabber != null && Marshal.IsComObject(sampleGrabber))
                {
                    Marshal.ReleaseComObject(sampleGrabber);
                    sampleGrabber = null;
                }
            }
        }

        private IBaseFilter SelectCaptureDevice(DsDevice device)
        {
            object source = null;
            Guid iid = typeof(IBaseFilter).GUID;
            device.Mon.BindToObject(null, null, ref iid, out source);
            return (IBaseFilter)source;
        }

        /// <summary>
        /// Limits the grabber to video of the chosen subtype with a VideoInfo format, then
        /// registers this object as its callback. Mode 1 selects BufferCB, so frames arrive there
        /// and not in SampleCB.
        /// </summary>
        private void ConfigureSampleGrabber(ISampleGrabber sampleGrabber)
        {
            AMMediaType media = new AMMediaType();
            media.majorType = MediaType.Video;
            switch (videoDataType)
            {
                case VideoMode.YUY2:
                    media.subType = MediaSubType.YUY2;
                    break;
                case VideoMode.MJPG:
                    media.subType = MediaSubType.MJPG;
                    break;
            }
            media.formatType = FormatType.VideoInfo;
            int hr = sampleGrabber.SetMediaType(media);
            DsError.ThrowExceptionForHR(hr);
            DsUtils.FreeAMMediaType(media);
            media = null;

            hr = sampleGrabber.SetCallback(this, 1);
            DsError.ThrowExceptionForHR(hr);
        }

        /// <summary>
        /// Reads every capability of the pin into a list of VideoInfoHeader, in the order the pin
        /// reports them. Each pass allocates and frees its own capability buffer and media type;
        /// the finally block frees whatever is left if a pass throws.
        /// </summary>
        private static List<VideoInfoHeader> GetResolutionsAvailable(IPin pinOutput)
        {
            int hr = 0;
            List<VideoInfoHeader> list = new List<VideoInfoHeader>();
            AMMediaType media = null;
            IntPtr pSCC = IntPtr.Zero;
            try
            {
                IAMStreamConfig streamConfig = pinOutput as IAMStreamConfig;
                hr = streamConfig.SetFormat(null);
                DsError.ThrowExceptionForHR(hr);

                int count = 0;
                int size = 0;
                hr = streamConfig.GetNumberOfCapabilities(out count, out size);
                DsError.ThrowExceptionForHR(hr);

                for (int i = 0; i < count; i++)
                {
                    pSCC = Marshal.AllocCoTaskMem(size);
                    streamConfig.GetStreamCaps(i, out media, pSCC);
                    VideoInfoHeader header = new VideoInfoHeader();
                    Marshal.PtrToStructure(media.formatPtr, header);
                    list.Add(header);
                    FreeSCCMemory(ref pSCC);
                    FreeMediaType(ref media);
                }
            }
            finally
            {
                FreeSCCMemory(ref pSCC);
                FreeMediaType(ref media);
            }
            return list;
        }

        /// <summary>
        /// Frees only a non-zero pointer and then zeroes it, so a second call does nothing.
        /// </summary>
        private static void FreeSCCMemory(ref IntPtr pSCC)
        {
            if (pSCC == IntPtr.Zero)
                return;
            Marshal.FreeCoTaskMem(pSCC);
            pSCC = IntPtr.Zero;
        }

        /// <summary>
        /// Frees only a non-null media type and then nulls the reference, so a second call does
        /// nothing.
        /// </summary>
        private static void FreeMediaType(ref AMMediaType media_type)
        {
            if (media_type == null)
                return;
            DsUtils.FreeAMMediaType(media_type);
            media_type = null;
        }

        /// <summary>
        /// Copies the chosen header into the pin's current format, sets the frame time and subtype,
        /// and applies the result with SetFormat. AvgTimePerFrame is in 100-nanosecond units, so 30
        /// fps gives 10000000 / 30 = 333333. The width and height arguments only enable copying the
        /// header's size into _previewWidth and _previewHeight; their values are not used
        /// otherwise.
        /// </summary>
        private void SetConfigParams(ICaptureGraphBuilder2 capGraph, IBaseFilter capFilter, int iFrameRate, int iWidth, int iHeight, VideoInfoHeader header)
        {
            int hr;
            object config;
            AMMediaType media;

            hr = capGraph.FindInterface(PinCategory.Capture, MediaType.Video, capFilter, typeof(IAMStreamConfig).GUID, out config);
            IAMStreamConfig videoStreamConfig = config as IAMStreamConfig;
            if (videoStreamConfig == null)
            {
                throw new Exception("Failed to get IAMStreamConfig");
            }

            hr = videoStreamConfig.GetFormat(out media);
            DsError.ThrowExceptionForHR(hr);

            if (iFrameRate > 0)
            {
                header.AvgTimePerFrame = 10000000 / iFrameRate;
            }
            if (iWidth > 0)
            {
                _previewWidth = header.BmiHeader.Width;
            }
            if (iHeight > 0)
            {
                _previewHeight = header.BmiHeader.Height;
            }

            // Overwrites the format block with the selected header, so resolution and frame time
            // come from the chosen capability.
            Marshal.StructureToPtr(header, media.formatPtr, false);
            switch (videoDataType)
            {
                case VideoMode.YUY2:
                    media.subType = MediaSubType.YUY2;
                    break;
                case VideoMode.MJPG:
                    media.subType = MediaSubType.MJPG;
                    break;
            }

            hr = videoStreamConfig.SetFormat(media);
            DsError.ThrowExceptionForHR(hr);

            DsUtils.FreeAMMediaType(media);
            media = null;
        }

        private void SaveSizeInfo(ISampleGrabber sampleGrabber)
        {
            int hr;
            AMMediaType media = new AMMediaType();
            hr = sampleGrabber.GetConnectedMediaType(media);
            DsError.ThrowExceptionForHR(hr);

            if (media.formatType != FormatType.VideoInfo || media.formatPtr == IntPtr.Zero)
            {
                throw new NotSupportedException("Unknown Grabber Media Format");
            }

            VideoInfoHeader header = (VideoInfoHeader)Marshal.PtrToStructure(media.formatPtr, typeof(VideoInfoHeader));
            // Stride is width times bytes per pixel; for 16-bit YUY2 at 640 pixels wide, that is
            // 640 * 2 = 1280 bytes.
            _previewStride = _previewWidth * (header.BmiHeader.BitCount / 8);

            DsUtils.FreeAMMediaType(media);
            media = null;
        }

        /// <summary>
        /// Gives the graph's video window no owner, a child window style and no automatic showing,
        /// and places it at 0,0 with the zero size of a default Rectangle.
        /// </summary>
        public void SetupVideoWindow()
        {
            int hr = 0;
            hr = this.videoWindow.put_Owner(IntPtr.Zero);
            DsError.ThrowExceptionForHR(hr);

            hr = this.videoWindow.put_WindowStyle(WindowStyle.Child);
            DsError.ThrowExceptionForHR(hr);

            hr = this.videoWindow.put_AutoShow(OABool.False);
            DsError.ThrowExceptionForHR(hr);

            Rectangle rect = default(Rectangle);
            hr = this.videoWindow.SetWindowPosition(0, 0, rect.Width, rect.Height);
            DsError.ThrowExceptionForHR(hr);
        }

        /// <summary>
        /// Sets StopFlag first so frames still arriving stop raising IrRawEvent. It then pauses and
        /// stops the graph, hides the window, removes the running object table entry and releases
        /// each interface. Every field is checked for null and then nulled, so a repeated call only
        /// sets the flag and writes the mediaControl message.
        /// </summary>
        public void CloseInterfaces()
        {
            StopFlag = true;
            if (this.mediaControl != null)
            {
                this.mediaControl.Pause();
                this.mediaControl.StopWhenReady();
            }
            else
            {
                Console.WriteLine("mediaControl == null");
            }

            if (this.videoWindow != null)
            {
                this.videoWindow.put_Visible(OABool.False);
                this.videoWindow.put_Owner(IntPtr.Zero);
            }

            if (this.rot != null)
            {
                this.rot.Dispose();
                this.rot = null;
            }

            if (this.mediaControl != null && Marshal.IsComObject(this.mediaControl))
                Marshal.ReleaseComObject(this.mediaControl);
            this.mediaControl = null;
            if (this.videoWindow != null && Marshal.IsComObject(this.videoWindow))
                Marshal.ReleaseComObject(this.videoWindow);
            this.videoWindow = null;
            if (this.graphBuilder != null && Marshal.IsComObject(this.graphBuilder))
                Marshal.ReleaseComObject(this.graphBuilder);
            this.graphBuilder = null;
            if (this.captureGraphBuilder != null && Marshal.IsComObject(this.captureGraphBuilder))
                Marshal.ReleaseComObject(this.captureGraphBuilder);
            this.captureGraphBuilder = null;
        }

        /// <summary>
        /// Receives no frames, because ConfigureSampleGrabber routes them to BufferCB.
        /// </summary>
        public int SampleCB(double SampleTime, IMediaSample pSample)
        {
            return 0;
        }

        /// <summary>
        /// DirectShow calls this on the graph's streaming thread, so IrRawEvent handlers run there
        /// too. Each frame is copied into a new array of BufferLen bytes, which stays valid for
        /// handlers after the native buffer is reused.
        /// </summary>
        public int BufferCB(double SampleTime, IntPtr pBuffer, int BufferLen)
        {
            if (!StopFlag)
            {
                byte[] bytes = new byte[BufferLen];
                Marshal.Copy(pBuffer, bytes, 0, bytes.Length);
                if (IrRawEvent != null)
                {
                    IrRawEvent(this, bytes);
                }
            }
            return 0;
        }
    }
}

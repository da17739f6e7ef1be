// Stands in for DirectShowLib (the .NET interop library over Windows DirectShow): only the members USBCamTools calls,
// as plain C# types. The one capture device is the Camera stand-in; running its graph starts a thread that hands
// each frame to the sample grabber's ISampleGrabberCB.BufferCB at the camera's frame rate. No video window is shown.
// If the thread that runs the graph has a SynchronizationContext (a WinForms UI thread), BufferCB is called through it
// (Send), so the callback's drawing stays on the UI thread: libgdiplus text drawing under Mono is not thread-safe.
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace DirectShowLib
{
    public interface IBaseFilter { }
    public interface IPin { }
    public interface IMediaSample { }

    public interface ISampleGrabberCB
    {
        int SampleCB(double SampleTime, IMediaSample pSample);
        int BufferCB(double SampleTime, IntPtr pBuffer, int BufferLen);
    }

    public interface IGraphBuilder
    {
        int AddFilter(IBaseFilter pFilter, string pName);
    }

    public interface IFilterGraph2 : IGraphBuilder { }

    public interface ICaptureGraphBuilder2
    {
        int SetFiltergraph(IGraphBuilder pfg);
        int RenderStream(Guid PinCategory, Guid MediaType, object pSource, IBaseFilter pfCompressor, IBaseFilter pfRenderer);
        int FindInterface(Guid pCategory, Guid pType, IBaseFilter pbf, Guid riid, out object ppint);
    }

    public interface IMediaControl
    {
        int Run();
        int Pause();
        int StopWhenReady();
    }

    public interface IVideoWindow
    {
        int put_Owner(IntPtr Owner);
        int put_WindowStyle(WindowStyle WindowStyle);
        int put_AutoShow(OABool AutoShow);
        int SetWindowPosition(int Left, int Top, int Width, int Height);
        int put_Visible(OABool Visible);
    }

    public interface ISampleGrabber
    {
        int SetMediaType(AMMediaType pmt);
        int SetCallback(ISampleGrabberCB pCallback, int WhichMethodToCallback);
        int GetConnectedMediaType(AMMediaType pmt);
    }

    public interface IAMStreamConfig
    {
        int SetFormat(AMMediaType pmt);
        int GetFormat(out AMMediaType pmt);
        int GetNumberOfCapabilities(out int piCount, out int piSize);
        int GetStreamCaps(int iIndex, out AMMediaType ppmt, IntPtr pSCC);
    }

    public enum PinDirection { Output }
    public enum WindowStyle { Child = 0x40000000 }
    public enum OABool { False = 0 }

    public static class FilterCategory
    {
        public static readonly Guid VideoInputDevice = new Guid("6a0b1c2e-3f40-4d51-8e62-7a8b9c0d1e21");
    }

    public static class PinCategory
    {
        public static readonly Guid Capture = new Guid("6a0b1c2e-3f40-4d51-8e62-7a8b9c0d1e22");
        public static readonly Guid Preview = new Guid("6a0b1c2e-3f40-4d51-8e62-7a8b9c0d1e23");
    }

    public static class FormatType
    {
        public static readonly Guid VideoInfo = new Guid("6a0b1c2e-3f40-4d51-8e62-7a8b9c0d1e24");
    }

    /// <summary>FOURCC media types (FOURCC-0000-0010-8000-00aa00389b71)</summary>
    public static class MediaType
    {
        public static readonly Guid Video = new Guid("73646976-0000-0010-8000-00aa00389b71");
    }

    public static class MediaSubType
    {
        public static readonly Guid YUY2 = new Guid("32595559-0000-0010-8000-00aa00389b71");
        public static readonly Guid MJPG = new Guid("47504a4d-0000-0010-8000-00aa00389b71");
    }

    public class AMMediaType
    {
        public Guid majorType;
        public Guid subType;
        public Guid formatType;
        public IntPtr formatPtr;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct BitmapInfoHeader
    {
        public int Width;
        public int Height;
        public short BitCount;
    }

    [StructLayout(LayoutKind.Sequential)]
    public class VideoInfoHeader
    {
        public BitmapInfoHeader BmiHeader;
        public long AvgTimePerFrame;
    }

    public static class DsError
    {
        public static void ThrowExceptionForHR(int hr)
        {
            // Here any negative HR gives a COMException with a fixed message, whereas
            // DirectShowLib looks up the DirectShow error text for the code.
            if (hr < 0)
                throw new COMException("DirectShow error", hr);
        }
    }

    public static class DsUtils
    {
        public static void FreeAMMediaType(AMMediaType mediaType)
        {
            if (mediaType.formatPtr != IntPtr.Zero)
                Marshal.FreeCoTaskMem(mediaType.formatPtr);
            mediaType.formatPtr = IntPtr.Zero;
        }

        internal static AMMediaType Video(AMMediaType media, Guid subType, VideoInfoHeader format)
        {
            media.majorType = MediaType.Video;
            media.subType = subType;
            media.formatType = FormatType.VideoInfo;
            media.formatPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(VideoInfoHeader)));
            Marshal.StructureToPtr(format, media.formatPtr, false);
            return media;
        }
    }

    public static class DsFindPin
    {
        public static IPin ByDirection(IBaseFilter vSource, PinDirection vDir, int iIndex)
        {
            CaptureFilter source = vSource as CaptureFilter;
            return source != null && iIndex == 0 ? source.Output : null;
        }
    }

    public class DsDevice
    {
        public CameraMoniker Mon { get; private set; }

        public static DsDevice[] GetDevicesOfCat(Guid category)
        {
            Camera camera = category == FilterCategory.VideoInputDevice ? Camera.Find() : null;
            return camera == null ? new DsDevice[0] : new DsDevice[] { new DsDevice { Mon = new CameraMoniker(camera) } };
        }
    }

    public class CameraMoniker
    {
        private readonly Camera camera;

        internal CameraMoniker(Camera camera)
        {
            this.camera = camera;
        }

        public void BindToObject(object pbc, object pmkToLeft, ref Guid riidResult, out object ppvResult)
        {
            ppvResult = riidResult == typeof(IBaseFilter).GUID ? new CaptureFilter(camera) : null;
        }
    }

    /// <summary>DsROTEntry registers a graph for outside graph viewers; there are none here, it only holds the graph.</summary>
    public class DsROTEntry : IDisposable
    {
        private IGraphBuilder graph;

        public DsROTEntry(IGraphBuilder graph)
        {
            this.graph = graph;
        }

        public void Dispose()
        {
            graph = null;
        }
    }

    /// <summary>the camera's source filter; its one output pin offers the camera's single YUY2 format</summary>
    internal class CaptureFilter : IBaseFilter
    {
        public readonly Camera Camera;
        public readonly OutputPin Output;

        public CaptureFilter(Camera camera)
        {
            Camera = camera;
            Output = new OutputPin(camera);
        }
    }

    internal class OutputPin : IPin, IAMStreamConfig
    {
        private readonly VideoInfoHeader cameraFormat = new VideoInfoHeader();
        public VideoInfoHeader Format;

        public OutputPin(Camera camera)
        {
            cameraFormat.BmiHeader.Width = camera.Width;
            cameraFormat.BmiHeader.Height = camera.Rows;
            cameraFormat.BmiHeader.BitCount = 16;
            cameraFormat.AvgTimePerFrame = 10000000 / camera.Fps;
            Format = cameraFormat;
        }

        public int SetFormat(AMMediaType pmt)
        {
            Format = pmt == null ? cameraFormat : (VideoInfoHeader)Marshal.PtrToStructure(pmt.formatPtr, typeof(VideoInfoHeader));
            return 0;
        }

        public int GetFormat(out AMMediaType pmt)
        {
            pmt = DsUtils.Video(new AMMediaType(), MediaSubType.YUY2, Format);
            return 0;
        }

        public int GetNumberOfCapabilities(out int piCount, out int piSize)
        {
            piCount = 1;
            piSize = Marshal.SizeOf(typeof(VideoInfoHeader));
            return 0;
        }

        public int GetStreamCaps(int iIndex, out AMMediaType ppmt, IntPtr pSCC)
        {
            // This ignores iIndex and leaves pSCC unwritten, whereas DirectShow fills the
            // capabilities structure for the requested index.
            ppmt = DsUtils.Video(new AMMediaType(), MediaSubType.YUY2, cameraFormat);
            return 0;
        }
    }

    public class SampleGrabber : ISampleGrabber, IBaseFilter
    {
        internal Guid SubType;
        internal ISampleGrabberCB Callback;
        internal OutputPin Connected;

        public int SetMediaType(AMMediaType pmt)
        {
            // Only the subtype is kept and the major and format types are ignored, whereas
            // DirectShow's sample grabber matches against the whole media type.
            SubType = pmt.subType;
            return 0;
        }

        /// <summary>the stand-in delivers whole buffers: BufferCB (WhichMethodToCallback 1)</summary>
        public int SetCallback(ISampleGrabberCB pCallback, int WhichMethodToCallback)
        {
            // WhichMethodToCallback is ignored here. Even 0, which selects SampleCB in DirectShow,
            // gets BufferCB.
            Callback = pCallback;
            return 0;
        }

        public int GetConnectedMediaType(AMMediaType pmt)
        {
            if (Connected == null)
                return -1;
            DsUtils.Video(pmt, SubType, Connected.Format);
            return 0;
        }
    }

    public class CaptureGraphBuilder2 : ICaptureGraphBuilder2
    {
        private FilterGraph graph;

        public int SetFiltergraph(IGraphBuilder pfg)
        {
            graph = pfg as FilterGraph;
            return graph == null ? -1 : 0;
        }

        /// <summary>connects the camera's output to the sample grabber, if the grabber takes the camera's YUY2</summary>
        public int RenderStream(Guid PinCategory, Guid MediaType, object pSource, IBaseFilter pfCompressor, IBaseFilter pfRenderer)
        {
            CaptureFilter source = pSource as CaptureFilter;
            SampleGrabber grabber = pfCompressor as SampleGrabber;
            // PinCategory, MediaType and pfRenderer are ignored, and no renderer or intermediate
            // filter is ever added. DirectShow's builder would insert filters as needed.
            if (graph == null || source == null || grabber == null || grabber.SubType != MediaSubType.YUY2)
                return -1;
            grabber.Connected = source.Output;
            graph.Source = source;
            graph.Grabber = grabber;
            return 0;
        }

        public int FindInterface(Guid pCategory, Guid pType, IBaseFilter pbf, Guid riid, out object ppint)
        {
            // The category and type are ignored: any IAMStreamConfig request on the camera filter
            // returns its one output pin.
            ppint = riid == typeof(IAMStreamConfig).GUID ? DsFindPin.ByDirection(pbf, PinDirection.Output, 0) : null;
            return ppint == null ? -1 : 0;
        }
    }

    public class FilterGraph : IFilterGraph2, IMediaControl, IVideoWindow
    {
        internal CaptureFilter Source;
        internal SampleGrabber Grabber;
        private volatile Thread stream;

        public int AddFilter(IBaseFilter pFilter, string pName)
        {
            // The filter is not recorded. The graph's source and grabber are set only by
            // RenderStream, whereas DirectShow adds the filter to the graph.
            return pFilter == null ? -1 : 0;
        }

        /// <summary>starts the thread that hands the camera's frames to the grabber's BufferCB (through the caller's context, if any)</summary>
        public int Run()
        {
            if (Source == null || Grabber == null)
                return -1;
            if (stream == null)
            {
                SynchronizationContext context = SynchronizationContext.Current;
                stream = new Thread(() => Stream(context));
                stream.IsBackground = true;
                stream.Start();
            }
            return 0;
        }

        public int Pause()
        {
            // Pause does the same as StopWhenReady here: both only clear the thread field, which
            // ends the streaming loop after its current frame. DirectShow keeps paused and stopped
            // as distinct graph states. A later Run starts a fresh thread whose frame count and
            // sample times begin again at zero.
            stream = null;
            return 0;
        }

        public int StopWhenReady()
        {
            stream = null;
            return 0;
        }

        private void Stream(SynchronizationContext context)
        {
            long frameTime = Source.Output.Format.AvgTimePerFrame;
            int length = Source.Output.Format.BmiHeader.Width * Source.Output.Format.BmiHeader.Height * 2;
            IntPtr buffer = Marshal.AllocHGlobal(length);
            try
            {
                for (long i = 0; stream == Thread.CurrentThread; i++)
                {
                    byte[] frame = Source.Camera.ReadFrame(i);
                    Marshal.Copy(frame, 0, buffer, Math.Min(frame.Length, length));
                    if (Grabber.Callback != null)
                    {
                        double time = i * frameTime / 1e7;
                        if (context == null)
                            Grabber.Callback.BufferCB(time, buffer, length);
                        else
                            context.Send(state => Grabber.Callback.BufferCB(time, buffer, length), null);
                    }
                    Thread.Sleep((int)(frameTime / 10000));
                }
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        public int put_Owner(IntPtr Owner)
        {
            // These IVideoWindow calls only return 0, so no window is created, parented, placed or
            // shown. DirectShow's video window follows each of them.
            return 0;
        }

        public int put_WindowStyle(WindowStyle WindowStyle)
        {
            return 0;
        }

        public int put_AutoShow(OABool AutoShow)
        {
            return 0;
        }

        public int SetWindowPosition(int Left, int Top, int Width, int Height)
        {
            return 0;
        }

        public int put_Visible(OABool Visible)
        {
            return 0;
        }
    }
}

// Stands in for UVCService, the camera maker's USB (UVC) camera SDK: only the members the program calls.
// The camera is the DirectShowLib.Camera stand-in (the .vir named by IRCAMERA_VIR); the structs have the
// byte layouts of IRMeterLibrary.IR160struct's (the program copies them byte for byte), naming only the fields it uses.
using System;
using System.IO;
using System.Runtime.InteropServices;
using DirectShowLib;

namespace UVCService
{
    public enum VideoMode { YUY2, MJPG, RGB565, YUV422 = YUY2 }
    public enum ImageMode { IR }
    /// <summary>camera palettes; the program passes its palette numbers (IR_Header_t.Color)</summary>
    public enum IRPalette { Normal }

    public struct UVC_VERSION_STRUCT
    {
        public int ir_ad_width;
        public int ir_ad_height;
    }

    /// <summary>layout of File_Para_t (160 B)</summary>
    public struct File_Para_t
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 106)]
        private byte[] res0;
        public ushort TypeNum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 52)]
        private byte[] res1;
    }

    /// <summary>layout of IR_Header_t (256 B)</summary>
    public struct IR_Header_t
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 37)]
        private byte[] res0;
        public byte Emiss;
        public ushort Dist;
        public ushort Env;
        public byte Humid;
        private byte res1;
        public ushort Ref_Temp;
        public ushort Offset_Temp;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
        private byte[] res2;
        public ushort Color;
        public ushort FPGA_Level;
        public ushort FPGA_Span;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 13)]
        private byte[] res3;
        public byte templibtype;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 158)]
        private byte[] res4;
    }

    public struct Temp_Tab_t
    {
        public uint ad_num;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60, ArraySubType = UnmanagedType.U2)]
        public ushort[] ad;
        public uint temp_num;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.I2)]
        public short[] temp;
    }

    /// <summary>layout of Image_Para_t (IR_Header_t, IR_Para_t of 1280 B, Temp_Tab_t)</summary>
    public struct Image_Para_t
    {
        public IR_Header_t IR_Header;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1280)]
        private byte[] IR_Para;
        public Temp_Tab_t Temp_Tab;
    }

    public class UVCServiceClass
    {
        public Image_Para_t UVCImg_para;
        public File_Para_t file_para;
        private Camera camera;

        public string[] GetUVCDevices()
        {
            return Camera.Find() == null ? new string[0] : new string[] { "UVC Camera" };
        }

        /// <summary>opens camera index; reads its file and image parameters. &lt; 0: no such camera</summary>
        public int InitUVC(int index)
        {
            camera = index == 0 ? Camera.Find() : null;
            if (camera == null)
                return -1;
            file_para = (File_Para_t)BytesToStruct(camera.Read(0, Marshal.SizeOf(typeof(File_Para_t))), typeof(File_Para_t));
            UVCImg_para = (Image_Para_t)BytesToStruct(camera.Read(camera.VideoHead + 256, Marshal.SizeOf(typeof(Image_Para_t))), typeof(Image_Para_t));
            return 0;
        }

        /// <summary>the stand-in camera streams YUY2 only: 0 for it, -1 for a mode it has not</summary>
        public int UVCSetVideoMode(VideoMode mode)
        {
            return mode == VideoMode.YUY2 ? 0 : -1;
        }

        /// <summary>the stand-in camera sends IR frames only: 0 for them, -1 for a mode it has not</summary>
        public int UVCSetImageMode(ImageMode mode)
        {
            return mode == ImageMode.IR ? 0 : -1;
        }

        /// <summary>sets the camera's palette: the frames it sends from now on carry it in IR_Header_t.Color</summary>
        public int UVCSystemSet(IRPalette palette)
        {
            Camera.Palette = (int)palette;
            return 0;
        }

        public void UVCGetVersion(out UVC_VERSION_STRUCT version)
        {
            version.ir_ad_width = camera.Width;
            version.ir_ad_height = camera.Height;
        }

        /// <summary>
        /// starts a .vir recording: File_Para_t, two Type_Data_t (VIDEO_HEAD, TYPE_DEFINE), IR_Video_Header (2048 B);
        /// the frames (AD, IR_Header_t, Temp_Tab_t) are appended after it by the caller
        /// </summary>
        public void UVC_Video_AddHeader(string fileName)
        {
            File_Para_t para = file_para;
            para.TypeNum = 2;
            byte[] paraBytes = StructToBytes(para);
            byte[] image = StructToBytes(UVCImg_para);
            using (BinaryWriter bw = new BinaryWriter(File.Create(fileName)))
            {
                bw.Write(paraBytes);
                bw.Write(Camera.VIDEO_HEAD); bw.Write(paraBytes.Length + 32); bw.Write(2048); bw.Write(0);
                bw.Write(Camera.TYPE_DEFINE); bw.Write(0); bw.Write(0); bw.Write(0);//pointer, length: UVC_Video_AddEnd
                bw.Write((ushort)0); bw.Write((ushort)camera.Fps); bw.Write(0u);//Ver, Fps, VideoLength: UVC_Video_AddEnd
                bw.Write(new byte[248]);
                bw.Write(image);
                bw.Write(new byte[2048 - 256 - image.Length]);
            }
        }

        /// <summary>ends a .vir recording: frame count into the video header, user data as the TYPE_DEFINE block</summary>
        public void UVC_Video_AddEnd(string fileName, long frames, byte[] user)
        {
            if (user == null)
                user = new byte[0];
            using (BinaryWriter bw = new BinaryWriter(new FileStream(fileName, FileMode.Open, FileAccess.Write)))
            {
                int end = (int)bw.Seek(0, SeekOrigin.End);
                bw.Write(user);
                bw.Seek(Marshal.SizeOf(typeof(File_Para_t)) + 16 + 4, SeekOrigin.Begin);
                bw.Write(end); bw.Write(user.Length);
                bw.Seek(Marshal.SizeOf(typeof(File_Para_t)) + 32 + 4, SeekOrigin.Begin);
                bw.Write((uint)frames);
            }
        }

        private static byte[] StructToBytes(object structObj)
        {
            byte[] bytes = new byte[Marshal.SizeOf(structObj)];
            IntPtr buffer = Marshal.AllocHGlobal(bytes.Length);
            try
            {
                Marshal.StructureToPtr(structObj, buffer, false);
                Marshal.Copy(buffer, bytes, 0, bytes.Length);
                return bytes;
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        private static object BytesToStruct(byte[] bytes, Type type)
        {
            IntPtr buffer = Marshal.AllocHGlobal(bytes.Length);
            try
            {
                Marshal.Copy(bytes, 0, buffer, bytes.Length);
                return Marshal.PtrToStructure(buffer, type);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }
    }
}

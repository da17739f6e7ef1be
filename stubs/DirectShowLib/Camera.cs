// Stands in for the USB thermal camera itself (the device that DirectShow streams and UVCService controls):
// it exists only when the environment variable IRCAMERA_VIR names a .vir file, whose frames it replays in a loop.
using System;
using System.IO;

namespace DirectShowLib
{
    public class Camera
    {
        /// <summary>Type_Data_t.type of the video header block (IRMeterLibrary.IR160struct.DataType.VIDEO_HEAD)</summary>
        public const uint VIDEO_HEAD = 10;
        /// <summary>Type_Data_t.type of the user data block (IRMeterLibrary.IR160struct.DataType.TYPE_DEFINE)</summary>
        public const uint TYPE_DEFINE = 5;
        /// <summary>palette the camera writes into each frame's IR_Header_t.Color (set through UVCService); -1 = the file's own</summary>
        public static int Palette = -1;

        public readonly string Path;
        public readonly int Width;
        public readonly int Height;
        public readonly int Fps;
        public readonly long FrameCount;
        /// <summary>offset of the VIDEO_HEAD block (IR_Video_Header, Image_Para_t at +256, frames from +2048)</summary>
        public readonly int VideoHead;

        public static Camera Find()
        {
            string path = Environment.GetEnvironmentVariable("IRCAMERA_VIR");
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return null;
            Camera camera = new Camera(path);
            return camera.VideoHead > 0 && camera.Fps > 0 && camera.FrameCount > 0 ? camera : null;
        }

        private Camera(string path)
        {
            Path = path;
            byte[] para = Read(0, 160);//File_Para_t
            Width = BitConverter.ToInt16(para, 100);
            Height = BitConverter.ToInt16(para, 102);
            int typeNum = BitConverter.ToUInt16(para, 106);
            byte[] types = Read(160, typeNum * 16);//Type_Data_t[]
            for (int i = 0; i < typeNum; i++)
            {
                if (BitConverter.ToUInt32(types, i * 16) == VIDEO_HEAD)
                    VideoHead = BitConverter.ToInt32(types, i * 16 + 4);
            }
            byte[] head = Read(VideoHead, 8);//IR_Video_Header: Ver, Fps, VideoLength
            Fps = BitConverter.ToUInt16(head, 2);
            FrameCount = BitConverter.ToUInt32(head, 4);
        }

        /// <summary>rows of the YUY2 picture (2 bytes a pixel) that carries one frame</summary>
        public int Rows
        {
            get { return Width >= 640 ? Height : Height + (512 + Width * 2 - 1) / (Width * 2); }
        }

        public byte[] Read(long offset, int length)
        {
            byte[] bytes = new byte[length];
            using (FileStream fs = new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                fs.Seek(offset, SeekOrigin.Begin);
                fs.Read(bytes, 0, length);
            }
            return bytes;
        }

        /// <summary>frame index (looping) as the camera sends it: AD, IR_Header_t, Temp_Tab_t in a Width x Rows YUY2 picture</summary>
        public byte[] ReadFrame(long index)
        {
            int adLen = Width * Height * 2;
            byte[] data = Read(VideoHead + 2048 + index % FrameCount * (adLen + 512), adLen + 512);
            byte[] frame = new byte[Width * Rows * 2];
            int header = Width >= 640 ? adLen - Width * 2 : adLen;//wide sensors send header and table in place of the last AD row
            Array.Copy(data, frame, header);
            Array.Copy(data, adLen, frame, header, 512);
            if (Palette >= 0)
                BitConverter.GetBytes((ushort)Palette).CopyTo(frame, header + 78);//IR_Header_t.Color
            return frame;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using IRMeterLibrary;

namespace InfraRead.Tests
{
    /// <summary>
    /// Writes synthetic thermal files with the library's own structs.
    /// .hir/.jpg: [JPEG][File_Para_t][16 x Type_Data_t][IR block: IR_Header_t, IR_Para_t, Temp_Tab_t, AD][visible, voice, info, TYPE_DEFINE if given][int32 JPEG length].
    /// .vir: [File_Para_t][16 x Type_Data_t][VIDEO_HEAD: IR_Video_Header, frames of AD + IR_Header_t + Temp_Tab_t][TYPE_DEFINE if given][int32 0].
    /// Pixel (x, y) of frame f has AD <see cref="Ad"/>; <see cref="TableTemp"/> is the file's table temperature of an AD.
    /// The header parameters are emissivity <c>emissPercent</c>, reflected/ambient 20 C, humidity 50 %, distance 2 m, offset 0.
    /// </summary>
    public static class TestFiles
    {
        public const int Width = 32;
        public const int Height = 24;

        /// <summary>Temperature table: AD -> tenths of a degree C (-20, 0, 20, 40, 60, 80 C), two slopes.</summary>
        public static readonly ushort[] TableAd = { 1000, 3000, 5000, 6000, 7000, 8000 };
        public static readonly short[] TableTenths = { -200, 0, 200, 400, 600, 800 };

        /// <summary>AD of pixel (x, y) in frame <paramref name="frame"/>: min 2000 at (0,0), max at (Width-1, Height-1).</summary>
        public static ushort Ad(int x, int y, int frame = 0)
        {
            // Frame f adds 10 to every AD. Frame 0 runs 2000..6250 and frame 2 runs 2020..6270.
            return (ushort)(2000 + 100 * x + 50 * y + 10 * frame);
        }

        /// <summary>Piecewise-linear table temperature in degrees C of an AD (emissivity 1, offset 0).</summary>
        public static double TableTemp(double ad)
        {
            int i = 0;
            // The loop stops at the last segment, so ADs beyond 8000 or below 1000 extrapolate the
            // end slopes. For example, 6250 lands on 6000..7000 and gives (400 + 250 * 200 / 1000)
            // / 10 = 45 C.
            while (i < TableAd.Length - 2 && ad > TableAd[i + 1])
                i++;
            return (TableTenths[i] + (ad - TableAd[i]) * (TableTenths[i + 1] - TableTenths[i]) / (TableAd[i + 1] - TableAd[i])) / 10.0;
        }

        /// <summary>A new empty directory under the system temp folder.</summary>
        public static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "InfraReadTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Writes a still image (.hir, or .jpg with the same layout); optional blocks: a visible JPEG of 2W x 2H in one
        /// <paramref name="visible"/> colour, a <paramref name="voice"/> block, an <paramref name="info"/> text and <paramref name="user"/> in TYPE_DEFINE.
        /// </summary>
        public static string WriteHir(string path, byte[] user = null, int emissPercent = 100, int frame = 0, Color? visible = null, byte[] voice = null, string info = null)
        {
            // The IR block holds the header, then the parameters, then the table, then the AD
            // data, in that order.
            byte[] block = Concat(Bytes(Header(emissPercent, frame)), Bytes(IrPara()), Bytes(Table()), AdBytes(frame));
            File.WriteAllBytes(path, Layout(Jpeg(Width, Height),
                (IR160struct.DataType.IR_DAT_NORMAL, block),
                (IR160struct.DataType.VL_DAT_NORMAL, visible == null ? null : Jpeg(2 * Width, 2 * Height, visible)),
                (IR160struct.DataType.IR_DAT_VOICE, voice),
                (IR160struct.DataType.IR_DAT_INFO, info == null ? null : System.Text.Encoding.ASCII.GetBytes(info)),
                (IR160struct.DataType.TYPE_DEFINE, user)));
            return path;
        }

        /// <summary>Writes a video of <paramref name="frames"/> frames; frame f has ADs <c>Ad(x, y, f)</c>; <paramref name="user"/> goes in a TYPE_DEFINE block.</summary>
        public static string WriteVir(string path, int frames, int fps = 25, int emissPercent = 100, byte[] user = null)
        {
            IR160struct.IR_Video_Header video = new IR160struct.IR_Video_Header();
            video.Ver = 1;
            video.Fps = (ushort)fps;
            video.VideoLength = (uint)frames;
            video.image_Para_T = ImagePara(emissPercent, 0);
            var parts = new List<byte[]> { Bytes(video) };
            // Each frame is its AD data, then its header, then its table.
            for (int f = 0; f < frames; f++)
            {
                parts.Add(AdBytes(f));
                parts.Add(Bytes(Header(emissPercent, f)));
                parts.Add(Bytes(Table()));
            }
            // A video has no leading JPEG, so the trailing length written is 0.
            File.WriteAllBytes(path, Layout(new byte[0], (IR160struct.DataType.VIDEO_HEAD, Concat(parts.ToArray())), (IR160struct.DataType.TYPE_DEFINE, user)));
            return path;
        }

        /// <summary>Image_Para_t (header, IR_Para_t, table) as the video header carries it.</summary>
        private static IR160struct.Image_Para_t ImagePara(int emissPercent = 100, int frame = 0)
        {
            IR160struct.Image_Para_t para = new IR160struct.Image_Para_t();
            para.IR_Header = Header(emissPercent, frame);
            para.IR_Para = IrPara();
            para.Temp_Tab = Table();
            return para;
        }

        private static IR160struct.File_Para_t FilePara(ushort typeNum)
        {
            IR160struct.File_Para_t para = new IR160struct.File_Para_t();
            para.Flag = new byte[8];
            System.Text.Encoding.ASCII.GetBytes("IRTEST").CopyTo(para.Flag, 0);
            para.Producer = "InfraRead test";
            para.Product_Date = "2026-01-01";
            para.Serial_Num = "0001";
            para.Version = "1";
            para.Save_Time = "2026-01-01 12:00";
            para.Image_Width = Width;
            para.Image_Height = Height;
            para.IR_Width = Width;
            para.IR_Height = Height;
            para.TypeNum = typeNum;
            para.Mix_IR_Zoom = 100;
            para.Mix_Visible_Zoom = 100;
            para.File_version = 1;
            para.reserved = new byte[30];
            return para;
        }

        public static IR160struct.IR_Header_t Header(int emissPercent = 100, int frame = 0)
        {
            IR160struct.IR_Header_t head = new IR160struct.IR_Header_t();
            head.Spot = new byte[16];
            head.Area = new byte[16];
            head.Line = new byte[2];
            head.ISO = new byte[2];
            head.Emiss = (byte)emissPercent;
            head.Dist = 2;
            head.Env = 1200;
            head.Humid = 50;
            head.Ref_Temp = 1200;
            head.Offset_Temp = 1000;
            head.Color = 0;
            // Level and span cover exactly this frame's AD range: 2000 and 4250 for frame 0.
            head.FPGA_Level = Ad(0, 0, frame);
            head.FPGA_Span = (ushort)(Ad(Width - 1, Height - 1, frame) - Ad(0, 0, frame));
            head.templibtype = 1;
            return head;
        }

        public static IR160struct.Temp_Tab_t Table()
        {
            IR160struct.Temp_Tab_t tab = new IR160struct.Temp_Tab_t();
            tab.ad = new ushort[60];
            tab.temp = new short[64];
            // The counts say how many table entries are used; the rest of the arrays stay 0.
            tab.ad_num = (uint)TableAd.Length;
            tab.temp_num = (uint)TableTenths.Length;
            TableAd.CopyTo(tab.ad, 0);
            TableTenths.CopyTo(tab.temp, 0);
            return tab;
        }

        /// <summary>The AD data of a frame, little-endian ushort, row-major.</summary>
        public static byte[] AdBytes(int frame = 0)
        {
            // Two bytes per pixel, row-major: pixel (x, y) is at offset (y * Width + x) * 2.
            byte[] bytes = new byte[Width * Height * 2];
            for (int y = 0; y < Height; y++)
                for (int x = 0; x < Width; x++)
                    BitConverter.GetBytes(Ad(x, y, frame)).CopyTo(bytes, (y * Width + x) * 2);
            return bytes;
        }

        public static byte[] Jpeg(int width, int height, Color? colour = null)
        {
            using (Bitmap bmp = new Bitmap(width, height))
            using (MemoryStream ms = new MemoryStream())
            {
                using (Graphics g = Graphics.FromImage(bmp))
                    g.Clear(colour ?? Color.Gray);
                bmp.Save(ms, ImageFormat.Jpeg);
                return ms.ToArray();
            }
        }

        public static byte[] Bytes(object obj)
        {
            return IRImageView.Tools.StructToBytes(obj);
        }

        private static IR160struct.IR_Para_t IrPara()
        {
            IR160struct.IR_Para_t para = new IR160struct.IR_Para_t();
            para.Spot = new IR160struct.Spot_Para_t[16];
            para.Area = new IR160struct.Area_Para_t[8];
            para.Line = new IR160struct.Line_Para_t[2];
            for (int i = 0; i < para.Spot.Length; i++)
            {
                para.Spot[i].Status = new byte[6];
                para.Spot[i].Reserved = new byte[3];
            }
            for (int i = 0; i < para.Area.Length; i++)
            {
                para.Area[i].Max_Status = new byte[6];
                para.Area[i].Min_Status = new byte[6];
                para.Area[i].Averg_Status = new byte[6];
                para.Area[i].Reserved = new byte[2];
            }
            for (int i = 0; i < para.Line.Length; i++)
            {
                para.Line[i].Status = new byte[6];
                para.Line[i].Reserved = new byte[5];
            }
            para.reserved = new byte[192];
            return para;
        }

        /// <summary>The file: JPEG, File_Para_t, the directory of the blocks given (null ones left out), the blocks, the JPEG length.</summary>
        private static byte[] Layout(byte[] jpeg, params (IR160struct.DataType type, byte[] data)[] blocks)
        {
            // Null blocks are dropped before pointers are assigned. This leaves no gaps in the
            // directory, and TypeNum counts only the blocks actually written.
            blocks = Array.FindAll(blocks, b => b.data != null);
            int typeLen = Marshal.SizeOf(typeof(IR160struct.Type_Data_t));
            IR160struct.Type_Data_t[] dir = new IR160struct.Type_Data_t[16];
            // The first block starts after the JPEG, File_Para_t and all 16 directory entries.
            // Unused entries stay zeroed but still take up space.
            int pointer = jpeg.Length + Marshal.SizeOf(typeof(IR160struct.File_Para_t)) + dir.Length * typeLen;
            for (int i = 0; i < blocks.Length; i++)
            {
                dir[i].type = (uint)blocks[i].type;
                dir[i].pointer = pointer;
                dir[i].length = blocks[i].data.Length;
                pointer += blocks[i].data.Length;
            }
            var parts = new List<byte[]> { jpeg, Bytes(FilePara((ushort)blocks.Length)) };
            foreach (IR160struct.Type_Data_t t in dir)
                parts.Add(Bytes(t));
            foreach (var block in blocks)
                parts.Add(block.data);
            // The trailing int32 JPEG length lets a reader find File_Para_t behind the JPEG.
            parts.Add(BitConverter.GetBytes(jpeg.Length));
            return Concat(parts.ToArray());
        }

        private static byte[] Concat(params byte[][] parts)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                foreach (byte[] part in parts)
                    ms.Write(part, 0, part.Length);
                return ms.ToArray();
            }
        }
    }
}

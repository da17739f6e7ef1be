// Stand-in for the camera maker's native temperature library (the "966" entry points behind FPGAFuntionClass966).
// Written from the calls in IRMeterLibrary/Irimage_data.cs; it does the work from the file's own data:
// - FPGA_open parses a .hir/.jpg ([JPEG][File_Para_t][16 x Type_Data_t][blocks][int32 JPEG length], pointers absolute;
//   IR block IR_DAT_NORMAL(_EX): IR_Header_t at p, Temp_Tab_t at p+1536, AD at p+1792) and keeps the bytes in memory.
// - Parameters from IR_Header_t: Emiss in %, Humid in %, Env/Ref_Temp/Offset_Temp as (degC + 100) * 10,
//   Dist in metres as it is (Irimage_data and IRVideoPictureBox copy the header Dist unscaled; PageImg shows it in "m").
// - Temp_Tab_t.temp[i] is in tenths of a degree C; table temperature = piecewise-linear over (ad[i] -> temp[i] / 10),
//   i < min(ad_num, temp_num), extended past both ends by the end segments.
// - Correction (radiometric, on T^4 in Kelvin): W = (Ttab+273.15)^4 is taken as e*Wobj + (1-e)*(Reflec+273.15)^4,
//   result = Wobj^(1/4) - 273.15 + Offset. Emissivity above 1 is read as percent, 0 as 1. Dist, Env and Humid
//   are kept and handed back but take no part (no atmosphere model). getAD is the exact inverse (rounded to the nearest AD).
// - Handle 0 is the video/camera context, filled by CalculateSetImageParam and setIRParaSetup(0, ...).
// - The body-temperature map (IR_USERDAT) is not supported: setImageMap answers false.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace IRMeterLibrary
{
    public static class FPGAFuntionClass966
    {
        private class Context
        {
            public byte[] File;
            public int IrPointer;
            public IR160struct.IR_Header_t Header;
            public IR160struct.Temp_Tab_t Tab;
            public IR160struct._IR_Para_Setup Para;
        }

        private const int TempTabOffset = 1536;
        private const int AdOffset = 1792;
        private static readonly object locker = new object();
        private static readonly Dictionary<uint, Context> contexts = new Dictionary<uint, Context> { { 0, new Context() } };
        private static uint nextHandle = 1;

        public static uint FPGA_open(string file)
        {
            try
            {
                Context ctx = new Context();
                ctx.File = System.IO.File.ReadAllBytes(file);
                IR160struct.Type_Data_t[] types = ReadDirectory(ctx.File, out IR160struct.File_Para_t para, out int jpegLen);
                foreach (IR160struct.Type_Data_t t in types)
                {
                    if (t.type == (uint)IR160struct.DataType.IR_DAT_NORMAL || t.type == (uint)IR160struct.DataType.IR_DAT_NORMAL_EX)
                        ctx.IrPointer = t.pointer;
                }
                if (ctx.IrPointer <= 0 || ctx.IrPointer + AdOffset + para.IR_Width * para.IR_Height * 2 > ctx.File.Length - 4)
                    return 0;
                ctx.Header = ToStruct<IR160struct.IR_Header_t>(ctx.File, ctx.IrPointer);
                ctx.Tab = ToStruct<IR160struct.Temp_Tab_t>(ctx.File, ctx.IrPointer + TempTabOffset);
                if (Math.Min(Math.Min(ctx.Tab.ad_num, ctx.Tab.temp_num), 60) < 2)
                    return 0;
                ctx.Para = ParaFromHeader(ctx.Header);
                lock (locker)
                {
                    uint handle = nextHandle++;
                    contexts[handle] = ctx;
                    return handle;
                }
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public static int FPGA_close(uint handle)
        {
            lock (locker)
            {
                return handle != 0 && contexts.Remove(handle) ? 0 : -1;
            }
        }

        public static IR160struct._IR_Para_Setup getIRParaSetup(uint handle)
        {
            Context ctx = Get(handle);
            return ctx == null ? new IR160struct._IR_Para_Setup() : ctx.Para;
        }

        public static void setIRParaSetup(uint handle, IR160struct._IR_Para_Setup para)
        {
            Context ctx = Get(handle);
            if (ctx != null)
                ctx.Para = para;
        }

        public static void CalculateSetImageParam(IR160struct.Image_Para_t param)
        {
            Context ctx = Get(0);
            ctx.Header = param.IR_Header;
            ctx.Tab = param.Temp_Tab;
        }

        public static float CalculateGetSpotTemp(uint handle, int ad, float emiss, float dist, float offset, float env, float humid, float reflec)
        {
            Context ctx = Get(handle);
            if (ctx == null)
                return 0;
            double w = Math.Pow(Math.Max(TableTemp(ctx.Tab, ad) + 273.15, 0), 4);
            double e = Emissivity(emiss);
            double wobj = Math.Max((w - (1 - e) * Math.Pow(reflec + 273.15, 4)) / e, 0);
            return (float)(Math.Pow(wobj, 0.25) - 273.15 + offset);
        }

        public static int getAD(uint handle, float temp)
        {
            Context ctx = Get(handle);
            if (ctx == null)
                return 0;
            IR160struct._IR_Para_Setup p = ctx.Para;
            double e = Emissivity(p.Emiss);
            double wobj = Math.Pow(Math.Max(temp - p.Offset + 273.15, 0), 4);
            double w = e * wobj + (1 - e) * Math.Pow(p.Reflec + 273.15, 4);
            return (int)Math.Round(TableAD(ctx.Tab, Math.Pow(w, 0.25) - 273.15));
        }

        public static float bodyinner_temperature_encode(float temp)
        {
            return temp;
        }

        public static int saveas(uint handle, string file, byte[] jpeg, int jpegLen, byte[] user, int userLen)
        {
            Context ctx = Get(handle);
            if (ctx == null || ctx.File == null)
                return -1;
            try
            {
                IR160struct.Type_Data_t[] types = ReadDirectory(ctx.File, out IR160struct.File_Para_t para, out int oldJpegLen);
                int fileParaLen = Marshal.SizeOf(typeof(IR160struct.File_Para_t));
                int typeLen = Marshal.SizeOf(typeof(IR160struct.Type_Data_t));
                List<IR160struct.Type_Data_t> outTypes = new List<IR160struct.Type_Data_t>();
                List<byte[]> blocks = new List<byte[]>();
                bool userDone = false;
                bool ex = false;
                foreach (IR160struct.Type_Data_t t in types)
                {
                    byte[] block = new byte[t.length];
                    Array.Copy(ctx.File, t.pointer, block, 0, t.length);
                    IR160struct.DataType type = (IR160struct.DataType)t.type;
                    if (type == IR160struct.DataType.TYPE_DEFINE || type == IR160struct.DataType.TYPE_DEFINE_EX)
                    {
                        if (userDone)
                            continue;
                        block = new byte[userLen];
                        Array.Copy(user, block, userLen);
                        userDone = true;
                    }
                    else if (t.pointer == ctx.IrPointer)
                    {
                        ex = type == IR160struct.DataType.IR_DAT_NORMAL_EX;
                        byte[] head = ToBytes(HeaderFromPara(ctx.Header, ctx.Para));
                        Array.Copy(head, block, head.Length);
                    }
                    outTypes.Add(t);
                    blocks.Add(block);
                }
                if (!userDone && userLen > 0 && outTypes.Count < 16)
                {
                    IR160struct.Type_Data_t t = new IR160struct.Type_Data_t();
                    t.type = (uint)(ex ? IR160struct.DataType.TYPE_DEFINE_EX : IR160struct.DataType.TYPE_DEFINE);
                    byte[] block = new byte[userLen];
                    Array.Copy(user, block, userLen);
                    outTypes.Add(t);
                    blocks.Add(block);
                }
                para.TypeNum = (ushort)outTypes.Count;
                int pointer = jpegLen + fileParaLen + 16 * typeLen;
                using (MemoryStream ms = new MemoryStream())
                {
                    ms.Write(jpeg, 0, jpegLen);
                    byte[] paraBytes = ToBytes(para);
                    ms.Write(paraBytes, 0, paraBytes.Length);
                    for (int i = 0; i < 16; i++)
                    {
                        IR160struct.Type_Data_t t = new IR160struct.Type_Data_t();
                        if (i < outTypes.Count)
                        {
                            t = outTypes[i];
                            t.pointer = pointer;
                            t.length = blocks[i].Length;
                            pointer += t.length;
                        }
                        byte[] typeBytes = ToBytes(t);
                        ms.Write(typeBytes, 0, typeBytes.Length);
                    }
                    foreach (byte[] block in blocks)
                        ms.Write(block, 0, block.Length);
                    ms.Write(BitConverter.GetBytes(jpegLen), 0, 4);
                    System.IO.File.WriteAllBytes(file, ms.ToArray());
                }
                return 0;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        private static Context Get(uint handle)
        {
            lock (locker)
            {
                contexts.TryGetValue(handle, out Context ctx);
                return ctx;
            }
        }

        private static IR160struct.Type_Data_t[] ReadDirectory(byte[] file, out IR160struct.File_Para_t para, out int jpegLen)
        {
            jpegLen = BitConverter.ToInt32(file, file.Length - 4);
            para = ToStruct<IR160struct.File_Para_t>(file, jpegLen);
            if (para.TypeNum > 16)
                throw new InvalidDataException();
            int index = jpegLen + Marshal.SizeOf(typeof(IR160struct.File_Para_t));
            int typeLen = Marshal.SizeOf(typeof(IR160struct.Type_Data_t));
            List<IR160struct.Type_Data_t> types = new List<IR160struct.Type_Data_t>();
            for (int i = 0; i < para.TypeNum; i++)
            {
                IR160struct.Type_Data_t t = ToStruct<IR160struct.Type_Data_t>(file, index + i * typeLen);
                if (t.length <= 0)
                    continue;
                if (t.pointer < 0 || t.pointer + t.length > file.Length - 4)
                    throw new InvalidDataException();
                types.Add(t);
            }
            return types.ToArray();
        }

        private static IR160struct._IR_Para_Setup ParaFromHeader(IR160struct.IR_Header_t head)
        {
            IR160struct._IR_Para_Setup p = new IR160struct._IR_Para_Setup();
            p.Emiss = head.Emiss / 100f;
            p.Dist = head.Dist;
            p.Env = head.Env / 10f - 100;
            p.Humid = head.Humid / 100f;
            p.Reflec = head.Ref_Temp / 10f - 100;
            p.Offset = head.Offset_Temp / 10f - 100;
            return p;
        }

        private static IR160struct.IR_Header_t HeaderFromPara(IR160struct.IR_Header_t head, IR160struct._IR_Para_Setup p)
        {
            head.Emiss = (byte)Math.Round(p.Emiss * 100);
            head.Dist = (ushort)Math.Round(p.Dist);
            head.Env = (ushort)Math.Round((p.Env + 100) * 10);
            head.Humid = (byte)Math.Round(p.Humid * 100);
            head.Ref_Temp = (ushort)Math.Round((p.Reflec + 100) * 10);
            head.Offset_Temp = (ushort)Math.Round((p.Offset + 100) * 10);
            return head;
        }

        private static double Emissivity(float emiss)
        {
            if (emiss > 1)
                return emiss / 100.0;
            return emiss <= 0 ? 1 : emiss;
        }

        private static double TableTemp(IR160struct.Temp_Tab_t tab, int ad)
        {
            int n = TableLength(tab);
            if (n < 2)
                return 0;
            int i = 0;
            while (i < n - 2 && ad > tab.ad[i + 1])
                i++;
            return Interpolate(ad, tab.ad[i], tab.ad[i + 1], tab.temp[i] / 10.0, tab.temp[i + 1] / 10.0);
        }

        private static double TableAD(IR160struct.Temp_Tab_t tab, double temp)
        {
            int n = TableLength(tab);
            if (n < 2)
                return 0;
            int i = 0;
            while (i < n - 2 && temp > tab.temp[i + 1] / 10.0)
                i++;
            return Interpolate(temp, tab.temp[i] / 10.0, tab.temp[i + 1] / 10.0, tab.ad[i], tab.ad[i + 1]);
        }

        private static int TableLength(IR160struct.Temp_Tab_t tab)
        {
            if (tab.ad == null || tab.temp == null)
                return 0;
            return (int)Math.Min(Math.Min(tab.ad_num, tab.temp_num), (uint)tab.ad.Length);
        }

        private static double Interpolate(double x, double x0, double x1, double y0, double y1)
        {
            return x1 == x0 ? y0 : y0 + (x - x0) * (y1 - y0) / (x1 - x0);
        }

        private static T ToStruct<T>(byte[] bytes, int offset)
        {
            int size = Marshal.SizeOf(typeof(T));
            if (offset < 0 || offset + size > bytes.Length)
                throw new InvalidDataException();
            IntPtr ptr = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.Copy(bytes, offset, ptr, size);
                return (T)Marshal.PtrToStructure(ptr, typeof(T));
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }

        private static byte[] ToBytes(object obj)
        {
            int size = Marshal.SizeOf(obj);
            byte[] bytes = new byte[size];
            IntPtr ptr = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(obj, ptr, false);
                Marshal.Copy(ptr, bytes, 0, size);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
            return bytes;
        }
    }
}

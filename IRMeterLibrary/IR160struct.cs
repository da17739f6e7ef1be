/*
 * Declares the binary layouts that thermal image and video file blocks are marshaled to and from.
 * Each struct uses the default sequential layout, so fields map onto bytes in declaration order,
 * and MarshalAs fixes the inline length of every array and string. Spot, line and area settings
 * come in three forms: char/short (Spot_Para, Line_Para, Area_Para), unsigned _t forms with status
 * bytes, and _ext_t forms carrying Lock and Id. ExtraIRData2UserData reads the _ext_t forms, and
 * Type_Data_t entries tag blocks with a DataType code.
 */
using System.Runtime.InteropServices;

namespace IRMeterLibrary
{
    /// <summary>
    /// 热像图文件结构定义
    /// </summary>
    public class IR160struct
    {
        /// <summary>
        /// Type_Data_t.type codes of the blocks of a .hir/.vir file; the _EX twins are the Tallafen codes.
        /// </summary>
        public enum DataType : uint
        {
            /// <summary>
            /// Each _EX code is its plain code plus 0x100, for example IR_HEAD is 8 and IR_HEAD_EX
            /// is 0x108, so masking with 0xFF recovers the plain kind.
            /// </summary>
            IR_DAT_NORMAL = 1,
            IR_DAT_VOICE = 2,
            IR_DAT_INFO = 3,
            VL_DAT_NORMAL = 4,
            TYPE_DEFINE = 5,
            IR_DUMM_INFO = 6,
            IR_IMAGE = 7,
            IR_HEAD = 8,
            IR_USERDAT = 9,
            VIDEO_HEAD = 10,
            IR_MAP_T = 11,
            IR_DAT_NORMAL_EX = 0x101,
            IR_DAT_VOICE_EX = 0x102,
            IR_DAT_INFO_EX = 0x103,
            VL_DAT_NORMAL_EX = 0x104,
            TYPE_DEFINE_EX = 0x105,
            IR_DUMM_INFO_EX = 0x106,
            IR_IMAGE_EX = 0x107,
            IR_HEAD_EX = 0x108,
            IR_USERDAT_EX = 0x109,
            VIDEO_HEAD_EX = 0x10A,
            IR_MAP_T_EX = 0x10B
        }

        /// <summary>
        /// With no CharSet given, the struct marshals chars as one-byte ANSI characters. With
        /// 2-byte alignment that makes 32 bytes, the same size as Spot_Para_t and Line_Para_t.
        /// </summary>
        public struct Area_Para
        {
            public char Opened_Flag;
            public char Emiss;
            public short Posx1;
            public short Posy1;
            public short Posx2;
            public short Posy2;
            public short Max_Temp;
            public short Max_AD;
            public short Min_Temp;
            public short Min_AD;
            public short Averg_Temp;
            public short Averg_AD;
            public short Dist;
            public short Env;
            public char Humid;
            public char Modify;
            public short Ref_Temp;
            public short Offset_Temp;
        }

        /// <summary>
        /// Marshaled size is 64 bytes: 44 bytes up to Para_Mode, then 17 bytes of Res, Lock at
        /// offset 61, and the 2-byte Id at offset 62.
        /// </summary>
        public struct Area_Para_ext_t
        {
            /// <summary>
            /// ExtraIRData2UserData treats only the value 1 as open; the stored max, min and
            /// average results and their switches are not copied there.
            /// </summary>
            public byte Opened_Flag;
            public byte Emiss;
            public ushort Posx1;
            public ushort Posy1;
            public ushort Posx2;
            public ushort Posy2;
            public ushort Max_Temp;
            public ushort Max_AD;
            public ushort Min_Temp;
            public ushort Min_AD;
            public ushort Averg_Temp;
            public ushort Averg_AD;
            public ushort Dist;
            public ushort Env;
            public byte Humid;
            public byte Modify;
            public ushort Ref_Temp;
            public ushort Offset_Temp;
            public ushort Max_x;
            public ushort Max_y;
            public ushort Min_x;
            public ushort Min_y;
            public byte Max_Switch;
            public byte Min_Switch;
            public byte Averg_Switch;
            public byte Para_Mode;
            /// <summary>
            /// Res pads the struct so that Lock and Id land at the end of the 64 bytes; changing
            /// its length shifts both of those offsets.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
            public byte[] Res;
            public byte Lock;
            public ushort Id;
        }

        /// <summary>
        /// Shares the first 44 bytes with Area_Para_ext_t, then holds three 6-byte status arrays
        /// and 2 reserved bytes, which also totals 64 bytes.
        /// </summary>
        public struct Area_Para_t
        {
            public byte Opened_Flag;
            public byte Emiss;
            public ushort Posx1;
            public ushort Posy1;
            public ushort Posx2;
            public ushort Posy2;
            public ushort Max_Temp;
            public ushort Max_AD;
            public ushort Min_Temp;
            public ushort Min_AD;
            public ushort Averg_Temp;
            public ushort Averg_AD;
            public ushort Dist;
            public ushort Env;
            public byte Humid;
            public byte Modify;
            public ushort Ref_Temp;
            public ushort Offset_Temp;
            public ushort Max_x;
            public ushort Max_y;
            public ushort Min_x;
            public ushort Min_y;
            public byte Max_Switch;
            public byte Min_Switch;
            public byte Averg_Switch;
            public byte Para_Mode;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] Max_Status;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] Min_Status;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] Averg_Status;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] Reserved;
        }

        /// <summary>
        /// Two bytes, six ushorts (12 bytes) and 242 one-byte ANSI chars make 256 bytes.
        /// </summary>
        public struct Calculate_Parm_t
        {
            public byte Emiss;
            public byte Humid;
            public ushort Dist;
            public ushort Env;
            public ushort Reflec;
            public ushort Offset;
            public ushort Level;
            public ushort Span;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 242)]
            private char[] Reserved;
        }

        /// <summary>
        /// Each 16-byte ByValTStr string includes its null terminator, so it holds at most 15
        /// characters. Length sits at offset 8 after the 8-byte Flag, and the whole struct marshals
        /// to 160 bytes.
        /// </summary>
        public struct File_Para_t
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] Flag;
            public int Length;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string Producer;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string Product_Date;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string Serial_Num;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string Version;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string Save_Time;
            public short Image_Width;
            public short Image_Height;
            public short Addition_Width;
            public short Addition_Height;
            public short IR_Width;
            public short IR_Height;
            public short File_Type;
            public ushort TypeNum;
            public ushort TimeStampEnable;
            public byte temp_unit;
            public byte image_zoom;
            public byte date_formate;
            /// <summary>
            /// IrImageLibrary rebuilds user objects from IR_Para_ext_t only when this value is 100
            /// or more and no user data could be read.
            /// </summary>
            public byte File_version;
            public ushort SaveAs_JPEG_Width;
            public ushort SaveAs_JPEG_Height;
            public ushort Mix_IR_Zoom;
            public ushort Mix_Visible_Zoom;
            public short Mix_IR_Hor_Offset;
            public short Mix_IR_Ver_Offset;
            public short Mix_Visible_Hor_Offset;
            public short Mix_Visible_Ver_Offset;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
            public byte[] reserved;
        }

        /// <summary>
        /// Marshals to 256 bytes: 36 bytes of spot, area, line and ISO arrays, 63 bytes of settings
        /// and sensor values, and 157 reserved bytes.
        /// </summary>
        public struct IR_Header_t
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] Spot;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] Area;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] Line;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] ISO;
            public byte SaturColor;
            public byte Emiss;
            public ushort Dist;
            public ushort Env;
            public byte Humid;
            public byte Modify;
            public ushort Ref_Temp;
            public ushort Offset_Temp;
            public ushort Level_Temp;
            public ushort Span_Temp;
            public ushort Max_Temp;
            public ushort Min_Temp;
            public ushort Camera_Lens;
            public byte Temp_Range;
            public byte ISO0_Color;
            public ushort ISO0_Type;
            public ushort ISO0_Level;
            public ushort ISO0_Width;
            public ushort ISO1_Type;
            public ushort ISO1_Level;
            public ushort ISO1_Width;
            public byte ISO1_Color;
            public byte Alarm_Switch;
            public ushort Alarm_Temp;
            public ushort Alarm_Color;
            public ushort Color;
            public ushort FPGA_Level;
            public ushort FPGA_Span;
            public ushort Sensor1_Temp;
            public ushort Sensor2_Temp;
            public ushort Sensor3_Temp;
            public ushort SensorModify;
            public ushort DeltaAD;
            public ushort Second;
            public byte Image_zoom;
            public byte templibtype;
            public byte thermal_type;
            /// <summary>
            /// This array fills the header out to 256 bytes, so adding a field keeps that size only
            /// if this array shrinks by the same amount.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 157)]
            private byte[] resvered;
        }

        /// <summary>
        /// Fixed counts of 16 spots, 8 areas and 2 lines. With 32-byte spots and 64-byte areas and
        /// lines this is 512 + 512 + 128, plus 128 reserved, for 1280 bytes.
        /// </summary>
        public struct IR_Para_ext_t
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16, ArraySubType = UnmanagedType.Struct)]
            public Spot_Para_ext_t[] Spot;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8, ArraySubType = UnmanagedType.Struct)]
            public Area_Para_ext_t[] Area;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2, ArraySubType = UnmanagedType.Struct)]
            public Line_Para_ext_t[] Line;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public byte[] reserved;
        }

        /// <summary>
        /// Uses the same 16/8/2 counts but with 32-byte lines, so 512 + 512 + 64, plus 192
        /// reserved, also comes to 1280 bytes, equal to IR_Para_ext_t.
        /// </summary>
        public struct IR_Para_t
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16, ArraySubType = UnmanagedType.Struct)]
            public Spot_Para_t[] Spot;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8, ArraySubType = UnmanagedType.Struct)]
            public Area_Para_t[] Area;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2, ArraySubType = UnmanagedType.Struct)]
            public Line_Para_t[] Line;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 192)]
            public byte[] reserved;
        }

        /// <summary>
        /// Ver, Fps and VideoLength take 8 bytes and the char array 248 ANSI bytes, so the embedded
        /// Image_Para_t starts at offset 256 and the whole header totals 2048 bytes.
        /// </summary>
        public struct IR_Video_Header
        {
            public ushort Ver;
            public ushort Fps;
            public uint VideoLength;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 248)]
            private char[] Reserved;
            public Image_Para_t image_Para_T;
        }

        /// <summary>
        /// In this order: header 256 + parameters 1280 + temperature table 256 = 1792 bytes.
        /// </summary>
        public struct Image_Para_t
        {
            public IR_Header_t IR_Header;
            public IR_Para_t IR_Para;
            public Temp_Tab_t Temp_Tab;
        }

        public struct Line_Para
        {
            public char Opened_Flag;
            public char Emiss;
            public short Row;
            public short Column;
            public short AD_Value;
            public short Temp;
            public short Dist;
            public short Env;
            public char Humid;
            public char Modify;
            public short Ref_Temp;
            public short Offset_Temp;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            private char[] Reserved;
        }

        /// <summary>
        /// Same 64-byte layout as Area_Para_ext_t; when converted, Posx1/Posy1 become the line's
        /// start point and Posx2/Posy2 its end point.
        /// </summary>
        public struct Line_Para_ext_t
        {
            public byte Opened_Flag;
            public byte Emiss;
            public ushort Posx1;
            public ushort Posy1;
            public ushort Posx2;
            public ushort Posy2;
            public ushort Max_Temp;
            public ushort Max_AD;
            public ushort Min_Temp;
            public ushort Min_AD;
            public ushort Averg_Temp;
            public ushort Averg_AD;
            public ushort Dist;
            public ushort Env;
            public byte Humid;
            public byte Modify;
            public ushort Ref_Temp;
            public ushort Offset_Temp;
            public ushort Max_x;
            public ushort Max_y;
            public ushort Min_x;
            public ushort Min_y;
            public byte Max_Switch;
            public byte Min_Switch;
            public byte Averg_Switch;
            public byte Para_Mode;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
            public byte[] Res;
            public byte Lock;
            public ushort Id;
        }

        /// <summary>
        /// 32 bytes: 20 bytes of flags and settings, then Para_Mode, 6 status bytes and 5 reserved
        /// bytes.
        /// </summary>
        public struct Line_Para_t
        {
            public byte Opened_Flag;
            public byte Emiss;
            public ushort Row;
            public ushort Column;
            public ushort AD_Value;
            public ushort Temp;
            public ushort Dist;
            public ushort Env;
            public byte Humid;
            public byte Modify;
            public ushort Ref_Temp;
            public ushort Offset_Temp;
            public byte Para_Mode;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] Status;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
            public byte[] Reserved;
        }

        public struct Spot_Para
        {
            public char Opened_Flag;
            public char Emiss;
            public short Posx;
            public short Posy;
            public short AD_Value;
            public short Temp;
            public short Dist;
            public short Env;
            public char Humid;
            public char Modify;
            public short Ref_Temp;
            public short Offset_Temp;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            private char[] Reserved;
        }

        /// <summary>
        /// 32 bytes: the fields up to Mode take 22, then Para_Mode and 6 Res bytes follow, with
        /// Lock at offset 29 and Id aligned to offset 30.
        /// </summary>
        public struct Spot_Para_ext_t
        {
            public byte Opened_Flag;
            public byte Emiss;
            public ushort Posx;
            public ushort Posy;
            public ushort AD_Value;
            public ushort Temp;
            public ushort Dist;
            public ushort Env;
            public byte Humid;
            public byte Modify;
            public ushort Ref_Temp;
            public ushort Offset_Temp;
            /// <summary>
            /// ExtraIRData2UserData turns only modes 0 and 1 into points.
            /// </summary>
            public ushort Mode;
            public byte Para_Mode;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] Res;
            public byte Lock;
            public ushort Id;
        }

        /// <summary>
        /// Same 22-byte start as Spot_Para_ext_t, followed by Para_Mode, 6 status bytes and 3
        /// reserved bytes, also 32 bytes.
        /// </summary>
        public struct Spot_Para_t
        {
            public byte Opened_Flag;
            public byte Emiss;
            public ushort Posx;
            public ushort Posy;
            public ushort AD_Value;
            public ushort Temp;
            public ushort Dist;
            public ushort Env;
            public byte Humid;
            public byte Modify;
            public ushort Ref_Temp;
            public ushort Offset_Temp;
            public ushort Mode;
            public byte Para_Mode;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] Status;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] Reserved;
        }

        /// <summary>
        /// ad_num and temp_num are stored beside fixed arrays of 60 AD values and 64 temperatures,
        /// and the arrays always marshal at full length whatever the counts hold, giving 4 + 120 +
        /// 4 + 128 = 256 bytes.
        /// </summary>
        public struct Temp_Tab_t
        {
            public uint ad_num;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60, ArraySubType = UnmanagedType.U2)]
            public ushort[] ad;
            public uint temp_num;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.I2)]
            public short[] temp;
        }

        /// <summary>
        /// Four 4-byte fields, 16 bytes; type holds a DataType value, which matches that enum's
        /// uint base.
        /// </summary>
        public struct Type_Data_t
        {
            public uint type;
            public int pointer;
            public int length;
            public int resverd;
        }

        /// <summary>
        /// Eight 4-byte floats, 32 bytes in order; unlike the file blocks, these parameters are
        /// plain floats rather than scaled integers.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct _IR_Para_Setup
        {
            public float Emiss;
            public float Env;
            public float Humid;
            public float Reflec;
            public float Dist;
            public float Offset;
            public float reversed_1;
            public float reversed_2;
        }
    }
}

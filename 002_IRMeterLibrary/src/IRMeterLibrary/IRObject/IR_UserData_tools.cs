using System.Collections.Generic;
using System.IO;

namespace IRMeterLibrary.IRObject
{
    /// <summary>
    /// 用户数据（TYPE_DEFINE 数据块）与字节的转换。
    /// 格式（小端）："IRUD" 标识, int 版本, IR_UserBasic_Struct 各字段,
    /// 然后点、线、区域、点到点四个列表：int 数量（-1 表示 null）及每个对象的各字段。
    /// </summary>
    public static class IR_UserData_tools
    {
        private static readonly byte[] magic = { (byte)'I', (byte)'R', (byte)'U', (byte)'D' };
        /// <summary>当前格式版本（大于 2：带有 R,G,B）</summary>
        public const int FormatVersion = 3;

        public static byte[] UserObjToBytes(ReadUserIRObject obj)
        {
            if (obj == null)
                return null;
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            w.Write(magic);
            w.Write(FormatVersion);
            IR_UserBasic_Struct b = obj.IRBaseData;
            w.Write(b.Reserved);
            w.Write(b.ShowMax);
            w.Write(b.ShowMin);
            w.Write(b.Direction);
            w.Write(b.IrTransparency);
            w.Write(b.UserColor);
            w.Write(b.UserImageType);
            w.Write(b.IrUserOfficeX);
            w.Write(b.IrUserOfficeY);
            w.Write(b.VisZoom);
            w.Write(b.MaxTemp);
            w.Write(b.MinTemp);
            w.Write(b.ShowDataType);
            w.Write(b.UserLevel);
            w.Write(b.UserSpan);
            w.Write(b.VersionCode);

            w.Write(obj.PointListData == null ? -1 : obj.PointListData.Count);
            if (obj.PointListData != null)
            {
                foreach (IR_Point_Struct p in obj.PointListData)
                {
                    w.Write(p.PointX);
                    w.Write(p.PointY);
                    w.Write(p.Temp);
                    w.Write(p.Dist);
                    w.Write(p.Env);
                    w.Write(p.humd);
                    w.Write(p.Reflec);
                    w.Write(p.Eess);
                    w.Write(p.Offset);
                    w.Write(p.Lock);
                    w.Write(p.ShowPoint);
                    w.Write(p.Direction);
                    w.Write(p.R);
                    w.Write(p.G);
                    w.Write(p.B);
                    w.Write(p.ID);
                }
            }

            w.Write(obj.LineListData == null ? -1 : obj.LineListData.Count);
            if (obj.LineListData != null)
            {
                foreach (IR_Line_Struct l in obj.LineListData)
                {
                    w.Write(l.StartPointX);
                    w.Write(l.StartPointY);
                    w.Write(l.EndPointX);
                    w.Write(l.EndPointY);
                    w.Write(l.Dist);
                    w.Write(l.Env);
                    w.Write(l.humd);
                    w.Write(l.Reflec);
                    w.Write(l.MaxTemp);
                    w.Write(l.MinTemp);
                    w.Write(l.AvgTemp);
                    w.Write(l.Eess);
                    w.Write(l.Offset);
                    w.Write(l.Lock);
                    w.Write(l.ID);
                    w.Write(l.ShowMark);
                    w.Write(l.ShowMax);
                    w.Write(l.ShowMin);
                    w.Write(l.ShowAvg);
                    w.Write(l.R);
                    w.Write(l.G);
                    w.Write(l.B);
                }
            }

            w.Write(obj.RectListData == null ? -1 : obj.RectListData.Count);
            if (obj.RectListData != null)
            {
                foreach (IR_Rect_Struct r in obj.RectListData)
                {
                    w.Write(r.Left);
                    w.Write(r.Top);
                    w.Write(r.Right);
                    w.Write(r.Bottom);
                    w.Write(r.Dist);
                    w.Write(r.Env);
                    w.Write(r.humd);
                    w.Write(r.Reflec);
                    w.Write(r.MaxTemp);
                    w.Write(r.MinTemp);
                    w.Write(r.AvgTemp);
                    w.Write(r.Eess);
                    w.Write(r.Offset);
                    w.Write(r.Lock);
                    w.Write(r.ID);
                    w.Write(r.ShowMark);
                    w.Write(r.ShowMax);
                    w.Write(r.ShowMin);
                    w.Write(r.ShowAvg);
                    w.Write(r.R);
                    w.Write(r.G);
                    w.Write(r.B);
                }
            }

            w.Write(obj.PointToPointListData == null ? -1 : obj.PointToPointListData.Count);
            if (obj.PointToPointListData != null)
            {
                foreach (IR_PointToPoint_Struct p in obj.PointToPointListData)
                {
                    w.Write(p.StartPointX);
                    w.Write(p.StartPointY);
                    w.Write(p.EndPointX);
                    w.Write(p.EndPointY);
                    w.Write(p.PointATemp);
                    w.Write(p.PointBTemp);
                    w.Write(p.DeltaTemp);
                    w.Write(p.Dist);
                    w.Write(p.Env);
                    w.Write(p.humd);
                    w.Write(p.Reflec);
                    w.Write(p.Eess);
                    w.Write(p.Offset);
                    w.Write(p.Lock);
                    w.Write(p.ID);
                    w.Write(p.ShowMark);
                    w.Write(p.showDelta);
                    w.Write(p.showPointA);
                    w.Write(p.showPointB);
                    w.Write(p.R);
                    w.Write(p.G);
                    w.Write(p.B);
                }
            }
            w.Flush();
            return ms.ToArray();
        }

        /// <summary>
        /// 字节转用户数据；空数据或不是本格式的数据返回 null
        /// </summary>
        public static ReadUserIRObject BytesToUserObj(byte[] bytes)
        {
            if (bytes == null || bytes.Length < magic.Length + 4)
                return null;
            for (int i = 0; i < magic.Length; i++)
            {
                if (bytes[i] != magic[i])
                    return null;
            }
            BinaryReader rd = new BinaryReader(new MemoryStream(bytes));
            rd.ReadBytes(magic.Length);
            int version = rd.ReadInt32();
            if (version < 1 || version > FormatVersion)
                return null;
            try
            {
                ReadUserIRObject obj = new ReadUserIRObject();
                obj.Version = version;
                IR_UserBasic_Struct b = new IR_UserBasic_Struct();
                b.Reserved = rd.ReadByte();
                b.ShowMax = rd.ReadByte();
                b.ShowMin = rd.ReadByte();
                b.Direction = rd.ReadByte();
                b.IrTransparency = rd.ReadByte();
                b.UserColor = rd.ReadUInt16();
                b.UserImageType = rd.ReadUInt16();
                b.IrUserOfficeX = rd.ReadSingle();
                b.IrUserOfficeY = rd.ReadSingle();
                b.VisZoom = rd.ReadSingle();
                b.MaxTemp = rd.ReadSingle();
                b.MinTemp = rd.ReadSingle();
                b.ShowDataType = rd.ReadInt16();
                b.UserLevel = rd.ReadInt32();
                b.UserSpan = rd.ReadInt32();
                b.VersionCode = rd.ReadUInt16();
                obj.IRBaseData = b;

                int count = rd.ReadInt32();
                if (count >= 0)
                {
                    obj.PointListData = new List<IR_Point_Struct>();
                    for (int i = 0; i < count; i++)
                    {
                        IR_Point_Struct p = new IR_Point_Struct();
                        p.PointX = rd.ReadSingle();
                        p.PointY = rd.ReadSingle();
                        p.Temp = rd.ReadSingle();
                        p.Dist = rd.ReadSingle();
                        p.Env = rd.ReadSingle();
                        p.humd = rd.ReadSingle();
                        p.Reflec = rd.ReadSingle();
                        p.Eess = rd.ReadInt32();
                        p.Offset = rd.ReadInt32();
                        p.Lock = rd.ReadByte();
                        p.ShowPoint = rd.ReadByte();
                        p.Direction = rd.ReadByte();
                        p.R = rd.ReadByte();
                        p.G = rd.ReadByte();
                        p.B = rd.ReadByte();
                        p.ID = rd.ReadUInt16();
                        obj.PointListData.Add(p);
                    }
                }

                count = rd.ReadInt32();
                if (count >= 0)
                {
                    obj.LineListData = new List<IR_Line_Struct>();
                    for (int i = 0; i < count; i++)
                    {
                        IR_Line_Struct l = new IR_Line_Struct();
                        l.StartPointX = rd.ReadSingle();
                        l.StartPointY = rd.ReadSingle();
                        l.EndPointX = rd.ReadSingle();
                        l.EndPointY = rd.ReadSingle();
                        l.Dist = rd.ReadSingle();
                        l.Env = rd.ReadSingle();
                        l.humd = rd.ReadSingle();
                        l.Reflec = rd.ReadSingle();
                        l.MaxTemp = rd.ReadSingle();
                        l.MinTemp = rd.ReadSingle();
                        l.AvgTemp = rd.ReadSingle();
                        l.Eess = rd.ReadInt32();
                        l.Offset = rd.ReadInt32();
                        l.Lock = rd.ReadUInt16();
                        l.ID = rd.ReadUInt16();
                        l.ShowMark = rd.ReadByte();
                        l.ShowMax = rd.ReadByte();
                        l.ShowMin = rd.ReadByte();
                        l.ShowAvg = rd.ReadByte();
                        l.R = rd.ReadByte();
                        l.G = rd.ReadByte();
                        l.B = rd.ReadByte();
                        obj.LineListData.Add(l);
                    }
                }

                count = rd.ReadInt32();
                if (count >= 0)
                {
                    obj.RectListData = new List<IR_Rect_Struct>();
                    for (int i = 0; i < count; i++)
                    {
                        IR_Rect_Struct r = new IR_Rect_Struct();
                        r.Left = rd.ReadSingle();
                        r.Top = rd.ReadSingle();
                        r.Right = rd.ReadSingle();
                        r.Bottom = rd.ReadSingle();
                        r.Dist = rd.ReadSingle();
                        r.Env = rd.ReadSingle();
                        r.humd = rd.ReadSingle();
                        r.Reflec = rd.ReadSingle();
                        r.MaxTemp = rd.ReadSingle();
                        r.MinTemp = rd.ReadSingle();
                        r.AvgTemp = rd.ReadSingle();
                        r.Eess = rd.ReadInt32();
                        r.Offset = rd.ReadInt32();
                        r.Lock = rd.ReadUInt16();
                        r.ID = rd.ReadUInt16();
                        r.ShowMark = rd.ReadByte();
                        r.ShowMax = rd.ReadByte();
                        r.ShowMin = rd.ReadByte();
                        r.ShowAvg = rd.ReadByte();
                        r.R = rd.ReadByte();
                        r.G = rd.ReadByte();
                        r.B = rd.ReadByte();
                        obj.RectListData.Add(r);
                    }
                }

                count = rd.ReadInt32();
                if (count >= 0)
                {
                    obj.PointToPointListData = new List<IR_PointToPoint_Struct>();
                    for (int i = 0; i < count; i++)
                    {
                        IR_PointToPoint_Struct p = new IR_PointToPoint_Struct();
                        p.StartPointX = rd.ReadSingle();
                        p.StartPointY = rd.ReadSingle();
                        p.EndPointX = rd.ReadSingle();
                        p.EndPointY = rd.ReadSingle();
                        p.PointATemp = rd.ReadSingle();
                        p.PointBTemp = rd.ReadSingle();
                        p.DeltaTemp = rd.ReadSingle();
                        p.Dist = rd.ReadSingle();
                        p.Env = rd.ReadSingle();
                        p.humd = rd.ReadSingle();
                        p.Reflec = rd.ReadSingle();
                        p.Eess = rd.ReadInt32();
                        p.Offset = rd.ReadInt32();
                        p.Lock = rd.ReadUInt16();
                        p.ID = rd.ReadUInt16();
                        p.ShowMark = rd.ReadByte();
                        p.showDelta = rd.ReadByte();
                        p.showPointA = rd.ReadByte();
                        p.showPointB = rd.ReadByte();
                        p.R = rd.ReadByte();
                        p.G = rd.ReadByte();
                        p.B = rd.ReadByte();
                        obj.PointToPointListData.Add(p);
                    }
                }
                return obj;
            }
            catch (EndOfStreamException)
            {
                return null;
            }
        }
    }
}

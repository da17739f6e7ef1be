/*
 * Converts a ReadUserIRObject to and from the user-data block. Writing always emits the current
 * version. Reading checks the tag and version, then reads the base settings and the four lists in
 * the order they were written, taking each struct as exactly its marshalled size. A short or
 * truncated block gives a null result rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace IRMeterLibrary.IRObject
{
    /// <summary>
    /// 用户数据（TYPE_DEFINE 数据块）与字节的转换。
    /// 格式："IRUD" 标识, int 版本, IR_UserBasic_Struct 的字节,
    /// 然后点、线、区域、点到点四个列表：int 数量（-1 表示 null）及每个对象结构体的字节。
    /// </summary>
    public static class IR_UserData_tools
    {
        private static readonly byte[] magic = { (byte)'I', (byte)'R', (byte)'U', (byte)'D' };
        /// <summary>当前格式版本（大于 2：带有 R,G,B）</summary>
        private const int FormatVersion = 3;

        public static byte[] UserObjToBytes(ReadUserIRObject obj)
        {
            if (obj == null)
                return null;
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            w.Write(magic);
            w.Write(FormatVersion);
            // The base settings carry no count, so the reader must know their size, and changing
            // IR_UserBasic_Struct shifts every list after it.
            w.Write(StructToBytes(obj.IRBaseData));
            WriteList(w, obj.PointListData);
            WriteList(w, obj.LineListData);
            WriteList(w, obj.RectListData);
            WriteList(w, obj.PointToPointListData);
            w.Flush();
            return ms.ToArray();
        }

        /// <summary>
        /// 字节转用户数据；空数据或不是本格式的数据返回 null
        /// </summary>
        public static ReadUserIRObject BytesToUserObj(byte[] bytes)
        {
            // Eight bytes is the minimum: the tag plus the version int. Anything shorter, or with
            // a different tag, returns null without reading.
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
            // Versions from 1 up to FormatVersion are accepted and stored on the result. Zero,
            // negative and newer versions return null.
            if (version < 1 || version > FormatVersion)
                return null;
            // ReadInt32 throws EndOfStreamException at the end of the data, and ReadStruct throws
            // it on a short read, so any truncation inside the lists ends as null.
            try
            {
                ReadUserIRObject obj = new ReadUserIRObject();
                obj.Version = version;
                obj.IRBaseData = ReadStruct<IR_UserBasic_Struct>(rd);
                obj.PointListData = ReadList<IR_Point_Struct>(rd);
                obj.LineListData = ReadList<IR_Line_Struct>(rd);
                obj.RectListData = ReadList<IR_Rect_Struct>(rd);
                obj.PointToPointListData = ReadList<IR_PointToPoint_Struct>(rd);
                return obj;
            }
            catch (EndOfStreamException)
            {
                return null;
            }
        }

        private static void WriteList<T>(BinaryWriter w, List<T> list) where T : struct
        {
            // A count of -1 marks a null list, so null and empty lists survive the round trip as
            // different values. ReadList treats any negative count as null.
            w.Write(list == null ? -1 : list.Count);
            if (list != null)
            {
                foreach (T item in list)
                    w.Write(StructToBytes(item));
            }
        }

        private static List<T> ReadList<T>(BinaryReader rd) where T : struct
        {
            int count = rd.ReadInt32();
            if (count < 0)
                return null;
            List<T> list = new List<T>();
            for (int i = 0; i < count; i++)
                list.Add(ReadStruct<T>(rd));
            return list;
        }

        private static byte[] StructToBytes(object structObj)
        {
            byte[] bytes = new byte[Marshal.SizeOf(structObj)];
            // The byte array is pinned so the struct is marshalled straight into it, and the
            // handle is freed even if marshalling throws.
            GCHandle handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            try
            {
                Marshal.StructureToPtr(structObj, handle.AddrOfPinnedObject(), false);
            }
            finally
            {
                handle.Free();
            }
            return bytes;
        }

        private static T ReadStruct<T>(BinaryReader rd) where T : struct
        {
            int size = Marshal.SizeOf(typeof(T));
            byte[] bytes = rd.ReadBytes(size);
            // ReadBytes returns fewer bytes at the end of the stream instead of throwing, so the
            // length is checked here.
            if (bytes.Length < size)
                throw new EndOfStreamException();
            GCHandle handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            try
            {
                return (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(T));
            }
            finally
            {
                handle.Free();
            }
        }
    }
}

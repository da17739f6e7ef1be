/*
 * Opens an infrared image file and reads its header, data-block directory and blocks. OpenImage
 * must run first, because it creates the IrFileInfo that every reader here uses. It locates
 * File_Para_t, checks the header and each directory entry against the file length, and sets
 * isMerge. The other methods read raw bytes at given offsets and turn them into structs, strings,
 * numbers or a bitmap.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace IRMeterLibrary
{
    /// <summary>
    /// 热像图文件基础解析：文件头、数据块目录、数据块读取
    /// .hir/.jpg: [JPEG][File_Para_t][Type_Data_t x 16][数据块][int32 JPEG长度]
    /// .vir: File_Para_t 在文件开头
    /// </summary>
    public class Base_Irimage_data
    {
        protected IR160struct.File_Para_t headdata;
        protected long nowdatanum;//下一个 Type_Data_t 的位置
        protected IrFileInfo irFileInfo;
        protected string filename;
        private bool ismerge;

        public IR160struct.File_Para_t FilePara
        {
            get
            {
                return headdata;
            }
            set
            {
                headdata = value;
            }
        }

        public string FilePath
        {
            get
            {
                return filename;
            }
        }

        /// <summary>
        /// 是否带有可见光融合数据
        /// </summary>
        public bool isMerge
        {
            get
            {
                return ismerge;
            }
        }

        /// <summary>
        /// 打开文件，读取文件头，检查是否为红外图像
        /// </summary>
        public bool OpenImage(string path)
        {
            // Merge state is cleared and any previously open file is closed first, so a failed
            // open never reports the old file's visible-light data.
            ismerge = false;
            if (irFileInfo != null)
                irFileInfo.CloseFile();
            irFileInfo = null;
            if (!File.Exists(path))
                return false;
            filename = path;
            irFileInfo = new IrFileInfo(path);
            long fileLength = irFileInfo.FileLength;
            int headLen = Marshal.SizeOf(typeof(IR160struct.File_Para_t));
            int typeLen = Marshal.SizeOf(typeof(IR160struct.Type_Data_t));
            long headIndex = 0;
            if (irFileInfo.FileType != IrFileType.Video)
            {
                // For non-video files, the last four bytes hold the header offset, read with
                // BitConverter.ToInt32. This offset equals the JPEG length because the header
                // follows the JPEG. Video files start with the header at 0.
                byte[] lenBytes = irFileInfo.file2byte(fileLength - 4, 4);
                if (lenBytes == null)
                    return false;
                headIndex = BitConverter.ToInt32(lenBytes, 0);
            }
            // An offset that is negative, or that leaves no room for a whole header, rejects the
            // file before any struct is read.
            if (headIndex < 0 || headIndex + headLen > fileLength)
                return false;
            headdata = (IR160struct.File_Para_t)BytesToStruct(typeof(IR160struct.File_Para_t), headIndex);
            nowdatanum = headIndex + headLen;
            // At most 16 directory entries are accepted, matching the directory size in the layout
            // above, and the whole directory must fit inside the file.
            if (headdata.IR_Width <= 0 || headdata.IR_Height <= 0 || headdata.TypeNum > 16)
                return false;
            if (nowdatanum + headdata.TypeNum * typeLen > fileLength)
                return false;
            bool visible = false;
            for (int i = 0; i < headdata.TypeNum; i++)
            {
                IR160struct.Type_Data_t typeData = (IR160struct.Type_Data_t)BytesToStruct(typeof(IR160struct.Type_Data_t), nowdatanum + i * typeLen);
                // Empty entries are skipped without checks, but any non-empty entry whose block
                // would run past the file end fails the whole open.
                if (typeData.length == 0)
                    continue;
                if (typeData.pointer < 0 || typeData.length < 0 || (long)typeData.pointer + typeData.length > fileLength)
                    return false;
                if (typeData.type == (uint)IR160struct.DataType.VL_DAT_NORMAL || typeData.type == (uint)IR160struct.DataType.VL_DAT_NORMAL_EX)
                    visible = true;
            }
            // Merge needs a visible-light block and both zoom factors non-zero. A visible block
            // with a zero zoom still opens, but reports no merge.
            ismerge = visible && headdata.Mix_IR_Zoom != 0 && headdata.Mix_Visible_Zoom != 0;
            return true;
        }

        /// <summary>
        /// 从文件指定位置读取一个结构体
        /// </summary>
        public object BytesToStruct(Type type, long index)
        {
            // Reads exactly Marshal.SizeOf(type) bytes at the offset, copies them to unmanaged
            // memory and marshals them into a boxed struct. A null read returns null.
            int size = Marshal.SizeOf(type);
            byte[] bytes = irFileInfo.file2byte(index, size);
            if (bytes == null)
                return null;
            IntPtr structPtr = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.Copy(bytes, 0, structPtr, size);
                return Marshal.PtrToStructure(structPtr, type);
            }
            finally
            {
                Marshal.FreeHGlobal(structPtr);
            }
        }

        /// <summary>
        /// 结构体（或结构体数组）转字节
        /// </summary>
        public byte[] StructToBytes(object structObj)
        {
            // Each array element is passed through this method and the pieces are joined in order,
            // so an array of structs becomes their bytes back to back.
            Array array = structObj as Array;
            if (array != null)
            {
                MemoryStream ms = new MemoryStream();
                foreach (object item in array)
                {
                    byte[] itemBytes = StructToBytes(item);
                    ms.Write(itemBytes, 0, itemBytes.Length);
                }
                return ms.ToArray();
            }
            int size = Marshal.SizeOf(structObj);
            byte[] bytes = new byte[size];
            IntPtr structPtr = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(structObj, structPtr, false);
                Marshal.Copy(structPtr, bytes, 0, size);
            }
            finally
            {
                Marshal.FreeHGlobal(structPtr);
            }
            return bytes;
        }

        public string byte2str(byte[] bytes)
        {
            if (bytes == null)
                return "";
            // Encoding.Default depends on the platform, so the same bytes can decode differently
            // on different systems.
            return Encoding.Default.GetString(bytes);
        }

        /// <summary>
        /// 语音数据
        /// </summary>
        public byte[] SoundFile(int index, int len)
        {
            return irFileInfo.file2byte(index, len);
        }

        /// <summary>
        /// 自定义数据
        /// </summary>
        public byte[] CustomData(int index, int len)
        {
            return irFileInfo.file2byte(index, len);
        }

        /// <summary>
        /// 可见光图像（JPEG 数据块）
        /// </summary>
        public Bitmap DealVisibleLightImage(int index, int len)
        {
            byte[] bytes = irFileInfo.file2byte(index, len);
            if (bytes == null)
                return null;
            using (MemoryStream ms = new MemoryStream(bytes))
            using (Image image = Image.FromStream(ms))
            {
                // The image is copied into a new Bitmap so the stream and the decoded image can be
                // disposed here. A GDI+ image loaded from a stream needs that stream kept open.
                return new Bitmap(image);
            }
        }

        public ushort getShort(byte[] bytes, int index)
        {
            // Reads little-endian: bytes 0x34, 0x12 at index give 0x1234. This needs index + 1 to
            // be inside the array.
            return (ushort)(bytes[index] | (bytes[index + 1] << 8));
        }
    }
}

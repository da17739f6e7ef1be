/*
 * Wraps one file on disk for random-access reading and in-place writing. The constructor
 * classifies the file by extension and opens a shared read stream at once. file2byte serves byte
 * ranges from that stream and reopens it after CloseFile. WriteFile writes through a separate
 * short-lived stream and refreshes the cached length that file2byte checks ranges against.
 */
using System.IO;
using System.Threading;

namespace IRMeterLibrary
{
    /// <summary>
    /// 热像仪图像实体类
    /// </summary>
    public class IrFileInfo
    {
        ///<summary>文件输入流</summary>
        private FileStream files;



        /// <summary>文件路径</summary>
        string path;

        ///<summary>文件长度</summary>
        private long length;

        ///<summary>文件名</summary>
        private string fileName;

        ///<summary>文件类型</summary>
        private IrFileType fileType = IrFileType.None;

        private bool isclose = true;//图像文件是否处于打开状态

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="path">文件路径</param>
        public IrFileInfo(string path)
        {
            // The name is taken after the last backslash. With no backslash, LastIndexOf gives -1,
            // so the whole path becomes the name; a name with no dot is compared whole as its
            // extension.
            isclose = false;
            this.path = path;
            fileName = path.Substring(path.LastIndexOf("\\") + 1);
            string extString = fileName.Substring(fileName.LastIndexOf(".") + 1).ToLower();
            // Any extension other than hir, jpg, jpeg, bmp or vir leaves the type at None, and the
            // file is still opened.
            switch (extString)
            {
                case "hir":
                case "jpg":
                case "jpeg":
                case "bmp":
                    fileType = IrFileType.Image;
                    break;
                case "vir":
                    fileType = IrFileType.Video;
                    break;
            }
            // Because of FileMode.Open, the constructor throws if the file does not exist.
            open();
        }

        /// <summary>
        /// 打开文件
        /// </summary>
        private void open()
        {
            isclose = false;
            // FileShare.ReadWrite lets WriteFile open its own write stream on the same file while
            // this stream stays open.
            files = new FileStream(path, FileMode.Open,
                                              FileAccess.Read, FileShare.ReadWrite);
            length = files.Length;
        }

        /// <summary>
        /// 关闭文件
        /// </summary>
        public void CloseFile()
        {
            // The type is reset even on a repeated call, and reopening through file2byte does not
            // restore it.
            fileType = IrFileType.None;
            if (!isclose)
            {
                isclose = true;
                if (files != null)
                {
                    files.Close();
                    files.Dispose();
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// Static, so reads on different IrFileInfo objects also wait for each other.
        /// </summary>
        private static object objlock = new object();
        /// <summary>
        /// 从指定位置读取指定大小的文件。 
        /// </summary>
        /// <param name="index">开始位置</param>
        /// <param name="len">读取的长度</param>
        /// <returns></returns>
        public byte[] file2byte(long index, int len)
        {
            if (isclose)
            {
                open();
            }
            lock (objlock)
            {
                // The range must end at or before the cached length; for example, with length 100,
                // index 96 and len 4 succeed, but len 5 returns null.
                if ((index + len) <= length && !isClose)
                {
                    byte[] bytes = new byte[len];
                    try
                    {
                        files.Seek(index, SeekOrigin.Begin);
                        files.Read(bytes, 0, len);
                    }
                    catch (System.Exception)
                    {
                    }
                    return bytes;
                }
                return null;
            }
        }

        /// <summary>
        /// 将一个字节数据写入到指定流
        /// </summary>
        /// <param name="index">位置</param>
        /// <param name="bytes">字节数据</param>
        public void WriteFile(int index, byte[] bytes)
        {
            using (FileStream writer = new FileStream(path, FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
            {
                writer.Seek(index, SeekOrigin.Begin);
                writer.Write(bytes, 0, bytes.Length);
                // Keeps the cached length in step when a write extends the file, so later
                // file2byte calls accept the new bytes.
                length = writer.Length;
            }
        }

        public long FileLength
        {
            get
            {
                return length;
            }
        }

        public string FilePath
        {
            get
            {
                return path;
            }
        }

        public IrFileType FileType
        {
            get
            {
                return fileType;
            }
        }

        public bool isClose
        {
            get
            {
                return isclose;
            }
        }

        public string FileName
        {
            get
            {
                return fileName;
            }
        }

    }

}

/*
 * Splits one raw thermal frame into 16-bit pixel data, a 256-byte header and a 256-byte
 * temperature table. The last two are unpacked into structs through Tools. While recording is
 * active, it also appends each frame to the recording file. Failures return false with null pixels
 * and default structs instead of throwing.
 */
using System;
using System.Linq;
using System.IO;
using UVCService;

namespace IRImageView
{
    public class TemporaryLib
    {
        /// <summary>
        /// Set once when the type is first used; recording log lines report the time elapsed since
        /// then.
        /// </summary>
        public static DateTime SlampleTime = DateTime.Now;
        /// <summary>
        /// 通过二进制数据获取bmp ，头部信息和温度信息
        /// </summary>
        /// <param name="irWidth"></param>
        /// <param name="irheight"></param>
        /// <param name="data"></param>
        /// <param name="ads"></param>
        /// <param name="irHeader"></param>
        /// <param name="irTempTab"></param>
        /// <returns></returns>
        public static bool GetIRBmp(int irWidth, int irheight, byte[] data, out byte[] ads, out IR_Header_t irHeader, out Temp_Tab_t irTempTab, IRPalette palettes = default(IRPalette))
        {
            try
            {

                int iImageWidth = irWidth;
                int iImageHeight = irheight;
                // Two bytes per pixel, so a 160 by 120 frame needs 38400 bytes.
                byte[] srcdata = new byte[iImageHeight * iImageWidth * 2];


                byte[] headData = new byte[256];
                byte[] tempTabData = new byte[256];

                #region 数据读取和拷贝
                // Frames at least 640 wide carry only height-1 pixel rows before the header. For
                // example, at 640 by 512 the header begins at byte 640*511*2 = 654080. The missing
                // last row is filled by repeating row height-2.
                if (irWidth >= 640)
                {
                    System.Array.Copy(data, srcdata, iImageWidth * (iImageHeight - 1) * 2);
                    System.Array.Copy(data, iImageWidth * (iImageHeight - 2) * 2, srcdata, iImageWidth * (iImageHeight - 1) * 2, iImageWidth * 2);
                    System.Array.Copy(data, iImageWidth * (iImageHeight - 1) * 2, headData, 0, headData.Length);
                    for (int i = 0; i < tempTabData.Length; i++)
                    {
                        tempTabData[i] = data[i + iImageWidth * (iImageHeight - 1) * 2 + headData.Length];
                    }
                }
                else
                {
                    // Narrower frames hold the full pixel block, then the header, then the table,
                    // one after another.
                    for (int i = 0; i < srcdata.Length; i++)
                    {
                        srcdata[i] = data[i];
                    }
                    for (int i = 0; i < headData.Length; i++)
                    {
                        headData[i] = data[i + srcdata.Length];
                    }
                    for (int i = 0; i < tempTabData.Length; i++)
                    {
                        tempTabData[i] = data[i + srcdata.Length + headData.Length];
                    }
                }
                #endregion
                irHeader = (IR_Header_t)Tools.BytesToStruct(headData, typeof(IR_Header_t));
                // Marks the parsed header with templibtype 1 before it is used or written to a
                // recording.
                irHeader.templibtype = 1;
                irTempTab = (Temp_Tab_t)Tools.BytesToStruct(tempTabData, typeof(Temp_Tab_t));

                // Counts larger than their arrays would make later table lookups run past the end,
                // so such a frame is rejected.
                if (irTempTab.ad_num > irTempTab.ad.Length || irTempTab.temp_num > irTempTab.temp.Length)
                {

                    ads = null;
                    irHeader = new IR_Header_t();
                    irTempTab = new Temp_Tab_t();
                    return false;
                }
                #region 录制
                if (IRVideoPictureBox.IsRecording)
                {
                    double itime = DateTime.Now.Subtract(SlampleTime).TotalMilliseconds;

                    // The frame counter and file name live on IRVideoPictureBox. Each recorded
                    // frame is appended as pixels, then the re-serialized header (with templibtype
                    // set), then the raw table.
                    IRVideoPictureBox.frameCount++;
                    Console.Write(string.Format("---------Recording:index:{0},time:{1}", IRVideoPictureBox.frameCount, itime.ToString("F1")));
                    using (FileStream fs = new FileStream(IRVideoPictureBox.recordFileName, FileMode.Append))
                    {
                        byte[] bHeader = Tools.StructToBytes(irHeader);

                        fs.Write(srcdata, 0, srcdata.Length);
                        fs.Write(bHeader, 0, bHeader.Length);
                        fs.Write(tempTabData, 0, tempTabData.Length);
                        fs.Flush();
                        fs.Close();
                    }
                }
                #endregion
                ads = srcdata;


                return true;
            }
            catch (Exception)
            {
                ads = null;
                irHeader = new IR_Header_t();
                irTempTab = new Temp_Tab_t();
                return false;
            }
        }
    }
}

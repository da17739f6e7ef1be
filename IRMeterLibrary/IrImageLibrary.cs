/*
 * Adds user-object handling on top of Irimage_data: reading turns the stored user bytes into a
 * ReadUserIRObject, and saving turns one back into bytes for the byte-based SaveAs.
 */
using IRMeterLibrary.IRObject;
using System.Drawing;

namespace IRMeterLibrary
{
    /// <summary>
    /// 热像仪图像库
    /// </summary>
    public class IrImageLibrary : Irimage_data
    {
        /// <summary>
        /// 读取用户自定义数据
        /// </summary>
        /// <returns></returns>
        public ReadUserIRObject getUserSaveObject()
        {
            ReadUserIRObject data = IR_UserData_tools.BytesToUserObj(UserBytes);
            // When the user bytes yield null and File_version is 100 or more, the object is
            // rebuilt from the extended spot, line and area parameters; for lower versions null is
            // returned.
            if (FilePara.File_version >= 100 && data == null)
            {
                data = ExtraIRData2UserData.IRDataToUserObj(IRHeader, IR_Para_ext);
            }
            return data;
        }

        /// <summary>
        /// 另存为 
        /// </summary>
        /// <param name="_fileName"> 另存为文件名</param>
        /// <param name="bmp">图片</param>
        /// <param name="userData">保存的用户的图像数据</param>
        /// <param name="imageType">图像类型</param>
        public int SaveAs(string _fileName, Bitmap bmp, ReadUserIRObject userData, int imageType)
        {
            byte[] bytes = IR_UserData_tools.UserObjToBytes(userData);
            return SaveAs(_fileName, bmp, bytes, imageType);
        }
    }
}

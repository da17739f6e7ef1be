using System.Data;

namespace DBUtility
{
    /// <summary>
    /// DataTable -> .txt (tab separated, UTF-8)
    /// </summary>
    public class TxtHelper
    {
        /// <summary>
        /// 导出 DataTable 到 txt 文件, 每行一条记录, 字段以 Tab 分隔
        /// </summary>
        /// <param name="dt">数据</param>
        /// <param name="strFilePath">保存路径</param>
        /// <param name="isShowColumnName">是否写列名行</param>
        public static void dt2txt(DataTable dt, string strFilePath, bool isShowColumnName)
        {
            // Values are written as they are. A tab or line break inside a value starts a new
            // field or a new line.
            CsvHelper.WriteTable(dt, strFilePath, isShowColumnName, "\t", f => f);
        }
    }
}

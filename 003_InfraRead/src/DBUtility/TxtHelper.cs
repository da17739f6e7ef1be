using System.Data;
using System.IO;
using System.Text;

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
            using (StreamWriter sw = new StreamWriter(strFilePath, false, Encoding.UTF8))
            {
                if (isShowColumnName)
                {
                    string[] names = new string[dt.Columns.Count];
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        names[i] = dt.Columns[i].ColumnName;
                    }
                    sw.WriteLine(string.Join("\t", names));
                }

                string[] fields = new string[dt.Columns.Count];
                foreach (DataRow row in dt.Rows)
                {
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        fields[i] = row[i].ToString();
                    }
                    sw.WriteLine(string.Join("\t", fields));
                }
            }
        }
    }
}

/*
 * Writes a DataTable to a UTF-8 text file with one record per line. dt2csv supplies a comma
 * separator and the CsvField quoting rule to WriteTable. WriteTable takes the separator and a
 * per-field formatting function, so TxtHelper can reuse it with a tab and no quoting.
 */
using System;
using System.Data;
using System.IO;
using System.Text;

namespace DBUtility
{
    /// <summary>
    /// DataTable -> .csv (UTF-8)
    /// </summary>
    public class CsvHelper
    {
        /// <summary>
        /// 导出 DataTable 到 csv 文件
        /// </summary>
        /// <param name="dt">数据</param>
        /// <param name="strFilePath">保存路径</param>
        /// <param name="isShowColumnName">是否写列名行</param>
        public static void dt2csv(DataTable dt, string strFilePath, bool isShowColumnName)
        {
            // Only this path quotes fields, because CsvField is passed as the field formatter.
            WriteTable(dt, strFilePath, isShowColumnName, ",", CsvField);
        }

        /// <summary>
        /// 每行一条记录写出 DataTable, 字段以 separator 分隔（TxtHelper 共用）
        /// </summary>
        internal static void WriteTable(DataTable dt, string strFilePath, bool isShowColumnName, string separator, Func<string, string> field)
        {
            // Passing false for append overwrites any existing file at this path.
            using (StreamWriter sw = new StreamWriter(strFilePath, false, Encoding.UTF8))
            {
                // One buffer is reused for the header and for every row. Its length is the column
                // count, so Join always emits exactly that many fields.
                string[] fields = new string[dt.Columns.Count];
                if (isShowColumnName)
                {
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        fields[i] = field(dt.Columns[i].ColumnName);
                    }
                    sw.WriteLine(string.Join(separator, fields));
                }

                foreach (DataRow row in dt.Rows)
                {
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        // A DBNull cell converts to an empty string, so a null value becomes an
                        // empty field.
                        fields[i] = field(row[i].ToString());
                    }
                    sw.WriteLine(string.Join(separator, fields));
                }
            }
        }

        /// <summary>
        /// 含逗号、引号或换行的字段加引号
        /// </summary>
        private static string CsvField(string value)
        {
            // A field is quoted only if it holds a separator, quote or line break, and inner
            // quotes are doubled. For example, a,b"c becomes "a,b""c".
            if (value.IndexOfAny(new char[] { ',', '"', '\r', '\n' }) >= 0)
            {
                return "\"" + value.Replace("\"", "\"\"") + "\"";
            }
            return value;
        }
    }
}

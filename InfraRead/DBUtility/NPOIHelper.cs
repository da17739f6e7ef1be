/*
 * Writes a DataTable to a single-sheet .xlsx file. The file gets an optional title row merged
 * across all columns, then an optional column-name row, then one row per record. rowIndex always
 * holds the next free row, so data starts at row 0, 1 or 2 depending on the two options. Every
 * cell is written as text.
 */
using System.Data;
using System.IO;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.Streaming;

namespace DBUtility
{
    /// <summary>
    /// DataTable -> Excel (.xlsx, so more than 256 columns fit)
    /// </summary>
    public class NPOIHelper
    {
        /// <summary>
        /// 导出 DataTable 到 Excel 文件
        /// </summary>
        /// <param name="dtSource">数据</param>
        /// <param name="strHeaderText">标题行 (null: 无标题行)</param>
        /// <param name="strFileName">保存路径 (.xlsx)</param>
        /// <param name="isShowColumnName">是否写列名行</param>
        public static void ExportDTtoExcel(DataTable dtSource, string strHeaderText, string strFileName, bool isShowColumnName)
        {
            // The streaming workbook keeps only the latest 100 rows in memory, so large tables do
            // not load whole. Dispose in finally runs even when writing fails.
            SXSSFWorkbook workbook = new SXSSFWorkbook(100);
            try
            {
                // An empty or null TableName gives the sheet the name "Sheet1".
                ISheet sheet = workbook.CreateSheet(string.IsNullOrEmpty(dtSource.TableName) ? "Sheet1" : dtSource.TableName);
                int rowIndex = 0;

                if (!string.IsNullOrEmpty(strHeaderText))
                {
                    sheet.CreateRow(rowIndex).CreateCell(0).SetCellValue(strHeaderText);
                    // The merge is made only for two or more columns. With 5 columns it spans the
                    // first row from A to E.
                    if (dtSource.Columns.Count > 1)
                    {
                        sheet.AddMergedRegion(new CellRangeAddress(rowIndex, rowIndex, 0, dtSource.Columns.Count - 1));
                    }
                    rowIndex++;
                }

                if (isShowColumnName)
                {
                    IRow headerRow = sheet.CreateRow(rowIndex);
                    for (int i = 0; i < dtSource.Columns.Count; i++)
                    {
                        headerRow.CreateCell(i).SetCellValue(dtSource.Columns[i].ColumnName);
                    }
                    rowIndex++;
                }

                foreach (DataRow row in dtSource.Rows)
                {
                    IRow dataRow = sheet.CreateRow(rowIndex);
                    for (int i = 0; i < dtSource.Columns.Count; i++)
                    {
                        // ToString stores numbers and dates as text cells, not as numeric cells.
                        dataRow.CreateCell(i).SetCellValue(row[i].ToString());
                    }
                    rowIndex++;
                }

                // FileMode.Create replaces an existing file.
                using (FileStream fs = new FileStream(strFileName, FileMode.Create, FileAccess.Write))
                {
                    workbook.Write(fs);
                }
            }
            finally
            {
                workbook.Dispose();
            }
        }
    }
}

/*
 * Builds a 2 x 300 temperature matrix as SaveData does, writes it through NPOIHelper, CsvHelper
 * and TxtHelper, and reads each result back. Cell text depends on the thread culture, so the
 * CSV/TXT test switches to German and restores the old culture in finally.
 */
using System.Data;
using System.Globalization;
using System.IO;
using System.Threading;
using DBUtility;
using NPOI.XSSF.UserModel;
using Xunit;

namespace InfraRead.Tests
{
    /// <summary>PageImg's export of the temperature matrix (SaveData): the same DataTable to .xlsx, .csv and .txt.</summary>
    public class MatrixExportTests
    {
        private readonly string dir = TestFiles.NewDir();

        /// <summary>A matrix as SaveData builds it: one unnamed column per pixel, cells "t°C" in the current culture.</summary>
        private static DataTable Matrix()
        {
            DataTable dt = new DataTable("");
            // 300 columns go past the 256-column limit of the legacy .xls format.
            for (int i = 0; i < 300; i++)
                dt.Columns.Add(new DataColumn());
            for (int y = 0; y < 2; y++)
            {
                DataRow dr = dt.NewRow();
                for (int x = 0; x < 300; x++)
                    dr[x] = (x + y / 10f).ToString("F1") + "°C";
                dt.Rows.Add(dr);
            }
            return dt;
        }

        [Fact]
        public void XlsxHoldsEveryCellPastColumn256()
        {
            string path = Path.Combine(dir, "m.xlsx");
            NPOIHelper.ExportDTtoExcel(Matrix(), null, path, false);
            using (FileStream fs = File.OpenRead(path))
            {
                var sheet = new XSSFWorkbook(fs).GetSheetAt(0);
                // LastRowNum is zero-based: 1 means exactly the two data rows and no header row.
                Assert.Equal(1, sheet.LastRowNum);
                Assert.Equal("0.0°C", sheet.GetRow(0).GetCell(0).StringCellValue);
                Assert.Equal("299.1°C", sheet.GetRow(1).GetCell(299).StringCellValue);
            }
        }

        [Fact]
        public void CsvQuotesDecimalCommasAndTxtKeepsThem()
        {
            CultureInfo old = Thread.CurrentThread.CurrentCulture;
            // German culture writes decimal commas, which clash with the CSV separator.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                DataTable dt = Matrix();
                string csv = Path.Combine(dir, "m.csv"), txt = Path.Combine(dir, "m.txt");
                CsvHelper.dt2csv(dt, csv, false);
                TxtHelper.dt2txt(dt, txt, false);
                string[] csvLines = File.ReadAllLines(csv), txtLines = File.ReadAllLines(txt);
                Assert.Equal(2, csvLines.Length);
                // Fields containing commas are quoted, and the line checked is row y = 1.
                Assert.StartsWith("\"0,1°C\",\"1,1°C\",", csvLines[1]);
                // Tab-separated text needs no quoting, so all 300 fields split cleanly with their
                // commas intact.
                Assert.Equal(300, txtLines[1].Split('\t').Length);
                Assert.Equal("299,1°C", txtLines[1].Split('\t')[299]);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = old;
            }
        }
    }
}

/*
 * Builds 256-entry RGB palettes and a vertical colour-bar legend. Each palette is described by key
 * colours at positions 0 to 255. The first getColorData call for a type interpolates the full
 * table once and caches it, and every call returns a copy. getColorImage draws the bar from that
 * table with the highest index at the top, and places the two label strings above and below it.
 */
using System.Drawing;
using System.Drawing.Text;

namespace IRMeterLibrary
{
    /// <summary>
    /// 调色板（彩条）：0 Iron, 1 Rainbow, 2 Grey, 3 Grey inverted, 4 Sepia, 5 Blue-Red, 6 Hot-Cold, 7 Feather
    /// 下标 0 为最低温，255 为最高温
    /// </summary>
    public static class Colordata
    {
        private const int ColorCount = 8;

        //每个调色板的关键色：位置(0..255), R, G, B；其间线性插值
        private static readonly int[][,] keyColors = new int[][,]
        {
            new int[,] { { 0, 0, 0, 0 }, { 40, 32, 0, 110 }, { 90, 140, 0, 150 }, { 150, 220, 50, 40 }, { 200, 250, 150, 0 }, { 235, 255, 225, 60 }, { 255, 255, 255, 230 } },
            new int[,] { { 0, 20, 0, 80 }, { 40, 0, 0, 255 }, { 90, 0, 220, 255 }, { 130, 0, 210, 0 }, { 175, 255, 255, 0 }, { 215, 255, 120, 0 }, { 255, 230, 0, 0 } },
            new int[,] { { 0, 0, 0, 0 }, { 255, 255, 255, 255 } },
            new int[,] { { 0, 255, 255, 255 }, { 255, 0, 0, 0 } },
            new int[,] { { 0, 30, 18, 8 }, { 128, 150, 105, 60 }, { 255, 255, 240, 200 } },
            new int[,] { { 0, 0, 0, 160 }, { 64, 0, 60, 255 }, { 128, 160, 80, 200 }, { 192, 255, 40, 40 }, { 255, 170, 0, 0 } },
            new int[,] { { 0, 0, 0, 255 }, { 60, 0, 200, 255 }, { 64, 70, 70, 70 }, { 191, 200, 200, 200 }, { 195, 255, 230, 0 }, { 255, 255, 0, 0 } },
            new int[,] { { 0, 10, 20, 60 }, { 70, 40, 90, 150 }, { 140, 90, 170, 170 }, { 200, 190, 220, 160 }, { 255, 255, 250, 235 } },
        };

        private static readonly int[][,] colorTables = new int[ColorCount][,];

        /// <summary>
        /// 获取调色板 [256,3] RGB；超出范围的类型使用 Iron
        /// </summary>
        public static int[,] getColorData(int type)
        {
            if (type < 0 || type >= ColorCount)
                type = 0;
            // The lock makes concurrent first calls build a table only once. The returned copy
            // lets callers edit their palette without changing the cache.
            lock (colorTables)
            {
                if (colorTables[type] == null)
                    colorTables[type] = createColorTable(keyColors[type]);
            }
            return (int[,])colorTables[type].Clone();
        }

        private static int[,] createColorTable(int[,] keys)
        {
            int[,] table = new int[256, 3];
            int k = 0;
            for (int i = 0; i < 256; i++)
            {
                // k moves to the segment whose end is at or beyond i, but never past the last
                // segment, so k + 1 stays a valid row. Key positions must start at 0 and end at
                // 255, or indexes outside them are extrapolated from the nearest segment.
                while (k < keys.GetLength(0) - 2 && i > keys[k + 1, 0])
                    k++;
                int start = keys[k, 0];
                int end = keys[k + 1, 0];
                // Example: with keys at positions 40 and 90, i = 65 gives t = 0.5, and each
                // channel lands halfway, rounded by the added 0.5. Equal positions give t = 0 to
                // avoid dividing by zero.
                double t = end == start ? 0 : (double)(i - start) / (end - start);
                for (int c = 0; c < 3; c++)
                {
                    table[i, c] = (int)(keys[k, c + 1] + (keys[k + 1, c + 1] - keys[k, c + 1]) * t + 0.5);
                }
            }
            return table;
        }

        /// <summary>
        /// 竖直彩条图像：上方最高温文字，下方最低温文字，中间彩条（高温在上）
        /// 图像大小 60 x 240，背景透明
        /// </summary>
        public static Bitmap getColorImage(int type, string maxText, string minText, Color textColor)
        {
            const int width = 60;
            const int height = 240;
            const int textHeight = 20;
            const int barWidth = 16;
            int[,] colors = getColorData(type);
            Bitmap bitmap = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(bitmap))
            using (Font font = new Font(FontFamily.GenericSansSerif, 8f))
            using (SolidBrush brush = new SolidBrush(textColor))
            using (StringFormat format = new StringFormat())
            {
                g.Clear(Color.Transparent);
                g.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Center;
                g.DrawString(maxText ?? "", font, brush, new RectangleF(0, 0, width, textHeight), format);
                g.DrawString(minText ?? "", font, brush, new RectangleF(0, height - textHeight, width, textHeight), format);
                int barLeft = (width - barWidth) / 2;
                // The bar takes the 200 rows between the two 20-pixel text bands.
                int barHeight = height - textHeight * 2;
                for (int y = 0; y < barHeight; y++)
                {
                    // Integer division maps row 0 to index 255 and row 199 to index 0. Row 100
                    // gives 255 - 25500 / 199 = 255 - 128 = 127.
                    int index = 255 - y * 255 / (barHeight - 1);
                    using (Pen pen = new Pen(Color.FromArgb(colors[index, 0], colors[index, 1], colors[index, 2])))
                    {
                        g.DrawLine(pen, barLeft, textHeight + y, barLeft + barWidth - 1, textHeight + y);
                    }
                }
            }
            return bitmap;
        }
    }
}

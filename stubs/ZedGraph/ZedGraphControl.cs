// Stand-in for the ZedGraph chart library (not served here): the Windows Forms chart control as InfraRead's
// PageImg uses it, written from those callers. It paints the pane plainly (axes from the data range, grid,
// lines, symbols, bars, texts, boxes) and offers a right-click menu (copy, save as) built through ContextMenuBuilder.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace ZedGraph
{
    public class ZedGraphControl : UserControl
    {
        public enum ContextMenuObjectState
        {
            Background = 0,
        }

        public delegate void ContextMenuBuilderEventHandler(ZedGraphControl sender, ContextMenuStrip menuStrip, Point mousePt, ContextMenuObjectState objState);
        public event ContextMenuBuilderEventHandler ContextMenuBuilder;

        public bool IsShowCopyMessage { get; set; } = true;
        public GraphPane GraphPane { get; set; } = new GraphPane();

        public ZedGraphControl()
        {
            this.DoubleBuffered = true;
            this.ResizeRedraw = true;
        }

        public void AxisChange()
        {
            GraphPane.AxisChange();
        }

        #region 右键菜单
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Only the right button does anything. This control has no drag zoom, pan or wheel
            // zoom, which ZedGraphControl enables by default.
            base.OnMouseUp(e);
            if (e.Button != MouseButtons.Right)
                return;
            // A new strip holding just Copy and Save Image As is built on each right-button
            // release. ZedGraph's menu also offers page setup, print, show point values, unzoom,
            // undo zoom and set scale to default.
            ContextMenuStrip menu = new ContextMenuStrip();
            ToolStripMenuItem copy = new ToolStripMenuItem("Copy");
            copy.Name = "copy";
            copy.Click += (s, a) => Copy();
            ToolStripMenuItem saveAs = new ToolStripMenuItem("Save Image As...");
            saveAs.Name = "save_as";
            saveAs.Click += (s, a) => SaveAs();
            menu.Items.Add(copy);
            menu.Items.Add(saveAs);
            if (ContextMenuBuilder != null)
                ContextMenuBuilder(this, menu, e.Location, ContextMenuObjectState.Background);
            menu.Show(this, e.Location);
        }

        Bitmap GetImage()
        {
            Bitmap bmp = new Bitmap(Math.Max(1, Width), Math.Max(1, Height));
            using (Graphics g = Graphics.FromImage(bmp))
                PaintPane(g, new Rectangle(0, 0, bmp.Width, bmp.Height));
            return bmp;
        }

        void Copy()
        {
            using (Bitmap bmp = GetImage())
                Clipboard.SetImage(bmp);
            if (IsShowCopyMessage)
                MessageBox.Show("Image copied to clipboard");
        }

        void SaveAs()
        {
            using (SaveFileDialog sf = new SaveFileDialog())
            {
                // Only PNG, JPEG and BMP are offered, whereas ZedGraph's save dialog also lists
                // EMF, GIF and TIFF.
                sf.Filter = "PNG|*.png|JPEG|*.jpg|BMP|*.bmp";
                if (sf.ShowDialog() != DialogResult.OK)
                    return;
                ImageFormat format = sf.FilterIndex == 2 ? ImageFormat.Jpeg : sf.FilterIndex == 3 ? ImageFormat.Bmp : ImageFormat.Png;
                using (Bitmap bmp = GetImage())
                    bmp.Save(sf.FileName, format);
            }
        }
        #endregion

        protected override void OnPaint(PaintEventArgs e)
        {
            PaintPane(e.Graphics, ClientRectangle);
        }

        #region 绘制
        void PaintPane(Graphics g, Rectangle rect)
        {
            GraphPane pane = GraphPane;
            if (rect.Width < 10 || rect.Height < 10)
                return;
            float scale = Math.Min(rect.Width, rect.Height) / 480f;
            g.SmoothingMode = SmoothingMode.AntiAlias;

            if (pane.Fill.IsPainted)
                using (Brush b = pane.Fill.MakeBrush(rect))
                    g.FillRectangle(b, rect);
            else
                g.Clear(Color.White);

            Axis xAxis = pane.XAxis;
            Axis yAxis = pane.YAxis;
            using (Font titleFont = MakeFont(new FontSpec { Size = 16, IsBold = true }, scale))
            using (Font xScaleFont = MakeFont(xAxis.Scale.FontSpec, scale))
            using (Font yScaleFont = MakeFont(yAxis.Scale.FontSpec, scale))
            using (Font xTitleFont = MakeFont(xAxis.Title.FontSpec, scale))
            using (Font yTitleFont = MakeFont(yAxis.Title.FontSpec, scale))
            {
                // pane.Legend is never read, so no legend is drawn, whereas ZedGraph draws one
                // while Legend.IsVisible is true.
                bool showTitle = !string.IsNullOrWhiteSpace(pane.Title.Text);
                bool showXTitle = xAxis.Title.IsVisible && !string.IsNullOrEmpty(xAxis.Title.Text);
                bool showYTitle = yAxis.Title.IsVisible && !string.IsNullOrEmpty(yAxis.Title.Text);
                List<double> yTics = Tics(yAxis.Scale);
                // A Text x axis gets no tic labels or grid lines here, since this Scale carries no
                // text labels, whereas ZedGraph labels each ordinal from its text labels.
                List<double> xTics = xAxis.Type == AxisType.Text ? new List<double>() : Tics(xAxis.Scale);

                float yLabelW = 0;
                foreach (double v in yTics)
                    yLabelW = Math.Max(yLabelW, g.MeasureString(FormatTic(v, yAxis.Scale), yScaleFont).Width);
                float left = rect.Left + 6 + yLabelW + (showYTitle ? yTitleFont.Height + 4 : 0);
                float top = rect.Top + 6 + (showTitle ? titleFont.Height + 4 : 0) + yScaleFont.Height / 2f;
                float bottom = rect.Bottom - 6 - xScaleFont.Height - (showXTitle ? xTitleFont.Height + 4 : 0);
                float right = rect.Right - 6 - xScaleFont.Height;
                RectangleF chart = new RectangleF(left, top, Math.Max(1, right - left), Math.Max(1, bottom - top));

                Func<double, float> px = x => chart.Left + (float)((x - xAxis.Scale.Min) / (xAxis.Scale.Max - xAxis.Scale.Min) * chart.Width);
                Func<double, float> py = y => chart.Bottom - (float)((y - yAxis.Scale.Min) / (yAxis.Scale.Max - yAxis.Scale.Min) * chart.Height);

                if (pane.Chart.Fill.IsPainted)
                    using (Brush b = pane.Chart.Fill.MakeBrush(chart))
                        g.FillRectangle(b, chart);

                DrawObjs(g, ZOrder.F_BehindGrid, px, py, scale);

                //grid and tics
                using (Pen gridPen = new Pen(yAxis.MajorGrid.Color))
                using (Brush yText = new SolidBrush(yAxis.Scale.FontSpec.FontColor))
                {
                    gridPen.DashStyle = DashStyle.Dash;
                    foreach (double v in yTics)
                    {
                        float y = py(v);
                        if (yAxis.MajorGrid.IsVisible)
                            g.DrawLine(gridPen, chart.Left, y, chart.Right, y);
                        string s = FormatTic(v, yAxis.Scale);
                        SizeF size = g.MeasureString(s, yScaleFont);
                        g.DrawString(s, yScaleFont, yText, chart.Left - 3 - size.Width, y - size.Height / 2);
                    }
                }
                using (Pen gridPen = new Pen(xAxis.MajorGrid.Color))
                using (Brush xText = new SolidBrush(xAxis.Scale.FontSpec.FontColor))
                {
                    gridPen.DashStyle = DashStyle.Dash;
                    foreach (double v in xTics)
                    {
                        float x = px(v);
                        if (xAxis.MajorGrid.IsVisible)
                            g.DrawLine(gridPen, x, chart.Top, x, chart.Bottom);
                        string s = FormatTic(v, xAxis.Scale);
                        SizeF size = g.MeasureString(s, xScaleFont);
                        g.DrawString(s, xScaleFont, xText, x - size.Width / 2, chart.Bottom + 2);
                    }
                }

                //curves and bars
                GraphicsState state = g.Save();
                g.SetClip(chart);
                List<BarItem> bars = new List<BarItem>();
                foreach (CurveItem curve in pane.CurveList)
                {
                    if (curve is BarItem)
                        bars.Add((BarItem)curve);
                }
                DrawBars(g, bars, xAxis, px, py);
                foreach (CurveItem curve in pane.CurveList)
                {
                    LineItem line = curve as LineItem;
                    if (line != null)
                        DrawLine(g, line, xAxis, px, py, scale);
                }
                g.Restore(state);

                //axes
                using (Pen xPen = new Pen(xAxis.Color))
                    g.DrawLine(xPen, chart.Left, chart.Bottom, chart.Right, chart.Bottom);
                using (Pen yPen = new Pen(yAxis.Color))
                    g.DrawLine(yPen, chart.Left, chart.Top, chart.Left, chart.Bottom);
                if (pane.Chart.Border.IsVisible)
                    using (Pen p = new Pen(pane.Chart.Border.Color))
                        g.DrawRectangle(p, chart.X, chart.Y, chart.Width, chart.Height);

                //titles
                if (showTitle)
                    using (Brush b = new SolidBrush(Color.Black))
                    {
                        SizeF size = g.MeasureString(pane.Title.Text, titleFont);
                        g.DrawString(pane.Title.Text, titleFont, b, rect.Left + (rect.Width - size.Width) / 2, rect.Top + 4);
                    }
                if (showXTitle)
                    using (Brush b = new SolidBrush(xAxis.Title.FontSpec.FontColor))
                    {
                        SizeF size = g.MeasureString(xAxis.Title.Text, xTitleFont);
                        g.DrawString(xAxis.Title.Text, xTitleFont, b, chart.Left + (chart.Width - size.Width) / 2, rect.Bottom - 4 - size.Height);
                    }
                if (showYTitle)
                    using (Brush b = new SolidBrush(yAxis.Title.FontSpec.FontColor))
                    {
                        SizeF size = g.MeasureString(yAxis.Title.Text, yTitleFont);
                        GraphicsState s = g.Save();
                        g.TranslateTransform(rect.Left + 4, chart.Top + (chart.Height + size.Width) / 2);
                        g.RotateTransform(-90);
                        g.DrawString(yAxis.Title.Text, yTitleFont, b, 0, 0);
                        g.Restore(s);
                    }

                DrawObjs(g, ZOrder.InFront, px, py, scale);
            }

            if (pane.Border.IsVisible)
                using (Pen p = new Pen(pane.Border.Color))
                    g.DrawRectangle(p, rect.Left, rect.Top, rect.Width - 1, rect.Height - 1);
        }

        static Font MakeFont(FontSpec spec, float scale)
        {
            return new Font(FontFamily.GenericSansSerif, Math.Max(6f, spec.Size * scale), spec.IsBold ? FontStyle.Bold : FontStyle.Regular, GraphicsUnit.Pixel);
        }

        static List<double> Tics(Scale scale)
        {
            List<double> tics = new List<double>();
            if (scale.MajorStep <= 0 || scale.Max <= scale.Min)
                return tics;
            for (double v = scale.Min; v <= scale.Max + scale.MajorStep * 1e-6; v += scale.MajorStep)
                tics.Add(v);
            return tics;
        }

        static string FormatTic(double v, Scale scale)
        {
            if (Math.Abs(v) < scale.MajorStep * 1e-6)
                v = 0;
            return scale.MajorStep >= 1 ? v.ToString("0") : v.ToString("0.###");
        }

        /// <summary>
        /// lines with symbols; on a Text axis the x of the i-th point is its ordinal i + 1
        /// </summary>
        void DrawLine(Graphics g, LineItem line, Axis xAxis, Func<double, float> px, Func<double, float> py, float scale)
        {
            int n = line.Points.Count;
            PointF[] pts = new PointF[n];
            for (int i = 0; i < n; i++)
            {
                PointPair p = line.Points[i];
                pts[i] = new PointF(px(xAxis.Type == AxisType.Text ? i + 1 : p.X), py(p.Y));
            }
            using (Pen pen = new Pen(line.Color, 1.5f))
            {
                if (n > 1)
                    g.DrawLines(pen, pts);
            }
            // Every symbol type other than None is drawn as a circle, whereas ZedGraph draws the
            // shape the symbol type names.
            if (line.Symbol != null && line.Symbol.Type != SymbolType.None)
            {
                float r = Math.Max(3f, 7f * scale);
                using (Pen pen = new Pen(line.Symbol.Color, 1.5f))
                    foreach (PointF p in pts)
                        g.DrawEllipse(pen, p.X - r, p.Y - r, 2 * r, 2 * r);
            }
        }

        /// <summary>
        /// cluster bars: the i-th points of all bar items share a slot centred on x (ordinal i + 1 on a Text axis)
        /// </summary>
        void DrawBars(Graphics g, List<BarItem> bars, Axis xAxis, Func<double, float> px, Func<double, float> py)
        {
            if (bars.Count == 0)
                return;
            int count = 0;
            double xMin = double.MaxValue, xMax = double.MinValue;
            foreach (BarItem bar in bars)
            {
                count = Math.Max(count, bar.Points.Count);
                for (int i = 0; i < bar.Points.Count; i++)
                {
                    xMin = Math.Min(xMin, bar.Points[i].X);
                    xMax = Math.Max(xMax, bar.Points[i].X);
                }
            }
            double slot = xAxis.Type == AxisType.Text || count < 2 ? 1 : (xMax - xMin) / (count - 1);
            if (xAxis.Type != AxisType.Text && count < 2)
                slot = (xAxis.Scale.Max - xAxis.Scale.Min) / 5;
            double barW = slot * 0.75 / bars.Count;
            float zero = py(Math.Max(0, GraphPane.YAxis.Scale.Min));
            for (int b = 0; b < bars.Count; b++)
            {
                BarItem bar = bars[b];
                for (int i = 0; i < bar.Points.Count; i++)
                {
                    PointPair p = bar.Points[i];
                    double centre = xAxis.Type == AxisType.Text ? i + 1 : p.X;
                    double x0 = centre - slot * 0.375 + b * barW;
                    float l = px(x0), r = px(x0 + barW), y = py(p.Y);
                    RectangleF rc = new RectangleF(l, Math.Min(y, zero), Math.Max(1, r - l), Math.Abs(zero - y));
                    if (rc.Height < 0.5f)
                        continue;
                    if (bar.Bar.Fill != null && bar.Bar.Fill.IsPainted)
                        using (Brush brush = bar.Bar.Fill.MakeBrush(rc))
                            g.FillRectangle(brush, rc);
                    using (Pen pen = new Pen(bar.Color))
                        g.DrawRectangle(pen, rc.X, rc.Y, rc.Width, rc.Height);
                }
            }
        }

        void DrawObjs(Graphics g, ZOrder order, Func<double, float> px, Func<double, float> py, float scale)
        {
            foreach (GraphObj obj in GraphPane.GraphObjList)
            {
                // Only objects whose ZOrder is F_BehindGrid or InFront are ever drawn, because
                // PaintPane calls this just for those two. ZedGraph draws every ZOrder level at
                // its own place in the painting order.
                if (obj.ZOrder != order)
                    continue;
                float x = px(obj.Location.X);
                float y = py(obj.Location.Y);
                BoxObj box = obj as BoxObj;
                if (box != null)
                {
                    float r = px(obj.Location.X + box.Width);
                    float b = py(obj.Location.Y - box.Height);
                    RectangleF rc = new RectangleF(Math.Min(x, r), Math.Min(y, b), Math.Max(1, Math.Abs(r - x)), Math.Abs(b - y));
                    if (box.Fill != null && box.Fill.IsPainted)
                        using (Brush brush = box.Fill.MakeBrush(rc))
                            g.FillRectangle(brush, rc);
                    if (box.Border.IsVisible)
                        using (Pen pen = new Pen(box.Border.Color))
                            g.DrawRectangle(pen, rc.X, rc.Y, rc.Width, rc.Height);
                }
                TextObj text = obj as TextObj;
                if (text != null && !string.IsNullOrEmpty(text.Text))
                {
                    using (Font font = MakeFont(text.FontSpec, scale))
                    {
                        SizeF size = g.MeasureString(text.Text, font);
                        RectangleF rc = new RectangleF(x - size.Width / 2, y - size.Height / 2, size.Width, size.Height);
                        if (text.FontSpec.Fill != null && text.FontSpec.Fill.IsPainted)
                            using (Brush brush = text.FontSpec.Fill.MakeBrush(rc))
                                g.FillRectangle(brush, rc);
                        if (text.FontSpec.Border.IsVisible)
                            using (Pen pen = new Pen(text.FontSpec.Border.Color))
                                g.DrawRectangle(pen, rc.X, rc.Y, rc.Width, rc.Height);
                        using (Brush brush = new SolidBrush(text.FontSpec.FontColor))
                            g.DrawString(text.Text, font, brush, rc.X, rc.Y);
                    }
                }
            }
        }
        #endregion
    }
}

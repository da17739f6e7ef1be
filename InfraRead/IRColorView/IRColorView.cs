/*
 * Draws the current palette as a vertical bar, low values at the bottom. Colors inside an enabled
 * isotherm are replaced by that isotherm's color. Beside the bar, a histogram shows the pixel
 * count of each color, with span labels and dashed isotherm edges. setIRLibrary attaches the view
 * to a picture box's image library. Its isotherm and bitmap events trigger repaints, and isotherm
 * changes are passed on through onIrEqualTempUpdata. Dragging an edge converts the mouse position
 * to a temperature and writes it back through the library, which raises the isotherm event again.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using IRMeterLibrary;
using IRImageView;

namespace IRColorView
{
    /// <summary>
    /// 彩条/等温线/颜色统计 视图
    /// 左: 当前调色板彩条(下低上高), 等温区域以其颜色标出; 右: 每种颜色的像素数(ColorStatistics)
    /// 拖动等温区域的边界线可改变其温度
    /// </summary>
    public class IRColorView : FrameworkElement
    {
        public delegate void IrEqualTempViewUpdataEventHandler(uint fileHandle, string fileName, EqualTempObj eobj);
        /// <summary>
        /// Raised on the UI thread after the library reports an isotherm change, but not while a
        /// handler of this same event is still running.
        /// </summary>
        public event IrEqualTempViewUpdataEventHandler onIrEqualTempUpdata;

        private IRPictureBoxLibrary irPic;
        private IrImageLibrary irLib;
        /// <summary>
        /// True only while onIrEqualTempUpdata subscribers run.
        /// </summary>
        private bool relaying = false;
        private int dragIndex = -1;//拖动的等温对象
        private bool dragTemp1 = true;//拖动 Temp1 还是 Temp2

        /// <summary>
        /// Layout in device-independent units: a 44-wide label column on the left, then a 16-wide
        /// bar, the histogram 4 to its right, and a margin of 6.
        /// </summary>
        const double labelWidth = 44;
        const double barWidth = 16;
        const double pad = 6;

        public IRColorView()
        {
            // Keeps labels and edge lines from painting outside the control.
            this.ClipToBounds = true;
        }

        public void setIRLibrary(IRPictureBoxLibrary irPictureBox)
        {
            // Handlers are removed from the previous library first, so a replaced library stops
            // repainting this view. Passing null detaches the view completely.
            if (irLib != null)
            {
                irLib.IrEqualTempUpdata -= irLib_IrEqualTempUpdata;
                irLib.IrBimapUpdata -= irLib_IrBimapUpdata;
            }
            irPic = irPictureBox;
            irLib = irPictureBox == null ? null : irPictureBox.IRImageLibrary;
            if (irLib != null)
            {
                irLib.IrEqualTempUpdata += new Irimage_data.IrEqualTempUpdataEventHandler(irLib_IrEqualTempUpdata);
                irLib.IrBimapUpdata += new Irimage_data.IrImageUpdataEventHandler(irLib_IrBimapUpdata);
            }
            InvalidateVisual();
        }

        public void AddEqualTemp(EqualTempObj obj)
        {
            if (irLib != null)
                irLib.AddEqualTemp(obj);
        }

        public void UpataEqualTemp(int index, bool enable, float temp1, float temp2, Color color, EqualTempObj.EqualMode mode)
        {
            // Converts the WPF color to System.Drawing.Color, keeping alpha. Alpha matters because
            // EqualColor skips isotherms with alpha 0.
            if (irLib != null)
                irLib.UpataEqualTemp(index, enable, temp1, temp2, System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B), mode);
        }

        void irLib_IrEqualTempUpdata(uint fileHandle, string fileName, EqualTempObj eobj)
        {
            // The library can raise events off the UI thread. The call is re-posted to the
            // dispatcher because InvalidateVisual and subscribers need the UI thread.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(() => irLib_IrEqualTempUpdata(fileHandle, fileName, eobj)));
                return;
            }
            InvalidateVisual();
            if (relaying)//订阅者在回调中再次更新时不再回调, 以免循环
                return;
            // The try/finally clears the flag even if a subscriber throws, so later changes are
            // still relayed.
            relaying = true;
            try
            {
                if (onIrEqualTempUpdata != null)
                    onIrEqualTempUpdata(fileHandle, fileName, eobj);
            }
            finally
            {
                relaying = false;
            }
        }

        void irLib_IrBimapUpdata(uint fileHandle, string fileName, System.Drawing.Bitmap bmp)
        {
            // Always posted, because this event only needs a repaint.
            Dispatcher.BeginInvoke(new Action(InvalidateVisual));
        }

        #region 坐标
        double BarTop
        {
            get { return pad; }
        }

        double BarHeight
        {
            // Kept at least 1 so YToTemp never divides by zero on a very small control.
            get { return Math.Max(1, ActualHeight - 2 * pad); }
        }

        /// <summary>
        /// 颜色下标(0..255)的上边 y
        /// </summary>
        double IndexToY(double index)
        {
            // Index 255 sits at the top. With ActualHeight 268, BarHeight is 256 and each index is
            // 1 unit tall: index 255 starts at y 6 and index 0 at y 261.
            return BarTop + BarHeight * (255 - index) / 256.0;
        }

        float YToTemp(double y)
        {
            // f is the fraction of the bar measured from the bottom, clamped to 0..1, so drags
            // above or below the bar give the span limits.
            double f = (BarTop + BarHeight - y) / BarHeight;
            f = Math.Max(0, Math.Min(1, f));
            int minAD = irLib.TempToAD(irLib.LevelSpanMinTemp);
            int maxAD = irLib.TempToAD(irLib.LevelSpanMaxTemp);
            // The interpolation is linear in AD values, not in temperature. For example, f 0.5
            // with minAD 1000 and maxAD 3000 gives AD 2000, which is then converted back to a
            // temperature.
            return irLib.getSpotTemp((int)Math.Round(minAD + (maxAD - minAD) * f));
        }

        string TempText(float temp)
        {
            // Values are kept in Celsius and converted only for display. For example, 25 is shown
            // as 298.2K or 77.0°F.
            double t = temp;
            string unit = "°C";
            if (irPic != null && irPic.IrTempType == TempType.Kelvin)
            {
                t = temp + 273.15;
                unit = "K";
            }
            else if (irPic != null && irPic.IrTempType == TempType.Faherenbeit)
            {
                t = temp * 1.8 + 32;
                unit = "°F";
            }
            return t.ToString("0.0") + unit;
        }
        #endregion

        bool HasImage
        {
            // A zero span would leave nothing to scale, so drawing and dragging both need
            // HasImage.
            get { return irLib != null && irLib.ColorArray != null && irLib.LevelSpanMaxTemp != irLib.LevelSpanMinTemp; }
        }

        protected override void OnRender(DrawingContext dc)
        {
            // The black background is drawn even with no image, so a detached view is blank.
            dc.DrawRectangle(Brushes.Black, null, new Rect(0, 0, ActualWidth, ActualHeight));
            if (!HasImage)
                return;

            int[,] colors = irLib.ColorArray;
            int[] stat = irLib.ColorStatistics;
            int maxNum = irLib.ColorStatisticsMaxNumber;
            double barX = labelWidth;
            double histX = barX + barWidth + 4;
            double histW = Math.Max(0, ActualWidth - histX - pad);
            double rowH = BarHeight / 256.0;

            // Stops early if the palette has fewer than 256 rows.
            for (int i = 0; i < 256 && i < colors.GetLength(0); i++)
            {
                Color c = Color.FromRgb((byte)colors[i, 0], (byte)colors[i, 1], (byte)colors[i, 2]);
                Color eq;
                if (EqualColor(i, out eq))
                    c = eq;
                SolidColorBrush brush = new SolidColorBrush(c);
                double y = IndexToY(i);
                // The extra 0.5 in height overlaps neighboring rows, so fractional y positions
                // leave no gaps.
                dc.DrawRectangle(brush, null, new Rect(barX, y, barWidth, rowH + 0.5));
                // Bar length is proportional to the largest count. A color with stat[i] equal to
                // maxNum fills the whole histW.
                if (stat != null && maxNum > 0 && stat[i] > 0)
                    dc.DrawRectangle(brush, null, new Rect(histX, y, histW * stat[i] / maxNum, rowH + 0.5));
            }

            Brush textBrush = new SolidColorBrush(Color.FromRgb(173, 175, 178));
            DrawLabel(dc, TempText(irLib.LevelSpanMaxTemp), BarTop, textBrush);
            // The minimum label is drawn 12 units above the bar bottom so it sits inside the bar's
            // range.
            DrawLabel(dc, TempText(irLib.LevelSpanMinTemp), BarTop + BarHeight - 12, textBrush);

            //等温区域边界
            for (int n = 0; n < irLib.EqualTempObjCount; n++)
            {
                EqualTempObj eobj = irLib.GetEqualTempObj(n);
                if (!eobj.Enable)
                    continue;
                System.Drawing.Color ec = eobj.Color;
                Pen pen = new Pen(new SolidColorBrush(Color.FromRgb(ec.R, ec.G, ec.B)), 1);
                pen.DashStyle = DashStyles.Dash;
                // Above mode has only a Temp1 edge, Less mode only a Temp2 edge, and Between mode
                // both.
                if (eobj.Mode != EqualTempObj.EqualMode.Less)
                    DrawEdge(dc, eobj.Temp1, pen, textBrush);
                if (eobj.Mode != EqualTempObj.EqualMode.Above)
                    DrawEdge(dc, eobj.Temp2, pen, textBrush);
            }
        }

        void DrawEdge(DrawingContext dc, float temp, Pen pen, Brush textBrush)
        {
            double y = EdgeY(temp);
            dc.DrawLine(pen, new Point(labelWidth - 4, y), new Point(ActualWidth - pad, y));
            DrawLabel(dc, TempText(temp), y - 6, textBrush);
        }

        double EdgeY(float temp)
        {
            // Adding 0.5 puts the line in the middle of the color row rather than on its top edge.
            return IndexToY(irLib.TempToColorIndex(temp) + 0.5);
        }

        void DrawLabel(DrawingContext dc, string text, double y, Brush brush)
        {
            FormattedText ft = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface("Segoe UI"), 10, brush, VisualTreeHelper.GetDpi(this).PixelsPerDip);
            // The label is clamped vertically to stay inside the control and right-aligned 6 units
            // left of the bar column.
            y = Math.Max(0, Math.Min(ActualHeight - ft.Height, y));
            dc.DrawText(ft, new Point(Math.Max(0, labelWidth - 6 - ft.Width), y));
        }

        /// <summary>
        /// 颜色下标是否在某个启用的等温区域内
        /// </summary>
        bool EqualColor(int index, out Color color)
        {
            // When isotherms overlap, the loop keeps going and the last matching one sets the
            // color.
            color = Colors.Transparent;
            bool found = false;
            for (int n = 0; n < irLib.EqualTempObjCount; n++)
            {
                EqualTempObj eobj = irLib.GetEqualTempObj(n);
                // An isotherm with alpha 0 does not tint the bar, but its edges are still drawn
                // and can still be dragged.
                if (!eobj.Enable || eobj.Color.A == 0)
                    continue;
                int i1 = irLib.TempToColorIndex(eobj.Temp1);
                int i2 = irLib.TempToColorIndex(eobj.Temp2);
                bool inside = false;
                switch (eobj.Mode)
                {
                    case EqualTempObj.EqualMode.Above:
                        inside = index >= i1;
                        break;
                    case EqualTempObj.EqualMode.Less:
                        inside = index <= i2;
                        break;
                    case EqualTempObj.EqualMode.Between:
                        inside = index >= i1 && index <= i2;
                        break;
                }
                if (inside)
                {
                    System.Drawing.Color ec = eobj.Color;
                    color = Color.FromRgb(ec.R, ec.G, ec.B);
                    found = true;
                }
            }
            return found;
        }

        #region 拖动等温边界
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (!HasImage)
                return;
            double y = e.GetPosition(this).Y;
            // The loop does not stop at the first hit, so the last isotherm with an edge within 4
            // units wins. Within one isotherm, Temp1 is tested before Temp2.
            for (int n = 0; n < irLib.EqualTempObjCount; n++)
            {
                EqualTempObj eobj = irLib.GetEqualTempObj(n);
                if (!eobj.Enable)
                    continue;
                if (eobj.Mode != EqualTempObj.EqualMode.Less && Math.Abs(EdgeY(eobj.Temp1) - y) <= 4)
                {
                    dragIndex = n;
                    dragTemp1 = true;
                }
                else if (eobj.Mode != EqualTempObj.EqualMode.Above && Math.Abs(EdgeY(eobj.Temp2) - y) <= 4)
                {
                    dragIndex = n;
                    dragTemp1 = false;
                }
            }
            if (dragIndex >= 0)
            {
                // Capturing the mouse keeps moves arriving while the pointer is outside the
                // control.
                CaptureMouse();
                e.Handled = true;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (dragIndex < 0 || !HasImage)
                return;
            EqualTempObj eobj = irLib.GetEqualTempObj(dragIndex);
            float temp = YToTemp(e.GetPosition(this).Y);
            float temp1 = eobj.Temp1;
            float temp2 = eobj.Temp2;
            // Keeps Temp1 at least 0.1 below Temp2 and Temp2 at least 0.1 above Temp1. With Temp2
            // at 30, dragging Temp1 to 35 sets it to 29.9.
            if (dragTemp1)
                temp1 = Math.Min(temp, temp2 - 0.1f);
            else
                temp2 = Math.Max(temp, temp1 + 0.1f);
            // Only a real change is written. The library then raises IrEqualTempUpdata, which
            // repaints and relays.
            if (temp1 != eobj.Temp1 || temp2 != eobj.Temp2)
                irLib.UpataEqualTemp(dragIndex, eobj.Enable, temp1, temp2, eobj.Color, eobj.Mode);
        }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            // Any loss of capture ends the drag, including one not caused by button release.
            dragIndex = -1;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (dragIndex >= 0)
            {
                // dragIndex is reset before ReleaseMouseCapture, which also triggers
                // OnLostMouseCapture.
                dragIndex = -1;
                ReleaseMouseCapture();
            }
        }
        #endregion
    }
}

// Stand-in for the ZedGraph chart library (not served here): only the members InfraRead's PageImg calls,
// written from those callers. GraphPane keeps the curves, bars and texts; ZedGraphControl paints them.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace ZedGraph
{
    public enum AxisType
    {
        Linear = 0,
        Text = 1,
    }

    public enum BarType
    {
        Cluster = 0,
    }

    public enum CoordType
    {
        AxisXYScale = 0,
    }

    public class BorderSpec
    {
        public bool IsVisible { get; set; } = true;
        public Color Color { get; set; } = Color.Black;
    }

    public class FontSpec
    {
        /// <summary>size in points of a 480-pixel pane; scaled with the pane when drawn</summary>
        public float Size { get; set; } = 12;
        public bool IsAntiAlias { get; set; } = true;
        public bool IsBold { get; set; }
        public Color FontColor { get; set; } = Color.Black;
        public BorderSpec Border { get; } = new BorderSpec { IsVisible = false };
        public Fill Fill { get; set; } = new Fill(Color.Empty);
    }

    public class AxisLabel
    {
        public string Text { get; set; } = "";
        public bool IsVisible { get; set; } = true;
        public FontSpec FontSpec { get; } = new FontSpec { IsBold = true };
    }

    public class Scale
    {
        public double Min { get; set; }
        public double Max { get; set; } = 1;
        /// <summary>
        /// MajorStep is internal here and set only by AxisChange, whereas ZedGraph's Scale exposes
        /// it publicly so a caller can fix the step.
        /// </summary>
        internal double MajorStep { get; set; } = 0.2;
        public FontSpec FontSpec { get; } = new FontSpec();
    }

    public class MajorTic
    {
        public Color Color { get; set; } = Color.Black;
        public bool IsInside { get; set; } = true;
        public bool IsOutside { get; set; } = true;
        public bool IsOpposite { get; set; } = true;
    }

    public class MajorGrid
    {
        public bool IsVisible { get; set; }
        public Color Color { get; set; } = Color.Gray;
    }

    public class Axis
    {
        public AxisLabel Title { get; } = new AxisLabel();
        public Scale Scale { get; } = new Scale();
        public MajorTic MajorTic { get; } = new MajorTic();
        public MajorGrid MajorGrid { get; } = new MajorGrid();
        public AxisType Type { get; set; } = AxisType.Linear;
        public Color Color { get; set; } = Color.Black;
    }

    public class Chart
    {
        public Fill Fill { get; set; } = new Fill(Color.White);
        public BorderSpec Border { get; } = new BorderSpec();
    }

    public class Legend
    {
        public bool IsVisible { get; set; } = true;
    }

    public class PaneTitle
    {
        public string Text { get; set; } = "";
    }

    public class BarSettings
    {
        public BarType Type { get; set; } = BarType.Cluster;
    }

    public class CurveList : List<CurveItem>
    {
    }

    public class GraphObjList : List<GraphObj>
    {
    }

    public class GraphPane
    {
        public CurveList CurveList { get; } = new CurveList();
        public GraphObjList GraphObjList { get; } = new GraphObjList();
        public Chart Chart { get; } = new Chart();
        public Legend Legend { get; } = new Legend();
        public PaneTitle Title { get; } = new PaneTitle();
        public Fill Fill { get; set; } = new Fill(Color.White);
        public BorderSpec Border { get; } = new BorderSpec();
        public BarSettings BarSettings { get; } = new BarSettings();
        public Axis XAxis { get; } = new Axis();
        public Axis YAxis { get; } = new Axis();

        public LineItem AddCurve(string label, IPointList points, Color color)
        {
            LineItem item = new LineItem(label, points, color);
            CurveList.Add(item);
            return item;
        }

        public BarItem AddBar(string label, IPointList points, Color color)
        {
            BarItem item = new BarItem(label, points, color);
            CurveList.Add(item);
            return item;
        }

        /// <summary>
        /// scale ranges from the data: Text axis by point ordinal (1..n), bars include zero
        /// </summary>
        internal void AxisChange()
        {
            // AxisChange is internal here and reached through ZedGraphControl.AxisChange, whereas
            // ZedGraph's GraphPane.AxisChange is public.
            double xMin = double.MaxValue, xMax = double.MinValue, yMin = double.MaxValue, yMax = double.MinValue;
            int count = 0;
            foreach (CurveItem curve in CurveList)
            {
                if (curve is BarItem)
                {
                    yMin = Math.Min(yMin, 0);
                    yMax = Math.Max(yMax, 0);
                }
                for (int i = 0; i < curve.Points.Count; i++)
                {
                    PointPair p = curve.Points[i];
                    xMin = Math.Min(xMin, p.X);
                    xMax = Math.Max(xMax, p.X);
                    yMin = Math.Min(yMin, p.Y);
                    yMax = Math.Max(yMax, p.Y);
                }
                count = Math.Max(count, curve.Points.Count);
            }
            if (count == 0)
            {
                xMin = yMin = 0;
                xMax = yMax = 1;
            }
            // Min, Max and MajorStep are always overwritten here, even when the caller set them.
            // In ZedGraph, setting Min or Max turns off that bound's auto-ranging, so AxisChange
            // keeps it.
            if (XAxis.Type == AxisType.Text)
            {
                XAxis.Scale.Min = 0.5;
                XAxis.Scale.Max = Math.Max(1, count) + 0.5;
                XAxis.Scale.MajorStep = 1;
            }
            else
            {
                NiceScale(XAxis.Scale, xMin, xMax);
            }
            NiceScale(YAxis.Scale, yMin, yMax);
        }

        static void NiceScale(Scale scale, double min, double max)
        {
            if (max - min < 1e-9)
            {
                min -= 1;
                max += 1;
            }
            double raw = (max - min) / 5;
            double mag = Math.Pow(10, Math.Floor(Math.Log10(raw)));
            double norm = raw / mag;
            double step = (norm <= 1 ? 1 : norm <= 2 ? 2 : norm <= 5 ? 5 : 10) * mag;
            scale.MajorStep = step;
            scale.Min = Math.Floor(min / step) * step;
            scale.Max = Math.Ceiling(max / step) * step;
        }
    }
}

// Stand-in for the ZedGraph chart library (not served here): points, curves, bars, fills and graph objects
// as far as InfraRead's PageImg uses them, written from those callers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace ZedGraph
{
    /// <summary>
    /// Only two symbols here, numbered 0 and 1; ZedGraph's own SymbolType has many more and begins
    /// with Square, so None and Circle carry other numbers there.
    /// </summary>
    public enum SymbolType
    {
        None = 0,
        Circle = 1,
    }

    /// <summary>
    /// ZedGraph names its front-most value A_InFront and has several more levels around
    /// F_BehindGrid; this stub keeps two, numbered 0 and 1.
    /// </summary>
    public enum ZOrder
    {
        InFront = 0,
        F_BehindGrid = 1,
    }

    public class PointPair
    {
        public double X { get; set; }
        public double Y { get; set; }

        public PointPair(double x, double y)
        {
            X = x;
            Y = y;
        }
    }

    public interface IPointList
    {
        int Count { get; }
        PointPair this[int index] { get; }
    }

    public class PointPairList : List<PointPair>, IPointList
    {
        public void Add(double x, double y)
        {
            Add(new PointPair(x, y));
        }
    }

    public class Fill
    {
        private readonly Color[] colors;

        public bool IsVisible { get; set; } = true;

        public Fill(Color color)
        {
            colors = new[] { color };
        }

        /// <summary>gradient from color1 over color2 to color3 (left to right)</summary>
        public Fill(Color color1, Color color2, Color color3)
        {
            colors = new[] { color1, color2, color3 };
        }

        internal bool IsPainted
        {
            get { return IsVisible && Array.Exists(colors, c => c.A != 0); }
        }

        internal Brush MakeBrush(RectangleF rect)
        {
            if (colors.Length == 1 || rect.Width < 1)
                return new SolidBrush(colors[0]);
            LinearGradientBrush brush = new LinearGradientBrush(new RectangleF(rect.X - 1, rect.Y, rect.Width + 2, rect.Height), colors[0], colors[colors.Length - 1], LinearGradientMode.Horizontal);
            ColorBlend blend = new ColorBlend(colors.Length);
            blend.Colors = colors;
            blend.Positions = new[] { 0f, 0.5f, 1f };
            brush.InterpolationColors = blend;
            return brush;
        }
    }

    public class Symbol
    {
        public SymbolType Type { get; set; }
        public Color Color { get; set; }

        public Symbol(SymbolType type, Color color)
        {
            Type = type;
            Color = color;
        }
    }

    public abstract class CurveItem
    {
        public string Label { get; set; }
        public IPointList Points { get; set; }
        public Color Color { get; set; }

        protected CurveItem(string label, IPointList points, Color color)
        {
            Label = label;
            Points = points;
            Color = color;
        }
    }

    public class LineItem : CurveItem
    {
        public Symbol Symbol { get; set; }

        public LineItem(string label, IPointList points, Color color)
            : base(label, points, color)
        {
            Symbol = new Symbol(SymbolType.None, color);
        }
    }

    public class Bar
    {
        public Fill Fill { get; set; }
    }

    public class BarItem : CurveItem
    {
        public Bar Bar { get; } = new Bar();

        public BarItem(string label, IPointList points, Color color)
            : base(label, points, color)
        {
            Bar.Fill = new Fill(color);
        }
    }

    public class Location
    {
        public double X { get; set; }
        public double Y { get; set; }
        public CoordType CoordinateFrame { get; set; }

        public Location(double x, double y, CoordType coordType)
        {
            X = x;
            Y = y;
            CoordinateFrame = coordType;
        }
    }

    public abstract class GraphObj
    {
        public Location Location { get; set; } = new Location(0, 0, CoordType.AxisXYScale);
        public ZOrder ZOrder { get; set; } = ZOrder.InFront;
    }

    /// <summary>text centred on its Location</summary>
    public class TextObj : GraphObj
    {
        public string Text { get; set; } = "";
        public FontSpec FontSpec { get; } = new FontSpec();
    }

    /// <summary>box whose Location is its top-left corner (scale units), Width/Height in scale units</summary>
    public class BoxObj : GraphObj
    {
        public double Width { get; set; }
        public double Height { get; set; }
        public BorderSpec Border { get; } = new BorderSpec();
        public Fill Fill { get; set; }

        public BoxObj(double x, double y, double width, double height, Color borderColor, Color fillColor)
        {
            Location = new Location(x, y, CoordType.AxisXYScale);
            Width = width;
            Height = height;
            Border.Color = borderColor;
            Fill = new Fill(fillColor);
        }
    }
}

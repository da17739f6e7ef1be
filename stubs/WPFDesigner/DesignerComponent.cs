// Stand-in for DesignerComponent of the WPFDesigner library (not served here): only the members InfraRead calls, written
// from those callers. It wraps one FrameworkElement, takes its Canvas.Left/Top, Width and Height and keeps them equal
// to its own; the user moves it by dragging it (inside, or near its left/top edge when the content takes the mouse
// itself) and resizes it by dragging its right/bottom edge, as CanMove/CanHResize/CanVResize allow.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WPFDesigner
{
    public class DesignerComponent : ContentControl
    {
        private const double Grip = 6;
        private enum DragMode { None, Move, Resize }

        private DragMode mode = DragMode.None;
        private bool hResize, vResize;
        private Point start;
        private double startLeft, startTop, startWidth, startHeight;

        public bool CanMove { get; set; }
        public bool CanHResize { get; set; }
        public bool CanVResize { get; set; }

        public DesignerComponent(FrameworkElement content)
        {
            Background = Brushes.Transparent;
            Focusable = false;
            Content = content;
            Width = content.Width;
            Height = content.Height;
            Canvas.SetLeft(this, Canvas.GetLeft(content));
            Canvas.SetTop(this, Canvas.GetTop(content));
        }

        // position and size set on the component (by the user or by code) are also those of its content
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == Canvas.LeftProperty || e.Property == Canvas.TopProperty
                || e.Property == WidthProperty || e.Property == HeightProperty)
            {
                if (Content is FrameworkElement element)
                    element.SetValue(e.Property, e.NewValue);
            }
        }

        private bool OnRightEdge(Point p) { return CanHResize && p.X >= ActualWidth - Grip; }
        private bool OnBottomEdge(Point p) { return CanVResize && p.Y >= ActualHeight - Grip; }
        private bool OnMoveEdge(Point p) { return CanMove && (p.X <= Grip || p.Y <= Grip); }

        // edges first: the content (a TextBox) may take the click inside
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            Point p = e.GetPosition(this);
            if (OnRightEdge(p) || OnBottomEdge(p))
                e.Handled = BeginDrag(e, DragMode.Resize, OnRightEdge(p), OnBottomEdge(p));
            else if (OnMoveEdge(p))
                e.Handled = BeginDrag(e, DragMode.Move, false, false);
        }

        // a click inside that the content did not take moves the component
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (!e.Handled && CanMove && e.ClickCount == 1)
                e.Handled = BeginDrag(e, DragMode.Move, false, false);
        }

        private bool BeginDrag(MouseEventArgs e, DragMode dragMode, bool h, bool v)
        {
            var parent = VisualTreeHelper.GetParent(this) as IInputElement;
            if (parent == null)
                return false;
            mode = dragMode;
            hResize = h;
            vResize = v;
            start = e.GetPosition(parent);
            startLeft = Canvas.GetLeft(this);
            startTop = Canvas.GetTop(this);
            if (double.IsNaN(startLeft)) startLeft = 0;
            if (double.IsNaN(startTop)) startTop = 0;
            startWidth = ActualWidth;
            startHeight = ActualHeight;
            CaptureMouse();
            return true;
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            if (mode == DragMode.None)
            {
                Point p = e.GetPosition(this);
                bool right = OnRightEdge(p), bottom = OnBottomEdge(p);
                if (right && bottom) Cursor = Cursors.SizeNWSE;
                else if (right) Cursor = Cursors.SizeWE;
                else if (bottom) Cursor = Cursors.SizeNS;
                else if (OnMoveEdge(p)) Cursor = Cursors.SizeAll;
                else Cursor = null;
                ForceCursor = Cursor != null;
                return;
            }
            var parent = VisualTreeHelper.GetParent(this) as IInputElement;
            if (parent == null)
                return;
            Vector delta = e.GetPosition(parent) - start;
            if (mode == DragMode.Move)
            {
                Canvas.SetLeft(this, Math.Max(0, startLeft + delta.X));
                Canvas.SetTop(this, Math.Max(0, startTop + delta.Y));
            }
            else
            {
                if (hResize) Width = Math.Max(Grip * 3, startWidth + delta.X);
                if (vResize) Height = Math.Max(Grip * 3, startHeight + delta.Y);
            }
            e.Handled = true;
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);
            if (mode != DragMode.None)
            {
                mode = DragMode.None;
                ReleaseMouseCapture();
                e.Handled = true;
            }
        }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            mode = DragMode.None;
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            if (mode == DragMode.None)
            {
                Cursor = null;
                ForceCursor = false;
            }
        }
    }
}

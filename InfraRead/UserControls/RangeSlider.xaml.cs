/*
 * Keeps a lower and an upper value between 0 and 100, drawn as two thumbs on a canvas with a third
 * range thumb between them. SetValues is the only path that changes the values: it clamps them,
 * repositions every part and raises ValueChange only for a real change. Drag handlers turn pixel
 * movement into percent of TrackWidth and record in the static RangeChangeMode, which is shared by
 * every instance, which part moved. Thumb presses and drags raise PressChanged with the thumb id
 * as sender.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace WpfRectTestApp.Time
{
    /// <summary>
    /// RangeSlider.xaml 的交互逻辑: slider with a lower and an upper thumb, values 0-100
    /// </summary>
    public partial class RangeSlider : UserControl
    {
        /// <summary>
        /// what the last user drag changed: 0 lower, 1 upper, 2 both (the range between the thumbs)
        /// </summary>
        public static int RangeChangeMode = 0;

        /// <summary>
        /// raised when LowerValue or UpperValue changes
        /// </summary>
        public event RoutedEventHandler ValueChange;

        /// <summary>
        /// raised while a thumb is pressed or dragged; sender is the boxed thumb id (0 lower, 1 upper)
        /// </summary>
        public event EventHandler PressChanged;

        private double lowerValue = 0;
        private double upperValue = 100;

        public RangeSlider()
        {
            InitializeComponent();
        }

        public double LowerValue
        {
            get { return lowerValue; }
            // The setters clamp to 0 to 100 but do not keep lower at or below upper. Only the drag
            // handlers keep that order.
            set { SetValues(value, upperValue); }
        }

        public double UpperValue
        {
            get { return upperValue; }
            set { SetValues(lowerValue, value); }
        }

        private double TrackWidth
        {
            // The distance a thumb's left edge can travel. The minimum of 1 avoids dividing by
            // zero before layout. Example: a 220 px canvas with two 10 px thumbs gives 200, so 1 %
            // is 2 px.
            get { return Math.Max(1, canvas.ActualWidth - thumbLower.Width - thumbUpper.Width); }
        }

        private void SetValues(double lower, double upper)
        {
            lower = Math.Max(0, Math.Min(100, lower));
            upper = Math.Max(0, Math.Min(100, upper));
            // Compared after clamping. Example: setting UpperValue to 150 while it is already 100
            // raises no ValueChange.
            bool changed = lower != lowerValue || upper != upperValue;
            lowerValue = lower;
            upperValue = upper;
            UpdatePositions();
            if (changed && ValueChange != null)
            {
                ValueChange(this, new RoutedEventArgs());
            }
        }

        private void UpdatePositions()
        {
            double w = TrackWidth;
            double h = canvas.ActualHeight;
            // Example with w = 200 and 10 px thumbs: lower 25 gives left 50, and upper 75 gives 10
            // + 150 = 160. The range thumb then starts at 60 and is 160 - 50 - 10 = 100 px wide.
            double lowerLeft = lowerValue * w / 100;
            double upperLeft = thumbLower.Width + upperValue * w / 100;

            track.Width = canvas.ActualWidth;
            Canvas.SetTop(track, (h - track.Height) / 2);
            Canvas.SetLeft(thumbLower, lowerLeft);
            Canvas.SetTop(thumbLower, (h - thumbLower.Height) / 2);
            Canvas.SetLeft(thumbUpper, upperLeft);
            Canvas.SetTop(thumbUpper, (h - thumbUpper.Height) / 2);
            Canvas.SetLeft(thumbRange, lowerLeft + thumbLower.Width);
            Canvas.SetTop(thumbRange, (h - thumbRange.Height) / 2);
            // Kept at 0 or more for when code has set lower above upper.
            thumbRange.Width = Math.Max(0, upperLeft - lowerLeft - thumbLower.Width);
        }

        private void RaisePressChanged(int thumb)
        {
            if (PressChanged != null)
            {
                // The sender is the boxed int thumb id, not this control.
                PressChanged(thumb, EventArgs.Empty);
            }
        }

        private void canvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdatePositions();
        }

        private void thumbLower_DragStarted(object sender, DragStartedEventArgs e)
        {
            RaisePressChanged(0);
        }

        private void thumbUpper_DragStarted(object sender, DragStartedEventArgs e)
        {
            RaisePressChanged(1);
        }

        private void thumbLower_DragDelta(object sender, DragDeltaEventArgs e)
        {
            RangeChangeMode = 0;
            // Example: with TrackWidth 200, a 10 px drag adds 5. The Min stops the lower value at
            // the upper value.
            SetValues(Math.Min(lowerValue + e.HorizontalChange * 100 / TrackWidth, upperValue), upperValue);
            RaisePressChanged(0);
        }

        private void thumbUpper_DragDelta(object sender, DragDeltaEventArgs e)
        {
            RangeChangeMode = 1;
            // The Max stops the upper value at the lower value.
            SetValues(lowerValue, Math.Max(upperValue + e.HorizontalChange * 100 / TrackWidth, lowerValue));
            RaisePressChanged(1);
        }

        private void thumbRange_DragDelta(object sender, DragDeltaEventArgs e)
        {
            RangeChangeMode = 2;
            double delta = e.HorizontalChange * 100 / TrackWidth;
            // Clamps the shift so both ends move by the same amount and the range keeps its width.
            // Example: lower 10, upper 95 and a shift of +8 are cut to +5.
            delta = Math.Max(-lowerValue, Math.Min(100 - upperValue, delta));
            SetValues(lowerValue + delta, upperValue + delta);
        }
    }
}

// Stand-in for the ColorPicker WPF control (not served here): only what InfraRead's PageImg and DirectionWindow use,
// written from those callers: a grid of colour swatches the user clicks, SelectedColor (a dependency property,
// so XAML attributes and bindings work).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace ColorPicker
{
    public class ColorPicker : UserControl
    {
        static readonly Color[] swatches = new Color[]
        {
            Colors.White, Colors.Silver, Colors.Gray, Colors.DimGray, Colors.Black, Colors.Brown, Colors.Maroon, Colors.DarkRed,
            Colors.Red, Colors.OrangeRed, Colors.Orange, Colors.Gold, Colors.Yellow, Colors.YellowGreen, Colors.Lime, Colors.Green,
            Colors.DarkGreen, Colors.Teal, Colors.Cyan, Colors.DeepSkyBlue, Colors.DodgerBlue, Colors.Blue, Colors.Navy, Colors.Indigo,
            Colors.Purple, Colors.Violet, Colors.Magenta, Colors.DeepPink, Colors.Pink, Colors.Salmon, Colors.Khaki, Colors.Beige,
        };

        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
            "SelectedColor", typeof(Color), typeof(ColorPicker),
            new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedColorChanged));

        private readonly Border preview;
        private readonly UniformGrid grid;

        public ColorPicker()
        {
            grid = new UniformGrid();
            grid.Columns = 8;
            foreach (Color c in swatches)
            {
                Border swatch = new Border();
                swatch.Width = 20;
                swatch.Height = 20;
                swatch.Margin = new Thickness(1);
                swatch.Background = new SolidColorBrush(c);
                swatch.BorderThickness = new Thickness(1);
                swatch.BorderBrush = Brushes.Gray;
                swatch.Cursor = Cursors.Hand;
                swatch.ToolTip = c.ToString();
                swatch.Tag = c;
                swatch.MouseLeftButtonUp += swatch_MouseLeftButtonUp;
                grid.Children.Add(swatch);
            }

            preview = new Border();
            preview.Height = 16;
            preview.Margin = new Thickness(1, 3, 1, 1);
            preview.BorderThickness = new Thickness(1);
            preview.BorderBrush = Brushes.Gray;

            StackPanel panel = new StackPanel();
            panel.Margin = new Thickness(3);
            panel.Children.Add(grid);
            panel.Children.Add(preview);
            this.Content = panel;
            this.Background = Brushes.White;
            ShowSelection();
        }

        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        void swatch_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SelectedColor = (Color)((Border)sender).Tag;
        }

        static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ColorPicker)d).ShowSelection();
        }

        void ShowSelection()
        {
            Color selected = SelectedColor;
            preview.Background = new SolidColorBrush(selected);
            foreach (Border swatch in grid.Children)
            {
                bool isSelected = (Color)swatch.Tag == selected;
                swatch.BorderBrush = isSelected ? Brushes.Black : Brushes.Gray;
                swatch.BorderThickness = new Thickness(isSelected ? 2 : 1);
            }
        }
    }
}

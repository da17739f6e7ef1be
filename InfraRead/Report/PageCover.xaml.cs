/*
 * Edits a report cover on a 595 by 842 canvas. The constructor fills the font toolbar and adds a
 * default title and text. Text boxes and images are wrapped in DesignerComponent objects added to
 * the designer, which lets them move and resize. Clicking an item selects it: Select dims images
 * and loads a text box's font settings into the toolbar. The toolbar handlers then apply changes
 * to the selected text box only.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using WPFDesigner;

namespace TelmeRa
{
    /// <summary>
    /// PageCover.xaml 的交互逻辑: 报告封面 (A4, 595x842), 可添加/移动/缩放文本框和图片
    /// </summary>
    public partial class PageCover : Page
    {
        /// <summary>
        /// 当前选中的文本框或图片
        /// </summary>
        private FrameworkElement selected = null;
        /// <summary>
        /// Set while Select fills the toolbar, so the SelectionChanged handlers do not write those
        /// values back to the text box.
        /// </summary>
        private bool isUpdating = false;

        public PageCover()
        {
            InitializeComponent();
            // Items are font family Source strings, because Select selects by
            // txt.FontFamily.Source.
            foreach (var family in Fonts.SystemFontFamilies.OrderBy(f => f.Source))
            {
                cboFontName.Items.Add(family.Source);
            }
            // Added as doubles, because cboFontSize_SelectionChanged unboxes SelectedItem as
            // double.
            foreach (var size in new double[] { 8, 9, 10, 11, 12, 14, 16, 18, 20, 24, 28, 32, 36, 48, 72 })
            {
                cboFontSize.Items.Add(size);
            }

            //默认封面: 标题和说明
            AddText(this.FindResource("rpt_CoverTitle").ToString(), 40, 60, 515, 50, 26, true, HorizontalAlignment.Center);
            // A 40-unit margin on a 595-wide page leaves a width of 515.
            AddText(this.FindResource("rpt_CoverText").ToString(), 40, 140, 515, 120, 14, false, HorizontalAlignment.Left);
        }

        private TextBox AddText(string text, double left, double top, double width, double height, double fontSize,
            bool bold, HorizontalAlignment align)
        {
            TextBox txt = new TextBox();
            // Needs the ReportTextBoxStyle resource to be reachable from this page.
            txt.Style = this.FindResource("ReportTextBoxStyle") as Style;
            txt.TextWrapping = TextWrapping.Wrap;
            txt.Text = text;
            txt.Width = width;
            txt.Height = height;
            txt.SetValue(Canvas.LeftProperty, left);
            txt.SetValue(Canvas.TopProperty, top);
            txt.FontSize = fontSize;
            txt.FontWeight = bold ? FontWeights.Bold : FontWeights.Normal;
            txt.HorizontalContentAlignment = align;
            // The preview event selects the box before the TextBox handles the click itself.
            txt.PreviewMouseLeftButtonDown += text_PreviewMouseLeftButtonDown;
            // The wrapper makes the box movable and resizable in both directions.
            DesignerComponent component = new DesignerComponent(txt);
            component.CanMove = true;
            component.CanHResize = true;
            component.CanVResize = true;
            designer.Add(component);
            return txt;
        }

        public void text_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Select(sender as FrameworkElement);
        }

        public void img_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Select(sender as FrameworkElement);
        }

        /// <summary>
        /// 选中对象, 工具栏显示文本框的字体
        /// </summary>
        private void Select(FrameworkElement element)
        {
            // The previous item's opacity is reset only when the selection moves to a different
            // element.
            if (selected != null && selected != element)
            {
                selected.ClearValue(OpacityProperty);
            }
            selected = element;
            if (selected is Image)
            {
                // Dimming to 0.7 is the only selection mark for images.
                selected.Opacity = 0.7;
            }
            TextBox txt = selected as TextBox;
            // For an image, the toolbar keeps the values of the last text box selected.
            if (txt == null)
            {
                return;
            }
            isUpdating = true;
            cboFontName.SelectedItem = txt.FontFamily.Source;
            cboFontSize.SelectedItem = txt.FontSize;
            btnBold.IsChecked = txt.FontWeight == FontWeights.Bold;
            btnItalic.IsChecked = txt.FontStyle == FontStyles.Italic;
            btnUnderline.IsChecked = txt.TextDecorations != null && txt.TextDecorations.Count > 0;
            btnAlignLeft.IsChecked = txt.HorizontalContentAlignment == HorizontalAlignment.Left;
            btnAlignCenter.IsChecked = txt.HorizontalContentAlignment == HorizontalAlignment.Center;
            btnAlignRight.IsChecked = txt.HorizontalContentAlignment == HorizontalAlignment.Right;
            isUpdating = false;
        }

        private void btnAddText_Click(object sender, RoutedEventArgs e)
        {
            // New text is placed at 40,300 and selected, so the toolbar shows its font at once.
            TextBox txt = AddText(this.FindResource("rpt_NewText").ToString(), 40, 300, 300, 40, 14, false, HorizontalAlignment.Left);
            Select(txt);
        }

        private void btnAddImage_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Image|*.png;*.jpg;*.jpeg;*.bmp";
            if (dialog.ShowDialog() != true)
            {
                return;
            }
            BitmapImage bitmap = Common.ByteArrayToBitmapImage(File.ReadAllBytes(dialog.FileName));
            Image image = new Image();
            image.Source = bitmap;
            image.Focusable = true;
            image.Stretch = Stretch.Fill;
            //宽不超过 200, 保持比例
            double scale = Math.Min(1.0, 200.0 / bitmap.PixelWidth);
            // Wide images shrink to 200 while keeping their ratio; narrower ones stay at pixel
            // size. An 800x600 image gets a scale of 0.25 and becomes 200x150.
            image.Width = Math.Max(1, Math.Round(bitmap.PixelWidth * scale));
            image.Height = Math.Max(1, Math.Round(bitmap.PixelHeight * scale));
            image.SetValue(Canvas.LeftProperty, 40.0);
            image.SetValue(Canvas.TopProperty, 300.0);
            image.MouseLeftButtonDown += img_MouseLeftButtonDown;
            DesignerComponent component = new DesignerComponent(image);
            component.CanMove = true;
            component.CanHResize = true;
            component.CanVResize = true;
            designer.Add(component);
            Select(image);
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (selected == null)
            {
                return;
            }
            // The wrapper is found by its Content, because the designer holds components, not the
            // elements themselves.
            var component = designer.FirstOrDefault(c => c.Content == selected);
            if (component != null)
            {
                designer.Remove(component);
            }
            // Cleared even if no wrapper matched, so later toolbar actions affect nothing.
            selected = null;
        }

        private void cboFontName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!isUpdating && selected is TextBox txt && cboFontName.SelectedItem != null)
            {
                txt.FontFamily = new FontFamily(cboFontName.SelectedItem.ToString());
            }
        }

        private void cboFontSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!isUpdating && selected is TextBox txt && cboFontSize.SelectedItem != null)
            {
                // The cast works because every item was added as a double.
                txt.FontSize = (double)cboFontSize.SelectedItem;
            }
        }

        private void btnFont_Click(object sender, RoutedEventArgs e)
        {
            if (selected is TextBox txt)
            {
                // One handler serves the bold, italic and underline buttons, so all three states
                // are reapplied on every click.
                txt.FontWeight = btnBold.IsChecked == true ? FontWeights.Bold : FontWeights.Normal;
                txt.FontStyle = btnItalic.IsChecked == true ? FontStyles.Italic : FontStyles.Normal;
                txt.TextDecorations = btnUnderline.IsChecked == true ? TextDecorations.Underline : null;
            }
        }

        private void btnAlign_Click(object sender, RoutedEventArgs e)
        {
            if (selected is TextBox txt)
            {
                // Any sender other than the center or right button gives left alignment.
                if (sender == btnAlignCenter)
                    txt.HorizontalContentAlignment = HorizontalAlignment.Center;
                else if (sender == btnAlignRight)
                    txt.HorizontalContentAlignment = HorizontalAlignment.Right;
                else
                    txt.HorizontalContentAlignment = HorizontalAlignment.Left;
            }
        }
    }
}

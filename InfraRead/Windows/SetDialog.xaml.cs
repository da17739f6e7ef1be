/*
 * Loads the current settings from Common into the combo boxes, text boxes and check boxes when the
 * window opens, and previews each colour text as it is typed. On OK it first checks all six
 * colours and stops at the first bad one. Only when all of them parse does it copy the values into
 * Common, write each one to the config file and switch the language, then close with DialogResult
 * true. Closing without OK leaves Common and the config file as they were.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TelmeRa
{
    /// <summary>
    /// The settings: language, units, drawing of measurement objects, colours, video folder.
    /// OK writes them to the config file and into Common, then applies the language.
    /// </summary>
    public partial class SetDialog : Window
    {
        public SetDialog()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Select(cboLanguage, Languages.Names, Languages.Type);
            Select(cboTempUnit, new string[] { "°C", "°F", "K" }, Common.TempUnit);
            Select(cboLengthUnit, new string[] { "m", "ft" }, Common.LengthUnit);
            Select(cboBrushWidth, new int[] { 1, 2, 3, 4, 5 }, Common.BrushWidth);
            // The cast truncates toward zero, so a size of 10.5 would be looked for as 10 among
            // the boxed int items.
            Select(cboFontSize, new int[] { 8, 9, 10, 11, 12, 14, 16, 18, 20, 24 }, (int)Common.FontSize);

            txtDefaultObjColor.Text = Common.DefaultObjColor;
            txtSelectColor.Text = Common.SelectColor;
            txtUnSelColor.Text = Common.UnSelColor;
            txtBorderColor.Text = Common.BorderColor;
            txtMaxTempColor.Text = Common.MaxTempColor;
            txtMinTempColor.Text = Common.MinTempColor;
            txtVideoSavePath.Text = Common.VideoSavePath;

            chkShowTemp.IsChecked = Common.ShowTemp;
            chkShowMaxTemp.IsChecked = Common.ShowMaxTemp;
            chkShowMinTemp.IsChecked = Common.ShowMinTemp;
            chkIrDateStr.IsChecked = Common.IrDateStr;
        }

        /// <summary>
        /// Selects by equality with the items, so the types must match: the int lists need an int
        /// value. A value not in the list, such as a font size of 13, falls back to the first item
        /// (8), and OK then saves that fallback.
        /// </summary>
        private static void Select(ComboBox cbo, System.Collections.IEnumerable items, object value)
        {
            cbo.ItemsSource = items;
            cbo.SelectedItem = value;
            if (cbo.SelectedIndex < 0)
            {
                cbo.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Shows the colour typed (HTML, e.g. #FF0000 or Red) in the box beside it.
        /// </summary>
        private void txtColor_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox txt = sender as TextBox;
            // Pairs a colour box with its preview by name: the first three characters are replaced
            // with "bd", so txtSelectColor finds bdSelectColor. A box without a matching Border
            // gets no preview.
            Border border = FindName("bd" + txt.Name.Substring(3)) as Border;
            if (border == null)
            {
                return;
            }
            System.Drawing.Color color;
            // The System.Drawing colour is copied channel by channel into a WPF colour; text that
            // does not parse shows a transparent box.
            border.Background = TryColor(txt.Text, out color)
                ? new SolidColorBrush(Color.FromArgb(color.A, color.R, color.G, color.B))
                : Brushes.Transparent;
        }

        private static bool TryColor(string html, out System.Drawing.Color color)
        {
            // FromHtml returns Color.Empty for empty text rather than throwing, so the IsEmpty
            // check is what rejects a blank box. Text it cannot read throws and is rejected by the
            // catch; "#FF0000" passes as red.
            color = System.Drawing.Color.Empty;
            try
            {
                color = System.Drawing.ColorTranslator.FromHtml(html.Trim());
            }
            catch
            {
                return false;
            }
            return !color.IsEmpty;
        }

        private void btnVideoSavePath_Click(object sender, RoutedEventArgs e)
        {
            // Starts at the folder already in the box; Cancel leaves the text unchanged.
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.SelectedPath = txtVideoSavePath.Text;
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                txtVideoSavePath.Text = dialog.SelectedPath;
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            TextBox[] colors = { txtDefaultObjColor, txtSelectColor, txtUnSelColor, txtBorderColor, txtMaxTempColor, txtMinTempColor };
            // Validation runs before anything is written. The first bad colour is reported and
            // focused, and the dialog stays open for correction.
            foreach (TextBox txt in colors)
            {
                System.Drawing.Color color;
                if (!TryColor(txt.Text, out color))
                {
                    MessageBox.Show(FindResource("MsgColorInvalid") as string + " " + txt.Text, "", MessageBoxButton.OK, MessageBoxImage.Warning);
                    txt.Focus();
                    return;
                }
            }

            Common.TempUnit = cboTempUnit.SelectedItem as string;
            Common.LengthUnit = cboLengthUnit.SelectedItem as string;
            // The unboxing casts rely on Select having left an int item selected in each number
            // list.
            Common.BrushWidth = (int)cboBrushWidth.SelectedItem;
            Common.FontSize = (int)cboFontSize.SelectedItem;
            // Colours are stored trimmed, the same text that TryColor accepted.
            Common.DefaultObjColor = txtDefaultObjColor.Text.Trim();
            Common.SelectColor = txtSelectColor.Text.Trim();
            Common.UnSelColor = txtUnSelColor.Text.Trim();
            Common.BorderColor = txtBorderColor.Text.Trim();
            Common.MaxTempColor = txtMaxTempColor.Text.Trim();
            Common.MinTempColor = txtMinTempColor.Text.Trim();
            // A blank folder keeps the old Common.VideoSavePath, which is still written to the
            // config below.
            if (txtVideoSavePath.Text.Trim() != "")
            {
                Common.VideoSavePath = txtVideoSavePath.Text.Trim();
            }
            Common.ShowTemp = chkShowTemp.IsChecked == true;
            Common.ShowMaxTemp = chkShowMaxTemp.IsChecked == true;
            Common.ShowMinTemp = chkShowMinTemp.IsChecked == true;
            Common.IrDateStr = chkIrDateStr.IsChecked == true;
            // The language is only saved and applied below; Common is not given a copy of it.
            string language = cboLanguage.SelectedItem as string;

            // Values are written from Common rather than from the controls, so the file matches
            // memory; FontSize is written as the integer shown in the list.
            xmlConfig config = new xmlConfig();
            config.WriteConfig("TempUnit", Common.TempUnit);
            config.WriteConfig("LengthUnit", Common.LengthUnit);
            config.WriteConfig("BrushWidth", Common.BrushWidth.ToString());
            config.WriteConfig("FontSize", ((int)Common.FontSize).ToString());
            config.WriteConfig("DefaultObjColor", Common.DefaultObjColor);
            config.WriteConfig("SelectColor", Common.SelectColor);
            config.WriteConfig("UnSelColor", Common.UnSelColor);
            config.WriteConfig("BorderColor", Common.BorderColor);
            config.WriteConfig("MaxTempColor", Common.MaxTempColor);
            config.WriteConfig("MinTempColor", Common.MinTempColor);
            config.WriteConfig("VideoSavePath", Common.VideoSavePath);
            config.WriteConfig("ShowTemp", Common.ShowTemp.ToString());
            config.WriteConfig("ShowMaxTemp", Common.ShowMaxTemp.ToString());
            config.WriteConfig("ShowMinTemp", Common.ShowMinTemp.ToString());
            config.WriteConfig("IrDateStr", Common.IrDateStr.ToString());
            config.WriteConfig("Language", language);

            // The culture is switched only after every value is saved, and the caller then sees
            // true.
            Languages.UpdateCulture(language);
            DialogResult = true;
        }
    }
}

/*
 * Edits a float in a list cell: the value is shown rounded to two decimals next to a unit label,
 * and typed text is committed on Enter or when focus leaves. Num binds two-way by default, so a
 * committed value reaches the bound source before numChange fires. Changes that come from the
 * source update the text through OnNumChanged.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TelmeRa
{
    /// <summary>
    /// LsvTextNum.xaml 的交互逻辑: editable number cell of the object list (DataContext is a ListViewData)
    /// </summary>
    public partial class LsvTextNum : UserControl
    {
        public delegate void NumChange(object sender);
        /// <summary>
        /// raised after the user changed Num (the bound ListViewData already holds the new value)
        /// </summary>
        public event NumChange numChange;

        /// <summary>
        /// The two-way default sends user edits to the bound ListViewData without declaring Mode in
        /// the binding.
        /// </summary>
        public static readonly DependencyProperty NumProperty = DependencyProperty.Register("Num", typeof(float), typeof(LsvTextNum),
            new FrameworkPropertyMetadata(0f, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnNumChanged));

        public static readonly DependencyProperty UnitProperty = DependencyProperty.Register("Unit", typeof(string), typeof(LsvTextNum),
            new FrameworkPropertyMetadata("", OnUnitChanged));

        public LsvTextNum()
        {
            InitializeComponent();
            // Shows the text for the default value 0, which is "0".
            txtNum.Text = NumText;
        }

        public float Num
        {
            get { return (float)GetValue(NumProperty); }
            set { SetValue(NumProperty, value); }
        }

        public string Unit
        {
            get { return (string)GetValue(UnitProperty); }
            set { SetValue(UnitProperty, value); }
        }

        private string NumText
        {
            // Example: 3.14159 shows "3.14", 2.5 shows "2.5" and 2.0 shows "2", using the current
            // culture's decimal separator.
            get { return Math.Round(Num, 2).ToString("0.##", CultureInfo.CurrentCulture); }
        }

        private static void OnNumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LsvTextNum cell = (LsvTextNum)d;
            cell.txtNum.Text = cell.NumText;
        }

        private static void OnUnitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LsvTextNum)d).lblUnit.Text = e.NewValue as string;
        }

        private void CommitText()
        {
            float value;
            // Text equal to the display string is treated as no edit, so leaving the box does not
            // overwrite 3.14159 with 3.14. Text that does not parse is ignored.
            if (txtNum.Text != NumText && float.TryParse(txtNum.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out value))
            {
                Num = value;
                if (numChange != null)
                {
                    numChange(this);
                }
            }
            // Always rewritten, so invalid or over-precise entries show the stored value
            // afterwards.
            txtNum.Text = NumText;
        }

        private void txtNum_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                CommitText();
            }
        }

        private void txtNum_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // After Enter, a later focus loss finds the text equal to NumText and commits nothing
            // more.
            CommitText();
        }
    }
}

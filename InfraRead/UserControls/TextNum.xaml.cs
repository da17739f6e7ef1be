/*
 * A float entry box with a unit label and up/down buttons. Every user change, whether typed or
 * stepped, goes through SetUserNum, which clamps to MinNum..MaxNum and rounds to two decimals.
 * Setting Num from code bypasses the limits. Any actual change of Num raises numChange.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TelmeRa.UserControls
{
    /// <summary>
    /// TextNum.xaml 的交互逻辑: number box with up/down buttons and a unit
    /// </summary>
    public partial class TextNum : UserControl
    {
        public delegate void NumChange();
        public event NumChange numChange;

        private float num = 0;
        /// <summary>
        /// The defaults span the whole float range, so there is no limit until MinNum or MaxNum is
        /// set.
        /// </summary>
        private float minNum = float.MinValue;
        private float maxNum = float.MaxValue;

        public TextNum()
        {
            InitializeComponent();
            ShowNum();
        }

        /// <summary>
        /// value; setting it (from code or by the user) raises numChange when it changes
        /// </summary>
        public float Num
        {
            get { return num; }
            set
            {
                // Compared before assigning. Setting an equal value redraws the text but raises no
                // event.
                bool changed = num != value;
                num = value;
                ShowNum();
                if (changed && numChange != null)
                {
                    numChange();
                }
            }
        }

        /// <summary>
        /// lowest value the user can enter
        /// </summary>
        public float MinNum
        {
            get { return minNum; }
            // Changing a limit does not re-clamp the current value. It applies only to the next
            // user change.
            set { minNum = value; }
        }

        /// <summary>
        /// highest value the user can enter
        /// </summary>
        public float MaxNum
        {
            get { return maxNum; }
            set { maxNum = value; }
        }

        public string Unit
        {
            get { return lblUnit.Text; }
            set { lblUnit.Text = value; }
        }

        public void SetButtonNonVisible()
        {
            // Only the buttons are hidden. Typing still works.
            gridButton.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// emissivity (no unit, 0..1) moves by 0.01, everything else by 0.1
        /// </summary>
        private float Step
        {
            // Chosen from the current value on each press. Example: with no unit, 0.95 steps by
            // 0.01 while 5 steps by 0.1, and with a unit such as °C every value steps by 0.1.
            get { return (string.IsNullOrEmpty(Unit) && Math.Abs(num) <= 1) ? 0.01f : 0.1f; }
        }

        private string NumText
        {
            // Always shows at least one decimal. Example: 3 shows "3.0", 0.5 shows "0.5" and 1.234
            // shows "1.23".
            get { return Math.Round(num, 2).ToString("0.0#", CultureInfo.CurrentCulture); }
        }

        private void ShowNum()
        {
            txtNum.Text = NumText;
        }

        private void SetUserNum(float value)
        {
            // Clamps first, then rounds. Example: with MaxNum 1, typing 1.5 stores 1.
            Num = (float)Math.Round(Math.Max(minNum, Math.Min(maxNum, value)), 2);
        }

        private void CommitText()
        {
            float value;
            // Unchanged or unparsable text leaves Num as it is, and ShowNum then restores the
            // display.
            if (txtNum.Text != NumText && float.TryParse(txtNum.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out value))
            {
                SetUserNum(value);
            }
            ShowNum();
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
            CommitText();
        }

        private void btnUp_Click(object sender, RoutedEventArgs e)
        {
            // Steps the value up; the result is clamped and rounded like typed input.
            SetUserNum(num + Step);
        }

        private void btnDown_Click(object sender, RoutedEventArgs e)
        {
            SetUserNum(num - Step);
        }
    }
}

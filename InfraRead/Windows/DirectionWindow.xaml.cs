/*
 * A dialog that lets the user choose one of nine positions, laid out as a three-by-three grid of
 * toggle buttons, and a color. The caller passes the current position index and RGB values to the
 * constructor, shows the window, then reads resultIndex and objR, objG and objB after it closes.
 * While the dialog is open, each button change updates resultIndex and raises DirectionChange, so
 * a subscriber can react before the user confirms. Yes sets DialogResult to true, while No and the
 * close button only close the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using IRImageView;

namespace TelmeRa
{
    /// <summary>
    /// DirectionWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DirectionWindow : Window
    {
        /// <summary>
        /// Holds an IRDirection value cast to int. The constructor does not set it, so it stays 0
        /// until a button handler or Yes runs.
        /// </summary>
        public int resultIndex = 0;
        /// <summary>
        /// The color fields keep the constructor's values unless Yes copies the picker's color into
        /// them, so a cancelled dialog hands back the original color.
        /// </summary>
        public byte objR = 0;
        public byte objG = 0;
        public byte objB = 0;

        public DirectionWindow(int index, byte r, byte g, byte b)
        {
            this.InitializeComponent();
            switch (index)
            {
                case (int)IRDirection.Mid_Right:
                    this.btn_Mid_Right.IsChecked = true;
                    break;
                case (int)IRDirection.Up_Left:
                    this.btn_Up_Left.IsChecked = true;
                    break;
                case (int)IRDirection.Up_Mid:
                    this.btn_Up_Mid.IsChecked = true;
                    break;
                case (int)IRDirection.Up_Right:
                    this.btn_Up_Right.IsChecked = true;
                    break;
                case (int)IRDirection.Mid_Left:
                    this.btn_Mid_Left.IsChecked = true;
                    break;
                case (int)IRDirection.Mid_Mid:
                    this.btn_Mid_Mid.IsChecked = true;
                    break;
                case (int)IRDirection.Down_Left:
                    this.btn_Down_Left.IsChecked = true;
                    break;
                case (int)IRDirection.Down_MiD:
                    this.btn_Down_Mid.IsChecked = true;
                    break;
                case (int)IRDirection.Down_Right:
                    this.btn_Down_Right.IsChecked = true;
                    break;
                // Any index that matches no IRDirection case falls back to checking Mid_Right.
                default:
                    this.btn_Mid_Right.IsChecked = true;
                    break;
            }
            this.objR = r;
            this.objG = g;
            this.objB = b;
            this.ColorPicker1.SelectedColor = System.Windows.Media.Color.FromRgb(r, g, b);
        }

        /// <summary>
        /// Raised with the toggle button's own sender and event args, after resultIndex has been
        /// updated.
        /// </summary>
        public event System.EventHandler DirectionChange;

        private void btnSetClose_Click_1(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Yes_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Each check runs in turn, so if several buttons were checked, the last one in this
            // list wins. If none is checked, resultIndex keeps its earlier value.
            if (this.btn_Mid_Right.IsChecked == true) this.resultIndex = (int)IRDirection.Mid_Right;
            if (this.btn_Up_Left.IsChecked == true) this.resultIndex = (int)IRDirection.Up_Left;
            if (this.btn_Up_Mid.IsChecked == true) this.resultIndex = (int)IRDirection.Up_Mid;
            if (this.btn_Up_Right.IsChecked == true) this.resultIndex = (int)IRDirection.Up_Right;
            if (this.btn_Mid_Left.IsChecked == true) this.resultIndex = (int)IRDirection.Mid_Left;
            if (this.btn_Mid_Mid.IsChecked == true) this.resultIndex = (int)IRDirection.Mid_Mid;
            if (this.btn_Down_Left.IsChecked == true) this.resultIndex = (int)IRDirection.Down_Left;
            if (this.btn_Down_Mid.IsChecked == true) this.resultIndex = (int)IRDirection.Down_MiD;
            if (this.btn_Down_Right.IsChecked == true) this.resultIndex = (int)IRDirection.Down_Right;
            objR = ColorPicker1.SelectedColor.R;
            objG = ColorPicker1.SelectedColor.G;
            objB = ColorPicker1.SelectedColor.B;
            // Setting DialogResult closes a window opened with ShowDialog and makes ShowDialog
            // return true. Setting it on a window that was not opened with ShowDialog throws
            // InvalidOperationException.
            this.DialogResult = true;
        }

        /// <summary>
        /// Closing without setting DialogResult makes ShowDialog return false. resultIndex may
        /// still hold a value set by btn_DirectionChange.
        /// </summary>
        private void No_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void btn_DirectionChange(object sender, RoutedEventArgs e)
        {
            if (this.btn_Mid_Right.IsChecked == true) this.resultIndex = (int)IRDirection.Mid_Right;
            if (this.btn_Up_Left.IsChecked == true) this.resultIndex = (int)IRDirection.Up_Left;
            if (this.btn_Up_Mid.IsChecked == true) this.resultIndex = (int)IRDirection.Up_Mid;
            if (this.btn_Up_Right.IsChecked == true) this.resultIndex = (int)IRDirection.Up_Right;
            if (this.btn_Mid_Left.IsChecked == true) this.resultIndex = (int)IRDirection.Mid_Left;
            if (this.btn_Mid_Mid.IsChecked == true) this.resultIndex = (int)IRDirection.Mid_Mid;
            if (this.btn_Down_Left.IsChecked == true) this.resultIndex = (int)IRDirection.Down_Left;
            if (this.btn_Down_Mid.IsChecked == true) this.resultIndex = (int)IRDirection.Down_MiD;
            if (this.btn_Down_Right.IsChecked == true) this.resultIndex = (int)IRDirection.Down_Right;
            // The null check skips raising the event when no handler is subscribed.
            if (this.DirectionChange != null)
            {
                this.DirectionChange(sender, e);
            }
        }

        /// <summary>
        /// DragMove moves the window with the mouse and only works while the left mouse button is
        /// held down, which this handler's event guarantees.
        /// </summary>
        private void lblDrag_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void cboColor_Analysis1_Unchecked(object sender, RoutedEventArgs e)
        {

        }
    }
}

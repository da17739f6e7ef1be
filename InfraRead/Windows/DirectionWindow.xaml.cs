using System;
using System.Windows;
using System.Windows.Controls;

namespace TelmeRa
{
    /// <summary>
    /// DirectionWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DirectionWindow : Window
    {
        public int resultIndex = 0;
        public byte objR = 0;
        public byte objG = 0;
        public byte objB = 0;

        public DirectionWindow(int index, byte r, byte g, byte b)
        {
            this.InitializeComponent();
            switch (index)
            {
                case 0:
                    this.btn_Mid_Right.IsChecked = true;
                    break;
                case 1:
                    this.btn_Up_Left.IsChecked = true;
                    break;
                case 2:
                    this.btn_Up_Mid.IsChecked = true;
                    break;
                case 3:
                    this.btn_Up_Right.IsChecked = true;
                    break;
                case 4:
                    this.btn_Mid_Left.IsChecked = true;
                    break;
                case 5:
                    this.btn_Mid_Mid.IsChecked = true;
                    break;
                case 6:
                    this.btn_Down_Left.IsChecked = true;
                    break;
                case 7:
                    this.btn_Down_Mid.IsChecked = true;
                    break;
                case 8:
                    this.btn_Down_Right.IsChecked = true;
                    break;
                default:
                    this.btn_Mid_Right.IsChecked = true;
                    break;
            }
            this.objR = r;
            this.objG = g;
            this.objB = b;
            this.ColorPicker1.SelectedColor = System.Windows.Media.Color.FromRgb(r, g, b);
        }

        public event System.EventHandler DirectionChange;

        private void btnSetClose_Click_1(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Yes_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (this.btn_Mid_Right.IsChecked == true) this.resultIndex = 0;
            if (this.btn_Up_Left.IsChecked == true) this.resultIndex = 1;
            if (this.btn_Up_Mid.IsChecked == true) this.resultIndex = 2;
            if (this.btn_Up_Right.IsChecked == true) this.resultIndex = 3;
            if (this.btn_Mid_Left.IsChecked == true) this.resultIndex = 4;
            if (this.btn_Mid_Mid.IsChecked == true) this.resultIndex = 5;
            if (this.btn_Down_Left.IsChecked == true) this.resultIndex = 6;
            if (this.btn_Down_Mid.IsChecked == true) this.resultIndex = 7;
            if (this.btn_Down_Right.IsChecked == true) this.resultIndex = 8;
            objR = ColorPicker1.SelectedColor.R;
            objG = ColorPicker1.SelectedColor.G;
            objB = ColorPicker1.SelectedColor.B;
            this.DialogResult = true;
        }

        private void No_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void btn_DirectionChange(object sender, RoutedEventArgs e)
        {
            if (this.btn_Mid_Right.IsChecked == true) this.resultIndex = 0;
            if (this.btn_Up_Left.IsChecked == true) this.resultIndex = 1;
            if (this.btn_Up_Mid.IsChecked == true) this.resultIndex = 2;
            if (this.btn_Up_Right.IsChecked == true) this.resultIndex = 3;
            if (this.btn_Mid_Left.IsChecked == true) this.resultIndex = 4;
            if (this.btn_Mid_Mid.IsChecked == true) this.resultIndex = 5;
            if (this.btn_Down_Left.IsChecked == true) this.resultIndex = 6;
            if (this.btn_Down_Mid.IsChecked == true) this.resultIndex = 7;
            if (this.btn_Down_Right.IsChecked == true) this.resultIndex = 8;
            if (this.DirectionChange != null)
            {
                this.DirectionChange(sender, e);
            }
        }

        private void lblDrag_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void cboColor_Analysis1_Unchecked(object sender, RoutedEventArgs e)
        {

        }
    }
}

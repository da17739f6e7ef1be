/*
 * Shows one thermal image file in a WinForms picture control (irPic) hosted in wifIR, together
 * with its colour bar, a level/span slider, a list of measurement objects and a graph for the
 * selected object. The constructor opens the file, copies its stored parameters into Back_IRPara,
 * applies display settings from Common and wires irPic callbacks. Through those callbacks,
 * drawing, moving, clicking and deleting objects keep listView1's
 * ObservableCollection<ListViewData> in step, with rows matched to objects by Key. The selected
 * row drives UpdataZedGraph, which plots a temperature profile for points and lines or a five-bin
 * histogram for rectangles. The level/span lives in three places at once: lblMin/lblMax in display
 * units, rangeSlider as percentages of the Auto or Full range, and the image library; handlers
 * detach one another's events while copying values so a change does not echo back. Edits clear
 * IsSaved, and only a successful SaveImage sets it again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Interop;
using System.IO;
using System.Globalization;
using System.Media;

using ZedGraph;
using IRMeterLibrary;
using static IRMeterLibrary.IR160struct;
using IRImageView;
using IRImageView.DrawIRObj;
using WpfRectTestApp.Time;
using ColorPicker;

using NPOI.HSSF.Util;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;
using NPOI.SS.Util;
using NPOI.HPSF;
using NPOI.POIFS.FileSystem;

using System.Diagnostics;
using DBUtility;
using System.Windows.Controls.Primitives;
using TelmeRa.UserControls;
using WinForms = System.Windows.Forms;
using DrawIRObj = IRImageView.DrawIRObj;
using IR160struct = IRMeterLibrary.IR160struct;
using Bitmap = System.Drawing.Bitmap;
using Graphics = System.Drawing.Graphics;
using GraphicsUnit = System.Drawing.GraphicsUnit;
using PointF = System.Drawing.PointF;
using ColorTranslator = System.Drawing.ColorTranslator;

#pragma warning disable

namespace TelmeRa
{
    /// <summary>
    /// PageImg.xaml 的交互逻辑
    /// </summary>
    public partial class PageImg : System.Windows.Controls.Page
    {
        /// <summary>
        /// The hosted picture control, created and given the image in the constructor. Nearly every
        /// handler reads it, and some reach it instead through wifIR.Child, which holds this same
        /// instance.
        /// </summary>
        public IRPictureBoxLibrary irPic;
        /// <summary>
        /// Parameters read from the file straight after OpenImage. Page_Loaded fills the parameter
        /// boxes from it, both restore buttons write it back, and TextNumEmiss_numChange starts
        /// from it so that fields without an edit box keep their file values.
        /// </summary>
        public IR160struct._IR_Para_Setup Back_IRPara;
        /// <summary>
        /// Palette index remembered when one of the analysis buttons (btnHigh, btnBetween, btnLow)
        /// switches irPic.ColorType to 2.
        /// </summary>
        public int ColorType = 0;
        /// <summary>
        /// Cleared by edits to objects, view mode, palette and per-object parameters. btnSave_Click
        /// sets it back to true only when irPic.SaveImage returns true.
        /// </summary>
        public bool IsSaved = true;
        public List<DrawIRObj.IRDrawBaseObj> Back_IRObj = new List<DrawIRObj.IRDrawBaseObj>();


        /// <summary>
        /// Holds the most recent DirectionWindow so that Win_DirectionChange can read resultIndex
        /// while that dialog is still open. IrPic_MouseDoubleClick replaces this instance every
        /// time it opens a dialog.
        /// </summary>
        DirectionWindow win = new DirectionWindow(0, 0, 0, 0);
        

        /// <summary>
        /// Builds the page for the image at Path; the order matters. InitializeComponent must run
        /// before any named control is touched, and irPic must be hosted before OpenImage.
        /// OpenImage must run before any IRImageLibrary read. The Auto and Full ranges are computed
        /// before rangeSlider_UpdateUI turns them into slider percentages. The lblMax/lblMin and
        /// analysis handlers are attached only after their starting values are written, so those
        /// writes cannot reach LblMax_numChange or the analysis handlers.
        /// </summary>
        public PageImg(string Path)
        {
            InitializeComponent();
            //WindowsFormsHost 总画在 WPF 内容之上: 直方图和可见光移动按钮放在 wifIR 右下角 / 右上角的弹出框里
            PopupColorView.CustomPopupPlacementCallback = (popup, target, offset) => new[] { new CustomPopupPlacement(new Point(target.Width - popup.Width, target.Height - popup.Height), PopupPrimaryAxis.None) };
            // Same placement trick for the image-move buttons, at the target's top-right corner: x
            // = target.Width - popup.Width and y = 0.
            PopupMove.CustomPopupPlacementCallback = (popup, target, offset) => new[] { new CustomPopupPlacement(new Point(target.Width - popup.Width, 0), PopupPrimaryAxis.None) };

            lblPixel.Text = "Pixel";

            #region 温度单位
            // The axis label follows Common.TempUnit. Any unit string other than these three
            // leaves the label text it already had.
            switch (Common.TempUnit)
            {
                case "°C":
                    lblTempAxis.Text = "T[°C]";
                    break;
                case "°F":
                    lblTempAxis.Text = "T[°F]";
                    break;
                case "K":
                    lblTempAxis.Text = "T[K]";
                    break;
            }
            #endregion

            #region Event
            // These page events are raised by TextNum1_numChange and TextNumRefl_numChange with
            // the edited row control as sender, and come back into this page's handlers, which
            // push the row's values into irPic.setObjParameter.
            this.textNumChange += new TextNumChange(PageImg_textNumChange);
            this.textNumReflChange += new TextNumReflChange(PageImg_textNumReflChange);
            // PressChanged passes a boxed int as sender, 0 for the lower thumb and anything else
            // for the upper one, which RangeSlider_PressChanged uses to pick which temperature to
            // show.
            this.rangeSlider.PressChanged += new EventHandler(RangeSlider_PressChanged);
            #endregion
            #region 初始化
            lblMax.SetButtonNonVisible();
            lblMin.SetButtonNonVisible();

            #region 图像初始化
                // The 200x200 size is only the starting size of the WinForms control before it is
                // placed in the host.
                irPic = new IRPictureBoxLibrary();
                this.irPic.Width = 200;
                this.irPic.Height = 200;
                irPic.TextSize = (float)Common.FontSize;
                irPic.PenLineWidth = Common.BrushWidth;
                irPic.DefaultDrawIRobjColor = System.Drawing.ColorTranslator.FromHtml(Common.DefaultObjColor);
                // Placing irPic inside the WindowsFormsHost puts the WinForms control into the WPF
                // layout. Because a WindowsFormsHost always draws above WPF content, the histogram
                // and move buttons are shown in popups instead.
                wifIR.Child = irPic;

                // irPic callbacks keep the list in step with the image: a click selects the
                // matching row, a delete removes it, a move refreshes its text, and ondrawOverObj
                // adds a row for a finished drawing.
                irPic.onDrawClickObj += new BaseEditView.IrOverDrawObjCallbackEventHandler(IrViewClickEvent);
                irPic.onDrawDeleteObj += new BaseEditView.IrOverDrawObjCallbackEventHandler(IrViewDelEvent);
                irPic.onDrawMoveObj += new BaseEditView.IrOverDrawObjCallbackEventHandler(IrViewMoveEvent);
                irPic.ondrawOverObj += new BaseEditView.IrOverDrawObjCallbackEventHandler(ListViewAddData);
                // MouseUp redraws the graph, so after an object is dragged its profile or
                // histogram reflects the new position.
                irPic.MouseUp += new System.Windows.Forms.MouseEventHandler(IrImgMouseUp);
                irPic.MouseMove += new System.Windows.Forms.MouseEventHandler(IrPic_MouseMove);//位置文字
                // A double click on the image opens the direction and colour editor for
                // irPic.ClickObj.
                irPic.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(IrPic_MouseDoubleClick);
                // colorView1 gets this same irPic, so the equal-temperature overlays configured
                // later in the constructor apply to this image.
                colorView1.setIRLibrary(irPic);
            #endregion
                // Everything below reads IRImageLibrary, which holds this file's data only after
                // OpenImage.
                irPic.OpenImage(Path);

                #region 读取存储参数
                // Takes a snapshot of the file's measurement parameters, then sets irPic to
                // exactly those values so that the image and the snapshot agree.
                Back_IRPara = irPic.IRImageLibrary.IrParaSetupAll();//param 储存
                irPic.setIrImageParameter(Back_IRPara);

                // Reapplies the file's own level and span to the library, in library units.
                float levelSpanMaxTemp = irPic.IRImageLibrary.LevelSpanMaxTemp;
                float levelSpanMinTemp = irPic.IRImageLibrary.LevelSpanMinTemp;
                irPic.IRImageLibrary.SetLevel_Span(levelSpanMinTemp, levelSpanMaxTemp);
                #endregion

                // When EnableIrMapTemp is true, the high/between/low analysis label and buttons
                // are hidden; otherwise all four are shown.
                if (irPic.IRImageLibrary.EnableIrMapTemp)
                {
                    this.lblAnalysis.Visibility = Visibility.Collapsed;
                    this.btnHigh.Visibility = Visibility.Collapsed;
                    this.btnBetween.Visibility = Visibility.Collapsed;
                    this.btnLow.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.lblAnalysis.Visibility = Visibility.Visible;
                    this.btnHigh.Visibility = Visibility.Visible;
                    this.btnBetween.Visibility = Visibility.Visible;
                    this.btnLow.Visibility = Visibility.Visible;
                }
                // txtFusion shows ZoomVisibleImage as a percentage, so 1.2 appears as 120.
                // txtFusion_numChange divides by 100 to go back.
                txtFusion.Num = irPic.ZoomVisibleImage * 100;
                // The handler is attached after the first value is written, so the initial display
                // does not write ZoomVisibleImage back.
                txtFusion.numChange += new TextNum.NumChange(txtFusion_numChange);

                // When there is no visible-light image, the visible, fusion and PIP buttons and
                // the transparency slider are hidden, which leaves only the IR view.
                if (irPic.VisibleImage == null)
                {
                    btnVisible.Visibility = Visibility.Hidden;
                    btnFusion.Visibility = Visibility.Hidden;
                    btnPIP.Visibility = Visibility.Hidden;
                    slider.Visibility = Visibility.Hidden;
                }


                // Maps the display unit to irPic's temperature type. This switch has no default,
                // so an unknown unit leaves IrTempType as it was; SyncSetting's version falls back
                // to Celsius instead.
                switch (Common.TempUnit)
                {
                    case "°C":
                        irPic.IrTempType = TempType.Celsiues;
                        break;
                    case "K":
                        irPic.IrTempType = TempType.Kelvin;
                        break;
                    case "°F":
                        irPic.IrTempType = TempType.Faherenbeit;
                        break;
                }
                // Colours come from Common as HTML colour strings, for example "#FF0000",
                // converted by ColorTranslator.FromHtml.
                irPic.MaxTempColor = ColorTranslator.FromHtml(Common.MaxTempColor);
                irPic.MinTempColor = ColorTranslator.FromHtml(Common.MinTempColor);
                irPic.DrawIRRecColor = ColorTranslator.FromHtml(Common.BorderColor);
                irPic.DrawIRobjSelectColor = ColorTranslator.FromHtml(Common.SelectColor);
                irPic.DrawIRobjColor = ColorTranslator.FromHtml(Common.UnSelColor);
                irPic.DoubleLock = false;
                irPic.ShowTemp = Common.ShowTemp;
                irPic.ShowDefaulGlobal = true;
                irPic.ShowRectMaxTemp = Common.ShowMaxTemp;
                irPic.ShowRectMinTemp = Common.ShowMinTemp;

                #region 语音和文字按钮是否显示
                // An exception while reading AudioFile or getUserStr skips the remaining checks,
                // so a button whose check did not finish stays visible.
                try
                {
                    {
                        byte[] audio = irPic.IRImageLibrary.AudioFile;
                        if (audio == null)
                        {
                            btn_Voice.Visibility = Visibility.Collapsed;
                        }

                        string text = irPic.IRImageLibrary.getUserStr;
                        // The text button is hidden when the user string is empty or null;
                        // btn_Text_Click_1 repeats the same test before showing anything.
                        if (text == "" || text == null)
                        {
                            btn_Text.Visibility = Visibility.Collapsed;
                        }
                    }
                }
                catch
                {

                }
                #endregion
                // Common.GetTemp converts a library temperature to the display unit and
                // Common.SetTemp converts back. Throughout the page, widgets hold display-unit
                // values and the library holds library-unit values.
                lblMax.Num = Common.GetTemp(irPic.IRImageLibrary.LevelSpanMaxTemp);
                lblMin.Num = Common.GetTemp(irPic.IRImageLibrary.LevelSpanMinTemp);
                lblMax.Unit = Common.TempUnit;
                lblMin.Unit = Common.TempUnit;

                // The Full range is the library's MinRange/MaxRange. The Auto range is the file
                // header's extremes widened by 10 on each side, for example header 20..80 gives
                // 10..90, in library units.
                FullMinRange = irPic.IRImageLibrary.MinRange;
                FullMaxRange = irPic.IRImageLibrary.MaxRange;

                AutoMaxRange = irPic.IRImageLibrary.MaxTempHead() + 10;
                AutoMinRange = irPic.IRImageLibrary.MinTempHead() - 10;
                // RangeMode is stored in the Reserved byte of the file's user data, and
                // rangeSlider_MouseDoubleClick writes it there. Without user data the field keeps
                // its Auto default.
                if(irPic.userData !=null)
                {
                    RangeMode = irPic.userData.IRBaseData.Reserved;
                }
                // Must come after lblMin/lblMax are filled and the ranges are set, because the
                // slider percentages are computed from both.
                this.rangeSlider_UpdateUI();

                SetLabelColorSpan();

                this.lblMax.numChange += new TextNum.NumChange(LblMax_numChange);
                this.lblMin.numChange += new TextNum.NumChange(LblMin_numChange);

                irPic.IRImageLibrary.SetLevel_Span(irPic.IRImageLibrary.LevelSpanMinTemp, irPic.IRImageLibrary.LevelSpanMaxTemp);
                minAnalysis1.Unit = Common.TempUnit;
                maxAnalysis1.Unit = Common.TempUnit;
                // The analysis boxes are bounded by the image's rectangle extremes. The min box
                // spans [RectMin, RectMax]. The max box starts 0.05 above RectMin in library
                // units, for example RectMin 20.00 gives a max box floor of 20.05, so the upper
                // threshold cannot equal the lower one.
                minAnalysis1.Num = Common.GetTemp(irPic.IRImageLibrary.RectMinTemp);
                maxAnalysis1.Num = Common.GetTemp(irPic.IRImageLibrary.RectMaxTemp);
                minAnalysis1.MinNum = Common.GetTemp(irPic.IRImageLibrary.RectMinTemp);
                maxAnalysis1.MinNum = Common.GetTemp(irPic.IRImageLibrary.RectMinTemp + 0.05f);
                minAnalysis1.MaxNum = Common.GetTemp(irPic.IRImageLibrary.RectMaxTemp);
                maxAnalysis1.MaxNum = Common.GetTemp(irPic.IRImageLibrary.RectMaxTemp);
                minAnalysis1.numChange += new TextNum.NumChange(minAnalysis1_NumChange);
                maxAnalysis1.numChange += new TextNum.NumChange(maxAnalysis1_NumChange);

                // The handler is attached first so that overlay changes made in colorView1 reach
                // the analysis boxes. Two overlays are created at indexes 0 and 1, both disabled,
                // transparent and in Between mode over the analysis range. EquAnalysisUpdata and
                // chk_Analysis1_Unchecked_1 drive index 0, and colorView_onIrEqualTempUpdata
                // reacts only to index 0.
                colorView1.onIrEqualTempUpdata += new IRColorView.IRColorView.IrEqualTempViewUpdataEventHandler(colorView_onIrEqualTempUpdata);
                colorView1.AddEqualTemp(new EqualTempObj());
                colorView1.UpataEqualTemp(0, false, Common.SetTemp(minAnalysis1.Num), Common.SetTemp(maxAnalysis1.Num), Colors.Transparent, EqualTempObj.EqualMode.Between);
                colorView1.AddEqualTemp(new EqualTempObj());
                colorView1.UpataEqualTemp(1, false, Common.SetTemp(minAnalysis1.Num), Common.SetTemp(maxAnalysis1.Num), Colors.Transparent, EqualTempObj.EqualMode.Between);
            #endregion

            #region 右键菜单
            // The menu is a WinForms ContextMenu because irPic is a WinForms control. The Click
            // handlers are attached by position, so MenuItems[0..2] rely on the order of the Add
            // calls: save image, copy image, save data.
            var wfContextMenu = new WinForms.ContextMenu();
            wfContextMenu.MenuItems.Add(this.FindResource("menuItemSave").ToString());
            wfContextMenu.MenuItems[0].Click += new EventHandler(saveImg);
            wfContextMenu.MenuItems.Add(this.FindResource("menuItemCopy").ToString());
            wfContextMenu.MenuItems[1].Click += new EventHandler(CopyImg);
            wfContextMenu.MenuItems.Add(this.FindResource("menuItemSaveData").ToString());
            wfContextMenu.MenuItems[2].Click += new EventHandler(SaveData);
            wfContextMenu.Popup += new EventHandler(cmCopy_Popup);
            irPic.ContextMenu = wfContextMenu;
            #endregion

            // Turns off ZedGraph's copy message box, and lets the menu builder replace the text of
            // its built-in context menu items.
            zedGraphControl.IsShowCopyMessage = false;
            zedGraphControl.ContextMenuBuilder += new ZedGraphControl.ContextMenuBuilderEventHandler(ZedGraphControl_ContextMenuBuilder);
        }

        #region ZedGraph
        /// <summary>
        /// Relabels ZedGraph's built-in context menu each time it is built, by looking up the page
        /// resource named "Z" plus the item's Name, for example "unzoom" becomes resource
        /// "Zunzoom". Items whose Name is not listed keep their default text.
        /// </summary>
        private void ZedGraphControl_ContextMenuBuilder(ZedGraphControl sender, WinForms.ContextMenuStrip menuStrip, System.Drawing.Point mousePt, ZedGraphControl.ContextMenuObjectState objState)
        {
            foreach (WinForms.ToolStripMenuItem item in menuStrip.Items)
            {
                switch (item.Name)
                {
                    case "copied_to_clip":
                        item.Text = this.FindResource("Zcopied_to_clip").ToString();
                        break;
                    case "copy":
                        item.Text = this.FindResource("Zcopy").ToString();
                        break;
                    case "page_setup":
                        item.Text = this.FindResource("Zpage_setup").ToString();
                        break;
                    case "print":
                        item.Text = this.FindResource("Zprint").ToString();
                        break;
                    case "save_as":
                        item.Text = this.FindResource("Zsave_as").ToString();
                        break;
                    case "set_default":
                        item.Text = this.FindResource("Zset_default").ToString();
                        break;
                    case "show_val":
                        item.Text = this.FindResource("Zshow_val").ToString();
                        break;
                    case "title_def":
                        item.Text = this.FindResource("Ztitle_def").ToString();
                        break;
                    case "undo_all":
                        item.Text = this.FindResource("Zundo_all").ToString();
                        break;
                    case "unpan":
                        item.Text = this.FindResource("Zunpan").ToString();
                        break;
                    case "unzoom":
                        item.Text = this.FindResource("Zunzoom").ToString();
                        break;
                    case "x_title_def":
                        item.Text = this.FindResource("Zx_title_def").ToString();
                        break;
                    case "y_title_def":
                        item.Text = this.FindResource("Zy_title_def").ToString();
                        break;
                }
            }
        }
        #endregion
        /// <summary>
        /// Re-applies Common's current settings (unit, colours, pen, font and flags) to irPic and
        /// refreshes every dependent widget, so a settings change shows without reopening the
        /// image. Unlike the constructor, an unknown unit falls back to Celsius. The parameter
        /// boxes are refilled from the library's current parameters rather than Back_IRPara, so
        /// values already edited on the page survive the change of unit.
        /// </summary>
        public void SyncSetting()
        {
            irPic.PenLineWidth = Common.BrushWidth;
            irPic.TextSize = (float)Common.FontSize;
            irPic.DefaultDrawIRobjColor = System.Drawing.ColorTranslator.FromHtml(Common.DefaultObjColor);
            switch (Common.TempUnit)
            {
                case "°C":
                    irPic.IrTempType = TempType.Celsiues;
                    break;
                case "K":
                    irPic.IrTempType = TempType.Kelvin;
                    break;
                case "°F":
                    irPic.IrTempType = TempType.Faherenbeit;
                    break;
                default:
                    irPic.IrTempType = TempType.Celsiues;
                    break;
            }

            irPic.MaxTempColor = ColorTranslator.FromHtml(Common.MaxTempColor);
            irPic.MinTempColor = ColorTranslator.FromHtml(Common.MinTempColor);
            irPic.DrawIRRecColor = ColorTranslator.FromHtml(Common.BorderColor);
            irPic.DoubleLock = false;
            irPic.ShowTemp = Common.ShowTemp;
            irPic.ShowDefaulGlobal = true;
            irPic.ShowRectMaxTemp = Common.ShowMaxTemp;
            irPic.ShowRectMinTemp = Common.ShowMinTemp;

            // Reads the parameters currently in effect, not the file snapshot, so user edits are
            // kept and only re-expressed in the new units.
            IR160struct._IR_Para_Setup param = irPic.IRImageLibrary.IrParaSetupAll();
            // Rewrites every list row so its temperatures and distances use the new units.
            UpdataListViewDataAll();

            TextNumEmiss.Num = param.Emiss;
            TextNum2.Unit = Common.TempUnit;
            TextNum2.Num = Common.GetTemp(param.Env);
            TextNum3.Unit = Common.TempUnit;
            TextNum3.Num = Common.GetTemp(param.Reflec);
            // Humidity is a fraction in the parameters and a percentage in the box, so 0.45 is
            // shown as 45.
            TextNum4.Num = param.Humid * 100;
            TextNum5.Unit = Common.LengthUnit;
            TextNum5.Num = Common.GetLength(param.Dist);

            // The flag bytes become a string, a particular private-use character is replaced by a
            // space, and trailing NUL padding is trimmed. The serial number on the next line gets
            // the same clean-up.
            lbl1.Content = irPic.IRImageLibrary.byte2str(irPic.IRImageLibrary.FilePara.Flag).Replace(Convert.ToChar(0xF8F5), ' ').TrimEnd(new char[] { '\0' });//定义标识号
            lbl2.Content = irPic.IRImageLibrary.FilePara.Serial_Num.Replace(Convert.ToChar(0xF8F5), ' ').TrimEnd(new char[] { '\0' });//序列号            
            lbl3.Content = irPic.IRImageLibrary.FilePara.IR_Width + "*" + irPic.IRImageLibrary.FilePara.IR_Height;

            try
            {
                // Save_Time must be exactly 14 digits in yyyyMMddHHmmss form. Anything that does
                // not parse shows "---" instead of failing.
                DateTime newDate = DateTime.ParseExact(irPic.IRImageLibrary.FilePara.Save_Time, "yyyyMMddHHmmss", System.Globalization.CultureInfo.CurrentCulture);
                lbl5.Content = newDate.ToString().Trim();
            }
            catch
            {
                lbl5.Content = "---";
            }

            // Any failure reading or formatting the version shows "---".
            try
            {
                lblVersion.Content = irPic.IRImageLibrary.FilePara.Version.ToString().Trim();
            }
            catch
            {
                lblVersion.Content = "---";
            }

            // The analysis handlers are detached while Num, MinNum and MaxNum are rewritten, so
            // the intermediate values do not run EquAnalysisUpdata or move the other box's limits.
            // They are reattached right afterwards.
            this.minAnalysis1.numChange -= minAnalysis1_NumChange;
            this.maxAnalysis1.numChange -= maxAnalysis1_NumChange;
            minAnalysis1.Unit = Common.TempUnit;
            maxAnalysis1.Unit = Common.TempUnit;
            minAnalysis1.Num = Common.GetTemp(irPic.IRImageLibrary.RectMinTemp);
            maxAnalysis1.Num = Common.GetTemp(irPic.IRImageLibrary.RectMaxTemp);
            minAnalysis1.MinNum = Common.GetTemp(irPic.IRImageLibrary.RectMinTemp);
            maxAnalysis1.MinNum = Common.GetTemp(irPic.IRImageLibrary.RectMinTemp + 0.05f);
            minAnalysis1.MaxNum = Common.GetTemp(irPic.IRImageLibrary.RectMaxTemp);
            maxAnalysis1.MaxNum = Common.GetTemp(irPic.IRImageLibrary.RectMaxTemp);
            this.minAnalysis1.numChange += minAnalysis1_NumChange;
            this.maxAnalysis1.numChange += maxAnalysis1_NumChange;

            // Detaching the equal-temperature handler keeps these overlay resets from writing back
            // into the analysis boxes through colorView_onIrEqualTempUpdata.
            colorView1.onIrEqualTempUpdata -= colorView_onIrEqualTempUpdata;
            colorView1.UpataEqualTemp(0, false, Common.SetTemp(minAnalysis1.Num), Common.SetTemp(maxAnalysis1.Num), Colors.Transparent, EqualTempObj.EqualMode.Between);
            colorView1.UpataEqualTemp(1, false, Common.SetTemp(minAnalysis1.Num), Common.SetTemp(maxAnalysis1.Num), Colors.Transparent, EqualTempObj.EqualMode.Between);
            colorView1.onIrEqualTempUpdata += new IRColorView.IRColorView.IrEqualTempViewUpdataEventHandler(colorView_onIrEqualTempUpdata);

            // Redraws the graph for the selected row in the new temperature unit.
            UpdataZedGraph();
        }

       
        #region 保存数据
        private void cmCopy_Popup(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Exports every pixel's temperature to .xlsx, .csv or .txt. A DataTable with one column
        /// per image column and one row per image row is filled on a worker task. Each cell holds
        /// the display-unit temperature with one decimal and the unit, for example "23.4°C". A
        /// modal ProgressWin blocks the page until the continuation closes it.
        /// </summary>
        private void SaveData(object sender, EventArgs e)
        {
            WinForms.SaveFileDialog sf = new WinForms.SaveFileDialog();
            sf.Filter = "*.xlsx|*.xlsx|*.csv|*.csv|*.txt|*.txt";
            if (sf.ShowDialog() == WinForms.DialogResult.OK)
            {
                // Walks up the visual tree to the hosting MainWindow so the progress dialog can be
                // centred on it. If no MainWindow is found, the dialog gets a null Owner.
                MainWindow MainwindowRef = null;
                DependencyObject obj = VisualTreeHelper.GetParent(this);

                while ((!(obj is MainWindow)) && (obj != null))
                {
                    obj = VisualTreeHelper.GetParent(obj);
                }

                MainwindowRef = obj as MainWindow;

                ProgressWin pro = new ProgressWin();
                pro.Owner = MainwindowRef;
                pro.ShowInTaskbar = false;
                pro.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                string filePath = sf.FileName;

                // The library and image size are read on the UI thread before the task starts, so
                // the worker needs only irImage, width and height.
                IrImageLibrary irImage = irPic.IRImageLibrary;
                int width = irImage.IrImage.Width;
                int height = irImage.IrImage.Height;
                Task.Factory.StartNew(() =>
                {
                    DataTable dt = new DataTable("");

                    //添加列
                    for (int i = 0; i < width; i++)
                    {
                        dt.Columns.Add(new System.Data.DataColumn());
                    }

                    // Per row: posts the progress to the UI thread, then reads width temperatures.
                    // The progress is row index × 100 / height, for example row 120 of 240 gives
                    // 50.
                    for (int i = 0; i < height; i++)
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            pro.testPro.Value = ((double)i * 100) / (double)height;
                        }));
                        //创建行
                        DataRow dr = dt.NewRow();
                        for (int j = 0; j < width; j++)
                        {
                            float temp = irImage.getPointTemp(j, i);
                            dr[j] = Common.GetTemp(temp).ToString("F1") + Common.TempUnit;
                        }
                        dt.Rows.Add(dr);
                    }

                    // FilterIndex is 1-based and follows the order in the Filter string: 1 is
                    // xlsx, 2 is csv, 3 is txt.
                    switch (sf.FilterIndex)
                    {
                        case 1:
                            NPOIHelper.ExportDTtoExcel(dt, null, filePath, false);
                            break;
                        case 2:
                            CsvHelper.dt2csv(dt, filePath, false);
                            break;
                        case 3:
                            TxtHelper.dt2txt(dt, filePath, false);
                            break;
                    }

                }).ContinueWith(t => this.Dispatcher.BeginInvoke(new Action(() =>//also when the export failed
                {
                    // Runs through the dispatcher whether the task succeeded or faulted. On a
                    // fault, the first inner exception's message is shown after the dialog closes.
                    pro.Close();
                    if (t.IsFaulted)
                        System.Windows.MessageBox.Show(t.Exception.InnerException.Message);
                })));
                // The close is posted through the dispatcher, which is busy with this method until
                // now, so the dialog's own message loop handles it even when the export finishes
                // before ShowDialog is reached.
                pro.ShowDialog();
            }

        }
        #endregion
        #region copy
        /// <summary>
        /// Copies the image area of irPic to the clipboard. The whole control is rendered to a
        /// bitmap, then cropped to the centred region the picture covers at the control's aspect
        /// ratio. The source aspect comes from the visible image in VISIBLE mode and from the IR
        /// image in every other mode.
        /// </summary>
        private void CopyImg(object sender, EventArgs e)
        {
            try
            {
                #region 图像保存
                int width = irPic.IrImage.Width;
                int height = irPic.IrImage.Height;
                switch (irPic.ImageShowType)
                {
                    case (int)IRImageView.ImageType.IR:
                        width = irPic.IrImage.Width;
                        height = irPic.IrImage.Height;
                        break;
                    case (int)IRImageView.ImageType.VISIBLE:
                        if (irPic.VisibleImage != null)
                        {
                            width = irPic.VisibleImage.Width;
                            height = irPic.VisibleImage.Height;
                        }
                        else
                        {
                            width = irPic.Width;
                            height = irPic.Height;
                        }
                        break;
                    case (int)IRImageView.ImageType.SYNTHESIS:
                        width = irPic.IrImage.Width;
                        height = irPic.IrImage.Height;
                        break;
                    case (int)IRImageView.ImageType.PIP:
                        width = irPic.IrImage.Width;
                        height = irPic.IrImage.Height;
                        break;
                }
                // Compares the picture's aspect with the control's to decide which side fills the
                // control. Example: a 320x240 image (1.33) in an 800x500 control (1.6) takes the
                // else branch, giving captureHeight 500, captureWidth 320*500/240 = 666, and an x
                // offset of (800-666)/2 = 67.
                double calSize = (double)width / (double)height;

                int irWidth = irPic.Width;
                int irHeight = irPic.Height;
                double calIrSize = (double)irWidth / (double)irHeight;

                int captureWidth = 0;
                int captureHeight = 0;
                // With borderSize at 0, every border term drops out and the crop touches the
                // control's edges.
                int borderSize = 0;
                // The picture is wider than the control, so it fills the width. Example: 640x240
                // in 800x500 gives captureWidth 800, captureHeight 240*800/640 = 300, and a y
                // offset of (500-300)/2 = 100.
                if (calSize > calIrSize)
                {
                    captureWidth = irPic.Width - borderSize * 2;
                    captureHeight = height * captureWidth / width - borderSize * 2;

                    Bitmap bm = new Bitmap(irPic.Width, irPic.Height);

                    // Renders the WinForms control with its current overlays, such as measurement
                    // objects and labels, into a bitmap the size of the control.
                    irPic.DrawToBitmap(bm, new System.Drawing.Rectangle(0, 0, irPic.Width, irPic.Height));
                    // The crop target is 24-bit RGB, so the copied image carries no alpha channel.
                    Bitmap cropImage = new Bitmap(captureWidth, captureHeight, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                    Graphics g = Graphics.FromImage(cropImage);

                    //  设置截取图像大小尺寸  
                    g.DrawImage(bm, new System.Drawing.Rectangle(0, 0, captureWidth, captureHeight),
                       new System.Drawing.Rectangle(0, (irPic.Height - captureHeight) / 2, captureWidth, captureHeight), GraphicsUnit.Pixel);

                    g.Dispose();
                    System.Windows.Forms.Clipboard.SetImage(cropImage);
                    cropImage.Dispose();
                    bm.Dispose();
                }
                else
                {
                    captureHeight = irPic.Height - borderSize * 2;
                    captureWidth = width * captureHeight / height - borderSize * 2;

                    Bitmap bm = new Bitmap(irPic.Width, irPic.Height);

                    irPic.DrawToBitmap(bm, new System.Drawing.Rectangle(0, 0, irPic.Width, irPic.Height));
                    Bitmap cropImage = new Bitmap(captureWidth, captureHeight, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                    Graphics g = Graphics.FromImage(cropImage);

                    //  设置截取图像大小尺寸  
                    g.DrawImage(bm, new System.Drawing.Rectangle(0, 0, captureWidth, captureHeight),
                        new System.Drawing.Rectangle((irPic.Width - captureWidth) / 2, 0, captureWidth, captureHeight), GraphicsUnit.Pixel);

                    g.Dispose();

                    System.Windows.Forms.Clipboard.SetImage(cropImage);
                    cropImage.Dispose();
                    bm.Dispose();
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Any failure, for example a zero crop size or a clipboard error, is reported in a
                // message box instead of being thrown.
                System.Windows.MessageBox.Show(ex.Message);
            }

        }

        /// <summary>
        /// 保存图像
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void saveImg(object sender, EventArgs e)
        {
            // Saving uses the same aspect-based crop as CopyImg, but writes the cropped bitmap to
            // the chosen file as JPEG. Any exception, including one from the save dialog, is shown
            // in a message box.
            try
            {
                WinForms.SaveFileDialog sd = new WinForms.SaveFileDialog();
                sd.Filter = "*.jpg|*.jpg";
                if (sd.ShowDialog() == WinForms.DialogResult.OK)
                {
                    #region 图像保存
                    int width = irPic.IrImage.Width;
                    int height = irPic.IrImage.Height;
                    switch (irPic.ImageShowType)
                    {
                        case (int)IRImageView.ImageType.IR:
                            width = irPic.IrImage.Width;
                            height = irPic.IrImage.Height;
                            break;
                        case (int)IRImageView.ImageType.VISIBLE:
                            if (irPic.VisibleImage != null)
                            {
                                width = irPic.VisibleImage.Width;
                                height = irPic.VisibleImage.Height;
                            }
                            else
                            {
                                width = irPic.Width;
                                height = irPic.Height;
                            }
                            break;
                        case (int)IRImageView.ImageType.SYNTHESIS:
                            width = irPic.IrImage.Width;
                            height = irPic.IrImage.Height;
                            break;
                        case (int)IRImageView.ImageType.PIP:
                            width = irPic.IrImage.Width;
                            height = irPic.IrImage.Height;
                            break;
                    }
                    double calSize = (double)width / (double)height;

                    int irWidth = irPic.Width;
                    int irHeight = irPic.Height;
                    double calIrSize = (double)irWidth / (double)irHeight;

                    int captureWidth = 0;
                    int captureHeight = 0;
                    int borderSize = 0;
                    // The picture is wider than the control: full control width, with the height
                    // scaled and centred vertically.
                    if (calSize > calIrSize)
                    {
                        captureWidth = irPic.Width - borderSize * 2;
                        captureHeight = height * captureWidth / width - borderSize * 2;

                        Bitmap bm = new Bitmap(irPic.Width, irPic.Height);

                        irPic.DrawToBitmap(bm, new System.Drawing.Rectangle(0, 0, irPic.Width, irPic.Height));
                        Bitmap cropImage = new Bitmap(captureWidth, captureHeight, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                        Graphics g = Graphics.FromImage(cropImage);

                        //  设置截取图像大小尺寸  
                        g.DrawImage(bm, new System.Drawing.Rectangle(0, 0, captureWidth, captureHeight),
                           new System.Drawing.Rectangle(0, (irPic.Height - captureHeight) / 2, captureWidth, captureHeight), GraphicsUnit.Pixel);

                        g.Dispose();
                        cropImage.Save(sd.FileName, System.Drawing.Imaging.ImageFormat.Jpeg);
                        cropImage.Dispose();
                        bm.Dispose();
                    }
                    else
                    {
                        // The picture is taller than or equal to the control in aspect: full
                        // control height, with the width scaled and centred horizontally.
                        captureHeight = irPic.Height - borderSize * 2;
                        captureWidth = width * captureHeight / height - borderSize * 2;

                        Bitmap bm = new Bitmap(irPic.Width, irPic.Height);

                        irPic.DrawToBitmap(bm, new System.Drawing.Rectangle(0, 0, irPic.Width, irPic.Height));
                        Bitmap cropImage = new Bitmap(captureWidth, captureHeight, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                        Graphics g = Graphics.FromImage(cropImage);

                        //  设置截取图像大小尺寸  
                        g.DrawImage(bm, new System.Drawing.Rectangle(0, 0, captureWidth, captureHeight),
                            new System.Drawing.Rectangle((irPic.Width - captureWidth) / 2, 0, captureWidth, captureHeight), GraphicsUnit.Pixel);

                        g.Dispose();

                        cropImage.Save(sd.FileName, System.Drawing.Imaging.ImageFormat.Jpeg);
                        cropImage.Dispose();
                        bm.Dispose();
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }
        #endregion

        //截图Page类中的某一个控件并拷贝到剪切板
        public void GetControlImg(FrameworkElement frameworkElement)
        {
            int width = (int)frameworkElement.ActualWidth;//控件的宽度
            int height = (int)frameworkElement.ActualHeight;//控件的高度
            // Renders at 96 DPI, so the bitmap has exactly ActualWidth x ActualHeight pixels after
            // truncation to int; a width of 300.7 gives 300.
            RenderTargetBitmap targetBitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            targetBitmap.Render(frameworkElement);
            System.Windows.Clipboard.SetImage(targetBitmap);
            
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // PopupColorView and PopupMove are reopened by btnColorStats_Checked and by the fusion
            // and PIP buttons.
            PopupColorView.IsOpen = false;//弹出框是单独的窗口, 不随页面关闭
            PopupMove.IsOpen = false;
        }

        #region 温度分析重置 
        /// <summary>
        /// Fills the five parameter boxes from the file snapshot, then attaches the shared handler,
        /// so the initial writes do not call TextNumEmiss_numChange. Next it checks the view-mode
        /// radio button that matches irPic.ImageShowType, which runs that button's Checked handler
        /// to set the slider and move-popup state. Finally it shows the file header fields.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            #region 图像温度分析
            UpdataListViewDataAll();               // 更新所有
            TextNumEmiss.Num = Back_IRPara.Emiss;
            TextNum2.Unit = Common.TempUnit;
            TextNum2.Num = Common.GetTemp(Back_IRPara.Env);
            TextNum3.Unit = Common.TempUnit;
            TextNum3.Num = Common.GetTemp(Back_IRPara.Reflec);
            TextNum4.Num = Back_IRPara.Humid * 100;
            TextNum5.Unit = Common.LengthUnit;
            TextNum5.Num = Common.GetLength(Back_IRPara.Dist);

            // All five boxes share one handler, because any edit rebuilds the whole parameter set
            // from all five boxes.
            TextNumEmiss.numChange += TextNumEmiss_numChange;
            TextNum2.numChange += TextNumEmiss_numChange;
            TextNum3.numChange += TextNumEmiss_numChange;
            TextNum4.numChange += TextNumEmiss_numChange;
            TextNum5.numChange += TextNumEmiss_numChange;
            #endregion

            // Checking the radio button fires its Checked handler. Because the mode already
            // matches, the handler changes only the slider and move panel and leaves IsSaved
            // alone.
            switch (irPic.ImageShowType)
            {
                case (int)ImageType.IR:
                    btnIR.IsChecked = true;
                    break;
                case (int)ImageType.VISIBLE:
                    btnVisible.IsChecked = true;
                    break;
                case (int)ImageType.SYNTHESIS:
                    btnFusion.IsChecked = true;
                    break;
                case (int)ImageType.PIP:
                    btnPIP.IsChecked = true;
                    break;
            }

            lbl1.Content = irPic.IRImageLibrary.byte2str(irPic.IRImageLibrary.FilePara.Flag).Replace(Convert.ToChar(0xF8F5), ' ').TrimEnd(new char[] { '\0' });//定义标识号
            lbl2.Content = irPic.IRImageLibrary.FilePara.Serial_Num.Replace(Convert.ToChar(0xF8F5), ' ').TrimEnd(new char[] { '\0' });//序列号
            lbl3.Content = irPic.IRImageLibrary.FilePara.IR_Width + "*" + irPic.IRImageLibrary.FilePara.IR_Height;
            try
            {
                DateTime newDate = DateTime.ParseExact(irPic.IRImageLibrary.FilePara.Save_Time, "yyyyMMddHHmmss", System.Globalization.CultureInfo.CurrentCulture);
                lbl5.Content = newDate.ToString().Trim();
            }
            catch
            {
                lbl5.Content = "---";
            }

            try
            {
                lblVersion.Content = irPic.IRImageLibrary.FilePara.Version.ToString().Trim();
            }
            catch
            {
                lblVersion.Content = "---";
            }

            // When the file has no user data, irPic.AddDeviceData is given the library's IR_Para.
            if (irPic.userData == null)
            {
                irPic.AddDeviceData(irPic.IRImageLibrary.IR_Para);
            }
        }

        /// <summary>
        /// Rebuilds the image-wide parameters from the five boxes on top of the Back_IRPara values
        /// and applies them. Because the temperatures change, the Auto range is recomputed from the
        /// header. The slider's current percentages are then turned back into both min and max on
        /// the new range and sent to the library. Last, every list row is rewritten.
        /// </summary>
        void TextNumEmiss_numChange()
        {
            _IR_Para_Setup param = Back_IRPara;
            // The distance is rounded to two decimals after adding 0.0001, then converted from the
            // display length unit to metres. For example 2.345 becomes 2.3451, then "2.35", then
            // 2.35 in the display unit converted to metres.
            param.Dist = Common.GetLength(float.Parse((TextNum5.Num + 0.0001f).ToString("F2")), Common.LengthUnit, "m");
            param.Humid = TextNum4.Num / 100;
            param.Env = Common.SetTemp(TextNum2.Num);
            param.Emiss = TextNumEmiss.Num;
            param.Reflec = Common.SetTemp(TextNum3.Num);
            irPic.setIrImageParameter(param);

            Console.WriteLine("setIrPara Emiss:" + param.Emiss.ToString());
            AutoMaxRange = irPic.IRImageLibrary.MaxTempHead() + 10;
            AutoMinRange = irPic.IRImageLibrary.MinTempHead() - 10;

            // The label handlers are detached so that rangeSlider_ValueRouted's writes to lblMin
            // and lblMax do not run SetLevel_Span and rangeSlider_UpdateUI a second time.
            lblMin.numChange -= LblMin_numChange;
            lblMax.numChange -= LblMax_numChange;
            // A null sender makes rangeSlider_ValueRouted keep this mode instead of reading
            // RangeSlider.RangeChangeMode, so both bounds are recomputed.
            RangeChangeMode = 2; //min+max
            rangeSlider_ValueRouted(null, new RoutedEventArgs());
            lblMax.numChange += LblMax_numChange;
            lblMin.numChange += LblMin_numChange;
            Console.WriteLine(string.Format("levelSpanMax:{0} levelSpanMin:{1} RectMaxTemp: {2} RectMinTemp:{3}", irPic.IRImageLibrary.MaxTempHead(), irPic.IRImageLibrary.MinTempHead(), irPic.IRImageLibrary.RectMaxTemp, irPic.IRImageLibrary.RectMinTemp));
            UpdataListViewDataAll();
        }
        /// <summary>
        /// Puts the boxes back to the file's values and applies Back_IRPara directly, then repeats
        /// the same detached level/span recompute as TextNumEmiss_numChange so the colour span
        /// follows the restored temperatures.
        /// </summary>
        private void btnRestore_Click(object sender, RoutedEventArgs e)
        {
            TextNumEmiss.Num = Back_IRPara.Emiss;
            TextNum2.Num = Common.GetTemp(Back_IRPara.Env);
            TextNum3.Num = Common.GetTemp(Back_IRPara.Reflec);
            TextNum4.Num = Back_IRPara.Humid * 100;
            TextNum5.Num = Common.GetLength(Back_IRPara.Dist);
            irPic.setIrImageParameter(Back_IRPara);
            lblMin.numChange -= LblMin_numChange;
            lblMax.numChange -= LblMax_numChange;
            RangeChangeMode = 2; //min+max
            rangeSlider_ValueRouted(null, new RoutedEventArgs());
            lblMax.numChange += LblMax_numChange;
            lblMin.numChange += LblMin_numChange;
            UpdataListViewDataAll();
        }
        #endregion
        #region 设置标尺
        /// <summary>
        /// Builds the colour-bar gradient with the palette in reverse order (entry 255-i first), so
        /// ColorArray needs at least 256 rows. Stops 0..253 sit at i*0.00392, for example i = 128
        /// at 0.50176, and entry 255 of the reversed list is placed at 1.0.
        /// </summary>
        public void SetLabelColor()
        {
            int[,] ColorArray = irPic.IRImageLibrary.ColorArray;
            List<System.Windows.Media.Color> colors = new List<System.Windows.Media.Color>();
            for (int i = 0; i < ColorArray.GetLength(0); i++)
            {
                colors.Add(System.Windows.Media.Color.FromRgb(Convert.ToByte(ColorArray[(255 - i), 0]), (Convert.ToByte(ColorArray[(255 - i), 1])), (Convert.ToByte(ColorArray[(255 - i), 2]))));
            }
            GradientStopCollection gradientStop = new GradientStopCollection();
            for (int i = 0; i < 254; i++)
            {
                gradientStop.Add(new GradientStop(colors[i], i * 0.00392));
            }
            gradientStop.Add(new GradientStop(colors[255], 1));
            Brush brs = new LinearGradientBrush(gradientStop, 90);
            color.Background = brs;
        }

        /// <summary>
        /// Builds the colour-bar gradient with the palette in forward order: 256 stops at i*0.0039,
        /// so the last one sits at 255*0.0039 = 0.9945. The 90-degree angle runs the gradient top
        /// to bottom, and the 180-degree LayoutTransform turns the bar over so palette entry 0 ends
        /// up at the bottom. It is called after every level/span change.
        /// </summary>
        public void SetLabelColorSpan()
        {
            int[,] ColorArray = irPic.IRImageLibrary.ColorArray;
            List<System.Windows.Media.Color> colors = new List<System.Windows.Media.Color>();
            for (int i = 0; i < ColorArray.GetLength(0); i++)
            {
                colors.Add(System.Windows.Media.Color.FromRgb(Convert.ToByte(ColorArray[i, 0]), (Convert.ToByte(ColorArray[i, 1])), (Convert.ToByte(ColorArray[i, 2]))));
            }
            GradientStopCollection gradientStop = new GradientStopCollection();
            for (int i = 0; i < 256; i++)
            {
                gradientStop.Add(new GradientStop(colors[i], i * 0.0039));
            }

            Brush brs = new LinearGradientBrush(gradientStop, 90);
            RotateTransform r = new RotateTransform(180);
            color.Background = brs;
            color.LayoutTransform = r;
        }
        #endregion
        #region 图像操作事件
        /// <summary>
        /// Handles ondrawOverObj. The ObservableCollection is created on first use, so
        /// listView1.ItemsSource stays null until the first object exists; btn_Clear_Click_1 sets
        /// it back to null. The new row's text comes from setListViewItem.
        /// </summary>
        void ListViewAddData(object sendr, DrawIRObj.IRDrawBaseObj BaseObj)
        {
            ObservableCollection<ListViewData> data;
            if (listView1.ItemsSource != null)
            {
                data = (ObservableCollection<ListViewData>)listView1.ItemsSource;
            }
            else
            {
                data = new ObservableCollection<ListViewData>();
                listView1.ItemsSource = data;
            }

            ListViewData listdata = new ListViewData();
            listdata.IrDrawObj = BaseObj;
            setListViewItem(ref listdata);
            data.Add(listdata);

            // When irPic reports a clicked object, the page switches to select mode and selects
            // the new row. Selecting the row fires listView1_SelectionChanged, and so
            // UpdataZedGraph.
            if (irPic.ClickObj != null)
            {
                btn_Select.IsChecked = true;
                selectListObj(BaseObj);
                Debug.WriteLine("ListViewAddData");
                IsSaved = false;
            }

            Debug.WriteLine("ListViewAddData");
        }

        /// <summary>
        /// Refreshes a moved object's row. An object with no matching row is ignored and leaves
        /// IsSaved unchanged.
        /// </summary>
        void IrViewMoveEvent(object sendr, DrawIRObj.IRDrawBaseObj BaseObj)
        {
            ListViewData listdata = selectListObj(BaseObj);
            if (listdata != null)
            {
                setListViewItem(ref listdata);
                IsSaved = false;
            }
        }

        /// <summary>
        /// Removes the deleted object's row and hides the graph panel and its axis label, since the
        /// graph may have shown that object.
        /// </summary>
        void IrViewDelEvent(object sendr, DrawIRObj.IRDrawBaseObj BaseObj)
        {
            ListViewData listdata = selectListObj(BaseObj);
            if (listdata != null)
            {
                if (listView1.ItemsSource != null)
                {
                    ObservableCollection<ListViewData> data = (ObservableCollection<ListViewData>)listView1.ItemsSource;
                    data.Remove(listdata);
                }

                zedPanel.Visibility = Visibility.Hidden;
                lblAxis.Visibility = Visibility.Hidden;
                IsSaved = false;
            }
        }

        void IrViewClickEvent(object sendr, DrawIRObj.IRDrawBaseObj BaseObj)
        {
            selectListObj(BaseObj);
        }

        /// <summary>
        /// Finds the row whose Index equals the object's Key, selects it and returns it. It returns
        /// null for a null object or when no row matches. A non-null object needs
        /// listView1.ItemsSource to be set, because the collection is enumerated directly.
        /// </summary>
        ListViewData selectListObj(DrawIRObj.IRDrawBaseObj BaseObj)
        {
            ListViewData findData = null;

            if (BaseObj != null)
            {
                ObservableCollection<ListViewData> data = (ObservableCollection<ListViewData>)listView1.ItemsSource;

                foreach (var row in data)
                {
                    if (row.Index == BaseObj.Key)
                    {
                        findData = row;
                        // Setting SelectedItem raises SelectionChanged, so UpdataZedGraph redraws
                        // for this row.
                        listView1.SelectedItem = row;
                        break;
                    }
                }
            }

            return findData;

        }
        /// <summary>
        /// Copies one drawn object's data into its row. The name is a type letter plus the object's
        /// Index (P, L, D or R, so rectangle 3 becomes "R3"), and Index receives the object's Key,
        /// which the lookups match on. Temperatures are display-unit strings with one decimal, and
        /// distance is in the display length unit. Objects of any other type leave the row
        /// untouched.
        /// </summary>
        void setListViewItem(ref ListViewData listdata)
        {
            DrawIRObj.IRDrawBaseObj baseObj = (DrawIRObj.IRDrawBaseObj)listdata.IrDrawObj;
            if (baseObj != null)
            {
                if (baseObj is IRPointObj)
                {
                    IRPointObj obj = (IRPointObj)baseObj;

                    listdata.Name = "P" + obj.Index.ToString();
                    listdata.Index = obj.Key;
                    listdata.AvgTemp = Common.GetTemp(obj.Tempobj.AvgTemp).ToString("0.0") + Common.TempUnit;
                    listdata.MaxTemp = Common.GetTemp(obj.Tempobj.MaxTemp).ToString("0.0") + Common.TempUnit;
                    listdata.MinTemp = Common.GetTemp(obj.Tempobj.MinTemp).ToString("0.0") + Common.TempUnit;
                    listdata.RefTemp = Common.GetTemp(obj.Tempobj.Reflec);
                    listdata.RefTempUnit = Common.TempUnit;
                    // Convert.ToInt32 rounds to the nearest integer with halves going to the even
                    // neighbour, so 45.5 becomes 46 and 44.5 becomes 44.
                    listdata.HumNum = Convert.ToInt32(obj.Tempobj.Humid);
                    listdata.Type = (int)obj.Type;
                    listdata.Emis = obj.Tempobj.Eess;
                    listdata.DistNum = Common.GetLength(obj.Tempobj.Dist);
                    listdata.DistNumUnit = Common.LengthUnit;
                }
                else if (baseObj is IRLineObj)
                {
                    IRLineObj obj = (IRLineObj)baseObj;

                    listdata.Name = "L" + obj.Index.ToString();
                    listdata.Index = obj.Key;
                    listdata.AvgTemp = Common.GetTemp(obj.Tempobj.AvgTemp).ToString("0.0") + Common.TempUnit;
                    listdata.MaxTemp = Common.GetTemp(obj.Tempobj.MaxTemp).ToString("0.0") + Common.TempUnit;
                    listdata.MinTemp = Common.GetTemp(obj.Tempobj.MinTemp).ToString("0.0") + Common.TempUnit;
                    listdata.RefTemp = Common.GetTemp(obj.Tempobj.Reflec);
                    listdata.RefTempUnit = Common.TempUnit;
                    listdata.HumNum = Convert.ToInt32(obj.Tempobj.Humid);
                    listdata.Type = (int)obj.Type;
                    listdata.Emis = obj.Tempobj.Eess;
                    listdata.DistNum = Common.GetLength(obj.Tempobj.Dist);
                    listdata.DistNumUnit = Common.LengthUnit;
                }
                else if (baseObj is IRPointToPointObj)
                {
                    IRPointToPointObj obj = (IRPointToPointObj)baseObj;

                    listdata.Name = "D" + obj.Index.ToString();
                    listdata.Index = obj.Key;
                    listdata.AvgTemp = Common.GetTemp(obj.Tempobj.AvgTemp).ToString("0.0") + Common.TempUnit;
                    listdata.MaxTemp = Common.GetTemp(obj.Tempobj.MaxTemp).ToString("0.0") + Common.TempUnit;
                    listdata.MinTemp = Common.GetTemp(obj.Tempobj.MinTemp).ToString("0.0") + Common.TempUnit;
                    listdata.RefTemp = Common.GetTemp(obj.Tempobj.Reflec);
                    listdata.RefTempUnit = Common.TempUnit;
                    listdata.HumNum = Convert.ToInt32(obj.Tempobj.Humid);
                    listdata.Type = (int)obj.Type;
                    listdata.Emis = obj.Tempobj.Eess;
                    listdata.DistNum = Common.GetLength(obj.Tempobj.Dist);
                    listdata.DistNumUnit = Common.LengthUnit;
                }
                else if (baseObj is IRRectObj)
                {
                    IRRectObj obj = (IRRectObj)baseObj;

                    listdata.Name = "R" + obj.Index.ToString();
                    listdata.Index = obj.Key;
                    listdata.AvgTemp = Common.GetTemp(obj.Tempobj.AvgTemp).ToString("0.0") + Common.TempUnit;
                    listdata.MaxTemp = Common.GetTemp(obj.Tempobj.MaxTemp).ToString("0.0") + Common.TempUnit;
                    listdata.MinTemp = Common.GetTemp(obj.Tempobj.MinTemp).ToString("0.0") + Common.TempUnit;
                    listdata.RefTemp = Common.GetTemp(obj.Tempobj.Reflec);
                    listdata.RefTempUnit = Common.TempUnit;
                    listdata.HumNum = Convert.ToInt32(obj.Tempobj.Humid);
                    listdata.Type = (int)obj.Type;
                    listdata.Emis = obj.Tempobj.Eess;
                    listdata.DistNum = Common.GetLength(obj.Tempobj.Dist);
                    listdata.DistNumUnit = Common.LengthUnit;
                }
            }

        }

        private void IrImgMouseUp(object sender, WinForms.MouseEventArgs e)
        {
            UpdataZedGraph();
        }
        #endregion
        #region 更新数据

        /// <summary>
        /// Re-reads every row from its object, for example after parameters or units change. When
        /// there is no list yet, nothing happens.
        /// </summary>
        private void UpdataListViewDataAll()
        {

            if (listView1.ItemsSource != null)
            {
                ObservableCollection<ListViewData> data = (ObservableCollection<ListViewData>)listView1.ItemsSource;

                for (int i = 0; i < data.Count; i++)
                {
                    ListViewData listdata = data[i];
                    setListViewItem(ref listdata);
                }

            }
        }
        #endregion
        #region ZedGraph---point

        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Toggles the show filter between ALL and NONE, and turns any single-type filter into ALL.
        /// Then it switches the toolbar back to select mode.
        /// </summary>
        private void btn_All_Click_1(object sender, RoutedEventArgs e)
        {
            IRPictureBoxLibrary picBox = irPic;

            if (picBox.ShowIrObjType == IRObjShowType.ALL)
            {
                picBox.ShowIrObjType = IRObjShowType.NONE;
            }
            else if (picBox.ShowIrObjType == IRObjShowType.NONE)
            {
                picBox.ShowIrObjType = IRObjShowType.ALL;
            }
            else picBox.ShowIrObjType = IRObjShowType.ALL;
            btn_Select.IsChecked = true;
            IsSaved = false;
        }

        /// <summary>
        /// Enters point drawing mode. The show filter becomes POINT unless it is already ALL or
        /// POINT, so objects of the new kind stay visible while drawing. The line, point-to-point
        /// and rectangle buttons below follow the same rule for their own types.
        /// </summary>
        private void btn_Point_Click_1(object sender, RoutedEventArgs e)
        {
            IRPictureBoxLibrary picBox = irPic;
            if (picBox.ShowIrObjType != IRObjShowType.ALL && picBox.ShowIrObjType != IRObjShowType.POINT)// 判断是否为全部显示  显示全部或者正在线显示
            {
                picBox.ShowIrObjType = IRObjShowType.POINT;
            }
            picBox.DrawMode = IRObjType.POINT;
            IsSaved = false;
        }

        private void btn_Line_Click_1(object sender, RoutedEventArgs e)
        {
            IRPictureBoxLibrary picBox = irPic;
            if (picBox.ShowIrObjType != IRObjShowType.ALL && picBox.ShowIrObjType != IRObjShowType.LINE)// 判断是否为全部显示  显示全部或者正在线显示
            {
                picBox.ShowIrObjType = IRObjShowType.LINE;
            }
            picBox.DrawMode = IRObjType.LINE;
            IsSaved = false;
        }

        private void btn_Diff_Click_1(object sender, RoutedEventArgs e)
        {
            IRPictureBoxLibrary picBox = irPic;
            if (picBox.ShowIrObjType != IRObjShowType.ALL && picBox.ShowIrObjType != IRObjShowType.POINTTOPOINT)// 判断是否为全部显示  显示全部或者正在线显示
            {
                picBox.ShowIrObjType = IRObjShowType.POINTTOPOINT;
            }
            picBox.DrawMode = IRObjType.POINTTOPOINT;
            IsSaved = false;
        }

        private void btn_Rect_Click_1(object sender, RoutedEventArgs e)
        {
            IRPictureBoxLibrary picBox = irPic;

            if (picBox.ShowIrObjType != IRObjShowType.ALL && picBox.ShowIrObjType != IRObjShowType.RECT)// 判断是否为全部显示  显示全部或者正在框显示
            {
                picBox.ShowIrObjType = IRObjShowType.RECT;
            }
            picBox.DrawMode = IRObjType.RECT;
            IsSaved = false;
        }

        /// <summary>
        /// Drawing mode NONE makes mouse actions on the image select and move existing objects.
        /// </summary>
        private void btn_Select_Click_1(object sender, RoutedEventArgs e)
        {
            var picBox = (IRPictureBoxLibrary)wifIR.Child;
            picBox.DrawMode = IRObjType.NONE;
        }

        /// <summary>
        /// Plays the file's embedded audio. The bytes are copied first so that Common.RaiseVolume
        /// boosts the copy and leaves the library's array as it was. A null AudioFile throws on
        /// .Length, and that exception, like any other here, is swallowed silently.
        /// </summary>
        private void btn_Voice_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                long lenth = irPic.IRImageLibrary.AudioFile.Length;
                Byte[] audio = new Byte[lenth];
                Buffer.BlockCopy(irPic.IRImageLibrary.AudioFile, 0, audio, 0, (int)lenth);

                if (audio != null)
                {
                    Common.RaiseVolume(audio, audio.Length, 5);

                    using (MemoryStream msPlayer = new MemoryStream(audio))
                    {
                        // The player is kept in Common.player, where other code can reach it.
                        Common.player = new SoundPlayer(msPlayer);
                        Common.player.Play();
                    }
                    audio = null;
                }

            }
            catch
            {

            }
        }

        private void btn_Text_Click_1(object sender, RoutedEventArgs e)
        {
            // Shows the file's annotation text in a message box titled with the TxtAnnotation
            // resource, padded with trailing spaces. An empty or null text shows nothing.
            string text = irPic.IRImageLibrary.getUserStr;
            if (text != "" && text != null)
            {
                var title = this.FindResource("TxtAnnotation") as string;
                WinForms.MessageBox.Show(text, title + "                    ", WinForms.MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Asks for confirmation, then removes every object from irPic and drops the list's
        /// collection; ListViewAddData creates a new one on the next drawing. IsSaved is cleared
        /// even when the user declines.
        /// </summary>
        private void btn_Clear_Click_1(object sender, RoutedEventArgs e)
        {
            string content = "";
            string message = this.FindResource("MsgClear") as string;
            var result = MessageBox1.Show(content, message).Value;
            if (result == true)
            {
                var picBox = (IRPictureBoxLibrary)wifIR.Child;
                picBox.ClearAllObj();
                picBox.Refresh();
                listView1.ItemsSource = null;
            }
            IsSaved = false;
        }
        /// <summary>
        /// Plots temperature samples as a circle-marked curve against a 1-based sample number, so
        /// list position 0 is x = 1. IrPic_MouseMove places its marker with the same Index + 1
        /// numbering. Samples are converted to the display unit, and earlier curves and text
        /// objects are cleared first.
        /// </summary>
        public void point(ZedGraphControl zedGraphControl, List<float> DataList, int index)
        {
            zedGraphControl.GraphPane.CurveList.Clear();
            zedGraphControl.GraphPane.GraphObjList.Clear();

            System.Drawing.Color titleColor = System.Drawing.Color.FromArgb(173, 175, 178);
            System.Drawing.Color lineColor = System.Drawing.Color.FromArgb(122, 122, 122);

            PointPairList pointList = new PointPairList();
            for (int i = 0; i < DataList.Count; i++)
            {
                pointList.Add(i + 1, Common.GetTemp(DataList[i]));
            }

            GraphPane myPane = zedGraphControl.GraphPane;
            myPane.Chart.Fill.IsVisible = false;
            myPane.Chart.Border.IsVisible = false;
            myPane.Legend.IsVisible = false;
            myPane.XAxis.Title.FontSpec.Size = 26;
            myPane.XAxis.Title.FontSpec.IsAntiAlias = true;
            myPane.XAxis.Title.FontSpec.IsBold = false;
            myPane.XAxis.Title.FontSpec.FontColor = titleColor;
            myPane.XAxis.Scale.FontSpec.Size = 24;
            myPane.XAxis.Scale.FontSpec.FontColor = titleColor;
            myPane.XAxis.MajorTic.Color = titleColor;
            myPane.XAxis.MajorTic.IsInside = false;
            myPane.XAxis.MajorTic.IsOutside = false;
            myPane.XAxis.MajorTic.IsOpposite = false;
            switch (Common.TempUnit)
            {
                case "°C":
                    myPane.YAxis.Title.Text = "T[°C]";
                    break;
                case "°F":
                    myPane.YAxis.Title.Text = "T[°F]";
                    break;
                case "K":
                    myPane.YAxis.Title.Text = "T[K]";
                    break;
            }
            myPane.YAxis.MajorTic.IsOpposite = false;
            myPane.YAxis.MajorTic.IsInside = false;
            myPane.YAxis.MajorTic.IsOutside = false;
            myPane.YAxis.Title.FontSpec.FontColor = titleColor;
            myPane.YAxis.Scale.FontSpec.Size = 24;
            myPane.YAxis.MajorGrid.IsVisible = true;
            myPane.YAxis.MajorGrid.Color = lineColor;
            myPane.YAxis.MajorTic.Color = titleColor;
            myPane.YAxis.Title.FontSpec.Size = 26;
            myPane.YAxis.Title.FontSpec.IsAntiAlias = true;
            myPane.YAxis.Scale.FontSpec.FontColor = titleColor;
            myPane.YAxis.Type = AxisType.Linear;
            myPane.XAxis.Type = (AxisType)9;
            myPane.Title.Text = "";

            {
                LineItem myCurve = zedGraphControl.GraphPane.AddCurve("My Curve",
                    pointList, System.Drawing.Color.FromArgb(196, 250, 10));
                myCurve.Symbol = new Symbol(SymbolType.Circle, System.Drawing.Color.FromArgb(196, 250, 10));
            }
            myPane.Fill = new Fill(System.Drawing.Color.Black);

            myPane.XAxis.Color = titleColor;
            myPane.YAxis.Color = titleColor;
            myPane.Border.IsVisible = true;
            myPane.XAxis.Title.IsVisible = false;
            this.lblAxis.Content = "Pixel";
            this.lblAxis.Visibility = Visibility.Visible;
            zedGraphControl.AxisChange();
            zedGraphControl.Refresh();
        }

        /// <summary>
        /// Same plot as point(), but the curve has no markers. It is used for lines and
        /// point-to-point objects.
        /// </summary>
        public void line(ZedGraphControl zedGraphControl, List<float> DataList, int index)
        {
            zedGraphControl.GraphPane.CurveList.Clear();
            zedGraphControl.GraphPane.GraphObjList.Clear();

            System.Drawing.Color titleColor = System.Drawing.Color.FromArgb(173, 175, 178);
            System.Drawing.Color lineColor = System.Drawing.Color.FromArgb(122, 122, 122);

            PointPairList pointList = new PointPairList();
            for (int i = 0; i < DataList.Count; i++)
            {
                // The x value is the 1-based position along the object's sample list, and the y
                // value is the display-unit temperature.
                pointList.Add(i + 1, Common.GetTemp(DataList[i]));
            }

            GraphPane myPane = zedGraphControl.GraphPane;
            myPane.Chart.Fill.IsVisible = false;
            myPane.Chart.Border.IsVisible = false;
            myPane.Legend.IsVisible = false;
            myPane.XAxis.Title.FontSpec.Size = 26;
            myPane.XAxis.Title.FontSpec.IsAntiAlias = true;
            myPane.XAxis.Title.FontSpec.IsBold = false;
            myPane.XAxis.Title.FontSpec.FontColor = titleColor;
            myPane.XAxis.Scale.FontSpec.Size = 24;
            myPane.XAxis.Scale.FontSpec.FontColor = titleColor;
            myPane.XAxis.MajorTic.Color = titleColor;
            myPane.XAxis.MajorTic.IsInside = false;
            myPane.XAxis.MajorTic.IsOutside = false;
            myPane.XAxis.MajorTic.IsOpposite = false;
            switch (Common.TempUnit)
            {
                case "°C":
                    myPane.YAxis.Title.Text = "T[°C]";
                    break;
                case "°F":
                    myPane.YAxis.Title.Text = "T[°F]";
                    break;
                case "K":
                    myPane.YAxis.Title.Text = "T[K]";
                    break;
            }
            myPane.YAxis.MajorTic.IsOpposite = false;
            myPane.YAxis.MajorTic.IsInside = false;
            myPane.YAxis.MajorTic.IsOutside = false;
            myPane.YAxis.Title.FontSpec.FontColor = titleColor;
            myPane.YAxis.Scale.FontSpec.Size = 24;
            myPane.YAxis.MajorGrid.IsVisible = true;
            myPane.YAxis.MajorGrid.Color = lineColor;
            myPane.YAxis.MajorTic.Color = titleColor;
            myPane.YAxis.Title.FontSpec.Size = 26;
            myPane.YAxis.Title.FontSpec.IsAntiAlias = true;
            myPane.YAxis.Scale.FontSpec.FontColor = titleColor;
            myPane.YAxis.Type = AxisType.Linear;
            myPane.XAxis.Type = (AxisType)9;
            myPane.Title.Text = "";

            {
                LineItem myCurve = zedGraphControl.GraphPane.AddCurve("My Curve",
                    pointList, System.Drawing.Color.FromArgb(196, 250, 10));
                myCurve.Symbol = new Symbol(SymbolType.None, System.Drawing.Color.FromArgb(196, 250, 10));
            }
            myPane.Fill = new Fill(System.Drawing.Color.Black);

            myPane.XAxis.Color = titleColor;
            myPane.YAxis.Color = titleColor;
            myPane.Border.IsVisible = true;
            myPane.XAxis.Title.IsVisible = false;
            this.lblAxis.Content = "Pixel";
            this.lblAxis.Visibility = Visibility.Visible;
            zedGraphControl.AxisChange();
            zedGraphControl.Refresh();
        }
        #endregion
        #region ZedGraph-Rect
        /// <summary>
        /// Draws a five-bar histogram for a rectangle from raw AD values, with bin width adStep =
        /// (maxAD - minAD) / 5 in integer division. Example: AD 1000..1053 gives adStep 10; bins
        /// 0..3 take [1000,1010) through [1030,1040), and bin 4 takes everything from 1040 up to
        /// 1053. When the spread is under 5, adStep is 0 and every value lands in bin 4. An empty
        /// list throws from Max().
        /// </summary>
        public void RectGraph(ZedGraphControl zedGraphControl, List<int> DataList, float maxTemp, float minTemp, int[,] colorArray, int index)
        {
            zedGraphControl.GraphPane.CurveList.Clear();
            zedGraphControl.GraphPane.GraphObjList.Clear();
            //data
           
            PointPairList list0 = new PointPairList();
            PointPairList list1 = new PointPairList();
            PointPairList list2 = new PointPairList();
            PointPairList list3 = new PointPairList();
            PointPairList list4 = new PointPairList();


            // Palette entries are RGB triples; the bar fills below index up to 255, so the palette
            // needs 256 rows.
            List<System.Drawing.Color> colors = new List<System.Drawing.Color>();
            for (int i = 0; i < colorArray.GetLength(0); i++)
            {
                colors.Add(System.Drawing.Color.FromArgb(colorArray[i, 0], colorArray[i, 1], colorArray[i, 2]));
            }


         
            // The bars are placed at minTemp + k*tempStep for k = 0..3, and the last bar at
            // maxTemp. With min 20 and max 70, tempStep is 10, giving 20, 30, 40, 50 and 70.
            float tempStep = (maxTemp - minTemp) / 5;

            int maxAD = DataList.Max();
            int minAD = DataList.Min();
            int adStep = (maxAD - minAD) / 5;
            int c0 = 0;
            int c1 = 0;
            int c2 = 0;
            int c3 = 0;
            int c4 = 0;
            // Each value falls into the first half-open bin it fits. The final else catches the
            // top bin, including maxAD itself.
            foreach (ushort value in DataList)
            {
                if (minAD <= value && value < minAD + adStep)
                {
                    c0++;
                }
                else if (minAD + adStep <= value && value < minAD + adStep * 2)
                {
                    c1++;
                }
                else if (minAD + adStep * 2 <= value && value < minAD + adStep * 3)
                {
                    c2++;
                }
                else if (minAD + adStep * 3 <= value && value < minAD + adStep * 4)
                {
                    c3++;
                }
                else
                {
                    c4++;
                }
            }

            list0.Add(minTemp, c0);
            list1.Add(minTemp + tempStep, c1);
            list2.Add(minTemp + tempStep * 2, c2);
            list3.Add(minTemp + tempStep * 3, c3);
            list4.Add(maxTemp, c4);
            //setting

            System.Drawing.Color titleColor = System.Drawing.Color.FromArgb(173, 175, 178);

            GraphPane myPane = zedGraphControl.GraphPane;

            #region (old)
            myPane.Chart.Fill.IsVisible = false;
            myPane.Chart.Border.IsVisible = false;
            myPane.Legend.IsVisible = false;
            switch (Common.TempUnit)
            {
                case "°C":
                    myPane.XAxis.Title.Text = "T[°C]";
                    break;
                case "°F":
                    myPane.XAxis.Title.Text = "T[°F]";
                    break;
                case "K":
                    myPane.XAxis.Title.Text = "T[K]";
                    break;
            }
            myPane.XAxis.Title.FontSpec.Size = 24;
            myPane.XAxis.Title.FontSpec.IsAntiAlias = true;
            myPane.XAxis.Title.FontSpec.IsBold = false;
            myPane.XAxis.Title.FontSpec.FontColor = titleColor;
            myPane.XAxis.MajorTic.Color = titleColor;
            myPane.YAxis.MajorTic.Color = System.Drawing.Color.Red;
            myPane.XAxis.MajorTic.IsInside = false;
            myPane.XAxis.MajorTic.IsOutside = false;
            myPane.XAxis.MajorTic.IsOpposite = false;
            myPane.YAxis.MajorTic.IsOpposite = false;
            myPane.YAxis.MajorTic.IsInside = false;
            myPane.YAxis.MajorTic.IsOutside = false;
            myPane.YAxis.Title.IsVisible = true;
            myPane.XAxis.Scale.FontSpec.Size = 26;
            myPane.YAxis.Scale.FontSpec.Size = 26;
            myPane.YAxis.Scale.FontSpec.FontColor = titleColor;
            myPane.XAxis.Color = titleColor;
            myPane.YAxis.Color = titleColor;

            #endregion
            myPane.Title.Text = "  ";
            myPane.YAxis.Title.Text = "Pxl";
            myPane.YAxis.Title.FontSpec.Size = 26;
            myPane.YAxis.Title.FontSpec.FontColor = titleColor;
            myPane.YAxis.MajorGrid.IsVisible = true;
            myPane.YAxis.MajorGrid.Color = System.Drawing.Color.FromArgb(66, 65, 66);
            myPane.XAxis.Type = AxisType.Text;

            myPane.BarSettings.Type = BarType.Cluster;
            #region
            // Five temperature labels sit below the axis at x = 0.6 + i*0.175 in axis scale and y
            // = -5. Their text is the display-unit value of minTemp + tempStep*i, so with min 20
            // and max 70 they read 20.0, 30.0, 40.0, 50.0 and 60.0.
            TextObj[] textObj = new TextObj[5];
            //老版 5点值
            for (int i = 0; i < 5; i++)
            {
                textObj[i] = new TextObj();
                textObj[i].Text = Common.GetTemp(minTemp + tempStep * i).ToString("0.0");
                textObj[i].FontSpec.Size = 24;
                textObj[i].FontSpec.Border.IsVisible = false;
                textObj[i].FontSpec.Fill = new Fill(System.Drawing.Color.FromArgb(0, 225, 225, 225));
                textObj[i].FontSpec.FontColor = titleColor;
                //坐标位置
                textObj[i].Location = new Location(0.6 + i * 0.175, -5, CoordType.AxisXYScale);
                myPane.GraphObjList.Add(textObj[i]);
            }

            string[] labelText = new string[] { "1", "2", "3", "4", "5" };
            #endregion
            myPane.XAxis.Type = AxisType.Text;
            myPane.XAxis.Scale.FontSpec.FontColor = titleColor;
            myPane.XAxis.Title.IsVisible = false;
            BarItem myBar = myPane.AddBar("My Curve", list0, System.Drawing.Color.Red);
            // Each bar gets a three-colour gradient taken from its fifth of the palette, so the
            // histogram colours follow the current palette.
            myBar.Bar.Fill = new Fill(colors[10], colors[21], colors[43]);
            BarItem myBar2 = myPane.AddBar("My Curve2", list1, System.Drawing.Color.Red);
            myBar2.Bar.Fill = new Fill(colors[44], colors[66], colors[86]);
            BarItem myBar3 = myPane.AddBar("My Curve3", list2, System.Drawing.Color.GreenYellow);
            myBar3.Bar.Fill = new Fill(colors[87], colors[106], colors[126]);
            BarItem myBar4 = myPane.AddBar("My Curve4", list3, System.Drawing.Color.Gray);
            myBar4.Bar.Fill = new Fill(colors[127], colors[149], colors[169]);
            BarItem myBar5 = myPane.AddBar("My Curve5", list4, System.Drawing.Color.Green);
            myBar5.Bar.Fill = new Fill(colors[170], colors[192], colors[255]);

            myPane.Fill = new Fill(System.Drawing.Color.Black);
            this.lblAxis.Content = myPane.XAxis.Title.Text;
            this.lblAxis.Visibility = Visibility.Visible;
            zedGraphControl.AxisChange();
            zedGraphControl.Refresh();
        }
        #endregion

        /// <summary>
        /// 显示对比图
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnColorStats_Checked(object sender, RoutedEventArgs e)
        {
            // Shows the colour view and opens its popup in wifIR's bottom-right corner; the
            // Unchecked handler hides both again.
            gridColorView.Visibility = Visibility.Visible;
            PopupColorView.IsOpen = true;
        }

        /// <summary>
        /// 不显示对比图
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnColorStats_Unchecked(object sender, RoutedEventArgs e)
        {
            gridColorView.Visibility = Visibility.Collapsed;
            PopupColorView.IsOpen = false;
        }

        /// <summary>
        /// 透明度
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void slider_ValueChanged_1(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider's double value is rounded to an int transparency for irPic.
            irPic.IrTransparency = Convert.ToInt32(slider.Value);
        }

        /// <summary>
        /// IR图像
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnIR_Checked(object sender, RoutedEventArgs e)
        {
            // The mode is written, and the page marked unsaved, only when it actually changes. The
            // same button checked again in Page_Loaded or Popup handling therefore does not mark
            // the page unsaved. Pure IR and visible views disable the transparency slider and hide
            // the image-move controls.
            if (irPic.ImageShowType != (int)IRImageView.ImageType.IR)
            {
                irPic.ImageShowType = (int)IRImageView.ImageType.IR;
                IsSaved = false;
            }
            slider.IsEnabled = false;
            StackMove.Visibility = Visibility.Collapsed;
            PopupMove.IsOpen = false;
        }

        /// <summary>
        /// 可见光图像
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnVisible_Checked(object sender, RoutedEventArgs e)
        {
            if (irPic.ImageShowType != (int)IRImageView.ImageType.VISIBLE)
            {
                irPic.ImageShowType = (int)IRImageView.ImageType.VISIBLE;
                IsSaved = false;
            }
            slider.IsEnabled = false;
            StackMove.Visibility = Visibility.Collapsed;
            PopupMove.IsOpen = false;
        }

        /// <summary>
        /// 混合显示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnFusion_Checked(object sender, RoutedEventArgs e)
        {
            // Fusion shows the current transparency on the slider before enabling it, and opens
            // the move buttons at wifIR's top-right. btnPIP_Checked does the same for
            // picture-in-picture.
            if (irPic.ImageShowType != (int)IRImageView.ImageType.SYNTHESIS)
            {
                irPic.ImageShowType = (int)IRImageView.ImageType.SYNTHESIS;
                IsSaved = false;
            }
            slider.Value = irPic.IrTransparency;
            slider.IsEnabled = true;
            StackMove.Visibility = Visibility.Visible;
            PopupMove.IsOpen = true;
        }

        private void btnPIP_Checked(object sender, RoutedEventArgs e)
        {
            if (irPic.ImageShowType != (int)IRImageView.ImageType.PIP)
            {
                irPic.ImageShowType = (int)IRImageView.ImageType.PIP;
                IsSaved = false;
            }
            slider.Value = irPic.IrTransparency;
            slider.IsEnabled = true;
            StackMove.Visibility = Visibility.Visible;
            PopupMove.IsOpen = true;
        }

        /// <summary>
        /// Draws the graph for the selected row. Every pixel of the object comes from getAllPoint.
        /// Points, lines and point-to-point objects sample temperatures and plot a profile, while
        /// rectangles sample raw AD values for RectGraph. Afterwards the object becomes
        /// irPic.ClickObj and the image is repainted, so selecting in the list also highlights on
        /// the image. Nothing happens when no row is selected.
        /// </summary>
        public void UpdataZedGraph()
        {
            if (listView1.SelectedItem != null)
            {
                ListViewData listdata = (ListViewData)this.listView1.SelectedItem;

                DrawIRObj.IRDrawBaseObj BaseObj = (DrawIRObj.IRDrawBaseObj)listdata.IrDrawObj;
                var wfIR = (IRPictureBoxLibrary)wifIR.Child;


                switch (BaseObj.Type)
                {
                    case IRObjType.POINTTOPOINT:
                        {
                            zedPanel.Visibility = Visibility.Visible;
                            this.lblAxis.Visibility = Visibility.Visible;
                            IRPointToPointObj p2pobj = (IRPointToPointObj)BaseObj;
                            List<PointF> dataPoint = p2pobj.getAllPoint();
                            //获取像素点然后获取温度
                            List<float> dataTemp = new List<float>();
                            for (int i = 0; i < dataPoint.Count; i++)
                            {
                                // Pixel coordinates are rounded with Convert.ToInt32, halves to
                                // even, so 10.5 becomes 10 and 11.5 becomes 12.
                                dataTemp.Add(wfIR.IRImageLibrary.getPointTemp(Convert.ToInt32(dataPoint[i].X), Convert.ToInt32(dataPoint[i].Y)));
                            }

                            line(zedGraphControl, dataTemp, wfIR.ListPointToPoint[0].Index);
                        }
                        break;
                    case IRObjType.POINT:
                        {
                            zedPanel.Visibility = Visibility.Visible;
                            this.lblAxis.Visibility = Visibility.Visible;
                            IRPointObj pointobj = (IRPointObj)BaseObj;
                            List<PointF> dataPoint = pointobj.getAllPoint();
                            //获取像素点然后获取温度
                            List<float> dataTemp = new List<float>();
                            for (int i = 0; i < dataPoint.Count; i++)
                            {
                                dataTemp.Add(wfIR.IRImageLibrary.getPointTemp(Convert.ToInt32(dataPoint[i].X), Convert.ToInt32(dataPoint[i].Y)));
                            }

                            point(zedGraphControl, dataTemp, wfIR.ListPoint[0].Index);
                        }
                        break;
                    case IRObjType.LINE:
                        {
                            zedPanel.Visibility = Visibility.Visible;

                            IRLineObj lineobj = (IRLineObj)BaseObj;
                            List<PointF> dataPoint = lineobj.getAllPoint();
                            //获取像素点然后获取温度
                            List<float> dataTemp = new List<float>();
                            for (int i = 0; i < dataPoint.Count; i++)
                            {
                                dataTemp.Add(wfIR.IRImageLibrary.getPointTemp(Convert.ToInt32(dataPoint[i].X), Convert.ToInt32(dataPoint[i].Y)));
                            }

                            line(zedGraphControl, dataTemp, wfIR.ListLine[0].Index);
                        }
                        break;
                    case IRObjType.RECT:
                        {
                            zedPanel.Visibility = Visibility.Visible;
                            int[,] colorArray = wfIR.IRImageLibrary.ColorArray;
                            IRRectObj rectobj = (IRRectObj)BaseObj;
                            List<PointF> dataPoint = rectobj.getAllPoint();
                            //获取像素点然后获取温度
                            List<int> dataTemp = new List<int>();
                            foreach (var p in dataPoint)
                            {
                                dataTemp.Add(wfIR.IRImageLibrary.PointToAD(Convert.ToInt32(p.X), Convert.ToInt32(p.Y)));
                            }

                            // The histogram's temperature labels use the object's own max and min,
                            // while the bins use raw AD values.
                            RectGraph(zedGraphControl, dataTemp, rectobj.Tempobj.MaxTemp, rectobj.Tempobj.MinTemp, colorArray, rectobj.Index);
                        }
                        break;
                    default:
                        break;
                }

                wfIR.ClickObj = BaseObj;
                wfIR.Refresh();
            }
        }
        #region 对比栏

        private void listView1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdataZedGraph();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// Shared Checked handler for the palette and analysis radio buttons, told apart by Name.
        /// Palette buttons set irPic.ColorType 0..7, hide the analysis group and uncheck
        /// chk_Analysis1, which runs chk_Analysis1_Unchecked_1 and turns the overlay off. They then
        /// redraw the graph, whose histogram colours come from the palette. Analysis buttons check
        /// chk_Analysis1, pick a colour and mode (0 above/red, 1 between/yellow, 2 below/blue),
        /// remember the palette in ColorType and switch irPic to palette 2, the one btnGrey
        /// selects.
        /// </summary>
        private void btnIron_Checked(object sender, RoutedEventArgs e)
        {
            {
                IsSaved = false;
                System.Windows.Controls.RadioButton curr = sender as System.Windows.Controls.RadioButton;
                switch (curr.Name)
                {
                    case "btnIron":
                        this.GrpAnalysis.Visibility = Visibility.Collapsed;
                        ImgScrroll.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                        this.chk_Analysis1.IsChecked = false;
                        irPic.ColorType = 0;
                        UpdataZedGraph();
                        break;

                    case "btnRainbow":
                        this.GrpAnalysis.Visibility = Visibility.Collapsed;
                        ImgScrroll.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                        this.chk_Analysis1.IsChecked = false;
                        irPic.ColorType = 1;
                        UpdataZedGraph();
                        break;

                    case "btnGrey":
                        this.GrpAnalysis.Visibility = Visibility.Collapsed;
                        ImgScrroll.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                        this.chk_Analysis1.IsChecked = false;
                        irPic.ColorType = 2;
                        UpdataZedGraph();
                        break;

                    case "btnGreyInverted":
                        this.GrpAnalysis.Visibility = Visibility.Collapsed;
                        ImgScrroll.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                        this.chk_Analysis1.IsChecked = false;
                        irPic.ColorType = 3;
                        UpdataZedGraph();
                        break;

                    case "btnSepia":
                        this.GrpAnalysis.Visibility = Visibility.Collapsed;
                        ImgScrroll.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                        this.chk_Analysis1.IsChecked = false;
                        irPic.ColorType = 4;
                        UpdataZedGraph();
                        break;
                    case "btnBlue_Red":
                        this.GrpAnalysis.Visibility = Visibility.Collapsed;
                        ImgScrroll.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                        this.chk_Analysis1.IsChecked = false;
                        irPic.ColorType = 5;
                        UpdataZedGraph();
                        break;

                    case "btnHot_Cold":
                        this.GrpAnalysis.Visibility = Visibility.Collapsed;
                        ImgScrroll.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                        this.chk_Analysis1.IsChecked = false;
                        irPic.ColorType = 6;
                        UpdataZedGraph();
                        break;

                    case "btnFeather":
                        this.GrpAnalysis.Visibility = Visibility.Collapsed;
                        ImgScrroll.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                        this.chk_Analysis1.IsChecked = false;
                        irPic.ColorType = 7;
                        UpdataZedGraph();
                        break;

                    case "btnHigh":
                        this.GrpAnalysis.Visibility = Visibility.Visible;
                        ImgScrroll.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
                        this.chk_Analysis1.IsChecked = true;
                        this.ColorPicker1.SelectedColor = Colors.Red;
                        this.cbo_Analysis1.SelectedIndex = 0;
                        ColorType = irPic.ColorType;
                        irPic.ColorType = 2;
                        break;
                    case "btnBetween":
                        this.GrpAnalysis.Visibility = Visibility.Visible;
                        ImgScrroll.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
                        this.chk_Analysis1.IsChecked = true;
                        this.ColorPicker1.SelectedColor = Colors.Yellow;
                        this.cbo_Analysis1.SelectedIndex = 1;
                        ColorType = irPic.ColorType;
                        irPic.ColorType = 2;
                        break;
                    case "btnLow":
                        this.GrpAnalysis.Visibility = Visibility.Visible;
                        ImgScrroll.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
                        this.chk_Analysis1.IsChecked = true;
                        this.ColorPicker1.SelectedColor = Colors.Blue;
                        this.cbo_Analysis1.SelectedIndex = 2;
                        ColorType = irPic.ColorType;
                        irPic.ColorType = 2;
                        break;
                }

                // The colour bar is rebuilt for whichever palette is now active.
                SetLabelColorSpan();
            }

        }

        /// <summary>
        /// Syncs the radio buttons with the current state whenever the popup opens. Without
        /// analysis, the palette button matching irPic.ColorType is checked; with analysis, the
        /// high/between/low button matching cbo_Analysis1. Checking a button also runs
        /// btnIron_Checked.
        /// </summary>
        private void Popup1_Opened(object sender, EventArgs e)
        {
            if (chk_Analysis1.IsChecked == false)
            {
                switch (irPic.ColorType)
                {
                    case 0:
                        btnIron.IsChecked = true;
                        break;
                    case 1:
                        btnRainbow.IsChecked = true;
                        break;
                    case 2:
                        btnGrey.IsChecked = true;
                        break;
                    case 3:
                        btnGreyInverted.IsChecked = true;
                        break;
                    case 4:
                        btnSepia.IsChecked = true;
                        break;
                    case 5:
                        btnBlue_Red.IsChecked = true;
                        break;
                    case 6:
                        btnHot_Cold.IsChecked = true;
                        break;
                    case 7:
                        btnFeather.IsChecked = true;
                        break;
                }
            }
            else
            {
                switch (cbo_Analysis1.SelectedIndex)
                {
                    case 0:
                        btnHigh.IsChecked = true;
                        break;
                    case 1:
                        btnBetween.IsChecked = true;
                        break;
                    case 2:
                        btnLow.IsChecked = true;
                        break;
                }
            }
        }
        #endregion
        #region 删除/保存
        /// <summary>
        /// IsSaved turns true only on a true result. Exceptions are written to the log instead of
        /// being shown.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (irPic.SaveImage())
                    IsSaved = true;//a failed save leaves the page unsaved
            }
            catch (Exception ex)
            {
                logging mlog = new logging();
                mlog.WriterLine(ex.Message, true);
            }
        }

        #region new cbo_Analysis1_SelectionChanged
        /// <summary>
        /// A change of analysis mode is applied only while analysis is switched on. It updates
        /// overlay 0 and greys out the box whose threshold that mode ignores.
        /// </summary>
        private void cbo_Analysis1_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {

            if (chk_Analysis1.IsChecked == true)
            {
                EquAnalysisUpdata();
                BtnAnalysis1_IsEnable();
            }
        }

        /// <summary>
        /// EquAnalysisUpdata always sends the overlay as enabled, so this re-applies it with the
        /// current picker colour whether or not chk_Analysis1 is checked.
        /// </summary>
        private void cboColor_Analysis1_Unchecked_1(object sender, RoutedEventArgs e)
        {
            EquAnalysisUpdata();
        }

        private void chk_Analysis1_Checked_1(object sender, RoutedEventArgs e)
        {
            EquAnalysisUpdata();
            BtnAnalysis1_IsEnable();
        }

        /// <summary>
        /// Only overlay 0 is turned off, keeping its thresholds; both threshold boxes are disabled.
        /// </summary>
        private void chk_Analysis1_Unchecked_1(object sender, RoutedEventArgs e)
        {
            colorView1.UpataEqualTemp(0, false, Common.SetTemp(minAnalysis1.Num), Common.SetTemp(maxAnalysis1.Num), Colors.Transparent, EqualTempObj.EqualMode.Between);
            minAnalysis1.IsEnabled = false;
            maxAnalysis1.IsEnabled = false;
        }

        /// <summary>
        /// Above mode (index 0) uses only the lower threshold, so the max box is pinned to the
        /// image's rectangle max and greyed out. Below mode (index 2) pins the min box to the
        /// rectangle min instead. Between (index 1) enables both boxes.
        /// </summary>
        void BtnAnalysis1_IsEnable()
        {
            switch (cbo_Analysis1.SelectedIndex)
            {
                case 0:
                    maxAnalysis1.Num = Common.GetTemp(irPic.IRImageLibrary.RectMaxTemp);
                    maxAnalysis1.IsEnabled = false;
                    maxAnalysis1.Opacity = 0.6;
                    minAnalysis1.IsEnabled = true;
                    minAnalysis1.Opacity = 1;
                    break;
                case 2:
                    minAnalysis1.Num = Common.GetTemp(irPic.IRImageLibrary.RectMinTemp);
                    minAnalysis1.IsEnabled = false;
                    minAnalysis1.Opacity = 0.6;
                    maxAnalysis1.IsEnabled = true;
                    maxAnalysis1.Opacity = 1;
                    break;
                case 1:
                    maxAnalysis1.IsEnabled = true;
                    maxAnalysis1.Opacity = 1;
                    minAnalysis1.IsEnabled = true;
                    minAnalysis1.Opacity = 1;
                    break;
            }
        }

        /// <summary>
        /// Keeps the max box's floor 0.05 above the new minimum, measured in library units before
        /// converting back for display. For example, a min of 25.00 °C gives a max floor of 25.05
        /// °C.
        /// </summary>
        void minAnalysis1_NumChange()
        {
            maxAnalysis1.MinNum = Common.GetTemp(Common.SetTemp(minAnalysis1.Num) + 0.05f);

            if (chk_Analysis1.IsChecked == true)
            {
                EquAnalysisUpdata();
            }
        }

        /// <summary>
        /// The min box's ceiling follows the max box exactly, without the 0.05 gap.
        /// </summary>
        void maxAnalysis1_NumChange()
        {
            minAnalysis1.MaxNum = Common.GetTemp(Common.SetTemp(maxAnalysis1.Num));

            if (chk_Analysis1.IsChecked == true)
            {
                EquAnalysisUpdata();
            }
        }

        /// <summary>
        /// Pushes the analysis settings into overlay 0. The combo box background is set from the
        /// picker and its colour read back. The combo index maps to Above, Between or Less, and the
        /// thresholds are converted back to library units. Overlay 0 is always sent as enabled.
        /// </summary>
        void EquAnalysisUpdata()
        {
            EqualTempObj.EqualMode mode1 = EqualTempObj.EqualMode.Between;
            Color color1 = Colors.Transparent;
            cboColor_Analysis1.Background = new SolidColorBrush(ColorPicker1.SelectedColor);
            var cl1 = ((SolidColorBrush)cboColor_Analysis1.Background).Color;
            color1 = Color.FromArgb(cl1.A, cl1.R, cl1.G, cl1.B);
            switch (cbo_Analysis1.SelectedIndex)
            {
                case 0:
                    mode1 = EqualTempObj.EqualMode.Above;
                    break;
                case 1:
                    mode1 = EqualTempObj.EqualMode.Between;
                    break;
                case 2:
                    mode1 = EqualTempObj.EqualMode.Less;
                    break;
            }
            colorView1.UpataEqualTemp(0, true, Common.SetTemp(minAnalysis1.Num), Common.SetTemp(maxAnalysis1.Num), color1, mode1);
        }
        #endregion
        /// <summary>
        /// Reacts when overlay 0's thresholds change inside colorView1. If only Temp2 differs from
        /// the boxes, the max box follows it and the min box's ceiling becomes Temp2 - 0.1. If only
        /// Temp1 differs, the min box follows and the max floor becomes Temp1 + 0.1. Otherwise both
        /// boxes and both limits are rewritten. The comparisons use exact float equality after a
        /// SetTemp round trip.
        /// </summary>
        private void colorView_onIrEqualTempUpdata(uint fileHandle, string fileName, EqualTempObj eobj)
        {
            if (eobj.Index == 0)
            {
                if (Common.SetTemp(minAnalysis1.Num) == eobj.Temp1 && Common.SetTemp(maxAnalysis1.Num) != eobj.Temp2)
                {
                    minAnalysis1.MaxNum = Common.GetTemp(eobj.Temp2 - 0.1f);
                    maxAnalysis1.Num = Common.GetTemp(eobj.Temp2);
                }
                else if (Common.SetTemp(minAnalysis1.Num) != eobj.Temp1 && Common.SetTemp(maxAnalysis1.Num) == eobj.Temp2)
                {
                    maxAnalysis1.MinNum = Common.GetTemp(eobj.Temp1 + 0.1f);
                    minAnalysis1.Num = Common.GetTemp(eobj.Temp1);
                }
                else
                {
                    float maxT = eobj.Temp2;
                    minAnalysis1.Num = Common.GetTemp(eobj.Temp1);
                    minAnalysis1.MaxNum = Common.GetTemp(maxT - 0.1f);
                    maxAnalysis1.MinNum = Common.GetTemp(eobj.Temp1 + 0.1f);
                    maxAnalysis1.Num = Common.GetTemp(maxT);
                }
            }
        }
        #endregion
        #region Textnum值改变
        /// <summary>
        /// Page-level relays for edits made in the list's per-row number boxes. The constructor
        /// subscribes this page's own handlers to them.
        /// </summary>
        public delegate void TextNumChange(object sender);
        public event TextNumChange textNumChange;

        public delegate void TextNumReflChange(object sender);
        public event TextNumReflChange textNumReflChange;

        /// <summary>
        /// Forwards a row box's change, with that box as sender, to textNumChange subscribers.
        /// </summary>
        private void TextNum1_numChange(object sender)
        {
            if (textNumChange != null)
            {
                textNumChange(sender);
            }
        }

        private void TextNumRefl_numChange(object sender)
        {
            if (textNumReflChange != null)
            {
                textNumReflChange(sender);
            }
        }
        /// <summary>
        /// Applies a row's edited reflected temperature, distance, humidity and emissivity to its
        /// object. The object's own offset and ambient temperature are kept, and the distance is
        /// rounded and converted to metres as in TextNumEmiss_numChange. The row's temperature
        /// texts are then refreshed from the object. The sender must be a FrameworkElement whose
        /// DataContext is a ListViewData.
        /// </summary>
        private void PageImg_textNumReflChange(object sender)
        {
            ListViewData data = (sender as FrameworkElement).DataContext as ListViewData;

            DrawIRObj.IRDrawBaseObj BaseObj = data.IrDrawObj as DrawIRObj.IRDrawBaseObj;
            if (BaseObj != null)
            {
                if (data != null)
                {
                    // All four branches make the same call; types outside these four change
                    // nothing but still mark the page unsaved.
                    switch (BaseObj.Type)
                    {
                        case IRObjType.POINT:
                            {
                                DrawIRObj.IRPointObj irObj = BaseObj as DrawIRObj.IRPointObj;

                                var offset = irObj.Tempobj.Offset;
                                var refl = Common.SetTemp(data.RefTemp);
                                var distance = Common.GetLength(float.Parse((data.DistNum + 0.0001f).ToString("F2")), Common.LengthUnit, "m");
                                var hum = data.HumNum;
                                var env = irObj.Tempobj.Env;
                                Console.WriteLine(string.Format("setObjParameter:BaseObj:{0},listdata.Emis:{1},distance:{2},offset:{3},env:{4},hum:{5},refl:{6}", BaseObj, data.Emis, distance, offset, env, hum, refl));
                                irPic.setObjParameter(BaseObj, data.Emis, distance, offset, env, hum, refl);

                                data.AvgTemp = Common.GetTemp(BaseObj.Tempobj.AvgTemp).ToString("0.0") + Common.TempUnit;
                                data.MaxTemp = Common.GetTemp(BaseObj.Tempobj.MaxTemp).ToString("0.0") + Common.TempUnit;
                                data.MinTemp = Common.GetTemp(BaseObj.Tempobj.MinTemp).ToString("0.0") + Common.TempUnit;
                            }
                            break;
                        case IRObjType.LINE:
                            {
                                DrawIRObj.IRLineObj irObj = BaseObj as DrawIRObj.IRLineObj;

                                var offset = irObj.Tempobj.Offset;
                                var refl = Common.SetTemp(data.RefTemp);
                                var distance = Common.GetLength(float.Parse((data.DistNum + 0.0001f).ToString("F2")), Common.LengthUnit, "m");
                                var hum = data.HumNum;
                                var env = irObj.Tempobj.Env;
                                irPic.setObjParameter(BaseObj, data.Emis, distance, offset, env, hum, refl);

                                data.AvgTemp = Common.GetTemp(BaseObj.Tempobj.AvgTemp).ToString("0.0") + Common.TempUnit;
                                data.MaxTemp = Common.GetTemp(BaseObj.Tempobj.MaxTemp).ToString("0.0") + Common.TempUnit;
                                data.MinTemp = Common.GetTemp(BaseObj.Tempobj.MinTemp).ToString("0.0") + Common.TempUnit;
                            }
                            break;
                        case IRObjType.RECT:
                            {
                                DrawIRObj.IRRectObj irObj = BaseObj as DrawIRObj.IRRectObj;

                                var offset = irObj.Tempobj.Offset;
                                var refl = Common.SetTemp(data.RefTemp);
                                var distance = Common.GetLength(float.Parse((data.DistNum + 0.0001f).ToString("F2")), Common.LengthUnit, "m"); 
                                var hum = data.HumNum;
                                var env = irObj.Tempobj.Env;
                                irPic.setObjParameter(BaseObj, data.Emis, distance, offset, env, hum, refl);

                                data.AvgTemp = Common.GetTemp(BaseObj.Tempobj.AvgTemp).ToString("0.0") + Common.TempUnit;
                                data.MaxTemp = Common.GetTemp(BaseObj.Tempobj.MaxTemp).ToString("0.0") + Common.TempUnit;
                                data.MinTemp = Common.GetTemp(BaseObj.Tempobj.MinTemp).ToString("0.0") + Common.TempUnit;
                            }
                            break;
                        case IRObjType.POINTTOPOINT:
                            {
                                DrawIRObj.IRPointToPointObj irObj = BaseObj as DrawIRObj.IRPointToPointObj;

                                var offset = irObj.Tempobj.Offset;
                                var refl = Common.SetTemp(data.RefTemp);
                                var distance = Common.GetLength(float.Parse((data.DistNum + 0.0001f).ToString("F2")), Common.LengthUnit, "m");
                                var hum = data.HumNum;
                                var env = irObj.Tempobj.Env;
                                irPic.setObjParameter(BaseObj, data.Emis, distance, offset, env, hum, refl);

                                data.AvgTemp = Common.GetTemp(BaseObj.Tempobj.AvgTemp).ToString("0.0") + Common.TempUnit;
                                data.MaxTemp = Common.GetTemp(BaseObj.Tempobj.MaxTemp).ToString("0.0") + Common.TempUnit;
                                data.MinTemp = Common.GetTemp(BaseObj.Tempobj.MinTemp).ToString("0.0") + Common.TempUnit;
                            }
                            break;
                        default:
                            break;
                    }
                }

                IsSaved = false;
            }
        }

        /// <summary>
        /// Pressing a row's number box selects that row first, so the graph and irPic.ClickObj
        /// follow it. A sender that is not an LsvTextNum with a ListViewData context is ignored.
        /// </summary>
        void TextNum1_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                listView1.SelectedItem = (ListViewData)((LsvTextNum)sender).DataContext;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Same per-object update as PageImg_textNumReflChange, without the switch on object type.
        /// The sender's DataContext must be a ListViewData.
        /// </summary>
        private void PageImg_textNumChange(object sender)
        {
            //判断sender是哪个控件  sender.DataContext is ListViewData
            ListViewData data = (sender as FrameworkElement).DataContext as ListViewData;

            DrawIRObj.IRDrawBaseObj BaseObj = data.IrDrawObj as DrawIRObj.IRDrawBaseObj;
            if (BaseObj != null)
            {
                if (data != null)
                {

                    var offset = BaseObj.Tempobj.Offset;
                    var refl = Common.SetTemp(data.RefTemp);
                    var distance = Common.GetLength(float.Parse((data.DistNum + 0.0001f).ToString("F2")), Common.LengthUnit, "m");
                    var hum = data.HumNum;
                    var env = BaseObj.Tempobj.Env;
                    Console.WriteLine(string.Format("setObjParameter:BaseObj:{0},listdata.Emis:{1},distance:{2},offset:{3},env:{4},hum:{5},refl:{6}", BaseObj, data.Emis, distance, offset, env, hum, refl));
                    irPic.setObjParameter(BaseObj, data.Emis, distance, offset, env, hum, refl);

                    data.AvgTemp = Common.GetTemp(BaseObj.Tempobj.AvgTemp).ToString("0.0") + Common.TempUnit;
                    data.MaxTemp = Common.GetTemp(BaseObj.Tempobj.MaxTemp).ToString("0.0") + Common.TempUnit;
                    data.MinTemp = Common.GetTemp(BaseObj.Tempobj.MinTemp).ToString("0.0") + Common.TempUnit;
                }
                IsSaved = false;
            }
        }
        #endregion
        #region 滑动条滑动
        /// <summary>
        /// Lets the library pick its default level/span, then copies it into the labels with their
        /// handlers detached. It finally recomputes the slider and the colour bar from those
        /// labels.
        /// </summary>
        private void btn_Auto_Click(object sender, RoutedEventArgs e)
        {
            irPic.IRImageLibrary.DefaultLevel_Span();
            lblMin.numChange -= LblMin_numChange;
            lblMax.numChange -= LblMax_numChange;
            lblMax.Num = Common.GetTemp(irPic.IRImageLibrary.LevelSpanMaxTemp);
            lblMin.Num = Common.GetTemp(irPic.IRImageLibrary.LevelSpanMinTemp);
            lblMax.numChange += LblMax_numChange;
            lblMin.numChange += LblMin_numChange;
            rangeSlider_UpdateUI();
            SetLabelColorSpan();
        }
        /// <summary>
        /// Tells rangeSlider_ValueRouted which bounds to rewrite. A real slider event refreshes it
        /// from RangeSlider.RangeChangeMode, and code paths set it to 2 before calling with a null
        /// sender.
        /// </summary>
        public int RangeChangeMode = 0; //0:min  1:max  2:min+max
        private void btnUP_Click(object sender, RoutedEventArgs e)
        {
            // The four direction buttons each ask irPic for one offset step; they are shown only
            // in fusion and PIP modes.
            irPic.ImageOffsetUp();
        }

        private void btnDown_Click(object sender, RoutedEventArgs e)
        {
            irPic.ImageOffsetDown();
        }

        private void btnLeft_Click(object sender, RoutedEventArgs e)
        {
            irPic.ImageOffsetLeft();
        }

        private void btnRight_Click(object sender, RoutedEventArgs e)
        {
            irPic.ImageOffsetRight();
        }
        #endregion
        /// <summary>
        /// Restores one row's object to the file's parameters. Selecting the row first makes
        /// UpdataZedGraph set irPic.ClickObj to this row's object when the selection changes, and
        /// setClickObjParameter acts on that object. Humidity is passed as a percentage (Humid ×
        /// 100) and distance in stored units; the row shows the display-unit equivalents.
        /// </summary>
        private void btnRestore_Click_1(object sender, RoutedEventArgs e)
        {
            ListViewData listdata = ((System.Windows.Controls.Button)sender).DataContext as ListViewData;
            listView1.SelectedItem = listdata;

            DrawIRObj.IRDrawBaseObj BaseObj = irPic.ClickObj;
            if (BaseObj != null)
            {
                if (listdata != null)
                {
                    irPic.setClickObjParameter(Back_IRPara.Emiss, Back_IRPara.Dist, Back_IRPara.Offset, Back_IRPara.Env, Back_IRPara.Humid * 100, Back_IRPara.Reflec);
                    listdata.Emis = Back_IRPara.Emiss;
                    listdata.RefTemp = Common.GetTemp(Back_IRPara.Reflec);
                    listdata.HumNum = Convert.ToInt32(Back_IRPara.Humid * 100);
                    listdata.DistNum = Common.GetLength(Back_IRPara.Dist);
                    listdata.AvgTemp = Common.GetTemp(BaseObj.Tempobj.AvgTemp).ToString("0.0") + Common.TempUnit;
                    listdata.MaxTemp = Common.GetTemp(BaseObj.Tempobj.MaxTemp).ToString("0.0") + Common.TempUnit;
                    listdata.MinTemp = Common.GetTemp(BaseObj.Tempobj.MinTemp).ToString("0.0") + Common.TempUnit;
                }
            }

            IsSaved = false;
        }

        #region 键盘左右
        /// <summary>
        /// While wifIR has focus, each arrow key moves the selected object by one unit in that
        /// direction, and focus is put back on wifIR.
        /// </summary>
        private void Page_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
            if (wifIR.IsFocused)
            {
                switch (e.Key)
                {
                    case Key.Left:
                        irPic.updataSelectObjPos(-1, 0);
                        break;
                    case Key.Up:
                        irPic.updataSelectObjPos(0, -1);
                        break;
                    case Key.Right:
                        irPic.updataSelectObjPos(1, 0);
                        break;
                    case Key.Down:
                        irPic.updataSelectObjPos(0, 1);
                        break;
                    default:
                        break;
                }
                wifIR.Focus();
            }
        }

        private void Page_PreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {

        }
        #endregion

        #region 图像鼠标滑过位置
        /// <summary>
        /// When a line row is selected and the left button is up, draws a red vertical marker on
        /// the profile at the line sample nearest the mouse. Mouse coordinates are mapped to image
        /// pixels using the letterboxed scale min(W/IRw, H/IRh) and a centring offset. Example: a
        /// 320x240 image in an 800x500 control gives scale 2.083 and PicX 66.7, so the mouse at
        /// (400,250) maps to pixel (160,120).
        /// </summary>
        void IrPic_MouseMove(object sender, WinForms.MouseEventArgs e)
        {
            if (listView1.SelectedItem != null && e.Button != WinForms.MouseButtons.Left)
            {
                ListViewData listdata = (ListViewData)this.listView1.SelectedItem;

                DrawIRObj.IRDrawBaseObj BaseObj = (DrawIRObj.IRDrawBaseObj)listdata.IrDrawObj;

                if (BaseObj.Type == IRObjType.LINE)
                {
                    double calSizeW = irPic.Width * 1.0 / irPic.IRImageLibrary.FilePara.IR_Width;
                    double calSizeH = irPic.Height * 1.0 / irPic.IRImageLibrary.FilePara.IR_Height;
                    double PicX = 0;
                    double PicY = 0;
                    if (calSizeW > calSizeH)
                    {
                        PicX = (irPic.Width - irPic.IRImageLibrary.FilePara.IR_Width * calSizeH) / 2;
                        calSizeW = calSizeH;
                    }
                    else
                    {
                        PicY = (irPic.Height - irPic.IRImageLibrary.FilePara.IR_Height * calSizeW) / 2;
                        calSizeH = calSizeW;
                    }

                    double x = (e.X - PicX) / calSizeW;
                    double y = (e.Y - PicY) / calSizeH;

                    // Only a mouse position inside the line's area moves the marker.
                    if (BaseObj.isContainsPoint((float)x, (float)y))
                    {
                        List<PointF> dataPoint = BaseObj.getAllPoint();
                        int Index = -1;
                        double MinOffset = 65535;
                        //获取像素点然后获取温度
                        for (int i = 0; i < dataPoint.Count; i++)
                        {
                            double offset = Math.Sqrt(Math.Pow((dataPoint[i].X - x), 2) + Math.Pow((dataPoint[i].Y - y), 2));
                            if (offset < MinOffset)
                            {
                                Index = i;
                                MinOffset = offset;
                            }
                        }
                        System.Drawing.Color LineColor = System.Drawing.Color.Red;
                        // The box is drawn at Index + 1, matching the 1-based x values of line(),
                        // and spans the whole current Y scale. GraphObjList is cleared first so
                        // only one marker is shown.
                        BoxObj box = new BoxObj(Index + 1, zedGraphControl.GraphPane.YAxis.Scale.Max, 0.001, zedGraphControl.GraphPane.YAxis.Scale.Max - zedGraphControl.GraphPane.YAxis.Scale.Min, LineColor, LineColor);
                        box.Fill = new Fill(LineColor);
                        box.ZOrder = ZOrder.F_BehindGrid;
                        zedGraphControl.GraphPane.GraphObjList.Clear();
                        zedGraphControl.GraphPane.GraphObjList.Add(box);
                        zedGraphControl.Refresh();
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// Finds the hosting MainWindow and asks it to close this image page. The page must sit
        /// inside a MainWindow, because the result is used without a null check.
        /// </summary>
        private void BtnCloseImg_Click(object sender, RoutedEventArgs e)
        {
            MainWindow MainwindowRef = null;
            DependencyObject obj = VisualTreeHelper.GetParent(this);

            while ((!(obj is MainWindow)) && (obj != null))
            {
                obj = VisualTreeHelper.GetParent(obj);
            }

            MainwindowRef = obj as MainWindow;
            MainwindowRef.PageImageClose();
        }

        void txtFusion_numChange()
        {
            // Percentage back to a factor, so 150 becomes 1.5.
            irPic.ZoomVisibleImage = txtFusion.Num / 100;
        }

        #region 双击放大图框
        private void zedGraphControl_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Shows the same ZedGraphControl in a resizable modal ZoomData window with the current
            // axis title. Once the dialog closes, the control is set again as zedPanel's child.
            ZoomData zoomData = new ZoomData(zedGraphControl);
            zoomData.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            zoomData.WindowState = WindowState.Normal;
            zoomData.Background = new SolidColorBrush(System.Windows.Media.Colors.Black);
            zoomData.ResizeMode = ResizeMode.CanResize;
            GraphPane myPane = zedGraphControl.GraphPane;
            zoomData.lblAxis.Content = myPane.XAxis.Title.Text;
            zoomData.lblAxis.Visibility = Visibility.Visible;
            zoomData.ShowDialog();
            zedPanel.Child = zedGraphControl;
        }

        #endregion

        private void rangeSlider_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-click toggles between the Auto and Full ranges. The choice is stored in the
            // user data's Reserved byte, which the constructor reads next time, by copying
            // IRBaseData, changing it and assigning it back. Only the slider positions are
            // recomputed; the labels and level/span stay the same.
            RangeMode = (RangeMode == (int)IRMeterLibrary.IRObject.IR_Range_Mode.Auto) ? (int)IRMeterLibrary.IRObject.IR_Range_Mode.Full : (int)IRMeterLibrary.IRObject.IR_Range_Mode.Auto;
            if (irPic.userData != null)
            {
                IRMeterLibrary.IRObject.IR_UserBasic_Struct userBasic = irPic.userData.IRBaseData;
                userBasic.Reserved = (byte)RangeMode;
                irPic.userData.IRBaseData = userBasic;
            }
            rangeSlider_UpdateUI();
            Console.WriteLine("rangeSlider_MouseDoubleClick");
        }

        /// <summary>
        /// Slider ranges in library units: Auto is the header extremes ±10, Full is the library's
        /// MinRange/MaxRange. RangeMode picks which pair rangeSlider_UpdateUI,
        /// rangeSlider_ValueRouted and RangeSlider_PressChanged use.
        /// </summary>
        public float AutoMinRange = 0;
        public float AutoMaxRange = 0;
        public float FullMinRange = 0;
        public float FullMaxRange = 0;
        public int RangeMode = (int)IRMeterLibrary.IRObject.IR_Range_Mode.Auto;
        /// <summary>
        /// Turns the label temperatures into slider percentages of the active range. A min below
        /// the range clamps to 0 and a max above it to 100. Example: range 10..90 with lblMin 30
        /// and lblMax 95 gives (30-10)*100/80 = 25 and 100. ValueChange is detached so that moving
        /// the thumbs here does not run rangeSlider_ValueRouted.
        /// </summary>
        void rangeSlider_UpdateUI()
        {
            float minRange = 0;
            float maxRange = 0;
            float range = 0;

            if (RangeMode == (int)IRMeterLibrary.IRObject.IR_Range_Mode.Auto)
            {
                minRange = AutoMinRange;
                maxRange = AutoMaxRange;
            }
            else
            {
                minRange = FullMinRange;
                maxRange = FullMaxRange;
            }

            range = maxRange - minRange;
            rangeSlider.ValueChange -= rangeSlider_ValueRouted;
            rangeSlider.LowerValue = Common.SetTemp(lblMin.Num) - minRange >= 0 ? (Common.SetTemp(lblMin.Num) - minRange) * 100 / range : 0;
            rangeSlider.UpperValue = Common.SetTemp(lblMax.Num) - maxRange <= 0 ? (Common.SetTemp(lblMax.Num) - minRange) * 100 / range : 100;
            rangeSlider.ValueChange += rangeSlider_ValueRouted;
        }
        #region 滑块改变事件
        /// <summary>
        /// 滑块改变事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rangeSlider_ValueRouted(object sender, RoutedEventArgs e)
        {
            // Only a real slider event (non-null sender) reads the mode from
            // RangeSlider.RangeChangeMode; code that calls with null has set RangeChangeMode
            // itself.
            if(sender != null)
            {
                RangeChangeMode = RangeSlider.RangeChangeMode;
            }

            System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
            float minRange = 0;
            float maxRange = 0;
            float range = 0;

            if (RangeMode == (int)IRMeterLibrary.IRObject.IR_Range_Mode.Auto)
            {
                minRange = AutoMinRange;
                maxRange = AutoMaxRange;
            }
            else
            {
                minRange = FullMinRange;
                maxRange = FullMaxRange;
            }

            // Percentages become temperatures as minRange + value*range/100; on range 10..90 a
            // lower value of 25 gives 30. Callers that pass null detach the label handlers first,
            // so these label writes do not loop back into rangeSlider_UpdateUI.
            range = maxRange - minRange;
            switch (RangeChangeMode)
            {
                case 0: //min
                    double minT = minRange + rangeSlider.LowerValue * range / 100;
                    this.lblMin.Num = Common.GetTemp((float)minT);
                    break;
                case 1: //max
                    double maxT = minRange + rangeSlider.UpperValue * range / 100;
                    this.lblMax.Num = Common.GetTemp((float)maxT);
                    break;
                case 2: //min+max
                    double minV = minRange + rangeSlider.LowerValue * range / 100;
                    double maxV = minRange + rangeSlider.UpperValue * range / 100;
                    this.lblMin.Num = Common.GetTemp((float)minV);
                    this.lblMax.Num = Common.GetTemp((float)maxV);
                    break;
            }
            // The library always gets both bounds, read back from the labels in library units,
            // followed by a colour bar rebuild.
            irPic.IRImageLibrary.SetLevel_Span(Common.SetTemp(lblMin.Num), Common.SetTemp(lblMax.Num));
            this.SetLabelColorSpan();
            sw.Stop();
            Console.WriteLine($"--------------------------------------rangeSlider_ValueRouted:min:{minRange},max:{maxRange},time:{sw.ElapsedMilliseconds}");
        }

        /// <summary>
        /// A typed minimum goes to the library, the colour bar and the slider thumbs.
        /// LblMax_numChange does the same for a typed maximum.
        /// </summary>
        private void LblMin_numChange()
        {
            irPic.IRImageLibrary.SetLevel_Span(Common.SetTemp(lblMin.Num), Common.SetTemp(lblMax.Num));
            this.SetLabelColorSpan();
            rangeSlider_UpdateUI();
        }

        private void LblMax_numChange()
        {

            irPic.IRImageLibrary.SetLevel_Span(Common.SetTemp(lblMin.Num), Common.SetTemp(lblMax.Num));
            this.SetLabelColorSpan();
            rangeSlider_UpdateUI();
        }
        #endregion
        #region 标尺鼠标事件
        private void color_MouseMove(object sender, MouseEventArgs e)
        {
            // The tooltip follows the pointer 25 units above it and shows a linear interpolation
            // between the labels. Example: min 20, max 60 and a bar 400 high give 30.0 at y = 100.
            // pos is taken in the bar's own rotated coordinates.
            Point pos = e.GetPosition(color);
            PopupColor1.IsOpen = true;
            PopupColor1.PlacementRectangle = new Rect(0, pos.Y - 25, 100, 100);
            double currentTemp = lblMin.Num + (lblMax.Num - lblMin.Num) * (pos.Y / color.ActualHeight);
            lblColor1.Content = $"{currentTemp.ToString("F1")} {lblMin.Unit}";
                
        }

        private void color_MouseLeave(object sender, MouseEventArgs e)
        {
            PopupColor1.IsOpen = false;
        }

        private void rangeSlider_MouseLeave(object sender, MouseEventArgs e)
        {
            Console.WriteLine("rangeSlider_MouseLeave");
            PopupRange.IsOpen = false;
        }


        private void RangeSlider_PressChanged(object sender, EventArgs e)
        {

            // The boxed int sender chooses the thumb: 0 is the lower one, anything else the upper
            // one.
            int mode = (int)sender; //0:min  1:max
            Point pos = Mouse.GetPosition(rangeSlider);
            PopupRange.IsOpen = true;
            PopupRange.PlacementRectangle = new Rect(pos.X, 0, 100, 100);

            float minRange = 0;
            float maxRange = 0;
            float range = 0;
            if (RangeMode == (int)IRMeterLibrary.IRObject.IR_Range_Mode.Auto)
            {
                minRange = AutoMinRange;
                maxRange = AutoMaxRange;
            }
            else
            {
                minRange = FullMinRange;
                maxRange = FullMaxRange;
            }

            range = maxRange - minRange;

            // The same percentage-to-temperature mapping as rangeSlider_ValueRouted, but only for
            // display: neither the labels nor the library change here.
            float minT = (float)(minRange + (range * rangeSlider.LowerValue * 0.01));
            float maxT = (float)(minRange + (range * rangeSlider.UpperValue * 0.01));

            if (mode == 0)
            {
                lblRange.Content = $"{Common.GetTemp(minT, "°C").ToString("F1")} {Common.TempUnit}";
            }
            else
            {
                lblRange.Content = $"{Common.GetTemp(maxT, "°C").ToString("F1")} {Common.TempUnit}";
            }
        }
        #endregion
        /// <summary>
        /// Edits the clicked object's colour, and for points also its label direction, in a modal
        /// DirectionWindow. The old values are saved first because a point's direction is written
        /// live through DirectionChange while the dialog is open. Cancelling restores the saved
        /// values. For lines, rectangles and point-to-point objects the direction part is hidden
        /// and the window is 140 high.
        /// </summary>
        private void IrPic_MouseDoubleClick(object sender, WinForms.MouseEventArgs e)
        {
            MainWindow MainwindowRef = null;
            DependencyObject obj = VisualTreeHelper.GetParent(this);

            while ((!(obj is MainWindow)) && (obj != null))
            {
                obj = VisualTreeHelper.GetParent(obj);
            }

            MainwindowRef = obj as MainWindow;

            DrawIRObj.IRDrawBaseObj BaseObj = irPic.ClickObj;

            if (BaseObj != null)
            {
                switch(BaseObj.Type)
                {
                    case IRObjType.POINT:
                        int oldIndex1 = (int)BaseObj.IRDirection;
                        byte oldR1 = BaseObj.R;
                        byte oldG1 = BaseObj.G;
                        byte oldB1 = BaseObj.B;
                        // Direction and colour are given to the dialog as its starting selection.
                        win = new DirectionWindow(oldIndex1, oldR1, oldG1, oldB1);
                        win.Owner = MainwindowRef;
                        // Live preview: every direction change in the dialog is applied and
                        // repainted at once through Win_DirectionChange.
                        win.DirectionChange += Win_DirectionChange;
                        if (win.ShowDialog() == true)
                        {
                            BaseObj.IRDirection = (IRDirection)win.resultIndex;
                            BaseObj.R = win.objR;
                            BaseObj.G = win.objG;
                            BaseObj.B = win.objB;
                            irPic.Invalidate();
                        }
                        else
                        {
                            BaseObj.IRDirection = (IRDirection)oldIndex1;
                            BaseObj.R = oldR1;
                            BaseObj.G = oldG1;
                            BaseObj.B = oldB1;
                            irPic.Invalidate();
                        }
                        break;
                    case IRObjType.LINE:
                    case IRObjType.RECT:
                    case IRObjType.POINTTOPOINT:
                        int oldIndex = (int)BaseObj.IRDirection;
                        byte oldR = BaseObj.R;
                        byte oldG = BaseObj.G;
                        byte oldB = BaseObj.B;

                        win = new DirectionWindow(oldIndex, oldR, oldG, oldB);
                        win.lblDirecitonTitle.Visibility = Visibility.Collapsed;
                        win.gridDirectionTitle.Visibility = Visibility.Collapsed;
                        win.Height = 140;
                        win.Owner = MainwindowRef;

                        if (win.ShowDialog() == true)
                        {
                            BaseObj.R = win.objR;
                            BaseObj.G = win.objG;
                            BaseObj.B = win.objB;
                            irPic.Invalidate();
                        }
                        else
                        {
                            BaseObj.R = oldR;
                            BaseObj.G = oldG;
                            BaseObj.B = oldB;
                            irPic.Invalidate();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Writes the dialog's current direction into the clicked point and repaints. Non-point
        /// objects and a null ClickObj are ignored; IrPic_MouseDoubleClick puts the old direction
        /// back if the dialog is cancelled.
        /// </summary>
        private void Win_DirectionChange(object sender, EventArgs e)
        {
            DrawIRObj.IRDrawBaseObj BaseObj = irPic.ClickObj;
            
            if (BaseObj != null)
            {
                if(BaseObj.Type == IRObjType.POINT)
                {
                    DrawIRObj.IRPointObj pointObj = BaseObj as DrawIRObj.IRPointObj;
                    pointObj.IRDirection = (IRDirection)win.resultIndex;
                    irPic.Invalidate();
                }

            }
        }

        private void btnLeftRotate_Click(object sender, RoutedEventArgs e)
        {
            // Rotation buttons ask irPic to turn the image left or right.
            irPic.ImageRotateLeft();
        }

        private void btnRightRotate_Click(object sender, RoutedEventArgs e)
        {
            irPic.ImageRotateRight();
        }
    }
}

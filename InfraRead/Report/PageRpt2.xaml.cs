/*
 * Builds one printable report page for a single infrared image file, laid out as movable blocks on
 * a designer surface. The constructors prepare the data table and the info panel, set the slot
 * rectangles in `coordinate` and set the default checkbox states. The first `OnRender` opens the
 * file with `IRPictureBoxLibrary`, fills temperatures, info and the colour bar through
 * `InitIRComponent`, renders the IR, visible and fused bitmaps, and pushes them into any blocks
 * already on the designer. Each checkbox adds or removes a `DesignerComponent` whose content is
 * named "PART_…", and those names are how every later lookup finds a block. `DynamicLayout` stacks
 * the fused, info, comment and data blocks vertically. `GetCoordinate` saves block positions into
 * `coordinate`, so a block that is removed and added again comes back where it was.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WPFDesigner;

using IRImageView;
using IRImageView.DrawIRObj;
using IRMeterLibrary;

using Bitmap = System.Drawing.Bitmap;
using Brush = System.Windows.Media.Brush;
using Image = System.Windows.Controls.Image;
using Path = System.IO.Path;
using Size = System.Drawing.Size;


namespace TelmeRa
{
    /// <summary>
    /// PageRpt2.xaml 的互動邏輯
    /// </summary>
    public partial class PageRpt2 : Page
    {
        /// <summary>
        /// Palette copied from the image library in `InitIRComponent`; the brush for the colour bar
        /// is built separately by `SetLabelColorSpan`.
        /// </summary>
        private int[,] colorArray;
        /// <summary>
        /// Lower end of the temperature span, formatted with one decimal and the unit suffix, for
        /// the IR block's colour bar label.
        /// </summary>
        private string min;
        /// <summary>
        /// Upper end of the temperature span, formatted the same way as `min`.
        /// </summary>
        private string max;
        /// <summary>
        /// Vertical gradient made from the first 256 palette rows; the IR block rotates it by 180
        /// degrees when it shows it.
        /// </summary>
        private Brush irImagBrush;

        /// <summary>
        /// Scaled IR rendering (at most 200×200) produced on the first render; it stays null until
        /// then, so blocks created earlier show no picture.
        /// </summary>
        public Bitmap IRImage;
        /// <summary>
        /// Scaled visible-light rendering; it stays null when the file has no visible image.
        /// </summary>
        public Bitmap VisibleImage;
        public Bitmap FuseImage;
        public ListView IRObjData;
        public IrImageInfo IRInfo;

        /// <summary>
        /// Design surface that holds every report block; it is added to `canvas` on the first
        /// render and taken off again by `Dispose`.
        /// </summary>
        public Designer designer = new Designer();
        public string ImgPath = null;
        /// <summary>
        /// Starts true and is only cleared inside the constructors, so the default setup in each
        /// constructor always runs once.
        /// </summary>
        private bool IsFirstOpen = true;
        public  List<Object> contentList = new List<object>();

        /// <summary>
        /// Text copied into a comment block when `chk_Comment` is checked; changing it later does
        /// not update a block that already exists.
        /// </summary>
        public string Comment = "";

        public delegate void DeleteHandler(object sender);
        /// <summary>
        /// Raised by the delete button with this page as sender; the page does not remove itself.
        /// </summary>
        public event DeleteHandler Delete;

        /// <summary>
        /// Slot rectangles keyed 1–6: 1 IR, 2 visible, 3 info, 4 comment, 5 data, 6 fused. Only
        /// keys 1, 2 and 6 are read when a block is added; all six are written by `GetCoordinate`.
        /// </summary>
        public Dictionary<int, Rect> coordinate = new Dictionary<int, Rect>();

        /// <summary>
        /// Gates the one-time file loading in `OnRender`, so later renders do not reopen the image.
        /// </summary>
        public bool IsFirseInit = true;

        /// <summary>
        /// Save time from the file header, formatted as text; it is stamped onto the IR rendering
        /// when `Common.IrDateStr` is set.
        /// </summary>
        public string dateStr = "";

        /// <summary>
        /// Creates the page with the default layout. `ImgPath` must be set before the first render,
        /// because `OnRender` opens the file from it.
        /// </summary>
        public PageRpt2(string path)
        {
            InitializeComponent();
            ImgPath = path;
            // Both parts are only built here; their data is filled later in `InitIRComponent`,
            // after `OnRender` has opened the file.
            InitIRObj();
            InitIR();

            if (IsFirstOpen)
            {
                //IR
                coordinate.Add(1, new Rect(45, 80, 250, 200));
                //可视图像
                coordinate.Add(2, new Rect(300, 80, 250, 200));
                //红外图像信息
                coordinate.Add(3, new Rect(300, 40, 510, 100));
                //备注
                coordinate.Add(4, new Rect(300, 40, 510, 100));
                //数据
                coordinate.Add(5, new Rect(300, 40, 510, 600));
                //融合图像
                coordinate.Add(6, new Rect(45, 300, 180, 200));

                // Default selection: the IR, visible, info and data blocks are on, and the comment
                // and fused blocks are off.
                this.chk_VL.IsChecked = true;
                this.chk_INF.IsChecked = true;
                this.chk_Data.IsChecked = true;
                this.chk_Comment.IsChecked = false;
                this.chk_Fuse.IsChecked = false;
                this.chk_IR.IsChecked = true;

                IsFirstOpen = false;
            }
        }

        /// <summary>
        /// Creates the page with a layout supplied by the caller. The dictionary is kept by
        /// reference, so when `GetCoordinate` writes to it the caller's copy changes too. It must
        /// contain keys 1, 2 and 6, or adding the IR, visible or fused block throws
        /// `KeyNotFoundException`.
        /// </summary>
        public PageRpt2(string path,Dictionary<int,Rect> coordinates)
        {
            InitializeComponent();
            ImgPath = path;
            InitIRObj();
            InitIR();

            if (IsFirstOpen)
            {
                this.coordinate = coordinates;

                this.chk_VL.IsChecked = true;
                this.chk_INF.IsChecked = true;
                this.chk_Data.IsChecked = true;
                this.chk_Comment.IsChecked = false;
                this.chk_Fuse.IsChecked = false;
                this.chk_IR.IsChecked = true; 

                IsFirstOpen = false;
            }
        }

        /// <summary>
        /// Copies the display settings into the opened image and derives everything that depends on
        /// the data: the colour bar range, the measurement table, the info panel, the gradient
        /// brush and the date string. `irPic` must already have a file open.
        /// </summary>
        public void InitIRComponent(IRPictureBoxLibrary irPic)
        {
            // A `Common.TempUnit` that matches none of the three cases leaves the library's
            // current temperature type unchanged.
            switch (Common.TempUnit)
            {
                case "°C": irPic.IrTempType = global::IRImageView.TempType.Celsius; break;
                case "K": irPic.IrTempType = global::IRImageView.TempType.Kelvin; break;
                case "°F": irPic.IrTempType = global::IRImageView.TempType.Fahrenheit; break;
            }

            irPic.ShowTemp = Common.ShowTemp;//显示温度
            irPic.ShowDefaulGlobal = true;//显示默认对象温度
            irPic.ShowRectMaxTemp = Common.ShowMaxTemp;//显示最大温度
            irPic.ShowRectMinTemp = Common.ShowMinTemp;//显示最小温度
            irPic.ShowIrObjType = global::IRImageView.IRObjShowType.All;//显示红外对象类型
            irPic.ImageShowType = (int)ImageType.IR;//主对象显示图像类型(0红外图像, 1可见光图像,2图像融合)
            colorArray = irPic.IRImageLibrary.ColorArray; //获取色带值
            // Span limits are passed through `Common.GetTemp`, then formatted with one decimal and
            // the unit suffix appended.
            max = Common.GetTemp(irPic.IRImageLibrary.LevelSpanMaxTemp).ToString("F1") + Common.TempUnit;
            min = Common.GetTemp(irPic.IRImageLibrary.LevelSpanMinTemp).ToString("F1") + Common.TempUnit; ;

            InitIRObjData(irPic);
            InitIRInfo(irPic);
            irImagBrush = this.SetLabelColorSpan(irPic);

            // `Save_Time` must match exactly 14 digits in year-month-day-hour-minute-second order;
            // any other text makes `ParseExact` throw `FormatException`, which nothing here
            // catches.
            DateTime dateTime = DateTime.ParseExact(irPic.IRImageLibrary.FilePara.Save_Time, 
                "yyyyMMddHHmmss", System.Globalization.CultureInfo.CurrentCulture);

            // `DateTime.ToString()` with no format uses the current culture's default date and
            // time pattern.
            this.dateStr = dateTime.ToString().Trim();
        }


        /// <summary>
        /// Builds the measurement table once per page. It has a fixed width of 510 and starts at
        /// (40, 480); its height is set later from the number of objects. Its styles and column
        /// headers come from resources, so they must be reachable from this page.
        /// </summary>
        public void InitIRObj()
        {
      
            this.IRObjData = new System.Windows.Controls.ListView();
            IRObjData.Style = (Style)this.FindResource("ReportListView");
            IRObjData.ItemContainerStyle = (Style)this.FindResource("ReportDataListViewItem");
            // `DynamicLayout`, `GetCoordinate`, `InitIRObjData` and the uncheck handler all find
            // the table block by this name.
            IRObjData.Name = "PART_Data";

            GridView gridView = new GridView();
            gridView.ColumnHeaderContainerStyle = (Style)this.FindResource("ReportGridViewColumnHeader");
            //编号
            GridViewColumn colNo = new GridViewColumn();
            colNo.Header = this.FindResource("rpt_No").ToString();
            colNo.Width = 36;
            // Every column binds by property name to `ListViewData`, which `InitIRObjData` fills
            // with text that is already formatted.
            colNo.DisplayMemberBinding = new Binding("Name");

            //最高温
            GridViewColumn colMaxTemp = new GridViewColumn();
            colMaxTemp.Header = this.FindResource("rpt_MaxTemp").ToString();
            colMaxTemp.Width = 65;
            colMaxTemp.DisplayMemberBinding = new Binding("MaxTemp");

            //最低温
            GridViewColumn colMinTemp = new GridViewColumn();
            colMinTemp.Header = this.FindResource("rpt_MinTemp").ToString();
            colMinTemp.Width = 65;
            colMinTemp.DisplayMemberBinding = new Binding("MinTemp");

            //平均温
            GridViewColumn colAvgTemp = new GridViewColumn();
            colAvgTemp.Header = this.FindResource("rpt_AvgTemp").ToString();
            colAvgTemp.Width = 65;
            colAvgTemp.DisplayMemberBinding = new Binding("AvgTemp");

            //发射率
            GridViewColumn colEmiss = new GridViewColumn();
            colEmiss.Header = this.FindResource("rpt_Emiss").ToString();
            colEmiss.Width = 65;
            colEmiss.DisplayMemberBinding = new Binding("Emis");

            //反射温
            GridViewColumn colRefTemp = new GridViewColumn();
            colRefTemp.Header = this.FindResource("rpt_RefTemp").ToString();
            colRefTemp.Width = 65;
            colRefTemp.DisplayMemberBinding = new Binding("Show_RefTemp");

            //距离
            GridViewColumn colDistance = new GridViewColumn();
            colDistance.Header = this.FindResource("rpt_Distance").ToString();
            colDistance.Width = 80;
            colDistance.DisplayMemberBinding = new Binding("Distance");

            //湿度
            GridViewColumn colHum = new GridViewColumn();
            colHum.Header = this.FindResource("rpt_Hum").ToString();
            colHum.Width = 65;
            colHum.DisplayMemberBinding = new Binding("Hum");

            // The humidity column is added before the distance column, so the table shows the
            // columns in this order rather than the order they are declared in.
            gridView.Columns.Add(colNo);
            gridView.Columns.Add(colMaxTemp);
            gridView.Columns.Add(colMinTemp);
            gridView.Columns.Add(colAvgTemp);
            gridView.Columns.Add(colEmiss);
            gridView.Columns.Add(colRefTemp);
            gridView.Columns.Add(colHum);
            gridView.Columns.Add(colDistance);

            IRObjData.View = gridView;

            IRObjData.Width = 510;
            // A disabled table cannot be selected or scrolled; it only shows values.
            IRObjData.IsEnabled = false;
            // Top is 315 + 165 = 480. `DynamicLayout` overwrites this value whenever it runs while
            // the table is on the designer.
            IRObjData.SetValue(Canvas.TopProperty, 315 + 165.0);
            IRObjData.SetValue(Canvas.LeftProperty, 40.0);

        }

        /// <summary>
        /// Creates the info panel with a fixed size of 510×100 at (40, 300); `InitIRInfo` fills its
        /// labels later.
        /// </summary>
        public void InitIR()
        {
            IRInfo = new IrImageInfo();
            IRInfo.Name = "PART_INF";
            IRInfo.Width = 510;
            IRInfo.Height = 100;
            IRInfo.SetValue(Canvas.TopProperty, 300.0);
            IRInfo.SetValue(Canvas.LeftProperty, 40.0);
        }

        /// <summary>
        /// Turns every measurement object of the opened image into one table row. Points come
        /// first, then lines, then point-to-point distances, then rectangles. Each row is named
        /// with a letter for its kind (P, L, D, R) followed by the object's `Index`.
        /// </summary>
        public void InitIRObjData(IRPictureBoxLibrary irPic){
            ObservableCollection<ListViewData> listData = new ObservableCollection<ListViewData>();

           

            foreach (var obj in irPic.ListPoint)
            {
                ListViewData irData = new ListViewData();

                irData.Name = "P" + obj.Index.ToString();
                irData.Index = obj.Key;
              
                // Temperatures go through `Common.GetTemp` and are formatted with one decimal plus
                // the unit suffix, the same as the info panel.
                irData.AvgTemp = Common.GetTemp(obj.Tempobj.AvgTemp).ToString("0.0") + Common.TempUnit;
                irData.MaxTemp = Common.GetTemp(obj.Tempobj.MaxTemp).ToString("0.0") + Common.TempUnit;
                irData.MinTemp = Common.GetTemp(obj.Tempobj.MinTemp).ToString("0.0") + Common.TempUnit;

                // The raw converted value is kept next to its unit and its display string, so
                // other code can use the reflected temperature as a number.
                irData.RefTemp = Common.GetTemp(obj.Tempobj.Reflec);
                irData.RefTempUnit = Common.TempUnit;
                irData.Show_RefTemp = irData.RefTemp.ToString("0.0") + irData.RefTempUnit;

                // Humidity is rounded to a whole number and shown with a percent sign.
                irData.Hum = obj.Tempobj.Humid.ToString("F0") + "%";
                irData.Distance = Common.GetLength(obj.Tempobj.Dist).ToString("0.0") + Common.LengthUnit;
               
                irData.Type = (int)obj.Type;

                // Emissivity is stored as it comes from the object, without any conversion.
                irData.Emis = obj.Tempobj.Eess;

                listData.Add(irData);
            }

            foreach (var obj in irPic.ListLine)
            {
                ListViewData irData = new ListViewData();

                irData.Name = "L" + obj.Index.ToString();
                irData.Index = obj.Key;
                irData.AvgTemp = Common.GetTemp(obj.Tempobj.AvgTemp).ToString("0.0") + Common.TempUnit;
                irData.MaxTemp = Common.GetTemp(obj.Tempobj.MaxTemp).ToString("0.0") + Common.TempUnit;
                irData.MinTemp = Common.GetTemp(obj.Tempobj.MinTemp).ToString("0.0") + Common.TempUnit;


                irData.RefTemp = Common.GetTemp(obj.Tempobj.Reflec);
                irData.RefTempUnit = Common.TempUnit;
                irData.Show_RefTemp = irData.RefTemp.ToString("0.0") + irData.RefTempUnit;

                irData.Hum = obj.Tempobj.Humid.ToString("F0") + "%";
                irData.Distance = Common.GetLength(obj.Tempobj.Dist).ToString("0.0") + Common.LengthUnit;
               
                irData.Type = (int)obj.Type;
                irData.Emis = obj.Tempobj.Eess;

                listData.Add(irData);
            }

            foreach (var obj in irPic.ListPointToPoint)
            {
                ListViewData irData = new ListViewData();

                irData.Name = "D" + obj.Index.ToString();
                irData.Index = obj.Key;
                irData.AvgTemp = Common.GetTemp(obj.Tempobj.AvgTemp).ToString("0.0") + Common.TempUnit;
                irData.MaxTemp = Common.GetTemp(obj.Tempobj.MaxTemp).ToString("0.0") + Common.TempUnit;
                irData.MinTemp = Common.GetTemp(obj.Tempobj.MinTemp).ToString("0.0") + Common.TempUnit;

                irData.RefTemp = Common.GetTemp(obj.Tempobj.Reflec);
                irData.RefTempUnit = Common.TempUnit;
                irData.Show_RefTemp = irData.RefTemp.ToString("0.0") + irData.RefTempUnit;

                irData.Hum = obj.Tempobj.Humid.ToString("F0") + "%";
                irData.Distance = Common.GetLength(obj.Tempobj.Dist).ToString("0.0") + Common.LengthUnit;

                irData.Type = (int)obj.Type;

                irData.Emis = obj.Tempobj.Eess;


                listData.Add(irData);
            }

            foreach (var obj in irPic.ListRect)
            {
                ListViewData irData = new ListViewData();

                irData.Name = "R" + obj.Index.ToString();
                irData.Index = obj.Key;
                irData.AvgTemp = Common.GetTemp(obj.Tempobj.AvgTemp).ToString("0.0") + Common.TempUnit;
                irData.MaxTemp = Common.GetTemp(obj.Tempobj.MaxTemp).ToString("0.0") + Common.TempUnit;
                irData.MinTemp = Common.GetTemp(obj.Tempobj.MinTemp).ToString("0.0") + Common.TempUnit;

                irData.RefTemp = Common.GetTemp(obj.Tempobj.Reflec);
                irData.RefTempUnit = Common.TempUnit;
                irData.Show_RefTemp = irData.RefTemp.ToString("0.0") + irData.RefTempUnit;

                irData.Hum = obj.Tempobj.Humid.ToString("F0") + "%";
                irData.Distance = Common.GetLength(obj.Tempobj.Dist).ToString("0.0") + Common.LengthUnit;

                irData.Type = (int)obj.Type;

                irData.Emis = obj.Tempobj.Eess;

                listData.Add(irData);
            }

            // Creates a new collection on each call, so a second call replaces the rows instead of
            // adding to them.
            this.IRObjData.ItemsSource = listData;
            //設置高度
            this.IRObjData.Height = (irPic.ListPoint.Count + irPic.ListLine.Count + irPic.ListPointToPoint.Count + irPic.ListRect.Count) * 40;

            // The block on the designer does not follow the table's height by itself, so the new
            // height is copied onto the component named "PART_Data" if it is already present.
            var enumerator = designer.GetEnumerator();
            while (enumerator.MoveNext()){
                var name = (enumerator.Current.Content as FrameworkElement).Name;
                if (name == "PART_Data"){
                    enumerator.Current.SetValue(FrameworkElement.HeightProperty, this.IRObjData.Height);
                }
            }

        }

        /// <summary>
        /// Fills the info panel from the file header, the parameter block and the library's region
        /// temperatures. It also uses `ImgPath` for the file name.
        /// </summary>
        public void InitIRInfo(IRPictureBoxLibrary irPic) {

            IRMeterLibrary.IR160struct._IR_Para_Setup irPara = irPic.IRImageLibrary.IrParaSetupAll();
            IRMeterLibrary.IR160struct.IR_Header_t irHeader = irPic.IRImageLibrary.IRHeader;
            IRMeterLibrary.IR160struct.File_Para_t filePara = irPic.IRImageLibrary.FilePara;

            IRInfo.lblFileName.Content = Path.GetFileName(ImgPath);
            
            // The formatted time is split at its first space into a date part and a time part.
            string datetime = Common.GetTime(filePara.Save_Time);
            try
            {
                // If the text has no space, index 1 throws, and both labels show "---" instead.
                IRInfo.lblDataSaveTime.Content = datetime.Split(' ')[0];
                IRInfo.lblHourSaveTime.Content = datetime.Split(' ')[1];
            }
            catch
            {
                IRInfo.lblDataSaveTime.Content = "---" ;
                IRInfo.lblHourSaveTime.Content = "---";
            }      
     
            IRInfo.lblMaxTemp.Content = Common.GetTemp(irPic.IRImageLibrary.RectMaxTemp).ToString("F1") + Common.TempUnit;
            IRInfo.lblMinTemp.Content = Common.GetTemp(irPic.IRImageLibrary.RectMinTemp).ToString("F1") + Common.TempUnit;
            // The header stores emissivity as an integer scaled by 100; for example, 95 becomes
            // 0.95.
            IRInfo.lblEmiss.Content = ((float)irHeader.Emiss / 100);
            // The stored value is divided by 10 and then 100 is subtracted before `GetTemp` is
            // applied; for example, 1250 becomes 25.0. Reflected temperature on the next lines
            // uses the same scale.
            IRInfo.lblAmbient.Content = Common.GetTemp((float)irHeader.Env / 10 - 100).ToString("0.0") + Common.TempUnit;
            IRInfo.lblHum.Content = irHeader.Humid.ToString() + "%";
            IRInfo.lblReflect.Content = Common.GetTemp((float)irHeader.Ref_Temp / 10 - 100).ToString("0.0") + Common.TempUnit;
            IRInfo.lblDistance.Content = Common.GetLength(irPara.Dist).ToString("F1") + Common.LengthUnit;

        }

        /// <summary>
        /// Adds the block that belongs to the checked box. The IR, visible and fused blocks take
        /// their size and position from `coordinate`. The info, comment and data blocks are placed
        /// by `DynamicLayout` instead.
        /// </summary>
        private void RPT_Checked(object sender, RoutedEventArgs e)
        {
            var item = sender as CheckBox;

            switch (item.Name) {
                case "chk_IR": 
                      ReportIRImage ir = new ReportIRImage();
                      ir.Name = "PART_IR";
                      // Before the first render `IRImage` is still null, so the block starts
                      // empty; `OnRender` fills it later by looking it up by name.
                      if (IRImage != null) {
                        ir.IRImg.Source = Common.makeSmallImage(IRImage, IRImage.Width, IRImage.Height);
                      }
                      ir.color.Background = irImagBrush;
                      // Turning the vertical gradient by 180 degrees reverses its direction, so
                      // the palette runs the other way along the bar.
                      RotateTransform rotateTransform = new RotateTransform(180);
                      ir.color.LayoutTransform = rotateTransform;
                      ir.lblMin.Content = min;
                      ir.lblMax.Content = max;
                      ir.Width = coordinate[1].Width;
                      ir.Height = coordinate[1].Height;
                      ir.SetValue(Canvas.TopProperty, coordinate[1].Y); ;
                      ir.SetValue(Canvas.LeftProperty, coordinate[1].X);
                      DesignerComponent iicomponent = new DesignerComponent ((FrameworkElement)ir);
                                      
                                    iicomponent.CanMove = true;
                                    iicomponent.CanHResize = true;
                                    iicomponent.CanVResize = true;

                                    // Only the IR block reacts to a double-click, which reopens
                                    // the source file in the main window.
                                    ir.MouseLeftButtonDown += Img_MouseLeftButtonDown;
                                    designer.Add(iicomponent);
                      break;
                case "chk_VL":
                      ReportVisImage vl = new ReportVisImage();
                      vl.Name = "PART_VL";
                      if (VisibleImage != null) {
                          vl.VisImg.Source = Common.makeSmallImage(VisibleImage, VisibleImage.Width, VisibleImage.Height);
                      }
                      vl.Width = coordinate[2].Width;
                      vl.Height = coordinate[2].Height;
                      vl.SetValue(Canvas.TopProperty, coordinate[2].Y); ;
                      vl.SetValue(Canvas.LeftProperty, coordinate[2].X);
                      DesignerComponent vlcomponent = new DesignerComponent((FrameworkElement)vl);

                                        vlcomponent.CanMove = true;
                                        vlcomponent.CanHResize = true;
                                        vlcomponent.CanVResize = true;

                                        designer.Add(vlcomponent);
                      break;
                case "chk_INF":
                      // Wraps the shared `IRInfo` instance, so checking this box again puts back
                      // the same panel with the same contents.
                      DesignerComponent imgcomponent = new DesignerComponent((FrameworkElement)IRInfo);
                                    imgcomponent.CanMove = false;
                                    imgcomponent.CanHResize = false;
                                    imgcomponent.CanVResize = false;

                                    designer.Add(imgcomponent);

                        // Adding the info block moves the comment and data blocks down, so the
                        // stack is recomputed.
                        DynamicLayout();
                        break;
                case "chk_Data":
                
                    
                      // Wraps the shared table instance, so its rows and height are kept when the
                      // block is removed and added again.
                      DesignerComponent idcomponent = new DesignerComponent((FrameworkElement)IRObjData);
                                        idcomponent.CanMove = false;
                                        idcomponent.CanHResize = false;
                                        idcomponent.CanVResize = false;

                                        designer.Add(idcomponent);

                                        DynamicLayout();
                      break;
                case "chk_ImgT":
                          break;
                case "chk_ItemT":

                      // This static picture has no name, so no lookup by name finds it, and the
                      // uncheck case for `chk_ItemT` leaves it in place.
                      Image imgItemT = new Image();
                      BitmapImage bitmapItemT = new BitmapImage(new System.Uri("pack://application:,,,/Resource/ItemT.png"));
                      imgItemT.Source = bitmapItemT;
                      imgItemT.Width = 500;
                      imgItemT.Height = 120;
                      imgItemT.SetValue(Canvas.TopProperty, 300.0);
                      imgItemT.SetValue(Canvas.LeftProperty, 40.0);
                      DesignerComponent compitt = new DesignerComponent((FrameworkElement)imgItemT);
                          compitt.CanMove = false;
                          compitt.CanHResize = false;
                          compitt.CanVResize = false;

                          designer.Add(compitt);

                      break;
                case "chk_Comment":
                      CommentControl comment = new CommentControl();
                      comment.Name = "PART_COMMENT";
                      comment.Width = 510;
                      comment.Height = 100;
                      comment.SetValue(Canvas.TopProperty, 300.0);
                      comment.SetValue(Canvas.LeftProperty, 40.0);
                      // The comment text is copied once, when the block is created.
                      comment.txtComment.Text = this.Comment;
                      DesignerComponent com = new DesignerComponent((FrameworkElement)comment);
                      // The comment block can be moved and stretched in height only;
                      // `DynamicLayout` still resets its top position whenever it runs.
                      com.CanMove = true;
                      com.CanHResize = false;
                      com.CanVResize = true;
                      designer.Add(com);
                      DynamicLayout();


                      break;
                case "chk_Fuse": 
                      ReportFuseImage fuse = new ReportFuseImage();
                      fuse.Name = "PART_FUSE";
                      if (FuseImage != null) {
                          fuse.VisImg.Source = Common.makeSmallImage(FuseImage, FuseImage.Width, FuseImage.Height);
                      }
                      // The size and left position come from slot 6. `DynamicLayout`, which runs
                      // right after, always resets the top to 300.
                      fuse.Width = coordinate[6].Width;
                      fuse.Height = coordinate[6].Height;
                      fuse.SetValue(Canvas.TopProperty, coordinate[6].Y); ;
                      fuse.SetValue(Canvas.LeftProperty,coordinate[6].X);
                      DesignerComponent fusecomponent = new DesignerComponent((FrameworkElement)fuse);
                                        fusecomponent.CanMove = true;
                                        fusecomponent.CanHResize = true;
                                        fusecomponent.CanVResize = true;

                                        designer.Add(fusecomponent);
                                        DynamicLayout();
                      break;
            }           
        }

        /// <summary>
        /// On a double-click, walks up the visual tree to the hosting `MainWindow` and opens this
        /// page's file there. The page must sit inside a `MainWindow`; otherwise `mWindow` is null
        /// when `OpenFile` is called.
        /// </summary>
        private void Img_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                MainWindow mWindow = null;

                DependencyObject parent = VisualTreeHelper.GetParent(this);
                while (!(parent is MainWindow) && parent != null)
                    parent = VisualTreeHelper.GetParent(parent);

                mWindow = parent as MainWindow;
                mWindow.OpenFile(ImgPath);

                Debug.WriteLine("Img_MouseLeftButtonDown");
            }
        }

        /// <summary>
        /// Stacks the fused, info, comment and data blocks down from a top of 300, using fixed
        /// heights of 200, 110 and 110. It adds a height only when the matching box is checked. For
        /// example, with the fused and info boxes checked and the comment box unchecked, the data
        /// block goes to 300 + 200 + 110 = 610. The IR and visible blocks are not moved.
        /// </summary>
        public void DynamicLayout() {
            var enumerator = designer.GetEnumerator();
            double VL_height = 200;
            double INF_height = 110;
            double Comment_Height = 110;
            while (enumerator.MoveNext())
            {

                var name = (enumerator.Current.Content as FrameworkElement).Name;
                // The fused block is always the first in the stack, so any top it was dragged to
                // is replaced here.
                if (name == "PART_FUSE")
                {
                    enumerator.Current.SetValue(Canvas.TopProperty, 300.0);
                }
                if (name == "PART_INF")
                {
                    double top = 300.0;
                    if (this.chk_Fuse.IsChecked == true)
                        top += VL_height;
                    enumerator.Current.SetValue(Canvas.TopProperty, top);
                }
                if (name == "PART_COMMENT")
                {
                    double top = 300.0;
                    if (this.chk_Fuse.IsChecked == true)
                        top += VL_height;
                    if (this.chk_INF.IsChecked == true)
                        top += INF_height;
                    enumerator.Current.SetValue(Canvas.TopProperty, top);
                }
                if (name == "PART_Data")
                {
                    double top = 300.0;
                    if (this.chk_Fuse.IsChecked == true)
                        top += VL_height;
                    if (this.chk_INF.IsChecked == true)
                        top += INF_height;
                    if (this.chk_Comment.IsChecked == true)
                        top += Comment_Height;
                    enumerator.Current.SetValue(Canvas.TopProperty, top);
                }

               }

        }

        /// <summary>
        /// Writes the current position and size of each block on the designer into its `coordinate`
        /// slot. Slots whose block is not present keep their old rectangle. `Canvas.Left` and
        /// `Canvas.Top` must hold doubles for the casts to succeed.
        /// </summary>
        public void GetCoordinate()
        {
            var enumerator = designer.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var name = (enumerator.Current.Content as FrameworkElement).Name;

                if (name == "PART_IR")
                {
                    Rect rect = new Rect();
                    rect.X = (double)enumerator.Current.GetValue(Canvas.LeftProperty);
                    rect.Y = (double)enumerator.Current.GetValue(Canvas.TopProperty);
                    rect.Width = enumerator.Current.Width;
                    rect.Height = enumerator.Current.Height;
                    coordinate[1] = rect;
                }

                if (name == "PART_VL")
                {
                    Rect rect = new Rect();
                    rect.X = (double)enumerator.Current.GetValue(Canvas.LeftProperty);
                    rect.Y = (double)enumerator.Current.GetValue(Canvas.TopProperty);
                    rect.Width = enumerator.Current.Width;
                    rect.Height = enumerator.Current.Height;
                    coordinate[2] = rect;
                }

                if (name == "PART_INF")
                {
                    Rect rect = new Rect();
                    rect.X = (double)enumerator.Current.GetValue(Canvas.LeftProperty);
                    rect.Y = (double)enumerator.Current.GetValue(Canvas.TopProperty);
                    rect.Width = enumerator.Current.Width;
                    rect.Height = enumerator.Current.Height;
                    coordinate[3] = rect;
                }

                if (name == "PART_COMMENT")
                {
                    Rect rect = new Rect();
                    rect.X = (double)enumerator.Current.GetValue(Canvas.LeftProperty);
                    rect.Y = (double)enumerator.Current.GetValue(Canvas.TopProperty);
                    rect.Width = enumerator.Current.Width;
                    rect.Height = enumerator.Current.Height;
                    coordinate[4] = rect;
                }

                if (name == "PART_Data")
                {
                    Rect rect = new Rect();
                    rect.X = (double)enumerator.Current.GetValue(Canvas.LeftProperty);
                    rect.Y = (double)enumerator.Current.GetValue(Canvas.TopProperty);
                    rect.Width = enumerator.Current.Width;
                    rect.Height = enumerator.Current.Height;
                    coordinate[5] = rect;
                }

                if (name == "PART_FUSE")
                {
                    Rect rect = new Rect();
                    rect.X = (double)enumerator.Current.GetValue(Canvas.LeftProperty);
                    rect.Y = (double)enumerator.Current.GetValue(Canvas.TopProperty);
                    rect.Width = enumerator.Current.Width;
                    rect.Height = enumerator.Current.Height;
                    coordinate[6] = rect;
                }
            }
        }

        /// <summary>
        /// Saves every block's position first, so the block being removed can be added again at the
        /// same place. It then removes the first component whose name matches the box.
        /// </summary>
        private void RPT_Unchecked(object sender, RoutedEventArgs e)
        {
            //获取坐标
            GetCoordinate();
            var item = sender as CheckBox;
            switch (item.Name){
                  case "chk_IR":
                      var irEnumerator = designer.GetEnumerator();
                      while (irEnumerator.MoveNext()) {
                        var name = (irEnumerator.Current.Content as FrameworkElement).Name;
                        if (name == "PART_IR")
                        {
                            // The loop ends right after `Remove`, instead of moving the same
                            // enumerator on over a collection that has just changed.
                            var remove = designer.Remove(irEnumerator.Current);
                            System.Console.WriteLine(remove);
                            break;
                        }
                      }
                      break;
                  case "chk_VL":
                      var vlEnumerator = designer.GetEnumerator();
                      while (vlEnumerator.MoveNext()){
                        var name = (vlEnumerator.Current.Content as FrameworkElement).Name;
                        if (name == "PART_VL")
                        {
                            designer.Remove(vlEnumerator.Current);
                            break;
                        }
                      }
                      break;
                  case "chk_INF":
                      var infEnumerator = designer.GetEnumerator();
                      while (infEnumerator.MoveNext())
                      {
                          var name = (infEnumerator.Current.Content as FrameworkElement).Name;
                          if (name == "PART_INF")
                          {
                              designer.Remove(infEnumerator.Current);
                              break;
                          }
                      }

                      // Removing the info, comment or fused block frees vertical space, so the
                      // stack is recomputed; removing the IR, visible or data block does not
                      // change the stack.
                      DynamicLayout();
                      break;
                  case "chk_Data":
                      var dataEnumerator = designer.GetEnumerator();
                      while (dataEnumerator.MoveNext()){
                        var name = (dataEnumerator.Current.Content as FrameworkElement).Name;
                        if (name == "PART_Data")
                        {
                           designer.Remove(dataEnumerator.Current);
                           break;
                        }
                      }
                      break;
                  case "chk_ImgT":
                      break;
                  case "chk_ItemT":
                      break;
                  case "chk_Comment":
                      var commentEnumerator = designer.GetEnumerator();
                      while (commentEnumerator.MoveNext())
                      {
                          var name = (commentEnumerator.Current.Content as FrameworkElement).Name;
                          if (name == "PART_COMMENT")
                          {
                              designer.Remove(commentEnumerator.Current);
                              break;
                          }
                      }

                      DynamicLayout();
                      break;
                  case "chk_Fuse":

                      var fuseEnumerator = designer.GetEnumerator();
                      while (fuseEnumerator.MoveNext()){
                        var name = (fuseEnumerator.Current.Content as FrameworkElement).Name;
                        if (name == "PART_FUSE")
                        {
                            designer.Remove(fuseEnumerator.Current);
                            break;
                        }
                      }
                      DynamicLayout();
                      break;
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Only raises `Delete`; clearing the page is left to whoever handles the event.
        /// </summary>
        private void btn_delete_Click(object sender, RoutedEventArgs e) {
            if(Delete!=null)
                Delete(this);

        }

        /// <summary>
        /// Removes components one at a time, each time through a new enumerator, until the designer
        /// is empty. It then drops the page's references to the rendered images, the info panel and
        /// the table.
        /// </summary>
        public void DeleteEvent() {
            bool remove = true;
            while (remove)
            {
                var enumerator = this.designer.GetEnumerator();
                if (enumerator.MoveNext())
                {
                    this.designer.Remove(enumerator.Current);
                }
                else {
                    remove = false;
                }
            }
            this.IRImage = null;
            this.VisibleImage = null;
            this.IRInfo = null;
            this.IRObjData = null;
            Debug.WriteLine("DeleteEvent");
        }

        /// <summary>
        /// Builds a vertical gradient from the palette. It reads rows 0–255, so the palette needs
        /// at least 256 rows, or `colorList[i]` throws. Each channel must be between 0 and 255, or
        /// `Convert.ToByte` throws `OverflowException`.
        /// </summary>
        public System.Windows.Media.Brush SetLabelColorSpan(IRPictureBoxLibrary irPic) {

            int[,] color = irPic.IRImageLibrary.ColorArray;

            List<System.Windows.Media.Color> colorList = new List<System.Windows.Media.Color>();
            for (int i = 0; i < color.GetLength(0); i++)
            {
                colorList.Add(System.Windows.Media.Color.FromRgb(Convert.ToByte(color[i, 0]),
                    Convert.ToByte(color[i, 1]), Convert.ToByte(color[i, 2])));
            }

            GradientStopCollection gradientStopCollection = new GradientStopCollection();
            for (int i = 0; i < 256; i++)
            {
                // Stop offsets rise in steps of 0.0039, so the last stop, for row 255, sits at
                // about 0.9945 rather than exactly 1.
                gradientStopCollection.Add(new GradientStop(colorList[i], i * 0.0039));
            }

            // An angle of 90 degrees makes the gradient run from top to bottom.
            Brush b = new System.Windows.Media.LinearGradientBrush(gradientStopCollection, 90);

            return b;
        }


        /// <summary>
        /// The file is loaded in the first render pass, not in the constructor. That pass opens the
        /// image, derives all text and brushes, renders the three bitmaps and then refreshes any
        /// blocks that were added while the images were still null.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            Console.WriteLine("OnRender");

            if (IsFirseInit)
            {
                // The 600×600 size is the working size used for rendering; the output is scaled
                // down to 200×200 afterwards.
                var irPic = new IRPictureBoxLibrary();
                irPic.Width = 600;
                irPic.Height =600;
                irPic.OpenImage(ImgPath);
                // The flag is cleared before the rest of the work, so if that work throws, it is
                // not tried again on a later render.
                IsFirseInit = false;

                InitIRComponent(irPic);

                // The designer goes onto the canvas only here, so blocks added earlier by the
                // checkboxes only appear once this pass has run.
                this.canvas.Children.Add(this.designer);

                //显示红外图像
                {
                    irPic.ShowTemp = Common.ShowTemp;//显示温度
                    irPic.ShowDefaulGlobal = true;//显示默认对象温度
                    irPic.ShowRectMaxTemp = Common.ShowMaxTemp;//显示最大温度
                    irPic.ShowRectMinTemp = Common.ShowMinTemp;//显示最小温度
                    irPic.DefaultDrawIRobjColor = ColorTranslator.FromHtml(Common.DefaultObjColor);
                    irPic.TextSize = (float)Common.FontSize;
                    irPic.ShowIrObjType = IRImageView.IRObjShowType.All;//显示红外对象类型
                    irPic.ImageShowType = (int)ImageType.IR;//主对象显示图像类型(0红外图像, 1可见光图像,2图像融合)

                    if (Common.IrDateStr)
                    {
                        // The drawing is cloned and the clone is disposed once it has been cut to
                        // the image size and scaled, so the kept `IRImage` does not depend on it.
                        Bitmap tmp = (Bitmap)irPic.GetIRDrawImageHasDate(this.dateStr).Clone();
                        IRImage = Common.makeSmallBitmap(Common.CutIRImage(tmp, irPic.IrImage.Width, irPic.IrImage.Height), 200, 200);
                        tmp.Dispose();
                    }
                    else
                    {
                        Bitmap tmp = (Bitmap)irPic.GetIRDrawImage().Clone();
                        IRImage = Common.makeSmallBitmap(Common.CutIRImage(tmp, irPic.IrImage.Width, irPic.IrImage.Height), 200, 200);
                        tmp.Dispose();
                    }
                    
                }


                if (irPic.VisibleImage != null)
                {
                    //显示可见光图像
                    irPic.ImageShowType = (int)ImageType.VISIBLE;
                    // The visible rendering is drawn without measurement overlays.
                    irPic.ShowIrObjType=(IRObjShowType.None);

                    Bitmap tmp = (Bitmap)irPic.GetIRDrawImage().Clone();

                    VisibleImage = Common.makeSmallBitmap(tmp, 200, 200);
                    tmp.Dispose();
                }

                if (irPic.VisibleImage != null)
                {
                    //显示融合图像
                    irPic.ImageShowType = (int)ImageType.SYNTHESIS;
                    irPic.ShowIrObjType = (IRObjShowType.None); 
                    irPic.IrTransparency = 150;
                    irPic.BackColor = System.Drawing.Color.White;
                    Bitmap tmp = (Bitmap)irPic.GetIRDrawImage().Clone();

                    FuseImage = Common.makeSmallBitmap(Common.CutIRImage(tmp, 200, 200),200,200);
                    tmp.Dispose();
                }
                // The image is closed once all three bitmaps have been kept, because the derived
                // text and images no longer need the library.
                irPic.CloseImage();

                // Blocks created by checkboxes before this pass got no picture, colour bar or
                // range labels, so they are filled in now by looking them up by name.
                var enumerator = designer.GetEnumerator();

                while (enumerator.MoveNext())
                {
                    var name = (enumerator.Current.Content as FrameworkElement).Name;
                    if (name == "PART_IR")
                    {
                        var iIr = (ReportIRImage)enumerator.Current.Content;
                        iIr.IRImg.Source = Common.makeSmallImage(IRImage, IRImage.Width, IRImage.Height);
                        iIr.color.Background = irImagBrush;
                        iIr.lblMin.Content = min;
                        iIr.lblMax.Content = max;
                    }
                    if (name == "PART_VL")
                    {
                        if (VisibleImage != null)
                        {
                            var iVL = (ReportVisImage)enumerator.Current.Content;
                            iVL.VisImg.Source = Common.makeSmallImage(VisibleImage, VisibleImage.Width, VisibleImage.Height);
                        }
                    }
                    if (name == "PART_FUSE")
                    {
                        if (FuseImage != null)
                        {
                            var iFuse = (ReportFuseImage)enumerator.Current.Content;
                            iFuse.VisImg.Source = Common.makeSmallImage(FuseImage, FuseImage.Width, FuseImage.Height);
                        }
                    }

                }

            }

        }

        /// <summary>
        /// Frees the three rendered bitmaps, clears the image sources of the matching blocks, and
        /// clears the canvas, which also takes the designer off it.
        /// </summary>
        public void Dispose() {
            if (IRImage != null)
            {
                this.IRImage.Dispose();
                this.IRImage = null;
            }
            if (VisibleImage != null) {
                this.VisibleImage.Dispose();
                this.VisibleImage = null;
            }
            if (FuseImage != null) {
                this.FuseImage.Dispose();
                this.FuseImage = null;
            }

            var enumerator = designer.GetEnumerator();

            while (enumerator.MoveNext())
            {
                // Sources are cleared for any IR, visible or fused block still on the designer, so
                // no block keeps showing an image that was built from the bitmaps freed above.
                var name = (enumerator.Current.Content as FrameworkElement).Name;
                if (name == "PART_IR")
                {
                    var iIr = (ReportIRImage)enumerator.Current.Content;
                    iIr.IRImg.Source = null;
                }
                if (name == "PART_VL")
                {
                    var iVL = (ReportVisImage)enumerator.Current.Content;
                    iVL.VisImg.Source = null;
                }
                if (name == "PART_FUSE")
                {
                    var iFuse = (ReportFuseImage)enumerator.Current.Content;
                    iFuse.VisImg.Source = null;
                }

            }
            // Only the canvas is cleared; the components stay in the designer.
            this.canvas.Children.Clear();
        }
    }
}

/*
 * Exports a report to a .docx file with NPOI. The document has a cover built from the first page's
 * designer canvas, then one page per remaining image entry. Each image page holds the infrared,
 * visible and fused images, an optional parameter table, an optional comment table and an optional
 * table of measurement objects. CreatWord drives everything: it reads WPF controls through the
 * main window's dispatcher and calls the Insert methods, which append to the shared m_Docx and
 * read the irbox, IRHeader, FilePara and IRParaSetup fields filled for the current image. Several
 * methods find their target as the document's last table, so each page's placeholder table must
 * exist before they run.
 */
using System;
using System.Windows.Controls;
using System.IO;
using IRMeterLibrary;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using IRImageView;
using System.Drawing.Drawing2D;
using System.Drawing;
using WPFDesigner;
using NPOI.XWPF.UserModel;
using NPOI.Util;
using NPOI.OpenXmlFormats.Dml.WordProcessing;
using NPOI.OpenXmlFormats.Dml;
using NPOI.OpenXmlFormats.Dml.Diagram;
using NPOI.OpenXmlFormats.Dml.Picture;
using NPOI.OpenXmlFormats;
using NPOI.OpenXmlFormats.Wordprocessing;
using NPOI.OpenXmlFormats.Vml;
using NPOI.OpenXmlFormats.Dml.Spreadsheet;
using System.Data;
using System.Windows.Media;

namespace TelmeRa
{
    public class WordsWriter
    {
        #region Definition section
        /// <summary>
        /// Label texts placed in the grey label and header cells of the generated tables; they are
        /// static, shared by every instance, and stay empty strings unless assigned before export.
        /// </summary>
        public static string strFileName = "";
        public static string strSaveDate = "";
        public static string strSaveHour = "";
        public static string strMaxTemp = "";
        public static string strMinTemp = "";
        public static string strEmis = "";
        public static string strAmbient = "";
        public static string strRefTemp = "";
        public static string strHum = "";
        public static string strDistance = "";
        public static string strNo = "";
        public static string strAvgTemp = "";
        public static string strComment = "";
        public static string strCover = "";

        /// <summary>
        /// View used to load and render the current infrared file; CreatWord replaces it for every
        /// page and closes it once that page is written.
        /// </summary>
        public IRPictureBoxLibrary irbox;
        public string Path;
        /// <summary>
        /// Parameters of the current image, copied from irbox's image library for each page and
        /// read by InsertTableInfo.
        /// </summary>
        IR160struct._IR_Para_Setup IRParaSetup;
        IR160struct.IR_Header_t IRHeader;
        IR160struct.File_Para_t FilePara;
        /// <summary>
        /// Document under construction; it is created in CreatWord and appended to by every Insert
        /// method, so those methods depend on CreatWord having started it.
        /// </summary>
        XWPFDocument m_Docx;
        int RowCount;
        /// <summary>
        /// Optional callback receiving the current step and a total equal to the number of
        /// lstImgList entries, cover included.
        /// </summary>
        public ProgressDelegate progressDelegate = null;
        /// <summary>
        /// when progress is being computed,execute the delegate.
        /// </summary>
        /// <param name="currentPage">current page being processed.</param>
        /// <param name="countPage">total page to be processed.</param>
        public delegate void ProgressDelegate(int currentPage, int countPage);

        float RowHeight = 14.25f;//行高
        /// <summary>
        /// Only the first five widths are used, each multiplied by 50 for the per-page table: 8.0
        /// gives 400 and 14.25 gives 712.
        /// </summary>
        float[] arrColWidth = new[] { 8.0f, 7.125f, 7.125f, 14.25f, 7.125f, 7.125f, 10.0f, 7.125f, 7.125f, 10.0f, 10.0f };//列宽   //列宽
        #endregion
        #region Constructor
        public WordsWriter()
        {
        }
        #endregion

        #region function
        /// <summary>
        /// Builds the whole report and writes it to SavePath; entry 0 of lstImgList is the cover
        /// and entries from 1 on are image pages. Errors are caught here: the stream and image are
        /// closed, progress is forced to its total and the message is shown, so callers receive no
        /// exception.
        /// </summary>
        public void CreatWord(MainWindow mainWindow, string SavePath)
        {
            System.IO.FileStream fs = null;
            try
            {
                // FileMode.Create replaces any existing file before the document is built; the
                // content itself is only written at the end by m_Docx.Write.
                fs = new System.IO.FileStream(SavePath, System.IO.FileMode.Create);
                //创建新word
                m_Docx = new XWPFDocument();
                //创建新页面
                CT_SectPr sectPr = new CT_SectPr();
                sectPr.pgSz.w = 11906;//设置页面为A4 宽
                sectPr.pgSz.h = 16838;//设置页面为A4 高
                m_Docx.Document.body.sectPr = sectPr;
                // Placeholder table for the cover; the cover objects become paragraphs after it
                // and RemoveTable deletes it once they are written.
                XWPFTable table = m_Docx.CreateTable(6, 5);
                table.Width = 5000;
                table.SetColumnWidth(0, 200);
                table.SetColumnWidth(1, 300);
                // The cover work touches WPF controls, so it runs synchronously on the window's
                // dispatcher thread.
                mainWindow.Dispatcher.Invoke(new Action(() =>
                {

                    #region 封面图
                    PageCover _pageCover = mainWindow.pagelist.PageContentList[mainWindow.pagelist.lstImgList[0]] as PageCover;
                    // A cover page with no visual parent is given one by placing it in btnView
                    // before its children's positions, sizes and renderings are read.
                    if (System.Windows.Media.VisualTreeHelper.GetParent(_pageCover) == null)
                    {
                        mainWindow.btnView.Content = _pageCover;
                    }

                    PDFCover _pdfCover = new PDFCover();
                    // Components are ordered by Canvas top, then by left, because each becomes the
                    // next paragraph; two objects with the same top keep their left-to-right
                    // order.
                    IEnumerator<DesignerComponent> iEnumerator = _pageCover.designer.OrderBy(c => Canvas.GetTop((System.Windows.UIElement)c.Content)).ThenBy(c => Canvas.GetLeft((System.Windows.UIElement)c.Content)).GetEnumerator();//自上而下
                    while (iEnumerator.MoveNext())
                    {
                        var element = iEnumerator.Current.Content;
                        Type type = element.GetType();
                        if (type == typeof(System.Windows.Controls.Image))
                        {
                            ImageObj _img = new ImageObj();
                            System.Windows.Controls.Image _image = element as System.Windows.Controls.Image;
                            _img.X = (double)_image.GetValue(System.Windows.Controls.Canvas.LeftProperty);
                            _img.Y = (double)_image.GetValue(System.Windows.Controls.Canvas.TopProperty);
                            _img.Height = _image.ActualHeight;
                            _img.Width = _image.ActualWidth;
                            _img.Image = (System.Drawing.Bitmap)Common.ImageSourceToImage(_image.Source);
                            _pdfCover.ObjCollect.Add(_img);
                        }
                        // Text boxes are rendered to a bitmap through ConvertToBitmapSource and
                        // stored as ImageObj, so their text reaches the document as a picture that
                        // keeps the control's look.
                        if (type == typeof(System.Windows.Controls.TextBox))
                        {
                            ImageObj _img = new ImageObj();
                            System.Windows.Controls.TextBox _textBox = element as System.Windows.Controls.TextBox;
                            _img.X = (double)_textBox.GetValue(System.Windows.Controls.Canvas.LeftProperty);
                            _img.Y = (double)_textBox.GetValue(System.Windows.Controls.Canvas.TopProperty);
                            _img.Height = _textBox.ActualHeight;
                            _img.Width = _textBox.ActualWidth;
                            _img.Image = (System.Drawing.Bitmap)Common.ImageSourceToImage(Common.ConvertToBitmapSource(_textBox));
                            _pdfCover.ObjCollect.Add(_img);
                        }
                    }
                    // Objects are written in the sorted order collected above, each as its own
                    // paragraph.
                    foreach (var item in _pdfCover.ObjCollect)
                    {
                        if (item.GetType() == typeof(ImageObj))//图片object
                        {
                            ImageObj _img = item as ImageObj;
                            this.InsertImage(_img.Image, (int)_img.Width, (int)_img.Height, (int)_img.X, (int)_img.Y);                           
                        }
                        if (item.GetType() == typeof(TextBoxObj))//文本控件object
                        {
                            TextBoxObj _textBox = item as TextBoxObj;
                            this.InsertText(_textBox, (int)_textBox.Width, (int)_textBox.Height, (int)_textBox.X, (int)_textBox.Y);
                        }                       
                    }
                    this.RemoveTable(table);//封面对象写成段落, 表格不留空
                    if (progressDelegate != null)
                    {
                        // The cover counts as step 1 of lstImgList.Count.
                        progressDelegate(1, mainWindow.pagelist.lstImgList.Count);
                    }
                    #endregion

                }));
                int pageNum = 1;
                // One pass per image page; i starts at 1 to skip the cover entry.
                for (int i = 1; i < mainWindow.pagelist.lstImgList.Count; i++)
                {
                    RowCount = 0;//每一页的行数计数器
                    // Each page reads the report page's controls and drives irbox, so it also runs
                    // on the dispatcher; Invoke blocks until the page has been appended.
                    mainWindow.Dispatcher.Invoke(new Action(() =>
                    {
                        PageRpt2 _pageRpt = null;
                        //获得红外图的绝对路径
                        string irAbsolutePath = mainWindow.pagelist.lstImgList[i].Path;
                        // A fresh 600x600 view for each page; the file at irAbsolutePath is opened
                        // here and closed at the end of this block.
                        this.irbox = new IRPictureBoxLibrary();
                        this.irbox.Width = 600;
                        this.irbox.Height = 600;
                        this.irbox.PenLineWidth = 2;
                        this.irbox.OpenImage(irAbsolutePath);
                        this.irbox.ShowIrObjType = IRObjShowType.EditableObjs;
                        this.irbox.ImageShowType = (int)ImageType.IR;

                        if (mainWindow.pagelist.PageContentList.ContainsKey(mainWindow.pagelist.lstImgList[i]) == true)
                        {
                            _pageRpt = mainWindow.pagelist.PageContentList[mainWindow.pagelist.lstImgList[i]] as PageRpt2;
                        }
                        #region irPara
                        // These fields must be captured before InsertTableInfo, which reads them.
                        this.IRParaSetup = this.irbox.IRImageLibrary.IrParaSetupAll();
                        this.IRHeader = this.irbox.IRImageLibrary.IRHeader;
                        this.FilePara = this.irbox.IRImageLibrary.FilePara;
                        #endregion

                        // Page head table, 6x5: InsertImage sets the page break on its first cell,
                        // InsertTableInfo trims it to 5x4 and fills it, and it is removed when the
                        // info option is off.
                        XWPFTable tableImNameAndDate = m_Docx.CreateTable(6, 5);
                        tableImNameAndDate.Width = 10000;//这个表格的总宽为10cm
                        for (int ct = 0; ct < 5; ct++)
                        {
                            tableImNameAndDate.SetColumnWidth(ct, (ulong)(arrColWidth[ct] * 50));//设置表格列宽
                        }

                        bool showIR = false;
                        bool showVis = false;
                        bool showFuse = false;
                        // The report page's check boxes choose which parts this page gets; the
                        // images are inserted first, then info, comment and data in that order.
                        if (_pageRpt.chk_IR.IsChecked == true)
                        {
                            showIR = true;
                        }
                        if (_pageRpt.chk_VL.IsChecked == true)
                        {
                            showVis = true;
                        }
                        if (_pageRpt.chk_Fuse.IsChecked == true)
                        {
                            showFuse = true;
                        }
                        this.InsertImage(showIR, showVis, showFuse);
                        if (_pageRpt.chk_INF.IsChecked == true)
                        {
                            #region 图像参数
                            this.InsertTableInfo(irAbsolutePath);
                            #endregion
                        }
                        if (_pageRpt.chk_Comment.IsChecked == true)
                        {
                            #region 备注
                            string comment = "";
                            var componentEnumerator = _pageRpt.designer.GetEnumerator();


                            while (componentEnumerator.MoveNext())
                            {
                                var element = componentEnumerator.Current.Content;
                                // Only components whose element is named PART_COMMENT are treated
                                // as comment controls, and their trimmed text goes to
                                // InsertComment.
                                if ((element as System.Windows.FrameworkElement).Name == "PART_COMMENT")
                                {
                                    var _cc = element as CommentControl;
                                    comment += _cc.txtComment.Text.Trim();
                                    this.InsertComment(comment);
                                }
                            }
                            #endregion
                        }
                        if (_pageRpt.chk_Data.IsChecked == true)
                        {
                            this.InsertTableObject();
                        }
                        // Without the info option the placeholder would stay empty; RemoveTable
                        // deletes it and moves its page break to whatever element follows.
                        if (_pageRpt.chk_INF.IsChecked != true)
                        {
                            this.RemoveTable(tableImNameAndDate);
                        }
                        if (progressDelegate != null)
                        {
                            // pageNum equals i here, so with four entries the reports are 1 for
                            // the cover, then 1, 2 and 3 for the pages, and finally 4 after
                            // writing.
                            progressDelegate(pageNum, mainWindow.pagelist.lstImgList.Count);
                        }
                        this.irbox.CloseImage();
                    }));
                    System.Threading.Thread.Sleep(10);
                    pageNum++;
                }
                // The document is serialized to the stream only after every page has been built.
                m_Docx.Write(fs);
                if (progressDelegate != null)
                {
                    progressDelegate(mainWindow.pagelist.lstImgList.Count, mainWindow.pagelist.lstImgList.Count);
                }
                fs.Close();

            }
            catch (Exception err)
            {
                if (fs != null)
                    fs.Close();
                if (irbox != null)
                    mainWindow.Dispatcher.Invoke(new Action(() => irbox.CloseImage()));
                if (progressDelegate != null)
                {
                    // Progress is forced to its total so that a progress display also finishes on
                    // failure.
                    progressDelegate(mainWindow.pagelist.lstImgList.Count, mainWindow.pagelist.lstImgList.Count);
                }
                System.Windows.MessageBox.Show(err.Message);
            }
        }

        //插入图片表格


        public void InsertImage(bool showIR, bool showVis, bool showFuse)
        {
            //每张图像从新的一页开始 (页首是 CreatWord 刚建的表格)
            m_Docx.Tables[m_Docx.Tables.Count - 1].GetRow(0).GetCell(0).Paragraphs[0].IsPageBreak = true;
            // Maps Common.TempUnit to the view's unit; any other text leaves IrTempType as it was.
            switch (Common.TempUnit)
            {
                case "°C": irbox.IrTempType = TempType.TempC; break;
                case "K": irbox.IrTempType = TempType.TempK; break;
                case "°F": irbox.IrTempType = TempType.TempF; break;
            }
            irbox.ShowTemp = Common.ShowTemp;
            irbox.ShowDefaulGlobal = true;
            irbox.ShowRectMaxTemp = Common.ShowMaxTemp;
            irbox.ShowRectMinTemp = Common.ShowMinTemp;
            irbox.ImageShowType = (int)ImageType.IR;
            List<Bitmap> bitmaps = new List<Bitmap>();
            // The infrared render is taken while objects are shown as editable. A clone of each
            // render is kept, so later mode changes on irbox cannot affect a captured bitmap, and
            // the clone is passed to CutIRImage with the infrared image size.
            if (showIR)
                bitmaps.Add(Common.CutIRImage((Bitmap)irbox.GetIRDrawImage().Clone(), irbox.IrImage.Width, irbox.IrImage.Height));
            // The visible and fused renders that follow draw their objects as RealNocolor.
            irbox.ShowIrObjType = IRObjShowType.RealNocolor;
            // The visible image is skipped when the file has none, even if it was requested.
            if (showVis && irbox.VisibleImage != null)
            {
                irbox.ImageShowType = (int)ImageType.VISIBLE;
                bitmaps.Add(Common.CutIRImage((Bitmap)irbox.GetIRDrawImage().Clone(), irbox.IrImage.Width, irbox.IrImage.Height));
            }
            if (showFuse)
            {
                // Fused view: infrared overlaid with transparency 125 on a white background.
                irbox.ImageShowType = (int)ImageType.SYNTHESIS;
                irbox.IrTransparency = 125;
                irbox.BackColor = System.Drawing.Color.White;
                bitmaps.Add(Common.CutIRImage((Bitmap)irbox.GetIRDrawImage().Clone(), irbox.IrImage.Width, irbox.IrImage.Height));
            }
            // No paragraph is added when nothing was selected or available.
            if (bitmaps.Count == 0)
                return;
            //图片并排, 共用 A4 版心宽 (约 450pt)
            XWPFParagraph paragraph = m_Docx.CreateParagraph();
            paragraph.Alignment = ParagraphAlignment.CENTER;
            // The images share one centred paragraph. Each is at most 200pt wide, or narrower when
            // the images must fit in 440pt: one or two images get 200pt and three get 146.7pt.
            // Height keeps the bitmap's aspect, so 320x240 at 200pt gives 150pt, and both sizes
            // are converted to EMUs.
            double width = Math.Min(200, 440.0 / bitmaps.Count);
            foreach (Bitmap bitmap in bitmaps)
            {
                XWPFRun run = paragraph.CreateRun();
                run.AddPicture(new MemoryStream(ImageToByte(bitmap)), (int)PictureType.PNG, "image.png",
                    (int)(width * Units.EMU_PER_POINT), (int)(width * bitmap.Height / bitmap.Width * Units.EMU_PER_POINT));
                // A space run separates neighbouring pictures.
                paragraph.CreateRun().SetText(" ");
            }
        }

        /// <summary>
        /// Writes one cover object as its own paragraph holding a PNG of w by h points, indented
        /// from the page coordinate x.
        /// </summary>
        private void InsertImage(System.Drawing.Bitmap bitmap, int w, int h, int x, int y)
        {
            //封面对象: 页面坐标 (pt), 按左边距缩进
            XWPFParagraph paragraph = m_Docx.CreateParagraph();
            // The indent is x minus 72pt, never negative, in twips at 20 per point: x=100 gives
            // 560 and x=50 gives 0.
            paragraph.IndentationLeft = Math.Max(0, x - 72) * 20;
            paragraph.CreateRun().AddPicture(new MemoryStream(ImageToByte(bitmap)), (int)PictureType.PNG, "cover.png", w * Units.EMU_PER_POINT, h * Units.EMU_PER_POINT);
        }
        /// <summary>
        /// 文本框的信息写入到docx
        /// </summary>
        /// <param name="TextObj">写入的文本对象</param>
        private void InsertText(TextBoxObj TextObj, int w, int h, int x, int y)
        {
            XWPFParagraph paragraph = m_Docx.CreateParagraph();
            paragraph.IndentationLeft = Math.Max(0, x - 72) * 20;
            // HorizontalAlignment 1 maps to centre, 2 to right, and any other value to left.
            paragraph.Alignment = TextObj.HorizontalAlignment == 1 ? ParagraphAlignment.CENTER : TextObj.HorizontalAlignment == 2 ? ParagraphAlignment.RIGHT : ParagraphAlignment.LEFT;
            XWPFRun run = paragraph.CreateRun();
            run.SetText(TextObj.Text);
            run.FontFamily = TextObj.FontName;
            run.FontSize = TextObj.FontSize;
            run.IsBold = TextObj.IsBold;
            run.IsItalic = TextObj.IsItalic;
            if (TextObj.IsUnderLine)
                run.Underline = UnderlinePatterns.Single;
        }

        /// <summary>
        /// 备注
        /// </summary>
        /// <param name="comment">comment</param>
        public void InsertComment(string comment)
        {
            // A 1x2 table with a grey strComment label cell and then the comment text; the empty
            // paragraph after it keeps it apart from any following table.
            XWPFTable table = m_Docx.CreateTable(1, 2);
            SetCell(table, 0, 0, strComment, true);
            SetCell(table, 0, 1, comment, false);
            m_Docx.CreateParagraph();
        }

        /// <summary>
        /// Fills the current page's head table, which must still be the last table, from the IR
        /// fields captured for this page.
        /// </summary>
        public void InsertTableInfo(string path)
        {
            // The save time from Common.GetTime is split on a space into date and hour; a missing
            // part shows ---.
            string time = Common.GetTime(FilePara.Save_Time);
            string[] times = time.Split(' ');
            // Twenty entries read as label then value, four per row: index i goes to row i/4 and
            // column i%4, and even indexes are grey labels, so i=6 puts strAmbient at row 1,
            // column 2 and i=7 puts its value. Emissivity divides by 100, so 95 gives 0.95.
            // Ambient and reflected raw values are divided by 10 and reduced by 100 before
            // Common.GetTemp, so 1250 gives 25.0. Ambient and humidity of 0 print -.
            string[] cells = new string[]
            {
                strFileName, path.Split('\\')[path.Split('\\').Length - 1], strEmis, $"{IRHeader.Emiss / 100f}",
                strSaveDate, times.Length > 0 ? times[0] : "---", strAmbient, IRHeader.Env == 0 ? "-" : $"{Common.GetTemp((float)IRHeader.Env / 10 - 100).ToString("0.0")}{Common.TempUnit}",
                strSaveHour, times.Length > 1 ? times[1] : "---", strRefTemp, $"{Common.GetTemp((float)IRHeader.Ref_Temp / 10 - 100).ToString("0.0")}{Common.TempUnit}",
                strMaxTemp, $"{Common.GetTemp(irbox.IRImageLibrary.RectMaxTemp).ToString("0.0")}{Common.TempUnit}", strHum, IRHeader.Humid == 0 ? "-" : $"{IRHeader.Humid}%",
                strMinTemp, $"{Common.GetTemp(irbox.IRImageLibrary.RectMinTemp).ToString("0.0")}{Common.TempUnit}", strDistance, $"{Common.GetLength(IRParaSetup.Dist).ToString("0.0")}{Common.LengthUnit}",
            };
            //写入 CreatWord 为这一页建的 tableImNameAndDate (6x5), 用 5 行 4 列
            XWPFTable table = m_Docx.Tables[m_Docx.Tables.Count - 1];
            // The 6x5 head table is cut to 5 rows and 4 columns: the sixth row, the fifth cell of
            // each row and the matching grid column are all removed so the grid matches the cells.
            table.RemoveRow(5);
            foreach (XWPFTableRow row in table.Rows)
                row.RemoveCell(4);
            table.GetCTTbl().tblGrid.gridCol.RemoveAt(4);
            for (int i = 0; i < cells.Length; i++)
                SetCell(table, i / 4, i % 4, cells[i], i % 2 == 0);
        }

        /// <summary>
        /// 删除没有内容的表格; 它若开始新的一页, 由其后的对象开始
        /// </summary>
        private void RemoveTable(XWPFTable table)
        {
            // The page-break flag is read before removal. After RemoveBodyElement, the element at
            // pos is the one that followed the table, and it takes the break: its first cell's
            // paragraph if it is a table, otherwise the element itself as a paragraph. Nothing
            // moves when the table was the last element.
            int pos = m_Docx.GetPosOfTable(table);
            bool pageBreak = table.GetRow(0).GetCell(0).Paragraphs[0].IsPageBreak;
            m_Docx.RemoveBodyElement(pos);
            if (pageBreak && pos < m_Docx.BodyElements.Count)
            {
                IBodyElement next = m_Docx.BodyElements[pos];
                XWPFParagraph first = next is XWPFTable nextTable ? nextTable.GetRow(0).GetCell(0).Paragraphs[0] : (XWPFParagraph)next;
                first.IsPageBreak = true;
            }
        }

        public void InsertTableObject()
        {
            // Gathers a label and a temperature object for each measurement: points P, lines L,
            // point-to-point D and rectangles R, each kind sorted by Index, giving rows such as P
            // 1, P 2, L 1, R 1.
            var rows = new List<(string, IRImageView.DrawIRObj.Ir_Temp_obj)>();
            // Sorting reorders irbox's own lists in place.
            irbox.ListPoint.Sort((a, b) => a.Index.CompareTo(b.Index));
            irbox.ListLine.Sort((a, b) => a.Index.CompareTo(b.Index));
            irbox.ListPointToPoint.Sort((a, b) => a.Index.CompareTo(b.Index));
            irbox.ListRect.Sort((a, b) => a.Index.CompareTo(b.Index));
            foreach (var item in irbox.ListPoint) rows.Add(($"P {item.Index}", item.Tempobj));
            foreach (var item in irbox.ListLine) rows.Add(($"L {item.Index}", item.Tempobj));
            foreach (var item in irbox.ListPointToPoint) rows.Add(($"D {item.Index}", item.Tempobj));
            foreach (var item in irbox.ListRect) rows.Add(($"R {item.Index}", item.Tempobj));
            // No table is written when the image has no objects.
            if (rows.Count == 0)
                return;
            // One grey header row plus one row per object, eight columns.
            XWPFTable table = m_Docx.CreateTable(rows.Count + 1, 8);
            string[] header = { strNo, strMaxTemp, strMinTemp, strAvgTemp, strEmis, strRefTemp, strHum, strDistance };
            for (int j = 0; j < header.Length; j++)
                SetCell(table, 0, j, header[j], true);
            for (int i = 0; i < rows.Count; i++)
            {
                var t = rows[i].Item2;
                // Temperatures go through Common.GetTemp with one decimal and the unit. Emissivity
                // uses 0.0#, so 0.95 prints 0.95 and 1 prints 1.0. Humidity 0 prints -, otherwise
                // a whole percent.
                string[] cells = { rows[i].Item1, $"{Common.GetTemp(t.MaxTemp).ToString("0.0")}{Common.TempUnit}",
                    $"{Common.GetTemp(t.MinTemp).ToString("0.0")}{Common.TempUnit}", $"{Common.GetTemp(t.AvgTemp).ToString("0.0")}{Common.TempUnit}",
                    t.Eess.ToString("0.0#"), $"{Common.GetTemp(t.Reflec).ToString("0.0")}{Common.TempUnit}",
                    t.Humid == 0f ? "-" : $"{t.Humid.ToString("F0")}%", $"{Common.GetLength(t.Dist).ToString("0.0")}{Common.LengthUnit}" };
                for (int j = 0; j < cells.Length; j++)
                    SetCell(table, i + 1, j, cells[j], false);
            }
            // The empty paragraph keeps this table apart from the next page's table.
            m_Docx.CreateParagraph();
        }

        /// <summary>
        /// Writes text into the cell and centres its first paragraph; labels and headers are shaded
        /// C0C0C0. The row and column must already exist in the table.
        /// </summary>
        private void SetCell(XWPFTable table, int row, int col, string text, bool grey)
        {
            XWPFTableCell cell = table.GetRow(row).GetCell(col);
            cell.SetText(text);
            cell.Paragraphs[0].Alignment = ParagraphAlignment.CENTER;
            if (grey)
                cell.SetColor("C0C0C0");
        }

        /// <summary>
        /// 将图片转换成Byte类型
        /// </summary>
        /// <returns></returns>
        private byte[] ImageToByte(Bitmap bitmap)
        {
            // The bitmap is copied into a new Bitmap of the same size, and that copy is saved as
            // PNG and disposed; the caller's bitmap is left open.
            Bitmap btp = new Bitmap(bitmap, bitmap.Width, bitmap.Height);
            MemoryStream ms = new MemoryStream();
            btp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            btp.Dispose();
            return ms.ToArray();
        }
        #endregion
    }
}

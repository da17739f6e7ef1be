/*
 * Builds a report from an ordered list of ImageControl items, each mapped to a page: the entry at
 * index 0 is read as the cover (PageCover), and every later entry gets a PageRpt2 built as soon as
 * it is added to lstImgList. Selecting an item shows its page in framePage, while delete and
 * refresh keep PageContentList, lstImgList and the pages' Delete handlers in step. Saving writes
 * back-to-back records, each a header built by StructToBytes followed by Length payload bytes:
 * cover.xml first, then the raw bytes of each image file. The template save writes only the cover
 * record. Export first shows the cover, then runs a Word or Excel writer on a worker task that
 * reports through Progress, which closes the modal ProgressWin when the work is done.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Threading;
using System.Xml;
using Microsoft.Win32;
using WPFDesigner;

namespace TelmeRa
{
    /// <summary>
    /// PageRptList.xaml 的交互逻辑: 报告 = 封面 (PageCover) + 每张图像一页 (PageRpt2);
    /// 保存为 .rephir (记录 [RPControl][文件]: cover.xml 和 *.Hir), 导出 Excel / Word
    /// </summary>
    public partial class PageRptList : Page
    {
        /// <summary>
        /// 列表项 -> 页面 (第一项是封面)
        /// </summary>
        public Dictionary<ImageControl, Page> PageContentList = new Dictionary<ImageControl, Page>();
        /// <summary>
        /// Items in display order. GetCoverXml reads index 0 as the cover and SaveReport's page
        /// loop starts at 1. Adding an item raises CollectionChanged, which builds its page.
        /// </summary>
        public ObservableCollection<ImageControl> lstImgList = new ObservableCollection<ImageControl>();
        /// <summary>
        /// Export progress window. Progress ignores calls while this is null, and closes and clears
        /// it once current reaches count.
        /// </summary>
        public ProgressWin pro;

        public PageRptList()
        {
            InitializeComponent();
            // The handler is attached before the list is bound, so every item added from now on
            // gets its page built.
            lstImgList.CollectionChanged += lstImgList_CollectionChanged;
            lstFilePath.ItemsSource = lstImgList;
        }

        /// <summary>
        /// 新加入的图像 (PageMain 创建报告时只加列表项) 建立报告页
        /// </summary>
        private void lstImgList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Remove and Reset notifications carry no NewItems. Pages are released in
            // pageRpt2_Delete and Dispose, not here.
            if (e.NewItems == null)
            {
                return;
            }
            foreach (ImageControl img in e.NewItems)
            {
                // An item without a path gets no PageRpt2 and no thumbnail from this handler.
                if (img.Path == null)
                {
                    continue;
                }
                // An item already in the map keeps its page, so adding the same ImageControl again
                // neither replaces the page nor subscribes Delete twice.
                if (!PageContentList.ContainsKey(img))
                {
                    PageRpt2 page = new PageRpt2(img.Path);
                    page.Delete += pageRpt2_Delete;
                    PageContentList.Add(img, page);
                }
                // The 160x120 thumbnail is made only once. A failure is swallowed and leaves Ico
                // null, so one unreadable file does not stop the rest of the added items.
                if (img.Ico == null)
                {
                    try
                    {
                        img.Ico = Common.makeSmallImage(img.Path, 160, 120);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// 进度 (可在工作线程调用); 完成时关闭进度窗口
        /// </summary>
        public void Progress(int current, int count)
        {
            // Writers call this from a worker task, so the update is queued onto the UI thread in
            // call order.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (pro == null)
                {
                    return;
                }
                // Maximum is at least 1 and Value is clamped to count. Example: Progress(0, 0)
                // sets Maximum 1 and Value 0, and because 0 >= 0 the window closes at once.
                // Progress(3, 10) shows 3 of 10 and keeps the window open.
                pro.testPro.Maximum = Math.Max(1, count);
                pro.testPro.Value = Math.Min(current, count);
                if (current >= count)
                {
                    // Closing ends the pro.ShowDialog call in btnExport_Click, which then restores
                    // the earlier selection.
                    pro.Close();
                    pro = null;
                }
            }));
        }

        /// <summary>
        /// Shows the selected item's page in framePage. It does nothing when there is no selection
        /// or the item has no page in the map.
        /// </summary>
        private void ShowPage()
        {
            ImageControl img = lstFilePath.SelectedItem as ImageControl;
            if (img == null || !PageContentList.ContainsKey(img))
            {
                return;
            }
            Page page = PageContentList[img];
            //导出时封面可能放在主窗口的 btnView 里
            if (page.Parent is Frame other && other != framePage)
            {
                // A Page can be the content of only one Frame at a time, so it is taken out of the
                // other frame before framePage receives it.
                other.Content = null;
            }
            framePage.Content = page;
        }

        private void framePage_Navigated(object sender, NavigationEventArgs e)
        {
            // Clears the back stack after each navigation, so the frame keeps no history of the
            // report pages shown before.
            while (framePage.CanGoBack)
            {
                framePage.RemoveBackEntry();
            }
        }

        private void lstFilePath_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ShowPage();
        }

        private void lstFilePath_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                // Reuses the menu handler, which switches on the sender's Name, by passing a
                // MenuItem named "menuDelete".
                menuDelete_Click(new MenuItem() { Name = "menuDelete" }, new RoutedEventArgs());
            }
        }

        public void menuDelete_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menu = sender as MenuItem;
            // The sender must be a MenuItem. Its Name picks the action, and any other name does
            // nothing.
            switch (menu.Name)
            {
                case "menuDelete":
                    {
                        ImageControl img = lstFilePath.SelectedItem as ImageControl;
                        // Only PageRpt2 pages can be deleted this way. The cover fails the type
                        // test and stays.
                        if (img != null && PageContentList.ContainsKey(img) && PageContentList[img] is PageRpt2 page)
                        {
                            pageRpt2_Delete(page);
                        }
                        break;
                    }
                case "menuRefresh":
                    {
                        //图像可能已编辑保存: 重建所有报告页
                        foreach (var img in lstImgList.ToList())
                        {
                            // Loops over a ToList snapshot. PageRpt2Refresh skips items not mapped
                            // to a PageRpt2, so the cover is left alone.
                            PageRpt2Refresh(img);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// 删除一个报告页 (PageRpt2 的删除按钮, 列表的删除菜单)
        /// </summary>
        public void pageRpt2_Delete(object sender)
        {
            PageRpt2 page = sender as PageRpt2;
            // Reverse lookup by page. A page not in the map yields a default pair whose Key is
            // null, and the method returns.
            ImageControl img = PageContentList.FirstOrDefault(p => p.Value == page).Key;
            if (img == null)
            {
                return;
            }
            // Shows the image's file name for confirmation. Any result other than true cancels the
            // delete.
            if (MessageBox1.Show(img.FileName, this.FindResource("MsgDelReportPage").ToString()) != true)
            {
                return;
            }
            // The index is taken before removal so the selection can move to the item that slides
            // into this slot.
            int index = lstImgList.IndexOf(img);
            page.Delete -= pageRpt2_Delete;
            // The map entry is removed before the list item, so a selection change raised by the
            // list removal cannot show this page again through ShowPage.
            PageContentList.Remove(img);
            lstImgList.Remove(img);
            if (framePage.Content == page)
            {
                framePage.Content = null;
            }
            // The page is cleared from the frame first, then has DeleteEvent and Dispose called.
            page.DeleteEvent();
            page.Dispose();
            // Example: deleting index 2 of 5 items selects index 2, the next item. Deleting index
            // 4 of 5 selects Min(4, 3) = 3. An empty list gets -1, meaning no selection.
            lstFilePath.SelectedIndex = Math.Min(index, lstImgList.Count - 1);
        }

        /// <summary>
        /// 重建一张图像的报告页 (图像已修改, 或切换了语言), 保留布局、显示项和备注
        /// </summary>
        public void PageRpt2Refresh(ImageControl img)
        {
            // Only items mapped to a PageRpt2 are rebuilt. The cover and unknown items are
            // ignored.
            if (!PageContentList.ContainsKey(img) || !(PageContentList[img] is PageRpt2 old))
            {
                return;
            }
            // GetCoordinate must run first so coordinate holds the current layout. It is copied
            // into a new dictionary so the new page does not share the old page's instance.
            old.GetCoordinate();
            PageRpt2 page = new PageRpt2(img.Path, new Dictionary<int, Rect>(old.coordinate));
            // GetComment prefers the text in a visible comment box over the old page's stored
            // Comment, so unsaved edits carry over.
            page.Comment = GetComment(old);
            page.chk_IR.IsChecked = old.chk_IR.IsChecked;
            page.chk_VL.IsChecked = old.chk_VL.IsChecked;
            page.chk_INF.IsChecked = old.chk_INF.IsChecked;
            page.chk_Data.IsChecked = old.chk_Data.IsChecked;
            page.chk_Comment.IsChecked = old.chk_Comment.IsChecked;
            page.chk_Fuse.IsChecked = old.chk_Fuse.IsChecked;
            // The Delete handler moves to the new page before the old one is disposed, so the old
            // page can no longer trigger a delete.
            page.Delete += pageRpt2_Delete;
            old.Delete -= pageRpt2_Delete;
            // Only the map entry is replaced. lstImgList is unchanged, so no CollectionChanged
            // fires and no second page is built.
            PageContentList[img] = page;
            old.Dispose();
            try
            {
                // The thumbnail is always rebuilt because the image file may have changed. A
                // failure keeps the previous Ico.
                img.Ico = Common.makeSmallImage(img.Path, 160, 120);
            }
            catch
            {
            }
            // The frame is updated only when this item is selected. Otherwise the next selection
            // shows the new page through the map.
            if (lstFilePath.SelectedItem == img)
            {
                ShowPage();
            }
        }

        /// <summary>
        /// 备注: 显示中的备注框的文字, 否则页面保存的备注
        /// </summary>
        private static string GetComment(PageRpt2 page)
        {
            // The first CommentControl found among the designer components wins. When none is
            // present, the page's stored Comment is returned.
            foreach (DesignerComponent component in page.designer)
            {
                if (component.Content is CommentControl comment)
                {
                    return comment.txtComment.Text;
                }
            }
            return page.Comment;
        }

        /// <summary>
        /// Detaches the list handler, empties the frame, and unhooks and disposes every PageRpt2.
        /// Pages of other types, such as the cover, are not disposed here.
        /// </summary>
        public void Dispose()
        {
            lstImgList.CollectionChanged -= lstImgList_CollectionChanged;
            framePage.Content = null;
            foreach (var page in PageContentList.Values)
            {
                if (page is PageRpt2 rpt)
                {
                    rpt.Delete -= pageRpt2_Delete;
                    rpt.Dispose();
                }
            }
        }

        #region 保存 .rephir

        private void btnSaveReport_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "Report (*.rephir)|*.rephir";
            dialog.DefaultExt = ".rephir";
            // A cancelled dialog writes nothing.
            if (!ShowSaveDialog(dialog))
            {
                return;
            }
            try
            {
                // withPages true writes the cover record followed by one record per image. Any
                // exception is shown as a message box.
                SaveReport(dialog.FileName, true);
                MessageBox.Show(this.FindResource("MsgReportSaved").ToString() + "\n" + dialog.FileName);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 把封面存为默认模板 (MainWindow.OpenDefaultTemplate 创建新报告时读取)
        /// </summary>
        private void btnTemplate_Click(object sender, RoutedEventArgs e)
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            var appName = Path.GetFileName(Assembly.GetEntryAssembly().GetName().Name);
            // Gives LocalApplicationData\<entry assembly name>\defaultTemplate, a file with no
            // extension.
            string path = folder + "\\" + appName + "\\" + "defaultTemplate";
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // Writes only the cover record (withPages false).
                SaveReport(path, false);
                MessageBox.Show(this.FindResource("MsgTemplateSaved").ToString());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 写报告文件: 记录 [RPControl][Length 字节], 先 cover.xml, 再每页的 .Hir (withPages)
        /// </summary>
        private void SaveReport(string path, bool withPages)
        {
            // FileMode.Create truncates any existing file at this path.
            using (FileStream fs = new FileStream(path, FileMode.Create))
            {
                RPControl cover = new RPControl();
                cover.Name = "cover.xml";
                // The cover record is always written first, including for templates.
                WriteRecord(fs, cover, GetCoverXml());
                if (!withPages)
                {
                    return;
                }
                // Record names are compared case-insensitively. A duplicate gets its list index as
                // a prefix. Example: two images both named a.Hir at i = 1 and i = 2 are stored as
                // a.Hir and 2_a.Hir.
                HashSet<string> names = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { cover.Name };
                // Starts at 1 to skip the cover at index 0.
                for (int i = 1; i < lstImgList.Count; i++)
                {
                    ImageControl img = lstImgList[i];
                    // Precondition: every entry after index 0 is mapped to a PageRpt2.
                    PageRpt2 page = PageContentList[img] as PageRpt2;
                    // Refreshes coordinate from the layout before it is read below.
                    page.GetCoordinate();
                    RPControl rp = new RPControl();
                    rp.Name = Path.GetFileName(img.Path);
                    if (!names.Add(rp.Name))
                    {
                        rp.Name = i + "_" + rp.Name;
                        names.Add(rp.Name);
                    }
                    rp.Comment = GetComment(page);
                    rp.IsShowIR = page.chk_IR.IsChecked == true;
                    rp.IsShowVL = page.chk_VL.IsChecked == true;
                    rp.IsShowData = page.chk_Data.IsChecked == true;
                    rp.IsShowComment = page.chk_Comment.IsChecked == true;
                    rp.IsShowFuse = page.chk_Fuse.IsChecked == true;
                    // At most six layout entries fit the fixed array of six. ControlCount counts
                    // how many are filled. Example: four entries fill slots 0 to 3 and give
                    // ControlCount 4, and slots 4 and 5 keep their default.
                    foreach (var xy in page.coordinate.Take(6))
                    {
                        // The array is allocated on the first entry. A page with no entries gets
                        // its array from WriteRecord instead.
                        rp.Controls = rp.Controls ?? new RPControlXY[6];
                        rp.Controls[rp.ControlCount++] = new RPControlXY() { Id = xy.Key, coordinate = xy.Value };
                    }
                    // The payload is the unmodified bytes of the image file.
                    WriteRecord(fs, rp, File.ReadAllBytes(img.Path));
                }
            }
        }

        /// <summary>
        /// Writes one record: the header, whose Length equals the payload size so a reader knows
        /// how many bytes follow, then the payload itself.
        /// </summary>
        private static void WriteRecord(FileStream fs, RPControl rp, byte[] data)
        {
            // Null Comment and Controls are replaced, so every header carries a string and a
            // six-slot array.
            rp.Length = data.Length;
            rp.Comment = rp.Comment ?? "";
            rp.Controls = rp.Controls ?? new RPControlXY[6];
            // The header bytes come from StructToBytes applied to the filled RPControl and are
            // written just before the payload.
            byte[] head = IRImageView.Tools.StructToBytes(rp);
            fs.Write(head, 0, head.Length);
            fs.Write(data, 0, data.Length);
        }

        /// <summary>
        /// 封面 -> cover.xml: &lt;root&gt; 的每个子节点含一个 TextBox 或 Image (MainWindow.OpenHir 读取)
        /// </summary>
        private byte[] GetCoverXml()
        {
            // Precondition: the item at index 0 is mapped to a PageCover.
            PageCover cover = PageContentList[lstImgList[0]] as PageCover;
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("root");
            doc.AppendChild(root);
            // Each designer component becomes one Component element with a single TextBox or Image
            // child.
            foreach (DesignerComponent component in cover.designer)
            {
                XmlElement item = doc.CreateElement("Component");
                XmlElement element;
                FrameworkElement content = component.Content as FrameworkElement;
                if (content is TextBox txt)
                {
                    element = doc.CreateElement("TextBox");
                    element.SetAttribute("FontName", txt.FontFamily.Source);
                    element.SetAttribute("FontSize", txt.FontSize.ToString());
                    // Only Bold and Italic are told apart. Any other weight or style is written as
                    // Normal.
                    element.SetAttribute("FontWeight", txt.FontWeight == FontWeights.Bold ? "Bold" : "Normal");
                    element.SetAttribute("FontStyle", txt.FontStyle == FontStyles.Italic ? "Italic" : "Normal");
                    element.SetAttribute("Align", txt.HorizontalContentAlignment.ToString());
                    element.SetAttribute("Text", txt.Text);
                    // Any text decoration at all is recorded as Underline, and no decoration is
                    // recorded as an empty string.
                    element.SetAttribute("TextDecorations", txt.TextDecorations != null && txt.TextDecorations.Count > 0 ? "Underline" : "");
                }
                else if (content is Image image && image.Source is BitmapSource source)
                {
                    element = doc.CreateElement("Image");
                    // The image is encoded as PNG and stored as Base64 text inside the element.
                    PngBitmapEncoder encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(source));
                    using (MemoryStream ms = new MemoryStream())
                    {
                        encoder.Save(ms);
                        element.InnerText = Convert.ToBase64String(ms.ToArray());
                    }
                }
                else
                {
                    // Components that are neither a TextBox nor an Image with a BitmapSource are
                    // left out of cover.xml.
                    continue;
                }
                //整数: 读取时宽高用 Convert.ToInt32
                element.SetAttribute("Top", ((int)Math.Round(Canvas.GetTop(content))).ToString());
                // Position and size are rounded to whole numbers. Example: a Left of 12.6 is
                // written as "13".
                element.SetAttribute("Left", ((int)Math.Round(Canvas.GetLeft(content))).ToString());
                element.SetAttribute("Width", ((int)Math.Round(content.Width)).ToString());
                element.SetAttribute("Height", ((int)Math.Round(content.Height)).ToString());
                item.AppendChild(element);
                root.AppendChild(item);
            }
            using (MemoryStream ms = new MemoryStream())
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                // UTF-8 without a byte-order mark.
                settings.Encoding = new UTF8Encoding(false);
                using (XmlWriter writer = XmlWriter.Create(ms, settings))
                {
                    // The writer is disposed before ToArray so all of its output has been flushed
                    // into the stream.
                    doc.Save(writer);
                }
                return ms.ToArray();
            }
        }

        #endregion

        /// <summary>
        /// 保存对话框从上次保存的文件夹 (Common.SavePath, 退出时写入 Config.xml) 开始, 否则从当前浏览的文件夹; 记下所选文件的文件夹
        /// </summary>
        private bool ShowSaveDialog(SaveFileDialog dialog)
        {
            // Prefers the last save folder, then the folder being browsed. When neither exists,
            // the dialog uses its own default.
            if (Directory.Exists(Common.SavePath))
            {
                dialog.InitialDirectory = Common.SavePath;
            }
            else if (Directory.Exists(Common.CurrentFilePath))
            {
                dialog.InitialDirectory = Common.CurrentFilePath;
            }
            if (dialog.ShowDialog() != true)
            {
                return false;
            }
            // The folder is remembered only when the user confirms a file.
            Common.SavePath = Path.GetDirectoryName(dialog.FileName);
            return true;
        }

        #region 导出 Excel / Word

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            // The btnWord button exports Word. Any other sender exports Excel.
            bool word = sender == btnWord;
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = word ? "Word (*.docx)|*.docx" : "Excel (*.xlsx)|*.xlsx";
            dialog.DefaultExt = word ? ".docx" : ".xlsx";
            if (!ShowSaveDialog(dialog))
            {
                return;
            }
            string path = dialog.FileName;
            MainWindow main = Window.GetWindow(this) as MainWindow;
            // The current selection is remembered here and restored after the progress window
            // closes.
            object current = lstFilePath.SelectedItem;
            //写入器读取封面各对象的大小并把文本框画成图片: 封面要先显示出来
            lstFilePath.SelectedIndex = 0;
            // ContextIdle runs after pending layout and rendering, so the cover selected above is
            // laid out before the writer reads its sizes.
            Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
            {
                pro = new ProgressWin();
                pro.Owner = main;
                pro.ShowInTaskbar = false;
                pro.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                if (word)
                {
                    WordsWriter writer = new WordsWriter();
                    writer.progressDelegate = Progress;
                    // The writer runs on a worker task. pro was created first, so Progress calls
                    // queued from the task find the window.
                    Task.Factory.StartNew(() => writer.CreatWord(main, path));
                }
                else
                {
                    ExcelWriter writer = new ExcelWriter();
                    writer.progressDelegate = Progress;
                    Task.Factory.StartNew(() => writer.CreatExcel(main, path));
                }
                // Blocks in a modal loop until Progress closes the window, then puts back the
                // selection taken before the export.
                pro.ShowDialog();
                lstFilePath.SelectedItem = current;
            }));
        }

        #endregion
    }
}

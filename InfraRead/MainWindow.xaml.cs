/*
 * Runs the application's main window: it switches a central frame between a file browser, a
 * single-image editor, a video page and a report builder, and keeps the toolbars in step through
 * IndexPage and UIVisibility. Image files (.hir) and recordings (.vir) arrive through OpenFile,
 * ImageCallBack or the arrow and combo-box handlers. Report packages (.rephir) are unpacked into a
 * per-session temp folder, their cover.xml is rebuilt as movable designer components, and report
 * pages are added on a background task that goes through the dispatcher. A USB watcher and a
 * Bluetooth ScanWindow toggle the video, scan and photo buttons. Window_Loaded must run first
 * because it creates pageMain, loads recent folders from SQLite and reads settings into Common.
 */
using DBUtility;
using IRImageView;
using IRMeterLibrary;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Xml;
using UVCService;
using WPFDesigner;
using static IRImageView.IRVideoPictureBox;
using static TelmeRa.ScanWindow;

namespace TelmeRa
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Window state for the custom maximize button: while isNormalSize is true the window has
        /// its own size, and rcnormal holds the bounds saved just before maximizing so that
        /// btnMax_Click_1 can restore them.
        /// </summary>
        bool isNormalSize = true;
        /// <summary>
        /// Static file-browser page, created once in Window_Loaded; PageImageClose and
        /// btnFile_Checked put it back into TestPanel, and the sort handlers call its refresh.
        /// </summary>
        public static PageMain pageMain;
        /// <summary>
        /// Current view mode. UIVisibility reads it to choose toolbars, and btnClose_Click_1 only
        /// offers to quit while it holds one of its four recognized values.
        /// </summary>
        public PageTypeEnum IndexPage = PageTypeEnum.File;
        /// <summary>
        /// Path opened through OpenFile at the end of Window_Loaded when non-null, so it must be
        /// assigned before the window loads.
        /// </summary>
        public string StartupFile = null;
        Rect rcnormal;
        /// <summary>
        /// Current report list page; it is disposed and replaced each time a report is opened or
        /// created, and Languages_UpdateLangEvent refreshes its pages.
        /// </summary>
        public PageRptList pagelist;
        /// <summary>
        /// Stays null if ScanWindow could not be constructed in the constructor, in which case the
        /// scan button is hidden.
        /// </summary>
        private ScanWindow scanWindow = null;
        /// <summary>
        /// Backing store for IsConnnected, defaulting to false, with IsConnnectedChanged swapping
        /// the scan and photo buttons on every change.
        /// </summary>
        public static readonly DependencyProperty IsConnnectedProperty = DependencyProperty.Register("IsConnnected", typeof(bool), typeof(MainWindow), new UIPropertyMetadata(false, new PropertyChangedCallback(IsConnnectedChanged)));

        /// <summary>
        /// A single progress window is reused for all Bluetooth transfer progress instead of being
        /// created per transfer; Window_Loaded sets its owner.
        /// </summary>
        private IRImageProcess irImageProcess = new IRImageProcess();
        /// <summary>
        /// Field initializers, including myUsb declared further down, run before this body, so the
        /// USB watcher can be registered immediately; EnableVideo then sets the initial state of
        /// the video button.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            // The same handler gets both the arrival and the removal events; the one-second
            // TimeSpan is passed to USBMonitor as its watcher interval.
            myUsb.AddUSBEventWatcher(USBEventHandler, USBEventHandler, new TimeSpan(0, 0, 1));
            // A failed ScanWindow construction leaves scanWindow null, which is why Window_Loaded
            // checks it before setting the owner.
            try
            {
                scanWindow = new ScanWindow();
                scanWindow.progressCallBack += ScanWindow_progressCallBack;
                scanWindow.connectChange += ScanWindow_connectChange;
            }
            catch
            {
                //找不到蓝牙驱动
                btnScan.Visibility = System.Windows.Visibility.Hidden;
            }
            // Called once at startup so the video controls match whatever cameras are already
            // attached, before any USB event arrives.
            EnableVideo();
        }

        #region 结构体转换
        /// <summary>
        /// 将对象转换为类的实例。
        /// </summary>
        /// <param name="obj">类的实例</param>
        /// <param name="bytes">byte数组</param>
        /// <returns></returns>
        private object BytesToStruct(object obj, byte[] bytes)
        {
            // Only the runtime type of obj is used; its contents are ignored and a new instance is
            // built from the first Marshal.SizeOf(type) bytes. A byte array shorter than that size
            // makes Marshal.Copy throw, and the finally still frees the unmanaged buffer.
            Type type = obj.GetType();
            int size = Marshal.SizeOf(type);
            IntPtr ptr = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.Copy(bytes, 0, ptr, size);
                return Marshal.PtrToStructure(ptr, type);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }

        /// <summary>
        /// 将类的实例转化为byte数组
        /// </summary>
        /// <param name="structObj"></param>
        /// <returns></returns>
        private byte[] CopyMemFromStruct(object structObj)
        {
            // Copies a marshalable object into a new byte array of Marshal.SizeOf bytes through a
            // temporary unmanaged buffer. If SizeOf throws, null is returned; if a later step
            // throws, the array already allocated is returned with whatever it holds so far, often
            // all zeros.
            byte[] RawDatas = null;
            IntPtr prt = IntPtr.Zero;
            try
            {
                int RawStructSize = Marshal.SizeOf(structObj);
                RawDatas = new byte[RawStructSize];
                prt = Marshal.AllocHGlobal(RawStructSize);
                Marshal.StructureToPtr(structObj, prt, false);
                Marshal.Copy(prt, RawDatas, 0, RawStructSize);
                Marshal.FreeHGlobal(prt);
            }
            catch (Exception)
            {
                // The buffer is freed here only on failure; on success it was already freed inside
                // the try.
                if (prt != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(prt);
                }
            }
            return RawDatas;
        } 
        #endregion
        /// <summary>
        /// Device watcher whose arrival and removal events feed USBEventHandler.
        /// </summary>
        private USBMonitor myUsb = new USBMonitor();
        /// <summary>
        /// Handles the WMI events from USBMonitor. Creation and deletion events are handled the
        /// same way, by re-checking for cameras, and other event classes are ignored. These events
        /// arrive off the UI thread, which is why EnableVideo goes through Dispatcher.Invoke.
        /// </summary>
        private void USBEventHandler(Object sender, EventArrivedEventArgs e)
        {
            if (e.NewEvent.ClassPath.ClassName == "__InstanceCreationEvent")
            {
                Debug.WriteLine("插入");
                // EnableVideo runs once for each USB controller device the event reports, so one
                // event covering several devices re-checks several times, and an event reporting
                // none changes nothing.
                foreach (USBControllerDevice usbDevice in USBMonitor.WhoUSBControllerDevice(e))
                {
                    EnableVideo();
                }
            }
            else if (e.NewEvent.ClassPath.ClassName == "__InstanceDeletionEvent")
            {
                foreach (USBControllerDevice usbDevice in USBMonitor.WhoUSBControllerDevice(e))
                {
                    EnableVideo();
                }
            }
        }

        /// <summary>
        /// Re-queries UVC cameras and shows or collapses the video button and its two labels. It
        /// runs synchronously on the UI thread through Dispatcher.Invoke because callers include
        /// the USB watcher thread.
        /// </summary>
        public void EnableVideo()
        {
            Dispatcher.Invoke(() =>
            {
                USBCamTools usbCam = new USBCamTools(UVCService.VideoMode.RGB565);
                var videoCount = usbCam.FindeDevice();
                // A non-negative result from FindeDevice shows the video controls; only a negative
                // result hides them.
                if (videoCount >= 0)
                {
                    btnVideo.Visibility = System.Windows.Visibility.Visible;
                    lblVideo1.Visibility = System.Windows.Visibility.Visible;
                    lblVideo2.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    btnVideo.Visibility = System.Windows.Visibility.Collapsed;
                    lblVideo1.Visibility = System.Windows.Visibility.Collapsed;
                    lblVideo2.Visibility = System.Windows.Visibility.Collapsed;
                    // When video becomes unavailable the file button is checked so a visible tab
                    // stays selected.
                    btnFile.IsChecked = true;
                }
            });
        }

        /// <summary>
        /// Raised by ScanWindow when the Bluetooth link comes up or goes down; setting the
        /// dependency property triggers IsConnnectedChanged.
        /// </summary>
        private void ScanWindow_connectChange(bool status)
        {
            IsConnnected = status;
            Console.WriteLine("connectChange:" + status.ToString());
        }

        /// <summary>
        /// Connection flag stored in IsConnnectedProperty; every write goes through the property
        /// system, so its change callback runs on each actual change.
        /// </summary>
        public bool IsConnnected
        {
            get { return (bool)GetValue(IsConnnectedProperty); }
            set { SetValue(IsConnnectedProperty, value); }
        }

        /// <summary>
        /// Property-change callback: when connected the scan button is replaced by the second scan
        /// button and the photo button; when disconnected the reverse. The photo button is
        /// therefore only visible while a device is connected.
        /// </summary>
        private static void IsConnnectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var window = d as MainWindow;
            window.IsConnnected = (bool)e.NewValue;
            if (window.IsConnnected)
            {
                window.btnScan.Visibility = System.Windows.Visibility.Hidden;
                window.btnScan2.Visibility = System.Windows.Visibility.Visible;
                window.btnPhoto.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                window.btnScan.Visibility = System.Windows.Visibility.Visible;
                window.btnScan2.Visibility = System.Windows.Visibility.Hidden;
                window.btnPhoto.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Progress from the Bluetooth transfer, as a fraction where 1 means 100 percent.
        /// BeginInvoke queues the update on the UI thread without blocking the caller.
        /// </summary>
        private void ScanWindow_progressCallBack(float progress)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // A progress of exactly 0 hides the window; any other value shows it if needed and
                // updates the label.
                if (progress == 0)
                {
                    irImageProcess.Visibility = Visibility.Hidden;
                }
                else
                {
                    if (irImageProcess.Visibility == Visibility.Hidden)
                    {
                        irImageProcess.Show();
                        // The fraction is scaled to a percentage with one decimal: for example
                        // 0.456 becomes 45.6 and the label reads the lblBLEProgress text followed
                        // by "45.6%".
                        irImageProcess.lbl_Progess.Content = (this.FindResource("lblBLEProgress") as string) + string.Format("{0}%", (progress * 100f).ToString("F1"));
                    }
                    else
                        irImageProcess.lbl_Progess.Content = (this.FindResource("lblBLEProgress") as string) + string.Format("{0}%", (progress * 100f).ToString("F1"));
                }
            }));
        }

        #region 打开文件

        /// <summary>
        /// Opens a file by extension, compared lowercase: .hir goes to the image editor, .rephir to
        /// the report builder through OpenHir, and anything else is ignored. Only the .hir path
        /// reaches the code after the switch.
        /// </summary>
        public void OpenFile(string arg)
        {

            switch (System.IO.Path.GetExtension(arg).ToLower())
            {
                case ".hir":     //编辑页
                    // The image is first loaded into a throwaway 400 by 400 picture box and closed
                    // again, so an unreadable file returns before the combo box or the current
                    // page is touched.
                    var irp = new IRPictureBoxLibrary();
                    irp.Width = 400;
                    irp.Height = 400;
                    var loadsucceed = irp.OpenImage(arg);
                    irp.CloseImage();
                    if (!loadsucceed)
                    {
                        return;
                    }
                    // A file opened this way is shown alone: the combo box holds just its name and
                    // the counter reads 1/1.
                    CboIndex.Items.Clear();
                    CboIndex.Items.Add(System.IO.Path.GetFileName(arg));
                    lblSelectIndex.Content = string.Format("{0}/{1}", 1, 1);
                    ImageManage.SelectIndex = 0;
                    CboIndex.SelectedItem = System.IO.Path.GetFileName(arg);
                    var pi = new PageImg(arg);
                    // Setting Content navigates the frame; removing the back entry drops the
                    // previous page from the journal so back navigation cannot return to it. Any
                    // failure while doing so is ignored, and the same pattern follows every page
                    // switch in this window.
                    TestPanel.Content = pi;
                    try
                    {
                        if (TestPanel.CanGoBack)
                        {
                            TestPanel.RemoveBackEntry();
                        }
                    }
                    catch { }

                    break;
                // OpenHir sets IndexPage itself, so this branch returns before the Edit mode below
                // is applied.
                case ".rephir":      //报告页
                    OpenHir(arg);
                    return;
                default:
                    return;
            }

            // Edit mode also shows the left and right arrows, through UIVisibility.
            IndexPage = PageTypeEnum.Edit;
            UIVisibility();
        }

        /// <summary>
        /// Unpacks a .rephir package into a new temp folder, rebuilds the cover page from its
        /// cover.xml, then adds one report page per matching .Hir file on a background task. Unless
        /// this is the first report of the session, the user is asked to confirm; answering No
        /// leaves everything unchanged.
        /// </summary>
        private void OpenHir(string path)
        {
            var guid = Guid.NewGuid();
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            var appName = System.IO.Path.GetFileName(Assembly.GetEntryAssembly().GetName().Name);
            // Each open gets its own GUID folder under LocalApplicationData\Temp\<entry assembly
            // name>, so successive reports never share extracted files; DelectTemp clears these
            // folders at the next startup.
            var savePath = string.Format($"{folder}\\Temp\\{appName}\\{guid.ToString()}");
            Dictionary<RPControl, RPPageControls> list = null;
            MessageBoxResult result;
            // The first report opened in a session skips the confirmation prompt, and the flag is
            // then cleared so later opens ask.
            if (Common.IsFirstCreatReport)
            {
                result = MessageBoxResult.Yes;
                Common.IsFirstCreatReport = false;
            }
            else
            {
                string message = this.FindResource("MsgOpenReport") as string;
                result = MessageBox.Show(message, "", MessageBoxButton.YesNo, MessageBoxImage.Question);
            }
            if (result == MessageBoxResult.Yes)
            {
                btnReport.IsChecked = true;
                IndexPage = PageTypeEnum.Report;
                List<string> hirFiles = new List<string>();
                if (!Directory.Exists(savePath))
                {
                    Directory.CreateDirectory(savePath);
                }
                // The returned dictionary maps each packaged entry to its page layout data; the
                // extracted files are written into savePath.
                list = Common.ReadImg(path, savePath);//解压patch
                //获取解压出来的hir
                DirectoryInfo root = new DirectoryInfo(savePath);
                // Only files extracted with a .Hir extension become report pages; the Windows
                // file-name match ignores case.
                foreach (FileInfo file in root.GetFiles("*.Hir"))
                {
                    hirFiles.Add(file.FullName);
                }
                // The previous report list is disposed before a new one is created, so only one
                // PageRptList is alive at a time.
                if (pagelist != null)
                {
                    pagelist.Dispose();
                    pagelist = null;
                }
                pagelist = new PageRptList();
                var cover = new PageCover();
                cover.designer.Clear();
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                // cover.xml must exist in the package; XmlDocument.Load throws if it is missing,
                // and nothing here catches that. The XmlResolver is set to null so external
                // resources referenced by the document are not resolved.
                xmlDoc.Load(savePath + "\\cover.xml");
                XmlNode rootNode = xmlDoc.SelectSingleNode("/root");
                XmlNodeList xnl = rootNode.ChildNodes;
                // Each child of /root wraps one component, and only its first child is read: a
                // TextBox or Image element with its values stored as attributes. Any other element
                // name is skipped.
                foreach (XmlNode xn in xnl)
                {
                    XmlNode currentDesigner = xn.ChildNodes[0];
                    string top1, left1, width1, height1, fontname1, fontsize1, fontweight1, fontstyle1, align1, text1, textDecorations;
                    DesignerComponent designer;
                    switch (currentDesigner.Name)
                    {
                        case "TextBox":
                            top1 = currentDesigner.Attributes.GetNamedItem("Top").InnerText;
                            left1 = currentDesigner.Attributes.GetNamedItem("Left").InnerText;
                            width1 = currentDesigner.Attributes.GetNamedItem("Width").InnerText;
                            height1 = currentDesigner.Attributes.GetNamedItem("Height").InnerText;
                            fontname1 = currentDesigner.Attributes.GetNamedItem("FontName").InnerText;
                            fontsize1 = currentDesigner.Attributes.GetNamedItem("FontSize").InnerText;
                            fontweight1 = currentDesigner.Attributes.GetNamedItem("FontWeight").InnerText;
                            fontstyle1 = currentDesigner.Attributes.GetNamedItem("FontStyle").InnerText;
                            align1 = currentDesigner.Attributes.GetNamedItem("Align").InnerText;
                            text1 = currentDesigner.Attributes.GetNamedItem("Text").InnerText;
                            // TextDecorations is the only optional attribute: GetNamedItem returns
                            // null when it is absent, the InnerText access throws, and the catch
                            // falls back to no decoration. The other attributes have no such
                            // fallback, so a missing one throws out of this method.
                            textDecorations = "";
                            try
                            {
                                textDecorations = currentDesigner.Attributes.GetNamedItem("TextDecorations").InnerText;
                            }
                            catch
                            {
                                textDecorations = "";
                            }
                            break;
                        // Image components are fully built inside this case, and the continue
                        // below skips the text-box construction that follows the switch.
                        case "Image":
                            {
                                string top2 = currentDesigner.Attributes.GetNamedItem("Top").InnerText;
                                string left2 = currentDesigner.Attributes.GetNamedItem("Left").InnerText;
                                string width2 = currentDesigner.Attributes.GetNamedItem("Width").InnerText;
                                string height2 = currentDesigner.Attributes.GetNamedItem("Height").InnerText;
                                string value = currentDesigner.InnerText;
                                // The element text is Base64 image data; invalid Base64 makes
                                // Convert.FromBase64String throw.
                                byte[] RawDatas1 = Convert.FromBase64String(value);
                                Image image = new Image();
                                BitmapImage im = Common.ByteArrayToBitmapImage(RawDatas1);
                                image.Source = im;
                                image.Focusable = true;
                                // Width and height fall back to 100 and 50 when they cannot be
                                // converted, but Top and Left below have no fallback.
                                try
                                {
                                    image.Width = Convert.ToDouble(width2);
                                }
                                catch
                                {
                                    image.Width = 100;
                                }
                                try
                                {
                                    image.Height = Convert.ToDouble(height2);
                                }
                                catch
                                {
                                    image.Height = 50;
                                }
                                image.SetValue(Canvas.TopProperty, Convert.ToDouble(top2));
                                image.SetValue(Canvas.LeftProperty, Convert.ToDouble(left2));
                                image.MouseLeftButtonDown += cover.img_MouseLeftButtonDown;
                                DesignerComponent designer2 = new DesignerComponent(image);
                                designer2.CanMove = true;
                                designer2.CanHResize = true;
                                designer2.CanVResize = true;
                                cover.designer.Add(designer2);

                            }
                            // continue moves to the next XML node, so only the TextBox case, which
                            // ends with break, reaches the text-box code after the switch.
                            continue;
                        default:
                            continue;
                    }
                    TextBox txt = new TextBox();
                    switch (textDecorations)
                    {
                        case "Underline":
                            txt.TextDecorations = TextDecorations.Underline;
                            break;
                        default:
                            break;
                    }
                    try
                    {
                        txt.Width = Convert.ToInt32(width1);
                    }
                    catch
                    {
                        txt.Width = 100;
                    }
                    try
                    {
                        txt.Height = Convert.ToInt32(height1);
                    }
                    catch
                    {
                        txt.Height = 50;
                    }
                    txt.Style = this.FindResource("ReportTextBoxStyle") as Style;
                    txt.TextWrapping = TextWrapping.Wrap;
                    txt.SetValue(Canvas.TopProperty, Convert.ToDouble(top1));
                    txt.SetValue(Canvas.LeftProperty, Convert.ToDouble(left1));
                    txt.FontFamily = new FontFamily(fontname1);
                    txt.FontSize = Convert.ToDouble(fontsize1);
                    // Only the exact string "Bold" gives bold text; any other value, including an
                    // empty one, gives normal weight.
                    switch (fontweight1)
                    {
                        case "Bold":
                            txt.FontWeight = FontWeights.Bold;
                            break;
                        default:
                            txt.FontWeight = FontWeights.Normal;
                            break;
                    }
                    // Only "Italic" changes the style; any other value leaves the TextBox default.
                    switch (fontstyle1)
                    {
                        case "Italic":
                            txt.FontStyle = FontStyles.Italic;
                            break;
                        default:
                            break;
                    }
                    // "Center" and "Right" are matched exactly, case-sensitively; anything else
                    // aligns left.
                    switch (align1)
                    {
                        case "Center":
                            txt.HorizontalContentAlignment = HorizontalAlignment.Center;
                            break;
                        case "Right":
                            txt.HorizontalContentAlignment = HorizontalAlignment.Right;
                            break;
                        default:
                            txt.HorizontalContentAlignment = HorizontalAlignment.Left;
                            break;

                    }
                    txt.PreviewMouseLeftButtonDown += cover.text_PreviewMouseLeftButtonDown;
                    txt.Text = text1;
                    designer = new DesignerComponent(txt);
                    designer.CanMove = true;
                    designer.CanHResize = true;
                    designer.CanVResize = true;
                    cover.designer.Add(designer);
                }
                string summary = this.FindResource("lblCover") as string;
                ImageControl control = new ImageControl();
                control.FileName = summary;
                // The cover is always the first entry in the report list, and index 0 selects it.
                pagelist.PageContentList.Add(control, cover);
                pagelist.lstImgList.Add(control);
                pagelist.lstFilePath.SelectedIndex = 0;
                TestPanel.Content = pagelist;
                try
                {
                    if (TestPanel.CanGoBack)
                    {
                        TestPanel.RemoveBackEntry();
                    }
                }
                catch { }
                // Common.LastReport is what the report tab and PageImageClose return to, so it is
                // pointed at the new list here.
                Common.LastReport = null;
                Common.LastReport = pagelist;
                // The progress window is owned by this window and centred on it; the background
                // task shows it and pagelist.Progress reports to it.
                pagelist.pro = new ProgressWin();
                pagelist.pro.Owner = this;
                pagelist.pro.ShowInTaskbar = false;
                pagelist.pro.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // Counting starts at 1 because the cover page is already in the list, so the first
                // report page reports 2.
                int count = 1;


                // The loop runs off the UI thread, but every control it creates or changes is
                // touched only inside Dispatcher.Invoke.
                Task.Factory.StartNew(() =>
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        pagelist.pro.Show();
                    }));
                    // Each packaged entry is matched by exact file name against every extracted
                    // .Hir file; entries without a matching file produce no page.
                    foreach (var rpControl in list.Keys)
                    {
                        foreach (string hirFile in hirFiles)
                        {
                            if (rpControl.Name == System.IO.Path.GetFileName(hirFile))
                            {
                                // Invoke blocks until the UI thread has built and added the page,
                                // so pages are added in the order of the dictionary keys.
                                Dispatcher.Invoke(new Action(() =>
                                {
                                    PageRpt2 page = null;
                                    // When layout data is present its Id and coordinate pairs
                                    // become a dictionary for PageRpt2; a repeated Id would make
                                    // Add throw.
                                    if (list[rpControl].controlXY != null)
                                    {
                                        Dictionary<int, Rect> controlXY = new Dictionary<int, Rect>();
                                        for (int i = 0; i < list[rpControl].controlXY.Length; i++)
                                        {
                                            controlXY.Add(list[rpControl].controlXY[i].Id, list[rpControl].controlXY[i].coordinate);
                                        }
                                        page = new PageRpt2(hirFile, controlXY);
                                    }
                                    else
                                    {
                                        page = new PageRpt2(hirFile);
                                    }
                                    page.Comment = rpControl.Comment;
                                    page.chk_IR.IsChecked = rpControl.IsShowIR;
                                    page.chk_VL.IsChecked = rpControl.IsShowVL;
                                    page.chk_Data.IsChecked = rpControl.IsShowData;
                                    page.chk_Comment.IsChecked = rpControl.IsShowComment;
                                    page.chk_Fuse.IsChecked = rpControl.IsShowFuse;
                                    page.Delete += pagelist.pageRpt2_Delete;
                                    ImageControl control2 = new ImageControl();
                                    control2.FileName = rpControl.Name;
                                    control2.Path = hirFile;
                                    pagelist.PageContentList.Add(control2, page);
                                    pagelist.lstImgList.Add(control2);
                                    // The page count grows before each report, so with three
                                    // matching pages the reported values are 2, 3 and 4 against a
                                    // total of 3.
                                    pagelist.Progress(++count, list.Count);
                                }));
                                // Each matched page is followed by a 10 ms pause on the worker
                                // thread before the next match.
                                Thread.Sleep(10);
                            }
                        }

                    }
                    // A final call reports the total against itself after the loop, even when no
                    // entry matched.
                    pagelist.Progress(list.Count, list.Count);
                });
            }
            else
            {
            }
        }

        /// <summary>
        /// Starts a new report from the defaultTemplate file stored directly under
        /// LocalApplicationData\&lt;entry assembly name&gt;, not under Temp. With no template, or a
        /// template without cover.xml, the result is a report list holding an empty cover. The
        /// entries unpacked from the template are not turned into report pages; only the cover is
        /// used.
        /// </summary>
        public void OpenDefaultTemplate()
        {
            var guid = Guid.NewGuid();
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            var appName = System.IO.Path.GetFileName(Assembly.GetEntryAssembly().GetName().Name);
            var savePath = string.Format($"{folder}\\Temp\\{appName}\\{guid.ToString()}");
            // This is the template location, separate from the GUID temp folder into which it is
            // unpacked.
            string path= folder+"\\"+appName+"\\"+"defaultTemplate";
            btnReport.IsChecked = true;
            IndexPage = PageTypeEnum.Report;
            if (!Directory.Exists(savePath))
            {
                Directory.CreateDirectory(savePath);
            }
            // Common.ReadImg runs only when the template exists, and its returned dictionary is
            // discarded here.
            if (System.IO.File.Exists(path))
            {
                Common.ReadImg(path, savePath);//解压patch
            }
            if (pagelist != null)
            {
                pagelist.Dispose();
                pagelist = null;
            }
            pagelist = new PageRptList();
            var cover = new PageCover();
            // Unlike OpenHir, a missing cover.xml is tolerated and leaves the cover page as
            // PageCover created it.
            if (System.IO.File.Exists(savePath+"\\cover.xml"))
            {
                cover.designer.Clear();
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(savePath + "\\cover.xml");
                XmlNode rootNode = xmlDoc.SelectSingleNode("/root");
                XmlNodeList xnl = rootNode.ChildNodes;
                foreach (XmlNode xn in xnl)
                {
                    // Cover parsing here follows the same rules as in OpenHir: TextBox and Image
                    // components only, TextDecorations optional, and width or height falling back
                    // to 100 by 50.
                    XmlNode currentDesigner = xn.ChildNodes[0];
                    string top1, left1, width1, height1, fontname1, fontsize1, fontweight1, fontstyle1, align1, text1, textDecorations;
                    DesignerComponent designer;
                    switch (currentDesigner.Name)
                    {
                        case "TextBox":
                            top1 = currentDesigner.Attributes.GetNamedItem("Top").InnerText;
                            left1 = currentDesigner.Attributes.GetNamedItem("Left").InnerText;
                            width1 = currentDesigner.Attributes.GetNamedItem("Width").InnerText;
                            height1 = currentDesigner.Attributes.GetNamedItem("Height").InnerText;
                            fontname1 = currentDesigner.Attributes.GetNamedItem("FontName").InnerText;
                            fontsize1 = currentDesigner.Attributes.GetNamedItem("FontSize").InnerText;
                            fontweight1 = currentDesigner.Attributes.GetNamedItem("FontWeight").InnerText;
                            fontstyle1 = currentDesigner.Attributes.GetNamedItem("FontStyle").InnerText;
                            align1 = currentDesigner.Attributes.GetNamedItem("Align").InnerText;
                            text1 = currentDesigner.Attributes.GetNamedItem("Text").InnerText;
                            textDecorations = "";
                            try
                            {
                                textDecorations = currentDesigner.Attributes.GetNamedItem("TextDecorations").InnerText;
                            }
                            catch
                            {
                                textDecorations = "";
                            }
                            break;
                        case "Image":
                            {
                                string top2 = currentDesigner.Attributes.GetNamedItem("Top").InnerText;
                                string left2 = currentDesigner.Attributes.GetNamedItem("Left").InnerText;
                                string width2 = currentDesigner.Attributes.GetNamedItem("Width").InnerText;
                                string height2 = currentDesigner.Attributes.GetNamedItem("Height").InnerText;
                                string value = currentDesigner.InnerText;
                                byte[] RawDatas1 = Convert.FromBase64String(value);
                                Image image = new Image();
                                BitmapImage im = Common.ByteArrayToBitmapImage(RawDatas1);
                                image.Source = im;
                                image.Focusable = true;
                                try
                                {
                                    image.Width = Convert.ToDouble(width2);
                                }
                                catch
                                {
                                    image.Width = 100;
                                }
                                try
                                {
                                    image.Height = Convert.ToDouble(height2);
                                }
                                catch
                                {
                                    image.Height = 50;
                                }
                                image.SetValue(Canvas.TopProperty, Convert.ToDouble(top2));
                                image.SetValue(Canvas.LeftProperty, Convert.ToDouble(left2));
                                image.MouseLeftButtonDown += cover.img_MouseLeftButtonDown;
                                DesignerComponent designer2 = new DesignerComponent(image);
                                designer2.CanMove = true;
                                designer2.CanHResize = true;
                                designer2.CanVResize = true;
                                cover.designer.Add(designer2);

                            }
                            continue;
                        default:
                            continue;
                    }
                    TextBox txt = new TextBox();
                    switch (textDecorations)
                    {
                        case "Underline":
                            txt.TextDecorations = TextDecorations.Underline;
                            break;
                        default:
                            break;
                    }
                    try
                    {
                        txt.Width = Convert.ToInt32(width1);
                    }
                    catch
                    {
                        txt.Width = 100;
                    }
                    try
                    {
                        txt.Height = Convert.ToInt32(height1);
                    }
                    catch
                    {
                        txt.Height = 50;
                    }
                    txt.Style = this.FindResource("ReportTextBoxStyle") as Style;
                    txt.TextWrapping = TextWrapping.Wrap;
                    txt.SetValue(Canvas.TopProperty, Convert.ToDouble(top1));
                    txt.SetValue(Canvas.LeftProperty, Convert.ToDouble(left1));
                    txt.FontFamily = new FontFamily(fontname1);
                    txt.FontSize = Convert.ToDouble(fontsize1);
                    switch (fontweight1)
                    {
                        case "Bold":
                            txt.FontWeight = FontWeights.Bold;
                            break;
                        default:
                            txt.FontWeight = FontWeights.Normal;
                            break;
                    }
                    switch (fontstyle1)
                    {
                        case "Italic":
                            txt.FontStyle = FontStyles.Italic;
                            break;
                        default:
                            break;
                    }
                    switch (align1)
                    {
                        case "Center":
                            txt.HorizontalContentAlignment = HorizontalAlignment.Center;
                            break;
                        case "Right":
                            txt.HorizontalContentAlignment = HorizontalAlignment.Right;
                            break;
                        default:
                            txt.HorizontalContentAlignment = HorizontalAlignment.Left;
                            break;

                    }
                    txt.PreviewMouseLeftButtonDown += cover.text_PreviewMouseLeftButtonDown;
                    txt.Text = text1;
                    designer = new DesignerComponent(txt);
                    designer.CanMove = true;
                    designer.CanHResize = true;
                    designer.CanVResize = true;
                    cover.designer.Add(designer);
                }
            }
            // As in OpenHir, the cover is added as the first and selected entry, the frame shows
            // the list, and Common.LastReport points to it.
            string summary = this.FindResource("lblCover") as string;
            ImageControl control = new ImageControl();
            control.FileName = summary;
            pagelist.PageContentList.Add(control, cover);
            pagelist.lstImgList.Add(control);
            pagelist.lstFilePath.SelectedIndex = 0;
            TestPanel.Content = pagelist;
            try
            {
                if (TestPanel.CanGoBack)
                {
                    TestPanel.RemoveBackEntry();
                }
            }
            catch { }
            Common.LastReport = null;
            Common.LastReport = pagelist;
        }

        #endregion


        #region 删除temp
        /// <summary>
        /// Deletes every file and subfolder under LocalApplicationData\Temp\&lt;entry assembly
        /// name&gt;, the folder that holds the unpacked reports. An entry that cannot be deleted is
        /// skipped, and any other failure, such as the folder not existing, is swallowed so startup
        /// continues.
        /// </summary>
        public void DelectTemp()
        {
            try
            {
                string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                var appName = System.IO.Path.GetFileName(Assembly.GetEntryAssembly().GetName().Name);
                var savePath = folder + "\\Temp\\" + appName + "\\";
                DirectoryInfo dir = new DirectoryInfo(savePath);
                // Folders are deleted recursively, so each GUID extraction folder goes with all
                // its contents.
                FileSystemInfo[] fileinfo = dir.GetFileSystemInfos();  //返回目录中所有文件和子目录
                foreach (FileSystemInfo entry in fileinfo)
                {
                    try
                    {
                        if (entry is FileInfo)            //判断是否文件
                            entry.Delete();
                        else
                            (entry as DirectoryInfo).Delete(true);
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {

            }
        }

        #endregion

        /// <summary>
        /// Sets the title to the executing assembly's name and loads the logo from the Resource
        /// folder as &lt;that name&gt;.png; if that resource is missing, the exception is swallowed
        /// and the default logo stays.
        /// </summary>
        public void CustomInit()
        {
            try
            {
                Title = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
                var str = string.Format("pack://application:,,,/Resource/{0}", Title + ".png");
                ImgLogo.Source = new BitmapImage(new Uri(str));
            }
            catch { }
        }
        #region 主窗体
        /// <summary>
        /// Quit handler. For any IndexPage value other than File, Edit, EditOne or Report it
        /// returns without doing anything. Otherwise it saves the current save path to the config,
        /// asks for confirmation, releases the video page if one is open and ends the process.
        /// </summary>
        private void btnClose_Click_1(object sender, RoutedEventArgs e)
        {
            switch (IndexPage)
            {
                case PageTypeEnum.File:
                case PageTypeEnum.Edit:
                case PageTypeEnum.EditOne:
                case PageTypeEnum.Report:
                    break;
                default:
                    return;
            }

            // The save path is written before the dialog opens, so it is persisted even when the
            // user cancels quitting.
            xmlConfig config = new xmlConfig();
            config.WriteConfig("SavePath", Common.SavePath);
            
            QuitWindow q = new QuitWindow();
            q.Owner = this;
            q.WindowStartupLocation = WindowStartupLocation.CenterOwner;//弹出窗体在父窗体显示的方式
            q.ShowInTaskbar = false;
            // ShowDialog returns a nullable bool; .Value throws if it is null, so this relies on
            // QuitWindow always setting DialogResult.
            var result = q.ShowDialog().Value;
            if (result)
            {
                // A running capture is stopped and the image closed before exiting, because
                // Environment.Exit ends the process at once.
                if (TestPanel.Content is PageVideo)
                {
                    var content = TestPanel.Content as PageVideo;
                    if (content.btnSampling.IsChecked.GetValueOrDefault())
                    {
                        content.btnSampling.IsChecked = false;
                    }
                    content.irPic.CloseImage();
                }
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Leaves the editor or video page and returns to the report list when the report tab is
        /// checked, otherwise to the file browser. It acts only in Edit and EditOne modes. An
        /// unsaved image is saved and closed only when the user confirms in SaveWindow; otherwise
        /// it is left as it is.
        /// </summary>
        public void PageImageClose()
        {
            switch (IndexPage)
            {
                case PageTypeEnum.Edit:
                case PageTypeEnum.EditOne:
                    if (TestPanel.Content is PageImg)
                    {
                        var page = TestPanel.Content as PageImg;
                        // Save errors are written to the log rather than shown, and the page
                        // switch below still happens.
                        if (!page.IsSaved)
                        {
                            var close = new SaveWindow();
                            close.ShowInTaskbar = false;
                            close.Owner = this;
                            close.ShowDialog();
                            if (close.DialogResult.GetValueOrDefault())
                            {
                                try
                                {
                                    page.irPic.SaveImage();
                                    page.irPic.CloseImage();
                                }
                                catch (Exception ex)
                                {
                                    logging log = new logging();
                                    log.WriterLine(ex.Message, true);
                                }

                            }
                        }
                    }

                    // Video pages have their sampling toggle switched off and their image closed
                    // before the page is replaced.
                    if (TestPanel.Content is PageVideo)
                    {
                        var content = TestPanel.Content as PageVideo;
                        if (content.btnSampling.IsChecked.GetValueOrDefault())
                        {
                            content.btnSampling.IsChecked = false;
                        }
                        content.irPic.CloseImage();
                    }
                    // The checked state of the report tab decides the destination; if no report
                    // exists yet, only the mode changes and the current content stays.
                    if (btnReport.IsChecked.GetValueOrDefault())
                    {
                        if (Common.LastReport != null)
                        {
                            TestPanel.Content = Common.LastReport;
                        }
                        IndexPage = PageTypeEnum.Report;
                        UIVisibility();
                    }
                    else
                    {
                        TestPanel.Content = pageMain;
                        try
                        {
                            if (TestPanel.CanGoBack)
                            {
                                TestPanel.RemoveBackEntry();
                            }
                        }
                        catch { }
                        IndexPage = PageTypeEnum.File;
                        UIVisibility();
                    }
                    // Calls the report list's menuDelete_Click directly, with a new MenuItem named
                    // "menuRefresh" as the sender.
                    if (pagelist != null)
                    {
                        pagelist.menuDelete_Click(new MenuItem() { Name = "menuRefresh" }, new RoutedEventArgs());
                    }
                    break;


            }
        }

        /// <summary>
        /// Maximizes by resizing to the desktop work area, which leaves the taskbar visible, rather
        /// than by changing WindowState. The previous bounds are stored in rcnormal, and the button
        /// style resource is swapped to match. For example, a 1200 by 800 window at (100, 50)
        /// becomes work-area sized at (0, 0) and returns to those values on the next click.
        /// </summary>
        private void btnMax_Click_1(object sender, RoutedEventArgs e)
        {
            if (isNormalSize)
            {
                rcnormal = new Rect(this.Left, this.Top, this.Width, this.Height);
                this.Top = 0;
                this.Left = 0;
                this.Width = System.Windows.SystemParameters.WorkArea.Width;
                this.Height = System.Windows.SystemParameters.WorkArea.Height;
                this.btnMax.SetResourceReference(StyleProperty, "maxButton");
                isNormalSize = false;
            }
            else
            {
                this.Left = rcnormal.Left;
                this.Top = rcnormal.Top;
                this.Width = rcnormal.Width;
                this.Height = rcnormal.Height;
                this.btnMax.SetResourceReference(StyleProperty, "normalButton");
                isNormalSize = true;
            }
        }

        private void btnMin_Click_1(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Lets the title label drag the window, because it has no system title bar to drag.
        /// </summary>
        private void Label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
        #endregion

        #region 切换hir
        /// <summary>
        /// Callback from pageMain's ImageEvent when a file entry is chosen: .vir files open on a
        /// video page, .hir files open in the image editor, and any other extension is ignored.
        /// Both cases end in EditOne mode, which hides the arrows.
        /// </summary>
        public void ImageCallBack(object sender)
        {
            var image = sender as ImageControl;
            switch (System.IO.Path.GetExtension(image.Path).ToLower())
            {
                // A recording is shown alone, so the combo box holds only its name and the counter
                // reads 1/1.
                case ".vir":
                    CboIndex.Items.Clear();
                    lblSelectIndex.Content = string.Format("{0}/{1}", 1, 1);
                    CboIndex.Items.Add(System.IO.Path.GetFileName(image.Path));
                    CboIndex.SelectedIndex = 0;

                    var pageVideo = new PageVideo(VideoTypeEnum.File, image.Path);
                    TestPanel.Content = pageVideo;
                    try
                    {
                        if (TestPanel.CanGoBack)
                        {
                            TestPanel.RemoveBackEntry();
                        }
                    }
                    catch
                    {

                    }
                    break;
                case ".hir":
                    // An image chosen while a video page is showing is ignored, and the video
                    // stays in place.
                    if (TestPanel.Content is PageVideo)
                    {
                        return;
                    }

                    CboIndex.Items.Clear();
                    // The combo box lists only the .hir entries of ImageManage.FileList, in list
                    // order.
                    foreach (IRImageFile file in ImageManage.FileList)
                    {
                        if (System.IO.Path.GetExtension(file.Path).ToLower() == ".hir")
                        {
                            string cboStr = System.IO.Path.GetFileName(file.Path);
                            CboIndex.Items.Add(cboStr);
                        }
                    }
                    // The counter's denominator is the full FileList count, which can include the
                    // non-.hir entries left out of the combo box.
                    lblSelectIndex.Content = string.Format("{0}/{1}", image.Index, ImageManage.FileList.Count);
                    ImageManage.SelectIndex = image.Index;
                    CboIndex.SelectedItem = System.IO.Path.GetFileName(image.Path);
                    var pi = new PageImg(image.Path);
                    TestPanel.Content = pi;
                    try
                    {
                        if (TestPanel.CanGoBack)
                        {
                            TestPanel.RemoveBackEntry();
                        }
                    }
                    catch
                    {

                    }


                    break;
                default:
                    return;
            }
            IndexPage = PageTypeEnum.EditOne;
            UIVisibility();
        }

        #endregion

        /// <summary>
        /// Startup sequence: assign owners, apply the title and logo, clear old temp folders, load
        /// recent folders and settings, set the language, then create and show pageMain. Only after
        /// that is the startup file opened and are the sort handlers attached, since both need
        /// pageMain.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (scanWindow != null)
            {
                scanWindow.Owner = this;
            }
            irImageProcess.Owner = this;
            
            
            CustomInit();
            // Temp folders from earlier sessions are cleared before any report can be unpacked in
            // this one.
            DelectTemp();
            btnFile.IsChecked = true;




            //最近使用，从数据库加载
            new SQLiteOpenHelper();
            // Rows with Type 0 in the Path table are the recent folders; the SQLiteOpenHelper
            // constructed just before is presumably what prepares the database.
            string sql = "select * from Path where Type = 0";
            var result = DbHelperSQLite.ExecuteReader(sql);
            while (result.Read())
            {
                IRFold fold = new IRFold();
                fold.Name = result["Name"].ToString();
                fold.Path = result["Path"].ToString();
                // Folders that no longer exist on disk are dropped silently and are not removed
                // from the database.
                if (Directory.Exists(fold.Path))
                {
                    ImageManage.LstFoldList.Add(fold);
                }
            }
            result.Close();
            //绑定程序配置，从配置文件中加载
            xmlConfig xc = new xmlConfig();
            // Settings are copied from the XML config into Common's static fields, which the rest
            // of the application reads.
            Common.BorderColor = xc.ReadConfig("BorderColor");
            Common.SelectColor = xc.ReadConfig("SelectColor");
            Common.UnSelColor = xc.ReadConfig("UnSelColor");
            Common.MaxTempColor = xc.ReadConfig("MaxTempColor");
            Common.MinTempColor = xc.ReadConfig("MinTempColor");
            // Convert.ToBoolean and int.Parse throw on values that are missing or malformed, so a
            // damaged config stops the load at that line.
            Common.ShowTemp = Convert.ToBoolean(xc.ReadConfig("ShowTemp"));
            Common.ShowMaxTemp = Convert.ToBoolean(xc.ReadConfig("ShowMaxTemp"));
            Common.ShowMinTemp = Convert.ToBoolean(xc.ReadConfig("ShowMinTemp"));
            Common.LengthUnit = xc.ReadConfig("LengthUnit");
            Common.TempUnit = xc.ReadConfig("TempUnit");
            Common.DefaultObjColor = xc.ReadConfig("DefaultObjColor");
            Common.BrushWidth = int.Parse(xc.ReadConfig("BrushWidth"));
            Common.FontSize = int.Parse(xc.ReadConfig("FontSize"));
            Common.SavePath = xc.ReadConfig("SavePath");
            Common.VideoSavePath = xc.ReadConfig("VideoSavePath");
            Common.IrDateStr = Convert.ToBoolean(xc.ReadConfig("IrDateStr"));
            Languages.Type = xc.ReadConfig("Language");
            // The handler is subscribed before UpdateCulture, so if the culture update raises the
            // event the writers' labels are set for the startup language.
            Languages.UpdateLangEvent += Languages_UpdateLangEvent;
            Languages.UpdateCulture(Languages.Type);
            // An empty video save path defaults to a folder named after the executing assembly
            // inside the user's Documents folder.
            if (Common.VideoSavePath == "")
            {
                var appName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
                Common.VideoSavePath = string.Format("{0}\\{1}", Environment.GetFolderPath(Environment.SpecialFolder.Personal), appName);

            }
            // ImageEvent from the file browser is routed to ImageCallBack, which is how selecting
            // a file opens it.
            pageMain = new PageMain();
            pageMain.ImageEvent += ImageCallBack;
            TestPanel.Content = pageMain;
            try
            {
                if (TestPanel.CanGoBack)
                {
                    TestPanel.RemoveBackEntry();
                }
            }
            catch { }
            // Keeps the window on screen: a negative position moves to 20, and an oversize
            // dimension shrinks to 40 less than the work area. For example, a width of 2000 on a
            // 1920-wide work area becomes 1880.
            if (Left < 0)
                Left = 20;
            if (Top < 0)
                Top = 20;
            if (this.Width > System.Windows.SystemParameters.WorkArea.Width)
                this.Width = System.Windows.SystemParameters.WorkArea.Width - 40;
            if (Height > System.Windows.SystemParameters.WorkArea.Height)
                Height = System.Windows.SystemParameters.WorkArea.Height - 40;
            // StartupFile is opened only now, after pageMain and the settings exist, because
            // leaving the opened page returns to pageMain.
            if (StartupFile != null)
            {
                OpenFile(StartupFile);
            }


            // Handlers are attached only after pageMain is assigned, since each of them calls
            // pageMain.menurefresh_Click.
            btnSortName.Checked += btnSortName_Checked;
            btnSortTime.Checked += btnSortTime_Checked;
            btnSortUp.Checked += btnSortUp_Checked;
            btnSortDown.Checked += btnSortDown_Checked;

        }




        #region 切换语言
        /// <summary>
        /// Runs after a language change. It refreshes every report page, then copies the localized
        /// report labels into the static string fields that the PDF, Excel and Word writers use.
        /// FindResource throws if any key is missing from the loaded resources.
        /// </summary>
        private void Languages_UpdateLangEvent()
        {
            if (pagelist != null)
            {
                foreach (var img in pagelist.lstImgList)
                {
                    pagelist.PageRpt2Refresh(img);

                }
            }

            PDFWriter.strFileName = this.FindResource("rpt_FileName").ToString();
            PDFWriter.strSaveDate = this.FindResource("rpt_SaveDate").ToString();
            PDFWriter.strSaveHour = this.FindResource("rpt_SaveHour").ToString();
            PDFWriter.strMaxTemp = this.FindResource("rpt_MaxTemp").ToString();
            PDFWriter.strMinTemp = this.FindResource("rpt_MinTemp").ToString();
            PDFWriter.strEmis = this.FindResource("rpt_Emiss").ToString();
            PDFWriter.strAmbient = this.FindResource("rpt_Ambient").ToString();
            PDFWriter.strRefTemp = this.FindResource("rpt_RefTemp").ToString();
            PDFWriter.strHum = this.FindResource("rpt_Hum").ToString();
            PDFWriter.strDistance = this.FindResource("rpt_Distance").ToString();
            PDFWriter.strNo = this.FindResource("rpt_No").ToString();
            PDFWriter.strAvgTemp = this.FindResource("rpt_AvgTemp").ToString();
            PDFWriter.strComment = this.FindResource("rpt_Comment").ToString();


            //和PDF同步中英文
            ExcelWriter.strFileName = this.FindResource("rpt_FileName").ToString();
            ExcelWriter.strSaveDate = this.FindResource("rpt_SaveDate").ToString();
            ExcelWriter.strSaveHour = this.FindResource("rpt_SaveHour").ToString();
            ExcelWriter.strMaxTemp = this.FindResource("rpt_MaxTemp").ToString();
            ExcelWriter.strMinTemp = this.FindResource("rpt_MinTemp").ToString();
            ExcelWriter.strEmis = this.FindResource("rpt_Emiss").ToString();
            ExcelWriter.strAmbient = this.FindResource("rpt_Ambient").ToString();
            ExcelWriter.strRefTemp = this.FindResource("rpt_RefTemp").ToString();
            ExcelWriter.strHum = this.FindResource("rpt_Hum").ToString();
            ExcelWriter.strDistance = this.FindResource("rpt_Distance").ToString();
            ExcelWriter.strNo = this.FindResource("rpt_No").ToString();
            ExcelWriter.strAvgTemp = this.FindResource("rpt_AvgTemp").ToString();
            ExcelWriter.strComment = this.FindResource("rpt_Comment").ToString();
            ExcelWriter.strCover = this.FindResource("lblCover").ToString();

            // Word gets the same set of labels as PDF.
            WordsWriter.strFileName = this.FindResource("rpt_FileName").ToString();
            WordsWriter.strSaveDate = this.FindResource("rpt_SaveDate").ToString();
            WordsWriter.strSaveHour = this.FindResource("rpt_SaveHour").ToString();
            WordsWriter.strMaxTemp = this.FindResource("rpt_MaxTemp").ToString();
            WordsWriter.strMinTemp = this.FindResource("rpt_MinTemp").ToString();
            WordsWriter.strEmis = this.FindResource("rpt_Emiss").ToString();
            WordsWriter.strAmbient = this.FindResource("rpt_Ambient").ToString();
            WordsWriter.strRefTemp = this.FindResource("rpt_RefTemp").ToString();
            WordsWriter.strHum = this.FindResource("rpt_Hum").ToString();
            WordsWriter.strDistance = this.FindResource("rpt_Distance").ToString();
            WordsWriter.strNo = this.FindResource("rpt_No").ToString();
            WordsWriter.strAvgTemp = this.FindResource("rpt_AvgTemp").ToString();
            WordsWriter.strComment = this.FindResource("rpt_Comment").ToString();
        }
        #endregion
        
        #region 顶部切换按钮
        /// <summary>
        /// File and Report modes show the main toolbar; Edit and EditOne show the edit toolbar.
        /// Edit also shows the previous and next arrows, while EditOne hides them for a single
        /// image or video. Any other mode leaves the panels unchanged.
        /// </summary>
        public void UIVisibility()
        {
            switch (IndexPage)
            {
                case PageTypeEnum.File:
                    MainToolPanel.Visibility = System.Windows.Visibility.Visible;
                    EditToolPanel.Visibility = System.Windows.Visibility.Hidden;
                    break;
                case PageTypeEnum.Edit:
                    btnLeft.Visibility = System.Windows.Visibility.Visible;
                    btnRight.Visibility = System.Windows.Visibility.Visible;
                    MainToolPanel.Visibility = System.Windows.Visibility.Hidden;
                    EditToolPanel.Visibility = System.Windows.Visibility.Visible;
                    break;
                case PageTypeEnum.EditOne:
                    btnLeft.Visibility = System.Windows.Visibility.Hidden;
                    btnRight.Visibility = System.Windows.Visibility.Hidden;
                    MainToolPanel.Visibility = System.Windows.Visibility.Hidden;
                    EditToolPanel.Visibility = System.Windows.Visibility.Visible;
                    break;
                case PageTypeEnum.Report:
                    MainToolPanel.Visibility = System.Windows.Visibility.Visible;
                    EditToolPanel.Visibility = System.Windows.Visibility.Hidden;
                    break;
              
            }
        }
        #endregion

        #region toobar
        /// <summary>
        /// Moves to the previous image in ImageManage and opens it in a new PageImg, first offering
        /// to save unsaved changes. This requires the current frame content to be a PageImg.
        /// </summary>
        private void btnLeft_Click(object sender, RoutedEventArgs e)
        {
            // With one item or none in the combo box there is nothing to move to, so the click
            // does nothing.
            if (CboIndex.Items.Count > 1)
            {

                int index = ImageManage.GetPreIndex();
                IRImageFile file = ImageManage.FileList.Find(o => o.Index == index);
                lblSelectIndex.Content = string.Format("{0}/{1}", index, ImageManage.FileList.Count);
                ImageManage.SelectIndex = index;
                // SelectIndex is updated before the combo selection changes, so the
                // SelectionChanged handler this triggers sees the same index and returns early
                // instead of navigating a second time.
                CboIndex.SelectedItem = System.IO.Path.GetFileName(file.Path);

                // The save prompt applies to the page still shown; if the user declines, its
                // changes are dropped when the new page replaces it.
                var page = TestPanel.Content as PageImg;
                if (!page.IsSaved)
                {
                    var close = new SaveWindow();
                    close.ShowInTaskbar = false;
                    close.Owner = this;
                    close.ShowDialog();
                    if (close.DialogResult.GetValueOrDefault())
                    {
                        try
                        {
                            page.irPic.SaveImage();
                            page.irPic.CloseImage();
                        }
                        catch (Exception ex)
                        {
                            logging log = new logging();
                            log.WriterLine(ex.Message, true);
                        }

                    }
                }
                var pi = new PageImg(file.Path);
                TestPanel.Content = pi;
                try
                {
                    if (TestPanel.CanGoBack)
                    {
                        TestPanel.RemoveBackEntry();
                    }
                }
                catch { }
                IndexPage = PageTypeEnum.Edit;
                UIVisibility();
            }
        }

        /// <summary>
        /// Moves to the next image in the same way btnLeft_Click moves back, using GetNextIndex,
        /// with the same save prompt and the same early return in the combo handler.
        /// </summary>
        private void btnRight_Click(object sender, RoutedEventArgs e)
        {
            if (CboIndex.Items.Count > 1)
            {
                int index = ImageManage.GetNextIndex();
                IRImageFile file = ImageManage.FileList.Find(o => o.Index == index);
                lblSelectIndex.Content = string.Format("{0}/{1}", index, ImageManage.FileList.Count);
                ImageManage.SelectIndex = index;
                CboIndex.SelectedItem = System.IO.Path.GetFileName(file.Path);
                var page = TestPanel.Content as PageImg;
                if (!page.IsSaved)
                {
                    var close = new SaveWindow();
                    close.ShowInTaskbar = false;
                    close.Owner = this;
                    close.ShowDialog();
                    if (close.DialogResult.GetValueOrDefault())
                    {
                        try
                        {
                            page.irPic.SaveImage();
                            page.irPic.CloseImage();
                        }
                        catch (Exception ex)
                        {
                            logging log = new logging();
                            log.WriterLine(ex.Message, true);
                        }

                    }
                }
                var pi = new PageImg(file.Path);
                TestPanel.Content = pi;
                try
                {
                    if (TestPanel.CanGoBack)
                    {
                        TestPanel.RemoveBackEntry();
                    }
                }
                catch { }
                IndexPage = PageTypeEnum.Edit;
                UIVisibility();
            }
        }

        /// <summary>
        /// Opens the image chosen in the combo box, offering first to save the current one. Combo
        /// indices are zero-based and FileList indices are treated as one-based.
        /// </summary>
        private void CboIndex_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The first selection after the list is filled removes nothing, so it never navigates;
            // only a change from one item to another does.
            if (e.RemovedItems.Count > 0)
            {
                if (CboIndex.SelectedIndex == -1)
                {
                    return;
                }
                // Choosing the third item, at SelectedIndex 2, gives index 3, which is then looked
                // up in FileList by its Index.
                int index = CboIndex.SelectedIndex + 1;
                // Selections made in code after ImageManage.SelectIndex was updated, as the arrow
                // buttons do, return here.
                if (index == ImageManage.SelectIndex)
                { return; }
                var page = TestPanel.Content as PageImg;
                if (!page.IsSaved)
                {
                    var close = new SaveWindow();
                    close.ShowInTaskbar = false;
                    close.Owner = this;
                    close.ShowDialog();
                    if (close.DialogResult.GetValueOrDefault())
                    {
                        try
                        {
                            page.irPic.SaveImage();
                            page.irPic.CloseImage();
                        }
                        catch (Exception ex)
                        {
                            logging log = new logging();
                            log.WriterLine(ex.Message, true);
                        }

                    }
                }

                // Find returns null when no file has this index, and the Path access below would
                // then throw.
                IRImageFile file = ImageManage.FileList.Find(o => o.Index == index);
                lblSelectIndex.Content = string.Format("{0}/{1}", index, ImageManage.FileList.Count);
                ImageManage.SelectIndex = index;
                CboIndex.SelectedItem = System.IO.Path.GetFileName(file.Path);
                var pi = new PageImg(file.Path);
                TestPanel.Content = pi;
                try
                {
                    if (TestPanel.CanGoBack)
                    {
                        TestPanel.RemoveBackEntry();
                    }
                }
                catch { }
                IndexPage = PageTypeEnum.Edit;
                UIVisibility();

            }
        }

        /// <summary>
        /// Shared Checked handler for the three tab buttons, dispatched on the sender's Name. The
        /// file tab shows pageMain, the video tab opens the live camera page, and the report tab
        /// reuses the last report or creates an empty one with just a cover. Each case ends by
        /// updating the toolbars.
        /// </summary>
        private void btnFile_Checked(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            switch (element.Name)
            {
                case "btnFile":
                    IndexPage = PageTypeEnum.File;
                    TestPanel.Content = pageMain;
                    try
                    {
                        if (TestPanel.CanGoBack)
                        {
                            TestPanel.RemoveBackEntry();
                        }
                    }
                    catch { }
                    break;
                // The live camera is treated as a single entry, with a fixed "UVC Camera" combo
                // item, SelectIndex 1 and a 1/1 counter.
                case "btnVideo":
                    CboIndex.Items.Clear();
                    lblSelectIndex.Content = string.Format("{0}/{1}", 1, 1);
                    ImageManage.SelectIndex = 1;
                    CboIndex.Items.Add("UVC Camera");
                    CboIndex.SelectedIndex = 0;
                    var content = new PageVideo(VideoTypeEnum.Camera, null);
                    TestPanel.Content = content;

                    try
                    {
                        if (TestPanel.CanGoBack)
                        {
                            TestPanel.RemoveBackEntry();
                        }
                    }
                    catch
                    {

                    }
                    IndexPage = PageTypeEnum.EditOne;
                    UIVisibility();
                    break;
                // An existing report is shown as it was, so switching tabs keeps its pages.
                case "btnReport":
                    IndexPage = PageTypeEnum.Report;
                    if (Common.LastReport != null)
                    {
                        TestPanel.Content = Common.LastReport;
                        try
                        {
                            if (TestPanel.CanGoBack)
                            {
                                TestPanel.RemoveBackEntry();
                            }
                        }
                        catch { }
                    }
                    else
                    {
                        // With no previous report, a new list holding only an empty cover is
                        // created and stored as Common.LastReport so later visits reuse it.
                        btnReport.IsChecked = true;
                        IndexPage = PageTypeEnum.Report;
                        if (pagelist != null)
                        {
                            pagelist.Dispose();
                            pagelist = null;
                        }
                        pagelist = new PageRptList();
                        var cover = new PageCover();
                        string summary = this.FindResource("lblCover") as string;
                        ImageControl control = new ImageControl();
                        control.FileName = summary;
                        pagelist.PageContentList.Add(control, cover);
                        pagelist.lstImgList.Add(control);
                        pagelist.lstFilePath.SelectedIndex = 0;
                        TestPanel.Content = pagelist;
                        try
                        {
                            if (TestPanel.CanGoBack)
                            {
                                TestPanel.RemoveBackEntry();
                            }
                        }
                        catch { }
                        Common.LastReport = null;
                        Common.LastReport = pagelist;
                    }

                    break;
                default:
                    break;
            }
            UIVisibility();
        }

        #endregion

        /// <summary>
        /// Double-clicking the title label with the left button toggles the custom maximize.
        /// </summary>
        private void Label_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                btnMax_Click_1(null, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Opens the cmButton context menu below the clicked button.
        /// </summary>
        private void btnHelp2_Click_1(object sender, RoutedEventArgs e)
        {
            var cm = this.FindResource("cmButton") as ContextMenu;
            cm.PlacementTarget = sender as RadioButton;
            cm.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            // Removing the handler before adding it keeps exactly one subscription, however many
            // times the shared menu is opened.
            cm.Closed -= cm_Closed;
            cm.Closed += cm_Closed;
            cm.IsOpen = true;
        }

        /// <summary>
        /// Unchecks the help button when its menu closes, so the toggle does not stay pressed.
        /// </summary>
        private void cm_Closed(object sender, RoutedEventArgs e)
        {
            btnHelp.IsChecked = false;
        }
        /// <summary>
        /// Shows the settings dialog modally; if an image page is open, it then resyncs that page
        /// with the new settings, whatever the dialog result.
        /// </summary>
        private void menuSetting_Click(object sender, RoutedEventArgs e)
        {
            SetDialog setDialog = new SetDialog();
            setDialog.Owner = this;
            setDialog.ShowInTaskbar = false;
            setDialog.ShowDialog();
            if (TestPanel.Content is PageImg)
            {
                var content = TestPanel.Content as PageImg;
                content.SyncSetting();
            }
        }

        /// <summary>
        /// Opens help.pdf from the help folder next to the executable. Only when the entry assembly
        /// is named IxdaDor is the folder for the current language tried first; every other name
        /// uses en-US. If the chosen file is missing, the en-US file is used, and if neither exists
        /// nothing happens.
        /// </summary>
        private void menuHelp_Click(object sender, RoutedEventArgs e)
        {
            string path = System.IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            string defaultHelpPath = System.IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName) + "\\help\\en-US\\help.pdf";
            var appName = Assembly.GetEntryAssembly().GetName().Name;
            // The language folder name is Languages.Type, read from the config at startup.
            switch (appName)
            {
                case "IxdaDor":
                    path += string.Format("\\help\\{0}\\help.pdf", Languages.Type);
                    break;
                default:
                    path = defaultHelpPath;
                    break;
            }
            if (File.Exists(path))
            {
                Process.Start(path);
            }
            else if (File.Exists(defaultHelpPath))
            {
                Process.Start(defaultHelpPath);
            }
        }

        /// <summary>
        /// The About window is modeless, so this returns at once; any construction error is shown
        /// in a message box.
        /// </summary>
        private void menuAbout_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                About about = new About();
                about.Owner = this;
                about.ShowInTaskbar = false;
                about.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                about.Show();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// The toolbar buttons reuse the menu handlers, passing a null sender.
        /// </summary>
        private void btnSetting_Click(object sender, RoutedEventArgs e)
        {
            menuSetting_Click(null, new RoutedEventArgs());
        }

        private void btnHelp2_Click(object sender, RoutedEventArgs e)
        {
            menuHelp_Click(null, new RoutedEventArgs());
        }

        private void btnAbout2_Click(object sender, RoutedEventArgs e)
        {
            menuAbout_Click(null, new RoutedEventArgs());
        }

        #region 报告恢复

        /// <summary>
        /// Reads a package made of back-to-back records: a fixed-size RPControl header of
        /// Marshal.SizeOf bytes, followed by val.Length bytes of file data. Each header is added to
        /// the returned list, and its data is written to savePath\&lt;Name&gt; when that path stays
        /// inside savePath. Reading stops once the counted bytes reach zero.
        /// </summary>
        public List<RPControl> ReadImg(string path, string savePath)
        {
            List<RPControl> list = new List<RPControl>();
            //读取数据流
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            //打开二进制文件
            using (BinaryReader br = new BinaryReader(fs, Encoding.Unicode))
            {
                //获取文件的总大小
                int maxlen = (int)br.BaseStream.Length;
                // maxlen counts the bytes not yet read; both the header and the data length are
                // subtracted from it.
                while (maxlen > 0)
                {
                    RPControl val = new RPControl();
                    byte[] info = br.ReadBytes(Marshal.SizeOf(val));
                    maxlen -= info.Length;
                    val = (RPControl)ByteToStruct(info, typeof(RPControl));
                    list.Add(val);

                    // val.Length gives the size of the data that follows its header, so headers
                    // and data must alternate exactly for the next header to line up.
                    info = br.ReadBytes(val.Length);
                    maxlen -= info.Length;
                    string target = savePath + "\\" + val.Name;
                    // A record whose name resolves outside savePath is still added to the list,
                    // but its data is not written.
                    if (IsInsideFolder(savePath, target))
                    {
                        SaveImg(info, target);
                    }
                }
                fs.Close();
                br.Close();
            }
            return list;
        }

        /// <summary>
        /// Checks that target resolves to a path strictly below folder, after GetFullPath has
        /// collapsed segments such as "..". For example, with folder C:\T\abc, C:\T\abc\a.hir
        /// passes, while C:\T\abc\..\x.hir resolves to C:\T\x.hir and fails.
        /// </summary>
        private static bool IsInsideFolder(string folder, string target)
        {
            string basePath = System.IO.Path.GetFullPath(folder + "\\");
            string fullPath = System.IO.Path.GetFullPath(target);
            // The extra length check rejects target equal to the folder itself, which happens when
            // a record's name is empty. The comparison ignores case, as Windows paths do.
            return fullPath.Length > basePath.Length
                && fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Writes the whole buffer to savePath; the default FileMode.Create creates the file or
        /// truncates an existing one.
        /// </summary>
        private void SaveImg(byte[] buff, string savePath, FileMode mode = FileMode.Create)
        {
            FileStream fs = new FileStream(savePath, mode);
            BinaryWriter bw = new BinaryWriter(fs, Encoding.Unicode);

            bw.Write(buff, 0, buff.Length);
            //关闭数据流和文件
            fs.Close();
            bw.Close();
        }

        /// <summary>
        /// Builds an instance of type from the first Marshal.SizeOf(type) bytes. It returns null
        /// rather than throwing when the array is too short, which matters to ReadImg's cast.
        /// </summary>
        public object ByteToStruct(byte[] bytes, Type type)
        {
            int size = Marshal.SizeOf(type);
            // For example, a 10-byte array for a type that marshals to 16 bytes returns null; any
            // bytes past the size are ignored.
            if (size > bytes.Length)
            {
                return null;
            }
            //分配结构体大小的内存空间
            IntPtr structPtr = Marshal.AllocHGlobal(size);
            //将byte数组拷到分配好的内存空间
            Marshal.Copy(bytes, 0, structPtr, size);
            //将内存空间转换为目标结构体
            object obj = Marshal.PtrToStructure(structPtr, type);
            //释放内存空间
            Marshal.FreeHGlobal(structPtr);
            return obj;
        }

        /// <summary>
        /// 结构体转byte数组
        /// </summary>
        /// <param name="structObj">要转换的结构体</param>
        /// <returns>转换后的byte数组</returns>
        public byte[] StructToBytes(object structObj)
        {
            //得到结构体的大小
            int size = Marshal.SizeOf(structObj);
            //分配结构体大小的内存空间
            IntPtr structPtr = Marshal.AllocHGlobal(size);
            //将结构体拷到分配好的内存空间
            try
            {
                // StructureToPtr is called with false because the freshly allocated buffer holds
                // no earlier structure to release; the finally frees the buffer even if the copy
                // throws.
                Marshal.StructureToPtr(structObj, structPtr, false);
                //从内存空间拷到byte数组
                byte[] _Bytes = new byte[size];
                Marshal.Copy(structPtr, _Bytes, 0, size);
                //返回byte数组
                return _Bytes;
            }
            finally
            {
                //释放内存空间
                Marshal.FreeHGlobal(structPtr);
            }
        }
        #endregion

        #region 蓝牙功能
        /// <summary>
        /// Sends the CAMERAVALUE command to the connected meter over Bluetooth. It does nothing
        /// while no device is attached, and the photo button is only visible while the connection
        /// flag is set.
        /// </summary>
        private async void BtnPhoto_Click(object sender, RoutedEventArgs e)
        {
            if (scanWindow.device != null)
            {
                await scanWindow.device.WriteBufferAsync(Talk.CMD.GetMeterCMD(Talk.CMD.CMDType.CAMERAVALUE)); 
            }
        }

        /// <summary>
        /// Opens the Bluetooth scan window modally; connecting there raises connectChange, which
        /// updates IsConnnected.
        /// </summary>
        private void BtnScan_Click(object sender, RoutedEventArgs e)
        {
            scanWindow.ShowDialog(); 
        }
        #endregion

        /// <summary>
        /// Each sort button stores its choice in Common, with sort_type 0 for this button and 1 for
        /// the time button, then refreshes the file browser so it reorders.
        /// </summary>
        private void btnSortName_Checked(object sender, RoutedEventArgs e)
        {
            Common.sort_type = 0;
            pageMain.menurefresh_Click(null, new RoutedEventArgs());
        }

        private void btnSortTime_Checked(object sender, RoutedEventArgs e)
        {
            Common.sort_type = 1;
            pageMain.menurefresh_Click(null, new RoutedEventArgs());
        }

        /// <summary>
        /// sort_up is set to 0 here and to 1 by btnSortDown, followed by the same refresh of
        /// pageMain.
        /// </summary>
        private void btnSortUp_Checked(object sender, RoutedEventArgs e)
        {
            Common.sort_up = 0;
            pageMain.menurefresh_Click(null, new RoutedEventArgs());
        }

        private void btnSortDown_Checked(object sender, RoutedEventArgs e)
        {
            Common.sort_up = 1;
            pageMain.menurefresh_Click(null, new RoutedEventArgs());
        }
    }
}

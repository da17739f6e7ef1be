/*
 * Shows the image files of a chosen folder as a thumbnail list and keeps that list in step with
 * the disk. Folders come from ImageManage.LstFoldList and a SQLite Path table. Choosing one
 * cancels any running load, chains a new LoadImg onto a background task, and then points the
 * FileSystemWatcher at the folder so OnChanged can add, remove, rename and refresh entries. In
 * this page, both LoadImg and OnChanged change ImgList (bound to ImgListView) and
 * ImageManage.FileList (holding only .hir entries with 1-based Index values) on the dispatcher
 * thread. The remaining handlers turn selections into actions: raising ImageEvent or ReportEvent,
 * building a report page list on MainWindow, opening a saved .rephir report, or sending files to
 * the recycle bin.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using System.Xml;
using IRMeterLibrary;
using DBUtility;
using WPFDesigner;
using Microsoft.VisualBasic.FileIO;

namespace TelmeRa
{
    /// <summary>
    /// pagemain.xaml 的交互逻辑
    /// </summary>
    public partial class PageMain : Page
    {
        public Grid grid;
        /// <summary>
        /// Items shown by ImgListView, which takes this collection as its ItemsSource in the
        /// constructor; because the view is bound to it, LoadImg and OnChanged change it only
        /// inside Dispatcher.Invoke.
        /// </summary>
        public ObservableCollection<ImageControl> ImgList = new ObservableCollection<ImageControl>();
        public delegate void ImageClick(object o);
        public delegate void ReportClick(object o);
        /// <summary>
        /// Raised with an ImageControl when a .hir or .vir item is to be opened, and by OnChanged
        /// with the selected image's control after the list changes; every call site checks it for
        /// null, so having no subscriber is allowed.
        /// </summary>
        public ImageClick ImageEvent;
        /// <summary>
        /// Raised by a right click with a List&lt;ImageControl&gt; holding the current selection of
        /// ImgListView.
        /// </summary>
        public ReportClick ReportEvent;

        /// <summary>
        /// Watches the folder of the last load; raising stays off until a load task sets Path and
        /// enables it, so OnChanged receives nothing before the first folder has been loaded.
        /// </summary>
        private FileSystemWatcher watcher;
        /// <summary>
        /// Tail of the chain of load tasks: each later load is attached as a continuation of it, so
        /// loads run one after another. It is set by the first load and not reset to null afterward
        /// here.
        /// </summary>
        Task LoadImgTask;
        DateTime LastUpdateTime = DateTime.Now;
        /// <summary>
        /// Source of the token for the load most recently scheduled; cancelling it makes the
        /// running LoadImg stop at its next per-file check.
        /// </summary>
        CancellationTokenSource tokenSource = new CancellationTokenSource();
        /// <summary>
        /// Token of the load most recently scheduled, handed to the task factory and read by
        /// LoadImg when it starts.
        /// </summary>
        CancellationToken token;
        /// <summary>
        /// False while a load is in progress; LoadImg sets it back to true when it leaves its
        /// loops, and the first folder selection waits for it to be true before starting.
        /// </summary>
        bool IsIdle = true;

        /// <summary>
        /// Object locked around the IsIdle writes made from load tasks; the boxed int serves only
        /// as the lock identity.
        /// </summary>
        object lockobje = 0;

        /// <summary>
        /// Lists the folders already known, binds the thumbnail list, prepares the watcher without
        /// enabling it, and selects the first folder, which raises lstFilePath_SelectionChanged and
        /// starts the first load.
        /// </summary>
        public PageMain()
        {
            InitializeComponent();

            foreach (IRFold fold in ImageManage.LstFoldList)
            {
                lstFilePath.Items.Add(fold);
            }
            ImgListView.ItemsSource = this.ImgList;

            watcher = new FileSystemWatcher();
            watcher.Path = "";
            // Directory and file name changes plus access and write times are reported; OnChanged
            // itself drops every extension other than .vir, .hir and .rephir.
            watcher.NotifyFilter = NotifyFilters.DirectoryName | NotifyFilters.FileName | NotifyFilters.LastAccess | NotifyFilters.LastWrite;
            watcher.Filter = "*";
            // Add event handlers.
            watcher.Changed += new FileSystemEventHandler(OnChanged);
            // Created, Changed, Deleted and Renamed all go to one handler, which branches on
            // e.ChangeType.
            watcher.Created += new FileSystemEventHandler(OnChanged);
            watcher.Deleted += new FileSystemEventHandler(OnChanged);
            watcher.Renamed += new RenamedEventHandler(OnChanged);
            // Kept off here; a load task switches it on after setting watcher.Path to the chosen
            // folder.
            watcher.EnableRaisingEvents = false;

            if (lstFilePath.Items.Count > 0)
            {
                lstFilePath.SelectedIndex = 0;
            }

        }
        // Define the event handlers.      
        private void OnChanged(object sender, FileSystemEventArgs e)
        {
            // Runs on a watcher thread, not the UI thread, so every change to ImgList or
            // ImageManage.FileList below goes through Dispatcher.Invoke.
            Console.WriteLine(
                $"ChangeType:{e.Name} FileName:{e.ChangeType}-----------------------------------------------------");
            // The extension is lowercased, so "A.HIR" and "a.hir" both reach the .hir branches;
            // for a rename it is taken from the new name.
            var type = Path.GetExtension(e.FullPath).ToLower();
            // Only .vir, .hir and .rephir pass; any other file, including the .jpg files that
            // LoadImg copies to .Hir, returns here with nothing changed.
            switch (type)
            {
                case ".vir":
                case ".hir":
                case ".rephir":
                    {
                        break;
                    }
                default:
                    {

                        return;


                    }
            }

            switch (e.ChangeType)
            {
                // A new file gets a thumbnail and is appended at the end of ImgList, whatever
                // order LoadImg used for the existing items.
                case WatcherChangeTypes.Created:
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            ImageControl image = new ImageControl();
                            // A .hir file gets a 100x100 thumbnail from Common.makeSmallImage and
                            // falls back to the generic photo icon if that throws, for example
                            // while the file is still being written; .rephir and .vir get fixed
                            // icons.
                            switch (type)
                            {
                                case ".hir":
                                    {
                                        try
                                        {
                                            image.Ico = Common.makeSmallImage(e.FullPath, 100, 100);
                                        }
                                        catch (Exception)
                                        {
                                            image.Ico = new BitmapImage(new Uri("Resource\\Photo.png", UriKind.Relative));
                                        }
                                        break;
                                    }
                                case ".rephir":
                                    {
                                        image.Ico = new BitmapImage(new Uri("Resource\\REP.png", UriKind.Relative));
                                        break;
                                    }
                                case ".vir":
                                    {
                                        image.Ico = new BitmapImage(new Uri("Resource\\VIR.png", UriKind.Relative));
                                        break;
                                    }
                            }

                            // Captured before the add so the currently selected image can be
                            // handed to ImageEvent again once the list has grown.
                            var oldIR = ImageManage.FileList.FirstOrDefault(o => o.Index == ImageManage.SelectIndex);

                            image.FileName = Path.GetFileName(e.FullPath);
                            image.Path = e.FullPath;
                            // Index is one past the current FileList count; for a .hir file this
                            // matches its position once added, e.g. with 4 entries the new file
                            // gets 5. A .vir or .rephir item takes the same number without being
                            // added to FileList.
                            image.Index = ImageManage.FileList.Count + 1;
                            // Only .hir files enter FileList; the other types exist only in
                            // ImgList.
                            if (type == ".hir")
                            {
                                var ir = new IRImageFile()
                                {
                                    Path = e.FullPath,
                                    Index = ImageManage.FileList.Count + 1,
                                    ImgControl = image,
                                };
                                ImageManage.FileList.Add(ir);

                            }

                            ImgList.Add(image);

                            if (ImageEvent != null && oldIR != null)
                            {
                                ImageEvent(oldIR.ImgControl);
                            }
                        });

                        break;
                    }
                // Deleted files are looked up by full path; a path with no matching entry changes
                // nothing.
                case WatcherChangeTypes.Deleted:
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            switch (type)
                            {
                                case ".vir":
                                case ".rephir":
                                    {
                                        // .vir and .rephir items exist only in ImgList, so
                                        // removing the ImageControl is all that is needed.
                                        var editPath = e.FullPath;
                                        var old = ImgList.FirstOrDefault(o => o.Path == editPath);
                                        if (old != null)
                                        {
                                            ImgList.Remove(old);

                                        }
                                        break;
                                    }
                                case ".hir":
                                    {
                                        // The selected entry is looked up before removal, so it
                                        // can be the very file being deleted.
                                        var current = ImageManage.FileList.FirstOrDefault(o => o.Index == ImageManage.SelectIndex);

                                        var editPath = e.FullPath;
                                        var old = ImgList.FirstOrDefault(o => o.Path == editPath);
                                        if (old != null)
                                        {
                                            ImgList.Remove(old);
                                            var old2 = ImageManage.FileList.FirstOrDefault(o => o.Path == editPath);
                                            if (old2 != null)
                                            {
                                                ImageManage.FileList.Remove(old2);
                                            }

                                        }
                                        // Renumbers FileList so Index stays 1-based and without
                                        // gaps, e.g. indices 1,2,3 with 2 deleted become 1,2. Each
                                        // entry's ImageControl gets the same number, while .vir
                                        // and .rephir items in ImgList keep theirs.
                                        for (int i = 0; i < ImageManage.FileList.Count; i++)
                                        {
                                            var img = ImageManage.FileList[i];
                                            img.Index = i + 1;
                                            img.ImgControl.Index = i + 1;
                                        }

                                        if (ImageEvent != null && current != null)
                                        {
                                            ImageEvent(current.ImgControl);
                                        }

                                        break;
                                    }
                            }
                        });

                        break;
                    }
                // Only .hir changes refresh the thumbnail, here at 200x200 with the same icon
                // fallback; changes to other types are ignored.
                case WatcherChangeTypes.Changed:
                    {
                        if (type == ".hir")
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                var editPath = e.FullPath;
                                var old = ImgList.FirstOrDefault(o => o.Path == editPath);
                                if (old != null)
                                {
                                    try
                                    {
                                        old.Ico = Common.makeSmallImage(editPath, 200, 200);
                                    }
                                    catch (Exception)
                                    {
                                        old.Ico = new BitmapImage(new Uri("Resource\\Photo.png", UriKind.Relative));
                                    }
                                }
                            });
                        }
                        break;
                    }
                // The old path locates the entry; the ImageControl and the matching FileList entry
                // both take the new path, and the displayed file name follows it. A file renamed
                // into one of the three extensions from another one has no entry and is ignored.
                case WatcherChangeTypes.Renamed:
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            RenamedEventArgs reEArgs = e as RenamedEventArgs;
                            var editPath = reEArgs.OldFullPath;
                            var old = ImgList.FirstOrDefault(o => o.Path == editPath);
                            if (old != null)
                            {
                                old.Path = reEArgs.FullPath;
                                old.FileName = Path.GetFileName(reEArgs.FullPath);
                                var oldIR = ImageManage.FileList.FirstOrDefault(o => o.Path == editPath);
                                if (oldIR != null) oldIR.Path = reEArgs.FullPath;
                            }

                        });
                        break;
                    }
                case WatcherChangeTypes.Created | WatcherChangeTypes.Deleted:
                    {
                        break;
                    }
            }
        }


        /// <summary>
        /// Scans path in two passes on a background task: first it filters the files and turns IR
        /// .jpg files into .Hir copies, then it rebuilds ImgList and ImageManage.FileList on the
        /// dispatcher thread. The token is checked once per file in each pass; on cancellation it
        /// sets IsIdle and returns, leaving the lists unchanged (first pass) or partly rebuilt
        /// (second pass).
        /// </summary>
        public void LoadImg(string path)
        {
            CancellationToken token = this.token;//the token of this load: a later load replaces the field
            try
            {
                // PhotoList supplies the folder's entries, each with a Path and Uri; the Path is
                // rewritten below for converted .jpg files.
                PhotoList list = new PhotoList(path);
                var files = list.ToList();

                // One reader is reused for all files; OpenImage returning true is what admits a
                // .jpg or .hir file as IR data.
                Base_Irimage_data baseIrData = new Base_Irimage_data();
                // Files that will be shown, kept in the order PhotoList returned them.
                List<ImageFile> fileListCheck = new List<ImageFile>();
                //jpg转hir 
                for (var i = 0; i < files.Count; ++i)
                {
                    if (token.IsCancellationRequested == false)
                    {
                        try
                        {
                            var ext = Path.GetExtension(files[i].Path).ToLower();
                            switch (ext)
                            {
                                case ".jpg":
                                    {
                                        if (File.Exists(files[i].Path))
                                        {
                                            //将jpg文件名和hir文件名保持一致
                                            bool isIR = baseIrData.OpenImage(files[i].Path);
                                            if (isIR)
                                            {
                                                // An IR .jpg is copied to a .Hir file with the same
                                                // base name in the same folder, e.g. photo1.jpg
                                                // becomes photo1.Hir, and the entry is redirected to
                                                // the copy. If that .Hir already exists the .jpg is
                                                // skipped, and a .jpg that OpenImage rejects is
                                                // dropped.
                                                var hirPath = Path.GetDirectoryName(files[i].Path);
                                                var hirName = Path.GetFileNameWithoutExtension(files[i].Path) + ".Hir";
                                                hirPath = hirPath + "\\" + hirName;
                                                if (!File.Exists(hirPath))
                                                {
                                                    File.Copy(files[i].Path, hirPath);
                                                    files[i].Path = hirPath;
                                                    files[i].Uri = new Uri(hirPath);
                                                    fileListCheck.Add(files[i]);
                                                }

                                            }
                                        }
                                        break;
                                    }
                                case ".hir":
                                    {
                                        // A .hir file is shown only if it opens as IR data; one
                                        // that fails to open is left out.
                                        bool isIR = baseIrData.OpenImage(files[i].Path);
                                        if (isIR)
                                        {
                                            fileListCheck.Add(files[i]);
                                        }
                                        break;
                                    }
                                // .vir and .rephir files are listed without being opened; every
                                // other extension falls through the switch and is left out.
                                case ".vir":
                                case ".rephir":
                                    {
                                        fileListCheck.Add(files[i]);
                                        break;
                                    }

                            }



                        }
                        catch (Exception err)
                        {
                            // A failure on one file, whether opening or copying, is logged and
                            // skips only that file.
                            System.Diagnostics.Debug.WriteLine(err.Message);
                        }
                    }
                    else
                    {
                        lock (lockobje)
                        {

                            IsIdle = true;
                            Console.WriteLine("IsIdle:1,ThreadID:" + i.ToString());
                        }
                        return;
                    }
                }

                //清空list列表 
                this.Dispatcher.Invoke(() =>
                {
                    // Both lists are cleared together on the UI thread before refilling, so
                    // FileList indices start again at 1.
                    ImgList.Clear();
                    ImageManage.FileList.Clear();
                });

                //从list.Count count值减小的方式 反向创建
                var count = fileListCheck.Count;
                // i never changes; the loop ends when the dispatcher callback has brought count
                // down to 0, so items are added from the last entry of fileListCheck to the first.
                // With [a.hir, b.vir, c.hir], c.hir gets Index 1, b.vir gets 2 and a.hir also gets
                // 2, since b.vir is not added to FileList.
                for (var i = 1; i <= count;)
                {
                    if (token.IsCancellationRequested == false)
                    {
                        // Invoke blocks until the UI thread has added the item and decremented
                        // count, so the loop condition always sees the updated value.
                        this.Dispatcher.Invoke(() =>
                        {
                            ImageControl image = new ImageControl();
                            // count - 1 is the last entry not yet added; it is read inside the
                            // callback before the decrement at its end.
                            var type = Path.GetExtension(fileListCheck[count - 1].Path).ToLower();
                            switch (type)
                            {
                                case ".hir":
                                    {
                                        try
                                        {
                                            image.Ico = Common.makeSmallImage(fileListCheck[count - 1].Path, 100, 100);
                                        }
                                        catch (Exception)
                                        {
                                            image.Ico = new BitmapImage(new Uri("Resource\\Photo.png", UriKind.Relative));
                                        }

                                        break;
                                    }
                                case ".rephir":
                                    {

                                        image.Ico = new BitmapImage(new Uri("Resource\\REP.png", UriKind.Relative));
                                        break;
                                    }
                                case ".vir":
                                    {
                                        image.Ico = new BitmapImage(new Uri("Resource\\VIR.png", UriKind.Relative));
                                        break;
                                    }
                            }

                            image.FileName = Path.GetFileName(fileListCheck[count - 1].Path);
                            image.Path = fileListCheck[count - 1].Path;
                            image.Index = ImageManage.FileList.Count + 1;
                            if (type == ".hir")
                            {
                                var ir = new IRImageFile()
                                {
                                    Path = fileListCheck[count - 1].Path,
                                    Index = ImageManage.FileList.Count + 1,
                                    ImgControl = image,
                                };
                                ImageManage.FileList.Add(ir);

                            }



                            ImgList.Add(image);
                            --count;
                        });
                        // The short pause between items lets the UI thread render and handle input
                        // while a large folder fills in.
                        Thread.Sleep(10);
                        
                    }
                    else
                    {
                        lock (lockobje)
                        {
                            
                            IsIdle = true;
                            Console.WriteLine("IsIdle:2,ThreadID:" + IsIdle.ToString());
                        }
                        return;
                    }
                }

                lock (lockobje)
                {
                   
                    IsIdle = true;
                    Console.WriteLine("IsIdle:5,ThreadID:" + IsIdle.ToString());
                }
            }
            catch (Exception err)
            {

                MessageBox.Show(err.Message);
            }
        }


        /// <summary>
        /// Passes every selected item to ReportEvent as one List&lt;ImageControl&gt;; with nothing
        /// selected the list is empty.
        /// </summary>
        private void img1_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            List<ImageControl> imgControl = new List<ImageControl>();
            foreach (var item in ImgListView.SelectedItems)
            {
                imgControl.Add(item as ImageControl);
            }

            if (ReportEvent != null) ReportEvent(imgControl);

        }

        /// <summary>
        /// Forwards sender, which callers pass as the ImageControl to open, to ImageEvent when it
        /// has a subscriber.
        /// </summary>
        private void RaiseImageEvent(object sender, MouseButtonEventArgs e)
        {
            if (ImageEvent != null) ImageEvent(sender);
        }

        /// <summary>
        /// On each Loaded, restores a selection when folders exist but none is selected, which
        /// starts a load through lstFilePath_SelectionChanged.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (lstFilePath.Items.Count != 0 && lstFilePath.SelectedIndex == -1)
            {
                lstFilePath.SelectedIndex = 0;

            }
        }

        /// <summary>
        /// Adds a folder picked by the user, up to 10 in the list; at 10 the lstPathMax resource
        /// text is shown instead.
        /// </summary>
        private void btnFile_Click(object sender, RoutedEventArgs e)
        {

            if (lstFilePath.Items.Count < 10)
            {

                var path = SelectPath();
                // SelectPath returns an empty string when the dialog is cancelled.
                if (path != "")
                {
                    IRFold fold = new IRFold();
                    fold.Name = Path.GetFileName(path);
                    fold.Path = path;
                    bool isListed = false;
                    // Duplicates are detected by exact, case-sensitive string comparison of the
                    // paths.
                    foreach (var folder in ImageManage.LstFoldList)
                    {
                        if (folder.Path == fold.Path)
                        {
                            isListed = true; break;
                        }
                    }
                    if (!isListed)
                    {
                        // The same IRFold goes into the shared ImageManage.LstFoldList and into
                        // this list box.
                        ImageManage.LstFoldList.Add(fold);
                        lstFilePath.Items.Add(fold);
                        // Selecting the new folder raises lstFilePath_SelectionChanged, which
                        // loads it.
                        lstFilePath.SelectedItem = fold;
                        // Double quotes inside the name and path are doubled so they stay inside
                        // the SQL string literals; Type 0 is the value menuDelete_Click later
                        // looks for and changes to 1.
                        var addSql = string.Format("insert into Path (Name,Path,Type) values (\"{0}\",\"{1}\",{2})"
                            , fold.Name.Replace("\"", "\"\"")
                            , fold.Path.Replace("\"", "\"\"")
                            , 0
                            );
                        DbHelperSQLite.ExecuteSql(addSql);

                    }

                }

            }
            else
            {
                var str = this.FindResource("lstPathMax") as string;
                MessageBox.Show(str, "", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Opens the folder dialog at the last chosen folder and remembers the new choice in
        /// Common.LastTimeFilePath; a cancelled dialog returns "" and leaves the remembered path
        /// unchanged.
        /// </summary>
        private string SelectPath()
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            if (Common.LastTimeFilePath != null) dialog.SelectedPath = Common.LastTimeFilePath;

            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) return "";
            if (dialog.SelectedPath != null) Common.LastTimeFilePath = dialog.SelectedPath;


            return dialog.SelectedPath;
        }

        /// <summary>
        /// Schedules a load of the newly selected folder. The first time, it waits until IsIdle is
        /// true and starts a task directly; after that it cancels the running load and chains the
        /// new one onto LoadImgTask.
        /// </summary>
        private void lstFilePath_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LoadImgTask == null)
            {

                //等待异步加载已经完成
                while (IsIdle == false)
                {

                }
                //更改标记 可以异步加载了
                IsIdle = false;

                tokenSource = new CancellationTokenSource();
                token = tokenSource.Token;

                // The token is also given to StartNew, so a load cancelled before it begins never
                // runs; once running, LoadImg watches the same token.
                LoadImgTask = Task.Factory.StartNew(() =>
                {

                    // With no added item, i.e. the selection was cleared, the watcher is switched
                    // off and nothing is loaded.
                    if (e.AddedItems.Count > 0)
                    {
                        var fold = e.AddedItems[0] as IRFold;
                        Common.CurrentFilePath = fold.Path;
                        LoadImg(fold.Path);
                        // The watcher moves to the new folder only after LoadImg has returned.
                        watcher.Path = fold.Path;
                        watcher.EnableRaisingEvents = true;
                    }
                    else
                    {
                        watcher.EnableRaisingEvents = false;
                    }


                }, token);



            }
            else
            {
                // Cancelling makes the running LoadImg return at its next check; the fresh source
                // replaces the field so the new load gets its own token.
                tokenSource.Cancel();




                // With LazyCancellation, a continuation cancelled before it starts still completes
                // only after the task it follows, so when folders are switched several times
                // quickly each later load still waits for every earlier one, and the skipped ones
                // never run.
                tokenSource = new CancellationTokenSource();
                token = tokenSource.Token;

                //the new load starts when the cancelled one has returned, without holding up this thread
                LoadImgTask = LoadImgTask.ContinueWith(t =>
                {
                    //更改标记 可以异步加载了
                    lock (lockobje)
                    {
                        // The continuation sets IsIdle false itself, because the cancelled load
                        // set it true on its way out.
                        IsIdle = false;
                        Console.WriteLine("-----false");
                    }

                    if (e.AddedItems.Count > 0)
                    {
                        var fold = e.AddedItems[0] as IRFold;
                        Common.CurrentFilePath = fold.Path;
                        LoadImg(fold.Path);

                        watcher.Path = fold.Path;
                        watcher.EnableRaisingEvents = true;
                    }
                    else
                    {
                        watcher.EnableRaisingEvents = false;
                    }


                }, token, TaskContinuationOptions.LazyCancellation, TaskScheduler.Default);

            }
        }

        /// <summary>
        /// Shows the Greport element while the pointer is over the button; the leave handler hides
        /// it again, and Hidden keeps its layout space.
        /// </summary>
        private void Button_MouseMove(object sender, MouseEventArgs e)
        {
            Greport.Visibility = Visibility.Visible;
        }

        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            Greport.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Builds a new report page list from the selected .hir files. .vir and .rephir items are
        /// not added; their presence only makes the CreatWindow dialog appear first, and more than
        /// 400 .hir files open D400Window instead of building anything.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            bool isReport = false;
            bool isOK = false;
            List<ImageControl> imgControl = new List<ImageControl>();
            foreach (var item in ImgListView.SelectedItems)
            {


                string ext = Path.GetExtension((item as ImageControl).Path).ToLower();
                switch (ext)
                {
                    case ".hir":
                        {
                            imgControl.Add(item as ImageControl);
                            break;
                        }
                    case ".rephir":
                    case ".vir":
                        {
                            isReport = true;
                            break;
                        }
                }
            }
            // The limit counts .hir files only, e.g. 401 .hir files stop here whatever else is
            // selected.
            if (imgControl.Count > 400)
            {
                //向window传递参数 表示这是一个新的窗体
                var parent = VisualTreeHelper.GetParent(this);
                // Walks up the visual tree until a MainWindow is found; the dialogs are owned by
                // it so they open centred on it.
                while (!(parent is MainWindow) && parent != null)
                {
                    parent = VisualTreeHelper.GetParent(parent);
                }
                MainWindow win = parent as MainWindow;
                D400Window d400Window = new D400Window();
                d400Window.Owner = win;
                d400Window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                d400Window.ShowDialog();
            }
            else
            {
                if (isReport)
                {
                    //向window传递参数 表示这是一个新的窗体
                    var parent = VisualTreeHelper.GetParent(this);
                    while (!(parent is MainWindow) && parent != null)
                    {
                        parent = VisualTreeHelper.GetParent(parent);
                    }
                    MainWindow win = parent as MainWindow;
                    CreatWindow createWindow = new CreatWindow();
                    createWindow.Owner = win;
                    createWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    // The report build goes on only if CreatWindow closes with a true
                    // DialogResult.
                    isOK = (bool)createWindow.ShowDialog();
                }
                else
                {
                    isOK = true;
                }

                if (isOK)
                {
                    MessageBoxResult result;
                    // The first report built while Common.IsFirstCreatReport is set goes ahead
                    // without asking; the flag is then cleared so later reports ask with
                    // MsgNewReport.
                    if (Common.IsFirstCreatReport)
                    {
                        result = MessageBoxResult.Yes;
                        Common.IsFirstCreatReport = false;

                    }
                    else
                    {
                        var message = this.FindResource("MsgNewReport") as string;
                        result = MessageBox.Show(message, "", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    }

                    if (result == MessageBoxResult.Yes)
                    {
                        var parent = VisualTreeHelper.GetParent(this);
                        while (!(parent is MainWindow) && parent != null)
                        {
                            parent = VisualTreeHelper.GetParent(parent);
                        }
                        MainWindow main = parent as MainWindow;
                        // The previous page list is disposed and dropped before
                        // OpenDefaultTemplate, which the code below expects to leave a new
                        // main.pagelist.
                        if (main.pagelist != null)
                        {
                            main.pagelist.Dispose();
                            main.pagelist = null;
                        }
                        main.OpenDefaultTemplate();

                        // The progress window belongs to the new page list, is owned by MainWindow
                        // and is kept out of the taskbar.
                        main.pagelist.pro = new ProgressWin();
                        main.pagelist.pro.Owner = main;
                        main.pagelist.pro.ShowInTaskbar = false;
                        main.pagelist.pro.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        main.btnReport.IsChecked = true;
                        main.IndexPage = PageTypeEnum.Report;

                        int istartnum = 0;

                        // The list is filled from a background task: BeginInvoke queues the modal
                        // progress dialog on the UI thread without waiting for it to close, and
                        // each item is added with Invoke so the collection changes on the UI
                        // thread.
                        Task.Factory.StartNew(() =>
                        {

                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                main.pagelist.pro.ShowDialog();
                            }));

                            // Each selected .hir gets a new ImageControl holding only its name and
                            // path; Progress is called from the background thread after each one,
                            // e.g. three files give Progress(1,3), Progress(2,3), Progress(3,3),
                            // and the call after the loop repeats Progress(3,3).
                            foreach (var img in imgControl)
                            {
                                this.Dispatcher.Invoke(() =>
                                {
                                    //创建列表
                                    ImageControl image2 = new ImageControl();
                                    image2.FileName = Path.GetFileName(img.Path);
                                    image2.Path = img.Path;
                                    main.pagelist.lstImgList.Add(image2);
                                });
                                istartnum++;
                                main.pagelist.Progress(istartnum, imgControl.Count);
                            }
                            main.pagelist.Progress(istartnum, imgControl.Count);
                        });

                    }
                }

            }


        }

        /// <summary>
        /// A left double-click opens the selected item: .vir and .hir are handed to ImageEvent,
        /// while .rephir goes through menuFile_Click as if its menuOpen item had been clicked.
        /// </summary>
        private void ImgListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                ListView list = sender as ListView;
                if (list.SelectedItem != null)
                {
                    var item = list.SelectedItem;
                    // The extension is taken from FileName here; FileName is built from the same
                    // path, so it matches the extension of Path.
                    string ext = Path.GetExtension((item as ImageControl).FileName).ToLower();
                    switch (ext)
                    {
                        case ".vir":
                            {
                                RaiseImageEvent(item, null);
                                break;
                            }
                        case ".hir":
                            {
                                RaiseImageEvent(item, null);
                                break;
                            }
                        case ".rephir":
                            {
                                // menuFile_Click switches on the sender's Name, so a bare MenuItem
                                // carrying that name is enough.
                                MenuItem menu = new MenuItem();
                                menu.Name = "menuOpen";
                                menuFile_Click(menu, new RoutedEventArgs());
                                break;
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Clears every selected item when this handler receives a left press on the list.
        /// </summary>
        private void ImgListView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ListView list = sender as ListView;
            list.SelectedItems.Clear();
        }

        /// <summary>
        /// Handles the folder list's context menu, chosen by the sender's Name: open the folder in
        /// Explorer or remove it from the list; menuRefresh does nothing here.
        /// </summary>
        private void menuDelete_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menu = sender as MenuItem;
            bool isOk = false;
            var fold = lstFilePath.SelectedItem as IRFold;
            switch (menu.Name)
            {
                case "menuOpenFolder":
                    {
                        try
                        {
                            // /root makes Explorer show the folder as the root of its view; any
                            // exception, including one from no folder being selected, ends in a
                            // message box.
                            System.Diagnostics.Process.Start("explorer.exe", $"/root,\"{fold.Path}\"");
                        }
                        catch (Exception err)
                        {
                            MessageBox.Show(err.Message);
                        }

                        break;
                    }
                case "menuDelete":
                    {
                        // With no folder selected the case ends with nothing changed.
                        if (fold == null)
                        {
                            break;
                        }
                        // The folder is removed only if it has a row with Type 0; single quotes
                        // are doubled for the SQL literal, e.g. a'b becomes a''b.
                        var sql = string.Format("select * from Path where Path = '{0}' and Type = 0"
                            , fold.Path.Replace("'", "''")
                            );
                        // Only whether any row exists matters; reading stops at the first row and
                        // the reader is then closed.
                        SQLiteDataReader reader = DbHelperSQLite.ExecuteReader(sql);
                        while (reader.Read())
                        {
                            isOk = true;
                            break;
                        }
                        reader.Close();
                        if (isOk)
                        {
                            // Rows for the path are kept and set to Type 1 rather than deleted
                            // from the table.
                            var updateSql = string.Format("UPDATE Path SET Type = 1 WHERE Path = '{0}'"
                                , fold.Path.Replace("'", "''"));
                            DbHelperSQLite.ExecuteSql(updateSql);


                            lstFilePath.Items.Remove(lstFilePath.SelectedItem);
                            ImageManage.LstFoldList.Remove(fold);
                            // Selecting index 0 loads the first remaining folder; with no folders
                            // left only ImgList is cleared, and ImageManage.FileList keeps its
                            // entries.
                            if (lstFilePath.Items.Count != 0)
                            {
                                lstFilePath.SelectedIndex = 0;
                            }
                            else
                            {
                                ImgList.Clear();
                            }
                        }




                        break;
                    }
                case "menuRefresh":
                    {
                        break;
                    }
            }
        }

        private void ImgListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ImgListView.SelectedIndex == -1)
            {
                btnCreateRpt.IsEnabled = false;
            }
            else
            {
                //可以创建报告的前提是 选中的文件列表中存在一个hir文件
                foreach (var item in ImgListView.SelectedItems)
                {


                    ImageControl img = item as ImageControl;
                    string ext = Path.GetExtension(img.Path).ToLower();
                    // The loop returns at the first .hir found, so only selections without any
                    // .hir reach the final disable.
                    if (ext == ".hir")
                    {

                        btnCreateRpt.IsEnabled = true;
                        return;
                    }
                }
                btnCreateRpt.IsEnabled = false;


            }
        }

        /// <summary>
        /// The Delete key asks for confirmation and sends the selected files to the recycle bin.
        /// </summary>
        private void ImgListView_KeyDown(object sender, KeyEventArgs e)
        {
            Console.WriteLine("ImgListView_KeyDown");
            if (e.Key == Key.Delete)
            {
                DeleteIRImage();
            }
        }

        /// <summary>
        /// Asks through DelWindow whether to delete the selected files, then sends each one,
        /// together with a .jpg of the same base name beside it, to the recycle bin. ImgList is not
        /// changed here; the watcher's Deleted events remove the entries through OnChanged.
        /// </summary>
        private void DeleteIRImage()
        {
            // The selection is copied before the dialog opens, so the files deleted are those
            // selected when the deletion was requested.
            List<ImageControl> imgControl = new List<ImageControl>();
            if (ImgListView.SelectedItems.Count > 0)
            {
                foreach (var item in ImgListView.SelectedItems)
                {
                    imgControl.Add(item as ImageControl);
                }
                //向window传递参数 表示这是一个新的窗体
                var parent = VisualTreeHelper.GetParent(this);
                while (!(parent is MainWindow) && parent != null)
                {
                    parent = VisualTreeHelper.GetParent(parent);
                }
                MainWindow win = parent as MainWindow;
                DelWindow delWindow = new DelWindow();

                delWindow.Owner = win;
                delWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                // The prompt shows a count for several items, e.g. "3 " followed by the MsgDel3
                // text, or the file name followed by MsgDel2 for one item.
                if (ImgListView.SelectedItems.Count > 1)
                {
                    delWindow.TipText = ImgListView.SelectedItems.Count.ToString() + " " + this.FindResource("MsgDel3").ToString();
                }
                else
                {
                    delWindow.TipText = Path.GetFileName((ImgListView.SelectedItem as ImageControl).Path) + " " + this.FindResource("MsgDel2").ToString();
                }

                bool isok = (bool)delWindow.ShowDialog();
                if (isok)
                {
                    foreach (var img in imgControl)
                    {
                        var path = img.Path;
                        // The .jpg that LoadImg would turn into this file has the same base name
                        // in the same folder, e.g. C:\img\a.Hir pairs with C:\img\a.jpg; it is
                        // deleted first when present.
                        var jpg = Path.GetDirectoryName(path) + "\\" + Path.GetFileNameWithoutExtension(path) + ".jpg";
                        if (File.Exists(jpg))
                        {
                            // Files go to the recycle bin rather than being removed for good;
                            // UIOption.OnlyErrorDialogs shows Windows dialogs only when an error
                            // occurs.
                            FileSystem.DeleteFile(jpg, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin); //删除成功
                            Console.WriteLine("删除文件完成" + jpg);
                        }
                        if (File.Exists(path))
                        {
                            FileSystem.DeleteFile(path, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin); //删除成功
                            Console.WriteLine("删除文件完成" + path);
                        }
                    }
                }

            }
        }
        /// <summary>
        /// Delete on the folder list behaves like the menuDelete context item, using a MenuItem
        /// built only to carry that Name.
        /// </summary>
        private void lstFilePath_KeyDown(object sender, KeyEventArgs e)
        {
            Console.WriteLine("lstFilePath_KeyDown");
            if (e.Key == Key.Delete)
            {
                MenuItem menu = new MenuItem();
                menu.Name = "menuDelete";
                menuDelete_Click(menu, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Handles the file list's context menu by the sender's Name: open, show in Explorer, or
        /// delete. menuOpen works on the single SelectedItem and does nothing for .vir files.
        /// </summary>
        private void menuFile_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menu = sender as MenuItem;
            IRFold fold = lstFilePath.SelectedItem as IRFold;
            var item = ImgListView.SelectedItem;
            switch (menu.Name)
            {
                case "menuOpen":
                    {
                        string ext = Path.GetExtension((item as ImageControl).FileName).ToLower();
                        switch (ext)
                        {
                            case ".vir":
                                break;
                            case ".hir":
                                {
                                    RaiseImageEvent(item, null);
                                    break;
                                }
                            // Opens a saved report: its contents are extracted to a new temporary
                            // folder, a cover page is rebuilt from cover.xml, and one report page
                            // is created for each stored entry whose name matches an extracted
                            // .Hir file.
                            case ".rephir":
                                {
                                    //读取解压文件夹创建临时文件夹 guid值 读取数据库
                                    //创建guid
                                    Guid guid = Guid.NewGuid();
                                    // The folder is %LOCALAPPDATA%\Temp\<entry assembly name>\<new
                                    // GUID>, so each opened report gets its own directory.
                                    var localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                                    var appName = Path.GetFileName(Assembly.GetEntryAssembly().GetName().Name);
                                    string tempPath = localAppData + "\\Temp\\" + appName + "\\" + guid.ToString();

                                    Dictionary<RPControl, RPPageControls> list = null;
                                    MessageBoxResult result;
                                    // As in Button_Click, only the first report while
                                    // Common.IsFirstCreatReport is set opens without asking; later
                                    // ones ask with MsgOpenReport.
                                    if (Common.IsFirstCreatReport)
                                    {
                                        result = MessageBoxResult.Yes;
                                        Common.IsFirstCreatReport = false;

                                    }
                                    else
                                    {
                                        var message = this.FindResource("MsgOpenReport") as string;
                                        result = MessageBox.Show(message, "", MessageBoxButton.YesNo, MessageBoxImage.Question);
                                    }
                                    if (result == MessageBoxResult.Yes)
                                    {
                                        var parent = VisualTreeHelper.GetParent(this);
                                        while (!(parent is MainWindow) && parent != null)
                                        {
                                            parent = VisualTreeHelper.GetParent(parent);
                                        }
                                        MainWindow main = parent as MainWindow;
                                        main.btnReport.IsChecked = true;
                                        main.IndexPage = PageTypeEnum.Report;

                                        List<string> hirFiles = new List<string>();


                                        if (!Directory.Exists(tempPath))
                                        {
                                            Directory.CreateDirectory(tempPath);
                                        }

                                        // Common.ReadImg receives the report path and tempPath and
                                        // returns the stored entries keyed by RPControl; the code
                                        // below then reads cover.xml and the *.Hir files from
                                        // tempPath.
                                        list = Common.ReadImg((item as ImageControl).Path, tempPath);

                                        DirectoryInfo dir = new DirectoryInfo(tempPath);
                                        // Only the top level of tempPath is searched for .Hir
                                        // files.
                                        foreach (FileInfo info in dir.GetFiles("*.Hir"))
                                        {
                                            hirFiles.Add(info.FullName);
                                        }


                                        if (main.pagelist != null)
                                        {
                                            main.pagelist.Dispose();
                                            main.pagelist = null;
                                        }

                                        // A new PageRptList is created here directly, whereas
                                        // Button_Click leaves that to OpenDefaultTemplate.
                                        main.pagelist = new PageRptList();
                                        //创建封面
                                        PageCover cover = new PageCover();
                                        // The designer starts empty so that only the elements from
                                        // cover.xml are placed on the cover.
                                        cover.designer.Clear();

                                        XmlDocument doc = new XmlDocument();
                                        // With no resolver, the document loads without fetching
                                        // any external DTD or entity.
                                        doc.XmlResolver = null;
                                        doc.Load(tempPath + "\\cover.xml");
                                        // Each child of /root wraps one element whose first child
                                        // names its kind, TextBox or Image; any other kind is
                                        // skipped.
                                        XmlNode root = doc.SelectSingleNode("/root");
                                        XmlNodeList nodeList = root.ChildNodes;
                                        foreach (XmlNode node in nodeList)
                                        {

                                            XmlNode designerNode = node.ChildNodes[0];
                                            //1、读取标签
                                            switch (designerNode.Name)
                                            {
                                                case "TextBox":
                                                    {
                                                        // Top through Text must all be present: GetNamedItem
                                                        // returns null for a missing attribute and reading
                                                        // InnerText from it throws. Only TextDecorations is
                                                        // optional, defaulting to none.
                                                        var top = designerNode.Attributes.GetNamedItem("Top").InnerText;
                                                        var left = designerNode.Attributes.GetNamedItem("Left").InnerText;
                                                        var width = designerNode.Attributes.GetNamedItem("Width").InnerText;
                                                        var height = designerNode.Attributes.GetNamedItem("Height").InnerText;
                                                        var fontName = designerNode.Attributes.GetNamedItem("FontName").InnerText;
                                                        var fontSize = designerNode.Attributes.GetNamedItem("FontSize").InnerText;
                                                        var fontWeight = designerNode.Attributes.GetNamedItem("FontWeight").InnerText;
                                                        var fontStyle = designerNode.Attributes.GetNamedItem("FontStyle").InnerText;
                                                        var align = designerNode.Attributes.GetNamedItem("Align").InnerText;
                                                        var textValue = designerNode.Attributes.GetNamedItem("Text").InnerText;
                                                        var textDecorations = "";
                                                        try
                                                        {
                                                            textDecorations = designerNode.Attributes.GetNamedItem("TextDecorations").InnerText;
                                                        }
                                                        catch
                                                        {
                                                            textDecorations = "";
                                                        }

                                                        TextBox text = new TextBox();

                                                        // Only "Underline" is applied; any other value
                                                        // leaves the default decorations.
                                                        switch (textDecorations)
                                                        {
                                                            case "Underline":
                                                                text.TextDecorations = TextDecorations.Underline;
                                                                break;
                                                        }

                                                        // Width and Height are parsed as integers with
                                                        // fallbacks of 100 and 50, e.g. "120.5" fails
                                                        // Convert.ToInt32 and gives a width of 100; Top and
                                                        // Left are parsed as doubles with no fallback.
                                                        try
                                                        {
                                                            text.Width = Convert.ToInt32(width);
                                                        }
                                                        catch
                                                        {
                                                            text.Width = 100;
                                                        }
                                                        try
                                                        {
                                                            text.Height = Convert.ToInt32(height);

                                                        }
                                                        catch
                                                        {
                                                            text.Height = 50;
                                                        }
                                                        text.Style = this.FindResource("ReportTextBoxStyle") as Style;
                                                        text.TextWrapping = TextWrapping.Wrap;
                                                        text.SetValue(Canvas.TopProperty, Convert.ToDouble(top));
                                                        text.SetValue(Canvas.LeftProperty, Convert.ToDouble(left));

                                                        text.FontFamily = new System.Windows.Media.FontFamily(fontName);
                                                        text.FontSize = Convert.ToDouble(fontSize);
                                                        // Only "Bold" and "Italic" are recognised; other
                                                        // values give normal weight and leave the default
                                                        // style.
                                                        switch (fontWeight)
                                                        {
                                                            case "Bold":
                                                                text.FontWeight = FontWeights.Bold;
                                                                break;
                                                            default:
                                                                text.FontWeight = FontWeights.Normal;
                                                                break;
                                                        }
                                                        switch (fontStyle)
                                                        {
                                                            case "Italic":
                                                                text.FontStyle = FontStyles.Italic;
                                                                break;
                                                            default:
                                                                break;
                                                        }

                                                        // Align "Center" and "Right" set the content
                                                        // alignment; anything else is left-aligned.
                                                        switch (align)
                                                        {
                                                            case "Center":
                                                                text.HorizontalContentAlignment = HorizontalAlignment.Center;
                                                                break;
                                                            case "Right":
                                                                text.HorizontalContentAlignment = HorizontalAlignment.Right;
                                                                break;
                                                            default:
                                                                text.HorizontalContentAlignment = HorizontalAlignment.Left;
                                                                break;
                                                        }


                                                        // The click handler belongs to the cover page, so
                                                        // selecting the box is handled there.
                                                        text.PreviewMouseLeftButtonDown += cover.text_PreviewMouseLeftButtonDown;


                                                        text.Text = textValue;
                                                        // Wrapping the control lets the cover's designer
                                                        // move it and resize it in both directions.
                                                        DesignerComponent component = new DesignerComponent(text);
                                                        component.CanMove = true;
                                                        component.CanHResize = true;
                                                        component.CanVResize = true;
                                                        cover.designer.Add(component);

                                                        break;
                                                    }
                                                case "Image":
                                                    {
                                                        var top = designerNode.Attributes.GetNamedItem("Top").InnerText;
                                                        var left = designerNode.Attributes.GetNamedItem("Left").InnerText;
                                                        var width = designerNode.Attributes.GetNamedItem("Width").InnerText;
                                                        var height = designerNode.Attributes.GetNamedItem("Height").InnerText;
                                                        // The image bytes are stored as base64 in the node's
                                                        // text; Convert.FromBase64String throws on malformed
                                                        // text.
                                                        var imageBase64 = designerNode.InnerText;

                                                        var bytes = Convert.FromBase64String(imageBase64);

                                                        System.Windows.Controls.Image img = new System.Windows.Controls.Image();
                                                        BitmapImage bitmap = Common.ByteArrayToBitmapImage(bytes);
                                                        img.Source = bitmap;
                                                        img.Focusable = true;
                                                        try
                                                        {
                                                            // Here Width and Height are parsed as doubles, so
                                                            // "120.5" is kept; the fallbacks are still 100 and
                                                            // 50.
                                                            img.Width = Convert.ToDouble(width);
                                                        }
                                                        catch
                                                        {
                                                            img.Width = 100;
                                                        }
                                                        try
                                                        {
                                                            img.Height = Convert.ToDouble(height);
                                                        }
                                                        catch
                                                        {
                                                            img.Height = 50;
                                                        }

                                                        img.SetValue(Canvas.TopProperty, Convert.ToDouble(top));
                                                        img.SetValue(Canvas.LeftProperty, Convert.ToDouble(left));
                                                        img.MouseLeftButtonDown += cover.img_MouseLeftButtonDown;
                                                        DesignerComponent component = new DesignerComponent(img);
                                                        component.CanMove = true;
                                                        component.CanHResize = true;
                                                        component.CanVResize = true;
                                                        cover.designer.Add(component);
                                                        break;
                                                    }
                                                default:
                                                    {
                                                        break;
                                                    }
                                            }

                                        }
                                        // The cover goes first in the page list under the lblCover
                                        // resource name and is selected, then the page list
                                        // becomes the content of MainWindow's TestPanel.
                                        var coverName = this.FindResource("lblCover") as string;
                                        ImageControl coverItem = new ImageControl();
                                        coverItem.FileName = coverName;
                                        main.pagelist.PageContentList.Add(coverItem, cover);
                                        main.pagelist.lstImgList.Add(coverItem);
                                        main.pagelist.lstFilePath.SelectedIndex = 0;
                                        main.TestPanel.Content = main.pagelist;
                                        // The back entry is removed so the navigation history does
                                        // not keep the previous page; any failure here is ignored.
                                        try
                                        {
                                            if (main.TestPanel.CanGoBack)
                                            {
                                                main.TestPanel.RemoveBackEntry();
                                            }
                                        }
                                        catch
                                        {

                                        }
                                        //旧的引用变为null
                                        Common.LastReport = null;
                                        // Common.LastReport now refers to the new page list.
                                        Common.LastReport = main.pagelist;

                                        main.pagelist.pro = new ProgressWin();
                                        main.pagelist.pro.Owner = main;
                                        main.pagelist.pro.ShowInTaskbar = false;
                                        main.pagelist.pro.WindowStartupLocation = WindowStartupLocation.CenterOwner;


                                        // istartnum starts at 1 to count the cover, so the first
                                        // report page is reported as 2.
                                        int istartnum = 1;
                                        // As in Button_Click, the progress dialog is queued with
                                        // BeginInvoke, and pages are built on the UI thread by
                                        // Invoke, one at a time with a 10 ms pause between them.
                                        Task.Factory.StartNew(() =>
                                        {
                                            this.Dispatcher.BeginInvoke(new Action(() =>
                                            {
                                                main.pagelist.pro.ShowDialog();
                                            }));
                                            // Pages follow the order of list.Keys; an entry is
                                            // matched against extracted files by exact,
                                            // case-sensitive file name including the extension,
                                            // and an entry with no match gets no page.
                                            foreach (var rpControl in list.Keys)
                                            {
                                                foreach (var hirFile in hirFiles)
                                                {
                                                    if (rpControl.Name == Path.GetFileName(hirFile))
                                                    {
                                                        this.Dispatcher.Invoke(() =>
                                                        {

                                                            PageRpt2 page2 = null;

                                                            // Saved control positions are passed on as a map
                                                            // from Id to Rect; the Ids must be distinct because
                                                            // Dictionary.Add throws on a repeated key. Without
                                                            // positions the page uses PageRpt2's own layout.
                                                            if (list[rpControl].controlXY != null)
                                                            {
                                                                var pageControls = list[rpControl];
                                                                Dictionary<int, Rect> controlXY = new Dictionary<int, Rect>();
                                                                for (int i = 0; i < list[rpControl].controlXY.Length; i++)
                                                                {
                                                                    controlXY.Add(pageControls.controlXY[i].Id, pageControls.controlXY[i].coordinate);
                                                                }
                                                                page2 = new PageRpt2(hirFile, controlXY);
                                                            }
                                                            else
                                                            {
                                                                page2 = new PageRpt2(hirFile);
                                                            }

                                                            // The comment and the five show flags are copied
                                                            // from the stored entry onto the page's checkboxes.
                                                            page2.Comment = rpControl.Comment;

                                                            page2.chk_IR.IsChecked = rpControl.IsShowIR;
                                                            page2.chk_VL.IsChecked = rpControl.IsShowVL;
                                                            page2.chk_Data.IsChecked = rpControl.IsShowData;
                                                            page2.chk_Comment.IsChecked = rpControl.IsShowComment;

                                                            page2.chk_Fuse.IsChecked = rpControl.IsShowFuse;
                                                            // Deleting this page is handled by the page list.
                                                            page2.Delete += main.pagelist.pageRpt2_Delete;
                                                            //创建列表
                                                            ImageControl image2 = new ImageControl();
                                                            image2.FileName = rpControl.Name;
                                                            image2.Path = hirFile;
                                                            main.pagelist.PageContentList.Add(image2, page2);
                                                            main.pagelist.lstImgList.Add(image2);

                                                            // Progress is measured against list.Count, the
                                                            // number of stored entries.
                                                            main.pagelist.Progress(++istartnum, list.Count);
                                                        });
                                                        Thread.Sleep(10);
                                                    }


                                                }
                                            }
                                            // Sent after the loop, so progress reaches list.Count
                                            // of list.Count even when some entries had no matching
                                            // file.
                                            main.pagelist.Progress(list.Count, list.Count);

                                        });
                                    }
                                    break;
                                }

                        }

                        break;
                    }
                case "menuOpenFolder2":
                    {
                        try
                        {
                            // /select opens Explorer on the file's folder with the file
                            // highlighted.
                            System.Diagnostics.Process.Start("explorer.exe", $"/select,\"{(item as ImageControl).Path}\"");
                        }
                        catch (Exception err)
                        {
                            MessageBox.Show(err.Message);
                        }
                        break;
                    }
                case "menuDelete":
                    {
                        DeleteIRImage();
                        break;
                    }
            }
        }

        /// <summary>
        /// Reloads the selected folder with the same scheduling as a selection change: a direct
        /// start the first time, otherwise cancel and chain after LoadImgTask. Unlike
        /// lstFilePath_SelectionChanged it neither waits for nor sets IsIdle and leaves the watcher
        /// as it is.
        /// </summary>
        public void menurefresh_Click(object sender, RoutedEventArgs e)
        {
            if (lstFilePath.SelectedIndex != -1)
            {
                if (LoadImgTask == null)
                {
                    var fold = lstFilePath.SelectedItem as IRFold;
                    tokenSource = new CancellationTokenSource();
                    token = tokenSource.Token;

                    LoadImgTask = Task.Factory.StartNew(() =>
                    {
                        Common.CurrentFilePath = fold.Path;
                        LoadImg(fold.Path);
                    }, token);
                }
                else
                {
                    // The running load returns at its next token check; this one starts after it,
                    // and LazyCancellation keeps that order even if this one is cancelled in turn.
                    tokenSource.Cancel();
                    tokenSource = new CancellationTokenSource();
                    token = tokenSource.Token;

                    var fold = lstFilePath.SelectedItem as IRFold;
                    LoadImgTask = LoadImgTask.ContinueWith(t =>//after the cancelled load has returned
                    {
                        Common.CurrentFilePath = fold.Path;
                        LoadImg(fold.Path);
                    }, token, TaskContinuationOptions.LazyCancellation, TaskScheduler.Default);

                }
            }




        }
    }
}

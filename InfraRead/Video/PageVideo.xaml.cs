/*
 * Hosts an IRVideoPictureBox that plays a .vir file or shows a camera, with controls switched per
 * mode. Player events arrive on the playback thread and are queued to the UI thread, where they
 * move the progress slider, the time label and the thumbnail strip and set running. Most transport
 * buttons act only while running is true, but Play is always passed through. Recording and
 * snapshots write timestamp-named files under Common.VideoSavePath. Unloading stops any recording
 * before the player is closed.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using IRImageView;
using IRMeterLibrary;
using static IRImageView.IRVideoPictureBox;
using Bitmap = System.Drawing.Bitmap;

namespace TelmeRa
{
    /// <summary>
    /// Plays a .vir file or shows the USB camera live; records the camera to a .vir and saves the frame shown as a .hir.
    /// </summary>
    public partial class PageVideo : Page
    {
        public IRVideoPictureBox irPic;
        private bool running;//file: playing or paused (the play commands restart a stopped file); camera: opened
        /// <summary>
        /// Path of the recording in progress, shown again when it is saved.
        /// </summary>
        private string recordPath;

        public PageVideo(VideoTypeEnum type, string path)
        {
            InitializeComponent();
            irPic = new IRVideoPictureBox(type, path);
            wifIR.Child = irPic;

            // Thumbnails, progress, stop, frame stepping and speed appear only for files.
            // Recording appears only for the camera.
            Visibility fileOnly = type == VideoTypeEnum.File ? Visibility.Visible : Visibility.Collapsed;
            scrThumbnail.Visibility = fileOnly;
            pnlProgress.Visibility = fileOnly;
            btnStop.Visibility = fileOnly;
            btnPrevious.Visibility = fileOnly;
            btnNext.Visibility = fileOnly;
            cboSpeed.Visibility = fileOnly;
            btnSampling.Visibility = type == VideoTypeEnum.File ? Visibility.Collapsed : Visibility.Visible;

            irPic.IrVideoStartEnvnt += IrPic_IrVideoStartEnvnt;
            irPic.IrVideoProgressUpdata += IrPic_IrVideoProgressUpdata;
            irPic.IrVideoStopEnvnt += IrPic_IrVideoStopEnvnt;
            irPic.IrVideoThumbnailEnvnt += IrPic_IrVideoThumbnailEnvnt;
            // A camera counts as running as soon as it opens. For a file, running waits for the
            // start event.
            bool opened = irPic.InitVideoControl(type);
            if (type != VideoTypeEnum.File)
            {
                running = opened;
            }
            if (!opened)
            {
                // Names the file path, or the camera resource text when path is null. Recording
                // and snapshots are disabled.
                lblStatus.Text = FindResource("vid_CannotOpen") + " " + (path ?? FindResource("vid_Camera"));
                btnSampling.IsEnabled = false;
                btnSnapshot.IsEnabled = false;
            }
            // The initial index is set before the handler is attached, so it does not call
            // SetPalette.
            cboPalette.SelectedIndex = irPic.ColorType;
            cboPalette.SelectionChanged += cboPalette_SelectionChanged;
            cboSpeed.SelectionChanged += cboSpeed_SelectionChanged;
        }

        #region 播放事件（来自播放线程）
        private void IrPic_IrVideoStartEnvnt(string fileName, int fps, long videoLen, long len)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                running = true;
                // Frame indexes are zero-based, so the last one is len - 1. A length of 0 gives a
                // maximum of 0.
                sldProgress.Maximum = Math.Max(0, len - 1);
            }));
        }

        private void IrPic_IrVideoProgressUpdata(string fileName, int time, int count, long index, long length)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // While the user holds the slider, playback does not move it.
                if (!sldProgress.IsMouseCaptureWithin)
                {
                    sldProgress.Value = index;
                }
                // Shown one-based. Example: index 4 of 100 displays "5/100".
                lblTime.Text = string.Format("{0}/{1}", index + 1, length);
            }));
        }

        private void IrPic_IrVideoStopEnvnt(string fileName)
        {
            Dispatcher.BeginInvoke(new Action(() => running = false));
        }

        private void IrPic_IrVideoThumbnailEnvnt(string fileName, int index, long videoLen, Bitmap bitmap)
        {
            // The thumbnail is made on the playback thread, and only adding it to the strip is
            // queued to the UI thread.
            ImageSource source = Common.makeSmallImage(bitmap, 80, 60);
            Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (FrameworkElement item in pnlThumbnail.Children)
                {
                    // Tags hold frame indexes, so a thumbnail already in the strip is not added
                    // again.
                    if ((int)item.Tag == index)
                    {
                        return;//playing again sends the same thumbnails
                    }
                }
                Image image = new Image { Source = source, Tag = index, Margin = new Thickness(1), Cursor = Cursors.Hand, ToolTip = index + 1 };
                // Clicking a thumbnail seeks to the frame index captured here.
                image.MouseLeftButtonUp += (s, e) => Seek(index);
                pnlThumbnail.Children.Add(image);
            }));
        }
        #endregion

        #region 播放控制
        private void Seek(int index)
        {
            irPic.VideoFrameSeek(index);
            sldProgress.Value = index;
        }

        /// <summary>
        /// Seeks when the mouse is released, whether after a click or a drag.
        /// </summary>
        private void sldProgress_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Seek((int)sldProgress.Value);
        }

        private void btnPlay_Click(object sender, RoutedEventArgs e)
        {
            // Not guarded by running, because Play restarts a stopped file.
            irPic.Play();
        }

        private void btnPause_Click(object sender, RoutedEventArgs e)
        {
            // Pause, Stop and frame stepping act only while running.
            if (running)
            {
                irPic.Pause();
            }
        }

        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            if (running)
            {
                irPic.Stop();
            }
        }

        private void btnPrevious_Click(object sender, RoutedEventArgs e)
        {
            if (running)
            {
                irPic.PreviousFrame();
            }
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            if (running)
            {
                irPic.NextFrame();
            }
        }

        private void cboSpeed_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBoxItem item = (ComboBoxItem)cboSpeed.SelectedItem;
            // Each item's Tag holds the speed as text, parsed with the invariant culture so a
            // value such as "0.5" reads the same in every locale.
            irPic.IRImageLibrary.VideoSpeed = float.Parse((string)item.Tag, CultureInfo.InvariantCulture);
        }

        private void cboPalette_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            irPic.ColorType = cboPalette.SelectedIndex;
            // Stores the index as ColorType and also applies it through SetPalette.
            irPic.SetPalette((UVCService.IRPalette)cboPalette.SelectedIndex);//the camera sends its palette in each frame
        }
        #endregion

        #region 录像与截图
        private void btnSampling_Checked(object sender, RoutedEventArgs e)
        {
            Directory.CreateDirectory(Common.VideoSavePath);
            // Named by the time down to milliseconds, which keeps names distinct between
            // recordings started in different milliseconds.
            recordPath = Path.Combine(Common.VideoSavePath, DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".vir");
            irPic.StartRecording(recordPath);
            lblStatus.Text = FindResource("vid_Recording") + " " + recordPath;
        }

        private void btnSampling_Unchecked(object sender, RoutedEventArgs e)
        {
            irPic.StopRecording();
            lblStatus.Text = FindResource("vid_Saved") + " " + recordPath;
        }

        private void btnSnapshot_Click(object sender, RoutedEventArgs e)
        {
            Directory.CreateDirectory(Common.VideoSavePath);
            string path = Path.Combine(Common.VideoSavePath, DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".hir");
            irPic.SaveVideoBmp(path, IRCustomerType.Default);
            lblStatus.Text = FindResource("vid_Saved") + " " + path;
        }
        #endregion

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            (Window.GetWindow(this) as MainWindow).PageImageClose();
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unchecking runs btnSampling_Unchecked, which stops and saves the recording before
            // the player is closed below.
            if (btnSampling.IsChecked.GetValueOrDefault())
            {
                btnSampling.IsChecked = false;
            }
            if (irPic.VideoType == VideoTypeEnum.File)
            {
                irPic.CloseImage();//CloseVideo would restart a file that has stopped
            }
            else
            {
                irPic.CloseVideo();
            }
        }
    }
}

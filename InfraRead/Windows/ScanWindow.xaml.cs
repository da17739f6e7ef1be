/*
 * Scans for Bluetooth meters, connects the one picked in the list and relays the device's transfer
 * progress and connection changes to subscribers through progressCallBack and connectChange. A
 * successful connect subscribes to the device's events, runs the connected handling once by hand
 * and hides the window. A lost connection unsubscribes and clears device, which lets Connect be
 * enabled again. Closing is turned into hiding, so the same scanner and device outlive the window.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using MeterLink;

namespace TelmeRa
{
    /// <summary>
    /// Finds the Bluetooth meter and connects to it. MainWindow keeps one and shows it again and
    /// again, so closing only hides it. "device" is the connected meter (null when none).
    /// </summary>
    public partial class ScanWindow : Window
    {
        public delegate void ProgressCallBack(float progress);
        public delegate void ConnectChange(bool status);

        /// <summary>
        /// progress 0-1 of a picture coming from the meter; 0 when there is none
        /// </summary>
        public event ProgressCallBack progressCallBack;
        public event ConnectChange connectChange;

        public MeterDevice device = null;
        private MeterScanner scanner;

        public ScanWindow()
        {
            InitializeComponent();
            scanner = new MeterScanner();
        }

        private async void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // Search stays disabled while the scan is awaited, so a second scan cannot be started
            // from this button.
            btnSearch.IsEnabled = false;
            txtStatus.Text = FindResource("lblBLESearching") as string;
            var meters = await scanner.ScanAsync();
            lstMeter.ItemsSource = meters;
            txtStatus.Text = meters.Count > 0 ? FindResource("lblBLEFound") as string : FindResource("lblBLENone") as string;
            btnSearch.IsEnabled = true;
        }

        private void lstMeter_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Connecting is offered only for a selected meter while none is connected, so one
            // device is held at a time.
            btnConnect.IsEnabled = lstMeter.SelectedItem != null && device == null;
        }

        private void lstMeter_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click connects only under the same conditions that enable the Connect
            // button.
            if (btnConnect.IsEnabled)
            {
                btnConnect_Click(sender, e);
            }
        }

        private async void btnConnect_Click(object sender, RoutedEventArgs e)
        {
            MeterInfo meter = lstMeter.SelectedItem as MeterInfo;
            if (meter == null)
            {
                return;
            }
            // Disabled during the await to block a second connect; the failure path below turns it
            // back on.
            btnConnect.IsEnabled = false;
            try
            {
                device = await scanner.ConnectAsync(meter);
            }
            catch (Exception ex)
            {
                // A connect that throws is logged and then handled like one that returns no live
                // device.
                new logging().WriterLine(ex.Message, true);
                device = null;
            }
            // A device that came back but is not connected is dropped, so past this point device
            // is set only for a live connection.
            if (device == null || !device.IsConnected)
            {
                device = null;
                txtStatus.Text = FindResource("lblBLENotConnected") as string;
                btnConnect.IsEnabled = true;
                return;
            }
            // Subscribed before the manual call below; a later disconnect arrives through
            // ConnectionChanged, which undoes these subscriptions.
            device.ProgressChanged += Device_ProgressChanged;
            device.ConnectionChanged += Device_ConnectionChanged;
            // Calling the handler with true updates the status text and buttons and raises
            // connectChange without waiting for an event from the device.
            Device_ConnectionChanged(true);
            Hide();
        }

        private void btnDisconnect_Click(object sender, RoutedEventArgs e)
        {
            if (device != null)
            {
                // device is cleared only in Device_ConnectionChanged, once the device reports the
                // change.
                device.Disconnect();
            }
        }

        private void Device_ProgressChanged(float progress)
        {
            // Relayed on whatever thread the device raised it on, with no dispatching.
            progressCallBack?.Invoke(progress);
        }

        private void Device_ConnectionChanged(bool status)
        {
            // Invoke runs synchronously on the window's thread, so the UI updates work when the
            // device raises this from another thread, and connectChange below fires only after
            // they are done.
            Dispatcher.Invoke(() =>
            {
                // On a drop, the device is unsubscribed and forgotten before the status text is
                // built; device.Name is read only when status is true.
                if (!status && device != null)
                {
                    device.ProgressChanged -= Device_ProgressChanged;
                    device.ConnectionChanged -= Device_ConnectionChanged;
                    device = null;
                }
                txtStatus.Text = status
                    ? (FindResource("lblBLEConnected") as string) + " " + device.Name
                    : FindResource("lblBLENotConnected") as string;
                btnDisconnect.IsEnabled = status;
                btnConnect.IsEnabled = !status && lstMeter.SelectedItem != null;
            });
            // Raised outside the Invoke, on the caller's thread.
            connectChange?.Invoke(status);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Hide();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Cancelling the close keeps the window, its scanner and any connected device for the
            // next Show.
            e.Cancel = true;
            Hide();
        }
    }
}

/*
 * Watches WMI for Win32_USBControllerDevice instances being created or deleted in root\CIMV2 and
 * passes those events to handlers the caller supplies. AddUSBEventWatcher starts up to two
 * watchers that WMI polls at the given interval; RemoveUSBEventWatcher stops them and is also the
 * cleanup path when starting fails. Inside a handler, WhoUSBControllerDevice turns the event's
 * target instance into the controller and device IDs.
 */
using System;
using System.Management;

namespace TelmeRa
{
    /// <summary>
    /// A USB device plugged in or out (WMI Win32_USBControllerDevice).
    /// </summary>
    public struct USBControllerDevice
    {
        /// <summary>
        /// the USB controller
        /// </summary>
        public string Antecedent;
        /// <summary>
        /// the device
        /// </summary>
        public string Dependent;
    }

    /// <summary>
    /// Watches USB devices being plugged in and out through WMI.
    /// </summary>
    public class USBMonitor
    {
        private ManagementEventWatcher insertWatcher = null;
        private ManagementEventWatcher removeWatcher = null;

        public bool AddUSBEventWatcher(EventArrivedEventHandler usbInsertHandler, EventArrivedEventHandler usbRemoveHandler, TimeSpan withinInterval)
        {
            try
            {
                ManagementScope scope = new ManagementScope("root\\CIMV2");
                // Privileges are enabled on the scope shared by both watchers before either
                // starts.
                scope.Options.EnablePrivileges = true;
                if (usbInsertHandler != null)
                {
                    // The interval becomes the WQL WITHIN clause, so WMI polls and a plug-in can
                    // be reported up to that long after it happens.
                    WqlEventQuery insertQuery = new WqlEventQuery("__InstanceCreationEvent", withinInterval, "TargetInstance isa 'Win32_USBControllerDevice'");
                    insertWatcher = new ManagementEventWatcher(scope, insertQuery);
                    insertWatcher.EventArrived += usbInsertHandler;
                    insertWatcher.Start();
                }
                if (usbRemoveHandler != null)
                {
                    WqlEventQuery removeQuery = new WqlEventQuery("__InstanceDeletionEvent", withinInterval, "TargetInstance isa 'Win32_USBControllerDevice'");
                    removeWatcher = new ManagementEventWatcher(scope, removeQuery);
                    removeWatcher.EventArrived += usbRemoveHandler;
                    removeWatcher.Start();
                }
                // Also returns true when both handlers are null and nothing is being watched.
                return true;
            }
            catch (Exception ex)
            {
                // Any failure is logged, watchers already started are stopped, and false is
                // returned instead of throwing.
                new logging().WriterLine(ex.Message, true);
                RemoveUSBEventWatcher();
                return false;
            }
        }

        public void RemoveUSBEventWatcher()
        {
            if (insertWatcher != null)
            {
                insertWatcher.Stop();
                insertWatcher = null;
            }
            if (removeWatcher != null)
            {
                removeWatcher.Stop();
                removeWatcher = null;
            }
        }

        public static USBControllerDevice[] WhoUSBControllerDevice(EventArrivedEventArgs e)
        {
            // TargetInstance holds the created or deleted object; events for other classes yield
            // an empty array, never null.
            ManagementBaseObject instance = e.NewEvent["TargetInstance"] as ManagementBaseObject;
            if (instance != null && instance.ClassPath.ClassName == "Win32_USBControllerDevice")
            {
                return new USBControllerDevice[]
                {
                    new USBControllerDevice
                    {
                        Antecedent = ObjectId(instance["Antecedent"] as string),
                        Dependent = ObjectId(instance["Dependent"] as string),
                    }
                };
            }
            return new USBControllerDevice[0];
        }

        /// <summary>
        /// "\\HOST\root\cimv2:Win32_PnPEntity.DeviceID="USB\\VID..."" -> the DeviceID
        /// </summary>
        private static string ObjectId(string path)
        {
            if (path == null)
            {
                return "";
            }
            int i = path.IndexOf('=');
            // Keeps what follows the first '=', drops the quotes and halves doubled backslashes:
            // DeviceID="USB\\ROOT\\1" becomes USB\ROOT\1; without '=' the whole string is cleaned.
            return (i < 0 ? path : path.Substring(i + 1)).Replace("\"", string.Empty).Replace("\\\\", "\\");
        }
    }
}

// Stand-in for a connected Bluetooth meter (the maker's device behind ScanWindow): it takes the
// commands written to it and never sends readings or pictures back (no canned data).
using System;
using System.Threading.Tasks;

namespace MeterLink
{
    /// <summary>
    /// A connected meter.
    /// </summary>
    public class MeterDevice
    {
        /// <summary>
        /// raised with true when connected, false when the link is lost or closed
        /// </summary>
        public event Action<bool> ConnectionChanged;
        /// <summary>
        /// progress 0-1 of data coming from the meter (the stand-in sends none)
        /// </summary>
        public event Action<float> ProgressChanged;

        public MeterDevice(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public bool IsConnected { get; private set; }

        internal void Open()
        {
            IsConnected = true;
            ConnectionChanged?.Invoke(true);
        }

        /// <summary>
        /// Writes a command to the meter; true when the meter took it.
        /// </summary>
        public Task<bool> WriteBufferAsync(byte[] buffer)
        {
            return Task.FromResult(IsConnected && buffer != null && buffer.Length > 0);
        }

        public void Disconnect()
        {
            if (IsConnected)
            {
                IsConnected = false;
                ConnectionChanged?.Invoke(false);
            }
        }
    }
}

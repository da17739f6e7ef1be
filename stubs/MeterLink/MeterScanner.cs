// Stand-in for the Bluetooth LE link to the maker's meter behind ScanWindow (device discovery and
// connection); the real link is the maker's and a device. It finds no meter unless the environment
// variable INFRAREAD_METER names one; then it lists that one meter and "connects" to it.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MeterLink
{
    /// <summary>
    /// A meter found by a scan.
    /// </summary>
    public class MeterInfo
    {
        public string Name { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// Looks for meters and connects to one.
    /// </summary>
    public class MeterScanner
    {
        public const string MeterVariable = "INFRAREAD_METER";

        public Task<List<MeterInfo>> ScanAsync()
        {
            List<MeterInfo> found = new List<MeterInfo>();
            string name = Environment.GetEnvironmentVariable(MeterVariable);
            if (!string.IsNullOrWhiteSpace(name))
            {
                found.Add(new MeterInfo { Name = name.Trim() });
            }
            return Task.FromResult(found);
        }

        public Task<MeterDevice> ConnectAsync(MeterInfo meter)
        {
            MeterDevice device = new MeterDevice(meter.Name);
            device.Open();
            return Task.FromResult(device);
        }
    }
}

/*
 * Waits more precisely than a plain sleep: it sleeps for all but the last 2 ms, then spins until
 * the Stopwatch reaches the target.
 */
using System.Diagnostics;
using System.Threading;

namespace IRMeterLibrary
{
    /// <summary>
    /// 精确延时
    /// </summary>
    public static class AccurateTimer
    {
        public static void Sleep(int ms)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // At 2 ms or less, only the spin runs, and zero or less returns at once.
            if (ms > 2)
                Thread.Sleep(ms - 2);
            while (watch.ElapsedMilliseconds < ms)
                Thread.SpinWait(20);
        }
    }
}

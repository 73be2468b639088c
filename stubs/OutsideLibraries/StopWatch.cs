// Stand-in for the Mentalis.org utilities' Org.Mentalis.Utilities.StopWatch, which no package
// registry serves. Peek is the time since the last Reset, or since creation, in tenths of a
// millisecond, as its callers read it; it runs on System.Diagnostics.Stopwatch.
using System.Diagnostics;

namespace Org.Mentalis.Utilities
{
    public class StopWatch
    {
        private Stopwatch stopwatch = Stopwatch.StartNew();

        public void Reset()
        {
            stopwatch.Restart();
        }

        public long Peek()
        {
            return stopwatch.ElapsedTicks * 10000 / Stopwatch.Frequency;
        }
    }
}

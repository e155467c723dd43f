using System;
using System.Collections.Generic;
using System.Diagnostics;
using Serilog;

namespace Quadalor_Common.Util
{
    /// <summary>
    /// Times a task from its start; each Count keeps and logs the time elapsed so far.
    /// </summary>
    public class Chronograph
    {
        private readonly Stopwatch stopwatch = Stopwatch.StartNew();

        public List<TimeSpan> Laps { get; } = new List<TimeSpan>();

        public TimeSpan Count()
        {
            TimeSpan elapsed = stopwatch.Elapsed;
            Laps.Add(elapsed);
            Log.Information("Chronograph lap {0}: {1}", Laps.Count, elapsed);
            return elapsed;
        }
    }
}

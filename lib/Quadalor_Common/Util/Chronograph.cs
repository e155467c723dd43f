using System;
using System.Diagnostics;
using Serilog;

namespace Quadalor_Common.Util
{
    /// <summary>
    /// Times a task from its start; each Count logs the time elapsed so far.
    /// </summary>
    public class Chronograph
    {
        private readonly Stopwatch stopwatch = Stopwatch.StartNew();

        public TimeSpan Count()
        {
            TimeSpan elapsed = stopwatch.Elapsed;
            Log.Information("Elapsed {0}", elapsed);
            return elapsed;
        }
    }
}

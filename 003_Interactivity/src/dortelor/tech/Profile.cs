/*
 * Accumulates wall-clock timings per name from one shared stopwatch. StartProfile pushes a name
 * with its start time onto an open list. EndProfile removes the matching entry and adds the
 * elapsed time to that name's count, total and maximum. PrintResults lists the names in the order
 * they were first closed.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace dortelor.tech
{
    /// <summary>
    /// Named wall-clock timings. StartProfile opens a timing, EndProfile closes it (or, without a
    /// name, the one opened last that is still open) and adds it to that name's totals, which
    /// PrintResults logs.
    /// </summary>
    public static class Profile
    {
        private class Result
        {
            public int count;
            public double totalMs;
            public double maxMs;
        }

        private static readonly Stopwatch _clock = Stopwatch.StartNew();
        /// <summary>
        /// Open timings as name and start time in ms; the same name may be open more than once,
        /// nesting like a stack.
        /// </summary>
        private static readonly List<KeyValuePair<string, double>> _open = new List<KeyValuePair<string, double>>();
        private static readonly Dictionary<string, Result> _results = new Dictionary<string, Result>();
        private static readonly List<string> _order = new List<string>();

        public static void StartProfile(string name)
        {
            _open.Add(new KeyValuePair<string, double>(name, _clock.Elapsed.TotalMilliseconds));
        }

        public static void EndProfile(string name = null)
        {
            int index = _open.Count - 1;
            if (name != null)
            {
                // With a name, the latest open timing of that name is closed, so nested timings of
                // one name end innermost first; no match gives -1 and the call does nothing, as
                // does ending with nothing open.
                index = _open.FindLastIndex(pair => pair.Key == name);
            }
            if (index < 0)
            {
                return;
            }

            KeyValuePair<string, double> started = _open[index];
            _open.RemoveAt(index);
            // Example: a timing started at 1000.0 ms and ended at 1012.5 ms adds 12.5 to the total
            // and is compared with the maximum.
            double elapsed = _clock.Elapsed.TotalMilliseconds - started.Value;

            Result result;
            if (!_results.TryGetValue(started.Key, out result))
            {
                result = new Result();
                _results[started.Key] = result;
                _order.Add(started.Key);
            }
            result.count++;
            result.totalMs += elapsed;
            if (elapsed > result.maxMs)
            {
                result.maxMs = elapsed;
            }
        }

        public static void PrintResults()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Profile results (name: count, total ms, max ms)");
            foreach (string name in _order)
            {
                Result result = _results[name];
                // Totals and maxima print with one decimal, e.g. "Load: 3, 37.5, 20.1".
                sb.AppendFormat("\n{0}: {1}, {2:0.0}, {3:0.0}", name, result.count, result.totalMs, result.maxMs);
            }
            Debug.Log(sb.ToString(), "profile");
        }
    }
}

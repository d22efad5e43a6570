using System;
using System.Diagnostics;

namespace Garrovel.Xmltv.KissCon.Tools
{
    /// <summary>
    /// Measures a using block and writes its name and duration to the debug output; does nothing
    /// while disabled.
    /// </summary>
    internal static class Clock
    {
        internal static bool Enabled { get; set; }

        internal static IDisposable Measure(string name)
        {
            return new Measurement(Enabled ? name : null);
        }

        private sealed class Measurement : IDisposable
        {
            private readonly string _name;
            private readonly Stopwatch _stopwatch;

            public Measurement(string name)
            {
                _name = name;
                if (name != null) _stopwatch = Stopwatch.StartNew();
            }

            public void Dispose()
            {
                if (_stopwatch == null) return;
                _stopwatch.Stop();
                Debug.WriteLine($"{_name}: {_stopwatch.ElapsedMilliseconds} ms");
            }
        }
    }
}

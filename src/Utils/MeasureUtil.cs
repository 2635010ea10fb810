/*
 * Times a synchronous action with a Stopwatch and passes the elapsed milliseconds to a callback;
 * if the action throws, the callback never runs.
 */
using System;
using System.Diagnostics;

namespace Brimerel.Agent.Shell.Utils
{
    public static class MeasureUtil
    {
        public static void Measure(Action measureAction, Action<long> measurementCompleted)
        {
            var stopWatch = Stopwatch.StartNew();
            measureAction();
            stopWatch.Stop();
            measurementCompleted(stopWatch.ElapsedMilliseconds);
        }
    }
}

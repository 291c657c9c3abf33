using System;
using System.Diagnostics;
using System.Threading;

namespace Fernwartung.Tests
{
    public static class Wait
    {
        /// <summary>Polls the condition until it holds or ten seconds pass; returns whether it held.</summary>
        public static bool Until(Func<bool> condition, int milliseconds = 10000)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > milliseconds) return false;
                Thread.Sleep(10);
            }
            return true;
        }
    }
}

// Stand-in for the maker's engine (Quasar.*): Timer, a millisecond clock advanced frame by frame.
using System;

namespace Quasar.Global
{
    public partial class Timer
    {
        /// <summary>The engine's clock, advanced once a frame.</summary>
        public static Timer DefaultTimer { get; } = new Timer();
        /// <summary>The length of a frame of game time, in ms (the stand-in runs at 60 frames per second).</summary>
        const float FrameInterval = 1000f / 60f;

        double total;
        bool paused;

        public long TotalTime => (long)total;
        public long CurrentTotalTime => TotalTime;
        public double TotalTimeSeconds => total / 1000.0;
        public float LastInterval { get; private set; }
        public float LastIntervalSeconds => LastInterval / 1000f;

        public long TimeSince(long time) => TotalTime - time;
        public void Pause() => paused = true;
        public void Resume() => paused = false;
        public void Reset() { total = 0; LastInterval = 0; }

        /// <summary>Advances by the last frame's interval, capped at <paramref name="maxSeconds"/>, unless paused.</summary>
        public void Clock(float maxSeconds = float.MaxValue)
        {
            LastInterval = paused ? 0 : Math.Min(FrameInterval, maxSeconds * 1000f);
            total += LastInterval;
        }
    }
}

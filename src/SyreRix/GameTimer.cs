/*
 * Measures frames per second and the time between frames with a Stopwatch started in the
 * constructor, which also starts a Windows Forms Timer set to a 1 ms interval.
 */
using System.Diagnostics;
using System.Windows.Forms;

namespace SyreRix
{
    class GameTimer
    {
        private Stopwatch Watch;
        public Timer Time;
        public int fps;
        private int FrameCount;
        public long ElapsedSeconds;
        public double ElapsedTime;
        private double Difference;

        public GameTimer()
        {
            Watch = new Stopwatch();
            Watch.Start();
            Time = new Timer();
            Time.Interval = 1;
            Time.Start();
        }

        public void Update()
        {
            this.FrameCount++;
            long seconds = (long)Watch.Elapsed.TotalSeconds;
            // Runs once each time the whole-second count rises, so fps holds the frames counted
            // since the last rollover, this call included.
            if (this.ElapsedSeconds < seconds)
            {
                this.ElapsedSeconds = seconds;
                this.fps = FrameCount;
                this.FrameCount = 0;
            }

            // Milliseconds since the previous Update; on the first call Difference is 0, so it
            // measures from construction.
            this.ElapsedTime = Watch.Elapsed.TotalMilliseconds - Difference;
            Difference = Watch.Elapsed.TotalMilliseconds;
        }
    }
}

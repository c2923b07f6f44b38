namespace Quasar.Global
{
    /// <summary>
    /// Game time in milliseconds. The engine clocks the default timer once a frame;
    /// other timers (a stage's) are clocked by their owners and can be paused and scaled.
    /// </summary>
    public class Timer
    {
        #region Static

        private static Timer defaultTimer = new Timer();

        /// <summary>
        /// The timer the engine clocks with the real frame time.
        /// </summary>
        public static Timer DefaultTimer { get { return defaultTimer; } }

        #endregion

        #region Fields

        /// <summary>
        /// Kept in seconds as a double; the millisecond properties derive from it.
        /// </summary>
        private double totalSeconds;
        private float lastIntervalSeconds;
        private float timeScale = 1f;
        private bool paused;

        #endregion

        #region Properties

        /// <summary>
        /// Truncates toward zero: 1.2349 seconds gives 1234.
        /// </summary>
        public long TotalTime { get { return (long)(totalSeconds * 1000); } }

        public float TotalTimeSeconds { get { return (float)totalSeconds; } }

        public long LastInterval { get { return (long)(lastIntervalSeconds * 1000); } }

        public float LastIntervalSeconds { get { return lastIntervalSeconds; } }

        public float TimeScale { get { return timeScale; } set { timeScale = value; } }

        /// <summary>
        /// Whether the timer runs (is not paused).
        /// </summary>
        public bool Enabled { get { return !paused; } }

        #endregion

        #region Methods

        /// <summary>
        /// Advances the timer by the given seconds, scaled by TimeScale, unless it is paused.
        /// </summary>
        public void Clock(float seconds)
        {
            // A paused timer still takes each Clock call but counts it as zero, so LastInterval
            // reads 0 while paused.
            lastIntervalSeconds = paused ? 0 : seconds * timeScale;
            totalSeconds += lastIntervalSeconds;
        }

        /// <summary>
        /// Milliseconds, against TotalTime. An int argument picks this overload over the float one.
        /// </summary>
        public long TimeSince(long time)
        {
            return TotalTime - time;
        }

        /// <summary>
        /// The seconds since the given time in seconds.
        /// </summary>
        public float TimeSince(float seconds)
        {
            return TotalTimeSeconds - seconds;
        }

        public void Reset()
        {
            // Leaves the pause state and the time scale as they are.
            totalSeconds = 0;
            lastIntervalSeconds = 0;
        }

        public void Pause()
        {
            paused = true;
        }

        public void Resume()
        {
            paused = false;
        }

        #endregion
    }
}

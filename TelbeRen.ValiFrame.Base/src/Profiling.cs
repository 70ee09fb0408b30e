using TelbeRen.ValiFrame.Logging;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.Base
{
    /// <summary>
    /// The class measures run times and total time spans.
    /// </summary>
    public class ProfileTimer
    {
        public string Name;
        private Int64 AccumulatedTicks;
        public Boolean Running = false;
        public DateTime StartTime;

        /// <summary>
        /// This method clears the timer from accumulated ticks.
        /// </summary>
        public void Reset()
        {
            // Stopping first folds any running span into the ticks before they are cleared, and
            // leaves the timer stopped after the reset.
            this.Stop();
            AccumulatedTicks = 0;
        }

        /// <summary>
        /// This method starts the timer.
        /// </summary>
        public void Start()
        {
            // A second Start on a running timer keeps the first StartTime, so the span already
            // running is not lost.
            if (Running == false)
            {                
                StartTime = DateTime.Now;
            }
            Running = true;
        }

        /// <summary>
        /// This method returns the accumulated ticks of a running timer.
        /// </summary>
        /// <returns>The accumulated ticks.</returns>
        public Int64 GetTicks()
        {
            if (Running == true)
            {
                // Reading does not stop the timer. For example, 2 s already accumulated plus 0.5 s
                // since Start gives 25,000,000 ticks.
                return AccumulatedTicks + (System.DateTime.Now - StartTime).Ticks;
            }
            else
            {
                return AccumulatedTicks;
            }            
        }

        /// <summary>
        /// This method returns the accumulated time of the timer in seconds.
        /// </summary>
        /// <returns>The accumulated seconds.</returns>
        public Double GetTotalSeconds()
        {
            // One tick is 100 ns, so 25,000,000 ticks give 2.5 seconds.
            TimeSpan timeSpan = new TimeSpan(this.GetTicks());
            return timeSpan.TotalSeconds;
        }

        /// <summary>
        /// This method returns the name and the seconds of the timer as text.
        /// </summary>
        public string DisplaySeconds()
        {
            // The format "0.####" prints at most four decimals, so 2.5 s shows as "2.5 s".
            return (
                    this.Name + ": " +
                    this.GetTotalSeconds().ToString("0.####") + " s"
                    );
        }

        /// <summary>
        /// This method ends a timer operation.
        /// </summary>
        public void Stop()
        {
            if (Running == true)
            {
                // Stopping a timer that is not running adds nothing, so Stop can be called
                // repeatedly.
                AccumulatedTicks += (System.DateTime.Now - StartTime).Ticks;
            }
            Running = false;
        }
    }





    /// <summary>
    /// The class organizes timers. Each works additive.
    /// </summary>
    public class VFProfileTimer
    {
        /// <summary>
        /// The list is static and shared by every caller through Instance.
        /// </summary>
        private static System.Collections.Generic.List<ProfileTimer> m_Timer;
        private static VFProfileTimer m_Me;

        /// <summary>
        /// This constructor returns an instance of an object.
        /// </summary>
        private VFProfileTimer()
        {
            m_Timer = new System.Collections.Generic.List<ProfileTimer>();
        }

        /// <summary>
        /// This property returns the single instance of the timer organizer.
        /// </summary>
        public static VFProfileTimer Instance
        {
            get
            {
                if (m_Me == null)
                {
                    m_Me = new VFProfileTimer();
                }
                return m_Me;
            }
        }

        /// <summary>
        /// This method requests the timer of a category with a passed name.
        /// </summary>
        /// <param name="name">The category name.</param>
        /// <returns>The requested timer of a category.</returns>
        public ProfileTimer GetTimer(string name)
        {
            // Names are compared exactly and the first match wins. An unknown name creates and
            // registers a new timer, so GetTimer never returns null.
            foreach (ProfileTimer timer in m_Timer)
            {
                if (timer.Name == name)
                {
                    return timer;
                }
            }

            ProfileTimer newTimer = new ProfileTimer();
            newTimer.Name = name;
            m_Timer.Add(newTimer);

            return newTimer;
        }

        /// <summary>
        /// This method delete a timer.
        /// </summary>
        /// <param name="name">The category name.</param>
        public void DeleteTimer(string name)
        {
            // Timers created through GetTimer have unique names, so at most one entry matches. An
            // unknown name changes nothing.
            for (int i = 0; i < m_Timer.Count; i++)
            {
                if (m_Timer[i].Name == name)
                {
                    m_Timer.RemoveAt(i);
                }
            }
        }
    }
}

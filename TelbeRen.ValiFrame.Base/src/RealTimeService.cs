/*
 * Implements ITimeService with real thread sleeps, optionally polling a caller-supplied abort
 * check while waiting.
 */
using System;
using System.Threading;

namespace TelbeRen.ValiFrame.Base
{
    public class RealTimeService : ITimeService
    {
        private Func<bool> m_AbortFunc;

        public static ITimeService Get()
        {
            // The default abort check never fires, so WaitAbortable always runs to its end.
            return new RealTimeService(() => false);
        }

        public static ITimeService GetAbortable(Func<bool> abortFunc)
        {
            return new RealTimeService(abortFunc);
        }

        private RealTimeService(Func<bool> abort)
        {
            m_AbortFunc = abort;
        }

        public void Wait(TimeSpan timeSpan)
        {
            Thread.Sleep(timeSpan);
        }

        static readonly TimeSpan AbortCheckInterval = TimeSpan.FromMilliseconds(100);

        /// <summary>
        /// Sleeps in 100 ms slices and checks the abort function after each one, returning false on
        /// abort and true once the total reaches timeSpan. The wait rounds up to whole slices: 250
        /// ms sleeps 300 ms, and even zero sleeps one slice.
        /// </summary>
        public bool WaitAbortable(TimeSpan timeSpan)
        {
            var passedTimeSpan = TimeSpan.FromMilliseconds(0);

            do
            {
                Wait(AbortCheckInterval);
                passedTimeSpan += AbortCheckInterval;

                if (m_AbortFunc())
                {
                    return false;
                }
            }
            while (passedTimeSpan < timeSpan);

            return true;

        }
    }
}

/*
 * Helpers for polling a condition with abortable waits and for sizing a bit error ratio test from
 * its target ratio.
 */
using System;

namespace TelbeRen.ValiFrame.Base
{
    public static class SerialBusUtilities
    {
        /// <summary>
        /// Waits 500 ms before each query, so the first query comes after one interval. A 2 s
        /// timeout allows up to 4 queries, and a zero timeout still allows one. Returns false on
        /// abort or timeout.
        /// </summary>
        public static bool RepeatQueryUntilTrue(ITimeService timeService, TimeSpan timeout, Func<bool> query)
        {
            var interval = TimeSpan.FromMilliseconds(500);
            var passedTimeSpan = TimeSpan.FromSeconds(0);

            do
            {
                if (!timeService.WaitAbortable(interval))
                    return false;
                passedTimeSpan += interval;

                var result = query();
                if (result)
                {
                    return true;
                }
            }
            while (passedTimeSpan < timeout);

            return false;
        }

        public static TimeSpan GetBerTestDurationFromTargetBer(double targetBer, double dataRate)
        {
            const double BER_FACTOR = 3.0;
            // Duration in seconds is 3 / (dataRate · targetBer); for example, 1e10 and 1e-12 give
            // 300 s.
            double testDuration = BER_FACTOR / dataRate / targetBer;
            const double MIN_TEST_DURATION_SECONDS = 0.3;
            if (testDuration < MIN_TEST_DURATION_SECONDS)
                testDuration = MIN_TEST_DURATION_SECONDS;
            // A zero target ratio or rate makes the duration infinite, which a TimeSpan cannot
            // hold, so the maximum is returned.
            if (double.IsInfinity(testDuration))
                return TimeSpan.MaxValue;
            return TimeSpan.FromMilliseconds(testDuration * 1000.0);
        }
    }
}

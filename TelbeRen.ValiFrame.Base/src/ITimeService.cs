/*
 * Contract for waiting a given TimeSpan, plainly or abortably with a bool result.
 */
using System;

namespace TelbeRen.ValiFrame.Base
{
    public interface ITimeService
    {
        void Wait(TimeSpan timeSpan);
        bool WaitAbortable(TimeSpan timeSpan);
    }
}

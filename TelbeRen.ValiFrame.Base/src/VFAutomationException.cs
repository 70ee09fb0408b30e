using System;

namespace TelbeRen.ValiFrame.Base
{
    ///<summary>
    ///The exception that is thrown when ValiFrame has detected an error.
    ///</summary>
    public class VFAutomationException : VFException
    {
        /// <summary>
        /// Gives a default message so that exceptions raised without arguments still say where they
        /// come from.
        /// </summary>
        public VFAutomationException() : base("ValiFrame automation exception")
        {
        }

        public VFAutomationException(string message) : base(message)
        {
        }

        public VFAutomationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    ///<summary>
    ///The exception that is thrown when a test was canceled.
    ///</summary>
    public class VFAutomationCancelException : VFAutomationException
    {
        public VFAutomationCancelException() : base("ValiFrame Automation Cancel Exception")
        {
        }

        public VFAutomationCancelException(string message) : base(message)
        {
        }

        public VFAutomationCancelException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}

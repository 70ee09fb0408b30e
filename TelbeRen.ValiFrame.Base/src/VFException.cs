/*
 * Application exception type whose constructors all call Init, so every instance carries the same
 * support HelpLink. The parameterless form supplies a fixed default message.
 */
using System;

namespace TelbeRen.ValiFrame.Base
{
    public class VFException : ApplicationException
    {
        public VFException()
            : base("ValiFrame Exception occurred!")
        {
            Init();
        }

        public VFException(string message)
            : base(message)
        {
            Init();
        }

        public VFException(string message, Exception innerException)
            : base(message,innerException)
        {
            Init();
        }

        private void Init()
        {
            HelpLink = "http://vendor.example/find/Support";
        }
    }
}

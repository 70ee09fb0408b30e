/*
 * Exception for out-of-range conditions. The parameterless constructor supplies the message "Out
 * of Range Exception".
 */
using System;

namespace TelbeRen.ValiFrame.Base
{
	public class VFOutOfRangeException : VFException
	{
		public VFOutOfRangeException() : base("Out of Range Exception")
		{
		}

		public VFOutOfRangeException (string message) : base (message)
		{

		}

		public VFOutOfRangeException (string message, 
			Exception innerException) :
			base (message, innerException)
		{

		}
	}
}

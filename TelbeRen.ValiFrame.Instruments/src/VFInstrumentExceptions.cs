/*
 * Builds an instrument exception hierarchy on VFInstrumentException, which derives from
 * VFException, so callers can catch every instrument error with one handler or pick out command,
 * range, connection and timeout cases. Parameterless constructors supply a fixed default message,
 * while the others pass the message and inner exception straight to the base.
 */
using System;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
	public class VFInstrumentException : VFException
	{
		public VFInstrumentException()
			: base("Instrument Exception")
		{
		}
		public VFInstrumentException(string message)
			: base(message)
		{
		}
		public VFInstrumentException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}

	public class VFInstrumentCommandNotSupportedException : VFInstrumentException
	{
		public VFInstrumentCommandNotSupportedException()
			: base("Instrument Command Not Supported")
		{
		}
		public VFInstrumentCommandNotSupportedException(string message)
			: base(message)
		{
		}
		public VFInstrumentCommandNotSupportedException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}

	/// <summary>
	/// Has only a parameterless constructor, so it cannot carry a custom message or an inner
	/// exception.
	/// </summary>
	public class VFInstrumentArgumentOutOfRangeException : VFInstrumentException
	{
		/// <summary>
		/// Passes no arguments, so the message is the parent's default "Instrument Exception".
		/// </summary>
		public VFInstrumentArgumentOutOfRangeException()
			: base()
		{
		}
	}

	public class VFInstrumentConnectionException : VFInstrumentException
	{
		public VFInstrumentConnectionException(string message)
			: base(message)
		{
		}
		public VFInstrumentConnectionException()
			: base("Could not connect to instrument!")
		{
		}
		public VFInstrumentConnectionException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}

	public class VFInstrumentTimeoutException : VFInstrumentException
	{
		public VFInstrumentTimeoutException(string message)
			: base(message)
		{
		}
		public VFInstrumentTimeoutException()
			: base("Instrument Timeout")
		{
		}
		public VFInstrumentTimeoutException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}

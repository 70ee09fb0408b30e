/*
 * Protection-tool options; None is the zero value and one member is marked Obsolete.
 */
using System;

namespace TelbeRen.ValiFrame.Base
{
	public enum ProtectionToolE
	{
		None,
		[Obsolete("Not in use anymore")]
		PcGuard,
		Wibu,
		KeysightLM
	}
}

/*
 * Returns fixed channel names for the two inputs defined by IDsoChannelConfig.
 */
namespace TelbeRen.ValiFrame.Base.Drawing
{
	public class DsoCh1Ch2Config : IDsoChannelConfig
	{
		public string FirstInput
		{
			get
			{
				return "1";
			}
		}

		public string SecondInput
		{
			get
			{
				return "2";
			}
		}
	}
}

/*
 * Returns fixed channel names, with an R suffix, for the two inputs.
 */
namespace TelbeRen.ValiFrame.Base.Drawing
{
	internal class DsoRealEdgeConfig : IDsoChannelConfig
	{
		public string FirstInput
		{
			get
			{
				return "1R";
			}
		}

		public string SecondInput
		{
			get
			{
				return "3R";
			}
		}
	}
}

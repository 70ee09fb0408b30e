/*
 * Pairs a status text with a numeric progress value in one object.
 */
namespace TelbeRen.ValiFrame.Instruments
{
	public class ProgressArg
	{
		public string Status;
		public double Progress;

		public ProgressArg(string status, double progress)
		{
			Progress = progress;
			Status = status;
		}
	}
}

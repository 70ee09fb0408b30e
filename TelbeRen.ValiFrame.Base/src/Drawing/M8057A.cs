/*
 * Instrument drawing for a remote head, loaded from a fixed vfi path.
 */
namespace TelbeRen.ValiFrame.Base.Drawing
{
	public class M8057A : VFDrawingInstrument, IDescribable
	{
		public string Description
		{
			get
			{
				return "M8057A Remote Head";
			}
		}

		public M8057A(string root)
			: base(@"Instruments\Photographic\M8057A.vfi", root)
		{
		}		
	}
}

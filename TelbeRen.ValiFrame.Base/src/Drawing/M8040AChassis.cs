/*
 * Draws the M8040A chassis from a .vfi file, passing the file path and root to the base class.
 */
namespace TelbeRen.ValiFrame.Base.Drawing {
	public class M8040AChassis : VFDrawingInstrument {

		public M8040AChassis(string root, string vfiFilePath = @"Instruments\Photographic\M8040A.vfi") :
			base(vfiFilePath, root) { }

	}
}

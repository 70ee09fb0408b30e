/*
 * Check states of a tree node check box, including partially checked.
 */
namespace TelbeRen.ValiFrame.Base
{
	public enum TreeNodeCheckBoxStateType
	{
		UnChecked,
		Checked,
		PartiallyChecked
	}
}

/*
 * Tree node check box kinds: always checked, never checked, two-state or three-state.
 */
namespace TelbeRen.ValiFrame.Base
{
	public enum TreeNodeCheckBoxType
	{
		AlwaysChecked,
		NeverChecked,
		BiState,
		TriState
	}
}

/*
 * Icon kinds for property owner, property name, property value and an eye.
 */
namespace TelbeRen.ValiFrame.Base
{
	public enum BaseIconType
	{
		PropertyOwner,
		PropertyName,
		PropertyValue,
		Eye
	}
}

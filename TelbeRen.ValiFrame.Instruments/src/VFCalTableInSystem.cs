/*
 * Abstract VFCalTable subclass that only passes the external table name to its base.
 */
namespace TelbeRen.ValiFrame.Instruments
{
	public abstract class VFCalTableInSystem : VFCalTable
	{
		public VFCalTableInSystem(string externalCalTableName) : base(externalCalTableName) { }
	}
}

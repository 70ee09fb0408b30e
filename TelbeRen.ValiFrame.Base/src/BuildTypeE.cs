/*
 * Build kinds: internal installer test, beta, release and RC.
 */
namespace TelbeRen.ValiFrame.Base
{
	public enum BuildTypeE
	{
		InternalInstallerTest,
		Beta,
		Release,
		RC
	}
}

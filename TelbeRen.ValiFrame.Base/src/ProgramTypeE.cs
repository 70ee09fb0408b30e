/*
 * Kinds of program in the suite, from test automation to diagnostic and development tools.
 */
namespace TelbeRen.ValiFrame.Base
{
	public enum ProgramTypeE
	{
		TestAutomation,
		StationConfigurator,
		LicenseInstaller,
		DebugTool,
		IPAuxiliary,
		I2CController,
		RemoteInstrumentServer,
		TestSequencer,
		DiagnosticAutomation,
		DevelopmentAutomation
	}
}

/*
 * Time-tracing destinations, with NoTracing as the zero default value.
 */
namespace TelbeRen.ValiFrame.Logging
{
    public enum TimeTracingModeE
    {
        NoTracing,
        ToLogFile,
        ToTimingFile
    }
}

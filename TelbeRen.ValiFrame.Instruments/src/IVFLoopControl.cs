/*
 * Declares stepping through parameter values: list names, read values, advance and reset.
 */
namespace TelbeRen.ValiFrame.Instruments
{
    public interface IVFLoopControl
    {
        string[] GetParameterList();

        string[] GetParameterValues();

        bool SetNextValue();

        void SetToDefault();
    }
}

/*
 * Pulse generator contract that extends IVFInstrument. Frequency, period, trigger and arm members
 * take no channel argument. Levels, outputs, delays, pattern data and polarity are set per int
 * channel. Nearly every setter has a getter of matching type, so settings can be read back and
 * restored. SetFunction, SetDataDual, SetLongDataFromFile and the arm setters have no getters.
 */
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public interface IVFPulseGenerator : IVFInstrument
    {
        void SetFrequency(double frequency);
        double GetFrequency();
        void SetPeriod(double period);
        double GetPeriod();
        /// <summary>
        /// Channel-indexed members take the channel as their first int argument. This contract does
        /// not fix the range of valid channel numbers.
        /// </summary>
        void SetAmplitude(int channel, double amplitude);
        double GetAmplitude(int channel);
        void SetHighLevel(int channel, double level);
        double GetHighLevel(int channel);
        void SetLowLevel(int channel, double level);
        double GetLowLevel(int channel);
        void SetOffsetLevel(int channel, double offset);
        double GetOffsetLevel(int channel);
        void SetOutputPos(int channel, bool value);
        bool GetOutputPos(int channel);
        void SetTimingDelay(int channel, double delay);
        double GetTimingDelay(int channel);
        void SetPatternLength(int channel, int length);
        int GetPatternLength(int channel);
        void SetSignalFormat(int channel, SignalFormatE format);
        SignalFormatE GetSignalFormat(int channel);
        /// <summary>
        /// SetFunctionMode and GetFunctionMode carry the same pair: a FunctionModeE and a valuePRBS
        /// int. The getter returns the mode and hands back the int through out.
        /// </summary>
        void SetFunctionMode(int channel, FunctionModeE mode, int valuePRBS);
        void SetFunction(FunctionE function, int repetitions, int pause);
        FunctionModeE GetFunctionMode(int channel, out int valuePRBS);
        void SetOutputNeg(int channel, bool value);
        bool GetOutputNeg(int channel);
        void SetTriggerMode(TriggerOutputModeE mode);
        TriggerOutputModeE GetTriggerMode();
        void SetTriggerOutput(bool value);
        bool GetTriggerOutput();
        void SetTriggerSource(TriggerSourceE source);
        TriggerSourceE GetTriggerSource();
        bool IsExternalClockApplied();
        /// <summary>
        /// In the same way, the two ints given to SetFunctionShape come back as out values from
        /// GetFunctionShape.
        /// </summary>
        void SetFunctionShape(FunctionShapeE shape, int numOfRepeatedData, int pauseMultiplier);
        FunctionShapeE GetFunctionShape(out int numOfRepeatedData, out int pauseMultiplier);
        void SetDataHex(int channel, string value);
        string GetDataHex(int channel);
        void SetTriggerDivider(int divider);
        int GetTriggerDivider();
        void SetDelayCtrlInput(int channel, bool value);
        bool GetDelayCtrlInput(int channel);
        void SetDataDual(int channel, string value);
        void SetLongDataFromFile(int channel, string fileName);
        void SetSignalPolarity(int channel, SignalPolarityE polarity);
        SignalPolarityE GetSignalPolarity(int channel);
        void SetPolarity(int channel, PolarityE pol);
        PolarityE GetPolarity(int channel);
        void SetArmLevel(double level);
        void SetArmSlope(ArmSlopeE slope);
        void SetArmSource(ArmSourceE source);
        void SetArmTermination(double voltage);
        void Arm();
        void ArmStop();
        void SetDisplay(bool display);
        bool GetDisplay();
    }
}

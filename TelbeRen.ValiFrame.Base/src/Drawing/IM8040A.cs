using System.Collections.Generic;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    /// <summary>
    /// Defines the interface for an M8040A device.
    /// </summary>
    public interface IM8040A
    {
        #region methods

        /// <summary>
        /// Gets all AWG outputs.
        /// </summary>
        SmaDifferentialPair[] Channels
        {
            // This array holds every AWG output pair. The single-channel view is AwgChannels, and
            // the coupled view is CoupledAwgChannels.
            get;
        }

        /// <summary>
        /// Call this to lay out the drawing elements before using any connection point, since
        /// connector positions depend on the layout.
        /// </summary>
        void PlaceElements();

        /// <summary>
        /// Gets the data output.
        /// </summary>
        SmaDifferentialPair DataOutput
        {
            // DataOutput is the single selected output. The members in the protocol-test region
            // below, such as DataOutputs and DataInputs, expose every channel instead. Use the
            // plural members when a setup wires more than one channel.
            get;
        }

        /// <summary>
        /// Gets the data clock output.
        /// </summary>
        VFConnectionPoint DataClkOutput
        {
            get;
        }

        /// <summary>
        /// Gets the data link output.
        /// </summary>
        VFConnectionPoint DataLinkOutput
        {
            get;
        }

        /// <summary>
        /// Gets the data input.
        /// </summary>
        SmaDifferentialPair DataInput
        {
            // DataInput is the single selected analyzer input, which pairs with DataOutput.
            get;
        }

        /// <summary>
        /// Gets the random interference channel.
        /// </summary>
        VFConnectionPoint AwgOutputRandomInterferenceChannel { get; }


        #endregion

        #region Protocol test view
        /// <summary>
        /// Gets all data outputs.
        /// </summary>
        IEnumerable<SmaDifferentialPair> DataOutputs
        {
            get;
        }

        /// <summary>
        /// Gets all data clock outputs.
        /// </summary>
        IEnumerable<VFConnectionPoint> DataClkOutputs
        {
            get;
        }

        /// <summary>
        /// Gets all data link outputs.
        /// </summary>
        IEnumerable<VFConnectionPoint> DataLinkOutputs
        {
            get;
        }

        /// <summary>
        /// Gets all data inputs.
        /// </summary>
        IEnumerable<SmaDifferentialPair> DataInputs
        {
            get;
        }

        /// <summary>
        /// Gets all unselected AWG outputs.
        /// </summary>
        IEnumerable<VFConnectionPoint> UnselectedAwgOutputs
        {
            // These are the AWG outputs that are not selected, typically so they can be drawn or
            // terminated separately from the active ones.
            get;
        }

        /// <summary>
        /// Gets the generator clock output.
        /// </summary>
        SmaDifferentialPair GeneratorClkOutput
        {
            get;
        }

        /// <summary>
        /// Gets the awg output.
        /// </summary>
        SmaDifferentialPair AwgOutput
        {
            get;
        }

        /// <summary>
        /// Gets all paired AWG outputs.
        /// </summary>
        IEnumerable<SmaDifferentialPair> CoupledAwgChannels
        {
            get;
        }

        /// <summary>
        /// Gets all single AWG outputs.
        /// </summary>
        IEnumerable<SmaDifferentialPair> AwgChannels
        {
            get;
        }

        /// <summary>
        /// Gets the first paired AWG output.
        /// </summary>
        SmaDifferentialPair FirstAwgCoupledOutput
        {
            // This is the first output of a coupled AWG pair. Compare GetCoupledAwgConnector,
            // which returns the names of both channels in the pair.
            get;
        }

        /// <summary>
        /// Gets the sys in a.
        /// </summary>
        VFConnectionPoint SysInA
        {
            get;
        }

        /// <summary>
        /// Gets the sys in b.
        /// </summary>
        VFConnectionPoint SysInB
        {
            get;
        }

        /// <summary>
        /// Gets the analyzer clock input.
        /// </summary>
        VFConnectionPoint AnalyzerClkInput
        {
            get;
        }

        /// <summary>
        /// Gets the analyzer link input.
        /// </summary>
        VFConnectionPoint AnalyzerLinkInput
        {
            get;
        }

        /// <summary>
        /// Gets the control a output.
        /// </summary>
        VFConnectionPoint CtrlAOutput
        {
            get;
        }

        /// <summary>
        /// Gets the control b output.
        /// </summary>
        VFConnectionPoint CtrlBOutput
        {
            get;
        }

        /// <summary>
        /// Gets the control in a.
        /// </summary>
        VFConnectionPoint CtrlInA
        {
            get;
        }

        /// <summary>
        /// Gets the control in b.
        /// </summary>
        VFConnectionPoint CtrlInB
        {
            get;
        }

        /// <summary>
        /// Gets the reference clock output.
        /// </summary>
        VFConnectionPoint RefClkOutput
        {
            get;
        }

        /// <summary>
        /// Gets the a reference clock input.
        /// </summary>
        VFConnectionPoint RefClkInput
        {
            get;
        }

        /// <summary>
        /// Gets the trigger outputs.
        /// </summary>
        SmaDifferentialPair TriggerOutputs
        {
            get;
        }

        #endregion

        #region methods

        /// <summary>
        /// Gets the name of the AWG connector.
        /// </summary>
        /// <param name="identifier">The connector identifier.</param>
        /// <param name="positiveName">Name of the positive.</param>
        /// <param name="negativeName">Name of the negative.</param>
        void GetAwgConnector(string identifier, out string positiveName, out string negativeName);

        /// <summary>
        /// Gets the name of the coupled AWG connector.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        /// <param name="firstChannelPositive">The first channel positive.</param>
        /// <param name="firstChannelNegative">The first channel negative.</param>
        /// <param name="secondChannelPositive">The second channel positive.</param>
        /// <param name="secondChannelNegative">The second channel negative.</param>
        void GetCoupledAwgConnector(string identifier, out string firstChannelPositive, out string firstChannelNegative,
                                    out string secondChannelPositive, out string secondChannelNegative);
        #endregion
    }
}

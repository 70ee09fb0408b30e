/*
 * Declares read-only access to an instrument's connectors as differential SMA pairs or single
 * connection points, split into selected and unselected data ports plus clock, trigger, control
 * and interference connectors. AWG channels are looked up by string identifier: a single channel
 * comes back as one pair, a coupled channel as a Tuple of two pairs.
 */
using System;
using System.Collections.Generic;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    public interface IM8000
    {
        #region properties

        SmaDifferentialPair FirstCoupledChannel
        {
            get;
        }

        SmaDifferentialPair FirstChannel
        {
            get;
        }


        VFConnectionPoint CommonModeInterferenceIn
        {
            get;
        }

        VFConnectionPoint CtrlAOutput
        {
            get;
        }

        /// <summary>
        /// Has the same shape as IDescribable.Description, but this interface does not inherit
        /// IDescribable.
        /// </summary>
        string Description
        {
            get;
        }

        VFConnectionPoint DifferentialModeInterferenceIn
        {
            get;
        }

        VFConnectionPoint ElectricalIdleIn
        {
            get;
        }

        VFConnectionPoint RefClkInput
        {
            get;
        }

        VFConnectionPoint RefClkOutput
        {
            get;
        }

        SmaDifferentialPair SelectedDataInput
        {
            get;
        }

        IEnumerable<SmaDifferentialPair> SelectedDataInputs
        {
            get;
        }

        SmaDifferentialPair SelectedDataOutput
        {
            get;
        }

        IEnumerable<SmaDifferentialPair> SelectedDataOutputs
        {
            get;
        }

        VFConnectionPoint SysInA
        {
            get;
        }

        VFConnectionPoint SysInB
        {
            get;
        }

        SmaDifferentialPair TriggerOutputs
        {
            get;
        }

        /// <summary>
        /// Items are single connection points, not SmaDifferentialPair values as in
        /// SelectedDataOutputs.
        /// </summary>
        IEnumerable<VFConnectionPoint> UnselectedDataOutputs
        {
            get;
        }
        #endregion

        #region methods

        void PlaceElements();

        /// <summary>
        /// Gets the AWG channel.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        SmaDifferentialPair GetAwgChannel(string identifier);

        /// <summary>
        /// Gets the coupled AWG channel.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        Tuple<SmaDifferentialPair, SmaDifferentialPair> GetCoupledAwgChannel(string identifier);

        /// <summary>
        /// This is a read-only property even though it sits in the methods region.
        /// </summary>
        string ConnectionInstructions { get; }

        #endregion
    }
}

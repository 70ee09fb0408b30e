/*
 * Serves remote N7016A requests by keeping the last routing and VBUS choice and resending both on
 * every change. Each change runs inside TryDriverOperations, which connects, applies the
 * operations, logs and rethrows any failure, and disconnects in every case, so no connection stays
 * open between calls. Ping takes the same path with no operations to check that the board can be
 * reached.
 */
using System;
using System.Linq;

namespace TelbeRen.ValiFrame.Instruments
{
    public class VFN7016AServer : MarshalByRefObject, IVFN7016A, IDisposable
    {
        private IVFN7016ADriver m_Driver = VFN7016ADriverFactory.Get();
        /// <summary>
        /// These start at the enum defaults, Lane1_DFP and Port1_Port2, so the first call also
        /// sends these for whichever setting it leaves unchanged.
        /// </summary>
        private RoutingE m_LastRouting;
        private VbusControlE m_LastVbusControl;

        public void Ping()
        {
            TelbeRen.ValiFrame.Logging.VFLogger.Instance.Info("Received ping from N7016A client");
            TryDriverOperations(() => { });
        }

        public void SetDownstreamFacingPort(int cc)
        {
            CheckCcNumber(cc);
            // CheckCcNumber has limited cc to 1 or 2, so any value other than 1 here means 2.
            m_LastRouting = cc == 1 ? RoutingE.Lane1_DFP : RoutingE.Lane2_DFP;
            UpdateConfig();
        }

        public void SetUpstreamFacingPort(int cc)
        {
            CheckCcNumber(cc);
            m_LastRouting = cc == 1 ? RoutingE.Lane1_UFP : RoutingE.Lane2_UFP;
            UpdateConfig();
        }

        public void SetVbusFromPowerSupply()
        {
            m_LastVbusControl = VbusControlE.Port1_PowerSupply;
            UpdateConfig();
        }

        public void SetVbusFromPort2()
        {
            m_LastVbusControl = VbusControlE.Port1_Port2;
            UpdateConfig();
        }

        public void FlipCC()
        {
            // Keeps the port direction and swaps the CC line. For example, Lane2_UFP becomes
            // SetUpstreamFacingPort(1), which stores the new routing and resends it.
            switch (m_LastRouting)
            {
                case RoutingE.Lane1_DFP:
                    SetDownstreamFacingPort(2);
                    break;

                case RoutingE.Lane2_DFP:
                    SetDownstreamFacingPort(1);
                    break;

                case RoutingE.Lane1_UFP:
                    SetUpstreamFacingPort(2);
                    break;

                case RoutingE.Lane2_UFP:
                    SetUpstreamFacingPort(1);
                    break;

                default:
                    throw new NotSupportedException();
            }
        }

        private void UpdateConfig() => 
            TryDriverOperations(() =>
            {
                m_Driver.SetVbusControl(m_LastVbusControl);
                m_Driver.SetRouting(m_LastRouting);
            });

        private void TryDriverOperations(DriverOperations operations)
        {
            try
            {
                m_Driver.Connect();
                operations();
            }
            catch (Exception ex)
            {
                Logging.VFLogger.Instance.Critical(ex);
                throw ex;
            }
            finally
            {
                // Runs after success or failure, including when Connect itself threw.
                m_Driver.Disconnect();
            }
        }

        private delegate void DriverOperations();

        public void Dispose()
        {
            // Nothing to dispose
        }

        private static void CheckCcNumber(int cc)
        {
            if (cc != 1 && cc != 2)
                throw new ArgumentException($"CC line index: {cc}");
        }
    }
}

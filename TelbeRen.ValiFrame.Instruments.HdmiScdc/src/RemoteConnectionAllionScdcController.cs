/*
 * Exposes AllionScdcController across a remoting boundary as a MarshalByRefObject proxy that
 * forwards every call to a locally created controller. The lease is set to 12 hours, renewed on
 * each call, so an idle proxy outlives short gaps between remote calls.
 */
using System;
using System.Runtime.Remoting.Lifetime;

namespace TelbeRen.ValiFrame.Instruments
{
    public class RemoteConnectionAllionScdcController : MarshalByRefObject, IAllionScdcController
    {        
        public static TimeSpan LeaseManagerPollTime
        {
            get
            {                
                return TimeSpan.FromMinutes(2);
            }
        }

        private AllionScdcController m_AllionScdcController;

        /// <summary>
        /// Only a lease still in its Initial state can be changed. iMinutes is 60 × 12 = 720, so
        /// both the first lifetime and each per-call renewal are 720 minutes.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            ILease lease = (ILease)base.InitializeLifetimeService();
            if (lease.CurrentState == LeaseState.Initial)
            {
                const int iHours = 12;
                const int iMinutes = 60 * iHours;
                lease.InitialLeaseTime = TimeSpan.FromMinutes(iMinutes);
                lease.RenewOnCallTime = TimeSpan.FromMinutes(iMinutes);
            }
            return lease;
        }
        public bool Connected
        {
            get
            {
                return m_AllionScdcController != null && m_AllionScdcController.Connected;
            }
        }
        /// <summary>
        /// Each call builds a fresh controller and replaces the reference to any earlier one. The
        /// inner Connect may return without opening a port, so Connected must be checked
        /// afterwards.
        /// </summary>
        public void Connect()
        {
            m_AllionScdcController = new AllionScdcController();
            m_AllionScdcController.Connect();
        }
        public void Disconnect()
        {
            if (m_AllionScdcController != null)
            {
                m_AllionScdcController.Disconnect();
            }
        }
        /// <summary>
        /// This throws only before the first Connect. After Disconnect the inner controller still
        /// exists, so the call returns an empty string instead.
        /// </summary>
        public string GetReceived()
        {
            if (m_AllionScdcController != null)
            {
                return m_AllionScdcController.GetReceived();
            }
            throw new NotSupportedException("Allion SCDC controller is not connected!");
        }
        public string SendCommand(string command)
        {
            if (m_AllionScdcController != null)
            {
                return m_AllionScdcController.SendCommand(command);
            }
            throw new NotSupportedException("Allion SCDC controller is not connected!");
        }
    }
}

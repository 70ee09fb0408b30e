/*
 * Lets a remote caller use TotalPhaseAardvark as a MarshalByRefObject proxy with a 12-hour lease
 * that is renewed on each call. Each Connect overload creates a new adapter wrapper, clears
 * Offline, and then either discovers the adapter or opens a given port. Connected and Disconnect
 * tolerate a missing wrapper. Every other member dereferences m_TotalPhaseAardvark directly, so it
 * needs a prior Connect.
 */
using System;
using System.Runtime.Remoting.Lifetime;
using TotalPhase;
using TelbeRen.ValiFrame.Logging;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public class RemoteConnectionTotalPhaseAardvark : MarshalByRefObject, ITotalPhaseAardvark
    {
        private TotalPhaseAardvark m_TotalPhaseAardvark;

        public static TimeSpan LeaseManagerPollTime
        {
            get
            {
                return TimeSpan.FromMinutes(2);
            }
        }

        /// <summary>
        /// Same lease rule as the SCDC proxy: while the lease is Initial, both the initial time and
        /// the renewal per call become 720 minutes.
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

        public string Company { get { return m_TotalPhaseAardvark.Company; } }
        
        public void Connect()
        {
            m_TotalPhaseAardvark = new TotalPhaseAardvark();
            m_TotalPhaseAardvark.Offline = false;
            m_TotalPhaseAardvark.Connect();
        }

        /// <summary>
        /// The stray second semicolon is an empty statement and has no effect.
        /// </summary>
        public void Connect(ushort port)
        {
            m_TotalPhaseAardvark = new TotalPhaseAardvark(); ;
            m_TotalPhaseAardvark.Offline = false;
            m_TotalPhaseAardvark.Connect(port);
        }

        /// <summary>
        /// The four settings go into the constructor, and the parameterless Connect then requires
        /// exactly one attached adapter.
        /// </summary>
        public void Connect(byte aardvarkApiTargetPower, byte aardvarkApiI2cPullup, int bitrate, ushort instrumentTimeout)
        {
            m_TotalPhaseAardvark = new TotalPhaseAardvark(aardvarkApiTargetPower, aardvarkApiI2cPullup, bitrate, instrumentTimeout);
            m_TotalPhaseAardvark.Offline = false;
            m_TotalPhaseAardvark.Connect();
        }

        /// <summary>
        /// Opens the given port directly, skipping discovery, so the wrapped adapter's SerialNumber
        /// is not populated on this path.
        /// </summary>
        public void Connect(ushort port, byte aardvarkApiTargetPower, byte aardvarkApiI2cPullup, int bitrate, ushort instrumentTimeout)
        {
            m_TotalPhaseAardvark = new TotalPhaseAardvark(aardvarkApiTargetPower, aardvarkApiI2cPullup, bitrate, instrumentTimeout);
            m_TotalPhaseAardvark.Offline = false;

            m_TotalPhaseAardvark.Connect(port);
        }
        /// <summary>
        /// This is the only getter here that checks for null, so it reports false before the first
        /// Connect instead of throwing.
        /// </summary>
        public bool Connected { get { return ((m_TotalPhaseAardvark != null) && m_TotalPhaseAardvark.Connected); } }
        public string Description { get { return m_TotalPhaseAardvark.Description; } set{ m_TotalPhaseAardvark.Description = value; } }

        public void Disconnect()
        {
            if (m_TotalPhaseAardvark != null)
            {
                m_TotalPhaseAardvark.Disconnect();
            }
        }

        public bool FreeBus()
        {
            return m_TotalPhaseAardvark.FreeBus();
        }

        /// <summary>
        /// Setting the value stores it in the wrapped object. It is applied to hardware immediately
        /// only while that object is connected.
        /// </summary>
        public int I2Cbitrate
        {
            set { m_TotalPhaseAardvark.I2Cbitrate = value; }
            get { return m_TotalPhaseAardvark.I2Cbitrate; }
        }
        public TotalPhaseAardvarkPullUpE I2CpullUp
        {
            set { m_TotalPhaseAardvark.I2CpullUp = value; }
            get { return m_TotalPhaseAardvark.I2CpullUp; }
        }

        /// <summary>
        /// Passing AA_I2C_NO_STOP here and in I2cWrite chains transactions with repeated starts, as
        /// described on the wrapped methods.
        /// </summary>
        public byte[] I2cRead(ushort address, int nBytes, AardvarkI2cFlags flags = AardvarkI2cFlags.AA_I2C_NO_FLAGS)
        {
            return m_TotalPhaseAardvark.I2cRead(address, nBytes, flags);
        }

        public void I2cWrite(ushort address, byte[] data, AardvarkI2cFlags flags = AardvarkI2cFlags.AA_I2C_NO_FLAGS)
        {
            m_TotalPhaseAardvark.I2cWrite(address, data, flags);
        }

        public string Model { get { return m_TotalPhaseAardvark.Model; } }
        public string Name { get { return m_TotalPhaseAardvark.Name; } }
        public bool Offline { get { return m_TotalPhaseAardvark.Offline; } set { m_TotalPhaseAardvark.Offline = value; } }
        public string SerialNumber { get { return m_TotalPhaseAardvark.SerialNumber; } }

        public void SetTargetPower(bool enable)
        {
            m_TotalPhaseAardvark.SetTargetPower(enable);
        }

        public TimeSpan TimeOut
        {
            set { m_TotalPhaseAardvark.TimeOut = value; }
            get { return m_TotalPhaseAardvark.TimeOut; }
        }
    }
}

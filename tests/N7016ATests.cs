/*
 * Exercises the VFN7016A switch in two ways: directly, through the instance the instrument manager
 * connects, and through a VFN7016AClient talking to the server registered in this process.
 * N7016AConnection is a class fixture, so the server start, the driver load and both connections
 * happen once for the class. Each test then checks the Driver class's static connect counter, its
 * last written settings and its open flag. The collection disables parallel runs because those
 * statics are shared. AssertBoardGot requires both the exact sequence of settings written and that
 * the board was closed again.
 */
using System;
using Keysight.Velmevio.Apps.UsbTypeCIaController.CP2110Driver;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Instruments.TypeC;
using Xunit;

namespace TelbeRen.ValiFrame.Tests
{
    /// <summary>
    /// The N7016A server runs in this process as the Remote Instruments Server runs it, on TCP port
    /// 10312; the client reaches it on loopback. The board behind it is the CP2110 stand-in
    /// (stubs/CP2110), whose one static state the tests read, so they run one at a time.
    /// </summary>
    [CollectionDefinition("N7016A switch", DisableParallelization = true)]
    public class N7016ACollection
    {
    }

    /// <summary>
    /// Loads the driver assembly, connects the created instance through a manager, then connects
    /// the client to the same loopback server.
    /// </summary>
    public class N7016AConnection
    {
        public readonly VFN7016A Switch;
        public readonly VFN7016AClient Client = new VFN7016AClient();

        public N7016AConnection()
        {
            VFRemoting.StartServer();
            VFRemoting.RegisterSingletonType<VFN7016AServer>();

            // As VFInstrumentManager loads a driver: the assembly's VFInstanceCreator makes the instance.
            Assert.True(new VFComponentLoader().Load(typeof(VFN7016A).Assembly.Location, out VFComponent creator));
            var instrument = (VFN7016A)creator.CreateInstance();
            // Both are set before ConnectInstruments so that the manager's connect goes to the
            // loopback server.
            instrument.DoNotConnect = false;
            instrument.Address = "127.0.0.1";
            var manager = new VFInstrumentManager();
            manager.InstrumentList.Add(instrument);
            manager.AddInstrumentInUse(typeof(VFN7016A), 0);
            Assert.True(manager.ConnectInstruments());
            Switch = manager.GetInstrumentInUse<VFN7016A>();

            // The client connects only after the server has started and the server type is
            // registered.
            Client.ConnectToServer("127.0.0.1");
        }
    }

    [Collection("N7016A switch")]
    public class N7016ATests : IClassFixture<N7016AConnection>
    {
        private readonly VFN7016A m_Switch;
        private readonly VFN7016AClient m_Client;

        public N7016ATests(N7016AConnection connection)
        {
            m_Switch = connection.Switch;
            m_Client = connection.Client;
            // Runs before every test and resets the board type, so a test that sets it true can't
            // affect the next.
            Driver.BoardIsLp2 = false;
        }

        /// <summary>
        /// Called with no arguments, it requires that nothing was written.
        /// </summary>
        private static void AssertBoardGot(params object[] settings)
        {
            Assert.Equal(settings, Driver.Written);
            Assert.False(Driver.IsOpen);
        }

        [Fact]
        public void PingOpensAndClosesTheBoard()
        {
            Assert.True(m_Switch.Connected);
            // Reading the counter first makes the check count only this test's connects, whatever
            // earlier tests did.
            int connects = Driver.Connects;

            m_Client.Ping();

            Assert.Equal(connects + 1, Driver.Connects);
            // A ping connects to the board but writes nothing, and closes it again.
            AssertBoardGot();
        }

        [Fact]
        public void OfflineInstanceConnectsWithoutReachingTheBoard()
        {
            Assert.True(new VFComponentLoader().Load(typeof(VFN7016A).Assembly.Location, out VFComponent creator));
            // The offline instance connects and takes settings without raising the driver's
            // connect count.
            var offline = (VFN7016A)creator.CreateOfflineInstance();
            int connects = Driver.Connects;

            offline.Connect("127.0.0.1", TimeSpan.FromSeconds(1), false, false);
            offline.SetConfiguration(DataRoleE.DFP, ConfigChannelE.CC1);

            Assert.True(offline.Connected);
            Assert.Equal(connects, Driver.Connects);
        }

        [Fact]
        public void DownstreamFacingPortIsRoutedToTheGivenCcLine()
        {
            // Each later call writes the VBUS setting followed by the routing, as the expected
            // pairs show.
            m_Switch.SetVbusFromSecondaryPort();

            m_Switch.SetConfiguration(DataRoleE.DFP, ConfigChannelE.CC1);
            AssertBoardGot(GpioConfiguration.SetPort12, GpioConfiguration.SetM1Dfp);

            m_Switch.SetConfiguration(DataRoleE.DFP, ConfigChannelE.CC2);
            AssertBoardGot(GpioConfiguration.SetPort12, GpioConfiguration.SetM2Dfp);
        }

        [Fact]
        public void UpstreamFacingPortIsRouted()
        {
            m_Switch.SetVbusFromSecondaryPort();

            m_Switch.SetConfiguration(DataRoleE.UFP, ConfigChannelE.CC1);

            AssertBoardGot(GpioConfiguration.SetPort12, GpioConfiguration.SetM1Ufp);
        }

        [Fact]
        public void VbusSourceIsSwitchedAndTheRoutingKept()
        {
            m_Switch.SetConfiguration(DataRoleE.UFP, ConfigChannelE.CC2);

            // Changing the VBUS source rewrites the routing stored by the earlier
            // SetConfiguration.
            m_Switch.SetVbusFromPowerSupply();
            AssertBoardGot(GpioConfiguration.SetPort1PowerSupply, GpioConfiguration.SetM2Ufp);

            m_Switch.SetVbusFromSecondaryPort();
            AssertBoardGot(GpioConfiguration.SetPort12, GpioConfiguration.SetM2Ufp);
        }

        [Fact]
        public void FlipCcKeepsTheDirection()
        {
            m_Switch.SetVbusFromPowerSupply();
            m_Switch.SetConfiguration(DataRoleE.UFP, ConfigChannelE.CC1);

            // Flipping through the client moves CC1 to M2 and keeps the UFP direction.
            m_Client.FlipCC();

            AssertBoardGot(GpioConfiguration.SetPort1PowerSupply, GpioConfiguration.SetM2Ufp);
        }

        [Fact]
        public void BreakRoutesTheOtherCcLineAndRestoreReturns()
        {
            m_Switch.SetVbusFromPowerSupply();
            m_Switch.SetConfiguration(DataRoleE.DFP, ConfigChannelE.CC1);

            // Break routes the other CC line, and Restore returns to the line set before it.
            m_Switch.BreakCurrentConnection();
            AssertBoardGot(GpioConfiguration.SetPort1PowerSupply, GpioConfiguration.SetM2Dfp);

            m_Switch.RestoreLastConnection();
            AssertBoardGot(GpioConfiguration.SetPort1PowerSupply, GpioConfiguration.SetM1Dfp);
        }

        [Fact]
        public void BoardVersionTwoGetsControlLineOperations()
        {
            // On this board type the written values are ControlLineOperation members instead of
            // GpioConfiguration ones.
            Driver.BoardIsLp2 = true;
            m_Switch.SetVbusFromSecondaryPort();

            m_Switch.SetConfiguration(DataRoleE.UFP, ConfigChannelE.CC2);

            AssertBoardGot(ControlLineOperation.Set2MvBus, ControlLineOperation.Set1D2);
        }

        [Fact]
        public void InvalidCcNumberIsRejectedBeforeTheBoardIsTouched()
        {
            m_Switch.SetConfiguration(DataRoleE.DFP, ConfigChannelE.CC1);
            int connects = Driver.Connects;

            // An unchanged connect count shows the CC number was rejected before the board was
            // opened.
            Assert.Throws<ArgumentException>(() => m_Client.SetDownstreamFacingPort(3));

            Assert.Equal(connects, Driver.Connects);
            m_Client.FlipCC();
            // Flipping from CC1 still writes SetM2Dfp as the second value, so the rejected call
            // left the stored routing unchanged.
            Assert.Equal(GpioConfiguration.SetM2Dfp, Driver.Written[1]);
        }
    }
}

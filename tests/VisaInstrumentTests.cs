using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using TelbeRen.ValiFrame.Instruments;
using Xunit;

namespace TelbeRen.ValiFrame.Tests
{
    // VFVisaInstrument (TelbeRen.ValiFrame.Instruments.Visa) over the VISA stand-in (stubs/Visa) against the SCPI instrument
    // stand-in (stubs/ScpiInstrument), started here as its own process on a free loopback port.
    public class VisaInstrumentTests : IDisposable
    {
        private Process m_Instrument;
        private readonly string m_BlockFile = Path.GetTempFileName();
        private readonly string m_Address;

        public VisaInstrumentTests()
        {
            File.WriteAllBytes(m_BlockFile, new byte[] { 0, 10, 200, 255 });
            m_Address = OutputProgram.StartScpiInstrument(out m_Instrument, "DSOX1204G", "2.10", m_BlockFile, "--set", ":CHANnel1:SCALe 0.5");
        }

        public void Dispose()
        {
            OutputProgram.Stop(m_Instrument);
            File.Delete(m_BlockFile);
        }

        private VFVisaInstrument Connect()
        {
            var instrument = new VFVisaInstrument("Scope");
            instrument.Connect(m_Address, TimeSpan.FromSeconds(5), true, false);
            return instrument;
        }

        [Fact]
        public void ConnectsIdentifiesSetsQueriesAndTransfersBlocks()
        {
            var instrument = Connect();
            Assert.True(instrument.Connected);
            Assert.True(instrument.Identify());
            Assert.Equal("STAND-IN", instrument.Company);
            Assert.Equal("DSOX1204G", instrument.Model);
            Assert.Equal("2.10", instrument.InstrumentRevision);

            var scale = new ScpiParameter<double>(instrument, ":CHANnel1:SCALe");
            Assert.Equal(0.5, scale.Get());
            scale.Set(0.025);
            Assert.Equal(0.025, scale.Get());

            var source = new ScpiParameter<ClockSourceE>(instrument, ":TRIGger:SOURce");
            var display = new ScpiParameter<bool>(instrument, ":DISPlay:ENABle");
            var count = new ScpiParameter<int>(instrument, ":ACQuire:COUNt");
            // Held back until the transaction ends, then sent as one message.
            instrument.BeginTransaction();
            source.Set(ClockSourceE.EXTernal);
            display.Set(true);
            count.Set(16);
            Assert.Throws<Exception>(() => instrument.QueryString(":ACQ:COUN?"));
            instrument.ExecuteTransaction();
            Assert.Equal(ClockSourceE.EXTernal, source.Get());
            Assert.True(display.Get());
            Assert.Equal(16, count.Get());

            // An IEEE block as a SCPI value, read back as bytes, and the block file the
            // instrument answers for waveform data.
            ScpiCommand.SendCommand(instrument, ":WMEMory1:DATA", new IeeeBlock("ABC"));
            Assert.Equal(Encoding.ASCII.GetBytes("ABC"), instrument.QueryUInt8Array("memory", ":WMEM1:DATA?"));
            Assert.Equal(new byte[] { 0, 10, 200, 255 }, instrument.QueryUInt8Array("waveform", ":WAVeform:DATA?"));

            instrument.Disconnect();
            Assert.False(instrument.Connected);
        }

        [Fact]
        public void UnknownQuery_IsReportedAsUnsupportedCommand()
        {
            var instrument = Connect();

            // The instrument gives no reply and queues -113 for a query it cannot answer.
            instrument.SendCommandWithoutErrorQuery(":MEASure:NOTHing?");
            var error = Assert.Throws<VFInstrumentCommandNotSupportedException>(() => instrument.CheckForError());
            Assert.Contains("-113", error.Message);

            // The queue was drained while reading the error.
            instrument.CheckForError();
            instrument.Disconnect();
        }
    }
}

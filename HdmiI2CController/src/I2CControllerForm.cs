/*
 * Builds a window whose buttons each run one call on the given HdmiScdcSystem and put its text
 * answer, or the exception message, into a read-only monospace box. The constructor adds input
 * controls and buttons in order to a top flow panel, and each job reads those inputs only when its
 * button is clicked. Byte arrays are shown as 16-byte hex rows, and result objects as their public
 * fields by reflection. Closing the form disconnects the system.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Instruments.Hdmi;

namespace HdmiI2CController
{
    /// <summary>
    /// The program's main window: connects the SCDC controller (here, or at the Remote Instruments
    /// Server whose address is given) and runs one job per button, showing what comes back.
    /// </summary>
    public class I2CControllerForm : Form
    {
        /// <summary>
        /// Every job calls this one system. The form does not create it, but it disconnects it when
        /// the form closes.
        /// </summary>
        readonly HdmiScdcSystem m_System;
        readonly FlowLayoutPanel m_Jobs = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
        readonly TextBox m_Output = new TextBox { Name = "Output", Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, WordWrap = false, ScrollBars = ScrollBars.Both, Font = new Font(FontFamily.GenericMonospace, 9) };
        readonly TextBox m_Address = new TextBox { Name = "Server address", Width = 120 };
        readonly CheckBox m_Scrambling = new CheckBox { Name = "Scrambling", Text = "Scrambling", AutoSize = true };
        readonly CheckBox m_ClockRatio40 = new CheckBox { Name = "Clock ratio 1/40", Text = "Clock ratio 1/40", AutoSize = true };
        /// <summary>
        /// The minimum stays at its default of 0 and there are no decimal places, so the byte cast
        /// in the FRL job always fits (0 to 15).
        /// </summary>
        readonly NumericUpDown m_FrlRate = new NumericUpDown { Name = "FRL rate", Maximum = 15, Width = 45 };
        readonly CheckBox m_FltUpdate = new CheckBox { Name = "FLT_update", Text = "FLT_update", AutoSize = true };
        readonly CheckBox m_FrlStart = new CheckBox { Name = "FRL_start", Text = "FRL_start", AutoSize = true };
        readonly CheckBox m_5V = new CheckBox { Name = "+5V", Text = "+5V", AutoSize = true, Checked = true };

        public I2CControllerForm(HdmiScdcSystem scdcSystem)
        {
            m_System = scdcSystem;
            Text = "HDMI I2C Controller: " + scdcSystem.Name;
            ClientSize = new Size(800, 560);

            Add(new Label { Text = "Server address (empty: this PC)", AutoSize = true }, m_Address);
            AddJob("Connect", () =>
            {
                // An empty or whitespace-only address connects locally. Any other address goes
                // trimmed to the remote overload.
                if (m_Address.Text.Trim() == "")
                    m_System.Connect();
                else
                    m_System.Connect(m_Address.Text.Trim());
                return "Connected: " + m_System.Connected;
            });
            AddJob("Read SCDC", () => HexRows(m_System.ReadScdc()));
            AddJob("Read EDID", () => HexRows(m_System.ReadEdid()));
            Add(m_Scrambling, m_ClockRatio40);
            AddJob("Set scrambling", () =>
            {
                m_System.SetScrambling(m_Scrambling.Checked, m_ClockRatio40.Checked);
                return "Set";
            });
            AddJob("Read scrambling", () =>
            {
                bool scrambling, clockRatio40;
                m_System.ReadScramblingAndClkRatioBits(out scrambling, out clockRatio40);
                return "Scrambling_Enable: " + scrambling + Environment.NewLine + "TMDS_Bit_Clock_Ratio 1/40: " + clockRatio40;
            });
            AddJob("Read status flags", () => Fields(m_System.ReadStatusFlags()));
            AddJob("Read character errors", () =>
            {
                var errors = m_System.ReadCharacterError();
                // Fields lists public fields only, so AllErrors is appended on its own line.
                return Fields(errors) + Environment.NewLine + "AllErrors: " + errors.AllErrors;
            });
            Add(new Label { Text = "FRL rate", AutoSize = true }, m_FrlRate);
            AddJob("Set FRL rate", () =>
            {
                m_System.SetFrlRate(true, (byte)m_FrlRate.Value);
                return "FRL rate code: " + m_System.FrlRateByteCode;
            });
            AddJob("Read LTP requests", () => Fields(m_System.ReadLinkTrainingPatternRequests()));
            Add(m_FltUpdate, m_FrlStart);
            AddJob("Set update flags", () =>
            {
                m_System.SetUpdateFlags(m_FltUpdate.Checked, m_FrlStart.Checked);
                return "Set";
            });
            AddJob("Read update flags", () => Fields(m_System.ReadUpdateFlags()));
            Add(m_5V);
            AddJob("Switch 5V", () =>
            {
                m_System.SetOutput(m_5V.Checked);
                return "+5V " + (m_5V.Checked ? "on" : "off");
            });
            AddJob("Cycle 5V", () =>
            {
                m_System.Cycle5V();
                return "+5V cycled";
            });

            // The Fill box is added before the Top panel so docking places the panel first and the
            // box takes the space that is left. In the other order the panel would overlap the
            // box.
            Controls.Add(m_Output);
            Controls.Add(m_Jobs);
            FormClosed += (sender, e) => m_System.Disconnect();
        }

        void Add(params Control[] controls)
        {
            m_Jobs.Controls.AddRange(controls);
        }

        /// <summary>A button that runs the job and shows its answer, or why it failed.</summary>
        void AddJob(string name, Func<string> job)
        {
            var button = new Button { Name = name, Text = name, AutoSize = true };
            button.Click += (sender, e) =>
            {
                // Every exception from the job is caught, so the cursor is reset after success and
                // failure alike.
                Cursor = Cursors.WaitCursor;
                try
                {
                    // Each run replaces the whole output rather than appending to it.
                    m_Output.Text = name + ":" + Environment.NewLine + job();
                }
                catch (Exception ex)
                {
                    m_Output.Text = name + " failed: " + ex.Message;
                }
                Cursor = Cursors.Default;
            };
            m_Jobs.Controls.Add(button);
        }

        static string HexRows(byte[] bytes)
        {
            // Gives ceiling(length / 16) rows, each headed by its offset as three hex digits. For
            // example, 20 bytes give (20+15)/16 = 2 rows, "000: …" with 16 bytes and "010: …" with
            // Min(16, 4) = 4. BitConverter's dashes become spaces, and an empty array gives "".
            return string.Join(Environment.NewLine, Enumerable.Range(0, (bytes.Length + 15) / 16)
                .Select(row => (row * 16).ToString("X3") + ": " + BitConverter.ToString(bytes, row * 16, Math.Min(16, bytes.Length - row * 16)).Replace('-', ' ')));
        }

        static string Fields(object value)
        {
            // GetFields returns public fields only, so properties are not shown. A null result
            // throws here, and AddJob shows that as the job's failure.
            return string.Join(Environment.NewLine, value.GetType().GetFields().Select(field => field.Name + ": " + field.GetValue(value)));
        }
    }
}

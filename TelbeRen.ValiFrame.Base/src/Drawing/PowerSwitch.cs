/*
 * Draws the power switch from a vfi file and picks one outlet by channel number. PowerOutput looks
 * up the point named "IN" followed by that number, and Tag builds a text label for the same
 * outlet.
 */
using System.Drawing;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    /// <summary>
    /// Represents the USBGPIB power supply. This power supply 
    /// can be turn the DUT power on or off.
    /// </summary>
    public class PowerSwitch : VFDrawingInstrument, IDescribable, ISinglePowerSource
    {
        int m_Channel;

        public PowerSwitch(int channel, string root) : base(@"Instruments\PowerSwitch.vfi", root)
        {
            m_Channel = channel;
        }

        public VFConnectionPoint PowerOutput => GetPointFromName($"IN{m_Channel}");

        public string Description => $"outlet #{m_Channel} of the Power Switch";

        public VFText Tag
        {
            get
            {
                Font firstFont = new Font("Arial", 24f);
                Font fontToUse = new Font(firstFont, FontStyle.Regular);

                VFText tag = new VFText("", fontToUse, "Outlet #" + m_Channel);
                // The label is centred on the outlet in X and placed 1.25 text heights above
                // FinalLocation.Y, so a label 20 high sits 25 above it.
                tag.SetLocation(
                    new PointF(PowerOutput.FinalLocation.X - 0.5f * tag.FinalSize.Width,
                               FinalLocation.Y - 1.25f * tag.FinalSize.Height)
                );

                return tag;
            }
        }
    }
}

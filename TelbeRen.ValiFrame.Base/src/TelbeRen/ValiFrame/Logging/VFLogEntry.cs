/*
 * An immutable log record whose time is taken when it is constructed. Severity, context, text and
 * details are set once and exposed read-only. ToString builds a text line from them.
 */
using System;
using System.Text;

namespace TelbeRen.ValiFrame.Logging
{
    public class VFLogEntry
    {
        private DateTime m_DateTime;
        private VFLogSeverityE m_Severity;
        private string m_Context;
        private string m_Text;
        private string m_Details;

        public DateTime DateTime
        {
            get
            {
                return m_DateTime;
            }
        }

        public VFLogSeverityE Severity
        {
            get
            {
                return m_Severity;
            }
        }

        public string Context
        {
            get
            {
                return m_Context;
            }
        }

        public string Text
        {
            get
            {
                return m_Text;
            }
        }

        public string Details
        {
            get
            {
                return m_Details;
            }
        }

        public VFLogEntry(VFLogSeverityE severity, string context, string text, string details = "")
        {
            // Local time of creation, not the time the event being logged happened.
            m_DateTime = DateTime.Now;
            m_Severity = severity;
            m_Context = context;
            m_Text = text;
            m_Details = details;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // The en-US "G" pattern is short date plus long time, so the text is the same under
            // any user culture.
            string dateTimeString = m_DateTime.ToString("G", new System.Globalization.CultureInfo("en-US", false));
            sb.Append(string.Format("{0}> {1}: {2}", dateTimeString, m_Severity, m_Text));
            if (!string.IsNullOrWhiteSpace(m_Details))
            {
                // Details go on their own following line, only when they hold something other than
                // whitespace.
                sb.Append(Environment.NewLine + m_Details);
            }
            return sb.ToString();
        }
    }
}

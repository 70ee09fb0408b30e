/*
 * A ListView row that is built from an array of column texts and also carries a log context
 * string, which starts empty and is stored and returned as given.
 */
using System.Windows.Forms;


namespace TelbeRen.ValiFrame.Logging
{
    public class VFListViewItem : ListViewItem
    {
        private string m_LogContext = "";

        public VFListViewItem(string[] items)
            : base(items)
        {
        }

        public string LogContext
        {
            set
            {
                m_LogContext = value;
            }
            get
            {
                return m_LogContext;
            }
        }
    }
}

/*
 * Callback that receives one Windows Forms ListViewItem and returns nothing.
 */
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.Logging
{
    public delegate void ListViewItemDelegate(ListViewItem item);
}

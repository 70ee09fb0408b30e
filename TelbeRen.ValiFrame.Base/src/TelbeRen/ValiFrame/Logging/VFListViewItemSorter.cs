/*
 * Sorts log rows in a ListView by the clicked column. Each new sorter toggles or resets the sort
 * direction and marks the column header. Compare then orders rows by that column's cell text:
 * severity and date cells are parsed, while message and details cells are compared as strings. The
 * order, column and column kind are static, so every instance shares the state of the last sorter
 * created.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Logging
{
    public class VFListViewItemSorter : IComparer
    {
        // Specifies the sort order: ascending (1), or descending (-1).
        private static int m_SortOrder = 1;
        // Specifies the column number that is used to sort.
        private static int m_ColumnNumber = -1;
        /// <summary>
        /// Column index cast to VFLogColumnE, so column indices must line up with that enum's
        /// values.
        /// </summary>
        private static VFLogColumnE m_Column;

        /// <summary>
        /// Clicking the same column again flips the direction, and a different column starts
        /// ascending. For example, column 2 gives 1, then column 2 again gives -1, then column 0
        /// gives 1.
        /// </summary>
        public VFListViewItemSorter(int colNumber, ListView listView)
        {
            if (colNumber == m_ColumnNumber)
            {
                if (m_SortOrder == -1)
                {
                    m_SortOrder = 1;
                }
                else
                {
                    m_SortOrder = -1;
                }
            }
            else
            {
                m_SortOrder = 1;
            }

            // Removes the markers added by an earlier sort from every header, so that only one
            // header shows a marker at a time.
            foreach (ColumnHeader colHeader in listView.Columns)
            {
                colHeader.Text = colHeader.Text.Replace('ˆ', ' ').Replace('ˇ', ' ').Trim();
            }

            if (m_SortOrder == 1)
            {
                listView.Columns[colNumber].Text += " ˆ";
            }
            else
            {
                listView.Columns[colNumber].Text += " ˇ";
            }

            // Stored only after the comparison above, so the next sorter can tell whether the same
            // column was clicked again.
            m_ColumnNumber = colNumber;
            m_Column = (VFLogColumnE)m_ColumnNumber;
        }

        public int Compare(object x, object y)
        {
            ListViewItem itemx = x as ListViewItem;
            ListViewItem itemy = y as ListViewItem;

            // Objects that are not ListViewItems compare as equal.
            if (itemx != null && itemy != null)
            {
                string compx = itemx.SubItems[m_ColumnNumber].Text;
                string compy = itemy.SubItems[m_ColumnNumber].Text;

                switch (m_Column)
                {
                    case VFLogColumnE.Severity:
                        // Compares the enum's numeric values, so ascending follows declaration
                        // order, not alphabetical order of the names.
                        int sevx = (int)VFUtilities.ParseEnum<VFLogSeverityE>(compx);
                        int sevy = (int)VFUtilities.ParseEnum<VFLogSeverityE>(compy);

                        if (sevx < sevy)
                        {
                            return -1 * m_SortOrder;
                        }
                        else if (sevx > sevy)
                        {
                            return 1 * m_SortOrder;
                        }
                        else
                        {
                            return 0;
                        }

                    case VFLogColumnE.Message:
                        // Culture-sensitive string comparison, with the sign flipped for
                        // descending order.
                        return String.Compare(compx, compy) * m_SortOrder;

                    case VFLogColumnE.Date:
                        // Throws if a cell's text is not a date the current culture can parse.
                        DateTime dtx = DateTime.Parse(compx);
                        DateTime dty = DateTime.Parse(compy);

                        if (dtx < dty)
                        {
                            return -1 * m_SortOrder;
                        }
                        else if (dtx > dty)
                        {
                            return 1 * m_SortOrder;
                        }
                        else
                        {
                            return 0;
                        }

                    case VFLogColumnE.Details:
                        return String.Compare(compx, compy) * m_SortOrder;
                }
            }

            // Columns that are not handled above leave their rows unordered relative to each
            // other.
            return 0;
        }
    }
}

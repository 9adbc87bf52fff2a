using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SchLibGenerationTool.Controls.Grids
{
    internal class OutlookGridRowComparer : System.Collections.IComparer
    {
        private ListSortDirection direction;
        private int columnIndex;

        public OutlookGridRowComparer(int columnIndex, ListSortDirection direction)
        {
            this.columnIndex = columnIndex;
            this.direction = direction;
        }

        public int Compare(object x, object y)
        {
            OutlookGridRow r1 = (OutlookGridRow)x;
            OutlookGridRow r2 = (OutlookGridRow)y;
            int result = String.Compare(r1.Cells[this.columnIndex].Value.ToString(), r2.Cells[this.columnIndex].Value.ToString());
            return (this.direction == ListSortDirection.Ascending) ? result : -result;
        }
    }
}

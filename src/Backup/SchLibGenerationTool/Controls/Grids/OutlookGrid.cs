/*
 * Supplies the pieces for a grid with grouped rows: a comparer that orders OutlookGridRows by a
 * cell's text, a group description with a default class, and a row type. A group row paints as a
 * header band with an expand or collapse icon and a "Value (count)" caption, and rows of a
 * collapsed group report themselves not visible.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SchLibGenerationTool.Source_Code.Controls.Grids;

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
            // Cell values compare as text, with null as an empty string, so "10" sorts before "9";
            // Descending just negates the result.
            int result = String.Compare(Convert.ToString(r1.Cells[this.columnIndex].Value), Convert.ToString(r2.Cells[this.columnIndex].Value));
            return (this.direction == ListSortDirection.Ascending) ? result : -result;
        }
    }

    /// <summary>
    /// A group of rows with the same value in the group column.
    /// </summary>
    public interface IOutlookGridGroup : ICloneable, IComparable
    {
        DataGridViewColumn Column { get; set; }

        bool Collapsed { get; set; }

        string Value { get; set; }

        int ItemCount { get; set; }

        int Height { get; set; }
    }

    /// <summary>
    /// Plain holder for group data; a new group is 24 pixels high.
    /// </summary>
    public class OutlookgGridDefaultGroup : IOutlookGridGroup
    {
        public OutlookgGridDefaultGroup()
        {
            this.Height = 24;
        }

        public DataGridViewColumn Column { get; set; }

        public bool Collapsed { get; set; }

        public string Value { get; set; }

        public int ItemCount { get; set; }

        public int Height { get; set; }

        public object Clone()
        {
            // A shallow copy, so the clone shares the same Column object.
            return this.MemberwiseClone();
        }

        public int CompareTo(object obj)
        {
            // Ordinal order on Value: "B" sorts before "a", and a null Value before any text; an
            // object that is not a group is compared by its string form.
            return String.Compare(this.Value, string.Format("{0}", obj is IOutlookGridGroup group ? group.Value : obj), StringComparison.Ordinal);
        }
    }

    /// <summary>
    /// A row of the grid: a pin row, or the header row of a group painted across the grid.
    /// </summary>
    public class OutlookGridRow : DataGridViewRow
    {
        private const int IconLeft = 4;
        private const int IconSize = 10;

        public bool IsGroupRow { get; set; }

        public IOutlookGridGroup Group { get; set; }

        public Guid DataSourceRowId { get; set; }

        /// <summary>
        /// The rows of a collapsed group do not show.
        /// </summary>
        public override bool Visible
        {
            // A group's header row stays visible while collapsed, and a row without a group is
            // never hidden this way.
            get { return base.Visible && (this.IsGroupRow || this.Group == null || !this.Group.Collapsed); }
            set { base.Visible = value; }
        }

        public bool IsIconHit(DataGridViewCellMouseEventArgs e)
        {
            // Only a group row's cell in the column displayed first can hold the icon.
            if (!this.IsGroupRow || e.ColumnIndex < 0 || this.DataGridView.Columns[e.ColumnIndex].DisplayIndex != 0)
            {
                return false;
            }

            // e.X is measured from the cell's left edge, so 4 to 14 covers the icon, e.g. X 9 is a
            // hit and X 20 is not.
            return e.X >= IconLeft && e.X <= IconLeft + IconSize;
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle rowBounds, int rowIndex,
            DataGridViewElementStates rowState, bool isFirstDisplayedRow, bool isLastVisibleRow)
        {
            if (!this.IsGroupRow)
            {
                base.Paint(graphics, clipBounds, rowBounds, rowIndex, rowState, isFirstDisplayedRow, isLastVisibleRow);
                return;
            }

            var grid = this.DataGridView;
            // The band starts after the row headers and moves with horizontal scrolling, e.g.
            // 41-pixel row headers and no scroll start it 41 pixels in.
            var left = rowBounds.Left + (grid.RowHeadersVisible ? grid.RowHeadersWidth : 0) - grid.HorizontalScrollingOffset;
            var bounds = new Rectangle(left, rowBounds.Top, rowBounds.Right - left, rowBounds.Height);
            using (var background = new SolidBrush(grid.BackgroundColor))
            using (var line = new Pen(SystemColors.ControlDark))
            using (var text = new SolidBrush(grid.DefaultCellStyle.ForeColor))
            {
                graphics.FillRectangle(background, rowBounds);
                graphics.DrawLine(line, bounds.Left, bounds.Bottom - 1, bounds.Right, bounds.Bottom - 1);

                // The 10-pixel icon is centred vertically, e.g. in a 24-high row it starts 7
                // pixels down.
                var icon = new Rectangle(bounds.Left + IconLeft, bounds.Top + (bounds.Height - IconSize) / 2, IconSize, IconSize);
                var stack = grid as StackDataGridView;
                // The grid's images are used when it is a StackDataGridView that has them;
                // otherwise a box with a minus sign is drawn, with a plus sign when collapsed. A
                // group row needs a non-null Group.
                var image = stack == null ? null : this.Group.Collapsed ? stack.ExpandIcon : stack.CollapseIcon;
                if (image != null)
                {
                    graphics.DrawImage(image, icon);
                }
                else
                {
                    graphics.FillRectangle(Brushes.White, icon);
                    graphics.DrawRectangle(line, icon);
                    graphics.DrawLine(Pens.Black, icon.Left + 2, icon.Top + IconSize / 2, icon.Right - 2, icon.Top + IconSize / 2);
                    if (this.Group.Collapsed)
                    {
                        graphics.DrawLine(Pens.Black, icon.Left + IconSize / 2, icon.Top + 2, icon.Left + IconSize / 2, icon.Bottom - 2);
                    }
                }

                // E.g. "Power (12)", drawn 6 pixels right of the icon and centred on the grid
                // font's height.
                var caption = string.Format("{0} ({1})", this.Group.Value, this.Group.ItemCount);
                graphics.DrawString(caption, grid.Font, text, icon.Right + 6, bounds.Top + (bounds.Height - grid.Font.Height) / 2);
            }
        }
    }
}

/*
 * Column header cell that shows the column's current sort order as an up or down triangle and
 * toggles it on click. The order is read from and applied through the owning grid, so the header
 * must sit in a StackDataGridView and the column must use programmatic sorting with a
 * DataPropertyName.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;
using SchLibGenerationTool.Common;


namespace SchLibGenerationTool.Source_Code.Controls.Grids
{
    public class DataGridViewSortHeaderCell : DataGridViewColumnHeaderCell
    {
        private List<ComboBoxItem> items;
        private const int ButtonWidth = 26;
        private const string Up = "△";
        private const string Down = "▽";

        public List<ComboBoxItem> Items
        {
            get
            {
                // Built on first read from the three SortOrder values and kept for later reads.
                return items ?? (items = System.Enum.GetValues(typeof (SortOrder)).Cast<SortOrder>()
                                                                              .ToList()
                                                                              .GetLocalizedComboBoxItemByEnumNames<SortOrder>());
            }
            set => items = value;
        }

        protected override void Paint( Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
                                       DataGridViewElementStates dataGridViewElementState, object value, object formattedValue,
                                       string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle,
                                       DataGridViewPaintParts paintParts)
        {
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, dataGridViewElementState, value, formattedValue, errorText, cellStyle, 
                       advancedBorderStyle, paintParts);
            var column = DataGridView.Columns[ColumnIndex];
            var sortOrder = CurrentDataGridView.GetSortOrder(column.DataPropertyName);
            // An unsorted column shows no marker.
            if (sortOrder == SortOrder.None)
                return;
            // The marker sits 26 pixels in from the right edge, e.g. a header ending at x 200 and
            // 24 high draws it from x 174, top+4, 26 by 20.
            Rectangle paintRect = new Rectangle(cellBounds.Right - ButtonWidth,
                                                cellBounds.Top + 4, ButtonWidth, cellBounds.Height - 4);
            var text = sortOrder == SortOrder.Ascending ? Up : Down;
            graphics.DrawString(text, cellStyle.Font, new SolidBrush(cellStyle.ForeColor),
                                (RectangleF)paintRect);
        }

        protected override void OnMouseClick( DataGridViewCellMouseEventArgs e )
        {
            base.OnMouseClick( e );
            ToggleSort();
        }

        /// <summary>
        /// Ascending becomes Descending, and any other order, None included, becomes Ascending, so
        /// the first click sorts ascending.
        /// </summary>
        internal void ToggleSort()
        {
            var column = DataGridView.Columns[ColumnIndex];
            if ( column.SortMode == DataGridViewColumnSortMode.Programmatic &&
                 !string.IsNullOrEmpty( column.DataPropertyName ) )
            {
                var sortOrder = CurrentDataGridView.GetSortOrder( column.DataPropertyName );
                CurrentDataGridView.Sort( column, sortOrder == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending );
            }
        }

        /// <summary>
        /// A hard cast, so a header in any other grid throws InvalidCastException when painted or
        /// clicked.
        /// </summary>
        private StackDataGridView CurrentDataGridView => (StackDataGridView) DataGridView;
    }
}

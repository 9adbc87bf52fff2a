/*
 * Defines a grid column whose cell template is a DataGridViewComboCell. Items set on the column go
 * to the template and to the cell of every row already in the grid, then the column is repainted.
 * Clone rebuilds the column settings field by field and clones the template, so a copied column
 * keeps its own item list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SchLibGenerationTool.Common;


namespace SchLibGenerationTool.Source_Code.Controls.Grids
{
    public class DataGridViewComboColumn : DataGridViewColumn
    {
        private static readonly Type ColumnType = typeof(DataGridViewComboColumn);
        /// <summary>
        /// The template cell is what new rows copy for this column.
        /// </summary>
        public DataGridViewComboColumn() : base(new DataGridViewComboCell())
        {
        }

        public override DataGridViewCell CellTemplate
        {
            get => base.CellTemplate;
            set
            {
                // Only combo cells, or null, may become the template.
                if (value != null && !(value is DataGridViewComboCell))
                {
                    throw new InvalidCastException("Must be a CalendarCell");
                }
                base.CellTemplate = value;
            }
        }

        private DataGridViewComboCell ComboCellTemplate => (DataGridViewComboCell) CellTemplate;

        public override object Clone()
        {
            Type type = GetType();
            // A subclass must have a public parameterless constructor for
            // Activator.CreateInstance.
            var newColumn = (type != ColumnType)
                ? (DataGridViewComboColumn) Activator.CreateInstance(type)
                : new DataGridViewComboColumn();

            if ( newColumn != null )
            {
                CloneInternal( newColumn );
            }
            return newColumn;
        }

        private void CloneInternal(DataGridViewColumn dataGridViewColumn)
        {
            dataGridViewColumn.Name = Name;
            dataGridViewColumn.DisplayIndex = -1;
            dataGridViewColumn.HeaderText = HeaderText;
            dataGridViewColumn.DataPropertyName = DataPropertyName;
            // The new column's constructor already set a template, so this normally replaces it
            // with a clone of this column's template, carrying its Items over as
            // DataGridViewComboCell.Clone copies them.
            dataGridViewColumn.CellTemplate = dataGridViewColumn.CellTemplate == null ? null : (DataGridViewCell)CellTemplate.Clone();
            if (HeaderCell != null)
            {
                dataGridViewColumn.HeaderCell = (DataGridViewColumnHeaderCell)HeaderCell.Clone();
            }
            dataGridViewColumn.AutoSizeMode = AutoSizeMode;
            dataGridViewColumn.SortMode = SortMode;
            dataGridViewColumn.FillWeight = FillWeight;
            dataGridViewColumn.Width = Width;
            dataGridViewColumn.Visible = Visible;
            dataGridViewColumn.ReadOnly = ReadOnly;
            if (HasDefaultCellStyle)
            {
                // The clone gets its own copy of the default style only when this column set one.
                dataGridViewColumn.DefaultCellStyle = new DataGridViewCellStyle(DefaultCellStyle);
            }
        }

        public List<ComboBoxItem> Items
        {
            get
            {
                if (ComboCellTemplate == null)
                {
                    throw new InvalidOperationException("DataGridViewColumn_CellTemplateRequired");
                }
                return ComboCellTemplate.Items;
            }
            set
            {
                if (ComboCellTemplate == null)
                {
                    throw new InvalidOperationException("DataGridViewColumn_CellTemplateRequired");
                }
                // The template, and below every existing cell, gets the same list reference, so
                // later changes to that list show in all of them.
                ComboCellTemplate.Items = value;
                if (DataGridView == null)
                    return;
                DataGridViewRowCollection rows = DataGridView.Rows;
                int count = rows.Count;
                for (int index = 0; index < count; ++index)
                {
                    // SharedRow reads rows without unsharing them; a shared row's cell stands for
                    // many rows, and they all get the same list anyway.
                    if (rows.SharedRow(index).Cells[Index] is DataGridViewComboCell cell)
                    {
                        cell.Items = value;
                    }
                }
                // Repaints the column so the cells show names from the new list.
                DataGridView.InvalidateColumn(Index);
            }
        }
    }
}

/*
 * Snapshot of one grid row: each cell's value is copied in cell order, the bound object is kept,
 * and the row gets an id. SetValue changes the snapshot and, where a matching property exists, the
 * bound object.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;

namespace SchLibGenerationTool.Controls.Grids
{
    public class DataSourceRow
              : CollectionBase
    {
        private readonly object boundItem;

        public DataSourceRow(DataGridViewRow row)
        {
            if (row == null) throw new ArgumentNullException("row");

			var dataSourceItem = row.DataBoundItem as DataSourceItem;
			// A DataSourceItem keeps its own Id, so the row can be found again after re-sorting;
			// other bound objects get a new random Guid.
			DataSourceRowId = dataSourceItem != null ? dataSourceItem.Id : Guid.NewGuid();

            this.boundItem = row.DataBoundItem;

            foreach (DataGridViewCell cell in row.Cells)
            {
                // Entry i holds cell i's value, which is what the indexer and SetValue use.
                InnerList.Add(cell.Value);
            }
        }

        public Guid DataSourceRowId { get; set; }

        public object this[int index]
        {
            get { return this.List[index]; }
        }

        public object BoundItem
        {
            get { return this.boundItem; }
        }

        /// <summary>
        /// The snapshot entry always changes; the bound object changes only when it has a public
        /// property with that exact name, and the value must fit that property's type.
        /// </summary>
        public void SetValue(int index, string dataPropertyName, object value)
        {
            if (dataPropertyName == null) throw new ArgumentNullException("dataPropertyName");

            this.InnerList[index] = value;

            if (this.boundItem == null) return;

            PropertyInfo info = this.boundItem.GetType().GetProperty(dataPropertyName);

            if (info == null)
                return;

            info.SetValue(this.boundItem, value, null);
        }
    }
}

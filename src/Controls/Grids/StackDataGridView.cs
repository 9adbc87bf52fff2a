/*
 * Turns a DataGridView into an unbound grid that can group rows. An assigned data source is bound
 * once so that its rows can be copied into DataSourceRow snapshots; the binding is then dropped,
 * and FillGrid rebuilds every row from those snapshots. FillGrid sorts the snapshots through
 * DefaultSortingProvider using the sort list, puts an OutlookGridRow header before each run of
 * equal values in the grouping column, and restores the previous selection by DataSourceRowId.
 * Edits flow back into the snapshots through SyncValue, and editing the grouping column refills
 * the grid unless a BeginChangingGroup/EndChangingGroup bracket defers it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SchLibGenerationTool.Controls.Grids;

namespace SchLibGenerationTool.Source_Code.Controls.Grids
{
    public class StackDataGridView : DataGridView
    {
        #region properties

        /// <summary>
        /// When this is null, FillGrid keeps the snapshots in their current order and does not sort
        /// them.
        /// </summary>
        public ISortingProvider DefaultSortingProvider { get; set; }

        /// <summary>
        /// Mono is detected by whether the Mono.Runtime type can be loaded;
        /// OnColumnHeaderMouseClick uses the result.
        /// </summary>
        private static readonly bool IsMono = Type.GetType("Mono.Runtime") != null;

        /// <summary>
        /// Prototype group: its Column is the grouping column (null means no grouping), and
        /// FillGrid clones it for each new group, so its Collapsed value is the state that new
        /// groups start with.
        /// </summary>
        private readonly IOutlookGridGroup groupTemplate = new OutlookgGridDefaultGroup();
        /// <summary>
        /// Snapshot of the bound rows in display order; null means no data source has produced
        /// rows, and the grid then falls back to base behaviour.
        /// </summary>
        private List<DataSourceRow> dataSourceRows;
        /// <summary>
        /// Counter used with Interlocked so that a FillGrid call nested inside another returns at
        /// once.
        /// </summary>
        private int fillGridReentry;
        /// <summary>
        /// Set while ProcessDialogKey moves the current cell, so the intermediate selection changes
        /// are neither raised nor highlighted.
        /// </summary>
        private bool freezeSelectionChanged;
        private Image iconCollapse;
        private Image iconExpand;
        /// <summary>
        /// Columns edited while a group change is open, collected by OnCellValueChanged.
        /// </summary>
        private readonly List<int> changingColumnsIndex = new List<int>();
        /// <summary>
        /// Columns and rows of the last highlighted selection, kept so the next update can restore
        /// their default colour first.
        /// </summary>
        private HashSet<DataGridViewColumn> selectedColumns;
        private HashSet<DataGridViewRow> selectedRows;
        /// <summary>
        /// Active sort keys by DataPropertyName, handed to DefaultSortingProvider on every refill.
        /// </summary>
        private readonly List<SortInfo> multiSortOrders = new List<SortInfo>();
        private IContainer components;

        #endregion

        public StackDataGridView()
        {
            this.InitializeComponent();
            // Double buffering limits flicker, because a selection change can restyle whole rows
            // and columns.
            this.DoubleBuffered = true;
        }

        #region sorting

        protected override void OnColumnAdded(DataGridViewColumnEventArgs e)
        {
            // HeaderText is held by the header cell, so it is read before the cell is replaced and
            // written back onto the new sort-aware cell.
            var headerText = e.Column.HeaderText;
            var cell = new DataGridViewSortHeaderCell();
            e.Column.HeaderCell = cell;
            e.Column.HeaderText = headerText;
            base.OnColumnAdded(e);
        }

        protected override void OnColumnHeaderMouseClick(DataGridViewCellMouseEventArgs e)
        {
            base.OnColumnHeaderMouseClick(e);
            // Mono raises the header click on the grid but does not pass it to the header cell, which sorts on .NET.
            if (IsMono && this.Columns[e.ColumnIndex].HeaderCell is DataGridViewSortHeaderCell cell)
            {
                cell.ToggleSort();
            }
        }

        protected override void OnCellContentDoubleClick(DataGridViewCellEventArgs e)
        {
            // For check box columns, the second click of a double-click is treated as another
            // content click, so a fast double-click toggles the box twice.
            if (this.Columns[e.ColumnIndex] is DataGridViewCheckBoxColumn)
            {
                this.OnCellContentClick(e);
                return;
            }
            base.OnCellContentDoubleClick(e);
        }

        protected override void OnSelectionChanged(EventArgs e)
        {
            // While frozen, the base event is not raised either, so subscribers see only the final
            // selection.
            if (freezeSelectionChanged) return;
            base.OnSelectionChanged(e);
            UpdateGridSelectionHighlight();
        }

        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            base.OnCellPainting(e);
            if (CurrentCell == null) return;
            // Only the current cell gets the extra outline; the whole cell is painted first so the
            // dotted orange rectangle lies on top. Width and height shrink by 2 because
            // DrawRectangle draws one pixel past the given size, which keeps the outline inside
            // CellBounds.
            if (e.ColumnIndex == CurrentCell.ColumnIndex && e.RowIndex == CurrentCell.RowIndex)
            {
                e.Paint(e.CellBounds, DataGridViewPaintParts.All);
                using (var p = new Pen(Color.Orange, 1.0f) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dot })
                {
                    var r = e.CellBounds;
                    r.Width -= 2;
                    r.Height -= 2;
                    e.Graphics.DrawRectangle(p, r);
                }
            }
        }


        /// <summary>
        /// змінюємо вигляд селекту: робимо якусь схожість з ексельовою, але без відпрацювання rubberDand
        /// </summary>
        private void UpdateGridSelectionHighlight()
        {
            // The first two loops undo the previous tint by resetting, to the default back colour,
            // every unselected cell that lay in a selected row or column. The sets are then
            // rebuilt from SelectedCells and the tint is applied the same way. For example, with
            // only the cell at row 2, column 3 selected, all of row 2 and column 3 except that
            // cell get lightSelectColor. Selected cells keep their style so the grid's own
            // selection colour shows.
            SuspendLayout();
            try
            {
                var defaultBackColor = this.DefaultCellStyle.BackColor;
                var lightSelectColor = ColorTranslator.FromHtml("#E8E8E8");
                // On the first call nothing has been highlighted yet, so nothing needs resetting.
                if (selectedRows != null)
                {
                    foreach (DataGridViewRow r in this.Rows)
                    {
                        foreach (var c in selectedColumns)
                        {
                            var cell = r.Cells[c.Index];
                            if (!cell.Selected) cell.Style.BackColor = defaultBackColor;
                        }
                    }
                    foreach (DataGridViewColumn c in this.Columns)
                    {
                        foreach (var r in selectedRows)
                        {
                            var cell = r.Cells[c.Index];
                            if (!cell.Selected) cell.Style.BackColor = defaultBackColor;
                        }
                    }
                }

                selectedRows = new HashSet<DataGridViewRow>();
                selectedColumns = new HashSet<DataGridViewColumn>();
                foreach (var c in this.SelectedCells.Cast<DataGridViewCell>())
                {
                    selectedRows.Add(c.OwningRow);
                    selectedColumns.Add(c.OwningColumn);
                }

                foreach (DataGridViewRow r in this.Rows)
                {
                    foreach (var c in selectedColumns)
                    {
                        var cell = r.Cells[c.Index];
                        if (!cell.Selected) cell.Style.BackColor = lightSelectColor;
                    }
                }
                foreach (DataGridViewColumn c in this.Columns)
                {
                    foreach (var r in selectedRows)
                    {
                        var cell = r.Cells[c.Index];
                        if (!cell.Selected) cell.Style.BackColor = lightSelectColor;
                    }
                }
            }
            finally
            {
                ResumeLayout();
            }
        }

        /// <summary>
        /// Holds indices rather than a cell reference, because committing an edit can refill the
        /// grid and replace every cell object.
        /// </summary>
        class CellCoordinates { public int ColumnIndex { get; set; } public int RowIndex { get; set; } }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Enter while editing commits and moves down one row in the same column, like a
            // spreadsheet. The position is saved before CommitEdit because committing an edit in
            // the grouping column runs FillGrid, which replaces every row.
            if (keyData == Keys.Return && EditingControl != null)
            {
                freezeSelectionChanged = true;
                var p = GetCellCoordinates(CurrentCell);
                CommitEdit(DataGridViewDataErrorContexts.Commit);
                // With several cells selected, or on the last row, the current cell goes back to
                // the saved coordinates instead of moving.
                if (SelectedCells.Count <= 1)
                {
                    var cell = CurrentCell;
                    var ri = cell.RowIndex + 1;
                    if (Rows.Count > ri)
                    {
                        var nextCell = Rows[ri].Cells[cell.ColumnIndex];
                        cell.Selected = false;
                        nextCell.Selected = true;
                        CurrentCell = nextCell;
                    }
                    else CurrentCell = Rows[p.RowIndex].Cells[p.ColumnIndex];
                }
                else CurrentCell = Rows[p.RowIndex].Cells[p.ColumnIndex];
                freezeSelectionChanged = false;
                UpdateGridSelectionHighlight();
                // Returning false here means base.ProcessDialogKey never sees this Enter.
                return false;
            }
            return base.ProcessDialogKey(keyData);
        }

        private CellCoordinates GetCellCoordinates(DataGridViewCell cell) { return new CellCoordinates { ColumnIndex = cell.ColumnIndex, RowIndex = cell.RowIndex }; }

        #endregion

        #region icons

        [Category("Appearance")]
        public Image CollapseIcon
        {
            get
            {
                return this.iconCollapse;
            }
            set
            {
                this.iconCollapse = value;
            }
        }

        [Category("Appearance")]
        public Image ExpandIcon
        {
            get
            {
                return this.iconExpand;
            }
            set
            {
                this.iconExpand = value;
            }
        }

        #endregion

        #region DataSource

        /// <summary>
        /// Hides the base property: the getter returns the bound items in the order currently shown
        /// (a new list on each call), not the object that was assigned.
        /// </summary>
        public new object DataSource
        {
            get
            {
                if (dataSourceRows == null) return base.DataSource;
                return dataSourceRows.Select(m => m.BoundItem).ToList();
            }

            set
            {
                // Binding briefly lets the base grid build rows that CreateSourceList can copy.
                // Unbinding then frees the grid for FillGrid to add unbound OutlookGridRows.
                base.DataSource = value;
                dataSourceRows = CreateSourceList();
                base.DataSource = null;
                FillGrid();
            }
        }

        private List<DataSourceRow> CreateSourceList()
        {
            // When binding produced no rows the snapshot stays null, and FillGrid then leaves the
            // grid as it is.
            if (this.Rows.Count == 0) return null;
            return Rows.Cast<DataGridViewRow>().Select(m => new DataSourceRow(m)).ToList();
        }

        #endregion

        public void CollapseAll()
        {
            SetGroupCollapse(true);
        }

        public void ExpandAll()
        {
            SetGroupCollapse(false);
        }

        public void SetGroups(DataGridViewColumn column)
        {
            // A column from another grid is ignored; null turns grouping off.
            if (column != null && !this.Columns.Contains(column)) return;
            groupTemplate.Column = column;

            FillGrid();
        }

        public void ClearGroups()
        {
            SetGroups(null);
        }

        #region overrides

        protected override void OnCellBeginEdit(DataGridViewCellCancelEventArgs e)
        {
            // The hard cast relies on every row having been added by FillGrid as an
            // OutlookGridRow. Group header rows are never editable.
            var row = (OutlookGridRow)this.Rows[e.RowIndex];
            if (row.IsGroupRow)
            {
                e.Cancel = true;
                return;
            }
            base.OnCellBeginEdit(e);
        }

        protected override void OnCellDoubleClick(DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
            {
                var row = (OutlookGridRow)this.Rows[e.RowIndex];
                if (row.IsGroupRow)
                {
                    // Double-clicking a group header toggles its collapse. Hiding and re-showing
                    // the row makes the grid lay out its rows again, and the header is then
                    // scrolled to the top.
                    row.Group.Collapsed = !row.Group.Collapsed;
                    row.Visible = false;
                    row.Visible = true;
                    this.FirstDisplayedScrollingRowIndex = e.RowIndex;
                    return;
                }
            }

            // Other double-clicks are passed on as a plain click, so the base CellDoubleClick
            // handling is skipped.
            this.OnCellClick(e);
        }

        protected override void OnCellMouseDown(DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex < 0)
            {
                base.OnCellMouseDown(e);
                return;
            }
            var row = this.Rows[e.RowIndex] as OutlookGridRow;
            // A row of any other type gets no base handling at all.
            if (row == null)
                return;
            // A click on the expand/collapse icon of a group header toggles it the same way a
            // double-click does.
            if (row.IsGroupRow && row.IsIconHit(e))
            {
                row.Group.Collapsed = !row.Group.Collapsed;
                row.Visible = false;
                row.Visible = true;
                this.FirstDisplayedScrollingRowIndex = e.RowIndex;
                return;
            }
            if (e.Button != MouseButtons.Left)
            {
                base.OnCellMouseDown(e);
                return;
            }

            // A left click on the current cell while the selection spans more than one row skips
            // the base handling, which keeps the multi-row selection. An editable check box flips
            // directly; Convert.ToBoolean turns a null value into false, so an empty box becomes
            // checked.
            if (e.ColumnIndex >= 0 && this.SelectedCells.OfType<DataGridViewCell>().GroupBy(x => x.OwningRow).Count() > 1 && this.Rows[e.RowIndex].Cells[e.ColumnIndex] == this.CurrentCell)
            {
                if (!this.CurrentCell.ReadOnly && this.CurrentCell is DataGridViewCheckBoxCell)
                {
                    this.CurrentCell.Value = !Convert.ToBoolean(this.CurrentCell.Value);
                }
                return;
            }
            base.OnCellMouseDown(e);
        }

        #endregion

        #region group

        private void SetGroupCollapse(bool collapsed)
        {
            if (this.Rows.Count == 0) return;
            // The template is updated as well, so groups created by later refills start in the
            // same state.
            groupTemplate.Collapsed = collapsed;
            foreach (OutlookGridRow row in this.Rows)
                if (row.IsGroupRow) row.Group.Collapsed = collapsed;
            //update UI
            this.Rows[0].Visible = !this.Rows[0].Visible;
            this.Rows[0].Visible = !this.Rows[0].Visible;
        }

        #endregion

        #region GridFill

        private void FillGrid()
        {
            // The counter is incremented before the checks, so each early return still reaches the
            // decrement in finally.
            var reenty = Interlocked.Increment(ref fillGridReentry) > 1;
            try
            {
                if (reenty || dataSourceRows == null) return;
                // An empty snapshot leaves the current rows in place.
                if (dataSourceRows.Count <= 0) return;
                // Selection is captured by DataSourceRowId before Rows.Clear, so it can be
                // restored onto the newly built rows.
                var selectedcells = this.GetSelectedCells();

                this.Rows.Clear();
                var templateRow = new OutlookGridRow();
                var columnPropertyName = string.Empty;
                if (this.groupTemplate.Column != null)
                    columnPropertyName = this.groupTemplate.Column.DataPropertyName;


                if (this.DefaultSortingProvider != null)
                {
                    // The provider receives the sort keys and the grouping property; it sorts the
                    // snapshot list itself, so the order persists between refills.
                    DefaultSortingProvider.SetSortConfig(multiSortOrders, columnPropertyName);
                    dataSourceRows.Sort(DefaultSortingProvider.Comparison);
                }
                IOutlookGridGroup currentGroup = null;

                var countInGroup = 0;


                // Groups form only from adjacent equal values, so grouping depends on the sorted
                // order. For group values A, A, B the rows become header A, item, item, header B,
                // item, with ItemCount 2 and 1.
                foreach (var item in this.dataSourceRows)
                {
                    var row = (OutlookGridRow)templateRow.Clone();

                    if (groupTemplate.Column != null)
                    {
                        var value = item[groupTemplate.Column.Index];
                        if (currentGroup != null && currentGroup.CompareTo(value) == 0)
                        {
                            row.Group = currentGroup;
                            countInGroup++;
                        }
                        else
                        {
                            if (currentGroup != null) currentGroup.ItemCount = countInGroup;
                            currentGroup = (IOutlookGridGroup)groupTemplate.Clone();
                            // The header shows the value as text; string.Format turns null into an
                            // empty string.
                            currentGroup.Value = string.Format("{0}", value);
                            row.Group = currentGroup;
                            row.IsGroupRow = true;
                            row.Height = currentGroup.Height;
                            row.CreateCells(this, currentGroup.Value);
                            this.Rows.Add(row);

                            // The header row has just been added, so the data item needs a fresh
                            // row in the same group.
                            row = (OutlookGridRow)templateRow.Clone();
                            row.Group = currentGroup;
                            countInGroup = 1;
                        }
                    }
                    this.FillAndAddRow(row, item);

                    row.Selected = false;
                    // ItemCount is refreshed after every item, so the last group gets its count
                    // without a closing step.
                    if (currentGroup != null) currentGroup.ItemCount = countInGroup;
                }
                SetSelectedCells(selectedcells);
                this.PerformLayout();
            }
            finally
            {
                Interlocked.Decrement(ref fillGridReentry);
            }
        }

        private void FillAndAddRow(OutlookGridRow row, DataSourceRow dataSourceRow)
        {
            row.DataSourceRowId = dataSourceRow.DataSourceRowId;
            int index = 0;
            foreach (var value in dataSourceRow)
            {
                // Values map to columns by position; each cell is cloned from that column's
                // CellTemplate. More values than columns would make Columns[index] throw.
                var cell = (DataGridViewCell)Columns[index].CellTemplate.Clone();
                cell.Value = value;
                row.Cells.Add(cell);
                index++;
            }
            this.Rows.Add(row);
        }

        #endregion

        #region CellValueChanged

        private bool skipCellValueChanged;

        protected override void OnCellValueChanged(DataGridViewCellEventArgs e)
        {
            // The snapshot is updated before anything else, so a refill started below already sees
            // the new value.
            this.SyncValue(e);
            base.OnCellValueChanged(e);
            if (e.RowIndex < 0) return;
            // Inside a BeginChangingGroup bracket, edits only record their column and the refill
            // waits for EndChangingGroup; otherwise only an edit to the grouping column refills,
            // so the row moves to its new group.
            if (this.IsChangingGroup())
            {
                if (!this.changingColumnsIndex.Contains(e.ColumnIndex))
                    this.changingColumnsIndex.Add(e.ColumnIndex);
            }
            else
            {
                if (groupTemplate.Column == null || this.groupTemplate.Column.Index != e.ColumnIndex) return;
                this.FillGrid();
            }
        }

        private void SyncValue(DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0) return;
            var row = this.Rows[e.RowIndex] as OutlookGridRow;
            if (row == null || dataSourceRows == null) return;
            // The grid row is matched to its snapshot through DataSourceRowId; a row with no match
            // is ignored.
            var sourceRow = GetDataSourceRow(row);
            if (sourceRow == null) return;
            sourceRow.SetValue(e.ColumnIndex, this.Columns[e.ColumnIndex].DataPropertyName, row.Cells[e.ColumnIndex].Value);
        }

        /// <summary>
        /// Starts a batch of edits in which grouping-column changes do not refill per cell. It must
        /// be paired with EndChangingGroup, which always refills once.
        /// </summary>
        public void BeginChangingGroup()
        {
            this.changingColumnsIndex.Clear();
            this.skipCellValueChanged = true;
        }

        public bool IsChangingGroup()
        {
            return skipCellValueChanged;
        }

        public void EndChangingGroup()
        {
            this.skipCellValueChanged = false;
            this.FillGrid();
        }

        #endregion 

        #region Sort
        public override void Sort(DataGridViewColumn dataGridViewColumn, ListSortDirection direction)
        {
            if (dataGridViewColumn == null) throw new ArgumentNullException("dataGridViewColumn");
            // Values outside the enum's two directions are rejected before they are mapped to
            // SortOrder.
            if (direction != ListSortDirection.Ascending && direction != ListSortDirection.Descending)
                throw new InvalidEnumArgumentException("direction", (int)direction, typeof(ListSortDirection));
            this.Sort(dataGridViewColumn, direction == ListSortDirection.Descending ? SortOrder.Descending : SortOrder.Ascending);
        }


        public void Sort(DataGridViewColumn dataGridViewColumn, SortOrder sortOrder)
        {
            var propertyName = dataGridViewColumn.DataPropertyName;
            // Sorting a column not already in the list replaces every key, so the list holds one
            // entry. For example, sorted by Name ascending, Sort(Price, Descending) leaves only
            // Price descending. None removes an existing key, and repeating the current order
            // returns without a refill.
            var sort = this.multiSortOrders.FirstOrDefault(m => m.PropertyName == propertyName);
            if (sort == null)
            {
                if (sortOrder == SortOrder.None)
                    return;
                sort = new SortInfo(propertyName) { Order = sortOrder };
                this.multiSortOrders.Clear();
                this.multiSortOrders.Add(sort);
            }
            else
            {
                if (sortOrder == SortOrder.None)
                {
                    this.multiSortOrders.Remove(sort);
                }
                else
                {
                    if (sort.Order == sortOrder) return;
                    sort.Order = sortOrder;
                }

            }

            this.FillGrid();
        }

        public override void Sort(IComparer comparer)
        {
            // The key list is cleared first, so GetSortOrder reports None for every property once
            // a custom comparer is applied, even when there is no data.
            this.multiSortOrders.Clear();
            if (dataSourceRows == null) return;
            // The comparer is wrapped so it can compare DataSourceRow snapshots; the sort reorders
            // the snapshot list in place.
            dataSourceRows.Sort(new DataSourceRowComparer(comparer));
            this.FillGrid();
        }

        public SortOrder GetSortOrder(string propertyName)
        {
            var sort = multiSortOrders.FirstOrDefault(m => m.PropertyName == propertyName);
            // Returns None for any property that is not an active sort key.
            return sort == null ? SortOrder.None : sort.Order;
        }

        #endregion

        public DataSourceRow GetDataSourceRow(OutlookGridRow row)
        {
            if (row == null || dataSourceRows == null) return null;
            // A linear search by id; returns null when no snapshot matches.
            return dataSourceRows.FirstOrDefault(m => m.DataSourceRowId == row.DataSourceRowId);
        }

        public void SetSelectedCells(Dictionary<Guid, List<int>> cells)
        {
            // An empty dictionary changes nothing, so after a refill with no prior selection no
            // cells are selected.
            if (cells.Count > 0)
            {
                this.CurrentCell = null;
                var rows = new List<OutlookGridRow>();
                OutlookGridRow r;
                Guid id;
                foreach (var row in this.Rows)
                {
                    r = row as OutlookGridRow;
                    if (r != null)
                    {
                        id = r.DataSourceRowId;
                        if (cells.ContainsKey(id))
                        {
                            rows.Add(r);
                            // The search stops once every requested id has a row, assuming each id
                            // appears on only one row.
                            if (cells.Count == rows.Count)
                                break;
                        }
                    }
                }

                int scrolIndex = -1;
                // Rows are visited in display order, so the top selected cell becomes CurrentCell
                // and the scroll target. Column indices are the ones recorded before the refill.
                foreach (var row in rows.OrderBy(m => m.Index))
                {
                    foreach (var cell in cells[row.DataSourceRowId])
                    {
                        var cr = row.Cells[cell];
                        if (scrolIndex < 0)
                        {
                            this.CurrentCell = cr;
                            scrolIndex = row.Index;
                        }
                        cr.Selected = true;
                    }
                }
                SetScrolIndex(scrolIndex, rows.Count);
            }
        }

        /// <summary>
        /// Keys by DataSourceRowId rather than row index, so the selection survives a refill that
        /// reorders or regroups rows. Rows that are not OutlookGridRows are skipped.
        /// </summary>
        public Dictionary<Guid, List<int>> GetSelectedCells()
        {
            var result = new Dictionary<Guid, List<int>>();
            OutlookGridRow row;
            Guid id;
            foreach (var cell in this.SelectedCells.OfType<DataGridViewCell>())
            {
                row = cell.OwningRow as OutlookGridRow;
                if (row != null)
                {
                    id = row.DataSourceRowId;
                    if (!result.ContainsKey(id))
                    {
                        result.Add(id, new List<int>());
                    }
                    result[id].Add(cell.ColumnIndex);
                }
            }

            return result;
        }

        /// <summary>
        /// Scrolls only when needed. With rows 10 to 29 on screen (dispCount 20, hiScroll 29): a
        /// target of 5 or 35 scrolls to that row, and 10 does nothing. A target of 29 scrolls only
        /// when more than one row is selected. For 27, it scrolls when at least 3 rows are
        /// selected, because 29 - 27 = 2 is less than rowsCount. DisplayedRowCount(true) counts
        /// partially shown rows too.
        /// </summary>
        private void SetScrolIndex(int firstRowIndex, int rowsCount)
        {
            if (rowsCount > 0)
            {
                var loScroll = this.FirstDisplayedScrollingRowIndex;
                if (firstRowIndex < loScroll)
                {
                    this.FirstDisplayedScrollingRowIndex = firstRowIndex;
                    return;
                }
                if (firstRowIndex == loScroll) return;
                var dispCount = this.DisplayedRowCount(true);
                int hiScroll = loScroll + dispCount - 1;
                if (firstRowIndex == hiScroll)
                {
                    if (rowsCount > 1)
                        this.FirstDisplayedScrollingRowIndex = firstRowIndex;
                    return;
                }
                if (firstRowIndex > hiScroll)
                    this.FirstDisplayedScrollingRowIndex = firstRowIndex;
                else
                {
                    if (hiScroll - firstRowIndex < rowsCount)
                        this.FirstDisplayedScrollingRowIndex = firstRowIndex;
                }
            }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            // Reapplies the tint when the grid takes focus.
            UpdateGridSelectionHighlight();
        }

        /// <summary>
        /// Дополнительно к освобождению объекта
        /// </summary>
        /// <param name="disposing">истина - если ресурсы объекта освобождаются напрямую при вызове Dispose</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the container created in InitializeComponent before the base control
            // releases its own resources.
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}

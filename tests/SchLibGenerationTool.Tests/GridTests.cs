/*
 * Drives a StackDataGridView on a shown form through sorting, grouping, collapsing and a check box
 * mouse-down, then checks the group and row comparers and the combo column's Clone on their own.
 * Grid builds one fixture of five bound pins that every grid test starts from. Rows turns the
 * visible rows into a string, which the asserts compare: a group header becomes "[value count]"
 * and every other row becomes its Designator cell.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SchLibGenerationTool.Controls.Grids;
using SchLibGenerationTool.Model;
using SchLibGenerationTool.Source_Code.Controls.Grids;
using SchLibGenerationTool.Source_Code.Model;
using Xunit;

namespace SchLibGenerationTool.Tests
{
    public class GridTests
    {
        private static StackDataGridView Grid(Form form)
        {
            // AllowUserToAddRows is off, so no empty new-row appears in the Rows output.
            // PinSortingProvider decides how Sort orders designators.
            var grid = new StackDataGridView { AutoGenerateColumns = false, AllowUserToAddRows = false, DefaultSortingProvider = new PinSortingProvider() };
            foreach (var name in new[] { "Position", "GroupName", "Designator" })
            {
                // Programmatic sort mode means rows are reordered only through grid.Sort calls,
                // never by header clicks.
                grid.Columns.Add(new DataGridViewTextBoxColumn { Name = name, DataPropertyName = name, SortMode = DataGridViewColumnSortMode.Programmatic });
            }

            // The form is shown before the data source is set, so the grid has a binding context
            // and builds its rows from the list.
            form.Controls.Add(grid);
            form.Show();
            // Positions 1 to 5 get groups Y,X,Y,X,X and designators B,10,2,A,3, so the unsorted
            // order is "B,10,2,A,3".
            var groups = new[] { "Y", "X", "Y", "X", "X" };
            var designators = new[] { "B", "10", "2", "A", "3" };
            grid.DataSource = Enumerable.Range(0, 5).Select(i => new Pin { Position = i + 1, GroupName = groups[i], Designator = designators[i] }).ToList();
            return grid;
        }

        private static string Rows(StackDataGridView grid)
        {
            // Cells[2] is Designator, because the columns were added as Position, GroupName,
            // Designator.
            return string.Join(",", grid.Rows.Cast<OutlookGridRow>().Where(m => m.Visible)
                .Select(m => m.IsGroupRow ? "[" + m.Group.Value + " " + m.Group.ItemCount + "]" : m.Cells[2].Value));
        }

        [Fact]
        public void SortingPutsNumbersFirstAndTurnsDescendingWithinGroups()
        {
            using (var form = new Form())
            {
                var grid = Grid(form);
                Assert.Equal("B,10,2,A,3", Rows(grid));

                grid.Sort(grid.Columns["Designator"], SortOrder.Ascending);
                // Numbers come before letters, and 10 sorts after 3, so designators are compared
                // as numbers and not as text.
                Assert.Equal("2,3,10,A,B", Rows(grid));

                grid.Sort(grid.Columns["Designator"], SortOrder.Descending);
                Assert.Equal("B,A,10,3,2", Rows(grid));
                Assert.Equal(SortOrder.Descending, grid.GetSortOrder("Designator"));

                grid.SetGroups(grid.Columns["GroupName"]);
                // Grouping keeps the descending order inside each group: X holds 10, A and 3,
                // which gives A,10,3, and Y holds B and 2. The headers count 3 and 2.
                Assert.Equal("[X 3],A,10,3,[Y 2],B,2", Rows(grid));
            }
        }

        [Fact]
        public void GroupsGetAHeaderRowEachAndACollapsedGroupHidesItsRows()
        {
            using (var form = new Form())
            {
                var grid = Grid(form);
                grid.SetGroups(grid.Columns["GroupName"]);
                // With no sort applied, each group keeps data order: the X pins are positions 2, 4
                // and 5, which gives 10,A,3.
                Assert.Equal("[X 3],10,A,3,[Y 2],B,2", Rows(grid));

                grid.CollapseAll();
                Assert.Equal("[X 3],[Y 2]", Rows(grid));

                // The last header is Y's. Expanding it shows only Y's rows and leaves X collapsed.
                var header = grid.Rows.Cast<OutlookGridRow>().Last(m => m.IsGroupRow);
                header.Group.Collapsed = false;
                Assert.Equal("[X 3],[Y 2],B,2", Rows(grid));

                grid.ClearGroups();
                // Clearing the groups removes the headers and brings back the original data order.
                Assert.Equal("B,10,2,A,3", Rows(grid));
            }
        }

        [Fact]
        public void MouseDownOnTheCurrentEmptyCheckBoxWithSeveralRowsSelectedChecksIt()
        {
            using (var form = new Form())
            {
                var grid = Grid(form);
                grid.Columns.Add(new DataGridViewCheckBoxColumn { Name = "Check" });
                grid.DataSource = grid.DataSource;
                var cell = grid.Rows[1].Cells["Check"];
                // The current cell is row 1's check box. Selecting a cell of row 2 as well gives
                // the several-rows-selected case under test.
                grid.CurrentCell = cell;
                grid.Rows[2].Cells[0].Selected = true;

                var left = new MouseEventArgs(MouseButtons.Left, 1, 2, 2, 0);
                // OnCellMouseDown is not public, so it is called by reflection with a left click
                // at (2, 2) on row 1's check cell.
                typeof(StackDataGridView).GetMethod("OnCellMouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(grid, new object[] { new DataGridViewCellMouseEventArgs(cell.ColumnIndex, 1, 2, 2, left) });
                Assert.Equal(true, cell.Value);
            }
        }

        [Fact]
        public void GroupsAndRowsCompareByTheirValuesWithEmptyCellsFirst()
        {
            // A group compares by its Value. CompareTo also accepts a bare value, so "A" equals a
            // group whose Value is "A".
            Assert.True(new OutlookgGridDefaultGroup { Value = "A" }.CompareTo(new OutlookgGridDefaultGroup { Value = "B" }) < 0);
            Assert.Equal(0, new OutlookgGridDefaultGroup { Value = "A" }.CompareTo("A"));

            var rows = new[] { "B", null }.Select(m =>
            {
                var row = new OutlookGridRow();
                row.Cells.Add(new DataGridViewTextBoxCell { Value = m });
                return row;
            }).ToArray();
            // The comparer reads cell 0 in ascending order, and the null cell sorts before "B".
            Array.Sort(rows, new OutlookGridRowComparer(0, ListSortDirection.Ascending));
            Assert.Null(rows[0].Cells[0].Value);
        }

        [Fact]
        public void ComboColumnClonesItsLayout()
        {
            var column = new DataGridViewComboColumn { Width = 77, ReadOnly = true, Visible = false };
            column.DefaultCellStyle.BackColor = Color.Red;
            var clone = (DataGridViewComboColumn) column.Clone();
            // The clone must carry over width, ReadOnly, Visible and the default cell style's back
            // color.
            Assert.Equal(new object[] { 77, true, false, Color.Red }, new object[] { clone.Width, clone.ReadOnly, clone.Visible, clone.DefaultCellStyle.BackColor });
        }
    }
}

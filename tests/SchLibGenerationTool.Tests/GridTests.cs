using System.Linq;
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
            var grid = new StackDataGridView { AutoGenerateColumns = false, AllowUserToAddRows = false, DefaultSortingProvider = new PinSortingProvider() };
            foreach (var name in new[] { "Position", "GroupName", "Designator" })
            {
                grid.Columns.Add(new DataGridViewTextBoxColumn { Name = name, DataPropertyName = name, SortMode = DataGridViewColumnSortMode.Programmatic });
            }

            form.Controls.Add(grid);
            form.Show();
            var groups = new[] { "Y", "X", "Y", "X", "X" };
            var designators = new[] { "B", "10", "2", "A", "3" };
            grid.DataSource = Enumerable.Range(0, 5).Select(i => new Pin { Position = i + 1, GroupName = groups[i], Designator = designators[i] }).ToList();
            return grid;
        }

        private static string Rows(StackDataGridView grid)
        {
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
                Assert.Equal("2,3,10,A,B", Rows(grid));

                grid.Sort(grid.Columns["Designator"], SortOrder.Descending);
                Assert.Equal("B,A,10,3,2", Rows(grid));
                Assert.Equal(SortOrder.Descending, grid.GetSortOrder("Designator"));

                grid.SetGroups(grid.Columns["GroupName"]);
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
                Assert.Equal("[X 3],10,A,3,[Y 2],B,2", Rows(grid));

                grid.CollapseAll();
                Assert.Equal("[X 3],[Y 2]", Rows(grid));

                var header = grid.Rows.Cast<OutlookGridRow>().Last(m => m.IsGroupRow);
                header.Group.Collapsed = false;
                Assert.Equal("[X 3],[Y 2],B,2", Rows(grid));

                grid.ClearGroups();
                Assert.Equal("B,10,2,A,3", Rows(grid));
            }
        }
    }
}

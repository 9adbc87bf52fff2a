/*
 * Tests of pin editing on the wizard view model: changing the pin count, cancelling a pending
 * change on close, moving pins with and without groups, copying grid cells and clearing. Each test
 * opens a library and builds a view model through the Library helpers, then reads pins back in
 * Position order. Edits are followed by Library.Wait before asserting, because the close test
 * shows a change can still be pending after the call returns.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SchLibGenerationTool.Model;
using SchLibGenerationTool.Source_Code.Model;
using SchLibGenerationTool.Source_Code.ViewModel;
using Xunit;

namespace SchLibGenerationTool.Tests
{
    public class PinEditTests
    {
        /// <summary>
        /// Joins designators in Position order rather than list order, so it reports the order the
        /// user sees, such as "3,2,1,4,5".
        /// </summary>
        private static string Designators(SymbolWizardViewModel viewModel)
        {
            return string.Join(",", viewModel.Pins.OrderBy(m => m.Position).Select(m => m.Designator));
        }

        [Fact]
        public void PinNumberAddsPinsAtTheEndAndRemovesTheLast()
        {
            Library.Open();
            var viewModel = Library.Wizard(4, PinLayoutStyles.DualInLine);

            viewModel.PinNumber = 6;
            Library.Wait(viewModel);
            Assert.Equal("1,2,3,4,5,6", Designators(viewModel));
            // Takes the first letter of each pin's side; with DualInLine the six pins split three
            // on the left and three on the right.
            Assert.Equal("LLLRRR", string.Concat(viewModel.Pins.OrderBy(m => m.Position).Select(m => m.Side.ToString()[0])));

            viewModel.PinNumber = 3;
            Library.Wait(viewModel);
            Assert.Equal("1,2,3", Designators(viewModel));
        }

        [Fact]
        public void CloseCancelsAChangeThatHasNotRunYet()
        {
            Library.Open();
            var viewModel = Library.Wizard(4, PinLayoutStyles.SingleInLine);
            var before = Designators(viewModel);

            viewModel.PinNumber = 6;
            viewModel.Close();
            // Sleeps instead of calling Library.Wait, which gives a pending change time to run if
            // Close had not cancelled it.
            System.Threading.Thread.Sleep(1000);

            Assert.Equal("1,2,3,4", before);
            Assert.Equal(before, Designators(viewModel));
        }

        [Fact]
        public void MoveUpAndDownStayWithinTheGroup()
        {
            Library.Open();
            var viewModel = Library.Wizard(5, PinLayoutStyles.SingleInLine);
            var groups = new[] { "A", "B", "A", "B", "A" };
            viewModel.Pins.ForEach(m => m.GroupName = groups[m.Position - 1]);
            viewModel.UseGroups = true;

            // The numbers act as 1-based positions. Position 3 is in group A, so it swaps with the
            // previous A at position 1 and skips position 2, which is in group B.
            viewModel.MoveUp(new List<int> { 3 });
            Library.Wait(viewModel);
            Assert.Equal("3,2,1,4,5", Designators(viewModel));

            // Position 2 holds designator 2 in group B, so it swaps with the next B at position 4.
            viewModel.MoveDown(new List<int> { 2 });
            Library.Wait(viewModel);
            Assert.Equal("3,4,1,2,5", Designators(viewModel));

            // Position 1 now holds designator 3, which is already first in group A, so nothing
            // moves.
            viewModel.MoveUp(new List<int> { 1 });
            Library.Wait(viewModel);
            Assert.Equal("3,4,1,2,5", Designators(viewModel));

            viewModel.UseGroups = false;
            // Without groups, the block at positions 3 and 4 moves up one place and designator 4
            // drops below it.
            viewModel.MoveUp(new List<int> { 3, 4 });
            Library.Wait(viewModel);
            Assert.Equal("3,1,2,4,5", Designators(viewModel));
        }

        [Fact]
        public void CopyPutsTheSelectedCellsOnTheClipboardAsRows()
        {
            Library.Open();
            var viewModel = Library.Wizard(2, PinLayoutStyles.SingleInLine);
            viewModel.SelectedCells = new List<Cell>
            {
                new Cell { RowIndex = 1, ColumnIndex = 2, Value = "2" },
                new Cell { RowIndex = 0, ColumnIndex = 3, Value = "VCC" },
                new Cell { RowIndex = 0, ColumnIndex = 2, Value = "1" }
            };

            viewModel.CopyPins();

            // Cells come out in row order and then column order, tab-separated, one row per line.
            // Row 1 has no column 3 cell, so its line ends in an empty field.
            Assert.Equal("1\tVCC" + System.Environment.NewLine + "2\t", Clipboard.GetText());
        }

        [Fact]
        public void ClearRemovesEveryPin()
        {
            Library.Open();
            var viewModel = Library.Wizard(4, PinLayoutStyles.SingleInLine);

            viewModel.ClearPins();
            Library.Wait(viewModel);

            Assert.Empty(viewModel.Pins);
            Assert.Equal(0, viewModel.PinNumber);
        }
    }
}

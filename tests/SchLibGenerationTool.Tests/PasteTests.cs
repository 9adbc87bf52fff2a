/*
 * Tests the symbol wizard's paste paths. Tab-separated clipboard text is pasted at a selected
 * cell, a paste with an unknown value or too many columns is rejected, the import view model maps
 * chosen columns onto pin properties, and smart paste goes through the import dialog. The Library
 * helpers supply a fresh library and view model, and they drive the modal dialog. The last test
 * shows that the dialog keeps the columns chosen in one smart paste for the next.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using EDP;
using SchLibGenerationTool.Import.View;
using SchLibGenerationTool.Import.ViewModel;
using SchLibGenerationTool.Model;
using SchLibGenerationTool.Source_Code.Model;
using Xunit;

namespace SchLibGenerationTool.Tests
{
    public class PasteTests
    {
        [Fact]
        public void PasteOfTwoLinesAtASelectedCellFillsThosePins()
        {
            Library.Open();
            var viewModel = Library.Wizard(4, PinLayoutStyles.SingleInLine);
            viewModel.SelectedCells = new List<Cell> { new Cell { RowIndex = 1, ColumnIndex = (int) PinProperty.Designator } };
            // Starting at row 1's Designator cell, the two lines fill designator, display name and
            // electrical type for rows 1 and 2. The lower-case "eelectricpower" still parses to
            // eElectricPower, so type names match ignoring case.
            Clipboard.SetText("A\tVCC\teelectricpower\r\nB\tGND\teElectricPassive\r\n");

            Assert.True(viewModel.PastePins());
            Library.Wait(viewModel);

            var pins = viewModel.Pins.OrderBy(m => m.Position).ToList();
            // Rows 0 and 3 are untouched: they keep designators "1" and "4" and no display name.
            Assert.Equal(new[] { "1", "A", "B", "4" }, pins.Select(m => m.Designator));
            Assert.Equal(new[] { null, "VCC", "GND", null }, pins.Select(m => m.DisplayName));
            Assert.Equal(TPinElectrical.eElectricPower, pins[1].ElectricalType);
        }

        [Fact]
        public void PasteOfAnUnknownValueOrTooManyColumnsReturnsFalse()
        {
            Library.Open();
            var viewModel = Library.Wizard(4, PinLayoutStyles.SingleInLine);
            viewModel.SelectedCells = new List<Cell> { new Cell { RowIndex = 0, ColumnIndex = (int) PinProperty.ElectricalType } };

            // The second line is not a valid type, so the whole paste fails. No pin changes, not
            // even row 0, whose line was valid.
            Clipboard.SetText("eElectricOutput\r\nNotAType");
            Assert.False(viewModel.PastePins());
            Assert.All(viewModel.Pins, m => Assert.Equal(TPinElectrical.eElectricInput, m.ElectricalType));

            viewModel.SelectedCells = new List<Cell> { new Cell { RowIndex = 0, ColumnIndex = 0 } };
            // Pasting from column 0, the trailing "extra" value runs past the last column, and the
            // paste is rejected.
            Clipboard.SetText("1\tg\t1\tn\teElectricIO\td\tLeft\textra");
            Assert.False(viewModel.PastePins());
        }

        [Fact]
        public void ImportMapsTheChosenColumnsOntoPinProperties()
        {
            // " 7 " is read as "7" and the blank line is dropped. Before any mapping, a line's
            // three columns go to properties 0, 1 and 2.
            var viewModel = new PinImportWizardViewModel { InputData = "x\t 7 \tVCC\r\n\r\ny\t8\n" };
            Assert.Equal(new[] { 0, 1, 2 }, viewModel.Lines[0].PropertyIndexes());

            viewModel.SetLastPositionColumns(new Dictionary<string, int> { { "Designator", 1 }, { "DisplayName", 2 } });
            var lines = viewModel.Lines;

            Assert.Equal(2, lines.Count);
            // Column 0 is not mapped, so the first line sets only two properties. The second line
            // "y\t8" has only column 1, so it sets one.
            Assert.Equal(new[] { 2, 3 }, lines[0].PropertyIndexes());
            Assert.Equal("7", lines[0][(int) PinProperty.Designator]);
            Assert.Equal("VCC", lines[0][(int) PinProperty.DisplayName]);
            Assert.Equal(new[] { 2 }, lines[1].PropertyIndexes());
        }

        [Fact]
        public void SmartPasteFillsPinsThroughTheImportWizardAndKeepsItsColumns()
        {
            Library.Open();
            var viewModel = Library.Wizard(2, PinLayoutStyles.SingleInLine);
            Clipboard.SetText("VCC\t9\r\nGND\t10");

            Library.WhileModal<ImportWizardForm>(viewModel.SmartPastePins, form =>
            {
                var combos = form.Controls.OfType<TableLayoutPanel>().Single().Controls.OfType<ComboBox>().ToList();
                // Index 0 leaves a property unmapped, and index n takes clipboard column n - 1.
                // This maps DisplayName to the first column (VCC, GND) and Designator to the
                // second (9, 10).
                combos.ForEach(m => m.SelectedIndex = 0);
                combos[(int) PinProperty.DisplayName].SelectedIndex = 1;
                combos[(int) PinProperty.Designator].SelectedIndex = 2;
                ((Button) form.AcceptButton).PerformClick();
                return true;
            });
            Library.Wait(viewModel);

            var pins = viewModel.Pins.OrderBy(m => m.Position).ToList();
            Assert.Equal(new[] { "9", "10" }, pins.Select(m => m.Designator));
            Assert.Equal(new[] { "VCC", "GND" }, pins.Select(m => m.DisplayName));

            var designatorColumn = -1;
            Library.WhileModal<ImportWizardForm>(viewModel.SmartPastePins, form =>
            {
                // Reopening the dialog shows the Designator combo still at 2. Cancel then closes
                // it without pasting.
                designatorColumn = form.Controls.OfType<TableLayoutPanel>().Single().Controls.OfType<ComboBox>().ElementAt((int) PinProperty.Designator).SelectedIndex;
                ((Button) form.CancelButton).PerformClick();
                return true;
            });
            Assert.Equal(2, designatorColumn);
        }
    }
}

/*
 * Drives the symbol wizard form through its controls while it runs modally, then checks what was
 * placed in the library. The callback passed to Library.WhileModal keeps its own state and returns
 * false until the form shows the result of its last step. It returns true once it has clicked
 * Place and Close. The last test swaps in a view whose document kind is PCBLIB and checks that the
 * form never opens.
 */
using System.Linq;
using System.Windows.Forms;
using DXP;
using EDP;
using SCH;
using SchLibGenerationTool.Model;
using SchLibGenerationTool.Source_Code.Controls.Grids;
using SchLibGenerationTool.Source_Code.View;
using Xunit;

namespace SchLibGenerationTool.Tests
{
    public class WizardWindowTests
    {
        [Fact]
        public void StartOpensTheWizardWhichPlacesEightDualInLinePins()
        {
            var library = Library.Open();
            // Counts finished steps, so each call does at most one step and waits for the grid and
            // the Place button to catch up before the next.
            var stage = 0;
            Library.WhileModal<SymbolWizardForm>(Commands.SymbolWizard, form =>
            {
                var grid = Library.Find<StackDataGridView>(form, "pinsGridView");
                var place = Library.Find<Button>(form, "placeButton");
                if (stage == 0)
                {
                    Library.Find<NumericUpDown>(form, "pinNumberUpDown").Value = 8;
                    stage++;
                }
                else if (stage == 1 && grid.Rows.Count == 8 && place.Enabled)
                {
                    Library.Find<ComboBox>(form, "layoutStyleComboBox").SelectedItem = PinLayoutStyles.DualInLine;
                    stage++;
                }
                else if (stage == 2 && Equals(grid.Rows[7].Cells["Side"].Value, Sides.Right) && place.Enabled)
                {
                    place.PerformClick();
                    Library.Find<Button>(form, "closeButton").PerformClick();
                    return true;
                }

                return false;
            });

            var component = library.Components.Single();
            Assert.Single(component.Objects.OfType<SchRectangle>());
            // Left pins face 180 degrees and right pins face 0. Reading the left pins by falling Y
            // and the right pins by rising Y gives 1 to 4, then 5 to 8.
            var left = Library.Pins(library, 1).Where(m => m.Orientation == TRotationBy90.eRotate180).OrderByDescending(m => m.Location.GetY());
            var right = Library.Pins(library, 1).Where(m => m.Orientation == TRotationBy90.eRotate0).OrderBy(m => m.Location.GetY());
            Assert.Equal(new[] { "1", "2", "3", "4" }, left.Select(m => m.Designator));
            Assert.Equal(new[] { "5", "6", "7", "8" }, right.Select(m => m.Designator));
            Assert.Contains("SymbolGeneratorStyle=DualInLine", ((AnalyticsMonitor) DXP.GlobalVars.AnalyticsMonitor).Tracked);
        }

        [Fact]
        public void APinEditedInTheGridIsPlacedWithItsNameAndElectricalType()
        {
            var library = Library.Open();
            object designator = null;
            Library.WhileModal<SymbolWizardForm>(Commands.SymbolWizard, form =>
            {
                var grid = Library.Find<StackDataGridView>(form, "pinsGridView");
                var place = Library.Find<Button>(form, "placeButton");
                // Waits until the grid has rows and Place is enabled before editing.
                if (grid.Rows.Count == 0 || !place.Enabled)
                {
                    return false;
                }

                var row = grid.Rows[1];
                // Keeps the designator of the second row, so the same pin can be found after
                // placing.
                designator = row.Cells["Designator"].Value;
                row.Cells["DisplayName"].Value = "VCC";
                var electrical = row.Cells["ElectricalType"];
                // ParseFormattedValue turns the text into the cell's value type, just as an entry
                // typed by a user would be converted.
                electrical.Value = electrical.ParseFormattedValue("eElectricPower", electrical.InheritedStyle, null, null);
                place.PerformClick();
                Library.Find<Button>(form, "closeButton").PerformClick();
                return true;
            });

            var pin = Library.Pins(library, 1).Single(m => Equals(m.Designator, designator));
            Assert.Equal("VCC", pin.Name);
            Assert.Equal(TPinElectrical.eElectricPower, pin.Electrical);
        }

        [Fact]
        public void StartDoesNothingOutsideASchLib()
        {
            Library.Open();
            ((Client) DXP.GlobalVars.Client).CurrentView = new PcbLibView();
            // Stays false unless the wizard form opens, since only the callback sets it.
            var opened = false;
            Library.WhileModal<SymbolWizardForm>(Commands.SymbolWizard, form =>
            {
                opened = true;
                form.Close();
                return true;
            });

            Assert.False(opened);
        }

        private class PcbLibView : IServerDocumentView, IServerDocument
        {
            /// <summary>
            /// Reports the PCBLIB kind. GetOwnerDocument returns this same object, so the view's
            /// document reports that kind too.
            /// </summary>
            public string GetKind()
            {
                return "PCBLIB";
            }

            public IServerDocument GetOwnerDocument()
            {
                return this;
            }
        }
    }
}

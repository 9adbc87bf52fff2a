/*
 * Checks the sides each layout style gives eight pins, and that Manual keeps sides the user set
 * when the pin count grows.
 */
using System.Collections.Generic;
using System.Linq;
using SchLibGenerationTool.Model;
using SchLibGenerationTool.Source_Code.ViewModel;
using Xunit;

namespace SchLibGenerationTool.Tests
{
    public class RaterTests
    {
        private static string Sides(SymbolWizardViewModel viewModel)
        {
            // Gives one letter per pin in position order, the first letter of its side's name.
            return string.Concat(viewModel.Pins.OrderBy(m => m.Position).Select(m => m.Side.ToString()[0]));
        }

        [Fact]
        public void EachStyleSetsTheSidesOfEightPinsAndManualKeepsThoseTheUserSet()
        {
            Library.Open();
            var viewModel = Library.Wizard(8, PinLayoutStyles.SingleInLine);
            Assert.Equal("LLLLLLLL", Sides(viewModel));

            var expected = new Dictionary<PinLayoutStyles, string>
            {
                { PinLayoutStyles.DualInLine, "LLLLRRRR" },
                { PinLayoutStyles.QuadSide, "LLBBRRTT" },
                { PinLayoutStyles.ConnectorZigZag, "LRLRLRLR" },
                { PinLayoutStyles.Connector, "LLLLRRRR" }
            };
            foreach (var pair in expected)
            {
                viewModel.SelectedPinLayoutStyle = pair.Key;
                Library.Wait(viewModel);
                Assert.Equal(pair.Value, Sides(viewModel));
            }

            viewModel.SelectedPinLayoutStyle = PinLayoutStyles.Manual;
            Library.Wait(viewModel);
            // Edits a side while in Manual, so the next resize can show that the edit is kept.
            viewModel.Pins.Single(m => m.Position == 1).Side = Model.Sides.Top;
            viewModel.PinNumber = 10;
            Library.Wait(viewModel);
            // The eight existing pins keep the LLLLRRRR left by the last style, except position 1,
            // which is now Top. The two added pins get Left: T, then LLLRRRR, then LL.
            Assert.Equal("TLLLRRRRLL", Sides(viewModel));
        }
    }
}

/*
 * Tests placing wizard symbols into the current library component and rebuilding the wizard from
 * pins already placed. Place writes into a new part once the current part has pins, while
 * PlacePart reuses the first part with no pins. A fresh SymbolWizardViewModel reads back the
 * current part's pin count, designators, sides and layout style.
 */
using System;
using System.Linq;
using SCH;
using SchLibGenerationTool.Model;
using SchLibGenerationTool.SchLib;
using SchLibGenerationTool.Source_Code.ViewModel;
using Xunit;

namespace SchLibGenerationTool.Tests
{
    public class PlaceTests
    {
        [Fact]
        public void PlaceUsesANewPartWhenTheCurrentPartHasPins()
        {
            var library = Library.Open();
            var viewModel = Library.Wizard(4, PinLayoutStyles.SingleInLine);
            viewModel.Place();
            viewModel.Place();

            var component = library.Components.Single();
            // The second Place finds that part 1 holds pins, so it adds part 2 and puts all four
            // pins there.
            Assert.Equal(2, component.PartCount);
            Assert.Equal(4, Library.Pins(library, 2).Length);
            // Each Place draws one rectangle, owned by the part it filled.
            Assert.Equal(new[] { 1, 2 }, component.Objects.OfType<SchRectangle>().Select(m => m.OwnerPartId));
        }

        [Fact]
        public void PlacePartUsesTheFirstEmptyPartElseANewOne()
        {
            var library = Library.Open();
            var viewModel = Library.Wizard(4, PinLayoutStyles.SingleInLine);
            viewModel.Place();
            viewModel.Place();
            viewModel.Place();
            var component = library.Components.Single();
            // Removing the pins of part 2 leaves an empty part for PlacePart to find.
            component.Objects.RemoveAll(m => m is SchPin && m.OwnerPartId == 2);

            viewModel.PlacePart();
            // Part 2 is refilled, so the part count stays at 3 and part 2 becomes the current
            // part.
            Assert.Equal(3, component.PartCount);
            Assert.Equal(2, component.CurrentPartId);
            Assert.Equal(4, Library.Pins(library, 2).Length);

            viewModel.PlacePart();
            // No part is empty now, so a fourth part is added.
            Assert.Equal(4, component.PartCount);
            Assert.Equal(4, Library.Pins(library, 4).Length);
        }

        [Theory]
        [InlineData(PinLayoutStyles.SingleInLine)]
        [InlineData(PinLayoutStyles.DualInLine)]
        [InlineData(PinLayoutStyles.QuadSide)]
        public void ReopeningLoadsTheCurrentPartsPinsWithTheirStyle(PinLayoutStyles style)
        {
            Library.Open();
            var placed = Library.Wizard(8, style);
            placed.Place();
            // The sides are captured in position order before reopening, so they can be compared
            // pin by pin with the rebuilt pins.
            var sides = placed.Pins.OrderBy(m => m.Position).Select(m => m.Side).ToList();

            var viewModel = new SymbolWizardViewModel();
            var pins = viewModel.Pins.OrderBy(m => m.Position).ToList();
            Assert.Equal(style, viewModel.SelectedPinLayoutStyle);
            Assert.Equal(8, viewModel.PinNumber);
            Assert.Equal(new[] { "1", "2", "3", "4", "5", "6", "7", "8" }, pins.Select(m => m.Designator));
            Assert.Equal(sides, pins.Select(m => m.Side));
        }

        [Theory]
        [InlineData(16, PinLayoutStyles.DualInLine)]
        [InlineData(8, PinLayoutStyles.Connector)]
        [InlineData(16, PinLayoutStyles.ConnectorZigZag)]
        public void ReopeningTellsTheStyleByDesignatorNumbersAndPlacesTheSameSymbolAgain(int pinNumber, PinLayoutStyles style)
        {
            var library = Library.Open();
            Library.Wizard(pinNumber, style).Place();

            var viewModel = new SymbolWizardViewModel();
            Assert.Equal(pinNumber, viewModel.Pins.Count);
            // RaterTests shows eight DualInLine pins and eight Connector pins getting the same
            // sides, so the style cannot be told from sides alone.
            Assert.Equal(style, viewModel.SelectedPinLayoutStyle);

            viewModel.Place();
            // Keys each pin as designator@x,y, sorted by designator text, so parts 1 and 2 match
            // only if every pin sits at the same place.
            Func<int, string[]> locations = part => Library.Pins(library, part).OrderBy(m => m.Designator)
                .Select(m => m.Designator + "@" + m.Location.GetX() + "," + m.Location.GetY()).ToArray();
            Assert.Equal(locations(1), locations(2));
        }

        [Fact]
        public void HelpersFindEveryObjectOfTheTypeAmongOthers()
        {
            var library = Library.Open();
            Library.Wizard(4, PinLayoutStyles.SingleInLine).Place();
            var component = library.Components.Single();

            var count = 0;
            // The callback returns false for each pin it is given, and the count shows that all
            // four pins were visited among the other placed objects.
            component.ItemAction<ISch_Pin>(new TObjectSet(), m =>
            {
                count++;
                return false;
            });
            Assert.Equal(4, count);
            Assert.Equal(4, library.GetList<ISch_Pin>(null).Count);
        }
    }
}

/*
 * Backs a pin-table editor that builds schematic symbol pins and places them through SchLibManager
 * as a component or an empty part. It keeps one pin list plus the pin count, layout style and
 * grouping flag. Every edit (resize, side reassignment, clear, paste, move up or down) is handed
 * to FillPins as a function. FillPins cancels any pending edit, waits a short delay, runs the
 * function on a background task and replaces Pins only if the result asks for it, so only the last
 * of several quick edits takes effect. Clipboard copy and paste turn selected grid cells into
 * tab-separated text and back, writing values into cloned pins inside a region worked out from the
 * selection. Close stops all further scheduled work.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using EDP;
using SchLibGenerationTool.Common;
using SchLibGenerationTool.Import;
using SchLibGenerationTool.Import.ViewModel;
using SchLibGenerationTool.Model;
using SchLibGenerationTool.Raters;
using SchLibGenerationTool.Source_Code.Common.Log;
using SchLibGenerationTool.Source_Code.Model;
using SchLibGenerationTool.Source_Code.SchLib;
using SchLibGenerationTool.View;
using Pin = SchLibGenerationTool.Source_Code.Model.Pin;


namespace SchLibGenerationTool.Source_Code.ViewModel
{
    public class SymbolWizardViewModel : SchLibGenerationTool.ViewModel.ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Every PinLayoutStyles value, built once in the constructor for the style picker.
        /// </summary>
        private readonly List<PinLayoutStyles> pinLayoutStyleList;
        /// <summary>
        /// Number of PinProperty members. A pasted line with more values than this is rejected, and
        /// a single-cell paste may span columns up to this index.
        /// </summary>
        private readonly int maxColumns;

        private readonly ClipboardProvider clipboardProvider;

        private readonly SchLibManager schLibManager;

        /// <summary>
        /// Starts at 4, the pin count used when no stored component supplies pins; the setter never
        /// lets it go below zero.
        /// </summary>
        private int pinNumber;
        private bool useGroups;
        private bool isBusy;
        private List<Sides> sides;
        private PinLayoutStyles selectedPinLayoutStyle;
        private List<TPinElectrical> electricalTypes;
        private List<Cell> selectedCells;
        private List<Pin> pins;
        /// <summary>
        /// Guards the swap and cancel of tokenSource, which FillPins and Close can both reach.
        /// </summary>
        private readonly object locked = new object();
        /// <summary>
        /// Shared ordering applied before pins are trimmed on shrink and before sides are
        /// reassigned.
        /// </summary>
        private static readonly PinComparer Comparer = new PinComparer();
        /// <summary>
        /// True only while LoadPins copies a stored component's count and style into PinNumber and
        /// SelectedPinLayoutStyle. It stops those setters from scheduling a recalculation, which
        /// would read Pins while it is still null and re-enter LoadPins.
        /// </summary>
        private bool isLoading;

        /// <summary>
        /// Source for the single pending FillPins run; each new call cancels it and makes a new
        /// one.
        /// </summary>
        private CancellationTokenSource tokenSource;
        /// <summary>
        /// Set once by Close; FillPins returns at once after that. Volatile so the write is seen by
        /// any thread that checks it.
        /// </summary>
        private volatile bool isBreak;

        #endregion

        #region Constructors

        public SymbolWizardViewModel()
        {
            pinLayoutStyleList =
                Enum.GetValues(typeof (PinLayoutStyles)).Cast<PinLayoutStyles>().ToList();
            clipboardProvider = new ClipboardProvider();

            schLibManager = new SchLibManager();

            SortingProvider = new PinSortingProvider();

            maxColumns = Enum.GetValues(typeof (PinProperty)).Length;
            pinNumber = 4;
        }

        #endregion

        #region Properties

        public PinSortingProvider SortingProvider { get; private set; }

        /// <summary>
        /// Setting a different value clamps negatives to 0, raises the change and, unless loading,
        /// schedules RecalcByPinNumber to grow or shrink the list. For example, setting -3 stores 0
        /// and schedules a clear.
        /// </summary>
        public int PinNumber
        {
            get { return pinNumber; }
            set
            {
                if (pinNumber != value)
                {
                    pinNumber = value;
                    if (pinNumber < 0)
                    {
                        pinNumber = 0;
                    }

                    OnPropertyChanged("PinNumber");

                    if (isLoading)
                    {
                        return;
                    }

                    RecalcByPinNumber();
                }
            }
        }

        public bool UseGroups
        {
            get { return useGroups; }
            set
            {
                if (useGroups != value)
                {
                    useGroups = value;
                    OnPropertyChanged("UseGroups");
                }
            }
        }

        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                if (isBusy != value)
                {
                    isBusy = value;
                    OnPropertyChanged("IsBusy");
                }
            }
        }

        /// <summary>
        /// A changed style schedules a side reassignment of every pin, unless loading or the new
        /// style is Manual.
        /// </summary>
        public PinLayoutStyles SelectedPinLayoutStyle
        {
            get { return selectedPinLayoutStyle; }
            set
            {
                if (selectedPinLayoutStyle != value)
                {
                    selectedPinLayoutStyle = value;

                    OnPropertyChanged("SelectedPinLayoutStyle");

                    if (isLoading)
                    {
                        return;
                    }

                    RecalcBySide();
                }
            }
        }

        public List<PinLayoutStyles> PinLayoutStyleList { get { return pinLayoutStyleList; } }

        /// <summary>
        /// Created empty on first read, and again after null is assigned, so callers can always
        /// count it.
        /// </summary>
        public List<Cell> SelectedCells
        {
            get { return selectedCells ?? (selectedCells = new List<Cell>()); }
            set { selectedCells = value;}
        }

        public List<Pin> Pins
        {
            // The first read loads pins from the stored component or creates defaults.
            get { return pins ?? (pins = LoadPins()); }
            private set
            {
                pins = value;
                OnPropertyChanged("Pins");
                // Keeps the count in step with a committed list. Because Pins.Count now equals the
                // new PinNumber, the RecalcByPinNumber this triggers returns without scheduling
                // anything.
                PinNumber = pins == null ? 0 : pins.Count;
            }
        }

        public List<TPinElectrical> ElectricalTypes
        {
            get { return electricalTypes ?? (electricalTypes = Enum.GetValues(typeof (TPinElectrical)).Cast<TPinElectrical>().ToList()); }
        }

        public List<Sides> SideList
        {
            get { return sides ?? (sides = Enum.GetValues(typeof (Sides)).Cast<Sides>().ToList()); }
        }

        #endregion

        #region Methods


        /// <summary>
        /// Records usage, then places the current pins, style and grouping flag into the current or
        /// a new part.
        /// </summary>
        public void Place()
        {
            ReportPlaceStatistic("Component");
            schLibManager.PlaceInCurrentOrNewPart(new PinsInfo
            {
                Pins = Pins,
                PinLayoutStyle = SelectedPinLayoutStyle,
                UseGroups = UseGroups
            });
        }

        /// <summary>
        /// Same as Place, but targets an empty part.
        /// </summary>
        public void PlacePart()
        {
            ReportPlaceStatistic("Part");  
            schLibManager.PlaceInEmptyPart(new PinsInfo
            {
                Pins = Pins,
                PinLayoutStyle = SelectedPinLayoutStyle,
                UseGroups = UseGroups
            });
        }

        public void ClearPins()
        {
            // Schedules a switch to the shared empty list; committing it also sets PinNumber to 0.
            FillPins(() => RecalcPins.Empty, 500);
        }

        public bool CanCopyPins
        {
            get
            {
                return SelectedCells.Count > 0;
            }
        }

        /// <summary>
        /// Does nothing without a selection; otherwise puts the selected cells on the clipboard as
        /// tab-separated rows.
        /// </summary>
        public void CopyPins()
        {

            if (!CanCopyPins)
            {
                return;
            }

            string text = CellsToString(SelectedCells);
            clipboardProvider.SetText(text);
        }

        public bool CanPastePins
        { 
            get
            {
                return clipboardProvider.ContainsText();
            }
        }

        /// <summary>
        /// Returns false on empty clipboard text or a failed fill. True only means the update was
        /// scheduled, as FillPins applies it later. Column i of each pasted line is stored under
        /// property index FirstColumnIndex + i; for example, with a selection starting at column 2,
        /// "A&lt;tab&gt;B" sets properties 2 and 3 of the pin.
        /// </summary>
        public bool PastePins()
        {
            if (!clipboardProvider.ContainsText())
            {
                return false;
            }

            string text = clipboardProvider.GetText();

            if (String.IsNullOrWhiteSpace(text))
            {
                return false;
            }

            var pasteInfo = DefinePasteInfo();

            var pins = pasteInfo.Pins;
            // The working copy is put in the sorting provider's order, so selected row indexes are
            // counted against pins in that order.
            pins.Sort(SortingProvider.Compare);

            string[] lines = SplitHelper.SplitToLines(text);
            LineValuesCollection collection = new LineValuesCollection();
            foreach (string line in lines)
            {
                LineValues lineModels = new LineValues();
                string[] values = line.Split(new[] {'\t'});
                for (int i = 0; i < values.Length; i++)
                {

                    string value = values[i];
                    // Empty values are kept as they are and passed on; only non-empty ones are
                    // trimmed.
                    if (!String.IsNullOrEmpty(value))
                    {
                        value = value.Trim();
                    }
                    lineModels.SetValue(pasteInfo.FirstColumnIndex + i, value);
                }
                collection.Add(lineModels);
            }

            if (TryFillPins(collection, pasteInfo, pins))
            {
                FillPins(() => new RecalcPins(pins), 500);
                return true;
            }

            return false;
        }

        /// <summary>
        /// A null wizard result ends without changes. Otherwise the wizard's lines go through the
        /// same fill-and-commit path as a clipboard paste.
        /// </summary>
        private void ShowDialogImportWizard(PasteInfo pasteInfo)
        {
            LineValuesCollection lines = ViewLocator.ShowDialogImportWizard();
            if (lines == null)
            {
                return;
            }

            var pins = pasteInfo.Pins;
            pins.Sort(SortingProvider.Compare);


            if (TryFillPins(lines, pasteInfo, pins))
            {
                FillPins(() => new RecalcPins(pins), 500);
            }
          
        }

        public void SmartPastePins()
        {
            // The target region is taken from the selection before the wizard opens.
            PasteInfo pasteInfo = DefinePasteInfo();

            ShowDialogImportWizard(pasteInfo);
        }

        /// <summary>
        /// Writes lines into pins starting at FirstRowIndex, one pin per line, and stops past
        /// LastRowIndex. When the list runs out it appends a pin only if AllowNew is set, and
        /// otherwise stops quietly. For example, with 3 pins, FirstRowIndex 2 and two lines, line
        /// one edits pins[2] and line two appends a pin at position 4. Any rejected line or value
        /// fails the whole paste. Callers then skip FillPins, so the pins in Pins are not touched.
        /// </summary>
        private bool TryFillPins(LineValuesCollection lines, PasteInfo pasteInfo, List<Pin> pins)
        {
            bool isError = false;
            int pinIndex = pasteInfo.FirstRowIndex;
            foreach (LineValues line in lines)
            {
                if (pinIndex > pasteInfo.LastRowIndex)
                {
                    break;
                } 
                if (pins.Count <= pinIndex)
                {
                    if (!pasteInfo.AllowNew)
                    {
                        break;
                    }

                    pins.Add(CreateNewPin(pinIndex + 1));
                }
                // The clone replaces the entry in the working list, so edits never reach the pin
                // objects Pins still holds before commit.
                var currentPin = pins[pinIndex] = pins[pinIndex].Clone();
                if (line.Count > maxColumns)
                {
                    isError = true;
                    break;
                }

                foreach (int index in line.PropertyIndexes())
                {
                    string value = line[index];
                    // The property index is the column index, so LineValues columns must follow
                    // PinProperty order.
                    bool isSuccesed = PinFillHelper.SetPinValue(currentPin, (PinProperty)index, value);
                    if (!isSuccesed)
                    {
                        isError = true;
                        break;
                    }
                }
                if (isError)
                {
                    break;
                }

                pinIndex++;
            }

            return !isError;
        }

        /// <summary>
        /// With no selection, the region starts at row 0 and column 0 with no upper limits. New
        /// pins may be added only when the list is empty. With a selection, the region is the
        /// selection's bounding box. For cells (row 1, col 0) and (row 3, col 2) it covers rows 1
        /// to 3 and columns 0 to 2, with no new pins.
        /// </summary>
        private PasteInfo DefinePasteInfo()
        {
            PasteInfo res = new PasteInfo
            {
                LastColumnIndex = Int32.MaxValue,
                LastRowIndex = Int32.MaxValue
            };
            if (SelectedCells.Count == 0)
            {
                if (Pins.Count == 0)
                {
                    res.AllowNew = true;
                    res.Pins = new List<Pin>();
                    return res;
                }
                // A copy, so a failed paste leaves Pins as it was.
                res.Pins = Pins.ToList();
                return res;
            }


            res.FirstColumnIndex = int.MaxValue;
            res.FirstRowIndex = Int32.MaxValue;
            res.LastColumnIndex = Int32.MinValue;
            res.LastRowIndex = Int32.MinValue;

            res.Pins = Pins.ToList();
            foreach (Cell  cell in SelectedCells)
            {
                if (res.FirstRowIndex > cell.RowIndex)
                {
                    res.FirstRowIndex = cell.RowIndex;
                }
                if (res.FirstColumnIndex > cell.ColumnIndex)
                {
                    res.FirstColumnIndex = cell.ColumnIndex;
                }
                if (res.LastRowIndex < cell.RowIndex)
                {
                    res.LastRowIndex = cell.RowIndex;
                }
                if (res.LastColumnIndex < cell.ColumnIndex)
                {
                    res.LastColumnIndex = cell.ColumnIndex;
                }
            }

            if (res.FirstColumnIndex == Int32.MaxValue)
            {
                res.FirstColumnIndex = 0;
            }
            if (res.FirstRowIndex == Int32.MaxValue)
            {
                res.FirstRowIndex = 0;
            }
            if (res.LastColumnIndex < res.FirstColumnIndex)
            {
                res.LastColumnIndex = res.FirstColumnIndex;
            }
            if (res.LastRowIndex < res.FirstRowIndex)
            {
                res.LastRowIndex = res.FirstRowIndex;
            }

            // A single selected cell is treated as the paste anchor. Rows run without limit from
            // it, new pins may be appended, and columns reach up to maxColumns.
            if (SelectedCells.Count == 1)
            {
                res.LastRowIndex = Int32.MaxValue;
                res.LastColumnIndex = maxColumns;
                res.AllowNew = true;
            }
            return res;
        }

        /// <summary>
        /// Target region and working pin list for one paste.
        /// </summary>
        private class PasteInfo
        {
            public int FirstRowIndex { get; set; }

            public int FirstColumnIndex { get; set; }

            public int LastRowIndex { get; set; }
            public int LastColumnIndex { get; set; }

            public bool AllowNew { get; set; }

            public List<Pin> Pins { get; set; }
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Pins of an existing component are adopted together with their layout style, under
        /// isLoading. If there are none, PinNumber default pins are created and given sides right
        /// away on this thread, not through FillPins.
        /// </summary>
        private List<Pin> LoadPins()
        {
            PinsInfo pinsInfo;
            List<Pin> res;

            pinsInfo = schLibManager.GetPinsOfExistsComponent();
            if (pinsInfo != null && pinsInfo.Pins != null && pinsInfo.Pins.Count > 0)
            {
                isLoading = true;
                PinNumber = pinsInfo.Pins.Count;
                SelectedPinLayoutStyle = pinsInfo.PinLayoutStyle;
                isLoading = false;
                res = pinsInfo.Pins;
            }
            else
            {
                res = CreateNewPins(PinNumber);
                RecalcBySide(res);
            }
            IsBusy = false;
            return res;
        }

        /// <summary>
        /// Returns at once if the count already matches. Otherwise it works on a copy and captures
        /// the new count now, so the delayed run uses the value in force when it was scheduled.
        /// Shrinking sorts with Comparer and drops the tail. Growing appends pins after the highest
        /// position; for example, positions 1 to 4 growing to 6 add pins 5 and 6. Both cases then
        /// reassign sides.
        /// </summary>
        private void RecalcByPinNumber()
        {
            int oldPinNumber = Pins.Count;

            if (oldPinNumber == PinNumber)
            {
                return;
            }
            List<Pin> pins = Pins.ToList();
            int newPinNumber = PinNumber;
            
            FillPins(() =>
            {
                if (newPinNumber == 0)
                {
                    return RecalcPins.Empty;
                }

                if (oldPinNumber > newPinNumber)
                {
                    pins.Sort(Comparer);
                    pins.RemoveRange(newPinNumber, pins.Count - newPinNumber);
                    RecalcBySide(pins);
                }
                else
                {
                    int startPosition = pins.Count == 0 ? 1 : pins.Max(m => m.Position) + 1;
                    int addingPinCount = newPinNumber - oldPinNumber;
                    pins.AddRange(CreateNewPins(addingPinCount, startPosition));
                    RecalcBySide(pins);
                }

                return new RecalcPins(pins);
            }, 500);
        }

        /// <summary>
        /// New pins get a designator equal to their position, formatted with the invariant culture
        /// so it is plain digits.
        /// </summary>
        private static Pin CreateNewPin(int position)
        {
            return new Pin
            {
                Designator = position.ToString(CultureInfo.InvariantCulture),
                Position = position
            };
        }

        /// <summary>
        /// Creates addingPinCount pins with consecutive positions starting at startposition; a
        /// count of 0 or less gives an empty list.
        /// </summary>
        private static List<Pin> CreateNewPins(int addingPinCount, int startposition = 1)
        {
            List<Pin> newLists = new List<Pin>();

            for (int i = 0; i < addingPinCount; i++)
            {
                newLists.Add(CreateNewPin(i + startposition));
            }
            return newLists;
        }

        /// <summary>
        /// Groups cells into sorted rows and columns, keeping the first cell seen for a repeated
        /// coordinate. Every row spans the same column range, from the lowest to the highest
        /// selected column, with empty text where a row has no cell. For example, cells (0,1)="A"
        /// and (1,2)="B" give "A&lt;tab&gt;" and "&lt;tab&gt;B" on two lines.
        /// </summary>
        private string CellsToString(List<Cell> cells, string delimiter = "\t")
        {
            int maxColumnIndex = int.MinValue;
            int minColumnIndex = int.MaxValue;
            SortedList<int, SortedList<int, Cell>> rows = new SortedList<int, SortedList<int, Cell>>();

            foreach (Cell cell in cells)
            {
                
                int rowIndex = cell.RowIndex;
                int columnIndex = cell.ColumnIndex;
                if (!rows.ContainsKey(rowIndex))
                {
                    rows.Add(rowIndex, new SortedList<int, Cell>());
                }
                if (!rows[rowIndex].ContainsKey(columnIndex))
                {
                    rows[rowIndex].Add(columnIndex, cell);
                    if (minColumnIndex > columnIndex)
                    {
                        minColumnIndex = columnIndex;
                    }

                    if (maxColumnIndex < columnIndex)
                    {
                        maxColumnIndex = columnIndex;
                    }
                }
            }

            
            StringBuilder stringBuilder = new StringBuilder();
            foreach (KeyValuePair<int, SortedList<int, Cell>> row in rows)
            {
                if (stringBuilder.Length > 0)
                {
                    stringBuilder.AppendLine();
                }
                for (int i = minColumnIndex; i <= maxColumnIndex; i++)
                {
                    if (row.Value.ContainsKey(i))
                    {
                        stringBuilder.Append(row.Value[i].Value);
                    }
                    if (i < maxColumnIndex)
                    {
                        stringBuilder.Append(delimiter);
                    }
                }
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Manual style keeps sides as the user set them. Otherwise side reassignment is scheduled
        /// on a copy, and if no side changes the result is Ignore, so Pins is not replaced.
        /// </summary>
        private void RecalcBySide()
        {
            if (SelectedPinLayoutStyle == PinLayoutStyles.Manual)
            {
                return;
            }

            List<Pin> pins = Pins.ToList();

            FillPins(() =>
                     {
                         bool res = RecalcBySide(pins);if (!res)
                         {
                             return RecalcPins.Ignore;
                         }
                         return new RecalcPins(pins);
                     }, 500);
        }

        /// <summary>
        /// Sorts with Comparer, then asks a rater built for the style and pin count for each pin's
        /// side by position. Returns true if any pin changed side, and false for Manual without
        /// touching the pins.
        /// </summary>
        private bool RecalcBySide(List<Pin> pins)
        {
            if (SelectedPinLayoutStyle == PinLayoutStyles.Manual)
            {
                return false;
            }

            bool res = false;

            var rater = PinRaterFactory.Create(SelectedPinLayoutStyle, pins.Count);
            pins.Sort(Comparer);
            foreach (Pin pin in pins)
            {
                Sides oldSide;
                Sides newSide;
                oldSide = pin.Side;
                newSide = rater.GetPinSide(pin.Position);
                if (oldSide != newSide)
                {
                    pin.Side = newSide;
                    res = true;
                }
            }

            return res;
        }

        /// <summary>
        /// Does nothing when the analytics monitor is missing or disabled. Otherwise it records the
        /// place target, layout style, grouping flag and pin count under "SymbolGenerator"-prefixed
        /// feature names.
        /// </summary>
        private void ReportPlaceStatistic(string target)
        {
            var analytics = DXP.GlobalVars.AnalyticsMonitor;
            if (analytics == null)
            {
                return;
            }
            if (!analytics.GetEnabled())
            {
                return;
            }

            string source = "SymbolGenerator";
            analytics.TrackFeature(source + "Place", target);
            analytics.TrackFeature(source + "Style", SelectedPinLayoutStyle.ToString());
            analytics.TrackFeatureBoolean(source + "Groups", "", UseGroups);
            analytics.TrackFeatureValue(source, "Count.Pin", PinNumber); 
        }
        /// <summary>
        /// list holds pin positions. Moves use a shorter 100 ms delay than other edits.
        /// </summary>
        public void MoveUp(List<int> list)
        {
            if (list == null || list.Count == 0 || Pins == null)
            {
                return;
            }


            List<Pin> pins = Pins.ToList();
            FillPins(() => { return MoveUp(list, pins); }, 100);
        }

        public void MoveDown(List<int> list)
        {
            if (list == null || list.Count == 0 || Pins == null)
            {
                return;
            }

            List<Pin> pins = Pins.ToList();
            FillPins(() => { return MoveDown(list, pins); }, 100);
        }

        /// <summary>
        /// Positions are sorted ascending so Move sees them in order. With groups on, each group
        /// holding a selected pin is handled alone, so a pin only trades places with its neighbour
        /// in the same group. Each map starts as position to itself and is built in ascending
        /// order, which Move relies on when it walks the keys.
        /// </summary>
        private RecalcPins MoveUp(List<int> list, List<Pin> pins)
        {
            list.Sort();

            bool moved = false;
            if (UseGroups)
            {
                IEnumerable<string> enumerable =
                    pins.Where(m => list.Contains(m.Position)).Select(m => m.GroupName).Distinct();

                foreach (string group in enumerable)
                {
                    string temp = group;

                    IEnumerable<int> currGroup = pins.Where(m => m.GroupName == temp).Select(m => m.Position);
                    Dictionary<int, int> originalGroupPositions = currGroup
                        .OrderBy(m => m).ToDictionary(p => p, p1 => p1);


                    List<int> elementsList = list.Where(originalGroupPositions.ContainsKey).ToList();

                    moved |= Move(elementsList, originalGroupPositions, pins);
                }
            }
            else
            {
                Dictionary<int, int> positions = pins.Select(m => m.Position)
                        .OrderBy(m => m).ToDictionary(p => p, p1 => p1);

                moved = Move(list, positions, pins);
            }

            if (!moved)
            {
                return RecalcPins.Ignore;
            }

            return new RecalcPins(pins);
        }


        /// <summary>
        /// The mirror of MoveUp. Selection and maps run in descending order, so the same Move
        /// shifts each selected pin toward the next higher position.
        /// </summary>
        private RecalcPins MoveDown(List<int> list, List<Pin> pins)
        {
            list.Sort();
            list.Reverse();

            bool moved = false;
            if (UseGroups)
            {
                IEnumerable<string> enumerable =
                    pins.Where(m => list.Contains(m.Position)).Select(m => m.GroupName).Distinct();

                foreach (string group in enumerable)
                {
                    string temp = group;

                    Dictionary<int, int> originalGroupPositions = pins.Where(m => m.GroupName == temp).Select(m => m.Position)
                        .OrderByDescending(m => m).ToDictionary(p => p, p1 => p1);
                        
                    List<int> elementsList = list.Where(originalGroupPositions.ContainsKey).ToList();

                    moved |= Move(elementsList, originalGroupPositions, pins);
                }
            }
            else
            {
                Dictionary<int, int> positions = pins.Select(m => m.Position)
                        .OrderByDescending(m => m).ToDictionary(p => p, p1 => p1);

                moved = Move(list, positions, pins);
            }

            if (!moved)
            {
                return RecalcPins.Ignore;
            }

            return new RecalcPins(pins);
        }

        /// <summary>
        /// Each map entry is a slot and the original position of the pin that will sit there.
        /// Walking slots in order, a selected slot swaps with the slot before it unless that slot
        /// now holds a selected pin, so a block at the edge stays put. For example, slots 1 to 5
        /// with [2,3] end as 1→2, 2→3, 3→1: pins 2 and 3 move up one and pin 1 drops to 3. A
        /// selected position missing from the map stops index from advancing.
        /// </summary>
        private bool Move(List<int> list, Dictionary<int, int> positions, List<Pin> pins)
        {
            int index = 0;
            int previous = -1;

            foreach (int next in positions.Keys.ToList())
            {
                if (list[index] == next)
                {
                    if (previous > -1 && !list.Contains(positions[previous]))
                    {
                        positions[next] = positions[previous];
                        positions[previous] = next;
                    }

                    index++;

                    if (index >= list.Count)
                    {
                        break;
                    }
                }

                previous = next;
            }



            // Inverts the changed entries into original position to new position; an empty result
            // means nothing moved.
            positions = positions.Where(m => m.Key != m.Value).ToDictionary(m => m.Value, m => m.Key);
            if (positions.Count == 0)
            {
                return false;
            }



            // Changes Position on the pin objects of the copied list, which are the same objects
            // Pins refers to.
            foreach (Pin pin in pins)
            {
                if (positions.ContainsKey(pin.Position))
                {
                    int newPosition = positions[pin.Position];
                    if (newPosition != pin.Position)
                    {
                        pin.Position = newPosition;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Blocks new FillPins calls and cancels the pending one, so no delayed edit lands after
        /// closing.
        /// </summary>
        public void Close()
        {
            isBreak = true;
            lock (locked)
            {
                if (tokenSource != null)
                {
                    tokenSource.Cancel();
                }
            }
        }

        /// <summary>
        /// Marks busy, cancels the previous pending run and starts a task that waits timeout ms on
        /// the new token. Three edits within 500 ms therefore run only the last. A cancelled wait
        /// ends quietly, and other wait errors are logged. The token is checked again before and
        /// after func runs, so a superseded result is thrown away. Only a result with IsNeedUpdate
        /// replaces Pins. IsBusy is cleared only on the path that finishes, and a cancelled run
        /// leaves it to the newer run.
        /// </summary>
        private void FillPins(Func<RecalcPins> func, int timeout = 500)
        {
            if (func == null)
            {
                throw new ArgumentNullException("func");
            }
            
            if (isBreak)
            {
                return;
            }

            IsBusy = true;
            CancellationToken token;
            lock (locked)
            {
                if (tokenSource != null)
                {
                    tokenSource.Cancel();
                }

                tokenSource = new CancellationTokenSource();
                token = tokenSource.Token;
            }

            Task.Factory.StartNew(() =>
            {
                try
                {
                    if (timeout > 0)
                    {
                        try
                        {
                            var task = TaskHelper.Delay(timeout, token);
                            task.Wait();
                        }
                        catch (AggregateException exception)
                        {
                            exception.Handle(ex =>
                            {
                                if (ex is OperationCanceledException)
                                {
                                    return true;
                                }
                                LogWriter.Error(ex);
                                return true;
                            });
                            return;
                        }

                    }

                    if (token.IsCancellationRequested)
                    {
                        return;
                    }


                    RecalcPins recalcPins = func.Invoke();
       
                    if (token.IsCancellationRequested)
                    {
                        return;
                    }

                    if (recalcPins.IsNeedUpdate)
                    {
                        Pins = recalcPins.Pins;   
                    }
                    

                    IsBusy = false;
                }
                catch (Exception ex)
                {
                    LogWriter.Error(ex);
                }

            }
            , token);
        }

        #endregion

        /// <summary>
        /// Outcome of one scheduled edit. Ignore leaves Pins as it is; Empty and any list-built
        /// instance replace it. The private constructor keeps IsNeedUpdate false and Pins null, for
        /// Ignore only.
        /// </summary>
        private class RecalcPins
        {
            public static RecalcPins Ignore
            {
                get { return IgnoreInstance; }
            }

            public static RecalcPins Empty
            {
                get { return EmptyInstance; }
            }

            private static readonly RecalcPins IgnoreInstance = new RecalcPins();

            private static readonly RecalcPins EmptyInstance = new RecalcPins(new List<Pin>());

            private RecalcPins()
            {
            }

            public RecalcPins(List<Pin> pins)
            {
                IsNeedUpdate = true;
                Pins = pins;
            }

            public List<Pin> Pins { get; private set; }
            public bool IsNeedUpdate { get; private set; }
        }
    }
}

/*
 * Holds pasted pin-table text and a map from PinProperty name to 0-based column, and turns them
 * into LineValues each time Lines is read. Every property starts mapped to the column of its enum
 * position, e.g. Side to 6. SetLastPositionColumns can replace that map with a copy of a saved
 * one. Setting InputData raises PropertyChanged only when the text changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SchLibGenerationTool.Model;
using SchLibGenerationTool.ViewModel;

namespace SchLibGenerationTool.Import.ViewModel
{
    /// <summary>
    ///     Maps the tab-separated columns of a pin table onto the pin properties.
    /// </summary>
    public class PinImportWizardViewModel : ViewModelBase
    {
        private string inputData;

        public PinImportWizardViewModel()
        {
            PositionColumns = Enum.GetNames(typeof(PinProperty)).Select((name, index) => new { name, index })
                .ToDictionary(m => m.name, m => m.index);
        }

        public string InputData
        {
            get { return inputData; }
            set
            {
                if (inputData != value)
                {
                    inputData = value;
                    OnPropertyChanged("InputData");
                }
            }
        }

        /// <summary>
        ///     The input column (0-based) of each pin property name; a property not here takes none.
        /// </summary>
        public Dictionary<string, int> PositionColumns { get; private set; }

        public LineValuesCollection Lines
        {
            get
            {
                var lines = new LineValuesCollection();
                if (string.IsNullOrEmpty(InputData))
                {
                    return lines;
                }

                // Blank and whitespace-only lines are skipped, so each LineValues stands for a
                // line with some text.
                foreach (var line in SplitHelper.SplitToLines(InputData).Where(m => !string.IsNullOrWhiteSpace(m)))
                {
                    var values = line.Split('\t');
                    var lineValues = new LineValues();
                    // Mapped columns past the end of a short line are skipped; e.g. with the
                    // default map, a line of three fields fills only Position, GroupName and
                    // Designator.
                    foreach (var column in PositionColumns.Where(m => m.Value < values.Length))
                    {
                        // Enum.Parse throws ArgumentException for a key that is not a PinProperty
                        // name.
                        var property = (PinProperty) Enum.Parse(typeof(PinProperty), column.Key);
                        lineValues.SetValue((int) property, values[column.Value].Trim());
                    }

                    lines.Add(lineValues);
                }

                return lines;
            }
        }

        public void SetLastPositionColumns(Dictionary<string, int> positionColumns)
        {
            if (positionColumns != null)
            {
                // Copies the map so later edits to the caller's dictionary do not reach this one;
                // null keeps the current map.
                PositionColumns = new Dictionary<string, int>(positionColumns);
            }
        }
    }
}

/*
 * Holds one parsed input line as text keyed by the PinProperty integer value; the sorted
 * dictionary returns PropertyIndexes in ascending order, and the indexer throws
 * KeyNotFoundException for an index never set.
 */
using System.Collections.Generic;

namespace SchLibGenerationTool.Import
{
    /// <summary>
    ///     The values of one input line, by pin property index.
    /// </summary>
    public class LineValues
    {
        private readonly SortedDictionary<int, string> values = new SortedDictionary<int, string>();

        public int Count
        {
            get { return values.Count; }
        }

        public string this[int index]
        {
            get { return values[index]; }
        }

        public void SetValue(int index, string value)
        {
            values[index] = value;
        }

        public IEnumerable<int> PropertyIndexes()
        {
            return values.Keys;
        }
    }
}

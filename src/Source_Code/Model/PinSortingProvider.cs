/*
 * Orders pins for the grid's sort. The group property compares first, then each sorted column in
 * list order, with Descending reversing its sign, and position breaks any remaining tie. Each
 * comparison goes through PinComparer by property name.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using SchLibGenerationTool.Controls.Grids;
using SchLibGenerationTool.Source_Code.Model;

namespace SchLibGenerationTool.Model
{
    /// <summary>
    ///     Orders pins as the pin grid shows them: by group, by the sorted columns, then by position.
    /// </summary>
    public class PinSortingProvider : ISortingProvider
    {
        private List<SortInfo> sortOrders = new List<SortInfo>();
        private string groupPropertyName;

        public void SetSortConfig(List<SortInfo> sortOrders, string groupPropertyName)
        {
            // Null becomes an empty list so Compare can loop without a check.
            this.sortOrders = sortOrders ?? new List<SortInfo>();
            this.groupPropertyName = groupPropertyName;
        }

        public int Comparison(DataSourceRow x, DataSourceRow y)
        {
            // The as cast yields null for a row bound to anything other than a Pin.
            return Compare(x.BoundItem as Pin, y.BoundItem as Pin);
        }

        public int Compare(Pin x, Pin y)
        {
            int result;
            if (!string.IsNullOrEmpty(groupPropertyName))
            {
                result = PinComparer.Compare(x, y, groupPropertyName);
                if (result != 0)
                {
                    return result;
                }
            }

            foreach (var sort in sortOrders)
            {
                result = PinComparer.Compare(x, y, sort.PropertyName);
                if (result != 0)
                {
                    // Only sorted columns flip; the group comparison and the final position
                    // tie-break always run ascending.
                    return sort.Order == SortOrder.Descending ? -result : result;
                }
            }

            return PinComparer.Compare(x, y, "Position");
        }
    }
}

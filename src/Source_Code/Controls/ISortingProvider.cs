using System.Collections.Generic;

namespace SchLibGenerationTool.Controls.Grids
{
    /// <summary>
    ///     Orders the rows of a grid by its sorted columns and its group column.
    /// </summary>
    public interface ISortingProvider
    {
        void SetSortConfig(List<SortInfo> sortOrders, string groupPropertyName);

        int Comparison(DataSourceRow x, DataSourceRow y);
    }
}

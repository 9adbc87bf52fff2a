/*
 * Orders DataSourceRow snapshots by handing their bound objects, not their cell values, to a
 * non-generic comparer.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace SchLibGenerationTool.Controls.Grids
{
    internal class DataSourceRowComparer : IComparer<DataSourceRow>
    {
        private readonly IComparer baseComparer;

        public DataSourceRowComparer(IComparer baseComparer)
        {
            if (baseComparer == null) throw new ArgumentNullException("baseComparer");
            this.baseComparer = baseComparer;
        }

        public int Compare(DataSourceRow x, DataSourceRow y)
        {
            return baseComparer.Compare(x.BoundItem, y.BoundItem);
        }
    }
}

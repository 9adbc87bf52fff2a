/*
 * Base type whose Id DataSourceRow takes as its row id.
 */
using System;

namespace SchLibGenerationTool.Controls.Grids
{
    public abstract class DataSourceItem
    {
        public Guid Id { get; protected set; }
    }
}

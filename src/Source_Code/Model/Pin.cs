using System;
using EDP;
using SchLibGenerationTool.Controls.Grids;
using SchLibGenerationTool.Model;

namespace SchLibGenerationTool.Source_Code.Model
{
    /// <summary>
    ///     A pin of the symbol, one row of the pin grid.
    /// </summary>
    public class Pin : DataSourceItem
    {
        public Pin()
        {
            Id = Guid.NewGuid();
        }

        public int Position { get; set; }

        public string GroupName { get; set; }

        public string Designator { get; set; }

        public string DisplayName { get; set; }

        public TPinElectrical ElectricalType { get; set; }

        public string Description { get; set; }

        public Sides Side { get; set; }

        /// <summary>
        ///     A copy of the pin, with the same id.
        /// </summary>
        public Pin Clone()
        {
            return (Pin) MemberwiseClone();
        }
    }
}

/*
 * Sort state for one property: the name is fixed at construction and the order starts Ascending.
 */
using System.Windows.Forms;

namespace SchLibGenerationTool.Controls.Grids
{
    public class SortInfo
    {
        public SortInfo( string propertyName )
        {
            PropertyName = propertyName;
            Order = SortOrder.Ascending;
        }

        public string PropertyName { get; private set; }

        public SortOrder Order { get; set; }
    }
}

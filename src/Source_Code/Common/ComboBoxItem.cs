using System.Collections.Generic;
using System.Linq;

namespace SchLibGenerationTool.Common
{
    /// <summary>
    ///     A value and the text a combo shows for it.
    /// </summary>
    public class ComboBoxItem
    {
        public object Value { get; set; }

        public string DisplayName { get; set; }
    }

    public static class ComboBoxItemExtensions
    {
        /// <summary>
        ///     Makes one item per value, shown by its name.
        /// </summary>
        public static List<ComboBoxItem> GetLocalizedComboBoxItemByEnumNames<T>(this IEnumerable<T> values)
        {
            return values.Select(m => new ComboBoxItem { Value = m, DisplayName = m.ToString() }).ToList();
        }
    }
}

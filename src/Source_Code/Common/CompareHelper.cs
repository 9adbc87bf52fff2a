namespace SchLibGenerationTool.Common
{
    /// <summary>
    ///     Settles comparisons that need no look at the values.
    /// </summary>
    public static class CompareHelper
    {
        /// <summary>
        ///     Compares two values when one or both are null or both are the same object.
        /// </summary>
        /// <param name="x">First value.</param>
        /// <param name="y">Second value.</param>
        /// <param name="result">The order, null first; 0 when not settled.</param>
        /// <returns>True when the order is settled.</returns>
        public static bool TryCompare(object x, object y, out int result)
        {
            result = 0;
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            if (x == null)
            {
                result = -1;
                return true;
            }

            if (y == null)
            {
                result = 1;
                return true;
            }

            return false;
        }
    }
}

using System;
using System.Collections.Generic;

namespace SchLibGenerationTool.Import
{
    public static class SplitHelper
    {
        /// <summary>
        ///     Splits text on CR LF, LF or CR, without the empty lines at its end.
        /// </summary>
        public static string[] SplitToLines(string text)
        {
            var lines = new List<string>(text.Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None));
            while (lines.Count > 0 && lines[lines.Count - 1].Length == 0)
            {
                lines.RemoveAt(lines.Count - 1);
            }

            return lines.ToArray();
        }
    }
}

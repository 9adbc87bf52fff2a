/*
 * Names a list of parsed lines, one LineValues per non-blank line.
 */
using System.Collections.Generic;

namespace SchLibGenerationTool.Import.ViewModel
{
    public class LineValuesCollection : List<LineValues>
    {
    }
}

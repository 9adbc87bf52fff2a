namespace SchLibGenerationTool.Source_Code.Model
{
    /// <summary>
    ///     A selected cell of the pin grid.
    /// </summary>
    public class Cell
    {
        public int RowIndex { get; set; }

        public int ColumnIndex { get; set; }

        public object Value { get; set; }
    }
}

namespace SchLibGenerationTool.Model
{
    /// <summary>
    ///     Sides of the component body a pin stands on, counter-clockwise from the top left.
    /// </summary>
    public enum Sides
    {
        Left,
        Bottom,
        Right,
        Top
    }
}

namespace SchLibGenerationTool.Model
{
    /// <summary>
    ///     How the pins are laid out around the component body.
    /// </summary>
    public enum PinLayoutStyles
    {
        SingleInLine,
        DualInLine,
        QuadSide,
        Connector,
        ConnectorZigZag,
        Manual
    }
}

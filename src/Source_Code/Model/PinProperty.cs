namespace SchLibGenerationTool.Model
{
    /// <summary>
    ///     Properties of a pin, in the order of the pin grid's columns.
    /// </summary>
    public enum PinProperty
    {
        Position,
        GroupName,
        Designator,
        DisplayName,
        ElectricalType,
        Description,
        Side
    }
}

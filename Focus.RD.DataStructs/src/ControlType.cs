namespace Focus.RD.DataStructs
{
    /// <summary>
    /// The kind of a control on a layout page: a text label or a body grid. No source gives their
    /// numbers: numbered in order.
    /// </summary>
    public enum ControlType
    {
        Label,
        BodyControl
    }
}

namespace DradeVel.DataStructs
{
    /// <summary>
    /// A document the new GST return's annexure leaves out (the procedure's second result).
    /// </summary>
    public class ExclusionData
    {
    }
}

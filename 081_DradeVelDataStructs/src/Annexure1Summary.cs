namespace DradeVel.DataStructs
{
    /// <summary>
    /// A row of the new GST return's annexure summary (the procedure's third result).
    /// </summary>
    public class Annexure1Summary
    {
    }
}

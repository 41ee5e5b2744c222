namespace DradeVel.DataStructs
{
    /// <summary>
    /// Results of the GST settings' saves: success is positive (their callers take 0 or less as a
    /// failure, -1 an error).
    /// </summary>
    public enum Return_Val
    {
        EOperationSuccess = 1
    }
}

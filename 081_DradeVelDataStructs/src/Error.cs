namespace DradeVel.DataStructs
{
    /// <summary>
    /// Error part of a multi-entity answer. Its members come with the callers that read them.
    /// </summary>
    public class Error
    {
    }
}

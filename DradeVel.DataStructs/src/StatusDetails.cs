
namespace DradeVel.DataStructs
{
    /// <summary>
    /// The outcome of a save: its message (Status) when done, or the error (null when done).
    /// </summary>
    public class StatusDetails
    {
        public string Status { get; set; }
        public Error error { get; set; }
    }
}

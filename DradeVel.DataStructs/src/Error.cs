namespace DradeVel.DataStructs
{
    /// <summary>
    /// Error part of a multi-entity answer: a short code ("Err04" database error, "Err05" no
    /// records) and its text.
    /// </summary>
    public class Error
    {
        public string Code { get; set; }
        public string Description { get; set; }
    }
}

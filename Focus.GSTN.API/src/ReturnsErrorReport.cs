namespace Focus.GSTN.API
{
    /// <summary>
    /// The error report of a return request's status ("PE" processed with errors, "ER" error):
    /// its code and description, as the GSTR-1 screen logs and shows them.
    /// </summary>
    public class ReturnsErrorReport
    {
        public string error_cd { get; set; }
        public string error_msg { get; set; }
    }
}

namespace Focus.GSTN.API
{
    /// <summary>
    /// The GST network's status of a return request: status_cd "P" processed, "PE" processed
    /// with errors, "IP" in progress, "ER" error.
    /// </summary>
    public class ReturnsGSTStatus
    {
        public string status_cd { get; set; }
        public string ack_num { get; set; }
        // the request's reference id and, on "PE"/"ER", its error report (015's GSTR-1 save reads them)
        public string reference_id { get; set; }
        public ReturnsErrorReport error_report { get; set; }
    }
}

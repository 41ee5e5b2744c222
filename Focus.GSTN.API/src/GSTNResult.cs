namespace Focus.GSTN.API
{
    /// <summary>
    /// A GST network call's outcome: the HTTP status, the answer's data and, when there is no data, the
    /// reason.
    /// </summary>
    public class GSTNResult<T>
    {
        public int HttpStatusCode { get; set; }
        public T Data { get; set; }
        public string Message { get; set; }
    }
}

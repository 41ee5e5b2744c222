namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// Return data
    /// </summary>
    public class ReturnData
    {
        /// <summary>
        /// Error Message
        /// </summary>
        public string ErrorMessage { get; set; }
        /// <summary>
        /// Success
        /// </summary>
        public bool Success { get; set; }
        /// <summary>
        /// Data
        /// </summary>
        public object[] Data { get; set; }
    }
}

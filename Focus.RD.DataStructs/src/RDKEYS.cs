namespace Focus.RD.DataStructs
{
    /// <summary>
    /// The keys under which the report screens keep values in the application properties.
    /// </summary>
    public class RDKEYS
    {
        /// <summary>
        /// The reports' loaded parameters (List of IdValuePair: report id, its parameters).
        /// </summary>
        public readonly string KEY_LOAD_REPORT_PARAMETER = "LoadReportParameter";
    }
}

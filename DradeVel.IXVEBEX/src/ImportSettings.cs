using System;

namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// Import and export settings for a scheduled job, including the database connection it uses.
    /// </summary>
    public class ImportSettings
    {
        /// <summary>
        /// Import Setting Id
        /// </summary>
        public int iSId { get; set; }

        /// <summary>
        /// Generation Type
        /// </summary>
        public int iGenerationType { get; set; }
        /// <summary>
        /// Schedular Type
        /// </summary>
        public int iSchedularType { get; set; }
        /// <summary>
        /// Schedular Time
        /// </summary>
        public string sSchedularTime { get; set; }
        /// <summary>
        /// Schedular Minutes
        /// </summary>
        public string sSchedularMinutes { get; set; }
        /// <summary>
        /// Data Import Type
        /// </summary>
        public int iImportType { get; set; }
        /// <summary>
        /// Import Delimiter
        /// </summary>
        public string sImportDelimiter { get; set; }
        /// <summary>
        /// Data Export Type
        /// </summary>
        public int iExportType { get; set; }
        /// <summary>
        /// Export Delimiter
        /// </summary>
        public string sExportDelimiter { get; set; }
        /// <summary>
        /// Data Source
        /// </summary>
        public string sDataSource { get; set; }
        /// <summary>
        /// Data Base Name
        /// </summary>
        public string sDataBaseName { get; set; }
        /// <summary>
        /// User Name
        /// </summary>
        public string sUserName { get; set; }
        /// <summary>
        /// Password
        /// </summary>
        public string sPassword { get; set; }
    }
}

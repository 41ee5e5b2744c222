using System;
using System.Runtime.Serialization;

namespace Focus.Company.DataStructs
{
    /// <summary>
    /// The failures of a database update (reindex, company creation), shown by wndErrorInfo.
    /// </summary>
    [Serializable, DataContract]
    public class ErrorInfo
    {
        [DataMember]
        public ErrorDetails[] Errors { get; set; }
    }
}

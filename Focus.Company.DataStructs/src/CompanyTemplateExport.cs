using System;
using System.Runtime.Serialization;

namespace Focus.Company.DataStructs
{
    /// <summary>
    /// One piece of a file the company service sends in pieces (a patch, a company's template or
    /// backup): the caller sends the offset it has reached, the service answers with the next
    /// piece (Buffer), the offset after it and the file's size; the file is complete when the
    /// offset reaches the size.
    /// </summary>
    [Serializable, DataContract]
    public class CompanyTemplateExport
    {
        [DataMember]
        public long OffSet { get; set; }

        [DataMember]
        public long fileSize { get; set; }

        [DataMember]
        public byte[] Buffer { get; set; }
    }
}

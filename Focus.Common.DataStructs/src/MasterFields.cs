/*
 * Carries the arguments of one request in a single serializable object: master type and language,
 * optional extra fields, page number and page size, a single master id and a filter string.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// A request for one page of a master type's masters (CommonMethods.GetMasterData).
    /// </summary>
    [Serializable, DataContract]
    public class MasterFields
    {
        [DataMember]
        public int MasterTypeId { get; set; }

        [DataMember]
        public int LanguageId { get; set; }

        [DataMember]
        public string ExtraFields { get; set; }

        [DataMember]
        public int CurrentPage { get; set; }

        [DataMember]
        public int RowsPerPage { get; set; }

        [DataMember]
        public int MasterId { get; set; }

        [DataMember]
        public string Filter { get; set; }
    }
}

/*
 * Identifies one company by id, code and name, with its accounting date held as an int.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class FCompany
    {
        /// <summary>
        /// An int like the other dates in these structures, not a DateTime.
        /// </summary>
        [DataMember]
        public int AccountingDate { get; set; }

        [DataMember]
        public string CompanyCode { get; set; }

        [DataMember]
        public int CompanyId { get; set; }

        [DataMember]
        public string CompanyName { get; set; }
    }
}

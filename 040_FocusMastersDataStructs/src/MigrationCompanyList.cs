using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A company of the older program picked for migration; its code names it to the migration
    /// checks (duplicate abbreviations, currencies) and their corrections.
    /// </summary>
    [Serializable, DataContract]
    public class MigrationCompanyList
    {
        [DataMember]
        public string CompanyCode { get; set; }
    }
}

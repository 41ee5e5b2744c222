using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Company.DataStructs
{
    /// <summary>
    /// The recent companies and remembered logins of this machine (ERPXML/FRecentCompanies.xml).
    /// </summary>
    [Serializable, DataContract]
    public class RecentCompanyWrapper
    {
        [DataMember]
        public List<RecentCompanyList> RecentCompanyList { get; set; }

        [DataMember]
        public List<RecentLoginDtls> RecentLoginList { get; set; }
    }
}

using System;
using System.Runtime.Serialization;

namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// A voucher a mobile user allocates to an employee in one step: the company, the voucher by type
    /// and number, the employee, the group pick and the priority (008's clsAssignedUsers.SaveAutoAllocationMobile).
    /// </summary>
    [Serializable, DataContract]
    public class AutoAllocationMobileSave
    {
        [DataMember]
        public int CompanyId { get; set; }

        [DataMember]
        public int Vouchertype { get; set; }

        [DataMember]
        public string sVoucherNo { get; set; }

        [DataMember]
        public int EmployeeId { get; set; }

        [DataMember]
        public string GroupPickId { get; set; }

        [DataMember]
        public string Priority { get; set; }
    }
}

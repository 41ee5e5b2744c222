/*
 * Holds one voided document line for a void adjustment: its product, unit, quantity, rate, gross,
 * remarks and employee, plus a checked flag.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.CoreTransaction.DataStructs
{
    [Serializable]
    public class VoidAdjustment
    {
        [DataMember] public string DocumentNo { get; set; }
        [DataMember] public int ProductId { get; set; }
        [DataMember] public string Product { get; set; }
        [DataMember] public string ProductName { get; set; }
        [DataMember] public int UnitId { get; set; }
        [DataMember] public string Unit { get; set; }
        [DataMember] public string UnitName { get; set; }
        [DataMember] public decimal Quantity { get; set; }
        [DataMember] public decimal Rate { get; set; }
        /// <summary>
        /// Gross is a stored value; this class does not compute it from Quantity and Rate.
        /// </summary>
        [DataMember] public decimal Gross { get; set; }
        [DataMember] public string VoidRemarks { get; set; }
        [DataMember] public int EmployeeId { get; set; }
        [DataMember] public string Employee { get; set; }
        [DataMember] public bool IsChecked { get; set; }
        /// <summary>
        /// TrnsactionId is a long, while every other id here is an int.
        /// </summary>
        [DataMember] public long TrnsactionId { get; set; }
        [DataMember] public int EmpAccountId { get; set; }
        /// <summary>
        /// EmpAccountCode is an int kept beside EmpAccountId, not a text code.
        /// </summary>
        [DataMember] public int EmpAccountCode { get; set; }
    }
}

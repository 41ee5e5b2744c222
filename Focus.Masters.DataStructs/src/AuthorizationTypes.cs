using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// Kind of an authorization flow, as mCore_Authorization_N.iAuthorizationType stores it.
    /// Masters flows are 1 (the master screens filter on type 1), transaction (purchase) flows 2
    /// (they alone read the year's tables), price book flows 3, forms 6 and quality control 7, as
    /// the code writes them; the masters flows filter on database fields and the transaction flows
    /// on the voucher tree, so Dbrecords and Voucher are those two. No source gives the workflow,
    /// budget and price matrix numbers, so they follow on.
    /// </summary>
    [Serializable, DataContract]
    public enum AuthorizationTypes
    {
        [EnumMember]
        Masters = 1,
        [EnumMember]
        MasterAuth = Masters,
        [EnumMember]
        Dbrecords = Masters,
        [EnumMember]
        Transaction = 2,
        [EnumMember]
        Transactions = Transaction,
        [EnumMember]
        Voucher = Transaction,
        [EnumMember]
        PurchaseAuth = Transaction,
        [EnumMember]
        PriceBookAuth = 3,
        [EnumMember]
        WorkFlow = 8,
        [EnumMember]
        BudgetWorkFlow = 9,
        [EnumMember]
        PriceMatrix = 10,
        [EnumMember]
        BudgetAuth = 11
    }
}

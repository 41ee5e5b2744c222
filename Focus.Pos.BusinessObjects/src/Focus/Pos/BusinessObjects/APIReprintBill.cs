/*
 * Search request and result for finding past transactions to reprint: the request carries
 * transaction filters, a user id, a count and a records-per-page size, and the result returns
 * ReprintBill rows or an error message.
 */
using System;
using System.Collections.Generic;
using Focus.Common.DataStructs;

namespace Focus.Pos.BusinessObjects
{
    [System.Serializable()]
    [System.Runtime.Serialization.DataContractAttribute()]
    public class SearchTransactionInput
    {
        public List<PosTransactionFilter> TransFilter { get; set; }
        public int UserId { get; set; }
        public string ErrorMsg { get; set; }
        public int Count { get; set; }
        public int RecordsPerPage { get; set; }
    }

    public class SearchTransactionAppResult
    {
        public List<ReprintBill> PosTransactions { get; set; }
        public string ErrorMsg { get; set; }
    }

   
}

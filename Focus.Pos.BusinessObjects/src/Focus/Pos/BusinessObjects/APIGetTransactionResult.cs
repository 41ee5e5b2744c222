/*
 * Request and response shapes for fetching a transaction: the request names the table, member,
 * product and KDS product ids, transaction and employees, plus unit and discount switches, and the
 * result returns the table allotment, member, products, home delivery details and the ordering and
 * waiting employees.
 */
using System.Collections.Generic;
using Focus.Common.DataStructs;

namespace Focus.Pos.BusinessObjects
{
    public class APIGetTransactionRequest
    {
        public string ErrorMessage { get; set; }
        public int TableId { get; set; }
        public MemberRecord Member  { get; set; }
        public List<int> ProductIds { get; set; }
        public List<int> KdsProductIds { get; set; }
        public long TransactionId { get; set; }
        public int EmployeeId { get; set; }
        public bool InputUnitsInTran { get; set; }
        public int CurrentOwnerEmp { get; set; }
        public bool CheckDiscountAllowedBySalemanAndWaiter { get; set; }
        /// <summary>
        /// TransIds is a single string, separate from the numeric TransactionId; nothing here keeps
        /// the two in step.
        /// </summary>
        public string TransIds { get; set; }
    }
    public class APIGetTransactionResult
    {
        public string ErrorMessage { get; set; }
        public TableAllotment TableAllotmentRes { get; set; }
        public MemberRecord MemberInfo { get; set; }
        public Product[] ProductResult { get; set; }
        public HomeDelivery HomeDeliveryInfo { get; set; }
        public EmployeeRecord OrderedEmp { get; set; }
        public EmployeeRecord WaiterInfo { get; set; }

    }
}

using System.Collections.Generic;

using Focus.CreditManagement.DataStructs;
using Focus.Common;
using Focus.Common.DataStructs;

namespace Focus.CreditManagement.BL
{
    /// <summary>
    /// Business contract for computing and posting interest on overdue customer balances. Unlike
    /// the other contracts here it carries no ServiceContract attribute, so WCF cannot expose it as
    /// an endpoint unless one is added. Most methods report failure through the ref error number
    /// and message rather than by throwing, so callers must check those after each call.
    /// PostInterestToCustomers reports partial failure the same way: lstFailedRows collects the
    /// rows that failed while the others are still posted, and strErrorMsg keeps only the last
    /// message. The due date travels as an int, not a DateTime, so every implementation and caller
    /// must agree on one integer date encoding. PostInterestToCustomers takes both LogId and
    /// iLogid, so check which one an implementation actually reads.
    /// </summary>
    public interface IPostInterest
    {
        /// <summary>
        /// Get Post Interest Detail for Interest Calculation
        /// </summary>
        /// <param name="iDueDate">Date</param>
        /// <param name="LogId"> LogId </param>
        /// <param name="ActionSrc">Action Source</param>
        /// <param name="bCustomerSelection">CustomerSelction</param>
        /// <param name="iCustomerId">CustomerId if Selected</param>
        /// <param name="iPostStatus">Post Status</param>
        /// <param name="iCompanyId">CompanyId for which detail is to fetched</param>
        /// <param name="iErrorNo">Error Code</param>
        /// <param name="strErrorMsg">Error Msg</param>
        /// <returns>Post Interest Detail</returns>
        PostInterestStruct[] GetPostInterestDetails(int iDueDate, int LogId, ActionSource ActionSrc,
           bool bCustomerSelection, int iCustomerId, short iPostStatus, int iCompanyId, ref int iErrorNo, ref string strErrorMsg);

        /// <summary>
        /// Posting Manual Interest
        /// </summary>
        /// <param name="arrPostInterestIds">Post Interest Ids</param>
        /// <param name="iCompanyId">CompanyId for post interest</param>
        /// <param name="iErrorNo">Error Code</param>
        /// <param name="strErrorMsg">Error Msg</param>
        void PostInterestForCustomers(List<IdNamePair> arrPostInterestIds, int iCompanyId, ref int iErrorNo, ref string strErrorMsg);

        /// <summary>
        /// Post Interest From Auto Process
        /// </summary>
        /// <param name="iCompanyId">CompanyId for post interest</param>
        /// <param name="iLoginId">LoginId </param>
        /// <param name="iLogId">LogId</param>
        /// <param name="iFinanceChargeTermId">Finance Charge Term Id</param>
        /// <param name="iUserId">UserId</param>
        /// <returns>true/false</returns>
        bool AutoPostInterestCalculation(int iCompanyId, int iLoginId, int iLogId, int iFinanceChargeTermId, int iUserId, bool bIsAutoPostInterest);

        /// <summary>
        /// Generate Invoice for Pending/Overpdue Interest
        /// </summary>
        /// <param name="iCompanyId">CompanyId for Posting Interest</param>
        /// <param name="LogId">LogId</param>
        /// <param name="ActionSrc">Action Source</param>
        /// <param name="arrPostInterestDet">Post Interest Dataset (Pending/OverDue)</param>
        /// <param name="lstFailedRows">List of rows which failed during Interest Posting</param>
        /// <param name="iLoginId">current LoginId</param>
        /// <param name="iLogid">Log(AuditTrail EntryId)</param>
        /// <param name="strErrorMsg">last error message</param>
        /// <returns>List of IdNamePair</returns>
        List<IdNamePair> PostInterestToCustomers(int iCompanyId, int LogId, ActionSource ActionSrc,
                    PostInterestStruct[] arrPostInterestDet, ref List<int> lstFailedRows, int iLoginId, int iLogid, ref string strErrorMsg);     
    }
}

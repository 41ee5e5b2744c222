/*
 * Defines the WCF service contract for point-of-sale day-in and day-out: saving the start and end
 * of a day, reading opening balance and voucher data, totalling POS voucher amounts, and checking
 * day-in, day-end and per-user end-of-day status. Most calls take bUserWise together with both
 * iUserId and iCounterId, and saves report errors through ref message and number arguments.
 */
using System;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.DataStructs;
using System.ServiceModel;

namespace Focus.CoreTransaction.BL
{
   [ServiceContract]
    public interface IDayInDayOut
   {
        [OperationContract]
        int SaveDayIn(DayInStruct objDayIn, bool bUserWise, int iUserId, int iCounterId, decimal dTempOpenBal, ref string strErrorMsg, ref int iErrorNo, int iComapnyId, int iLocationId);
        
        [OperationContract]
        bool SaveDayOut(EOD objDayEnd, bool bUserWise, int iUserId, int iCounterId, ref string strErrorMsg, ref int iErrorNo, int iComapnyId);
        
        [OperationContract]
        DayInStruct GetDayOutDetails(bool bUserWise, int iUserId, int iCounterId, int iOutletId, int iComapnyId, int iLocationId);

        [OperationContract]
        VoucherDetails[] GetPOSVoucherAmount(VoucherDetails[] objVoucherDetails, bool bUserWise, int iUserId, int iCounterId, long lClosingTransId, int iOutletId, int iFirstCashInId, int iPosVoucher, int iPreOrderVoucher, bool bCardWiseDtls, int iCompanyId, int iLocationId, ref string strErrorMsg);

        [OperationContract]
        DayInStruct GetOpeningBalAndVoucher(bool bUserWise, int iUserId, int iCounterId, int iOutletId, int iComapnyId, int iLocationId, ref string strErrorMsg);

        /// <summary>
        /// Nullable result, so callers must handle null as a third outcome besides true and false;
        /// the same holds for GetDayEndStatus.
        /// </summary>
        [OperationContract]
        Nullable<Boolean> GetDayInStatus(bool bUserWise, int iUserId, int iCounterId, int iCompanyId); 

        [OperationContract]
        Nullable<Boolean> GetDayEndStatus(bool bUserWise, int iUserId, int iCounterId, int iCompanyId);

        [OperationContract]
        string[] GetUserEODStatus(int iUserId, int iCounterId,int iCompanyId);
   }
}

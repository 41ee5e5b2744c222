using System;
using System.Collections.Generic;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.BL;
using Focus.CoreTransaction.DataStructs;

namespace Focus.Masters.Web
{
    /// <summary>
    /// The POS codes: 010's day-in and day-end, denominations, printer configuration and void adjustment
    /// screens, 004's login checks of the counter (ServiceType.POS, which PosService.svc opens on
    /// this class), 010's stock allocation of inwards and check of references, handed to
    /// Focus.CoreTransaction.BL for the session's company.
    /// </summary>
    public partial class MasterServices : IPosService
    {
        /// <summary>
        /// 004's login (user, counter, company): whether the counter is free of another user's
        /// open day (the day out flag and that user), and the other counter the POS user still
        /// has an open day on.
        /// </summary>
        private static Param ServeLoginChecks(Object[] arrParams)
        {
            int iUserId = Convert.ToInt32(arrParams[1]), iCounterId = Convert.ToInt32(arrParams[2]), iCompanyId = Convert.ToInt32(arrParams[3]);
            if ((CoreTransactionsMethods)arrParams[0] == CoreTransactionsMethods.CheckDayInUsebyCounter)
                return Compression.Convert(new Output { ReturnData = new DayInDayOut().GetUserEODStatus(iUserId, iCounterId, iCompanyId), Message = string.Empty });
            return Compression.Convert(new Output { ReturnData = new DayInDayOut().RestrictPosUserToLoginOnAnotherCounter(iUserId, iCounterId, iCompanyId), Message = string.Empty });
        }

        /// <summary>
        /// The parameters follow the code in the order the windows send them; an error comes back
        /// as the Message. Other codes go to the stock reconciliation's (MasterServices.StockReconciliation.cs).
        /// </summary>
        private static Param ServePos(Object[] arrParams, Common.DataStructs.Session objSession)
        {
            int iCompanyId = objSession.CompanyId;
            int iErrorNo = 0;
            string strErrorMsg = string.Empty;
            switch ((CoreTransactionsMethods)arrParams[0])
            {
                // wndDayIn: the opening balance and voucher of the day (user-wise, user, counter,
                // outlet, location); the day-in saved (day-in, user-wise, user, counter, the
                // opening balance kept, location): its id, 0 when not saved.
                case CoreTransactionsMethods.DayInGetDetails:
                    DayInStruct objDayIn = new DayInDayOut().GetOpeningBalAndVoucher(Convert.ToBoolean(arrParams[1]), Convert.ToInt32(arrParams[2]), Convert.ToInt32(arrParams[3]),
                        Convert.ToInt32(arrParams[4]), iCompanyId, Convert.ToInt32(arrParams[5]), ref strErrorMsg);
                    return Compression.Convert(new Output { ReturnData = objDayIn, Message = strErrorMsg ?? string.Empty });

                case CoreTransactionsMethods.DayInSave:
                    int iDayInId = new DayInDayOut().SaveDayIn((DayInStruct)arrParams[1], Convert.ToBoolean(arrParams[2]), Convert.ToInt32(arrParams[3]), Convert.ToInt32(arrParams[4]),
                        Convert.ToDecimal(arrParams[5]), ref strErrorMsg, ref iErrorNo, iCompanyId, Convert.ToInt32(arrParams[6]));
                    return Compression.Convert(new Output { ReturnData = iDayInId, Message = strErrorMsg ?? string.Empty, Status = iErrorNo });

                // wndDayEnd: the open day (user-wise, user, counter, outlet, location; the local
                // currency flag it sends last is not one the look-up takes), the takings by kind
                // (the day's vouchers, user-wise, user, counter, opening transaction, outlet,
                // first cash-in, POS and pre-order voucher types, card-wise, location), the card
                // amounts (user-wise, user, outlet, counter, opening transaction, code, voucher
                // type, POS and pre-order voucher types, location), the day-end saved (summary,
                // user-wise, user, counter: true when saved) and the outlet's sales fields for the
                // mall report (user, location, outlet, counter; Status -1 with no data). wndEODSummary
                // (which wndDayEnd opens) saves the day-end as DayEndInsert and asks the report's
                // fields as getEODExcelReportBytes, in those forms.
                case CoreTransactionsMethods.GetDayInDetailsForDayEnd:
                    DayInStruct objDayOut = new DayInDayOut().GetDayOutDetails(Convert.ToBoolean(arrParams[1]), Convert.ToInt32(arrParams[2]), Convert.ToInt32(arrParams[3]),
                        Convert.ToInt32(arrParams[4]), iCompanyId, Convert.ToInt32(arrParams[5]));
                    return Compression.Convert(new Output { ReturnData = objDayOut, Message = string.Empty });

                case CoreTransactionsMethods.GetTransactionAmounts:
                    VoucherDetails[] arrTakings = new DayInDayOut().GetPOSVoucherAmount((VoucherDetails[])arrParams[1], Convert.ToBoolean(arrParams[2]), Convert.ToInt32(arrParams[3]),
                        Convert.ToInt32(arrParams[4]), Convert.ToInt64(arrParams[5]), Convert.ToInt32(arrParams[6]), Convert.ToInt32(arrParams[7]), Convert.ToInt32(arrParams[8]),
                        Convert.ToInt32(arrParams[9]), Convert.ToBoolean(arrParams[10]), iCompanyId, Convert.ToInt32(arrParams[11]), ref strErrorMsg);
                    return Compression.Convert(new Output { ReturnData = arrTakings, Message = strErrorMsg ?? string.Empty });

                case CoreTransactionsMethods.GetCardTransactionAmounts:
                    List<CardWiseAmount> lstCards = new DayInDayOut().GetCardWiseAmounts(Convert.ToBoolean(arrParams[1]), Convert.ToInt32(arrParams[2]), Convert.ToInt32(arrParams[3]),
                        Convert.ToInt32(arrParams[4]), Convert.ToInt64(arrParams[5]), Convert.ToInt32(arrParams[6]), Convert.ToInt32(arrParams[7]), Convert.ToInt32(arrParams[8]),
                        Convert.ToInt32(arrParams[9]), iCompanyId, ref strErrorMsg, Convert.ToInt32(arrParams[10]));
                    return Compression.Convert(new Output { ReturnData = lstCards, Message = strErrorMsg ?? string.Empty });

                case CoreTransactionsMethods.SaveDayEndInfo:
                case CoreTransactionsMethods.DayEndInsert:
                    bool bDayOut = new DayInDayOut().SaveDayOut((EOD)arrParams[1], Convert.ToBoolean(arrParams[2]), Convert.ToInt32(arrParams[3]), Convert.ToInt32(arrParams[4]),
                        ref strErrorMsg, ref iErrorNo, iCompanyId);
                    return Compression.Convert(new Output { ReturnData = bDayOut, Message = strErrorMsg ?? string.Empty, Status = iErrorNo });

                case CoreTransactionsMethods.GetOutletTotSalesAtEODReportValue:
                case CoreTransactionsMethods.getEODExcelReportBytes:
                    string[] arrFields = new DayInDayOut().GetSalesNetAmtWithoutGST(Convert.ToInt32(arrParams[1]), Convert.ToInt32(arrParams[2]), Convert.ToInt32(arrParams[3]),
                        Convert.ToInt32(arrParams[4]), iCompanyId, ref strErrorMsg, ref iErrorNo);
                    return Compression.Convert(new Output { ReturnData = arrFields, Message = strErrorMsg ?? string.Empty, Status = iErrorNo });

                // wndDenominations: the currency's denominations.
                case CoreTransactionsMethods.GetDenominationDetails:
                    List<DenominationStruct> lstDenominations = new DayInDayOut().GetDenominalDetByCurrency(Convert.ToInt32(arrParams[1]), iCompanyId, ref strErrorMsg);
                    return Compression.Convert(new Output { ReturnData = lstDenominations, Message = strErrorMsg ?? string.Empty });

                // wndPrinterConfiguration: the configurations, templates and menus; the header
                // saved with the ids deleted ("4,9"); one row deleted.
                case CoreTransactionsMethods.GetAllPrinterConfigurations:
                    Dictionary<int, object> dicConfig = new POSPrinterConfiguration().GetPosPrinterConfiguration(ref strErrorMsg, iCompanyId);
                    return Compression.Convert(new Output { ReturnData = dicConfig, Message = strErrorMsg ?? string.Empty });

                case CoreTransactionsMethods.SetPrinterConfig:
                    bool bSaved = new POSPrinterConfiguration().SavePosPrinterConfiguration((PrinterConfigHeader)arrParams[1], Convert.ToString(arrParams[2]), ref strErrorMsg, iCompanyId);
                    return Compression.Convert(new Output { ReturnData = bSaved, Message = strErrorMsg ?? string.Empty });

                case CoreTransactionsMethods.DeletePrinterConfig:
                    bool bDeleted = new POSPrinterConfiguration().DeletePosPrinterConfiguration(Convert.ToInt32(arrParams[1]), ref strErrorMsg, iCompanyId);
                    return Compression.Convert(new Output { ReturnData = bDeleted, Message = strErrorMsg ?? string.Empty });

                // wndVoidAdjustment: the void lines of the POS voucher between two dates; the
                // lines adjusted marked checked.
                case CoreTransactionsMethods.GetVoidTransactions:
                    List<VoidAdjustment> lstVoid = new POSVoidAdjustments().GetVoidAdjustmentItems(Convert.ToInt32(arrParams[1]), Convert.ToInt32(arrParams[2]), Convert.ToInt32(arrParams[3]),
                        ref strErrorMsg, iCompanyId);
                    return Compression.Convert(new Output { ReturnData = lstVoid, Message = strErrorMsg ?? string.Empty });

                case CoreTransactionsMethods.PostVoidTransaction:
                    bool bChecked = new POSVoidAdjustments().UpdatetVoidAdjustmentVoucherStatus((List<long>)arrParams[1], ref strErrorMsg, iCompanyId);
                    return Compression.Convert(new Output { ReturnData = bChecked, Message = strErrorMsg ?? string.Empty });

                // wndStockAllocationInwards: the inward voucher types; the lines of the search
                // (filters, tag, voucher types, allocated/unallocated/all); the allocations saved
                // (lines, tag): true with no message when saved.
                case CoreTransactionsMethods.GetVoucher:
                    List<int> lstVoucherTypes = new CoreTransaction.BL.CoreTransaction().InwardVoucherTypes(iCompanyId, ref strErrorMsg);
                    return Compression.Convert(new Output { ReturnData = lstVoucherTypes, Message = strErrorMsg ?? string.Empty });

                case CoreTransactionsMethods.FillReallocation:
                    List<Reallocation> lstLines = new CoreTransaction.BL.CoreTransaction().SearchReallocation(iCompanyId, (List<IdNamePair>)arrParams[1], Convert.ToInt32(arrParams[2]),
                        Convert.ToString(arrParams[3]), Convert.ToInt32(arrParams[4]), ref strErrorMsg);
                    return Compression.Convert(new Output { ReturnData = lstLines, Message = strErrorMsg ?? string.Empty });

                case CoreTransactionsMethods.AllocateStock:
                    bool bAllocated = new CoreTransaction.BL.CoreTransaction().UpdateReallocation(iCompanyId, (List<Reallocation>)arrParams[1], Convert.ToInt32(arrParams[2]), ref strErrorMsg);
                    return Compression.Convert(new Output { ReturnData = bAllocated, Message = strErrorMsg ?? string.Empty });

                // wndCheckReferences: the references the year's check procedure lists (a list).
                case CoreTransactionsMethods.CheckReferences:
                    IList<CheckReferences> lstReferences = new CoreTransaction.BL.CoreTransaction().CheckReferences(iCompanyId, ref strErrorMsg);
                    return Compression.Convert(new Output { ReturnData = lstReferences, Message = strErrorMsg ?? string.Empty });

                default:
                    return ServeStockReconciliation(arrParams, objSession);
            }
        }
    }
}

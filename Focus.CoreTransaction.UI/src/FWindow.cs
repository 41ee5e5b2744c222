/*
 * Turns a numeric window-type id into a newly built transaction window and returns it as a plain
 * object, or null when nothing should be shown. Open covers the full set of window types.
 * AlertOpen covers only the PDC conversion and PDC details windows, and for the details window it
 * can hand over an extra payload. Several ids share one window class and differ only in the
 * allocation or screen type passed to its constructor. The windows built around wndAssignedUsers,
 * wndAssignedUsersQuantitywise, wndBankDeposit and wndChequeDiscounting set bShowScreen while
 * being built, and a false value turns into a null result.
 */
using Focus.Common.DataStructs;
using Focus.CoreTransaction.BusinessObjects;
using Focus.CoreTransaction.DataStructs;
using Focus.Transactions.UI.VoucherPopups;
using System.Windows;
namespace Focus.CoreTransaction.UI
{
    public class FWindow
    {
        /// <summary>
        /// arrActionId is passed unchanged to every window that takes action ids. The switch uses
        /// only iTypeId, and any id without a case returns null.
        /// </summary>
        public object Open(int iType, int iTypeId, string strMenuName, int[] arrActionId)
        {
            switch (iTypeId)
            {
                case (int)TransWindowTypes.PDCConversion:
                    return new wndPDCConversion(arrActionId);
                case (int)TransWindowTypes.BankReconciliation:
                    // The same window serves bank reconciliation and cheque clearance; only the
                    // ScreenTypeId passed in tells the two apart (see the ChequeClearance case
                    // below).
                    return new wndBankReconciliation(ScreenTypeId.BankReconciliation, arrActionId);
                case (int)TransWindowTypes.PrinterConfiguration:
                    return new wndPrinterConfiguration(); 
                case (int)TransWindowTypes.BudgetPlan:

                    return new wndBudgetPlan(arrActionId);
                case (int)TransWindowTypes.BRSImport:

                    return new wndBRSImport(arrActionId);
                case (int)TransWindowTypes.ChequeClearance:
                    return new wndBankReconciliation(ScreenTypeId.ChequeClearance, arrActionId);
                case (int)TransWindowTypes.AssignUsers:
                    // A null return here means the window itself chose not to open, so the caller
                    // gets nothing to display.
                    wndAssignedUsers objfrm1 = new wndAssignedUsers(AllocationType.UserOutlet, arrActionId);
                    if (objfrm1.bShowScreen)
                        return objfrm1;
                    else
                        return null;
                case (int)TransWindowTypes.AllocteStock:
                    wndAssignedUsers objfrm2 = new wndAssignedUsers(AllocationType.StockToActualUser, arrActionId);
                    if (objfrm2.bShowScreen)
                        return objfrm2;
                    else
                        return null;
                case (int)TransWindowTypes.AssignDelegates:
                    wndAssignedUsers objfrm4 = new wndAssignedUsers(AllocationType.UserDelegate, arrActionId);
                    if (objfrm4.bShowScreen)
                        return objfrm4;
                    else
                        return null;
                case (int)TransWindowTypes.StockReconciliation:
                    return new wndStockReconciliation(arrActionId);
                case (int)TransWindowTypes.DayIn:
                    return new wndDayIn();
                case (int)TransWindowTypes.DayEnd:

                    // The outlet, counter and user ids are read from application properties
                    // through GlobalPref at the moment of the call. A property that was never set
                    // converts to 0.
                    return new wndDayEnd(false, GlobalPref.OutletID, GlobalPref.CounterID, GlobalPref.UserId);
                
                case (int)TransWindowTypes.PDCVoucherDetailsGrid:
                    return new wndPDCVoucherDetailsGrid(arrActionId);
                case (int)TransWindowTypes.UserDelegates:
                    // This case and AssignDelegates use the same window class with different
                    // allocation types: UserOutletDelegate here, UserDelegate there.
                    wndAssignedUsers objfrmUser = new wndAssignedUsers(AllocationType.UserOutletDelegate, arrActionId);
                    if (objfrmUser.bShowScreen)
                        return objfrmUser;
                    else
                        return null;
                case (int)TransWindowTypes.SalesMens:
                    wndAssignedUsers objfrm5 = new wndAssignedUsers(AllocationType.Customer, arrActionId);
                    if (objfrm5.bShowScreen)
                        return objfrm5;
                    else
                        return null;
                case (int)TransWindowTypes.AllStockProduct:
                    // This uses the same UserOutlet allocation as AssignUsers, but builds the
                    // quantity-wise window instead, so each id picks its window class as well as
                    // its allocation type.
                    wndAssignedUsersQuantitywise objfrmAll = new wndAssignedUsersQuantitywise(AllocationType.UserOutlet, arrActionId);
                    if (objfrmAll.bShowScreen)
                        return objfrmAll;
                    else
                        return null;
                case (int)TransWindowTypes.AllocateStockProduct:
                    wndAssignedUsersQuantitywise objfrm6 = new wndAssignedUsersQuantitywise(AllocationType.StockToActualUser, arrActionId);
                    if (objfrm6.bShowScreen)
                        return objfrm6;
                    else
                        return null;
                case (int)TransWindowTypes.UserSalesMensStockProduct:
                    wndAssignedUsersQuantitywise objfrm7 = new wndAssignedUsersQuantitywise(AllocationType.UserSalesMan, arrActionId);
                    if (objfrm7.bShowScreen)
                        return objfrm7;
                    else
                        return null;
                case (int)TransWindowTypes.UserDelegatesstockProduct:
                    wndAssignedUsersQuantitywise objfrm8 = new wndAssignedUsersQuantitywise(AllocationType.UserDelegate, arrActionId);
                    if (objfrm8.bShowScreen)
                        return objfrm8;
                    else
                        return null;
                case (int)TransWindowTypes.UserMngrDelegatesstockProduct:
                    wndAssignedUsersQuantitywise objfrm9 = new wndAssignedUsersQuantitywise(AllocationType.UserOutletDelegate, arrActionId);
                    if (objfrm9.bShowScreen)
                        return objfrm9;
                    else
                        return null;
                case (int)TransWindowTypes.SalesMensStockProduct:
                    wndAssignedUsersQuantitywise objfrm10 = new wndAssignedUsersQuantitywise(AllocationType.Customer, arrActionId);
                    if (objfrm10.bShowScreen)
                        return objfrm10;
                    else
                        return null;
                case (int)TransWindowTypes.UserCashCountersStockProduct:
                    wndAssignedUsersQuantitywise objfrmCounter = new wndAssignedUsersQuantitywise(AllocationType.UserCashCounter, arrActionId);
                    if (objfrmCounter.bShowScreen)
                        return objfrmCounter;
                    else
                        return null;
                case (int)TransWindowTypes.BankDeposit:
                    // Unlike most cases, this window takes no action ids, only the bank-deposit
                    // screen type. It still reports through bShowScreen whether it should be
                    // shown.
                    wndBankDeposit objfrm11 = new wndBankDeposit(ScreenTypeId.VoucherEntryBankDeposit);
                    if (objfrm11.bShowScreen)
                        return objfrm11;
                    else
                        return null;

                case (int)TransWindowTypes.ChequeDiscounting:
                    wndChequeDiscounting objfrm12 = new wndChequeDiscounting();
                    if (objfrm12.bShowScreen)
                        return objfrm12;
                    else
                        return null;

                case (int)TransWindowTypes.MoveScreen:
                    return new wndMove();
                case (int)TransWindowTypes.AutoAdjust:
                    return new wndAutoAdjust();
                case (int)TransWindowTypes.StockAllocationInwards:
                    return new wndStockAllocationInwards(arrActionId);
                case (int)TransWindowTypes.ProductMRP:
                    // ProductMRP reuses the quantity-wise allocation window with its own
                    // allocation type, under the same null-on-hide rule.
                    wndAssignedUsersQuantitywise objform13 = new wndAssignedUsersQuantitywise(AllocationType.ProductMRP, arrActionId);
                    if (objform13.bShowScreen)
                        return objform13;
                    else
                        return null;
                case (int)TransWindowTypes.CheckDisputeReferences:
                    return new wndCheckReferences(arrActionId);
                //To Delete the reservation voucher  
                case (int)TransWindowTypes.DeleteReservationVoucher:                   
                    return new wndReservationDelete();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Handles only two ids. Other ids return null, including ones that Open supports. Param is
        /// forwarded only to the PDC details window.
        /// </summary>
        public object AlertOpen(int iType, int iTypeId, string strMenuName, int[] arrActionId, object Param)
        {
            switch (iTypeId)
            {
                case (int)TransWindowTypes.PDCConversion:
                    return new wndPDCConversion(arrActionId);

                case (int)TransWindowTypes.PDCVoucherDetailsGrid:
                    wndPDCVoucherDetailsGrid _wndPDCDetails = new wndPDCVoucherDetailsGrid(arrActionId);
                    // Param is assigned only when it is non-null, so a null Param leaves the list
                    // the window set up for itself.
                    if(Param !=null)
                        _wndPDCDetails.m_lstPDCDtls = Param;
                    return _wndPDCDetails;
                default:
                    return null;
            }
        }
    }
}

/*
 * Builds and returns the screen object for a menu or alert entry. Open switches on a numeric
 * voucher type: listed utility types get a fixed window, and any other type becomes either a
 * transaction home screen or a transaction entry window, depending on the caller's rights array.
 * OpenAlert uses the transaction id carried in the alert payload to choose between the home screen
 * and a window preloaded with that document.
 */
using System;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.Transactions.UI.VoucherPopups;
using Focus.Transactions.UI.VoucherTypeActions;

namespace Focus.Transactions.UI
{
    public class FVWindow
    {
        /// <summary>
        /// Every path returns an object for the caller to host. Types 3 and 5 both give the resync
        /// window, 213 and 214 share the VAT input grid with different constructor flags, and 231
        /// returns null.
        /// </summary>
        public object Open(int iVoucherType, string strMenuName, int[] arrActionArray)
        {
            switch (iVoucherType)
            {
                case 1:
                    return new wndRePostVouchers();
                case 2:
                    return new wndEraseAll(arrActionArray);
                case 3:
                    return new wndReSyncMissingVouchers();
                case 4:
                    return new wndDocumentOrder();
                case 108:
                    return new wndDefineChequeSeries();
                case 109:
                    return new grdCancelCheque();
                case 5:
                    return new wndReSyncMissingVouchers();
                case 6:
                    return new grdAdjustExchange();
                case 7:
                    return new wndTransferBalToPnL();
                case 8:
                    return new wndRepostCogs();
                case 9:
                    return new wndEDI();
                case 149:
                    return new wndGenerateEDI();
                case 213:
                    return new grdVATInput();
                case 214:
                    return new grdVATInput(true);
                case 215:
                    return new wndPendingLinkStatus();
                case 144:
                    return new wndProductLabel();
                case 147:
                    return new wndSkidDefinition();
                case 230:
                    return new AuditLogManual();
                case 231:
                    return null;
                case 160:
                    return new wndCurrentRate();
                case 163:
                    return new wndCartonRFIDGenerator();
                case 164:
                    return new wndHoldUnholdStock();
                default:
                    // With no rights array there is nothing to test, so an empty WPF Grid is
                    // returned in place of a transaction screen.
                    if (arrActionArray == null) return new System.Windows.Controls.Grid();
                    // Holding the read permission right, or having user id 1, opens the home
                    // screen. For example, rights {2, ReadPermission} pass; rights without it, for
                    // any other user, fall through to the entry window below.
                    if (arrActionArray.Where(p => p == (int) FControls.SecurityRights.ReadPermission).ToArray().Length > 0 || GlobalPref.iUserId == 1)
                    {
                        var f = new wndTransactionHome(iVoucherType, arrActionArray)
                        {
                            Title = strMenuName
                        };
                        return f;
                    }
                    var wnd = new wndTransactions()
                    {
                        VoucherType = iVoucherType,
                        SecurityRights = arrActionArray,
                        Title = strMenuName,
                    };
                    // The entry window is reset once VoucherType and SecurityRights are set, so
                    // the reset sees both.
                    wnd.ResetScreen(true, true);
                    return wnd;
            }
        }
        /// <summary>
        /// obj must be an object[] with the transaction id at index 0 and an AlertPurpose at index
        /// 1; any other shape throws an invalid cast or index error here.
        /// </summary>
        public async System.Threading.Tasks.Task<object> OpenAlert(int iType, int iTypeId, string strMenuName, int[] arrActionId, object obj)
        {

            // Only when both ids are zero is nothing opened; a nonzero iType alone still goes on.
            if (iTypeId == 0 && iType == 0)
            {
                return null;
            }

            AlertPurpose eActionPurpose = (AlertPurpose)(((object[])obj)[1]);

            int iTransId = ((int)((object[])obj)[0]);

            if (iTransId == 0)
            {
                // Transaction id 0 means no specific document, so the home screen for the voucher
                // type opens in the mode selected by the extra byte argument of 1.
                return new wndTransactionHome(iTypeId, arrActionId, Convert.ToByte(1)) { Title = strMenuName };
            }
            else
            {
                var objTran = new wndTransactions();
                // The document is loaded by voucher id and awaited before the rights are assigned,
                // so the caller gets a window with the document already shown.
                await objTran.ShowDocAsync(iTypeId, iTransId, Focus.Transactions.DataStructs.LoadTransactionBy.VoucherId);
                objTran.SecurityRights = arrActionId;
                return objTran;
            }
        }
    }
}

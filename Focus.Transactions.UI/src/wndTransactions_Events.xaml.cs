/*
 * Loads the transaction held in m_objTrans into the voucher window. It first resolves the user's
 * cached rights and then sets the status panel in objVoucherMode, using two user-name and
 * authorizer lookups that run in parallel. It then snapshots each body row, builds the
 * account-to-post and appropriation maps and fills the header and footer. For transfer vouchers it
 * folds the paired rows into one half before the grid is drawn. Last, it locks certain fields for
 * cheque-derived vouchers. The order matters because later steps rely on row indexes and amounts
 * set by earlier ones.
 */
using System;
using Task = System.Threading.Tasks.Task;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Data;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;
using System.Security;
using FControls;
using Focus.Common.UI;
using Focus.Masters.DataStructs;
using Focus.Printing.UI;
using Focus.Masters.UI;
using Focus.Security.DataStructs;
using System.Threading.Tasks;
using System.Windows.Interop;

namespace Focus.Transactions.UI
{
    public partial class wndTransactions : System.Windows.Controls.Grid, ITabMdi, ITabClose
    {

        private void grdBody_LostFocus(object sender, RoutedEventArgs e)
        {
        }


        /// <summary>
        /// Does nothing when there is no body data; otherwise it writes window state, grid contents
        /// and the status panel. It can stop early, after resetting the screen, when the user lacks
        /// the view right on another user's voucher.
        /// </summary>
        private async Task DisplayTransaction()
        {

            int i;


            // Returning here leaves every field, list and control unchanged.
            if (m_objTrans.BodyData == null)
            {
                return;
            }


            // Rights are looked up only once and kept in m_arrSecurityRights. The first permission
            // in the application's "Menu" property whose menu type is transaction and whose type
            // id equals the voucher type supplies them. If nothing matches, the field stays null,
            // which the view check further down treats as having no rights.
            if (m_arrSecurityRights == null)
            {
                // A voucher type of 0 means none is set yet, so the header's type is used for both
                // the permission match and the later transfer checks.
                if (m_iVoucherType == 0)
                {
                    m_iVoucherType = m_objTrans.Header.VoucherType;
                }

                DetailedMenuPermission[] arrPerm =
                    ((DetailedMenuPermission[]) System.Windows.Application.Current.Properties["Menu"]).Where(p =>
                        p.MenuType == (int) MenuType.Transact && p.TypeId == Convert.ToInt32(m_iVoucherType)).ToArray();

                if (arrPerm.Length != 0)
                {
                    m_arrSecurityRights = arrPerm[0].ActionId;
                }
            }


            // The grid only grows here and never shrinks. For example, with 12 grid rows and 15
            // body rows the grid becomes 15 rows and is rebound; with 20 grid rows nothing
            // happens.
            if (m_objTrans.BodyData.Length > grdBody.GridRows)
            {
                grdBody.GridRows = m_objTrans.BodyData.Length;
                grdBody.DataBind();
            }


            // Loading is not an edit, so both dirty flags are cleared before any controls are
            // filled.
            m_bDirty = false;
            m_bBodyDirty = false;

            // A header id of 0 means the voucher has not been saved, so the audit fields are
            // blanked and no server lookups are made.
            if (m_objTrans.Header.HeaderId == 0)
            {
                objVoucherMode.VoucherMode = VoucherMode.New;
                objVoucherMode.Createdby = string.Empty;
                objVoucherMode.Createdtime = string.Empty;
                objVoucherMode.Editedby = string.Empty;
                objVoucherMode.Editedtime = string.Empty;
            }
            else
            {
                // A voucher entered by someone else can be opened only by user id 1 or by a user
                // whose rights list holds action id 218. Otherwise the screen is reset and the
                // method returns before any data is shown.
                if (m_objTrans.Header.EnteredBy != GlobalPref.iUserId && GlobalPref.iUserId != 1)
                {
                    if (m_arrSecurityRights == null || m_arrSecurityRights.Where(p => p == 218).ToArray().Length == 0)
                    {
                        FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNoViewRights"), "Focus9",
                            MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        await ResetScreen(true, true, false);
                        return;
                    }
                }

                m_iTime = m_objTrans.Header.CreatedTime;

                // The four flags are built from account rows only. bAuthorized stays true only if
                // every account row is Authorized; bRejected, bStopped and bPartial become true if
                // any one row has that status. For example, rows Authorized and Rejected give
                // bAuthorized false, bRejected true and bPartial true.
                bool bAuthorized = true;
                bool bRejected = false;
                bool bStopped = false;
                bool bPartial = false;

                for (int n = 0; n < m_objTrans.BodyData.Length; n++)
                {
                    if (m_objTrans.BodyData[n].RowType == _RowType.Account)
                    {
                        if (m_objTrans.BodyData[n].AuthStatus == _AuthStatus.Rejected)
                        {
                            bRejected = true;
                        }

                        if (bAuthorized && m_objTrans.BodyData[n].AuthStatus != _AuthStatus.Authorized)
                        {
                            bAuthorized = false;
                        }

                        if (m_objTrans.BodyData[n].AuthStatus == _AuthStatus.Stopped)
                        {
                            bStopped = true;
                        }

                        if (m_objTrans.BodyData[n].AuthStatus == _AuthStatus.Authorized)
                        {
                            bPartial = true;
                        }
                    }
                }

                // Both requests are started before either is awaited, so they run at the same
                // time. Their position in this list fixes which result is which later on.
                var lstServerData = new List<Task<Output>>();


                IdNamePair[] arrUsers;


                // The id array lists the creator first and the modifier second, so arrUsers[0] and
                // arrUsers[1] follow that order.
                lstServerData.Add(
                    global::Focus.Conn.Connection.CallServeRequestAsync(ServiceType.Security,
                        new object[]
                        {
                            SecurityMethods.GetUserName,
                            new int[] {m_objTrans.Header.EnteredBy, m_objTrans.Header.ModifiedBy},
                            GlobalPref.strSessionId
                        }));

                lstServerData.Add(
                    GlobalPref.CallServeRequestAsync(new object[]
                        {TransMethods.GetTemplateAuthPreferenceUsers, m_objTrans.Header.HeaderId}));

                // Task.WhenAll returns results in list order, so arrOut[0] is the user-name reply
                // and the authorizer reply is the second task.
                Output[] arrOut = await Task.WhenAll(lstServerData);

                arrUsers = (IdNamePair[]) arrOut[0].ReturnData;

                // A draft turns on autosave and marks the last body row as already saved. For
                // example, with 8 rows m_iLastSaveIndex becomes 7.
                if (m_objTrans.Header.Flags.Draft)
                {
                    objVoucherMode.VoucherMode = VoucherMode.Draft;

                    m_bAutoSave = true;

                    m_iLastSaveIndex = m_objTrans.BodyData.Length - 1;
                }

                else
                {
                    // The chain is checked in this order: the Suspended flag, then any stopped
                    // row, then the rejected cases, split on whether rows are authorized, then
                    // Authorized when every account row is authorized, and otherwise Partial. For
                    // example, rows Authorized and Rejected give PartialRejected, and rows
                    // Authorized and Pending give Partial. With no account rows, bAuthorized stays
                    // true and the result is Authorized.
                    objVoucherMode.VoucherMode =
                        m_objTrans.Header.Flags.Suspended ? VoucherMode.Suspended :
                        bStopped ? VoucherMode.Stopped :
                        bRejected ? bAuthorized ? VoucherMode.Partial
                        : bPartial ? VoucherMode.PartialRejected :
                        VoucherMode.Rejected : bAuthorized ? VoucherMode.Authorized : VoucherMode.Partial;

                    m_bAutoSave = false;
                }

                // The dates are formatted through Date with the user's calendar type and the times
                // through the Time cast, joined by a space.
                objVoucherMode.Createdby = arrUsers[0].Name;
                objVoucherMode.Createdtime = new Date(m_objTrans.Header.CreatedDate, GlobalPref.CalType) +
                                             " " + (Time) m_objTrans.Header.CreatedTime;

                // Edited-by and edited-time are set only when the modified stamp differs from the
                // created stamp. A modifier whose ID is 0 or less is shown as an empty name.
                if (m_objTrans.Header.ModifiedDate != m_objTrans.Header.CreatedDate ||
                    m_objTrans.Header.ModifiedTime != m_objTrans.Header.CreatedTime)
                {
                    objVoucherMode.Editedby = arrUsers[1].ID <= 0 ? "" : arrUsers[1].Name;
                    objVoucherMode.Editedtime = new Date(m_objTrans.Header.ModifiedDate, GlobalPref.CalType) +
                                                " " + (Time) m_objTrans.Header.ModifiedTime;
                }

                // The close-link button shows the action opposite to the current link status, or
                // "Partial". Any other status leaves the button text empty.
                rbnTrans.SetButtonText("btn_CloseLink",
                    m_objTrans.Header.LinkStatus == LinkStatus.Open
                        ? GlobalPref.GetResourceValueResx("CloseLink")
                        : m_objTrans.Header.LinkStatus == LinkStatus.Closed
                            ? GlobalPref.GetResourceValueResx("OpenLink")
                            : m_objTrans.Header.LinkStatus == LinkStatus.Partial
                                ? GlobalPref.GetResourceValueResx("Partial")
                                : String.Empty);

                // Both authorizer fields are cleared first, so a voucher with no authorization
                // users shows blanks and not values from a voucher loaded earlier.
                objVoucherMode.NextAuth = "";
                objVoucherMode.PrevAuth = "";

                // "API" is the default for any source not listed in the switch below.
                string strSource = "API";

                switch (m_objTrans.Header.Source)
                {
                    case VoucherSource.Desktop:
                        strSource = "Desktop";
                        break;

                    case VoucherSource.Web:
                        strSource = "Web";
                        break;

                    case VoucherSource.PurchaseFooterVoucher:
                        strSource = "From Purchase";
                        break;

                    case VoucherSource.TriggeredVoucher:
                        strSource = "Trigger";
                        break;

                    case VoucherSource.RecurringVoucher:
                        strSource = "Recurring Journal";
                        break;

                    case VoucherSource.ReversingJournal:
                        strSource = "Reverse entry";
                        break;

                    case VoucherSource.MobileVoucher:
                        strSource = "Mobile";
                        break;

                    case VoucherSource.ExportVoucher:
                        strSource = "Link";
                        break;

                    case VoucherSource.LCVoucher:
                        strSource = "LC";
                        break;

                    case VoucherSource.ImportVoucher:
                        strSource = "Import";
                        break;

                    case VoucherSource.ChequeReturnExpense:
                        strSource = "Cheque return";
                        break;
                }


                // This task has already finished because of the WhenAll above, so reading Result
                // does not block.
                Output objOutput = lstServerData[1].Result;
                if (objOutput.ReturnData != null)
                {
                    IdNamePair[] arrAuths = (IdNamePair[]) objOutput.ReturnData;

                    if (arrAuths != null && arrAuths.Length != 0)
                    {
                        string strAuthNames = string.Empty;
                        // Entries with ID 0 name the next authorizers and entries with ID 1 name
                        // the previous ones. Each group is joined with commas and no trailing
                        // comma; for example, two names A and B give "A,B".
                        var arrTemp = arrAuths.Where(p => p.ID == 0).ToArray<IdNamePair>();
                        for (int j = 0; j < arrTemp.Length; j++)
                        {
                            strAuthNames += arrTemp[j].Name;
                            if (j != arrTemp.Length - 1)
                                strAuthNames += ",";
                        }

                        objVoucherMode.NextAuth = strAuthNames;

                        strAuthNames = string.Empty;

                        arrTemp = arrAuths.Where(p => p.ID == 1).ToArray<IdNamePair>();

                        for (int j = 0; j < arrTemp.Length; j++)
                        {
                            strAuthNames += arrTemp[j].Name;
                            if (j != arrTemp.Length - 1)
                                strAuthNames += ",";
                        }

                        objVoucherMode.PrevAuth = strAuthNames;
                    }
                }

                // The count is shown as plain text with no formatting.
                objVoucherMode.PrintCount = m_objTrans.Header.PrintCount.ToString();

                // Each bill status maps to a resource string. Any value not listed maps to an
                // empty string.
                String strStatus = m_objTrans.Header.BillStatus == BillStatus.Paid
                    ? GlobalPref.GetResourceValueResx("Paid")
                    : m_objTrans.Header.BillStatus == BillStatus.Unpaid
                        ? GlobalPref.GetResourceValueResx("Unpaid")
                        : m_objTrans.Header.BillStatus == BillStatus.Partial
                            ? GlobalPref.GetResourceValueResx("Partial")
                            : m_objTrans.Header.BillStatus == BillStatus.NotSet
                                ? GlobalPref.GetResourceValueResx("NotSet")
                                : String.Empty;

                objVoucherMode.BillStatus = strStatus;
                objVoucherMode.Source = strSource;

                // For any status other than Unpaid, the bill-wise references are fetched and up to
                // three names are appended to the status. For example, Paid with bills X, Y, Z and
                // W shows "Paid X,Y,Z...", and with one bill X it shows "Paid X".
                if (m_objTrans.Header.BillStatus != BillStatus.Unpaid)
                {
                    Output objOut = await GlobalPref.CallServeRequestAsync(new object[]
                    {
                        TransMethods.GetBillWiseDetails, m_objTrans.Header.HeaderId, false
                    });


                    if (objOut != null && objOut.ReturnData != null)
                    {
                        var arrBills = objOut.ReturnData as IdNamePair[];

                        if (arrBills.Length != 0)
                        {
                            string billdata = String.Empty;

                            for (int k = 0; k < arrBills.Length; k++)
                            {
                                // Reaching a fourth entry adds the ellipsis and stops, so at most
                                // three names are ever listed.
                                if (k == 3)
                                {
                                    billdata += "...";
                                    break;
                                }

                                if (k > 0)
                                {
                                    billdata += ",";
                                }


                                billdata += arrBills[k].Name;
                            }


                            objVoucherMode.BillStatus = strStatus + " " + billdata;
                        }
                    }
                }
            }

            // The list is rebuilt with one entry per body row, in body order. Because this happens
            // before the transfer step trims BodyData, entry i matches the row as loaded from the
            // server.
            m_lstLoadedData.Clear();

            i = 0;
            while (i < m_objTrans.BodyData.Length)
            {
                LoadedData objRD = new LoadedData();
                objRD.BodyId = m_objTrans.BodyData[i].BodyId;
                objRD.transactionId = m_objTrans.BodyData[i].TransactionId;
                objRD.Flags = m_objTrans.BodyData[i].Flags;
                objRD.LocalCurrency = m_objTrans.BodyData[i].LocalCurrencyData;
                objRD.AuthStatus = m_objTrans.BodyData[i].AuthStatus;
                objRD.OrigAmt = m_objTrans.BodyData[i].OrigAmount;
                objRD.ExchRate = m_objTrans.BodyData[i].ExchangeRate;

                // Quantity, product, set, POS, QC, bin and batch values are recorded only for
                // sales-type vouchers whose row carries sales data. The batch id is recorded only
                // when a batch is present.
                if (m_bSalesType && m_objTrans.BodyData[i].Sales != null)
                {
                    objRD.Quantity = m_objTrans.BodyData[i].Sales.BaseQuantity;
                    objRD.Product = m_objTrans.BodyData[i].Sales.Product;
                    objRD.SetId = m_objTrans.BodyData[i].Sales.SetId;
                    objRD.POSData = m_objTrans.BodyData[i].Sales.POSData;
                    objRD.QCStat = m_objTrans.BodyData[i].Sales.QCStatus;
                    objRD.Bins = m_objTrans.BodyData[i].Sales.BinsData;

                    if (m_objTrans.BodyData[i].Sales.BatchNo != null)
                    {
                        objRD.BatchId = m_objTrans.BodyData[i].Sales.BatchNo.BatchId;
                    }
                }

                m_lstLoadedData.Add(objRD);            

                i++;
            }

            // k1 holds the index of the latest account row; posting and flow-down rows after it
            // are tied to that index. t starts again from the account row at each flow-down
            // group in the voucher.
            int k1 = 0;
            i = 0;

            // The pass runs in row order, so each post row and flow-down group attaches to the
            // account row most recently seen above it.
            while (i < m_objTrans.BodyData.Length)
            {
                if (m_objTrans.BodyData[i].RowType == _RowType.Account)
                {
                    k1 = i;
                }

                else if (m_objTrans.BodyData[i].RowType == _RowType.Post)
                {
                    // Each pair maps the owning account row's index to the Book of this posting
                    // row.
                    m_lstAccoutToPost.Add(new IdNamePair(k1, m_objTrans.BodyData[i].Book));
                }

                else if (m_objTrans.BodyData[i].RowType == _RowType.FlowDown &&
                         m_objTrans.BodyData[i - 1].RowType != _RowType.FlowDown)
                {
                    int j = i;

                    List<IdNamePair> lstTAG = new List<IdNamePair>();
                    // The tag list starts with the account row's own tag and absolute amount, and
                    // the total t starts from that amount too. For example, an account of -100
                    // followed by flow-downs of 30 and 20 gives the entries (tag,100), (tag,30),
                    // (tag,20) and t = 150.
                    lstTAG.Add(new IdNamePair(m_objTrans.BodyData[k1].FATag,
                        System.Math.Abs(m_objTrans.BodyData[k1].OriginalAmounts[0])));
                    decimal t = System.Math.Abs(m_objTrans.BodyData[k1].OriginalAmounts[0]);

                    do
                    {
                        if (m_objTrans.BodyData[j].RowType == _RowType.FlowDown)
                        {
                            lstTAG.Add(new IdNamePair(m_objTrans.BodyData[j].FATag,
                                System.Math.Abs(m_objTrans.BodyData[j].OriginalAmounts[0])));
                            t += System.Math.Abs(m_objTrans.BodyData[j].OriginalAmounts[0]);
                        }

                        j++;
                    } while (j < m_objTrans.BodyData.Length && m_objTrans.BodyData[j].RowType != _RowType.Account);

                    m_lstAppropriation.Add(new IdNamePair(k1, lstTAG.ToArray()));

                    decimal chk;
                    // The account row's first amount is overwritten with the group total. Because
                    // of this, the grid later shows the combined amount and not the account's own
                    // share.
                    m_objTrans.BodyData[k1].OriginalAmounts[0] = chk = t;

                    // With m_bNegative, the new total in slot 0 is negated. Otherwise slot 0 keeps
                    // the positive total and slot 1 is negated instead.
                    if (m_bNegative)
                        m_objTrans.BodyData[k1].OriginalAmounts[0] *= -1;
                    else
                        m_objTrans.BodyData[k1].OriginalAmounts[1] *= -1;
                }

                // Reservations are gathered from every row that has one, whatever its row type.
                if (m_objTrans.BodyData[i].Sales != null && m_objTrans.BodyData[i].Sales.Reservation != null)
				{
				    m_arrOldReservations.Add(m_objTrans.BodyData[i].Sales.Reservation);	
				}

                i++;
            }

				// The document number is assigned only when it differs from the text box.
				if (txtDocNo.Text != m_objTrans.Header.DocNo)
				{
                    txtDocNo.Text = m_objTrans.Header.DocNo;
				}
            dtDate.Date = m_objTrans.Header.Date;

				// The date-change handling is awaited before DisplayHeader, so the loaded header
				// values are applied after anything the date change sets.
				await ImplementDocDateChange();

            DisplayHeader(m_objTrans.Header, m_objTrans.HeaderExtra, m_objTrans.HeaderDocs);

            i = 0;

            // Each footer field takes the first footer entry that matches it. The match is by
            // field name when pasting from the clipboard and by ColMap otherwise. A field with no
            // match keeps its current text and accounts.
            while (i < m_lstFooterFields.Count)
            {
                if (m_objTrans.Footer != null && m_objTrans.Footer.Length != 0)
                {
                    if (m_bPasteFromClipboard)
                    {
                        FooterData[] arrFData = m_objTrans.Footer.Where(p => p.FieldName == m_lstFooterFields[i].FieldName).ToArray();
                        if (arrFData.Length != 0)
                        {
                            m_lstFooterFields[i].TextControl.FText = arrFData[0].Input.ToString();
                            if (m_lstFooterFields[i].CtrlAcc1 != null)
                            {
                                m_lstFooterFields[i].CtrlAcc1.SelectedID = arrFData[0].Account1;
                            }
                            if (m_lstFooterFields[i].CtrlAcc2 != null)
                            {
                                m_lstFooterFields[i].CtrlAcc2.SelectedID = arrFData[0].Account2;
                            }
                        }
                    }
                    else
                    {
                        FooterData[] arrFData = m_objTrans.Footer.Where(p => p.ColMap == m_lstFooterFields[i].ColMap).ToArray();
                        if (arrFData.Length != 0)
                        {
                            m_lstFooterFields[i].TextControl.FText = arrFData[0].Input.ToString();
                            if (m_lstFooterFields[i].CtrlAcc1 != null)
                            {
                                m_lstFooterFields[i].CtrlAcc1.SelectedID = arrFData[0].Account1;
                            }
                            if (m_lstFooterFields[i].CtrlAcc2 != null)
                            {
                                m_lstFooterFields[i].CtrlAcc2.SelectedID = arrFData[0].Account2;
                            }
                        }
                    }
                }
                i++;
            }


            List<Int32> lstIssueWH = new List<Int32>();
            // A transfer keeps only its account rows and treats them as two halves, where row i
            // pairs with row i + half. The second half takes the links, stock release,
            // reservation, allocation, BodyId and TransactionId of its partner. For example, with
            // 6 rows, row 3 takes row 0's ids.
            if (FConvert.IsItTransfer(m_iVoucherType))
            {
                m_objTrans.BodyData = m_objTrans.BodyData.Where(p => p.RowType == _RowType.Account).ToArray();
                List<TransBody> lstData = m_objTrans.BodyData.ToList();

                int iCount = lstData.Count;

                i = 0;

                for (i = 0; i < iCount / 2; i++)
                {
                    lstData[iCount / 2 + i].Links = lstData[i].Links;
                    lstData[iCount / 2 + i].Sales.StockToRelease = lstData[i].Sales.StockToRelease;

                    lstData[iCount / 2 + i].Sales.Reservation = lstData[i].Sales.Reservation;

                    lstData[iCount / 2 + i].Sales.RelAllocation = lstData[i].Sales.RelAllocation;

                    lstData[iCount / 2 + i].BodyId = lstData[i].BodyId;

                    lstData[iCount / 2 + i].TransactionId = lstData[i].TransactionId;
                }

                i = 0;

                // The sign of the first row's quantity decides which half's bins are negated and
                // which list each half goes to. For example, if it is negative, both halves' bins
                // go into separate lists: the first half is negated and goes to m_lstBins, and the
                // second half goes to m_lstBins2. Each entry's ID is the row's position within its
                // half, and its Tag holds copies made after the negation step.
                for (i = 0; i < iCount; i++)
                {
                    if (m_objTrans.BodyData[i].Sales.BinsData != null)
                    {
                        if (i < (iCount / 2))
                        {
                            if (m_objTrans.BodyData[0].Sales.Quantity <= 0)
                            {
                                for (int j = 0; j < m_objTrans.BodyData[i].Sales.BinsData.Length; j++)
                                {
                                    BinsQuantity objTemp = m_objTrans.BodyData[i].Sales.BinsData[j];
                                    objTemp.Quantity *= -1;
                                }
                            }

                            IdNamePair objTP = new IdNamePair();
                            objTP.ID = i;

                            if (m_objTrans.BodyData[i].Sales.BinsData != null && m_objTrans.BodyData[i].Sales.BinsData.Length != 0)
                            {
                                BinsQuantity[] arrBQ = new BinsQuantity[m_objTrans.BodyData[i].Sales.BinsData.Length];
                                for (int j = 0; j < m_objTrans.BodyData[i].Sales.BinsData.Length; j++)
                                {
                                    arrBQ[j] = new BinsQuantity(m_objTrans.BodyData[i].Sales.BinsData[j]);               
                                }

                                objTP.Tag = arrBQ;

                                if (m_objTrans.BodyData[0].Sales.Quantity <= 0)
                                {
                                    m_lstBins.Add(objTP);
                                }
                                else
                                {
                                    m_lstBins2.Add(objTP);
                                }
                            }
                        }

                        else
                        {
                            if (m_objTrans.BodyData[0].Sales.Quantity > 0)
                            {
                                for (int j = 0; j < m_objTrans.BodyData[i].Sales.BinsData.Length; j++)
                                {
                                    BinsQuantity objTemp = m_objTrans.BodyData[i].Sales.BinsData[j];
                                    objTemp.Quantity *= -1;
                                }
                            }

                            IdNamePair objTP = new IdNamePair();
                            // The index is shifted back by half, so a second-half row shares its
                            // ID with its first-half partner; with 6 rows, row 4 gets ID 1.
                            objTP.ID = i - iCount / 2;

                            if (m_objTrans.BodyData[i].Sales.BinsData != null && m_objTrans.BodyData[i].Sales.BinsData.Length != 0)
                            {
                                BinsQuantity[] arrBQ = new BinsQuantity[m_objTrans.BodyData[i].Sales.BinsData.Length];
                                for (int j = 0; j < m_objTrans.BodyData[i].Sales.BinsData.Length; j++)
                                {
                                    arrBQ[j] = new BinsQuantity(m_objTrans.BodyData[i].Sales.BinsData[j]);
                                }

                                objTP.Tag = arrBQ;

                                if (m_objTrans.BodyData[0].Sales.Quantity < 0)
                                {
                                    m_lstBins2.Add(objTP);
                                }
                                else
                                {
                                    m_lstBins.Add(objTP);
                                }
                            }

                        }
                    }
                }

                i = 0;

                // The issue-side InvTag values are saved from the first half before that half is
                // removed, so they can be written back to the grid after display.
                while (i < m_objTrans.BodyData.Length / 2)
                {
                    lstIssueWH.Add(m_objTrans.BodyData[i].InvTag);

                    i++;
                }

                // Only the second half of the rows stays to be displayed. When the first row's
                // quantity is zero or less, the kept rows' quantity and alternate quantity are
                // negated. For example, -5 becomes 5.
                lstData.RemoveRange(0, m_objTrans.BodyData.Length / 2);

                if (m_objTrans.BodyData[0].Sales.Quantity <= 0)
                {
                    i = 0;

                    while (i < lstData.Count)
                    {
                        lstData[i].Sales.Quantity *= -1;
                        lstData[i].Sales.AlternateQuantity *= -1;

                        i++;
                    }
                }

                m_objTrans.BodyData = lstData.ToArray();
            }

            // The wait cursor covers only the body display and is restored when the using block
            // ends.
            using (new OverrideCursor(Cursors.Wait))
            {
                await DisplayBodyData(m_objTrans.BodyData, 0, m_bInwardsDoc, CallingDisplayFrom.LoadTransaction,
                    LinkField.NA, 0);
            }


            // For warehouse-managed transfers, each row's saved issue warehouse is written into
            // its column. The cell-leave handler is then called as if the user had left that cell.
            // lstIssueWH holds one value per remaining row, so index i lines up.
            if (FConvert.IsItTransfer(m_iVoucherType) && FConvert.IsItWMS(m_iVoucherType))
            {
                if (m_iIssueWHCol > 0)
                {

                    for (i = 0; i < m_objTrans.BodyData.Length; i++)
                    {
                        grdBody.SetCellText(i, (Int32) m_iIssueWHCol, lstIssueWH[i], false);
                        grdBody_CellLeave(this.grdBody, new FControls.FGrid.CellLeaveEventArgs(i, m_iIssueWHCol, null, ""));

                    }
                }
            }


            // The progress-complete handler is called directly with null event args once display
            // has finished.
            ObjProgLoad_OnProgressComplated(this, null);

            // The mask keeps the high byte of the voucher type. For example, 0x1305 & 0xFF00 gives
            // 0x1300, which matches the first test.
            if ((m_iVoucherType & 0xFF00) == 0x1300 ||
                (m_iVoucherType & 0xFF00) == 0x1200)
            {
                // Vouchers flagged FromPDC or ChequeReturn get their amount, code and currency
                // columns locked. An index of 0 or less means the column is absent. When there is
                // no currency column, the DRCR option is disabled instead.
                if (m_objTrans.Header.Flags.FromPDC || m_objTrans.Header.Flags.ChequeReturn)
                {
                    if (m_iAmountCol > 0)
                        grdBody.Columns[m_iAmountCol].ReadOnly = true;
                    if (m_iCodeCol > 0)
                        grdBody.Columns[m_iCodeCol].ReadOnly = true;
                    if (m_iCurrencyCol > 0)
                        grdBody.Columns[m_iCurrencyCol].ReadOnly = true;
                    else
                    {
                        i = 0;

                        while (i < m_lstHeaderFields.Count)
                        {
                            if (m_lstHeaderFields[i].FieldId == 10) // 10 for DRCR
                            {
                                (m_lstHeaderFields[i].Control as FControls.FOptionControl).IsEnabled =
                                    false;

                                break;
                            }

                            i++;
                        }
                    }

                    // The exchange-rate header box is made read-only only when its index is above
                    // 0.
                    if (m_iHeaderExchangeIndex > 0)
                    {
                        (m_lstHeaderFields[m_iHeaderExchangeIndex].Control as FControls.FTextBox).IsReadOnly =
                            true;
                    }

                    i = 0;

                    // Only the first cheque-number field found is locked, and only if its control
                    // is an FTextBox.
                    while (i < m_lstHeaderFields.Count)
                    {
                        if (m_lstHeaderFields[i].FieldName == "sChequeNo" || m_lstHeaderFields[i].FieldName == "ChequeNo")
                        {

                            if (m_lstHeaderFields[i].Control is FTextBox)
                            {
                                (m_lstHeaderFields[i].Control as FControls.FTextBox).IsReadOnly = true;
                            }

                            break;
                        }

                        i++;
                    }

                    i = 0;

                    // The first header field with id 4 has its option control disabled, and the
                    // search stops there.
                    while (i < m_lstHeaderFields.Count)
                    {
                        if (m_lstHeaderFields[i].FieldId == 4)
                        {
                            (m_lstHeaderFields[i].Control as FControls.FOptionControl).IsEnabled = false;

                            break;
                        }

                        i++;
                    }
                }
            }
            // The cached unit data is cleared once loading has finished.
            m_arrUnitData = null;
        }

    }
}

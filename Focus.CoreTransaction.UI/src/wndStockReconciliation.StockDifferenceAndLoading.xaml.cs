/*
 * Reconciles counted physical stock against the stock the system holds, binds the resulting rows
 * to grdStockReconciliation, and builds transaction header and body objects from those rows.
 * CalculateStockDifferenceUsingBins has the server compute the differences. ShowStockDifference
 * computes them locally from physical and system arrays, appending to the shared m_lstStockRecDet
 * list. It resolves product and inventory-tag ids through master lookups and calls
 * LoadAvailableStock for system quantities. LoadStock lists system stock with no physical count,
 * so each difference is the negated system quantity. When nothing remains to show, the grid gets a
 * single empty row, and rdoAllItems chooses between all rows and only rows whose difference is
 * nonzero.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using FControls;
using Focus.Printing.UI;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.Common;
using Focus.Transactions.DataStructs;
using Focus.Conn;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.UI;

namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// Interaction logic for wndStockReconciliation.xaml
    /// </summary>
    public partial class wndStockReconciliation : Grid
    {
        /// <summary>
        /// Sends the advanced filter to the server, which returns finished reconciliation rows. The
        /// result is bound in full, bound as only its nonzero differences, or replaced by one empty
        /// row together with an error or information message.
        /// </summary>
        private void CalculateStockDifferenceUsingBins()
        {
            try
            {
                Output objOutput = Connection.CallServeRequest(ServiceType.CoreTransactions, CoreTransactionsMethods.StockDifferenceByBins, objFilterAdv.FilterString);
                // The as cast yields null when ReturnData is null or of another type, and that
                // case goes to the else branch.
                StockReconciliationDetails[] arrStockReconDet = objOutput.ReturnData as StockReconciliationDetails[];

                if (arrStockReconDet != null && arrStockReconDet.Length != 0)
                {
                    if (arrStockReconDet.Length != 0)
                    {
                        if (rdoAllItems.IsChecked == true)
                            grdStockReconciliation.DataSource = arrStockReconDet;
                        else
                        {
                            // Keeps only unbalanced rows. For example, differences 5, 0 and -2
                            // leave two rows.
                            StockReconciliationDetails[] arrStockRecDetToShow = arrStockReconDet.Where(p => p.Difference != 0M).ToArray();

                            // If every row balances, one blank StockReconciliationDetails is bound
                            // so the grid still has a row to display.
                            if (arrStockRecDetToShow.Length != 0)
                                grdStockReconciliation.DataSource = arrStockRecDetToShow;
                            else
                                grdStockReconciliation.DataSource = new StockReconciliationDetails[] { new StockReconciliationDetails() };
                        }                        
                    }
                    else
                        grdStockReconciliation.DataSource = new StockReconciliationDetails[] { new StockReconciliationDetails() };
                }
                else
                {
                    // A nonzero Status is treated as a server failure and its message is shown. A
                    // zero status with no rows means the filter matched nothing.
                    if ((int)objOutput.Status != 0)
                    {
                        grdStockReconciliation.DataSource = new StockReconciliationDetails[] { new StockReconciliationDetails() };
                        FMessageBox.Show(objOutput.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    else
                    {
                        grdStockReconciliation.DataSource = new StockReconciliationDetails[] { new StockReconciliationDetails() };
                        FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNoData_SR").ToString(),
                                       GlobalPref.GetResourceValueResx("msgInformationHead").ToString(),
                                       MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a failed conversion, is reported in a message box, and
                // the grid keeps whatever it had.
                FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Builds one row for each distinct product, tag, batch and bin key in the physical rows.
        /// It sums the physical quantity for the key, resolves the product and tag ids, gets the
        /// system quantity and appends the row to m_lstStockRecDet. A key already in that list,
        /// including rows added by earlier calls, is skipped, so duplicate import lines are counted
        /// once as a total.
        /// </summary>
        private void ShowStockDifference(StockDetails[] arrPhyStockDet, StockDetails[] arrFocusStockDet, StockDetails[] objProdDet, BatchBinType BBT)
        {
            try
            {
                string strErrorMsg = string.Empty;
                // Numbers only the rows this call adds, starting from 1.
                Int32 iSeqNo = 0;

                foreach (StockDetails objPhysicalStock in arrPhyStockDet)
                {
                    // Lines with both code and name empty, such as blank import lines, are
                    // ignored.
                    if (!((objPhysicalStock.ProductCode == string.Empty) && (objPhysicalStock.ProductName == string.Empty)))
                    {
                        // A key matches when the product code (if non-empty) or the name (if
                        // non-empty) matches, the tag matches by code or by name, and batch and
                        // bin are equal. Only the first physical line of each key gets past this
                        // check.
                        if (!m_lstStockRecDet.Exists(p => (((objPhysicalStock.ProductCode != string.Empty && p.ProductCode == objPhysicalStock.ProductCode) || (objPhysicalStock.ProductName != string.Empty && p.ProductName == objPhysicalStock.ProductName))
                                                        && (p.InvTagCode == objPhysicalStock.InvTagCode || p.InvTagName == objPhysicalStock.InvTagName))
                                                        && (p.BatchNo == objPhysicalStock.BatchNo) && (p.Bin == objPhysicalStock.Bin)))
                        {
                            // Adds up every physical line sharing the key. For example, two lines
                            // for the same product, tag, batch and bin with 4 and 6 give 10.
                            decimal dPhysicalStock = arrPhyStockDet.Where(p => (((objPhysicalStock.ProductCode != string.Empty && p.ProductCode == objPhysicalStock.ProductCode) || (objPhysicalStock.ProductName != string.Empty && p.ProductName == objPhysicalStock.ProductName))
                                                                    && (p.InvTagCode == objPhysicalStock.InvTagCode || p.InvTagName == objPhysicalStock.InvTagName))
                                                                    && (p.BatchNo == objPhysicalStock.BatchNo) && (p.Bin == objPhysicalStock.Bin)).Sum(p => p.Quantity);

                            // Takes the tag id from the first system row with the same key.
                            // FirstOrDefault yields 0 when there is none, and that triggers the
                            // master lookup further down.
                            Int32 iInvTagIDPhy = arrFocusStockDet.Where(p => ((p.ProductCode == objPhysicalStock.ProductCode || p.ProductName == objPhysicalStock.ProductName)
                                                                        && (p.InvTagCode == objPhysicalStock.InvTagCode || p.InvTagName == objPhysicalStock.InvTagName))
                                                                        && (p.BatchNo == objPhysicalStock.BatchNo) && (p.Bin == objPhysicalStock.Bin)).Select(p => p.InvTagId).FirstOrDefault();

                            string[] SerialNumber = arrPhyStockDet.Where(obj => obj.ProductCode == objPhysicalStock.ProductCode).Select(obj => obj.SNo).ToArray();

                            // Uses the product id of the first system row matching by code or by
                            // name, or 0 if no row matches.
                            Int32 iProductId = arrFocusStockDet.Where(p => p.ProductCode == objPhysicalStock.ProductCode
                                                                    || p.ProductName == objPhysicalStock.ProductName).Select(p => p.ProductId).FirstOrDefault();

                            // The boolean comes from cmbExistingField: selected value 0 passes
                            // false, any other value passes true.
                            if (iProductId <= 0) // Check with ProductCode or ProductName
                            {
                                iProductId = Convert.ToInt32(Connection.CallServeRequest(ServiceType.Masters, MastersMethods.GetExistingMasterIdBN, objPhysicalStock.ProductName, objPhysicalStock.ProductCode,
                                                                        "mCore_Product", Convert.ToInt32(cmbExistingField.SelectedValue) == 0 ? false : true).ReturnData);
                            }

                            // Repeats the lookup with the flag inverted, so both fields are tried.
                            // If both lookups fail, the line is dropped without a message.
                            if (iProductId <= 0) // Check other field
                            {
                                iProductId = Convert.ToInt32(Connection.CallServeRequest(ServiceType.Masters, MastersMethods.GetExistingMasterIdBN, objPhysicalStock.ProductName, objPhysicalStock.ProductCode,
                                                                        "mCore_Product", Convert.ToInt32(cmbExistingField.SelectedValue) == 0 ? true : false).ReturnData);
                            }

                            // Only lines with a resolved product id reach the grid.
                            if (iProductId > 0)
                            {
                                // When the system rows gave no tag id, the inventory-type
                                // preference selects the master type. The tag is then looked up by
                                // code when cmbInvTagField is 0 or by name when it is 1. If the
                                // preference is not positive, the id stays 0.
                                if (iInvTagIDPhy <= 0)
                                {
                                    Int32 iInvTypeID = global::Focus.TranSettings.DataStructs.Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Inventory, (int)PreferenceItems.Inventory.InventoryType);

                                    if (iInvTypeID > 0)
                                    {
                                        MasterTypeId eInvTypeID = (MasterTypeId)iInvTypeID;
                                        eInvTypeID.ToString();

                                        if (Convert.ToInt32(cmbInvTagField.SelectedValue) == 0) // CODE
                                        {
                                            iInvTagIDPhy = Convert.ToInt32(Connection.CallServeRequest(ServiceType.Masters, MastersMethods.SearchMasterIdBySingleField,
                                                                            objPhysicalStock.InvTagCode, false, iInvTypeID).ReturnData);
                                        }
                                        else if (Convert.ToInt32(cmbInvTagField.SelectedValue) == 1) // NAME
                                        {
                                            iInvTagIDPhy = Convert.ToInt32(Connection.CallServeRequest(ServiceType.Masters, MastersMethods.SearchMasterIdBySingleField,
                                                                           objPhysicalStock.InvTagName, true, iInvTypeID).ReturnData);
                                        }
                                    }
                                }

                                // Incremented only for rows actually added, so the numbers stay
                                // consecutive.
                                iSeqNo = iSeqNo + 1;
                                decimal dFocusStock = default(decimal);

                                // Without batch or bin tracking, the system quantity is requested
                                // from the server per product and tag as of the filter date.
                                // Otherwise it is summed from arrFocusStockDet over the same key.
                                if (BBT == BatchBinType.None)
                                {
                                    dFocusStock = LoadAvailableStock(iProductId, objPhysicalStock.InvTagCode, ref strErrorMsg, objPhysicalStock.InvTagName);
                                }
                                else
                                    dFocusStock = arrFocusStockDet.Where(p => ((p.ProductCode == objPhysicalStock.ProductCode || p.ProductName == objPhysicalStock.ProductName)
                                                                        && (p.InvTagCode == objPhysicalStock.InvTagCode || p.InvTagName == objPhysicalStock.InvTagName))
                                                                        && (p.BatchNo == objPhysicalStock.BatchNo) && (p.Bin == objPhysicalStock.Bin)).Sum(p => p.Quantity);

                                // Difference is physical minus system: physical 10 against system
                                // 12 gives -2. Code or name is filled according to
                                // cmbExistingField and cmbInvTagField, with the other left blank.
                                // Batch, expiry and bin are kept only when their check boxes are
                                // ticked.
                                m_lstStockRecDet.Add(new StockReconciliationDetails
                                {
                                    SNo = iSeqNo.ToString(),
                                    ProductId = iProductId,
                                    ProductCode = Convert.ToInt32(cmbExistingField.SelectedValue) == 0 ? objPhysicalStock.ProductCode : "",
                                    ProductName = Convert.ToInt32(cmbExistingField.SelectedValue) == 0 ? "" : objPhysicalStock.ProductName,
                                    PhysicalStock = dPhysicalStock,
                                    FocusQuantity = dFocusStock,
                                    Difference = dPhysicalStock - dFocusStock,
                                    InvTagId = iInvTagIDPhy,
                                    InvTagCode = Convert.ToInt32(cmbInvTagField.SelectedValue) == 0 ? objPhysicalStock.InvTagCode : "",
                                    InvTagName = Convert.ToInt32(cmbInvTagField.SelectedValue) == 0 ? "" : objPhysicalStock.InvTagName,
                                    UnitName = objPhysicalStock.UnitName,
                                    BatchNo = (chkByBatch.IsChecked == true) ? objPhysicalStock.BatchNo : "",
                                    Bin = (chkByBin.IsChecked == true) ? objPhysicalStock.Bin : "",
                                    ExpiryDate = (chkByBatch.IsChecked == true) ? objPhysicalStock.ExpiryDate : 0,
                                });
                            }
                        }
                    }
                }

                // strErrorMsg is set only by LoadAvailableStock, for an invalid session, so it is
                // shown once after the loop rather than once per row.
                if (strErrorMsg != string.Empty)
                {
                    FMessageBox.Show(strErrorMsg, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                }


                // All-items mode shows the rows page by page.
                if (rdoAllItems.IsChecked == true)
                {
                    if (m_lstStockRecDet.Count != 0)
                    {
                        // The page count rounds up, and the decimal cast avoids integer division.
                        // For example, 45 rows at 20 per page give 2.25, which becomes 3 pages.
                        int iNoOfPages = (int)Math.Ceiling(m_lstStockRecDet.Count / (decimal)m_iRowsPerPage);
                        fpageNavigation.TotalPage = Convert.ToUInt32(iNoOfPages);

                        // Binds only the rows PageImport returns for page 1.
                        List<StockReconciliationDetails> lstStockRecOnFillDet = PageImport(1);

                        grdStockReconciliation.DataSource = lstStockRecOnFillDet.ToArray();
                    }
                    else
                    {
                        grdStockReconciliation.DataSource = new StockReconciliationDetails[] { new StockReconciliationDetails() };
                        ResetPublicVariables();
                    }
                }
                else
                {
                    // Nonzero-difference mode binds every unbalanced row at once, without paging.
                    StockReconciliationDetails[] arrStockRecDetToShow = m_lstStockRecDet.Where(p => p.Difference != 0M).ToArray();

                    if (arrStockRecDetToShow.Length != 0)
                        grdStockReconciliation.DataSource = arrStockRecDetToShow;
                    else
                    {
                        // With nothing to show, a blank row is bound and ResetPublicVariables is
                        // called.
                        grdStockReconciliation.DataSource = new StockReconciliationDetails[] { new StockReconciliationDetails() };
                        ResetPublicVariables();
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Locks or unlocks the columns at positions 2, 3, 5, 7 and 8 together. The indexes follow
        /// the grid's column order, so reordering the columns changes which ones are affected.
        /// </summary>
        private void MakeGridColumnsReadOnly(bool bReadOnly)
        {
            grdStockReconciliation.Columns[2].ReadOnly = bReadOnly;

            grdStockReconciliation.Columns[3].ReadOnly = bReadOnly;

            grdStockReconciliation.Columns[5].ReadOnly = bReadOnly;

            grdStockReconciliation.Columns[7].ReadOnly = bReadOnly;

            grdStockReconciliation.Columns[8].ReadOnly = bReadOnly;
        }

        /// <summary>
        /// Returns a header for the given voucher type and integer date. It updates both accounts
        /// and inventory, is saved as not approved and suspended, and records the current user as
        /// the one who entered it.
        /// </summary>
        private TransHeader FillHeaderDetails(int iVoucherType, int iDate)
        {
            TransHeader objTSH = new TransHeader();
            VoucherFlags objVF = new VoucherFlags();

            objVF.UpdateFA = true;
            objVF.UpdateInv = true;

            objTSH.Flags = objVF;
            objTSH.VoucherType = iVoucherType;
            objTSH.Date = iDate;
            objTSH.Flags.Approved = false;
            objTSH.Flags.Suspended = true;
            objTSH.EnteredBy = GlobalPref.UserId;

            return objTSH;
        }

        /// <summary>
        /// Turns one reconciliation row into a transaction line for its product and tag. The
        /// quantity is the absolute difference, so -3 and +3 both give 3, and the line itself
        /// carries no direction.
        /// </summary>
        private TransBody FillBodyDetails(StockReconciliationDetails SRD)
        {
            TransBody objTSB = new TransBody();
            TransSales objTSP = new TransSales();

            // Bin and batch details are attached only when rdFocusVoucher is checked and the
            // matching check box is ticked.
            if (rdFocusVoucher.IsChecked == true)
            {
                if (chkByBin.IsChecked == true)
                {
                    // A single bin entry carries the whole quantity for SRD.BinId.
                    BinsQuantity[] arrBinData = new BinsQuantity[1]; // Bins
                    arrBinData[0] = new BinsQuantity();
                    arrBinData[0].BinId = SRD.BinId;
                    arrBinData[0].Quantity = Math.Abs(SRD.Difference);
                    objTSP.BinsData = arrBinData;
                }

                if (chkByBatch.IsChecked == true)
                {
                    BatchData objBatchData = new BatchData();
                    objBatchData.BatchNo = SRD.BatchNo;
                    objBatchData.BatchId = SRD.BatchId;
                    objBatchData.Qty = Math.Abs(SRD.Difference);
                    // The integer manufacturing and expiry dates are wrapped using the global
                    // calendar type.
                    objBatchData.MfgDate = new Date(SRD.MfDate, GlobalPref.CalenderType);
                    objBatchData.Value1 = SRD.Value1;
                    objBatchData.ExpDate = new Date(SRD.ExpiryDate, GlobalPref.CalenderType);
                    objBatchData.Value2 = SRD.Value2;
                    objTSP.BatchNo = objBatchData;
                }
            }

            objTSP.Product = SRD.ProductId;
            // Base and transaction quantity are set to the same value. For example, a difference
            // of -3.5 gives 3.5 for both.
            objTSP.BaseQuantity = objTSP.Quantity = Math.Abs(SRD.Difference);

            objTSB.Sales = objTSP;
            objTSB.InvTag = SRD.InvTagId;

            return objTSB;
        }

        /// <summary>
        /// The manual path delegates entirely to LoadStock.
        /// </summary>
        private void GetCompanyStockDetails_Manual()
        {
            LoadStock();
        }

        /// <summary>
        /// Resolves the tag id by code, then by name, reads the as-on date from the filter and asks
        /// the server for the available stock. A null result or an exception yields 0. An
        /// invalid-session message is passed back through strErrorMsg.
        /// </summary>
        private decimal LoadAvailableStock(int iProductId, string strInvTagCode, ref string strErrorMsg, string strInvTagName)
        {
            try
            {
                int iInvTgID = 0;
                Int32 iInvTypeID = global::Focus.TranSettings.DataStructs.Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Inventory, (int)PreferenceItems.Inventory.InventoryType);

                MasterTypeId eInvTypeID = (MasterTypeId)iInvTypeID;
                eInvTypeID.ToString();

                //UPDATED FOR CODE
                if (strInvTagCode.Length > 0)
                {
                    // The same search is used for code and for name; false selects the code search
                    // and true selects the name search.
                    iInvTgID = Convert.ToInt32(Connection.CallServeRequest(ServiceType.Masters, MastersMethods.SearchMasterIdBySingleField,
                                             strInvTagCode, false, iInvTypeID).ReturnData);
                }

                //UPDATED FOR NAME
                if (strInvTagName.Length > 0 && iInvTgID <= 0)
                {
                    // The name is tried only when it is given and the code lookup found nothing.
                    iInvTgID = Convert.ToInt32(Connection.CallServeRequest(ServiceType.Masters, MastersMethods.SearchMasterIdBySingleField,
                                            strInvTagName, true, iInvTypeID).ReturnData);
                }

                // If AdvanceFilterQuery is null, the null-conditional gives a null length, which
                // Convert.ToInt32 turns into 0. objQuery then becomes null without an exception.
                AdvanceFilterQuery objQuery = Convert.ToInt32(objFilterAdv.AdvanceFilterQuery?.Length) == 0 ? null :
                                              objFilterAdv.AdvanceFilterQuery.FirstOrDefault(p => p.FieldId == 1);

                // The stock date is today unless filter field 1 exists with a nonzero compare
                // value. A compare value of 0 also falls back to today.
                int iStockAsOnDate = objQuery == null ? Date.DateToInt(DateTime.Now)
                    : Convert.ToInt32(objQuery.CompareValue) == 0 ? Date.DateToInt(DateTime.Now) : Convert.ToInt32(objQuery.CompareValue);

                // iInvTgID is 0 here when neither lookup found the tag.
                Output objOutput = Connection.CallServeRequest(ServiceType.Transactions, TransMethods.GetStockForAdjustment, iProductId, iStockAsOnDate, iInvTgID, 0L, 0L);

                if (objOutput.ReturnData != null)
                {
                    return Convert.ToDecimal(objOutput.ReturnData);
                }
                else
                {
                    // Only an "invalid session" message, in any letter case, is passed back. Any
                    // other failure just returns 0 system stock, which makes the difference equal
                    // to the physical count.
                    if (objOutput.Message.Equals("invalid session", StringComparison.OrdinalIgnoreCase))
                    {
                        strErrorMsg = objOutput.Message;
                    }

                    return 0;
                }
            }
            catch (Exception ex)
            {
                // The exception is shown, and 0 is returned so the caller carries on with the
                // remaining lines.
                MessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return 0;
            }
        }

        /// <summary>
        /// Loads company stock for the filter and the current user, with no batch or bin split. The
        /// returned list holds the system rows at index 0 and physical rows at index 1. The system
        /// rows are grouped into reconciliation rows with no physical count.
        /// </summary>
        private void LoadStock()
        {
            try
            {
                string strErrorMsg = string.Empty;
                // A one-element placeholder array is sent as the physical stock argument and is
                // then replaced by element 1 of the reply.
                StockDetails[] arrPhyStockDet = new StockDetails[] { new StockDetails() };
                string strStockFilter = objFilterAdv.FilterString;
                int iUserID = Convert.ToInt32(GlobalPref.UserId);

                List<StockDetails[]> arrPhyStockRec = Connection.CallServeRequest(ServiceType.CoreTransactions, CoreTransactionsMethods.LoadCompanyStock, strStockFilter, null, arrPhyStockDet, iUserID,
                                                               BatchBinType.None, false, new List<string>(), false, new List<string>()).ReturnData as List<StockDetails[]>;

                // Reads positions 0 and 1 of the reply, so the reply must contain both arrays.
                StockDetails[] arrStockDetQry = arrPhyStockRec[0];
                arrPhyStockDet = arrPhyStockRec[1];

                // A single row with ProductId 0 is treated as the server's way of saying there is
                // no stock.
                if(arrStockDetQry != null && arrStockDetQry.Length == 1)
                {
                    if (arrStockDetQry[0].ProductId == 0)
                    {
                        FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNoStock_SR").ToString(),
                                      GlobalPref.GetResourceValueResx("msgInformationHead").ToString(),
                                      MessageBoxButton.OK, MessageBoxImage.Asterisk);

                        grdStockReconciliation.DataSource = new StockReconciliationDetails[] { new StockReconciliationDetails() };
                        ResetPublicVariables();

                        return;
                    }
                }

                List<StockReconciliationDetails> lstSRED = new List<StockReconciliationDetails>();
                int iSeqNo = 0;

                foreach (StockDetails objStock in arrStockDetQry)
                {
                    // Groups by product id and tag id, and the first occurrence of each pair
                    // creates its row.
                    if (!lstSRED.Exists(p => p.ProductId == objStock.ProductId && p.InvTagId == objStock.InvTagId))
                    {
                        // For example, quantities 8 and 2 for the same product and tag give
                        // FocusQuantity 10 and Difference -10, since no physical stock is counted
                        // here.
                        decimal dFocusStock = arrStockDetQry.Where(p => p.ProductId == objStock.ProductId && p.InvTagId == objStock.InvTagId).Sum(p => p.Quantity);
                        // Cost and rate come from the first row of each group. TotalCost is
                        // AverageCost times the negated quantity, rounded to 2 places: 12.5 and 10
                        // give -125.00. TotalSalesValue is computed the same way from Rate.
                        lstSRED.Add(new StockReconciliationDetails
                        {
                            SNo = (++iSeqNo).ToString(),
                            ProductId = objStock.ProductId,
                            ProductCode = objStock.ProductCode,
                            FocusQuantity = dFocusStock,
                            Difference = -dFocusStock,
                            InvTagCode = objStock.InvTagCode,
                            InvTagId = objStock.InvTagId,
                            ProductName = objStock.ProductName,

                            AverageCost = objStock.AverageCost,
                            TotalCost = Math.Round((objStock.AverageCost * (-dFocusStock)), 2),
                            Rate = objStock.Rate,
                            TotalSalesValue = Math.Round((objStock.Rate * (-dFocusStock)), 2),
                            Unit = objStock.Unit
                        });
                    }
                }

                if (strErrorMsg != string.Empty)
                {
                    FMessageBox.Show(strErrorMsg, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                }

                // All grouped rows are bound at once, without paging.
                if (lstSRED.Count != 0)
                    grdStockReconciliation.DataSource = lstSRED.ToArray();
                else
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNoStock_SR").ToString(),
                                       GlobalPref.GetResourceValueResx("msgInformationHead").ToString(),
                                       MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    grdStockReconciliation.DataSource = new StockReconciliationDetails[] { new StockReconciliationDetails() };
                    ResetPublicVariables();
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}

/*
 * Shows a popup where the user releases stock that is allocated against tagged vouchers for one
 * product line, and returns the chosen releases grouped by batch. Tag, product, quantity and
 * release transaction all come from the first passed allocation flagged CurrentRow. Construction
 * reads preferences and builds the grid columns. It then asks the transaction service for matching
 * allocations, adjusts their quantities against the passed allocations, and binds them. On OK,
 * grid rows are checked, grouped by batch into new StockAllocation entries and exposed through
 * StockAllocationDetails with DialogResult true. The grid column Names are the keys the OK handler
 * reads back, so they must stay in step with CreateAllocUserLineWiseGrid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;
using FControls;
using Focus.Conn;

namespace Focus.Transactions.UI.VoucherPopups
{
    public partial class wndStockAllocation : FPopupWindow
    {        
        /// <summary>
        /// Tag master selected for the current row, copied from opcTag after its SelectedID is set.
        /// It goes into the service request and is stamped on every returned StockAllocation.
        /// </summary>
        public int TagId = 0;
        /// <summary>
        /// Quantity of the current line. The OK handler rejects releases whose running total across
        /// batches exceeds it.
        /// </summary>
        public decimal TotalQuantity;
        /// <summary>
        /// iTag is the tag master type read from company preferences; iProduct is the current row's
        /// product id.
        /// </summary>
        int iTag = 0, iProduct;
        StockAllocation[] m_StockAllocation;
        /// <summary>
        /// Holds the array passed to the constructor until OK succeeds, then only the batches with
        /// a positive released quantity; the caller reads it after the dialog returns.
        /// </summary>
        public StockAllocation[] StockAllocationDetails
        {
            get 
            {
                return m_StockAllocation;
            }
            set 
            {
                m_StockAllocation = value;
            }
        }
        public string BatchCode = "";

        /// <summary>
        /// Every StockAllocation returned by the service is appended here, but only the first one's
        /// details feed the grid.
        /// </summary>
        List<StockAllocation> objStockAllocRetrieved = new List<StockAllocation>();
        /// <summary>
        /// Rows bound to the grid, adjusted in GetStockAllocation before BindData runs.
        /// </summary>
        List<AllocationDetails> lstAllocationDetails = new List<AllocationDetails>();

        #region Constructor

        /// <summary>
        /// Every value taken from arrStockAllocation comes from its first entry with CurrentRow
        /// true, so such an entry must exist; otherwise First throws and the catch below ends
        /// construction with the later steps skipped.
        /// </summary>
        public wndStockAllocation(StockAllocation[] arrStockAllocation,int iVDate)
        {
            try
            {
                InitializeComponent();
                m_StockAllocation = arrStockAllocation;
                // Reads the tag master type from the TagandTheirMasters preference; the label here
                // and the grid's Tag column both look up its name in GlobalPref.Masters.
                iTag = Convert.ToInt32(Preference.GetValue((CompanyPreferences)Application.Current.Properties["Preference"], PreferenceCategories.TagandTheirMasters, 16));
                lblTag.Content = GlobalPref.Masters.Where(p => p.ID == iTag).First().Name;
                opcTag.MasterTypeId = iTag;
                opcTag.SelectedID = arrStockAllocation.Where(p => p.CurrentRow == true).First().iTagId;
                int iPrecision = Convert.ToInt32(Preference.GetValue((CompanyPreferences)(Application.Current.Properties["Preference"]), PreferenceCategories.General, (int)PreferenceFields.DecimalPrecision));
                txtQuantity.Text = Convert.ToString(arrStockAllocation.Where(p => p.CurrentRow == true).First().Qty);
                txtQuantity.DecimalPrecision = iPrecision;
                // TagId and iProduct must be set before GetStockAllocation, which puts them into
                // the service request.
                TagId = opcTag.SelectedID;
                TotalQuantity = arrStockAllocation.Where(p => p.CurrentRow == true).First().Qty;
                iProduct = arrStockAllocation.Where(p => p.CurrentRow == true).First().iProductId;
                // Columns are added before data is fetched and bound, since BindData fills these
                // columns.
                CreateAllocUserLineWiseGrid();
                GetStockAllocation(arrStockAllocation);
                BindData();
            }
            catch (Exception ex)
            {
                ex.ToString();
            }

        }

        #endregion

        #region Grid
        /// <summary>
        /// Replaces the data source only when rows were fetched; with none, DataBind redraws the
        /// grid as it stands.
        /// </summary>
        private void BindData()
        {
            try
            {
                if (lstAllocationDetails != null && lstAllocationDetails.Count > 0)
                {
                    grdStockAllocation.DataSource = lstAllocationDetails.ToArray();
                }
                grdStockAllocation.DataBind();
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        /// <summary>
        /// Asks the service for allocations of the current tag, product and release transaction,
        /// then fits each returned row to the allocations already held in arrStockAllocation for
        /// the same batch.
        /// </summary>
        private void GetStockAllocation(StockAllocation[] arrStockAllocation)
        {
            try
            {
                Output Results = new Output();
                StockAllocation objParams = new StockAllocation();

                List<AllocationDetails> lstAlloc = new List<AllocationDetails>();
                AllocationDetails objAlloc = new AllocationDetails();
                objAlloc.TagId = TagId;
                objAlloc.ProductId = iProduct;
                // Both the detail and the request carry the current row's release transaction id.
                objAlloc.OutTransId = arrStockAllocation.Where(p => p.CurrentRow == true).Select(p => p.iReleaseTransId).First();
                lstAlloc.Add(objAlloc);

                objParams.iReleaseTransId = arrStockAllocation.Where(p => p.CurrentRow == true).Select(p => p.iReleaseTransId).First();
                objParams.objAllocationDetails = lstAlloc.ToArray();
                // ReturnData is cast to StockAllocation[]; an empty result makes the index 0 below
                // throw, so the grid stays empty.
                Results = Connection.CallServeRequest(ServiceType.Transaction, TransMethods.GetStockAllocation, objParams, 0);

                for (int i = 0; i < ((StockAllocation[])Results.ReturnData).Count(); i++)
                {
                    objStockAllocRetrieved.Add(((StockAllocation[])Results.ReturnData)[i]);
                }

                // Only the first returned entry's details become grid rows.
                lstAllocationDetails = objStockAllocRetrieved[0].objAllocationDetails.ToList();
                if (arrStockAllocation != null && arrStockAllocation.Count() > 0)
                {
                    long iCurrentBatchId = 0, iTransacId = 0;
                    string sTempVoucherNo = "", sTempVoucherType = "";
                    int iAllocationCount = lstAllocationDetails.Count();
                    // Example: a returned row on batch 5 has AllocatedQuantity 10 and
                    // ReleaseQuantity 3. The input has a current row on batch 5 with a release
                    // transaction whose matching detail releases 2, plus another row on batch 5
                    // releasing 4 from the same voucher. Allocated becomes 13 and Release is
                    // cleared; the other row then brings Allocated to 9, and the current row sets
                    // Release to 2.
                    for (int j = 0; j < iAllocationCount; j++)
                    {
                        iCurrentBatchId = lstAllocationDetails[j].BatchId;
                        sTempVoucherNo = lstAllocationDetails[j].VoucherNo;
                        sTempVoucherType = lstAllocationDetails[j].VoucherType;
                        iTransacId = lstAllocationDetails[j].TransactionId;
                        // Input allocations on the same batch as this returned row; every
                        // adjustment below looks only at these.
                        var arrFilteredAlloc = arrStockAllocation.Where(p => p.BatchId == iCurrentBatchId).ToArray();
                        if (arrFilteredAlloc.Any(p => p.iReleaseTransId > 0))
                        {
                            // If any input allocation on this batch already has a release
                            // transaction, the stored release is given back to the allocated
                            // amount once, so the user can re-release it.
                            lstAllocationDetails[j].AllocatedQuantity = lstAllocationDetails[j].AllocatedQuantity + lstAllocationDetails[j].ReleaseQuantity;
                        }
                        // Clears the release quantity when the batch has a non-current
                        // allocation, before any current-row allocation sets it again.
                        if (arrFilteredAlloc.Any(p => !p.CurrentRow))
                        {
                            lstAllocationDetails[j].ReleaseQuantity = 0;
                        }
                        for (int k = 0; k < arrFilteredAlloc.Length; k++)
                        {
                            //Subtract Qty for all others than current product
                            if (arrFilteredAlloc[k].BatchId == lstAllocationDetails[j].BatchId && !arrFilteredAlloc[k].CurrentRow)
                            {
                                // Only details with the same voucher number and type as this row
                                // count, so releases from other vouchers on the batch leave it
                                // unchanged.
                                lstAllocationDetails[j].AllocatedQuantity = lstAllocationDetails[j].AllocatedQuantity -
                                    arrFilteredAlloc[k].objAllocationDetails.Where(p => p.BatchId == iCurrentBatchId && p.VoucherNo == sTempVoucherNo && p.VoucherType == sTempVoucherType).Sum(q=>q.ReleaseQuantity);
                            }
                            //Add Qty for Current product
                            for (int l = 0; l < arrFilteredAlloc[k].objAllocationDetails.Length; l++)
                            {
                                // The sum of all the current row's details with this TransactionId
                                // is assigned, not added, so repeated matches give the same
                                // result.
                                if (arrFilteredAlloc[k].BatchId == lstAllocationDetails[j].BatchId && arrFilteredAlloc[k].CurrentRow == true && arrFilteredAlloc[k].objAllocationDetails[l].TransactionId == iTransacId)
                                {
                                    lstAllocationDetails[j].ReleaseQuantity = arrFilteredAlloc[k].objAllocationDetails.Where(p => p.TransactionId == iTransacId).Sum(p=>p.ReleaseQuantity);
                                    
                                }
                            }
                        }
                        // With no input allocation on the batch, the stored release is added back
                        // to the allocated amount and ReleaseQuantity keeps its stored value.
                        if (arrFilteredAlloc.Count() <= 0)
                        {
                            lstAllocationDetails[j].AllocatedQuantity = lstAllocationDetails[j].AllocatedQuantity + lstAllocationDetails[j].ReleaseQuantity;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Validates the grid, builds one StockAllocation per batch from its rows and returns the
        /// result through StockAllocationDetails. A failed check shows a message and returns with
        /// the dialog still open and the property unchanged.
        /// </summary>
        void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                StockAllocation objStockAlloc = new StockAllocation();
                List<StockAllocation> lstStockAllocNew = new List<StockAllocation>();
                AllocationDetails objAlloc = new AllocationDetails();
                List<AllocationDetails> lstAlloc = new List<AllocationDetails>();
                decimal TotalRLS = 0;

                for (int i = 0; i < grdStockAllocation.ArrayDataSource.Count(); i++)
                {
                    // Each row is checked on its own before any grouping; the first offending row
                    // stops the save.
                    if (Convert.ToDecimal(grdStockAllocation.GetText(i, "ReleaseQuantity")) > Convert.ToDecimal(grdStockAllocation.GetText(i, "AllocatedQuantity")))
                    {
                        MessageBox.Show("Released quantity cannot be greater than Allocated quantity.");
                        return;
                    }
                }

                int iCurrentBatchId = Convert.ToInt32(m_StockAllocation.Where(q => q.CurrentRow == true).Select(q => q.BatchId).First());

                // The first grid row seen for a batch supplies its BatchNo, dates and OutTransId;
                // later rows of that batch only add details below.
                for (int i = 0; i < grdStockAllocation.ArrayDataSource.Count(); i++)
                {
                    if (lstStockAllocNew.Where(p => p.BatchId == Convert.ToInt32(grdStockAllocation.GetText(i, "BatchId"))).Count() <= 0)
                    {
                        objStockAlloc = new StockAllocation();
                        objStockAlloc.BatchId = Convert.ToInt32(grdStockAllocation.GetText(i, "BatchId"));
                        objStockAlloc.iTagId = TagId;
                        objStockAlloc.iProductId = iProduct;
                        objStockAlloc.BatchNo = Convert.ToString(grdStockAllocation.GetText(i, "BatchNo"));
                        // Every entry built here is flagged as the current row.
                        objStockAlloc.CurrentRow = true;
                        objStockAlloc.ExpiryDate = Convert.ToInt32(grdStockAllocation.GetText(i, "ExpiryDate"));
                        objStockAlloc.MfgDate = Convert.ToInt32(grdStockAllocation.GetText(i, "MfgDate"));
                        objStockAlloc.iReleaseTransId = Convert.ToInt64(grdStockAllocation.GetText(i, "OutTransId"));
                        lstStockAllocNew.Add(objStockAlloc);
                    }

                }

                for (int i = 0; i < lstStockAllocNew.Count(); i++)
                {
                    // Adds the ReleaseQuantity of every grid row of this batch. The running total
                    // is compared with the line quantity.
                    for (int r = 0; r < grdStockAllocation.ArrayDataSource.Count(); r++)
                    {
                        if (lstStockAllocNew[i].BatchId == Convert.ToInt32(grdStockAllocation.GetText(r, "BatchId")))
                            TotalRLS += Convert.ToDecimal(grdStockAllocation.GetText(r, "ReleaseQuantity"));
                    }
                    // TotalRLS is not reset between batches, so it holds the total across every
                    // batch handled so far. Example: with TotalQuantity 10, batch A rows releasing
                    // 4 pass, then batch B rows releasing 7 raise the total to 11 and stop the
                    // save.
                    if (TotalRLS > TotalQuantity)
                    {
                        System.Windows.MessageBox.Show("Selected quantity cannot be greater than product quantity.");
                        return;
                    }
                    // The list is reused for each batch; ToArray below copies it, so clearing it
                    // leaves arrays already assigned untouched.
                    lstAlloc.Clear();
                    for (int j = 0; j < grdStockAllocation.ArrayDataSource.Count(); j++)
                    {

                        if (lstStockAllocNew[i].BatchId == Convert.ToInt32(grdStockAllocation.GetText(j, "BatchId")))
                        {
                            objAlloc = new AllocationDetails();
                            objAlloc.BatchNo = Convert.ToString(grdStockAllocation.GetText(j, "BatchNo"));
                            // The Tag column is read with GetValue, which gives the selected
                            // master id rather than the displayed name.
                            objAlloc.TagId = Convert.ToInt32(grdStockAllocation.GetValue(j, "Tag"));
                            objAlloc.TransactionId = Convert.ToInt32(grdStockAllocation.GetText(j, "TransactionId"));
                            objAlloc.VoucherType = Convert.ToString(grdStockAllocation.GetText(j, "VoucherType"));
                            objAlloc.VoucherNo = Convert.ToString(grdStockAllocation.GetText(j, "VoucherNo"));
                            objAlloc.ProductId = iProduct;
                            objAlloc.BatchId = Convert.ToInt32(grdStockAllocation.GetText(j, "BatchId"));
                            objAlloc.ReleaseQuantity = Convert.ToDecimal(grdStockAllocation.GetText(j, "ReleaseQuantity"));
                            objAlloc.AllocatedQuantity = Convert.ToDecimal(grdStockAllocation.GetText(j, "AllocatedQuantity"));
                            objAlloc.OutTransId = Convert.ToInt64(grdStockAllocation.GetText(j, "OutTransId"));
                            //This is to avoid blank records
                            if (objAlloc.TagId > 0 && objAlloc.ReleaseQuantity > 0)
                            lstAlloc.Add(objAlloc);
                        }
                    }

                    lstStockAllocNew[i].objAllocationDetails = lstAlloc.ToArray();
                }
                
                for (int i = 0; i < lstStockAllocNew.Count(); i++)
                {
                    // A batch's quantity is the sum of the releases it kept, so rows filtered out
                    // as blank add nothing.
                    lstStockAllocNew[i].Qty = Convert.ToDecimal(lstStockAllocNew[i].objAllocationDetails.Sum(p=>p.ReleaseQuantity));
                }

                // Batches whose kept rows release nothing are dropped from the result.
                lstStockAllocNew = lstStockAllocNew.Where(p => p.Qty > 0).ToList();
                StockAllocationDetails = lstStockAllocNew.ToArray();
                // Setting DialogResult closes a window shown with ShowDialog and reports success
                // to the caller.
                DialogResult = true;
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        /// <summary>
        /// Closes without setting DialogResult, so StockAllocationDetails still holds the array
        /// passed in.
        /// </summary>
        void btnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Creation of Grid.
        /// </summary>
        public void CreateAllocUserLineWiseGrid()
        {
            GridColumnDetails objSCol = new GridColumnDetails(); ;
            try
            {
                // Hidden columns of width 0 carry ids and dates that the OK handler reads back by
                // Name; Release Quantity is the only editable column.
                objSCol = new GridColumnDetails { HeaderText = "TransactionId", Name = "TransactionId", DataPropertyname = "TransactionId", ColumnType = GridColumnType.Integer, DataType = ColumnDataType.String, Width = (double)(0), Hidden = true, ReadOnly = true };
                grdStockAllocation.Columns.Add(objSCol);
                objSCol = new GridColumnDetails { HeaderText = "OutTransId", Name = "OutTransId", DataPropertyname = "OutTransId", ColumnType = GridColumnType.Integer, DataType = ColumnDataType.String, Width = (double)(0), Hidden = true, ReadOnly = true };
                grdStockAllocation.Columns.Add(objSCol);
                objSCol = new GridColumnDetails { HeaderText = "Voucher Type", Name = "VoucherType", DataPropertyname = "VoucherType", ColumnType = GridColumnType.TextBox, DataType = ColumnDataType.String, Width = (double)(130), ReadOnly = true };
                grdStockAllocation.Columns.Add(objSCol);
                objSCol = new GridColumnDetails { HeaderText = "Voucher", Name = "VoucherNo", DataPropertyname = "VoucherNo", ColumnType = GridColumnType.TextBox, DataType = ColumnDataType.String, Width = (double)(130), ReadOnly = true };
                grdStockAllocation.Columns.Add(objSCol);
                objSCol = new GridColumnDetails { HeaderText = "BatchId", Name = "BatchId", DataPropertyname = "BatchId", ColumnType = GridColumnType.Integer, DataType = ColumnDataType.Decimal, Width = (double)(0), Hidden = true, ReadOnly = true };
                grdStockAllocation.Columns.Add(objSCol);
                objSCol = new GridColumnDetails { HeaderText = "Batch No", Name = "BatchNo", DataPropertyname = "BatchNo", ColumnType = GridColumnType.Integer, DataType = ColumnDataType.String, Width = (double)(110), ReadOnly = true };
                grdStockAllocation.Columns.Add(objSCol);
                objSCol = new GridColumnDetails { HeaderText = "ExpiryDate", Name = "ExpiryDate", DataPropertyname = "ExpiryDate", ColumnType = GridColumnType.Integer, DataType = ColumnDataType.Decimal, Width = (double)(0), Hidden = true, ReadOnly = true };
                grdStockAllocation.Columns.Add(objSCol);
                objSCol = new GridColumnDetails { HeaderText = "MfgDate", Name = "MfgDate", DataPropertyname = "MfgDate", ColumnType = GridColumnType.Integer, DataType = ColumnDataType.Decimal, Width = (double)(0), Hidden = true, ReadOnly = true };
                grdStockAllocation.Columns.Add(objSCol);
                // Lists masters of the preference tag type by iMasterId and sName, headed by that
                // type's name; its Name is Tag even though it binds TagId.
                objSCol = new GridColumnDetails { DataType = ColumnDataType.Decimal, ColumnType = GridColumnType.Option, DataPropertyname = "TagId", OptType = OptionControlType.Tag, MasterTypeId = GlobalPref.Masters.Where(p => p.ID == iTag).First().ID, PrimaryColumn = "iMasterId", DisplayColumn = "sName", Name = "Tag", HeaderText = GlobalPref.Masters.Where(p => p.ID == iTag).First().Name, Hidden = false, Width = (double)(130), Sort = true, MandatoryFields = "iMasterId,sName,sCode", ReadOnly = true };
                grdStockAllocation.Columns.Add(objSCol);
                objSCol = new GridColumnDetails { HeaderText = "Allocated Quantity", Name = "AllocatedQuantity", DataPropertyname = "AllocatedQuantity", ColumnType = GridColumnType.Integer, DataType = ColumnDataType.String, Width = (double)(110), ReadOnly = true };
                grdStockAllocation.Columns.Add(objSCol);
                objSCol = new GridColumnDetails { HeaderText = "Release Quantity", Name = "ReleaseQuantity", DataPropertyname = "ReleaseQuantity", ColumnType = GridColumnType.Integer, DataType = ColumnDataType.Double, Width = (double)(110), ReadOnly = false };
                grdStockAllocation.Columns.Add(objSCol);
                // Starts with one row until BindData supplies the fetched allocations.
                grdStockAllocation.GridRows = 1;
                grdStockAllocation.CellSelection = true;
                grdStockAllocation.RowHeaderVisible = true;
                grdStockAllocation.DataBind();
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        #endregion
    }
}

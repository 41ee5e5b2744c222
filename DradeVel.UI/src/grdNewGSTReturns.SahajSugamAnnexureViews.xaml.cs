/*
 * Builds and drills into the Annexure-1 and Annexure-2 summary views of the GST returns grid,
 * reading the return type from cmbTypeofReturn and the table from the per-annexure table-name
 * combos. Picking an Annexure-1 table rebuilds two grids, a party-wise one and a document-wise
 * one, with columns from GetColNames and rows from GetTableSummaryData. The view buttons then take
 * each ticked grid row, filter the shared lstTableSummary list by that row's keys, and open a
 * modal invoice-wise or HSN-wise summary window. Table-combo index 0 means no table, so every
 * handler subtracts one before passing the index on. Every handler catches all exceptions, shows
 * the message and appends it to Focus8GSTUI.log.
 */
#region Using Directives
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
#endregion

namespace DradeVel.UI
{



    public partial class grdNewGSTReturns : Grid
    {
        /// <summary>
        /// Returns the fixed rows of the Annexure-1 summary: two rows (3A, 3H) when the return-type
        /// combo is at index 4, otherwise three rows (3A, 3B, 3H).
        /// </summary>
        List<Annexure1Summary> GetSahajSugamAnnexure1Data()
        {
            // Starts as an empty list, so if an exception occurs before either branch assigns the
            // list, the caller gets an empty list rather than null.
            List<Annexure1Summary> lstdngrd = new List<Annexure1Summary>();
            try
            {
                // A single newly constructed object supplies the record count and every amount.
                // All rows therefore carry the same figures and differ only in SNO and the
                // supply-type label.
                Annexure1Summary objAnnexure1Summary = new Annexure1Summary();
                // Return type 4 drops the 3B row. SNO is numbered 1 and 2 here, so the 3H row's
                // SNO is 2 in this branch and 3 in the other.
                if (cmbTypeofReturn.SelectedIndex == 4)
                {
                    lstdngrd = new List<Annexure1Summary>()
                    {
                    new Annexure1Summary(){ img="/DradeVel.BL;component/Images/Down1.png", SNO="1",NumberofRecords=objAnnexure1Summary.NumberofRecords,  OutwardInwardSupplyType="3A- Supplies to unregistered persons/consumers (B2C)", TaxableValue=Convert.ToString(objAnnexure1Summary.TaxableValue), Centraltax=Convert.ToString(objAnnexure1Summary.Centraltax), Statetax=Convert.ToString(objAnnexure1Summary.Statetax), Integratedtax=Convert.ToString(objAnnexure1Summary.Integratedtax),Cess=Convert.ToString(objAnnexure1Summary.Cess)},
                    new Annexure1Summary(){img="/DradeVel.BL;component/Images/Down1.png", SNO="2",NumberofRecords=objAnnexure1Summary.NumberofRecords,  OutwardInwardSupplyType="3H- Inward supplies attracting reverse charge (RCM)", TaxableValue=Convert.ToString(objAnnexure1Summary.TaxableValue), Centraltax=Convert.ToString(objAnnexure1Summary.Centraltax), Statetax=Convert.ToString(objAnnexure1Summary.Statetax), Integratedtax=Convert.ToString(objAnnexure1Summary.Integratedtax),Cess=Convert.ToString(objAnnexure1Summary.Cess)}
                    };
                }
                else
                {
                    lstdngrd = new List<Annexure1Summary>()
                    {
                    new Annexure1Summary(){ img="/DradeVel.BL;component/Images/Down1.png", SNO="1",NumberofRecords=objAnnexure1Summary.NumberofRecords,  OutwardInwardSupplyType="3A- Supplies to unregistered persons/consumers (B2C)", TaxableValue=Convert.ToString(objAnnexure1Summary.TaxableValue), Centraltax=Convert.ToString(objAnnexure1Summary.Centraltax), Statetax=Convert.ToString(objAnnexure1Summary.Statetax), Integratedtax=Convert.ToString(objAnnexure1Summary.Integratedtax),Cess=Convert.ToString(objAnnexure1Summary.Cess)},
                    new Annexure1Summary(){ img="/DradeVel.BL;component/Images/Down1.png", SNO="2",NumberofRecords=objAnnexure1Summary.NumberofRecords,  OutwardInwardSupplyType="3B- Supplies to registered persons (B2B) (other than those attracting reverse charge)(including edit/amendment))", TaxableValue=Convert.ToString(objAnnexure1Summary.TaxableValue), Centraltax=Convert.ToString(objAnnexure1Summary.Centraltax), Statetax=Convert.ToString(objAnnexure1Summary.Statetax), Integratedtax=Convert.ToString(objAnnexure1Summary.Integratedtax),Cess=Convert.ToString(objAnnexure1Summary.Cess)},
                    new Annexure1Summary(){ img="/DradeVel.BL;component/Images/Down1.png", SNO="3",NumberofRecords=objAnnexure1Summary.NumberofRecords,  OutwardInwardSupplyType="3H- Inward supplies attracting reverse charge (RCM)", TaxableValue=Convert.ToString(objAnnexure1Summary.TaxableValue), Centraltax=Convert.ToString(objAnnexure1Summary.Centraltax), Statetax=Convert.ToString(objAnnexure1Summary.Statetax), Integratedtax=Convert.ToString(objAnnexure1Summary.Integratedtax),Cess=Convert.ToString(objAnnexure1Summary.Cess)}
                    };
                }
            }
            catch (Exception Ex)
            {
                // Errors are shown to the user and also appended to the log file, with a timestamp
                // and the method name.
                FControls.FMessageBox.Show(Ex.Message, "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] GetSahajSugamAnnexure1Data : " + Ex.Message);
            }
            return lstdngrd;
        }

        /// <summary>
        /// Rebuilds both Annexure-1 grids for the chosen table: the first grid (kind 0) with no
        /// document-type filter, the second grid (kind 1) filtered by the document-type combo.
        /// </summary>
        private void cmbSahajSugamTableNameANX1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                int iSelectedIndex = cmbSahajSugamTableNameANX1.SelectedIndex;
                List<string> lstdngrdHeaderNames = new List<string>();
                // Index 0 is the placeholder entry, and -1 means nothing is selected, so both
                // leave the grids untouched.
                if (iSelectedIndex > 0)
                {
                    // Converts the combo position to a zero-based table index. For example, combo
                    // entry 3 becomes table 2 for GetColNames and GetTableSummaryData.
                    iSelectedIndex = iSelectedIndex - 1;
                    // The second argument picks the column set: 0 for the party-wise grid and 1
                    // for the document-wise grid. The return type is passed so the same table
                    // index can map to different columns per return.
                    List<string> lstFGVSahajSugamTSSWANX1ColumnNames = GetColNames(iSelectedIndex, 0, cmbTypeofReturn.SelectedIndex);
                    List<string> lstFGVSahajSugamTSDWANX1ColumnNames = GetColNames(iSelectedIndex, 1, cmbTypeofReturn.SelectedIndex);
                    // The grids get their columns before any data is bound, so BindDataintoFGrids
                    // below finds the columns it fills.
                    FGridCreation(FGVSahajSugamTSSWANX1, lstFGVSahajSugamTSSWANX1ColumnNames, false, false);
                    FGridCreation(FGVSahajSugamTSDWANX1, lstFGVSahajSugamTSDWANX1ColumnNames, false, false);
                    string doctype = "";

                    // The document-type index is captured before any default is applied.
                    int iSelectedIndex1 = cmbSahajSugamTSSDocumentTypeANX1.SelectedIndex;
                    // If no document type is chosen yet, the combo is moved to its first entry.
                    // The switch still sees the captured -1, matches no case, and doctype stays
                    // empty, so this pass runs without a document-type filter.
                    if (iSelectedIndex1 == -1)
                    {
                        cmbSahajSugamTSSDocumentTypeANX1.SelectedIndex = 0;
                    }
                    // Maps combo positions to the document-type text that is passed to
                    // GetTableSummaryData: 0 means all types (empty string), and 1, 2 and 3 mean
                    // Invoice, Debit Note and Credit Note.
                    switch (iSelectedIndex1)
                    {
                        case 0:
                            doctype = "";
                            break;
                        case 1:
                            doctype = "Invoice";
                            break;
                        case 2:
                            doctype = "Debit Note";
                            break;
                        case 3:
                            doctype = "Credit Note";
                            break;
                    }
                    // The party-wise grid always gets an empty document type, so it is never
                    // narrowed by the document-type combo.
                    List<Annexure1TableSummary> lstworkbook = GetTableSummaryData(0, iSelectedIndex, cmbTypeofReturn.SelectedIndex, "");
                    BindDataintoFGrids(FGVSahajSugamTSSWANX1, lstworkbook);

                    // Only the document-wise grid is filtered by the chosen document type.
                    List<Annexure1TableSummary> lstworkbook1 = GetTableSummaryData(1, iSelectedIndex, cmbTypeofReturn.SelectedIndex, doctype);
                    BindDataintoFGrids(FGVSahajSugamTSDWANX1, lstworkbook1);
                }
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] cmbSahajSugamTableNameANX1_SelectionChanged : " + ex.Message);
            }
        }

        #region Click_Functionality
        /// <summary>
        /// Opens an invoice-wise summary window for each ticked row of the Annexure-1 party-wise
        /// grid, listing the matching records from lstTableSummary.
        /// </summary>
        private void btnSahajSugamTSSWViewANX1_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                int iSelectedIndex = cmbSahajSugamTableNameANX1.SelectedIndex;
                if (iSelectedIndex > 0)
                {
                    // If this check on the grid returns false, the handler leaves silently, with
                    // no message.
                    bool bCheckBoxchanged = ChekcMultipleCheckBoxChanged(FGVSahajSugamTSSWANX1, -1);
                    if (!bCheckBoxchanged)
                        return;
                    // The place-of-supply column is looked up by its caption. When present, its
                    // values are read through the field key "PlaceofSupply"; when absent,
                    // sPlaceofSupply stays empty.
                    string placeofsupply = FGVSahajSugamTSSWANX1.ColumnNames.Contains("Place of Supply") ? "PlaceofSupply" : "";

                    bool bCheck = false;
                    // Rows are visited top to bottom. Each ticked row opens its own modal window,
                    // so several ticked rows give windows one after another.
                    for (int j = 0; j < FGVSahajSugamTSSWANX1.GridRows; j++)
                    {
                        // The Selection cell is converted to a boolean, so only rows whose
                        // checkbox is set are handled.
                        if (Convert.ToBoolean(FGVSahajSugamTSSWANX1.GetText(j, "Selection")))
                        {
                            bCheck = true;
                            string sCVCode = Convert.ToString(FGVSahajSugamTSSWANX1.GetText(j, "CustomerVendorCode"));
                            string sBusType = string.Empty;
                            string sPlaceofSupply = string.Empty;
                            // The business type comes from a return-type specific mapping of the
                            // zero-based table index: return type 4 uses the Sahaj mapping and 7
                            // uses the Sugam mapping. For any other return type sBusType stays
                            // empty, so only records with an empty NRBusinessType can match.
                            if (cmbTypeofReturn.SelectedIndex == 4)
                            {
                                sBusType = GetBusinessTypeByIndexSahajAnn1(iSelectedIndex - 1);
                            }
                            else if (cmbTypeofReturn.SelectedIndex == 7)
                            {
                                sBusType = GetBusinessTypeByIndexSugamAnn1(iSelectedIndex - 1);
                            }
                            if (!string.IsNullOrEmpty(placeofsupply))
                            {
                                sPlaceofSupply = Convert.ToString(FGVSahajSugamTSSWANX1.GetText(j, "PlaceofSupply"));
                            }

                            List<SummaryInvoiceWise> lstinvoicewise = new List<SummaryInvoiceWise>();
                            // A record matches when its party code and business type match. For
                            // B2C and RCM records the place of supply must also match the row's
                            // value. Unless the raw table-combo index is 9, records carrying a
                            // non-blank EcommerceGSTIN are excluded. Note that 9 is compared
                            // before the minus-one adjustment.
                            List<Annexure1TableSummary> lstInvoice = lstTableSummary.Where(x => x.CustomerVendorCode == sCVCode && x.NRBusinessType == sBusType && ((x.NRBusinessType == "B2C" || x.NRBusinessType == "RCM") ? x.PlaceofSupply == sPlaceofSupply : true) && ((iSelectedIndex != 9) ? string.IsNullOrWhiteSpace(x.EcommerceGSTIN) : true)).ToList();
                            // When no record matches, nothing opens for this row and no message is
                            // shown, unlike the document-wise button.
                            if (lstInvoice.Count > 0)
                            {
                                // Each matching record is copied field for field into the window's
                                // row type, so the window shows one line per matching record.
                                lstinvoicewise = lstInvoice.Select(x => new SummaryInvoiceWise()
                                {
                                    GSTIN = x.GSTIN,
                                    VoucherType = x.VoucherType,
                                    DocumentNumber = x.DocumentNumber,
                                    Documentdate = x.Documentdate,
                                    DocumentType = x.DocumentType,
                                    HSN = x.HSN,
                                    PlaceofSupply = x.PlaceofSupply,
                                    InvoiceValue = x.InvoiceValue,
                                    TaxableValue = x.TaxableValue,
                                    Integratedtax = x.Integratedtax,
                                    Centraltax = x.Centraltax,
                                    StateUTtax = x.StateUTtax,
                                    Cess = x.Cess,
                                    ExportType = x.ExportType,
                                    PortCode = x.PortCode,
                                    ShippingBillNumber = x.ShippingBillNumber,
                                    ShippingBilldate = x.ShippingBilldate,
                                    Billofentrynumber = x.Billofentrynumber,
                                    Billofentrydate = x.Billofentrydate,
                                    Billofentryvalue = x.Billofentryvalue,
                                    BillNumber = x.BillNumber,
                                    Billdate = x.Billdate,
                                    OriginalDocumentNumber = x.OriginalDocumentNumber,
                                    OriginalDocumentdate = x.OriginalDocumentdate,
                                    OriginalDocumenttype = x.OriginalDocumenttype,
                                    OriginalInvoicevalue = x.OriginalInvoicevalue,
                                    RevisedDocumentNumber = x.RevisedDocumentNumber,
                                    RevisedDocumentdate = x.RevisedDocumentdate,
                                    RevisedDocumenttype = x.RevisedDocumenttype,
                                    RevisedInvoicevalue = x.RevisedInvoicevalue,
                                }).ToList();
                                // Column-set kind 3 gives the invoice-wise columns and kind 2
                                // gives the HSN-wise columns, both for the same zero-based table
                                // index. The HSN columns are passed along so the invoice window
                                // can use them.
                                List<string> lstColNames = GetColNames(iSelectedIndex - 1, 3, cmbTypeofReturn.SelectedIndex);

                                List<string> lstHSNColNames = GetColNames(iSelectedIndex - 1, 2, cmbTypeofReturn.SelectedIndex);
                                wndInvoiceWiseSummary w1 = new wndInvoiceWiseSummary("Invoice Wise Summary", objPref, lstColNames, lstHSNColNames, lstinvoicewise);
                                // ShowDialog blocks until the user closes the window. Only then
                                // are the ticks cleared and the loop continues.
                                w1.ShowDialog();
                                ResetFGridCheckBoxCheckedRows("Selection", FGVSahajSugamTSSWANX1);
                            }
                        }
                    }
                    // Reached only if the loop found no ticked row at all.
                    if (!bCheck)
                    {
                        FControls.FMessageBox.Show("Selection is mandatory in Grid.", "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        return;
                    }
                }
                else
                {
                    // Shown when the table combo is on its placeholder entry or has no selection.
                    FControls.FMessageBox.Show("Table name selection is mandatory.", "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }
            }
            catch (Exception Ex)
            {
                FControls.FMessageBox.Show(Ex.Message, "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] btnSahajSugamTSSWViewANX1_Click : " + Ex.Message);
            }
        }

        /// <summary>
        /// Opens an HSN-wise summary window for each ticked row of the Annexure-1 document-wise
        /// grid, matching records by voucher type and document number.
        /// </summary>
        private void btnSahajSugamTSDWViewANX1_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                int iSelectedIndex = cmbSahajSugamTableNameANX1.SelectedIndex;
                if (iSelectedIndex > 0)
                {
                    bool bCheckBoxchanged = ChekcMultipleCheckBoxChanged(FGVSahajSugamTSDWANX1, -1);
                    if (!bCheckBoxchanged)
                        return;

                    // Chooses which document-number field to read. "Revised Document Number" wins
                    // over "Document Number" when the grid has both captions. If it has neither,
                    // the key is empty and GetText is called with an empty field name.
                    string placeofsupply = FGVSahajSugamTSDWANX1.ColumnNames.Contains("Revised Document Number") ? "RevisedDocumentNumber" : FGVSahajSugamTSDWANX1.ColumnNames.Contains("Document Number") ? "DocumentNumber" : "";
                    // Same precedence for the date field: the revised date column wins over the
                    // plain document date.
                    string placedate = FGVSahajSugamTSDWANX1.ColumnNames.Contains("Revised Document date") ? "RevisedDocumentdate" : FGVSahajSugamTSDWANX1.ColumnNames.Contains("Document date") ? "Documentdate" : "";
                    bool bCheck = false;
                    for (int j = 0; j < FGVSahajSugamTSDWANX1.GridRows; j++)
                    {
                        if (Convert.ToBoolean(FGVSahajSugamTSDWANX1.GetText(j, "Selection")))
                        {
                            bCheck = true;
                            // The value is read from whichever number column was picked above. It
                            // is always compared against each record's DocumentNumber, even when
                            // it came from the revised column.
                            string sDocumentNumber = Convert.ToString(FGVSahajSugamTSDWANX1.GetText(j, placeofsupply));
                            string sDate = Convert.ToString(FGVSahajSugamTSDWANX1.GetText(j, placedate));
                            // Convert.ToInt32 throws on non-numeric text, and the outer catch then
                            // reports it and stops the whole loop.
                            int VoucherType = Convert.ToInt32(FGVSahajSugamTSDWANX1.GetText(j, "VoucherType"));

                            List<Annexure1TableSummary> lstHSNTable = new List<Annexure1TableSummary>();

                            // Matching uses voucher type plus document number only; the date read
                            // above plays no part. As in the party-wise view, e-commerce records
                            // are dropped unless the raw table index is 9.
                            lstHSNTable = lstTableSummary.Where(x => x.VoucherType == VoucherType && x.DocumentNumber == sDocumentNumber && (iSelectedIndex != 9 ? string.IsNullOrWhiteSpace(x.EcommerceGSTIN) : true)).ToList();

                            if (lstHSNTable.Count > 0)
                            {
                                // Each record becomes one HSN line holding its document number,
                                // date, HSN code and tax amounts, so a document split over several
                                // HSN codes yields several lines.
                                List<SummaryHSNWise> lstHSN = lstHSNTable.Select(x => new SummaryHSNWise()
                                {
                                    DocNo = x.DocumentNumber,
                                    DocDate = x.Documentdate,
                                    HSNCode = x.HSN,
                                    Totaltaxablevalue = x.TaxableValue,
                                    TotalIntegratedtax = x.Integratedtax,
                                    TotalCentraltax = x.Centraltax,
                                    TotalStateUTtax = x.StateUTtax,
                                    TotalCess = x.Cess
                                }).ToList();

                                // Column-set kind 2 is the HSN-wise layout for this table.
                                List<string> lstColNames = GetColNames(iSelectedIndex - 1, 2, cmbTypeofReturn.SelectedIndex);
                                wndHSNWise w1 = new wndHSNWise("HSN Wise Summary", objPref, lstColNames, lstHSN);
                                w1.ShowDialog();
                                ResetFGridCheckBoxCheckedRows("Selection", FGVSahajSugamTSDWANX1);
                            }
                            else
                            {
                                // Unlike the party-wise button, an empty match is reported, once
                                // for each ticked row that finds nothing.
                                FControls.FMessageBox.Show("No Invoice data found.", "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                            }
                        }
                    }
                    if (!bCheck)
                    {
                        FControls.FMessageBox.Show("Selection is mandatory in Grid.", "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    }
                }
                else
                {
                    FControls.FMessageBox.Show("Table name selection is mandatory.", "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }
            }
            catch (Exception Ex)
            {
                FControls.FMessageBox.Show(Ex.Message, "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] btnSahajSugamTSDWViewANX1_Click : " + Ex.Message);
            }
        }
        #endregion

        #region DataGrid_Events
        /// <summary>
        /// Styles rows as the Annexure-2 main grid loads them: every row is made read-only, and
        /// rows after the fourth are tinted with the total colour.
        /// </summary>
        private void DGVSahajSugamANX2Main_LoadingRow(object sender, System.Windows.Controls.DataGridRowEventArgs e)
        {
            try
            {
                // GetIndex is zero-based, so indexes 0 to 3 keep the default background. For
                // example, the fifth row (index 4) is the first one to get the clrTotal brush.
                int iSelectedIndex = e.Row.GetIndex();
                if (iSelectedIndex > 3)
                {

                    e.Row.Background = new System.Windows.Media.SolidColorBrush(clrTotal);
                }
                // Applies to every row regardless of index, so none of the rows in this grid
                // accepts input.
                e.Row.IsEnabled = false;
            }
            catch (Exception Ex)
            {
                FControls.FMessageBox.Show(Ex.Message, "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] DGVSahajSugamANX2Main_LoadingRow : " + Ex.Message);
            }
        }
        #endregion

        #region Click_Events
        /// <summary>
        /// Annexure-2 counterpart of the party-wise view. It follows the same per-row flow but has
        /// no place-of-supply filter.
        /// </summary>
        private void btnSahajSugamTSSWViewANX2_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                int iSelectedIndex = cmbSahajSugamTableNameANX2.SelectedIndex;
                if (iSelectedIndex > 0)
                {
                    // As in the Annexure-1 handlers, a false result from this check ends the
                    // handler without a message.
                    bool bCheckBoxchanged = ChekcMultipleCheckBoxChanged(FGVSahajSugamTSSWANX2, -1);
                    if (!bCheckBoxchanged)
                        return;
                    bool bCheck = false;
                    for (int j = 0; j < FGVSahajSugamTSSWANX2.GridRows; j++)
                    {
                        if (Convert.ToBoolean(FGVSahajSugamTSSWANX2.GetText(j, "Selection")))
                        {
                            bCheck = true;
                            string sCVCode = Convert.ToString(FGVSahajSugamTSSWANX2.GetText(j, "CustomerVendorCode"));
                            string sBusType = string.Empty;
                            // Return types 5 and 8 share one Annexure-2 business-type mapping. For
                            // any other return type sBusType stays empty, so only records with an
                            // empty NRBusinessType match.
                            if (cmbTypeofReturn.SelectedIndex == 5 || cmbTypeofReturn.SelectedIndex == 8)
                            {
                                sBusType = GetBusinessTypeByIndexSahajSugamAnn2(iSelectedIndex - 1);
                            }


                            List<SummaryInvoiceWise> lstinvoicewise = new List<SummaryInvoiceWise>();
                            // Matches on party code and business type only. The e-commerce
                            // exclusion again depends on the raw table-combo index not being 9.
                            List<Annexure1TableSummary> lstInvoice = lstTableSummary.Where(x => x.CustomerVendorCode == sCVCode && x.NRBusinessType == sBusType && ((iSelectedIndex != 9) ? string.IsNullOrWhiteSpace(x.EcommerceGSTIN) : true)).ToList();
                            // If no record matches, nothing opens for this row and no message
                            // appears.
                            if (lstInvoice.Count > 0)
                            {
                                lstinvoicewise = lstInvoice.Select(x => new SummaryInvoiceWise()
                                {
                                    GSTIN = x.GSTIN,
                                    VoucherType = x.VoucherType,
                                    DocumentNumber = x.DocumentNumber,
                                    Documentdate = x.Documentdate,
                                    DocumentType = x.DocumentType,
                                    HSN = x.HSN,
                                    PlaceofSupply = x.PlaceofSupply,
                                    InvoiceValue = x.InvoiceValue,
                                    TaxableValue = x.TaxableValue,
                                    Integratedtax = x.Integratedtax,
                                    Centraltax = x.Centraltax,
                                    StateUTtax = x.StateUTtax,
                                    Cess = x.Cess,
                                    ExportType = x.ExportType,
                                    PortCode = x.PortCode,
                                    ShippingBillNumber = x.ShippingBillNumber,
                                    ShippingBilldate = x.ShippingBilldate,
                                    Billofentrynumber = x.Billofentrynumber,
                                    Billofentrydate = x.Billofentrydate,
                                    Billofentryvalue = x.Billofentryvalue,
                                    BillNumber = x.BillNumber,
                                    Billdate = x.Billdate,
                                    OriginalDocumentNumber = x.OriginalDocumentNumber,
                                    OriginalDocumentdate = x.OriginalDocumentdate,
                                    OriginalDocumenttype = x.OriginalDocumenttype,
                                    OriginalInvoicevalue = x.OriginalInvoicevalue,
                                    RevisedDocumentNumber = x.RevisedDocumentNumber,
                                    RevisedDocumentdate = x.RevisedDocumentdate,
                                    RevisedDocumenttype = x.RevisedDocumenttype,
                                    RevisedInvoicevalue = x.RevisedInvoicevalue,
                                }).ToList();
                                // Same column lookup as the Annexure-1 view: kind 3 gives the
                                // invoice columns and kind 2 gives the HSN columns for the
                                // zero-based table index.
                                List<string> lstColNames = GetColNames(iSelectedIndex - 1, 3, cmbTypeofReturn.SelectedIndex);

                                List<string> lstHSNColNames = GetColNames(iSelectedIndex - 1, 2, cmbTypeofReturn.SelectedIndex);
                                wndInvoiceWiseSummary w1 = new wndInvoiceWiseSummary("Invoice Wise Summary", objPref, lstColNames, lstHSNColNames, lstinvoicewise);
                                w1.ShowDialog();
                                // The Selection ticks are cleared only after the modal window is
                                // closed.
                                ResetFGridCheckBoxCheckedRows("Selection", FGVSahajSugamTSSWANX2);
                            }
                        }
                    }
                    if (!bCheck)
                    {
                        FControls.FMessageBox.Show("Selection is mandatory in Grid.", "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        return;
                    }
                }
                else
                {
                    FControls.FMessageBox.Show("Table name selection is mandatory.", "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }
            }
            catch (Exception Ex)
            {
                FControls.FMessageBox.Show(Ex.Message, "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                // The log entry names the Annexure-1 handler, so search for that name when tracing
                // errors raised from this button.
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] btnSahajSugamTSSWViewANX1_Click : " + Ex.Message);
            }
        }

        /// <summary>
        /// Annexure-2 counterpart of the document-wise view. It uses the same column precedence,
        /// voucher-type and document-number matching and HSN projection as the Annexure-1 handler.
        /// </summary>
        private void btnSahajSugamTSDWViewANX2_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                int iSelectedIndex = cmbSahajSugamTableNameANX2.SelectedIndex;
                if (iSelectedIndex > 0)
                {
                    bool bCheckBoxchanged = ChekcMultipleCheckBoxChanged(FGVSahajSugamTSDWANX2, -1);
                    if (!bCheckBoxchanged)
                        return;
                    // As in Annexure-1, a revised document number column is preferred over the
                    // plain one. If neither caption is present, the field key is empty.
                    string placeofsupply = FGVSahajSugamTSDWANX2.ColumnNames.Contains("Revised Document Number") ? "RevisedDocumentNumber" : FGVSahajSugamTSDWANX2.ColumnNames.Contains("Document Number") ? "DocumentNumber" : "";
                    string placedate = FGVSahajSugamTSDWANX2.ColumnNames.Contains("Revised Document date") ? "RevisedDocumentdate" : FGVSahajSugamTSDWANX2.ColumnNames.Contains("Document date") ? "Documentdate" : "";
                    bool bCheck = false;
                    for (int j = 0; j < FGVSahajSugamTSDWANX2.GridRows; j++)
                    {
                        if (Convert.ToBoolean(FGVSahajSugamTSDWANX2.GetText(j, "Selection")))
                        {
                            bCheck = true;
                            string sDocumentNumber = Convert.ToString(FGVSahajSugamTSDWANX2.GetText(j, placeofsupply));
                            string sDate = Convert.ToString(FGVSahajSugamTSDWANX2.GetText(j, placedate));
                            // A non-numeric VoucherType cell throws here, and the outer catch
                            // handles it, ending the loop for any remaining rows.
                            int VoucherType = Convert.ToInt32(FGVSahajSugamTSDWANX2.GetText(j, "VoucherType"));

                            List<Annexure1TableSummary> lstHSNTable = new List<Annexure1TableSummary>();

                            // The date read above is not part of the filter. Records match on
                            // voucher type and document number, with e-commerce rows excluded
                            // unless the raw table index is 9.
                            lstHSNTable = lstTableSummary.Where(x => x.VoucherType == VoucherType && x.DocumentNumber == sDocumentNumber && (iSelectedIndex != 9 ? string.IsNullOrWhiteSpace(x.EcommerceGSTIN) : true)).ToList();

                            // Each ticked row with no matching record shows its own "No Invoice
                            // data found." message.
                            if (lstHSNTable.Count > 0)
                            {
                                List<SummaryHSNWise> lstHSN = lstHSNTable.Select(x => new SummaryHSNWise()
                                {
                                    DocNo = x.DocumentNumber,
                                    DocDate = x.Documentdate,
                                    HSNCode = x.HSN,
                                    Totaltaxablevalue = x.TaxableValue,
                                    TotalIntegratedtax = x.Integratedtax,
                                    TotalCentraltax = x.Centraltax,
                                    TotalStateUTtax = x.StateUTtax,
                                    TotalCess = x.Cess
                                }).ToList();

                                // The HSN window gets the kind-2 column set for the zero-based
                                // table index.
                                List<string> lstColNames = GetColNames(iSelectedIndex - 1, 2, cmbTypeofReturn.SelectedIndex);
                                wndHSNWise w1 = new wndHSNWise("HSN Wise Summary", objPref, lstColNames, lstHSN);
                                w1.ShowDialog();
                                ResetFGridCheckBoxCheckedRows("Selection", FGVSahajSugamTSDWANX2);
                            }
                            else
                            {
                                FControls.FMessageBox.Show("No Invoice data found.", "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                            }
                        }
                    }
                    if (!bCheck)
                    {
                        FControls.FMessageBox.Show("Selection is mandatory in Grid.", "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    }
                }
                else
                {
                    FControls.FMessageBox.Show("Table name selection is mandatory.", "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }
            }
            catch (Exception Ex)
            {
                FControls.FMessageBox.Show(Ex.Message, "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] btnSahajSugamTSDWViewANX2_Click : " + Ex.Message);
            }
        }
        #endregion

        private void cmbSahajSugamTSSDocumentTypeANX2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
    }
}

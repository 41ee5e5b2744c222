using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DradeVel.DataStructs;
using FControls;
using Focus.Common.DataStructs;

namespace DradeVel.UI
{
    /// <summary>
    /// The steps of the e-invoice fields mapping window that no piece holds: the Display button of a
    /// new mapping and the filling of the section grids with the e-invoice fields and a voucher
    /// type's saved mapping.
    /// </summary>
    public partial class wndEInvoiceFieldsMapping
    {
        /// <summary>
        /// A new mapping: the picked voucher type's e-invoice fields are loaded and the section grids
        /// built for it, as the constructor does for an existing mapping; the type is then locked.
        /// </summary>
        private void btnDisplay_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (foptVoucherType.SelectedID <= 0)
                {
                    FMessageBox.Show("Voucher Type selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    foptVoucherType.Focus1();
                    return;
                }
                int iVou = 0;
                bExpImpType = false;
                List<VoucherMapping> lstVoucher = lstEInvoiceVouchers.Where(x => x.iVoucherType == foptVoucherType.SelectedID).ToList();
                if (lstVoucher.Count > 0)
                {
                    bExpImpType = lstVoucher[0].IsExportType;
                    iVou = lstVoucher[0].iVType;
                }
                sError = string.Empty;
                lstEInvoiceFields = _BLEInvoice.GetEInvoiceFields(iVou, ref sError, bExpImpType);
                if (lstEInvoiceFields == null)
                {
                    FMessageBox.Show("E-Invoice fields : " + sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                CreateEInvoiceGrids(foptVoucherType.SelectedID, true);
                BindEInvoiceMapping(foptVoucherType.SelectedID);
                foptVoucherType.IsEnabled = false;
                btnDisplay.IsEnabled = false;
                btnSave.IsEnabled = true;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndEInvoiceFieldsMapping] btnDisplay_Click : " + ex.Message);
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Fills each section grid, one row per e-invoice field of the section (the rows
        /// CreateFGEInvFieldsMapping made), with the field, its mandatory mark and the voucher type's
        /// saved Focus and master fields for it (combo cells as "display#value").
        /// </summary>
        private void BindEInvoiceMapping(int iVoucherType)
        {
            sError = string.Empty;
            List<EInvoiceMapping> lstSaved = _BLEInvoice.GetEInvoiceSectionDetails(iCompId, iVoucherType, string.Empty, ref sError) ?? new List<EInvoiceMapping>();
            BindEInvoiceSection(fgBuyer, EInvoiceFieldType.Buyer, lstSaved);
            BindEInvoiceSection(fgDispatch, EInvoiceFieldType.Dispatch, lstSaved);
            BindEInvoiceSection(fgShipping, EInvoiceFieldType.Ship, lstSaved);
            BindEInvoiceSection(fgItem, EInvoiceFieldType.Item, lstSaved);
            BindEInvoiceSection(fgPayment, EInvoiceFieldType.Payment, lstSaved);
            BindEInvoiceSection(fgReference, EInvoiceFieldType.Reference, lstSaved);
            BindEInvoiceSection(fgExport, EInvoiceFieldType.Export, lstSaved);
            if (bBuyerShippingGrid)
            {
                BindEInvoiceSection(fgBuyerShipping, EInvoiceFieldType.BuyerShipping, lstSaved);
            }
        }

        private void BindEInvoiceSection(FGrid fgEInvoice, EInvoiceFieldType eSection, List<EInvoiceMapping> lstSaved)
        {
            List<EInvoiceMapping> lstFields = lstEInvoiceFields.Where(x => x.iBDSIPRE == (int)eSection).ToList();
            for (int iR = 0; iR < lstFields.Count && iR < fgEInvoice.GridRows; iR++)
            {
                EInvoiceMapping oField = lstFields[iR];
                fgEInvoice.SetCellText(iR, "sEInvFieldName", oField.sEInvoiceName + "#" + oField.sEInvoiceColumn);
                if (oField.bMandatory)
                {
                    fgEInvoice.SetCellText(iR, "bMandatory", true);
                }
                EInvoiceMapping oSaved = lstSaved.FirstOrDefault(x => x.iBDSIPRE == (int)eSection && x.sEInvoiceColumn == oField.sEInvoiceColumn);
                if (oSaved == null)
                {
                    continue;
                }
                fgEInvoice.SetCellText(iR, "iSId", oSaved.iEInvoiceSId);
                fgEInvoice.SetCellText(iR, "iSDId", oSaved.iEInvoiceSDId);
                if (!string.IsNullOrEmpty(oSaved.sColumn))
                {
                    fgEInvoice.SetCellText(iR, "sFocusFieldName", oSaved.sFocusFieldName + "#" + oSaved.sColumn);
                }
                if (!string.IsNullOrEmpty(oSaved.sFocusMasterFieldName))
                {
                    fgEInvoice.SetCellText(iR, "sFocusMasterFieldName", oSaved.sFocusMasterFieldName + "#" + oSaved.sMasterColumn);
                }
            }
        }
    }
}

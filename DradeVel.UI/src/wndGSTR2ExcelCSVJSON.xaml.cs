/*
 * Builds the GSTR2 field-mapping view for this popup from the shared VouchersMap collection.
 * getVoucherMapping picks the vouchers whose nature of document is 3 when the GSTR2A toggle is
 * checked, or all the others when it is not, and sorts them by section name. populateControls
 * rebuilds gridStackGSTR2 from every voucher's GST field mappings. It merges duplicate field
 * entries and sets the bill and bill-of-entry fields apart. It then shows one summary expander
 * with them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DradeVel.DataStructs;
using System.Windows;
using System.Windows.Controls;
using FControls;
using DradeVel.BL;
namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for wndGSTR2ExcelCSVJSON.xaml
    /// </summary>
    public partial class wndGSTR2ExcelCSVJSON : FPopupWindow
    {
        /// <summary>
        /// Returns a new list on each call, so callers may change it without touching VouchersMap.
        /// </summary>
        private List<VoucherMapping> getVoucherMapping()
        {
            List<VoucherMapping> X = new List<VoucherMapping>();
            if (btnGSTR2A_.IsChecked == true)
            {
                X = VouchersMap.Where(x => x.iNatureOfDocument == 3).ToList();
            }
            else
            {
                X = VouchersMap.Where(x => x.iNatureOfDocument != 3).ToList();
            }

            // Sorts on PadNumbers applied to each section name rather than on the raw name.
            return X.OrderBy(x =>
                    PadNumbers(x.sSectionName)).ToList();
        }
        private void populateControls()
        {
            List<GSTFieldsMapping> gstr2JSON_Map = new List<GSTFieldsMapping>();

            // Clearing first means a repeated call replaces the expander instead of stacking a
            // second one.
            gridStackGSTR2.Children.Clear();

            for (int i = 0; i < VouchersMap.Count(); i++)
            {
                gstr2JSON_Map.AddRange(VouchersMap[i].GSTFieldsMap);
            }

            // Two vouchers mapping the same focus field, column and table collapse to one entry,
            // the first one met in VouchersMap order.
            var distinctFocusFields = gstr2JSON_Map.GroupBy(x => new
            {
                x.sFocusFieldName,
                x.sColumn,
                x.sTableName
            }).Select(y => y.First()).ToList();

            // Rows bound to the BusinessTypes column are left out of everything handed to the
            // expander.
            distinctFocusFields.RemoveAll(w => w.sColumn == "BusinessTypes");

            List<GSTFieldsMapping> gstr2JSONDateTimeMap = new List<GSTFieldsMapping>();

            // Each lookup gives the first matching entry, or null when no entry has that parameter
            // name.
            GSTFieldsMapping billNo = distinctFocusFields.Where(x => x.sParameterName == "BillNo").Count() > 0 ?
                      distinctFocusFields.First(x => x.sParameterName == "BillNo") : null;

            GSTFieldsMapping billDate = distinctFocusFields.Where(x => x.sParameterName == "BillDate").Count() > 0 ?
                      distinctFocusFields.First(x => x.sParameterName == "BillDate") : null;

            GSTFieldsMapping vocNo = distinctFocusFields.Where(x => x.sParameterName == "BillofEntryNumber").Count() > 0 ?
                      distinctFocusFields.First(x => x.sParameterName == "BillofEntryNumber") : null;

            GSTFieldsMapping vocDate = distinctFocusFields.Where(x => x.sParameterName == "BillofEntryDate").Count() > 0 ?
                      distinctFocusFields.First(x => x.sParameterName == "BillofEntryDate") : null;

            GSTFieldsMapping vocValue = distinctFocusFields.Where(x => x.sParameterName == "BillofEntryValue").Count() > 0 ?
                      distinctFocusFields.First(x => x.sParameterName == "BillofEntryValue") : null;

            // With no fields left, no expander is added and the grid stays empty after the clear
            // above.
            if (distinctFocusFields.Count() > 0)
            {
                if (billNo != null)
                    gstr2JSONDateTimeMap.Add(billNo);

                if (billDate != null)
                    gstr2JSONDateTimeMap.Add(billDate);

                if (vocNo != null)
                    gstr2JSONDateTimeMap.Add(vocNo);

                if (vocDate != null)
                    gstr2JSONDateTimeMap.Add(vocDate);

                if (vocValue != null)
                    gstr2JSONDateTimeMap.Add(vocValue);

                gstr2JSONDateTimeMap = gstr2JSONDateTimeMap.GroupBy(x => x.sParameterName).Select(y => y.First()).ToList();

                if (gstr2JSONDateTimeMap.Count() > 0)
                    gstr2JSON_Map.RemoveAll(x => gstr2JSONDateTimeMap.Contains(x));

                // The expander receives all merged fields, the bill-related subset and the
                // unfiltered VouchersMap.
                D2ExpanderForSummary UI = new D2ExpanderForSummary(distinctFocusFields, gstr2JSONDateTimeMap,VouchersMap);
                UI.HeaderText = "Account Ledger";

                gridStackGSTR2.Children.Add(UI);
            }
        }
    }
}

/*
 * Fills the two Annexure 2 grids when a table is picked in the table combo box. Column headers
 * come from GetColNames and rows from GetTableSummaryData, both keyed by the chosen table and the
 * return type, and each grid is rebuilt before its rows are bound. The second grid's data request
 * also carries the name of the document type chosen in its own combo box. Any exception is shown
 * to the user and appended to a log file.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using DradeVel.DataStructs;
using FControls;
using DradeVel.BL;
using System.Windows.Documents;
using Focus.Common.DataStructs;

namespace DradeVel.UI
{
    public partial class grdNewGSTReturns : Grid
    {
        private void cmbSahajSugamTableNameANX2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                int iTableName = cmbSahajSugamTableNameANX2.SelectedIndex;
                List<String> Headers = new List<string>();
                // Index 0 is not a table, so nothing is loaded for it. Higher indices are shifted
                // down by one, so picking index 3 asks for table 2.
                if (iTableName > 0)
                {
                    iTableName = iTableName - 1;
                    // The second argument picks the grid: 0 for the first grid's headers, 1 for
                    // the second.
                    List<String> SubHeaders1 = GetColNames(iTableName, 0, cmbTypeofReturn.SelectedIndex);
                    List<String> SubHeaders2 = GetColNames(iTableName, 1, cmbTypeofReturn.SelectedIndex);
                    FGridCreation(FGVSahajSugamTSSWANX2, SubHeaders1, false, false);
                    FGridCreation(FGVSahajSugamTSDWANX2, SubHeaders2, false, false);

                    string DocType = "";
                    int iDocType = cmbSahajSugamTSSDocumentTypeANX2.SelectedIndex;
                    // The combo is reset to its first entry, but iDocType keeps -1, so no case
                    // below matches and DocType stays empty, the same result as entry 0.
                    if (iDocType == -1)
                    {
                        cmbSahajSugamTSSDocumentTypeANX2.SelectedIndex = 0;
                    }
                    switch (iDocType)
                    {
                        case 0:
                            DocType = "";
                            break;
                        case 1:
                            DocType = "Invoice";
                            break;
                        case 2:
                            DocType = "Debit Note";
                            break;
                        case 3:
                            DocType = "Credit Note";
                            break;
                    }
                    // The first grid is always requested with an empty document type; only the
                    // second uses the chosen one.
                    List<Annexure1TableSummary> dtLoadLedgerSWDataSahajSugam = GetTableSummaryData(0, iTableName, cmbTypeofReturn.SelectedIndex , "");
                    BindDataintoFGrids(FGVSahajSugamTSSWANX2, dtLoadLedgerSWDataSahajSugam);
                    List<Annexure1TableSummary> dtLoadLedgerSWDataSahajSugam2 = GetTableSummaryData(1, iTableName, cmbTypeofReturn.SelectedIndex, DocType);
                    BindDataintoFGrids(FGVSahajSugamTSDWANX2, dtLoadLedgerSWDataSahajSugam2);
                }
            }
            catch (Exception ex)
            {
                // The error is reported to the user and logged with a timestamp instead of
                // propagating out of the event handler.
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] cmbSahajSugamTableNameANX2_SelectionChanged : " + ex.Message);
            }
        }
        /// <summary>
        /// These two click handlers and the update button handler run no code when raised.
        /// </summary>
        private void fgMR3a3bSahajSugam_Click(object sender, FControls.FGrid.ClickEventArgs e)
        {
        }      

        private void fgMR3a3gSahajSugam_Click(object sender, FControls.FGrid.ClickEventArgs e)
        {
        }

        private void btnTSDWUpdateSahajSugam_Click(object sender, RoutedEventArgs e)
        {
            
        }
    }
}

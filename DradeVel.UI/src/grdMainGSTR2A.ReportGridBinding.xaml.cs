/*
 * Fills the GSTR2 report grids from G2Data by first building the grid columns and then passing
 * each G2Data list, with its target grid, to BindFGV. An exception at any step stops the remaining
 * bindings, shows its message in a message box, logs it with a timestamp and makes the method
 * return false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DradeVel.DataStructs;
using System.Windows.Controls;
namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdMainGSTR2A.xaml
    /// </summary>
    public partial class grdMainGSTR2A : Grid
    {
        #region Bind Data to Grids
        /// <summary>
        /// Returns true only when column creation and every binding finish without throwing.
        /// </summary>
        public bool BindDataToGSTR2ReportGrids()
        {
            bool retVal = true;

            try
            {
                // Columns are created before any list is bound, so every grid has its columns when
                // data arrives.
                CreateColumnsforDataGridViews();

                List<GSTR2Report> lstMatchedDocs = new List<GSTR2Report>();
                List<GSTR2Report> lstMismatchedDocs = new List<GSTR2Report>();
                List<GSTR2Report> lstDNADocs = new List<GSTR2Report>();
                List<GSTR2Report> lstDAADocs = new List<GSTR2Report>();

                // ToList builds new lists for the matched, mismatched and DNA grids, while the
                // later grids receive the G2Data lists directly.
                lstMatchedDocs = G2Data.lstMatchedData.ToList();
                lstMismatchedDocs = G2Data.lstMismatchedData.ToList();
                lstDNADocs = G2Data.lstDNAData.ToList();

                // Bindings run in sequence, so a failure partway leaves the earlier grids filled
                // and the later ones not.
                BindFGV(lstMatchedDocs, fgMatchedData);
                BindFGV(lstMismatchedDocs, fgMismatchedData);
                BindFGV(lstDNADocs, fgDNAAccounts);
                BindFGV(G2Data.lstDAAData, fgDAAccounts);
                BindFGV(G2Data.lstFIMPCDData, fgImports);
                BindFGV(G2Data.lstRCUR, fgReverseCharge);
                BindFGV(G2Data.lstG2Nil, fgNilRatedData);
                BindFGV(G2Data.lstG2AP, fgAdvPaymentsRCMsupplies);
                BindFGV(G2Data.lstG2APATj, fgAdvadjustedRCMSupplies);
       
            }
            catch (Exception ex)
            {
                retVal = false;
                FControls.FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                global::Focus.Common.DataStructs.FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR2A] BindDataToGSTR2ReportGrids : " + ex.Message);
            }
            return retVal;

        }
        #endregion
    }
}

/*
 * Counts ticked rows in a grid and checks remaining e-invoice credits. The credit check validates
 * the company's GSTIN with the taxpayer service and then reads the recharge dashboard. It shows a
 * warning and returns its text when the balance has fallen to a tenth of the credits or below.
 */
using FControls;
using DradeVel.BL;
using DradeVel.DataStructs;
using System;
using Focus.Masters.DataStructs;
using System.Windows;
using Focus.Common.DataStructs;
using Focus.GSTN.API;
using Focus.GSTN.API.Models.EWayBill;
using Focus.GSTN.API.Clients;

namespace DradeVel.UI
{
    public partial class grdBulkEInvoice
    {
        /// <summary>
        /// A row counts only when its cell text, in any letter case, is "true"; rows that are empty
        /// or hold other text are skipped.
        /// </summary>
        private int GetFGridCheckBoxCheckedCount(string checkboxDataPropertyName, FGrid fGrid)
        {
            int TotalCheckedCount = 0;
            for (int i = 0; i < fGrid.GridRows; i++)
            {
                string ischecked = Convert.ToString(fGrid.GetText(i, checkboxDataPropertyName));
                if (ischecked.ToLower().Equals("true"))
                {
                    TotalCheckedCount++;
                }
            }
            return TotalCheckedCount;
        }

        private string GeteInvoiceInfo(int CompanyId)
        {
            string tMsg = "";
            EWayBill GET_BalanceEntryCount = new EWayBill();
            string _url = GSTNConstants.EInvoiceActiveRechargeDetailsURL;
            string sCdID = objBLGen.GETFocus_CDID(false);

            long c = 0;
            // If the CDID does not parse, c stays 0 and is sent as is.
            if (long.TryParse(sCdID, out c)) { }

            string gstnNumber = string.Empty;
            int yearId = CompanyId.GetYearId();
            // The year id is taken out of CompanyId before the company code, used as the GSTIN, is
            // looked up.
            gstnNumber = (CompanyId - yearId).CompanyCodeFromId();

            EWayBill objCheck = new EWayBill();
            CheckTaxpayer checkTaxpayer = new CheckTaxpayer();
            checkTaxpayer.iCDIDNo = c;
            checkTaxpayer.sGSTINNo = gstnNumber;
            var surl = GSTNConstants.Check_TaxpayerURL;
            checkTaxpayer.iCheckEnable = 5;
            FResult tResult = objCheck.Check_Taxpayer(surl, checkTaxpayer);
            // A status of -1 or 0 clears the GSTIN, so the dashboard is then asked with an empty
            // GSTIN.
            if (tResult.iStatus == -1 || tResult.iStatus == 0)
            {
                gstnNumber = string.Empty;
            }

            FocusDashBoardData tFocusDashBoardData = GET_BalanceEntryCount.GETEInvoiceDashboard(_url, c, gstnNumber);

            if (tFocusDashBoardData.data != null)
            {
                int Credits = tFocusDashBoardData.data.EinvoiceCredits;
                int EinvoicesGenerated = tFocusDashBoardData.data.EinvoicesGenerated;
                int EinvoiceBalance = tFocusDashBoardData.data.EinvoiceBalance;
                if (Credits > 0)
                {
                    // The threshold uses integer division: with 250 credits it is 25, so a balance
                    // of 25 warns and 26 does not.
                    int tens = (Credits * 10) / 100;
                    if (EinvoiceBalance <= tens)
                    {
                        string messageInfo = "You have " + EinvoiceBalance.ToString() + " credits remaining for E-Invoice/E-WayBill. Please recharge for unhindered continuity of E-Invoice/E-WayBill generation.";
                        tMsg = messageInfo;
                        FMessageBox.Show(messageInfo, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
            }

            // Returns an empty string when no warning was shown.
            return tMsg;
        }

    }
}

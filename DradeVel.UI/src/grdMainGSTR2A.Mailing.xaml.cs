/*
 * Emails a GSTR-2A reconciliation PDF to a customer or vendor, and picks the company name that
 * goes into that mail. SendingMailData first has PDFCreation write the PDF under sPath, then
 * passes that file to objBLG2.SendingEmail, and turns the outcome into a status code. The
 * class-level sError field is passed by ref to the PDF, mail and company-name calls, so it carries
 * the latest error text between them. GetGSTINCompanyName takes the name either from a
 * multi-entity tag lookup or from the preferences object.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using FControls;
using DradeVel.BL;
using DradeVel.DataStructs;
using System.Windows.Threading;
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.GSTN.API;
using TelsaRix.Schema;
using DradeVel.UI;
using System.Windows.Media.Animation;
using Formatting = Newtonsoft.Json.Formatting;
using Newtonsoft.Json;
using Application = System.Windows.Forms.Application;



namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdMainGSTR2A.xaml
    /// </summary>
    public partial class grdMainGSTR2A : Grid
    {
        private int SendingMailData(string sPath, string FileName, List<GSTRFields> lstFocus, List<GSTRFields> lstGST, string sTitle, string CustomerVendor, string CompanyName, string CustomerVendoremail, bool bDetailedView)
        {
            // Starts at 0, so a failed PDF build, or an exception before any result is set,
            // returns 0.
            int iResult = 0;
            try
            {
                PDFCreation objPDFCreation = new PDFCreation();
                // The wait cursor covers both the PDF build and the mail send, and is released
                // when the using block ends.
                using (new OverrideCursor(Cursors.Wait))
                {
                    // GeneratePDF reports failure by returning false and leaving the reason in
                    // sError.
                    if (objPDFCreation.GeneratePDF(sPath, FileName, lstFocus, lstGST, sTitle, CustomerVendor,CompanyName,bDetailedView, ref sError))
                    {
                        // The mail attachment path is built from the same sPath passed to
                        // GeneratePDF, so it points at the generated PDF.
                        string sAttachmentPath = System.IO.Path.Combine(sPath, FileName);
                        bool bResult = this.objBLG2.SendingEmail(sAttachmentPath, CustomerVendoremail, CompanyName, sTitle, ref sError);
                        if (bResult)
                        {
                            iResult = 1;
                        }
                        else if(sError!="")
                        {
                           OverrideCursor objOverrideCursor = new OverrideCursor(Cursors.Arrow);
                            // -1 means the send failed and left error text; a failed send with
                            // empty sError falls through to 0.
                            iResult=-1;
                            FMessageBox.Show("Mail Settings is not defined in Configure Transactions.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                        }
                        else if(!bResult)
                        {
                            iResult = 0;

                        }
                    }
                    else
                    {
                        OverrideCursor objOverrideCursor = new OverrideCursor(Cursors.Arrow);
                        // A PDF failure is only logged, with no message box, and the method
                        // returns 0.
                        FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " SendingMailData()[GeneratePDF()] : " + sError);
                    }
                }
                return iResult;
            }
            catch (Exception Ex)
            {
                // Exceptions are shown and logged, and the code reached so far is returned instead
                // of rethrowing.
                FMessageBox.Show(Ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdMainGSTR2A] SendingMailData : " + Ex.Message);
                return iResult;
            }
        }

        private string GetGSTINCompanyName()
        {
            string CompanyName = string.Empty;
            try
            {
                // The tag lookup is used only when iCDId is positive and iTag is non-negative, so
                // iTag 0 qualifies but -1 does not.
                if (this.objPref.iCDId > 0 && this.objPref.iTag > -1)
                {
                    bool isAllMasterMapped = false;
                    CompanyName = this.objBLGen.GetMultiEnityTagCompanyName(this.iCompId, this.objPref.iTag, this.iMultiTag, ref isAllMasterMapped, ref this.sError);
                    if (string.IsNullOrEmpty(CompanyName))
                    {
                        // An empty lookup result returns "" and does not fall back to
                        // objPref.sCompanyName.
                        return "";
                    }
                }
                else
                {
                    CompanyName = this.objPref.sCompanyName;
                }
                return CompanyName;
            }
            catch (Exception Ex)
            {
                FMessageBox.Show(Ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdMainGSTR2A] GetGSTINCompanyName : " + Ex.Message);
                return CompanyName;
            }
        }
    }
}

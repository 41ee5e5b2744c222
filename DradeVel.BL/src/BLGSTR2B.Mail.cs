using System;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;

namespace DradeVel.BL
{
    public partial class BLGSTR2B
    {
        /// <summary>
        /// Mails a supplier its GSTR-2B reconciliation rows of the month: the GSTR-2B PDF
        /// (PDFCreation.GenerateGSTR2BPDF) attached to a mail through BLGSTR2.SendingEmail, as the
        /// GSTR-2A supplier mails go (GSTR2AW's SendingMailData). 1 sent, -1 not sent with an error
        /// message, 0 not sent (no PDF, or an exception).
        /// </summary>
        public int SendingGSTR2BMailData(int iCompId, GSTR2BNotify objNotify, string sCompanyName, string SellerGSTIN, string Month, ref string strErrorMessage)
        {
            return SendGSTR2BMail(false, objNotify, sCompanyName, SellerGSTIN, Month, ref strErrorMessage);
        }

        /// <summary>
        /// The same mail of the supplier's unreconciled rows (032's GSTR-2B unreconciled page): the
        /// PDF drawn as the unreconciled one (GenerateGSTR2BPDF's UnReconcile).
        /// </summary>
        public int GSTR2BUnReconcileMailData(int iCompId, GSTR2BNotify objNotify, string sCompanyName, string SellerGSTIN, string Month, ref string strErrorMessage)
        {
            return SendGSTR2BMail(true, objNotify, sCompanyName, SellerGSTIN, Month, ref strErrorMessage);
        }

        private int SendGSTR2BMail(bool bUnReconcile, GSTR2BNotify objNotify, string sCompanyName, string SellerGSTIN, string Month, ref string strErrorMessage)
        {
            int iStatus = 0;
            try
            {
                string sPath = AppDomain.CurrentDomain.BaseDirectory.ToString();
                string sFileName = objNotify.sCustomer + " " + objNotify.sGSTIN + ".pdf";
                if (new PDFCreation().GenerateGSTR2BPDF(bUnReconcile, sPath, sFileName, objNotify, sCompanyName, SellerGSTIN, Month, ref strErrorMessage))
                {
                    if (new BLGSTR2().SendingEmail(sPath + "\\" + sFileName, objNotify.sEmail, sCompanyName, "GSTR-2B", ref strErrorMessage))
                    {
                        iStatus = 1;
                    }
                    else if (strErrorMessage != "")
                    {
                        iStatus = -1;
                    }
                }
            }
            catch (Exception ex)
            {
                iStatus = 0;
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR2B] SendingGSTR2BMailData : " + ex.Message);
            }
            return iStatus;
        }
    }
}

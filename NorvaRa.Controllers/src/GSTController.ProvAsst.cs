using System.Collections.Generic;
using System.Web.Mvc;
using DradeVel.BL;
using DradeVel.DataStructs;

namespace NorvaRa.Controllers
{
    /// <summary>
    /// The members of GSTController that pieces ProvAsstEditAndRCMSelfInvoice (provisional assessment, RCM self-invoices) and GSTR2BRecoSettingsAndNotify (GSTR-2B supplier mails) use
    /// and no piece holds.
    /// </summary>
    public partial class GSTController : Controller
    {
        // The products of the provisional assessment being edited (piece ProvAsstEditAndRCMSelfInvoice fills it and hands it
        // to the view).
        List<ProvAsstProducts> objprodutlist;

        // The customer's CDID that piece PreferenceSave's preferences save hands back (SavePreferencesDetails'
        // ref argument); piece ProvAsstEditAndRCMSelfInvoice stores it with a provisional assessment. 0 until a save sets it.
        int iCDID = 0;

        // The GSTR-2 BL whose mail settings the GSTR-2B supplier mails read (piece GSTR2BRecoSettingsAndNotify; piece GSTR2BUnreconciledData too).
        BLGSTR2 objBLG2 = new BLGSTR2();

        /// <summary>
        /// Writes a GSTR-1/RCM log to the log file of that name (the GST log folder, as the
        /// other returns' upload logs) and returns its path.
        /// </summary>
        public string GSTR1UploadLog(string content, string sFileName)
        {
            new BL_General().GSTRUploadLog("GSTR1 Upload", content, sFileName);
            return System.AppDomain.CurrentDomain.BaseDirectory.ToString() + "DradeVelLog" + "\\" + sFileName;
        }
    }
}

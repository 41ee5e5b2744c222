/*
 * Builds a session record from the given credentials, the app key bytes and the current time,
 * saves it through BL_General.SaveSessionInfo for the company, logs the error text, and returns
 * the save result, or 0 if anything throws.
 */
using System;
using SetLog = TelsaRix.Schema.SetLog;
using DradeVel.DataStructs;
using DradeVel.BL;
using Focus.GSTN.API;
using Focus.Common.DataStructs;
using Focus.CoreMasters.BL;

namespace DradeVel.BL
{
    public class BLGSPAPI
    {
        private BL_General objBLGen = new BL_General();
        /// <summary>
        /// Filled by SaveSessionInfo through ref and never reset here, so text from one call can
        /// still be there on the next.
        /// </summary>
        private string sError = String.Empty;

        public int SaveSession(int CompanyId, string sgstn, string suserid, string authtoken, string sek, int expiry)
        {
            try
            {
               
                DradeVel.DataStructs.SessionInfo sess = new DradeVel.DataStructs.SessionInfo();
                sess.sGSTN = sgstn;
                sess.sGSTNUserName = suserid;
                sess.Appkeyhex = GSTNConstants.ByteArrayToString(GSTNConstants.GetAppKeyBytes());
                sess.sAuthtoken = authtoken;
                sess.sSecurekey = sek;
                sess.iNumberofvisits = 1;

                // The same captured time sets both creation and last access, so they start equal.
                DateTime dt = DateTime.Now;
                sess.iCreationDateTime = UpdateDatabase.DateTimeToInt(dt);
                sess.iDateTimeofLastAccess = UpdateDatabase.DateTimeToInt(dt);
                // With expiry 30, the expiry time is 30 minutes after now; it is stored both as
                // minutes and as a converted timestamp.
                dt = DateTime.Now.AddMinutes(expiry);
                sess.iExpiryTimeMinutes = expiry;
                sess.iExpiryDateTime = UpdateDatabase.DateTimeToInt(dt);
                int result = objBLGen.SaveSessionInfo(CompanyId,sess, ref sError);
                SetLog.Log("FocusGSPAPI","SaveSession :" + sError.ToString());
                return result;

            }
            catch (Exception ex)
            {
                SetLog.Log("FocusGSPAPI","SaveSession :" + ex.Message.ToString());
                // Callers get 0 rather than the exception, so they cannot tell why the save
                // failed.
                return 0;
            }
        }

    }
}

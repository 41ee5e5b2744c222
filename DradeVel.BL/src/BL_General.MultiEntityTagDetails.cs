using System;
using System.Data;
using Focus.Common.DataStructs;

namespace DradeVel.BL
{
    public partial class BL_General
    {
        /// <summary>
        /// The details of a multi-entity tag master (iTag the tag's master type, iMasterId the
        /// master) that the access point's taxpayer registration sends for the entity (032's
        /// SaveTaxpayerdetailsMultiEntity, 015's preferences): GSTIN, state (the state master's id),
        /// city, PAN (the GSTIN's characters 3–12, the PAN a GSTIN is made from), company name,
        /// address, mobile, PIN, e-mail from the master's columns as the other tag look-ups read
        /// them; the type of taxpayer and the group flag as numbers. No source names a column for
        /// the contact person, the phone, the "live" flag or the status: they are left as given,
        /// and no caller reads them. On a failure the values stay as given and the error is logged.
        /// </summary>
        public void GetMultiEnityTagDetailsAPI(int iCompId, int iTag, int iMasterId, ref string sTypeofTaxpayer, ref string sGSTIN,
            ref string sStateId, ref string sCity, ref string sPAN, ref string sCompanyName, ref string sAddress, ref string sContactPerson,
            ref string sMobile, ref string sPhoneNo, ref string sPIN, ref string sEmail, ref string sIsGroup, ref string sIsLive, ref string sStatus)
        {
            string sError = string.Empty;
            try
            {
                string sMasterTableName = GetMasterTableName(iCompId, iTag, ref sError);
                DataSet ds = objBLreg.GetData("select ISNULL(TypeofTaxpayers,0) TypeofTaxpayers, ISNULL(GSTIN,'') GSTIN, ISNULL(StateName,0) StateName, ISNULL(iCityName,'') iCityName,"
                    + " ISNULL(CompanyName,'') CompanyName, ISNULL(Address,'') Address, ISNULL(Mobile,'') Mobile, ISNULL(PIN,'') PIN, ISNULL(Email,'') Email, bGroup"
                    + " from " + sMasterTableName + " where iMasterId = @iMasterId", ref sError, iCompId, "@iMasterId", iMasterId);
                if (ds == null)
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMultiEnityTagDetailsAPI : GetData - " + sError);
                    return;
                }
                if (ds.Tables[0].Rows.Count == 0)
                {
                    return;
                }
                DataRow dr = ds.Tables[0].Rows[0];
                sTypeofTaxpayer = Convert.ToString(dr["TypeofTaxpayers"]);
                sGSTIN = Convert.ToString(dr["GSTIN"]);
                sStateId = Convert.ToString(dr["StateName"]);
                sCity = Convert.ToString(dr["iCityName"]);
                sPAN = sGSTIN.Length >= 12 ? sGSTIN.Substring(2, 10) : string.Empty;
                sCompanyName = Convert.ToString(dr["CompanyName"]);
                sAddress = Convert.ToString(dr["Address"]);
                sMobile = Convert.ToString(dr["Mobile"]);
                sPIN = Convert.ToString(dr["PIN"]);
                sEmail = Convert.ToString(dr["Email"]);
                sIsGroup = Convert.ToString(Convert.ToInt32(dr["bGroup"]));
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMultiEnityTagDetailsAPI : " + ex.Message);
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Data;
using Focus.Common.DataStructs;

namespace DradeVel.BL
{
    /// <summary>
    /// The look-ups 015's ClsDradeVel calls on BL_General that no piece holds: a tag's master name,
    /// the company's accounting/inventory tag masters, a state's name by its code, the returns
    /// credentials of the company or a tag master, and the GST network calls' log.
    /// </summary>
    public partial class BL_General
    {
        /// <summary>
        /// The master name (cCore_MasterDef.sMasterName) of a tag's master type, as BL_General.GetMasterNameById
        /// reads it; empty when there is none.
        /// </summary>
        public string GetTagMasterName(int iTag, ref string strError)
        {
            return GetMasterNameById(iTag);
        }

        /// <summary>
        /// The company's accounting (FA) and inventory tag masters, as the tag preferences keep them
        /// (cCore_PreferenceVal_ category 0, field 0 the accounting tag, 1 the inventory tag, as GetFATag and
        /// the vGST_FAInvTags_ view read them): ID the master type, Name its name, Tag the field (ClsDradeVel's
        /// BookType). Null when the query fails, the reason in strError.
        /// </summary>
        public List<IdNamePair> GetFAInventoryTagMasters(ref string strError)
        {
            DataSet ds = new BL_Registry().GetData("select Pref.iValue, cCore_MasterDef.sMasterName, Pref.iFieldId from cCore_PreferenceVal_" + GetiYearID.iYearID.ToString()
                + " Pref JOIN cCore_MasterDef ON cCore_MasterDef.iMasterTypeId = Pref.iValue where Pref.iCategory = 0 and Pref.iFieldId IN (0,1)", ref strError, 0);
            if (ds == null)
            {
                return null;
            }
            List<IdNamePair> lstTags = new List<IdNamePair>();
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                lstTags.Add(new IdNamePair { ID = Convert.ToInt32(row["iValue"]), Name = Convert.ToString(row["sMasterName"]), Tag = Convert.ToInt32(row["iFieldId"]) });
            }
            return lstTags;
        }

        /// <summary>
        /// The name of the state whose code (TIN) is given, as BL_General.GetStatename reads it; empty when none.
        /// </summary>
        public string GetStatenamefromTIN(int iTIN)
        {
            return GetStatename(iTIN);
        }

        /// <summary>
        /// The GST returns credentials of the company (iTag 0) or a multi-entity tag master, as
        /// BLPreferences.GetReturnsCredentials reads them: the state code (the GSTIN's first two digits), the
        /// GSTIN and the GST network user. 1 when they are kept, 0 when not (the reason in strError).
        /// </summary>
        public int GetGSTNDetails(int iCompanyId, int iTag, ref string sStateCode, ref string sGSTIN, ref string sUserName, ref string strError)
        {
            return new BLPreferences().GetReturnsCredentials(iCompanyId, iTag, ref sGSTIN, ref sUserName, ref sStateCode, ref strError) ? 1 : 0;
        }

        /// <summary>
        /// Logs a GST network call (tGST_PayloadAPIDetails_), as BLReturnsFiling.SaveAPIDetails does.
        /// </summary>
        public int SaveAPIDetails(int iCompanyId, string GSTIN, string GSTINuserid, string Period, string APIName, string APIAction,
            string ReferenceId, string Status, string MachineName, DateTime CurrentDT, bool bstatus)
        {
            return new BLReturnsFiling().SaveAPIDetails(iCompanyId, GSTIN, GSTINuserid, Period, APIName, APIAction, ReferenceId, Status, MachineName, CurrentDT, bstatus);
        }
    }
}

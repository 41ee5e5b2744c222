using System;
using System.Collections.Generic;
using System.Data;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;

namespace DradeVel.BL
{
    public partial class BLPreferences
    {
        /// <summary>
        /// The e-invoice credentials kept for the multi-entity tag masters
        /// (cGST_EInvoiceCredentials, tag master above 0): tag master, user, password, GSTIN.
        /// Null when the query fails (the reason in strError).
        /// </summary>
        public List<GSTEInvoice> GetMETagEInvMastersData(int iCompId, ref string strError)
        {
            DataSet ds = new BL_Registry().GetData("select iTagMasterId, sUserName, sPassword, ISNULL(sGSTIN, '') sGSTIN from cGST_EInvoiceCredentials where iTagMasterId > 0 order by iTagMasterId", ref strError, iCompId);
            return ds == null ? null : new BL_General().ConvertToList<GSTEInvoice>(ds);
        }

        /// <summary>
        /// Deletes the e-invoice credentials of a tag master: the rows deleted, -1 when the
        /// delete fails (the reason in strError).
        /// </summary>
        public int DeleteEInvoiceCredentials(int iCompId, int iTagMasterId, ref string strError)
        {
            return DeleteTagCredentials(iCompId, "cGST_EInvoiceCredentials", iTagMasterId, ref strError);
        }

        /// <summary>
        /// Deletes the online e-way bill credentials of a tag master (cGST_EWBCredentials), as
        /// DeleteEInvoiceCredentials.
        /// </summary>
        public int DeleteEWaybillCredentials(int iCompId, int iTagMasterId, ref string strError)
        {
            return DeleteTagCredentials(iCompId, "cGST_EWBCredentials", iTagMasterId, ref strError);
        }

        /// <summary>
        /// Deletes the returns credentials of a tag master (cGST_ReturnsCredentials, as
        /// GetReturnsCredentials reads them), as DeleteEInvoiceCredentials.
        /// </summary>
        public int DeleteReturnsCredentials(int iCompId, int iTagMasterId, ref string strError)
        {
            return DeleteTagCredentials(iCompId, "cGST_ReturnsCredentials", iTagMasterId, ref strError);
        }

        private int DeleteTagCredentials(int iCompId, string sTable, int iTagMasterId, ref string strError)
        {
            strError = string.Empty;
            DataSet ds = new BL_Registry().GetData("delete from " + sTable + " where iTagMasterId = @iTagMasterId select @@ROWCOUNT", ref strError, iCompId, "@iTagMasterId", iTagMasterId);
            return ds == null ? -1 : Convert.ToInt32(ds.Tables[0].Rows[0][0]);
        }

        /// <summary>
        /// Switches e-invoicing off (the preferences' e-invoice disable): the e-invoice settings
        /// (cGST_EInvoice) are deleted, so GetEInvoiceDetails reads them as not set up
        /// (iEInvoiceId 0). The rows deleted, -1 when the delete fails.
        /// </summary>
        public int ReseteInvoice(int iCompId, ref string strError)
        {
            strError = string.Empty;
            DataSet ds = new BL_Registry().GetData("delete from cGST_EInvoice select @@ROWCOUNT", ref strError, iCompId);
            return ds == null ? -1 : Convert.ToInt32(ds.Tables[0].Rows[0][0]);
        }

        /// <summary>
        /// Sets one column of the company's preferences row (cGST_Preferences, iCDId) to the
        /// value, as a parameter: the rows updated, -1 when the update fails.
        /// </summary>
        public int UpdatePreference(int iCompId, int iCDId, string sColumn, object oValue, ref string strError)
        {
            strError = string.Empty;
            DataSet ds = new BL_Registry().GetData("update cGST_Preferences set [" + sColumn.Replace("]", "]]") + "] = @oValue where iCDId = @iCDId select @@ROWCOUNT", ref strError, iCompId, "@oValue", oValue, "@iCDId", iCDId);
            return ds == null ? -1 : Convert.ToInt32(ds.Tables[0].Rows[0][0]);
        }
    }
}

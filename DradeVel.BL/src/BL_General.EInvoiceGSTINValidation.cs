using System.Data;
using DradeVel.DataStructs;

namespace DradeVel.BL
{
    public partial class BL_General
    {
        /// <summary>
        /// The e-invoice credentials a multi-entity company's GSTIN validation signs in with: the
        /// first tag master (cGST_EInvoiceCredentials) that has a user and password kept, as
        /// GetEInvoiceTagCredentials reads a tag's. With none (or when the query fails, the reason
        /// in sError) the answer carries iTagMasterId 0, which the callers read as "no credentials".
        /// </summary>
        public GSTEInvoice GetEInvoiceTagCredentialsGSTINValidation(ref string sError)
        {
            DataSet ds = objBLreg.GetData("select top 1 iTagMasterId, sUserName, sPassword, ISNULL(sGSTIN, '') sGSTIN from cGST_EInvoiceCredentials"
                + " where ISNULL(sUserName, '') <> '' and ISNULL(sPassword, '') <> '' order by iTagMasterId", ref sError, 0);
            return ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0 ? EInvoiceTagCredentials(ds.Tables[0].Rows[0]) : new GSTEInvoice();
        }
    }
}

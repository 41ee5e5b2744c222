using System.Data;
using DradeVel.DataStructs;

namespace DradeVel.BL
{
    public partial class BL_General
    {
        /// <summary>
        /// The e-invoice credentials (cGST_EInvoiceCredentials) of a multi-entity tag master (iTag
        /// the tag's master type): the master's own row, else the nearest group above it that has
        /// one, as GetEWayBillTagCredentials finds the e-way bill's. With none (or when a query
        /// fails, the reason in sError) the answer carries iTagMasterId 0, which the bulk e-invoice
        /// screen reads as "no tag credentials".
        /// </summary>
        public GSTEInvoice GetEInvoiceTagCredentials(int iCompId, int iTag, int iTagMasterId, ref string sError)
        {
            bool bFailed;
            DataRow row = TagCredentialsRow(iCompId, iTag, iTagMasterId, "select iTagMasterId, sUserName, sPassword, ISNULL(sGSTIN, '') sGSTIN from cGST_EInvoiceCredentials where iTagMasterId = @iTagMasterId", ref sError, out bFailed);
            return row == null ? new GSTEInvoice() : EInvoiceTagCredentials(row);
        }
    }
}

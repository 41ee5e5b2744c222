using System;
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
            BL_Registry objReg = new BL_Registry();
            string sMasterTableName = GetMasterTableName(iCompId, iTag, ref sError);
            int iMasterId = iTagMasterId;
            while (iMasterId > 0)
            {
                DataSet ds = objReg.GetData("select iTagMasterId, sUserName, sPassword, ISNULL(sGSTIN, '') sGSTIN from cGST_EInvoiceCredentials where iTagMasterId = @iTagMasterId",
                    ref sError, iCompId, "@iTagMasterId", iMasterId);
                if (ds == null)
                {
                    break;
                }
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataRow row = ds.Tables[0].Rows[0];
                    return new GSTEInvoice
                    {
                        iTagMasterId = Convert.ToInt32(row["iTagMasterId"]),
                        sUserName = Convert.ToString(row["sUserName"]),
                        sPassword = Convert.ToString(row["sPassword"]),
                        sGSTIN = Convert.ToString(row["sGSTIN"])
                    };
                }
                if (string.IsNullOrEmpty(sMasterTableName))
                {
                    break;
                }
                DataSet dsParent = objReg.GetData("select ISNULL(iParentId, 0) from " + sMasterTableName + " where iMasterId = @iMasterId", ref sError, iCompId, "@iMasterId", iMasterId);
                if (dsParent == null)
                {
                    break;
                }
                iMasterId = dsParent.Tables[0].Rows.Count == 0 ? 0 : Convert.ToInt32(dsParent.Tables[0].Rows[0][0]);
            }
            return new GSTEInvoice();
        }
    }
}

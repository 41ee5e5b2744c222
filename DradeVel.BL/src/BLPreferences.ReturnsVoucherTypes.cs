using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using DradeVel.DataStructs;

namespace DradeVel.BL
{
    /// <summary>
    /// The preferences' returns voucher types (how each voucher type's party is read for the
    /// returns), which the GST preferences page saves and the e-invoice trigger reads; no piece
    /// holds them.
    /// </summary>
    public partial class BLPreferences
    {
        /// <summary>
        /// The returns voucher types kept (cGST_ReturnsVoucherTypes; no source names the table);
        /// null when the query fails (logged).
        /// </summary>
        public List<ReturnsVoucherTypes> GetReturnsVoucherTypes(int iCompId)
        {
            string sError = string.Empty;
            DataSet ds = new BL_Registry().GetData("select iVoucherTypeId, iVType from cGST_ReturnsVoucherTypes order by iVoucherTypeId", ref sError, iCompId);
            if (ds == null)
            {
                return null;
            }
            List<ReturnsVoucherTypes> lstVT = new List<ReturnsVoucherTypes>();
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                lstVT.Add(new ReturnsVoucherTypes { iVoucherTypeId = Convert.ToInt32(row["iVoucherTypeId"]), iVType = Convert.ToInt32(row["iVType"]) });
            }
            return lstVT;
        }

        /// <summary>
        /// Keeps the given returns voucher types in place of those kept before (one batch). The
        /// answer's error (code "Err04", the reason) is set when the save fails.
        /// </summary>
        public StatusDetails SaveReturnsVoucherType(int iCompId, List<ReturnsVoucherTypes> lstVT)
        {
            StringBuilder sbSql = new StringBuilder("delete from cGST_ReturnsVoucherTypes;");
            List<object> lstParams = new List<object>();
            for (int i = 0; lstVT != null && i < lstVT.Count; i++)
            {
                sbSql.Append(" insert into cGST_ReturnsVoucherTypes (iVoucherTypeId, iVType) values (@iVoucherTypeId" + i + ", @iVType" + i + ");");
                lstParams.Add("@iVoucherTypeId" + i);
                lstParams.Add(lstVT[i].iVoucherTypeId);
                lstParams.Add("@iVType" + i);
                lstParams.Add(lstVT[i].iVType);
            }
            string sError = string.Empty;
            DataSet ds = new BL_Registry().GetData("set xact_abort on; begin tran; " + sbSql + " commit tran;", ref sError, iCompId, lstParams.ToArray());
            if (ds == null)
            {
                return new StatusDetails { error = new Error { Code = "Err04", Description = sError } };
            }
            return new StatusDetails { Status = "Saved successfully." };
        }
    }
}

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;

namespace DradeVel.BL
{
    /// <summary>
    /// The provisional assessment orders and their products (cGST_ProvAsst, cGST_ProvAsstProducts,
    /// as GSTDBCreation makes them) that the GST preferences save and delete, and the products of
    /// a product group they add.
    /// </summary>
    public partial class BLPreferences
    {
        /// <summary>
        /// Saves a provisional assessment order: a new one (iPAId 0 or less) under the next id,
        /// else the order with its id. iRetId is the order's id; 1 when saved, 0 when the save
        /// failed (the reason in strError).
        /// </summary>
        public int SaveProvAsst(int iCompId, ProvAsst objProvAsst, ref int iRetId, ref string strError)
        {
            try
            {
                DataSet ds = new BL_Registry().GetData(@"set xact_abort on
                    begin tran
                    declare @iId int = @iPAId
                    if @iId <= 0 or not exists(select 1 from cGST_ProvAsst where iPAId = @iId)
                    begin
                        select @iId = isnull(max(iPAId), 0) + 1 from cGST_ProvAsst
                        insert into cGST_ProvAsst(iPAId, iCDId, bProvAsst, sOrderNo, iOrderDate, iProvAsstWef, iProvAsstWet, bExtendProvAsst, iExtProvAsstWef, iExtProvAsstWet)
                        values(@iId, @iCDId, @bProvAsst, @sOrderNo, @iOrderDate, @iProvAsstWef, @iProvAsstWet, @bExtendProvAsst, @iExtProvAsstWef, @iExtProvAsstWet)
                    end
                    else
                        update cGST_ProvAsst set iCDId = @iCDId, bProvAsst = @bProvAsst, sOrderNo = @sOrderNo, iOrderDate = @iOrderDate, iProvAsstWef = @iProvAsstWef,
                            iProvAsstWet = @iProvAsstWet, bExtendProvAsst = @bExtendProvAsst, iExtProvAsstWef = @iExtProvAsstWef, iExtProvAsstWet = @iExtProvAsstWet where iPAId = @iId
                    select @iId iPAId
                    commit tran", ref strError, iCompId,
                    "@iPAId", objProvAsst.iPAId, "@iCDId", objProvAsst.iCDId, "@bProvAsst", objProvAsst.bProvAsst ? 1 : 0, "@sOrderNo", objProvAsst.sOrderNo ?? string.Empty,
                    "@iOrderDate", objProvAsst.iOrderDate, "@iProvAsstWef", objProvAsst.iProvAsstWef, "@iProvAsstWet", objProvAsst.iProvAsstWet,
                    "@bExtendProvAsst", objProvAsst.bExtendProvAsst ? 1 : 0, "@iExtProvAsstWef", objProvAsst.iExtProvAsstWef, "@iExtProvAsstWet", objProvAsst.iExtProvAsstWet);
                if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                {
                    return 0;
                }
                iRetId = Convert.ToInt32(ds.Tables[0].Rows[0]["iPAId"]);
                return 1;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] SaveProvAsst : " + ex.Message);
                strError = ex.Message;
                return 0;
            }
        }

        /// <summary>
        /// Saves the products of a provisional assessment order: the order's products are those
        /// given, each under the next id. The products saved; 0 when the save failed (the reason
        /// in strError).
        /// </summary>
        public int SaveProvAsstProducts(int iCompId, List<ProvAsstProducts> lstProducts, int iPAId, ref string strError)
        {
            try
            {
                List<object> lstParams = new List<object> { "@iPAId", iPAId };
                string sInserts = string.Empty;
                for (int i = 0; i < lstProducts.Count; i++)
                {
                    sInserts += string.Format("insert into cGST_ProvAsstProducts(iPId, iMasterId, iPAId) select isnull(max(iPId), 0) + 1, @iMasterId{0}, @iPAId from cGST_ProvAsstProducts\n", i);
                    lstParams.Add("@iMasterId" + i);
                    lstParams.Add(lstProducts[i].iMasterId);
                }
                DataSet ds = new BL_Registry().GetData(@"set xact_abort on
                    begin tran
                    delete from cGST_ProvAsstProducts where iPAId = @iPAId
                    " + sInserts + @"
                    select count(*) iSaved from cGST_ProvAsstProducts where iPAId = @iPAId
                    commit tran", ref strError, iCompId, lstParams.ToArray());
                if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                {
                    return 0;
                }
                return Convert.ToInt32(ds.Tables[0].Rows[0]["iSaved"]);
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] SaveProvAsstProducts : " + ex.Message);
                strError = ex.Message;
                return 0;
            }
        }

        /// <summary>
        /// Deletes the provisional assessment orders whose ids are given, comma-separated ("3,7"),
        /// with their products. The orders deleted; 0 when none was or the delete failed (the
        /// reason in strError). The callers also pass the preferences id (the screen) or "1" (the
        /// web part); the orders are found by their ids alone.
        /// </summary>
        public int DeleteProvAsst(int iCompId, string sPAIds, string sCDId, ref string strError)
        {
            try
            {
                List<object> lstParams = new List<object>();
                string sIds = IdParameters(sPAIds, "@iPAId", lstParams);
                DataSet ds = new BL_Registry().GetData(@"set xact_abort on
                    begin tran
                    delete from cGST_ProvAsstProducts where iPAId in (" + sIds + @")
                    delete from cGST_ProvAsst where iPAId in (" + sIds + @")
                    select @@ROWCOUNT iDeleted
                    commit tran", ref strError, iCompId, lstParams.ToArray());
                if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                {
                    return 0;
                }
                return Convert.ToInt32(ds.Tables[0].Rows[0]["iDeleted"]);
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] DeleteProvAsst : " + ex.Message);
                strError = ex.Message;
                return 0;
            }
        }

        /// <summary>
        /// The products of a product group, at every level below it (the groups themselves left
        /// out), as the product look-up lists them (status neither 1 nor 5, tree 0), each marked as
        /// checked. A failed query gives an empty list with the reason in strError.
        /// </summary>
        public List<ProvAsstProducts> GetGroupProducts(int iCompId, int iGroupId, ref string strError)
        {
            try
            {
                DataSet ds = new BL_Registry().GetData(@"with tree as (
                        select iMasterId, sName, bGroup from vmCore_Product where iParentId = @iGroupId and iTreeId = 0 and iMasterId <> 0 and (iStatus <> 1 and iStatus <> 5)
                        union all
                        select p.iMasterId, p.sName, p.bGroup from vmCore_Product p join tree t on p.iParentId = t.iMasterId
                        where t.bGroup = 1 and p.iTreeId = 0 and p.iMasterId <> 0 and (p.iStatus <> 1 and p.iStatus <> 5))
                    select iMasterId, sName, cast(1 as bit) IsChecked from tree where bGroup = 0 order by sName", ref strError, iCompId, "@iGroupId", iGroupId);
                return ds == null ? new List<ProvAsstProducts>() : new BL_General().ConvertToList<ProvAsstProducts>(ds);
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetGroupProducts : " + ex.Message);
                strError = ex.Message;
                return new List<ProvAsstProducts>();
            }
        }

        /// <summary>
        /// The products listed with a saved provisional assessment order when the screen opens it:
        /// the order's products, each checked (unchecking one leaves it out of the next save), as
        /// GetProvAsstProducts reads them; null with the reason in strError when the query fails.
        /// </summary>
        public List<ProvAsstProducts> GetProductsNotinPAP(int iCompId, int iPAId, ref string strError)
        {
            string sError = string.Empty;
            List<ProvAsstProducts> lstProducts = GetProvAsstProducts(iCompId, iPAId, 1, ref sError);
            if (!string.IsNullOrEmpty(sError))
            {
                strError = sError;
                return null;
            }
            return lstProducts;
        }

        /// <summary>
        /// The ids of a comma-separated list ("3,7") as query parameters (@iPAId0, @iPAId1, …),
        /// added to lstParams as name/value pairs: the parameter names, comma-separated. An id
        /// that is not a number throws a FormatException.
        /// </summary>
        private static string IdParameters(string sIds, string sName, List<object> lstParams)
        {
            List<string> lstNames = new List<string>();
            foreach (string sId in sIds.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string sParam = sName + lstNames.Count;
                lstNames.Add(sParam);
                lstParams.Add(sParam);
                lstParams.Add(int.Parse(sId.Trim()));
            }
            return string.Join(",", lstNames);
        }
    }
}

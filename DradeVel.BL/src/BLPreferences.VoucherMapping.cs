using System;
using System.Collections.Generic;
using System.Data;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;

namespace DradeVel.BL
{
    /// <summary>
    /// The voucher mappings (GST sections) and e-invoice mappings that the GST preferences read and
    /// delete; no piece of BLPreferences holds them (016's PreferenceVM reads the same mappings).
    /// </summary>
    public partial class BLPreferences
    {
        /// <summary>
        /// The year's voucher mappings (cGST_Sections_ with the voucher type's name), or only the one
        /// with the section id iSId when bSingle; as PreferenceVM.GetVoucherMappingData reads them.
        /// An empty list when the query fails (the reason in strError).
        /// </summary>
        public List<VoucherMapping> GetVoucherMappingData(int iCompanyId, int iSId, bool bSingle, ref string strError)
        {
            List<VoucherMapping> lVMapping = new List<VoucherMapping>();
            try
            {
                string sqlSel = string.Format("select s.iSId, s.sRetrunName, s.sSectionName, s.iNatureOfDocument, s.iVoucherType, s.bBTypeselection, s.bCreateExtrafieldsIndiffTab, s.bEWaybill, s.bValidateGSTIN, v.sName"
                    + " from cGST_Sections_{0} s join cCore_Vouchers_{0} v on s.iVoucherType = v.iVoucherType", FConvert.GetYearId(iCompanyId));
                if (bSingle)
                {
                    sqlSel = sqlSel + " where s.iSId = @iSId";
                }
                DataSet Ds = new BL_Registry().GetData(sqlSel, ref strError, iCompanyId, "@iSId", iSId);
                if (Ds == null)
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetVoucherMappingData : GetData - " + strError);
                    return lVMapping;
                }
                foreach (DataRow dr in Ds.Tables[0].Rows)
                {
                    VoucherMapping vMapping = new VoucherMapping();
                    vMapping.iSId = Convert.ToInt32(dr["iSId"]);
                    vMapping.sRetrunName = Convert.ToString(dr["sRetrunName"]);
                    vMapping.sSectionName = Convert.ToString(dr["sSectionName"]);
                    vMapping.iNatureOfDocument = Convert.ToInt32(dr["iNatureOfDocument"]);
                    vMapping.iVoucherType = Convert.ToInt32(dr["iVoucherType"]);
                    vMapping.bBTypeselection = Convert.ToBoolean(dr["bBTypeselection"]);
                    vMapping.bCreateExtrafieldsIndiffTab = Convert.ToBoolean(dr["bCreateExtrafieldsIndiffTab"]);
                    vMapping.bEWaybill = Convert.ToBoolean(dr["bEWaybill"]);
                    vMapping.sVoucherType = Convert.ToString(dr["sName"]);
                    vMapping.bValidateGSTIN = Convert.ToBoolean(dr["bValidateGSTIN"]);
                    lVMapping.Add(vMapping);
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetVoucherMappingData : " + ex.Message);
                strError = ex.Message;
                return new List<VoucherMapping>();
            }
            return lVMapping;
        }

        /// <summary>
        /// Deletes the e-invoice mappings whose ids sEInvoiceSIds lists (comma separated: the
        /// year's cGST_EInvoiceSections_ with their cGST_EInvoiceSectiondetails_) in one
        /// transaction. The mappings deleted, 0 when none was or the delete failed (the reason in
        /// strError).
        /// </summary>
        public int DeleteEInvoiceMappingData(int iCompId, string sEInvoiceSIds, ref string strError)
        {
            try
            {
                List<object> lstParams = new List<object>();
                string sIds = IdParameters(sEInvoiceSIds, "@iEInvoiceSId", lstParams);
                if (sIds.Length == 0)
                {
                    return 0;
                }
                DataSet ds = new BL_Registry().GetData(string.Format(@"set xact_abort on
                    begin tran
                    delete from cGST_EInvoiceSectiondetails_{0} where iEInvoiceSId in ({1})
                    delete from cGST_EInvoiceSections_{0} where iEInvoiceSId in ({1})
                    select @@ROWCOUNT iDeleted
                    commit tran", FConvert.GetYearId(iCompId), sIds), ref strError, iCompId, lstParams.ToArray());
                if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                {
                    return 0;
                }
                return Convert.ToInt32(ds.Tables[0].Rows[0]["iDeleted"]);
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] DeleteEInvoiceMappingData : " + ex.Message);
                strError = ex.Message;
                return 0;
            }
        }
    }
}

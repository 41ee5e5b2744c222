using System;
using System.Collections.Generic;
using System.Data;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;

namespace DradeVel.BL
{
    /// <summary>
    /// The e-invoice settings the GST preferences save (cGST_EInvoice, cGST_EInvoiceCredentials
    /// as ClsDradeVel makes them), the e-invoice voucher mappings they check
    /// (cGST_EInvoiceSections_ of the year) and the dashboard's menu.
    /// </summary>
    public partial class BLPreferences
    {
        /// <summary>
        /// Saves the company's e-invoice settings as SaveEWayBill saves the e-way bill's: the
        /// settings are replaced by objEInvoice (kept under the preferences id iCDId; none is kept
        /// when iCDId is 0 or less), and the tag masters' credentials by lstEInvOnline when it has
        /// any. 1 when saved, -1 when the save failed (the reason in strError).
        /// </summary>
        public int SaveEInvoice(int iCompId, int iCDId, GSTEInvoice objEInvoice, List<GSTEInvoice> lstEInvOnline, ref string strError)
        {
            try
            {
                List<object> lstParams = new List<object> { "@iCDId", iCDId, "@iDispatchDetails", objEInvoice.iDispatchDetails, "@iDispatchSeparateMaster", objEInvoice.iDispatchSeparateMaster,
                    "@sUserName", objEInvoice.sUserName ?? string.Empty, "@sPassword", objEInvoice.sPassword ?? string.Empty, "@sGSTIN", objEInvoice.sGSTIN ?? string.Empty,
                    "@bAttachJson", objEInvoice.bAttachJson ? 1 : 0 };
                string sCredentials = string.Empty;
                if (iCDId > 0 && lstEInvOnline != null && lstEInvOnline.Count > 0)
                {
                    sCredentials = "delete from cGST_EInvoiceCredentials\n";
                    for (int i = 0; i < lstEInvOnline.Count; i++)
                    {
                        sCredentials += string.Format("insert into cGST_EInvoiceCredentials(iTagMasterId, sUserName, sPassword, sClientId, sClientSecret, sGSTIN) values(@iTagMasterId{0}, @sUserName{0}, @sPassword{0}, '', '', @sGSTIN{0})\n", i);
                        lstParams.AddRange(new object[] { "@iTagMasterId" + i, lstEInvOnline[i].iTagMasterId, "@sUserName" + i, lstEInvOnline[i].sUserName ?? string.Empty,
                            "@sPassword" + i, lstEInvOnline[i].sPassword ?? string.Empty, "@sGSTIN" + i, lstEInvOnline[i].sGSTIN ?? string.Empty });
                    }
                }
                DataSet ds = new BL_Registry().GetData(@"set xact_abort on
                    begin tran
                    delete from cGST_EInvoice
                    if @iCDId > 0
                        insert into cGST_EInvoice(iEInvoiceId, iDispatchDetails, iDispatchSeparateMaster, sUserName, sPassword, sClientId, sClientSecret, sGSTIN, bAttachJson)
                        values(@iCDId, @iDispatchDetails, @iDispatchSeparateMaster, @sUserName, @sPassword, '', '', @sGSTIN, @bAttachJson)
                    " + sCredentials + @"
                    select 1 iSaved
                    commit tran", ref strError, iCompId, lstParams.ToArray());
                return ds == null ? -1 : 1;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] SaveEInvoice : " + ex.Message);
                strError = ex.Message;
                return -1;
            }
        }

        /// <summary>
        /// Adds the e-invoice dashboard to the GST menu (mCore_Menu, beside the GST menus
        /// ClsDradeVel adds under 4602: menu 4618, GST menu id 117, which FWindow opens as the
        /// dashboard) unless it is there. 1 when the menu is there, -1 when the insert failed (the
        /// reason in strError). The lite version (bIsLyte, the web part's) gets the same menu.
        /// </summary>
        public int InsertEInvoiceDashboardMenu(int iCompId, bool bIsLyte, ref string strError)
        {
            DataSet ds = new BL_Registry().GetData(@"if not exists(select 1 from mCore_Menu where iMenuId = 4618)
                    insert into mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4618,'mnuEInvoiceDashboard','e-Invoice Dashboard',13,4602,27,117,0)
                select 1 iMenu", ref strError, iCompId);
            return ds == null ? -1 : 1;
        }

        /// <summary>
        /// Whether any voucher type is mapped for e-invoicing this year (cGST_EInvoiceSections_,
        /// as GetEInvoiceMappingDetails reads them); a failed query reads as none.
        /// </summary>
        public bool IsEInvoiceMappingExists(int iCompId)
        {
            string strError = string.Empty;
            DataSet ds = new BL_Registry().GetData(string.Format("select top 1 iEInvoiceSId from cGST_EInvoiceSections_{0}", GetiYearID.iYearID), ref strError, iCompId);
            return ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0;
        }
    }
}

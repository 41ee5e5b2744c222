/*
 * Creates a new voucher type for one year and reads or rebuilds the data tied to voucher types.
 * CreateVoucher runs in a fixed order. It saves the voucher through a per-year stored procedure,
 * creates the per-voucher side tables, then sets flags, masters, tag columns, reserve stock and a
 * menu entry. MenuIndexUpdate swaps the display positions of two menu items. The two layout
 * loaders check a voucher's print flag, collect a master and its ancestors, and look up print
 * layouts assigned to them. CreateTranDataView builds one union query per voucher type from the
 * field definitions and creates or alters a view over the union.
 */
#region System Namespaces

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.ServiceModel.Channels;
using System.Configuration;
using System.Data.SqlClient;

#endregion

#region User Defined Namespaces

using Focus.TranSettings.DataStructs;
using Focus.Common.DataStructs;
using Focus.Masters.BL;
using Focus.Transactions.DataStructs;
using Focus.DatabaseFactory;
using Focus.Masters.DataStructs;

#endregion

namespace Focus.TranSettings.BL
{
    #region VoucherWiz class

    public partial class VoucherWiz : FBase, IVoucherWiz
    { 
        /// <summary>
        /// Returns false only when the stored procedure fails. Errors from the table creation and
        /// flag updates that follow are not caught here and reach the caller. Menu errors are
        /// logged, and the method still returns true.
        /// </summary>
        public bool CreateVoucher(int iVoucherType, string strVoucherName, string strAbbr, int iOrder, bool bUpdateFA, bool bUpdateInv, bool bInvType
                                , int iMenuId, int iMenuGroup, int iMenuOrder, int iLanguage, Microsoft.Practices.EnterpriseLibrary.Data.Database objDB,int iYearId,int iInvTag)
        {
            // The stored procedure name carries the year id, so each year has its own
            // pCore_SaveVouchers_{year}. A failure here is logged and the method returns false
            // without creating the tables below.
            DbCommand cmd = objDB.GetStoredProcCommand(string.Format("pCore_SaveVouchers_{0}",iYearId));            
            objDB.AddInParameter(cmd, "iVoucher", DbType.Int32, iVoucherType);
            objDB.AddInParameter(cmd, "iOrder", DbType.Int32, iOrder);            
            objDB.AddInParameter(cmd, "sName", DbType.String, strVoucherName);
            objDB.AddInParameter(cmd, "sAbbr", DbType.String, strAbbr);
            objDB.AddInParameter(cmd, "bInv", DbType.Boolean, bInvType);
            objDB.AddInParameter(cmd, "bUpdateFA", DbType.Boolean, bUpdateFA);
            objDB.AddInParameter(cmd, "bUpdateInv", DbType.Boolean, bUpdateInv);
            // The cheque series flag is always sent as false, so a voucher created here never
            // starts with a cheque series.
            objDB.AddInParameter(cmd, "bMaintainChequeSeries", DbType.Boolean, false);
            // A timeout of zero makes ADO.NET wait for the procedure without limit.
            cmd.CommandTimeout = 0;
            try
            {
                objDB.ExecuteNonQuery(cmd);
            }
            catch (Exception e1)
            {
                FConvert.LogFile("EnableWMS.log", "Error while" + " creating Voucher " + strVoucherName + " The error was: " + e1.Message);
                return false;
            }
            finally
            {
                // The finally block runs on the success path and also on the early return false,
                // so the procedure's connection is closed either way.
                cmd.Connection.Close();
            }
            // The name is the voucher type followed by the year id. For voucher 5 in year 2 this
            // creates tCore_Data5_2, which holds iBodyId rows that must exist in tCore_Data_2,
            // plus an index on that key.
            string strQuery2 = string.Format("create table tCore_Data{0}_{1}\r\n                    (\r\n                        iBodyId int constraint fk_iBodyId_tCore_Data{0}_{1} foreign key references tCore_Data_{1}(iBodyId)\r\n                    )\r\n                    create index idx_tCore_Data{0}_{1}_iBodyId on tCore_Data{0}_{1}(iBodyId)"
                                                , iVoucherType, iYearId);
            objDB.ExecuteNonQuery(CommandType.Text, strQuery2);

            // Same pattern on the header side: tCore_HeaderData{type}_{year} references
            // tCore_Header_{year} and gets an index on iHeaderId.
            string strQuery3 = string.Format("create table tCore_HeaderData{0}_{1}\r\n                    (\r\n                        iHeaderId int constraint fk_iHeaderId_tCore_HeaderData{0}_{1} foreign key references tCore_Header_{1}(iHeaderId)\r\n                    )\r\n                    create index idx_tCore_HeaderData{0}_{1}_iHeaderId on tCore_HeaderData{0}_{1}(iHeaderId)"
                                                , iVoucherType, iYearId);
            objDB.ExecuteNonQuery(CommandType.Text, strQuery3);

            // The two document tables below get the foreign key but no index, unlike the data
            // tables above.
            string strQuery4 = string.Format("create table tCore_Docs{0}_{1}\r\n                    (\r\n                        iHeaderId int constraint fk_iHeaderId_tCore_Docs{0}_{1} foreign key references tCore_Header_{1}(iHeaderId)\r\n                    )"
                                                , iVoucherType, iYearId);
            objDB.ExecuteNonQuery(CommandType.Text, strQuery4);

            string strQuery5 = string.Format("create table tCore_DataDocs{0}_{1}\r\n                    (\r\n                        iBodyId int constraint fk_iBodyId_tCore_DataDocs{0}_{1} foreign key references tCore_Data_{1}(iBodyId)\r\n                    )"
                                                , iVoucherType, iYearId);            
            objDB.ExecuteNonQuery(CommandType.Text, strQuery5);

            // The audit log table gets its own identity iLogId. Each row links to a parent audit
            // entry and a field in cCore_Fields. iIndex defaults to 0 and sValue to an empty
            // string.
            string strQuery6 = string.Format("create table tCore_TransAuditLog{0}_{1}\r\n            (\r\n\t            iLogId int identity(1,1),\t\r\n\t            iAuditId int constraint fk_tCore_TransAuditLog{0}_{1} foreign key references tCore_TransAuditLog_{1}(iAuditId),\t\r\n\t            iFieldId int constraint fk_iFieldId_tCore_TransAuditLog{0}_{1} foreign key references cCore_Fields(iFieldId),\r\n\t            iIndex int not null default 0,\r\n\t            sValue nvarchar (1024) default ''\r\n            )"
                                                , iVoucherType, iYearId);
            objDB.ExecuteNonQuery(CommandType.Text, strQuery6);

            // Opening vouchers are skipped. Transfer vouchers OR one constant into iInvFlag and
            // every other type ORs the other, so bits already set are kept.
            if (iVoucherType != (int)TransactionTypes.Opening)
            {
                objDB.ExecuteNonQuery(CommandType.Text, string.Format("update cCore_Vouchers_{0} set iInvFlag = iInvFlag | {1} where iVoucherType = {2}"
                                                            , iYearId, ((FConvert.IsItTransfer(iVoucherType) == true) ? (int)4210688 : (int)4194304), iVoucherType));
            }
            // Runs only for non-transfer vouchers with a positive tag. It inserts the tag as the
            // voucher's first master, with iSeq, iPos and iDependentMaster all 0.
            if ((FConvert.IsItTransfer(iVoucherType)) == false && iInvTag > 0)
            {
                //---Setting default voucher masters

                string strQueryMaster = string.Format("insert into cCore_VoucherMasters_{0} (iVoucherType, iSeq, iMasterType, iPos, iDependentMaster)\r\n                                    values ({1}, 0, {2}, 0, 0)"
                                                        , iYearId, iVoucherType, iInvTag);
                objDB.ExecuteNonQuery(CommandType.Text, strQueryMaster);


                // Convert.ToInt32 turns a missing preference row (null scalar) into 0. Because
                // iInvTag is positive here, a missing preference never matches it.
                int iPreferenceSecApporval = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory = {1} and iFieldId = {2}", iYearId, (int)PreferenceCategory.AccountMaster, (int)AccountMasterPreferences.SecondApprovalTag)));
                int iPreferenceApporvedForPurchase = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory = {1} and iFieldId = {2}", iYearId, (int)PreferenceCategory.AccountMaster, (int)AccountMasterPreferences.ApprovedForTag)));

                // A tag column is added only when the tag is neither the second-approval tag nor
                // the approved-for tag. For tag 7 the column is iTag7 on tCore_Data_Tags_{year}.
                if (iInvTag != iPreferenceSecApporval && iInvTag != iPreferenceApporvedForPurchase)
                {
                    strQueryMaster = FConvert.AlterTableToAddColumnQuery(string.Format("tCore_Data_Tags_{0}", iYearId), string.Format("iTag{0}", iInvTag), "int", false);                    
                    objDB.ExecuteNonQuery(CommandType.Text, strQueryMaster);
                    // The module bitmask is read per year. The same tag column is added to
                    // tMrp_PIOTags_{year} when either the MFG or the PI bit is set.
                    int iModulesImplemented = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, string.Format("select iModulesImplemented from tCore_Company_Details with(ReadUnCommitted) where iYearId = {0}", iYearId)));
                    if ((iModulesImplemented & (int)Modules.MFGImplemented) > 0 || (iModulesImplemented & (int)Modules.PIImplemented) > 0)
                    {
                        strQueryMaster = FConvert.AlterTableToAddColumnQuery(string.Format("tMrp_PIOTags_{0}", iYearId), string.Format("iTag{0}", iInvTag), "int", false);
                        objDB.ExecuteNonQuery(CommandType.Text, strQueryMaster);
                    }
                }
            }
            //-----Settings Reserve Stock
            int imisc = 0;
            // Sales-side types get reserve stock mode 2 and purchase-side types get 1. Any other
            // type stays 0 and leaves iReserveStock untouched.
            switch (iVoucherType)
            {
                case (int)TransactionTypes.Sales:
                case (int)TransactionTypes.ReturnSales:
                case (int)TransactionTypes.DeliveryChallan:
                case (int)TransactionTypes.ProFormaInvoice:
                    imisc = 2;
                    break;
                case (int)TransactionTypes.ReturnPurchase:
                case (int)TransactionTypes.Purchase:
                case (int)TransactionTypes.PurchaseOrder:
                case (int)TransactionTypes.PurchaseRequisition:
                    imisc = 1;
                    break;
            }
            if (imisc != 0)
            {
                objDB.ExecuteNonQuery(CommandType.Text, string.Format("update cCore_Vouchers_{0} set iReserveStock = {1} where iVoucherType = {2}"
                                                            , iYearId, imisc, iVoucherType));
            }


            // Menu id, index, group and type id are formatted into the SQL. The two names are
            // passed as parameters.
            try
            {
                DbCommand cmdMenu = objDB.GetSqlStringCommand(string.Format(@"INSERT INTO mCore_Menu (iMenuId, sMenuName, sMenuText, iMenuIndex, sShortcutKey, iMenuGroupId, iAccessibility, sURL, iType, iTypeId, bGroup) VALUES 
						({0}, @sMenuName, @sMenuText, {1}, '', {2}, 0, '', 1, {3}, 0)"
                                                    , iMenuId, iMenuOrder, iMenuGroup, iVoucherType));
                // Spaces are removed for the internal menu name, so "Sales Invoice" becomes
                // "mnuSalesInvoice". The caption keeps the name as typed.
                objDB.AddInParameter(cmdMenu, "@sMenuName", DbType.String, "mnu" + strVoucherName.Replace(" ", ""));
                objDB.AddInParameter(cmdMenu, "@sMenuText", DbType.String, strVoucherName);
                objDB.ExecuteNonQuery(cmdMenu);

                DbCommand cmdMenuLanguage = objDB.GetSqlStringCommand(string.Format("insert into cCore_MenuLanguages (iMenuId, iLanguageId, sCaption) values ({0}, {1}, @sCaption)"
                                                    , iMenuId, iLanguage));
                objDB.AddInParameter(cmdMenuLanguage, "@sCaption", DbType.String, strVoucherName);
                objDB.ExecuteNonQuery(cmdMenuLanguage);
            }
            catch (Exception ex)
            {
                // The error text is kept in m_strCatchException and logged. The voucher itself
                // stays created, and the layout step below still runs.
                m_strCatchException = ex.Message;
                FConvert.LogFile("EnableWMS.log", "Error while" + " creating Menu " + strVoucherName);
            }


            //---Allow to design layouts for this voucher type
            switch (iVoucherType)
            {
                // Only these three types get the layout-design bit. It is ORed in, so other
                // iInvFlag bits survive.
                case (int)TransactionTypes.DeliveryChallan:
                case (int)TransactionTypes.ProFormaInvoice:
                case (int)TransactionTypes.Waybill:
                    objDB.ExecuteNonQuery(CommandType.Text, string.Format("update cCore_Vouchers_{0} set iInvFlag = iInvFlag | {1} where iVoucherType = {2}"
                                                                                            , iYearId, (int)InvFlags.AllowDsgnLayouts, iVoucherType));
                    break;
            }
            return true;
        }

        /// <summary>
        /// Swaps the iMenuIndex values of two menu items. Returns an empty string on success, or
        /// the exception message if any step fails.
        /// </summary>
        public string MenuIndexUpdate(int iSelectedMenuId, int iReplaceMenuId, int iCompId)
        {
            string strQuery = string.Empty;
            int iSelectedMenuIndex = 0;
            int iReplaceMenuIndex = 0;
            string strErrorMsg = string.Empty;
            try
            {
                Database objDB = DatabaseWrapper.GetDatabase(iCompId, -1, false);


                // A menu id with no row gives a null scalar, which Convert.ToInt32 turns into 0.
                // The other item would then receive index 0.
                strQuery = string.Format("SELECT iMenuIndex FROM mCore_Menu  with (ReadUncommitted) WHERE iMenuId = {0} ", iSelectedMenuId);
                iSelectedMenuIndex = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strQuery));

                strQuery = string.Format("SELECT iMenuIndex FROM mCore_Menu  with (ReadUncommitted) WHERE iMenuId = {0}", iReplaceMenuId);
                iReplaceMenuIndex = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strQuery));

                // Both indexes are read before either update, so the second update still uses the
                // selected item's original index.
                strQuery = string.Format("UPDATE mCore_Menu SET iMenuIndex = {0} WHERE iMenuId = {1}", iReplaceMenuIndex, iSelectedMenuId);
                objDB.ExecuteNonQuery(CommandType.Text, strQuery);


                strQuery = string.Format("UPDATE mCore_Menu SET iMenuIndex = {0} WHERE iMenuId = {1}", iSelectedMenuIndex, iReplaceMenuId);
                objDB.ExecuteNonQuery(CommandType.Text, strQuery);

            }
            catch (Exception ex)
            {
                return strErrorMsg = ex.Message;
            }
            return strErrorMsg;
        }

        /// <summary>
        /// Returns the print layouts assigned to a master or any of its ancestors for a voucher
        /// type. When the voucher's print flag is off, the result is a single (-1, empty) pair. On
        /// error, a (-1, message) pair is appended after any layouts already found.
        /// </summary>
        public IdNamePair[] LoadDefaultLayoutsForVoucher(LayoutFromMasterInput objLayoutFromMasterInput, int iCompId)
        {
            Database objDB = null;
            DbCommand cmd = null;
            IDataReader sdr = null;
            string strQuery = null;
            string strModuleMasterName = null;
            List<IdNamePair> lstObjLayouts = null;
            List<string> lstLedgerId = null;

            lstObjLayouts = new List<IdNamePair>();
            try
            {
                objDB = DatabaseWrapper.GetDatabase(iCompId, -1, false);

                // Math.Pow(2, 14) is formatted as 16384, so this tests bit 14 of iMiscFlag and
                // returns 1 or 0 for the voucher type.
                strQuery = string.Format(@"SELECT CASE WHEN iMiscFlag & {1} > 0 THEN 1 ELSE 0 END[CheckPrint] FROM cCore_Vouchers{0}  with (ReadUncommitted) 
                    WHERE iVoucherType = {2}", FConvert.GetSuffix(iCompId), Math.Pow(2, 14), objLayoutFromMasterInput.VoucherType);
                if (Convert.ToBoolean(objDB.ExecuteScalar(CommandType.Text, strQuery)) == true)
                {
                    strModuleMasterName = "Core_Account";
                    // Layouts are taken from account masters by default. Only when PickLayoutFrom
                    // is 2 and the master type id is above 2 is the table name built from the
                    // master definition as module_master.
                    if (objLayoutFromMasterInput.PickLayoutFrom == 2 && objLayoutFromMasterInput.MasterTypeId > 2)
                    {
                        strQuery = string.Format(@"SELECT sModule+'_'+sMasterName FROM cCore_MasterDef with (ReadUncommitted)  WHERE iMasterTypeId = {0}", objLayoutFromMasterInput.MasterTypeId);
                        strModuleMasterName = Convert.ToString(objDB.ExecuteScalar(CommandType.Text, strQuery));
                    }

                    // The anchor reads the given master and its parent in tree 0. Each recursive
                    // step joins the master whose id is the previous row's parent. For master 25
                    // under group 10, the ids are 25 and then 10, walking up as long as the parent
                    // id matches a master row.
                    strQuery = string.Format(@"WITH RecursionCTE (iMasterId, iParentId, bGroup)  
                    AS  
                    (  
                        SELECT m{0}.iMasterId, m{1}TreeDetails.iParentId, bGroup FROM m{2}
                        JOIN m{3}TreeDetails on m{4}.iMasterId = m{5}TreeDetails.iMasterId 
                        WHERE m{6}.iMasterId = {7} AND iTreeId = 0
                        UNION ALL  
                        SELECT R1.iMasterId, m{8}TreeDetails.iParentId, R1.bGroup FROM m{9} AS R1
                        JOIN m{10}TreeDetails on R1.iMasterId = m{11}TreeDetails.iMasterId 
                        JOIN RecursionCTE AS R2 ON R2.iParentId = R1.iMasterId
                    )  
                    SELECT iMasterId FROM RecursionCTE", strModuleMasterName, strModuleMasterName, strModuleMasterName, strModuleMasterName
                    , strModuleMasterName, strModuleMasterName, strModuleMasterName, objLayoutFromMasterInput.MasterValue
                    , strModuleMasterName, strModuleMasterName, strModuleMasterName, strModuleMasterName);
                    cmd = objDB.GetSqlStringCommand(strQuery);
                    sdr = objDB.ExecuteReader(cmd);
                    lstLedgerId = new List<string>();
                    while (sdr.Read())
                    {
                        lstLedgerId.Add(Convert.ToString(sdr["iMasterId"]));
                    }
                    sdr.Close();

                    // If the master has no tree row, the CTE returns nothing. The master's own id
                    // is then used, so the IN list is never empty.
                    if (lstLedgerId.Count == 0)
                    {
                        lstLedgerId.Add(objLayoutFromMasterInput.MasterValue.ToString());
                    }


                    // The join adds each layout's name. Rows are returned for every matched id in
                    // the chain, so several layouts can come back.
                    strQuery = string.Format(@"SELECT iPrintLayout, sLayout FROM mu{2}_PrintLayout_Details 
                        JOIN cCore_InvoiceLayout_0 ON cCore_InvoiceLayout_0.iLayoutId = iPrintLayout
                        WHERE iVoucherType = {0} AND iMasterId IN ({1}) ", objLayoutFromMasterInput.VoucherType, string.Join(",", lstLedgerId.ToArray())
                                                        , strModuleMasterName);
                    cmd = objDB.GetSqlStringCommand(strQuery);
                    sdr = objDB.ExecuteReader(cmd);
                    while (sdr.Read())
                    {
                        // Layout ids of 0 or below mean no layout is assigned and are left out.
                        if (Convert.ToInt32(sdr["iPrintLayout"]) > 0)
                        {
                            lstObjLayouts.Add(new IdNamePair(Convert.ToInt32(sdr["iPrintLayout"]), Convert.ToString(sdr["sLayout"])));
                        }
                    }
                    sdr.Close();
                }
                else
                {
                    // A -1 id with an empty name tells the caller that the print flag is off, as
                    // opposed to a -1 with an error message.
                    lstObjLayouts.Add(new IdNamePair(-1, string.Empty));
                }
            }
            catch (Exception ex)
            {
                lstObjLayouts.Add(new IdNamePair(-1, ex.Message));
            }
            return lstObjLayouts.ToArray();
        }

        /// <summary>
        /// Same lookup as LoadDefaultLayoutsForVoucher, but it returns one id and also writes it to
        /// objLayoutFromMasterInput.DefaultLayoutId. The result is -1 when the flag is off or on
        /// any error.
        /// </summary>
        public int LoadDefaultLayoutForVoucher(LayoutFromMasterInput objLayoutFromMasterInput, int iCompId)
        {
            Database objDB = null;
            DbCommand cmd = null;
            IDataReader sdr = null;
            string strQuery = null;
            string strModuleMasterName = null;
            int iLayout = -1;
            List<string> lstLedgerId = null;

            try
            {
                objDB = DatabaseWrapper.GetDatabase(iCompId, -1, false);

                strQuery = string.Format(@"SELECT CASE WHEN iMiscFlag & {1} > 0 THEN 1 ELSE 0 END[CheckPrint] FROM cCore_Vouchers{0}  with (ReadUncommitted) 
                    WHERE iVoucherType = {2}", FConvert.GetSuffix(iCompId), Math.Pow(2, 14), objLayoutFromMasterInput.VoucherType);
                if (Convert.ToBoolean(objDB.ExecuteScalar(CommandType.Text, strQuery)) == true)
                {

                    strModuleMasterName = "Core_Account";
                    if (objLayoutFromMasterInput.PickLayoutFrom == 2 && objLayoutFromMasterInput.MasterTypeId > 2)
                    {
                        strQuery = string.Format(@"SELECT sModule+'_'+sMasterName FROM cCore_MasterDef with (ReadUncommitted)  WHERE iMasterTypeId = {0}", objLayoutFromMasterInput.MasterTypeId);
                        strModuleMasterName = Convert.ToString(objDB.ExecuteScalar(CommandType.Text, strQuery));
                    }

                    strQuery = string.Format(@"WITH RecursionCTE (iMasterId, iParentId, bGroup)  
                    AS  
                    (  
                        SELECT m{0}.iMasterId, m{1}TreeDetails.iParentId, bGroup FROM m{2}
                        JOIN m{3}TreeDetails on m{4}.iMasterId = m{5}TreeDetails.iMasterId 
                        WHERE m{6}.iMasterId = {7} AND iTreeId = 0
                        UNION ALL  
                        SELECT R1.iMasterId, m{8}TreeDetails.iParentId, R1.bGroup FROM m{9} AS R1
                        JOIN m{10}TreeDetails on R1.iMasterId = m{11}TreeDetails.iMasterId 
                        JOIN RecursionCTE AS R2 ON R2.iParentId = R1.iMasterId
                    )  
                    SELECT iMasterId FROM RecursionCTE", strModuleMasterName, strModuleMasterName, strModuleMasterName, strModuleMasterName
                    , strModuleMasterName, strModuleMasterName, strModuleMasterName, objLayoutFromMasterInput.MasterValue
                    , strModuleMasterName, strModuleMasterName, strModuleMasterName, strModuleMasterName);
                    cmd = objDB.GetSqlStringCommand(strQuery);
                    sdr = objDB.ExecuteReader(cmd);
                    lstLedgerId = new List<string>();
                    while (sdr.Read())
                    {
                        lstLedgerId.Add(Convert.ToString(sdr["iMasterId"]));
                    }
                    sdr.Close();

                    if (lstLedgerId.Count == 0)
                    {
                        lstLedgerId.Add(objLayoutFromMasterInput.MasterValue.ToString());
                    }

                    // Only ids are read here, so no join to the layout table is needed.
                    strQuery = string.Format(@"SELECT iPrintLayout FROM mu{2}_PrintLayout_Details  with (ReadUncommitted) 
                        WHERE iVoucherType = {0} AND iMasterId IN ({1}) ", objLayoutFromMasterInput.VoucherType
                                                            , string.Join(",", lstLedgerId.ToArray()), strModuleMasterName);
                    cmd = objDB.GetSqlStringCommand(strQuery);
                    sdr = objDB.ExecuteReader(cmd);

                    // The loop stops at the first positive layout the reader returns. The query
                    // has no ORDER BY, so with several matches in the chain the row order decides
                    // which one wins.
                    while (sdr.Read())
                    {
                        if (Convert.ToInt32(sdr["iPrintLayout"]) > 0)
                        {

                            iLayout = Convert.ToInt32(sdr["iPrintLayout"]);
                            break;
                        }
                    }
                    sdr.Close();
                    // If no positive layout is found, the caller's existing DefaultLayoutId is
                    // kept and returned unchanged.
                    objLayoutFromMasterInput.DefaultLayoutId = iLayout > 0 ? iLayout : objLayoutFromMasterInput.DefaultLayoutId;
                }
                else
                {
                    objLayoutFromMasterInput.DefaultLayoutId = -1;
                }
            }
            catch
            {
                objLayoutFromMasterInput.DefaultLayoutId = -1;
            }
            return objLayoutFromMasterInput.DefaultLayoutId;
        }

        /// <summary>
        /// Rebuilds the vCore_TranData view as a union of per-voucher-type queries. Any error is
        /// logged to VoucherWizard.txt and not rethrown.
        /// </summary>
        public void CreateTranDataView(Microsoft.Practices.EnterpriseLibrary.Data.Database objDB, int iCompId)
        {
            int i;
            int iVoucherType = -1;
            string str = null;
            string strColumnList = null;
            string strSuffix = FConvert.GetSuffix(iCompId);
            StringBuilder strQuery = null;
            IDataReader sdr = null;
            DbCommand cmd = null;
            List<string> lstQuery = null;
            List<IdNamePair> lstFieldNameAndDataType = null;
            List<VoucherFieldInfo> lstOfObjVoucherFieldInfo = null;
            List<VoucherFieldInfo> lstOfObjTempVoucherFieldInfo = null;

            try
            {
                // A null database is replaced by one opened for the company, so callers can pass
                // their own instance or none.
                if (objDB == null)
                {
                    objDB = DatabaseWrapper.GetDatabase(iCompId, -1, false);
                }

                // Image and color fields are excluded. For master-linked fields, sDefaultValue is
                // replaced by the master table name ('m' + module + '_' + master). The ORDER BY on
                // iVoucherType is what lets the loop below batch rows by type.
                str = string.Format(@"SELECT iDataTypeId, iVoucherType, sFieldName, iMasterLink, CASE WHEN iMasterLink > 0 THEN 'm'+sModule+'_'+sMasterName ELSE sDefaultValue END sDefaultValue, bHeader
                FROM cCore_Fields  with (ReadUncommitted) 
                JOIN cCore_VoucherFields{0}  with (ReadUncommitted) ON cCore_Fields.iFieldId = cCore_VoucherFields{0}.iUniqueId 
                LEFT JOIN cCore_MasterDef with (ReadUncommitted)  ON cCore_MasterDef.iMasterTypeId = cCore_VoucherFields{0}.iMasterLink
                WHERE iDataTypeId NOT IN({1},{2})
                ORDER BY iVoucherType,sFieldName", strSuffix, (int)DataTypes.Image, (int)DataTypes.Color);

                cmd = objDB.GetSqlStringCommand(str);
                sdr = objDB.ExecuteReader(cmd);
                lstOfObjVoucherFieldInfo = new List<VoucherFieldInfo>();
                while (sdr.Read())
                {
                    VoucherFieldInfo objVoucherFieldInfo = new VoucherFieldInfo();
                    objVoucherFieldInfo.DataType = Convert.ToInt32(sdr["iDataTypeId"]);
                    objVoucherFieldInfo.VoucherType = Convert.ToInt32(sdr["iVoucherType"]);
                    objVoucherFieldInfo.FieldName = Convert.ToString(sdr["sFieldName"]);
                    objVoucherFieldInfo.MasterLinkId = Convert.ToInt32(sdr["iMasterLink"]);
                    objVoucherFieldInfo.DefaultValue = Convert.ToString(sdr["sDefaultValue"]);
                    objVoucherFieldInfo.IsHeaderField = Convert.ToBoolean(sdr["bHeader"]);
                    lstOfObjVoucherFieldInfo.Add(objVoucherFieldInfo);
                }
                sdr.Close();

                // Builds distinct (field name, data type) pairs sorted by name, with Id holding
                // the data type. A field name used with two data types yields two pairs. The full
                // list is passed for every voucher type and to GetDefaultColumns.
                lstFieldNameAndDataType = (from l in lstOfObjVoucherFieldInfo
                                           group l by new { l.FieldName,l.DataType } into q
                                           select (new IdNamePair(q.Key.DataType,q.Key.FieldName))).OrderBy(r=>r.Name).ToList();

                // VoucherWise filter
                lstOfObjTempVoucherFieldInfo = new List<VoucherFieldInfo>();
                lstQuery = new List<string>();
                // iVoucherType starts at -1, so the first row always joins the batch. When the
                // type changes, for example rows 1,1,2, the batch for type 1 is handed to
                // GenerateVoucherQuery and a new batch starts with the first type 2 row.
                for (int k = 0; k < lstOfObjVoucherFieldInfo.Count; k++)
                {
                    if (iVoucherType == -1 || (iVoucherType == lstOfObjVoucherFieldInfo[k].VoucherType))
                    {
                        lstOfObjTempVoucherFieldInfo.Add(lstOfObjVoucherFieldInfo[k]);
                    }
                    else
                    {
                        GenerateVoucherQuery(lstFieldNameAndDataType, lstOfObjTempVoucherFieldInfo, strSuffix, iVoucherType, ref lstQuery);
                        lstOfObjTempVoucherFieldInfo.Clear();
                        lstOfObjTempVoucherFieldInfo.Add(lstOfObjVoucherFieldInfo[k]);
                    }
                    iVoucherType = lstOfObjVoucherFieldInfo[k].VoucherType;
                }
                // Generate it for last voucher type
                GenerateVoucherQuery(lstFieldNameAndDataType, lstOfObjTempVoucherFieldInfo, strSuffix, iVoucherType, ref lstQuery);

                strQuery = new StringBuilder();
                for (i = 0; i < lstQuery.Count; i++)
                {
                    try
                    {
                        // Each generated query is wrapped in a COUNT so that it executes once. A
                        // query that fails is left out of the view instead of breaking it.
                        str = string.Format(@"SELECT COUNT(1) FROM({0})TempTable", lstQuery[i]);
                        cmd = objDB.GetSqlStringCommand(str);
                        // Just validate the query before end loop
                        objDB.ExecuteScalar(cmd);

                        // UNION ALL is written only when something has already been appended.
                        // Because of this, a skipped first query leaves no leading UNION.
                        strQuery.AppendFormat(@"{0}", (i > 0 && strQuery.Length > 0) ? " UNION ALL" : string.Empty);
                        strQuery.Append(string.Format(@"{0}", lstQuery[i]));
                    }
                    catch (Exception ex)
                    {
                        // Only the last validation error stays in m_strCatchException. Later
                        // failures overwrite earlier ones.
                        m_strCatchException = ex.Message;
                    }
                }


                // The view selects iBodyId plus the column list built from the distinct field
                // pairs.
                strColumnList = GetDefaultColumns(lstFieldNameAndDataType);

                //Alter if View Exists
                str = string.Format("SELECT Count(1) FROM sys.views WHERE object_id = OBJECT_ID(N'vCore_TranData{0}')", strSuffix);
                cmd = objDB.GetSqlStringCommand(str);
                // An existing view is altered rather than dropped, and a missing one is created.
                // The text is reused for the full statement, with no timeout.
                str = Convert.ToInt32(objDB.ExecuteScalar(cmd)) > 0 ? "ALTER" : "CREATE";
                str += string.Format(" VIEW vCore_TranData{0} AS SELECT iBodyId, {1} FROM ({2}) TempTable", strSuffix, strColumnList, strQuery.ToString());
                cmd = objDB.GetSqlStringCommand(str);
                cmd.CommandTimeout = 0;
                objDB.ExecuteNonQuery(cmd);
            }
            catch (Exception ex)
            {
                // The timestamp and message go to the log. The caller gets no signal that the view
                // was not rebuilt.
                FConvert.LogFile("VoucherWizard.txt", string.Format("Create View vCore_TranData:\t{0}\t{1}", DateTime.Now, ex.Message));
            }
        }
    }
    #endregion
}

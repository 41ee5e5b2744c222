/*
 * Extends the PriceBook business object with six operations. One resolves the masters a user may
 * access into comma-separated id lists, expanding each listed id through its master tree. One runs
 * a bulk price-book update inside one transaction by dispatching on the price type. Others read
 * rate-column captions, fetch product rates (through ProngHorn when its socket mode is on,
 * otherwise through SQL scalar functions), and read a price book's date range and header flags.
 * Each public method reassigns the shared m_objDB from the company id and opens its own
 * connection, and the audited methods write a start and a finish entry through objSecurityLog. Two
 * private RoundOff overloads round to a power of ten or to an arbitrary step.
 */
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.Common;
using Focus.DatabaseFactory;

using Focus.CoreMasters.DataStructs;
using Focus.CoreMasters.BL;
using Focus.Common.BL;
using Focus.RD.DataStructs;
using Focus.Pronghorn.BL;

namespace Focus.CoreMasters.BL
{
    /// <summary>
    /// Core PriceBook Business Object.
    /// </summary>
    public partial class PriceBook : IPriceBook
    {
        /// <summary>
        /// Returns null for UserId 0, 1 or below, leaving arrMasterField as passed in. Otherwise it
        /// reads restriction rows, groups them by master type and flag, and fills arrMasterField
        /// with each type's sName field. It then expands every group's ids down its tree into one
        /// MasterRights entry per master type.
        /// </summary>
        public List<MasterRights> CheckRoleMasters(int UserId, string strActionTypeFilter, ref List<FieldData> arrMasterField, Database objDb, int iCompId)
        {
            int i = 0;
            int j = 0;
            string strQuery = null;

            IdNamePair dataId = null; FieldData dataId2 = null;
            List<string> listIds = null;
            List<IdNameTag> listIdNameTags = null;
            DbCommand cmd = null;
            IDataReader idr = null;
            List<MasterRights> listMasterRights = null;
            // Every query below runs only inside this branch, so the method's result stays null
            // for low user ids.
            if (UserId > 1)
            {
                #region Get Masters
                // Convert.ToBoolean on the count picks the query, so any nonzero count selects the
                // variant that includes user-level restrictions.
                strQuery = string.Format("SELECT COUNT(1)[MasterCount] FROM mSec_UserMasterRestriction WHERE iUserId = {0}", UserId);
                cmd = objDb.GetSqlStringCommand(strQuery);
                // With user-level rows present, the union keeps those rows and adds role rows only
                // for master types the user has no own restriction for. User-level settings
                // therefore replace role settings type by type. Both branches expose bit 0x8 of
                // iType as a 0/1 column.
                if (Convert.ToBoolean(objDb.ExecuteScalar(cmd)))
                    strQuery = string.Format(@"SELECT 'vr'+sModule+'_'+sMasterName[sMasterName],iMasterId,cCore_MasterDef.iMasterTypeId, case when iType & 0x8 > 0 then 1 else 0 end iType FROM 
                    mSec_UserMasterRestriction
                    JOIN cCore_MasterDef ON cCore_MasterDef.iMasterTypeId = mSec_UserMasterRestriction.iMasterTypeId
                    WHERE mSec_UserMasterRestriction.iUserId = {0}
                    UNION 
                    SELECT 'vr'+sModule+'_'+sMasterName[sMasterName],iMasterId,cCore_MasterDef.iMasterTypeId, case when iType & 0x8 > 0 then 1 else 0 end iType FROM 
                    mSec_RolesMasters
                    JOIN mSec_RoleHeader ON mSec_RolesMasters.iRoleId = mSec_RoleHeader.iRoleId
                    JOIN mSec_Users_Roles ON mSec_Users_Roles.iERPRole =  mSec_RoleHeader.iRoleId
                    JOIN cCore_MasterDef ON cCore_MasterDef.iMasterTypeId = mSec_RolesMasters.iMasterTypeId
                    WHERE iUserId = {1}
                    AND cCore_MasterDef.iMasterTypeId NOT IN
                    (
                        SELECT cCore_MasterDef.iMasterTypeId 
                        FROM 
                        mSec_UserMasterRestriction
                        JOIN cCore_MasterDef ON cCore_MasterDef.iMasterTypeId = mSec_UserMasterRestriction.iMasterTypeId
                        WHERE mSec_UserMasterRestriction.iUserId = {2}
                    )", UserId, UserId, UserId);
                else
                    strQuery = string.Format(@"SELECT 'vr'+sModule+'_'+sMasterName[sMasterName],iMasterId,cCore_MasterDef.iMasterTypeId, case when iType & 0x8 > 0 then 1 else 0 end iType FROM 
                    mSec_RolesMasters
                    JOIN mSec_RoleHeader ON mSec_RolesMasters.iRoleId = mSec_RoleHeader.iRoleId
                    JOIN mSec_Users_Roles ON mSec_Users_Roles.iERPRole =  mSec_RoleHeader.iRoleId
                    JOIN cCore_MasterDef ON cCore_MasterDef.iMasterTypeId = mSec_RolesMasters.iMasterTypeId
                    WHERE iUserId = {0}", UserId);
                // strActionTypeFilter is a comma-separated list compared against the low three
                // bits (iType & 0x7).
                if (!string.IsNullOrEmpty(strActionTypeFilter))
                {
                    int iActionType;
                    // Only tokens that parse as integers survive, trimmed, so "1, 2,x" becomes
                    // "1,2". If no token parses, the IN list is empty.
                    string strSafeFilter = string.Join(",", strActionTypeFilter.Split(',')
                                                .Where(p => int.TryParse(p.Trim(), out iActionType))
                                                .Select(p => p.Trim()));
                    string strTypeFilter = string.Format(" AND (iType & 0x7) IN ({0})", strSafeFilter);
                    // Inserting the filter before UNION applies it to the first branch, and
                    // appending it applies it to the last (or only) branch. In the union query the
                    // appended text lands after the NOT IN subquery's closing parenthesis.
                    strQuery = strQuery.Replace("UNION", strTypeFilter + " UNION");
                    strQuery += strTypeFilter;
                }
                // Sorting by master type and then by the flag makes rows of one group adjacent,
                // which the grouping loop below relies on.
                strQuery += " ORDER BY cCore_MasterDef.iMasterTypeId,case when iType & 0x8 > 0 then 1 else 0 end";



                cmd = objDb.GetSqlStringCommand(strQuery);
                idr = objDb.ExecuteReader(cmd);
                listIdNameTags = new List<IdNameTag>();
                listIds = new List<string>();
                // Consecutive rows with the same type and flag collect into one group, which is
                // flushed when either value changes. For example, rows (type 5, flag 0, id 10),
                // (5, 0, 12), (7, 1, 3) give groups {ID 5, Name "10,12"} and {ID 7, Name "3"}.
                while (idr.Read())
                {
                    // dataId is null only before the first row, so the first row never triggers a
                    // flush.
                    if (dataId != null && dataId.ID > 0)
                        if (dataId.ID != Convert.ToInt32(idr["iMasterTypeId"]) || Convert.ToBoolean(dataId.Tag) != Convert.ToBoolean(idr["iType"]))
                        {
                            IdNameTag objitems = new IdNameTag();
                            // The group keeps the last row's IdNamePair as its Tag, which carries
                            // the view name and the flag used later.
                            objitems.Tag = dataId;
                            objitems.Name = string.Join(",", listIds.ToArray());
                            objitems.ID = dataId.ID;
                            listIdNameTags.Add(objitems);
                            dataId = null;
                            listIds.Clear();
                        }
                    #region Data Read
                    // The id is added after any flush, so the current row starts the new group
                    // rather than closing the old one.
                    listIds.Add(Convert.ToString(idr["iMasterId"]));
                    dataId = new IdNamePair();
                    dataId.Name = Convert.ToString(idr["sMasterName"]);
                    dataId.ID = Convert.ToInt32(idr["iMasterTypeId"]);
                    dataId.Tag = Convert.ToBoolean(idr["iType"]);



                    #endregion
                }
                idr.Close();
                // The final group has no following row to trigger a flush, so it is added here.
                if (dataId != null && dataId.ID > 0 && listIds.Count > 0)
                {
                    IdNameTag objitems = new IdNameTag();
                    objitems.Tag = dataId;
                    objitems.Name = string.Join(",", listIds.ToArray());
                    objitems.ID = dataId.ID;
                    listIdNameTags.Add(objitems);
                }
                #endregion
                // arrMasterField is replaced only when at least one group exists; with no groups
                // the caller's list stays as it was.
                if (listIdNameTags.Count > 0)
                {
                    #region Field Name
                    // For each grouped master type, finds the sName field of its main table. A
                    // type present with both flag values appears twice in the IN list, which SQL
                    // treats as one.
                    strQuery = string.Format(@"SELECT iFieldId, 'vr'+sModule+'_'+sMasterName+'.sName'[MasterName],cCore_MasterDef.iMasterTypeId
                    FROM cCore_MasterFields 
                    JOIN cCore_MasterTables ON cCore_MasterFields.iTableId = cCore_MasterTables.iTableId
                    JOIN cCore_MasterTabs ON cCore_MasterTabs.iTabId = cCore_MasterTables.iTabId
                    JOIN cCore_MasterDef ON cCore_MasterDef.iMasterTypeId = cCore_MasterTabs.iMasterId
                    WHERE cCore_MasterDef.iMasterTypeId IN({0})
                    AND bMainTable = 1 and sFieldName = 'sName'", string.Join(",", listIdNameTags.Select(p => p.ID.ToString())));

                    cmd = objDb.GetSqlStringCommand(strQuery);
                    idr = objDb.ExecuteReader(cmd);
                    arrMasterField = new List<FieldData>();
                    while (idr.Read())
                    {
                        dataId2 = new FieldData();
                        // FieldName has the form 'vr'+module+'_'+master+'.sName', and SubParentId
                        // links the field back to its master type.
                        dataId2.FieldName = Convert.ToString(idr["MasterName"]);
                        dataId2.FieldId = Convert.ToInt32(idr["iFieldId"]);
                        dataId2.SubParentId = Convert.ToInt32(idr["iMasterTypeId"]);
                        arrMasterField.Add(dataId2);
                    }
                    idr.Close();

                    #endregion
                }



                // Each group is now expanded into the ids it covers, and groups of the same master
                // type are merged.
                listMasterRights = new List<MasterRights>();
                for (i = 0; i < listIdNameTags.Count; i++)
                {
                    dataId = listIdNameTags[i].Tag as IdNamePair;
                    // The view name begins with the literal "vr" from the query, so dropping two
                    // characters and prefixing "m" yields the master table name, e.g. "vrX_Y"
                    // becomes "mX_Y".
                    string masterName = dataId.Name.Remove(0, 2);
                    masterName = "m" + masterName;
                    // The derived table joins the master table to its TreeDetails table so the CTE
                    // can read iTreeId, iParentId and bGroup together.
                    string masterTableName = string.Format("(select a.iMasterId, iTreeId, iParentId, bGroup from {0} a join {1}TreeDetails b on a.iMasterId = b.iMasterId)", masterName, masterName);

                    // The anchor takes the group's listed ids in tree 0, and the recursive step
                    // adds every tree-0 row whose parent is already in the result. The output is
                    // therefore the listed ids plus all their descendants.
                    strQuery = string.Format(@"WITH RecursionCTE (iMasterId, iParentId, bGroup)  AS  
                    (   SELECT iMasterId, iParentId, bGroup
                        FROM {0} Mast
                        WHERE iMasterId IN({1}) AND iTreeId = 0
                        UNION ALL  
                        SELECT R1.iMasterId, R1.iParentId, R1.bGroup
                        FROM {0} R1 
                        JOIN RecursionCTE AS R2 ON R1.iParentId = R2.iMasterId WHERE R1.iTreeId = 0
                    )SELECT iMasterId  FROM RecursionCTE", masterTableName, listIdNameTags[i].Name);

                    cmd = objDb.GetSqlStringCommand(strQuery);
                    idr = objDb.ExecuteReader(cmd);
                    listIds = new List<string>();
                    while (idr.Read())
                    {
                        listIds.Add(Convert.ToString(idr["iMasterId"]));
                    }
                    idr.Close();
                    // If the tree lookup finds nothing, the group's raw id list is used as is;
                    // otherwise a group whose flag is false gets "0" appended to its ids.
                    if (listIds.Count == 0)
                        listIds.Add(listIdNameTags[i].Name);
                    else if (!Convert.ToBoolean(dataId.Tag))
                        listIds.Add("0");
                    // When the same master type already has an entry (same type, other flag
                    // value), the new ids are appended to its Tag and no second entry is created.
                    for (j = 0; j < listMasterRights.Count; j++)
                    {
                        if (listMasterRights[j].ID == listIdNameTags[i].ID)
                        {
                            listMasterRights[j].Tag = string.Format("{0},{1}", listMasterRights[j].Tag, string.Join(",", listIds.ToArray()));
                            break;
                        }
                    }
                    // The loop leaves j equal to Count only when no match was found, because a
                    // match exits early through break.
                    if (j >= listMasterRights.Count)
                    {
                        // A new entry takes its flag from this group, so a merged entry keeps the
                        // flag of whichever group came first in the sorted order.
                        listMasterRights.Add(new MasterRights(dataId.ID, dataId.Name, string.Join(",", listIds.ToArray()), Convert.ToBoolean(dataId.Tag)));
                    }
                }
            }
            return listMasterRights;
        }

        /// <summary>
        /// To update price book details
        /// </summary>
        /// <param name="iPriceBookId">Price book Id</param>
        /// <param name="sPriceBookName">Price book name</param>
        /// <param name="iLocationId">Location id</param>
        /// <param name="iUpdateUsingPriceBookId">Price book id by which to update target price book</param>
        /// <param name="objDet_Filter">Product, group range and key attribute value to filter</param>
        /// <param name="objDet_FindUpdate">Value and rate column to update or find</param>
        /// <param name="arrProdRates">Rate to update based on which rate column(for update based on cost or profit)</param>
        /// <param name="bAppendOrOverride">True-To append else override</param>
        /// <param name="iAction">
        /// 1-Update range of rates with rate
        /// 2-Update range of values with rate 
        /// 3-Update range of values with value
        /// </param>
        /// <param name="iPriceType">
        ///     1-update using purchase price,
        ///     2-update using sales price,
        ///     3-update using cost based
        ///     4-update using value based on
        ///     5-update using last purchase price
        ///     6-update using last sales price
        /// </param>
        /// <param name="bActionType">
        /// If
        ///     iAction=1 Percent value to increase or decrease rates specified in array
        ///     iAction=2 Percent value to increase or decrease rates specified in array
        ///     iAction=3 Percent value to increase or decrease values specified in array
        /// </param>
        /// <param name="bFlag">True-Buying false-Selling</param>
        public void UpdatePriceBookDetails(int iCompanyId, int iPriceBookId, string sPriceBookName, int iLocationId,
                                            int iUpdateUsingPriceBookId, PriceBookDetails objDet_Filter, PriceBookDetails objDet_FindUpdate,
                                            ProductRates[] arrProdRates, bool bAppendOrOverride, int iAction, int iPriceType, bool bActionType,
                                            decimal dAmt, ref int iErrorNo, ref string strErrorMsg, bool bFlag, int iEntryLocationId, int iUserId)
        {
            // m_objDB is an instance field shared by all methods here, so it is reassigned for the
            // requested company before any use.
            m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            DbTransaction trans = null;
            DbConnection cmd = null;
            int iLogTimeVal = 0;
            
            // The audit start entry is written before the transaction opens, and the returned
            // iLogTimeVal is handed back when the finish entry is written.
            if (bAuditLog)
            {
                objUtilities = new Utilities();
                objSecurityLog = new SecurityLog();
                objSecurityLog.ActionId = LogActions.Update;
                objSecurityLog.ActionType = AuditActionType.StartWriting;
                objSecurityLog.LogId = iLogId;
                objSecurityLog.ModuleId = MenuTypes.PriceBook;
                objSecurityLog.RecordId = iPriceBookId;
                objSecurityLog.ScreenId = (bFlag) ? (int)MasterTables.mCore_BuyingPriceBookHeader : (int)MasterTables.mCore_SellingPriceBookHeader;
                objSecurityLog.Source = iAuditSource;
                iLogTimeVal = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iLogTimeVal, m_objCalType);
            }
            try
            {
                cmd = m_objDB.CreateConnection();
                cmd.Open();
                // Header creation, the detail updates and the modified-date stamp all run on this
                // transaction, so one commit or rollback covers them together.
                trans = cmd.BeginTransaction(IsolationLevel.ReadCommitted);

                iErrorNo = 0;
                string strQuery = string.Empty;

                // A non-positive id creates a new header inside the transaction, and the new id is
                // used for the updates and the audit record. sPriceBookName must be non-null here
                // because Trim is called on it.
                if (iPriceBookId <= 0)
                    iPriceBookId = SavePriceBookHeader(trans, sPriceBookName.Trim(), 0, true, iLocationId, 
                                                        false, bFlag, ref iErrorNo, ref strErrorMsg, "");

                #region Update Range By Product

                // The two cost and profit cases make identical calls, and only the purchase and
                // sales price cases pass the entry location and user id. A price type matching no
                // case updates nothing but the header's modified date.
                switch (iPriceType)
                {
                    case (int)PriceBookUpdateType.PurchasePrice:
                        UpdatePriceBookAccordingPurchaseOrSalesPrice(trans, iPriceBookId, iUpdateUsingPriceBookId, objDet_Filter, objDet_FindUpdate,
                            iAction, (int)PriceBookUpdateType.PurchasePrice, bActionType, dAmt, ref iErrorNo, ref strErrorMsg, bFlag, bAppendOrOverride, iEntryLocationId, iUserId, iCompanyId);
                        break;
                    case (int)PriceBookUpdateType.SalesPrice:
                        UpdatePriceBookAccordingPurchaseOrSalesPrice(trans, iPriceBookId, iUpdateUsingPriceBookId, objDet_Filter, objDet_FindUpdate,
                            iAction, (int)PriceBookUpdateType.SalesPrice, bActionType, dAmt, ref iErrorNo, ref strErrorMsg, bFlag, bAppendOrOverride, iEntryLocationId, iUserId, iCompanyId);
                        break;
                    case (int)PriceBookUpdateType.CostBasedUpdate:
                        UpdatePriceBookAccordingToCostOrProfit(trans, iPriceBookId, iUpdateUsingPriceBookId, objDet_Filter, objDet_FindUpdate, arrProdRates,
                            iAction, bActionType, dAmt, ref iErrorNo, ref strErrorMsg, bFlag, bAppendOrOverride, iCompanyId);
                        break;
                    case (int)PriceBookUpdateType.ProfitBasedUpdate:
                        UpdatePriceBookAccordingToCostOrProfit(trans, iPriceBookId, iUpdateUsingPriceBookId, objDet_Filter, objDet_FindUpdate, arrProdRates,
                            iAction, bActionType, dAmt, ref iErrorNo, ref strErrorMsg, bFlag, bAppendOrOverride, iCompanyId);
                        break;
                    case (int)PriceBookUpdateType.LastPurchase:
                        UpdatePriceBookAccordingLastPurchaseOrSalesPrice(iCompanyId, trans, iPriceBookId, iUpdateUsingPriceBookId, objDet_Filter, objDet_FindUpdate,
                            iAction, bActionType, dAmt, ref iErrorNo, ref strErrorMsg, bFlag, (int)ActionType.Purchase, bAppendOrOverride);
                        break;
                    case (int)PriceBookUpdateType.LastSales:
                        UpdatePriceBookAccordingLastPurchaseOrSalesPrice(iCompanyId, trans, iPriceBookId, iUpdateUsingPriceBookId, objDet_Filter, objDet_FindUpdate,
                         iAction, bActionType, dAmt, ref iErrorNo, ref strErrorMsg, bFlag, (int)ActionType.Sales, bAppendOrOverride);
                        break;
                }

                #endregion

                // The update helpers report failure through iErrorNo; any nonzero value rolls back
                // everything, including a newly created header.
                if (iErrorNo == 0)
                {
                    // The header table is chosen by bFlag, and the timestamp comes from FDateTime
                    // in the instance's calendar type.
                    strQuery = string.Format("UPDATE {2} SET iModifiedDate = {0} WHERE iPriceBookId={1}",
                                            (new FDateTime()).NowLong(m_objCalType), iPriceBookId, (bFlag) ? "mCore_BuyingPriceBookHeader" : "mCore_SellingPriceBookHeader");
                    m_objDB.ExecuteNonQuery(trans, CommandType.Text, strQuery);

                    trans.Commit();
                }
                else
                    trans.Rollback();
                cmd.Close();



                // The reload is sent after both commit and rollback, but not when an exception was
                // thrown.
                if((ProngHorn.USESOCKET(iCompanyId)) && ProngHorn.GetSocketFlag(iCompanyId).PriceBookEnabled)
                {
                    ProngHorn.ReloadSettingsSocket(48, iCompanyId);
                }


            }
            catch (Exception ex)
            {
                // Failures are written to PriceBookLog.txt, and the caller sees them as
                // GeneralError with the exception message.
                FConvert.LogFile("PriceBookLog.txt", string.Format("UpdatePriceBookDetails : {0} : {1} : {2}", DateTime.Now, ex.Message, ""));
                if (cmd != null && cmd.State != ConnectionState.Closed)
                    cmd.Close();
                strErrorMsg = ex.Message;
                iErrorNo = (int)PriceBookValidations.GeneralError;
            }
            finally
            {
                // The close here also runs after a successful close in the try block, so the state
                // check prevents a second close.
                if (cmd != null && cmd.State != ConnectionState.Closed)
                    cmd.Close();
                if (bAuditLog)
                {
                    objSecurityLog.ActionType = AuditActionType.Finish;
                    // RecordId is set again because a new header may have been created after the
                    // start entry was written.
                    objSecurityLog.RecordId = iPriceBookId;
                    if (strErrorMsg == string.Empty)
                        objSecurityLog.Result = (int)AuditFetchResult.Failed;
                    iLogTimeVal = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iLogTimeVal, m_objCalType);
                }
            }
        }

        /// <summary>
        /// To get rate column names
        /// </summary>
        /// <param name="bFlag">True-buying,False-selling</param>
        public string[] GetRateColumnNames(int iCompanyId, bool bFlag, ref int iErrorNo, ref string strErrorMsg)
        {
            // The array has twelve slots, and slots with no matching row stay null.
            string[] sValues = new string[12];
            DbConnection cmd = null;
            try
            {
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
                cmd = m_objDB.CreateConnection();
                cmd.Open();
                // Buying books read the twelve even field ids from 8 to 30, and selling books read
                // the twelve odd ids from 7 to 29, all from the PriceRateColumns category.
                string strQuery = "SELECT iFieldId, sValue FROM cCore_PreferenceText With (ReadUncommitted) WHERE iCategory = " + (int)ConfigCategory.PriceRateColumns + " AND iFieldId IN";
                if (bFlag)
                {
                    strQuery += "(8,10,12,14,16,18,20,22,24,26,28,30)";
                }
                else
                {
                    strQuery += "(7,9,11,13,15,17,19,21,23,25,27,29)";
                }
                IDataReader idr = m_objDB.ExecuteReader(CommandType.Text, strQuery);
                int i = 0;
                while (idr.Read())
                {
                    // Array positions follow the order in which rows are returned, since the query
                    // has no ORDER BY. An empty caption becomes "Val " plus its zero-based
                    // position, e.g. an empty third row gives "Val 2".
                    sValues[i] = (idr["sValue"].ToString().Length > 0) ?
                                    Convert.ToString(idr["sValue"]) : "Val " + i.ToString();
                    i++;
                }
                idr.Close();
                cmd.Close();
            }
            catch (Exception ex)
            {
                // After an error the partially filled array is still returned, and iErrorNo and
                // strErrorMsg carry the failure.
                FConvert.LogFile("PriceBookLog.txt", string.Format("GetRateColumnNames : {0} : {1} : {2}", DateTime.Now, ex.Message, ""));
                if (cmd != null)
                {
                    if (cmd.State == ConnectionState.Open)
                        cmd.Close();
                }
                strErrorMsg = ex.Message;
                iErrorNo = (int)PriceBookValidations.GeneralError;
            }
            return sValues;
        }

        /// <summary>
        /// To check for the item availability and if found get the rate
        /// </summary>
        /// <param name="iCustomerId">If 0 then no customer else which customer</param>
        /// <param name="iProductId">Product Id</param>
        /// <param name="iTag">If 0 then normal else which tag</param>
        /// <param name="iDate">If 0 then current else given</param>
        /// <param name="iCurrency">0,currency id or -1 for base currency</param>
        /// <param name="iUnit">0 or unit id</param>
        /// <param name="dQty">Quantity for which to find rate</param>
        /// <param name="iValue">1-ValueA,2-ValueB, 3-ValueC</param>
        /// <param name="bPriceBookType">True--Buying false- Selling</param>
        /// <returns>1D decimal Array_Rates</returns>
        public decimal[] GetRates(Int32 iCustomerId, int iProductId, int iTag, int iDate, int iCurrency,
            int iUnit, decimal dQty, int[] iValue, bool bPriceBookType, ref string strErrorMsg, int iCompanyId, RateType iRateType,
            string sPBAbbr = "")
        {
            #region Reset Value
            // Negative tag and customer ids are clamped to 0 before either path uses them.
            iTag = iTag < 0 ? 0 : iTag;
            iCustomerId = iCustomerId < 0 ? 0 : iCustomerId;
            #endregion
            // In socket mode ProngHorn supplies one rate per requested value, with a true flag
            // only for ClipRate. strErrorMsg is not reset on this path.
            if ((ProngHorn.USESOCKET(iCompanyId)) && ProngHorn.GetSocketFlag(iCompanyId).PriceBookEnabled)
            {

                List<decimal> listRates = new List<decimal>();

                for (int j = 0; j < iValue.Length; j++)
                {
                    listRates.Add(ProngHorn.GetPriceBookVal(iProductId, iCustomerId, iTag, iDate, iCurrency, iUnit, bPriceBookType, iValue[j], dQty, true, iRateType == RateType.ClipRate ? true : false, true, true, sPBAbbr, iCompanyId));
                }
                return listRates.ToArray();
            }
            else
            {
                strErrorMsg = string.Empty;
                List<decimal> listRates = new List<decimal>();
                int i = 0;
                DbConnection cmd = null;
                try
                {
                    m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
                    cmd = m_objDB.CreateConnection();
                    cmd.Open();
                    // A date of 0 means today in the instance's calendar, and this substitution
                    // happens only on the SQL path.
                    iDate = iDate == 0 ? (new Date().GetToday(m_objCalType)).Value : iDate;
                    decimal dRate = 0;
                    string strQuery = string.Empty;
                    object oRate = null;
                    bool tbaOrClipRate = false;
                    // tbaOrClipRate is true only for ParentGroupWise. As a result, the ClipRate
                    // branch always passes 0 and the final else branch passes 1 for
                    // ParentGroupWise.
                    if (iRateType == RateType.ParentGroupWise)
                    {
                        tbaOrClipRate = true;
                    }
                    // The invariant culture keeps a dot separator in the SQL text, so 2.5 is
                    // written as "2.5" whatever the thread culture.
                    string strQty = dQty.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    for (int j = 0; j < iValue.Count(); j++)
                    {
                        if (Convert.ToInt16(iRateType) == (int)RateType.ProductWise)
                        {
                            // i is assigned inline as 1 for buying and 0 for selling. Only the
                            // abbreviation goes in as a parameter, and the other values are
                            // concatenated into the text.
                            strQuery = "select dbo.fCore_GetProductRate(" + iProductId + "," + iCustomerId + "," + iTag + "," + iDate + "," + iCurrency + "," + iUnit + "," + (i = bPriceBookType ? 1 : 0) + "," + strQty + "," + iValue[j] + ",@sPBAbbr)";
                        }
                        else if (Convert.ToInt16(iRateType) == (int)RateType.ParentWise)
                        {
                            strQuery = "select dbo.fCore_GetRateOnCustImmediateParent(" + iProductId + "," + iCustomerId + "," + iTag + "," + iDate + "," + iCurrency + "," + iUnit + "," + (i = bPriceBookType ? 1 : 0) + "," + strQty + "," + iValue[j] + ",@sPBAbbr)";
                        }
                        else if (Convert.ToInt16(iRateType) == (int)RateType.ClipRate)
                        {
                            // The ClipRate and final branches build the same call and differ only
                            // in the trailing 0/1 flag.
                            strQuery = "select dbo.fCore_GetProductRateBasedOnGroup(" + iProductId + "," + iCustomerId + "," + iTag + "," + iDate + "," + iCurrency + "," + iUnit + "," + (i = bPriceBookType ? 1 : 0) + "," + strQty + "," + iValue[j] + ",@sPBAbbr," + (tbaOrClipRate ? 1 : 0) + ")";
                        }
                        else //TBA
                        {
                            strQuery = "select dbo.fCore_GetProductRateBasedOnGroup(" + iProductId + "," + iCustomerId + "," + iTag + "," + iDate + "," + iCurrency + "," + iUnit + "," + (i = bPriceBookType ? 1 : 0) + "," + strQty + "," + iValue[j] + ",@sPBAbbr," + (tbaOrClipRate ? 1 : 0) + ")";
                        }
                        DbCommand cmdRate = m_objDB.GetSqlStringCommand(strQuery);
                        // A null abbreviation is sent as an empty string.
                        m_objDB.AddInParameter(cmdRate, "@sPBAbbr", DbType.String, sPBAbbr ?? string.Empty);
                        oRate = m_objDB.ExecuteScalar(cmdRate);
                        // A NULL result from the SQL function is returned as rate 0, so no rate
                        // and a zero rate look the same to the caller.
                        dRate = Convert.ToDecimal(oRate != DBNull.Value ? oRate : 0);
                        listRates.Add(dRate);
                    }
                    if (cmd.State == ConnectionState.Open)
                    {
                        cmd.Close();
                    }
                }
                catch (Exception ex)
                {
                    // After an error the rates gathered so far are returned, so the array can be
                    // shorter than iValue; strErrorMsg tells the caller.
                    FConvert.LogFile("PriceBookLog.txt", string.Format("GetRates : {0} : {1} : {2}", DateTime.Now, ex.Message, ""));
                    if (cmd != null)
                    {
                        if (cmd.State == ConnectionState.Open)
                            cmd.Close();
                    }
                    strErrorMsg = ex.Message;
                }
                return listRates.ToArray();
            }
        }

        /// <summary>
        /// To get start and end dates of a price book
        /// </summary>
        public StartEndDates GetStartEndDates(bool bPriceBookType, ref string strErrorMsg, int iCompanyId, int iPriceBookId)
        {
            // strErrorMsg is cleared first so it holds only this call's error.
            strErrorMsg = string.Empty;
            StartEndDates objStartEndDates = new StartEndDates();
            DbConnection cmd = null;
            int iLogTimeVal = 0;

            if (bAuditLog)
            {
                objUtilities = new Utilities();
                objSecurityLog = new SecurityLog();
                objSecurityLog.ActionId = LogActions.Select;
                objSecurityLog.ActionType = AuditActionType.StartWriting;
                objSecurityLog.LogId = iLogId;
                objSecurityLog.ModuleId = MenuTypes.PriceBook;
                objSecurityLog.RecordId = iPriceBookId;
                objSecurityLog.ScreenId = (bPriceBookType) ? (int)MasterTables.mCore_BuyingPriceBookHeader : (int)MasterTables.mCore_SellingPriceBookHeader;
                objSecurityLog.Source = iAuditSource;
                iLogTimeVal = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iLogTimeVal, m_objCalType);
            }
            try
            {
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
                cmd = m_objDB.CreateConnection();
                cmd.Open();

                string strPriceBookTable = bPriceBookType ? "mCore_BuyingPriceBookHeader" : "mCore_SellingPriceBookHeader";
                string strPriceBookDetTable = bPriceBookType ? "mCore_BuyingPriceBookDetails" : "mCore_SellingPriceBookDetails";

                string strQuery = string.Empty;
                // The first result set gives the earliest start and latest end over the book's
                // detail rows, or 0 when there are none. The second gives the header's
                // abbreviation, display setting and active flag.
                strQuery = string.Format(@" select isnull(min(iStartDate),0) iStartDate, isnull(max(iEndDate),0) iEndDate from {1} where iPriceBookId={0} ;
                                            select isnull(sAbbr,'') sAbbr,iCustomizeDisplay,bActive from {2} where iPriceBookId={0} "
                                        , iPriceBookId, strPriceBookDetTable, strPriceBookTable);
             
                IDataReader objReader = m_objDB.ExecuteReader(CommandType.Text, strQuery);
                while (objReader.Read())
                {
                    objStartEndDates.iStartDate = Convert.ToInt32(objReader["iStartDate"]);
                    objStartEndDates.iEndDate = Convert.ToInt32(objReader["iEndDate"]);
                }
                // If the header row is missing, sAbbr, CustomizeDisplay and IsActive keep their
                // default values.
                if (objReader.NextResult())
                {
                    while (objReader.Read())
                    {
                        objStartEndDates.sAbbr = Convert.ToString(objReader["sAbbr"]);
                        objStartEndDates.CustomizeDisplay = Convert.ToInt16(objReader["iCustomizeDisplay"]);
                        objStartEndDates.IsActive = Convert.ToBoolean(objReader["bActive"]);
                    }
                }
                objReader.Close();
                if (cmd.State == ConnectionState.Open)
                {
                    cmd.Close();
                }
                // Returning here still runs the finally block, which closes the connection and
                // writes the audit finish entry.
                return objStartEndDates;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("PriceBookLog.txt", string.Format("GetStartEndDates : {0} : {1} : {2}", DateTime.Now, ex.Message, ""));
                if (cmd != null && cmd.State == ConnectionState.Open)
                    cmd.Close();
                strErrorMsg = ex.Message;
                // On error the caller gets whatever fields were filled before the failure.
                return objStartEndDates;
            }
            finally
            {
                if (cmd != null && cmd.State == ConnectionState.Open)
                    cmd.Close();
                if (bAuditLog)
                {
                    objSecurityLog.ActionType = AuditActionType.Finish;
                    if (strErrorMsg == string.Empty)
                        objSecurityLog.Result = (int)AuditFetchResult.Failed;
                    iLogTimeVal = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iLogTimeVal, m_objCalType);
                }
            }
        }

        /// <summary>        
        /// Round off a number to the nearest value
        /// </summary>
        /// <param name="dActualNumber">Actual number</param>
        /// <param name="iNumPlaces">Number of decimal places to round off</param>
        /// <param name="RoundingType">Type of rounding</param>
        /// <returns>Rounded off number</returns>
        private double RoundOff(double dActualNumber, int iNumPlaces, RoundingType RoundingType)
        {
            // Builds the rounding step from iNumPlaces. For n > 0 the text "0." plus n-1 zeros
            // plus "1" gives 10^-n (2 gives "0.01"). For n <= 0, 10^-n is used instead (0 gives 1,
            // -2 gives 100, rounding to hundreds).
            double dRoundOffTo = 0d;            
            int i = iNumPlaces - 1;
            string strDecimals = "0.";
            for (int j = 0; j < i; j++)
            {
                strDecimals += "0";
            }
            strDecimals += "1";
            dRoundOffTo = iNumPlaces <= 0 ? Math.Pow(10, -iNumPlaces) : Convert.ToDouble(strDecimals);
            switch (RoundingType)
            {
                case RoundingType.RoundUp:
                    if (dRoundOffTo == 0d)        // Avoid exception from dividing by zero
                        return dActualNumber;
                    // Ceiling moves toward positive infinity: 12.341 with step 0.01 gives 1234.1,
                    // then 1235, then 12.35, while -12.341 gives -12.34.
                    return Math.Ceiling(dActualNumber / dRoundOffTo) * dRoundOffTo;

                case RoundingType.RoundDown:
                    if (dRoundOffTo == 0d)        // Avoid exception from dividing by zero
                        return dActualNumber;
                    // Floor moves toward negative infinity: 12.349 with step 0.01 gives 12.34,
                    // while -12.341 gives -12.35.
                    return Math.Floor(dActualNumber / dRoundOffTo) * dRoundOffTo;

                case RoundingType.RoundNearest:
                    if (dRoundOffTo == 0d)        // Avoid exception from dividing by zero
                        return dActualNumber;

                    // Nearest rounding works in decimal on the absolute value and reapplies the
                    // sign afterward, so halves round away from zero: 2.5 with step 1 gives 3 and
                    // -2.5 gives -3. An input of 0 has sign 0 and returns 0.
                    decimal RoundOffTo = Convert.ToDecimal(Math.Abs(dRoundOffTo));
                    decimal sCurrVal = Convert.ToDecimal(Math.Sign(dActualNumber));

                    decimal x = Convert.ToDecimal(Math.Abs(dActualNumber)) / RoundOffTo;
                    decimal ipart = decimal.Floor(x);
                    decimal fpart = x - ipart;

                    // The two tests together send any fractional part above 0.5 minus the
                    // tolerance upward. For example, 24.5 steps (2.45 with step 0.1) rounds to
                    // 2.5, and 24.4 steps rounds to 2.4.
                    bool xisMorethan5 = ((fpart - (Convert.ToDecimal(0.5))) >= Convert.ToDecimal(0.00000000000001)); // greterthan 5.
                    bool Is5 = Math.Abs(fpart - (Convert.ToDecimal(0.5))) < Convert.ToDecimal(0.00000000000001);												 // equal to 5.

                    return Convert.ToDouble((xisMorethan5 | Is5) ? (sCurrVal * ((ipart + 1) * RoundOffTo)) : (sCurrVal * (ipart * RoundOffTo)));

                default:
                    // Any other rounding type returns 0, not the input value.
                    return 0d;
            }
        }


        /// <summary>
        /// Same rounding as the places-based overload, but with the step given directly, so steps
        /// that are not powers of ten work: 12.37 with step 0.05 gives 247.4 steps, which rounds to
        /// 12.35.
        /// </summary>
        private double RoundOff(double dActualNumber, double dRoundOffTo, RoundingType RoundingType)
        {
            switch (RoundingType)
            {
                case RoundingType.RoundUp:
                    // A zero step returns the input unchanged for all three rounding types.
                    if (dRoundOffTo == 0d)        // Avoid exception from dividing by zero
                        return dActualNumber;
                    // With a negative step the division flips sign. For example, 12.341 with step
                    // -0.01 gives -1234.1, which ceils to -1234 and returns 12.34, acting like
                    // rounding down.
                    return Math.Ceiling(dActualNumber / dRoundOffTo) * dRoundOffTo;

                case RoundingType.RoundDown:
                    if (dRoundOffTo == 0d)        // Avoid exception from dividing by zero
                        return dActualNumber;
                    return Math.Floor(dActualNumber / dRoundOffTo) * dRoundOffTo;

                case RoundingType.RoundNearest:
                    if (dRoundOffTo == 0d)        // Avoid exception from dividing by zero
                        return dActualNumber;

                    // RoundNearest takes the absolute step, so the step's sign does not change its
                    // result, unlike RoundUp and RoundDown.
                    decimal RoundOffTo = Convert.ToDecimal(Math.Abs(dRoundOffTo));
                    decimal sCurrVal = Convert.ToDecimal(Math.Sign(dActualNumber));

                    decimal x = Convert.ToDecimal(Math.Abs(dActualNumber)) / RoundOffTo;
                    decimal ipart = decimal.Floor(x);
                    decimal fpart = x - ipart;

                    bool xisMorethan5 = ((fpart - (Convert.ToDecimal(0.5))) >= Convert.ToDecimal(0.00000000000001)); // greterthan 5.
                    bool Is5 = Math.Abs(fpart - (Convert.ToDecimal(0.5))) < Convert.ToDecimal(0.00000000000001);												 // equal to 5.

                    return Convert.ToDouble((xisMorethan5 | Is5) ? (sCurrVal * ((ipart + 1) * RoundOffTo)) : (sCurrVal * (ipart * RoundOffTo)));

                default:
                    // Unhandled rounding types return 0 here as well.
                    return 0d;
            }
        }
    }
}

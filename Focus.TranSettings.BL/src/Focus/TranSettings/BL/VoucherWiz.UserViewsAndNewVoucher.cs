/*
 * Reads, creates and removes voucher definitions and their views in a per-company database, with
 * every statement built as SQL text and run through the Database object from
 * DatabaseWrapper.GetDatabase. Table names get a company suffix from GetSuffix. GetViewsForUser
 * and DeleteViewMasterField each run one short query or a loop of deletes. CreateNewVoucher copies
 * a base voucher type's settings, data tables, menu entry and field definitions into a new type.
 * DeleteVoucherSettings undoes that inside a single transaction, deleting child rows before the
 * rows their subqueries read. Each public method reports failure through its return value rather
 * than by throwing.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using System.Data;
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.DatabaseFactory;
using System.ServiceModel;

namespace Focus.TranSettings.BL
{
    public partial class VoucherWiz : FBase, IVoucherWiz
    {
        /// <summary>
        /// Get Voucher List of Views
        /// </summary>
        /// <param name="iVoucherType"></param>
        /// <returns></returns>
        public IdNamePair[] GetViewsForUser(int iVoucherType, int iUserId, int iCompId)
        {
            // Created inside the try, just before the query runs; the catch block relies on it to
            // return the error entry.
            ArrayList arrViews = null;
            System.Data.IDataReader dr = null;
            Database db = DatabaseWrapper.GetDatabase(iCompId);

            string strSQL = null;
            try
            {
                // A user id of -1 returns every view of the voucher type with no user or role
                // filter.
                if (iUserId == -1)
                {
                    strSQL = String.Format("select iViewId, sViewName from cCore_VoucherViews{0} where iVoucherType = {1}",
                        GetSuffix(iCompId), iVoucherType);
            }
            else
            {
                    // A view qualifies when it is assigned to the user directly or to the user's
                    // ERP role for the current year. DISTINCT is needed because the two left joins
                    // can yield several rows for one view. The role subquery uses '=', so if the
                    // user has more than one role row for that year, SQL Server raises an error
                    // and the catch path runs.
                    strSQL = String.Format(@"select DISTINCT VoucherView.iViewId, VoucherView.sViewName from cCore_VoucherViews{0} VoucherView
                    left join cCore_VoucherViewUsers{0} VoucherViewUsers on VoucherView.iViewId = VoucherViewUsers.iViewId
                    left join cCore_VoucherViewRoles{0} VoucherViewRoles on VoucherView.iViewId = VoucherViewRoles.iViewId
                    where VoucherView.iVoucherType = {1} 
                    and (VoucherViewUsers.iUserId = {2} or VoucherViewRoles.iRoleId = (select iERPRole from mSec_Users_Roles where iUserId = {2} and iYearId = {3}))",
                    GetSuffix(iCompId), iVoucherType, iUserId, FConvert.GetYearId(iCompId));
           }

                // One IdNamePair is added per row, with ID from iViewId and Name from sViewName.
                arrViews = new ArrayList();
                using (dr = db.ExecuteReader(CommandType.Text, strSQL))
                {
                    while (dr.Read())
                    {
                        arrViews.Add(new IdNamePair() { ID = Convert.ToInt32(dr["iViewId"]), Name = Convert.ToString(dr["sViewName"]) });
                    }
                    dr.Close();
                }
            }
            catch (Exception ex)
            {
                // On any failure, the result is a single pair with ID -1 and the exception message
                // as Name. Callers tell this apart from real views by the -1 id.
                arrViews.Clear();
                arrViews.Add(new IdNamePair() { ID = -1, Name = ex.Message });
            }

            // ArrayList.ToArray with the element type yields a typed IdNamePair array. This array
            // is empty when no view matches.
            return (IdNamePair[])arrViews.ToArray(typeof(IdNamePair));
        }

        /// <summary>
        /// Delete View Master Fields
        /// </summary>
        /// <param name="arrMasterFileds"></param>
        /// <param name="iCompId"></param>
        /// <returns></returns>
        public string DeleteViewMasterField(IdNamePair[] arrMasterFileds, int iCompId)
        {
            Database dbEOU390 = null;
            DbCommand dbCommand = null;
            // Every element of arrMasterFileds carries the view id in ID and a VWVoucherFields in
            // Tag that supplies the field id.
            dbEOU390 = DatabaseWrapper.GetDatabase(iCompId);

            string sSql = string.Empty;
            string sRslt = string.Empty;
            int i = 0;
            try
            {
                // One DELETE runs per element, each as its own command with no transaction. The
                // first failure stops the loop, and rows deleted before it stay deleted. If a Tag
                // is not a VWVoucherFields, the 'as' cast gives null, the iFieldId access throws,
                // and its message is returned. An empty array runs nothing and returns the empty
                // string.
                for (i = 0; i < arrMasterFileds.Length; i++)
                {
                    sSql = string.Format("DELETE cCore_VoucherViewFields{0} WHERE iViewId = {1} AND iFieldId = {2}", GetSuffix(iCompId), arrMasterFileds[i].ID, (arrMasterFileds[i].Tag as VWVoucherFields).iFieldId);
                    dbCommand = dbEOU390.GetSqlStringCommand(sSql);
                    dbEOU390.ExecuteNonQuery(dbCommand);
                }
            }
            catch (Exception ex)
            {
                sRslt = ex.Message;
            }

            // An empty string means every delete ran; otherwise the exception message is returned.
            return sRslt;
        }

        /// <summary>
        /// Create New Voucher
        /// </summary>
        /// <param name="vTree"></param>
        /// <param name="iComp"></param>
        /// <param name="bImporting"></param>
        /// <returns></returns>
        public string CreateNewVoucher(VWVoucherTree vTree, Int32 iComp, bool bImporting=false)
        {
            // Returns the empty string on success or the exception message on failure. The
            // statements run one by one without a transaction, so whatever ran before a failure
            // remains in the database.
            Database db = null;
            DbCommand dbCommand = null;
            IDataReader idrLang = null;
            string sSql = null;
            int iMenuIndex = 0, iMenuId = 0, iMenuGroupID = 0, iBaseTypeId = 0;
            try
            {
                db = DatabaseWrapper.GetDatabase(iComp);
                // The mask 65280 is 0xFF00 and keeps bits 8 to 15 of the type. For example, type
                // 5121 (0x1401) gives base 5120 (0x1400). Any type below 256 gives 0, which
                // selects the standalone branch that copies nothing from a base type.
                iBaseTypeId = (vTree.VoucherType & 65280);
                // With a base type, the voucher row is cloned from the base type's row, taking
                // only the new type, order, name and abbreviation from vTree.
                if (iBaseTypeId > 0)
                    sSql = String.Format(@"INSERT INTO cCore_Vouchers{0} 
                    (
                    [iVoucherType],[iVoucherOrder],[sName],sAbbr,
                    bInventory,iMenuGroupId,iWorkFlowVoucher,iDefAcc,iDefACc2,iDueDate,iARAPBillAdj,iARAPOptions,bUpdateFA,bUpdateInv,bAccInLine,bDetailedPosting,bPostVAT,bPostSalesTax,bPostTDS,
                    bNoEditing,iCurrencyPos,bInputExchangeRate,bMaintainChequeSeries,bPostExchangeRateDiff,iMiscFlag,bLocalExch,bDontCheckCreditLimit, iPickEmailFrom, iCostOfIssueAcc,iSalesPurAcc,iProdRateOpt,
                    iReserveStock,iBatchPick,bUpdateInvCanBeChanged,iInvFlag,iRFID,bEnableQC,bRaiseProductionOrder,bDontRefreshRate,bIntraCompTrans,bIntraCompEmail,bIntraCompAutoUpdate,bIntraCompSave,iRateFormulaBehaviour,sRateFormula,
                    sQtyFormula,iBarcodeOptions,iBarcodeField,sEntryRestriction,sEntryRestrictMessage,iWarnAndStop,iLinkSeq,iNarrationFieldId,iRuleOption,bPostCogs,iBinsPick,sPmtTermsFormula,bAdjustBillInLine,bDontRoundoffRate,iRoundOffRate,bDontAcceptNegQty,
                    iOnlinePayment
                    )
                    SELECT {1}[iVoucherType],{2}[iVoucherOrder],@sName[sName],@sAbbr sAbbr,
                    bInventory,iMenuGroupId,iWorkFlowVoucher,iDefAcc,iDefACc2,iDueDate,iARAPBillAdj,iARAPOptions,bUpdateFA,bUpdateInv,bAccInLine,bDetailedPosting,bPostVAT,bPostSalesTax,bPostTDS,
					bNoEditing,iCurrencyPos,bInputExchangeRate,bMaintainChequeSeries,bPostExchangeRateDiff,iMiscFlag,bLocalExch,bDontCheckCreditLimit, iPickEmailFrom, iCostOfIssueAcc,iSalesPurAcc,iProdRateOpt,
					iReserveStock,iBatchPick,bUpdateInvCanBeChanged,iInvFlag,iRFID,bEnableQC,bRaiseProductionOrder,bDontRefreshRate,bIntraCompTrans,bIntraCompEmail,bIntraCompAutoUpdate,bIntraCompSave,iRateFormulaBehaviour,sRateFormula,
					sQtyFormula,iBarcodeOptions,iBarcodeField,sEntryRestriction,sEntryRestrictMessage,iWarnAndStop,iLinkSeq,iNarrationFieldId,iRuleOption,bPostCogs,iBinsPick,sPmtTermsFormula,bAdjustBillInLine,bDontRoundoffRate,iRoundOffRate,bDontAcceptNegQty,
                    iOnlinePayment
                    FROM cCore_Vouchers{0} WHERE iVoucherType = {3}",
           GetSuffix(iComp), vTree.VoucherType, vTree.VoucherOrder, iBaseTypeId);
                else
                sSql = String.Format(@"if not exists( select sName from cCore_Vouchers{3} where iVoucherType = {0})
                                                BEGIN 
                                                INSERT INTO cCore_Vouchers{3} (iVoucherType,iVoucherOrder,sName,sAbbr,iMenuGroupId,bInventory) 
                                                VALUES ({0},{1},@sName,@sAbbr,-1,{2}) 
                                                END",
                   vTree.VoucherType, vTree.VoucherOrder, vTree.IsInventory ? 1: 0, GetSuffix(iComp));
                // Name and abbreviation go in as parameters, with null replaced by the empty
                // string. Both SQL variants refer to @sName and @sAbbr.
                dbCommand = db.GetSqlStringCommand(sSql);
                db.AddInParameter(dbCommand, "@sName", DbType.String, vTree.VoucherName ?? string.Empty);
                db.AddInParameter(dbCommand, "@sAbbr", DbType.String, vTree.VoucherAbbr ?? string.Empty);
                db.ExecuteNonQuery(dbCommand);

                #region Create tCore_Data & tCore_HeaderData table for SIJ/RPCN/RCPO documents
                // A column count of 0 for the name tCore_Data<type><suffix> means the data table
                // does not exist yet. The three tables are created only in that case, so the block
                // is skipped when they already exist.
                sSql = string.Format(@"select COUNT(*) from INFORMATION_SCHEMA.COLUMNS where TABLE_NAME like '{0}'", "tCore_Data" + vTree.VoucherType + GetSuffix(iComp));
                dbCommand = db.GetSqlStringCommand(sSql);
                if (Convert.ToInt32(db.ExecuteScalar(dbCommand)) == 0)
                {
                    // SELECT INTO creates each new table with the base type's column layout. It
                    // copies only rows whose id is 0. When the base type is 0, the source names
                    // are built with 0 in place of the type, for example tCore_Data0 plus the
                    // suffix.
                    sSql = string.Format(@"SELECT * INTO tCore_Data{1}{0} FROM tCore_Data{2}{0} WHERE iBodyId = 0; SELECT * INTO tCore_HeaderData{1}{0} FROM tCore_HeaderData{2}{0} WHERE iHeaderId = 0; SELECT * INTO tCore_Docs{1}{0} FROM tCore_Docs{2}{0} WHERE iHeaderId = 0", GetSuffix(iComp), vTree.VoucherType, iBaseTypeId);
                    dbCommand = db.GetSqlStringCommand(sSql);
                    db.ExecuteNonQuery(dbCommand);

                    // Each new table gets an index on its id column: iBodyId for data, and
                    // iHeaderId for header data and docs.
                    sSql = string.Format(@"CREATE INDEX idx_tCore_Data{0}{1}_iBodyId ON tCore_Data{0}{1} ( iBodyId )", vTree.VoucherType, GetSuffix(iComp));
                    db.ExecuteNonQuery(CommandType.Text, sSql);

                    sSql = string.Format(@"CREATE INDEX idx_tCore_HeaderData{0}{1}_iHeaderId ON tCore_HeaderData{0}{1} ( iHeaderId )", vTree.VoucherType, GetSuffix(iComp));
                    db.ExecuteNonQuery(CommandType.Text, sSql);

                    sSql = string.Format(@"CREATE INDEX idx_tCore_Docs{0}{1}_iHeaderId ON tCore_Docs{0}{1} ( iHeaderId )", vTree.VoucherType, GetSuffix(iComp));
                    db.ExecuteNonQuery(CommandType.Text, sSql);
                }
                #endregion

                // 61 is the menu group used when there is no base type; a base type replaces it
                // below.
                iMenuGroupID = 61;
                // The new menu id is one past the highest id between 2001 and 2999; if no row is
                // in that range the first id, 2001, is used.
                sSql = string.Format(@"select ISNULL(MAX(iMenuId),2000)+1 from mCore_Menu where iMenuId > 2000 and iMenuId < 3000");
                dbCommand = db.GetSqlStringCommand(sSql);
                iMenuId = Convert.ToInt32(db.ExecuteScalar(dbCommand));

                // The new entry goes at the end of its group: one past the largest iMenuIndex
                // already in group 61.
                sSql = "select MAX(iMenuIndex)+1 from mCore_Menu where iMenuGroupId=" + iMenuGroupID.ToString();
                dbCommand = db.GetSqlStringCommand(sSql);
                iMenuIndex = Convert.ToInt32(db.ExecuteScalar(dbCommand));

                //Use the menu group of the base document type
                if (iBaseTypeId > 0)
                {
                    // ExecuteScalar takes the first row, so if several menu rows carry the base
                    // type id, the first one's group is used.
                    sSql = "select iMenuGroupId from mCore_Menu where iTypeId = " + iBaseTypeId.ToString();
                    dbCommand = db.GetSqlStringCommand(sSql);
                    iMenuGroupID = Convert.ToInt32(db.ExecuteScalar(dbCommand));
                }

                // When importing, the menu text comes from the voucher name through @sName.
                // Otherwise it is the literal 'New Doc Type' followed by the voucher order. Both
                // variants also grant action 1 on the new menu id in mSec_MenuSpecificRights.
                if(bImporting)
                sSql = string.Format(@"INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) VALUES ({0},'mnuNewDocType{2}', @sName, {1}, {3}, 1, {4}, 0);
                                            INSERT INTO mSec_MenuSpecificRights (iMenuId, iActionId) VALUES ({0},1)",
iMenuId, iMenuIndex, vTree.VoucherOrder, iMenuGroupID, vTree.VoucherType);
                else 
                sSql = string.Format(@"INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) VALUES ({0},'mnuNewDocType{2}', 'New Doc Type {2}', {1}, {3}, 1, {4}, 0);
                                            INSERT INTO mSec_MenuSpecificRights (iMenuId, iActionId) VALUES ({0},1);
                                            --INSERT INTO cCore_MenuLanguages (iMenuId,iLanguageId,sCaption) VALUES ({0},0,N'mnuNewDocType{2}')",
                    iMenuId, iMenuIndex, vTree.VoucherOrder, iMenuGroupID, vTree.VoucherType);
                dbCommand = db.GetSqlStringCommand(sSql);
                // Only the importing SQL contains @sName, so the parameter is added only in that
                // case.
                if (bImporting)
                    db.AddInParameter(dbCommand, "@sName", DbType.String, vTree.VoucherName ?? string.Empty);
                db.ExecuteNonQuery(dbCommand);
                // When importing, language 0 also gets a caption equal to the voucher name.
                if(bImporting)
                {
                    //assign menu name based on Voucher name
                    sSql = string.Format(@"INSERT INTO cCore_MenuLanguages (iMenuId,iLanguageId,sCaption) VALUES ({0},0,@sName)",
iMenuId);
                    dbCommand = db.GetSqlStringCommand(sSql);
                    db.AddInParameter(dbCommand, "@sName", DbType.String, vTree.VoucherName ?? string.Empty);
                    db.ExecuteNonQuery(dbCommand);
                }
                //Get supported language ids
                sSql = string.Format(@"SELECT iLanguageId from cCore_LanguageSupported", new object[] { });
                dbCommand = db.GetSqlStringCommand(sSql);
                // The reader is closed before the next command runs on the database.
                idrLang = db.ExecuteReader(dbCommand);
                var lstLang = new List<int>();
                while (idrLang.Read())
                {
                    lstLang.Add(Convert.ToInt32(idrLang["iLanguageId"]));
                }
                idrLang.Close();
                sSql = string.Empty;
                // This builds one batch with an INSERT per supported language, each with the
                // caption mnuNewDocType<order>. For example, languages 0 and 1 with order 12 give
                // two statements captioned N'mnuNewDocType12'.
                for (int i = 0; i < lstLang.Count; i++)
                {
                    sSql += string.Format(@"INSERT INTO cCore_MenuLanguages(iMenuId, iLanguageId, sCaption) VALUES( {0}, {1}, N'mnuNewDocType{2}');",
                        iMenuId, lstLang[i], vTree.VoucherOrder);
                }
                dbCommand = db.GetSqlStringCommand(sSql);
                db.ExecuteNonQuery(dbCommand);

                // With a base type, every field definition of the base type is copied under the
                // new type with bDefault forced to 0. Null iUnique and bClearDate become 0.
                if (iBaseTypeId > 0)
                {
                    sSql = string.Format(@"INSERT INTO cCore_VoucherFields{0} 
                        SELECT iUniqueId, {1}[iVoucherType], bHeader, sFieldName, iMaxSize, sDefaultValue, iDisplayControlType, iCalenderType, iNoDecimal, 0[bDefault], dMinimumValue, dMaximumValue, iMasterLink, sGroupName, sEntryValidation, sValidationMessage, iDebitAccount, iCreditAccount, sToolTip, sBannerText, sRegularExpression, sErrorMessage, sExternalTableName, sExternalValueMember, sExternalDisplayMember, sFilterCondition, sMandatoryFields,  sVariableName, iFieldOrder, bHidden, bReadOnly, bMandatory, bInformationField, bSpellCheck, bAuditTrial, bNotAvailableForReports, bMergeField, bMassUpdate, bCannotBeExported, bCannotBeImported, iBehaviour,  bWordWrap, iScrollBar, iColSpan, iRowSpan, iCharacterCasing, iTextAlign, biFont, iBackColor, bExternalModuleAttached, bRuleAttached, iIntervalValue, Isnull(iUnique, 0) iUnique, Isnull(bClearDate,0) bClearDate
                        FROM cCore_VoucherFields{0} WHERE iVoucherType = {2}", GetSuffix(iComp), vTree.VoucherType, iBaseTypeId);
                    dbCommand = db.GetSqlStringCommand(sSql);
                    db.ExecuteNonQuery(dbCommand);
                }
                // CreateExtraTable is called for every new voucher, with or without a base type,
                // between the two field copies.
                CreateExtraTable(vTree.VoucherType, iComp);
                if (iBaseTypeId > 0)
                {
                    // Screen (body) field definitions of the base type are copied the same way,
                    // with bDefault 0 and null debit or credit account variables replaced by the
                    // empty string.
                    sSql = string.Format(@"INSERT INTO cCore_VoucherScreenFields{0} 
                        SELECT iUniqueId, {1}[iVoucherType], bFooter, iColMap, fDefaultValue, iNoDecimal, 0[bDefault], dMinimumValue, dMaximumValue, sFormula, sPreload, sRestrictFormula, iRoundOff, sRestrictMessage, iAddToNet, iAddToStock, iApportion, iPosition, bPostToAccount, bAllowDebitAccount, bAllowCreditAccount, iDebitAccount, iCreditAccount, sToolTip, sBannerText, sRegularExpression, sErrorMessage,  sVariableName, iFieldOrder, bHidden, bReadOnly, bMandatory, bInformationField, bAuditTrial, bNotAvailableForReports, bMergeField, bMassUpdate, bCannotBeExported, bCannotBeImported, biFont,  iBackColor, bExternalModuleAttached, bRuleAttached, iFormulaBehaviour, bValueInBaseCurrency, bDisplayInBaseCurrency, fRoundOffTo,iColumnWidth,bHideNet, isnull(sDrAccVariable,'')[sDrAccVariable], isnull(sCrAccVariable,'')[sCrAccVariable]
                        FROM cCore_VoucherScreenFields{0} WHERE iVoucherType = {2}", GetSuffix(iComp), vTree.VoucherType, iBaseTypeId);
                    dbCommand = db.GetSqlStringCommand(sSql);
                    db.ExecuteNonQuery(dbCommand);
                }
            }
            catch (Exception ex)
            {
                // The failure is appended to VoucherWizard.txt with the current time before the
                // message is returned to the caller.
                FConvert.LogFile("VoucherWizard.txt", string.Format("Create new voucher:\t{0}\t{1}", DateTime.Now, ex.Message));
                return ex.Message;
            }
            return String.Empty;
        }

        /// <summary>
        /// Delete Voucher Settings
        /// </summary>
        /// <param name="m_Voucher"></param>
        /// <param name="iComp"></param>
        /// <returns></returns>
        public string DeleteVoucherSettings(VWVoucherSettings m_Voucher, Int32 iComp)
        {
            // Returns the empty string when everything was deleted and committed. Otherwise it
            // returns a message: when transactions exist, when the voucher is used in a link, or
            // the exception text.
            Database db = null;
            DbTransaction dbTran = null;
            DbCommand dbCommand = null;
            DbConnection dbCon = null;
            IDataReader idr = null;
            string sSql = null;
            string sSqlMain = null;
            string sRslt = String.Empty;
            StringBuilder sb = null;

            int i;

            try
            {
                db = DatabaseWrapper.GetDatabase(iComp);
                GetTableName(String.Format("tCore_Data{0}", m_Voucher.VoucherType), FConvert.GetYearId(iComp));
                GetTableName(String.Format("tCore_HeaderData{0}", m_Voucher.VoucherType), FConvert.GetYearId(iComp));
                // All statements below run on this one connection and transaction, so a failure in
                // any of them rolls back the earlier deletes in the catch block.
                dbCon = db.CreateConnection();
                dbCon.Open();
                dbTran = dbCon.BeginTransaction();

                sb = new StringBuilder();

                sSql = string.Format("SELECT COUNT(1) FROM tCore_Header{0} WHERE iVoucherType={1}",
                    GetSuffix(iComp), m_Voucher.VoucherType);
                dbCommand = db.GetSqlStringCommand(sSql);
                // Any tCore_Header row of this type blocks the deletion. The method returns before
                // any delete has run, and the finally block closes the connection.
                i = Convert.ToInt32(db.ExecuteScalar(dbCommand, dbTran));

                if (i > 0)
                {
                    sRslt = "Transaction data exists for the voucher.\r\nDelete the transaction first then try to delete the voucher.";
                    return sRslt;
                }
                //External Module
                if (m_Voucher.ArrExternalModules != null && m_Voucher.ArrExternalModules.Length > 0)
                {
                    // The same DELETE, keyed only by the voucher type with link type 5, is issued
                    // once for each non-null entry. Only the first run can remove rows.
                    for (i = 0; i < m_Voucher.ArrExternalModules.Length; i++)
                    {
                        if (m_Voucher.ArrExternalModules[i] != null)
                        {
                            sSql = string.Format("DELETE FROM cCore_ExternalModule WHERE (iLinkType=5 AND iLinkTypeId={0})",
                                m_Voucher.VoucherType);
                            dbCommand = db.GetSqlStringCommand(sSql);
                            db.ExecuteNonQuery(dbCommand, dbTran);
                        }
                    }
                }
                // Each child group below is deleted only when the passed-in settings object lists
                // entries for it, so its arrays decide which tables are touched.
                if (m_Voucher.IntraCompExportFlds.ArrVoucherExportFields != null && m_Voucher.IntraCompExportFlds.ArrVoucherExportFields.Length > 0)
                {
                    sSql = string.Format("DELETE FROM cCore_VoucherExportFields{0} WHERE iVoucherType={1}",
                       GetSuffix(iComp), m_Voucher.VoucherType);
                    dbCommand = db.GetSqlStringCommand(sSql);
                    db.ExecuteNonQuery(dbCommand, dbTran);
                }
                if (m_Voucher.Documents.VoucherMasters != null && m_Voucher.Documents.VoucherMasters.Length > 0)
                {
                    sSql = string.Format("DELETE FROM cCore_VoucherMasters{0} WHERE iVoucherType={1}",
                    GetSuffix(iComp), m_Voucher.VoucherType);
                    dbCommand = db.GetSqlStringCommand(sSql);
                    db.ExecuteNonQuery(dbCommand, dbTran);
                }
                if (m_Voucher.VoucherSeries != null && m_Voucher.VoucherSeries.Length > 0)
                {
                    sSql = string.Format("DELETE FROM cCore_VoucherSeries{0} WHERE iVoucherType={1}",
                            GetSuffix(iComp), m_Voucher.VoucherType);
                    dbCommand = db.GetSqlStringCommand(sSql);
                    db.ExecuteNonQuery(dbCommand, dbTran);
                }


                if (m_Voucher.ScreenFields != null && m_Voucher.ScreenFields.Length > 0)
                {
                    sb.Length = 0;
                    // This builds a comma list of screen field ids, such as "3,7" for ids 3 and 7,
                    // used in the IN clause for link type 6 external modules.
                    for (i = 0; i < m_Voucher.ScreenFields.Length; i++)
                    {
                        sb.Append((i == 0) ? "" : ",");
                        sb.Append(m_Voucher.ScreenFields[i].iFieldId);
                    }
                    sSqlMain = sb.ToString();

                    sSql = string.Format("DELETE FROM cCore_ExternalModule WHERE (iLinkType=6 AND iLinkTypeId IN ({0}))", sSqlMain);
                    dbCommand = db.GetSqlStringCommand(sSql);
                    db.ExecuteNonQuery(dbCommand, dbTran);

                    // The screen field rows themselves are deleted by voucher type, not by the id
                    // list.
                    sSql = string.Format("DELETE FROM cCore_VoucherScreenFields{0} WHERE iVoucherType={1}",
                        GetSuffix(iComp), m_Voucher.VoucherType);
                    dbCommand = db.GetSqlStringCommand(sSql);
                    db.ExecuteNonQuery(dbCommand, dbTran);
                }
                if (m_Voucher.VoucherFields != null && m_Voucher.VoucherFields.Length > 0)
                {
                    sb.Length = 0;
                    // The three per-type tables created by CreateNewVoucher are dropped here,
                    // inside the transaction, before the id list is built.
                    sSql = string.Format("DROP TABLE tCore_Data{1}{0}; DROP TABLE tCore_HeaderData{1}{0}; DROP TABLE tCore_Docs{1}{0}", GetSuffix(iComp), m_Voucher.VoucherType);
                    dbCommand = db.GetSqlStringCommand(sSql);
                    db.ExecuteNonQuery(dbCommand, dbTran);


                    // Null entries are skipped when building the id list used for the increment
                    // and external module rows with link type 7.
                    for (i = 0; i < m_Voucher.VoucherFields.Length; i++)
                    {
                        if (m_Voucher.VoucherFields[i] != null)
                        {
                            if (m_Voucher.VoucherFields[i].bBody)
                                GetTableName(String.Format("tCore_Data{0}", m_Voucher.VoucherType), FConvert.GetYearId(iComp));
                            else
                                GetTableName(String.Format("tCore_HeaderData{0}", m_Voucher.VoucherType), FConvert.GetYearId(iComp));

                            sb.Append((i == 0) ? "" : ",");
                            sb.Append(m_Voucher.VoucherFields[i].iFieldId);
                        }
                    }
                    sSqlMain = sb.ToString();

                    sSql = string.Format("DELETE FROM cCore_VoucherFieldIncrement{0} WHERE (iLinkType=7 AND iFieldId IN ({1}))", GetSuffix(iComp), sSqlMain);
                    dbCommand = db.GetSqlStringCommand(sSql);
                    db.ExecuteNonQuery(dbCommand, dbTran);

                    sSql = string.Format("DELETE FROM cCore_ExternalModule WHERE (iLinkType=7 AND iLinkTypeId IN ({0}))", sSqlMain);
                    dbCommand = db.GetSqlStringCommand(sSql);
                    db.ExecuteNonQuery(dbCommand, dbTran);
                }
                if (m_Voucher.VoucherTriggers != null && m_Voucher.VoucherTriggers.Length > 0)
                {
                    sb.Length = 0;
                    // The trigger id list feeds the three child-table deletes. The trigger rows
                    // themselves are then removed by voucher type, after their children.
                    for (i = 0; i < m_Voucher.VoucherTriggers.Length; i++)
                    {
                        if (m_Voucher.VoucherTriggers[i] != null)
                        {
                            sb.Append((i == 0) ? "" : ",");
                            sb.Append(m_Voucher.VoucherTriggers[i].iTriggerId);
                        }
                    }
                    sSqlMain = sb.ToString();

                    sSql = string.Format("DELETE FROM cCore_VoucherTriggersSendTo{0} WHERE iTriggerId IN ({1})", GetSuffix(iComp), sSqlMain);
                    dbCommand = db.GetSqlStringCommand(sSql);
                    db.ExecuteNonQuery(dbCommand, dbTran);

                    sSql = string.Format("DELETE FROM cCore_VoucherTriggersFldMap{0} WHERE iTriggerId IN ({1})", GetSuffix(iComp), sSqlMain);
                    dbCommand = db.GetSqlStringCommand(sSql);
                    db.ExecuteNonQuery(dbCommand, dbTran);

                    sSql = string.Format("DELETE FROM cCore_VoucherTriggersFilter{0} WHERE iTriggerId IN ({1})", GetSuffix(iComp), sSqlMain);
                    dbCommand = db.GetSqlStringCommand(sSql);
                    db.ExecuteNonQuery(dbCommand, dbTran);

                    sSql = string.Format("DELETE FROM cCore_VoucherTriggers{0} WHERE iVoucherType={1}",
                        GetSuffix(iComp), m_Voucher.VoucherType);
                    dbCommand = db.GetSqlStringCommand(sSql);
                    db.ExecuteNonQuery(dbCommand, dbTran);
                }

                if (m_Voucher.VoucherPanels != null && m_Voucher.VoucherPanels.Length > 0)
                {
                    sb.Length = 0;
                    // A panel id list such as "4,9" selects the child rows of those panels.
                    for (i = 0; i < m_Voucher.VoucherPanels.Length; i++)
                    {
                        if (m_Voucher.VoucherPanels[i] != null)
                        {
                            sb.Append((i == 0) ? "" : ",");
                            sb.Append(m_Voucher.VoucherPanels[i].iPanelId);
                        }
                    }
                    sSqlMain = sb.ToString();

                    // When no non-null panel id was collected, the child deletes are skipped, but
                    // the panel rows are still deleted by voucher type.
                    if (!string.IsNullOrEmpty(sSqlMain))
                    {
                        // This must run before cCore_VoucherPanelReports is cleared, because its
                        // subquery finds the report ids through that table.
                        sSql = string.Format(@"DELETE FROM cCore_VoucherPanelRepVTypes{0} WHERE iPanelReportId IN 
                                    (SELECT iPanelReportId FROM cCore_VoucherPanelReports{0} WHERE iPanelId IN ({1}))", GetSuffix(iComp), sSqlMain);
                        dbCommand = db.GetSqlStringCommand(sSql);
                        db.ExecuteNonQuery(dbCommand, dbTran);

                        sSql = string.Format("DELETE FROM cCore_VoucherPanelRoles{0} WHERE iPanelId IN ({1})", GetSuffix(iComp), sSqlMain);
                        dbCommand = db.GetSqlStringCommand(sSql);
                        db.ExecuteNonQuery(dbCommand, dbTran);

                        sSql = string.Format("DELETE FROM cCore_VoucherPanelUser{0} WHERE iPanelId IN ({1})", GetSuffix(iComp), sSqlMain);
                        dbCommand = db.GetSqlStringCommand(sSql);
                        db.ExecuteNonQuery(dbCommand, dbTran);

                        sSql = string.Format("DELETE FROM cCore_VoucherPanelReports{0} WHERE iPanelId IN ({1})", GetSuffix(iComp), sSqlMain);
                        dbCommand = db.GetSqlStringCommand(sSql);
                        db.ExecuteNonQuery(dbCommand, dbTran);

                        sSql = string.Format("DELETE FROM cCore_VoucherInfoPanel{0} WHERE iPanelId IN ({1})", GetSuffix(iComp), sSqlMain);
                        dbCommand = db.GetSqlStringCommand(sSql);
                        db.ExecuteNonQuery(dbCommand, dbTran);

                        sSql = string.Format("DELETE FROM cCore_VoucherPanelFilterTransOn{0} WHERE iPanelId IN ({1})", GetSuffix(iComp), sSqlMain);
                        dbCommand = db.GetSqlStringCommand(sSql);
                        db.ExecuteNonQuery(dbCommand, dbTran);

                        sSql = string.Format("DELETE FROM cCore_VoucherPanelVoucherTypes{0} WHERE iPanelId IN ({1})", GetSuffix(iComp), sSqlMain);
                        dbCommand = db.GetSqlStringCommand(sSql);
                        db.ExecuteNonQuery(dbCommand, dbTran);

                        sSql = string.Format("DELETE FROM cCore_VoucherPanelRefreshOn{0} WHERE iPanelId IN ({1})", GetSuffix(iComp), sSqlMain);
                        dbCommand = db.GetSqlStringCommand(sSql);
                        db.ExecuteNonQuery(dbCommand, dbTran);
                    }

                    sSql = string.Format("DELETE FROM cCore_VoucherPanels{0} WHERE iVoucherType = {1}", GetSuffix(iComp), m_Voucher.VoucherType);
                    dbCommand = db.GetSqlStringCommand(sSql);
                    db.ExecuteNonQuery(dbCommand, dbTran);
                }

                if (m_Voucher.VoucherViews != null && m_Voucher.VoucherViews.Length > 0)
                {
                    sb.Length = 0;

                    // A list of the passed-in view ids drives the role, user and field deletes for
                    // those views.
                    for (i = 0; i < m_Voucher.VoucherViews.Length; i++)
                    {
                        if (m_Voucher.VoucherViews[i] != null)
                        {
                            sb.Append((i == 0) ? "" : ",");
                            sb.Append(m_Voucher.VoucherViews[i].iViewId);
                        }
                    }
                    sSqlMain = sb.ToString();

                    sSql = string.Format("DELETE FROM cCore_VoucherViewRoles{0} WHERE iViewId IN ({1})", GetSuffix(iComp), sSqlMain);
                    dbCommand = db.GetSqlStringCommand(sSql);
                    db.ExecuteNonQuery(dbCommand, dbTran);

                    sSql = string.Format("DELETE FROM cCore_VoucherViewUsers{0} WHERE iViewId IN ({1})", GetSuffix(iComp), sSqlMain);
                    dbCommand = db.GetSqlStringCommand(sSql);
                    db.ExecuteNonQuery(dbCommand, dbTran);

                    // The view field ids are read before the view fields are deleted, because they
                    // select which link type 8 external modules to remove. The reader is closed
                    // before the next command runs on the same connection.
                    sSql = string.Format("SELECT iViewFieldId FROM cCore_VoucherViewFields{0}  WHERE iViewId IN ({1})", GetSuffix(iComp), sSqlMain);
                    dbCommand = db.GetSqlStringCommand(sSql);
                    idr = db.ExecuteReader(dbCommand, dbTran);
                    sb.Length = 0;
                    while (idr.Read())
                    {
                        if (sb.Length > 0)
                        {
                            sb.Append(',');
                        }
                        sb.Append(idr["iViewFieldId"].ToString());
                    }
                    idr.Close();

                    // The external module delete runs only when at least one view field id was
                    // found; an empty list would make the IN clause invalid.
                    if (sb.Length > 0)
                    {
                        sSql = string.Format(@"DELETE FROM cCore_ExternalModule WHERE (iLinkType=8 AND iLinkTypeId IN ({0}))", sb.ToString());
                        dbCommand = db.GetSqlStringCommand(sSql);
                        db.ExecuteNonQuery(dbCommand, dbTran);
                    }

                    sSql = string.Format("DELETE FROM cCore_VoucherViewFields{0} WHERE iViewId IN ({1})", GetSuffix(iComp), sSqlMain);
                    dbCommand = db.GetSqlStringCommand(sSql);
                    db.ExecuteNonQuery(dbCommand, dbTran);

                    sSql = string.Format("DELETE FROM cCore_VoucherViews{0} WHERE iVoucherType={1}",
                        GetSuffix(iComp), m_Voucher.VoucherType);
                    dbCommand = db.GetSqlStringCommand(sSql);
                    db.ExecuteNonQuery(dbCommand, dbTran);
                }

                // This check runs after all the deletes above. When it is true, the method returns
                // the message without reaching Commit.
                if (ifVoucherhaslink(iComp, m_Voucher.VoucherType))
                {
                    return "Voucher used in Link.";
                }


                // The closing batch runs only when the per-type audit log table exists in
                // sys.objects. It drops that table and deletes the voucher row, its field
                // definitions and its menu entries. Menu rows are matched on iTypeId equal to the
                // voucher type, which is the value CreateNewVoucher stores. mCore_Menu is deleted
                // last because the rights, profile, log and caption deletes find their menu ids
                // through it.
                sSql = string.Format(@"IF EXISTS(SELECT * FROM sys.objects WHERE NAME LIKE 'tCore_TransAuditLog{1}{0}') 
                                        BEGIN
                                        DROP TABLE tCore_TransAuditLog{1}{0}
                                        DELETE FROM cCore_VouchersLanguage{0} WHERE iVoucherId = {1};
                                        DELETE FROM tCore_TransAuditLog{0} WHERE iVoucherType = {1};
                                        DELETE FROM cCore_VoucherDependentMaster{0} WHERE iVoucherType = {1};
                                        DELETE FROM cCore_VoucherFields{0} where iVoucherType = {1};
                                        DELETE FROM cCore_VoucherScreenFields{0} where iVoucherType = {1};
                                        DELETE FROM cCore_VoucherExportSettings{0} WHERE iVoucherType = {1};
                                        DELETE FROM cCore_VoucherHP{0} WHERE iVoucherType = {1};
                                        DELETE FROM cCore_Vouchers{0} WHERE iVoucherType = {1};
                                        DELETE FROM tSec_UserLogDetails WHERE iMenuId IN (SELECT iMenuId FROM mCore_Menu WHERE iTypeId = {1});
                                        DELETE FROM mSec_MenuSpecificRights WHERE iMenuId IN (SELECT iMenuId FROM mCore_Menu WHERE iTypeId = {1});
                                        DELETE FROM mSec_ProfileDetails WHERE iMenuId IN (SELECT iMenuId FROM mCore_Menu WHERE iTypeId = {1});
                                        DELETE FROM cCore_MenuLanguages WHERE iMenuId IN(SELECT iMenuId FROM mCore_Menu WHERE iTypeId = {1}) AND iLanguageId >= 0;
                                        DELETE FROM mCore_Menu WHERE iTypeId = {1};
                                        END", GetSuffix(iComp), m_Voucher.VoucherType);
                dbCommand = db.GetSqlStringCommand(sSql);
                // A CommandTimeout of 0 lets the batch run with no time limit.
                dbCommand.CommandTimeout = 0;
                db.ExecuteNonQuery(dbCommand, dbTran);

                dbTran.Commit();
            }
            catch (Exception ex)
            {
                // The exception message is returned after the transaction is rolled back. The
                // finally block then closes the connection on every exit path, including the early
                // returns above.
                sRslt = ex.Message;
                if (dbTran != null)
                    dbTran.Rollback();
                return sRslt;
            }
            finally
            {
                if (dbCon != null && (dbCon.State == ConnectionState.Open))
                {
                    dbCon.Close();
                }
            }
            return sRslt;
        }
    }
}

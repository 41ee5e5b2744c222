/*
 * Saves a voucher type's settings from a VWVoucherSettings object into the company database, then
 * refreshes the in-memory copies kept for that company. SaveVoucherSettings opens one connection
 * and one transaction and updates the voucher's cCore_Vouchers row. Only if that update touches a
 * row does it go on to rewrite the menu entry. It then replaces each child table's rows for the
 * voucher type: it deletes the old rows and inserts new ones built from the object, then commits.
 * Rules, the barcode field, the socket reload and the per-company field and settings caches are
 * handled after the connection closes. EscapeSqlText doubles single quotes in text values before
 * they are spliced into the SQL strings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Windows;
using System.Resources;
using System.Linq;
using System.ServiceModel;

using Focus.Common.DataStructs;
using Focus.Common;
using Focus.DatabaseFactory;
using Focus.DataLayer;

using Focus.Masters.BL;
using Focus.Masters.DataStructs;

using Focus.Transactions.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.TranSettings.DataStructs;
using Focus.RD.DataStructs;

using Focus.Pronghorn.BL;

namespace Focus.TranSettings.BL
{
    public partial class VoucherWiz : FBase, IVoucherWiz
    {
        /// <summary>
        /// Writes the settings for iVoucherType in company iComp. Returns ReturnStatus.Success once
        /// the transaction commits. Returns ReturnStatus.NotComplete when the main UPDATE matches
        /// no row or any step throws. iLangId is used only when the cached document fields are
        /// rebuilt at the end. The method writes back into the voucher object: MenuGroupId may be
        /// replaced, and new panel and panel-report identity values are stored in VoucherPanels.
        /// </summary>
        public ReturnStatus SaveVoucherSettings(VWVoucherSettings voucher, int iVoucherType, int iComp, int iLangId = 0)
        {
            // Passed by ref to LoadVoucherSettings when the settings cache is rebuilt; its value
            // is not read anywhere else in this method.
            string strDefValue = string.Empty;
            // Starts as Failure. The code sets it to Success only after Commit, and to NotComplete
            // on a rollback or an exception.
            ReturnStatus iRet = ReturnStatus.Failure;
            // Assigned before the try block's first real work. The cache reload after the finally
            // block passes it to LoadVoucherSettings, so it can still be null there if GetDatabase
            // itself threw.
            Database dbBase = null;
            DbTransaction transBase = null;
            DbCommand cmdBase = null;
            DbConnection conn = null;
            IDataReader reader = null;

            string sSql = null;
            // Company-specific suffix appended to every per-company table name below, for example
            // cCore_Vouchers plus the suffix. Tables written without it, such as mCore_Menu and
            // cCore_ExternalModule, are shared ones keyed only by voucher type.
            string sSuffix = FConvert.GetSuffix(iComp);

            // i first holds the row count of the main UPDATE and then serves as the outer loop
            // index of each later section. j and k index the nested arrays. j is also read after
            // the cache loops to detect that no entry was found.
            int i = 0, j = 0, k = 0;

            // One builder reused for several comma lists: the view ids, the master types with a
            // low position, and the existing panel ids. Its Length is reset to zero before each
            // reuse.
            StringBuilder sbViews = null;
            string sViews = null;
            // When true, the ALTER TABLE column additions for tag columns are skipped inside the
            // transaction and run instead after the commit, without a transaction.
            bool isMemoryDB = false;

            try
            {
                dbBase = DatabaseWrapper.GetDatabase(iComp);
                // lstMemoryDB caches, per company id, whether the company uses a memory database.
                // Only the first matching entry's Tag is converted to bool. Without a cache hit,
                // the flag is read from tCore_Company_Details for the company's current year, and
                // ISNULL turns a null into false.
                var match1 = lstMemoryDB.Where(p => p.ID == iComp).ToArray();
                if (match1.Length > 0)
                {
                    isMemoryDB = Convert.ToBoolean(match1[0].Tag);
                }
                else
                {
                    isMemoryDB = Convert.ToBoolean(dbBase.ExecuteScalar(CommandType.Text, $"SELECT ISNULL(bMemoryDB, 0) from tCore_Company_Details where iYearId = {FConvert.GetYearId(iComp)}"));
                }
                // These two preference values give the master types used for project companies.
                // Masters of either type are inserted into cCore_VoucherMasters like any other,
                // but they never get an iTag column added to the tag tables.
                int iProjectType = GetPreferenceValue((int)TranSettings.DataStructs.AddProperties.Types.PROJECTCOMPANIES, (int)TranSettings.DataStructs.AddProperties.Natures.PROJECTCOMPANY, dbBase, iComp);
                int iProjectLevelMasType = GetPreferenceValue((int)TranSettings.DataStructs.AddProperties.Types.PROJECTCOMPANIES, (int)TranSettings.DataStructs.AddProperties.Natures.PROJECTLEVELMASTERTYPES, dbBase, iComp);

                // The connection and transaction are both disposed by using blocks. The finally
                // block still closes the connection if it was left open. Rules and the barcode
                // field are saved after conn.Close, outside this transaction.
                using (conn = dbBase.CreateConnection())
                {
                    conn.Open();
                    using (transBase = conn.BeginTransaction())
                    {
                        #region Voucher Table

                        sbViews = new StringBuilder();
                        // Builds the UPDATE for every scalar setting of the voucher. Booleans are
                        // written as 1 or 0, and text values go through EscapeSqlText inside
                        // N'...' or '...' literals. Placeholders 0, 1 and 4 receive null, which
                        // String.Format renders as empty text, so they add nothing. Placeholder 34
                        // is iVoucherType in the WHERE clause, and 67, the last argument, is the
                        // table suffix. When adding a column, append a new index and keep the
                        // argument order in step with the numbers.
                        sSql = string.Format(
                            @"UPDATE cCore_Vouchers{67} SET 
                                        {0}{1}sName=N'{2}',
                                        sAbbr=N'{3}',{4}
                                        iMenuGroupId={5},                                        
                                        iDefAcc={6},
                                        iDefACc2={7},
                                        iDueDate={8},
                                        iARAPBillAdj={9},
                                        bUpdateFA={10},
                                        bUpdateInv={11},
                                        bAccInLine={12},
                                        bDetailedPosting={13},
                                        bPostVAT={14},
                                        bPostSalesTax={15},
                                        bPostTDS={16},
                                        bNoEditing={17},
                                        iCurrencyPos={18},
                                        bInputExchangeRate={19},
                                        bMaintainChequeSeries={20},
                                        bPostExchangeRateDiff={21},
                                        iMiscFlag={22},
                                        iCostOfIssueAcc={23},
                                        iSalesPurAcc={24},
                                        iProdRateOpt={25},
                                        iReserveStock={26},
                                        iBatchPick={27},
                                        bUpdateInvCanBeChanged={28},
                                        iInvFlag={29},
                                        bIntraCompTrans={30},
                                        bIntraCompEmail={31},
                                        bIntraCompAutoUpdate={32},
                                        bIntraCompSave={33},
                                        iRateFormulaBehaviour = {35},
                                        sRateFormula = '{36}',
                                        sQtyFormula = '{37}',
                                        iARAPOptions = {38},
                                        iBarcodeOptions = {39},
                                        iBarcodeField = {40},
                                        sEntryRestriction = '{41}',
                                        sEntryRestrictMessage = N'{42}',
                                        iWarnAndStop = {43},
                                        iRFID = {44}, 
                                        iLinkSeq = {45},
                                        iNarrationFieldId = {46},
                                        bEnableQC = {47},
                                        bLocalExch = {48},
                                        bDontCheckCreditLimit = {49},
                                        iPickEmailFrom = {50},
                                        bRaiseProductionOrder = {51},
                                        bDontRefreshRate = {52},
                                        iRuleOption = {53},
                                        bPostCogs = {54},
                                        iACFilterID={55},
                                        sACFilterName='{56}',
                                        iItemFilterID={57},
                                        sItemFilterName='{58}',
                                        iBinsPick={59},
                                        iCashAc={60},
                                        sPmtTermsFormula=N'{61}',
                                        bAdjustBillInLine={62} ,
                                        bDontRoundoffRate={63} ,
                                        iRoundOffRate={64},
                                        bDontAcceptNegQty = {65},
                                        iOnlinePayment = {66}
                                        WHERE
                                        iVoucherType={34}",
                            null,
                            null,
                            EscapeSqlText(voucher.Documents.Name),
                            EscapeSqlText(voucher.Misc.Abbr),
                            null,
                            voucher.Documents.MenuGroupId,
                            voucher.Misc.DefaultAccount1,
                            voucher.Misc.DefaultAccount2,
                            voucher.Misc.DueDate,
                            voucher.Misc.ARAPBillAdj,
                            voucher.Misc.UpdateFA ? 1 : 0,
                            voucher.Misc.UpdateInventory ? 1 : 0,
                            voucher.Misc.AccountInLine ? 1 : 0,
                            voucher.Misc.DetailedPosting ? 1 : 0,
                            voucher.Misc.PostVAT ? 1 : 0,
                            voucher.Misc.PostSalesTax ? 1 : 0,
                            voucher.Misc.PostTDS ? 1 : 0,
                            voucher.Misc.NoEditing ? 1 : 0,
                            voucher.Misc.CurrencyPos,
                            voucher.Misc.InputExchangeRate ? 1 : 0,
                            voucher.Misc.MaintainChequeSeries ? 1 : 0,
                            voucher.Misc.PostExchangeRate ? 1 : 0,
                            voucher.Misc.MiscFlag,
                            voucher.Inventory.CostOfIssueAccount,
                            voucher.Inventory.SalesPurchaseAccount,
                            voucher.Inventory.ProductRate,
                            voucher.Inventory.ReserveFlags,
                            voucher.Inventory.BatchPick,
                            voucher.Misc.UpdateInvCanBeChanged ? 1 : 0,
                            voucher.Inventory.InventoryFlag,
                            voucher.IntraCompExportFlds.IntraCompanyTransaction ? 1 : 0,
                            voucher.IntraCompExportFlds.IntraCompanyEmail ? 1 : 0,
                            voucher.IntraCompExportFlds.IntraCompanyAutoUpdate ? 1 : 0,
                            voucher.IntraCompExportFlds.IntraCompanySave ? 1 : 0,
                            iVoucherType,
                            voucher.RateFormulaBehaviour,
                            EscapeSqlText(voucher.RateFormula),
                            EscapeSqlText(voucher.QtyFormula),
                            voucher.Misc.ARAPOptions,
                            voucher.Inventory.BarcodeFlags,
                            voucher.Inventory.BarcodeField,
                            EscapeSqlText(voucher.RestrictFormula),
                            EscapeSqlText(voucher.RestrictFormulaMessage),
                            voucher.WarnAndStop,
                            voucher.Inventory.RFID,
                            voucher.Inventory.LinkSeq,
                            voucher.Misc.NarrationFieldId,
                            voucher.Inventory.EnableQC ? 1 : 0,
                            voucher.Misc.LocalExchangeRate ? 1 : 0,
                            voucher.Misc.DontCheckCreditLimit ? 1 : 0,
                            voucher.Misc.PickEmailFrom,
                            voucher.Inventory.RaiseProductionOrder ? 1 : 0,
                            voucher.Inventory.DontRefreshRate ? 1 : 0,
                            voucher.Misc.RuleOption,
                            voucher.Misc.DontPostCogs ? 1 : 0,
                            voucher.Documents.AccountFilterMaster,
                            EscapeSqlText(voucher.Documents.AccountFilterField),
                            voucher.Documents.ProductFilterMaster,
                            EscapeSqlText(voucher.Documents.ProductFilterField),
                            voucher.Inventory.BinsPick,
                            voucher.Inventory.CashAccount,
                            EscapeSqlText(voucher.Misc.PmtTermsFormula),
                            voucher.Misc.AdjustBillInLine ? 1 : 0,
                            voucher.Inventory.DoNotRoundOffRate ? 1 : 0,
                            voucher.Misc.RoundOffBehaviour,
                            voucher.Inventory.DoNotAcceptNegQty ? 1 : 0,
                            voucher.Misc.OnlinePayment,
                            sSuffix);

                        cmdBase = dbBase.GetSqlStringCommand(sSql);
                        // The affected-row count decides everything that follows. Zero means no
                        // cCore_Vouchers row exists for this voucher type, so the transaction is
                        // rolled back and nothing else is written.
                        i = dbBase.ExecuteNonQuery(cmdBase, transBase);

                        #endregion

                        if (i != 0)
                        {
                            // The menu entry is touched only for vouchers that have a tree node
                            // with a positive VoucherOrder. Otherwise mCore_Menu and
                            // cCore_MenuLanguages are left as they are.
                            if (voucher.VTree != null && voucher.VTree.VoucherOrder > 0)
                            {
                                // A MenuGroupId of -1 means "keep the current group". The current
                                // iMenuGroupId is read from mCore_Menu for this type. If no menu
                                // row exists, the value 61 is used instead.
                                if (voucher.Documents.MenuGroupId == -1)
                                {
                                    sSql = string.Format("select iMenuGroupId from mCore_Menu  with (ReadUncommitted) where iTypeId = {0}", iVoucherType);
                                    cmdBase = dbBase.GetSqlStringCommand(sSql);
                                    // The reader only tests whether a row exists. The value itself
                                    // is fetched by running the same command again through
                                    // ExecuteScalar. Both calls run without the transaction.
                                    reader = dbBase.ExecuteReader(cmdBase);
                                    if (reader.Read())
                                        voucher.Documents.MenuGroupId = (int)dbBase.ExecuteScalar(cmdBase);
                                    else
                                        voucher.Documents.MenuGroupId = 61;
                                    reader.Close();
                                }

                                // Zero or negative group ids skip the menu update and the caption
                                // save below.
                                if (voucher.Documents.MenuGroupId > 0)
                                {
                                    // During an import the group id comes from outside data. If no
                                    // mCore_Menu row has that id as its iMenuId, the group falls
                                    // back to 61 before the menu row is updated.
                                    if (m_bCallingFromImporting)
                                    {
                                        sSql = string.Format("select count(1) from mCore_Menu with (ReadUncommitted)  where iMenuId = {0}", voucher.Documents.MenuGroupId);
                                        if (!Convert.ToBoolean(dbBase.ExecuteScalar(CommandType.Text, sSql)))
                                            voucher.Documents.MenuGroupId = 61;
                                    }

                                    // Rewrites the voucher's own menu row, the one with iType 1.
                                    // sMenuName is 'mnu' followed by FConvert.GetValidName of the
                                    // document name. sMenuText is the escaped name.
                                    sSql = string.Format("update mCore_Menu Set iMenuGroupId = {0}, sMenuName='mnu{1}', sMenuText='{2}' Where iTypeId={3} AND iType = 1", voucher.Documents.MenuGroupId, FConvert.GetValidName(voucher.Documents.Name),
                                        EscapeSqlText(voucher.Documents.Name), iVoucherType);
                                    cmdBase = dbBase.GetSqlStringCommand(sSql);
                                    dbBase.ExecuteNonQuery(cmdBase, transBase);

                                    //Save Alias name
                                    sSql = string.Format(@"SELECT Count(1) FROM cCore_MenuLanguages 
                                    JOIN mCore_Menu ON mCore_Menu.iMenuId = cCore_MenuLanguages.iMenuId
                                    WHERE mCore_Menu.iTypeId = {0} and iLanguageId = {1}", voucher.VoucherType, voucher.Documents.AltLanguageId);
                                    cmdBase = dbBase.GetSqlStringCommand(sSql);
                                    // Checks whether a caption row already exists for the
                                    // alternate language. This choice between INSERT and UPDATE
                                    // keeps one caption row per menu and language.
                                    bool bAltLanguageIdExists = Convert.ToInt32(dbBase.ExecuteScalar(cmdBase, transBase)) > 0;

                                    //get the menu id
                                    sSql = string.Format("SELECT iMenuId FROM mCore_Menu WITH (READUNCOMMITTED) WHERE iTypeId = {0} AND iType = 1", voucher.VoucherType);
                                    cmdBase = dbBase.GetSqlStringCommand(sSql);
                                    // The menu id of the voucher's iType 1 row is the key for the
                                    // caption row. If no such row exists, ExecuteScalar gives null
                                    // and Convert.ToInt32 turns it into 0.
                                    int iMenuId = Convert.ToInt32(dbBase.ExecuteScalar(cmdBase, transBase));

                                    sSql = string.Empty;


                                    // The caption is the Alias when one is given; otherwise it
                                    // falls back to the document Name. For example, an empty Alias
                                    // with Name "Sales Order" stores "Sales Order" for the
                                    // alternate language.
                                    if (string.IsNullOrEmpty(voucher.Documents.Alias))
                                    {
                                        if (!bAltLanguageIdExists)
                                        {
                                            sSql = string.Format("INSERT INTO cCore_MenuLanguages (sCaption, iMenuId, iLanguageId) VALUES (N'{0}',{1},{2})",
                                                                  EscapeSqlText(voucher.Documents.Name), iMenuId, voucher.Documents.AltLanguageId);
                                        }
                                        else
                                        {
                                            sSql = string.Format(@"UPDATE cCore_MenuLanguages SET sCaption = N'{0}' 
                                            WHERE iMenuId = {1} AND iLanguageId = {2};", EscapeSqlText(voucher.Documents.Name), iMenuId, voucher.Documents.AltLanguageId);
                                        }
                                    }
                                    else
                                    {
                                        if (!bAltLanguageIdExists)
                                        {
                                            sSql = string.Format("INSERT INTO cCore_MenuLanguages (sCaption, iMenuId, iLanguageId) VALUES (N'{0}',{1},{2})",
                                                                EscapeSqlText(voucher.Documents.Alias), iMenuId, voucher.Documents.AltLanguageId);
                                        }
                                        else
                                        {
                                            sSql = string.Format(@"UPDATE cCore_MenuLanguages SET sCaption = N'{0}' 
                                            WHERE iMenuId = {1} AND iLanguageId = {2};", EscapeSqlText(voucher.Documents.Alias), iMenuId, voucher.Documents.AltLanguageId);
                                        }
                                    }

                                    // sSql was cleared before the branches, so this guard runs the
                                    // statement only if one of the four branches set it. In the
                                    // current branches every path sets it.
                                    if (!string.IsNullOrEmpty(sSql))
                                    {
                                        cmdBase = dbBase.GetSqlStringCommand(sSql);
                                        dbBase.ExecuteNonQuery(cmdBase, transBase);
                                    }
                                }
                            }

                            #region Voucher Masters

                            // Master rows are fully replaced. All existing rows for the voucher
                            // type are deleted, then one row is inserted per element of
                            // VoucherMasters, so an empty or null array leaves the voucher with no
                            // masters.
                            sSql = string.Format("DELETE FROM cCore_VoucherMasters{0} WHERE iVoucherType = {1}", sSuffix, iVoucherType);
                            cmdBase = dbBase.GetSqlStringCommand(sSql);
                            dbBase.ExecuteNonQuery(cmdBase, transBase);

                            sbViews.Length = 0;
                            // Joins the view ids into a comma list, for example views 3 and 8 give
                            // "3,8". Only whether the list is empty matters below.
                            if (voucher.VoucherViews != null && voucher.VoucherViews.Length > 0)
                            {
                                for (i = 0; i < voucher.VoucherViews.Length; i++)
                                    sbViews.Append((sbViews.Length > 0 ? "," : "") + voucher.VoucherViews[i].iViewId.ToString());
                            }
                            sViews = sbViews.ToString();
                            sbViews.Length = 0;

                            if (voucher.Documents.VoucherMasters != null && voucher.Documents.VoucherMasters.Length > 0)    //! Masters
                            {
                                for (i = 0; i < voucher.Documents.VoucherMasters.Length; i++)
                                {
                                    // When the voucher has views, the types of masters at position
                                    // 0 or 1 are collected into the builder. The builder is
                                    // cleared again at the end of this section without being read.
                                    if (sViews.Length > 0 && voucher.Documents.VoucherMasters[i].Position <= 1)
                                    {
                                        if (sbViews.Length > 0)
                                            sbViews.Append(',');
                                        sbViews.Append(voucher.Documents.VoucherMasters[i].MasterType);
                                    }

                                    // iSeq, iPos and the dependent master come straight from each
                                    // element. The field name and group text are escaped, and
                                    // bMandatory is stored as 1 or 0.
                                    sSql = string.Format("INSERT INTO cCore_VoucherMasters{0}( iVoucherType, iSeq, iMasterType, iPos, iDependentMaster, sFieldName, sGroupName, bMandatory) VALUES ({1},{2},{3},{4},{5}, '{6}',N'{7}',{8})",
                                        sSuffix, iVoucherType, voucher.Documents.VoucherMasters[i].Sequence, voucher.Documents.VoucherMasters[i].MasterType, voucher.Documents.VoucherMasters[i].Position, voucher.Documents.VoucherMasters[i].DependentMaster, EscapeSqlText(voucher.Documents.VoucherMasters[i].FieldName), EscapeSqlText(voucher.Documents.VoucherMasters[i].Group), voucher.Documents.VoucherMasters[i].IsMandatorySelection ? 1 : 0);
                                    cmdBase = dbBase.GetSqlStringCommand(sSql);
                                    dbBase.ExecuteNonQuery(cmdBase, transBase);

                                    // For ordinary masters in a non-memory database, an int column
                                    // named iTag plus the master type (for example iTag2005 for
                                    // type 2005) is added to tCore_Data_Tags inside the same
                                    // transaction. FConvert.AlterTableToAddColumnQuery builds that
                                    // statement.
                                    if (voucher.Documents.VoucherMasters[i].MasterType != iProjectType && voucher.Documents.VoucherMasters[i].MasterType != iProjectLevelMasType && !isMemoryDB)
                                    {
                                        sSql = FConvert.AlterTableToAddColumnQuery($"tCore_Data_Tags{sSuffix}", string.Format("iTag{0}", voucher.Documents.VoucherMasters[i].MasterType), "int", false);
                                        cmdBase = dbBase.GetSqlStringCommand(sSql);
                                        dbBase.ExecuteNonQuery(cmdBase, transBase);

                                        // Re-read for every qualifying master. If either the
                                        // READYMADE or the MRP bit is set in iModulesImplemented,
                                        // the same iTag column is also added to tMrp_PIOTags.
                                        int iModulesImplemented = Convert.ToInt32(dbBase.ExecuteScalar(CommandType.Text, $"select iModulesImplemented from tCore_Company_Details with(ReadUnCommitted) where iYearId = {FConvert.GetYearId(iComp)}"));
                                        if ((iModulesImplemented & (int)Constants.Modules.READYMADE) > 0 || (iModulesImplemented & (int)Constants.Modules.MRP) > 0)
                                        {
                                            sSql = FConvert.AlterTableToAddColumnQuery($"tMrp_PIOTags{sSuffix}", string.Format("iTag{0}", voucher.Documents.VoucherMasters[i].MasterType), "int", false);
                                            cmdBase = dbBase.GetSqlStringCommand(sSql);
                                            dbBase.ExecuteNonQuery(cmdBase, transBase);
                                        }
                                    }
                                }
                                //! Delete dependendent masters which are no longer required
                                sSql = $"DELETE cCore_VoucherDependentMaster{sSuffix} WHERE iVoucherType = {iVoucherType} AND iMasterType > {(int)VoucherTypes.DOCUMENT_MASTERS}";
                                // Removes dependent-master rows whose master type is above
                                // DOCUMENT_MASTERS before they are re-added from
                                // ArrDependentMaster. Account and product dependencies are
                                // replaced separately in the Document Settings section. This
                                // statement and its count are run without passing the transaction.
                                cmdBase = dbBase.GetSqlStringCommand(sSql);
                                Convert.ToInt32(dbBase.ExecuteNonQuery(cmdBase));

                                //! Add dependent masters
                                for (i = 0; i < voucher.Documents.VoucherMasters.Length; i++)
                                {
                                    // Each dependent entry's Tag becomes iMasterType, its Name
                                    // becomes sDependentName and its ID becomes iDependentId. A
                                    // master with a null array adds nothing.
                                    if (voucher.Documents.VoucherMasters[i].ArrDependentMaster != null)
                                    {
                                        for (j = 0; j < voucher.Documents.VoucherMasters[i].ArrDependentMaster.Length; j++)
                                        {
                                            sSql = string.Format("INSERT INTO cCore_VoucherDependentMaster{0}(iVoucherType, iMasterType, sDependentName, iDependentId) VALUES({1}, {2},'{3}',{4})",
                                                                    sSuffix, iVoucherType, voucher.Documents.VoucherMasters[i].ArrDependentMaster[j].Tag,
                                                                    EscapeSqlText(voucher.Documents.VoucherMasters[i].ArrDependentMaster[j].Name),
                                                                    voucher.Documents.VoucherMasters[i].ArrDependentMaster[j].ID);
                                            cmdBase = dbBase.GetSqlStringCommand(sSql);
                                            dbBase.ExecuteNonQuery(cmdBase, transBase);
                                        }
                                    }
                                }

                                sbViews.Length = 0;

                            }
                            #endregion

                            #region Voucher Export Fields

                            // Export fields are replaced the same way: delete all rows for the
                            // type, then insert one row per field id in ArrVoucherExportFields.
                            // This reads IntraCompExportFlds directly, although a later section
                            // tests it for null.
                            sSql = string.Format("DELETE FROM cCore_VoucherExportFields{0} WHERE iVoucherType = {1}", sSuffix, iVoucherType);
                            cmdBase = dbBase.GetSqlStringCommand(sSql);
                            dbBase.ExecuteNonQuery(cmdBase, transBase);
                            if (voucher.IntraCompExportFlds.ArrVoucherExportFields != null && voucher.IntraCompExportFlds.ArrVoucherExportFields.Length > 0)
                            {
                                for (i = 0; i < voucher.IntraCompExportFlds.ArrVoucherExportFields.Length; i++)
                                {
                                    sSql = string.Format("INSERT INTO cCore_VoucherExportFields{0}(iVoucherType,iFieldId) VALUES ({1},{2})", sSuffix, iVoucherType, voucher.IntraCompExportFlds.ArrVoucherExportFields[i]);
                                    cmdBase = dbBase.GetSqlStringCommand(sSql);
                                    dbBase.ExecuteNonQuery(cmdBase, transBase);
                                }
                            }

                            #endregion

                            #region Voucher Series

                            // Series rows are replaced wholesale. Each element stores its
                            // sequence, type, escaped field text, start position and character
                            // count.
                            sSql = string.Format("DELETE FROM cCore_VoucherSeries{0} WHERE iVoucherType = {1}", sSuffix, iVoucherType);
                            cmdBase = dbBase.GetSqlStringCommand(sSql);
                            dbBase.ExecuteNonQuery(cmdBase, transBase);

                            if (voucher.VoucherSeries != null && voucher.VoucherSeries.Length > 0)
                            {
                                for (i = 0; i < voucher.VoucherSeries.Length; i++)
                                {
                                    sSql = string.Format("INSERT INTO cCore_VoucherSeries{0}(iVoucherType,iSeq,iType,sField,iStartPos,iNumChars) VALUES ({1},{2},{3},'{4}',{5},{6})",
                                                            sSuffix, iVoucherType, voucher.VoucherSeries[i].Sequence, voucher.VoucherSeries[i].Type, EscapeSqlText(voucher.VoucherSeries[i].FieldValue),
                                                                voucher.VoucherSeries[i].StartPosition, voucher.VoucherSeries[i].NumberOfChars);
                                    cmdBase = dbBase.GetSqlStringCommand(sSql);
                                    dbBase.ExecuteNonQuery(cmdBase, transBase);
                                }
                            }

                            #endregion

                            #region Voucher Panels

                            // The whole panel section is skipped for imports. Existing panels and
                            // their child rows are then kept, and VoucherPanels from the input is
                            // not written.
                            if (!m_bCallingFromImporting)
                            {

                                // Collects the current panel ids as a comma list, for example
                                // "12,13,15". The child tables, which reference panels by id, are
                                // cleared with IN lists before the panels themselves are deleted.
                                sSql = string.Format("SELECT iPanelId FROM cCore_VoucherPanels{0}  with (ReadUncommitted) WHERE iVoucherType = {1}", sSuffix, voucher.VoucherType);
                                cmdBase = dbBase.GetSqlStringCommand(sSql);
                                sbViews.Length = 0;
                                using (reader = dbBase.ExecuteReader(cmdBase, transBase))
                                {
                                    while (reader.Read())
                                    {
                                        if (sbViews.Length == 0)
                                            sbViews.Append(Convert.ToString(reader[0]));
                                        else
                                        {
                                            sbViews.Append(',');
                                            sbViews.Append(Convert.ToString(reader[0]));
                                        }
                                    }
                                    reader.Close();
                                }

                                // With no existing panels the IN list would be empty. Skipping the
                                // child deletes avoids running "IN ()".
                                if (sbViews.Length > 0)
                                {
                                    sViews = sbViews.ToString();
                                    // The report-voucher-type rows hang off panel reports rather
                                    // than panels. They are found through a subquery on
                                    // cCore_VoucherPanelReports, so this delete must run before
                                    // the panel reports are deleted a few statements later.
                                    sSql = string.Format("DELETE FROM cCore_VoucherPanelRepVTypes{0} WHERE iPanelReportId IN (SELECT iPanelReportId FROM cCore_VoucherPanelReports{0}  with (ReadUncommitted) WHERE iPanelId IN ({1}))", sSuffix, sViews);
                                    cmdBase = dbBase.GetSqlStringCommand(sSql);
                                    dbBase.ExecuteNonQuery(cmdBase, transBase);

                                    sSql = string.Format("DELETE FROM cCore_VoucherPanelRoles{0} WHERE iPanelId IN ({1})", sSuffix, sViews);
                                    cmdBase = dbBase.GetSqlStringCommand(sSql);
                                    dbBase.ExecuteNonQuery(cmdBase, transBase);

                                    sSql = string.Format("DELETE FROM cCore_VoucherPanelUser{0} WHERE iPanelId IN ({1})", sSuffix, sViews);
                                    cmdBase = dbBase.GetSqlStringCommand(sSql);
                                    dbBase.ExecuteNonQuery(cmdBase, transBase);

                                    sSql = string.Format("DELETE FROM cCore_VoucherPanelReports{0} WHERE iPanelId IN ({1})", sSuffix, sViews);
                                    cmdBase = dbBase.GetSqlStringCommand(sSql);
                                    dbBase.ExecuteNonQuery(cmdBase, transBase);

                                    sSql = string.Format("DELETE FROM cCore_VoucherInfoPanel{0} WHERE iPanelId IN ({1})", sSuffix, sViews);
                                    cmdBase = dbBase.GetSqlStringCommand(sSql);
                                    dbBase.ExecuteNonQuery(cmdBase, transBase);

                                    sSql = string.Format("DELETE FROM cCore_VoucherPanelFilterTransOn{0} WHERE iPanelId IN ({1})", sSuffix, sViews);
                                    cmdBase = dbBase.GetSqlStringCommand(sSql);
                                    dbBase.ExecuteNonQuery(cmdBase, transBase);

                                    sSql = string.Format("DELETE FROM cCore_VoucherPanelVoucherTypes{0} WHERE iPanelId IN ({1})", sSuffix, sViews);
                                    cmdBase = dbBase.GetSqlStringCommand(sSql);
                                    dbBase.ExecuteNonQuery(cmdBase, transBase);

                                    sSql = string.Format("DELETE FROM cCore_VoucherPanelRefreshOn{0} WHERE iPanelId IN ({1})", sSuffix, sViews);
                                    cmdBase = dbBase.GetSqlStringCommand(sSql);
                                    dbBase.ExecuteNonQuery(cmdBase, transBase);

                                }

                                // Deleting the panels comes last, after every table keyed by
                                // iPanelId has been cleared.
                                sSql = string.Format("DELETE FROM cCore_VoucherPanels{0} WHERE iVoucherType={1}", sSuffix, voucher.VoucherType);
                                cmdBase = dbBase.GetSqlStringCommand(sSql);
                                dbBase.ExecuteNonQuery(cmdBase, transBase);

                                if (voucher.VoucherPanels != null && voucher.VoucherPanels.Length > 0)
                                {
                                    for (i = 0; i < voucher.VoucherPanels.Length; i++)
                                    {
                                        // Panels are reinserted with iSeq 1, 2, 3… in array order.
                                        // SELECT @@IDENTITY returns the new panel's identity
                                        // value, which is stored back in iPanelId so the child
                                        // rows below can reference it.
                                        sSql = string.Format("INSERT INTO cCore_VoucherPanels{0} (iVoucherType,sPanelName,iSeq,iType) VALUES ({1},N'{2}',{3},{4}); SELECT @@IDENTITY",
                                            sSuffix, voucher.VoucherType, EscapeSqlText(voucher.VoucherPanels[i].sPanelName), i + 1, voucher.VoucherPanels[i].iType);
                                        cmdBase = dbBase.GetSqlStringCommand(sSql);
                                        voucher.VoucherPanels[i].iPanelId = Convert.ToInt32(dbBase.ExecuteScalar(cmdBase, transBase));

                                        // Role and user links are written per panel, one row per
                                        // role id and one per user id, after the panel has its new
                                        // id.
                                        if (voucher.VoucherPanels[i].ArrVoucherPanelRoles != null && voucher.VoucherPanels[i].ArrVoucherPanelRoles.Length > 0)
                                        {
                                            for (j = 0; j < voucher.VoucherPanels[i].ArrVoucherPanelRoles.Length; j++)
                                            {
                                                sSql = string.Format("INSERT INTO cCore_VoucherPanelRoles{0} (iPanelId,iRoleId ) VALUES ({1},{2})", sSuffix, voucher.VoucherPanels[i].iPanelId, voucher.VoucherPanels[i].ArrVoucherPanelRoles[j].iRoleId);
                                                cmdBase = dbBase.GetSqlStringCommand(sSql);
                                                dbBase.ExecuteNonQuery(cmdBase, transBase);
                                            }
                                        }

                                        if (voucher.VoucherPanels[i].VoucherPanelUsers != null && voucher.VoucherPanels[i].VoucherPanelUsers.Length > 0)
                                        {
                                            for (j = 0; j < voucher.VoucherPanels[i].VoucherPanelUsers.Length; j++)
                                            {
                                                sSql = string.Format("INSERT INTO cCore_VoucherPanelUser{0} (iPanelId,iUserId ) VALUES ({1},{2})", sSuffix, voucher.VoucherPanels[i].iPanelId, voucher.VoucherPanels[i].VoucherPanelUsers[j].UserId);
                                                cmdBase = dbBase.GetSqlStringCommand(sSql);
                                                dbBase.ExecuteNonQuery(cmdBase, transBase);
                                            }
                                        }

                                        // Panel types below PANELTYPES.INFORMATION are report
                                        // panels and get one cCore_VoucherPanelReports row; the
                                        // rest are information panels. This reads
                                        // VoucherPanelReports without a null check, so a
                                        // report-type panel needs that object set.
                                        if (voucher.VoucherPanels[i].iType < (sbyte)PANELTYPES.INFORMATION)
                                        {
                                            sSql = string.Format("INSERT INTO cCore_VoucherPanelReports{0} (iPanelId,sRSSURL,iReportId,iGraphType,iRefreshRate,iRefreshUnit) VALUES ({1},'{2}',{3},{4},{5},{6}); SELECT @@IDENTITY",
                                                                                sSuffix, voucher.VoucherPanels[i].iPanelId, EscapeSqlText(voucher.VoucherPanels[i].VoucherPanelReports.sRSSURL), voucher.VoucherPanels[i].VoucherPanelReports.iReportId, voucher.VoucherPanels[i].VoucherPanelReports.iGraphType, voucher.VoucherPanels[i].VoucherPanelReports.iRefreshRate, voucher.VoucherPanels[i].VoucherPanelReports.iRefreshUnit);

                                            cmdBase = dbBase.GetSqlStringCommand(sSql);
                                            // The report row's new identity is stored in
                                            // iPanelReportId, and each RepVTypes entry is linked
                                            // to it.
                                            voucher.VoucherPanels[i].VoucherPanelReports.iPanelReportId = Convert.ToInt32(dbBase.ExecuteScalar(cmdBase, transBase));

                                            if (voucher.VoucherPanels[i].VoucherPanelReports.RepVTypes != null && voucher.VoucherPanels[i].VoucherPanelReports.RepVTypes.Length > 0)
                                            {
                                                for (j = 0; j < voucher.VoucherPanels[i].VoucherPanelReports.RepVTypes.Length; j++)
                                                {
                                                    sSql = string.Format("INSERT INTO cCore_VoucherPanelRepVTypes{0} (iPanelReportId,iVoucherType) VALUES ({1},{2})", sSuffix, voucher.VoucherPanels[i].VoucherPanelReports.iPanelReportId, voucher.VoucherPanels[i].VoucherPanelReports.RepVTypes[j].iVoucherType);
                                                    cmdBase = dbBase.GetSqlStringCommand(sSql);
                                                    dbBase.ExecuteNonQuery(cmdBase, transBase);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (voucher.VoucherPanels[i].ArrVoucherInfoPanel != null && voucher.VoucherPanels[i].ArrVoucherInfoPanel.Length > 0)
                                            {
                                                for (j = 0; j < voucher.VoucherPanels[i].ArrVoucherInfoPanel.Length; j++)
                                                {
                                                    // Info rows are numbered by iRow = j + 1, so the
                                                    // first row is 1. The voucher-type filters and
                                                    // trans-on filters below use the same panel id and
                                                    // row number as their key.
                                                    sSql = string.Format("INSERT INTO cCore_VoucherInfoPanel{0} (iPanelId,iFieldVal,sItemName,sVariableVal,iTransDetails,iRow) VALUES ({1},{2},'{3}','{4}',{5},{6})",
                                                        sSuffix, voucher.VoucherPanels[i].iPanelId, voucher.VoucherPanels[i].ArrVoucherInfoPanel[j].iFieldVal, EscapeSqlText(voucher.VoucherPanels[i].ArrVoucherInfoPanel[j].sItemName), EscapeSqlText(voucher.VoucherPanels[i].ArrVoucherInfoPanel[j].sVariableVal), voucher.VoucherPanels[i].ArrVoucherInfoPanel[j].iTransDetails, j + 1);
                                                    cmdBase = dbBase.GetSqlStringCommand(sSql);
                                                    dbBase.ExecuteNonQuery(cmdBase, transBase);

                                                    // Filter voucher types are saved after the info panel row has been inserted

                                                    if (voucher.VoucherPanels[i].ArrVoucherInfoPanel[j].ArrVoucherPanelVoucherTypes != null && voucher.VoucherPanels[i].ArrVoucherInfoPanel[j].ArrVoucherPanelVoucherTypes.Length > 0)
                                                    {
                                                        for (k = 0; k < voucher.VoucherPanels[i].ArrVoucherInfoPanel[j].ArrVoucherPanelVoucherTypes.Length; k++)
                                                        {
                                                            sSql = string.Format("INSERT INTO cCore_VoucherPanelVoucherTypes{0} (iPanelId,iRow,iVoucherType) VALUES ({1},{2},{3})",
                                                                sSuffix, voucher.VoucherPanels[i].iPanelId, j + 1, voucher.VoucherPanels[i].ArrVoucherInfoPanel[j].ArrVoucherPanelVoucherTypes[k].iVoucherType);
                                                            cmdBase = dbBase.GetSqlStringCommand(sSql);
                                                            dbBase.ExecuteNonQuery(cmdBase, transBase);
                                                        }
                                                    }

                                                    if (voucher.VoucherPanels[i].ArrVoucherInfoPanel[j].ArrVoucherTransOn != null && voucher.VoucherPanels[i].ArrVoucherInfoPanel[j].ArrVoucherTransOn.Length > 0)
                                                    {
                                                        for (k = 0; k < voucher.VoucherPanels[i].ArrVoucherInfoPanel[j].ArrVoucherTransOn.Length; k++)
                                                        {
                                                            sSql = string.Format("INSERT INTO cCore_VoucherPanelFilterTransOn{0} (iPanelId,iRow,iFilterTransOn) VALUES ({1},{2},{3})",
                                                                sSuffix, voucher.VoucherPanels[i].iPanelId, j + 1, voucher.VoucherPanels[i].ArrVoucherInfoPanel[j].ArrVoucherTransOn[k].iFilterTransOn);
                                                            cmdBase = dbBase.GetSqlStringCommand(sSql);
                                                            dbBase.ExecuteNonQuery(cmdBase, transBase);
                                                        }
                                                    }

                                                    // The refresh-on list belongs to the panel, not to
                                                    // the row, but these inserts sit inside the info-row
                                                    // loop. They run once per info row, and not at all
                                                    // when the panel has no info rows.
                                                    if (voucher.VoucherPanels[i].ArrRefreshOn != null && voucher.VoucherPanels[i].ArrRefreshOn.Length > 0)
                                                    {
                                                        for (k = 0; k < voucher.VoucherPanels[i].ArrRefreshOn.Length; k++)
                                                        {
                                                            sSql = string.Format("INSERT INTO cCore_VoucherPanelRefreshOn{0} (iPanelId, iRefreshOn) VALUES ({1},{2})",
                                                                sSuffix, voucher.VoucherPanels[i].iPanelId, voucher.VoucherPanels[i].ArrRefreshOn[k]);

                                                            cmdBase = dbBase.GetSqlStringCommand(sSql);
                                                            dbBase.ExecuteNonQuery(cmdBase, transBase);
                                                        }
                                                    }

                                                }
                                            }

                                        }

                                    }
                                }
                            }
                            #endregion

                            #region External Moules

                            // Removes every external-module link for this voucher type, selected
                            // by iLinkType 5 and iLinkTypeId. The modules to keep are then
                            // inserted with iLinkType set from LinkType.TRANSACTION.
                            sSql = string.Format("DELETE FROM cCore_ExternalModule WHERE (iLinkType=5 AND iLinkTypeId={0})", iVoucherType);
                            cmdBase = dbBase.GetSqlStringCommand(sSql);
                            dbBase.ExecuteNonQuery(cmdBase, transBase);

                            if (voucher.ArrExternalModules != null && voucher.ArrExternalModules.Length > 0)
                            {
                                for (i = 0; i < voucher.ArrExternalModules.Length; i++)
                                {
                                    // Entries flagged ToBeDeleted are skipped. iCallingOrder is i
                                    // + 1 taken from the array index, so skipped entries leave
                                    // gaps. For example, if the first of two modules is flagged,
                                    // the second is saved with order 2.
                                    if (!voucher.ArrExternalModules[i].ToBeDeleted)
                                    {
                                        sSql = string.Format(@" INSERT INTO cCore_ExternalModule (iOnEvent,sButton,iModuleType,sModuleName,sClassName,sFunctionName,iCallingOrder,iLinkType,iLinkTypeId,iExecuteOnServer,iAvailableIn) VALUES ({0},'{1}',{2},'{3}','{4}','{5}',{6},{7},{8},{9},{10})",
                                            voucher.ArrExternalModules[i].OnEvent, EscapeSqlText(voucher.ArrExternalModules[i].ButtonCaption), voucher.ArrExternalModules[i].ModuleType, EscapeSqlText(voucher.ArrExternalModules[i].ModuleName),
                                            EscapeSqlText(voucher.ArrExternalModules[i].ClassName), EscapeSqlText(voucher.ArrExternalModules[i].FunctionName), i + 1, (int)LinkType.TRANSACTION, iVoucherType, voucher.ArrExternalModules[i].ExecuteOnServer ? 1 : 0,
                                            voucher.ArrExternalModules[i].AvailableIn);

                                        cmdBase = dbBase.GetSqlStringCommand(sSql);
                                        dbBase.ExecuteNonQuery(cmdBase, transBase);
                                    }
                                }
                            }
                            #endregion

                            #region Export Seetings
                            // Export settings hold at most one row per voucher type. It is deleted
                            // and rewritten when IntraCompExportFlds is present.
                            sSql = string.Format("DELETE FROM cCore_VoucherExportSettings{0} WHERE iVoucherType={1}", sSuffix, iVoucherType);
                            cmdBase = dbBase.GetSqlStringCommand(sSql);
                            cmdBase.CommandType = CommandType.Text;
                            dbBase.ExecuteNonQuery(cmdBase, transBase);

                            if (voucher.IntraCompExportFlds != null)
                            {
                                // The FTP user name and password are stored as escaped text in the
                                // row. The send flags are written as 1 or 0.
                                sSql = string.Format(@"INSERT INTO cCore_VoucherExportSettings{0}(iVoucherType, bConfirm, bSendTrans, iSendType, sEmailId, sFtp, iUniqueId, iTargetCoId, sFtpUserName, sFtpPassword) 
                                                VALUES ({1},{2},{3},{4},'{5}','{6}',{7},{8},'{9}','{10}')",
                                    sSuffix, voucher.VoucherType, voucher.IntraCompExportFlds.Confirm ? 1 : 0, voucher.IntraCompExportFlds.SendTransaction ? 1 : 0,
                                    voucher.IntraCompExportFlds.SendType, EscapeSqlText(voucher.IntraCompExportFlds.EmailId), EscapeSqlText(voucher.IntraCompExportFlds.FtpAddress),
                                    voucher.IntraCompExportFlds.UniqueId, voucher.IntraCompExportFlds.TargetCompanyId,
                                    EscapeSqlText(voucher.IntraCompExportFlds.FtpUserName), EscapeSqlText(voucher.IntraCompExportFlds.FtpPassword));
                                cmdBase = dbBase.GetSqlStringCommand(sSql);
                                dbBase.ExecuteNonQuery(cmdBase, transBase);
                            }
                            #endregion

                            #region Hire Purchase Vouchers
                            // Hire-purchase settings are also at most one row. It is recreated
                            // only when VoucherHP is set.
                            sSql = string.Format("DELETE FROM cCore_VoucherHP{0} WHERE iVoucherType={1}", sSuffix, iVoucherType);
                            cmdBase = dbBase.GetSqlStringCommand(sSql);
                            cmdBase.CommandType = CommandType.Text;
                            dbBase.ExecuteNonQuery(cmdBase, transBase);
                            if (voucher.VoucherHP != null)
                            {
                                // Every id that is zero or negative is written as SQL NULL instead
                                // of a number. For example, ExtFinVoucher 0 gives NULL and
                                // ExtFinVoucher 12 gives 12. Placeholder 12, the last argument, is
                                // the table suffix.
                                sSql = string.Format(@"INSERT INTO cCore_VoucherHP{12}(iVoucherType, iExchGoodsVoucher, iExtFinVoucher, iPDCVoucher, iECSVoucher, iCashVoucher, iChequeVoucher, iGiftCardVoucher, iGiftCouponVoucher, iCardVocuher, iGiftCardAcc, iGiftVoucherAcc)
                                                VALUES ({0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11})",
                                            voucher.VoucherType > 0 ? voucher.VoucherType.ToString() : "NULL",
                                            (voucher.VoucherHP.ExchGoodsVoucher <= 0 ? "NULL" : voucher.VoucherHP.ExchGoodsVoucher.ToString()),
                                            (voucher.VoucherHP.ExtFinVoucher <= 0 ? "NULL" : voucher.VoucherHP.ExtFinVoucher.ToString()),
                                            (voucher.VoucherHP.PDCVoucher <= 0 ? "NULL" : voucher.VoucherHP.PDCVoucher.ToString()),
                                            (voucher.VoucherHP.ECSVoucher <= 0 ? "NULL" : voucher.VoucherHP.ECSVoucher.ToString()),
                                            (voucher.VoucherHP.CashVoucher <= 0 ? "NULL" : voucher.VoucherHP.CashVoucher.ToString()),
                                            (voucher.VoucherHP.ChequeVoucher <= 0 ? "NULL" : voucher.VoucherHP.ChequeVoucher.ToString()),
                                            (voucher.VoucherHP.GiftCardVoucher <= 0 ? "NULL" : voucher.VoucherHP.GiftCardVoucher.ToString()),
                                            (voucher.VoucherHP.GiftCouponVoucher <= 0 ? "NULL" : voucher.VoucherHP.GiftCouponVoucher.ToString()),
                                            (voucher.VoucherHP.CardVoucher <= 0 ? "NULL" : voucher.VoucherHP.CardVoucher.ToString()),
                                            (voucher.VoucherHP.GiftCardAcc <= 0 ? "NULL" : voucher.VoucherHP.GiftCardAcc.ToString()),
                                            (voucher.VoucherHP.GiftVoucherAcc <= 0 ? "NULL" : voucher.VoucherHP.GiftVoucherAcc.ToString()),
                                             sSuffix);

                                cmdBase = dbBase.GetSqlStringCommand(sSql);
                                dbBase.ExecuteNonQuery(cmdBase, transBase);
                            }
                            #endregion


                            #region Document Settings
                            // Replaces the account and product dependency rows, each selected by
                            // its own master type, and then saves the alternate-language alias
                            // through SaveVoucherLanguage with the same command, database and
                            // transaction.
                            if (voucher.Documents != null)
                            {
                                sSql = string.Format("DELETE cCore_VoucherDependentMaster{0} WHERE iVoucherType = {1} AND iMasterType = {2}", sSuffix, iVoucherType, (int)VoucherTypes.ACCOUNT_MASTER);
                                cmdBase = dbBase.GetSqlStringCommand(sSql);
                                cmdBase.CommandType = CommandType.Text;
                                dbBase.ExecuteNonQuery(cmdBase, transBase);
                                // Each account dependency is stored under iMasterType taken from
                                // its Tag, not from ACCOUNT_MASTER. The delete above only matches
                                // rows whose type equals ACCOUNT_MASTER, so these rows need Tag to
                                // hold that value to be found again.
                                if (voucher.Documents.AccountDepandencyMaster != null)
                                {
                                    for (i = 0; i < voucher.Documents.AccountDepandencyMaster.Length; i++)
                                    {
                                        sSql = string.Format(@"INSERT INTO cCore_VoucherDependentMaster{0} ( iVoucherType, iMasterType, sDependentName, iDependentId ) VALUES ( {1}, {2}, '{3}', {4})",
                                        sSuffix, iVoucherType, voucher.Documents.AccountDepandencyMaster[i].Tag, EscapeSqlText(voucher.Documents.AccountDepandencyMaster[i].Name), voucher.Documents.AccountDepandencyMaster[i].ID);

                                        cmdBase = dbBase.GetSqlStringCommand(sSql);
                                        dbBase.ExecuteNonQuery(cmdBase, transBase);
                                    }
                                }

                                sSql = string.Format("DELETE cCore_VoucherDependentMaster{0} WHERE iVoucherType = {1} AND iMasterType = {2}", sSuffix, iVoucherType, (int)VoucherTypes.PRODUCT_MASTER);
                                cmdBase = dbBase.GetSqlStringCommand(sSql);
                                cmdBase.CommandType = CommandType.Text;
                                dbBase.ExecuteNonQuery(cmdBase, transBase);
                                // Same pattern for product dependencies. Rows are deleted by
                                // PRODUCT_MASTER and reinserted with each entry's Tag as
                                // iMasterType.
                                if (voucher.Documents.ProductDepandencyMaster != null)
                                {
                                    for (i = 0; i < voucher.Documents.ProductDepandencyMaster.Length; i++)
                                    {
                                        sSql = string.Format(@"INSERT INTO cCore_VoucherDependentMaster{0} ( iVoucherType, iMasterType, sDependentName, iDependentId ) VALUES ( {1}, {2}, '{3}', {4})",
                                        sSuffix, iVoucherType, voucher.Documents.ProductDepandencyMaster[i].Tag, EscapeSqlText(voucher.Documents.ProductDepandencyMaster[i].Name), voucher.Documents.ProductDepandencyMaster[i].ID);

                                        cmdBase = dbBase.GetSqlStringCommand(sSql);
                                        dbBase.ExecuteNonQuery(cmdBase, transBase);
                                    }
                                }

                                //Save documents language
                                SaveVoucherLanguage(iVoucherType, voucher.Documents.AltLanguageId, voucher.Documents.Alias, cmdBase, dbBase, transBase, iComp);
                            }
                            #endregion

                            #region Voucher Reports

                            // The delete here and the one for schemes go through ExecuteNonQuery
                            // with a command type and text and no transaction argument. The
                            // inserts that follow do pass transBase.
                            sSql = string.Format("DELETE cCore_VoucherReports{0} WHERE iVoucherType = {1}", sSuffix, iVoucherType);
                            dbBase.ExecuteNonQuery(CommandType.Text, sSql);

                            if (voucher.VoucherReports != null)
                            {
                                for (i = 0; i < voucher.VoucherReports.Length; i++)
                                {
                                    // Report links are saved only when both the master id and the
                                    // report id are positive; other entries are dropped silently.
                                    if (voucher.VoucherReports[i].iMasterId > 0 && voucher.VoucherReports[i].iReportId > 0)
                                    {
                                        sSql = string.Format(@"INSERT INTO cCore_VoucherReports{0} (iMasterId, iFieldId, iReportId, iVoucherType, iFilter1, iFilter2) VALUES( {1}, {2}, {3}, {4}, {5}, {6})",
                                                              sSuffix, voucher.VoucherReports[i].iMasterId, voucher.VoucherReports[i].iFieldId, voucher.VoucherReports[i].iReportId, iVoucherType,
                                                              voucher.VoucherReports[i].iFilter1, voucher.VoucherReports[i].iFilter2);
                                        cmdBase = dbBase.GetSqlStringCommand(sSql);
                                        dbBase.ExecuteNonQuery(cmdBase, transBase);
                                    }
                                }
                            }

                            #endregion

                            #region Voucher Scheme Discounts

                            sSql = string.Format("DELETE cCore_VoucherScheme{0} WHERE iVoucherType = {1}", sSuffix, iVoucherType);
                            dbBase.ExecuteNonQuery(CommandType.Text, sSql);

                            // At most one scheme row per voucher type. The percent and amount
                            // discount fields and the bill-level percent and amount fields go into
                            // their four id columns, with bEnableScheme as 1 or 0.
                            if (voucher.VoucherScheme != null)
                            {
                                sSql = string.Format(@"INSERT INTO cCore_VoucherScheme{0} (iVoucherType, bEnableScheme, iPercDiscountId, iAmtDiscountId, iFPercDiscountId, iFAmtDiscountId) VALUES( {1}, {2}, {3}, {4}, {5}, {6})",
                                                     sSuffix, iVoucherType, voucher.VoucherScheme.bEnableScheme ? 1 : 0, voucher.VoucherScheme.iDiscountField, voucher.VoucherScheme.iAmountDiscountField, voucher.VoucherScheme.iBillDiscountPer, voucher.VoucherScheme.iBillDiscountAmount);
                                cmdBase = dbBase.GetSqlStringCommand(sSql);
                                dbBase.ExecuteNonQuery(cmdBase, transBase);
                            }

                            #endregion
                            // Everything from the main UPDATE onward becomes visible here. Any
                            // exception thrown before this point reaches the catch block, which
                            // rolls back.
                            transBase.Commit();
                            iRet = ReturnStatus.Success;
                            // For memory databases the iTag columns for ordinary masters are added
                            // only now, after the commit and without a transaction. They use the
                            // same project-type exclusions and module test as the in-transaction
                            // path.
                            if (isMemoryDB)
                            {
                                if (voucher.Documents.VoucherMasters != null && voucher.Documents.VoucherMasters.Length > 0)    //! Masters
                                {
                                    for (i = 0; i < voucher.Documents.VoucherMasters.Length; i++)
                                    {
                                        if (voucher.Documents.VoucherMasters[i].MasterType != iProjectType && voucher.Documents.VoucherMasters[i].MasterType != iProjectLevelMasType)
                                        {
                                            sSql = FConvert.AlterTableToAddColumnQuery($"tCore_Data_Tags{sSuffix}", string.Format("iTag{0}", voucher.Documents.VoucherMasters[i].MasterType), "int", false);
                                            cmdBase = dbBase.GetSqlStringCommand(sSql);
                                            dbBase.ExecuteNonQuery(cmdBase);

                                            int iModulesImplemented = Convert.ToInt32(dbBase.ExecuteScalar(CommandType.Text, $"select iModulesImplemented from tCore_Company_Details with(ReadUnCommitted) where iYearId = {FConvert.GetYearId(iComp)}"));
                                            if ((iModulesImplemented & (int)Constants.Modules.READYMADE) > 0 || (iModulesImplemented & (int)Constants.Modules.MRP) > 0)
                                            {
                                                sSql = FConvert.AlterTableToAddColumnQuery($"tMrp_PIOTags{sSuffix}", string.Format("iTag{0}", voucher.Documents.VoucherMasters[i].MasterType), "int", false);
                                                cmdBase = dbBase.GetSqlStringCommand(sSql);
                                                dbBase.ExecuteNonQuery(cmdBase);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Reached only when the main UPDATE affected zero rows. Nothing
                            // written inside the transaction is kept, and the method reports
                            // NotComplete.
                            transBase.Rollback();
                            iRet = ReturnStatus.NotComplete;
                        }
                    }
                    // Closes the connection before the follow-up saves. Those calls receive only
                    // ids, not this connection or transaction.
                    conn.Close();

                    // Voucher rules and view rules are saved by SaveMasterRules, separately and
                    // after the transaction. This also runs when the main UPDATE matched no row.
                    if (voucher.ArrVoucherRules != null)
                        SaveMasterRules(null, voucher.ArrVoucherRules, iVoucherType, iComp);

                    if (voucher.ArrViewRules != null)
                        SaveMasterRules(null, voucher.ArrViewRules, iVoucherType, iComp);

                    // A BarcodeField value above 1 makes CreateBarcodeField run for the voucher
                    // type.
                    if (voucher.Inventory.BarcodeField > 1)
                        CreateBarcodeField(voucher.VoucherType, iComp);
                }
            }
            catch (Exception e)
            {
                // The exception message is appended to VoucherWizard.txt with the current time and
                // also kept in m_strCatchException, where the caller can read it after receiving
                // NotComplete.
                FConvert.LogFile("VoucherWizard.txt", "Save voucher settings:\t" + DateTime.Now + "\t" + e.Message);
                m_strCatchException = e.Message;
                // Rolls back only when the transaction still reports a connection. A transaction
                // that has already finished is not rolled back a second time.
                if (transBase != null && transBase.Connection != null)
                    transBase.Rollback();
                iRet = ReturnStatus.NotComplete;
            }
            finally
            {
                // Guards against a reader left open when an exception interrupts a section.
                if (null != reader && !reader.IsClosed)
                    reader.Close();

                if (null != conn && conn.State == ConnectionState.Open)
                    conn.Close();
            }

            // Runs after both success and failure. When the company uses the socket channel and
            // voucher wizard reloading is enabled, other clients are told to reload voucher wizard
            // settings.
            if (ProngHorn.USESOCKET(iComp) && ProngHorn.GetInitFlags(iComp).VoucherWizardEnabled)
                ProngHorn.ReloadSettingsSocket((int)Focus.Common.DataStructs.ReloadValsSocket.CLVoucherWiz, iComp);

            // m_lstAllDocFlds holds one entry per company, whose Tag is a list of (voucher type,
            // document fields) pairs. Only the pair for this voucher type is rebuilt, and only in
            // the first entry for this company.
            for (i = 0; i < m_lstAllDocFlds.Count; i++)
            {
                if (m_lstAllDocFlds[i].ID == iComp)
                {
                    List<IdNamePair> lstAllDocs = m_lstAllDocFlds[i].Tag as List<IdNamePair>;

                    // When the loop breaks on a match, j points at the replaced entry. When it
                    // runs to the end, j equals Count, which the check below uses to append a new
                    // pair instead.
                    for (j = 0; j < lstAllDocs.Count; j++)
                    {
                        if (lstAllDocs[j].ID == iVoucherType)
                        {
                            lstAllDocs[j].Tag = GetDocFieldsInernal(iVoucherType, iComp, Focus.TranSettings.DataStructs.DocFieldsType.ALL, 1, iLangId);
                            break;
                        }
                    }

                    // Adds a pair for a voucher type not yet in the cache. For example, with 4
                    // cached types and no match, j is 4, so the new type's fields are appended as
                    // the fifth entry.
                    if (j == lstAllDocs.Count)
                        lstAllDocs.Add(new IdNamePair() { ID = iVoucherType, Tag = GetDocFieldsInernal(iVoucherType, iComp, Focus.TranSettings.DataStructs.DocFieldsType.ALL, 1, iLangId) });

                    break;
                }
            }

            #region reload document settings
            // Refreshes the cached voucher settings the same way, by replacing or appending the
            // pair for this voucher type in this company's list. The values come from
            // LoadVoucherSettings with the dbBase obtained at the start.
            for (i = 0; i < m_lstAllDocSettings.Count; i++)
            {
                if (m_lstAllDocSettings[i].ID == iComp)
                {
                    List<IdNamePair> lstDocSettings = m_lstAllDocSettings[i].Tag as List<IdNamePair>;

                    for (j = 0; j < lstDocSettings.Count; j++)
                    {
                        if (lstDocSettings[j].ID == iVoucherType)
                        {
                            lstDocSettings[j].Tag = LoadVoucherSettings(iVoucherType, iComp, dbBase, ref strDefValue);
                            break;
                        }
                    }

                    // As with the fields cache, j equal to Count means no cached entry matched, so
                    // the freshly loaded settings are appended.
                    if (j == lstDocSettings.Count)
                        lstDocSettings.Add(new IdNamePair() { ID = iVoucherType, Tag = LoadVoucherSettings(iVoucherType, iComp, dbBase, ref strDefValue) });

                    break;
                }
            }
            #endregion
            // The caches above are refreshed whatever the outcome, so the return value is the only
            // sign of whether the database write succeeded.
            return iRet;
        }

        /// <summary>
        /// Converts any value to text with Convert.ToString, which gives an empty string for null.
        /// Every single quote is then doubled so the text can sit inside a quoted SQL literal; for
        /// example Rep's becomes Rep''s.
        /// </summary>
        private static string EscapeSqlText(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }
    }
}

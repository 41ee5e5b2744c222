/*
 * Adds or edits one screen field (a body or footer field) on a sales voucher type and stores it in
 * the company's voucher settings tables. SaveVoucherScreenFields does the work: it finds the
 * company's shared field id in cCore_Fields, writes the cCore_VoucherScreenFields row and, for a
 * new field, gives it a column slot and the data columns that slot needs, with one view-field row
 * per existing view. It then rewrites the attached external-module links and commits. Companies
 * flagged as in-memory run every statement without a transaction. The two small helpers bind the
 * named text parameters that those SQL strings refer to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;

using Focus.DatabaseFactory;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.DataLayer;

namespace Focus.TranSettings.BL
{
    public partial class VoucherWiz : FBase, IVoucherWiz
    {
        /// <summary>
        /// Returns -1 for a non-sales voucher type and -2 for a duplicate caption. It returns 0 on
        /// failure and the saved field's id on success. iColMap is set only when a new field is
        /// added.
        /// </summary>
        public int SaveVoucherScreenFields(VWVoucherFields m_scrFlds, ref int iColMap, int iComp)
        {
            // This check comes before any database work, so a rejected type touches nothing.
            if (!FConvert.IsItSales(m_scrFlds.iVoucherType))
                return -1;

            int iFieldId = 0, i = 0;
            Database database = null;
            DbTransaction dbTran = null;
            DbCommand dbCmd = null;
            DbConnection dbCon = null;
            string sSqlCommandText = null;
            IDataReader idrViewId = null;
            ArrayList arrlstViewId = null;
            int j = 0, k = 0;
            int[] iViewId = null;
            List<int> arrlstExternalId = new List<int>();
            bool isNew = false;
            // The suffix is appended to the per-company settings tables
            // (cCore_VoucherScreenFields, views, view fields). cCore_Fields and
            // cCore_ExternalModule are used without it.
            string ssuffix = FConvert.GetSuffix(iComp);
            database = DatabaseWrapper.GetDatabase(iComp);
            bool isMemoryDB = false;
            // The in-memory flag comes first from the cached lstMemoryDB entry for this company,
            // whose Tag holds it. Only if no entry exists is the current year's company details
            // row queried.
            var memDB = lstMemoryDB.Where(p => p.ID == iComp).ToArray();
            if (memDB.Length > 0)
            {
                isMemoryDB = Convert.ToBoolean(memDB[0].Tag);
            }
            else
            {
                // ISNULL turns a missing flag into 0. If no row exists, ExecuteScalar yields null,
                // and Convert.ToBoolean on null gives false, so the transactional path is used.
                isMemoryDB = Convert.ToBoolean(database.ExecuteScalar(CommandType.Text,
                 string.Format("SELECT ISNULL(bMemoryDB, 0) from tCore_Company_Details where iYearId = {0}", FConvert.GetYearId(iComp))));
            }
            try
            {
                // An empty default becomes "0" so that the Convert.ToDecimal calls in the INSERT
                // and UPDATE do not throw on empty text.
                if (m_scrFlds.sDefaultValue == string.Empty)
                    m_scrFlds.sDefaultValue = "0";
                // Picks the body or footer screen-data table for the company's year; this is the
                // table whose columns are checked and extended below.
                string sTableName = GetTableName(string.Format("tCore_Indta{0}ScreenData", m_scrFlds.bBody ? "Body" : "Footer"),
                    FConvert.GetYearId(iComp));
                sSqlCommandText = string.Empty;
                // Every field saved here is forced to data type 6. That value feeds the
                // cCore_Fields lookup and the view-field rows.
                m_scrFlds.iDataTypeId = 6;
                VoucherFields closeFields = new VoucherFields();
                // A zero iFieldId marks a new field; any other value is taken as the key of an
                // existing cCore_VoucherScreenFields row to update.
                if (m_scrFlds.iFieldId == 0)
                    isNew = true;
                else
                    isNew = false;
                // Captions of a new field are compared, ignoring case, against the names listed in
                // a fresh VoucherFields. A match returns -2 before any connection is opened, and
                // the cache clearing at the end is skipped.
                if (isNew)
                    for (int i_Count = 0; i_Count < closeFields.arrFields.Length; i_Count++)
                        if (closeFields.arrFields[i_Count].Name.ToLower() == m_scrFlds.sCaption.ToLower()) return -2;

                dbCon = database.CreateConnection();
                dbCon.Open();
                if (!isMemoryDB)
                {
                    // Serializable isolation applies only to the statements that are given dbTran.
                    // In-memory companies run each statement on its own, with no rollback
                    // possible.
                    dbTran = dbCon.BeginTransaction(IsolationLevel.Serializable);
                }
                #region isNew
                if (isNew)
                {
                    int iExists = 0;
                    // Looks for an existing field with the same caption on the same voucher type
                    // and area. The caption is bound as a parameter, and bFooter is 0 for body and
                    // 1 for footer. The join to cCore_Fields is what supplies the caption.
                    sSqlCommandText = string.Format(@"SELECT s.iFieldId FROM cCore_VoucherScreenFields{0} s with (ReadUncommitted) 
                                            JOIN cCore_Fields c  with (ReadUncommitted) ON c.iFieldId = s.iUniqueId
                                            WHERE iVoucherType = {1} AND sCaption = {2} AND bFooter = {3}",
                                        ssuffix, m_scrFlds.iVoucherType, "@sCaption", m_scrFlds.bBody ? 0 : 1);
                    dbCmd = database.GetSqlStringCommand(sSqlCommandText);
                    AddTextParameter(database, dbCmd, "@sCaption", m_scrFlds.sCaption);
                    if (isMemoryDB)
                    {
                        iExists = Convert.ToInt32(database.ExecuteScalar(dbCmd));
                    }
                    else
                    {
                        iExists = Convert.ToInt32(database.ExecuteScalar(dbCmd, dbTran));
                    }
                    // A null result converts to 0, so only a real matching row makes this a
                    // duplicate and returns -2.
                    if ( iExists > 0)
                    {
                        i = -2;
                        return i;
                    }
                }
                #endregion

                #region Field Order
                if (isNew)
                {
                    int iFieldOrder = 0;
                    // Places the new field after the last one of its voucher type and area. With
                    // no fields yet, ISNULL gives 0, so the first field gets order 1.
                    sSqlCommandText = string.Format(@"SELECT ISNULL(Max(iFieldOrder), 0) FROM cCore_VoucherScreenFields{0}  with (ReadUncommitted) WHERE iVoucherType = {1} AND bFooter = {2}",
                        ssuffix, m_scrFlds.iVoucherType, m_scrFlds.bBody ? 0 : 1);
                    dbCmd = database.GetSqlStringCommand(sSqlCommandText);
                    iFieldOrder = Convert.ToInt32(database.ExecuteScalar(dbCmd));
                    m_scrFlds.iFieldOrder = Convert.ToInt16(iFieldOrder + 1);
                }
                #endregion

                if (isNew)
                {
                    // Highest column slot used by any voucher type in this area, or -1 if none;
                    // the cast requires the column to come back as an int.
                    sSqlCommandText = string.Format(@"select ISNULL(MAX(iColMap), -1) [Max] from cCore_VoucherScreenFields{0}  with (ReadUncommitted) where bFooter = {1}", ssuffix,m_scrFlds.bBody?0:1);
                    dbCmd = database.GetSqlStringCommand(sSqlCommandText);
                    int iMaxColumn = (int)database.ExecuteScalar(dbCmd);

                    // Highest column slot used by this voucher type in the same area, or -1 if it
                    // has none.
                    sSqlCommandText = string.Format(@"select ISNULL(MAX(iColMap), -1) [Max] from cCore_VoucherScreenFields{0} with (ReadUncommitted)  where bFooter = {1} and iVoucherType = {2}", ssuffix, m_scrFlds.bBody ? 0 : 1, m_scrFlds.iVoucherType);
                    dbCmd = database.GetSqlStringCommand(sSqlCommandText);
                    int iPerColumn = (int)database.ExecuteScalar(dbCmd);
                    // Chooses the next slot. For example, with a max of 5 over all types and 3 for
                    // this type, bCreateMap is false and the slot is 4, reusing a slot whose
                    // columns already exist. With 5 and 5, it is true and the slot is 6. With
                    // nothing anywhere, both are -1 and the slot is 0. With a max of 0 and none
                    // for this type, the iMaxColumn == 0 test makes it true, giving 1 rather than
                    // 0.
                    m_scrFlds.bCreateMap = iMaxColumn == 0 || iPerColumn >= iMaxColumn ? true : false;
                    if (m_scrFlds.bCreateMap)
                        iColMap = m_scrFlds.iColMap = iMaxColumn + 1;
                    else
                        iColMap = m_scrFlds.iColMap = iPerColumn + 1;

                    // Asks INFORMATION_SCHEMA whether the screen-data table already has mInput for
                    // this slot. A reused slot normally has it, so ALTER TABLE runs only for a
                    // slot used for the first time.
                    sSqlCommandText = string.Format(@"select COUNT(*) from INFORMATION_SCHEMA.COLUMNS where TABLE_NAME like '{0}' and COLUMN_NAME like 'mInput{1}'", sTableName, m_scrFlds.iColMap);
                    dbCmd = database.GetSqlStringCommand(sSqlCommandText);
                    if (Convert.ToInt32(database.ExecuteScalar(dbCmd)) == 0)
                    {
                        // Each slot owns a set of columns with the slot number as suffix: mInput,
                        // mVal and iAccount, plus iCode for footer fields only.
                        if (m_scrFlds.bBody)
                            sSqlCommandText = string.Format("ALTER TABLE {0} ADD mInput{1} decimal (28,10), mVal{1} decimal (28,10), iAccount{1} int",
                                                            sTableName, m_scrFlds.iColMap);
                        else
                            sSqlCommandText = string.Format("ALTER TABLE {0} ADD mInput{1} decimal (28,10), mVal{1} decimal (28,10), iAccount{1} int, iCode{1} int",
                                                           sTableName, m_scrFlds.iColMap);


                        dbCmd = database.GetSqlStringCommand(sSqlCommandText);
                        // A timeout of 0 lets the ALTER wait without limit, since altering a large
                        // data table can take long.
                        dbCmd.CommandTimeout = 0;
                        if (isMemoryDB)
                        {
                            database.ExecuteNonQuery(dbCmd);
                        }
                        else
                        {
                            database.ExecuteNonQuery(dbCmd, dbTran);
                        }
                    }
                    // Reuses the cCore_Fields id of a module-1 field above 300000 with the same
                    // caption and data type. Otherwise it creates the next one, or 300001 when
                    // none exist, so a max of 300007 gives 300008. The {0} and {1} inside the
                    // concatenated text are filled by string.Format with the parameter name and
                    // data type.
                    sSqlCommandText = string.Format(@"DECLARE @iId int
                                           SET @iId= " + FDataLayer.SQL_ISNULL("(SELECT  iFieldId FROM cCore_Fields  with (ReadUncommitted) WHERE (iFieldId>300000 AND sCaption={0} AND iDataTypeId={1} AND iModuleType=1))", "0") + @"
                                           IF(@iId=0)
                                           BEGIN
                                                SET @iId=" + FDataLayer.SQL_ISNULL("(SELECT MAX(iFieldId)+1 FROM cCore_Fields  with (ReadUncommitted) WHERE iFieldId>300000)", "0") + @"
                                                IF(@iId=0)
                                                SET @iId=300001
                                               INSERT INTO cCore_Fields(iFieldId,sCaption,iDataTypeId,iModuleType) VALUES (@iId,{0},{1},1)
                                            END                                                
                                            SELECT @iId", "@sCaption", m_scrFlds.iDataTypeId);
                        // (iFieldId>300000 AND sCaption = '{0}' AND iDataTypeId={1} AND iModuleType=1)  this is to avoid all masters common bill wise and other nonetype fields with same name

                    dbCmd = database.GetSqlStringCommand(sSqlCommandText);
                    AddTextParameter(database, dbCmd, "@sCaption", m_scrFlds.sCaption);

                    if (isMemoryDB)
                    {
                        // The cCore_Fields id becomes the field's iUniqueId and is held in i so
                        // the INSERT below can write it.
                        m_scrFlds.iUniqueId = iFieldId = i = Convert.ToInt32(database.ExecuteScalar(dbCmd));
                    }
                    else
                    {
                        m_scrFlds.iUniqueId = iFieldId = i = Convert.ToInt32(database.ExecuteScalar(dbCmd, dbTran));
                    }
                    #region INSERT

                    // {42} carries i (the cCore_Fields id) into iUniqueId and {51} is the table
                    // suffix. The quoted @-names become parameter references that the common code
                    // binds. Convert.ToDecimal throws on non-numeric default text, which sends
                    // control to the catch and a result of 0. bDefault is always written as 0.
                    // SELECT @@identity returns the new row's identity, which becomes the result.
                    sSqlCommandText = string.Format(@"INSERT INTO cCore_VoucherScreenFields{51} (iUniqueId,iVoucherType,bFooter,iColMap,
                                            fDefaultValue,iNoDecimal,bDefault,dMinimumValue,dMaximumValue,sFormula,
                                            sPreload,sRestrictFormula,iRoundOff,sRestrictMessage,iAddToNet,
                                            iAddToStock,iApportion,iPosition,bPostToAccount,bAllowDebitAccount,bAllowCreditAccount,
                                            iDebitAccount,iCreditAccount,sToolTip,sBannerText,sRegularExpression,
                                            sErrorMessage,sVariableName,iFieldOrder,bHidden,bReadOnly,
                                            bMandatory,bInformationField,bAuditTrial,bNotAvailableForReports,bMergeField,
                                            bMassUpdate,bCannotBeExported,bCannotBeImported,biFont,iBackColor,
                                            bExternalModuleAttached,bRuleAttached,iFormulaBehaviour,bValueInBaseCurrency,bDisplayInBaseCurrency,fRoundOffTo,iColumnWidth, bHideNet, sDrAccVariable, sCrAccVariable) 
                                            VALUES ({42},{0},{1},{2},{3},{4},{5},
                                            {6},{7},{8},{9},{10},{11},{12},{13},{14},{15},{16},{17},{18},
                                            {19},{20},{21},{22},{23},{24},{25},{26},{27},{28},{29},{30},
                                            {31},{32},{33},{34},{35},{36},{37},{38},{39},{40},{41},{43},{44},{45},{46},{47},{48},{49},{50});SELECT @@identity",
                                    m_scrFlds.iVoucherType, m_scrFlds.bBody ? 0 : 1, m_scrFlds.iColMap,
                                    Convert.ToDecimal(m_scrFlds.sDefaultValue) == decimal.Zero ? decimal.Zero : Convert.ToDecimal(m_scrFlds.sDefaultValue), m_scrFlds.iNoDecimal,
                                    0,m_scrFlds.dMinimumValue, m_scrFlds.dMaximumValue, "@sFormula",
                                    "@sPreload", "@sRestrictFormula", m_scrFlds.iRoundOff, "@sRestrictMessage",
                                    m_scrFlds.iAddToNet, m_scrFlds.iAddToStock, m_scrFlds.iApportion,m_scrFlds.iPosition,
                                    m_scrFlds.bPostToAccount ? 1 : 0, m_scrFlds.bAllowDebitAccount ? 1 : 0,
                                    m_scrFlds.bAllowCreditAccount ? 1 : 0, m_scrFlds.iDebitAccount, m_scrFlds.iCreditAccount,
                                    "@sToolTip", "@sBannerText", "@sRegularExpression", "@sErrorMessage",
                                    "@sVariableName", m_scrFlds.iFieldOrder, m_scrFlds.bHidden ? 1 : 0, m_scrFlds.bReadOnly ? 1 : 0,
                                    m_scrFlds.bMandatory ? 1 : 0, m_scrFlds.bInformationField ? 1 : 0,
                                    m_scrFlds.bAuditTrial ? 1 : 0, m_scrFlds.bNotAvailableForReports ? 1 : 0, m_scrFlds.bMergeField ? 1 : 0,
                                    m_scrFlds.bMassUpdate ? 1 : 0, m_scrFlds.bCannotBeExported ? 1 : 0, m_scrFlds.bCannotBeImported ? 1 : 0, "@biFont",
                                    m_scrFlds.iBackColor, m_scrFlds.bExternalModuleAttached ? 1 : 0, m_scrFlds.bRuleAttached ? 1 : 0, i,
                                    m_scrFlds.FormulaBehaviour, m_scrFlds.bValueInBaseCurrency ? 1 : 0,m_scrFlds.bDisplayInBaseCurrency?1:0, m_scrFlds.fRoundOffTo,
                                    m_scrFlds.iColumnWidth, m_scrFlds.bHideNetFromSummary ? 1 : 0, "@sDrAccVariable", "@sCrAccVariable", ssuffix);
                    #endregion
                }
                else
                {
                    // Runs the same caption lookup on edit, so renaming a field can point it at a
                    // different or newly created cCore_Fields id.
                    sSqlCommandText = string.Format(
                            @"DECLARE @iId int
                                           SET @iId= " + FDataLayer.SQL_ISNULL("(SELECT  iFieldId FROM cCore_Fields  with (ReadUncommitted) WHERE (iFieldId>300000 AND sCaption={0} AND iDataTypeId={1} AND iModuleType=1))", "0") + @"
                                           IF(@iId=0)
                                           BEGIN
                                                SET @iId=" + FDataLayer.SQL_ISNULL("(SELECT MAX(iFieldId)+1 FROM cCore_Fields  with (ReadUncommitted) WHERE iFieldId>300000)", "0") + @"
                                                IF(@iId=0)
                                                SET @iId=300001
                                               INSERT INTO cCore_Fields(iFieldId,sCaption,iDataTypeId,iModuleType) VALUES (@iId,{0},{1},1)
                                            END                                                
                                            SELECT @iId", "@sCaption", m_scrFlds.iDataTypeId);
                    dbCmd = database.GetSqlStringCommand(sSqlCommandText);
                    AddTextParameter(database, dbCmd, "@sCaption", m_scrFlds.sCaption);
                    if (isMemoryDB)
                    {
                        m_scrFlds.iUniqueId = iFieldId = i = Convert.ToInt32(database.ExecuteScalar(dbCmd));
                    }
                    else
                    {
                        m_scrFlds.iUniqueId = iFieldId = i = Convert.ToInt32(database.ExecuteScalar(dbCmd, dbTran));
                    }
                    #region UPDATE
                    // Arguments {0}, {1}, {3} and {6} are null and format as empty text. iColMap,
                    // bFooter and iVoucherType are not in the SET list, so an edit never moves the
                    // field to another slot, area or voucher type. The trailing SELECT returns
                    // m_scrFlds.iFieldId as the result.
                    sSqlCommandText = string.Format(@"UPDATE cCore_VoucherScreenFields{45} SET {0}{1}
                                        iUniqueId={2},{3}fDefaultValue={4},iNoDecimal={5},{6}dMinimumValue={7},
                                        dMaximumValue={8},sFormula={9},sPreload={10},sRestrictFormula={11},
                                        iRoundOff={12},sRestrictMessage={13},iAddToNet={14},iAddToStock={15},
                                        iApportion={16},iPosition={17},bPostToAccount={18},bAllowDebitAccount={19},
                                        bAllowCreditAccount={20},iDebitAccount={21},iCreditAccount={22},sToolTip={23},
                                        sBannerText={24},sRegularExpression={25},sErrorMessage={26},
                                        sVariableName={27},bHidden={28},bReadOnly={29},bMandatory={30},
                                        bInformationField={31},bAuditTrial={32},bNotAvailableForReports={33},bMergeField={34},
                                        bMassUpdate={35},bCannotBeExported={36},bCannotBeImported={37},biFont={38},
                                        iBackColor={39},bExternalModuleAttached={40},bRuleAttached={41},
                                        iFormulaBehaviour={43},bValueInBaseCurrency={44},iFieldOrder={46}, fRoundOffTo={47}, iColumnWidth={48}, bHideNet={49}, bDisplayInBaseCurrency={50}, sDrAccVariable = {51}, sCrAccVariable = {52}  WHERE iFieldId={42};SELECT {42}",
                                        null, null,
                                        i, null, Convert.ToDecimal(m_scrFlds.sDefaultValue) == decimal.Zero ? decimal.Zero : Convert.ToDecimal(m_scrFlds.sDefaultValue), m_scrFlds.iNoDecimal, null,
                                        m_scrFlds.dMinimumValue, m_scrFlds.dMaximumValue, "@sFormula",
                                        "@sPreload", "@sRestrictFormula", m_scrFlds.iRoundOff, "@sRestrictMessage",
                                        m_scrFlds.iAddToNet, m_scrFlds.iAddToStock, m_scrFlds.iApportion, m_scrFlds.iPosition,
                                        m_scrFlds.bPostToAccount ? 1 : 0, m_scrFlds.bAllowDebitAccount ? 1 : 0,
                                        m_scrFlds.bAllowCreditAccount ? 1 : 0, m_scrFlds.iDebitAccount, m_scrFlds.iCreditAccount,
                                        "@sToolTip", "@sBannerText", "@sRegularExpression", "@sErrorMessage",
                                        "@sVariableName", m_scrFlds.bHidden ? 1 : 0, m_scrFlds.bReadOnly ? 1 : 0,
                                        m_scrFlds.bMandatory ? 1 : 0, m_scrFlds.bInformationField ? 1 : 0, m_scrFlds.bAuditTrial ? 1 : 0,
                                        m_scrFlds.bNotAvailableForReports ? 1 : 0, m_scrFlds.bMergeField ? 1 : 0, m_scrFlds.bMassUpdate ? 1 : 0,
                                        m_scrFlds.bCannotBeExported ? 1 : 0, m_scrFlds.bCannotBeImported ? 1 : 0, "@biFont", m_scrFlds.iBackColor,
                                        m_scrFlds.bExternalModuleAttached ? 1 : 0, m_scrFlds.bRuleAttached ? 1 : 0, m_scrFlds.iFieldId, m_scrFlds.FormulaBehaviour,
                                        m_scrFlds.bValueInBaseCurrency ? 1 : 0, ssuffix, m_scrFlds.iFieldOrder,m_scrFlds.fRoundOffTo, m_scrFlds.iColumnWidth, m_scrFlds.bHideNetFromSummary ? 1 : 0, m_scrFlds.bDisplayInBaseCurrency ? 1 : 0, "@sDrAccVariable", "@sCrAccVariable");
                    #endregion
                }
                // One command is built from whichever statement the branch produced, and the
                // parameters below serve both the INSERT and the UPDATE.
                dbCmd = database.GetSqlStringCommand(sSqlCommandText);

                #region Common Code
                // biFont is bound as given here, while the view-field insert below replaces a null
                // font with an empty array.
                database.AddInParameter(dbCmd, "@biFont", DbType.Binary, m_scrFlds.biFont);
                // AddTextParameter turns null strings into empty text, so every placeholder named
                // in the statement gets a value.
                AddTextParameter(database, dbCmd, "@sFormula", m_scrFlds.sFormula);
                AddTextParameter(database, dbCmd, "@sPreload", m_scrFlds.sPreload);
                AddTextParameter(database, dbCmd, "@sRestrictFormula", m_scrFlds.sRestrictFormula);
                AddTextParameter(database, dbCmd, "@sRestrictMessage", m_scrFlds.sRestrictMessage);
                AddTextParameter(database, dbCmd, "@sToolTip", m_scrFlds.sToolTip);
                AddTextParameter(database, dbCmd, "@sBannerText", m_scrFlds.sBannerText);
                AddTextParameter(database, dbCmd, "@sRegularExpression", m_scrFlds.sRegularExpression);
                AddTextParameter(database, dbCmd, "@sErrorMessage", m_scrFlds.sErrorMessage);
                AddTextParameter(database, dbCmd, "@sVariableName", m_scrFlds.sVariableName);
                AddTextParameter(database, dbCmd, "@sDrAccVariable", m_scrFlds.sDrAccVariable);
                AddTextParameter(database, dbCmd, "@sCrAccVariable", m_scrFlds.sCrAccVariable);
                if (isMemoryDB)
                {
                    i = Convert.ToInt32(database.ExecuteScalar(dbCmd));
                }
                else
                {
                    i = Convert.ToInt32(database.ExecuteScalar(dbCmd, dbTran));
                }
                // A zero result means nothing was saved: the transaction is rolled back, nothing
                // is committed, and 0 is returned.
                if (i == 0)
                {
                    if (!isMemoryDB)
                    {
                        dbTran.Rollback();
                    }
                }
                else if (i > 0)
                {
                    if (!isNew)
                    {
                        // Removes the field's existing external-module links (link type 6 keyed by
                        // the field id), so the list in ArrExternalModules fully replaces them
                        // below.
                        sSqlCommandText = string.Format("DELETE FROM cCore_ExternalModule WHERE (iLinkType=6 AND iLinkTypeId={0})",
                            m_scrFlds.iFieldId);
                        dbCmd = database.GetSqlStringCommand(sSqlCommandText);
                        if (isMemoryDB)
                        {
                            database.ExecuteNonQuery(dbCmd);

                        }
                        else
                        {
                            database.ExecuteNonQuery(dbCmd, dbTran);
                        }
                        if (i != m_scrFlds.iFieldId)
                        {
                            sSqlCommandText = string.Format(@"UPDATE cCore_VoucherViewFields{0} SET iFieldId={1} WHERE (iViewId IN (SELECT iViewId FROM cCore_VoucherViews{0} with (ReadUncommitted)  WHERE iVoucherType={2}) AND iFieldId={3})",
                                ssuffix, (m_scrFlds.bBody ? 33554432 : 134217728) | i, m_scrFlds.iVoucherType, (m_scrFlds.bBody ? 33554432 : 134217728) | m_scrFlds.iFieldId);
                            dbCmd = database.GetSqlStringCommand(sSqlCommandText);
                            if (isMemoryDB)
                            {
                                database.ExecuteNonQuery(dbCmd);
                            }
                            else
                            {
                                database.ExecuteNonQuery(dbCmd, dbTran);
                            }

                            sSqlCommandText = string.Format(@"DELETE FROM cCore_Fields WHERE iFieldId > 300000 and iModuleType=1 AND iFieldId NOT IN(SELECT iUniqueId FROM cCore_VoucherScreenFields{0}  with (ReadUncommitted) UNION ALL  SELECT iUniqueId FROM cCore_VoucherFields{0} with (ReadUncommitted) )", ssuffix);
                            dbCmd = database.GetSqlStringCommand(sSqlCommandText);
                            if (isMemoryDB)
                            {
                                database.ExecuteNonQuery(dbCmd);
                            }
                            else
                            {
                                database.ExecuteNonQuery(dbCmd, dbTran);
                            }
                        }
                    }
                    else
                    {
                        // A new field is added to every view already defined for this voucher
                        // type.
                        sSqlCommandText = string.Format(@"SELECT iViewId FROM cCore_VoucherViews{0}  with (ReadUncommitted) WHERE iVoucherType={1}", ssuffix, m_scrFlds.iVoucherType);

                        dbCmd = database.GetSqlStringCommand(sSqlCommandText);
                        if (isMemoryDB)
                        {
                            idrViewId = database.ExecuteReader(dbCmd);
                        }
                        else
                        {
                            idrViewId = database.ExecuteReader(dbCmd, dbTran);
                        }
                        // The id written to view fields ORs an area flag with i: 33554432 for
                        // body, 134217728 for footer. For example, a body field with i = 12 gives
                        // 33554444.
                        m_scrFlds.iMasterTypeId = (m_scrFlds.bBody ? 33554432 : 134217728) | i;
                        // The list is created only when a view exists, so with no views it stays
                        // null and the view and type-8 loops below are skipped.
                        while (idrViewId.Read())
                        {
                            if (arrlstViewId == null)
                                arrlstViewId = new ArrayList();
                            arrlstViewId.Add(Convert.ToInt32(idrViewId["iViewId"]));
                        }
                        // The reader is closed before the next commands run, since a connection
                        // without multiple active result sets cannot run another command while a
                        // reader is open.
                        idrViewId.Close();
                        int[] initFieldOrderIds = null;
                        if (arrlstViewId != null && arrlstViewId.Count > 0)
                        {
                            // GetFieldOrderId returns one order value per view. It is read below
                            // with the same index j as iViewId.
                            initFieldOrderIds = GetFieldOrderId(arrlstViewId.ToArray(typeof(int)) as int[],iComp);
                        }
                        if (arrlstViewId != null && arrlstViewId.Count > 0)
                        {
                            iViewId = arrlstViewId.ToArray(typeof(int)) as int[];
                            // The same list is emptied and reused: from here on it holds the
                            // identities of the inserted view-field rows, which the
                            // external-module loop links to.
                            arrlstViewId.Clear();
                            for (j = 0; j < iViewId.Length; j++)
                            {
                                // {14} is null and {15} is -1, so together they write -1 into
                                // iMasterTypeId, while the flagged id from {2} goes into iFieldId.
                                // A hidden field gets behaviour 2 in place of its own
                                // iFieldBehaviour.
                                sSqlCommandText = string.Format(@"INSERT INTO cCore_VoucherViewFields{38} (iViewId,iFieldOrder,iFieldId,sCaption,
                                                   iFieldBehaviour,iDataTypeId,iMaxSize,sDefaultValue,iDisplayControlType,
                                                   iCalenderType,iNoDecimal,bDefault,dMinimumValue,dMaximumValue,
                                                   iMasterTypeId,sPreload,sRestrictFormula,iRoundOff,sRestrictMessage,
                                                   iApportion,sGroupName,sEntryValidation,sValidationMessage,sToolTip,sBannerText,
                                                   sRegularExpression,sErrorMessage,iColSpan,iRowSpan,iCharacterCasing,
                                                   iTextAlign,biFont,iBackColor,bExternalModuleAttached,bRuleAttached, bHideNet) VALUES 
                                                   ({0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12},{13},{14}{15},
                                                   {16},{17},{18},{19},{20},{21},{22},{23},{24},{25},{26}
                                                   ,{27},{28},{29},{30},{31},{32},{33},{34},{35},{37});SELECT @@IDENTITY",
                                                    iViewId[j], initFieldOrderIds[j], m_scrFlds.iMasterTypeId, "@sCaption",
                                                    m_scrFlds.bHidden ? 2 : m_scrFlds.iFieldBehaviour,
                                                    m_scrFlds.iDataTypeId, m_scrFlds.iMaxSize, "@sDefaultValue", m_scrFlds.iDisplayControlType,
                                                    m_scrFlds.iCalenderType, m_scrFlds.iNoDecimal, m_scrFlds.bDefault ? 1 : 0, m_scrFlds.dMinimumValue, m_scrFlds.dMaximumValue,
                                                    null, -1, "@sPreload", "@sRestrictFormula", m_scrFlds.iRoundOff, "@sRestrictMessage",
                                                    m_scrFlds.iApportion, "@sGroupName", "@sEntryValidation",
                                                    "@sValidationMessage", "@sToolTip",
                                                    "@sBannerText", "@sRegularExpression",
                                                    "@sErrorMessage", m_scrFlds.iColSpan, m_scrFlds.iRowSpan,
                                                    m_scrFlds.iCharacterCasing, m_scrFlds.iTextAlign, "@biFont", m_scrFlds.iBackColor,
                                                    m_scrFlds.bExternalModuleAttached ? 1 : 0, m_scrFlds.bRuleAttached ? 1 : 0, m_scrFlds.bBody ? 1 : 0, m_scrFlds.bHideNetFromSummary ? 1 : 0, ssuffix);

                                dbCmd = database.GetSqlStringCommand(sSqlCommandText);
                                // A null font is sent as an empty byte array for the view-field
                                // row.
                                database.AddInParameter(dbCmd, "@biFont", DbType.Binary, m_scrFlds.biFont == null ? new byte[] { } : m_scrFlds.biFont);
                                AddTextParameter(database, dbCmd, "@sCaption", m_scrFlds.sCaption);
                                AddTextParameter(database, dbCmd, "@sDefaultValue", m_scrFlds.sDefaultValue);
                                AddTextParameter(database, dbCmd, "@sPreload", m_scrFlds.sPreload);
                                AddTextParameter(database, dbCmd, "@sRestrictFormula", m_scrFlds.sRestrictFormula);
                                AddTextParameter(database, dbCmd, "@sRestrictMessage", m_scrFlds.sRestrictMessage);
                                AddTextParameter(database, dbCmd, "@sGroupName", m_scrFlds.sGroupName);
                                AddTextParameter(database, dbCmd, "@sEntryValidation", m_scrFlds.sEntryValidation);
                                AddTextParameter(database, dbCmd, "@sValidationMessage", m_scrFlds.sValidationMessage);
                                AddTextParameter(database, dbCmd, "@sToolTip", m_scrFlds.sToolTip);
                                AddTextParameter(database, dbCmd, "@sBannerText", m_scrFlds.sBannerText);
                                AddTextParameter(database, dbCmd, "@sRegularExpression", m_scrFlds.sRegularExpression);
                                AddTextParameter(database, dbCmd, "@sErrorMessage", m_scrFlds.sErrorMessage);
                                if (isMemoryDB)
                                {
                                    // SELECT @@IDENTITY yields the new view-field row's id, which
                                    // is collected for the type-8 external-module links.
                                    arrlstViewId.Add(Convert.ToInt32(database.ExecuteScalar(dbCmd)));
                                }
                                else
                                {
                                    arrlstViewId.Add(Convert.ToInt32(database.ExecuteScalar(dbCmd, dbTran)));
                                }
                            }
                        }
                    }

                    // Each non-null module is linked to the field with link type 6 and i. Its
                    // calling order is its position plus one, so skipped null entries leave gaps.
                    if (m_scrFlds.ArrExternalModules != null && m_scrFlds.ArrExternalModules.Length > 0)
                    {
                        for (j = 0; j < m_scrFlds.ArrExternalModules.Length; j++)
                        {
                            if (m_scrFlds.ArrExternalModules[j] != null)
                            {
                                sSqlCommandText = string.Format(@" INSERT INTO cCore_ExternalModule (iOnEvent,sButton,iModuleType,sModuleName,sClassName,sFunctionName,iCallingOrder,iLinkType,iLinkTypeId) VALUES ({0},{1},{2},{3},{4},{5},{6},{7},{8})",
                                    m_scrFlds.ArrExternalModules[j].OnEvent, "@sButton", m_scrFlds.ArrExternalModules[j].ModuleType, "@sModuleName",
                                    "@sClassName", "@sFunctionName", j + 1, 6, i);
                                dbCmd = database.GetSqlStringCommand(sSqlCommandText);
                                AddExternalModuleParameters(database, dbCmd, m_scrFlds.ArrExternalModules[j].ButtonCaption, m_scrFlds.ArrExternalModules[j].ModuleName,
                                    m_scrFlds.ArrExternalModules[j].ClassName, m_scrFlds.ArrExternalModules[j].FunctionName);
                                if (isMemoryDB)
                                {
                                    database.ExecuteNonQuery(dbCmd);
                                }
                                else
                                {
                                    database.ExecuteNonQuery(dbCmd, dbTran);
                                }
                                // For a new field each module is also linked to every new
                                // view-field row with link type 8, ordered by the view's position.
                                // For example, 2 modules and 3 views give 2 type-6 rows and 6
                                // type-8 rows.
                                if (isNew && arrlstViewId != null && arrlstViewId.Count > 0)
                                {
                                    for (k = 0; k < arrlstViewId.Count; k++)
                                    {
                                        sSqlCommandText = string.Format(@" INSERT INTO cCore_ExternalModule (iOnEvent,sButton,iModuleType,sModuleName,sClassName,sFunctionName,iCallingOrder,iLinkType,iLinkTypeId) VALUES ({0},{1},{2},{3},{4},{5},{6},{7},{8})",
                                            m_scrFlds.ArrExternalModules[j].OnEvent, "@sButton", m_scrFlds.ArrExternalModules[j].ModuleType, "@sModuleName",
                                            "@sClassName", "@sFunctionName", k + 1, 8, (int)arrlstViewId[k]);
                                        dbCmd = database.GetSqlStringCommand(sSqlCommandText);
                                        AddExternalModuleParameters(database, dbCmd, m_scrFlds.ArrExternalModules[j].ButtonCaption, m_scrFlds.ArrExternalModules[j].ModuleName,
                                            m_scrFlds.ArrExternalModules[j].ClassName, m_scrFlds.ArrExternalModules[j].FunctionName);
                                        if (isMemoryDB)
                                        {
                                            database.ExecuteNonQuery(dbCmd);
                                        }
                                        else
                                        {
                                            database.ExecuteNonQuery(dbCmd, dbTran);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    if (!isMemoryDB)
                    {
                        // Clearing dbTran after the commit is what keeps the catch below from
                        // calling Rollback on a committed transaction.
                        dbTran.Commit();
                        dbTran = null;
                    }
                    // These calls get no transaction, so they run after the commit. An exception
                    // from them still reaches the catch and makes the method return 0, though the
                    // field rows stay saved.
                    SaveMasterRules(m_scrFlds, null, 0, iComp);
                    //Saving Multi Language
                    if (m_scrFlds.iAltLanguageId > 0)
                        SaveFieldLanguage(m_scrFlds.iUniqueId, m_scrFlds.iAltLanguageId, m_scrFlds.sAlias, database, iComp);

                    try
                    {
                        // A failure while rebuilding the footer and screen data views is only
                        // recorded in m_strCatchException; it does not change the result.
                        CreateFooterDataView(database, iComp);
                        CreateScreenDataView(database, iComp);
                    }
                    catch (Exception exp)
                    {
                        m_strCatchException = exp.Message;
                    }
                }
                #endregion
            }
            catch (Exception Ex)
            {
                // If an exception happens after the commit, or before a transaction was opened,
                // no rollback is attempted.
                FConvert.LogFile("VoucherWizard.txt", string.Format("Save voucher screen fields:\t{0}\t{1}", DateTime.Now, Ex.Message));
                // The message is kept in m_strCatchException and written to VoucherWizard.txt, and
                // the result is forced to 0.
                m_strCatchException = Ex.Message;
                if (!isMemoryDB && dbTran != null)
                {
                    dbTran.Rollback();
                }
                i = 0;
            }
            finally
            {
                // The connection is closed on every path that opened it, including the
                // duplicate-caption return.
                if (dbCon != null && dbCon.State == ConnectionState.Open)
                {
                    dbCon.Close();
                }
            }
            // Drops this company's cached document fields so they are reloaded with the change.
            // The j-- after RemoveAt keeps the next entry from being skipped: with IDs [1,1,2] and
            // iComp 1, both 1s are removed and the 2 is kept.
            for (j = 0; j < m_lstAllDocFlds.Count; j++)
            {
                if (m_lstAllDocFlds[j].ID == iComp)
                    m_lstAllDocFlds.RemoveAt(j--);
            }
            // The company's cached document settings are dropped the same way, whether or not the
            // save succeeded.
            for (j = 0; j < m_lstAllDocSettings.Count; j++)
            {
                if (m_lstAllDocSettings[j].ID == iComp)
                    m_lstAllDocSettings.RemoveAt(j--);
            }
            // i here is the new or edited field's id after a save, or 0 after a failure.
            return i;
        }

        /// <summary>
        /// Binds a text parameter, sending an empty string for null. The SQL therefore never
        /// receives a DBNull for these columns.
        /// </summary>
        private static void AddTextParameter(Database database, DbCommand dbCmd, string sName, string sValue)
        {
            database.AddInParameter(dbCmd, sName, DbType.String, sValue ?? string.Empty);
        }

        /// <summary>
        /// Binds the four named text parameters that both external-module INSERT statements refer
        /// to, with null values sent as empty strings.
        /// </summary>
        private static void AddExternalModuleParameters(Database database, DbCommand dbCmd, string sButton, string sModuleName, string sClassName, string sFunctionName)
        {
            AddTextParameter(database, dbCmd, "@sButton", sButton);
            AddTextParameter(database, dbCmd, "@sModuleName", sModuleName);
            AddTextParameter(database, dbCmd, "@sClassName", sClassName);
            AddTextParameter(database, dbCmd, "@sFunctionName", sFunctionName);
        }
    }
}

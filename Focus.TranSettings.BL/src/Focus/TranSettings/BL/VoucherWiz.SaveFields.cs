/*
 * Saves one custom field definition for a voucher type, either creating it when its id is zero or
 * updating it otherwise, and returns the field id, 0 on a duplicate or failure, or -2 when the
 * name clashes with a built-in field name. The one public method runs a long fixed sequence on a
 * single connection: reserve or reuse a shared caption id, add or reshape the physical column in
 * the voucher data table, write the field row, then rebuild its child rows (increment series,
 * external modules, view fields, filter conditions). All of this runs in one transaction, except
 * for in-memory databases, which get no transaction at all. Rules, alternate-language captions and
 * the data view are saved only after the commit. The per-company caches in m_lstAllDocFlds and
 * m_lstAllDocSettings are always evicted before a normal return, so later reads reload the new
 * definition. Two small helpers quote column names and bind text parameters for every statement.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.DatabaseFactory;
using Focus.DataLayer;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.SqlClient;
using Focus.Masters.BL;
using System.IO;
using System.Security.Cryptography;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Linq;

namespace Focus.TranSettings.BL
{
  public partial class VoucherWiz : FBase, IVoucherWiz
  {
    
        /// <summary>
        /// To save Voucher Field.
        /// </summary>
        public int SaveVoucherFields(VWVoucherFields m_VoucherFlds, int iComp)
        {
            // Holds the method's result: the saved field id on success. It is reset to 0 on every
            // duplicate or failure path, and the non-zero test further down depends on that.
            int retValue = 0;
            Database dbObj = null;
            System.Data.Common.DbTransaction dbTrn = null;
            System.Data.Common.DbCommand cmdObj = null;
            System.Data.Common.DbConnection dbCon =null;
            IDataReader Reader = null;
            string sSqlText = null;
            ArrayList xValues = null;
            IdNamePair xVal = null;
            int iVal = 0;
            int iRow = 0;
            // Receives the view ids of the voucher type when a new field is added. Each one gets
            // its own view-field row.
            int[] viewIdVal = null;
            // True when the caller passed iFieldId 0, meaning a new field must be created. False
            // means an existing field is updated in place.
            bool blnInsReq = false;
            // The company-specific suffix is appended to most core table names below, so every
            // statement targets this company's copy of the table.
            string suffix = FConvert.GetSuffix(iComp);
            dbObj = DatabaseWrapper.GetDatabase(iComp, -1);
            // Decides whether statements run inside a transaction. Every execute call below
            // branches on this flag.
            bool isMemoryDB = false;

            // Looks in the cached lstMemoryDB list first, where ID is the company and Tag holds
            // the flag. Only on a cache miss does it query the company details row for the current
            // year id, and a NULL column there counts as false.
            IdNamePair[] arrSettings = lstMemoryDB.Where(p => p.ID == iComp).ToArray();
            if (arrSettings.Length != 0)
                isMemoryDB = Convert.ToBoolean(arrSettings[0].Tag);
            else
                isMemoryDB = Convert.ToBoolean(dbObj.ExecuteScalar(CommandType.Text, String.Format("SELECT ISNULL(bMemoryDB, 0) from tCore_Company_Details where iYearId = {0}", FConvert.GetYearId(iComp))));

            // Everything from here on is wrapped so that any exception is logged, rolled back
            // where a transaction exists, and reported as 0.
            try
            {
                // When the caller supplies no target SQL column type, one is derived from the data
                // type id and maximum size. The ALTER statements below always use sColumnToType.
                if(string.IsNullOrEmpty(m_VoucherFlds.sColumnToType))
                    m_VoucherFlds.sColumnToType = GetDataType(m_VoucherFlds.iDataTypeId, m_VoucherFlds.iMaxSize);

                // The result is stored in the m_bMongoEnable field, not a local. It is also read
                // further down when attachment columns are added to the documents table.
                m_bMongoEnable = IsMongoEnabled(ref dbObj);

                if (m_bMongoEnable)
                {
                    // With this setting on, Photo and Attachment fields keep only a short text
                    // value in the data table, so the column is forced to VARCHAR(200) whatever
                    // GetDataType returned.
                    if (m_VoucherFlds.iDataTypeId == (int)MasterDataType.Photo || m_VoucherFlds.iDataTypeId == (int)MasterDataType.Attachment)
                        m_VoucherFlds.sColumnToType = "VARCHAR(200)";
                }

                // Body fields live in tCore_Data{type} and header fields in
                // tCore_HeaderData{type}, resolved for the current year. For example, voucher type
                // 5 with bBody false gives the base name tCore_HeaderData5.
                string tableName = GetTableName(String.Format("tCore_{0}Data{1}", m_VoucherFlds.bBody ? "" : "Header", m_VoucherFlds.iVoucherType), FConvert.GetYearId(iComp));

                sSqlText = string.Empty;

                // A fresh VoucherFields instance is created only to read its arrFields list, which
                // is checked for name clashes on insert.
                VoucherFields fldNames = new VoucherFields();

                if (m_VoucherFlds.iFieldId == 0)
                {
                    blnInsReq = true;
                }
                else
                    blnInsReq = false;

                if (blnInsReq)
                {
                    // The new name is compared case-insensitively against the built-in field
                    // names. "Amount" and "amount" count as the same name.
                    for (int i = 0; i < fldNames.arrFields.Length; i++)
                    {
                        if (fldNames.arrFields[i].Name.ToLower() == m_VoucherFlds.sFieldName.ToLower())
                        {
                            // Returns -2 before any connection is opened, so nothing needs rolling
                            // back. This return also skips the cache eviction at the end of the
                            // method.
                            return -2;
                        }
                    }

                }
                 // One connection serves the whole save. The finally block closes it on every path
                 // that reaches the try.
                 dbCon = dbObj.CreateConnection();
                dbCon.Open();

                // Only persistent databases get a transaction. For an in-memory database each
                // statement commits on its own and cannot be undone later.
                if (!isMemoryDB)
                     dbTrn = dbCon.BeginTransaction();

                if (blnInsReq)
                {
                    // Counts existing fields with the same name, voucher type and header/body flag
                    // (header is 1, body is 0). The name is passed as @sFieldName, never spliced
                    // into the SQL.
                    sSqlText = string.Format("SELECT Count(1) FROM cCore_VoucherFields_{0} with (ReadUncommitted) \r\n                                                WHERE sFieldName = {1} AND iVoucherType = {2} \r\n                                                AND bHeader = {3}", FConvert.GetYearId(iComp), "@sFieldName", m_VoucherFlds.iVoucherType, m_VoucherFlds.bBody == true ? 0 : 1);

                    int iFieldCount = 0;
                    cmdObj = dbObj.GetSqlStringCommand(sSqlText);
                    AddTextParameter(dbObj, cmdObj, "@sFieldName", m_VoucherFlds.sFieldName);
                    if (isMemoryDB)
                        iFieldCount = Convert.ToInt32(dbObj.ExecuteScalar(cmdObj));
                    else
                        iFieldCount = Convert.ToInt32(dbObj.ExecuteScalar(cmdObj, dbTrn));

                    // A duplicate name returns 0. The finally block closes the connection, the
                    // transaction is left uncommitted, and the cache eviction at the end of the
                    // method is skipped.
                    if (iFieldCount > 0)
                    {
                        retValue = 0;
                        return retValue;
                    }

                }
                if (blnInsReq)
                {
                    int iFieldOrder = 0;
                    // The new field goes after the current last field in its header or body group.
                    // ISNULL makes an empty group start at 1, and if the highest order is 12 the
                    // new field gets 13. The sum is narrowed to Int16.
                    sSqlText = string.Format("SELECT ISNULL(Max(iFieldOrder), 0) FROM cCore_VoucherFields{0}  with (ReadUncommitted) WHERE iVoucherType = {1} AND bHeader = {2}", suffix, m_VoucherFlds.iVoucherType, m_VoucherFlds.bBody == true ? 0 : 1);
                    cmdObj = dbObj.GetSqlStringCommand(sSqlText);
                    iFieldOrder = Convert.ToInt32(dbObj.ExecuteScalar(cmdObj));
                    m_VoucherFlds.iFieldOrder = Convert.ToInt16(iFieldOrder + 1);
                }

                //Inserting
                if (blnInsReq)
                {
                    // Finds or creates a row in cCore_Fields that is shared by caption and data
                    // type. An existing row with iFieldId above 300000, the same caption, the same
                    // data type and module type 1 is reused. Otherwise the next id is MAX+1, or
                    // 300001 when no such id exists yet. For example, a highest id of 300007 gives
                    // 300008.
                    sSqlText = string.Format(@"DECLARE @iId int
                                           SET @iId= " + FDataLayer.SQL_ISNULL("(SELECT iFieldId FROM cCore_Fields  with (ReadUncommitted) WHERE (iFieldId>300000 AND sCaption={0} AND iDataTypeId={1} AND iModuleType=1))", "0") + @"
                                           IF(@iId=0)
                                           BEGIN
                                                SET @iId=" + FDataLayer.SQL_ISNULL("(SELECT MAX(iFieldId)+1 FROM cCore_Fields  with (ReadUncommitted) WHERE iFieldId>300000)", "0") + @"
                                                IF(@iId=0)
                                                SET @iId=300001
                                               INSERT INTO cCore_Fields(iFieldId,sCaption,iDataTypeId,iModuleType) VALUES (@iId, {0},{1},1)
                                            END                                                
                                            SELECT @iId"
                                                , "@sCaption"
                                                , m_VoucherFlds.iDataTypeId);
                    cmdObj = dbObj.GetSqlStringCommand(sSqlText);
                    AddTextParameter(dbObj, cmdObj, "@sCaption", m_VoucherFlds.sCaption);

                    // The id from cCore_Fields becomes both iUniqueId and the provisional
                    // retValue. The later INSERT writes it into the iUniqueId column.
                    if (isMemoryDB)
                        m_VoucherFlds.iUniqueId = retValue = Convert.ToInt32(dbObj.ExecuteScalar(cmdObj));
                    else
                        m_VoucherFlds.iUniqueId = retValue = Convert.ToInt32(dbObj.ExecuteScalar(cmdObj, dbTrn));

                    // If another voucher field already uses this iUniqueId, its stored name is
                    // adopted in place of the caller's. The duplicate-name check is then repeated
                    // under that name.
                    sSqlText = String.Format("select TOP 1 sFieldName from cCore_VoucherFields{0} where iUniqueId = {1}", suffix, m_VoucherFlds.iUniqueId);
                    string sFieldName = Convert.ToString(dbObj.ExecuteScalar(CommandType.Text, sSqlText));
                    if (!String.IsNullOrEmpty(sFieldName) && sFieldName != m_VoucherFlds.sFieldName)
                    {
                        // The caller's object is mutated here, so the caller sees the adopted name
                        // after the call returns.
                        m_VoucherFlds.sFieldName = sFieldName;

                        sSqlText = string.Format("SELECT Count(1) FROM cCore_VoucherFields_{0} with (ReadUncommitted) \r\n                                                WHERE sFieldName = {1} AND iVoucherType = {2} \r\n                                                AND bHeader = {3}", FConvert.GetYearId(iComp), "@sFieldName", m_VoucherFlds.iVoucherType, m_VoucherFlds.bBody == true ? 0 : 1);

                        int iFieldCount = 0;
                        cmdObj = dbObj.GetSqlStringCommand(sSqlText);
                        AddTextParameter(dbObj, cmdObj, "@sFieldName", m_VoucherFlds.sFieldName);
                        if (isMemoryDB)
                            iFieldCount = Convert.ToInt32(dbObj.ExecuteScalar(cmdObj));
                        else
                            iFieldCount = Convert.ToInt32(dbObj.ExecuteScalar(cmdObj, dbTrn));

                        // Same early exit as the first duplicate check. It returns 0 even though a
                        // cCore_Fields row may already have been inserted inside the open
                        // transaction.
                        if (iFieldCount > 0)
                        {
                            retValue = 0;
                            return retValue;
                        }
                    }

                    //Alter
                    sSqlText = String.Format("select COUNT(1) from INFORMATION_SCHEMA.COLUMNS where TABLE_NAME like '{0}' and COLUMN_NAME like @sFieldName", tableName);
                    cmdObj = dbObj.GetSqlStringCommand(sSqlText);
                    AddTextParameter(dbObj, cmdObj, "@sFieldName", m_VoucherFlds.sFieldName);
                    if (Convert.ToInt32(dbObj.ExecuteScalar(cmdObj)) == 0)
                    {
                        // The column name is bracket-quoted by QuoteFieldIdentifier.
                        // CommandTimeout 0 tells ADO.NET to wait indefinitely, since altering a
                        // large data table can take a long time.
                        sSqlText = String.Format("ALTER TABLE {0} ADD {1} {2}", tableName, QuoteFieldIdentifier(m_VoucherFlds.sFieldName), m_VoucherFlds.sColumnToType);
                        cmdObj = dbObj.GetSqlStringCommand(sSqlText);
                        cmdObj.CommandTimeout = 0;
                        if (isMemoryDB)
                            dbObj.ExecuteNonQuery(cmdObj);
                        else
                            dbObj.ExecuteNonQuery(cmdObj, dbTrn);
                    }

                    // Only the INSERT text is built here. It is executed later, after the shared
                    // block binds @biFont and every text parameter. The trailing SELECT @@identity
                    // returns the new row's identity, which becomes iFieldId. bDefault is always
                    // written as 0 on insert, and iUniqueId comes from retValue at index 49.
                    sSqlText = string.Format(@"INSERT INTO cCore_VoucherFields{54} (iUniqueId,iVoucherType,bHeader,sFieldName,
                                            iMaxSize,sDefaultValue,iDisplayControlType,iCalenderType,
                                            iNoDecimal,bDefault,dMinimumValue,dMaximumValue,iMasterLink,sGroupName,
                                            sEntryValidation,sValidationMessage,sToolTip,sBannerText,sRegularExpression,
                                            sErrorMessage,sExternalTableName,sExternalValueMember,sExternalDisplayMember,
                                            sFilterCondition,sMandatoryFields,sVariableName,iFieldOrder,bHidden,bReadOnly,
                                            bMandatory,bInformationField,bSpellCheck,bAuditTrial,bNotAvailableForReports,
                                            bMergeField,bMassUpdate,bCannotBeExported,bCannotBeImported,iBehaviour,bWordWrap,
                                            iScrollBar,iColSpan,iRowSpan,iCharacterCasing,iTextAlign,biFont,iBackColor,
                                            bExternalModuleAttached,bRuleAttached,iIntervalValue,iDebitAccount,iCreditAccount,iUnique, bClearDate) VALUES ({49},{0},{1},{2},
                                            {3},{4},{5},{6},{7},{8},{9},{10},{11},{12},{13},{14},{15},{16},
                                            {17},{18},{19},{20},{21},{22},{23},{24},{25},{26},{27},{28},{29},
                                            {30},{31},{32},{33},{34},{35},{36},{37},{38},{39},{40},{41},{42},{43},{44},{45},
                                            {46},{47},{48},{50},{51},{52},{53});SELECT @@identity"
                                                , m_VoucherFlds.iVoucherType
                                                , m_VoucherFlds.bBody == true ? 0 : 1
                                                , "@sFieldName"
                                                , m_VoucherFlds.iMaxSize
                                                , "@sDefaultValue"
                                                , m_VoucherFlds.iDisplayControlType
                                                , m_VoucherFlds.iCalenderType
                                                , m_VoucherFlds.iNoDecimal
                                                , 0//default value of blnDefault=false
                                                , m_VoucherFlds.dMinimumValue
                                                , m_VoucherFlds.dMaximumValue
                                                , m_VoucherFlds.iMasterLink
                                                , "@sGroupName"
                                                , "@sEntryValidation"
                                                , "@sValidationMessage"
                                                , "@sToolTip"
                                                , "@sBannerText"
                                                , "@sRegularExpression"
                                                , "@sErrorMessage"
                                                , "@sExternalTableName"
                                                , "@sExternalValueMember"
                                                , "@sExternalDisplayMember"
                                                , "@sFilterCondition"
                                                , "@sMandatoryFields"
                                                , "@sVariableName"
                                                , m_VoucherFlds.iFieldOrder
                                                , m_VoucherFlds.bHidden == true ? 1 : 0
                                                , m_VoucherFlds.bReadOnly == true ? 1 : 0
                                                , m_VoucherFlds.bMandatory == true ? 1 : 0
                                                , m_VoucherFlds.bInformationField == true ? 1 : 0
                                                , m_VoucherFlds.bSpellCheck == true ? 1 : 0
                                                , m_VoucherFlds.bAuditTrial == true ? 1 : 0
                                                , m_VoucherFlds.bNotAvailableForReports == true ? 1 : 0
                                                , m_VoucherFlds.bMergeField == true ? 1 : 0
                                                , m_VoucherFlds.bMassUpdate == true ? 1 : 0
                                                , m_VoucherFlds.bCannotBeExported == true ? 1 : 0
                                                , m_VoucherFlds.bCannotBeImported == true ? 1 : 0
                                                , m_VoucherFlds.iBehaviour
                                                , m_VoucherFlds.bWordWrap == true ? 1 : 0
                                                , m_VoucherFlds.iScrollBar
                                                , m_VoucherFlds.iColSpan
                                                , m_VoucherFlds.iRowSpan
                                                , m_VoucherFlds.iCharacterCasing
                                                , m_VoucherFlds.iTextAlign
                                                , "@biFont"
                                                , m_VoucherFlds.iBackColor
                                                , m_VoucherFlds.bExternalModuleAttached == true ? 1 : 0
                                                , m_VoucherFlds.bRuleAttached == true ? 1 : 0
                                                , m_VoucherFlds.iIntervalValue
                                                , retValue
                                                , m_VoucherFlds.iDebitAccount
                                                , m_VoucherFlds.iCreditAccount
                                                , m_VoucherFlds.iUnique
                                                , m_VoucherFlds.bClearDate == true ? 1 : 0
                                                , suffix);

                }
                else if (!blnInsReq)
                {
                    // On update the column is reshaped only when the data type id changed and the
                    // old and new SQL types differ, compared case-insensitively. An empty
                    // sColumnFromType skips the change entirely.
                    if (m_VoucherFlds.iPrevDataTypeId != m_VoucherFlds.iDataTypeId)
                    {
                        if (!String.IsNullOrEmpty(m_VoucherFlds.sColumnFromType) && String.Compare(m_VoucherFlds.sColumnFromType, m_VoucherFlds.sColumnToType, true) != 0)
                        {
                            //DataType has been changed so move header values to Collections to update Data
                            switch ((MasterDataType)m_VoucherFlds.iPrevDataTypeId)
                            {
                                // Date values are stored as numbers, so they cannot be altered in
                                // place. They are read out, the column is dropped and re-added
                                // with the new type, and then the rows are written back as
                                // formatted text.
                                case MasterDataType.Date:      //Date
                                    xValues = new ArrayList();

                                    // Reads the row key, iBodyId or iHeaderId, together with the
                                    // old value, so each converted value can be written back to
                                    // the same row.
                                    sSqlText = string.Format("SELECT {0},{1} FROM {2} with (ReadUncommitted) ", m_VoucherFlds.bBody ? "iBodyId" : "iHeaderId", QuoteFieldIdentifier(m_VoucherFlds.sFieldName), tableName);

                                    cmdObj = dbObj.GetSqlStringCommand(sSqlText);
                                    if (isMemoryDB)
                                        Reader = dbObj.ExecuteReader(cmdObj);
                                    else
                                        Reader = dbObj.ExecuteReader(cmdObj, dbTrn);
                                    cmdObj.CommandTimeout = 0;
                                    while (Reader.Read())
                                    {
                                        xVal = new IdNamePair();
                                        xVal.ID = Convert.ToInt32(Reader[0]);
                                        long lTime = Convert.ToInt64(Reader[1]);
                                        // A stored 0 is written back as today's date in the
                                        // caller's full date-time pattern instead of being
                                        // converted through IntToDate.
                                        if (lTime == 0)
                                        {
                                            xVal.Name = System.DateTime.Today.ToString(m_VoucherFlds.InfoDateTimeFormat.FullDateTimePattern);
                                        }
                                        else
                                            xVal.Name = new Date().IntToDate((int)lTime).ToString(m_VoucherFlds.InfoDateTimeFormat.FullDateTimePattern);
                                        xValues.Add(xVal);
                                    }
                                    // The reader must be closed before the ALTER statements run on
                                    // the same connection. A second command cannot run while this
                                    // reader is open.
                                    Reader.Close();

                                    // The drop is guarded by an existence check, so a column that
                                    // is already missing does not make the ALTER fail.
                                    sSqlText = String.Format("select COUNT(1) from INFORMATION_SCHEMA.COLUMNS where TABLE_NAME like '{0}' and COLUMN_NAME like @sFieldName", tableName);
                                    cmdObj = dbObj.GetSqlStringCommand(sSqlText);
                                    AddTextParameter(dbObj, cmdObj, "@sFieldName", m_VoucherFlds.sFieldName);
                                    if (Convert.ToInt32(dbObj.ExecuteScalar(cmdObj)) > 0)
                                    {
                                        sSqlText = String.Format("ALTER TABLE {0} DROP COLUMN {1}", tableName, QuoteFieldIdentifier(m_VoucherFlds.sFieldName));
                                        cmdObj = dbObj.GetSqlStringCommand(sSqlText);
                                        if (isMemoryDB)
                                            dbObj.ExecuteNonQuery(cmdObj);
                                        else
                                            dbObj.ExecuteNonQuery(cmdObj, dbTrn);
                                    }

                                    // The column is re-added empty with the new type. The values
                                    // collected above are the only copy of the old data from this
                                    // point on.
                                    sSqlText = String.Format("ALTER TABLE {0} ADD {1} {2}", tableName, QuoteFieldIdentifier(m_VoucherFlds.sFieldName), m_VoucherFlds.sColumnToType);
                                    cmdObj = dbObj.GetSqlStringCommand(sSqlText);
                                    if (isMemoryDB)
                                        dbObj.ExecuteNonQuery(cmdObj);
                                    else
                                        dbObj.ExecuteNonQuery(cmdObj, dbTrn);
                                    //Insert the values back to the table
                                    for (iRow = 0; iRow < xValues.Count; iRow++)
                                    {
                                        xVal = (IdNamePair)xValues[iRow];
                                        // Each saved value is written back as a quoted literal
                                        // keyed by the row id. For example, row 17 gets UPDATE …
                                        // SET [Field]='<formatted date>' WHERE iHeaderId=17.
                                        sSqlText = String.Format("UPDATE {0} SET {1}='{2}' WHERE {3}={4}", tableName, QuoteFieldIdentifier(m_VoucherFlds.sFieldName), xVal.Name, m_VoucherFlds.bBody ? "iBodyId" : "iHeaderId", xVal.ID);
                                        cmdObj = dbObj.GetSqlStringCommand(sSqlText);
                                        if (isMemoryDB)
                                            dbObj.ExecuteNonQuery(cmdObj);
                                        else
                                            dbObj.ExecuteNonQuery(cmdObj, dbTrn);
                                    }

                                    break;

                                // DateTime follows the same read, drop, re-add and write-back
                                // sequence as Date. The differences are that values are read as
                                // Int32 and converted with Date(iTime, m_objCalType).
                                case MasterDataType.DateTime:      //DateTime
                                    xValues = new ArrayList();

                                    sSqlText = string.Format("SELECT {0},{1} FROM {2} with (ReadUncommitted) ", m_VoucherFlds.bBody ? "iBodyId" : "iHeaderId", QuoteFieldIdentifier(m_VoucherFlds.sFieldName), tableName);

                                    cmdObj = dbObj.GetSqlStringCommand(sSqlText);
                                    if (isMemoryDB)
                                        Reader = dbObj.ExecuteReader(cmdObj);
                                    else
                                        Reader = dbObj.ExecuteReader(cmdObj, dbTrn);
                                    while (Reader.Read())
                                    {
                                        xVal = new IdNamePair();
                                        xVal.ID = Convert.ToInt32(Reader[0]);
                                        int iTime = Convert.ToInt32(Reader[1]);
                                        // A stored 0 becomes today's date in the calendar type
                                        // held in m_objCalType. Non-zero values are converted in
                                        // that same calendar.
                                        if (iTime == 0)
                                        {
                                            xVal.Name = (new Date()).GetToday(m_objCalType).ToString();
                                        }
                                        else
                                            xVal.Name = (new Date(iTime, m_objCalType)).ToString();
                                        xValues.Add(xVal);
                                    }
                                    Reader.Close();

                                    sSqlText = String.Format("select COUNT(1) from INFORMATION_SCHEMA.COLUMNS where TABLE_NAME like '{0}' and COLUMN_NAME like @sFieldName", tableName);
                                    cmdObj = dbObj.GetSqlStringCommand(sSqlText);
                                    AddTextParameter(dbObj, cmdObj, "@sFieldName", m_VoucherFlds.sFieldName);
                                    if (Convert.ToInt32(dbObj.ExecuteScalar(cmdObj)) > 0)
                                    {
                                        sSqlText = String.Format("ALTER TABLE {0} DROP COLUMN {1}", tableName, QuoteFieldIdentifier(m_VoucherFlds.sFieldName));
                                        cmdObj = dbObj.GetSqlStringCommand(sSqlText);
                                        if (isMemoryDB)
                                            dbObj.ExecuteNonQuery(cmdObj);
                                        else
                                            dbObj.ExecuteNonQuery(cmdObj, dbTrn);
                                    }

                                    sSqlText = String.Format("ALTER TABLE {0} ADD {1} {2}", tableName, QuoteFieldIdentifier(m_VoucherFlds.sFieldName), m_VoucherFlds.sColumnToType);
                                    cmdObj = dbObj.GetSqlStringCommand(sSqlText);
                                    if (isMemoryDB)
                                        dbObj.ExecuteNonQuery(cmdObj);
                                    else
                                        dbObj.ExecuteNonQuery(cmdObj, dbTrn);

                                    for (iRow = 0; iRow < xValues.Count; iRow++)
                                    {
                                        xVal = (IdNamePair)xValues[iRow];
                                        sSqlText = String.Format("UPDATE {0} SET {1}='{2}' WHERE {3}={4}", tableName, QuoteFieldIdentifier(m_VoucherFlds.sFieldName), xVal.Name, m_VoucherFlds.bBody ? "iBodyId" : "iHeaderId", xVal.ID);
                                        cmdObj = dbObj.GetSqlStringCommand(sSqlText);
                                        if (isMemoryDB)
                                            dbObj.ExecuteNonQuery(cmdObj);
                                        else
                                            dbObj.ExecuteNonQuery(cmdObj, dbTrn);
                                    }

                                    break;

                                // Time values go through the same read, drop, re-add and
                                // write-back steps. Each stored integer is turned into text by
                                // FConvert.IntToStringTime, with no special case for 0.
                                case MasterDataType.Time:       //Time
                                    xValues = new ArrayList();

                                    sSqlText = string.Format("SELECT {0},{1} FROM {2} with (ReadUncommitted) ", m_VoucherFlds.bBody ? "iBodyId" : "iHeaderId", QuoteFieldIdentifier(m_VoucherFlds.sFieldName), tableName);
                                    cmdObj = dbObj.GetSqlStringCommand(sSqlText);
                                    if (isMemoryDB)
                                        Reader = dbObj.ExecuteReader(cmdObj);
                                    else
                                        Reader = dbObj.ExecuteReader(cmdObj, dbTrn);

                                    while (Reader.Read())
                                    {
                                        xVal = new IdNamePair();
                                        xVal.ID = Convert.ToInt32(Reader[0]);
                                        xVal.Name = FConvert.IntToStringTime(Convert.ToInt32(Reader[1]));
                                        xValues.Add(xVal);
                                    }
                                    Reader.Close();

                                    sSqlText = String.Format("select COUNT(1) from INFORMATION_SCHEMA.COLUMNS where TABLE_NAME like '{0}' and COLUMN_NAME like @sFieldName", tableName);
                                    cmdObj = dbObj.GetSqlStringCommand(sSqlText);
                                    AddTextParameter(dbObj, cmdObj, "@sFieldName", m_VoucherFlds.sFieldName);
                                    if (Convert.ToInt32(dbObj.ExecuteScalar(cmdObj)) > 0)
                                    {
                                        sSqlText = String.Format("ALTER TABLE {0} DROP COLUMN {1}", tableName, QuoteFieldIdentifier(m_VoucherFlds.sFieldName));
                                        cmdObj = dbObj.GetSqlStringCommand(sSqlText);
                                        if (isMemoryDB)
                                            dbObj.ExecuteNonQuery(cmdObj);
                                        else
                                            dbObj.ExecuteNonQuery(cmdObj, dbTrn);
                                    }

                                    sSqlText = String.Format("ALTER TABLE {0} ADD {1} {2}", tableName, QuoteFieldIdentifier(m_VoucherFlds.sFieldName), m_VoucherFlds.sColumnToType);
                                    cmdObj = dbObj.GetSqlStringCommand(sSqlText);
                                    if (isMemoryDB)
                                        dbObj.ExecuteNonQuery(cmdObj);
                                    else
                                        dbObj.ExecuteNonQuery(cmdObj, dbTrn);
                                    //Insert the values back to the field
                                    for (iRow = 0; iRow < xValues.Count; iRow++)
                                    {
                                        xVal = (IdNamePair)xValues[iRow];
                                        sSqlText = String.Format("UPDATE {0} SET {1}='{2}' WHERE {3}={4}", tableName, QuoteFieldIdentifier(m_VoucherFlds.sFieldName), xVal.Name, m_VoucherFlds.bBody ? "iBodyId" : "iHeaderId", xVal.ID);
                                        cmdObj = dbObj.GetSqlStringCommand(sSqlText);
                                        if (isMemoryDB)
                                            dbObj.ExecuteNonQuery(cmdObj);
                                        else
                                            dbObj.ExecuteNonQuery(cmdObj, dbTrn);
                                    }
                                    break;

                                // Any other previous type is changed in place with ALTER COLUMN,
                                // so SQL Server itself converts the existing values.
                                default:
                                    sSqlText = String.Format("ALTER TABLE {0} ALTER COLUMN {1} {2}", tableName, QuoteFieldIdentifier(m_VoucherFlds.sFieldName), m_VoucherFlds.sColumnToType);
                                    cmdObj = dbObj.GetSqlStringCommand(sSqlText);
                                    if (isMemoryDB)
                                        dbObj.ExecuteNonQuery(cmdObj);
                                    else
                                        dbObj.ExecuteNonQuery(cmdObj, dbTrn);
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // The data type id is unchanged but the SQL type text differs, for example
                        // after a size change. The column is altered in place, and an empty
                        // sColumnFromType skips this step.
                        if (!String.IsNullOrEmpty(m_VoucherFlds.sColumnFromType) && String.Compare(m_VoucherFlds.sColumnFromType, m_VoucherFlds.sColumnToType, true) != 0)
                        {
                            sSqlText = String.Format("ALTER TABLE {0} ALTER COLUMN {1} {2}", tableName, QuoteFieldIdentifier(m_VoucherFlds.sFieldName), m_VoucherFlds.sColumnToType);
                            cmdObj = dbObj.GetSqlStringCommand(sSqlText);
                            if (isMemoryDB)
                                dbObj.ExecuteNonQuery(cmdObj);
                            else
                                dbObj.ExecuteNonQuery(cmdObj, dbTrn);
                        }
                    }

                    // Empties the list once the write-back is done. The variable is reused later
                    // in the method, and only the insert path fills it again.
                    if (xValues != null)
                        xValues.Clear();

                    //UPDATING

                    sSqlText = string.Format(@"DECLARE @iId int
                                           SET @iId= " + FDataLayer.SQL_ISNULL("(SELECT  iFieldId FROM cCore_Fields  with (ReadUncommitted) WHERE (iFieldId>300000 AND sCaption={0} AND iDataTypeId={1} AND iModuleType=1))", "0") + @"
                                           IF(@iId=0)
                                           BEGIN
                                                SET @iId=" + FDataLayer.SQL_ISNULL("(SELECT MAX(iFieldId)+1 FROM cCore_Fields  with (ReadUncommitted) WHERE iFieldId>300000)", "0") + @"
                                                IF(@iId=0)
                                                SET @iId=300001
                                               INSERT INTO cCore_Fields(iFieldId,sCaption,iDataTypeId,iModuleType) VALUES (@iId,{0},{1},1)
                                            END                                                
                                            SELECT @iId"
                                                , "@sCaption"
                                                , m_VoucherFlds.iDataTypeId);

                    cmdObj = dbObj.GetSqlStringCommand(sSqlText);
                    AddTextParameter(dbObj, cmdObj, "@sCaption", m_VoucherFlds.sCaption);
                    // This caption id is only placed into the UPDATE text as iUniqueId.
                    // m_VoucherFlds.iUniqueId is not changed on this path.
                    if (isMemoryDB)
                        retValue = Convert.ToInt32(dbObj.ExecuteScalar(cmdObj));
                    else
                        retValue = Convert.ToInt32(dbObj.ExecuteScalar(cmdObj, dbTrn));

                    // Arguments passed as null format as empty strings, so {0}, {1}, {3}, {4},
                    // {10} and {27} vanish from the text. sFieldName is not updated, which is why
                    // @sFieldName is bound only on insert. The trailing SELECT returns the
                    // iFieldId literal, so retValue becomes that id even when no row matched the
                    // WHERE.
                    sSqlText = string.Format(@"UPDATE cCore_VoucherFields{55} SET {0}{1}
                                iUniqueId={2},{3}{4}iMaxSize={5},sDefaultValue={6},
                                iDisplayControlType={7},iCalenderType={8},iNoDecimal={9},{10}dMinimumValue={11},
                                dMaximumValue={12},iMasterLink={13},sGroupName={14},sEntryValidation={15},
                                sValidationMessage={16},sToolTip={17},sBannerText={18},sRegularExpression={19},
                                sErrorMessage={20},sExternalTableName={21},sExternalValueMember={22},
                                sExternalDisplayMember={23},sFilterCondition={24},sMandatoryFields={25},
                                sVariableName={26},{27}bHidden={28},bReadOnly={29},bMandatory={30},bInformationField={31},
                                bSpellCheck={32},bAuditTrial={33},bNotAvailableForReports={34},bMergeField={35},
                                bMassUpdate={36},bCannotBeExported={37},bCannotBeImported={38},iBehaviour={39},
                                bWordWrap={40},iScrollBar={41},iColSpan={42},iRowSpan={43},iCharacterCasing={44},
                                iTextAlign={45},biFont={46},iBackColor={47},bExternalModuleAttached={48},
                                bRuleAttached={49},iIntervalValue={50},iDebitAccount={52},iCreditAccount={53},iFieldOrder={56}, iUnique={57}, bClearDate = {58} WHERE iFieldId={51} AND iVoucherType = {54};SELECT {51}"
                    , null
                    , null
                    , retValue
                    , null
                    , null
                    , m_VoucherFlds.iMaxSize
                    , "@sDefaultValue"
                    , m_VoucherFlds.iDisplayControlType
                    , m_VoucherFlds.iCalenderType
                    , m_VoucherFlds.iNoDecimal
                    , null
                    , m_VoucherFlds.dMinimumValue
                    , m_VoucherFlds.dMaximumValue
                    , m_VoucherFlds.iMasterLink
                    , "@sGroupName"
                    , "@sEntryValidation"
                    , "@sValidationMessage"
                    , "@sToolTip"
                    , "@sBannerText"
                    , "@sRegularExpression"
                    , "@sErrorMessage"
                    , "@sExternalTableName"
                    , "@sExternalValueMember"
                    , "@sExternalDisplayMember"
                    , "@sFilterCondition"
                    , "@sMandatoryFields"
                    , "@sVariableName"
                    , null
                    , m_VoucherFlds.bHidden == true ? 1 : 0
                    , m_VoucherFlds.bReadOnly == true ? 1 : 0
                    , m_VoucherFlds.bMandatory == true ? 1 : 0
                    , m_VoucherFlds.bInformationField == true ? 1 : 0
                    , m_VoucherFlds.bSpellCheck == true ? 1 : 0
                    , m_VoucherFlds.bAuditTrial == true ? 1 : 0
                    , m_VoucherFlds.bNotAvailableForReports == true ? 1 : 0
                    , m_VoucherFlds.bMergeField == true ? 1 : 0
                    , m_VoucherFlds.bMassUpdate == true ? 1 : 0
                    , m_VoucherFlds.bCannotBeExported == true ? 1 : 0
                    , m_VoucherFlds.bCannotBeImported == true ? 1 : 0
                    , m_VoucherFlds.iBehaviour
                    , m_VoucherFlds.bWordWrap == true ? 1 : 0
                    , m_VoucherFlds.iScrollBar
                    , m_VoucherFlds.iColSpan
                    , m_VoucherFlds.iRowSpan
                    , m_VoucherFlds.iCharacterCasing
                    , m_VoucherFlds.iTextAlign
                    , "@biFont"
                    , m_VoucherFlds.iBackColor
                    , m_VoucherFlds.bExternalModuleAttached == true ? 1 : 0
                    , m_VoucherFlds.bRuleAttached == true ? 1 : 0
                    , m_VoucherFlds.iIntervalValue
                    , m_VoucherFlds.iFieldId
                    , m_VoucherFlds.iDebitAccount
                    , m_VoucherFlds.iCreditAccount
                    , m_VoucherFlds.iVoucherType
                    , suffix
                    , m_VoucherFlds.iFieldOrder
                    , m_VoucherFlds.iUnique
                    , m_VoucherFlds.bClearDate==true?1:0);
                }

                // Both branches end with sSqlText holding either the INSERT or the UPDATE.
                // Parameters are bound once here for whichever statement was built.
                cmdObj = dbObj.GetSqlStringCommand(sSqlText);
                // The font is bound as binary for both statements. The other text parameters are
                // added even when unused; for example, the UPDATE has no @sFieldName, which is why
                // that one is added only on insert.
                dbObj.AddInParameter(cmdObj, "@biFont", DbType.Binary, m_VoucherFlds.biFont);
                if (blnInsReq)
                    AddTextParameter(dbObj, cmdObj, "@sFieldName", m_VoucherFlds.sFieldName);
                AddTextParameter(dbObj, cmdObj, "@sDefaultValue", m_VoucherFlds.sDefaultValue);
                AddTextParameter(dbObj, cmdObj, "@sGroupName", m_VoucherFlds.sGroupName);
                AddTextParameter(dbObj, cmdObj, "@sEntryValidation", m_VoucherFlds.sEntryValidation);
                AddTextParameter(dbObj, cmdObj, "@sValidationMessage", m_VoucherFlds.sValidationMessage);
                AddTextParameter(dbObj, cmdObj, "@sToolTip", m_VoucherFlds.sToolTip);
                AddTextParameter(dbObj, cmdObj, "@sBannerText", m_VoucherFlds.sBannerText);
                AddTextParameter(dbObj, cmdObj, "@sRegularExpression", m_VoucherFlds.sRegularExpression);
                AddTextParameter(dbObj, cmdObj, "@sErrorMessage", m_VoucherFlds.sErrorMessage);
                AddTextParameter(dbObj, cmdObj, "@sExternalTableName", m_VoucherFlds.sExternalTableName);
                AddTextParameter(dbObj, cmdObj, "@sExternalValueMember", m_VoucherFlds.sExternalValueMember);
                AddTextParameter(dbObj, cmdObj, "@sExternalDisplayMember", m_VoucherFlds.sExternalDisplayMember);
                AddTextParameter(dbObj, cmdObj, "@sFilterCondition", m_VoucherFlds.sFilterCondition);
                AddTextParameter(dbObj, cmdObj, "@sMandatoryFields", m_VoucherFlds.sMandatoryFields);
                AddTextParameter(dbObj, cmdObj, "@sVariableName", m_VoucherFlds.sVariableName);
                // For an insert this is the new identity, and for an update it is the existing
                // field id. It is written back to the caller's object, and the child rows below
                // key on it.
                if (isMemoryDB)
                    m_VoucherFlds.iFieldId = retValue = Convert.ToInt32(dbObj.ExecuteScalar(cmdObj));
                else
                    m_VoucherFlds.iFieldId = retValue = Convert.ToInt32(dbObj.ExecuteScalar(cmdObj, dbTrn));

                cmdObj.CommandTimeout = 0;
                // Only new header fields of type Photo or Attachment get extra storage in the
                // voucher documents table tCore_Docs{type}{suffix}.
                if ((!m_VoucherFlds.bBody) && (blnInsReq))
                {
                    if (m_VoucherFlds.iDataTypeId == (int)MasterDataType.Photo || m_VoucherFlds.iDataTypeId == (int)MasterDataType.Attachment)
                    {
                        // The value column is varchar(200) when m_bMongoEnable is set and
                        // VARBINARY(MAX) otherwise.
                        if (m_bMongoEnable)
                            sSqlText = String.Format("ALTER TABLE {0} ADD {1} varchar(200)", String.Format("tCore_Docs{0}{1}", m_VoucherFlds.iVoucherType,suffix), QuoteFieldIdentifier(m_VoucherFlds.sFieldName));
                        else
                            sSqlText = String.Format("ALTER TABLE {0} ADD {1} VARBINARY(MAX)", String.Format("tCore_Docs{0}{1}", m_VoucherFlds.iVoucherType, suffix), QuoteFieldIdentifier(m_VoucherFlds.sFieldName));
                        cmdObj = dbObj.GetSqlStringCommand(sSqlText);
                        if (isMemoryDB)
                            dbObj.ExecuteNonQuery(cmdObj);
                        else
                            dbObj.ExecuteNonQuery(cmdObj, dbTrn);
                        // A companion nVARCHAR(100) column is named after the field plus "File". A
                        // field named Img therefore gets both [Img] and [ImgFile].
                        sSqlText = String.Format("ALTER TABLE {0} ADD {1} nVARCHAR(100)", String.Format("tCore_Docs{0}{1}", m_VoucherFlds.iVoucherType, suffix), QuoteFieldIdentifier(String.Concat(m_VoucherFlds.sFieldName, "File")));
                        cmdObj = dbObj.GetSqlStringCommand(sSqlText);
                        if (isMemoryDB)
                            dbObj.ExecuteNonQuery(cmdObj);
                        else
                            dbObj.ExecuteNonQuery(cmdObj, dbTrn);
                    }
                }

                // A zero id means the field row was not saved, so the transaction is rolled back
                // and none of the child rows are written.
                if (retValue == 0)
                {
                    dbTrn.Rollback();
                }
                else
                {

                    // On update the existing increment-series and external-module rows for this
                    // field (link type 7) are deleted first. The inserts below then replace them
                    // rather than adding to them.
                    if (!blnInsReq)
                    {
                        sSqlText = string.Format("DELETE FROM cCore_VoucherFieldIncrement{0} WHERE (iLinkType=7 AND iFieldId={1})", suffix, m_VoucherFlds.iFieldId);
                        cmdObj = dbObj.GetSqlStringCommand(sSqlText);
                        if (isMemoryDB)
                            dbObj.ExecuteNonQuery(cmdObj);
                        else
                            dbObj.ExecuteNonQuery(cmdObj, dbTrn);

                        sSqlText = string.Format("DELETE FROM cCore_ExternalModule WHERE (iLinkType=7 AND iLinkTypeId={0})", m_VoucherFlds.iFieldId);
                        cmdObj = dbObj.GetSqlStringCommand(sSqlText);
                        if (isMemoryDB)
                            dbObj.ExecuteNonQuery(cmdObj);
                        else
                            dbObj.ExecuteNonQuery(cmdObj, dbTrn);
                    }
                    else
                    {
                        // For a new field, every view of the voucher type gets a copy of the
                        // field. The view ids are read first, inside the transaction.
                        sSqlText = string.Format("SELECT iViewId FROM cCore_VoucherViews{0}  with (ReadUncommitted) WHERE iVoucherType={1}", suffix, m_VoucherFlds.iVoucherType);
                        cmdObj = dbObj.GetSqlStringCommand(sSqlText);
                        if (isMemoryDB)
                            Reader = dbObj.ExecuteReader(cmdObj);
                        else
                            Reader = dbObj.ExecuteReader(cmdObj, dbTrn);
                        // Combines a header/body flag with the field id. For example, iFieldId 42
                        // on a header gives 0x4000000 | 42 = 67108906, and on a body it gives
                        // 0x1000000 | 42 = 16777258. This combined value is stored as iFieldId in
                        // each view-field row.
                        m_VoucherFlds.iMasterTypeId = (m_VoucherFlds.bBody ? 0x1000000 : 0x4000000) | m_VoucherFlds.iFieldId;

                        while (Reader.Read())
                        {
                            if (xValues == null)
                                xValues = new ArrayList();

                            xValues.Add(Convert.ToInt32(Reader["iViewId"]));
                        }

                        Reader.Close();

                        int[] ViewFieldIds = null;

                        // One order value is fetched per view. ViewFieldIds[i] is later paired
                        // with viewIdVal[i], so both arrays follow the order of the view ids read
                        // above.
                        if (xValues != null && xValues.Count > 0)
                            ViewFieldIds = GetFieldOrderId((int[])xValues.ToArray(typeof(int)), iComp);

                        if (xValues != null && xValues.Count > 0)
                        {
                            // The view ids are copied out and the list is cleared. The list is
                            // then reused to collect the identities of the new view-field rows,
                            // which the external-module loop needs.
                            viewIdVal = (int[])xValues.ToArray(typeof(int));
                            xValues.Clear();
                            for (iRow = 0; iRow < viewIdVal.Length; iRow++)
                            {
                                // The {14} argument is null and formats as nothing, so {15}
                                // supplies the value for the iMasterTypeId column. That value is
                                // iMasterLink clamped to be at least 0, while the iFieldId column
                                // receives the combined id built above.
                                sSqlText = string.Format(@"INSERT INTO cCore_VoucherViewFields{37} (iViewId,iFieldOrder,iFieldId,sCaption,
                                                   iFieldBehaviour,iDataTypeId,iMaxSize,sDefaultValue,iDisplayControlType,
                                                   iCalenderType,iNoDecimal,bDefault,dMinimumValue,dMaximumValue,
                                                   iMasterTypeId,sPreload,sRestrictFormula,iRoundOff,sRestrictMessage,
                                                   iApportion,sGroupName,sEntryValidation,sValidationMessage,sToolTip,sBannerText,
                                                   sRegularExpression,sErrorMessage,iColSpan,iRowSpan,iCharacterCasing,
                                                   iTextAlign,biFont,iBackColor,bExternalModuleAttached,bRuleAttached) VALUES 
                                                   ({0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12},{13},{14}{15},
                                                   {16},{17},{18},{19},{20},{21},{22},{23},{24},{25},{26}
                                                   ,{27},{28},{29},{30},{31},{32},{33},{34},{35});SELECT @@IDENTITY", viewIdVal[iRow]
                                                                            , ViewFieldIds[iRow]
                                                                            , m_VoucherFlds.iMasterTypeId
                                                                            , "@sCaption"
                                                                            , m_VoucherFlds.iFieldBehaviour
                                                                            , m_VoucherFlds.iDataTypeId
                                                                            , m_VoucherFlds.iMaxSize
                                                                            , "@sDefaultValue"
                                                                            , m_VoucherFlds.iDisplayControlType
                                                                            , m_VoucherFlds.iCalenderType
                                                                            , m_VoucherFlds.iNoDecimal
                                                                            , m_VoucherFlds.bDefault == true ? 1 : 0
                                                                            , m_VoucherFlds.dMinimumValue
                                                                            , m_VoucherFlds.dMaximumValue
                                                                            , null
                                                                            , m_VoucherFlds.iMasterLink < 0 ? 0 : m_VoucherFlds.iMasterLink
                                                                            , "@sPreload"
                                                                            , "@sRestrictFormula"
                                                                            , m_VoucherFlds.iRoundOff
                                                                            , "@sRestrictMessage"
                                                                            , m_VoucherFlds.iApportion
                                                                            , "@sGroupName"
                                                                            , "@sEntryValidation"
                                                                            , "@sValidationMessage"
                                                                            , "@sToolTip"
                                                                            , "@sBannerText"
                                                                            , "@sRegularExpression"
                                                                            , "@sErrorMessage"
                                                                            , m_VoucherFlds.iColSpan
                                                                            , m_VoucherFlds.iRowSpan
                                                                            , m_VoucherFlds.iCharacterCasing
                                                                            , m_VoucherFlds.iTextAlign
                                                                            , "@biFont"
                                                                            , m_VoucherFlds.iBackColor
                                                                            , m_VoucherFlds.bExternalModuleAttached == true ? 1 : 0
                                                                            , m_VoucherFlds.bRuleAttached == true ? 1 : 0
                                                                            , m_VoucherFlds.bBody == true ? 1 : 0, suffix);
                                cmdObj = dbObj.GetSqlStringCommand(sSqlText);
                                // A null font becomes an empty byte array for view fields, so the
                                // binary parameter always has a value here.
                                dbObj.AddInParameter(cmdObj, "@biFont", DbType.Binary, m_VoucherFlds.biFont == null ? new byte[0] : m_VoucherFlds.biFont);
                                AddTextParameter(dbObj, cmdObj, "@sCaption", m_VoucherFlds.sCaption);
                                AddTextParameter(dbObj, cmdObj, "@sDefaultValue", m_VoucherFlds.sDefaultValue);
                                AddTextParameter(dbObj, cmdObj, "@sPreload", m_VoucherFlds.sPreload);
                                AddTextParameter(dbObj, cmdObj, "@sRestrictFormula", m_VoucherFlds.sRestrictFormula);
                                AddTextParameter(dbObj, cmdObj, "@sRestrictMessage", m_VoucherFlds.sRestrictMessage);
                                AddTextParameter(dbObj, cmdObj, "@sGroupName", m_VoucherFlds.sGroupName);
                                AddTextParameter(dbObj, cmdObj, "@sEntryValidation", m_VoucherFlds.sEntryValidation);
                                AddTextParameter(dbObj, cmdObj, "@sValidationMessage", m_VoucherFlds.sValidationMessage);
                                AddTextParameter(dbObj, cmdObj, "@sToolTip", m_VoucherFlds.sToolTip);
                                AddTextParameter(dbObj, cmdObj, "@sBannerText", m_VoucherFlds.sBannerText);
                                AddTextParameter(dbObj, cmdObj, "@sRegularExpression", m_VoucherFlds.sRegularExpression);
                                AddTextParameter(dbObj, cmdObj, "@sErrorMessage", m_VoucherFlds.sErrorMessage);
                                // Each SELECT @@IDENTITY result is the new view-field row id.
                                // These ids are later used to attach external modules to every
                                // view copy.
                                if (isMemoryDB)
                                    xValues.Add(Convert.ToInt32(dbObj.ExecuteScalar(cmdObj)));
                                else
                                    xValues.Add(Convert.ToInt32(dbObj.ExecuteScalar(cmdObj, dbTrn)));
                            }
                        }
                    }

                    // Increment-series rows are written for both insert and update, with link type
                    // 7. On update the old rows were deleted above, so the saved set matches the
                    // caller's array exactly.
                    if (m_VoucherFlds.IncrementalSeries != null && m_VoucherFlds.IncrementalSeries.Length != 0)
                    {
                        for (iRow = 0; iRow < m_VoucherFlds.IncrementalSeries.Length; iRow++)
                        {

                            sSqlText = string.Format("INSERT INTO cCore_VoucherFieldIncrement{7} (iFieldId,iSeq,iType,sField,iStartPos,iNumChars,iLinkType) VALUES ({0},{1},{2},{3},{4},{5},{6})", m_VoucherFlds.iFieldId, m_VoucherFlds.IncrementalSeries[iRow].Sequence, m_VoucherFlds.IncrementalSeries[iRow].Type, m_VoucherFlds.IncrementalSeries[iRow].FieldValue, m_VoucherFlds.IncrementalSeries[iRow].StartPosition, m_VoucherFlds.IncrementalSeries[iRow].NumberOfChars, 7, suffix);
                            cmdObj = dbObj.GetSqlStringCommand(sSqlText);
                            if (isMemoryDB)
                                dbObj.ExecuteNonQuery(cmdObj);
                            else
                                dbObj.ExecuteNonQuery(cmdObj, dbTrn);
                        }
                    }

                    // Each non-null external module is stored against the field with link type 7,
                    // and its calling order is its 1-based position in the caller's array.
                    if (m_VoucherFlds.ArrExternalModules != null && m_VoucherFlds.ArrExternalModules.Length != 0)
                    {
                        for (iRow = 0; iRow < m_VoucherFlds.ArrExternalModules.Length; iRow++)
                        {
                            if (m_VoucherFlds.ArrExternalModules[iRow] != null)
                            {
                                sSqlText = string.Format(" INSERT INTO cCore_ExternalModule (iOnEvent,sButton,iModuleType,sModuleName,sClassName,sFunctionName,iCallingOrder,iLinkType,iLinkTypeId) VALUES ({0},@sButton,{1},@sModuleName,@sClassName,@sFunctionName,{2},{3},{4})", m_VoucherFlds.ArrExternalModules[iRow].OnEvent, m_VoucherFlds.ArrExternalModules[iRow].ModuleType, iRow + 1, 7, m_VoucherFlds.iFieldId);
                                cmdObj = dbObj.GetSqlStringCommand(sSqlText);
                                AddTextParameter(dbObj, cmdObj, "@sButton", m_VoucherFlds.ArrExternalModules[iRow].ButtonCaption);
                                AddTextParameter(dbObj, cmdObj, "@sModuleName", m_VoucherFlds.ArrExternalModules[iRow].ModuleName);
                                AddTextParameter(dbObj, cmdObj, "@sClassName", m_VoucherFlds.ArrExternalModules[iRow].ClassName);
                                AddTextParameter(dbObj, cmdObj, "@sFunctionName", m_VoucherFlds.ArrExternalModules[iRow].FunctionName);
                                if (isMemoryDB)
                                    dbObj.ExecuteNonQuery(cmdObj);
                                else
                                    dbObj.ExecuteNonQuery(cmdObj, dbTrn);

                                // On insert only, each module is also copied to every new
                                // view-field row with link type 8, keyed by the identities
                                // collected above.
                                if (blnInsReq && xValues != null)
                                {
                                    if (xValues.Count > 0)
                                    {
                                        for (iVal = 0; iVal < xValues.Count; iVal++)
                                        {
                                            sSqlText = string.Format(" INSERT INTO cCore_ExternalModule (iOnEvent,sButton,iModuleType,sModuleName,sClassName,sFunctionName,iCallingOrder,iLinkType,iLinkTypeId) VALUES ({0},@sButton,{1},@sModuleName,@sClassName,@sFunctionName,{2},{3},{4})", m_VoucherFlds.ArrExternalModules[iRow].OnEvent, m_VoucherFlds.ArrExternalModules[iRow].ModuleType, iVal + 1, 8, (int)xValues[iVal]);
                                            cmdObj = dbObj.GetSqlStringCommand(sSqlText);
                                            AddTextParameter(dbObj, cmdObj, "@sButton", m_VoucherFlds.ArrExternalModules[iRow].ButtonCaption);
                                            AddTextParameter(dbObj, cmdObj, "@sModuleName", m_VoucherFlds.ArrExternalModules[iRow].ModuleName);
                                            AddTextParameter(dbObj, cmdObj, "@sClassName", m_VoucherFlds.ArrExternalModules[iRow].ClassName);
                                            AddTextParameter(dbObj, cmdObj, "@sFunctionName", m_VoucherFlds.ArrExternalModules[iRow].FunctionName);
                                            if (isMemoryDB)
                                                dbObj.ExecuteNonQuery(cmdObj);
                                            else
                                                dbObj.ExecuteNonQuery(cmdObj, dbTrn);
                                        }

                                    }
                                }
                            }
                        }
                    }

                    // On update the field's filter conditions are removed first, so the inserts
                    // below replace them instead of appending to them.
                    if (!blnInsReq)
                    {
                        sSqlText = string.Format("Delete from cCore_VoucherFilterConditionDetails{0} where iField = {1}", suffix, m_VoucherFlds.iFieldId);
                        cmdObj = dbObj.GetSqlStringCommand(sSqlText);
                        if (isMemoryDB)
                            dbObj.ExecuteNonQuery(cmdObj);
                        else
                            dbObj.ExecuteNonQuery(cmdObj, dbTrn);
                    }

                    if (m_VoucherFlds.ArrFilterCriteria != null && m_VoucherFlds.ArrFilterCriteria.Length != 0)
                    {
                        for (int iIndex = 0; iIndex < m_VoucherFlds.ArrFilterCriteria.Length; iIndex++)
                        {
                            // Criteria with an empty FilterOnColumn are skipped.
                            if (!string.IsNullOrEmpty(m_VoucherFlds.ArrFilterCriteria[iIndex].FilterOnColumn))
                            {
                                // A positive FilterFieldID overrides the stored FilterField text
                                // with the id as a string. For example, FilterFieldID 15 stores
                                // "15", and 0 keeps the existing FilterField.
                                m_VoucherFlds.ArrFilterCriteria[iIndex].FilterField = m_VoucherFlds.ArrFilterCriteria[iIndex].FilterFieldID > 0 ?
                                                                                      m_VoucherFlds.ArrFilterCriteria[iIndex].FilterFieldID.ToString() :
                                                                                      m_VoucherFlds.ArrFilterCriteria[iIndex].FilterField;

                                // The insert relies on the table's column order, because no column
                                // list is given. The three text values go in as parameters.
                                sSqlText = string.Format(@"insert into cCore_VoucherFilterConditionDetails{8} 
                            values({0},{1},{2},{3},{4},{5},{6},{7})", m_VoucherFlds.iFieldId, m_VoucherFlds.ArrFilterCriteria[iIndex].FilterOnColumnValue, "@sFilterOnColumn", m_VoucherFlds.ArrFilterCriteria[iIndex].OperatorID, m_VoucherFlds.ArrFilterCriteria[iIndex].CompareWith, "@sFilterField", "@sLinkField", m_VoucherFlds.ArrFilterCriteria[iIndex].Conjunction, suffix);
                                cmdObj = dbObj.GetSqlStringCommand(sSqlText);
                                AddTextParameter(dbObj, cmdObj, "@sFilterOnColumn", m_VoucherFlds.ArrFilterCriteria[iIndex].FilterOnColumn);
                                AddTextParameter(dbObj, cmdObj, "@sFilterField", m_VoucherFlds.ArrFilterCriteria[iIndex].FilterField);
                                AddTextParameter(dbObj, cmdObj, "@sLinkField", m_VoucherFlds.ArrFilterCriteria[iIndex].LinkField);
                                if (isMemoryDB)
                                    dbObj.ExecuteNonQuery(cmdObj);
                                else
                                    dbObj.ExecuteNonQuery(cmdObj, dbTrn);
                            }
                        }
                    }
                    // This commit ends the transactional part. The rule, language and data-view
                    // steps below run afterwards, so their effects are not covered by this
                    // transaction.
                    if (!isMemoryDB)
                        dbTrn.Commit();

                    // Rules are saved only after the field id is known and committed.
                    SaveMasterRules(m_VoucherFlds, null, 0, iComp);

                    // To Save Alt Lang
                    if (m_VoucherFlds.iAltLanguageId > 0)
                        SaveFieldLanguage(m_VoucherFlds.iUniqueId, m_VoucherFlds.iAltLanguageId, m_VoucherFlds.sAlias, dbObj, iComp);

                    // The data view is rebuilt last, after the table columns and field rows have
                    // been committed.
                    CreateTranDataView(dbObj, iComp);
                }
            }
            catch (Exception e)
            {
                // The error is appended to VoucherWizard.txt, and its message is kept in
                // m_strCatchException for the caller to read.
                FConvert.LogFile("VoucherWizard.txt", String.Format("Save voucher fields:\t{0}\t{1}", DateTime.Now, e.Message));
                m_strCatchException = e.Message;
                // Rolls back only when a transaction was started and still has a connection. An
                // already-completed transaction reports no connection, so it is not rolled back
                // twice.
                if (!isMemoryDB && dbTrn != null && dbTrn.Connection != null)
                    dbTrn.Rollback();
                retValue = 0;
            }
            finally
            {
                // Closes the connection on every exit from the try, including the early returns
                // after a duplicate is found.
                if ((dbCon != null) && (dbCon.State == ConnectionState.Open))
                    dbCon.Close();
            }

            // Drops this company's cached document-field entries so the next read reloads them.
            // The i-- after RemoveAt revisits the same index: if entries 2 and 3 both match,
            // removing 2 shifts old 3 into 2, and the loop checks it next.
            for (int i = 0; i < m_lstAllDocFlds.Count; i++)
            {
                if (m_lstAllDocFlds[i].ID == iComp)
                    m_lstAllDocFlds.RemoveAt(i--);
            }

            // Evicts this company's cached document settings in the same way, with the same index
            // correction after each removal.
            for (int i = 0; i < m_lstAllDocSettings.Count; i++)
            {
                if (m_lstAllDocSettings[i].ID == iComp)
                    m_lstAllDocSettings.RemoveAt(i--);
            }

            return retValue;
        }

        /// <summary>
        /// Wraps a column name in square brackets and doubles any ']' inside it, so "a]b" becomes
        /// "[a]]b]" and cannot end the quoted name early. A null name throws.
        /// </summary>
        private static string QuoteFieldIdentifier(string sName)
        {
            return "[" + sName.Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Binds a value as a string input parameter. Convert.ToString turns null into an empty
        /// string, so a missing text property is stored as '' rather than as DBNull.
        /// </summary>
        private static void AddTextParameter(Database dbObj, System.Data.Common.DbCommand cmdObj, string sName, object value)
        {
            dbObj.AddInParameter(cmdObj, sName, DbType.String, Convert.ToString(value));
        }
    }
}

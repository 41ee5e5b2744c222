/*
 * Deletes voucher configuration from a company's database: voucher fields, layout fields, screen
 * fields, voucher views and voucher triggers. Every field deletion follows the same path. It reads
 * bDefault and refuses to delete default fields. It then clears dependent rows (increments,
 * external module links, filter conditions, language entries), drops the field's physical column
 * when one exists, and deletes the field row. It then turns the id into a type-flagged id and uses
 * that to remove view-field rows and their external links. Most methods run every statement in one
 * transaction and roll back on any exception. DeleteVoucherField runs each statement on its own,
 * and the two public string-returning deletes rebuild a data view after the connection is closed.
 */
#region NameSpaces
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.TranSettings.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Text;
using Focus.Masters.BL;
using Focus.Common.BL;
using System.Data.SqlClient;
using System.Linq;
using System.IO;
#endregion

namespace Focus.TranSettings.BL
{
    public partial class VoucherWiz : FBase, IVoucherWiz
    {
        #region Voucher View, header , footer

        /// <summary>
        /// Reports whether mCore_LinkNodes for this company has a row for the voucher type.
        /// ExecuteScalar returns the first column of the first matching row, and Convert.ToInt32
        /// turns a null into 0. So no match gives false, and any value above zero gives true.
        /// </summary>
        private bool ifVoucherhaslink(int iCompanyId, int iVoucherType) 
        {
            string sSQL = string.Empty;
            DbCommand odbCommand = null;
            Database db = null;
            db = DatabaseWrapper.GetDatabase(iCompanyId);
            sSQL = string.Format("select * from mCore_LinkNodes{0}  WHERE iVoucherType = {1}", GetSuffix(iCompanyId), iVoucherType);
            odbCommand = db.GetSqlStringCommand(sSQL);
            // A non-positive or missing first value counts as having no link.
            if (Convert.ToInt32(db.ExecuteScalar(odbCommand)) <= 0)
                return false;
            else
                return true;
        }
        /// <summary>
        /// Reads bDefault for the field from the screen-field table when ivfType is SCREENFIELDS,
        /// and from cCore_VoucherFields for any other type. A missing row leaves the result false,
        /// so the caller goes ahead with the delete. The reader is closed before returning, and the
        /// caller's Database is reused.
        /// </summary>
        private bool CheckDefaultValue(VWVoucherFields m_VoucherFlds, byte ivfType, Database objDB, int iComp)
        {
            DbCommand odbCommand = null;
            IDataReader odr = null;
            string sSQL = null;
            bool isDefault = false;
            if (ivfType == (byte)VCFIELDTYPE.SCREENFIELDS)
            {
                sSQL = string.Format("select bDefault from cCore_VoucherScreenFields{0} where iFieldId = {1}", GetSuffix(iComp), m_VoucherFlds.iFieldId);
            }
            else
            {
                sSQL = string.Format("select bDefault from cCore_VoucherFields{0} where iFieldId = {1}", GetSuffix(iComp), m_VoucherFlds.iFieldId);
            }
            odbCommand = objDB.GetSqlStringCommand(sSQL);
            odr = objDB.ExecuteReader(odbCommand);
            // Only the first row is read. A null suffix or field id simply yields no row.
            if (odr.Read())
            {
                isDefault = Convert.ToBoolean(odr[0]);
            }
            odr.Close();
            return isDefault;
        }
        /// <summary>
        /// Deletes a voucher field or a screen field, chosen by ivfType. It returns an empty string
        /// on success, "Default field Can not be deleted" for default fields, or an exception
        /// message. Statements run through objDB with no transaction, so each one takes effect on
        /// its own. An exception midway keeps the deletions already made and returns before the
        /// view rebuild.
        /// </summary>
        public string DeleteVoucherField(VWVoucherFields m_VoucherFlds, byte ivfType, int iComp)
        {
            Database objDB = null;
            DbCommand odbCommand = null;
            DbConnection odbCon = null;
            IDataReader odr = null;
            string sSQL = null;
            string strIds = null;
            string sErrorDesc = string.Empty;
            StringBuilder viewFields = null;

            try
            {
                objDB = DatabaseWrapper.GetDatabase(iComp);
                // Header fields live in tCore_HeaderData<type> and body fields in
                // tCore_Data<type>. For example, a header field of voucher type 5 passes
                // "tCore_HeaderData5" to GetTableName together with the company's year id.
                string sTableName = GetTableName("tCore_" + (!m_VoucherFlds.bBody ? "Header" : "") + "Data" + m_VoucherFlds.iVoucherType, FConvert.GetYearId(iComp));
                // The connection is opened only so the finally block can close it. The commands
                // below are not given this connection.
                odbCon = objDB.CreateConnection(); odbCon.Open();
                // Default fields skip every step and fall through to the rebuild, which still
                // runs.
                if (!CheckDefaultValue(m_VoucherFlds, ivfType, objDB, iComp))
                {
                    viewFields = new StringBuilder();
                    sSQL = string.Empty;
                    // Increment and external-module rows are keyed by the link type (ivfType) plus
                    // the raw field id. They are cleared first for both field kinds.
                    sSQL = string.Format("DELETE FROM cCore_VoucherFieldIncrement{0} WHERE (iLinkType={1} AND iFieldId={2})", GetSuffix(iComp), ivfType, m_VoucherFlds.iFieldId);
                    odbCommand = objDB.GetSqlStringCommand(sSQL); objDB.ExecuteNonQuery(odbCommand);
                    sSQL = string.Format("DELETE FROM cCore_ExternalModule WHERE (iLinkType={0} AND iLinkTypeId={1})", ivfType, m_VoucherFlds.iFieldId);
                    odbCommand = objDB.GetSqlStringCommand(sSQL); objDB.ExecuteNonQuery(odbCommand);

                    if (ivfType == (byte)VCFIELDTYPE.VOUCHERFIELDS)
                    {
                        // The table and column names go in as parameters to an INFORMATION_SCHEMA
                        // lookup, so the ALTER below runs only when the column actually exists.
                        sSQL = "select COUNT(*) from INFORMATION_SCHEMA.COLUMNS where TABLE_NAME like @TableName and COLUMN_NAME like @ColumnName";
                        odbCommand = objDB.GetSqlStringCommand(sSQL);
                        objDB.AddInParameter(odbCommand, "@TableName", DbType.String, sTableName);
                        objDB.AddInParameter(odbCommand, "@ColumnName", DbType.String, m_VoucherFlds.sFieldName);
                        // Body rich-text and multiline-text columns are excluded here because the
                        // branch further down drops them from the tCore_Data table after
                        // harvesting their stored keys.
                        if (Convert.ToInt32(objDB.ExecuteScalar(odbCommand)) > 0 && !(m_VoucherFlds.bBody && (m_VoucherFlds.iDataTypeId == (byte)VDATATYPE.RICHTEXT || m_VoucherFlds.iDataTypeId == (byte)VDATATYPE.MULTILINETEXT)))
                        {
                            // QuoteColumnName brackets the field name so it can be used as an
                            // identifier in the ALTER.
                            sSQL = string.Format("ALTER TABLE {0} DROP COLUMN {1}", sTableName, QuoteColumnName(m_VoucherFlds.sFieldName));
                            odbCommand = objDB.GetSqlStringCommand(sSQL);
                            // A timeout of 0 lets the ALTER run with no time limit instead of the
                            // command default.
                            odbCommand.CommandTimeout = 0;
                            objDB.ExecuteNonQuery(odbCommand);
                        }
                        sSQL = string.Format("DELETE FROM cCore_VoucherFilterConditionDetails{0} WHERE iField={1}", GetSuffix(iComp), m_VoucherFlds.iFieldId);
                        odbCommand = objDB.GetSqlStringCommand(sSQL); objDB.ExecuteNonQuery(odbCommand);
                        // Language entries are removed with the raw field id; the false flag
                        // selects voucher fields rather than screen fields.
                        DeleteFieldLanguage(m_VoucherFlds.iFieldId, false, iComp);
                        sSQL = string.Format("DELETE FROM cCore_VoucherFields{0} WHERE iFieldId={1}", GetSuffix(iComp), m_VoucherFlds.iFieldId);
                        odbCommand = objDB.GetSqlStringCommand(sSQL); objDB.ExecuteNonQuery(odbCommand);
                        // Rich and multiline text fields keep a value in tCore_Data<type> (body)
                        // or tCore_Docs<type> (header). Those values are read as document keys
                        // before the columns are dropped.
                        if (m_VoucherFlds.iDataTypeId == (byte)VDATATYPE.RICHTEXT || m_VoucherFlds.iDataTypeId == (byte)VDATATYPE.MULTILINETEXT)
                        {
                            m_bMongoEnable = IsMongoEnabled(ref objDB);
                            // The inner string.Format has already built the full statement, so the
                            // outer call only returns it unchanged.
                            sSQL = string.Format(string.Format("select {0} from tCore_{1}{2}{3} WITH (READUNCOMMITTED)", QuoteColumnName(m_VoucherFlds.sFieldName), (m_VoucherFlds.bBody ? "Data" : "Docs"), m_VoucherFlds.iVoucherType, GetSuffix(iComp)));
                            IDataReader odr1 = objDB.ExecuteReader(CommandType.Text, sSQL);
                            List<IdNamePair> deletedKeyList = new List<IdNamePair>();
                            while (odr1.Read())
                            {
                                // Each stored value, including null or empty ones, becomes one
                                // entry whose Name is later passed to DeleteDocFromMongo.
                                deletedKeyList.Add(new IdNamePair() { Name = Convert.ToString(odr1[0]) });
                            }
                            odr1.Close();
                            if (m_bMongoEnable)
                            {
                                // sErrorDesc doubles as the connection error output. If FMongoDb
                                // reports an error, no documents are deleted, and that message
                                // stays in sErrorDesc and is returned to the caller even though
                                // the SQL deletions went ahead.
                                FMongoDb mog = new FMongoDb(FConvert.CompanyCodeFromId(iComp), ref sErrorDesc);
                                if (sErrorDesc.Length == 0)
                                {
                                    for (int i = 0; i < deletedKeyList.Count; i++)
                                    {
                                        mog.DeleteDocFromMongo(deletedKeyList[i].Name);
                                    }
                                }
                            }
                            if (m_VoucherFlds.bBody)
                            {
                                // Body text columns are dropped from tCore_Data<type><suffix>,
                                // which is built directly with GetSuffix rather than GetTableName.
                                sSQL = string.Format("ALTER TABLE {0} DROP COLUMN {1}", string.Format("tCore_Data{0}{1}", m_VoucherFlds.iVoucherType, GetSuffix(iComp)), QuoteColumnName(m_VoucherFlds.sFieldName));
                                odbCommand = objDB.GetSqlStringCommand(sSQL);
                                odbCommand.CommandTimeout = 0;
                                objDB.ExecuteNonQuery(odbCommand);
                            }
                            else
                            {
                                // Header text fields occupy two columns in tCore_Docs: the field
                                // name and the field name plus "File". Both are dropped, the plain
                                // one first.
                                sSQL = string.Format("ALTER TABLE {0} DROP COLUMN {1}", string.Format("tCore_Docs{0}{1}", m_VoucherFlds.iVoucherType, GetSuffix(iComp)), QuoteColumnName(m_VoucherFlds.sFieldName));
                                odbCommand = objDB.GetSqlStringCommand(sSQL);
                                odbCommand.CommandTimeout = 0;
                                objDB.ExecuteNonQuery(odbCommand);
                                sSQL = string.Format("ALTER TABLE {0} DROP COLUMN {1}", string.Format("tCore_Docs{0}{1}", m_VoucherFlds.iVoucherType, GetSuffix(iComp)), QuoteColumnName(m_VoucherFlds.sFieldName + "File"));
                                odbCommand = objDB.GetSqlStringCommand(sSQL);
                                odbCommand.CommandTimeout = 0;
                                objDB.ExecuteNonQuery(odbCommand);
                            }
                        }
                        // From here on the id carries the body or header FIELDTYPE flag OR-ed in.
                        // The view-field statements below match on that flagged id, not on the raw
                        // field id.
                        m_VoucherFlds.iFieldId = ((m_VoucherFlds.bBody ? (int)FIELDTYPE.VOUCHERFIELDS : (int)FIELDTYPE.VOUCHERFIELDSHEADER) | m_VoucherFlds.iFieldId);
                    }
                    else if (ivfType == (byte)VCFIELDTYPE.SCREENFIELDS)
                    {
                        // The count is taken before the field row is deleted. A result of exactly
                        // 1 therefore means this field is the only one using that column index,
                        // and only then are the shared columns dropped.
                        sSQL = string.Format("select Count(iColMap) from cCore_VoucherScreenFields{0} where iColMap = {1}", GetSuffix(iComp), m_VoucherFlds.iColMap);
                        odbCommand = objDB.GetSqlStringCommand(sSQL);
                        // The cast to int matches SQL COUNT's int result. A count of 0 or 2 or
                        // more leaves the columns in place.
                        if ((int)objDB.ExecuteScalar(odbCommand) == 1)
                        {
                            // Body fields drop mInput<n>, mVal<n> and iAccount<n>; footer fields
                            // also drop iCode<n>. For iColMap 3 on a body field, the statement
                            // drops mInput3, mVal3 and iAccount3 from
                            // tCore_IndtaBodyScreenData<suffix>.
                            if (m_VoucherFlds.bBody)
                                sSQL = string.Format("Alter table tCore_Indta{2}ScreenData{0} drop column mInput{1}, mVal{1}, iAccount{1}", GetSuffix(iComp), m_VoucherFlds.iColMap, (m_VoucherFlds.bBody) ? "Body" : "Footer");
                            else
                                sSQL = string.Format("Alter table tCore_Indta{2}ScreenData{0} drop column mInput{1}, mVal{1}, iAccount{1}, iCode{1}", GetSuffix(iComp), m_VoucherFlds.iColMap, (m_VoucherFlds.bBody) ? "Body" : "Footer");
                            odbCommand = objDB.GetSqlStringCommand(sSQL);
                            odbCommand.CommandTimeout = 0;
                            objDB.ExecuteNonQuery(odbCommand);
                        }
                        sSQL = string.Format("DELETE FROM cCore_VoucherScreenFields{0} WHERE iFieldId={1}", GetSuffix(iComp), m_VoucherFlds.iFieldId);
                        odbCommand = objDB.GetSqlStringCommand(sSQL); objDB.ExecuteNonQuery(odbCommand);
                        // Screen fields use their own body or header flags, so view-field rows for
                        // screen fields are matched separately from voucher fields.
                        m_VoucherFlds.iFieldId = ((m_VoucherFlds.bBody ? (int)FIELDTYPE.VOUCHERSCREENFIELDS : (int)FIELDTYPE.VOUCHERSCREENFIELDSHEADER) | m_VoucherFlds.iFieldId);
                    }
                    // Clears audit-log rows for this voucher type whose field is a module-1 field
                    // above 300000 that no voucher field or screen field references anymore. This
                    // also covers fields orphaned by earlier deletions. Argument {1} is the
                    // voucher type and {0} is the suffix.
                    sSQL = string.Format(@"DELETE from tCore_TransAuditLog{1}{0} where iFieldId in 
                                            (SELECT iFieldId FROM cCore_Fields  with (ReadUncommitted) WHERE iModuleType = 1 AND iFieldId > 300000 and iFieldId NOT IN
                                                    (SELECT iUniqueId FROM cCore_VoucherFields{0}  with (ReadUncommitted) UNION ALL SELECT iUniqueId FROM cCore_VoucherScreenFields{0} with (ReadUncommitted) ))", GetSuffix(iComp), m_VoucherFlds.iVoucherType);
                    odbCommand = objDB.GetSqlStringCommand(sSQL); objDB.ExecuteNonQuery(odbCommand);
                    
                    // View fields are collected before the delete so their ids can clear the
                    // matching external-module rows. For example, rows 12 and 15 produce "12,15"
                    // for the IN list.
                    sSQL = string.Format("SELECT iViewFieldId FROM cCore_VoucherViewFields{0}  with (ReadUncommitted) WHERE iFieldId = {1}", GetSuffix(iComp), m_VoucherFlds.iFieldId);
                    odbCommand = objDB.GetSqlStringCommand(sSQL);
                    odr = objDB.ExecuteReader(odbCommand);
                    viewFields.Length = 0;
                    while (odr.Read())
                    {
                        if (viewFields.Length > 0)
                            viewFields.Append(',');
                        viewFields.Append(odr["iViewFieldId"].ToString());
                    }
                    odr.Close();
                    // With no view fields the IN statement is skipped, since an empty IN list
                    // would be invalid SQL.
                    if (viewFields.Length > 0)
                    {
                        strIds = viewFields.ToString();
                        sSQL = string.Format("DELETE FROM cCore_ExternalModule WHERE (iLinkType=8 AND iLinkTypeId IN ({0}))", strIds);
                        odbCommand = objDB.GetSqlStringCommand(sSQL); objDB.ExecuteNonQuery(odbCommand);
                    }
                    // Runs even when no view fields were found, in which case it affects no rows.
                    sSQL = string.Format("DELETE FROM cCore_VoucherViewFields{0} WHERE iFieldId={1}", GetSuffix(iComp), m_VoucherFlds.iFieldId);
                    odbCommand = objDB.GetSqlStringCommand(sSQL); objDB.ExecuteNonQuery(odbCommand);
                }
                else
                {
                    sErrorDesc = "Default field Can not be deleted";
                }
            }
            catch (Exception e)
            { sErrorDesc = e.Message; return sErrorDesc; }
            finally
            {
                // Only the connection is closed here. Readers were already closed inline on the
                // normal path.
                if (odbCon != null && odbCon.State == ConnectionState.Open) { odbCon.Close(); }
            }
            try
            {
                // The view rebuild runs after the connection is closed, whether the field was
                // deleted or refused as default. Its failure is recorded in m_strCatchException
                // and does not change the returned string.
                CreateTranDataView(objDB, iComp);
            }
            catch (Exception ex) { m_strCatchException = ex.Message; }
            return sErrorDesc;
        }
        /// <summary>
        /// Deletes a voucher (layout) field by id inside one transaction. It looks up the voucher
        /// type, unique id, name and data type itself. It returns false for default fields or on
        /// any exception (after rollback), and true otherwise, including when no matching row
        /// exists.
        /// </summary>
        public bool DeleteLayoutVoucherFields(int iFieldId, bool bBody, int iComp)
        {
            Database objDB = null;
            DbTransaction odbTrans = null;
            DbCommand odbCommand = null;
            DbConnection odbCon = null;
            IDataReader odr = null;
            StringBuilder viewFields = null;
            // Holds the company table suffix from FConvert.GetSuffix. Most statements use it,
            // while a few call GetSuffix directly.
            string sCompleteIds = FConvert.GetSuffix(iComp);
            string sTableName = null;
            string sSQL = null;
            string sFieldName = null;
            string strIds = null;
            int iVType = 0;
            int iDataTypeId = 0;
            int iUniqueId = 0;
            bool bDefault = false;
            try
            {
                objDB = DatabaseWrapper.GetDatabase(iComp);
                odbCon = objDB.CreateConnection();
                odbCon.Open();
                odbTrans = odbCon.BeginTransaction();

                // Every read here passes odbTrans so it runs on the transaction's connection.
                sSQL = string.Format("select bDefault from cCore_VoucherFields{0}  with (ReadUncommitted) where iFieldId = {1}", sCompleteIds, iFieldId);
                odbCommand = objDB.GetSqlStringCommand(sSQL);
                odr = objDB.ExecuteReader(odbCommand, odbTrans);
                if (odr.Read())
                {
                    bDefault = Convert.ToBoolean(odr[0]);
                }
                odr.Close();
                // A default field returns false further down without writing anything.
                if (!bDefault)
                {
                    // The join with cCore_Fields on iUniqueId supplies sFieldName and iDataTypeId.
                    // If no row matches, iVType stays 0, sFieldName stays null and the column drop
                    // is skipped.
                    sSQL = string.Format(@"select iVoucherType, iUniqueId, sFieldName,iDataTypeId from cCore_VoucherFields{0} VF  with (ReadUncommitted) 
                    join cCore_Fields on cCore_Fields.iFieldId = VF.iUniqueId                    
                    where VF.iFieldId = {1}", GetSuffix(iComp), iFieldId);
                    odbCommand = objDB.GetSqlStringCommand(sSQL);
                    odr = objDB.ExecuteReader(odbCommand, odbTrans);
                    if (odr.Read())
                    {
                        iVType = Convert.ToInt32(odr["iVoucherType"]);
                        iUniqueId = Convert.ToInt32(odr["iUniqueId"]);
                        sFieldName = Convert.ToString(odr["sFieldName"]);
                        iDataTypeId = Convert.ToInt32(odr["iDataTypeId"]);
                    }
                    odr.Close();

                    // The link type is fixed to VOUCHERFIELDS because this method handles voucher
                    // fields only.
                    sSQL = string.Format("DELETE FROM cCore_VoucherFieldIncrement{0} WHERE (iLinkType={1} AND iFieldId={2})", sCompleteIds, (byte)VCFIELDTYPE.VOUCHERFIELDS, iFieldId);
                    odbCommand = objDB.GetSqlStringCommand(sSQL); objDB.ExecuteNonQuery(odbCommand, odbTrans);

                    sSQL = string.Format("DELETE FROM cCore_ExternalModule WHERE (iLinkType={0} AND iLinkTypeId={1})", (byte)VCFIELDTYPE.VOUCHERFIELDS, iFieldId);
                    odbCommand = objDB.GetSqlStringCommand(sSQL); objDB.ExecuteNonQuery(odbCommand, odbTrans);

                    sSQL = string.Format("DELETE FROM cCore_VoucherFilterConditionDetails{0} WHERE iField = {1}", sCompleteIds, iFieldId);
                    odbCommand = objDB.GetSqlStringCommand(sSQL); objDB.ExecuteNonQuery(odbCommand, odbTrans);

                    // Without a resolved field name there is no physical column to look for, so
                    // only the row deletions happen.
                    if (!string.IsNullOrEmpty(sFieldName))
                    {

                        // Unlike DeleteVoucherField, the table name is built directly from the
                        // suffix: tCore_HeaderData<type><suffix> for header fields and
                        // tCore_Data<type><suffix> for body fields.
                        sTableName = string.Format("tCore_{0}Data{1}{2}", (!bBody ? "Header" : ""), iVType, sCompleteIds);
                        sSQL = "select COUNT(*) from INFORMATION_SCHEMA.COLUMNS where TABLE_NAME like @TableName and COLUMN_NAME like @ColumnName";
                        odbCommand = objDB.GetSqlStringCommand(sSQL);
                        objDB.AddInParameter(odbCommand, "@TableName", DbType.String, sTableName);
                        objDB.AddInParameter(odbCommand, "@ColumnName", DbType.String, sFieldName);
                        // The physical column exists, so it is dropped for every data type. Text
                        // types first have their stored keys harvested.
                        if (Convert.ToInt32(objDB.ExecuteScalar(odbCommand)) > 0)
                        {
                            if (iDataTypeId == (byte)VDATATYPE.RICHTEXT || iDataTypeId == (byte)VDATATYPE.MULTILINETEXT)
                            {
                                m_bMongoEnable = IsMongoEnabled(ref objDB);
                                // This read and IsMongoEnabled run through objDB without odbTrans,
                                // outside the open transaction. The READUNCOMMITTED hint lets them
                                // read the tables regardless.
                                sSQL = string.Format(string.Format("select {0} from tCore_{1}{2}{3} WITH (READUNCOMMITTED)", QuoteColumnName(sFieldName), bBody ? "Data" : "Docs", iVType, GetSuffix(iComp)));
                                IDataReader odr1 = objDB.ExecuteReader(CommandType.Text, sSQL);
                                List<IdNamePair> deletedKeyList = new List<IdNamePair>();
                                while (odr1.Read())
                                {
                                    deletedKeyList.Add(new IdNamePair() { Name = Convert.ToString(odr1[0]) });
                                }
                                odr1.Close();
                                if (m_bMongoEnable)
                                {
                                    string sError = "";
                                    // A local error string is used here, so a connection error
                                    // only skips the document deletes and is not reported to the
                                    // caller.
                                    FMongoDb mog = new FMongoDb(FConvert.CompanyCodeFromId(iComp), ref sError);
                                    if (sError.Length == 0)
                                    {
                                        for (int i = 0; i < deletedKeyList.Count; i++)
                                        {
                                            // Document deletions happen immediately and are not
                                            // undone if the SQL transaction later rolls back.
                                            mog.DeleteDocFromMongo(deletedKeyList[i].Name);
                                        }
                                    }
                                }
                            }
                            // No CommandTimeout is set, so the default timeout applies. Unlike
                            // DeleteVoucherField, header text fields have no extra "File" column
                            // dropped here.
                            sSQL = string.Format("ALTER TABLE {0} DROP COLUMN {1}", sTableName, QuoteColumnName(sFieldName));
                            odbCommand = objDB.GetSqlStringCommand(sSQL);
                            objDB.ExecuteNonQuery(odbCommand, odbTrans);
                        }
                    }

                    sSQL = string.Format("DELETE FROM cCore_VoucherFields{0} WHERE iFieldId={1}", sCompleteIds, iFieldId);
                    odbCommand = objDB.GetSqlStringCommand(sSQL); objDB.ExecuteNonQuery(odbCommand, odbTrans);

                    // As in DeleteVoucherField, view-field rows are keyed by the id with the body
                    // or header flag OR-ed in.
                    iFieldId = ((bBody ? (int)FIELDTYPE.VOUCHERFIELDS : (int)FIELDTYPE.VOUCHERFIELDSHEADER) | iFieldId);

                    // The audit log is keyed by the unique id. A null scalar (no rows) converts to
                    // 0, so cleanup proceeds only when no audit entry refers to the field.
                    sSQL = string.Format("select iFieldId from tCore_TransAuditLog{0}{1}  with (ReadUncommitted) where iFieldId = {2}", iVType, sCompleteIds, iUniqueId);
                    odbCommand = objDB.GetSqlStringCommand(sSQL);
                    if (Convert.ToInt32(objDB.ExecuteScalar(odbCommand)) <= 0)
                    {
                        // The cCore_Fields row is removed only when neither voucher fields nor
                        // screen fields still reference the unique id, which protects a definition
                        // shared by another field.
                        sSQL = string.Format(@"if not exists (select * from
                                                    (
                                                    SELECT iUniqueId FROM cCore_VoucherFields{0} with (ReadUncommitted)  WHERE iUniqueId = {1} 
                                                    UNION ALL 
                                                    SELECT iUniqueId FROM cCore_VoucherScreenFields{0} with (ReadUncommitted)  WHERE iUniqueId = {1}
                                                    ) data)
                                                    DELETE FROM cCore_Fields WHERE iModuleType=1 AND iFieldId = {1}", sCompleteIds, iUniqueId);
                        odbCommand = objDB.GetSqlStringCommand(sSQL); objDB.ExecuteNonQuery(odbCommand, odbTrans);
                    }
                    viewFields = new StringBuilder();
                    sSQL = string.Format("SELECT iViewFieldId FROM cCore_VoucherViewFields{0} with (ReadUncommitted)  WHERE iFieldId = {1}", sCompleteIds, iFieldId);
                    odbCommand = objDB.GetSqlStringCommand(sSQL);
                    odr = objDB.ExecuteReader(odbCommand, odbTrans);
                    // Builds the same comma-separated id list as in DeleteVoucherField, used for
                    // the link-type-8 external-module delete.
                    viewFields.Length = 0;
                    while (odr.Read())
                    {
                        if (viewFields.Length > 0)
                            viewFields.Append(',');
                        viewFields.Append(odr["iViewFieldId"].ToString());
                    }
                    odr.Close();
                    if (viewFields.Length > 0)
                    {
                        strIds = viewFields.ToString();
                        sSQL = string.Format("DELETE FROM cCore_ExternalModule WHERE (iLinkType=8 AND iLinkTypeId IN ({0}))", strIds);
                        odbCommand = objDB.GetSqlStringCommand(sSQL); objDB.ExecuteNonQuery(odbCommand, odbTrans);
                    }
                    sSQL = string.Format("DELETE FROM cCore_VoucherViewFields{0} WHERE iFieldId={1}", sCompleteIds, iFieldId);
                    odbCommand = objDB.GetSqlStringCommand(sSQL); objDB.ExecuteNonQuery(odbCommand, odbTrans);
                    // Commit happens only after every step succeeds. Any exception before this
                    // rolls back all SQL changes.
                    odbTrans.Commit();
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex) { m_strCatchException = ex.Message; odbTrans.Rollback(); return false; }
            finally
            {
                if (odbCon != null && odbCon.State == ConnectionState.Open) { odbCon.Close(); }
            }
            return true;
        }
        /// <summary>
        /// Deletes a screen field inside one transaction and returns an empty string on success,
        /// the default-field message, or the exception message after rollback. On success or
        /// refusal it then rebuilds the footer data view.
        /// </summary>
        public string DeleteScreenVoucherFields(int iFieldId, bool bBody, int iComp)
        {
            Database objDB = null;
            DbTransaction odbTrans = null;
            DbCommand odbCommand = null;
            DbConnection odbCon = null;
            IDataReader odr = null;
            string sSQL = null;
            StringBuilder viewFields = null;
            string strIds = null;
            string sErrorDesc = string.Empty;
            int iVType = 0;
            bool bDefault = false;
            int iColMap = -1;
            try
            {
                objDB = DatabaseWrapper.GetDatabase(iComp);
                odbCon = objDB.CreateConnection();
                odbCon.Open();
                odbTrans = odbCon.BeginTransaction();

                // A missing row leaves bDefault false, and the later steps then affect no rows.
                sSQL = string.Format("select bDefault from cCore_VoucherScreenFields{0}  with (ReadUncommitted) where iFieldId = {1}", GetSuffix(iComp), iFieldId);
                odbCommand = objDB.GetSqlStringCommand(sSQL);
                odr = objDB.ExecuteReader(odbCommand, odbTrans);
                if (odr.Read())
                {
                    bDefault = Convert.ToBoolean(odr[0]);
                }
                odr.Close();
                if (!bDefault)
                {

                    // The voucher type defaults to 0 when the field row is missing.
                    sSQL = string.Format("select iVoucherType from cCore_VoucherScreenFields{0}  with (ReadUncommitted) where iFieldId = {1}",
                        GetSuffix(iComp), iFieldId);
                    odbCommand = objDB.GetSqlStringCommand(sSQL);
                    odr = objDB.ExecuteReader(odbCommand, odbTrans);
                    if (odr.Read())
                    {
                        iVType = Convert.ToInt32(odr[0]);
                    }
                    odr.Close();

                    string sTableName = GetTableName("tCore_" + (!bBody ? "Header" : "") + "Data" + iVType, FConvert.GetYearId(iComp));

                    sSQL = string.Empty;
                    sSQL = string.Format("DELETE FROM cCore_VoucherFieldIncrement{0} WHERE (iLinkType={1} AND iFieldId={2})", GetSuffix(iComp), (byte)VCFIELDTYPE.SCREENFIELDS, iFieldId);
                    odbCommand = objDB.GetSqlStringCommand(sSQL); objDB.ExecuteNonQuery(odbCommand, odbTrans);

                    sSQL = string.Format("DELETE FROM cCore_ExternalModule WHERE (iLinkType={0} AND iLinkTypeId={1})", (byte)VCFIELDTYPE.SCREENFIELDS, iFieldId);
                    odbCommand = objDB.GetSqlStringCommand(sSQL); objDB.ExecuteNonQuery(odbCommand, odbTrans);

                    // iColMap stays -1 when no row is found, and that value skips the column drop
                    // below.
                    sSQL = string.Format("select iColMap from cCore_VoucherScreenFields{0}  with (ReadUncommitted) where iFieldId = {1}", GetSuffix(iComp), iFieldId);
                    odbCommand = objDB.GetSqlStringCommand(sSQL);
                    odr = objDB.ExecuteReader(odbCommand, odbTrans);
                    if (odr.Read())
                    {
                        iColMap = Convert.ToInt32(odr[0]);
                    }
                    odr.Close();

                    if (iColMap > -1)
                    {
                        sSQL = string.Format("select Count(iColMap) from cCore_VoucherScreenFields{0}  with (ReadUncommitted) where iColMap = {1}", GetSuffix(iComp), iColMap);
                        odbCommand = objDB.GetSqlStringCommand(sSQL);
                        // As in DeleteVoucherField, columns are dropped only when this field is
                        // the sole user of the column index. The count runs before the row is
                        // deleted.
                        if ((int)objDB.ExecuteScalar(odbCommand, odbTrans) == 1)
                        {
                            // Placeholder {3} adds ",iCode<n>" for footer fields only. For
                            // example, footer field with iColMap 3 drops mInput3, mVal3, iAccount3
                            // and iCode3 from tCore_IndtaFooterScreenData<suffix>.
                            sSQL = string.Format("Alter table tCore_Indta{2}ScreenData{0} drop column mInput{1}, mVal{1}, iAccount{1} {3}",
                                GetSuffix(iComp), iColMap, (bBody) ? "Body" : "Footer", (!bBody) ? ",iCode" + iColMap.ToString() : "");
                            odbCommand = objDB.GetSqlStringCommand(sSQL); objDB.ExecuteNonQuery(odbCommand, odbTrans);
                        }
                    }

                    // The true flag selects screen-field language entries. The call receives no
                    // transaction object, only the raw field id and company.
                    DeleteFieldLanguage(iFieldId, true, iComp);

                    sSQL = string.Format("DELETE FROM cCore_VoucherScreenFields{0} WHERE iFieldId={1}", GetSuffix(iComp), iFieldId);
                    odbCommand = objDB.GetSqlStringCommand(sSQL); objDB.ExecuteNonQuery(odbCommand, odbTrans);

                    // Screen-field flags are applied so the view-field lookup matches this field's
                    // flagged id.
                    iFieldId = ((bBody ? (int)FIELDTYPE.VOUCHERSCREENFIELDS : (int)FIELDTYPE.VOUCHERSCREENFIELDSHEADER) | iFieldId);

                    try
                    {
                        // Removes every module-1 field above 300000 that no voucher field or
                        // screen field references, not just this field's entry.
                        sSQL = string.Format(@"DELETE FROM cCore_Fields WHERE iModuleType=1 AND iFieldId > 300000 and iFieldId NOT IN
                            (SELECT iUniqueId FROM cCore_VoucherFields{0}  with (ReadUncommitted) 
                            UNION ALL 
                            SELECT iUniqueId FROM cCore_VoucherScreenFields{0} with (ReadUncommitted) )", GetSuffix(iComp));
                        odbCommand = objDB.GetSqlStringCommand(sSQL); objDB.ExecuteNonQuery(odbCommand, odbTrans);
                    }
                    catch { }
                    viewFields = new StringBuilder();
                    sSQL = string.Format("SELECT iViewFieldId FROM cCore_VoucherViewFields{0}  with (ReadUncommitted) WHERE iFieldId = {1}", GetSuffix(iComp), iFieldId);
                    odbCommand = objDB.GetSqlStringCommand(sSQL);
                    odr = objDB.ExecuteReader(odbCommand, odbTrans);
                    viewFields.Length = 0;
                    while (odr.Read())
                    {
                        if (viewFields.Length > 0)
                            viewFields.Append(',');
                        viewFields.Append(odr["iViewFieldId"].ToString());
                    }
                    odr.Close();
                    if (viewFields.Length > 0)
                    {
                        strIds = viewFields.ToString();
                        sSQL = string.Format("DELETE FROM cCore_ExternalModule WHERE (iLinkType=8 AND iLinkTypeId IN ({0}))", strIds);
                        odbCommand = objDB.GetSqlStringCommand(sSQL); objDB.ExecuteNonQuery(odbCommand, odbTrans);
                    }
                    sSQL = string.Format("DELETE FROM cCore_VoucherViewFields{0} WHERE iFieldId={1}", GetSuffix(iComp), iFieldId);
                    odbCommand = objDB.GetSqlStringCommand(sSQL); objDB.ExecuteNonQuery(odbCommand, odbTrans);
                    // All SQL steps become permanent together here.
                    odbTrans.Commit();
                }
                else
                {
                    sErrorDesc = "Default field Can not be deleted";
                }
            }
            catch (Exception e)
            { sErrorDesc = e.Message; odbTrans.Rollback(); return sErrorDesc; }
            finally
            {
                if (odbCon != null && odbCon.State == ConnectionState.Open) { odbCon.Close(); }
            }
            try
            {
                // Runs after the connection is closed, even for a default-field refusal. Its error
                // goes to m_strCatchException and not to the returned string.
                CreateFooterDataView(objDB, iComp);
            }
            catch (Exception ex) { m_strCatchException = ex.Message; }
            return sErrorDesc;
        }

        /// <summary>
        /// Deletes a voucher view with its roles, users and fields in one transaction. It then
        /// clears external-module links and filter-condition rows that refer to the view's field
        /// ids. It returns false after rollback on any exception.
        /// </summary>
        public bool DeleteVoucherView(int iViewId, int iComp)
        {
            Database objDB = null;
            DbTransaction odbTrans = null;
            DbCommand odbCommand = null;
            DbConnection odbCon = null;
            IDataReader odr = null;
            string sSQL = null;
            string strIds = null;
            StringBuilder viewFields = null;
            try
            {
                objDB = DatabaseWrapper.GetDatabase(iComp);
                odbCon = objDB.CreateConnection();
                odbCon.Open();
                odbTrans = odbCon.BeginTransaction();

                sSQL = string.Empty;
                viewFields = new StringBuilder();
                // View field ids must be collected before their rows are deleted below, because
                // the later IN-list deletes depend on them.
                sSQL = string.Format("SELECT iViewFieldId FROM cCore_VoucherViewFields{0} WITH(READUNCOMMITTED) WHERE iViewId = {1}", GetSuffix(iComp), iViewId);
                odbCommand = objDB.GetSqlStringCommand(sSQL);
                odr = objDB.ExecuteReader(odbCommand, odbTrans);
                viewFields.Length = 0;
                while (odr.Read())
                {
                    if (viewFields.Length > 0)
                        viewFields.Append(',');
                    viewFields.Append(odr["iViewFieldId"].ToString());
                }
                odr.Close();

                // Roles and users are removed before the fields and the view row itself, so child
                // rows go first.
                sSQL = string.Format("DELETE FROM cCore_VoucherViewRoles{0} WHERE iViewId = {1}", GetSuffix(iComp), iViewId);
                odbCommand = objDB.GetSqlStringCommand(sSQL); objDB.ExecuteNonQuery(odbCommand, odbTrans);

                sSQL = string.Format("DELETE FROM cCore_VoucherViewUsers{0} WHERE iViewId ={1}", GetSuffix(iComp), iViewId);
                odbCommand = objDB.GetSqlStringCommand(sSQL); objDB.ExecuteNonQuery(odbCommand, odbTrans);

                sSQL = string.Format("DELETE FROM cCore_VoucherViewFields{0} WHERE iViewId = {1}", GetSuffix(iComp), iViewId);
                odbCommand = objDB.GetSqlStringCommand(sSQL); objDB.ExecuteNonQuery(odbCommand, odbTrans);

                sSQL = string.Format("DELETE FROM cCore_VoucherViews{0} WHERE iViewId = {1}", GetSuffix(iComp), iViewId);
                odbCommand = objDB.GetSqlStringCommand(sSQL); objDB.ExecuteNonQuery(odbCommand, odbTrans);
                // An empty list skips both IN-list deletes. Otherwise an id list such as "4,9"
                // feeds both statements.
                if (viewFields.Length > 0)
                {
                    strIds = viewFields.ToString();
                    sSQL = string.Format("DELETE FROM cCore_ExternalModule WHERE (iLinkType=8 AND iLinkTypeId IN ({0}))", strIds);
                    odbCommand = objDB.GetSqlStringCommand(sSQL); objDB.ExecuteNonQuery(odbCommand, odbTrans);
                    // Filter-condition rows are matched on their iField column against the view
                    // field ids.
                    sSQL = string.Format("DELETE FROM cCore_VoucherFilterConditionDetails{0} WHERE iField IN ({1})", GetSuffix(iComp), strIds);
                    odbCommand = objDB.GetSqlStringCommand(sSQL); objDB.ExecuteNonQuery(odbCommand, odbTrans);
                }
                odbTrans.Commit();
            }
            catch (Exception ex) { m_strCatchException = ex.Message; odbTrans.Rollback(); return false; }
            finally
            {
                // Closes the reader if an exception left it open before the connection is closed.
                if ((odr != null) && (!odr.IsClosed)) { odr.Close(); }
                if (odbCon != null && odbCon.State == ConnectionState.Open) { odbCon.Close(); }
            }
            return true;
        }
        /// <summary>
        /// Deletes a trigger's send-to, field-map and filter rows, then the trigger row, all in one
        /// transaction. It returns false after rollback on any exception.
        /// </summary>
        public bool DeleteVoucherTrigger(int iTriggerId, int iComp)
        {
            DbTransaction odbTrans = null;
            DbCommand odbCommand = null;
            DbConnection odbCon = null;
            string sSQL=null;
            try
            {
                Database objDB = DatabaseWrapper.GetDatabase(iComp);
                odbCon = objDB.CreateConnection();
                odbCon.Open();
                odbTrans = odbCon.BeginTransaction();

                sSQL = string.Format("DELETE FROM cCore_VoucherTriggersSendTo{0} WHERE iTriggerId = {1}", GetSuffix(iComp), iTriggerId);
                odbCommand = objDB.GetSqlStringCommand(sSQL); objDB.ExecuteNonQuery(odbCommand, odbTrans);

                sSQL = string.Format("DELETE FROM cCore_VoucherTriggersFldMap{0} WHERE iTriggerId = {1}", GetSuffix(iComp), iTriggerId);
                odbCommand = objDB.GetSqlStringCommand(sSQL); objDB.ExecuteNonQuery(odbCommand, odbTrans);

                sSQL = string.Format("DELETE FROM cCore_VoucherTriggersFilter{0} WHERE iTriggerId = {1}", GetSuffix(iComp), iTriggerId);
                odbCommand = objDB.GetSqlStringCommand(sSQL); objDB.ExecuteNonQuery(odbCommand, odbTrans);

                // The trigger row is deleted last, after its child tables.
                sSQL = string.Format("DELETE FROM cCore_VoucherTriggers{0} WHERE iTriggerId = {1}", GetSuffix(iComp), iTriggerId);
                odbCommand = objDB.GetSqlStringCommand(sSQL); objDB.ExecuteNonQuery(odbCommand, odbTrans);

                odbTrans.Commit();

            }
            catch (Exception ex) { m_strCatchException = ex.Message; odbTrans.Rollback(); return false; }
            finally
            {
                if (odbCon != null && odbCon.State == ConnectionState.Open) { odbCon.Close(); }
            }
            return true;
        }
        /// <summary>
        /// Maps true to 1 and false to 0 as a byte.
        /// </summary>
        private byte ToDbBool(bool bVal)
        {
            return Convert.ToByte(bVal ? 1 : 0);
        }
        /// <summary>
        /// Wraps a name in square brackets and doubles any closing bracket, and a null name becomes
        /// "[]". For example, "Qty]X" becomes "[Qty]]X]".
        /// </summary>
        private static string QuoteColumnName(string sName)
        {
            return "[" + (sName ?? string.Empty).Replace("]", "]]") + "]";
        }
        #endregion
    }
}

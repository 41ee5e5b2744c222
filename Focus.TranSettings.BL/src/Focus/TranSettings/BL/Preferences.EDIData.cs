/*
 * Stores and reads EDI export templates for one company, using tables whose names end in the
 * suffix that FConvert.GetSuffix derives from iCompId. SaveEDIData writes a template header and
 * then its child rows inside one transaction. Each parent insert returns its new identity value,
 * and that value becomes the foreign key of the next level down. LoadEDIData rebuilds the same
 * object graph with nested readers and splits the stored body rows back into report sections and
 * per-transaction-set data. LoadEDITemplates lists template ids and names, and
 * LaodEDIVoucherHeaders returns the voucher header ids of one voucher type within a date range.
 * Errors are returned as -1 markers, not thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Data.Common;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using Focus.Common.BL;
using Focus.DatabaseFactory;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;
using System.Linq;
using System.Runtime.Serialization;

namespace Focus.TranSettings.BL
{
    /// <summary>
    /// For Implementing Preference
    /// </summary>
    /// 
    public partial class Preference : FBase, IPreference
    {
        #region SaveEDIData

        /// <summary>
        /// Inserts a new template when objEDI.TemplateId is 0 and otherwise updates that template,
        /// then writes every child row again under it. Returns the template id with an empty name
        /// on success, or -1 with the exception message after rolling back.
        /// </summary>
        public IdNamePair SaveEDIData(EDIData objEDI, int iCompId)
        {
            // iErrorId holds the template id used as iTemplateId for every child insert, and it is
            // also the id returned on success.
            int iErrorId = 0, i, j, iReportSetId, iTransactionSetId, iTransfromInfoId;
            int iTransformDataId;
            Database db = null;
            DbTransaction Transaction = null;
            DbCommand dbCommand = null;
            DbConnection dbConnection = null;
            string sSQL = null;
            string sSQLDeleteHeader = null;
            StringBuilder sDeleteDetails = new StringBuilder();
            // Every statement in this method appends this suffix to its table names, so the same
            // iCompId always addresses the same set of tables.
            string sSuffix = FConvert.GetSuffix(iCompId);
            List<ReportData> lstReports = new List<ReportData>();
            try
            {
                // The delete statement is built only for an existing template, and only the update
                // branch below uses it.
                if (objEDI.TemplateId > 0)
                {
                    sSQLDeleteHeader = GetDeteleQuery(objEDI.TemplateId, iCompId, true);
                }

                // If getting the database or opening the connection fails, Transaction is still
                // null, so the catch block returns -1 without attempting a rollback.
                db = DatabaseWrapper.GetDatabase(iCompId); // Database class that uses Enterprise Library
                dbConnection = db.CreateConnection();
                dbConnection.Open();
                // Every command below is executed with this transaction, so either the header and
                // all child rows are committed together or nothing is.
                Transaction = dbConnection.BeginTransaction(); // BeginTransaction

                // A TemplateId of 0 means a new template; any other value is treated as the id of
                // an existing header row to update.
                if (objEDI.TemplateId == 0)
                {
                    // Text values are passed through SqlSafe and placed inside N'...' literals,
                    // while enum and bool values are written as integers, with IsDontStartNewLine
                    // stored as 1 or 0. The batch ends with select @@identity so that
                    // ExecuteScalar returns the new header id.
                    sSQL =
                        string.Format("INSERT INTO cCore_EDIHeader{0} \r\n" +
                        "                        (sTemplateName,iTemplateFormat,sFilePath,sFieldSeparator,sLineSeparator,iExportOptions,bIsDontStartNewLine,sFileName,sServer,sLoginId,sLoginPwd,sSMSUrl,sEmailId) \r\n" +
                        "                        VALUES (N'{1}', {2}, N'{3}', N'{4}', N'{5}', {6}, {7}, N'{8}', N'{9}', N'{10}', N'{11}', N'{12}', N'{13}');select @@identity",
                        sSuffix,
                        SqlSafe(objEDI.TemplateName),
                        (int)objEDI.TemplateFormat,
                        SqlSafe(objEDI.FilePath),
                        SqlSafe(objEDI.FieldSeparator.ToString()),
                        SqlSafe(objEDI.LineSeparator),
                        (int)objEDI.ExportOptions,
                       (objEDI.IsDontStartNewLine) ? 1 : 0,
                       SqlSafe(objEDI.FileName),
                       SqlSafe(objEDI.Server),
                       SqlSafe(objEDI.LoginId),
                       SqlSafe(objEDI.LoginPwd),
                       SqlSafe(objEDI.SMSUrl),
                       SqlSafe(objEDI.EmailId));
                    dbCommand = db.GetSqlStringCommand(sSQL);

                    // ExecuteScalar returns the identity as a numeric object, which
                    // Convert.ToInt32 turns into the template id for the child rows.
                    iErrorId = Convert.ToInt32(db.ExecuteScalar(dbCommand, Transaction));
                }
                else
                {
                    // For an update, the caller's id is kept and used as the parent key of every
                    // child row.
                    iErrorId = objEDI.TemplateId;
                    // Argument {1} is the id, so the placeholders here are numbered differently
                    // from the insert, with the column values starting at {2}.
                    sSQL =
                        string.Format("UPDATE cCore_EDIHeader{0} SET\r\n" +
                            "                            sTemplateName = N'{2}',\r\n" +
                            "                            iTemplateFormat = {3},\r\n" +
                            "                            sFilePath = N'{4}',\r\n" +
                            "                            sFieldSeparator = N'{5}',\r\n" +
                            "                            sLineSeparator = N'{6}',\r\n" +
                            "                            iExportOptions = {7},\r\n" +
                            "                            bIsDontStartNewLine = {8},\r\n" +
                            "                            sFileName = N'{9}',\r\n" +
                            "                            sServer = N'{10}',\r\n" +
                            "                            sLoginId = N'{11}',\r\n" +
                            "                            sLoginPwd = N'{12}',\r\n" +
                            "                            sSMSUrl = N'{13}',\r\n" +
                            "                            sEmailId = N'{14}'\r\n" +
                            "                            where iTemplateId = {1}",
                            sSuffix,
                            iErrorId,
                            SqlSafe(objEDI.TemplateName),
                            (int)objEDI.TemplateFormat,
                            SqlSafe(objEDI.FilePath),
                            SqlSafe(objEDI.FieldSeparator.ToString()),
                            SqlSafe(objEDI.LineSeparator),
                            (int)objEDI.ExportOptions,
                            (objEDI.IsDontStartNewLine) ? 1 : 0,
                            SqlSafe(objEDI.FileName),
                            SqlSafe(objEDI.Server),
                            SqlSafe(objEDI.LoginId),
                            SqlSafe(objEDI.LoginPwd),
                            SqlSafe(objEDI.SMSUrl),
                            SqlSafe(objEDI.EmailId));
                    dbCommand = db.GetSqlStringCommand(sSQL);

                    // The header is updated first, and then the statement from GetDeteleQuery runs
                    // in the same transaction before any child rows are inserted under this id.
                    db.ExecuteNonQuery(dbCommand, Transaction);
                    //Delete all the records associated with the selected template
                    dbCommand = db.GetSqlStringCommand(sSQLDeleteHeader);
                    db.ExecuteNonQuery(dbCommand, Transaction);
                }

                // FileNameFormat must be a non-null array, because its Length is read directly; a
                // null value raises an exception, which leads to a rollback and a -1 result. An
                // empty array writes no rows.
                if (objEDI.FileNameFormat.Length > 0)
                {
                    // The builder is reset and filled with one INSERT per file name format entry,
                    // so all of the entries go to the server as a single batch in one command.
                    sDeleteDetails = new StringBuilder();
                    for (i = 0; i < objEDI.FileNameFormat.Length; i++)
                    {
                        sDeleteDetails.Append(
                            string.Format("INSERT INTO cCore_EDIFileNameFormat{0}\r\n" +
                            "                        (iTemplateId,iVoucherType,iSequence,iType,sFieldValue,iStartPosition,iNumberOfChars) \r\n" +
                            "                        VALUES ({1}, {2}, {3}, {4}, N'{5}', {6}, {7} )",
                                sSuffix,
                                iErrorId,
                                objEDI.FileNameFormat[i].VoucherType,
                                objEDI.FileNameFormat[i].Sequence,
                                objEDI.FileNameFormat[i].Type,
                                SqlSafe(objEDI.FileNameFormat[i].FieldValue),
                                objEDI.FileNameFormat[i].StartPosition,
                                objEDI.FileNameFormat[i].NumberOfChars
                            ));

                    }
                    dbCommand = db.GetSqlStringCommand(sDeleteDetails.ToString());
                    db.ExecuteNonQuery(dbCommand, Transaction);
                }

                // Report section rows and the DivisionWiseData of every transaction set are
                // flattened into one list, because they all go into the same body table. For
                // example, 2 report sections plus sets holding 1 and 3 division rows give 6 body
                // rows, in that order.
                lstReports.AddRange(objEDI.ReportSectionData);

                for (i = 0; i < objEDI.TransactionSetData.Length; i++)
                {
                    lstReports.AddRange(objEDI.TransactionSetData[i].DivisionWiseData);
                }

                // ReportSectionData, TransactionSetData and each DivisionWiseData must be non-null
                // here, because AddRange and Length throw on null and the whole save would then
                // roll back.
                ReportData[] arrReports = lstReports.ToArray();

                for (i = 0; i < arrReports.Length; i++)
                {

                    // Each body row stores its TransactionSetNumber and DivisionType. LoadEDIData
                    // uses exactly these two columns to split the rows back into report sections
                    // and per-set division data.
                    sSQL =
                        string.Format("INSERT INTO cCore_EDISetBody{0}\r\n" +
                            "                            (iTemplateId,iTransactionSetNumber,iDivisionType,bConditional) VALUES ({1}, {2}, {3},{4} );SELECT @@IDENTITY",
                            sSuffix,
                            iErrorId,
                            arrReports[i].TransactionSetNumber,
                            (int)arrReports[i].DivisionType,
                            arrReports[i].Conditional ? 1 : 0
                        );
                    dbCommand = db.GetSqlStringCommand(sSQL);
                    // The new body row id becomes iReportSetId, the parent key of this report's
                    // grid info rows.
                    iReportSetId = Convert.ToInt32(db.ExecuteScalar(dbCommand, Transaction));

                    // TranGridInfo must be a non-null array for each report; an empty array simply
                    // writes no grid rows.
                    for (j = 0; j < arrReports[i].TranGridInfo.Length; j++)
                    {
                        sSQL =
                            string.Format("INSERT INTO cCore_EDIGridInfo{0}\r\n" +
                                "                            (iReportSetId,iFieldType,sFieldValue,iLength,iDataType,iMasterTypeId) VALUES ({1}, {2}, N'{3}', {4},{5},{6} );SELECT @@IDENTITY",
                                sSuffix,
                                iReportSetId,
                                arrReports[i].TranGridInfo[j].FieldType,
                                SqlSafe(arrReports[i].TranGridInfo[j].FieldValue),
                                arrReports[i].TranGridInfo[j].Length,
                                (int)arrReports[i].TranGridInfo[j].DataType,
                                arrReports[i].TranGridInfo[j].MasterTypeId
                            );
                        dbCommand = db.GetSqlStringCommand(sSQL);
                        // The new grid info id is the parent key for the optional transform row
                        // below.
                        iTransfromInfoId = Convert.ToInt32(db.ExecuteScalar(dbCommand, Transaction));

                        // A transform is optional, and at most one transform row is written for
                        // each grid info row, which matches the load side keeping only the first.
                        if (arrReports[i].TranGridInfo[j].Transform != null)
                        {
                            sSQL =
                                string.Format("INSERT INTO cCore_EDITransformInfo{0}\r\n" +
                                    "                            (iGridInfoId,iTransformType ,iTable,iValueField,iTextField,iFromCharPosition,iToCharPosition)\r\n" +
                                    "                            VALUES ({1}, {2}, {3}, {4}, {5}, {6}, {7} );SELECT @@IDENTITY",
                                    sSuffix,
                                    iTransfromInfoId,
                                    (int)arrReports[i].TranGridInfo[j].Transform.TransformType,
                                    arrReports[i].TranGridInfo[j].Transform.Table,
                                    arrReports[i].TranGridInfo[j].Transform.ValueField,
                                    arrReports[i].TranGridInfo[j].Transform.TextField,
                                    arrReports[i].TranGridInfo[j].Transform.FromCharPosition,
                                    arrReports[i].TranGridInfo[j].Transform.ToCharPosition
                                );
                            dbCommand = db.GetSqlStringCommand(sSQL);
                            // The new transform info id is the parent key of the fixed text and
                            // value pairs.
                            iTransformDataId = Convert.ToInt32(db.ExecuteScalar(dbCommand, Transaction));

                            // When FixedData is null, no pair rows are written, and LoadEDIData
                            // also returns null for a transform that has no pairs.
                            if (arrReports[i].TranGridInfo[j].Transform.FixedData != null)
                            {
                                // Each pair writes its Tag as sText and its Name as sValue. All of
                                // the pairs are sent as one batch for this transform.
                                sDeleteDetails = new StringBuilder();
                                for (int k = 0; k < arrReports[i].TranGridInfo[j].Transform.FixedData.Length; k++)
                                {
                                    sDeleteDetails.Append(
                                        string.Format("INSERT INTO cCore_EDITransformData{0}(iTransformInfoId,sText,sValue)\r\n" +
                                          "                              VALUES ({1}, N'{2}', N'{3}')",
                                            sSuffix,
                                            iTransformDataId,
                                            SqlSafe(arrReports[i].TranGridInfo[j].Transform.FixedData[k].Tag.ToString()),
                                            SqlSafe(arrReports[i].TranGridInfo[j].Transform.FixedData[k].Name))
                                   );
                                }


                                // The batch holds one INSERT per FixedData entry, all pointing to
                                // the same transform info id.
                                dbCommand = db.GetSqlStringCommand(sDeleteDetails.ToString());
                                db.ExecuteNonQuery(dbCommand, Transaction);
                            }
                        }

                    }

                }

                // Transaction set rows are written after all body rows. They are linked to the
                // template by id, and to their division rows only through TransactionSetNumber.
                for (i = 0; i < objEDI.TransactionSetData.Length; i++)
                {
                    sSQL =
                        string.Format("INSERT INTO cCore_EDITransactionSet{0}(iTemplateId,iTransactionSetNumber,iTransactionSet) VALUES ({1}, {2}, {3});SELECT @@IDENTITY",
                            sSuffix,
                            iErrorId,
                            objEDI.TransactionSetData[i].TransactionSetNumber,
                            objEDI.TransactionSetData[i].TransactionSet
                        );
                    dbCommand = db.GetSqlStringCommand(sSQL);
                    // The new transaction set id is the parent key of that set's filter rows.
                    iTransactionSetId = Convert.ToInt32(db.ExecuteScalar(dbCommand, Transaction));

                    // A null Filter array means the set has no filters, and the set row is kept
                    // anyway.
                    if (objEDI.TransactionSetData[i].Filter != null)
                    {
                        for (j = 0; j < objEDI.TransactionSetData[i].Filter.Length; j++)
                        {
                            sSQL =
                                string.Format("INSERT INTO cCore_EDITranFilter{0}\r\n" +
                                    "                            (iTransactionSetId,iFilterID,iQueryId,iConjunction,iFieldId,iOperator,iCompareWith,sCompareValue,sCompareText,\r\n" +
                                    "                            iCompareValue,sFieldName,sName,iValueType) VALUES ({1}, {2}, {3}, {4}, {5}, {6}, {7}, N'{8}',\r\n" +
                                    "                            N'{9}', {10}, N'{11}', N'{12}', {13} );SELECT @@IDENTITY",
                                    sSuffix,
                                    iTransactionSetId,
                                    objEDI.TransactionSetData[i].Filter[j].FilterId,
                                    objEDI.TransactionSetData[i].Filter[j].QueryId,
                                    objEDI.TransactionSetData[i].Filter[j].Conjunction,
                                    objEDI.TransactionSetData[i].Filter[j].FieldId,
                                    objEDI.TransactionSetData[i].Filter[j].Operator,
                                    objEDI.TransactionSetData[i].Filter[j].CompareWith,
                                    SqlSafe(objEDI.TransactionSetData[i].Filter[j].CompareValue),
                                    SqlSafe(objEDI.TransactionSetData[i].Filter[j].CompareText),
                                    objEDI.TransactionSetData[i].Filter[j].iValue,
                                    SqlSafe(objEDI.TransactionSetData[i].Filter[j].FieldName),
                                    SqlSafe(objEDI.TransactionSetData[i].Filter[j].Name),
                                    (int)objEDI.TransactionSetData[i].Filter[j].iValueType
                                );
                            dbCommand = db.GetSqlStringCommand(sSQL);

                            // The variable here holds the new filter row id, which is used as
                            // iTranFilterId for the optional tree row.
                            iTransformDataId = Convert.ToInt32(db.ExecuteScalar(dbCommand, Transaction));

                            // At most one tree row is written per filter, which matches the load
                            // side keeping only the first.
                            if (objEDI.TransactionSetData[i].Filter[j].TreeData != null)
                            {
                                sDeleteDetails = new StringBuilder();
                                sSQL =
                                    string.Format("INSERT INTO cCore_EDIFilterTree{0}(iTranFilterId,iFieldId,\r\n" +
                                        "                            iSubParentId,iParentId,iDataType) VALUES ({1}, {2}, {3}, {4}, {5} )",
                                        sSuffix,
                                        iTransformDataId,
                                        objEDI.TransactionSetData[i].Filter[j].TreeData.FieldId,
                                        objEDI.TransactionSetData[i].Filter[j].TreeData.SubParentId,
                                        objEDI.TransactionSetData[i].Filter[j].TreeData.ParentId,
                                        objEDI.TransactionSetData[i].Filter[j].TreeData.DataType
                                    );
                                dbCommand = db.GetSqlStringCommand(sSQL);
                                db.ExecuteNonQuery(dbCommand, Transaction);
                            }

                        }
                    }
                }


                // The commit is reached only when every statement above has succeeded; any
                // exception before it goes to the catch block and nothing is kept.
                Transaction.Commit();
            }
            catch (Exception e)
            {
                // Transaction is null only when the failure happened before BeginTransaction, and
                // in that case there is nothing to roll back.
                if (Transaction != null)
                    Transaction.Rollback();
                // The caller tells an error apart by an ID of -1, and the Name then carries the
                // exception message.
                return new IdNamePair(-1, e.Message);
            }
            finally
            {
                // This always runs, on success or failure, and closes the connection only if it is
                // still open.
                if (dbConnection != null)
                {
                    if (dbConnection.State == ConnectionState.Open)
                    {
                        dbConnection.Close();
                    }
                }
            }

            // On success the template id is returned together with an empty name. For a new
            // template this is the identity just created.
            return new IdNamePair(iErrorId, "");

        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal; for
        /// example, O'Neil becomes O''Neil. A null input returns null, which string.Format writes
        /// as an empty string.
        /// </summary>
        private static string SqlSafe(string sValue)
        {
            return sValue == null ? null : sValue.Replace("'", "''");
        }

        #endregion

        #region LoadEDIData

        /// <summary>
        /// Rebuilds a full EDIData for one template. It reads the header, the file name formats,
        /// the body rows with their grid, transform and fixed data, and then the transaction sets
        /// with their filters. On any exception it returns a new EDIData whose TemplateId is -1 and
        /// whose TemplateName holds the message.
        /// </summary>
        public EDIData LoadEDIData(int iTemplateId, int iCompId)
        {
            EDIData objEDIData = new EDIData();
            string sSQL = null;
            Database db = null;
            DbCommand dbCommand = null;
            IDataReader dr = null;
            IDataReader drGridInfo = null, drTransformInfo = null, drTranFilter = null, drFilterTree = null, drTransformData = null;
            // The suffix must match the one used by SaveEDIData for the same iCompId, or the reads
            // target different tables.
            string sSuffix = FConvert.GetSuffix(iCompId);
            try
            {
                db = DatabaseWrapper.GetDatabase(iCompId);

                // The header is looked up by id. If no row matches, the header fields stay as the
                // new EDIData set them, and the child queries run anyway.
                sSQL = string.Format("SELECT iTemplateId,sTemplateName,iTemplateFormat,sFilePath,sFieldSeparator,sLineSeparator,iExportOptions,bIsDontStartNewLine,sFileName,sServer,sLoginId,sLoginPwd,sSMSUrl,sEmailId\r\n                                     FROM cCore_EDIHeader{0} WHERE iTemplateId = {1}",
                                     sSuffix, iTemplateId);

                dbCommand = db.GetSqlStringCommand(sSQL);
                dr = db.ExecuteReader(dbCommand);

                // If more than one header row is returned, each one overwrites the fields, so the
                // last row read wins.
                while (dr.Read())
                {
                    objEDIData.TemplateId = Convert.ToInt32(dr["iTemplateId"]);
                    objEDIData.TemplateName = dr["sTemplateName"].ToString();
                    objEDIData.TemplateFormat = (TemplateFormat)Convert.ToInt32(dr["iTemplateFormat"]);
                    objEDIData.FilePath = dr["sFilePath"].ToString();
                    // The separator is saved as a one-character string. Convert.ToChar needs
                    // exactly one character, so "," works, while an empty or longer value throws,
                    // and the method then returns the -1 error object.
                    objEDIData.FieldSeparator = Convert.ToChar(dr["sFieldSeparator"]);
                    objEDIData.LineSeparator = dr["sLineSeparator"].ToString();
                    objEDIData.ExportOptions = (EDIExportOptions)Convert.ToInt32(dr["iExportOptions"]);
                    // The save writes this column as 1 or 0, which Convert.ToBoolean reads back as
                    // true or false.
                    objEDIData.IsDontStartNewLine = Convert.ToBoolean(dr["bIsDontStartNewLine"]);
                    objEDIData.FileName = dr["sFileName"].ToString();
                    objEDIData.Server = dr["sServer"].ToString();
                    objEDIData.LoginId = dr["sLoginId"].ToString();
                    objEDIData.LoginPwd = dr["sLoginPwd"].ToString();
                    objEDIData.SMSUrl = dr["sSMSUrl"].ToString();
                    objEDIData.EmailId = dr["sEmailId"].ToString();
                }
                // Each reader is closed before the next top-level query runs. The nested reads
                // below, however, run while their outer reader is still open.
                dr.Close();

                sSQL =
                    string.Format("SELECT iVoucherType,iSequence,iType,sFieldValue,iStartPosition,iNumberOfChars \r\n" +
                                      "FROM cCore_EDIFileNameFormat{0} WHERE iTemplateId = {1}",
                                     sSuffix, iTemplateId);
                dbCommand = db.GetSqlStringCommand(sSQL);
                dr = db.ExecuteReader(dbCommand);
                List<VWVoucherSeries> lstSeriesId = new List<VWVoucherSeries>();
                VWVoucherSeries objSeriesId;
                while (dr.Read())
                {
                    objSeriesId = new VWVoucherSeries();
                    objSeriesId.VoucherType = Convert.ToInt32(dr["iVoucherType"]);
                    // Sequence is narrowed to a byte here, so a stored value above 255 (for
                    // example 300) throws OverflowException and turns the whole load into the -1
                    // error result.
                    objSeriesId.Sequence = Convert.ToByte(dr["iSequence"]);
                    objSeriesId.Type = Convert.ToInt32(dr["iType"]);
                    objSeriesId.FieldValue = dr["sFieldValue"].ToString();
                    // StartPosition and NumberOfChars are narrowed to Int16, which limits them to
                    // values from -32768 to 32767 when they are read back.
                    objSeriesId.StartPosition = Convert.ToInt16(dr["iStartPosition"]);
                    objSeriesId.NumberOfChars = Convert.ToInt16(dr["iNumberOfChars"]);

                    lstSeriesId.Add(objSeriesId);
                }
                dr.Close();

                // The result is an empty array, not null, when the template has no file name
                // format rows.
                objEDIData.FileNameFormat = lstSeriesId.ToArray();

                // All body rows of the template are read into a single list. Report sections and
                // per-set division rows are only separated after every row has been read.
                sSQL =
                       string.Format("SELECT iReportSetId,iTransactionSetNumber,iDivisionType,bConditional \r\n" +
                                      "FROM cCore_EDISetBody{0} WHERE iTemplateId = {1}",
                                     sSuffix, iTemplateId);

                dbCommand = db.GetSqlStringCommand(sSQL);
                dr = db.ExecuteReader(dbCommand);
                List<ReportData> lstReports = new List<ReportData>();
                ReportData objReport;
                int iReportSetId, iGridInfoId, iTransformInfoId;
                List<TranGridInfo> lstGridInfo;
                TranGridInfo objGridInfo;
                List<TransformData> lstTransformInfo;
                TransformData objTransform;
                List<IdNamePair> lstFixedData;
                IdNamePair objFixedData;
                List<TransactionSetData> lstTransactionSetData;
                List<AdvanceFilterQuery> lstFilterData;
                AdvanceFilterQuery objFilterData;
                List<TreeHierarchyDetails> lstFilterTree;
                TreeHierarchyDetails objFilterTree;
                // For each body row, a query runs for its grid info, and for each grid info row, a
                // further query runs for its transform rows, so the number of queries grows with
                // the number of rows at each level.
                while (dr.Read())
                {
                    objReport = new ReportData();
                    iReportSetId = Convert.ToInt32(dr["iReportSetId"]);
                    objReport.TransactionSetNumber = Convert.ToInt32(dr["iTransactionSetNumber"]);
                    objReport.DivisionType = (DivisionType)Convert.ToInt32(dr["iDivisionType"]);
                    objReport.Conditional = Convert.ToBoolean(dr["bConditional"]);

                    sSQL =
                        string.Format("SELECT iGridInfoId,iFieldType,sFieldValue,iLength,iDataType,iMasterTypeId\r\n" +
                                                "FROM cCore_EDIGridInfo{0} WHERE iReportSetId = {1}",
                                             sSuffix, iReportSetId);

                    dbCommand = db.GetSqlStringCommand(sSQL);
                    // This grid reader stays open while the transform queries for each of its rows
                    // execute.
                    drGridInfo = db.ExecuteReader(dbCommand);
                    lstGridInfo = new List<TranGridInfo>();
                    while (drGridInfo.Read())
                    {
                        objGridInfo = new TranGridInfo();
                        iGridInfoId = Convert.ToInt32(drGridInfo["iGridInfoId"]);
                        objGridInfo.FieldType = Convert.ToInt32(drGridInfo["iFieldType"]);
                        objGridInfo.DataType = (MasterDataType)Convert.ToInt32(drGridInfo["iDataType"]);
                        objGridInfo.MasterTypeId = Convert.ToInt32(drGridInfo["iMasterTypeId"]);
                        objGridInfo.FieldValue = drGridInfo["sFieldValue"].ToString();
                        objGridInfo.Length = Convert.ToInt32(drGridInfo["iLength"]);

                        sSQL =
                           string.Format("SELECT iTransformInfoId,iTransformType,iTable,iValueField,iTextField,iFromCharPosition,iToCharPosition  \r\n" +
                                                    "FROM cCore_EDITransformInfo{0} WHERE iGridInfoId = {1}",
                                                 sSuffix, iGridInfoId);

                        dbCommand = db.GetSqlStringCommand(sSQL);
                        // Transform rows for this grid info are collected into a list, although
                        // only the first one is attached further down.
                        drTransformInfo = db.ExecuteReader(dbCommand);
                        lstTransformInfo = new List<TransformData>();

                        while (drTransformInfo.Read())
                        {
                            objTransform = new TransformData();
                            iTransformInfoId = Convert.ToInt32(drTransformInfo["iTransformInfoId"]);
                            objTransform.TransformType = (TransformType)Convert.ToInt32(drTransformInfo["iTransformType"]);
                            objTransform.Table = Convert.ToInt32(drTransformInfo["iTable"]);
                            objTransform.ValueField = Convert.ToInt32(drTransformInfo["iValueField"]);
                            objTransform.TextField = Convert.ToInt32(drTransformInfo["iTextField"]);
                            objTransform.FromCharPosition = Convert.ToInt32(drTransformInfo["iFromCharPosition"]);
                            objTransform.ToCharPosition = Convert.ToInt32(drTransformInfo["iToCharPosition"]);

                            sSQL =
                                string.Format("SELECT sText,sValue \r\n" +
                                                            "FROM cCore_EDITransformData{0} WHERE iTransformInfoId = {1}",
                                                         sSuffix, iTransformInfoId);

                            dbCommand = db.GetSqlStringCommand(sSQL);
                            // The fixed text and value pairs are read for each transform row,
                            // using that row's id.
                            drTransformData = db.ExecuteReader(dbCommand);
                            lstFixedData = new List<IdNamePair>();
                            while (drTransformData.Read())
                            {
                                objFixedData = new IdNamePair();
                                // sValue goes into Name and sText goes into Tag, which is the
                                // reverse of how SaveEDIData writes them, so a save and load round
                                // trip keeps each pair unchanged.
                                objFixedData.Name = drTransformData["sValue"].ToString();
                                objFixedData.Tag = drTransformData["sText"].ToString();

                                lstFixedData.Add(objFixedData);
                            }
                            drTransformData.Close();
                            // A transform with no pair rows gets a null FixedData. An empty array
                            // that was saved therefore comes back as null.
                            objTransform.FixedData = lstFixedData.Count > 0 ? lstFixedData.ToArray() : null;

                            lstTransformInfo.Add(objTransform);
                        }
                        drTransformInfo.Close();

                        // Only the first transform is kept. Because the save writes at most one
                        // row per grid info, the list normally holds zero or one item.
                        if (lstTransformInfo.Count > 0)
                            objGridInfo.Transform = lstTransformInfo.First();

                        lstGridInfo.Add(objGridInfo);
                    }

                    drGridInfo.Close();

                    objReport.TranGridInfo = lstGridInfo.ToArray();

                    lstReports.Add(objReport);
                }
                dr.Close();

                // Rows whose DivisionType is Normal or Ledger are treated as report sections. All
                // other rows are handed out to transaction sets by TransactionSetNumber further
                // below.
                objEDIData.ReportSectionData = lstReports.Where(p => (p.DivisionType == DivisionType.Normal || p.DivisionType == DivisionType.Ledger)).ToArray();

                sSQL =
                        string.Format("SELECT iTransactionSetId,iTransactionSet,iTransactionSetNumber  \r\n" +
                                      "FROM cCore_EDITransactionSet{0} WHERE iTemplateId = {1}",
                                     sSuffix, iTemplateId);
                dbCommand = db.GetSqlStringCommand(sSQL);
                dr = db.ExecuteReader(dbCommand);
                lstTransactionSetData = new List<TransactionSetData>();
                int iTransactionSetId;
                // The instance created here is replaced on every row that is read, so it is only
                // used when no rows exist, and in that case it is never added.
                TransactionSetData objTransactionSetData = new TransactionSetData();
                while (dr.Read())
                {
                    objTransactionSetData = new TransactionSetData();
                    iTransactionSetId = Convert.ToInt32(dr["iTransactionSetId"]);
                    objTransactionSetData.TransactionSet = Convert.ToInt32(dr["iTransactionSet"]);
                    objTransactionSetData.TransactionSetNumber = Convert.ToInt32(dr["iTransactionSetNumber"]);

                    sSQL =
                            string.Format("SELECT iTranFilterId,iFilterID,iQueryId,iConjunction,iFieldId,iOperator,iCompareWith,sCompareValue,sCompareText,iCompareValue,sFieldName,sName,iValueType  \r\n" +
                                          "FROM cCore_EDITranFilter{0} WHERE iTransactionSetId = {1}",
                                         sSuffix, iTransactionSetId);
                    dbCommand = db.GetSqlStringCommand(sSQL);
                    drTranFilter = db.ExecuteReader(dbCommand);
                    lstFilterData = new List<AdvanceFilterQuery>();
                    int iTranFilterId;
                    // Filter rows are read per transaction set. Each one carries its own id so
                    // that its tree row can be found.
                    while (drTranFilter.Read())
                    {
                        objFilterData = new AdvanceFilterQuery();

                        iTranFilterId = Convert.ToInt32(drTranFilter["iTranFilterId"]);
                        objFilterData.FilterId = Convert.ToInt32(drTranFilter["iFilterID"]);
                        objFilterData.QueryId = Convert.ToInt32(drTranFilter["iQueryId"]);
                        objFilterData.Conjunction = Convert.ToInt32(drTranFilter["iConjunction"]);
                        objFilterData.FieldId = Convert.ToInt32(drTranFilter["iFieldId"]);
                        objFilterData.Operator = Convert.ToInt32(drTranFilter["iOperator"]);
                        objFilterData.CompareWith = Convert.ToInt32(drTranFilter["iCompareWith"]);
                        objFilterData.CompareValue = drTranFilter["sCompareValue"].ToString();
                        objFilterData.CompareText = drTranFilter["sCompareText"].ToString();
                        // The iCompareValue column goes into iValue, which mirrors the column the
                        // save writes it to.
                        objFilterData.iValue = Convert.ToInt32(drTranFilter["iCompareValue"]);
                        objFilterData.FieldName = drTranFilter["sFieldName"].ToString();
                        objFilterData.Name = drTranFilter["sName"].ToString();
                        objFilterData.iValueType = (MasterDataType)Convert.ToInt32(drTranFilter["iValueType"]);

                        sSQL =
                                string.Format("SELECT iFieldId,iSubParentId,iParentId,iDataType \r\n" +
                                                "FROM cCore_EDIFilterTree{0} WHERE iTranFilterId = {1}",
                                             sSuffix, iTranFilterId);
                        dbCommand = db.GetSqlStringCommand(sSQL);
                        drFilterTree = db.ExecuteReader(dbCommand);
                        lstFilterTree = new List<TreeHierarchyDetails>();
                        while (drFilterTree.Read())
                        {
                            objFilterTree = new TreeHierarchyDetails();

                            objFilterTree.FieldId = Convert.ToInt32(drFilterTree["iFieldId"]);
                            objFilterTree.SubParentId = Convert.ToInt32(drFilterTree["iSubParentId"]);
                            objFilterTree.ParentId = Convert.ToInt32(drFilterTree["iParentId"]);
                            objFilterTree.DataType = Convert.ToInt32(drFilterTree["iDataType"]);

                            lstFilterTree.Add(objFilterTree);
                        }
                        drFilterTree.Close();
                        // Only the first tree row is kept, which matches the save writing at most
                        // one tree row per filter. With no tree row, TreeData is left unset.
                        if (lstFilterTree.Count > 0)
                            objFilterData.TreeData = lstFilterTree.First();

                        lstFilterData.Add(objFilterData);
                    }
                    drTranFilter.Close();

                    objTransactionSetData.Filter = lstFilterData.ToArray();

                    // Division rows are matched to this set by TransactionSetNumber, excluding
                    // Normal and Ledger rows. ToArray evaluates the filter immediately, while
                    // objTransactionSetData still refers to this row's object. If two sets share a
                    // number, both receive the same division rows.
                    objTransactionSetData.DivisionWiseData = lstReports.Where(p => (p.TransactionSetNumber == objTransactionSetData.TransactionSetNumber && p.DivisionType != DivisionType.Normal && p.DivisionType != DivisionType.Ledger)).ToArray();

                    lstTransactionSetData.Add(objTransactionSetData);
                }

                dr.Close();

                objEDIData.TransactionSetData = lstTransactionSetData.ToArray();
            }
            catch (Exception e)
            {
                // The partly built object is discarded and replaced with an error marker:
                // TemplateId is -1 and TemplateName holds the message.
                objEDIData = new EDIData();
                objEDIData.TemplateId = -1;
                objEDIData.TemplateName = e.Message;

                return objEDIData;
            }
            finally
            {
                // Only the connection of the last command created is checked and closed, if it is
                // not already closed.
                if (dbCommand != null)
                {
                    if (dbCommand.Connection != null)
                    {
                        if (dbCommand.Connection.State != ConnectionState.Closed)
                        {
                            dbCommand.Connection.Close();
                        }
                    }
                }
            }

            return objEDIData;
        }

        #endregion

        #region LoadEDITemplates

        /// <summary>
        /// Returns the id and name of every template header for the company, in the order the
        /// server returns them. On failure it returns a single pair with ID -1 and the exception
        /// message as the name.
        /// </summary>
        public IdNamePair[] LoadEDITemplates(int iCompId)
        {
            string sSQL = null;
            DbCommand dbCommand = null;
            IDataReader dr = null;
            List<IdNamePair> lstEDITemplates = new List<IdNamePair>();
            try
            {
                Database db = DatabaseWrapper.GetDatabase(iCompId);
                string sSuffix = FConvert.GetSuffix(iCompId);
                // No WHERE or ORDER BY clause is used, so every header row is returned in whatever
                // order the server produces.
                sSQL = string.Format("SELECT iTemplateId,sTemplateName FROM cCore_EDIHeader{0}", sSuffix);
                dbCommand = db.GetSqlStringCommand(sSQL);
                dr = db.ExecuteReader(dbCommand);

                while (dr.Read())
                {
                    IdNamePair obj = new IdNamePair();
                    obj.ID = Convert.ToInt32(dr["iTemplateId"]);
                    obj.Name = dr["sTemplateName"].ToString();
                    lstEDITemplates.Add(obj);
                }

                dr.Close();
            }
            catch (Exception e)
            {
                // Any pairs already read are discarded, so the error result always contains
                // exactly one element.
                lstEDITemplates = new List<IdNamePair>();
                lstEDITemplates.Add(new IdNamePair(-1, e.Message));

                return lstEDITemplates.ToArray();
            }
            finally
            {
                if (dbCommand != null)
                {
                    if (dbCommand.Connection != null)
                    {
                        if (dbCommand.Connection.State != ConnectionState.Closed)
                        {
                            dbCommand.Connection.Close();
                        }
                    }
                }
            }

            return lstEDITemplates.ToArray();
        }

        #endregion

        #region LaodEDIVoucherHeaders

        /// <summary>
        /// Returns the iHeaderId of every tCore_Header row with the given voucher type whose iDate
        /// falls between iStartDate and iEndDate. BETWEEN includes both ends, so a start and end of
        /// 5 and 9 match dates 5 through 9.
        /// </summary>
        public int[] LaodEDIVoucherHeaders(int iVoucherType, int iStartDate, int iEndDate, int iCompId)
        {
            string sSQL = null;
            DbCommand dbCommand = null;
            IDataReader dr = null;
            List<int> lstEDITemplates = new List<int>();
            try
            {
                Database db = DatabaseWrapper.GetDatabase(iCompId);
                // All four values are integers formatted directly into the query text, and the
                // table name takes the suffix for iCompId.
                sSQL = string.Format("select iHeaderId from tCore_Header{0} where iVoucherType={1} and iDate between {2} and {3}",
                                        FConvert.GetSuffix(iCompId), iVoucherType, iStartDate, iEndDate);
                dbCommand = db.GetSqlStringCommand(sSQL);
                dr = db.ExecuteReader(dbCommand);

                while (dr.Read())
                {
                    lstEDITemplates.Add(Convert.ToInt32(dr["iHeaderId"]));
                }

                dr.Close();
            }
            catch (Exception e)
            {
                // The message is kept in m_sError and -1 is added after any ids that were already
                // read. For example, a failure after reading 5 and 9 returns 5, 9, -1, so callers
                // must check for -1 rather than rely on the array length.
                m_sError = e.Message;
                lstEDITemplates.Add(-1);
                return lstEDITemplates.ToArray();
            }

            // An empty array means no header matched, not that an error occurred, because errors
            // always add -1.
            return lstEDITemplates.ToArray();
        }

        #endregion
    }
}

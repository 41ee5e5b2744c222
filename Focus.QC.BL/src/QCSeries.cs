/*
 * Saves, reads and deletes document number series rows in mQC_DocumentNumberSeries, in the
 * database chosen by company ID. Each row describes one segment of a number: a sequence, a type, a
 * field or literal value, a start position, a character count, a field ID and a screen. Saving
 * clears the rows for one screen and voucher type, then inserts the new items inside a single
 * transaction. Reading falls back to voucher type 0, and deleting removes one screen and voucher
 * type pair. All three methods write errors to the log file named by strLogFile, their only shared
 * state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Data;
using System.Data.Common;

using System.Data.SqlTypes;
using System.Data.SqlClient;

using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.DatabaseFactory;
using Focus.QC.DataStructs;
using Focus.Common.DataStructs;
using Focus.Common.BL;

using Focus.QC.BL;


namespace Focus.QC.BL
{
    public partial class QCSeries
    {
        /// <summary>
        /// The name is computed once, when the instance is created, so an instance kept past
        /// midnight keeps logging to the earlier day's file; day and month are padded to two
        /// digits, and the year keeps all its digits.
        /// </summary>
        string strLogFile = string.Format("QualityControl{0:d2}{1:d2}{2:d2}.txt", System.DateTime.Now.Day, System.DateTime.Now.Month, System.DateTime.Now.Year);

        #region Document Number Series

        /// <summary>
        /// Replaces the whole series for the screen and voucher type of the first item; all items
        /// are expected to share them.
        /// </summary>
        public int SaveQCDocumentSeries(List<QCDocumentNumberSeries> lstQCDocumentNumberSeries, ref string sMessage, int iCompanyID)
        {
            Database oDatabase;

            DbConnection cnDatabase = null;
            DbCommand dCmd = null;
            // Holds the affected-row count of the latest statement and becomes the return value;
            // any exception resets it to 0.
            int iOutput = 0;

            // The Database is picked per company, so each company's series lives in its own
            // database.
            oDatabase = DatabaseWrapper.GetDatabase(iCompanyID);
            try
            {
                // The using block disposes the connection on both normal exit and exception, and
                // that disposal is what ends a transaction that was never committed.
                using (cnDatabase = oDatabase.CreateConnection())
                {
                    cnDatabase.Open();
                    DbTransaction tran = cnDatabase.BeginTransaction();

                    string sqlCommand = string.Empty;
                    // Throws on an empty list; the catch then reports the exception message.
                    sqlCommand = sqlCommand + string.Format("delete from mQC_DocumentNumberSeries where iScrenId = {0} and iVoucherType = {1} ", lstQCDocumentNumberSeries[0].ScreenId, lstQCDocumentNumberSeries[0].VoucherType);

                    dCmd = oDatabase.GetSqlStringCommand(sqlCommand);
                    // A timeout of 0 lets the delete run without a time limit.
                    dCmd.CommandTimeout = 0;

                    // The delete and the inserts share one transaction; it is rolled back when the
                    // connection closes without a commit.
                    iOutput = Convert.ToInt32(oDatabase.ExecuteNonQuery(dCmd, tran));

                    // Items are inserted in list order, but the iSeq column takes each item's Seq
                    // value, not the loop index.
                    for (int ik = 0; ik < lstQCDocumentNumberSeries.Count; ik++)
                    {
                        // Rows whose FieldOrValue is null are skipped.
                        if (lstQCDocumentNumberSeries[ik].FieldOrValue != null)
                        {
                            // Only numeric values are formatted into the SQL text; the field or
                            // value string goes through the @sField parameter, so quotes inside it
                            // need no escaping.
                            sqlCommand = string.Empty;
                            // Placeholder {5} (the loop index) is never used in the format string.
                            sqlCommand = string.Format("INSERT INTO mQC_DocumentNumberSeries(iVoucherType,iSeq,iType,sField,iStartPos,iNumChars,iFieldId,iScrenId) " +
                                "VALUES({0},{1},{2},@sField,{3},{4},{6},{7});",
                                lstQCDocumentNumberSeries[ik].VoucherType,
                                lstQCDocumentNumberSeries[ik].Seq,
                                lstQCDocumentNumberSeries[ik].Type,
                                lstQCDocumentNumberSeries[ik].StartingChatacter,
                                lstQCDocumentNumberSeries[ik].NoOFChatacter,
                                ik,
                                lstQCDocumentNumberSeries[ik].iFieldId,
                                lstQCDocumentNumberSeries[ik].ScreenId);
                        }
                        else
                        {
                            continue;
                        }


                        // A new command is built for each row, so each command carries only its
                        // own @sField parameter.
                        dCmd = oDatabase.GetSqlStringCommand(sqlCommand);

                        SqlParameter sp1 = new SqlParameter();
                        sp1.DbType = DbType.String;
                        sp1.ParameterName = "@sField";
                        // This value is never null here, because null items were skipped above.
                        sp1.Value = lstQCDocumentNumberSeries[ik].FieldOrValue;
                        dCmd.Parameters.Add(sp1);


                        dCmd.CommandTimeout = 0;
                        // Every insert runs in the same transaction as the delete, so if the third
                        // item fails, the delete and the first two inserts are discarded as well.
                        iOutput = Convert.ToInt32(oDatabase.ExecuteNonQuery(dCmd, tran));

                        // The message and return value show the last statement; a statement
                        // that fails throws, and the catch reports 0 with nothing saved.
                        if (iOutput > 0)
                        {
                            sMessage = "Saved Successfully";
                        }
                        else
                        {
                            sMessage = "Not Saved";
                        }


                    }
                    // The commit runs only after the loop ends. If every item had a null value,
                    // only the delete is committed, and sMessage keeps whatever the caller passed
                    // in.
                    tran.Commit();
                }
            }
            catch (Exception ex)
            {
                // Zero tells the caller the save failed, and sMessage carries the exception text
                // instead of a status word.
                iOutput = 0;
                sMessage = ex.Message;
                FConvert.LogFile(strLogFile, ex.Message);
            }
            finally
            {
                if (dCmd != null && dCmd.Connection != null && dCmd.Connection.State == ConnectionState.Open)
                {
                    dCmd.Connection.Close();
                }
            }

            // On success this is the row count of the last insert, or of the delete when no insert
            // ran.
            return iOutput;
        }

        /// <summary>
        /// A screen id of 0 or less matches every screen. When the voucher type has no rows, rows
        /// for voucher type 0 are returned instead.
        /// </summary>
        public List<QCDocumentNumberSeries> GetQCDocumentNumberSeries(int iVoucherType, int iCompanyID, int iScreenId = 0)
        {
            IDataReader oIDataReader = null;
            DbCommand dCmd1 = null;

            string strSQLCmd = string.Empty;
            // The list is created up front, so callers always get a list: it is empty when there
            // are no rows or when an error occurs before the first row is read.
            List<QCDocumentNumberSeries> oDocNumSeries = new List<QCDocumentNumberSeries>();

            try
            {
                Database oDatabase = DatabaseWrapper.GetDatabase(iCompanyID);

                // With voucher type 5 and screen 0, if any screen has voucher type 5 rows, all of
                // those rows are returned; otherwise all voucher type 0 rows come back. Both
                // branches use the same screen filter, so with screen 3 and no voucher type 5 rows
                // for that screen, you get the voucher type 0 rows for screen 3, even when other
                // screens have voucher type 5 rows.
                strSQLCmd = string.Format(@"if exists(select * from mQC_DocumentNumberSeries where iVoucherType={0} and iScrenId=Case when {1}>0 then {1} else iScrenId end )
                            begin
                            select iVoucherType, iScrenId,iType,sField,iStartPos,iNumChars,isnull(iFieldId,-1) iFieldId  from mQC_DocumentNumberSeries where iVoucherType={0} and iScrenId=Case when {1}>0 then {1} else iScrenId end 
                            end
                            else
                            begin
                            select iVoucherType, iScrenId,iType,sField,iStartPos,iNumChars,isnull(iFieldId,-1) iFieldId  from mQC_DocumentNumberSeries where iVoucherType=0 and iScrenId=Case when {1}>0 then {1} else iScrenId end
                            end;", iVoucherType, iScreenId);

                dCmd1 = oDatabase.GetSqlStringCommand(strSQLCmd);
                dCmd1.CommandType = CommandType.Text;
                oIDataReader = oDatabase.ExecuteReader(dCmd1);
                while (oIDataReader.Read())
                {
                    QCDocumentNumberSeries oDocSeries = new QCDocumentNumberSeries();

                    oDocSeries.VoucherType = Convert.ToInt32(oIDataReader["iVoucherType"]);
                    oDocSeries.ScreenId = Convert.ToInt32(oIDataReader["iScrenId"]);
                    oDocSeries.Type = Convert.ToInt32(oIDataReader["iType"]);
                    // ToString turns a database null into an empty string rather than null.
                    // SaveQCDocumentSeries would therefore insert such a row instead of skipping
                    // it.
                    oDocSeries.FieldOrValue = oIDataReader["sField"].ToString();
                    oDocSeries.StartingChatacter = Convert.ToInt32(oIDataReader["iStartPos"]);
                    oDocSeries.NoOFChatacter = Convert.ToInt32(oIDataReader["iNumChars"]);
                    // A null iFieldId arrives here as -1 because of the query's isnull, so
                    // Convert.ToInt32 never sees DBNull for this column.
                    oDocSeries.iFieldId = Convert.ToInt32(oIDataReader["iFieldId"]);
                    
                    oDocNumSeries.Add(oDocSeries);
                }
                oIDataReader.Close();
            }
            catch (Exception ex)
            {
                // Errors are logged and whatever rows were read so far are returned; the reader is
                // left open on that path.
                FConvert.LogFile(strLogFile, ex.Message);
            }
            finally
            {
                if (dCmd1 != null && dCmd1.Connection != null && dCmd1.Connection.State == ConnectionState.Open)
                {
                    dCmd1.Connection.Close();
                }
            }

            return oDocNumSeries;
        }

        /// <summary>
        /// sError is passed by value, so the caller never sees the message set in the catch.
        /// </summary>
        public bool DeleteQCDocumentNumberSeries(string sError, int iCompanyID, int iScreenId, int iVoucherType)
        {

            DbCommand dCmd = null;
            string strSQLCmd = string.Empty;
            try
            {
                Database oDatabase = DatabaseWrapper.GetDatabase(iCompanyID);

                // Removes every row for the screen and voucher type pair, the same set
                // SaveQCDocumentSeries clears before it inserts. It runs as a single statement
                // with no explicit transaction.
                strSQLCmd = string.Format(@"Delete from mQC_DocumentNumberSeries where iScrenId = {0} and iVoucherType = {1};", iScreenId, iVoucherType);

                dCmd = oDatabase.GetSqlStringCommand(strSQLCmd);
                dCmd.CommandType = CommandType.Text;

                // Returns false when nothing matched as well as on error.
                if (oDatabase.ExecuteNonQuery(dCmd) > 0)
                    return true;
                else
                {
                    return false;
                }

            }
            catch (Exception ex)
            {
                sError = ex.Message;
                FConvert.LogFile(strLogFile, ex.Message);
                // On failure the error text reaches only the log file.
                return false;
            }
            finally
            {
                if (dCmd != null && dCmd.Connection != null && dCmd.Connection.State == ConnectionState.Open)
                    dCmd.Connection.Close();
            }

        }
        #endregion


    }
}

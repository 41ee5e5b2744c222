/*
 * Keeps the reconciliation's clearance and column-choice tables and builds each screen's column
 * list. GetAllFields merges the fixed field list with the rows GetTreeCustomization reads for the
 * screen type. BRSUser joins that list only when CheckBRSUserFieldExistance finds the sBRSUser
 * column. The chosen columns come first in their saved order and the unchosen ones follow.
 * SaveTreeCustomization replaces a screen type's rows in one transaction, and CreateBRSUserField
 * adds the user column that the check looks for. Methods that read or write the tables call
 * CreateTables first, and its guarded script makes them only when they are absent, so no separate
 * setup step is needed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.CoreTransaction.DataStructs;
using Focus.DatabaseFactory;

namespace Focus.CoreTransaction.BL
{
    /// <summary>
    /// The reconciliation's own tables and its grid columns. No source names where a clearance
    /// or a reconciliation screen's columns are kept: the clearance of a voucher line is a row of
    /// tCore_BankReconciliation (by its transaction id, with the reconciling user once the
    /// BRSUser field is made), the chosen columns rows of cCore_BRSGridCustomization by screen
    /// type; both are made before use.
    /// </summary>
    public partial class BankReconciliation
    {
        /// <summary>
        /// Each table is made only when it is absent, so the script can run before every read and
        /// write. A clearance row is keyed by transaction id, so a transaction has at most one
        /// clearance date. Grid rows have no key; SaveTreeCustomization keeps one set per screen
        /// type by deleting the old rows before it inserts the new ones.
        /// </summary>
        private const string CREATE_TABLES = @"if not exists (select * from sys.tables where name = 'tCore_BankReconciliation')
    create table tCore_BankReconciliation (iTransactionId bigint not null primary key, iYearId int not null, iClearanceDate int not null)
if not exists (select * from sys.tables where name = 'cCore_BRSGridCustomization')
    create table cCore_BRSGridCustomization (iScreenTypeId int not null, sFieldName nvarchar(100) not null, sHeaderText nvarchar(200), iWidth int, iColumnIndex int, iPrecision int)";

        /// <summary>
        /// The columns a reconciliation row can show, in the order of the screens' fixed
        /// indexes (status 2, clearance date 3, number 4, date 5, debit 6, credit 7, cheque 8
        /// once the two leading cells are counted). DataType 4 is a date.
        /// </summary>
        private static readonly GridCustomization[] m_arrFields =
        {
            new GridCustomization { FieldId = 1, FieldName = "BRSStatus", HeaderText = "Status" },
            new GridCustomization { FieldId = 2, FieldName = "iDueDate", HeaderText = "Clearance Date", DataType = 4 },
            new GridCustomization { FieldId = 3, FieldName = "sVoucherNo", HeaderText = "Document No" },
            new GridCustomization { FieldId = 4, FieldName = "Date", HeaderText = "Date", DataType = 4 },
            new GridCustomization { FieldId = 5, FieldName = "DebitAmount", HeaderText = "Debit Amount" },
            new GridCustomization { FieldId = 6, FieldName = "CreditAmount", HeaderText = "Credit Amount" },
            new GridCustomization { FieldId = 7, FieldName = "sChequeNo", HeaderText = "Cheque No" },
            new GridCustomization { FieldId = 8, FieldName = "iVoucherType", HeaderText = "Document Type" },
            new GridCustomization { FieldId = 9, FieldName = "iTransactionId", HeaderText = "iTransactionId" },
            new GridCustomization { FieldId = 10, FieldName = "Code", HeaderText = "Account" },
            new GridCustomization { FieldId = 11, FieldName = "BookNo", HeaderText = "Book Account" },
            new GridCustomization { FieldId = 12, FieldName = "Amount", HeaderText = "Amount" },
            new GridCustomization { FieldId = 13, FieldName = "iBodyId", HeaderText = "iBodyId" }
        };

        /// <summary>
        /// Kept out of m_arrFields because GetAllFields adds it only when tCore_BankReconciliation
        /// has the sBRSUser column. Its FieldId of 14 places it after every other field among the
        /// unchosen columns.
        /// </summary>
        private static readonly GridCustomization m_objBRSUserField = new GridCustomization { FieldId = 14, FieldName = "BRSUser", HeaderText = "BRS User" };

        /// <summary>
        /// A no-op once both tables exist, so callers may run it on every request.
        /// </summary>
        private static void CreateTables(Database objDb)
        {
            objDb.ExecuteNonQuery(objDb.GetSqlStringCommand(CREATE_TABLES));
        }

        /// <summary>
        /// Every column of the screen, the chosen ones (Exist) first in their saved order with
        /// their saved caption, width and precision; BRSUser only once its field is made.
        /// </summary>
        public GridCustomization[] GetAllFields(GetAllBRSFields objGetAllBRSFields, ref string strError, int iCompanyId, int iLanguageId)
        {
            // Filled field by field, so when a step throws, the fields added so far are still
            // returned, sorted, with the message in strError.
            List<GridCustomization> lstFields = new List<GridCustomization>();
            try
            {
                int iErrorNo = 0;
                List<GridCustomization> lstAll = m_arrFields.ToList();
                // A failed check also leaves its message in strError and leaves BRSUser out of the
                // list.
                if (CheckBRSUserFieldExistance(iCompanyId, ref iErrorNo, ref strError))
                    lstAll.Add(m_objBRSUserField);
                // Saved rows come back ordered by iColumnIndex. When nothing is saved for the
                // screen type, every field comes back unchosen.
                GridCustomization[] arrSaved = GetTreeCustomization(objGetAllBRSFields.ScreenTypeId, ref strError, iCompanyId);
                foreach (GridCustomization objField in lstAll)
                {
                    // Matching is by field name. A saved row whose name is not in the list is
                    // dropped, and a field saved twice takes its first row, which is the one with
                    // the lowest index.
                    GridCustomization objSaved = arrSaved.FirstOrDefault(p => p.FieldName == objField.FieldName);
                    lstFields.Add(new GridCustomization
                    {
                        Exist = objSaved != null,
                        ScreenTypeId = objGetAllBRSFields.ScreenTypeId,
                        FieldId = objField.FieldId,
                        FieldName = objField.FieldName,
                        InternalFieldName = objField.FieldName,
                        Caption = objField.HeaderText,
                        HeaderText = objSaved != null && !string.IsNullOrEmpty(objSaved.HeaderText) ? objSaved.HeaderText : objField.HeaderText,
                        DataType = objField.DataType,
                        Width = objSaved != null ? objSaved.Width : 0,
                        iPrecision = objSaved != null ? objSaved.iPrecision : 0,
                        ColumnIndex = objSaved != null ? objSaved.ColumnIndex : arrSaved.Length + objField.FieldId
                    });
                }
            }
            catch (Exception ex)
            {
                strError = ex.Message;
            }
            // The sort runs on whatever was built, whether the build succeeded or failed.
            return lstFields.OrderBy(p => p.ColumnIndex).ToArray();
        }

        /// <summary>
        /// The columns saved for the screen type, in their order.
        /// </summary>
        public GridCustomization[] GetTreeCustomization(int iScreenTypeId, ref string strError, int iCompanyId)
        {
            List<GridCustomization> lstSaved = new List<GridCustomization>();
            try
            {
                Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
                // Making the tables first means a new company database reads as having nothing
                // saved rather than failing.
                CreateTables(objDb);
                DbCommand dbCmd = objDb.GetSqlStringCommand("select sFieldName, sHeaderText, iWidth, iColumnIndex, iPrecision from cCore_BRSGridCustomization where iScreenTypeId = @ScreenTypeId order by iColumnIndex");
                objDb.AddInParameter(dbCmd, "@ScreenTypeId", DbType.Int32, iScreenTypeId);
                foreach (DataRow dr in objDb.ExecuteDataSet(dbCmd).Tables[0].Rows)
                {
                    // FieldId, Caption and DataType are left unset here; GetAllFields takes them
                    // from the fixed list.
                    lstSaved.Add(new GridCustomization
                    {
                        Exist = true,
                        IsSelected = true,
                        ScreenTypeId = iScreenTypeId,
                        FieldName = Convert.ToString(dr["sFieldName"]),
                        HeaderText = Convert.ToString(dr["sHeaderText"]),
                        Width = dr["iWidth"] == DBNull.Value ? 0 : Convert.ToInt32(dr["iWidth"]),
                        ColumnIndex = dr["iColumnIndex"] == DBNull.Value ? 0 : Convert.ToInt32(dr["iColumnIndex"]),
                        iPrecision = dr["iPrecision"] == DBNull.Value ? 0 : Convert.ToInt32(dr["iPrecision"])
                    });
                }
            }
            catch (Exception ex)
            {
                // On failure, the rows read before it are still returned, with the message in
                // strError.
                strError = ex.Message;
            }
            return lstSaved.ToArray();
        }

        /// <summary>
        /// Replaces the screen type's columns by the chosen ones, in the order sent. Returns the
        /// error, empty when saved.
        /// </summary>
        public string SaveTreeCustomization(SaveGridCustomization objSaveGridCustomization, int iCompanyId)
        {
            try
            {
                Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
                CreateTables(objDb);
                using (DbConnection objCon = objDb.CreateConnection())
                {
                    objCon.Open();
                    // The delete and the inserts share one transaction, so a failure part way
                    // through leaves the screen type's earlier columns in place.
                    DbTransaction objTran = objCon.BeginTransaction();
                    try
                    {
                        DbCommand dbDelete = objDb.GetSqlStringCommand("delete from cCore_BRSGridCustomization where iScreenTypeId = @ScreenTypeId");
                        objDb.AddInParameter(dbDelete, "@ScreenTypeId", DbType.Int32, objSaveGridCustomization.ScreenTypeId);
                        objDb.ExecuteNonQuery(dbDelete, objTran);
                        // When no array is sent, the screen type's columns are deleted and none
                        // are saved, so GetAllFields then shows every field as unchosen.
                        GridCustomization[] arrFields = objSaveGridCustomization.GridCustomization ?? new GridCustomization[0];
                        for (int i = 0; i < arrFields.Length; i++)
                        {
                            DbCommand dbInsert = objDb.GetSqlStringCommand("insert into cCore_BRSGridCustomization (iScreenTypeId, sFieldName, sHeaderText, iWidth, iColumnIndex, iPrecision) values (@ScreenTypeId, @FieldName, @HeaderText, @Width, @ColumnIndex, @Precision)");
                            objDb.AddInParameter(dbInsert, "@ScreenTypeId", DbType.Int32, objSaveGridCustomization.ScreenTypeId);
                            // Null names and captions are stored as empty strings; an empty
                            // caption makes GetAllFields fall back to the default one.
                            objDb.AddInParameter(dbInsert, "@FieldName", DbType.String, arrFields[i].FieldName ?? string.Empty);
                            objDb.AddInParameter(dbInsert, "@HeaderText", DbType.String, arrFields[i].HeaderText ?? string.Empty);
                            objDb.AddInParameter(dbInsert, "@Width", DbType.Int32, arrFields[i].Width);
                            // The stored index is the row's position in the sent array, not the
                            // ColumnIndex it carries, so saved indexes always run 0, 1, 2 in the
                            // order sent.
                            objDb.AddInParameter(dbInsert, "@ColumnIndex", DbType.Int32, i);
                            objDb.AddInParameter(dbInsert, "@Precision", DbType.Int32, arrFields[i].iPrecision);
                            objDb.ExecuteNonQuery(dbInsert, objTran);
                        }
                        objTran.Commit();
                    }
                    catch
                    {
                        objTran.Rollback();
                        // Rethrown after the rollback so that the outer catch returns its message.
                        throw;
                    }
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// True when the clearances keep the reconciling user (the BRSUser field is made).
        /// </summary>
        public bool CheckBRSUserFieldExistance(int iCompanyId, ref int iErrorNo, ref string strErrorMsg)
        {
            try
            {
                Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
                // object_id yields null when the table is missing, so the count is 0 and the
                // answer is false; no create step is needed here.
                DbCommand dbCmd = objDb.GetSqlStringCommand("select count(*) from sys.columns where object_id = object_id('tCore_BankReconciliation') and name = 'sBRSUser'");
                return Convert.ToInt32(objDb.ExecuteScalar(dbCmd)) > 0;
            }
            catch (Exception ex)
            {
                // A value of -1 and the message mark a failed check, and callers carry on as if
                // the field were absent.
                iErrorNo = -1;
                strErrorMsg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Makes the BRSUser field (the reconciling user of each clearance). Returns the error,
        /// empty when made.
        /// </summary>
        public string CreateBRSUserField(int iCompanyId)
        {
            try
            {
                Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
                // The table must exist before the column can be added to it. The guard in the
                // alter makes repeated calls do nothing.
                CreateTables(objDb);
                objDb.ExecuteNonQuery(objDb.GetSqlStringCommand(@"if not exists (select * from sys.columns where object_id = object_id('tCore_BankReconciliation') and name = 'sBRSUser')
    alter table tCore_BankReconciliation add sBRSUser nvarchar(100)"));
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
    }
}

/*
 * Reads, saves and deletes units of measure for a company through an Enterprise Library Database
 * object. Each method gets the company's database, opens a connection, and catches exceptions,
 * reporting them through the iErrorNo and strErrorMsg ref parameters with -1 and the exception
 * text. Reading goes through a view named with a year id, while saving, counting and deleting work
 * on mCore_Units and mCore_UnitConversion. Saving checks each unit's name and code pair for
 * clashes inside one transaction. Deleting can go through a guard that first counts the conversion
 * rows referring to the unit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.CoreMasters.DataStructs;
using System.Data.Common;
using System.Data;
using System.Dynamic;

namespace Focus.CoreMasters.BL
{
    public class UnitMaster : IUnitMaster
    {
        /// <summary>
        /// Set by each method at its start and cleared in its finally block, so it holds a value
        /// only during a call; calls running at once on the same instance share it.
        /// </summary>
        private Database m_objDB = null;

        /// <summary>
        /// Returns each unit with a positive master id from the view for the year id that
        /// FConvert.GetYearId gives for the company; iErrorNo and strErrorMsg are left untouched on
        /// success.
        /// </summary>
        public UnitMasterDs[] getAllUnits(int iCompanyId, ref int iErrorNo, ref string strErrorMsg)
        {
            m_objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            List<UnitMasterDs> lstUnitMasterDs = new List<UnitMasterDs>();
            int iYearId = Focus.Common.DataStructs.FConvert.GetYearId(iCompanyId);
            DbConnection DbCon = null;
            string SQL = String.Empty;

            try
            {
                DbCon = m_objDB.CreateConnection();
                DbCon.Open();

                // With a year id of 3 the query reads vmCore_Units_3, and the filter iMasterId>0
                // leaves out rows with zero or negative ids.
                SQL = string.Format(" SELECT [iMasterId],[sName],[sCode] ,[iNoOfDecimals],[iRoundingType]" +
                            " FROM vmCore_Units_{0} where iMasterId>0 ", iYearId);

                IDataReader objIDataReader = m_objDB.ExecuteReader(CommandType.Text, SQL);

                UnitMasterDs objUnitMasterDs;
                bool bDataFound = false;
                while (objIDataReader.Read())
                {
                    objUnitMasterDs = new UnitMasterDs();
                    // Each column goes through ToString before conversion, so a DBNull becomes an
                    // empty string, Convert throws a FormatException, and the catch turns it into
                    // error -1.
                    objUnitMasterDs.UnitId = Convert.ToInt32(objIDataReader["iMasterId"].ToString());
                    objUnitMasterDs.UnitName = objIDataReader["sName"].ToString();
                    objUnitMasterDs.UnitCode = objIDataReader["sCode"].ToString();
                    objUnitMasterDs.NoOfDecimals = Convert.ToInt32(objIDataReader["iNoOfDecimals"].ToString());
                    objUnitMasterDs.RoundingType = Convert.ToByte(objIDataReader["iRoundingType"].ToString());
                    lstUnitMasterDs.Add(objUnitMasterDs);
                    bDataFound = true;
                }
                objIDataReader.Close();
                objIDataReader.Dispose();

                // On success the caller never gets an empty array: when no row matched, a single
                // default-constructed UnitMasterDs is returned in its place.
                if (!bDataFound)
                {
                    objUnitMasterDs = new UnitMasterDs();
                    lstUnitMasterDs.Add(objUnitMasterDs);
                }

                return lstUnitMasterDs.ToArray();
            }
            catch (Exception Ex)
            {
                iErrorNo = -1;
                strErrorMsg = Ex.ToString();
                // Returns the units read before the exception, which may be none.
                return lstUnitMasterDs.ToArray();
            }
            finally
            {
                lstUnitMasterDs = null;
                SQL = null;
                m_objDB = null;
                if (DbCon.State != ConnectionState.Closed) DbCon.Close();
            }
        }
        /// <summary>
        /// Inserts rows whose UnitId is 0 and updates the others by iUnitId, all in one
        /// transaction. A row whose name and code pair clashes is skipped, and the transaction is
        /// then rolled back at the end. Otherwise it commits and sets iErrorNo to 1.
        /// </summary>
        public void saveUnitMaster(int iCompanyId, UnitMasterDs[] arrUnitMasterDs, ref int iErrorNo, ref string strErrorMsg)
        {
            m_objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            DbTransaction objDBTransaction = null;
            DbConnection DbCon = null;
            DbCommand dbCommand = null;

            bool bError = false;
            try
            {
                DbCon = m_objDB.CreateConnection();
                DbCon.Open();
                objDBTransaction = DbCon.BeginTransaction();
                // One command object is reused for the lookup and the write of every row; its text
                // and parameters are reset before each use.
                dbCommand = m_objDB.DbProviderFactory.CreateCommand();

                string errorMsg = "";

                for (int i = 0; i < arrUnitMasterDs.Length; i++)
                {
                    string SQL = "";
                    if (arrUnitMasterDs[i].UnitId == 0)
                    {
                        SQL = "  INSERT INTO mCore_Units" +
                                " (sName,sCode,iNoOfDecimals,sAlias,iRoundingType)" +
                                " VALUES" +
                                " ( @sName,@sCode,@iNoOfDecimals,@sAlias,@iRoundingType) ;";
                    }
                    else
                    {
                        SQL = "   UPDATE [dbo].[mCore_Units]" +
                                " SET [sName] = @sName ,[sCode] = @sCode" +
                                " ,[iNoOfDecimals] = @iNoOfDecimals ,[sAlias] = @sAlias" +
                                " ,[iRoundingType] = @iRoundingType" +
                                " WHERE iUnitId = @iUnitId ;";
                    }

                    // The lookup runs inside the transaction, so it also sees units inserted
                    // earlier in this loop, and two rows of the array with the same pair can clash
                    // with each other.
                    string SQL1 = "Select iUnitId from mCore_Units where sName =@sName and sCode=@sCode";
                    dbCommand.CommandText = SQL1;
                    dbCommand.Parameters.Clear();
                    m_objDB.AddInParameter(dbCommand, "@sName", DbType.String, arrUnitMasterDs[i].UnitName);
                    m_objDB.AddInParameter(dbCommand, "@sCode", DbType.String, arrUnitMasterDs[i].UnitCode);

                   // ExecuteScalar gives null when no unit matches, which Convert.ToInt32 turns
                   // into 0, so 0 means the pair is free.
                   int iResult = Convert.ToInt32(m_objDB.ExecuteScalar(dbCommand,objDBTransaction));

                    // A new unit (id 0 or less) fails if any unit already has the pair. An
                    // existing unit fails if the pair belongs to another id; with
                    // UnitId 5 and a match on 7 it is rejected.
                    if (arrUnitMasterDs[i].UnitId <= 0)
                    {
                        if (iResult > 0)
                        {
                            bError = true;
                            errorMsg = string.Format("Name {0} and Code {1} already Exist ", arrUnitMasterDs[i].UnitName, arrUnitMasterDs[i].UnitCode);
                            continue;
                        }
                    }
                    else if (iResult > 0 && iResult != arrUnitMasterDs[i].UnitId)
                    {
                        bError = true;
                        errorMsg = string.Format("Name {0} and Code {1} already Exist ", arrUnitMasterDs[i].UnitName, arrUnitMasterDs[i].UnitCode);
                        continue;
                    }

                    // errorMsg keeps the message of the latest clash, so once an earlier row has
                    // clashed, each later row that passes sets the error outputs again here before
                    // it is written.
                    if (errorMsg.Length > 0) 
                    {
                        iErrorNo = -1;
                        strErrorMsg = errorMsg;
                    }

                    dbCommand.CommandText = SQL.ToString();
                    dbCommand.Parameters.Clear();
                    m_objDB.AddInParameter(dbCommand, "@sName", DbType.String, arrUnitMasterDs[i].UnitName.Trim());
                    m_objDB.AddInParameter(dbCommand, "@sCode", DbType.String, arrUnitMasterDs[i].UnitCode.Trim());
                    m_objDB.AddInParameter(dbCommand, "@iNoOfDecimals", DbType.Int32, arrUnitMasterDs[i].NoOfDecimals);
                    m_objDB.AddInParameter(dbCommand, "@sAlias", DbType.String, arrUnitMasterDs[i].Alias.Trim());
                    m_objDB.AddInParameter(dbCommand, "@iRoundingType", DbType.Byte, arrUnitMasterDs[i].RoundingType);
                    // Only updates carry @iUnitId; the insert text has no such placeholder.
                    if (arrUnitMasterDs[i].UnitId != 0)
                    {
                        m_objDB.AddInParameter(dbCommand, "@iUnitId", DbType.Int32, arrUnitMasterDs[i].UnitId);
                    }
                    m_objDB.ExecuteNonQuery(dbCommand,objDBTransaction);
                }

                // iErrorNo becomes 1 only when no row clashed, and strErrorMsg then keeps whatever
                // the caller passed in.
                if (errorMsg.Length > 0)
                {
                    iErrorNo = -1;
                    strErrorMsg = errorMsg;
                }
                else
                {
                    iErrorNo = 1;
                }

                // A single clash rolls back every insert and update made in this call, including
                // those of rows that passed.
                if (bError)
                {
                    objDBTransaction.Rollback();
                }
                else
                {
                    objDBTransaction.Commit();
                }
                return;
            }
            catch (Exception Ex)
            {
                iErrorNo = -1;
                strErrorMsg = Ex.ToString();
                // This rollback runs only when no clash had been recorded and a transaction was
                // begun.
                if (!bError && objDBTransaction != null)
                {
                    objDBTransaction.Rollback();
                }
                return;
            }
            finally
            {
                if (DbCon.State != ConnectionState.Closed) DbCon.Close();
                m_objDB = null;
                dbCommand = null;
            }
        }
        /// <summary>
        /// Counts rows of mCore_UnitConversion that use the unit either as the unit or as the base
        /// unit, and returns that count. Only when it is 0 is the unit deleted through
        /// deleteUnitMasterById, which then sets iErrorNo.
        /// </summary>
        public int getUnitConDetCount_andDelIfZero(int iCompanyId, int iUnitId, ref int iErrorNo, ref string strErrorMsg)
        {
            int iRowCount = 0;
            m_objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            DbConnection DbCon = null;
            string SQL = string.Empty;

            try
            {
                DbCon = m_objDB.CreateConnection();
                DbCon.Open();

                // The id is formatted into the SQL text; with id 12 both placeholders become 12,
                // matching either column.
                SQL = string.Format("SELECT COUNT(iUnitId) AS iRowCount FROM [dbo].[mCore_UnitConversion] WHERE iUnitId={0} OR iBaseUnitId = {0}", iUnitId);
                iRowCount = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, SQL));
            }
            catch (Exception Ex)
            {
                iErrorNo = -1;
                strErrorMsg = Ex.ToString();
            }
            finally
            {
                if (DbCon.State != ConnectionState.Closed) DbCon.Close();
                SQL = null;
                m_objDB = null;
            }
            // The delete opens its own connection after this one is closed, so the count and the
            // delete do not share a transaction.
            if (iRowCount == 0)
            {
                deleteUnitMasterById(iCompanyId, iUnitId, ref iErrorNo, ref strErrorMsg);
            }
            return iRowCount;
        }
        public void deleteUnitMasterById(int iCompanyId, int iUnitId, ref int iErrorNo, ref string strErrorMsg)
        {
            m_objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            DbConnection DbCon = null;
            string SQL = string.Empty;
            try
            {
                DbCon = m_objDB.CreateConnection();
                DbCon.Open();

                // Conversion rows that name the unit as unit or base unit are deleted first, then
                // the unit row itself, in one batch sent as a single command.
                SQL = string.Format("DELETE FROM [dbo].[mCore_UnitConversion] WHERE iUnitId = {0} OR iBaseUnitId = {0}; DELETE FROM [dbo].[mCore_Units] WHERE iUnitId = {0};",iUnitId); 
                // ExecuteNonQuery returns the affected-row count; any positive count becomes 1,
                // while 0, with no such unit and no conversions, stays 0.
                iErrorNo = m_objDB.ExecuteNonQuery(CommandType.Text, SQL);
                if (iErrorNo > 0) {
                    iErrorNo = 1;
                }
            }
            catch (Exception Ex)
            {
                iErrorNo = -1;
                strErrorMsg = Ex.ToString();
            }
            finally
            {
                if (DbCon.State != ConnectionState.Closed) DbCon.Close();
                SQL = null;
                m_objDB = null;
            }
            return;
        }
    }
}

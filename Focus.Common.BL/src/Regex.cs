/*
 * Reads and replaces the rows of the cCore_RegularExpressions table for the company database
 * chosen by iComp. Rows travel as arrays of four strings in column order: sName, sRegularExp,
 * sDesc, sTestString. They are packed into a Param by Compression.Convert and unpacked by
 * Compression.DeConvert. Both methods catch every exception and store its message in m_strMsg
 * rather than throwing. Both also reassign the shared db field, so each call works against its own
 * iComp.
 */
using System;
using System.Data;
using System.Collections.Generic;

using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;

namespace Focus.Common.BL
{
    public class Regex : IRegex
    {
        Database db;

        private string m_strMsg;

        /// <summary>
        /// Returns every row as a string array sized to the reader's FieldCount, which is four for
        /// this query. If an error occurs, the rows read before it are still converted and
        /// returned, with no signal beyond m_strMsg.
        /// </summary>
        public Param LoadRegexValues(int iComp)
        {
            List<string[]> lstRegex = new List<string[]>();
            try
            {
                byte bCols = 0;
                string[] strfld = null;
                DbCommand db_cmd = null;
                db = DatabaseWrapper.GetDatabase(iComp);
                IDataReader db_rdr = null;
                string strQuery = string.Format("SELECT sName,sRegularExp,sDesc,sTestString FROM dbo.cCore_RegularExpressions");
                db_cmd = db.GetSqlStringCommand(strQuery);
                using (db_rdr = db.ExecuteReader(db_cmd))
                while (db_rdr.Read())
                {
                    strfld = new string[db_rdr.FieldCount];
                    for (bCols = 0; bCols < db_rdr.FieldCount; bCols++)
                    {
                        // ToString turns a DBNull column into an empty string, so null columns
                        // come back as "".
                        strfld[bCols] = db_rdr[bCols].ToString();
                    }
                    lstRegex.Add(strfld);
                }
            }
            catch (Exception ex)
            {
                m_strMsg = ex.Message;
            }
            return Compression.Convert(lstRegex.ToArray());
        }
        /// <summary>
        /// Returns true after committing, and false after rolling back on any error. An empty array
        /// commits an emptied table.
        /// </summary>
        public bool SaveRegexValues(Param ret, int iComp)
        {
            DbConnection objCon = null;
            DbTransaction objTrans = null;
            try
            {
                string strQuery = null;

                string[][] strRecs = (string[][])Compression.DeConvert(ret);
                DbCommand db_cmd = null;
                db = DatabaseWrapper.GetDatabase(iComp);
                objCon = db.CreateConnection();
                objCon.Open();
                objTrans = objCon.BeginTransaction();
                // Saving replaces the whole table: every existing row is deleted before the new
                // set is inserted. The steps run in one transaction, so a failure midway keeps
                // the rows as they were.
                strQuery = "DELETE FROM cCore_RegularExpressions";
                db_cmd = db.GetSqlStringCommand(strQuery);
                db.ExecuteNonQuery(db_cmd, objTrans);
                for (int irec = 0; irec < strRecs.Length; irec++)
                {
                    strQuery = "INSERT INTO cCore_RegularExpressions (sName,sRegularExp,sDesc,sTestString) VALUES (@sName,@sRegularExp,@sDesc,@sTestString)";
                    db_cmd = db.GetSqlStringCommand(strQuery);
                    // Each record needs at least four elements. A shorter record throws
                    // IndexOutOfRangeException, which is caught and rolls back the whole save.
                    db.AddInParameter(db_cmd, "@sName", DbType.String, strRecs[irec][0]);
                    db.AddInParameter(db_cmd, "@sRegularExp", DbType.String, strRecs[irec][1]);
                    db.AddInParameter(db_cmd, "@sDesc", DbType.String, strRecs[irec][2]);
                    db.AddInParameter(db_cmd, "@sTestString", DbType.String, strRecs[irec][3]);
                    db.ExecuteNonQuery(db_cmd, objTrans);
                }
                objTrans.Commit();
            }
            catch (Exception ex)
            {
                m_strMsg = ex.Message;
                if (objTrans != null)
                    objTrans.Rollback();
                return false;
            }
            finally
            {
                // The connection is closed on both paths, after the commit or after the rollback.
                if (objCon != null)
                    objCon.Close();
            }
            return true;
        }
    }
}

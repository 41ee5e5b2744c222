/*
 * Writes settings audit records, decides from preference values whether to start the cache socket,
 * and loads voucher lists, default report names and voucher tree rows from company-specific
 * tables. Each method opens a database with DatabaseWrapper.GetDatabase for the company id, and
 * most build table names with GetSuffix. Errors are not thrown to the caller. The audit writer
 * returns the exception message, and the loaders return an entry with ID or VoucherType -1 that
 * carries the message. InitializeSocket reads its flags through GetPreferenceValue, which uses the
 * socket when preferences are enabled there and the year's preference table otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using Focus.Common;
using Focus.DatabaseFactory;
using System.Data.Common;
using Focus.DataLayer;
using Focus.TranSettings.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Masters.BL;

using Focus.RD.DataStructs;
using System.ServiceModel;
using Focus.Transactions.DataStructs;
using Focus.Pronghorn.BL;

namespace Focus.TranSettings.BL
{
    public partial class VoucherWiz : Common.DataStructs.FBase, IVoucherWiz
    {

        #region Declaration

        public Focus.Common.DataStructs.CalendarType m_objCalType;

        public string m_strCatchException;
        private bool m_bMongoEnable;
        private bool m_bCallingFromImporting;

        #endregion


        #region method used to get Action


        /// <summary>
        /// Inserts one header row and reads back its identity, then inserts one detail row per
        /// pair. Each detail row uses Tag as the category, ID as the field id and Name as the
        /// value. Returns an empty string on success, and also when objAudit is null or
        /// objLogDetails is null or empty, because nothing is written then. No transaction spans
        /// the inserts, so a failure partway leaves the header and any earlier detail rows in
        /// place.
        /// </summary>
        public string SettingsAuditLogDetails(SettingAuditLog objAudit, IdNamePair[] objLogDetails, int iCompId)
        {

            Database m_db = null;
            string sQuery = string.Empty;
            int iAuditId = 0;

            try
            {
                m_db = DatabaseWrapper.GetDatabase(iCompId, -1, false);

                if (objAudit != null && objLogDetails != null && objLogDetails.Length > 0)
                {
                    // Header values are formatted straight into the SQL, with ActionType cast to
                    // byte. The trailing SELECT @@IDENTITY makes ExecuteScalar return the new
                    // row's identity, and every detail row is keyed to it.
                    sQuery = string.Format(@"INSERT INTO cCore_SettingAuditLog{0} ( iSessionId, iActionType, iVoucherType, iModifiedDate ,iModifiedTime )
                                                                VALUES ( {1}, {2}, {3}, {4}, {5} );SELECT @@IDENTITY",
                                                                         GetSuffix(iCompId), objAudit.SessionId, (byte)objAudit.ActionType,
                                                                         objAudit.VoucherType, objAudit.ModifiedDate, objAudit.ModifiedTime);
                    //execute and get the auditId
                    iAuditId = Convert.ToInt32(m_db.ExecuteScalar(CommandType.Text, sQuery));

                    //insert the logDetails
                    for (int i = 0; i < objLogDetails.Length; i++)
                    {
                        // Only the text value goes in as a parameter. (int)Tag unboxes, so Tag
                        // must hold a boxed int or the cast throws, and the catch below returns
                        // that message.
                        sQuery = string.Format(@"INSERT INTO cCore_SettingAuditLogDetails{0} ( iAuditId, iCategoryId, iFieldId, sValue ) VALUES ( {1}, {2}, {3}, @sValue )",
                                                GetSuffix(iCompId), iAuditId, (int)objLogDetails[i].Tag, objLogDetails[i].ID);

                        DbCommand cmdDetail = m_db.GetSqlStringCommand(sQuery);
                        // A null Name is stored as an empty string, so the parameter is never
                        // null.
                        m_db.AddInParameter(cmdDetail, "@sValue", DbType.String, objLogDetails[i].Name ?? string.Empty);
                        m_db.ExecuteNonQuery(cmdDetail);
                    }

                }
            }
            catch (Exception ex)
            {
                // Callers tell success from failure by whether the returned string is empty.
                return ex.Message;
            }
            return string.Empty;
        }
        #endregion

        #region Initializing the Socket

        /// <summary>
        /// Returns the integer preference for a category and field. When the socket branch is
        /// taken, m_db is not used. In the database branch the table name carries the year id from
        /// FConvert.GetYearId. If no row matches, ExecuteScalar returns null and
        /// Convert.ToInt32(null) gives 0, so a missing preference reads as 0.
        /// </summary>
        public int GetPreferenceValue(int iCategory, int iField, Database m_db, int iCompId)
        {

            int PreferenceValue = 0;
            // When the cache service is in use and has preferences enabled, the value is read
            // from the socket; otherwise it is read from the database.
            if (ProngHorn.USESOCKET(iCompId) && ProngHorn.GetSocketFlag(iCompId).PreferenceEnabled == true)
            {
                PreferenceValue = ProngHorn.GetPrefValueFromSocket(iCategory, iField, iCompId);
            }
            else
            {

                string strQuery = string.Empty;
                strQuery = string.Format(@"Select iValue from cCore_PreferenceVal_{2}  with (ReadUncommitted) where iCategory={0} and iFieldId={1}", iCategory, iField, FConvert.GetYearId(iCompId));
                PreferenceValue = Convert.ToInt32(m_db.ExecuteScalar(CommandType.Text, strQuery));
            }
            return PreferenceValue;
        }

        /// <summary>
        /// Reads category 37, field 0 first. A value of 0 or less returns false without calling the
        /// socket service. Each of the eight other fields in category 37 controls one InitFlags
        /// member: a value of 0 sets that member to 2, and any other value leaves the InitFlags
        /// default. For example, field 5 = 0 gives Batches = 2, while field 5 = 1 leaves Batches
        /// unchanged. Returns true once ProngHorn.InitializeSocket returns.
        /// </summary>
        public bool InitializeSocket(int iCompId)
        {

            Database m_db = DatabaseWrapper.GetDatabase(iCompId, -1, false);

            if (GetPreferenceValue(37, 0, m_db, iCompId) <= 0) // Check if the Socket is disabled.
            {
                return false;
            }
            InitFlags objFlags = new InitFlags();

            if (GetPreferenceValue(37, 5, m_db, iCompId) == 0)
            {
                objFlags.Batches = 2;
            }
            if (GetPreferenceValue(37, 2, m_db, iCompId) == 0)
            {
                objFlags.Links = 2;
            }
            if (GetPreferenceValue(37, 7, m_db, iCompId) == 0)
            {
                objFlags.Masters = 2;
            }
            if (GetPreferenceValue(37, 1, m_db, iCompId) == 0)
            {
                objFlags.Preferences = 2;
            }
            if (GetPreferenceValue(37, 8, m_db, iCompId) == 0)
            {
                objFlags.Pricebooks = 2;
            }
            if (GetPreferenceValue(37, 3, m_db, iCompId) == 0)
            {
                objFlags.Reservations = 2;
            }
            if (GetPreferenceValue(37, 6, m_db, iCompId) == 0)
            {
                objFlags.IBals = 2;
            }
            if (GetPreferenceValue(37, 4, m_db, iCompId) == 0)
            {
                objFlags.VoucherWizard = 2;
            }
            bool needsSync = false;
            ProngHorn.InitializeSocket(iCompId, objFlags, ref needsSync, true);

            return true;
        }

        public bool DisableSocket(int iCompId)
        {
            return true;
        }

        public bool EnableSocket(int iCompId)
        {
            return true;
        }

        #endregion



        #region Load Methods



        /// <summary>
        /// Returns every voucher ordered by iVoucherOrder, with Tag holding a boxed bool that marks
        /// parent vouchers.
        /// </summary>
        public IdNamePair[] LoadVouchers(int iCompId)
        {
            ArrayList objCurSet = null;
            IDataReader objdr = null;
            Database m_db = null;
            string sQuery = null;

            m_db = DatabaseWrapper.GetDatabase(iCompId, -1, false);
            DbConnection cnn;
            using (cnn = m_db.CreateConnection())
            {

                try
                {
                    cnn.Open();
                    // bParent is 1 when masking with 0xff00 leaves the type unchanged, that is,
                    // when its low byte is zero. For example, 0x0300 & 0xff00 = 0x0300 gives 1,
                    // while 0x0301 & 0xff00 = 0x0300 gives 0.
                    sQuery = String.Format("SELECT iVoucherType, sName, bParent = CASE (iVoucherType&0xff00) WHEN iVoucherType THEN 1 ELSE 0 END FROM cCore_Vouchers{0} with (ReadUncommitted)  ORDER BY iVoucherOrder", GetSuffix(iCompId));
                    objCurSet = new ArrayList();
                    using (objdr = m_db.ExecuteReader(CommandType.Text, sQuery))
                    {
                        while (objdr.Read())
                        {
                            objCurSet.Add(new IdNamePair()
                            {
                                ID = Convert.ToInt32(objdr["iVoucherType"]),
                                Name = Convert.ToString(objdr["sName"]),
                                Tag = Convert.ToBoolean(objdr["bParent"])
                            }
                                );
                        }
                        objdr.Close();
                    }
                    cnn.Close();
                }
                catch (Exception ex)
                { // no trans. No rollback
                    // objCurSet is still null if the failure came before it was created. Clear
                    // drops any rows already read, so the caller gets only the single error entry.
                    if (objCurSet == null)
                    {
                        objCurSet = new ArrayList();
                    }
                    objCurSet.Clear();
                    objCurSet.Add(new IdNamePair() { ID = -1, Name = ex.Message });
                }
            }

            return (IdNamePair[])objCurSet.ToArray(typeof(IdNamePair));
        }

        /// <summary>
        /// Returns iReportId and sReportName from every row of the company's reports table, in the
        /// order the database returns them because the query has no ORDER BY. On failure, the
        /// result is a single entry with ID -1 and the exception message.
        /// </summary>
        public IdNamePair[] GetDefaultReportsName(int iCompId)
        {
            List<IdNamePair> objCurSet = null;
            IDataReader objdr = null;
            DbCommand cmd = null;
            string sQuery = null;
            try
            {
                Database m_db = DatabaseWrapper.GetDatabase(iCompId, -1, false);
                sQuery = string.Format("select * from cCore_Reports{0} with (ReadUncommitted) ", GetSuffix(iCompId));
                cmd = m_db.GetSqlStringCommand(sQuery);
                objdr = m_db.ExecuteReader(cmd);
                objCurSet = new List<IdNamePair>();
                while (objdr.Read())
                {
                    objCurSet.Add(new IdNamePair()
                    {
                        ID = Convert.ToInt32(objdr["iReportId"]),
                        Name = Convert.ToString(objdr["sReportName"])
                    }
                        );
                }
                objdr.Close();
            }
            catch (Exception ex)
            { // no trans. No rollback
                objCurSet = new List<IdNamePair>();
                objCurSet.Add(new IdNamePair() { ID = -1, Name = ex.Message });
            }
            finally
            {
                // Runs whether the read succeeded or threw, and closes the command's connection if
                // it is still open.
                if (cmd != null && cmd.Connection != null && cmd.Connection.State != ConnectionState.Closed)
                {
                    cmd.Connection.Close();
                }
            }
            return objCurSet.ToArray();
        }

        /// <summary>
        /// Reads each voucher with its order, abbreviation, inventory, reserve stock and post-VAT
        /// flags. The parent rule is the same as in LoadVouchers. A DBNull column becomes 0, an
        /// empty string or false, so no conversion throws on missing values.
        /// </summary>
        public VWVoucherTree[] LoadVoucherTree(int iComp)
        {
            ArrayList objCurSet = null;
            IDataReader objdr = null;
            Database m_db = null;
            DbCommand cmd = null;
            string sQuery = null;


            try
            {
                m_db = DatabaseWrapper.GetDatabase(iComp, -1, false);

                sQuery = String.Format("SELECT iVoucherType, iVoucherOrder,iReserveStock, sName ,sAbbr,bInventory,bParent = CASE (iVoucherType&0xff00) WHEN iVoucherType THEN 1 ELSE 0 END, bPostVAT FROM cCore_Vouchers{0}  with (ReadUncommitted) ORDER BY iVoucherOrder", GetSuffix(iComp));
                objCurSet = new ArrayList();

                cmd = m_db.GetSqlStringCommand(sQuery);
                objdr = m_db.ExecuteReader(cmd);

                while (objdr.Read())
                {
                    objCurSet.Add(new VWVoucherTree()
                    {
                        VoucherType = objdr["iVoucherType"] == DBNull.Value ? 0 : Convert.ToInt32(objdr["iVoucherType"]),
                        VoucherOrder = objdr["iVoucherOrder"] == DBNull.Value ? (Int16)0 : Convert.ToInt16(objdr["iVoucherOrder"]),
                        VoucherName = objdr["sName"] == DBNull.Value ? "" : Convert.ToString(objdr["sName"]),
                        VoucherAbbr = objdr["sAbbr"] == DBNull.Value ? "" : Convert.ToString(objdr["sAbbr"]),
                        IsInventory = objdr["bInventory"] != DBNull.Value && Convert.ToBoolean(objdr["bInventory"]),
                        IsParent = objdr["bParent"] != DBNull.Value && Convert.ToBoolean(objdr["bParent"]),
                        ReserveStock = objdr["iReserveStock"] == DBNull.Value ? 0 : Convert.ToInt32(objdr["iReserveStock"]),
                        IsPostVAT = objdr["bPostVAT"] != DBNull.Value && Convert.ToBoolean(objdr["bPostVAT"])
                    });
                }
                objdr.Close();
            }
            catch (Exception ex)
            { // no trans. No rollback
                // Unlike LoadVouchers, the list is not cleared here, so the error entry follows
                // any rows already read.
                if (objCurSet == null)
                {
                    objCurSet = new ArrayList();
                }
                objCurSet.Add(new VWVoucherTree() { VoucherType = -1, VoucherName = ex.Message });
            }
            if (objCurSet != null && objCurSet.Count > 0)
            {
                return (VWVoucherTree[])objCurSet.ToArray(typeof(VWVoucherTree));
            }
            // When the table has no rows and nothing failed, the result is null rather than an
            // empty array, so callers must check for null.
            return null;
        }

        /// <summary>
        /// Passes null as the third argument to the four-argument overload and hands sError through
        /// by reference.
        /// </summary>
        public VWVoucherSettings LoadVoucherSettings(int iVoucherType, int iComp, ref string sError)
        {
            return LoadVoucherSettings(iVoucherType, iComp, null, ref sError);
        }

        #endregion

    }
}

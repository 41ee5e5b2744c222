/*
 * Reads voucher-type preferences and company-level checks from per-company tables. Each table name
 * is a base name with FConvert.GetSuffix appended, and each query runs through an Enterprise
 * Library Database taken from DatabaseWrapper.GetDatabase. Each public method fetches its own
 * Database and builds its SQL with string.Format or concatenation. It maps the rows onto a data
 * struct, a count or a flag, then closes the reader. Inside their try blocks, most methods store
 * an exception's message in the shared m_strCatchException and return null, -1 or false. Others
 * fold the message into the returned data instead. The private UpdateMasterInVoucher relinks
 * master types and adds tag columns for voucher types flagged to update FA or inventory.
 */
namespace Focus.TranSettings.BL
{
    #region NameSpaces

    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using Microsoft.Practices.EnterpriseLibrary.Data;

    using Focus.Common.DataStructs;
    using Focus.DatabaseFactory;

    using Focus.TranSettings.DataStructs;

    #endregion

    /// <summary>
    /// Class file for Preference (Ledger voucher) related operations
    /// </summary>
    public partial class Preference : FBase, IPreference
    {
        /// <summary>
        /// Function to load from cCore_VoucherSeries table
        /// </summary>
        /// <param name="iVoucher">Voucher</param>
        /// <param name="iComp">Company Id</param>
        /// <returns>VWVoucherSeries[] array</returns>
        public VWVoucherSeries[] LoadFinancialDocument(int iVoucher, int iComp)
        {
            // Collects one VWVoucherSeries per cCore_VoucherSeries row of the voucher type. It is
            // returned as an array, which is empty when no row matches.
            List<VWVoucherSeries> arrVWVoucherSeriesList = new List<VWVoucherSeries>();
            IDataReader dReader = null;

            System.Data.Common.DbCommand cmdSelect = null;
            string strSql = string.Empty;
            VWVoucherSeries objVWVoucherSeries = null;

            try
            {
                Database mDatabase = DatabaseWrapper.GetDatabase(iComp, -1, false);

                // The voucher type is formatted into the WHERE text as a number, e.g. iVoucher 5
                // with the company's suffix gives "... FROM cCore_VoucherSeries<suffix> WHERE
                // iVoucherType = 5".
                strSql = string.Format("SELECT iSeq,iType,sField,iStartPos,iNumChars FROM cCore_VoucherSeries{0} WHERE iVoucherType = {1}", FConvert.GetSuffix(iComp), iVoucher);
                cmdSelect = mDatabase.GetSqlStringCommand(strSql);

                dReader = mDatabase.ExecuteReader(cmdSelect);

                while (dReader.Read())
                {
                    objVWVoucherSeries = new VWVoucherSeries();

                    // iSeq is narrowed to a byte and the position and length columns to Int16. A
                    // value outside those ranges, or a NULL in these numeric columns, makes
                    // Convert throw, and the catch below turns that into an error entry.
                    objVWVoucherSeries.Sequence = Convert.ToByte(dReader["iSeq"]);
                    objVWVoucherSeries.Type = Convert.ToInt16(dReader["iType"]);
                    // Convert.ToString turns a NULL sField into an empty string rather than
                    // throwing, unlike the numeric columns around it.
                    objVWVoucherSeries.FieldValue = Convert.ToString(dReader["sField"]);
                    objVWVoucherSeries.StartPosition = Convert.ToInt16(dReader["iStartPos"]);
                    objVWVoucherSeries.NumberOfChars = Convert.ToInt16(dReader["iNumChars"]);

                    arrVWVoucherSeriesList.Add(objVWVoucherSeries);
                }
                dReader.Close();
            }
            catch (Exception catchExcep)
            {
                // On failure, rows already read stay in the list and one more entry is appended.
                // That entry's FieldValue carries the exception message and its other members keep
                // their defaults, so the returned array can mix data rows with it.
                objVWVoucherSeries = new VWVoucherSeries();

                objVWVoucherSeries.FieldValue = catchExcep.Message;
                arrVWVoucherSeriesList.Add(objVWVoucherSeries);
            }
            finally
            {
                // Each part is tested in turn because cmdSelect stays null if GetDatabase or the
                // formatting threw, and the connection may be unset or already closed. This block
                // runs after both the success and the error path.
                if (cmdSelect != null && cmdSelect.Connection != null && cmdSelect.Connection.State != ConnectionState.Closed)
                {
                    cmdSelect.Connection.Close();
                }
            }

            return arrVWVoucherSeriesList.ToArray();
        }

        /// <summary>
        /// Function to load financial currency information from cCore_Vouchers table
        /// </summary>
        /// <param name="iVoucher">Voucher type Id</param>
        /// <param name="iComp">Company Id</param>
        /// <returns>Returns CurrencyPrefData object</returns>
        public CurrencyPrefData LoadFinancialCurrency(int iVoucher, int iComp)
        {
            // Stays null when no cCore_Vouchers row matches the voucher type. A null result
            // therefore means either no row or an error, and on an error m_strCatchException holds
            // the message.
            CurrencyPrefData objPrefCurrencyData = null;
            IDataReader dReader = null;

            System.Data.Common.DbCommand cmdSelect = null;
            string strSql = string.Empty;

            try
            {

                Database mDatabase = DatabaseWrapper.GetDatabase(iComp, -1, false);

                strSql = string.Format("SELECT iCurrencyPos,bInputExchangeRate,bPostExchangeRateDiff,iMiscFlag " +
                                        "FROM cCore_Vouchers{0} WHERE iVoucherType={1}", FConvert.GetSuffix(iComp), iVoucher);
                cmdSelect = mDatabase.GetSqlStringCommand(strSql);

                dReader = mDatabase.ExecuteReader(cmdSelect);
                // If more than one row matched, each pass replaces the object, so the last row
                // read is the one returned.
                while (dReader.Read())
                {
                    objPrefCurrencyData = new CurrencyPrefData();
                    objPrefCurrencyData.AddCurrency = Convert.ToInt32(dReader["iCurrencyPos"]);
                    objPrefCurrencyData.IsInputExchangeRate = Convert.ToBoolean(dReader["bInputExchangeRate"]);
                    objPrefCurrencyData.IsPostExgRateDiff = Convert.ToBoolean(dReader["bPostExchangeRateDiff"]);
                    // iMiscFlag is converted to UInt64, so a negative stored value or a NULL makes
                    // Convert throw, which leads to the null return below.
                    objPrefCurrencyData.MiscFlag = Convert.ToUInt64(dReader["iMiscFlag"]);
                }
                dReader.Close();
            }
            catch (Exception catchExcep)
            {
                // Returning from inside catch still runs the finally block, so the command's
                // connection is closed on this path as well.
                m_strCatchException = catchExcep.Message;
                return null;
            }
            finally
            {
                if (cmdSelect != null && cmdSelect.Connection != null && cmdSelect.Connection.State != ConnectionState.Closed)
                {
                    cmdSelect.Connection.Close();
                }
            }
            return objPrefCurrencyData;

        }

        /// <summary>
        /// Function to load financial arap information from cCore_Vouchers table
        /// </summary>
        /// <param name="iVoucher">Voucher type Id</param>
        /// <param name="iComp">Company Id</param>
        /// <returns>Returns  ArapPrefDate object</returns>
        public ArapPrefDate LoadFinancialARAP(int iVoucher, int iComp)
        {
            // Null when no cCore_Vouchers row matches the voucher type or when an error occurs.
            // Only m_strCatchException tells the two apart.
            ArapPrefDate objArapPrefDate = null;

            IDataReader dReader = null;
            System.Data.Common.DbCommand cmdSelect = null;
            string strSql = string.Empty;

            try
            {
                Database mDatabase = DatabaseWrapper.GetDatabase(iComp, -1, false);

                strSql = string.Format("SELECT iDueDate,iARAPBillAdj,iARAPOptions,iMiscFlag FROM cCore_Vouchers{0} WHERE iVoucherType={1}",
                                            FConvert.GetSuffix(iComp), iVoucher);
                cmdSelect = mDatabase.GetSqlStringCommand(strSql);

                dReader = mDatabase.ExecuteReader(cmdSelect);
                // One object is created per row read, so with several matching rows the last one
                // wins.
                while (dReader.Read())
                {
                    objArapPrefDate = new ArapPrefDate();
                    objArapPrefDate.DueDate = Convert.ToInt32(dReader["iDueDate"]);
                    // iARAPBillAdj fills ArAp and iARAPOptions fills ArapValues. Any NULL among
                    // these four columns throws and yields null.
                    objArapPrefDate.ArAp = Convert.ToInt32(dReader["iARAPBillAdj"]);
                    objArapPrefDate.ArapValues = Convert.ToInt32(dReader["iARAPOptions"]);
                    objArapPrefDate.MiscFlag = Convert.ToUInt64(dReader["iMiscFlag"]);
                }
                dReader.Close();
            }
            catch (Exception catchExcep)
            {
                m_strCatchException = catchExcep.Message;
                return null;
            }
            finally
            {
                if (cmdSelect != null && cmdSelect.Connection != null && cmdSelect.Connection.State != ConnectionState.Closed)
                {
                    cmdSelect.Connection.Close();
                }
            }

            return objArapPrefDate;

        }

        /// <summary>
        /// Function to load financial posting information from cCore_Vouchers table
        /// </summary>
        /// <param name="iVoucher">Voucher type Id</param>
        /// <param name="iComp">Company Id</param>
        /// <returns>Returns  PostingPrefData object</returns>
        public PostingPrefData LoadFinancialPosting(int iVoucher, int iComp)
        {
            // Null when no row matches or on error. Otherwise it holds the posting flags of the
            // last matching row.
            PostingPrefData objPostingPrefData = null;
            IDataReader dReader = null;
            string strSql = null;

            try
            {
                Database mDatabase = DatabaseWrapper.GetDatabase(iComp, -1, false);

                strSql = string.Format("SELECT bUpdateFA,bUpdateInv,bAccInLine,bDetailedPosting,bPostVAT,bPostSalesTax,bPostTDS,bUpdateInvCanBeChanged,iMiscFlag " +
                                        "FROM cCore_Vouchers{0} WHERE iVoucherType={1}", FConvert.GetSuffix(iComp), iVoucher);

                // This overload takes the command type and text directly, so no DbCommand is kept
                // and the finally block below has no connection to close. The reader is closed
                // only after the loop completes.
                dReader = mDatabase.ExecuteReader(System.Data.CommandType.Text, strSql);

                while (dReader.Read())
                {
                    objPostingPrefData = new PostingPrefData();
                    objPostingPrefData.UpdateFA = Convert.ToBoolean(dReader["bUpdateFA"]);
                    objPostingPrefData.UpdateInv = Convert.ToBoolean(dReader["bUpdateInv"]);
                    objPostingPrefData.AccInLine = Convert.ToBoolean(dReader["bAccInLine"]);
                    objPostingPrefData.DetailedPosting = Convert.ToBoolean(dReader["bDetailedPosting"]);
                    // The assignment order differs from the SELECT list, which is harmless because
                    // each column is read by name.
                    objPostingPrefData.PostVat = Convert.ToBoolean(dReader["bPostVAT"]);
                    objPostingPrefData.PostTDS = Convert.ToBoolean(dReader["bPostTDS"]);
                    objPostingPrefData.PostSalesTax = Convert.ToBoolean(dReader["bPostSalesTax"]);
                    objPostingPrefData.UpdateInvCanbeChange = Convert.ToBoolean(dReader["bUpdateInvCanBeChanged"]);
                    // Like the other loaders, iMiscFlag becomes a UInt64, so a negative or NULL
                    // value throws and the method returns null.
                    objPostingPrefData.MiscFlag = Convert.ToUInt64(dReader["iMiscFlag"]);
                }
                dReader.Close();
            }
            catch (Exception catchExcep)
            {
                m_strCatchException = catchExcep.Message;
                return null;
            }
            finally
            {
            }
            return objPostingPrefData;
        }

        /// <summary>
        /// Function to load the value of inventory stock, iReserveStock
        /// </summary>
        /// <param name="iVoucher">Voucher</param>
        /// <param name="iComp">Company Id</param>
        /// <returns>Integer value</returns>
        public int LoadInventoryStock(int iVoucher, int iComp)
        {
            string strSql = null;
            IDataReader dReader = null;
            // 0 is returned both when no row matches and when iReserveStock is NULL. -1 signals an
            // exception.
            int value = 0;

            try
            {
                Database mDatabase = DatabaseWrapper.GetDatabase(iComp, -1, false);

                strSql = "SELECT iReserveStock FROM cCore_Vouchers" + FConvert.GetSuffix(iComp) + " WHERE iVoucherType = " + iVoucher;
                dReader = mDatabase.ExecuteReader(System.Data.CommandType.Text, strSql);

                while (dReader.Read())
                {
                    // DBNull is tested first because Convert.ToInt32 throws on it. For example, a
                    // NULL column gives 0 and a stored 2 gives 2; with several rows, the last one
                    // read wins.
                    value = (dReader["iReserveStock"] == System.DBNull.Value) ? 0 : Convert.ToInt32(dReader["iReserveStock"]);
                }
                dReader.Close();
            }
            catch (Exception catchExcep)
            {
                m_strCatchException = catchExcep.Message;
                return -1;
            }
            finally
            {
            }
            return value;
        }

        /// <summary>
        /// Function to check if data is imported
        /// </summary>
        /// <returns></returns>
        public int LoadIfImported(int iComp)
        {
            string strSql = null;
            IDataReader dReader = null;
            // Ends as the count from the query, or -1 if the query fails.
            int value = 0;

            try
            {
                Database mDatabase = DatabaseWrapper.GetDatabase(iComp, -1, false);

                // Counts tCore_Data rows whose transaction id, divided by 4294967296 (2^32) and
                // cast to int, differs from the company's iLocationId. For example, id 8589934597
                // gives 2, so that row counts unless iLocationId is 2. mCore_Company is read
                // without the suffix, and if it holds more than one row the scalar subquery fails,
                // giving -1.
                strSql = string.Format("SELECT ISNULL(COUNT(1),0)[IsImported] FROM tCore_Data{0} WHERE (CAST(iTransactionId/4294967296 as int)) <> " +
                                           "(SELECT iLocationId FROM mCore_Company)", FConvert.GetSuffix(iComp));
                dReader = mDatabase.ExecuteReader(System.Data.CommandType.Text, strSql);

                while (dReader.Read())
                {
                    // The column alias IsImported is the name given in the query above, so the two
                    // must stay in step.
                    value = Convert.ToInt32(dReader["IsImported"]);
                }
                dReader.Close();
            }
            catch (Exception catchExcep)
            {
                m_strCatchException = catchExcep.Message;
                return -1;
            }
            finally
            {
            }
            return value;
        }

        /// <summary>
        /// Function to load the value of iBodyId under currency from table tCore_Data_FX
        /// </summary>
        /// <param name="iCompId">Company Id</param>
        /// <returns>Integer value</returns>
        public int LoadDefCurrencyData(int iCompId)
        {
            IDataReader dReader = null;
            // 0 when tCore_Data_FX is empty, -1 on error, otherwise the first iBodyId read.
            int value = 0;
            string strSql = null;

            try
            {
                Database mDatabase = DatabaseWrapper.GetDatabase(iCompId, -1, false);

                strSql = string.Format("SELECT iBodyId FROM tCore_Data_FX{0}", FConvert.GetSuffix(iCompId));

                dReader = mDatabase.ExecuteReader(System.Data.CommandType.Text, strSql);
                // Only the first row is read, and with no ORDER BY the database picks which row
                // that is. A NULL iBodyId throws and gives -1.
                if (dReader.Read())
                {
                    value = Convert.ToInt32(dReader["iBodyId"]);
                }
                dReader.Close();
            }
            catch (Exception catchExcep)
            {
                m_strCatchException = catchExcep.Message;
                value = -1;
                return value;
            }
            finally
            {
            }
            return value;
        }

        /// <summary>
        /// Function to validate whether data exists in the table 
        /// </summary>
        /// <param name="iCompId">Company seleca</param>
        /// <returns>Returns boolean</returns>
        public bool ValidationBatchRMA(int iCompId)
        {
            // The command is kept in a variable so the finally block can close its connection.
            System.Data.Common.DbCommand cmdSelect = null;
            String strSQL = null;

            try
            {
                Database mDatabase = DatabaseWrapper.GetDatabase(iCompId, -1, false);
                strSQL = string.Format("SELECT COUNT(*) FROM tCore_Indta{0}", FConvert.GetSuffix(iCompId));
                cmdSelect = mDatabase.GetSqlStringCommand(strSQL);
                // True only when tCore_Indta has at least one row. False covers both an empty
                // table and a failed query, and only m_strCatchException separates them.
                if (Convert.ToInt32(mDatabase.ExecuteScalar(cmdSelect)) > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch (Exception catchExcep)
            {
                m_strCatchException = catchExcep.Message;
                // Returning here still runs the finally block, which closes an open connection.
                return false;
            }
            finally
            {
                if (cmdSelect != null && cmdSelect.Connection != null && cmdSelect.Connection.State != ConnectionState.Closed)
                {
                    cmdSelect.Connection.Close();
                }
            }
        }

        /// <summary>
        /// Function to check the modified product has batch Option in Inventory Mode = Standard, not indetify by batch.
        /// </summary>
        /// <param name="iCompId">Company Id</param>
        /// <returns>Integer Value</returns>
        public int CheckBatchProductCount(int iCompId)
        {
            System.Data.Common.DbCommand cmdSelect = null;
            String strSQL = null;
            // 0 when no product qualifies, -1 on error.
            int iCnt = 0;

            try
            {
                Database mDatabase = DatabaseWrapper.GetDatabase(iCompId, -1, false);

                // Counts products whose iMasterId appears as iProduct in tCore_Indta and whose
                // bDontMaintainStockbyBatch is 0. The same suffix fills both {0} placeholders, so
                // both tables belong to the same company.
                strSQL = string.Format("SELECT COUNT(1) FROM vmCore_Product{0} WHERE iMasterId " +
                                           "IN (Select iProduct FROM tCore_Indta{0}) AND bDontMaintainStockbyBatch = 0", FConvert.GetSuffix(iCompId));
                cmdSelect = mDatabase.GetSqlStringCommand(strSQL);
                // ExecuteScalar returns the single COUNT value; Convert.ToInt32 turns it into the
                // method's result.
                iCnt = Convert.ToInt32(mDatabase.ExecuteScalar(cmdSelect));
            }
            catch (Exception catchExcep)
            {
                m_strCatchException = catchExcep.Message;
                iCnt = -1;
                return iCnt;
            }
            finally
            {
                if (cmdSelect != null && cmdSelect.Connection != null && cmdSelect.Connection.State != ConnectionState.Closed)
                {
                    cmdSelect.Connection.Close();
                }
            }
            return iCnt;
        }

        /// <summary>
        /// Function to check the modified product has RMA Option in Inventory Mode = Standard, not indetify by RMA.
        /// </summary>
        /// <param name="iCompId">Company Id</param>
        /// <returns>Integer Value</returns>
        public int CheckRMAProductCount(int iCompId)
        {
            System.Data.Common.DbCommand cmdSelect = null;
            string strSQL = null;
            // As with the batch check, 0 means no product qualifies and -1 means the query failed.
            int iCnt = 0;

            try
            {
                Database mDatabase = DatabaseWrapper.GetDatabase(iCompId, -1, false);

                // Same shape as the batch check, but filtered on bDontMaintainStocksByRMA = 0
                // instead of the batch column.
                strSQL = string.Format("SELECT COUNT(1) FROM vmCore_Product{0} WHERE iMasterId " +
                                           "IN (Select iProduct FROM tCore_Indta{0}) AND bDontMaintainStocksByRMA = 0", FConvert.GetSuffix(iCompId));
                cmdSelect = mDatabase.GetSqlStringCommand(strSQL);
                iCnt = Convert.ToInt32(mDatabase.ExecuteScalar(cmdSelect));
            }
            catch (Exception catchExcep)
            {
                m_strCatchException = catchExcep.Message;
                iCnt = -1;
                return iCnt;
            }
            finally
            {
                if (cmdSelect != null && cmdSelect.Connection != null && cmdSelect.Connection.State != ConnectionState.Closed)
                {
                    cmdSelect.Connection.Close();
                }
            }
            return iCnt;
        }

        /// <summary>
        /// Function to check modified bins valuse 
        /// </summary>
        /// <param name="iCompId">Comapny Id</param>
        /// <returns>Integer value</returns>
        public int CheckBinValue(int iCompId)
        {
            string strSQL = null;

            // 0 means no tCore_Bins rows, -1 an error.
            int iCnt = 0;
            try
            {
                Database mDatabase = DatabaseWrapper.GetDatabase(iCompId, -1, false);

                // A LEFT JOIN keeps every tCore_Bins row, so the count is at least the number of
                // bin rows, and more when a bin matches several tCore_Indta rows by iBodyId. For
                // example, a bin matching three rows counts 3 and a bin matching none counts 1.
                // The embedded line breaks are only whitespace in the SQL.
                strSQL = string.Format("SELECT COUNT(1) FROM tCore_Bins{0} a" +
                                            "\r\n                                            LEFT JOIN tCore_Indta{0} b" +
                                            "\r\n                                            ON a.iBodyId = b.iBodyId", FConvert.GetSuffix(iCompId));
                // No DbCommand is kept here, so there is no finally block to close a connection.
                iCnt = Convert.ToInt32(mDatabase.ExecuteScalar(CommandType.Text, strSQL));
            }
            catch (Exception catchExcep)
            {
                m_strCatchException = catchExcep.Message;
                iCnt = -1;
                return iCnt;
            }
            return iCnt;
        }

        /// <summary>
        /// Function to check modified record of reserved Stock
        /// </summary>
        /// <param name="iCompId">Comapny Id</param>
        /// <returns>Integer value</returns>
        public int CheckReservedStock(int iCompId)
        {
            string strSQL = null;

            // -1 on error, otherwise the row count.
            int iCnt = 0;
            try
            {
                Database mDatabase = DatabaseWrapper.GetDatabase(iCompId, -1, false);
                // Counts every row of tCore_ReservedStock for the company, with no filter.
                strSQL = string.Format("SELECT Count(1) FROM tCore_ReservedStock{0}", FConvert.GetSuffix(iCompId));
                iCnt = Convert.ToInt32(mDatabase.ExecuteScalar(CommandType.Text, strSQL));
            }
            catch (Exception catchExcep)
            {
                m_strCatchException = catchExcep.Message;
                iCnt = -1;
                return iCnt;
            }
            return iCnt;
        }

        /// <summary>
        /// To load Mail settings.
        /// </summary>
        /// <param name="iCompId">Company Id</param>
        /// <returns>SMTPSettings</returns>
        public SMTPSettings LoadMailSettings(int iCompId)
        {
            // Starts from a default SMTPSettings, so any field without a stored row keeps its
            // default value.
            SMTPSettings mailSettings = new SMTPSettings();
            // GetDatabase is called before the try block, so a failure there reaches the caller
            // instead of being folded into the returned settings.
            Database mDatabase = DatabaseWrapper.GetDatabase(iCompId, -1, false);
            System.Data.Common.DbCommand cmdSelect = null;
            try
            {
                // Here {0} is the Mail category and {1} the suffix, the reverse of the other
                // queries. This first pass reads the string-valued preferences from
                // cCore_PreferenceText.
                string sqlCommand = string.Format("select iFieldId, sValue from cCore_PreferenceText{1} where iCategory = {0}", (int)Preferences.Mail,
                    FConvert.GetSuffix(iCompId));
                cmdSelect = mDatabase.GetSqlStringCommand(sqlCommand);
                IDataReader preferenceReader = mDatabase.ExecuteReader(cmdSelect);
                while (preferenceReader.Read())
                {
                    // Casting the id to MailSettings accepts any integer, so field ids not listed
                    // in the cases are simply ignored.
                    switch ((MailSettings)Convert.ToInt32(preferenceReader["iFieldId"]))
                    {
                        case MailSettings.SMTPAddress:
                            mailSettings.SMTPAdress = preferenceReader["sValue"].ToString();
                            break;
                        case MailSettings.FromUserName:
                            mailSettings.FromUserName = preferenceReader["sValue"].ToString();
                            break;
                        case MailSettings.FromPassword:
                            mailSettings.FromPassword = preferenceReader["sValue"].ToString();
                            break;
                    }
                }

                preferenceReader.Close();

                // The second pass reads the integer-valued Mail preferences from
                // cCore_PreferenceVal, reusing the same reader variable after the first reader is
                // closed.
                sqlCommand = string.Format("select iFieldId, iValue from cCore_PreferenceVal{1} where iCategory = {0}", (int)Preferences.Mail,
                   FConvert.GetSuffix(iCompId));
                cmdSelect = mDatabase.GetSqlStringCommand(sqlCommand);
                preferenceReader = mDatabase.ExecuteReader(cmdSelect);
                while (preferenceReader.Read())
                {
                    switch ((MailSettings)Convert.ToInt32(preferenceReader["iFieldId"]))
                    {
                        case MailSettings.SMTPPort:
                            // The field id named SMTPPort fills SettingsType. The port number
                            // itself comes from the Port case below.
                            mailSettings.SettingsType = Convert.ToInt32(preferenceReader["iValue"]);
                            break;
                        case MailSettings.Port:
                            mailSettings.Port = Convert.ToInt32(preferenceReader["iValue"]);
                            break;
                        case MailSettings.EnableSecurity:
                            mailSettings.AuthenticationType = Convert.ToInt32(preferenceReader["iValue"]);
                            break;
                        case MailSettings.SSLEnabled:
                            // Only a stored 1 turns the secure connection on; 0, 2 or any other
                            // value gives false.
                            mailSettings.EnableSecureConnection = Convert.ToInt32(preferenceReader["iValue"]) == 1;
                            break;
                        case MailSettings.SecureConnectionType:
                            mailSettings.SecureConnection = Convert.ToInt32(preferenceReader["iValue"]);
                            break;
                        case MailSettings.SSLPort:
                            mailSettings.SSLPort = Convert.ToInt32(preferenceReader["iValue"]);
                            break;
                        case MailSettings.SecurePassword:
                            // Convert.ToBoolean on a numeric value gives true for anything
                            // non-zero, e.g. 2 is true, unlike the exact test against 1 used for
                            // SSLEnabled.
                            mailSettings.SecurePassword = Convert.ToBoolean(preferenceReader["iValue"]);
                            break;
                        case MailSettings.FullEmailId:
                            mailSettings.FullEmailId = Convert.ToBoolean(preferenceReader["iValue"]);
                            break;
                        case MailSettings.MailServerRequires:
                            mailSettings.MailServerRequires = Convert.ToBoolean(preferenceReader["iValue"]);
                            break;
                    }
                }

                preferenceReader.Close();
            }
            catch (Exception exception)
            {
                // An error is signalled by SettingsType -2, with the message in SMTPAdress. Values
                // read before the failure stay set on the returned object.
                mailSettings.SettingsType = -2;
                mailSettings.SMTPAdress = exception.Message;
            }
            return mailSettings;
        }

        /// <summary>
        /// Function to get recently accessed menu items
        /// </summary>
        /// <param name="iUserId">Current User Id</param>
        /// <param name="iLanguageId">Language Id</param>
        /// <param name="iCompanyId">Company Id</param>
        /// <returns>Returns an array of menu items</returns>
        public IdNamePair[] GetRecentMenus(int iUserId, int iLanguageId, int iCompanyId)
        {
            IdNamePair objMenuData = null;
            System.Data.Common.DbCommand cmdSelect = null;
            IDataReader dReader = null;
            string strSql = null;
            // Remembers the menu id of the previous row so that consecutive rows for the same menu
            // skip the list search.
            int iLastMenuId = -1;

            objMenuData = null;

            List<IdNamePair> MenuList = null;
            MenuList = new List<IdNamePair>();

            try
            {
                Database mDatabase = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

                // Joins the user's log sessions and their details to menus. The caption comes from
                // the requested language, with sMenuText used when the caption is NULL, and
                // underscores are stripped. Rows are ordered newest first by open date, then open
                // time.
                strSql = "SELECT REPLACE(ISNULL(cCore_MenuLanguages.sCaption, mCore_Menu.sMenuText),'_','')[sMenuText],mCore_Menu.iMenuId, mCore_Menu.iType, mCore_Menu.iTypeId " +
                                "\r\n                FROM tSec_UserLog" +
                                "\r\n                JOIN tSec_UserLogDetails ON tSec_UserLogDetails.iSessionId =  tSec_UserLog.iSessionId" +
                                "\r\n                JOIN mCore_Menu ON mCore_Menu.iMenuId = tSec_UserLogDetails.iMenuId" +
                                "\r\n                LEFT JOIN cCore_MenuLanguages ON cCore_MenuLanguages.iMenuId = mCore_Menu.iMenuId " +
                                "\r\n                WHERE iUserId = {0} AND cCore_MenuLanguages.iLanguageId = {1} " +
                                "\r\n                ORDER BY iOpenDate DESC, iOpenTime DESC";
                // Both ids are formatted into the text as numbers; the table names carry no
                // company suffix.
                strSql = string.Format(strSql, iUserId, iLanguageId);
                cmdSelect = mDatabase.GetSqlStringCommand(strSql);

                dReader = mDatabase.ExecuteReader(cmdSelect);

                while (dReader.Read())
                {
                    // Adjacent duplicates are skipped cheaply here. The Where check below also
                    // drops a menu seen earlier, so each menu id appears once, at the position of
                    // its most recent opening.
                    if (iLastMenuId != Convert.ToInt32(dReader["iMenuId"]))
                    {
                        objMenuData = new IdNamePair();
                        objMenuData.ID = Convert.ToInt32(dReader["iMenuId"]);
                        objMenuData.Name = Convert.ToString(dReader["sMenuText"]);
                        // Tag holds iType narrowed to a byte, so a NULL or a value above 255
                        // throws and leads to the error entry.
                        objMenuData.Tag = Convert.ToByte(dReader["iType"]);
                        if (MenuList.Where(item => item.ID == objMenuData.ID).Count() == 0)
                        {
                            MenuList.Add(objMenuData);
                        }
                    }
                    iLastMenuId = Convert.ToInt32(dReader["iMenuId"]);
                    // Reading stops once 50 distinct menus are collected, so at most 50 entries
                    // come from data.
                    if (MenuList.Count >= 50) //Max- 50 records should be displayed under Recent Menu of Common Task Bar
                    {
                        break;
                    }
                }
                dReader.Close();
            }
            catch (Exception catchExcep)
            {
                // The error entry has ID -1 and the message as Name. It is appended after any
                // menus already collected.
                objMenuData = new IdNamePair();
                objMenuData.ID = -1;
                objMenuData.Name = catchExcep.Message;
                MenuList.Add(objMenuData);
            }
            return MenuList.ToArray();
        }

        /// <summary>
        /// To get Recent Items
        /// </summary>
        /// <param name="iLanguageId">iLanguageId</param>
        /// <param name="iCompanyId">iCompanyId</param>
        /// <returns>RecentItem[] array</returns>
        public RecentItem[] GetRecentItems(int iLanguageId, int iCompanyId)
        {
            System.Data.Common.DbCommand cmdCommand = null;
            System.Data.Common.DbConnection conConnection = null;
            // The year id is fetched before the try block, so an error in FConvert.GetYearId
            // reaches the caller.
            int iYearId = FConvert.GetYearId(iCompanyId);
            RecentItem objRecentItem;
            Item objItem;

            List<RecentItem> recentItemList = new List<RecentItem>();

            try
            {
                Database mDatabase = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

                conConnection = mDatabase.CreateConnection();
                conConnection.Open();

                // Calls stored procedure pCore_GetRecentItems with the language and year. The code
                // reads two result tables from it: masters first, then their items.
                cmdCommand = mDatabase.GetStoredProcCommand("pCore_GetRecentItems");
                mDatabase.AddInParameter(cmdCommand, "@iLangId", DbType.Int32, iLanguageId);
                mDatabase.AddInParameter(cmdCommand, "@iYearId", DbType.Int32, iYearId);

                DataSet dsRecentItems = mDatabase.ExecuteDataSet(cmdCommand);
                if (dsRecentItems != null || dsRecentItems.Tables != null || dsRecentItems.Tables.Count == 2)
                {
                    DataTable dtRecentMasters = dsRecentItems.Tables[0];
                    DataTable dtRecentMasterItems = dsRecentItems.Tables[1];

                    // k is declared outside the outer loop, so the item cursor resumes where the
                    // previous master stopped. This merge needs the items table grouped by master
                    // id, in the same order as the masters table.
                    int k = 0;
                    for (int i = 0; i < dtRecentMasters.Rows.Count; i++)
                    {
                        DataRow drRecent = dtRecentMasters.Rows[i];
                        objRecentItem = new RecentItem();

                        // Columns are read by position. The masters table gives id, name and the
                        // masters flag; the items table gives master id, master type id, name and
                        // code.
                        objRecentItem.Id = Convert.ToInt32(drRecent[0]);
                        objRecentItem.Name = Convert.ToString(drRecent[1]);
                        objRecentItem.IsMasters = Convert.ToBoolean(drRecent[2]);
                        List<Item> itemList = new List<Item>();
                        for (; k < dtRecentMasterItems.Rows.Count; k++)
                        {
                            DataRow drRecentMasterItems = dtRecentMasterItems.Rows[k];

                            // The first item row whose master id differs ends this master's items
                            // and is left for the next master. For example, masters 3 then 7 with
                            // item master ids 3, 3, 7 give master 3 two items and master 7 one.
                            if (Convert.ToInt32(drRecentMasterItems[0]) != objRecentItem.Id)
                            {
                                break;
                            }
                            objItem = new Item();

                            objItem.MasterTypeId = Convert.ToInt32(drRecentMasterItems[1]);
                            objItem.Name = Convert.ToString(drRecentMasterItems[2]);
                            objItem.Code = Convert.ToString(drRecentMasterItems[3]);
                            itemList.Add(objItem);

                        }
                        // A master with no matching item rows still gets an empty Items array, not
                        // null.
                        objRecentItem.Items = itemList.ToArray();
                        recentItemList.Add(objRecentItem);

                    }
                }
            }
            catch (Exception catchExcep)
            {
                // On error, partial results are dropped and a single entry is returned, with Id -1
                // and the message as Name.
                recentItemList.Clear();
                RecentItem errorItem = new RecentItem();
                errorItem.Id = -1;
                errorItem.Name = catchExcep.Message;
                recentItemList.Add(errorItem);
                conConnection.Close();
            }
            finally
            {
                conConnection.Close();
            }

            return recentItemList.ToArray();
        }

        /// <summary>
        /// Method to update tags in all vouchers.
        /// </summary>
        /// <param name="iNewValue">New value in top level master</param>
        /// <param name="iOldTagValue">Old value in top level master</param>
        /// <param name="bFaTag">True if the updated master is fa tag</param>
        /// <param name="iComp">Company id</param>
        private void UpdateMasterInVoucher(int iNewValue, int iOldTagValue, bool bFaTag, int iComp)
        {
            int i = 0;
            string strSql = null;
            // The suffix is computed before the try block, so an error in GetSuffix reaches the
            // caller.
            string strSuffix = FConvert.GetSuffix(iComp);
            Database mDatabase = null;

            System.Data.Common.DbCommand cmdUpdate = null;
            IDataReader dReader = null;

            List<int> listVchsToUpdate = null;

            // Any exception is swallowed by the empty catch at the end, and neither the return nor
            // m_strCatchException reports it. Work already done stays done: the first batch may
            // have run before the column step fails.
            try
            {
                // bFaTag selects the affected voucher types: those with bUpdateFA set, or else
                // those with bUpdateInv set.
                if (bFaTag)
                {
                    strSql = string.Format("SELECT iVoucherType FROM cCore_Vouchers{0} WHERE bUpdateFA = 1", strSuffix);
                }
                else
                {
                    strSql = string.Format("SELECT iVoucherType FROM cCore_Vouchers{0} WHERE bUpdateInv = 1", strSuffix);
                }

                mDatabase = DatabaseWrapper.GetDatabase(iComp, -1, false);
                cmdUpdate = mDatabase.GetSqlStringCommand(strSql);

                // The voucher type ids are gathered into a list first, so the reader is closed
                // before the update batch runs.
                dReader = mDatabase.ExecuteReader(cmdUpdate);
                listVchsToUpdate = new List<int>();
                while (dReader.Read())
                {
                    listVchsToUpdate.Add(Convert.ToInt32(dReader["iVoucherType"]));
                }
                dReader.Close();

                strSql = string.Empty;
                // Builds one SQL batch with a block per voucher type. If the type links the old
                // master type, that link is switched to the new one. Otherwise, unless the new one
                // is already linked, a row with iSeq 0 and iPos 0 is inserted. For example, types
                // 10 and 12 give two IF blocks.
                for (i = 0; i < listVchsToUpdate.Count; i++)
                {
                    strSql += string.Format("IF EXISTS( SELECT * FROM cCore_VoucherMasters{0} WHERE iVoucherType = {1} AND iMasterType = {2})" +
                                            "\r\n                    BEGIN" +
                                            "\r\n                        UPDATE cCore_VoucherMasters{0} SET iMasterType = {3} WHERE iVoucherType = {1} AND iMasterType = {2}" +
                                            "\r\n                    END" +
                                            "\r\n                    ELSE IF NOT EXISTS( SELECT * FROM cCore_VoucherMasters{0} WHERE iVoucherType = {1} AND iMasterType = {3})" +
                                            "\r\n                    BEGIN" +
                                            "\r\n                        INSERT INTO cCore_VoucherMasters{0}(iVoucherType, iSeq, iMasterType, iPos) VALUES({1},0,{3},0)" +
                                            "\r\n                    END;", strSuffix, listVchsToUpdate[i], iOldTagValue, iNewValue);
                }

                // The string stays empty when no voucher type qualifies, and then no command is
                // sent.
                if (!string.IsNullOrEmpty(strSql))
                {
                    cmdUpdate = mDatabase.GetSqlStringCommand(strSql);
                    mDatabase.ExecuteNonQuery(cmdUpdate);
                }

                // Reads the sales-party and purchase-party values from the general preferences. If
                // no row exists, ExecuteScalar yields null and Convert.ToInt32 turns it into 0.
                int iSalesParty = Convert.ToInt32(mDatabase.ExecuteScalar(CommandType.Text, string.Format("select iValue from cCore_PreferenceVal{0} where iCategory = {1} and iFieldId = {2}",
                                        strSuffix, (int)Preferences.General, (int)GeneralPreferences.SalesParty)));
                int iPurParty = Convert.ToInt32(mDatabase.ExecuteScalar(CommandType.Text, string.Format("select iValue from cCore_PreferenceVal{0} where iCategory = {1} and iFieldId = {2}",
                                        strSuffix, (int)Preferences.General, (int)GeneralPreferences.PurchaseParty)));

                strSql = string.Empty;
                for (i = 0; i < listVchsToUpdate.Count; i++)
                {
                    // Voucher type ids equal to either party value are left out of the column
                    // step.
                    if (listVchsToUpdate[i] != iSalesParty && listVchsToUpdate[i] != iPurParty)
                    {
                        // Every other selected type gets statements from
                        // FConvert.AlterTableToAddColumnQuery for an int column named after its id
                        // in tCore_Data_Tags, e.g. type 10 gives iTag10.
                        strSql += Focus.Common.DataStructs.FConvert.AlterTableToAddColumnQuery(string.Format("tCore_Data_Tags{0}", strSuffix),
                            string.Format("iTag{0}", listVchsToUpdate[i]), "int", false);
                    }
                }

                // As with the first batch, nothing is run when no voucher type needs a column.
                if (!string.IsNullOrEmpty(strSql))
                {
                    cmdUpdate = mDatabase.GetSqlStringCommand(strSql);
                    mDatabase.ExecuteNonQuery(cmdUpdate);
                }
            }
            catch
            {
            }
        }
    }
}

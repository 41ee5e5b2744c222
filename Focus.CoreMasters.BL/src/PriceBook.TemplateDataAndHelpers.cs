/*
 * Holds helpers for buying and selling price books. They build the field groups for HTML templates
 * from company and user data, count pricing authorization rules, check whether a user still has a
 * pending authorization on a price book, and deserialize binary blobs. They also look up price
 * book and currency names, expand a master into its descendants, find detail rows that already
 * exist, and set up the Pronghorn socket from preferences. Methods share the m_objDB field in
 * different ways: some create it only when it is null, some replace it on every call, and
 * MasterGroupFilterCondition assumes it is already set. Most failures are swallowed and show up as
 * null, false, an empty result or ref error outputs.
 */
using Focus.CoreMasters.DataStructs;
using Focus.Common.DataStructs;
using Focus.Masters.BL;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Focus.DatabaseFactory;
using Focus.TranSettings.DataStructs;
using Focus.TranSettings.BL;
using Focus.CoreTransaction.DataStructs;
using Focus.Pronghorn.BL;


namespace Focus.CoreMasters.BL
{
    public partial class PriceBook : IPriceBook
    {
        #region Member Variables

        string m_PriceBookName = "";

        

        #endregion
        #region HtmlTemplate
        /// <summary>
        /// Runs one query for the current year's company row and collects each column into its own
        /// list, one entry per row read. It then turns each list into a TemplateFields with a
        /// display label, all grouped under "Company". If no row matches, every field is returned
        /// with an empty Values array.
        /// </summary>
        HeaderGroup GetCompanyData(int iCompanyId)
        {
            DbCommand cmd = null;
            try
            {
                // Reuses the connection source from earlier calls and only resolves it from the
                // company id the first time.
                if (this.m_objDB == null)
                {
                    this.m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
                }

                List<object> CompanyName = new List<object>();
                List<object> CompanyCode = new List<object>();
                List<object> AccountingDate = new List<object>();
                List<object> Address1 = new List<object>();
                List<object> Address2 = new List<object>();
                List<object> City1 = new List<object>();
                List<object> Zipcode = new List<object>();
                List<object> Country1 = new List<object>();
                List<object> phone1 = new List<object>();
                List<object> phone2 = new List<object>();
                List<object> fax = new List<object>();
                List<object> trn = new List<object>();
                List<object> exc = new List<object>();

                // The year id comes from FConvert.GetYearId, and dbo.IntToDate turns the integer
                // accounting date into a date on the server, so the reader gets a date value
                // rather than the raw number.
                string strSqlCmd = string.Format(@"select sCompanyName ,sCompanyCode ,dbo.IntToDate(iAccountingDate) iAccountingDate,sAddress1 ,sAddress2 ,sCity ,sZipCode ,sCountry ,sPhoneNo1 ,
                                                        sPhoneNo2 ,sFax ,sTaxRegistrationNumber ,sExciseRegistrationNumber  from  dbo.tCore_Company_Details With (ReadUncommitted) 
                                                    join mCore_Company  With (ReadUncommitted) on mCore_Company.iCompanyId=tCore_Company_Details.iCompanyId where iYearId={0}", FConvert.GetYearId(iCompanyId));

                cmd = this.m_objDB.GetSqlStringCommand(strSqlCmd);
                // The using block disposes the reader, and the finally block separately closes the
                // command's connection if it is still open.
                using (IDataReader dr = this.m_objDB.ExecuteReader(cmd))
                {
                    while (dr.Read())
                    {
                        CompanyName.Add(Convert.ToString(dr["sCompanyName"]));
                        CompanyCode.Add(Convert.ToString(dr["sCompanyCode"]));
                        AccountingDate.Add(Convert.ToString(dr["iAccountingDate"]));
                        Address1.Add(Convert.ToString(dr["sAddress1"]));
                        Address2.Add(Convert.ToString(dr["sAddress2"]));
                        City1.Add(Convert.ToString(dr["sCity"]));
                        Zipcode.Add(Convert.ToString(dr["sZipCode"]));
                        Country1.Add(Convert.ToString(dr["sCountry"]));
                        phone1.Add(Convert.ToString(dr["sPhoneNo1"]));
                        phone2.Add(Convert.ToString(dr["sPhoneNo2"]));
                        fax.Add(Convert.ToString(dr["sFax"]));
                        trn.Add(Convert.ToString(dr["sTaxRegistrationNumber"]));
                        exc.Add(Convert.ToString(dr["sExciseRegistrationNumber"]));
                    }
                    dr.Close();
                }

                List<TemplateFields> list = new List<TemplateFields>();
                // The order of these Add calls sets the order of the fields in the returned group,
                // and each Name is the label a template refers to.
                list.Add(new TemplateFields() { Name = "Company Name", Values = CompanyName.ToArray() });
                list.Add(new TemplateFields() { Name = "Company Code", Values = CompanyCode.ToArray() });
                 list.Add(new TemplateFields() { Name = "Accounting Date", Values = AccountingDate.ToArray() });
                list.Add(new TemplateFields() { Name = "Address1", Values = Address1.ToArray() });
                list.Add(new TemplateFields() { Name = "Address2", Values = Address2.ToArray() });
                list.Add(new TemplateFields() { Name = "City", Values = City1.ToArray() });
                list.Add(new TemplateFields() { Name = "Zip Code", Values =Zipcode.ToArray() });
                list.Add(new TemplateFields() { Name = "Country", Values = Country1.ToArray() });
                list.Add(new TemplateFields() { Name = "Phone No1", Values = phone1.ToArray() });
                list.Add(new TemplateFields() { Name = "Phone No2", Values = phone2.ToArray() });
                list.Add(new TemplateFields() { Name = "Fax", Values = fax.ToArray() });
                list.Add(new TemplateFields() { Name = "Tax Registration Number", Values = trn.ToArray() });
                list.Add(new TemplateFields() { Name = "Excise Registration Number", Values =exc.ToArray() });
                return new HeaderGroup() { GroupName = "Company", Fields = list.ToArray() };
            }
            catch
            {
                // Any failure, including in the query or the database lookup, gives null instead
                // of a partial group, so callers must check for null.
                return null;
            }
            finally
            {
                if (cmd != null && cmd.Connection != null && cmd.Connection.State == System.Data.ConnectionState.Open)
                {
                    cmd.Connection.Close();
                }
            }
        }

        /// <summary>
        /// Works like GetCompanyData but for a single user id, producing a "Users" group with the
        /// login name and abbreviation. If the user id matches no row, both fields have empty
        /// Values.
        /// </summary>
        HeaderGroup GetUserData(int iCompanyId,int iUserId)
        {
            DbCommand cmd = null;
            try
            {
                if (this.m_objDB == null)
                {
                    this.m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
                }

                List<object> LoginName = new List<object>();
                List<object> LoginAbbr = new List<object>();
                // The column aliases contain spaces and must match the indexer strings below
                // exactly. isnull makes a missing abbreviation an empty string rather than DBNull.
                string strSqlCmd = string.Format(@"select sLoginName as [Logged in Username],isnull(sLoginAbbr,'') [Logged in Login Abbreviation] from dbo.mSec_Users  With (ReadUncommitted) where iUserId={0}", iUserId);

                cmd = this.m_objDB.GetSqlStringCommand(strSqlCmd);
                using (IDataReader dr = this.m_objDB.ExecuteReader(cmd))
                {
                    while (dr.Read())
                    {
                        LoginName.Add(Convert.ToString(dr["Logged in Username"]));
                        LoginAbbr.Add(Convert.ToString(dr["Logged in Login Abbreviation"]));
                    }
                    dr.Close();
                }

                List<TemplateFields> list = new List<TemplateFields>();
                list.Add(new TemplateFields() { Name = "Logged in Username", Values = LoginName.ToArray() });
                list.Add(new TemplateFields() { Name = "Logged in Login Abbreviation", Values = LoginAbbr.ToArray() });
               
                return new HeaderGroup() { GroupName = "Users", Fields = list.ToArray() };
            }
            catch
            {
                return null;
            }
            finally
            {
                if (cmd != null && cmd.Connection != null && cmd.Connection.State == System.Data.ConnectionState.Open)
                {
                    cmd.Connection.Close();
                }
            }

            
        }
        #endregion
        #region Pricebook Auth
        /// <summary>
        /// Returns pricing authorization rule counts and reports the outcome through iErrorNo: 0 on
        /// success, or -1 with the exception message. On error the list may be empty or partial.
        /// From the price book screen the list has one count, for the given document id, limited to
        /// active, non-deleted rules. Otherwise it has two rows from the UNION ALL, counting
        /// non-deleted rules for document id 0 and document id 1, and that branch does not filter
        /// on bActive.
        /// </summary>
        public List<int> GetPricebooksAuthCount(int iCompanyId, int iDocumentId, bool bFromPriceBookScreen, ref string strErrorMsg, ref int iErrorNo)
        {
            List<int> objRes = new List<int>();
            string strSqlCmd = String.Empty;
            try
            {
                // Unlike the lazy checks elsewhere, this always replaces m_objDB with the database
                // for iCompanyId.
                this.m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);                
                if (bFromPriceBookScreen)
                {                    
                    strSqlCmd = string.Format(@"
                    select count(*) Count from mCore_Authorization_0 where iAuthorizationType = {0} and iDocumentId = {1} and ISNULL(bMarkDeleted, 0) = 0 and ISNULL(bActive, 0) = 1",(int)Common.MasterEnum.Authorization.PricingAuthorization, iDocumentId);                    
                }
                else
                {
                    strSqlCmd = string.Format(@"
                    select count(*) Count from mCore_Authorization_0 where iAuthorizationType = {0} and iDocumentId = 0 and ISNULL(bMarkDeleted, 0) = 0
                    Union all
                    select count(*) Count from mCore_Authorization_0 where iAuthorizationType = {0} and iDocumentId = 1 and ISNULL(bMarkDeleted, 0) = 0 ",(int)Common.MasterEnum.Authorization.PricingAuthorization);                    
                }
                
                DbCommand cmd = null;
                cmd = this.m_objDB.GetSqlStringCommand(strSqlCmd);
                // A CommandTimeout of 0 lets the query run without a time limit.
                cmd.CommandTimeout = 0;
                IDataReader dr = this.m_objDB.ExecuteReader(cmd);
                while (dr.Read())
                {
                    objRes.Add(Convert.ToInt32(dr["Count"]));
                }
                dr.Close();
                iErrorNo = 0;
                return objRes;
            }
            catch (Exception e)
            {
                strErrorMsg = e.Message;
                iErrorNo = -1;
                return objRes;
            }
        }

        /// <summary>
        /// bFlag true selects the buying tables and type, false the selling ones. The query looks
        /// for detail rows of the price book linked, by sequence number, to authorization entries
        /// with iAuthStatus 0 whose user entry has iStatus 0 and points at this user. The result is
        /// true if at least one such row exists, and false otherwise or on any exception.
        /// </summary>
        bool AuthStatusForUserId(bool bFlag, int iPriceBookId, int iUserId, int iCompanyId)
        {
            if (this.m_objDB == null)
            {
                this.m_objDB = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            }

            try
            {
                string Header = bFlag ? "mCore_BuyingPriceBookHeader" : "mCore_SellingPriceBookHeader";
                string Details = bFlag ? "mCore_BuyingPriceBookDetails" : "mCore_SellingPriceBookDetails";

                // The role id is needed because an authorization user entry can name a role
                // instead of a user. Where bRole is 0, iRoleOrUserId is compared with iUserId, and
                // otherwise with this role id.
                int iRoleId = new MasterCommon(iCompanyId).GetRoleId(iUserId);
                string strAuthCheckerNew = string.Format(@"SELECT Case when Count(*)>0 then 1 else 0 end FROM {0} Det with (readuncommitted)
                                                INNER JOIN {1} Header with (readuncommitted) ON Header.iPriceBookId = Det.iPriceBookId  
                                                Inner Join tCore_PriceBookAuth PBAuth On PBAuth.iPriceBookId = Header.iPriceBookId and PBAuth.iSequenceNumber = Det.iSequenceNumber 
	                                            Inner Join tCore_PriceBookAuthUsers PBAuthUsers On PBAuthUsers.iAuthId=PBAuth.iAuthId                                                
                                                WHERE (Det.iPriceBookId= {2})  and PBAuthUsers.iRoleOrUserId = (Case when PBAuthUsers.bRole = 0 then {3} else {4} end)     
                                                AND  iAuthStatus = 0 and PBAuthUsers.iStatus=0 and bPriceBookTypeId = {5} ",
                                                Details, Header, iPriceBookId, iUserId, iRoleId, (bFlag ? (int)Common.MasterEnum.PriceBookType.BuyingPricebook : (int)Common.MasterEnum.PriceBookType.SellingPricebook));
                // The scalar query runs once for the DBNull check and again for the value. The
                // CASE expression yields 0 or 1, so Convert.ToBoolean maps 1 to true.
                return Convert.ToBoolean(this.m_objDB.ExecuteScalar(CommandType.Text, strAuthCheckerNew) == DBNull.Value ? 0 : m_objDB.ExecuteScalar(CommandType.Text, strAuthCheckerNew));
            }
            catch (Exception)
            {
                return false;
            }           
            
        }
        #endregion
        #region Helper
        string strSeqNos = string.Empty; string strAuthPBTableName = string.Empty;
        #endregion
        #region UtilityFunc
        // Converts  byte[] to Object, ie Complex object from binary 
        public static Object ByteArrayToObject(Byte[] arrBytes)
        {
            Object obj = null;
            // A null or zero-length array skips deserialization and returns null.
            if (arrBytes != null)
            {
                if (arrBytes.Length > 0)
                {
                    MemoryStream memStream = new MemoryStream();
                    BinaryFormatter binForm = new BinaryFormatter();
                    memStream.Write(arrBytes, 0, arrBytes.Length);
                    // Write leaves the stream position at the end, so the stream must be rewound
                    // before Deserialize or it would find no data to read.
                    memStream.Seek(0, SeekOrigin.Begin);
                    obj = binForm.Deserialize(memStream);
                }
            }
            return obj;
        }
        #endregion


        #region Pricebook Grid
        /// <summary>
        /// Get the Name of Selling /Buying Price book / Currency; 
        /// iFieldId is Optional Parameter, only used when there is conflcit between pricebookidS(Pricebook & Accounts, ie  PriceBook in bill has same id as Account 
        /// </summary>
        /// <param name="iFieldId"> this is for Grid Usage only Optional Parameter - 1 for PriceBook Only Cases</param>
        public string GetNameByID(int iValue, bool bFlag, int iCompanyId, int iFieldId = 0)
        {
            // The database is resolved from iCompanyId only if no earlier call has set it.
            if (this.m_objDB == null)
            {
                this.m_objDB = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            }
            string strName = string.Empty;
            string strSqlCmd;

            DbCommand cmd = null;
            try
            {

                // A negative iValue returns an empty string without querying.
                if (iValue >= 0)
                {
                    // Only iFieldId 1 reads the price book name from the buying or selling header
                    // chosen by bFlag. Every other value, including the default 0, treats iValue
                    // as a currency id.
                    if (iFieldId == 1)
                    {
                        string Header = bFlag ? "mCore_BuyingPriceBookHeader" : "mCore_SellingPriceBookHeader";
                        strSqlCmd = string.Format("Select sPriceBookName sName from {0} where iPriceBookId={1}", Header, iValue);
                    }
                    else
                        strSqlCmd = string.Format("select sName from mCore_Currency Where iCurrencyId={0}", iValue); //get the Currency Name

                    cmd = m_objDB.GetSqlStringCommand(strSqlCmd);
                    cmd.CommandTimeout = 0;

                    using (IDataReader reader = m_objDB.ExecuteReader(cmd))
                    {
                        while (reader.Read())
                        {
                            // If several rows come back, the last name read wins, and if none come
                            // back the result stays empty. Exceptions also produce an empty
                            // string, so callers cannot tell a failure from a missing id.
                            strName = Convert.ToString(reader["sName"]);

                        }
                    }
                    return strName;

                }
                else
                {
                    return "";
                }
            }
            catch (Exception)
            {
                return "";

            }

        }

        /// <summary>
        /// Being static, this single list is shared by every PriceBook instance.
        /// </summary>
        private static List<IdNamePair> m_lstSubLedger = new List<IdNamePair>();

        /// <summary>
        /// Returns a comma-separated list of the given master id and all its descendants. It does
        /// this in two queries on m_objDB, which must already be set because there is no lazy load
        /// and no try block, so errors reach the caller. For example, if master 5 has children 7
        /// and 9, and 9 has child 12, the result holds 5, 7, 9 and 12 in the order the server
        /// returns them.
        /// </summary>
        private string MasterGroupFilterCondition(int iMasterTypeId, int iMasterId)
        {
            IdNamePair objcore_MasterDef = null;
            DbCommand objDbCommand = null;
            IDataReader objReader = null;
            string strSqlCmd = string.Empty;
            List<string> parentList = null;
            // Builds the view name for this master type by joining 'vr', the module and the master
            // name. The second query uses it as its table.
            strSqlCmd = string.Format(@"SELECT 'vr'+sModule+'_'+sMasterName[sMasterName], iMasterTypeId FROM  
                                                cCore_MasterDef where iMasterTypeId={0} ", iMasterTypeId);
            objDbCommand = m_objDB.GetSqlStringCommand(strSqlCmd);
            objReader = m_objDB.ExecuteReader(objDbCommand);
            objcore_MasterDef = new IdNamePair();
            while (objReader.Read())
            {
                // If several definition rows match, the values from the last one read are kept.
                objcore_MasterDef.ID = Convert.ToInt32(objReader["iMasterTypeId"]);
                objcore_MasterDef.Name = Convert.ToString(objReader["sMasterName"]);
            }
            objReader.Close();
            // The recursive CTE starts at iMasterId in tree 0 and repeatedly joins children whose
            // iParentId is a row already found. The bGroup filter is commented out inside the SQL,
            // so both group nodes and leaves are returned.
            strSqlCmd = string.Format(@"WITH RecursionCTE (iMasterId, iParentId, bGroup)  AS  
                (   SELECT iMasterId, iParentId, bGroup
                    FROM {0}
                    WHERE iMasterId = {1} AND iTreeId = 0
                    UNION ALL  
                    SELECT R1.iMasterId, R1.iParentId, R1.bGroup
                    FROM {0} AS R1
                    JOIN RecursionCTE AS R2 ON R1.iParentId = R2.iMasterId
                )SELECT iMasterId  FROM RecursionCTE --WHERE bGroup = 0 ", objcore_MasterDef.Name, iMasterId);
            objDbCommand = m_objDB.GetSqlStringCommand(strSqlCmd);
            objReader = m_objDB.ExecuteReader(objDbCommand);
            parentList = new List<string>();
            while (objReader.Read())
            {
                parentList.Add(Convert.ToString(objReader["iMasterId"]));
            }
            objReader.Close();
            // If the walk returns nothing, the master id itself is used, so the result is never an
            // empty string.
            if (parentList.Count == 0)
            {
                parentList.Add(iMasterId.ToString());
            }
            return string.Join(",", parentList.ToArray());

        }
        #endregion
        //Append Pricebook
        public List<int> AppendData(PriceBookDetails[] objPriceBookDet, ref int iErrorNo,
                                            ref string strErrorMsg, bool bFlag, int iCompanyId)
        {
            strErrorMsg = string.Empty;
            DbConnection objConnection = null;
            string strSqlCmd = string.Empty;
            List<int> iList = new List<int>();
            try
            {

                this.m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
                objConnection = this.m_objDB.CreateConnection();
                objConnection.Open();
                string Details = bFlag ? "mCore_BuyingPriceBookDetails" : "mCore_SellingPriceBookDetails";
                // For buying price books the entry's AccountId is compared with iVendorTagId, and
                // for selling ones with iAccountId.
                string strTagCol = bFlag ? "iVendorTagId" : "iAccountId";

                for (int index = 0; index < objPriceBookDet.Length; index++)
                {

                    PriceBookDetails objPriceBook = null;
                    objPriceBook = objPriceBookDet[index];

                    // Entries without a product, or with all fourteen values Val0 to Val13 equal
                    // to zero, are never checked. For example, ProductId 10 with only Val3 = 2.5
                    // is checked.
                    if (objPriceBook.ProductId != 0 && (
                       objPriceBook.Val0 != 0 || objPriceBook.Val1 != 0 || objPriceBook.Val2 != 0 || objPriceBook.Val3 != 0 ||
                       objPriceBook.Val4 != 0 || objPriceBook.Val5 != 0 || objPriceBook.Val6 != 0 || objPriceBook.Val7 != 0 ||
                       objPriceBook.Val8 != 0 || objPriceBook.Val9 != 0 || objPriceBook.Val10 != 0 || objPriceBook.Val11 != 0 ||
                       objPriceBook.Val12 != 0 || objPriceBook.Val13 != 0))
                    {
                        // Only entries with a positive SequenceNumber are compared against the
                        // table. Entries with zero or less are never reported.
                        if (objPriceBook.SequenceNumber > 0)
                        {
                            // A row counts as a match only if every listed column is equal,
                            // including the date range, quantity range, unit and deleted flag.
                            strSqlCmd = string.Format(@"SELECT Count(*) FROM {0} With (ReadUncommitted)
                                                   WHERE  iPriceBookId = {1} AND iProductId = {2} AND {3} = {4} AND iTagId = {5}
                                                   AND iCurrency = {6} AND iStartDate = {7} AND iEndDate = {8} AND fMinQty = {9} AND 
                                                   fMaxQty = {10} AND iUnit = {11} AND bMarkDeleted = {12}", Details, objPriceBook.PriceBookId,
                                              objPriceBook.ProductId, strTagCol, objPriceBook.AccountId, objPriceBook.TagId, objPriceBook.CurrencyId,
                                              objPriceBook.StartDate, objPriceBook.EndDate, objPriceBook.MinQty, objPriceBook.MaxQty, objPriceBook.UnitId,
                                              Convert.ToByte(objPriceBook.MarkDeleted));
                            if (Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strSqlCmd)) > 0)
                            {
                                iList.Add(index);
                            }

                        }
                    }
                }
                objConnection.Close();
            }
            catch (Exception e)
            {
                // The connection is closed here as well as in the finally block, and the state
                // check makes the second close a no-op.
                if (objConnection != null && objConnection.State == System.Data.ConnectionState.Open)
                {
                    objConnection.Close();
                }
                strErrorMsg = e.Message;
            }
            finally
            {
                if (objConnection != null && objConnection.State == System.Data.ConnectionState.Open)
                {
                    objConnection.Close();
                }
            }
            return iList;
        }

        #region ProngHorn
        //Read Prefreneces from Tpble rather then using the existing Structure, simpler as we just need  few Prefs, and it is used onLoad,
        public int GetPreferenceValue(int iCategory, int iField,Database m_db, int iCompId, bool bCheckProngHorn=true)
        {
            int iValue = 0;
            // When bCheckProngHorn is set, the socket is in use and its preference flag is on, the
            // value comes from the socket. Otherwise it comes from the year-specific preference
            // table through the m_db passed in, not m_objDB.
            if (bCheckProngHorn && ProngHorn.USESOCKET(iCompId) && ProngHorn.GetSocketFlag(iCompId).PreferenceEnabled)      //Check ProngHorn
            {
                iValue = ProngHorn.GetPrefValueFromSocket(iCategory, iField, iCompId);
            }
            else
            {
                string strSql = string.Empty;
                // The table name ends in the year id, so each accounting year has its own
                // preference values.
                strSql = string.Format("Select iValue from cCore_PreferenceVal_{2}  with (ReadUncommitted) where iCategory={0} and iFieldId={1}", iCategory, iField,FConvert.GetYearId(iCompId));
                  // If no row matches, ExecuteScalar returns null and Convert.ToInt32 turns it
                  // into 0.
                  iValue = Convert.ToInt32(m_db.ExecuteScalar(CommandType.Text, strSql));
            }
            return iValue;
        }

        /// <summary>
        /// Returns false without touching the socket when the UseSocket preference is zero or
        /// negative. Otherwise it builds InitFlags from the feature preferences and initializes the
        /// socket, returning true whatever the initialization call reports.
        /// </summary>
        public bool InitializeSocket(int iCompId)
        {
            Database m_db = DatabaseWrapper.GetDatabase(iCompId);
            // bCheckProngHorn is false here, so this value always comes from the preference table
            // and never from the socket.
            var iUseSocket = GetPreferenceValue(37, (int)Common.Preferences.PronghornSocketFlags.UseSocket, m_db, iCompId, false);

            if (iUseSocket <= 0)        //don't intialize socket if preference is off       
                return false;

            var initFlag = new InitFlags();
            // Each feature whose preference reads 0 has its InitFlags member set to 2, and
            // features with any other value keep their InitFlags defaults. These calls use the
            // default bCheckProngHorn, so they may read from an already active socket.
            if (GetPreferenceValue(37, (int)Common.Preferences.PronghornSocketFlags.BatchesEnabled, m_db, iCompId) == 0)
                initFlag.Batches = 2;
            if (GetPreferenceValue(37, (int)Common.Preferences.PronghornSocketFlags.TransLinksEnabled, m_db, iCompId) == 0)
                initFlag.Links = 2;
            if (GetPreferenceValue(37, (int)Common.Preferences.PronghornSocketFlags.MastersEnabled, m_db, iCompId) == 0)
                initFlag.Masters = 2;
            if (GetPreferenceValue(37, (int)Common.Preferences.PronghornSocketFlags.PreferenceEnabled, m_db, iCompId) == 0)
                initFlag.Preferences = 2;
            if (GetPreferenceValue(37, (int)Common.Preferences.PronghornSocketFlags.PricebooksEnabled, m_db, iCompId) == 0)
                initFlag.Pricebooks = 2;
            if (GetPreferenceValue(37, (int)Common.Preferences.PronghornSocketFlags.ReservationsEnabled, m_db, iCompId) == 0)
                initFlag.Reservations = 2;
            if (GetPreferenceValue(37, (int)Common.Preferences.PronghornSocketFlags.InvBalancesEnabled, m_db, iCompId) == 0)
                initFlag.IBals = 2;
            if (GetPreferenceValue(37, (int)Common.Preferences.PronghornSocketFlags.VoucherWizardEnabled, m_db, iCompId) == 0)
                initFlag.VoucherWizard = 2;

            bool bIsDirect = false;
            // bIsDirect is passed by reference, but its value after the call is not used.
            ProngHorn.InitializeSocket(iCompId, initFlag, ref bIsDirect);
            return true;
        }
        #endregion

    }

}

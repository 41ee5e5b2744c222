/*
 * Caches per-company settings read from the company database so callers avoid repeated queries.
 * _focus keeps one static _company at a time; asking for a different id replaces it, and remove
 * tears it down. A _company loads its core values (year, table suffix, database handle, finance
 * and inventory tag masters, module bits, flags) in its constructor. It loads preferences, mail
 * settings, currency and master definitions lazily on first access and keeps them until the
 * matching clear method resets the field. It also hands out per-id _user and _report objects and a
 * general key/value buffer, while _report and _user each keep data only under their own id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Focus.TranSettings.DataStructs;
using Focus.DatabaseFactory;
using Focus.Common.DataStructs;
using Focus.RD.DataStructs;


namespace Focus.TranSettings.BL
{
    /// <summary>
    /// Static entry point that keeps at most one company instance in the shared static field cc, so
    /// every caller in the process sees the same cached company.
    /// </summary>
    public class _focus
    {
        /// <summary>
        /// The single cached company; null before the first call with a positive id and again after
        /// remove.
        /// </summary>
        private static _company cc;
        /// <summary>
        /// Returns the cached company and builds it on first use. An id of zero or less skips all
        /// checks and returns whatever is cached, which may be null. Asking for id 7 while company
        /// 3 is cached replaces it with a new instance for 7, so data cached for 3 can no longer be
        /// reached from here.
        /// </summary>
        public static _company company(int id)
        {
            if (id > 0) 
            {
                if (cc == null)
                {
                    cc = new _company(id);
                }
                else if (cc.id != id)
                {
                    // A different company was requested, so a new instance for the requested id is
                    // built, which reruns every start-up query in InitializeCompany.
                    remove(id);
                    cc = new _company(id);
                }
            }
            return cc;
        }
        /// <summary>
        /// Tears down the cached company only when its id matches; any other id leaves it
        /// untouched. The lazy caches are cleared first, then the scalar fields are reset and the
        /// static slot is set to null, so the next company call rebuilds everything from the
        /// database.
        /// </summary>
        public static void remove(int id)
        {
            if (cc != null && cc.id == id)
            {
                cc.clearPreference();
                cc.clearMaster();
                cc.clearReport();
                cc.clearUser();



                cc.accountingDate = 0;
                cc.currency = null;
                cc.db = null;
                cc.faTagId = 0;
                cc.faTagName = null;
                cc.invTagId = 0;
                cc.invTagName = null;
                cc.mailSetting = null;
                cc.moduleImplemented = 0;
                cc = null;
            }
        }
    }
    /// <summary>
    /// All settings for one company. Fields prefixed o and arr are lazy caches that start null and
    /// are filled on first use; the clear methods set them back to null so the next access reloads
    /// them.
    /// </summary>
    public class _company
    {
        CompanyPreferences oSettings;
        SMTPSettings oMailSettings;
        CurrencyDetail oCurrency;
        /// <summary>
        /// Per-id caches handed out by user, report and master; each stays null until first use.
        /// </summary>
        Dictionary<int, _user> arrUsers;
        Dictionary<string, _report> arrReports;
        Dictionary<int, _master> arrMasters;
        /// <summary>
        /// Key/value store behind setBuffer, getBuffer and clearBuffer; setBuffer and getBuffer
        /// access it under m_objLock.
        /// </summary>
        Dictionary<string, object> arrGeneralBuffer;
        object m_objLock = new object();
        /// <summary>
        /// All loading happens here, and a failing query outside get_fa_and_inv_table propagates
        /// out of the constructor.
        /// </summary>
        public _company(int id)
        {
            InitializeCompany(id);
        }
        public int id { get; set; }
        public int yearId { get; set; }
        public int faTagId { get; set; }
        public int invTagId { get; set; }
        public string faTagName { get; set; }
        public string invTagName { get; set; }
        public string suffix { get; set; }
        /// <summary>
        /// Last modification key read by isTransationChange, in the form date^time.
        /// </summary>
        public string tranKey { get; set; }
        public int maxLevelItem { get; set; }
        public int maxLevelAccount { get; set; }
        public CalendarType calType{ get; set; }
        /// <summary>
        /// Database handle opened for this company in InitializeCompany; every query in the class
        /// goes through it, and _focus.remove sets it to null.
        /// </summary>
        public Microsoft.Practices.EnterpriseLibrary.Data.Database db { get; set; }
        public int accountingDate { get; set; }
        public int moduleImplemented { get; set; }
        public bool mongoEnable { get; set; }
        public bool memoryDb { get; set; }
        /// <summary>
        /// Order matters: yearId and suffix must be set before get_fa_and_inv_table runs, because
        /// its queries name tables with the suffix, and db must be open before any query; the later
        /// scalars filter on yearId.
        /// </summary>
        private void InitializeCompany(int id)
        {
            this.id = id;
            yearId = FConvert.GetYearId(id);      // code to find yearid
            suffix = FConvert.GetSuffix(id);        // code to find suffix
            db = DatabaseWrapper.GetDatabase(id, -1, true);
            get_fa_and_inv_table();

            // Convert.ToInt32 turns a null result into 0, so a year without a details row gets
            // accountingDate 0 and moduleImplemented 0.
            accountingDate = Convert.ToInt32(getScalar(string.Format("SELECT iAccountingDate FROM tCore_Company_Details WHERE iYearId = {0}", yearId)));
            moduleImplemented = Convert.ToInt32(getScalar(string.Format("SELECT iModulesImplemented FROM tCore_Company_Details WHERE iYearId={0}", yearId)));  
            // The probe returns 1 only when the bIsMongoDBEnable column exists in mCore_Company.
            // Otherwise the scalar is null, Convert.ToBoolean gives false and mongoEnable keeps
            // its default of false, so the next query never selects a column that does not exist.
            if (Convert.ToBoolean(getScalar(@"if exists
            (
                Select name from sys.columns where object_id =
                (
                    select object_id from sys.tables
                    where name = 'mCore_Company'
                )
                And name = 'bIsMongoDBEnable'
            )
            Begin
                SELECT 1
            End")))
            {
                mongoEnable = Convert.ToBoolean(getScalar("SELECT ISNULL(bIsMongoDBEnable,0)[bIsMongoDBEnable] FROM mCore_Company"));          //  true for mongo transactions
            }
            memoryDb = Convert.ToBoolean(getScalar(string.Format("SELECT ISNULL(bMemoryDB, 0) from tCore_Company_Details where iYearId = {0}", yearId))); // true for memory optimized db
            // MAX over tree 0 gives the deepest level of the account hierarchy; with no rows it
            // yields null, which converts to 0.
            maxLevelAccount = Convert.ToInt32(getScalar("SELECT MAX(ISNULL(iLevel,0)) FROM mCore_AccountTreeDetails WHERE iTreeId = 0"));      // for fetching account max level
            maxLevelItem = Convert.ToInt32(getScalar("SELECT MAX(ISNULL(iLevel,0)) FROM mCore_ProductTreeDetails WHERE iTreeId = 0"));    // for fetching inventory max level
            // The stored integer is cast straight to CalendarType with no range check.
            calType = (CalendarType)Convert.ToInt32(getScalar("SELECT iCalendarType FROM mCore_Company"));
        }
        /// <summary>
        /// Finds the masters configured as finance tag (preference field 0) and inventory tag
        /// (field 1) in category 0 of the suffixed preference table. Each is stored as a view name
        /// of the form vr&lt;module&gt;_&lt;master&gt; plus its master type id.
        /// </summary>
        private void get_fa_and_inv_table()
        {
            string query = null;
            IDataReader dR = null;
            try
            {
                query = string.Format(@"SELECT iFieldId, 'vr'+sModule+'_'+sMasterName [TagName],cCore_MasterDef.iMasterTypeId [TagId] 
                FROM cCore_MasterTables WITH (READUNCOMMITTED)
                JOIN cCore_MasterTabs WITH (READUNCOMMITTED) ON cCore_MasterTabs.iTabId = cCore_MasterTables.iTabId
                JOIN cCore_MasterDef WITH (READUNCOMMITTED) ON cCore_MasterDef.iMasterTypeId = cCore_MasterTabs.iMasterId
                JOIN cCore_PreferenceVal{0} WITH (READUNCOMMITTED) ON cCore_PreferenceVal{0}.iValue = cCore_MasterDef.iMasterTypeId
                WHERE iCategory = 0 AND iFieldId IN(0,1) AND bMainTable = 1 ORDER BY iFieldId", suffix);
                dR = db.ExecuteReader(CommandType.Text, query);
                while (dR.Read())
                {
                    // Rows arrive ordered by iFieldId; field 0 fills the finance tag and field 1
                    // the inventory tag, and a later row for the same field overwrites the earlier
                    // one.
                    if (Convert.ToInt32(dR["iFieldId"]) == 0)
                    {
                        faTagName = Convert.ToString(dR["TagName"]);
                        faTagId = Convert.ToInt32(dR["TagId"]);
                    }
                    else if (Convert.ToInt32(dR["iFieldId"]) == 1)
                    {
                        invTagName = Convert.ToString(dR["TagName"]);
                        invTagId = Convert.ToInt32(dR["TagId"]);
                    }
                }
                // The first reader is closed before the fallback query opens a second one on the
                // same database.
                dR.Close();
                // Fallback when no finance tag is configured: the first master type above 2 that
                // is not a voucher master is taken. If the inventory tag is also empty it gets the
                // same master, so both tags then point to one master.
                if (string.IsNullOrEmpty(faTagName))
                {
                    query = string.Format(@"SELECT TOP 1 iMasterTypeId, 'vr'+sModule +'_'+sMasterName[sMasterName] 
                    FROM cCore_MasterDef a 
                    LEFT JOIN cCore_VoucherMasters{0} b ON a.iMasterTypeId = b.iMasterType
                    WHERE b.iMasterType IS NULL AND a.iMasterTypeId > 2", suffix);
                    dR = db.ExecuteReader(CommandType.Text, query);
                    if (dR.Read())
                    {
                        faTagName = Convert.ToString(dR["sMasterName"]);
                        faTagId = Convert.ToInt32(dR["iMasterTypeId"]);
                        if (string.IsNullOrEmpty(invTagName))
                        {
                            invTagName = faTagName;
                            invTagId = faTagId;
                        }
                    }
                    dR.Close();
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, and the tag fields keep whatever was read
                // before the failure, possibly null and 0. getfilter then returns an empty string,
                // because it skips every filter when the tag name is empty.
                FConvert.LogFile("FQuery.log", string.Format("Exception Singleton->get_fa_and_inv_table  : {0} \r\n {1}", ex.Message, ex.StackTrace));
            }
        }
        /// <summary>
        /// Runs raw SQL text against this company's database; callers convert the object result
        /// themselves.
        /// </summary>
        public object getScalar(string sQuery)
        {
            return db.ExecuteScalar(System.Data.CommandType.Text, sQuery);
        }
        /// <summary>
        /// to check whether a module is implemented or not
        /// </summary>
        /// <param name="oModule"></param>
        /// <returns></returns>
        public bool isModuleImplemented(ModulesImplemented oModule)
        {
            // moduleImplemented is a bit mask. Example: moduleImplemented 5 (binary 101) with a
            // module value of 4 gives 5 & 4 = 4, so true; a value of 2 gives 0, so false. A module
            // value with several bits counts as implemented if any one of them is set.
            return ((moduleImplemented & (int)oModule) > 0);
        }
        /// <summary>
        /// To Determine whether any transaction is executed or not
        /// </summary>
        /// <returns></returns>
        public bool isTransationChange()
        {
            string sVal = null;
            string sQuery = null;
            IDataReader dR = null;
            try
            {
                // The key is the largest modification date and largest modification time over this
                // company's suffixed header table, joined with a caret; for example 5 and 7 give
                // 5^7.
                sQuery = string.Format("SELECT MAX(iModifiedDate)[Date], MAX(iModifiedTime)[Time] FROM tCore_Header{0}", suffix);
                dR = db.ExecuteReader(CommandType.Text, sQuery);
                if (dR.Read())
                {
                    sVal = string.Format("{0}^{1}",dR["Date"],dR["Time"]);
                }
                dR.Close();
            }
            catch (Exception ex)
            {
                FConvert.LogFile("FQuery.log", string.Format("Exception Singleton->isTransationChange  : {0} \r\n {1}", ex.Message, ex.StackTrace));
            }
            // The result is true when the new key equals the one stored by the previous call, and
            // either way the new key replaces it. On the first call tranKey is null, so the result
            // is false unless the read also failed and left sVal null.
            bool bChange = sVal == tranKey;
            tranKey = sVal;
            return bChange;
        }
        /// <summary>
        /// To get Preference field value
        /// </summary>
        /// <param name="CategoryId"></param>
        /// <param name="FieldId"></param>
        /// <returns></returns>
        public int getPreferenceValue(Focus.TranSettings.DataStructs.PreferenceCategories CategoryId, int FieldId)
        {
            // Each preference accessor first makes sure the preference set is loaded, then lets
            // the Preference helper look the field up in the cached oSettings.
            getPreference();
            return Focus.TranSettings.DataStructs.Preference.GetValue(oSettings, CategoryId, FieldId);
        }
        /// <summary>
        /// To get Preference field text
        /// </summary>
        /// <param name="CategoryId"></param>
        /// <param name="FieldId"></param>
        /// <returns></returns>
        public string getPreferenceText(Focus.TranSettings.DataStructs.PreferenceCategories CategoryId, int FieldId)
        {
            getPreference();
            return Focus.TranSettings.DataStructs.Preference.GetText(oSettings, CategoryId, FieldId);
        }
        /// <summary>
        /// To get Preference field value array
        /// </summary>
        /// <param name="CategoryId"></param>
        /// <param name="StartId"></param>
        /// <returns></returns>
        public int[] getPreferenceValues(Focus.TranSettings.DataStructs.PreferenceCategories CategoryId, int StartId)
        {
            getPreference();
            return Focus.TranSettings.DataStructs.Preference.GetValueArray(oSettings, CategoryId, StartId);
        }
        /// <summary>
        /// To get Preference field text array
        /// </summary>
        /// <param name="CategoryId"></param>
        /// <param name="StartId"></param>
        /// <param name="EndFieldId"></param>
        /// <returns></returns>
        public string[] getPreferenceTexts(Focus.TranSettings.DataStructs.PreferenceCategories CategoryId, int StartId, int EndFieldId)
        {
            getPreference();
            return Focus.TranSettings.DataStructs.Preference.GetPreferenceTexts(oSettings, CategoryId, StartId, EndFieldId);
        }
        /// <summary>
        /// to clear preference data
        /// </summary>
        public void clearPreference()
        {
            // Mail settings and currency are built from preferences, so they are dropped as well
            // and rebuilt from the reloaded preferences on the next access.
            oSettings = null;
            oMailSettings = null;
            oCurrency = null;
        }
        public SMTPSettings mailSetting
        {
            get
            {
                // Preferences load first because getMailSettings reads every value from them; the
                // built object is then cached until clearPreference runs or the setter replaces
                // it.
                getPreference();
                if (oMailSettings == null)
                {
                    oMailSettings = getMailSettings();
                }
                return oMailSettings;
            }
            set
            {
                oMailSettings = value;
            }
        }
        public CurrencyDetail currency
        {
            get
            {
                // Preferences load first because getCurrency reads the default currency id from
                // them.
                getPreference();
                if (oCurrency == null)
                {
                    oCurrency = getCurrency();
                }
                return oCurrency;
            }
            set
            {
                oCurrency = value;
            }
        }
        /// <summary>
        /// Builds SMTP settings from the MailSettings preference category. SettingsType,
        /// SecurePassword and MailServerRequires are fixed values, and EnableSecureConnection is
        /// true only when the stored value is exactly 1.
        /// </summary>
        SMTPSettings getMailSettings()
        {
            return new SMTPSettings()
            {
                AuthenticationType = this.getPreferenceValue(PreferenceCategories.MailSettings, (int)Mail_Settings.BoolAuthentication),
                EnableSecureConnection = this.getPreferenceValue(PreferenceCategories.MailSettings, (int)Mail_Settings.BoolConnentionType) == 1 ? true : false,
                SettingsType = SettingsType.ServerSettings,
                SecurePassword = false,
                SecureConnection = this.getPreferenceValue(PreferenceCategories.MailSettings, (int)Mail_Settings.SecureConnection),
                MailServerRequires = true,
                SSLPort = this.getPreferenceValue(PreferenceCategories.MailSettings, (int)Mail_Settings.SSLPort),
                Port = this.getPreferenceValue(PreferenceCategories.MailSettings, (int)Mail_Settings.MailPort),
                SMTPAdress = this.getPreferenceText(PreferenceCategories.MailSettings, (int)Mail_Settings.MailAdress),
                FromUserName = this.getPreferenceText(PreferenceCategories.MailSettings, 1),
                FromPassword = this.getPreferenceText(PreferenceCategories.MailSettings, (int)Mail_Settings.BoolAuthentication)
            };
        }
        /// <summary>
        /// Starts from the default currency id in the bank reconciliation preferences, with a
        /// round-off of 0.01. With an id of 0 or less, no matching row or a failing query, the
        /// returned object keeps only those two values and no currency details are read; otherwise
        /// the details are filled from mCore_Currency.
        /// </summary>
        CurrencyDetail getCurrency()
        {
            string query = null;
            CurrencyDetail oCurrency = new CurrencyDetail();
            IDataReader dR = null;
            oCurrency.Id = getPreferenceValue(PreferenceCategories.Bank_Reconcilation, (int)BankReconPreferences.BrsDefaultCurrency);
            oCurrency.RoundOff = 0.01;
            if (oCurrency.Id > 0)
            {
                try
                {
                    query = string.Format(@"SELECT sCode,sName,sCoinsName,sSymbol,iNoOfDecimals,fGeneralRoundOff,iRoundingType,sCurrencyUnit,sConnector,sCurrencySubUnit,sCurrencyUnitAlias,sConnectorAlias,sCurrencySubUnitAlias FROM mCore_Currency WHERE iCurrencyId = {0} ", oCurrency.Id);
                    dR = db.ExecuteReader(CommandType.Text, query);
                    if (dR.Read())
                    {
                        oCurrency.Code = Convert.ToString(dR["sCode"]);
                        oCurrency.Name = Convert.ToString(dR["sName"]);
                        oCurrency.Coin = Convert.ToString(dR["sCoinsName"]);
                        oCurrency.Symbol = Convert.ToString(dR["sSymbol"]);
                        oCurrency.NoOfDecimal = Convert.ToByte(dR["iNoOfDecimals"]);
                        oCurrency.RoundOff = Convert.ToDouble(dR["fGeneralRoundOff"]);
                        oCurrency.RoundingType = (RoundingType)Convert.ToByte(dR["iRoundingType"]);
                        oCurrency.CurrencyUnit = Convert.ToString(dR["sCurrencyUnit"]);
                        oCurrency.Connector = Convert.ToString(dR["sConnector"]);
                        oCurrency.SubUnit = Convert.ToString(dR["sCurrencySubUnit"]);
                        oCurrency.CurrencyUnitAlias = Convert.ToString(dR["sCurrencyUnitAlias"]);
                        oCurrency.ConnectorAlias = Convert.ToString(dR["sConnectorAlias"]);
                        oCurrency.SubUnitAlias = Convert.ToString(dR["sCurrencySubUnitAlias"]);
                    }
                    dR.Close();
                }
                catch (Exception ex)
                {
                    FConvert.LogFile("FQuery.log", string.Format("Exception Singleton->getCurrency  : {0} \r\n {1}", ex.Message, ex.StackTrace));
                }
            }
            return oCurrency;
        }
        /// <summary>
        /// Loads the company's preferences once; later calls reuse oSettings until clearPreference
        /// sets it back to null.
        /// </summary>
        void getPreference()
        {
            if (oSettings == null)
            {
                Preference oPreference = new Preference();
                oSettings = oPreference.LoadPreference(this.id);
            }
        }
        /// <summary>
        /// to get user object
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public _user user(int id)
        {
            // Returns the cached _user for the id and creates and stores a new one on first
            // request; clearUser drops the whole dictionary.
            _user user = null;
            if (arrUsers == null)
            {
                arrUsers = new Dictionary<int, _user>();
            }
            arrUsers.TryGetValue(id, out user);
            if (user == null)
            {
                lock (arrUsers)
                {
                    user = new _user(id);
                    arrUsers.Add(id, user);
                }
            }
            return user;
        }
        /// <summary>
        /// to remove user object
        /// </summary>
        public void clearUser()
        {
            if (arrUsers != null)
            {
                arrUsers.Clear();
                arrUsers = null;
            }
        }
        /// <summary>
        /// Returns the cached _report for a non-empty id and creates it on first request; a null or
        /// empty id returns null without touching the cache.
        /// </summary>
        public _report report(string id)
        {
            _report report = null;
            if (!string.IsNullOrEmpty(id))
            {
                if (arrReports == null)
                {
                    arrReports = new Dictionary<string, _report>();
                }
                arrReports.TryGetValue(id, out report);
                if (report == null)
                {
                    lock (arrReports)
                    {
                        report = new _report(id);
                        arrReports.Add(id, report);
                    }
                }
            }
            return report;
        }
        /// <summary>
        /// Clears the general buffer as well as the report cache, so values stored with setBuffer
        /// are also lost whenever reports are cleared, including through _focus.remove.
        /// </summary>
        public void clearReport()
        {
            if (arrGeneralBuffer != null)
            {
                arrGeneralBuffer.Clear();
                arrGeneralBuffer = null;
            }
            if (arrReports != null)
            {
                arrReports.Clear();
                arrReports = null;
            }
        }


        /// <summary>
        /// The finance and inventory filters differ only in which tag master, finance or inventory,
        /// getfilter matches against.
        /// </summary>
        public string getFinanceFilter(_Filter[] arrFilterSource)
        {
            return getfilter(arrFilterSource, false);
        }
        public string getInventoryFilter(_Filter[] arrFilterSource)
        {
            return getfilter(arrFilterSource, true);
        }
        /// <summary>
        /// Expands a group of the given master table into the ids of all its leaf members and
        /// returns them comma-separated. The recursive CTE starts from the rows of tree 0 whose id
        /// equals the group id, or differs from it when bNotEqualto is set. It then walks down
        /// through iParentId to every descendant and keeps only non-group rows with a positive id.
        /// Example: group 10 with leaves 11 and 12 gives "11,12".
        /// </summary>
        public string getMastersInGroup(int iGroupId, string strMaster,bool bNotEqualto)
        {
            IDataReader dR = null;
            DbCommand dbCmd = null;
            string sQuery = null;
            string val = bNotEqualto ? "<>" : "=";
            List<string> id = new List<string>();
            try
            {
                sQuery = string.Format(@"WITH RecursionCTE (iMasterId, iParentId, bGroup)  AS  
                                (   SELECT iMasterId, iParentId, bGroup
                                    FROM {0}
                                    WHERE iMasterId {1} {2} AND iTreeId = 0
                                    UNION ALL  
                                    SELECT R1.iMasterId, R1.iParentId, R1.bGroup
                                    FROM {3} AS R1
                                    JOIN RecursionCTE AS R2 ON R1.iParentId = R2.iMasterId
                                )SELECT iMasterId  FROM RecursionCTE WHERE bGroup = 0 AND iMasterId > 0", strMaster, val, iGroupId ,strMaster);
                dbCmd = db.GetSqlStringCommand(sQuery);
                // A CommandTimeout of 0 lets the recursive query run without a time limit.
                dbCmd.CommandTimeout = 0;
                dR = db.ExecuteReader(dbCmd);
                while (dR.Read())
                {
                    id.Add(Convert.ToString(dR[0]));
                }
                dR.Close();
            }
            catch (Exception ex)
            {
                FConvert.LogFile("FQuery.log", string.Format("Exception Singleton->getMastersInGroup  : {0} \r\n {1}", ex.Message, ex.StackTrace));
            }
            // With no rows, or after a logged error, the group id itself is returned so the caller
            // still gets a non-empty list, for example "10".
            if (id.Count == 0)
            {
                id.Add(iGroupId.ToString());
            }
            return string.Join(",", id.ToArray());
        }
        /// <summary>
        /// to get filter where condition
        /// </summary>
        /// <param name="arrFilterSource"></param>
        /// <param name="isStock"></param>
        /// <returns></returns>
        string getfilter(_Filter[] arrFilterSource, bool isStock)
        {
            // Scans the filters in order and uses only the first one whose value is numeric and
            // whose parent matches the finance or inventory tag master. The result is that
            // filter's expanded id list from getMastersInGroup, or an empty string when no filter
            // matches.
            string strMaster = null;
            string strIds = string.Empty;
            int iTagId = 0;
            int iSubParentId = 0;
            if (arrFilterSource != null && arrFilterSource.Length > 0)
            {
                for (int i = 0; i < arrFilterSource.Length; i++)
                {
                    strMaster = isStock ? invTagName : faTagName;
                    iTagId = isStock ? invTagId : faTagId;
                    // Keeps the low 24 bits of SubParentId, so 0x01000005 becomes 5; the test
                    // below accepts a match on either the masked or the full value.
                    iSubParentId = arrFilterSource[i].SubParentId & 0xFFFFFF;
                    // Limiting the value to fewer than 10 characters keeps it at nine digits or
                    // less, so Convert.ToInt32 below stays within int range (999,999,999 is below
                    // 2,147,483,647). An empty tag name skips every filter.
                    if (FConvert.IsNumeric(arrFilterSource[i].CompareValue) && !string.IsNullOrEmpty(strMaster) 
                        && arrFilterSource[i].CompareValue.Length < 10)
                    {
                        if (iSubParentId == iTagId || iTagId == arrFilterSource[i].SubParentId)
                        {
                            // Only the NotEqualTo operator inverts the start condition of the
                            // group expansion; any other operator is treated as equality.
                            strIds = getMastersInGroup(Convert.ToInt32(arrFilterSource[i].CompareValue), strMaster, arrFilterSource[i].Operator == Operator.NotEqualTo ? true : false);
                            break;
                        }
                    }
                }
            }
            return strIds;
        }
        /// <summary>
        /// On first access every master definition is loaded in one query. An id not among them
        /// gets an empty _master whose name, caption and module read as empty strings.
        /// </summary>
        public _master master(int id)
        {
            _master m = null;
            if (arrMasters == null)
            {
                arrMasters = new Dictionary<int, _master>();
                getMasters();
            }
            arrMasters.TryGetValue(id, out m);
            if (m == null)
            {
                lock (arrMasters)
                {
                    m = new _master(id);
                    arrMasters.Add(id, m);
                }
            }
            return m;
        }
        /// <summary>
        /// to remove masters data
        /// </summary>
        public void clearMaster()
        {
            if (arrMasters != null)
            {
                arrMasters.Clear();
                arrMasters = null;
            }
        }
        /// <summary>
        /// to fetch all the masters in the cache and push it to an array
        /// </summary>
        /// <returns></returns>
        public IdNamePair[] getAllMasters()
        {
            // Triggers the same one-time load as master, so the result holds every loaded master
            // plus any empty ones that master created for unknown ids.
            List<IdNamePair> m = new List<IdNamePair>();
            if (arrMasters == null)
            {
                arrMasters = new Dictionary<int, _master>();
                getMasters();
            }
            foreach (KeyValuePair<int, _master> mm in arrMasters)
            {
                m.Add(new IdNamePair(mm.Key, mm.Value.name, mm.Value.caption, mm.Value.module));
            }
            return m.ToArray();
        }
        /// <summary>
        /// Fills arrMasters from the master definitions joined with their captions for language 0
        /// and link type 0. It expects arrMasters to exist already, which master and getAllMasters
        /// ensure before calling it.
        /// </summary>
        void getMasters()
        {
            IDataReader dR = null;
            dR = db.ExecuteReader(System.Data.CommandType.Text, string.Format(@"select iMasterTypeId[id], sModule, sMasterName[name], sCaption
                FROM cCore_MasterDef JOIN cCore_MasterLanguage ON cCore_MasterLanguage.iLinkId = cCore_MasterDef.iMasterTypeId
                where iLanguageId = 0 AND iLinkTypeId = 0"));
            while (dR.Read())
            {
                _master m = new _master(Convert.ToInt32(dR["id"]));
                m.name = Convert.ToString(dR["name"]);
                m.module = Convert.ToString(dR["sModule"]);
                m.caption = Convert.ToString(dR["sCaption"]);
                // An empty caption falls back to the master name.
                m.caption = string.IsNullOrEmpty(m.caption) ? m.name : m.caption;
                arrMasters.Add(Convert.ToInt32(dR["id"]), m);
            }
            dR.Close();
        }

        /// <summary>
        /// Adds or overwrites the value for the key; the dictionary is also created under the same
        /// lock, so concurrent first calls share one dictionary.
        /// </summary>
        public void setBuffer(string sUniqueId , object oValue)
        {
            lock (m_objLock)
            {
                object o = null;
                if (arrGeneralBuffer == null)
                {
                    arrGeneralBuffer = new Dictionary<string, object>();
                }
                if (arrGeneralBuffer.TryGetValue(sUniqueId, out o))
                {
                    arrGeneralBuffer[sUniqueId] = oValue;
                }
                else
                {
                    arrGeneralBuffer.Add(sUniqueId, oValue);
                }
            }
        }
        /// <summary>
        /// Returns null when the buffer was never created, was cleared, or lacks the key.
        /// </summary>
        public object getBuffer(string sUniqueId)
        {
            object o = null;
            lock (m_objLock)
            {
                if (arrGeneralBuffer != null)
                {
                    arrGeneralBuffer.TryGetValue(sUniqueId, out o);
                }
            }
            return o;
        }
        /// <summary>
        /// to clear general-buffer
        /// </summary>
        public void clearBuffer(string sUniqueId)
        {
            // Once the last key is removed the dictionary is dropped, and setBuffer creates a new
            // one on its next use.
            if (arrGeneralBuffer != null)
            {
                arrGeneralBuffer.Remove(sUniqueId);
                if (arrGeneralBuffer.Count == 0)
                {
                    arrGeneralBuffer = null;
                }
            }
        }
       
        /// <summary>
        /// Drops the cached _report for this id so the next report call creates a fresh one;
        /// unknown ids are ignored.
        /// </summary>
        public void remove(string sUniqueId)
        {
            if (arrReports != null)
            {
               arrReports.Remove(sUniqueId);
            }
        }

    
}
    /// <summary>
    /// to handle master infomations
    /// </summary>
    public class _master
    {
        /// <summary>
        /// Data lives in a dictionary keyed only by this master's own type id, so it holds at most
        /// one masterInfo entry; each setter creates that entry on its first write.
        /// </summary>
        int iMasterTypeId;
        Dictionary<int, Focus.TranSettings.DataStructs.masterInfo> arrMastersInfo;
        public _master(int id)
        {
            iMasterTypeId = id;
            arrMastersInfo = new Dictionary<int, DataStructs.masterInfo>();
        }
        public string name
        {
            get
            {
                masterInfo m = null;
                arrMastersInfo.TryGetValue(iMasterTypeId, out m);
                return m != null ? m.masterName : string.Empty;
            }
            set
            {
                masterInfo m = null;
                if (arrMastersInfo.TryGetValue(iMasterTypeId, out m) == false)
                {
                    m = new masterInfo();
                    m.masterName = value;
                    arrMastersInfo.Add(iMasterTypeId, m);
                }
                else
                {
                    arrMastersInfo[iMasterTypeId].masterName = value;
                }
            }
        }
        public string caption
        {
            get
            {
                masterInfo m = null;
                arrMastersInfo.TryGetValue(iMasterTypeId, out m);
                return m != null ? m.masterCaption : string.Empty;
            }
            set
            {
                masterInfo m = null;
                if (arrMastersInfo.TryGetValue(iMasterTypeId, out m) == false)
                {
                    m = new masterInfo();
                    m.masterCaption = value;
                    arrMastersInfo.Add(iMasterTypeId, m);
                }
                else
                {
                    arrMastersInfo[iMasterTypeId].masterCaption = value;
                }
            }
        }
        public string module
        {
            get
            {
                masterInfo m = null;
                arrMastersInfo.TryGetValue(iMasterTypeId, out m);
                return m != null ? m.moduleName : string.Empty;
            }
            set
            {
                masterInfo m = null;
                if (arrMastersInfo.TryGetValue(iMasterTypeId, out m) == false)
                {
                    m = new masterInfo();
                    m.moduleName = value;
                    arrMastersInfo.Add(iMasterTypeId, m);
                }
                else
                {
                    arrMastersInfo[iMasterTypeId].moduleName = value;
                }
            }
        }
        /// <summary>
        /// Builds the view name in the same vr&lt;module&gt;_&lt;master&gt; form used for the tag
        /// names, so module A and master B give vrA_B; a master with no info or with type id 0
        /// gives an empty string.
        /// </summary>
        public string viewName
        {
            get
            {
                masterInfo m = null;
                arrMastersInfo.TryGetValue(iMasterTypeId, out m);
                return (m != null && iMasterTypeId != 0) ? string.Format("vr{0}_{1}", m.moduleName, m.masterName) : string.Empty;
            }
        }
    }
    /// <summary>
    /// for reports only
    /// </summary>
    public class _report
    {
        /// <summary>
        /// Buffers query text, ledger balances, stock balances and balance values under this
        /// report's own unique id only, so its dictionary holds at most one ReportBufferData.
        /// </summary>
        string sUniqueId;
        Dictionary<string, ReportBufferData> arrReportBuffer;
        object m_objLock = new object();
        enum ReportReturnType
        {
            Query =1,
            AccountBalance =2,
            StockBalance =3
        }
        public _report(string sId)
        {
            sUniqueId = sId;
            // The check always passes on a new instance, so the buffer exists from construction
            // until remove empties it.
            if (arrReportBuffer == null)
            {
                arrReportBuffer = new Dictionary<string, ReportBufferData>();
            }
        }
        /// <summary>
        /// for both financai nad inventory -for report purpose only
        /// </summary>
        public string query
        {
            get
            {
                // Convert.ToString turns a missing entry (null) into an empty string, so query
                // never returns null.
                return Convert.ToString(get(ReportReturnType.Query));
            }
            set
            {
                set(value, ReportReturnType.Query);
            }
        }
        public Dictionary<int, LedgerBalanceData> accountBalance
        {
            get
            {
                // Casts whatever was stored; a missing entry gives null.
                return (Dictionary<int, LedgerBalanceData>)get(ReportReturnType.AccountBalance);
            }
            set
            {
                set(value, ReportReturnType.AccountBalance);
            }
        }
        public List<StockValue> itemBalance
        {
            get
            {
                return (List<StockValue>)get(ReportReturnType.StockBalance);
            }
            set
            {
                set(value, ReportReturnType.StockBalance);
            }
        }
        public IdValuePair[] balanceValue
        {
            get
            {
                ReportBufferData report = null;
                // Unlike the other properties, BalanceValue is read and written here directly
                // rather than through get and set.
                if (arrReportBuffer != null && arrReportBuffer.TryGetValue(sUniqueId, out report))
                {
                    return report.BalanceValue;
                }
                return null;
            }
            set
            {
                ReportBufferData report = null;
                if (arrReportBuffer == null)
                {
                    arrReportBuffer = new Dictionary<string, ReportBufferData>();
                }
                if (arrReportBuffer.TryGetValue(sUniqueId, out report) == false)
                {
                    report = new ReportBufferData();
                    report.BalanceValue = value;
                    arrReportBuffer.Add(sUniqueId, report);
                }
                else
                {
                    report.BalanceValue = value;
                    arrReportBuffer[sUniqueId] = report;
                }
            }
        }
        /// <summary>
        /// to clear report data buffer
        /// </summary>
        public void remove()
        {
            // Removes this report's entry under the lock; if the dictionary is then empty it is
            // set to null, and a later set recreates it.
            lock (m_objLock)
            {
                if (arrReportBuffer != null)
                {
                    arrReportBuffer.Remove(sUniqueId);
                }
            }
            if (arrReportBuffer != null && arrReportBuffer.Count == 0)
            {
                arrReportBuffer = null;
            }
        }
        /// <summary>
        /// to get report data from cache
        /// </summary>
        /// <param name="oType"></param>
        /// <returns></returns>
        object get(ReportReturnType oType)
        {
            // Returns the field matching the requested type from this report's entry, or null when
            // the buffer or the entry is missing.
            ReportBufferData report = null;
            if (arrReportBuffer != null)
            {
                lock (arrReportBuffer)
                {
                    if (arrReportBuffer.TryGetValue(sUniqueId, out report))
                    {
                        switch (oType)
                        {
                            case ReportReturnType.Query:
                                return report.Query;
                           
                            case ReportReturnType.AccountBalance:
                                return report.LedgerBalance;

                            case ReportReturnType.StockBalance:
                                return report.StockBalance;
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// to set report data in cache
        /// </summary>
        /// <param name="oValue"></param>
        /// <param name="oType"></param>
        void set(object oValue, ReportReturnType oType)
        {
            // Creates the buffer if needed, then under m_objLock creates the entry on the first
            // write. Only the field for the given type changes, so setting the query leaves stored
            // balances as they were.
            ReportBufferData report = null;
            if (arrReportBuffer == null)
            {
                arrReportBuffer = new Dictionary<string, ReportBufferData>();
            }
            lock (m_objLock)
            {
                if (arrReportBuffer.TryGetValue(sUniqueId, out report) == false)
                {
                    report = new ReportBufferData();
                    switch (oType)
                    {
                        case ReportReturnType.Query:
                            report.Query = Convert.ToString(oValue);
                            break;
                        case ReportReturnType.AccountBalance:
                            report.LedgerBalance = (Dictionary<int, LedgerBalanceData>)oValue;
                            break;
                        case ReportReturnType.StockBalance:
                            report.StockBalance = (List<StockValue>)oValue;
                            break;
                    }
                    arrReportBuffer.Add(sUniqueId, report);
                }
                else
                {
                    switch (oType)
                    {
                        case ReportReturnType.Query:
                            report.Query = Convert.ToString(oValue);
                            break;
                        case ReportReturnType.AccountBalance:
                            report.LedgerBalance = (Dictionary<int, LedgerBalanceData>)oValue;
                            break;
                        case ReportReturnType.StockBalance:
                            report.StockBalance = (List<StockValue>)oValue;
                            break;
                    }
                    arrReportBuffer[sUniqueId] = report;
                }
            }
        }
        

    }
    /// <summary>
    /// for user data
    /// </summary>
    public class _user
    {
        /// <summary>
        /// Role data sits in a dictionary keyed only by this user's own id, so at most one
        /// UserRoleField is kept.
        /// </summary>
        int iUserId;
        Dictionary<int, UserRoleField> arrRoles;
        public _user(int id)
        {
            iUserId = id;
        }
        /// <summary>
        /// for handling user role
        /// </summary>
        public UserRoleField RoleMasters
        {
            // Returns null until a value has been assigned.
            get
            {
                if (arrRoles == null)
                {
                    arrRoles = new Dictionary<int,UserRoleField>();
                }
                UserRoleField roleField = null;
                arrRoles.TryGetValue(iUserId, out roleField);
                return roleField;
            }
            set
            {
                // Adds or replaces the single entry; assigning null stores null.
                if (arrRoles == null)
                {
                    arrRoles = new Dictionary<int, UserRoleField>();
                }
                UserRoleField ur = null;
                if (arrRoles.TryGetValue(iUserId, out ur) == false)
                {
                    arrRoles.Add(iUserId, value);
                }
                else
                {
                    arrRoles[iUserId] = value;
                }
            }
        }
    }
    /// <summary>
    /// Plain holder for the master rights and field data lists passed to the constructor.
    /// </summary>
    public class UserRoleField
    {
        public UserRoleField(List<MasterRights> arrMaster , List<FieldData> arrFields)
        {
            masterRestrictions = arrMaster;
            masterFields = arrFields;
        }
        public List<MasterRights> masterRestrictions { get; set; }
        public List<FieldData> masterFields { get; set; }
    }
}

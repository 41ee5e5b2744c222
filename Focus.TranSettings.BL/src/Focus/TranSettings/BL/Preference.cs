/*
 * Reads and writes a company's preference settings, and counts the data rows that already use tag
 * and import settings. Each public method gets the company's Database from
 * DatabaseFactory.DatabaseWrapper.GetDatabase. Table names are built from
 * FConvert.GetSuffix(iComp) or from the company's year id. TranSettingsValidation turns six input
 * slots into count pairs and uses GetTableName to find a master's main table. LoadPreference
 * groups value and text preference rows by category, then adds the external modules with link type
 * 4. UpdatePreferenceData batches UPDATE statements and informs the socket service through
 * ProngHorn when sockets are in use.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.DatabaseFactory;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Collections;
using Focus.Pronghorn.BL;

namespace Focus.TranSettings.BL
{
    public partial class Preference:FBase,IPreference
    {
        public CalendarType m_objCalType;
        public int SessionId;
        /// <summary>
        /// Static, so one list of company ids is shared by every Preference instance; ReleaseMutex
        /// removes entries from it.
        /// </summary>
        static List<int> CompList;
        private string m_sError;
        /// <summary>
        /// Holds the last exception message from TranSettingsValidation, which still returns
        /// normally after a failure.
        /// </summary>
        private string m_strCatchException;
        /// <summary>
        /// Runs once, before the first use of the class, so CompList exists before any instance
        /// calls ReleaseMutex.
        /// </summary>
        static Preference()
        {
            CompList = new List<int>();           
        }
        public Preference()
        {
        }
        
        /// <summary>
        /// Removes only the first occurrence of iComp. The bool from List.Remove is not checked, so
        /// true comes back whether or not the id was present. False comes back only if Remove
        /// throws.
        /// </summary>
        public bool ReleaseMutex(int iComp)
        {
            try
            {
                CompList.Remove(iComp);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Finds the main table (bMainTable = 1) of a master type by joining master tables to their
        /// tabs and to the master definition. Returns an empty string for -1 and when the query
        /// fails. Every caller treats an empty name as a reason to skip its count.
        /// </summary>
        private string GetTableName(Database objDb, int iMasterTypeId)
        {
            DbCommand dbCmd = null;
            string strTableName = string.Empty;
            string str = string.Empty;
            try
            {
                if (iMasterTypeId != -1)
                {
                    str = string.Format(@"SELECT sTableName FROM cCore_MasterTables 
                                        JOIN cCore_MasterTabs ON cCore_MasterTabs.iTabId = cCore_MasterTables.iTabId
                                        JOIN cCore_MasterDef ON cCore_MasterDef.iMasterTypeId = cCore_MasterTabs.iMasterId
                                        WHERE cCore_MasterDef.iMasterTypeId = {0} AND bMainTable = {1}", iMasterTypeId, 1);
                    dbCmd = objDb.GetSqlStringCommand(str);
                    // ExecuteScalar returns null when no main table matches. The resulting
                    // exception lands in the catch, so strTableName stays empty.
                    strTableName = objDb.ExecuteScalar(dbCmd).ToString();
                }
            }
            catch (Exception ex)
            {
                str = ex.Message;
            }
            finally
            {

            }
            return strTableName;
        }
        /// <summary>
        /// Reads input slots 0 to 5 with FConvert.GetInputValue and returns count pairs whose ID is
        /// the slot number. A slot contributes only when its input is above zero. Pairs come back
        /// in slot order, with at most one per ID. Slot 5 does two jobs: it filters the tag counts
        /// by voucher type, and on its own it counts tCore_Refrn rows.
        /// </summary>
        public IdValuePair[] TranSettingsValidation(IdValuePair[] arrInput, int iComp)
        {
            Database objDb = null;
            DbCommand cmd = null;
            IdValuePair objVal = null;
            List<IdValuePair> lstVals = null;
            int id = 0;
            string strQry = string.Empty;
            string strTableName = string.Empty;
            try
            {
               
                objDb = DatabaseFactory.DatabaseWrapper.GetDatabase(iComp, -1,false);
                lstVals = new List<IdValuePair>();

                // The year id names the tCore_Data_Tags_<year> table checked for slots 2 and 3,
                // and it keys the two preference lookups below.
                int iYearId=FConvert.GetYearId(iComp);
                // These two preference values are compared with the slot 2 and slot 3 inputs to
                // choose which count query runs for those slots.
                int iValueFAtag = GetPrefValue(string.Format("_{0}",iYearId), 0, 0, objDb);
                int iValueINVtag = GetPrefValue(string.Format("_{0}", iYearId), 0, 1, objDb);
                id = FConvert.GetInputValue(arrInput, 0);
                // Slot 0 is a master type id. The inner join against its main table counts only
                // rows whose iFaTag is positive and matches an existing iMasterId.
                if ( id > 0)
                {
                    strTableName = GetTableName(objDb, id);
                    if (!string.IsNullOrEmpty(strTableName))
                    {
                        strQry = string.Format(@"SELECT Count(1)[FATag] FROM tCore_Data{0} 
                                                        JOIN tCore_Header{0} ON  tCore_Data{0}.iHeaderId = tCore_Header{0}.iHeaderId
                                                        JOIN {1} ON tCore_Data{0}.iFaTag = {1}.iMasterId
                                                        WHERE tCore_Data{0}.iFaTag > 0", FConvert.GetSuffix(iComp), strTableName);
                        // id is reused for slot 5 here. It is read again before each later slot,
                        // so this overwrite does not carry over. Example: slot 5 = 3 appends " AND
                        // tCore_Header<suffix>.iVoucherType = 3".
                        id = FConvert.GetInputValue(arrInput, 5);
                        if (id > 0)
                        {
                            strQry += string.Format(" AND tCore_Header{0}.iVoucherType = {1}", FConvert.GetSuffix(iComp), id);
                        }
                        cmd = objDb.GetSqlStringCommand(strQry);
                        objVal = new IdValuePair();
                        objVal.ID = 0;
                        objVal.Value = objDb.ExecuteScalar(cmd);
                        lstVals.Add(objVal);
                    }
                }
                // Slot 1 runs the same count against iInvTag and reports it under ID 1.
                id = FConvert.GetInputValue(arrInput, 1);
                if (id > 0)
                {
                    strTableName = GetTableName(objDb, id);
                    if (!string.IsNullOrEmpty(strTableName))
                    {
                        strQry = string.Format(@"SELECT Count(1)[InvTag] FROM tCore_Data{0}
                                             JOIN tCore_Header{0} ON  tCore_Data{0}.iHeaderId = tCore_Header{0}.iHeaderId
                                             JOIN {1} ON tCore_Data{0}.iInvTag = {1}.iMasterId
                                             WHERE tCore_Data{0}.iInvTag > 0", FConvert.GetSuffix(iComp), strTableName);
                        id = FConvert.GetInputValue(arrInput, 5);
                        if (id > 0)
                        {
                            strQry += string.Format(" AND tCore_Header{0}.iVoucherType = {1}", FConvert.GetSuffix(iComp), id);
                        }
                        cmd = objDb.GetSqlStringCommand(strQry);
                        objVal = new IdValuePair();
                        objVal.ID = 1;
                        objVal.Value = objDb.ExecuteScalar(cmd);
                        lstVals.Add(objVal);
                    }                 
                }
                //GdFATag
                id = FConvert.GetInputValue(arrInput, 2);//GdFATag
                if (id > 0)
                {
                    // An input equal to either tag preference is counted like slot 0 or slot 1 but
                    // reported under ID 2. Any other id is treated as a column of the year tag
                    // table.
                    if (id != iValueFAtag && id != iValueINVtag)
                    {
                        // When the column iTag<id> does not exist yet, a pair with ID 2 and value
                        // 0 is added. Otherwise, if the master has a main table, a pair with ID 2
                        // follows from the count query.
                        bool bColExists = Convert.ToInt32(objDb.ExecuteScalar(CommandType.Text, string.Format(@"SELECT count(*) FROM INFORMATION_SCHEMA.COLUMNS WHERE  TABLE_NAME = 'tCore_Data_Tags_{0}' AND COLUMN_NAME = 'iTag{1}'", iYearId, id))) != 0;
                        if (!bColExists)
                            {
                                objVal = new IdValuePair();
                                objVal.ID = 2;
                                objVal.Value = 0;
                                lstVals.Add(objVal);
                            }
                            strTableName = GetTableName(objDb, id);
                            if (bColExists && !string.IsNullOrEmpty(strTableName))
                            {
                            // The table name only gates this count, which reads the tag column
                            // itself. Example: year 7 and id 12 give "select count(*) from
                            // tCore_Data_Tags_7 where iTag12 > 0".
                            strQry = string.Format(@"select count(*) from tCore_Data_Tags_{0} where iTag{1} > 0", iYearId, id);
                            cmd = objDb.GetSqlStringCommand(strQry);
                            objVal = new IdValuePair();
                            objVal.ID = 2;
                            objVal.Value = objDb.ExecuteScalar(cmd);
                            lstVals.Add(objVal);
                            }
                       

                    }
                   else if (id == iValueFAtag)
                  {
                        // This branch and the one below look up the table of id itself. An empty
                        // name skips the count, so nothing is added for slot 2.
                        strTableName = GetTableName(objDb, id);
                        if (!string.IsNullOrEmpty(strTableName))
                        {
                            strQry = string.Format(@"SELECT Count(1)[FATag] FROM tCore_Data{0} 
                                                        JOIN tCore_Header{0} ON  tCore_Data{0}.iHeaderId = tCore_Header{0}.iHeaderId
                                                        JOIN {1} ON tCore_Data{0}.iFaTag = {1}.iMasterId
                                                        WHERE tCore_Data{0}.iFaTag > 0", FConvert.GetSuffix(iComp), strTableName);
                            // The else-if chain has already been decided, so switching id to the
                            // slot 5 value here does not change which branch runs.
                            id = FConvert.GetInputValue(arrInput, 5);
                            if (id > 0)
                            {
                                strQry += string.Format(" AND tCore_Header{0}.iVoucherType = {1}", FConvert.GetSuffix(iComp), id);
                            }
                            cmd = objDb.GetSqlStringCommand(strQry);
                            objVal = new IdValuePair();
                            objVal.ID = 2;
                            objVal.Value = objDb.ExecuteScalar(cmd);
                            lstVals.Add(objVal);
                        }
                    }
                  else if (id == iValueINVtag)
                  {
                        // Counts iInvTag rows against the main table of id, reported under ID 2
                        // and filtered by slot 5 when it is positive.
                        strTableName = GetTableName(objDb, id);
                        if (!string.IsNullOrEmpty(strTableName))
                        {
                            strQry = string.Format(@"SELECT Count(1)[InvTag] FROM tCore_Data{0}
                                             JOIN tCore_Header{0} ON  tCore_Data{0}.iHeaderId = tCore_Header{0}.iHeaderId
                                             JOIN {1} ON tCore_Data{0}.iInvTag = {1}.iMasterId
                                             WHERE tCore_Data{0}.iInvTag > 0", FConvert.GetSuffix(iComp), strTableName);
                            id = FConvert.GetInputValue(arrInput, 5);
                            if (id > 0)
                            {
                                strQry += string.Format(" AND tCore_Header{0}.iVoucherType = {1}", FConvert.GetSuffix(iComp), id);
                            }
                            cmd = objDb.GetSqlStringCommand(strQry);
                            objVal = new IdValuePair();
                            objVal.ID = 2;
                            objVal.Value = objDb.ExecuteScalar(cmd);
                            lstVals.Add(objVal);
                        }
                    }
                }
                //Profit TagId
                id = FConvert.GetInputValue(arrInput, 3);//Profit TagId
                if (id > 0)
                {
                    // Same rules as the GdFATag block above, with ID 3: a missing column yields a
                    // 0 pair, otherwise a real count may follow.
                    if (id != iValueFAtag && id != iValueINVtag)
                    {
                        bool bColExists = Convert.ToInt32(objDb.ExecuteScalar(CommandType.Text, string.Format(@"SELECT count(*) FROM INFORMATION_SCHEMA.COLUMNS WHERE  TABLE_NAME = 'tCore_Data_Tags_{0}' AND COLUMN_NAME = 'iTag{1}'", iYearId, id))) != 0;
                        if (!bColExists)
                        {
                            objVal = new IdValuePair();
                            objVal.ID = 3;
                            objVal.Value = 0;
                            lstVals.Add(objVal);
                        }
                        strTableName = GetTableName(objDb, id);
                        if (bColExists && !string.IsNullOrEmpty(strTableName))
                        {
                            strQry = string.Format(@"select count(*) from tCore_Data_Tags_{0} where iTag{1} > 0", iYearId, id);
                            cmd = objDb.GetSqlStringCommand(strQry);
                            objVal = new IdValuePair();
                            objVal.ID = 3;
                            objVal.Value = objDb.ExecuteScalar(cmd);
                            lstVals.Add(objVal);
                        }

                    }
                   else if (id == iValueFAtag)
                  {
                        // Same as the slot 2 FA-tag branch, but the pair is reported under ID 3.
                        strTableName = GetTableName(objDb, id);
                        if (!string.IsNullOrEmpty(strTableName))
                        {
                            strQry = string.Format(@"SELECT Count(1)[FATag] FROM tCore_Data{0} 
                                                        JOIN tCore_Header{0} ON  tCore_Data{0}.iHeaderId = tCore_Header{0}.iHeaderId
                                                        JOIN {1} ON tCore_Data{0}.iFaTag = {1}.iMasterId
                                                        WHERE tCore_Data{0}.iFaTag > 0", FConvert.GetSuffix(iComp), strTableName);
                            id = FConvert.GetInputValue(arrInput, 5);
                            if (id > 0)
                            {
                                strQry += string.Format(" AND tCore_Header{0}.iVoucherType = {1}", FConvert.GetSuffix(iComp), id);
                            }
                            cmd = objDb.GetSqlStringCommand(strQry);
                            objVal = new IdValuePair();
                            objVal.ID = 3;
                            objVal.Value = objDb.ExecuteScalar(cmd);
                            lstVals.Add(objVal);
                        }
                    }
                  else if (id == iValueINVtag)
                  {
                        // Same as the slot 2 INV-tag branch, reported under ID 3.
                        strTableName = GetTableName(objDb, id);
                        if (!string.IsNullOrEmpty(strTableName))
                        {
                            strQry = string.Format(@"SELECT Count(1)[InvTag] FROM tCore_Data{0}
                                             JOIN tCore_Header{0} ON  tCore_Data{0}.iHeaderId = tCore_Header{0}.iHeaderId
                                             JOIN {1} ON tCore_Data{0}.iInvTag = {1}.iMasterId
                                             WHERE tCore_Data{0}.iInvTag > 0", FConvert.GetSuffix(iComp), strTableName);
                            id = FConvert.GetInputValue(arrInput, 5);
                            if (id > 0)
                            {
                                strQry += string.Format(" AND tCore_Header{0}.iVoucherType = {1}", FConvert.GetSuffix(iComp), id);
                            }
                            cmd = objDb.GetSqlStringCommand(strQry);
                            objVal = new IdValuePair();
                            objVal.ID = 3;
                            objVal.Value = objDb.ExecuteScalar(cmd);
                            lstVals.Add(objVal);
                        }
                       
                    }
                }
                // Slot 4 acts only as a switch; its value is not used in the query.
                id = FConvert.GetInputValue(arrInput, 4);
                if (id > 0)
                {
                   // Integer division by 4294967296 (2^32) keeps the high 32 bits of
                   // iTransactionId. Rows whose high part differs from mCore_Company's iLocationId
                   // are counted. Example: 8589934593 / 4294967296 = 2, which is then compared
                   // with the location id. The subquery must yield one row, or SQL Server raises
                   // an error and the catch ends the method.
                   strQry = string.Format(@"SELECT ISNULL(COUNT(1),0)[IsImported] FROM tCore_Data{0} WHERE (CAST(iTransactionId/4294967296 as int)) <> 
                                          (SELECT iLocationId FROM mCore_Company)", FConvert.GetSuffix(iComp)); //Import Plant
                    cmd = objDb.GetSqlStringCommand(strQry);
                    objVal = new IdValuePair();
                    objVal.ID = 4; //Import Plant
                    objVal.Value = objDb.ExecuteScalar(cmd);
                    lstVals.Add(objVal);
                }
                id = FConvert.GetInputValue(arrInput, 5);
                if (id > 0)
                {
                    // Counts every tCore_Refrn row for the company; the slot 5 value only switches
                    // this on and does not filter it.
                    strQry = string.Format(@"SELECT count(*) FROM tCore_Refrn{0}", FConvert.GetSuffix(iComp));
                    cmd = objDb.GetSqlStringCommand(strQry);
                    objVal = new IdValuePair();
                    objVal.ID = 5;
                    objVal.Value = objDb.ExecuteScalar(cmd);
                    lstVals.Add(objVal);
                }
            }
            catch (Exception ex)
            {
                // Later slots are skipped, and the pairs already added for earlier slots are still
                // returned.
                m_strCatchException = ex.Message;
            }
            finally
            {
            }
            return lstVals.ToArray();
        }
        /// <summary>
        /// Builds CompanyPreferences in three passes. The first reads integer preferences, the
        /// second merges text preferences into the same per-category entries, and the third adds
        /// external modules. IsAccessible is set before any query, so it stays true even when
        /// loading fails.
        /// </summary>
        public CompanyPreferences LoadPreference(int iComp)
        {
            int iCounter = 0;
            int iCategoryId = -1;
            IDataReader idrData = null;
            Database objDb = null;
            DbCommand cmd = null;
            CompanyPreferences objPrefs = new CompanyPreferences();
            List<PrefFldVal> lstVals = new List<PrefFldVal>();
            List<PrefFldText> lstTexts = new List<PrefFldText>();
            List<PreferenceData> arrPrefData = new List<PreferenceData>();
            ArrayList arrReturn = new ArrayList();
            PreferenceData objPrefData = new PreferenceData();

            objPrefs.IsAccessible = true;
            try
            {
                objDb = DatabaseFactory.DatabaseWrapper.GetDatabase(iComp, -1,false);
                //*** Values prefs
                cmd = objDb.GetSqlStringCommand("SELECT iCategory, iFieldId, iValue FROM cCore_PreferenceVal" + FConvert.GetSuffix(iComp));
                idrData = objDb.ExecuteReader(cmd);
                while (idrData.Read())
                {
                    // Rows are grouped by runs of equal iCategory in reader order. With no ORDER
                    // BY, a category whose rows are not adjacent yields more than one entry.
                    // Example: categories 1, 1, 2 flush entry 1 with two values when 2 arrives,
                    // and entry 2 is added after the loop.
                    if (iCategoryId != Convert.ToInt32(idrData[0]))
                    {
                        // -1 means no group has started yet, so the first row opens a group
                        // without flushing anything.
                        if (iCategoryId == -1)
                        {
                            iCategoryId = Convert.ToInt32(idrData[0]);
                        }
                        else
                        {
                            objPrefData = new PreferenceData();
                            objPrefData.IdTextArray = new PrefFldText[0];
                            objPrefData.TagId = iCategoryId;
                            objPrefData.IdValArray = lstVals.ToArray();
                            arrPrefData.Add(objPrefData);
                            lstVals.Clear();
                            iCategoryId = Convert.ToInt32(idrData[0]);
                        }
                    }
                    PrefFldVal objVal = new PrefFldVal();
                    objVal.FieldId = Convert.ToInt32(idrData[1]);
                    objVal.Value = Convert.ToInt32(idrData[2]);
                    lstVals.Add(objVal);
                }
                idrData.Close();
                // Flushes the last group. With an empty value table this still adds one entry with
                // TagId -1 and no values.
                objPrefData = new PreferenceData();
                objPrefData.IdTextArray = new PrefFldText[0];
                objPrefData.TagId = iCategoryId;
                objPrefData.IdValArray = lstVals.ToArray();
                arrPrefData.Add(objPrefData);
                // Reset so the text pass opens its first group without a flush.
                iCategoryId = -1;
                //*** Text Prefs
                cmd = objDb.GetSqlStringCommand("SELECT iCategory, iFieldId, sValue FROM cCore_PreferenceText" + FConvert.GetSuffix(iComp));
                idrData = objDb.ExecuteReader(cmd);
                while (idrData.Read())
                {
                    if (iCategoryId != Convert.ToInt32(idrData[0]))
                    {
                        if (iCategoryId == -1)
                        {
                            iCategoryId = Convert.ToInt32(idrData[0]);
                        }
                        else
                        {
                            // A finished text group is attached to the first entry from the value
                            // pass with the same TagId. A category that has only text preferences
                            // gets a new entry with an empty value array.
                            objPrefData = new PreferenceData();
                            objPrefData.IdValArray = new PrefFldVal[0];
                            objPrefData.TagId = iCategoryId;
                            objPrefData.IdTextArray = lstTexts.ToArray();
                            iCounter = 0;
                            for (iCounter=0; iCounter < arrPrefData.Count; iCounter++)
                            {
                                if (arrPrefData[iCounter].TagId == iCategoryId)
                                {
                                    break;
                                }
                            }
                            if (iCounter < arrPrefData.Count)
                            {
                                arrPrefData[iCounter].IdTextArray = lstTexts.ToArray();
                            }
                            else
                            {
                                arrPrefData.Add(objPrefData);
                            }
                            iCategoryId = Convert.ToInt32(idrData[0]);
                            // Clearing comes after ToArray has copied the texts into the entry, so
                            // the next group starts empty without touching the stored array.
                            lstTexts.Clear();
                        }
                    }
                    PrefFldText objText = new PrefFldText();
                    objText.FieldId = Convert.ToInt32(idrData[1]);
                    objText.Text = Convert.ToString(idrData[2]);
                    lstTexts.Add(objText);
                }
                idrData.Close();
                iCounter = 0;
                // Same merge for the last text group. With no text rows iCategoryId is still -1.
                // The empty text array then goes to the -1 entry if the value table was also
                // empty, or to a new entry with TagId -1.
                for (iCounter = 0; iCounter < arrPrefData.Count; iCounter++)
                {
                    if (arrPrefData[iCounter].TagId == iCategoryId)
                    {
                        break;
                    }
                }
                if (iCounter < arrPrefData.Count)
                {
                    arrPrefData[iCounter].IdTextArray = lstTexts.ToArray();
                }
                else
                {
                    objPrefData = new PreferenceData();
                    objPrefData.TagId = iCategoryId;
                    objPrefData.IdTextArray = lstTexts.ToArray();
                    arrPrefData.Add(objPrefData);                   
                }
                iCategoryId = -1;
                // ArrPreferenceData is assigned only here, so a failure in either pass leaves it
                // at its default.
                objPrefs.ArrPreferenceData = arrPrefData.ToArray();
                //*** External Modules
                string strQ = string.Format(@"SELECT iOnEvent,sButton,iModuleType,sModuleName,sClassName,sFunctionName,iCallingOrder,iLinkTypeId, e.iMenuId, m.sMenuText FROM cCore_ExternalModule e Left join mCore_Menu m 
                                                On m.iMenuId = e.iMenuId
                                                WHERE iLinkType = 4"); //4 For Data Import
                cmd = objDb.GetSqlStringCommand(strQ);
                idrData = objDb.ExecuteReader(cmd);
                // Each row becomes an ExternalModules. A NULL in an integer column such as iMenuId
                // makes Convert.ToInt32 throw and sends the method to the catch. A NULL sMenuText
                // from the left join becomes an empty string.
                while(idrData.Read())
                {
                    arrReturn.Add(new ExternalModules() {
                        OnEvent = Convert.ToInt32(idrData["iOnEvent"]),
                        ButtonCaption = Convert.ToString(idrData["sButton"]),
                        ModuleType = Convert.ToInt32(idrData["iModuleType"]),
                        ModuleName = Convert.ToString(idrData["sModuleName"]),
                        ClassName= Convert.ToString(idrData["sClassName"]),
                        FunctionName = Convert.ToString(idrData["sFunctionName"]),
                        CallingOrder = Convert.ToInt32(idrData["iCallingOrder"]),
                        MenuGroupId = Convert.ToInt32(idrData["iLinkTypeId"]),
                        MenuId = Convert.ToInt32(idrData["iMenuId"]),
                        MenuName = Convert.ToString(idrData["sMenuText"])
                    });
                }
                // ArrayList.ToArray with the element type produces a typed array, which is why the
                // cast succeeds.
                objPrefs.ArrExternalModules = (ExternalModules[])arrReturn.ToArray(typeof(ExternalModules));
                idrData.Close();
                return objPrefs;
            }
            catch
            {
                // Any failure returns the object built so far with an empty module array, and the
                // exception itself is not passed on.
                objPrefs.ArrExternalModules = new ExternalModules[0];
                return objPrefs;
            }
            finally
            {
                // Earlier readers were closed on the normal path, so only the reader open at the
                // moment of failure can still need closing.
                if (idrData != null && !idrData.IsClosed)
                {
                    idrData.Close();
                }
            }
        }
        /// <summary>
        /// Turns each POSPrefData into one UPDATE statement, joins them into a single batch and
        /// runs it as one command. Returns an empty string on success or when arrPrefData is null,
        /// and the exception message otherwise. An entry with no matching category and field row
        /// changes nothing, and no row is inserted.
        /// </summary>
        public string UpdatePreferenceData(POSPrefData[] arrPrefData,int iComp)
        {
            DbCommand cmd = null;
            DbConnection objCon = null;
            string strUpdate = string.Empty;
            List<string> lstTextVals = new List<string>();
            int i = 0;
            try
            {
                if (arrPrefData != null)
                {
                    for (i = 0; i < arrPrefData.Length; i++)
                    {
                        // A non-numeric value in an integer entry makes Convert.ToInt32 throw
                        // while the batch is being built, so nothing reaches the database.
                        if (arrPrefData[i].IsText)
                        {
                            // Text values become parameters named @sValue<n>, where n is the
                            // number of text values already queued, so each name is unique.
                            // Example: text, integer, text entries give @sValue0 and @sValue1, and
                            // the integer value is written inline.
                            strUpdate += string.Format("UPDATE cCore_PreferenceText{3} SET sValue = @sValue{0} WHERE iCategory = {1} AND iFieldId = {2};", lstTextVals.Count, arrPrefData[i].CategoryId, arrPrefData[i].FieldId, FConvert.GetSuffix(iComp));
                            lstTextVals.Add(Convert.ToString((object)arrPrefData[i].Value));
                        }
                        else
                        {
                            //Prefrence_SocketApp
                            strUpdate += string.Format("UPDATE cCore_PreferenceVal{3} SET iValue = {0} WHERE iCategory = {1} AND iFieldId = {2};", Convert.ToInt32(arrPrefData[i].Value), arrPrefData[i].CategoryId, arrPrefData[i].FieldId, FConvert.GetSuffix(iComp));
                            //SocketApp
                            if (ProngHorn.USESOCKET(iComp) && ProngHorn.GetSocketFlag(iComp).PreferenceEnabled)
                            {
                                // The socket push happens for each entry while the batch is still
                                // being built. It therefore comes before the database write and is
                                // not undone if a later entry or the batch fails.
                                ProngHorn.SetPreferenceValueSocket(arrPrefData[i].CategoryId, arrPrefData[i].FieldId, Convert.ToInt32(arrPrefData[i].Value),iComp);
                            }                             
                        }
                    }
                    // An empty input array builds no statements, so nothing is executed and the
                    // socket reload is skipped.
                    if (strUpdate.Length > 0)
                    {
                        Database objDb = DatabaseFactory.DatabaseWrapper.GetDatabase(iComp, -1,false);
                        objCon = objDb.CreateConnection();
                        objCon.Open();
                        cmd = objDb.GetSqlStringCommand(strUpdate);
                        // Parameters are added in queue order, so index j matches the @sValue<j>
                        // placeholder written for the j-th text value.
                        for (int j = 0; j < lstTextVals.Count; j++)
                        {
                            objDb.AddInParameter(cmd, "@sValue" + j, DbType.String, lstTextVals[j]);
                        }
                        objDb.ExecuteNonQuery(cmd);
                        // The reload request depends only on USESOCKET, not on the
                        // PreferenceEnabled flag checked for each entry above.
                        if (ProngHorn.USESOCKET(iComp))
                        {
                            ProngHorn.ReloadSettingsSocket(Convert.ToInt32(ReloadValsSocket.Preferences),iComp);
                        }
                    }
                    // Cleared so that a successful call returns an empty string instead of the SQL
                    // text.
                    strUpdate = string.Empty;
                }
            }
            catch (Exception ex)
            {
                strUpdate = ex.Message;
            }
            finally
            {
                // Runs on both success and failure; objCon stays null when no batch was executed.
                if (objCon != null)
                {
                    objCon.Close();
                }
            }
            return strUpdate;
        }
    }
}

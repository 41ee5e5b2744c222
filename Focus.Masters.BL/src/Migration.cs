/*
 * Helpers for migrating F7 company data to F8: they turn F7 field metadata into F8
 * ExtraFieldProperties, and they check and repair source company databases before migration. The
 * repairs cover currency flags, duplicate voucher abbreviations and duplicate master names. Two
 * shared connections, m_F7db and m_F8db, are each created once by CreateF7DbConnection and
 * CreateF8DbConnection and then reused. GetF8PropertiesFromF7 can call GetDefaultValuesFromQuery,
 * which reads through m_F7db, so that connection must exist first. The company checks run through
 * m_F8db and reach each company database by a name built from the cleaned company code. Errors are
 * logged to MigrationLog.txt only when bWriteLog is set, and are then swallowed: callers get an
 * empty string, null, 0 or partial results, or the message in strError.
 */
using System.Collections.Generic;
using System.Data;
using System;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using Focus.Transactions.DataStructs;
using Focus.DatabaseFactory;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Linq;
using DisplayControl = Focus.TranSettings.DataStructs.DisplayControl;



namespace Focus.Masters.BL
{
    public partial class Migration
    {
     
        /// <summary>
        /// GetF8MasterTypeIdByF7DataTypeId reads this array by position, so it must be filled
        /// before that call, and its order decides which master each F7 data type maps to.
        /// </summary>
        private string[] m_arrMasterNames;
        private string[] m_arrMasterCaptions;
        private string[] m_arrMasterAlias;
        MasterGeneration objMasterGeneration;
        public CalendarType m_objCalType;


        /// <summary>
        /// Genereates Table Name based on iMasterSequenceId and TableType
        /// iT - BIN(Type: 0 for MrAt table else 1 for uAt table)
        /// </summary>
        /// <param name="iMasterSequenceId"></param>
        /// <param name="iTableType">if 0 MrAt else uAt</param>
        /// <returns></returns>
        private string GetF7TableName(int iMasterSequenceId, int iTableType)
        {
            try
            {
                // The id is written as lowercase hex and left-padded to three digits. For example,
                // 26 gives "1a", padded to "01a", which becomes "mr01a" for type 0 and "u001a" for
                // any other type. Ids above 0xfff give more than three digits and are not padded
                // or cut.
                string sName = string.Format("{0:x}", iMasterSequenceId);
                if (sName.Length == 1)
                {
                    sName = "00" + sName;
                }
                else if (sName.Length == 2)
                {
                    sName = "0" + sName;
                }
                // Any table type other than 0 takes the "u0" prefix, not just 1.
                if (iTableType == 0)
                {
                    sName = "mr" + sName;
                }
                else
                {
                    sName = "u0" + sName;
                }
                return sName;
            }
            catch (Exception exc)
            {
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}",
                            DateTime.Now, "GetF7TableName", exc.ToString()));
            }
            // Reached only after a logged exception, so callers get an empty name rather than an
            // exception.
            return "";
        }

        /// <summary>
        /// Returns Default Values from a query
        /// </summary>
        /// <param name="strQuery"></param>
        /// <returns></returns>
        public string GetDefaultValuesFromQuery(string strQuery)
        {
            List<IdNamePair> lstPair = new List<IdNamePair>();
            try
            {
                // Trims the text and drops its first character, expected to be the "$" in front of
                // a "$select " default. The remaining SQL is run as written against the F7
                // database, so m_F7db must already exist.
                strQuery = strQuery.Trim().Remove(0, 1);

                // Column 0 must convert to an int and column 1 is read as text. A value in column
                // 0 that is not numeric throws, which makes the whole method return "".
                using (IDataReader reader = m_F7db.ExecuteReader(CommandType.Text, strQuery))
                {                    
                    while (reader.Read())
                    {
                        IdNamePair pair = new IdNamePair()
                        {
                            ID = Convert.ToInt32(reader[0]),
                            Name = reader[1].ToString()
                        };
                        lstPair.Add(pair);
                    }
                }
                // The pairs are flattened into one comma-separated list with no brackets. For
                // example, rows (1,Cash) and (2,Bank) give "1,Cash,2,Bank". A query with no rows
                // gives "".
                string str = "";
                for (int i = 0; i < lstPair.Count; i++)
                {
                    str += lstPair[i].ID.ToString() + "," + lstPair[i].Name;
                    if (i < lstPair.Count - 1)
                    {
                        str += ",";
                    }
                }
                return str;
            }
            catch (Exception exc)
            {
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}",
                            DateTime.Now, MethodBase.GetCurrentMethod().Name, exc.ToString()));
            }
            // Reached on any failure, including a null query, after logging.
            return "";
        }

        /// <summary>
        /// It gets Control display and data type from F7 and return F8 allowdisplaycontroltypes
        /// </summary>
        /// <param name="iDataTypeId"></param>
        /// <param name="iDisplayControlId"></param>
        /// <returns></returns>
        public ExtraFieldProperties GetF8PropertiesFromF7(int iDataTypeId, int iDisplayControlId, int iInputStyle, string DefaultValue)
        {
            try
            {
                // Input style sets at most one flag: 1 read-only, 2 hidden, 3 explicitly not
                // read-only, 4 mandatory, 5 unique. Any other value leaves every flag as the new
                // object holds it.
                ExtraFieldProperties properties = new ExtraFieldProperties();
                //LIN INPUTSTYLE F7 Field
                if (iInputStyle == 1)
                {
                    properties.ReadOnly = true;
                }
                else if (iInputStyle == 2)
                {
                    properties.Hidden = true;
                }
                else if (iInputStyle == 3)
                {
                    properties.ReadOnly = false;
                }
                else if (iInputStyle == 4)
                {
                    properties.Mandatory = true;
                }
                else if (iInputStyle == 5)
                {
                    properties.Unique = true;
                }
                // The F7 data type picks the F8 data type and display control, and also sets the
                // default text. The default usually falls back to "" for text, "0" for numbers,
                // flags and dates, and "0,None" for list fields.
                switch (iDataTypeId)
                {
                    // A free-text display control other than 0, 1, 2, 7 or 10 leaves
                    // MasterDataType and DisplayControlId unset, though the default value is still
                    // applied.
                    case 1: //Freetext

                        if (iDisplayControlId == 0)
                        {
                            properties.MasterDataType = MasterDataType.FreeText; // Pattern message, Optional spaces, Case Control as value 
                            properties.DisplayControlId = 0; //ASOCIIANDNUMERIC//FOR ALLOWDISPLAYCONTROLTYPE
                        }
                        else if (iDisplayControlId == 1)
                        {
                            properties.MasterDataType = MasterDataType.FreeText; // Pattern message, Optional spaces, Case Control as value 
                            properties.Multiline = true;
                            properties.DisplayControlId = 0; //ASOCIIANDNUMERIC//FOR ALLOWDISPLAYCONTROLTYPE
                        }
                        else if (iDisplayControlId == 7) //decimal alpha
                        {
                            properties.MasterDataType = MasterDataType.RealControl;
                            properties.DisplayControlId = (int)DisplayControl.NumericUpDown;//NUMERIC //FOR ALLOWDISPLAYCONTROLTYPE
                        }
                        else if (iDisplayControlId == 10) //Numeric
                        {
                            properties.MasterDataType = MasterDataType.Numeric;
                            properties.DisplayControlId = 7;//NUMERIC
                        }
                        else if (iDisplayControlId == 2) // two example 1. calc use field, 2. id|name
                        {
                            properties.MasterDataType = MasterDataType.Calculative;
                            properties.DisplayControlId = (int)DisplayControl.TextboxDropdownList;//TEXTDROPDOWN
                        }
                        //Set DefaultValue
                        if (DefaultValue != string.Empty)
                        {
                            // A null DefaultValue is not equal to string.Empty, so null is copied
                            // through unchanged here.
                            properties.DefaultValue = DefaultValue;
                        }
                        else
                        {
                            properties.DefaultValue = ""; //MEANS ALPHA
                        }
                        break;
                    // Numeric display controls other than 0, 2 or 4 leave MasterDataType and
                    // DisplayControlId unset. The default value rules below still apply.
                    case 2: //Numeric
                        if (iDisplayControlId == 0) //Nnumber
                        {
                            properties.MasterDataType = MasterDataType.Number;
                            properties.DisplayControlId = 0; //NUMERIC //FOR ALLOWDISPLAYCONTROLTYPE
                        }
                        else if (iDisplayControlId == 4) 
                        {
                            properties.MasterDataType = MasterDataType.ListOfValues;
                            properties.DisplayControlId = (int)DisplayControl.ComboboxList;//COMBOBOX
                        }
                        else if (iDisplayControlId == 2)
                        {
                            properties.MasterDataType = MasterDataType.CompanyLinkFieldLov;
                            properties.DisplayControlId = (int)DisplayControl.TextboxDropdownList;//TEXTDROPDOWN
                        }
                        //Set DefaultValue
                        if (DefaultValue != string.Empty && !DefaultValue.ToLower().Contains("$select "))
                        {
                            properties.DefaultValue = DefaultValue;
                        }
                        else if(DefaultValue.ToLower().Contains("$select "))
                        {
                            // The "$select " check uses ToLower, so "$SELECT " also matches, but a
                            // space must follow the keyword. The query result replaces the
                            // default, for example "$select Id,Name from t" becoming
                            // "1,Cash,2,Bank". A null DefaultValue throws on ToLower, and the
                            // method then returns null.
                            properties.DefaultValue = this.GetDefaultValuesFromQuery(DefaultValue);
                        }
                        else
                        {
                            properties.DefaultValue = "0";
                        }
                        break;
                    // Logical fields always use display control 0, and with an empty default they
                    // start as "0".
                    case 3: //Logical
                        properties.MasterDataType = MasterDataType.LogicalFlag;
                        properties.DisplayControlId = 0;
                        //Set DefaultValue
                        if (DefaultValue != string.Empty)
                        {
                            properties.DefaultValue = DefaultValue;
                        }
                        else
                        {
                            properties.DefaultValue = "0";
                        }
                        break;
                    // Date fields always get "0" as their default, whether or not F7 gave one.
                    case 4: //Date
                        properties.MasterDataType = MasterDataType.DateTime;  // Pattern message, Optional spaces, Case Control as value 
                        properties.DisplayControlId = (int)DisplayControl.DateTimePainter;// DATETIME //FOR ALLOWDISPLAYCONTROLTYPE
                        //Set DefaultValue
                        if (DefaultValue != string.Empty)
                        {
                            properties.DefaultValue = "0";
                        }
                        else
                        {
                            properties.DefaultValue = "0";
                        }
                        break;

                    case 16: //Std Narration 
                        properties.MasterDataType = MasterDataType.FreeText; 
                        properties.DisplayControlId = 0; //ASOCIIANDNUMERIC//FOR ALLOWDISPLAYCONTROLTYPE
                        // The type stays FreeText. The StdNarration flag is what keeps this field
                        // apart from plain free text after migration.
                        properties.StdNarration = true; //IMPORTANT..
                        //Set DefaultValue
                        if (DefaultValue != string.Empty)
                        {
                            properties.DefaultValue = DefaultValue;
                        }
                        else
                        {
                            properties.DefaultValue = ""; //MEANS ALPHA
                        }
                        break;
                    // Display control 2 gives a dropdown list with "0,None" when F7 gave no
                    // default. Any other control turns the field into a date with default "0", and
                    // any F7 default is ignored.
                    case 17: //Logical Lov 
                        if (iDisplayControlId == 2) //LogicalLov  //TEXTDROPDOWN
                        {
                            properties.MasterDataType = MasterDataType.CompanyLinkFieldLov;
                            properties.DisplayControlId = (int)DisplayControl.TextboxDropdownList;
                            //Set DefaultValue
                            if (DefaultValue != string.Empty)
                            {
                                properties.DefaultValue = DefaultValue;
                            }
                            else
                            {
                                properties.DefaultValue = "0,None";
                            }
                        }
                        else //DATETIME
                        {
                            properties.MasterDataType = MasterDataType.DateTime;
                            properties.DisplayControlId = (int)DisplayControl.DateTimePainter;
                            //Set DefaultValue
                            properties.DefaultValue = "0";
                        }
                        break;
                    // Display control 2 gives a dropdown list with "0,None" when F7 gave no
                    // default. Any other control gives the voucher-type dropdown with default "0",
                    // and any F7 default is ignored.
                    case 18: //VoucherType lov 
                        if (iDisplayControlId == 2) //VoucherType lov  //TEXTDROPDOWN
                        {
                            properties.MasterDataType = MasterDataType.CompanyLinkFieldLov;
                            properties.DisplayControlId = (int)DisplayControl.TextboxDropdownList;

                            //Set DefaultValue
                            if (DefaultValue != string.Empty)
                            {
                                properties.DefaultValue = DefaultValue;
                            }
                            else
                            {
                                properties.DefaultValue = "0,None";
                            }
                        }
                        else //VoucherType lov  //VOUCHER
                        {
                            properties.MasterDataType = MasterDataType.VoucherType;
                            properties.DisplayControlId = (int)DisplayControl.VoucherTypeDropDownList;
                            //Set DefaultValue
                            properties.DefaultValue = "0";
                        }
                        break;
                    // Cost category fields always become dropdown lists, whatever the display
                    // control.
                    case 19: //Cost Category
                        properties.MasterDataType = MasterDataType.CompanyLinkFieldLov;  // Pattern message, Optional spaces, Case Control as value 
                        properties.DisplayControlId = (int)DisplayControl.TextboxDropdownList;// TEXTDROPDOWN
                        if (DefaultValue != string.Empty)
                        {
                            properties.DefaultValue = DefaultValue;
                        }
                        else
                        {
                            properties.DefaultValue = "0,None";
                        }
                        break;
                    // Every data type id not listed above falls here and becomes Gradation. That
                    // includes 0, and 5 to 15 and 20 and up, which GetF8MasterTypeIdByF7DataTypeId
                    // maps to masters.
                    default:
                        properties.MasterDataType = MasterDataType.Gradation;
                        properties.DisplayControlId = (int)DisplayControl.Gradation;
                        //Set DefaultValue
                        if (DefaultValue != string.Empty)
                        {
                            properties.DefaultValue = DefaultValue;
                        }
                        else
                        {
                            properties.DefaultValue = "0";
                        }
                        break;
                } //switch (iDataTypeId) 
                return properties;
            }
            catch (Exception exc)
            {
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}",
                            DateTime.Now, "GetF8PropertiesFromF7", exc.ToString()));
            }
            // Null means an exception was logged. Callers must check for it before reading the
            // properties.
            return null;
        }

        /// <summary>
        /// Examples: type 7 reads m_arrMasterNames[2], and type 20 reads m_arrMasterNames[11]. A
        /// type that points past the end of the array throws IndexOutOfRangeException, which is
        /// logged and gives 0.
        /// </summary>
        public int GetF8MasterTypeIdByF7DataTypeId(int iDataTypeId)
        {
            try
            {
                ReturnMessege returnMsg = new ReturnMessege();
                int iMasterTypeId = 0;
                string strMasterName = "";
                // Data types 5 to 15 map to m_arrMasterNames[0..10], and types 20 and up map from
                // index 11 onward. Types 16 to 19 and any type below 5 leave the name empty. An
                // empty name, or one not found in dicMasterNames, gives 0.
                if (iDataTypeId >= 5 && iDataTypeId <= 15)
                {
                    strMasterName = m_arrMasterNames[iDataTypeId - 5];
                }
                else if (iDataTypeId >= 20)
                {
                    strMasterName = m_arrMasterNames[iDataTypeId - 9];
                }
                if (dicMasterNames.ContainsKey(strMasterName))
                {
                    iMasterTypeId = dicMasterNames[strMasterName];
                }
                return iMasterTypeId;
            }
            catch (Exception exc)
            {
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}",
                            DateTime.Now, "GetF8MasterTypeIdByF7DataTypeId", exc.ToString()));
                return 0;
            }
        }


        /// <summary>
        /// Original DB connection that allow to have mulitple consecutive conversions.
        /// </summary>
        /// <param name="iCompanyId"></param>
        public void CreateF8DbConnection(int iCompanyId)
        {
            // The company id is stored on every call, including the -1 passed by the check
            // methods. The connection itself is created only when none exists yet.
            m_iCompanyId = iCompanyId;
            // Once m_F8db is set, later calls keep the first connection whatever id they pass.
            // That lets several conversions run one after another on the same connection.
            if (m_F8db == null)
            {
                m_F8db = DatabaseWrapper.GetDatabase(m_iCompanyId, -1, false); //is Focus 8 Company
            }
        }

        /// <summary>
        /// Focus7 db connection..
        /// </summary>
        /// <param name="strCompanyCode"></param>
        public void CreateF7DbConnection(string strCompanyCode)
        {
            // The code is stored with its prefix only for logging, and it is overwritten on every
            // call.
            m_sF7CompanyCode = "Focus5" + strCompanyCode; //For Log only
            if (m_F7db == null)
            {
                // The F7 database is opened by the negated id that FConvert.CompanyIdFromCode
                // gives for the code. Like the F8 connection, it is created only once.
                m_F7db = DatabaseWrapper.GetDatabase(-FConvert.CompanyIdFromCode(strCompanyCode), -1, false); //is Focus 7 Company
            }
        }

        /// <summary>
        /// Keeps only the characters a company code may hold, so it can be placed in a database name.
        /// </summary>
        /// <param name="strCompanyCode"></param>
        /// <returns></returns>
        private static string SafeCompanyCode(string strCompanyCode)
        {
            if (strCompanyCode == null)
                return strCompanyCode;
            // Removes every character other than ASCII letters, digits and underscore, so "AB-1 2"
            // becomes "AB12". Every query below passes company codes through this before building
            // a database name.
            return Regex.Replace(strCompanyCode, "[^A-Za-z0-9_]", "");
        }

        /// <summary>
        /// Returns how many currency present in selected company
        /// </summary>
        /// <param name="CompanyCodes"></param>
        /// <param name="strError"></param>
        /// <returns></returns>
        public CurrencyCount[] CheckCurrencyCount(string[] CompanyCodes, ref string strError)
        {
            List<CurrencyCount> lstCurrCount = new List<CurrencyCount>();
            
            try
            {
                 // The check methods work on the F7 company databases through the F8 connection,
                 // using three-part names, so m_F8db is opened here if needed.
                 CreateF8DbConnection(-1); //Reset

                for (int i = 0; i < CompanyCodes.Length; i++)
                {
                    string strQuery = "";
                    // Rows are grouped by (flags / 4 & 0x7f), with any value above 16 counted as
                    // 0, and the outer query counts those groups. For example, flags 12 gives 3
                    // and flags 100 gives 25, which is folded into 0. Those two rows make 2
                    // groups.
                    strQuery = string.Format(@"Select count(*) CurrCount from(
                                            Select Case when(D.flags / 4 & 0x7f) > 16 then 0 else (D.flags / 4 & 0x7f) end CurrCount from Focus5{0}..data D
                                            group by Case when(D.flags / 4 & 0x7f) > 16 then 0 else (D.flags / 4 & 0x7f) end) A", SafeCompanyCode(CompanyCodes[i]));
                    // count(*) always returns exactly one row, so each company adds one entry.
                    using (IDataReader reader = m_F8db.ExecuteReader(CommandType.Text, strQuery))
                    {
                        while (reader.Read())
                        {
                            // The DBNull check turns a null count into 0. The entry keeps the
                            // company code as passed in, not the cleaned one.
                            var objCurrCount = reader["CurrCount"];
                            CurrencyCount lstC = new CurrencyCount()
                            {
                                CompanyCode = CompanyCodes[i],
                                CuurrInDB = objCurrCount == System.DBNull.Value ? 0: Convert.ToInt32(reader["CurrCount"])
                            };
                            lstCurrCount.Add(lstC);
                        }
                    }
                }
                return lstCurrCount.ToArray();
            }
            catch (Exception exc)
            {
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}",
                            DateTime.Now, "CheckCurrencyCount", exc.ToString()));
                strError = exc.Message;
            }
            // After an exception the entries gathered so far are still returned, and strError
            // holds the message. Companies after the failing one are not checked.
            return lstCurrCount.ToArray();
        }

        /// <summary>
        /// Finds duplicate abbr in a company..
        /// </summary>
        /// <param name="CompanyCodes"></param>
        /// <param name="strError"></param>
        /// <returns></returns>
        public DuplicateAbbr[] CheckDuplicateAbbr(string[] CompanyCodes, ref string strError)
        {
            // This check also changes data: it deletes voucher types with a negative VoucherType
            // from each company before looking for duplicates.
            List<DuplicateAbbr> lstAbbr = new List<DuplicateAbbr>();

            try
            {
                CreateF8DbConnection(-1); //Reset

                for (int i = 0; i < CompanyCodes.Length; i++)
                {
                    string strQuery = "";
                    // The delete runs first, so rows it removes never appear in the duplicate
                    // list.
                    strQuery = string.Format(@"Delete from Focus5{0}..vtypes where VoucherType<0", SafeCompanyCode(CompanyCodes[i]));
                    m_F8db.ExecuteNonQuery(CommandType.Text, strQuery);
                    strQuery = "";
                    // Returns every row whose vt appears more than once, sorted by vt so that rows
                    // sharing an abbreviation come out together.
                    strQuery = string.Format(@"Select '{0}' as CompanyCode,Name, vt Abbr 
                                               from Focus5{0}..vtypes 
                                               where vt in(Select vt  from Focus5{0}..vtypes group by vt having count(vt)>1)
                                               order by vt", SafeCompanyCode(CompanyCodes[i]));
                    using (IDataReader reader = m_F8db.ExecuteReader(CommandType.Text, strQuery))
                    {
                        while (reader.Read())
                        {
                            // A company with no duplicates adds nothing, so an empty result means
                            // no duplicates in any company.
                            DuplicateAbbr lstC = new DuplicateAbbr()
                            {
                                CompanyCode = CompanyCodes[i],
                                Name = reader["Name"].ToString(),
                                Abbr = reader["Abbr"].ToString()
                            };
                            lstAbbr.Add(lstC);
                        }
                    }
                }
                return lstAbbr.ToArray();
            }
            catch (Exception exc)
            {
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}",
                            DateTime.Now, "CheckDuplicateAbbr", exc.ToString()));
                strError = exc.Message;
            }
            // On failure the list holds only rows read before the exception, and strError says
            // why.
            return lstAbbr.ToArray();
        }

        /// <summary>
        /// Correct Dupliacte NAMES..
        /// </summary>
        /// <param name="CompanyCodes"></param>
        /// <param name="strError"></param>
        public void CorrectDuplicateAbbr(string[] CompanyCodes, ref string strError)
        {
            try
            {
                CreateF8DbConnection(-1); //Reset

                for (int i = 0; i < CompanyCodes.Length; i++)
                {
                    string strQuery = "";
                    // ROW_NUMBER numbers the rows of each duplicated vt from 1, and 1 is
                    // subtracted. The first row keeps vt unchanged and the others get the number
                    // appended, so three rows of "SV" become "SV", "SV1" and "SV2". ltrim and
                    // rtrim strip spaces around the result.
                    strQuery = string.Format(@"Update  t set Vt=Abbr
                                                    from (
                                                    Select Vt, VoucherType, Name, ltrim(rtrim( vt + Case cast(ROW_NUMBER() OVER(PARTITION BY vt ORDER BY vt ASC)-1  as  varchar(2)) when '0' then '' else cast(ROW_NUMBER() OVER(PARTITION BY vt ORDER BY vt ASC)-1  as  varchar(2)) end ))Abbr
                                                    from Focus5{0}..vtypes 
                                                    where vt in(Select vt  from Focus5{0}..vtypes group by vt having count(vt)>1)
                                                    ) t", SafeCompanyCode(CompanyCodes[i]));
                    // The update goes through the derived table t, so vtypes itself is changed. A
                    // failure stops the loop, so earlier companies stay updated and later ones are
                    // not touched.
                    m_F8db.ExecuteNonQuery(CommandType.Text, strQuery);
                }
            }
            catch (Exception exc)
            {
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}",
                            DateTime.Now, "CheckDuplicateAbbr", exc.ToString()));
                strError = exc.Message;
            }
        }

        /// <summary>
        /// Correct Wrong/Duplicate Secondary flag..
        /// </summary>
        /// <param name="CompanyCodes"></param>
        /// <param name="strError"></param>
        public void CorrectWrongCurrency(string[] CompanyCodes, ref string strError)
        {
            try
            {
                CreateF8DbConnection(-1); //Reset

                for (int i = 0; i < CompanyCodes.Length; i++)
                {
                    string strQuery = "";
                    // Applies a fixed bit mask to flags on rows whose ExchgRate is 1. ANDing with
                    // the same mask again leaves the value unchanged, so repeating this is
                    // harmless. A failure stops the loop, so earlier companies stay updated.
                    strQuery = string.Format(@"Update Focus5{0}..Data set flags= flags & 0x7FFFFE03 where ExchgRate=1", SafeCompanyCode(CompanyCodes[i]));
                    m_F8db.ExecuteNonQuery(CommandType.Text, strQuery);
                }
            }
            catch (Exception exc)
            {
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}",
                            DateTime.Now, "CheckDuplicateAbbr", exc.ToString()));
                strError = exc.Message;
            }
        }

        /// <summary>
        /// Turns a comma-separated list of master ids into a quoted, bracketed SQL list of their
        /// table names, built by GetF7TableName with the MrAt type. For example, "3,17" gives
        /// ('name for 3','name for 17').
        /// </summary>
        private string GetTableNames(string AllowDuplicateNames)

        {
            try
            {
                string strTableNames = "";
                // An empty list gives an empty string, so the caller adds no exclusion clause.
                if (AllowDuplicateNames == "")
                    return string.Empty;
                // Each piece must convert to an int. Text that is not numeric, an empty piece from
                // a trailing comma, or a null list throws, which is logged and gives "".
                string[] lstMasterId = AllowDuplicateNames.Split(new char[] { ',' });
                if (lstMasterId.Length > 0)
                {
                    strTableNames = "(";
                    for (int i = 0; i < lstMasterId.Length; i++)
                    {
                        strTableNames += "'" + this.GetF7TableName(Convert.ToInt32(lstMasterId[i]), (int)DBTableType.MrAt) + "'";
                        if (i < lstMasterId.Length - 1)
                        {
                            strTableNames += ",";
                        }
                    }
                    strTableNames += ")";
                }
                return strTableNames;
            }
            catch (Exception exc)
            {
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}",
                            DateTime.Now, MethodBase.GetCurrentMethod().Name, exc.ToString()));
            }
            // Because failures also return "", a bad allow-list ends up excluding no tables.
            return "";
        }

        /// <summary>
        /// AllowDuplicateNames is read at the same index as CompanyCodes, so it must have at least
        /// as many entries. Each entry lists the masters whose duplicate names are left as they
        /// are.
        /// </summary>
        public void CheckDuplicateNames(string[] CompanyCodes, string[] AllowDuplicateNames, ref string strError)
        {
            List<DuplicateAbbr> lstAbbr = new List<DuplicateAbbr>();

            try
            {
                CreateF8DbConnection(-1); //Reset

                for (int i = 0; i < CompanyCodes.Length; i++)
                {
                    string strTableNames = "";
                    // The table list becomes a "name not in (...)" filter on sysobjects, which
                    // keeps the allowed masters' tables out of the rename loop.
                    strTableNames = this.GetTableNames(AllowDuplicateNames[i]);
                    string Where = "";
                    if (strTableNames != string.Empty)
                    {
                        Where = string.Format(" and name not in {0}", strTableNames);
                    }
                    string strQuery = "";
                    // The script gathers every object whose name matches 'mr0%' except those
                    // excluded, then runs one update per table. In each group of equal names, the
                    // row with the smallest MasterId keeps its name and every other row gets its
                    // MasterId appended. Names are cut so the result fits 60 characters: a
                    // 58-character name with MasterId 123 keeps 57 characters plus "123". "Cash"
                    // on MasterIds 5 and 9 leaves 5 as "Cash" and renames 9 to "Cash9".
                    strQuery = string.Format(@"declare @Table table ( Id int identity (1,1), Name varchar(256))
                                            declare @iRowCount int
                                            declare @iLoop int
                                            declare @Query varchar(max)
                                            declare @TableName varchar(256)
                                            insert into @Table(Name)
                                            Select 'Focus5{0}..'+name from Focus5{0}..sysobjects where name like 'mr0%' {1}
                                            Set @iRowCount =@@RowCount
                                            set @iLoop=1
                                            while @iLoop<=@iRowCount
                                            begin

                                            Select @TableName= Name from @Table where id=@iLoop
                                            Set @Query='
                                            update '+@TableName +' set Name =CorrectedData.UpdatedName 
                                            from '+@TableName +' MainTable
                                            inner join (
                                            Select MasterId, substring(Name,1,case when len(name)+len(MasterId)>60 then 60-len(MasterId) else 60 end) + cast(MasterId as varchar(20)) UpdatedName from '+@TableName +'
                                            where name in(Select name from '+@TableName +' group by name having count(name)>1)
                                            and masterid not in(
                                            Select min(masterid) from '+@TableName +'
                                            where name in(Select name from '+@TableName +' group by name having count(name)>1)
                                            group by name)) CorrectedData on MainTable.MasterId=CorrectedData.MasterId '

                                            exec(@Query)
                                            set @iLoop=@iLoop+1
                                            end", SafeCompanyCode(CompanyCodes[i]), Where);
                    // The full script is logged before it runs, only when bWriteLog is set.
                    if (bWriteLog)
                        FConvert.LogFile("MigrationLog.txt", string.Format("Method : CheckDuplicateNames Starts at {0} Query: {1}",
                                DateTime.Now, strQuery.ToString()));
                    // Each company runs in its own batch. An exception stops the loop, so
                    // companies before it stay renamed and the rest are left unchanged.
                    m_F8db.ExecuteNonQuery(CommandType.Text, strQuery.ToString());
                }

            }
            catch (Exception exc)
            {
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}",
                            DateTime.Now, "CheckDuplicateNames", exc.ToString()));
                // Only the last error message is returned, and callers learn of a failure only
                // through strError.
                strError = exc.Message;
            }
        }


    }
}

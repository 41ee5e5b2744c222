/*
 * Reads form-customization data from a company database and evaluates variables by code.
 * FormsCustomization resolves the values that a form field maps onto other fields and lists the
 * money-type field variables of a form. It creates m_db from the company id on first use and
 * reuses it afterwards. IPVariables evaluates each requested variable code into one scalar: "ACU"
 * sums pending reference amounts, and any other code goes through a stored procedure. Both classes
 * run their SQL through Enterprise Library's Database. Most failures come back to the caller
 * through a ref error string rather than as a thrown exception.
 */
using System;
using Focus.CoreMasters.DataStructs;
using Focus.Common.DataStructs;
using System.Data;
using System.Data.Common;
using Focus.TranSettings.DataStructs;
using System.IO;
using System.Reflection;
using Focus.DatabaseFactory;
using System.Collections.Generic;
using Focus.Masters.DataStructs;
using Focus.TranSettings;
using Focus.TranSettings.BL;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Linq;
using Focus.Common.BL;
using Focus.Common;
using System.Data.SqlClient;
using Focus.Masters.DataStructs;
using System.Data.Sql;
using Focus.CoreTransaction.DataStructs;
using System.ServiceModel;
using System.Text;
using Focus.Company.DataStructs;

namespace Focus.Masters.BL
{
    /// <summary>
    /// This class is used for the save the values of fields from form - Record
    /// </summary>
    public partial class FormsCustomization
    {

        bool bWriteLog = FConvert.ContainsLog();

        /// <summary>
        /// Set on the first call from that call's iCompanyId and reused afterwards, so every later
        /// call on this instance uses the first company's database.
        /// </summary>
        Database m_db = null;
        DbConnection m_dbCon = null;
        DbTransaction m_Trans = null;
        int m_iAtlLang = 0;

        int m_iCurrentFieldID = 0;

        List<int> arrAllDepFormId = new List<int>();
        /// <summary>
        /// Name of the log file that GetFormCustomizationFieldsVariables writes its errors to
        /// through FConvert.LogFile.
        /// </summary>
        string strImportLogBC = "FormLogBC.txt";

        List<FormFields> lstFieldtoUpdate = null;

        List<FormFields> lstNewFieldCreated = null;


        List<FormFields> lstFieldtoUpdate1 = new List<FormFields>();

        List<FormFields> lstNewFieldCreated1 = new List<FormFields>();

        bool bFromMigration = false;
        int iLangId = 0;
        int iAlternateLangId = 0;
        bool m_IsFromReindex = false;
        int m_iImportFormId = 0;
        int m_iImportiTabId = 0;
        int m_iFormTypeId = 0;
        bool m_IsFromFormExport = false;
        public FormsCustomization()
        {

        }

        /// <summary>
        /// Returns one IdNamePair per mapping entry, with ID as the target field id and Name as its
        /// field name. Tag is either the entry's fixed Value or a column read from the stableName
        /// row whose sMappingField equals Mapfieldvalue. Any exception, including the column check
        /// below, ends the call with null and the message in strErrorMsg.
        /// </summary>
        public IdNamePair[] getMappingFieldData(int iFormFieldId, string stableName, int Mapfieldvalue, string sMappingField, int iCompanyId, ref string strErrorMsg)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DbCommand dbCmd = null;
            string sSql = string.Empty;
            StringBuilder sbMappingFields = new StringBuilder();
            string sMappingFieldValueQuery = string.Empty;
            string sMappingFieldValues = string.Empty;
            List<IdNamePair> lstIdNamevalue = new List<IdNamePair>();
            try
            {
                // Each returned field can carry several FieldMap entries, and the loops below
                // visit them in order.
                List<FormFields> objFieldtoMap = getFieldsByFromexmapping(iFormFieldId, iCompanyId, ref strErrorMsg);

                if (objFieldtoMap != null && objFieldtoMap.Count() > 0)
                {
                    for (int i = 0; i < objFieldtoMap.Count(); i++)
                    {
                        if (objFieldtoMap[i].FieldMap != null && objFieldtoMap[i].FieldMap.Length > 0)
                        {
                            for (int k = 0; k < objFieldtoMap[i].FieldMap.Length; k++)
                            {
                                // Types 0 and 1 are read from the table. Each such entry adds the
                                // column again, so a field with two such entries appears twice in
                                // the select list.
                                if (objFieldtoMap[i].FieldMap[k].MappingType == 0 || objFieldtoMap[i].FieldMap[k].MappingType == 1)
                                {
                                    sbMappingFields.Append(string.Format("{0},", objFieldtoMap[i].FieldName));
                                    // These three types also need the companion "<FieldName>Name"
                                    // column, which the read loop puts into ExtraInfo.
                                    if (objFieldtoMap[i].DataTypeId == 12 || objFieldtoMap[i].DataTypeId == 14 || objFieldtoMap[i].DataTypeId == 21)
                                    {
                                        sbMappingFields.Append(string.Format("{0},", objFieldtoMap[i].FieldName + "Name"));
                                    }
                                }
                                else
                                {
                                    // Entries of other mapping types take their value straight
                                    // from the mapping. They are added before the query runs, so
                                    // they come ahead of any queried values in the result.
                                    IdNamePair objIdNamePair = new IdNamePair();
                                    objIdNamePair.ID = objFieldtoMap[i].FieldId;
                                    objIdNamePair.Name = objFieldtoMap[i].FieldName;
                                    objIdNamePair.Tag = objFieldtoMap[i].FieldMap[k].Value;
                                    lstIdNamevalue.Add(objIdNamePair);
                                }
                            }
                        }
                    }
                    if (sbMappingFields.ToString() != "")
                        sMappingFieldValues = sbMappingFields.ToString().Trim();
                    // Removes the trailing comma left by the "{0}," pattern, for example
                    // "iAccount,iAccountName," becomes "iAccount,iAccountName". If every mapping
                    // is fixed-value this is empty, no query is run and the fixed values are returned.
                    sMappingFieldValues = sMappingFieldValues.TrimEnd(',');
                    if (sMappingFieldValues.Length == 0)
                        return lstIdNamevalue.ToArray();

                    // COL_LENGTH confirms the key column before it is placed in the SQL text. A
                    // missing column throws here, and the catch below turns that into a null
                    // result.
                    if (!IsColumnOfTable(stableName, sMappingField))
                        throw new ArgumentException(string.Format("Field '{0}' not found in table '{1}'.", sMappingField, stableName));

                    // For example, a type-12 field iAccount, table tbl, key column iMasterId and
                    // value 5 give "Select iAccount,iAccountName from tbl where [iMasterId]=5".
                    // Any ']' in the key name is doubled inside the brackets.
                    sSql = string.Format("Select {0} from {1} where {2}={3}", sMappingFieldValues, stableName, "[" + sMappingField.Replace("]", "]]") + "]", Mapfieldvalue);

                    // build sql query command
                    dbCmd = m_db.GetSqlStringCommand(sSql);

                    using (IDataReader dr = m_db.ExecuteReader(dbCmd))
                    {
                        // The whole mapping list is walked again for every row read. If several
                        // rows match the key, each row adds its own set of pairs.
                        while (dr.Read())
                        {
                            for (int i = 0; i < objFieldtoMap.Count(); i++)
                            {
                                if (objFieldtoMap[i].FieldMap != null && objFieldtoMap[i].FieldMap.Length > 0)
                                {
                                    for (int k = 0; k < objFieldtoMap[i].FieldMap.Length; k++)
                                    {
                                        if (objFieldtoMap[i].FieldMap[k].MappingType == 0 || objFieldtoMap[i].FieldMap[k].MappingType == 1)
                                        {
                                            string sFieldName = objFieldtoMap[i].FieldName;
                                            string sFieldNameName = "";
                                            if (objFieldtoMap[i].DataTypeId == 12 || objFieldtoMap[i].DataTypeId == 14 || objFieldtoMap[i].DataTypeId == 21)
                                            {
                                                sFieldNameName = objFieldtoMap[i].FieldName + "Name";
                                            }

                                            int iFieldId = objFieldtoMap[i].FieldId;
                                            IdNamePair objIdNamePair = new IdNamePair();
                                            objIdNamePair.Name = sFieldName;
                                            objIdNamePair.ID = iFieldId;
                                            // DataTypeId decides the CLR type stored in Tag, so
                                            // callers get strings, ints, bools, doubles, longs or
                                            // raw values depending on the field. Convert.ToString
                                            // turns a NULL column into an empty string. The
                                            // numeric conversions throw on NULL instead, which
                                            // makes the whole call return null.
                                            if (objFieldtoMap[i].DataTypeId == 0 || objFieldtoMap[i].DataTypeId == 8)// filetype or string
                                            {
                                                objIdNamePair.Tag = Convert.ToString(dr[sFieldName]);
                                            }
                                            else if (objFieldtoMap[i].DataTypeId == 1 || objFieldtoMap[i].DataTypeId == 5 || objFieldtoMap[i].DataTypeId == 17 || objFieldtoMap[i].DataTypeId == 18 || objFieldtoMap[i].DataTypeId == 19 || objFieldtoMap[i].DataTypeId == 4 || objFieldtoMap[i].DataTypeId == 9)// Number or Integer 
                                            {
                                                objIdNamePair.Tag = Convert.ToInt32(dr[sFieldName]);
                                            }
                                            else if (objFieldtoMap[i].DataTypeId == 12 || objFieldtoMap[i].DataTypeId == 14 || objFieldtoMap[i].DataTypeId == 21)//Drop down, Dropdown(String) or Document
                                            {
                                                objIdNamePair.Tag = Convert.ToInt32(dr[sFieldName]);
                                                objIdNamePair.ExtraInfo = Convert.ToString(dr[sFieldNameName]);
                                            }
                                            else if (objFieldtoMap[i].DataTypeId == 2)//Boolean 
                                            {
                                                objIdNamePair.Tag = Convert.ToBoolean(dr[sFieldName]);
                                            }
                                            else if (objFieldtoMap[i].DataTypeId == 6)//Money
                                            {
                                                objIdNamePair.Tag = Convert.ToDouble(dr[sFieldName]);
                                            }
                                            else if (objFieldtoMap[i].DataTypeId == 7 || objFieldtoMap[i].DataTypeId == 10)//Time Only or Date Time
                                            {
                                                // Types 7 and 10 are stored as varbinary(max) (or, once
                                                // moved to Mongo, as a document id), so the column value
                                                // is kept as read, as MasterGeneration does for them.
                                                objIdNamePair.Tag = dr[sFieldName];
                                            }
                                            else if (objFieldtoMap[i].DataTypeId == 3 || objFieldtoMap[i].DataTypeId == 13)//Date time (bigint) or File(attach)
                                            {
                                                objIdNamePair.Tag = Convert.ToInt64(dr[sFieldName]);
                                            }
                                            else
                                            {
                                                // Any other type id is read as Int16. A stored value
                                                // outside -32768..32767 throws OverflowException and
                                                // ends the call with null.
                                                objIdNamePair.Tag = Convert.ToInt16(dr[sFieldName]);
                                            }
                                            lstIdNamevalue.Add(objIdNamePair);
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
                // An empty mapping list falls back to reading cCore_FormsExMapping directly for
                // this form field.
                if (objFieldtoMap.Count == 0)
                {
                    sMappingFieldValueQuery = "";
                    sMappingFieldValueQuery = string.Format(@"select fex.iFieldId,fex.sValue,ff.sFieldName,fex.iMappingType from cCore_FormsExMapping fex 
                                                 inner join cCore_FormFields ff on ff.iFieldId=fex.iFieldId
                                                 where fex.iFormFieldId={0}", iFormFieldId);
                    dbCmd = m_db.GetSqlStringCommand(sMappingFieldValueQuery);

                    using (IDataReader dr = m_db.ExecuteReader(dbCmd))
                    {
                        while (dr.Read())
                        {
                            // Only mapping types 2 and 3 are kept here. Their Tag is always the
                            // sValue text, whatever the target field's data type.
                            if (Convert.ToInt32(dr["iMappingType"]) == 2 || Convert.ToInt32(dr["iMappingType"]) == 3)
                            {
                                //Readonly = 2 and conditional= 3
                                IdNamePair objIdNamePair = new IdNamePair();
                                objIdNamePair.Name = Convert.ToString(dr["sFieldName"]);
                                objIdNamePair.ID = Convert.ToInt32(dr["iFieldId"]);
                                objIdNamePair.Tag = Convert.ToString(dr["sValue"]);
                                lstIdNamevalue.Add(objIdNamePair);
                            }
                        }
                    }

                }

            }
            catch (Exception objException)
            {
                // On error the partial list is discarded, so callers must check for null as well
                // as strErrorMsg.
                strErrorMsg = objException.Message;
                return null;
            }
            finally
            {
                // Closes the command's connection if it is still open once the readers are done.
                if (dbCmd != null && dbCmd.Connection != null && dbCmd.Connection.State == ConnectionState.Open)
                    dbCmd.Connection.Close();
            }
            return lstIdNamevalue.ToArray();
        }

        /// <summary>
        /// COL_LENGTH yields NULL when either the table or the column does not exist, so a non-null
        /// result means the column is present. Blank names return false without querying.
        /// </summary>
        private bool IsColumnOfTable(string sTableName, string sColumnName)
        {
            if (string.IsNullOrWhiteSpace(sTableName) || string.IsNullOrWhiteSpace(sColumnName))
                return false;
            using (DbCommand cmdColumn = m_db.GetSqlStringCommand("select COL_LENGTH(@sTableName, @sColumnName)"))
            {
                m_db.AddInParameter(cmdColumn, "@sTableName", DbType.String, sTableName);
                m_db.AddInParameter(cmdColumn, "@sColumnName", DbType.String, sColumnName);
                object objLength = m_db.ExecuteScalar(cmdColumn);
                return objLength != null && objLength != DBNull.Value;
            }
        }

        /// <summary>
        /// Lists the caption and variable name of every field with data type 6 on the tabs of form
        /// iFormTypeId, skipping the iFormId column. Only tables whose type is at most iTableType
        /// are included, and rows are ordered by tab, table and type. On error it logs the full
        /// exception with a timestamp, sets strError and still returns the rows read so far.
        /// </summary>
        public FieldVariable[] GetFormCustomizationFieldsVariables(int iFormTypeId, int iTableType, int iCompanyId, ref string strError)
        {

            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DbCommand dbCmd = null;
            IDataReader dr = null;
            List<FieldVariable> lstExpression = new List<FieldVariable>();
            try
            {

                string query = string.Format(@"  Select cCore_Fields.sCaption as FieldCaption,sVariableName,cCore_FormTables.iTableType as TableType
                                    from cCore_FormFields   With (ReadUncommitted)             
                                    inner join cCore_FormTables  With (ReadUncommitted) on cCore_FormFields.iTableId = cCore_FormTables.iTableId
                                    inner join cCore_FormTabs  With (ReadUncommitted) on  cCore_FormTables.iTabId= cCore_FormTabs.iTabId
                                    inner join cCore_Fields  With (ReadUncommitted) on cCore_Fields.iFieldId = cCore_FormFields.iFieldId
                                    where cCore_FormTabs.iFormId ={0} and  cCore_FormFields.sFieldName<>'iFormId'
                                     and cCore_Fields.iDataTypeId=6 and cCore_FormTables.iTableType<={1}
                                    order by cCore_FormTables.iTabId, cCore_FormTables.iTableId, iTableType", iFormTypeId, iTableType);



                dbCmd = m_db.GetSqlStringCommand(query);
                // A timeout of 0 lets the command run without a time limit.
                dbCmd.CommandTimeout = 0;
                dr = m_db.ExecuteReader(dbCmd);
                while (dr.Read())
                {
                    FieldVariable objExpression = new FieldVariable();
                    objExpression.FieldCaption = Convert.ToString(dr["FieldCaption"]);
                    objExpression.Variable = Convert.ToString(dr["sVariableName"]);
                    // IsBodyField is set only for table type 1, where Convert.ToBoolean(1) gives
                    // true. Every other type leaves the default.
                    if (Convert.ToInt16(dr["TableType"]) == 1)
                        objExpression.IsBodyField = Convert.ToBoolean(dr["TableType"]);
                    lstExpression.Add(objExpression);
                }
                dr.Close();
            }
            catch (Exception objException)
            {
                FConvert.LogFile(strImportLogBC, string.Format("Form -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, MethodBase.GetCurrentMethod().Name, "Errro: " + objException.ToString()));
                strError = objException.Message;
            }
            finally
            {
                if (dbCmd != null && dbCmd.Connection != null && dbCmd.Connection.State == ConnectionState.Open)
                    dbCmd.Connection.Close();
            }
            return lstExpression.ToArray();
        }

    }

    /// <summary>
    /// Evaluates variable codes against company data. Each call runs one scalar query through
    /// ExecuteQuery.
    /// </summary>
    public class IPVariables
    {
        /// <summary>
        /// Created by the first ExecuteQuery call from that call's company id and kept for all
        /// later calls.
        /// </summary>
        private Database m_db = null;
        /// <summary>
        /// IN LOOP TO GET VARIABLE VALUES
        /// </summary>
        public object[][] GetVariableData(VariableDtls[] VariableNames, VariableFilter VariableFilter, int iCompanyId, ref string strErrorMsg)
        {
            string query = string.Empty;
            // Holds one slot per requested variable, in request order. strErrorMsg is only ever
            // overwritten, so after the loop it holds the message of the last failure.
            object[] Value = new object[VariableNames.Length];
            string Caption = "";
            for (int i = 0; i < VariableNames.Length; i++)
            {
                Caption = VariableNames[i].Caption.ToString();
                switch (VariableNames[i].Code.ToString())
                {
                    // "ACU" is computed by GetCU. Every other code goes to the stored procedure in
                    // GetDefaultVariable.
                    case "ACU":
                        {
                            Value[i] = new object();
                            Value[i] = GetCU(VariableFilter, iCompanyId, ref strErrorMsg);
                        }
                        break;
                    default:
                        {
                            Value[i] = new object();
                            Value[i] = GetDefaultVariable(VariableNames[i].Code, VariableFilter, iCompanyId, ref strErrorMsg);
                        }
                        break;

                }
            }

            // The values computed in the loop are returned as a single row.
            return new object[][] { Value };

        }





        /// <summary>
        /// Calls pCore_GetMasterVariableValue for the variable and VariableFilter.MasterId with
        /// body id 0, and returns the OUTPUT value (nvarchar(4000)) selected as OutputValue. A null
        /// name is sent as an empty string, and single quotes are doubled inside the N'...'
        /// literal.
        /// </summary>
        public object GetDefaultVariable(string Variable, VariableFilter VariableFilter, int iCompanyId, ref string strErrorMsg)
        {

            int iDBYearId = FConvert.GetYearId(iCompanyId);
            string strQuery = string.Format(@"DECLARE @Value nvarchar(4000)
                                                                    EXEC	[dbo].[pCore_GetMasterVariableValue] @sVariableName = N'{0}',@iMasterId = {1},@iBodyId = 0,@Value = @Value OUTPUT
                                                                    SELECT	@Value as N'OutputValue'", (Variable ?? "").Replace("'", "''"), VariableFilter.MasterId);
            return ExecuteQuery(strQuery, iCompanyId, ref strErrorMsg);
        }

        /// <summary>
        /// Returns the absolute value of the summed mAmount for account VariableFilter.Account,
        /// cast to decimal(18,2). Only rows with a negative amount and ref type 0, or a positive
        /// amount and a non-zero ref type, are counted. When no rows match, isnull makes the result
        /// 0.
        /// </summary>
        public decimal GetCU(VariableFilter VariableFilter, int iCompanyId, ref string strErrorMsg)
        {
            int iDBYearId = FConvert.GetYearId(iCompanyId);
            // The table names end with the id from GetYearId, so id 3 gives tCore_Refrn_3,
            // tCore_Data_3 and so on. FATag and the two dates narrow the rows only when above
            // zero. Otherwise the CASE compares the column with itself; for example, Startdate 0
            // yields iDate>=iDate. Product and InvTag filter only the left-joined tCore_Indta
            // subquery.
            string strQuery = string.Format(@"select cast(abs(isnull(sum(mAmount), 0)) as decimal(18,2)) mPendingAmt from tCore_Refrn_{0}  WITH (READUNCOMMITTED) 
                                            inner join tCore_Data_{0}     on tCore_Data_{0}.iBodyId=tCore_Refrn_{0}.iBodyId
                                            inner join tCore_Header_{0}     on tCore_Data_{0}.iHeaderId=tCore_Header_{0}.iHeaderId
                                            left join  (Select tCore_Indta_{0}.iBodyId from tCore_Indta_{0}   
                                            where iProduct= case when {3}>0 then {3} else iProduct end 
                                            and iInvTag= case when {4}>0 then {4} else iInvTag end 
                                            )tCore_Indta  on tCore_Data_{0}.iBodyId=tCore_Indta.iBodyId
                                            where tCore_Refrn_{0}.iCode = {1} and ((mAmount < 0 and iRefType = 0) or 
                                            (mAmount > 0 and iRefType <> 0)) and tCore_Data_{0}.iFaTag= case when {2}>0 then {2} else tCore_Data_{0}.iFaTag end
                                            and tCore_Header_{0}.iDate>=case when {5}>0 then {5} else tCore_Header_{0}.iDate end 
                                            and tCore_Header_{0}.iDate<=case when {6}>0 then {6} else tCore_Header_{0}.iDate end "
                                            , iDBYearId, VariableFilter.Account, VariableFilter.FATag, VariableFilter.Product, VariableFilter.InvTag, VariableFilter.Startdate, VariableFilter.EndDate);

            return Convert.ToDecimal(ExecuteQuery(strQuery, iCompanyId, ref strErrorMsg));
        }


        /// <summary>
        /// Returns the first column of the first row. On an exception it stores the message in
        /// strErrorMsg and returns the initial placeholder object instead of null.
        /// </summary>
        public object ExecuteQuery(string strQuery, int iCompanyId, ref string strErrorMsg)
        {
            object objRes = new object();
            try
            {
                if (m_db == null)
                {
                    m_db = DatabaseWrapper.GetDatabase(iCompanyId);
                }
                objRes = m_db.ExecuteScalar(CommandType.Text, strQuery);
            }
            catch (Exception objException)
            {
                strErrorMsg = objException.Message;

            }
            return objRes;

        }

    }

}

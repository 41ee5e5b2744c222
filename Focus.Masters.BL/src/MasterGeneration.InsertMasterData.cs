/*
 * Inserts and rewrites master records inside the shared transaction m_Trans, building
 * parameterised SQL from each master's field metadata. For a new master, InsertMainTableAttributes
 * fills in the name, code, location, flag and time values, inserts the row and reads back its
 * identity. It then places the record in the master tree through SaveMasterTreeData and writes
 * name rows into the companion "{table}Language" table. InsertHeaderData rewrites a master's
 * header rows by deleting and re-inserting them, and can move binary field contents to MongoDB or
 * Google Drive so the column keeps only the returned key. CheckNameExistInLanguage detects name
 * clashes per language, and GetDataType and GetDataTypeName turn type ids or values into DbType.
 * Methods report failure by returning a non-empty message, logging caught exceptions first.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Security;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Linq;

using System.Security.Cryptography;
using System.IO;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

using Microsoft.Practices.EnterpriseLibrary.Data;

using Focus.Common.DataStructs;
using Focus.Common.BL;
using Focus.Masters.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.TranSettings.BL;
using Focus.Company.DataStructs;

namespace Focus.Masters.BL
{
    public partial class MasterGeneration : IMaster
    {
        #region InsertMainTableAttributes
        /// <summary>
        /// Insert Data into Main Table fields.
        /// </summary>

        private String InsertMainTableAttributes(int iMasterDataLoop, MasterDataInfo objMasterDataInfo, int iParentId, string strName, string strCode, ref int iNewMasterId)
        {

            // The three builders are created once, before the form-data loop: the column list, the
            // "@ParamN ," list and the full statement are assembled separately and joined after
            // the field loop.
            StringBuilder strQueryBuilder = new StringBuilder();
            StringBuilder strFieldNamePart = new StringBuilder();
            StringBuilder strValuePart = new StringBuilder();

            // Any exception is logged and its message returned, so callers see failure only
            // through a non-empty string.
            try
            {
                DbCommand dbCommand = null;
                // A bare provider command is created here and given its text later, once the
                // INSERT has been assembled.
                dbCommand = m_db.DbProviderFactory.CreateCommand();
                dbCommand.CommandType = CommandType.Text;
                Object Alias=null;

                // Each FormData entry yields one inserted master row, together with its tree
                // placement and language rows. The row's values are read from ObjData at index
                // FormDataLoop.
                for (int FormDataLoop = 0; FormDataLoop <objMasterDataInfo.MasterData[iMasterDataLoop].FormData.Length; FormDataLoop++) 
                {
                    #region New Code for Insert table fields
                    strQueryBuilder.Append(string.Format("INSERT INTO {0} (", objMasterDataInfo.MasterData[iMasterDataLoop].TableName));//Form the Insert query.

                    // Fields are skipped when they are the iMasterId identity, are flagged
                    // InformationField, or have DataTypeId 11. Skipped fields get neither a column
                    // nor a parameter.
                    for (int iFieldNamesLoop = 0; iFieldNamesLoop < objMasterDataInfo.MasterData[iMasterDataLoop].FieldProperties.Length; iFieldNamesLoop++)
                    {
                        //Insert the data the master table only if the field is not a information field.   
                        if (string.Compare(objMasterDataInfo.MasterData[iMasterDataLoop].FieldProperties[iFieldNamesLoop].FieldName.ToString(), "iMasterId") == 0 ||
                            objMasterDataInfo.MasterData[iMasterDataLoop].FieldProperties[iFieldNamesLoop].InformationField ||
                            objMasterDataInfo.MasterData[iMasterDataLoop].FieldProperties[iFieldNamesLoop].DataTypeId == 11)
                        {
                            //Every table will have this field,so we do not have to insert this as its identity variable.
                            //Do not assign anything, it is calculated by compact and wont be passed in this object.
                        }
                        else
                        {
                            // The string comparisons are ordinal and case-sensitive, so a field
                            // named "sname" would not match here and would keep whatever value the
                            // form supplied.
                            if (string.Compare(objMasterDataInfo.MasterData[iMasterDataLoop].FieldProperties[iFieldNamesLoop].FieldName.ToString(), "sName") == 0)
                            {
                                ((object[][])objMasterDataInfo.MasterData[iMasterDataLoop].FormData[FormDataLoop].ObjData)[FormDataLoop][iFieldNamesLoop] = strName;
                                // Alias keeps strName even when the column value below is replaced
                                // by m_strAssetAlias. Alias is what the Language-table rows
                                // receive. It stays null if the table has no sName field.
                                Alias = strName;
                                // When the default and alternate languages are the same and an
                                // asset alias is present, the main-table sName stores that alias
                                // instead of strName.
                                if (m_iDefLangId == this .m_iAltLanguageId )
                                {
                                    if (m_strAssetAlias != null && m_strAssetAlias.Length > 0)
                                        ((object[][])objMasterDataInfo.MasterData[iMasterDataLoop].FormData[FormDataLoop].ObjData)[FormDataLoop][iFieldNamesLoop] = m_strAssetAlias;
                                }
                                //Name can be anything,masters will insert some generated code for those fields
                            }
                            // sCode is always overwritten with the strCode argument, whatever
                            // value the form data held.
                            if (string.Compare(objMasterDataInfo.MasterData[iMasterDataLoop].FieldProperties[iFieldNamesLoop].FieldName.ToString(), "sCode") == 0)
                            {
                                ((object[][])objMasterDataInfo.MasterData[iMasterDataLoop].FormData[FormDataLoop].ObjData)[FormDataLoop][iFieldNamesLoop] = strCode;
                                //sCode can be anything,masters will insert some generated code for those fields
                            }
                            // bDoNotRestrict and bEditedFrom are forced to false on every new row.
                            if (string.Compare(objMasterDataInfo.MasterData[iMasterDataLoop].FieldProperties[iFieldNamesLoop].FieldName.ToString(), "bDoNotRestrict") == 0)
                            {
                                ((object[][])objMasterDataInfo.MasterData[iMasterDataLoop].FormData[FormDataLoop].ObjData)[FormDataLoop][iFieldNamesLoop] = false;
                            }
                            if (string.Compare(objMasterDataInfo.MasterData[iMasterDataLoop].FieldProperties[iFieldNamesLoop].FieldName.ToString(), "bEditedFrom") == 0)
                            {
                                ((object[][])objMasterDataInfo.MasterData[iMasterDataLoop].FormData[FormDataLoop].ObjData)[FormDataLoop][iFieldNamesLoop] = false;
                            }
                            // The location comes from the MasterDataInfo object, not from the form
                            // row.
                            if (string.Compare(objMasterDataInfo.MasterData[iMasterDataLoop].FieldProperties[iFieldNamesLoop].FieldName.ToString(), "iLocationId") == 0)
                            {
                                ((object[][])objMasterDataInfo.MasterData[iMasterDataLoop].FormData[FormDataLoop].ObjData)[FormDataLoop][iFieldNamesLoop] = objMasterDataInfo.LocationId;
                            }
                            if (string.Compare(objMasterDataInfo.MasterData[iMasterDataLoop].FieldProperties[iFieldNamesLoop].FieldName.ToString(), "iCreatedDate") == 0 || string.Compare(objMasterDataInfo.MasterData[iMasterDataLoop].FieldProperties[iFieldNamesLoop].FieldName.ToString(), "iModifiedDate") == 0)
                            {
                                // Created and modified dates are stored as an Int64 timestamp from
                                // FDateTime for the configured calendar type. Each field computes
                                // its own value at the moment it is reached.
                                Int64 iTime = new FDateTime().NowLong(m_objCalType);
                                ((object[][])objMasterDataInfo.MasterData[iMasterDataLoop].FormData[FormDataLoop].ObjData)[FormDataLoop][iFieldNamesLoop] = iTime;
                            }
                            // In case of copy,we have to reset this field as its a attribute memeber we are copying. Warehouse copy.
                            if (string.Compare(objMasterDataInfo.MasterData[iMasterDataLoop].FieldProperties[iFieldNamesLoop].FieldName.ToString(), "bIsAttribute") == 0)
                            {
                                // When product attributes are supplied, bIsAttribute receives the
                                // string "True" (Boolean.TrueString) rather than a bool. Without
                                // product attributes the form value stays as it is.
                                if (objMasterDataInfo.ProdAttributes != null && objMasterDataInfo.ProdAttributes.Length > 0)
                                {
                                    ((object[][])objMasterDataInfo.MasterData[iMasterDataLoop].FormData[FormDataLoop].ObjData)[FormDataLoop][iFieldNamesLoop] = Boolean.TrueString;
                                }
                            }
                            // With product attributes present, bGroup is set to the string
                            // "False", so the new record is never created as a group.
                            if (string.Compare(objMasterDataInfo.MasterData[iMasterDataLoop].FieldProperties[iFieldNamesLoop].FieldName.ToString(), "bGroup") == 0)
                            {
                                if (objMasterDataInfo.ProdAttributes != null && objMasterDataInfo.ProdAttributes.Length > 0)
                                {
                                    ((object[][])objMasterDataInfo.MasterData[iMasterDataLoop].FormData[FormDataLoop].ObjData)[FormDataLoop][iFieldNamesLoop] = Boolean.FalseString;
                                }
                            }

                            strFieldNamePart.Append(objMasterDataInfo.MasterData[iMasterDataLoop].FieldProperties[iFieldNamesLoop].FieldName.ToString());
                            strFieldNamePart.Append(",");
                            // Parameter names use the field's index, not a running count, so
                            // skipped fields leave gaps (e.g. @Param0, @Param2). This still works
                            // because each placeholder and its parameter share the same name.
                            strValuePart.Append(string.Format("@Param{0} ,", iFieldNamesLoop));
                            // The SQL parameter type comes from the field's DataTypeId through
                            // GetDataType, not from the runtime type of the value.
                            DbType eDbType = GetDataType(objMasterDataInfo.MasterData[iMasterDataLoop].FieldProperties[iFieldNamesLoop].DataTypeId);
                            m_db.AddInParameter(dbCommand, string.Format("@Param{0}", iFieldNamesLoop), eDbType, ((object[][])objMasterDataInfo.MasterData[iMasterDataLoop].FormData[FormDataLoop].ObjData)[FormDataLoop][iFieldNamesLoop]);
                        }
                    }

                    // These calls strip the trailing comma from both lists. If no field qualified,
                    // both lists are empty and Remove(-1, 1) throws; the catch below then returns
                    // that message.
                    strValuePart.Remove(strValuePart.Length - 1, 1);
                    strFieldNamePart.Remove(strFieldNamePart.Length - 1, 1);
                    strFieldNamePart.Append(" )");
                    strQueryBuilder.Append(" ");
                    strQueryBuilder.Append(strFieldNamePart);
                    strQueryBuilder.Append("VALUES (");
                    strQueryBuilder.Append(strValuePart);
                    strQueryBuilder.Append(")");
                    // The batch ends with a SELECT of @@Identity so that ExecuteScalar returns the
                    // new row's identity, or 0 through isnull when none was generated.
                    strQueryBuilder.Append("; Select isnull(@@Identity,0) MasterID");
                    dbCommand.CommandText = strQueryBuilder.ToString();

                    // A timeout of 0 lets ADO.NET wait without limit, so long inserts under a
                    // large transaction are not cut off.
                    dbCommand.CommandTimeout = 0;
                    // The insert runs on m_Trans. iNewMasterId is a ref parameter, so the caller
                    // receives the id even when a later step returns an error.
                    iNewMasterId = System.Convert.ToInt32(m_db.ExecuteScalar(dbCommand, m_Trans));
                    // Every new id is appended to m_lstMasterId, the class-level list of masters
                    // created so far.
                    m_lstMasterId.Add(iNewMasterId);

                    // For MasterTypeId 2 a positive parent id is required. The check happens after
                    // the row is inserted, so that row already exists under m_Trans when the error
                    // string is returned.
                    if (iParentId <= 0 && objMasterDataInfo.MasterTreeInfo.MasterTypeId == 2)
                    {
                        return "Error in Saving master";
                    }

                    #region Masters Tree
                    // Any non-empty result from the tree stored procedure, whether a procedure
                    // message or an exception text, stops processing and is passed back unchanged.
                    String strResult = SaveMasterTreeData(iNewMasterId, iParentId, objMasterDataInfo.MasterTreeInfo.MasterTypeId, objMasterDataInfo.TreeIds, objMasterDataInfo.AddGroup.TreeId);

                    if (strResult.Length > 0)
                    {
                        return strResult;
                    }
                    #endregion
                    #endregion

                    dbCommand.CommandText = "";
                    // The first Language row pairs the new id with m_iLanguageId and the Alias
                    // name. Table name and ids are formatted into the text, while the name goes in
                    // as @Param0.
                    string strBLInsertLang = string.Format(
                    string.Format(@"Insert Into {0}Language (iMasterId,iLanguageId,sName) 
                    values({1},{2},@Param0)", objMasterDataInfo.MasterData[iMasterDataLoop].TableName, iNewMasterId, m_iLanguageId)
                    );
                    // A new command object replaces dbCommand for each follow-up statement, so the
                    // parameters of the main INSERT are not carried over.
                    dbCommand = m_db.GetSqlStringCommand(strBLInsertLang);
                    m_db.AddInParameter(dbCommand, "@Param0", DbType.String, Alias);
                    dbCommand.CommandTimeout = 0;
                    m_db.ExecuteNonQuery(dbCommand, m_Trans);

                    #region Translations for Alt Language 
                    //Count number of records in Language 
                    string strCnt = "select COUNT(iLanguageId) Langcount  from cCore_LanguageSupported With (ReadUncommitted)";
                    dbCommand = m_db.GetSqlStringCommand(strCnt);
                    dbCommand.CommandTimeout = 0;
                    // The number of supported languages is read inside the same transaction.
                    // Convert.ToByte throws for counts above 255, which lands in the catch.
                    Byte LangCount = Convert.ToByte(m_db.ExecuteScalar(dbCommand, m_Trans));
                    // Extra translation rows are written only when more than one language is
                    // supported. With a single language, only the row inserted above exists.
                    if (LangCount > 1)
                    {
                        string strAliasToInsert = "";
                        string strSQLInsert = "";
                        // The translation text is the asset alias when one is set, otherwise
                        // Alias. For example, with m_strAssetAlias empty and strName "Pump",
                        // "Pump" is used.
                        if (String.IsNullOrEmpty(m_strAssetAlias) == true)
                        {
                            strAliasToInsert = Alias.ToString();
                        }
                        else
                        {
                            strAliasToInsert = m_strAssetAlias;
                        }
                        // If the working language differs from the alternate language, one row is
                        // added for m_iAltLanguageId. For example, languages 1 and 2 give rows for
                        // 1 (above) and 2 (here).
                        if (this.m_iLanguageId != this.m_iAltLanguageId)
                        {
                            strSQLInsert = string.Format(
                            string.Format(@"Insert Into {0}Language (iMasterId,iLanguageId,sName) 
                                    values({1},{2},@Param0)", objMasterDataInfo.MasterData[iMasterDataLoop].TableName, iNewMasterId, m_iAltLanguageId)
                            );
                        }
                        else if (m_iDefLangId != this.m_iLanguageId)
                        {
                            // The working language equals the alternate language but is not the
                            // default, so rows are copied for every language flagged bDefault=1 in
                            // cCore_LanguageSupported.
                            strSQLInsert = String.Format(@"Insert Into {0}Language (iMasterId,iLanguageId,sName) 
                                                                Select {1},iLanguageId,@Param0
                                                                from cCore_LanguageSupported  With (ReadUncommitted)  where bDefault=1", objMasterDataInfo.MasterData[iMasterDataLoop].TableName, iNewMasterId, strAliasToInsert);
                        }
                        else 
                        {
                            // The working language is both the alternate and the default, so rows
                            // go to every non-default language (bDefault=0).
                            strSQLInsert = String.Format(@"Insert Into {0}Language (iMasterId,iLanguageId,sName) 
                                                                Select {1},iLanguageId,@Param0
                                                                from cCore_LanguageSupported  With (ReadUncommitted)  where bDefault=0", objMasterDataInfo.MasterData[iMasterDataLoop].TableName, iNewMasterId, strAliasToInsert);

                        }
                        
                        
                        // Each branch above assigns a non-empty statement, so the insert runs
                        // whenever more than one language is supported.
                        if (strSQLInsert.Length > 0)
                        {
                            dbCommand = m_db.GetSqlStringCommand(strSQLInsert);
                            m_db.AddInParameter(dbCommand, "@Param0", DbType.String, strAliasToInsert);
                            dbCommand.CommandTimeout = 0;
                            m_db.ExecuteNonQuery(dbCommand, m_Trans);
                        }

                    }
                    #endregion

                }
            }
            catch (Exception Ex)
            {
                // The full exception, including its stack, is written to the import log file
                // strImportLogBC with a timestamp and the method name.
                FConvert.LogFile(strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}",
                System.DateTime.Now, MethodBase.GetCurrentMethod().Name, "Errro: " + Ex.ToString()));
                return Ex.Message;
            }
            // An empty string signals that every form row, its tree placement and its language
            // rows were written.
            return "";
        }
        #endregion

        #region CheckNameExistInLanguage
        /// <summary>
        /// Returns " Alias already exist" when another live master (iStatus &lt; 5) in strTableName
        /// has the same name, compared case-insensitively, in the given language. iMasterId of 0
        /// means insert mode; any other value names the master being updated.
        /// </summary>
        private String CheckNameExistInLanguage(string strTableName, string strValue, int iMasterId,int iLanguageId )
        {
            DbCommand dbCommand = null;
            dbCommand = m_db.DbProviderFactory.CreateCommand();
            dbCommand.CommandType = CommandType.Text;
            string strQuery="";
            // The ReadUncommitted hint on the main table is dropped for mcore_account and
            // mcore_product. The table name is lower-cased before comparing, so casing does not
            // matter.
            string strCond = "With (ReadUncommitted)";
            if (strTableName.ToLower() == "mcore_account" || strTableName.ToLower() == "mcore_product" )
            {
                strCond = "";
            }
            // The query joins the master table to its "{table}Language" table on iMasterId. The
            // table name is formatted in, while the name value is bound as @Param0.
            strQuery = string.Format(@"Select {0}.iMasterId from {0} {3}  inner join {0}Language  WITH(NOLOCK ReadUnCommitted)
                                                on {0}.iMasterId={0}Language.iMasterId
                                                where  {0}.iStatus<5 and Upper({0}Language.sName)=Upper(@Param0) and iLanguageId={2} ", strTableName, strValue, iLanguageId, strCond);
            dbCommand = m_db.GetSqlStringCommand(strQuery);

            m_db.AddInParameter(dbCommand, "@Param0", DbType.String, strValue);
            Int32 iCnt = 0;
            dbCommand.CommandTimeout = 0;
            // This runs without m_Trans, so it reads outside the caller's transaction. The scalar
            // is the iMasterId of the first matching row, not a count.
            Object oRes = m_db.ExecuteScalar(dbCommand);
            // A null or DBNull result (no match) becomes 0.
            iCnt = ((oRes == DBNull.Value) || (oRes == null)) ? 0 : Convert.ToInt32(oRes);
            // In insert mode, any match is a clash.
            if (iMasterId == 0)
            {
                if (iCnt > 0)
                {
                    return " Alias already exist";
                }
            }//update  mode
            else
            {
                // In update mode a match is allowed only when it is the master itself. For
                // example, updating master 42 with its own name returns 42 and passes, while a
                // match on master 17 is reported.
                if (iCnt != 0 && !(iCnt == iMasterId))
                {
                    return " Alias already exist";
                }
            }
            return "";

        }
        #endregion

        #region SaveMasterTreeData
        /// <summary>
        /// Calls the pCore_SaveMasterTreeData procedure inside m_Trans to place a master under its
        /// parent in the tree. It returns the procedure's error message, or the exception message,
        /// and an empty string on success.
        /// </summary>
        private String SaveMasterTreeData(int iMasterId, int iParentId,int iMasterTypeId,int []arrTreeIds,int iSelectedTreeId)
        {
            string strRes = "";

            try
            {
                // MasterCommon is used here only to build the input/output parameters below.
                MasterCommon mc = new MasterCommon(m_iCompanyId);

                int iErrorNo = 0;

                DbCommand dbCommand = m_db.GetStoredProcCommand("pCore_SaveMasterTreeData");
                m_db.AddInParameter(dbCommand, "@iMasterId", DbType.Int32, iMasterId);
                m_db.AddInParameter(dbCommand, "@iParentId", DbType.Int32, iParentId);
                m_db.AddInParameter(dbCommand, "@iMasterTypeId", DbType.Int32, iMasterTypeId);
                // The tree ids array is flattened into a single string parameter by
                // GetSelectedRowsValues.
                m_db.AddInParameter(dbCommand, "@sTreeids", DbType.String, GetSelectedRowsValues(arrTreeIds));
                m_db.AddInParameter(dbCommand, "@iSelectedTreeId", DbType.String, iSelectedTreeId);
                // Both error parameters are InputOutput and start as 0 and "". The procedure
                // reports problems by overwriting them.
                dbCommand.Parameters.Add(mc.AddOutParameter("@iErrorNo", DbType.Int16, iErrorNo, ParameterDirection.InputOutput));
                dbCommand.Parameters.Add(mc.AddOutParameter("@sErrorMsg", DbType.String, "", ParameterDirection.InputOutput));
                dbCommand.CommandTimeout = 0;
                m_db.ExecuteNonQuery(dbCommand, m_Trans);

                iErrorNo = Convert.ToInt32(m_db.GetParameterValue(dbCommand, "@iErrorNo"));
                // Only the message decides the outcome: a non-empty @sErrorMsg is returned as the
                // error, whatever @iErrorNo holds.
                strRes = m_db.GetParameterValue(dbCommand, "@sErrorMsg").ToString();

                if (strRes.Length > 0)
                {
                    return strRes;
                }
            }
            catch (Exception Ex)
            {
                // Failures are logged to a company-specific file named from strCompCode plus
                // "MasterLogBC.txt", recording the procedure name and the message.
                FConvert.LogFile(string.Format("{0}MasterLogBC.txt", strCompCode), string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Exception-:{2}", System.DateTime.Now,
                    "pCore_SaveMasterTreeData", Ex.Message));

                return strRes = Ex.Message;
            }

            return strRes;
        }
        #endregion

        /// <summary>
        /// Maps a runtime value to a DbType by testing its type in order. null and unlisted types
        /// fall through to String.
        /// </summary>
        private DbType GetDataTypeName(object obj)
        {
            if (obj is System.String)
                return DbType.String;

            if (obj is System.Decimal)   
                return DbType.Decimal;   

            if (obj is System.Double)    
                return DbType.Double;    

            if (obj is System.Int32)    
                return DbType.Int32; 
   
            // Int16 values are sent as Int32.
            if (obj is System.Int16)    
                return DbType.Int32;   

            if (obj is System.Int32)    
                return DbType.Int32;     

            if (obj is System.Int64)     
                return DbType.Int64;   
  
            if (obj is System.Byte[])    
                return DbType.Binary; 

            if (obj is System.Byte)    
                return DbType.Byte;

            if (obj is System.Boolean)    
                return DbType.Boolean;
          

            // Anything not matched above, including null (for which every "is" test is false), is
            // treated as a string.
            return DbType.String;             
        }
        /// <summary>
        /// Gets the System.Data.DbType from the PropertyDataTypeId passsed.
        /// </summary>
        /// <param name="iDataTypeId"></param>
        /// <returns></returns>
        private DbType GetDataType(int iDataTypeId)
        {
            // The integer is cast to MasterDataType, and a cast like that does not throw, so ids
            // with no named case reach default.
            try
            {
                switch ((MasterDataType)iDataTypeId)
                {
                    // Counter and ServerDate values are 64-bit, which fits the Int64 timestamps
                    // written for date fields.
                    case MasterDataType.Counter: //Int64
                        return DbType.Int64;
                    case MasterDataType.Check: //Boolean
                        return DbType.Boolean;
                    case MasterDataType.Combo:
                    case MasterDataType.MSFlexGrid:
                    case MasterDataType.Links:
                    case MasterDataType.MasterId:
                    case MasterDataType.ControlMasterId://int32
                        return DbType.Int32;
                    case MasterDataType.ServerDate:
                        return DbType.Int64;
                    // The two OLE types are the only ones mapped to Binary. InsertHeaderData
                    // relies on that to choose the MongoDB and Google Drive storage branches.
                    case MasterDataType.OLEDocumentViewer:
                    case MasterDataType.OLEWindowsMessenger:
                        return DbType.Binary;
                    case MasterDataType.MasterImage:
                        return DbType.Int32;
                    case MasterDataType.Number:
                        return DbType.Double;
                    case MasterDataType.String:
                        return DbType.Int32;
                    case MasterDataType.MasterTypeImage:
                        return DbType.Int32;
                    case MasterDataType.Text:
                        return DbType.Int32;
                    case MasterDataType.Text128://Varchar
                        return DbType.String;
                    case MasterDataType.Number0:
                        return DbType.String;
                    case MasterDataType.TextSmallDate:
                        return DbType.String;
                    // Any id not listed, including those absent from the enum, is bound as a
                    // string.
                    default:
                        return DbType.String;
                }
            }
            catch (Exception Ex)
            {
                // Logs to the import log and falls back to String, so a parameter is still
                // created.
                FConvert.LogFile(strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}",
                System.DateTime.Now, MethodBase.GetCurrentMethod().Name, "Errro: " + Ex.ToString()));
                return DbType.String;
            }

        }


        #region  InsertHeaderData
        /// <summary>
        /// To Insert the Header data as old method
        /// </summary>
        /// <param name="iMasterDataLoop"></param>
        /// <param name="objMasterDataInfo"></param>
        /// <param name="iMasterId"></param>
        /// <returns></returns>
        private string InsertHeaderData(int iMasterDataLoop, MasterDataInfo objMasterDataInfo, int iMasterId,int iCompanyId ,int UserId)
        {
            
            #region new code for Multiple Attributes method
            // bEnableMongo is a class field, set here for each call and read again in the
            // binary-field branch below.
            string checkMongo = ""; bEnableMongo = IsMongoEnabled(iCompanyId, ref checkMongo);
            // In update mode the audit trail is written before anything is deleted. If it fails,
            // its message is returned and the table is left untouched.
            if (m_bUpdateMode)
            {
                // The audit call and the MongoDB setup run outside the try block, so exceptions
                // from them propagate to the caller instead of being logged here.
                String strAudit = SaveHeaderAuditTrial(iMasterDataLoop, objMasterDataInfo, iMasterId, iCompanyId , UserId);
                if (strAudit.Length > 0)
                {
                    return strAudit;
                }
            }
            sCompanyCodeforMongo = FConvert.CompanyCodeFromId(iCompanyId);
            string strmsg = "";
            // A MongoDB constructor error is returned in strmsg rather than thrown. It is checked
            // only when a binary field is actually reached.
            FMongoDb objMongo = new FMongoDb(sCompanyCodeforMongo, ref strmsg);
            StringBuilder strQueryBuilder = new StringBuilder();
            StringBuilder strFieldNamePart = new StringBuilder();
            StringBuilder strValuePart = new StringBuilder();
            try
            {
                DbCommand dbCommand = null;
               dbCommand = m_db.DbProviderFactory.CreateCommand();
                dbCommand.CommandType = CommandType.Text;
                List<Common.DataStructs.IdNamePair> lstImages = new List<Common.DataStructs.IdNamePair>();
                // With MongoDB enabled, the document keys stored in the OLE columns are read
                // before the rows are deleted. The old key can then be reused or removed when the
                // new value is written.
                if (bEnableMongo)
                {
                    
                    // Only OLEDocumentViewer and OLEWindowsMessenger fields hold document keys,
                    // matching the Binary mapping in GetDataType.
                    string[] byteFields =
                        objMasterDataInfo.MasterData[iMasterDataLoop].FieldProperties
                        .Where(p => p.DataTypeId == (int)MasterDataType.OLEDocumentViewer || p.DataTypeId == (int)MasterDataType.OLEWindowsMessenger)
                        .Select(p => p.FieldName.ToString()).ToArray();
                    if (byteFields != null && byteFields.Length > 0)
                    {
                        string fieldNamesNew = string.Join(",", byteFields);
                        string Query = string.Format(string.Format("select {0} from {1} with (readuncommitted) where iMasterId={2}", fieldNamesNew, objMasterDataInfo.MasterData[iMasterDataLoop].TableName, iMasterId));
                        dbCommand = m_db.DbProviderFactory.CreateCommand();
                        dbCommand.CommandText = Query;
                        dbCommand.CommandTimeout = 0;
                        // The reader runs without m_Trans. Every row for this master adds one
                        // Name/Tag pair per byte field, where Tag is the stored key and "" for
                        // DBNull.
                        System.Data.IDataReader dataReader = m_db.ExecuteReader(dbCommand);
                        while (dataReader.Read())
                        {
                            for (int iFieldNamesLoop = 0; iFieldNamesLoop < byteFields.Length; iFieldNamesLoop++)
                            {
                                lstImages.Add(new Common.DataStructs.IdNamePair() { Name = byteFields[iFieldNamesLoop], Tag = Convert.ToString(dataReader[byteFields[iFieldNamesLoop]]) });
                            }
                        }
                        // The reader is closed before the delete reuses dbCommand on the
                        // transaction.
                        dataReader.Close();
                    }

                }
                // The header is rewritten by deleting every row for this master in the table, then
                // inserting one row per FormData entry.
                string strBLDelete = string.Format("Delete from {0} where iMasterId= {1} ", objMasterDataInfo.MasterData[iMasterDataLoop].TableName, iMasterId);
                dbCommand.CommandText = strBLDelete;
                dbCommand.CommandTimeout = 0;
                m_db.ExecuteNonQuery(dbCommand, m_Trans);
                for (int FormDataLoop = 0; FormDataLoop <objMasterDataInfo.MasterData[iMasterDataLoop].FormData.Length; FormDataLoop++) 
                {
                    #region header Data

                    // Fresh builders and a fresh command are created per row, so columns and
                    // parameters from the previous row do not carry over.
                    strQueryBuilder = new StringBuilder();
                     strFieldNamePart = new StringBuilder();
                     strValuePart = new StringBuilder();

                dbCommand = m_db.DbProviderFactory.CreateCommand();
                  dbCommand.CommandType = CommandType.Text;


                strQueryBuilder.Append(string.Format("INSERT INTO {0} (", objMasterDataInfo.MasterData[iMasterDataLoop].TableName));//Form the Insert query.

                // iCount numbers only the fields that are included, so the placeholders run
                // @Param0, @Param1, … without gaps.
                int iCount = 0;
                // Unlike the insert path, iMasterId is kept as a column here and only DataTypeId
                // 11 fields are skipped.
                for (int iFieldNamesLoop = 0; iFieldNamesLoop < objMasterDataInfo.MasterData[iMasterDataLoop].FieldProperties.Length; iFieldNamesLoop++)
                {

                        //Insert the data the master table only if the field is not a information field.   
                        if (objMasterDataInfo.MasterData[iMasterDataLoop].FieldProperties[iFieldNamesLoop].DataTypeId == 11)
                        {
                        }
                        else {
                        strFieldNamePart.Append(objMasterDataInfo.MasterData[iMasterDataLoop].FieldProperties[iFieldNamesLoop].FieldName.ToString());
                        strFieldNamePart.Append(",");
                        strValuePart.Append(string.Format("@Param{0} ,", iCount));

                        // The iMasterId column is bound to the method's argument, not to the value
                        // in the form row.
                        if (string.Compare(objMasterDataInfo.MasterData[iMasterDataLoop].FieldProperties[iFieldNamesLoop].FieldName.ToString(), "iMasterId") == 0)
                        {
                            m_db.AddInParameter(dbCommand, string.Format("@Param{0}", iCount), DbType.Int32, iMasterId);
                        }
                        else
                        {
                            DbType eDbType = GetDataType(objMasterDataInfo.MasterData[iMasterDataLoop].FieldProperties[iFieldNamesLoop].DataTypeId);
                            Object obj = ((object[][])objMasterDataInfo.MasterData[iMasterDataLoop].FormData[FormDataLoop].ObjData)[FormDataLoop][iFieldNamesLoop];
                            // Values of DataTypeId 0 are converted to a trimmed string; null
                            // becomes "".
                            if (objMasterDataInfo.MasterData[iMasterDataLoop].FieldProperties[iFieldNamesLoop].DataTypeId == 0)
                            {
                                obj = Convert.ToString(obj).Trim();
                            }
                            // For numeric types an empty value is bound as 0 rather than an empty
                            // string. For example, "" for a Double field is stored as 0.
                            if (eDbType == DbType.Int16 || eDbType == DbType.Int32 || eDbType == DbType.Int64 || eDbType == DbType.Decimal || eDbType == DbType.Double || eDbType == DbType.Single)
                            {
                                if (Convert.ToString(obj) == string.Empty)
                                    m_db.AddInParameter(dbCommand, string.Format("@Param{0}", iCount), eDbType, 0);
                                else
                                    m_db.AddInParameter(dbCommand, string.Format("@Param{0}", iCount), eDbType, obj);
                            }
                            else if (eDbType == DbType.Binary && bEnableMongo)
                            {
                                // If the MongoDB connection failed, the method returns that
                                // message, after the existing rows have already been deleted under
                                // m_Trans.
                                if (strmsg.Length > 0)
                                {
                                    return strmsg;
                                }
                                string fieldNameMongo = "";
                                // This finds the key previously stored for this field, if any, in
                                // the pairs read before the delete.
                                if (lstImages?.Count > 0 && lstImages.Where(p => p.Name == objMasterDataInfo.MasterData[iMasterDataLoop].FieldProperties[iFieldNamesLoop].FieldName).Count() > 0)
                                    fieldNameMongo = Convert.ToString(lstImages.Where(p => p.Name == objMasterDataInfo.MasterData[iMasterDataLoop].FieldProperties[iFieldNamesLoop].FieldName).FirstOrDefault().Tag);
                                // A one-byte array together with an existing key means the
                                // document was cleared: the MongoDB document is deleted and the
                                // column is set to "".
                                if (((byte[])obj).Length == 1 && fieldNameMongo.Length > 0)
                                {
                                    objMongo.DeleteDocFromMongo(fieldNameMongo);
                                    m_db.AddInParameter(dbCommand, string.Format("@Param{0}", iCount), DbType.String, "");
                                }
                                else
                                {
                                    // Only arrays longer than one byte are saved. The new key
                                    // returned by SaveDocToMongo, which also receives the old key,
                                    // becomes the column value; otherwise the old key or "" is
                                    // kept.
                                    if (((byte[])obj).Length > 1)
                                    {
                                        // The file name is read from the field that follows the
                                        // binary field in the form row, so that field must exist.
                                        string fileName = Convert.ToString(((object[][])objMasterDataInfo.MasterData[iMasterDataLoop].FormData[FormDataLoop].ObjData)[FormDataLoop][iFieldNamesLoop + 1]);
                                        string strMetaData = "TableName=" + objMasterDataInfo.MasterData[iMasterDataLoop].TableName + "; FieldName=" + objMasterDataInfo.MasterData[iMasterDataLoop].FieldProperties[iFieldNamesLoop].FieldName + "; FileName=" + fileName;
                                        fieldNameMongo = objMongo.SaveDocToMongo((byte[])obj, strMetaData, fieldNameMongo);
                                    }
                                    m_db.AddInParameter(dbCommand, string.Format("@Param{0}", iCount), DbType.String, fieldNameMongo);
                                }
                            }
                            else if (eDbType == DbType.Binary && bGoogleDriveEnable)
                            {
                                // This branch is reached only when MongoDB is disabled and Google
                                // Drive storage is enabled.
                                GoogleDriveFilesRepository googleDriveUploader = new GoogleDriveFilesRepository();
                                if (strmsg.Length > 0)
                                {
                                    return strmsg;
                                }
                                string fieldNameMongo = "";
                                if (lstImages?.Count > 0 && lstImages.Where(p => p.Name == objMasterDataInfo.MasterData[iMasterDataLoop].FieldProperties[iFieldNamesLoop].FieldName).Count() > 0)
                                    fieldNameMongo = Convert.ToString(lstImages.Where(p => p.Name == objMasterDataInfo.MasterData[iMasterDataLoop].FieldProperties[iFieldNamesLoop].FieldName).FirstOrDefault().Tag);
                                if (((byte[])obj).Length == 1 && fieldNameMongo.Length > 0)
                                {
                                    googleDriveUploader.DeleteFileFromGoogleDrive(fieldNameMongo, GoogleDriveUserName);
                                    m_db.AddInParameter(dbCommand, string.Format("@Param{0}", iCount), DbType.String, "");
                                }
                                else
                                {
                                    if (((byte[])obj).Length > 1)
                                    {
                                        // Only the file-name part of the next field's value is
                                        // used in the metadata.
                                        string fileName = Path.GetFileName(Convert.ToString(((object[][])objMasterDataInfo.MasterData[iMasterDataLoop].FormData[FormDataLoop].ObjData)[FormDataLoop][iFieldNamesLoop + 1]));
                                        string strMetaData = "TableName=" + objMasterDataInfo.MasterData[iMasterDataLoop].TableName + "; FieldName=" + objMasterDataInfo.MasterData[iMasterDataLoop].FieldProperties[iFieldNamesLoop].FieldName + "; FileName=" + fileName;
                                        // The upload source path is a temp file name with the
                                        // metadata text appended. The bytes are written there
                                        // before the upload.
                                        string fromPath = Path.GetTempFileName() + strMetaData;
                                        System.IO.File.WriteAllBytes(fromPath, (byte[])obj);
                                        // The identifier returned by the upload is what gets
                                        // stored in the column.
                                        fieldNameMongo = googleDriveUploader.UploadFileToGoogleDrive(strMetaData, fromPath, GoogleDriveUserName);
                                    }
                                    m_db.AddInParameter(dbCommand, string.Format("@Param{0}", iCount), DbType.String, fieldNameMongo);
                                }
                            }
                            else
                                m_db.AddInParameter(dbCommand, string.Format("@Param{0}", iCount), eDbType, obj);
                            }

                            if (objMasterDataInfo.MasterData[iMasterDataLoop].FieldProperties[iFieldNamesLoop].DataTypeId == (int)MasterDataType.OLEDocumentViewer ||
                            objMasterDataInfo.MasterData[iMasterDataLoop].FieldProperties[iFieldNamesLoop].DataTypeId == (int)MasterDataType.OLEWindowsMessenger)
                        {
                            
                        }

                        // The counter moves on only for included fields, keeping placeholder
                        // numbers aligned with the column list.
                        iCount++;
                        }
                }
                // The trailing commas are removed the same way as in InsertMainTableAttributes. An
                // empty field list throws here, and the catch reports it.
                strValuePart.Remove(strValuePart.Length - 1, 1);
                strFieldNamePart.Remove(strFieldNamePart.Length - 1, 1);
                strFieldNamePart.Append(" )");
                strQueryBuilder.Append(strFieldNamePart);
                strQueryBuilder.Append("VALUES (");
                strQueryBuilder.Append(strValuePart);
                strQueryBuilder.Append(")");
                dbCommand.CommandText = strQueryBuilder.ToString();

                dbCommand.CommandTimeout = 0;
                // Each row's insert runs on m_Trans, so it commits or rolls back together with the
                // delete above.
                m_db.ExecuteNonQuery(dbCommand, m_Trans);


                    #endregion
                
                }
            }
            catch (Exception Ex)
            {
                // Exceptions inside the try are logged with their full text to strImportLogBC, and
                // only the message is returned.
                FConvert.LogFile(strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}",
                System.DateTime.Now, MethodBase.GetCurrentMethod().Name, "Errro: " + Ex.ToString()));
                return Ex.Message;
            }
            // An empty result means the old rows were deleted and every form row was re-inserted.
            return "";

            #endregion
        }
        #endregion 
    }
}

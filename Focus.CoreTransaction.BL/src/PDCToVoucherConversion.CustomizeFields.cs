/*
 * Builds, saves and checks the column and master-access setup for the grid that converts
 * post-dated cheques into vouchers. GetPDCCustomizeFields merges a fixed list of columns,
 * voucher-type fields and master fields with rows saved in cCore_PDCGridCustomization for one
 * screen type, and returns them sorted by column index. SavePDCCustomizeFields replaces that
 * screen type's saved rows in one transaction, so the order the caller sends becomes the stored
 * column order. CheckRoleMasters is separate: it lists, per master type, the master ids a user may
 * use, from user-level and role-level restrictions.
 */
using System.Linq;
using System.Collections.Generic;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Focus.Common;
using Focus.CoreTransaction.BL;
using Focus.CoreTransaction.DataStructs;
using Focus.Masters.BL;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using Focus.RD.DataStructs;
using Focus.RD.BL;
using System.Data.Common;
using Focus.DatabaseFactory;
using Focus.Common.DataStructs;

namespace Focus.CoreTransaction.BL
{
    public partial class PDCToVoucherConversion : IPDCToVoucherConversion
    {
        #region Interface Methods
		#region GetPDCCustomizeFields
        /// <summary>
        /// Returns the candidate grid columns for one screen type, with Exist true for those that
        /// have a saved row. Failures do not throw: strErrorMsg gets the exception message and
        /// whatever was collected up to that point is still returned, sorted. On success
        /// strErrorMsg is set to empty.
        /// </summary>
        public PDCGridCustomization[] GetPDCCustomizeFields(GetGridCustomizationFields objGridCustomizationFields, int iCompanyId, ref string strErrorMsg, int iLanguageId)
        {

            Database objDbConfigDB = DatabaseWrapper.GetDatabase(iCompanyId);
            List<PDCGridCustomization> arrPDCGridFields = new List<PDCGridCustomization>();
            using (DbConnection objCon = objDbConfigDB.CreateConnection())
            {
                PDCGridCustomization objPDCGridCustomization = null;
                try
                {
                    System.Data.Common.DbCommand objCmd = null;
                    objCmd = objDbConfigDB.DbProviderFactory.CreateCommand();
                    objCmd.CommandType = System.Data.CommandType.Text;
                    string strActCommandText = "";
                    Focus.TranSettings.BL.VoucherWiz objVW = new VoucherWiz();
                    // Placeholder {0} is the screen type and {1} is the year id taken from the
                    // company, which picks the year-specific data, header and preference tables.
                    // The left join keeps every candidate field; bExist is 1 only when a saved row
                    // for this screen type matched by sFieldName. Rows come back in saved column
                    // order, and unmatched rows carry NULL index and width. Example for the amount
                    // columns: mAmount1 = -300 gives CreditAmt 0, DebitAmt 300, CreditAccount
                    // iBookNo and DebitAccount iCode; mAmount1 = 500 gives CreditAmt 500, DebitAmt
                    // 0 and the accounts swapped.
                    strActCommandText = string.Format(@" Select CAST( case isnull(cCore_PDCGridCustomization.sFieldName,'') 
                                                    when '' then 0 else 1 end as bit) bExist ,* from (
                                                                      Select 1 iFieldId, 'tCore_Data_{1}.iBodyId' as sInternalFieldName,'iBodyId' as sFieldName,'iBodyId' sHeaderText
                                                    union 
                                                    Select 2,'tCore_Header_{1}.sVoucherNo','sVoucherNo','Number'                                                   
                                                    union 
                                                    Select 3,'tCore_Header_{1}.iDueDate','iDueDate', 'Maturity Date'
                                                    union 
                                                    Select 4,'CASE WHEN mAmount1 < 0 THEN tCore_Data_{1}.iBookNo ELSE tCore_Data_{1}.iCode END ','CreditAccount','Credit Account'
                                                    union 
                                                    select 5,'mCore_Account.sName','CrAccount','CrAccount'
                                                    
                                                    union
                                                    Select 6,'case when mAmount1>0 then mAmount1 else 0 end','CreditAmt','Amount'
                                                    union 
                                                    Select 7,'ReassignedVNo','ReassignedVNo','ReassignedVNo'
                                                    union
                                                    Select 8,'case when mAmount1<0 then -(mAmount1) else 0 end ','DebitAmt','Debit Amount'
                                                    union 
                                                    Select 9,'CASE WHEN mAmount1 > 0 THEN tCore_Data_{1}.iBookNo ELSE tCore_Data_{1}.iCode END ','DebitAccount','Debit Account'
                                                    union
                                                    Select 10,'tCore_Data_{1}.iTransactionId ','iTransactionId','iTransactionId'
                                                    union
                                                    Select 11,'tCore_Data_{1}.bUpdateFA','UpdateFA','Update FA'   
                                                    union
                                                    select 12,'mCore_Account.sName','CustomerAccount','Customer Account'                                                   
                                                union 
                                                    Select 13,'tCore_Data_{1}.iFaTag ','iFaTag',sMasterName  
                                                    from cCore_PreferenceVal_{1}
                                                    inner join cCore_MasterDef on cCore_PreferenceVal_{1}.iValue= cCore_MasterDef.iMasterTypeId
                                                    where iCategory=0 and iFieldId=0
                                                    ) As FieldList
                                                    left join cCore_PDCGridCustomization on FieldList.sFieldName=cCore_PDCGridCustomization.sFieldName
                                                   and cCore_PDCGridCustomization.iScreenTypeId= {0} order by cCore_PDCGridCustomization.iColumnIndex
                                                                                 ", objGridCustomizationFields.iScreenTypeId, FConvert.GetYearId(iCompanyId));

                    

                    objCmd = objDbConfigDB.GetSqlStringCommand(strActCommandText);          //Command Object creation
                    IDataReader objReader = objDbConfigDB.ExecuteReader(objCmd);            //Execution the Datareader    
                    if (objReader != null)
                    {
                        while (objReader.Read())
                        {
                            objPDCGridCustomization = new PDCGridCustomization();
                            objPDCGridCustomization.iScreenTypeId = objGridCustomizationFields.iScreenTypeId;
                            objPDCGridCustomization.sFieldName = Convert.ToString(objReader["sFieldName"]);
                            objPDCGridCustomization.sHeaderText = Convert.ToString(objReader["sHeaderText"]);
                            objPDCGridCustomization.InternalFieldName = Convert.ToString(objReader["sInternalFieldName"]);
                            // bExist is produced as a bit by the CAST in the query, so this
                            // conversion reads it as a boolean directly.
                            objPDCGridCustomization.Exist = Convert.ToBoolean(objReader["bExist"]);
                            // Fields without a saved row have NULL width and index; those
                            // properties then keep the value the new object starts with.
                            if (objReader["iWidth"] != DBNull.Value)
                            {
                                objPDCGridCustomization.iWidth = Convert.ToInt32(objReader["iWidth"]);
                            }
                            if (objReader["iColumnIndex"] != DBNull.Value)
                            {
                                objPDCGridCustomization.iColumnIndex = Convert.ToInt32(objReader["iColumnIndex"]);
                            }

                            
                            arrPDCGridFields.Add(objPDCGridCustomization);
                        }
                    }
                    objReader.Close();
                    objCmd.Connection.Close();
                    string strTableName = string.Empty;
                    //get all phycial columns
                    var PhyicalVoucherType = GetPDCVoucherTypes(iCompanyId,FConvert.GetYearId(iCompanyId));
                    for (int iVT = 0; iVT < PhyicalVoucherType.Count(); iVT++)
                    {
                        // The 0 argument and language id are passed through to the voucher-field
                        // lookup, so captions come back in the requested language.
                        VWVoucherFields[] arrDocFields = objVW.GetDocFields(PhyicalVoucherType[iVT], iCompanyId, 0, iLanguageId);
                        // Kept for the second pass below: fields bound to a master type id above 2
                        // with field type 0, which get listed by their master name rather than by
                        // their own column.
                        VWVoucherFields[] arrTemp = arrDocFields.Where(p => p.iMasterTypeId > 2 && p.iVoucherFieldType == 0).ToArray();
                        // Selects fields whose iFieldId has at least one of four single bits set
                        // (2^24, 2^25, 2^26, 2^27) and whose data type id is not 12.
                        var arrMasters = arrDocFields.Where(p => 
                            ((p.iFieldId & 16777216) > 0 || (p.iFieldId & 33554432) > 0 || (p.iFieldId & 67108864) > 0 || (p.iFieldId & 134217728) > 0) &&
                            p.iDataTypeId != 12).ToArray();
                        for (int iVF = 0; iVF < arrMasters.Length; iVF++)
                        {
                            VWVoucherFields objVF = arrMasters.ElementAt(iVF);
                            // Duplicates are skipped by sFieldName, so a field shared by several
                            // voucher types, or already in the fixed list, appears once.
                            if (arrPDCGridFields.Where(p => p.sFieldName == objVF.sFieldName).Count() <= 0)
                            {
                                // Both branches produce the same prefix, so body and header fields
                                // alike are read from the year's vCore_TranData view.
                                if (objVF.bBody)
                                {
                                    strTableName = string.Format("vCore_TranData_{0}.", FConvert.GetYearId(iCompanyId));
                                }
                                else
                                {
                                    strTableName = string.Format("vCore_TranData_{0}.", FConvert.GetYearId(iCompanyId));
                                }
                                // Added fields get index 0, so after the final stable sort they
                                // come before saved columns with higher indexes, in the order they
                                // were added.
                                int iFieldIndex = 0;

                                arrPDCGridFields.Add(new PDCGridCustomization()
                                {
                                    Exist = false,
                                    iFieldId = objVF.iFieldId,
                                    InternalFieldName = strTableName + objVF.sFieldName,
                                    sFieldName = objVF.sFieldName,
                                    sHeaderText = objVF.sCaption,
                                    DataType = (int)objVF.iDataTypeId,
                                    iColumnIndex = iFieldIndex
                                });

                            }
                        }

                        arrMasters = arrTemp;
                                
                         for (int iVF = 0; iVF < arrTemp.Length; iVF++)
                         {
                             VWVoucherFields objVF = arrTemp[iVF];
                             MasterCommon objMs = new MasterCommon();
                             // The caption is used both as the new column's field name and as the
                             // alias in its SQL expression, which is why it also takes part in the
                             // duplicate check.
                             string strMasterTypeCaption = objMs.GetMasterCaptionByMasterTypeId(objVF.iMasterTypeId, iCompanyId, ref strErrorMsg);
                             // A master field is skipped when its field name already matches a
                             // field name or header text, or when its master caption is already
                             // used as a field name.
                             if (arrPDCGridFields.Where(p => p.sFieldName == objVF.sFieldName || p.sHeaderText == objVF.sFieldName || p.sFieldName == strMasterTypeCaption).Count() <= 0)
                             {
                                 string strMasterTypeName = objMs.GetMasterNameByMasterTypeId(objVF.iMasterTypeId, iCompanyId, ref strErrorMsg);
                                 // The expression reads the master's sName column and is aliased
                                 // with the caption, for example "MasterTable.sName Caption".
                                 strTableName = string.Format("{0}.sName", strMasterTypeName);
                                 int iFieldIndex = 0;
                                 arrPDCGridFields.Add(new PDCGridCustomization()
                                 {
                                     Exist = false,
                                     iFieldId = objVF.iFieldId,
                                     InternalFieldName = strTableName +" "+ strMasterTypeCaption,
                                     sFieldName = strMasterTypeCaption ,
                                     sHeaderText = objVF.sCaption,
                                     DataType = (int)objVF.iDataTypeId,
                                     iColumnIndex = iFieldIndex
                                 });

                             }
                         }
                    }
                    



                    //get exttra fields from the screen and then arrange the physical columns and the master columns
                    if (arrPDCGridFields != null && arrPDCGridFields.Count > 0)
                    {
                        IDataReader sqlReaderExtraFileds;
                        StringBuilder strBuilder = new StringBuilder();
                        // Looks up saved settings only for fields the first query did not mark as
                        // existing, that is those added from voucher types and masters. Field
                        // names go in as numbered parameters @sFieldName0, @sFieldName1 and so on.
                        strBuilder.Append(string.Format(@"SELECT  iScreenTypeId, sFieldName, sHeaderText, iWidth, iColumnIndex 
                                                        FROM cCore_PDCGridCustomization where iScreenTypeId={0} and sFieldName in (", objGridCustomizationFields.iScreenTypeId));
                        bool bFirstRecord = true;
                        // If every column already exists, this array is empty and the list
                        // holds only NULL, so the query runs and returns no rows.
                        string[] strArrayToString = arrPDCGridFields.Where(p => p.Exist == false).Select(p => p.sFieldName).ToArray();
                        int iParamIndex = 0;
                        foreach (string strItem in strArrayToString)
                        {
                            if (bFirstRecord == true)
                            {
                            strBuilder.Append(string.Format("@sFieldName{0}", iParamIndex));
                            }
                            else
                            {
                                strBuilder.Append(string.Format(",@sFieldName{0}", iParamIndex));
                            }
                            bFirstRecord = false;
                            iParamIndex++;
                        }
                        // With no names to look up, NULL fills the IN list so the SQL still
                        // parses.
                        if (bFirstRecord)
                        {
                            strBuilder.Append("NULL");
                        }
                        strBuilder.Append(")");
                        DbCommand objCmdExtraFields = objDbConfigDB.GetSqlStringCommand(strBuilder.ToString());
                        // The parameter numbering matches the placeholders written above, one per
                        // name in strArrayToString.
                        for (int iParam = 0; iParam < strArrayToString.Length; iParam++)
                        {
                            objDbConfigDB.AddInParameter(objCmdExtraFields, "@sFieldName" + iParam, DbType.String, strArrayToString[iParam] ?? string.Empty);
                        }
                        sqlReaderExtraFileds = objDbConfigDB.ExecuteReader(objCmdExtraFields);
                        while (sqlReaderExtraFileds.Read())
                        {
                            // Each saved row found is applied to the first field with the same
                            // name: that field is taken out, updated and added again at the end of
                            // the list.
                            if (arrPDCGridFields.FindAll(p => p.sFieldName == sqlReaderExtraFileds["sFieldName"].ToString()).Count >= 1)
                            {
                                PDCGridCustomization objPDCGridExtra = arrPDCGridFields.Where(p => p.sFieldName == sqlReaderExtraFileds["sFieldName"].ToString()).First();
                                arrPDCGridFields.Remove(arrPDCGridFields.Where(p => p.sFieldName == sqlReaderExtraFileds["sFieldName"].ToString()).First());
                                objPDCGridExtra.Exist = true;
                                // Unlike the first query, width and index are converted without a
                                // DBNull check here.
                                objPDCGridExtra.iWidth = Convert.ToInt32(sqlReaderExtraFileds["iWidth"]);
                                objPDCGridExtra.iColumnIndex = Convert.ToInt32(sqlReaderExtraFileds["iColumnIndex"]);
                                arrPDCGridFields.Add(objPDCGridExtra);
                            }
                        }
                        sqlReaderExtraFileds.Close();
                        sqlReaderExtraFileds.Dispose();
                    }
                    // Reached only when every step above succeeded; the catch below leaves the
                    // message instead.
                    strErrorMsg = "";

                }
                catch (Exception exp)
                {
                    strErrorMsg = exp.Message;
                }
                finally
                {
                    if (objCon.State == ConnectionState.Open)
                    {
                        objCon.Close();
                    }
                }
                // OrderBy is stable, so fields with equal iColumnIndex keep the order in which
                // they were added to the list.
                return arrPDCGridFields.OrderBy(p=>p.iColumnIndex).ToArray();
            }
        }
		#endregion

		#region SavePDCCustomizeFields
        /// <summary>
        /// Returns an empty string on success, otherwise the exception message after rolling back,
        /// so either all of the screen type's rows are replaced or none are.
        /// </summary>
        public string SavePDCCustomizeFields(SavePDCGridCustomization objSaveGridCustomization, int iCompanyId)
        {
            string strErrorMsg = string.Empty;
            Database objDbConfigDB = DatabaseWrapper.GetDatabase(iCompanyId);
            DbConnection objCnCompany = null;
            DbTransaction objTran = null;
            DbCommand objCmdInsert = null;
            objCmdInsert = objDbConfigDB.DbProviderFactory.CreateCommand();
            objCmdInsert.CommandType = System.Data.CommandType.Text;
            string strCommandText = "";
            using (objCnCompany = objDbConfigDB.CreateConnection())
            {
                try
                {
                    objCnCompany.Open();
                    // The delete and the batched inserts run on the same transaction, so readers
                    // never see a screen type with its old rows removed and the new ones half
                    // written.
                    objTran = objCnCompany.BeginTransaction();

                    // Every saved row for the screen type is removed before inserting, so columns
                    // left out of the new array no longer have saved settings.
                    string strCommandTextDelete = string.Format("Delete from cCore_PDCGridCustomization where iScreenTypeId='{0}'", objSaveGridCustomization.iScreenTypeId);

                    objCmdInsert.CommandText = strCommandTextDelete;
                    // This executes before any parameters are added; the same command object is
                    // then reused for the insert batch.
                    objDbConfigDB.ExecuteNonQuery(objCmdInsert, objTran);
                    
                    StringBuilder strConfigBuilder = new StringBuilder();                                                            
                    // Builds one batch of insert statements; each item's position in the array
                    // becomes its stored iColumnIndex, so item 0 is saved with index 0, item 1
                    // with index 1, and any index on the item itself is ignored.
                    for (int iGridCustomIndex = 0; iGridCustomIndex < objSaveGridCustomization.GridCustomization.Length; iGridCustomIndex++)
                    {
                        strCommandText = "";
                        // Screen type, width and index are written into the SQL as numbers, while
                        // field name and header text go in as parameters numbered by position,
                        // such as @sFieldName2 and @sHeaderText2 for the third item.
                        strCommandText=string.Format(@"insert into cCore_PDCGridCustomization
                                    (iScreenTypeId,sFieldName,sHeaderText,iWidth,iColumnIndex) 
                                    Values ({0},{1},{2},{3},{4}) ;"
                                        , objSaveGridCustomization.iScreenTypeId
                                        , "@sFieldName" + iGridCustomIndex
                                        , "@sHeaderText" + iGridCustomIndex
                                        , objSaveGridCustomization.GridCustomization[iGridCustomIndex].iWidth
                                        , iGridCustomIndex
                                          );
                        // Null names and headers are stored as empty strings.
                        objDbConfigDB.AddInParameter(objCmdInsert, "@sFieldName" + iGridCustomIndex, DbType.String, objSaveGridCustomization.GridCustomization[iGridCustomIndex].sFieldName ?? string.Empty);
                        objDbConfigDB.AddInParameter(objCmdInsert, "@sHeaderText" + iGridCustomIndex, DbType.String, objSaveGridCustomization.GridCustomization[iGridCustomIndex].sHeaderText ?? string.Empty);
                        strConfigBuilder.Append(strCommandText);

            }
                     // All inserts run as one command carrying every parameter added in the loop.
                     objCmdInsert.CommandText = strConfigBuilder.ToString();
                     objDbConfigDB.ExecuteNonQuery(objCmdInsert, objTran);
                    //Commit
                    objTran.Commit();

                }
                catch (Exception exp)
                {
                    // Undoes the delete as well, so the previous settings stay in place when any
                    // insert fails.
                    objTran.Rollback();
                    strErrorMsg = exp.Message;
                    return strErrorMsg;
                }
                finally
                {
                    //Connection close
                    if (objCnCompany != null && objCnCompany.State == ConnectionState.Open)
                    {
                        objCnCompany.Close();
                    }
                }

            }
            return strErrorMsg;
        }
		#endregion

        #endregion
        /// <summary>
        /// Lists, per master type, the comma-separated leaf master ids that a user is restricted
        /// to. For UserId 1 or lower nothing is queried: it returns null and leaves arrMasterField
        /// as it was. Otherwise arrMasterField is replaced with one entry per restriction row,
        /// naming that master's sName column and its field id.
        /// </summary>
        public List<Common.DataStructs.IdNamePair> CheckRoleMasters(int UserId, string strActionTypeFilter, ref List<FieldData> arrMasterField, Database objDb, int iCompId)
        {
            int iOuterIndex = 0;
            int iInnerIndex = 0;
            string strQry = null;
            FieldData objFieldData = null;
            List<string> lstMasterId = null;
            List<IdNamePair> lstMasters = null;
            List<IdNamePair> outLstAllowedMasters = null;
            System.Data.Common.DbCommand objDbCmd;
            IDataReader objResult = null;

            if (UserId > 1)
            {
                // User-level restrictions come first; role-level rows are added only for master
                // types that have no user-level restriction, so a user rule replaces the role
                // rules for that type. The alias sMasterName holds a view name built as "vr" plus
                // module, underscore and master name.
                strQry = string.Format(@"
                SELECT 'vr'+sModule+'_'+sMasterName[sMasterName],iMasterId,cCore_MasterDef.iMasterTypeId FROM 
                    mSec_UserMasterRestriction
                    JOIN cCore_MasterDef ON cCore_MasterDef.iMasterTypeId = mSec_UserMasterRestriction.iMasterTypeId
                    WHERE mSec_UserMasterRestriction.iUserId = {0}
                    UNION 
                SELECT 'vr'+sModule+'_'+sMasterName[sMasterName],iMasterId,cCore_MasterDef.iMasterTypeId FROM 
                mSec_RolesMasters
                JOIN mSec_RoleHeader ON mSec_RolesMasters.iRoleId = mSec_RoleHeader.iRoleId
                JOIN mSec_Users_Roles ON mSec_Users_Roles.iERPRole =  mSec_RoleHeader.iRoleId
                JOIN cCore_MasterDef ON cCore_MasterDef.iMasterTypeId = mSec_RolesMasters.iMasterTypeId
                WHERE iUserId = {0} and cCore_MasterDef.iMasterTypeId not in 
                (SELECT cCore_MasterDef.iMasterTypeId FROM 
                                    mSec_UserMasterRestriction
                                    JOIN cCore_MasterDef ON cCore_MasterDef.iMasterTypeId = mSec_UserMasterRestriction.iMasterTypeId
                                    WHERE mSec_UserMasterRestriction.iUserId = {0}
                )", UserId);
                string[] arrActionTypes = null;
                // The action types arrive comma-separated, become parameters @iActionType0,
                // @iActionType1 and so on, and are trimmed when bound. The AND is appended after
                // the subquery's closing parenthesis, so it joins the WHERE of the role-level
                // SELECT, the second part of the UNION.
                if (!string.IsNullOrEmpty(strActionTypeFilter))
                {
                    arrActionTypes = strActionTypeFilter.Split(',');
                    string[] arrActionTypeParams = new string[arrActionTypes.Length];
                    for (int iParam = 0; iParam < arrActionTypes.Length; iParam++)
                    {
                        arrActionTypeParams[iParam] = "@iActionType" + iParam;
                    }
                    strQry += string.Format(" AND iType IN ({0})", string.Join(",", arrActionTypeParams));
                }
                //Command Object creation & 
                objDbCmd = objDb.GetSqlStringCommand(strQry);
                if (arrActionTypes != null)
                {
                    for (int iParam = 0; iParam < arrActionTypes.Length; iParam++)
                    {
                        objDb.AddInParameter(objDbCmd, "@iActionType" + iParam, DbType.String, arrActionTypes[iParam].Trim());
                    }
                }
                //Execution the Datareader   
                objResult = objDb.ExecuteReader(objDbCmd);

                outLstAllowedMasters = new List<IdNamePair>();
                lstMasters = new List<IdNamePair>();
                while (objResult.Read())
                {
                    // Each pair holds the restricted master id as ID, the view name as Name and
                    // the master type id as Tag.
                    lstMasters.Add(new IdNamePair(Convert.ToInt32(objResult["iMasterId"]), Convert.ToString(objResult["sMasterName"]), Convert.ToInt32(objResult["iMasterTypeId"])));
                }
                objResult.Close();

                // Replaces whatever list the caller passed in.
                arrMasterField = new List<FieldData>();

                for (iOuterIndex = 0; iOuterIndex < lstMasters.Count; iOuterIndex++)
                {

                    // Finds the field id of the sName column in the main table of this master
                    // type; ExecuteScalar's first row is used, and Convert.ToInt32 turns a missing
                    // result into 0.
                    strQry = string.Format(@"SELECT iFieldId FROM cCore_MasterFields 
                        WHERE 
                        iTableId IN
                        (
	                        SELECT iTableId
	                        FROM cCore_MasterTables 
	                        JOIN cCore_MasterTabs ON cCore_MasterTabs.iTabId = cCore_MasterTables.iTabId
	                        JOIN cCore_MasterDef ON cCore_MasterDef.iMasterTypeId = cCore_MasterTabs.iMasterId
	                        WHERE  cCore_MasterDef.iMasterTypeId = {0}
	                        AND bMainTable = 1
                        ) 
                        and sFieldName = 'sName'", lstMasters[iOuterIndex].Tag);
                    //Command Object creation & 
                    objDbCmd = objDb.GetSqlStringCommand(strQry);
                    // One entry is added per restriction row, so a master type restricted by
                    // several ids gets the same field name several times.
                    objFieldData = new FieldData();
                    objFieldData.FieldName = string.Format("{0}.sName", lstMasters[iOuterIndex].Name);
                    objFieldData.FieldId = Convert.ToInt32(objDb.ExecuteScalar(objDbCmd));
                    arrMasterField.Add(objFieldData);

                    // Walks the tree with iTreeId 0 downward from the restricted id and keeps only
                    // non-group rows (bGroup 0). A leaf id returns itself; a group returns the
                    // leaves beneath it.
                    strQry = string.Format(@"WITH RecursionCTE (iMasterId, iParentId, bGroup)  AS  
                    (   SELECT iMasterId, iParentId, bGroup
                        FROM {0}
                        WHERE iMasterId = {1} AND iTreeId = 0
                        UNION ALL  
                        SELECT R1.iMasterId, R1.iParentId, R1.bGroup
                        FROM {0} AS R1
                        JOIN RecursionCTE AS R2 ON R1.iParentId = R2.iMasterId
                        WHERE R1.iTreeId = 0
                    )SELECT iMasterId  FROM RecursionCTE WHERE bGroup = 0 ", lstMasters[iOuterIndex].Name, lstMasters[iOuterIndex].ID);



                    objDbCmd = objDb.GetSqlStringCommand(strQry);
                    //Execution the Datareader   
                    objResult = objDb.ExecuteReader(objDbCmd);
                    lstMasterId = new List<string>();
                    while (objResult.Read())
                    {
                        lstMasterId.Add(Convert.ToString(objResult["iMasterId"]));
                    }
                    objResult.Close();

                    // When the walk finds no leaf, for example when the id is not in the view, the
                    // restricted id itself is used.
                    if (lstMasterId.Count == 0)
                    {
                        lstMasterId.Add(lstMasters[iOuterIndex].ID.ToString());
                    }

                    // ID is switched from the master id to the master type id only after the id
                    // has been used in the tree query and the fallback above; the merge below
                    // groups by master type.
                    lstMasters[iOuterIndex].ID = Convert.ToInt32(lstMasters[iOuterIndex].Tag);

                    // Merges by master type: example, restrictions on type 5 for group 10 (leaves
                    // 11 and 12) and leaf 20 give one entry with ID 5 and Tag "11,12,20".
                    for (iInnerIndex = 0; iInnerIndex < outLstAllowedMasters.Count; iInnerIndex++)
                    {
                        if (outLstAllowedMasters[iInnerIndex].ID == lstMasters[iOuterIndex].ID)
                        {
                            outLstAllowedMasters[iInnerIndex].Tag = string.Format("{0},{1}", outLstAllowedMasters[iInnerIndex].Tag, string.Join(",", lstMasterId.ToArray()));
                            break;
                        }
                    }
                    // The loop ran to the end without a match, so this master type gets a new
                    // entry whose Tag starts with these ids.
                    if (iInnerIndex >= outLstAllowedMasters.Count)
                    {
                        outLstAllowedMasters.Add(new IdNamePair(lstMasters[iOuterIndex].ID, lstMasters[iOuterIndex].Name, string.Join(",", lstMasterId.ToArray())));
                    }
                }
            }

            // Null when UserId is 1 or lower; otherwise a list that is empty when the user has no
            // restrictions.
            return outLstAllowedMasters;
        }


    }
}

/*
 * Stores and reads import/export mappings. Each mapping is a header row in mGST_ImpExpMapping that
 * ties a mapper type (0, 1 or 2, labelled Master, Transactions and Rate Master by the queries) to
 * a master or voucher type id. Detail rows in mGST_ImpExpMappingDetails pair a field with an Excel
 * column caption, a default and a mandatory flag. Saving either inserts a new header with its
 * details, or deletes and reinserts the details of an existing map; deleting a map removes the
 * details before the header. The lookup methods supply a mapping screen with the candidate masters
 * or vouchers, the existing maps, and the fields of the chosen master, voucher or price book. Most
 * methods build SQL by concatenation, run it through objBLReg, and report failure through an Error
 * code, an Error string or a fallback value rather than an exception.
 */
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using FControls;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;

namespace DradeVel.IXVEBEX
{
    public partial class DataImportExportW
    {
        /// <summary>
        /// Doubles every single quote so the value can sit inside a single-quoted SQL literal, e.g.
        /// it's becomes it''s. Null stays null, and C# concatenation then writes it as nothing, so
        /// the literal becomes ''.
        /// </summary>
        private static string EscapeSqlText(string sValue)
        {
            return sValue == null ? null : sValue.Replace("'", "''");
        }

        /// <summary>
        /// An iMapid of 0 creates a new header and its details; any other iMapid replaces the
        /// details of that map. On success only Status is set, and on failure Status is null and
        /// error carries code Err10. Entries whose sFFieldName is null or whitespace are skipped in
        /// both branches. Each insert is a separate GetExecute call, so the rows already written
        /// stay when a later call fails.
        /// </summary>
        public StatusDetails SaveImpExpMapping(int iCompanyId, int iMapid,int iMapperType,int iMasterTransId,List< ImpExpMappingDetails>lstMapping)
        {
            string sMasterName = string.Empty;
            StatusDetails objStatusDetails = new StatusDetails();
            Error objError = new Error();
            int iResult = 0;
            try
            {
                string sQuery = string.Empty;
                if (iMapid == 0)
                {
                    BL_General objBL_General = new BL_General();

                    // The value from get_max_id is used as it stands, both as the new header's
                    // iMapid and as the iMapid of every detail row inserted in this branch.
                    int maxMapId = objBL_General.get_max_id(iCompanyId, "iMapid", "mGST_ImpExpMapping");
                    sQuery = "INSERT INTO mGST_ImpExpMapping (iMapid,iMapperType,iMasterTransId)";
                    sQuery = sQuery + "VALUES(" + maxMapId + "," + iMapperType + "," + iMasterTransId + ")";
                    iResult = objBLReg.GetExecute(sQuery, ref sMasterName, iCompanyId);
                    // Details are written only after the header insert reports a positive result;
                    // otherwise the method returns Err10 and writes nothing more.
                    if (iResult > 0)
                    {
                        objStatusDetails.Status = "Added successfully!!.";
                        foreach (ImpExpMappingDetails item in lstMapping)
                        {
                            // Blank field names mark list entries that were left unmapped, and
                            // they produce no detail row.
                            if (!string.IsNullOrWhiteSpace(item.sFFieldName))
                            {
                                BL_General objBL_General1 = new BL_General();
                                // A new id is fetched for every detail row just before that row's
                                // insert, not once for the whole list.
                                int maxId = objBL_General1.get_max_id(iCompanyId, "iId", "mGST_ImpExpMappingDetails");
                               // The three text values are passed through EscapeSqlText because
                               // they sit inside quotes. The numeric values are concatenated as
                               // they are.
                               sQuery = "INSERT INTO mGST_ImpExpMappingDetails (iId,iMapid,iFFieldId,sFFieldName,sFFieldCaption,iFLinkMasterId,iFDatatype,sExcelFieldCaption,iHBSFM,iDefault,bMandatory) values("
                                   + maxId + "," + maxMapId + "," + item.iFFieldId + ",'" + EscapeSqlText(item.sFFieldName) + "','" + EscapeSqlText(item.sFFieldCaption) + "'," + item.iFLinkMasterId + "," + item.iFDatatype +
                                   ",'" + EscapeSqlText(item.sExcelFieldCaption) + "'," + item.iHBSFM + "," + item.iDefault + "," + item.bMandatory + ")";
                                // A detail insert that fails clears the success status and
                                // reports the save as failed.
                                iResult = objBLReg.GetExecute(sQuery, ref sMasterName, iCompanyId);
                                if (iResult <= 0)
                                {
                                    objStatusDetails.Status = null;
                                    objError.Code = "Err10";
                                    objError.Description = "Saving failed.";
                                    objStatusDetails.error = objError;
                                    return objStatusDetails;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Reached when the header insert returns zero or less; no detail rows have
                        // been attempted yet.
                        objError.Code = "Err10";
                        objError.Description = "Saving failed.";
                        objStatusDetails.error = objError;
                        return objStatusDetails;
                    }
                }
                else
                {
                    // Only the detail rows are replaced. The header row is not updated, so
                    // iMapperType and iMasterTransId have no effect in this branch.
                    sQuery = "delete from mGST_ImpExpMappingDetails where iMapid = " + iMapid;
                    iResult = objBLReg.GetExecute(sQuery, ref sMasterName, iCompanyId);
                    // GetExecute gives 1 when the delete ran, also when it removed no rows, and 0
                    // when it failed.
                    if (iResult > 0)
                    {
                        // Status is set before the details are reinserted; a failing insert below
                        // clears it again.
                        objStatusDetails.Status = "Updated successfully!!.";
                        foreach (ImpExpMappingDetails item in lstMapping)
                        {
                            if (!string.IsNullOrWhiteSpace(item.sFFieldName))
                            {
                                BL_General objBL_General = new BL_General();
                                int maxId = objBL_General.get_max_id(iCompanyId, "iId", "mGST_ImpExpMappingDetails");
                                // Same column list as the new-map insert, but keyed to the
                                // caller's iMapid instead of a freshly fetched header id.
                                sQuery = "INSERT INTO mGST_ImpExpMappingDetails (iId,iMapid,iFFieldId,sFFieldName,sFFieldCaption,iFLinkMasterId,iFDatatype,sExcelFieldCaption,iHBSFM,iDefault,bMandatory) values("
                                      + maxId + "," + iMapid + "," + item.iFFieldId + ",'" + EscapeSqlText(item.sFFieldName) + "','" + EscapeSqlText(item.sFFieldCaption) + "'," + item.iFLinkMasterId + ","
                                      + item.iFDatatype + ",'" + EscapeSqlText(item.sExcelFieldCaption) + "'," + item.iHBSFM + "," + item.iDefault + "," + item.bMandatory + ")";
                                // A detail insert that fails clears the success status and
                                // reports the update as failed.
                                iResult = objBLReg.GetExecute(sQuery, ref sMasterName, iCompanyId);
                                if (iResult <= 0)
                                {
                                    objStatusDetails.Status = null;
                                    objError.Code = "Err10";
                                    // The text differs from the insert branch ("Saving failed."),
                                    // so the caller can tell which path failed even though both
                                    // use Err10.
                                    objError.Description = "Updation failed.";
                                    objStatusDetails.error = objError;
                                    return objStatusDetails;
                                }
                            }
                        }
                    }
                    else
                    {
                        objError.Code = "Err10";
                        objError.Description = "Updation failed.";
                        objStatusDetails.error = objError;
                        return objStatusDetails;
                    }
                }
            }
            catch (Exception ex)
            {
                // Only Description is filled here; Code stays unset. If the exception came after
                // Status was set to a success text, that text is still in the result next to the
                // error.
                objError.Description = ex.Message;
                objStatusDetails.error = objError;
                return objStatusDetails;
            }
            return objStatusDetails;
        }

        /// <summary>
        /// Returns every header row with no filter on id. The query turns iMapperType into a label
        /// and resolves sMasterTransName: type 0 from cCore_MasterDef, type 1 from
        /// cCore_Vouchers_0, and type 2 becomes Seller Price Book when iMasterTransId is 1, else
        /// Buyer Price Book. Any other type gives null for both columns.
        /// </summary>
        public ClImpExpMappingList GetImpExpMapping(int iCompanyId)
        {
            string sMasterName = string.Empty;
            ClImpExpMappingList objImpExpMappingList = new ClImpExpMappingList();
            DataSet dsImpExpMaping = new DataSet();
            Error objError = new Error();
            string sQuery = string.Empty;
            try
            {
                // Both joins use the same iMasterTransId, and a row may match both tables; the
                // CASE picks the column by type. The left joins keep headers whose id matches
                // nothing, leaving the name null.
                sQuery = @"select iMapid,iMapperType,iMasterTransId,case when iMapperType = 0 then 'Master' when iMapperType = 1 then 'Transactions'  when iMapperType = 2 then 'Rate Master' end as sMapperType
                        , case when iMapperType = 0 then md.sMasterName when iMapperType = 1 then cv.sName when iMapperType = 2 then (case when (ie.iMasterTransId = 1) then 'Seller Price Book' else 'Buyer Price Book' end) end as sMasterTransName  from mGST_ImpExpMapping ie
                        left join cCore_MasterDef md on md.iMasterTypeId = ie.iMasterTransId
                        left join cCore_Vouchers_0 cv on cv.iVoucherType = ie.iMasterTransId";
                dsImpExpMaping = objBLReg.GetData(sQuery, ref sMasterName, iCompanyId);
                // A null dataset or one with no tables gives Err04; an empty first table gives
                // Err05. Mapping stays unset in both cases.
                if (dsImpExpMaping != null && dsImpExpMaping.Tables.Count > 0 )
                {
                    if (dsImpExpMaping.Tables[0].Rows.Count > 0)
                    {
                        objImpExpMappingList.Mapping = objBLGen.ConvertToList<ClImpExpMapping>(dsImpExpMaping);
                    }
                    else
                    {
                        objError.Code = "Err05";
                        objError.Description = "No records found.";
                        objImpExpMappingList.error = objError;
                        return objImpExpMappingList;
                    }
                }
                else
                {
                    objError.Code = "Err04";
                    objError.Description = "Database error.";
                    objImpExpMappingList.error = objError;
                    return objImpExpMappingList;
                }
            }
            catch (Exception ex)
            {
                objError.Description = ex.Message;
                objImpExpMappingList.error = objError;
                return objImpExpMappingList;
            }
            return objImpExpMappingList;
        }

        /// <summary>
        /// Same query and error scheme as GetImpExpMapping, limited to one iMapid. An id with no
        /// header row yields Err05 rather than an empty Mapping.
        /// </summary>
        public ClImpExpMappingList GetImpExpMappingByMapid(int iCompanyId,int iMapid)
        {
            string sMasterName = string.Empty;
            ClImpExpMappingList objImpExpMappingList = new ClImpExpMappingList();
            DataSet dsImpExpMaping = new DataSet();
            Error objError = new Error();
            string sQuery = string.Empty;
            try
            {
                sQuery = @"select iMapid,iMapperType,iMasterTransId,case when iMapperType = 0 then 'Master' when iMapperType = 1 then 'Transactions'  when iMapperType = 2 then 'Rate Master' end as sMapperType 
                        , case when iMapperType = 0 then md.sMasterName when iMapperType = 1 then cv.sName when iMapperType = 2 then (case when (ie.iMasterTransId = 1) then 'Seller Price Book' else 'Buyer Price Book' end) end as sMasterTransName  from mGST_ImpExpMapping ie
                        left join cCore_MasterDef md on md.iMasterTypeId = ie.iMasterTransId
                        left join cCore_Vouchers_0 cv on cv.iVoucherType = ie.iMasterTransId where iMapid="+ iMapid;
                dsImpExpMaping = objBLReg.GetData(sQuery, ref sMasterName, iCompanyId);
                if (dsImpExpMaping != null && dsImpExpMaping.Tables.Count > 0 )
                {
                    if (dsImpExpMaping.Tables[0].Rows.Count > 0)
                    {
                        objImpExpMappingList.Mapping = objBLGen.ConvertToList<ClImpExpMapping>(dsImpExpMaping);
                    }
                    else
                    {
                        objError.Code = "Err05";
                        objError.Description = "No records found.";
                        objImpExpMappingList.error = objError;
                        return objImpExpMappingList;
                    }
                }
                else
                {
                    objError.Code = "Err04";
                    objError.Description = "Database error.";
                    objImpExpMappingList.error = objError;
                    return objImpExpMappingList;
                }
            }
            catch (Exception ex)
            {
                objError.Description = ex.Message;
                objImpExpMappingList.error = objError;
                return objImpExpMappingList;
            }
            return objImpExpMappingList;
        }

        /// <summary>
        /// Success depends only on the batch's GetExecute result being positive. Any failure
        /// returns Err10 "Deletion failed.", or, on an exception, only its message with no code.
        /// </summary>
        public StatusDetails DeleteImpExpMapping(int iCompanyId, int iMapid)
        {
            string sMasterName = string.Empty;
            StatusDetails objStatusDetails = new StatusDetails();
            Error objError = new Error();
            int iResult = 0;
            try
            {
                // Both deletes go in one command, details first, so no detail row is left pointing
                // at a header that has already been removed.
                string sQuery = "delete from mGST_ImpExpMappingDetails where iMapid =" + iMapid + "; delete from mGST_ImpExpMapping where iMapid =" + iMapid + ";";
                iResult = objBLReg.GetExecute(sQuery, ref sMasterName, iCompanyId);
                if (iResult > 0)
                {
                    objStatusDetails.Status = "Mapping deleted successfully!!.";
                }
                else
                {
                    objError.Code = "Err10";
                    objError.Description = "Deletion failed.";
                    objStatusDetails.error = objError;
                    return objStatusDetails;
                }
            }
            catch (Exception ex)
            {
                objError.Description = ex.Message;
                objStatusDetails.error = objError;
                return objStatusDetails;
            }
            return objStatusDetails;
        }

        /// <summary>
        /// Returns the number of headers that already use this mapper type and master or
        /// transaction id. A result of 0 means the pair is free and above 0 means it is taken. -1
        /// means the check could not run: a null dataset, an empty first table, or any exception,
        /// for example the IndexOutOfRange thrown when the dataset has no tables.
        /// </summary>
        public int CheckImpExpDuplicatoin(int iCompanyId, int iMapperType, int iMasterTransId)
        {
            string sMastername = string.Empty;
            int iCount = -1;
            try
            {
                string sQuery = "select COUNT(*) from mGST_ImpExpMapping where iMapperType=" + iMapperType + " and iMasterTransId = " + Convert.ToInt32(iMasterTransId) + " ";
                DataSet dsMapping = objBLReg.GetData(sQuery, ref sMastername, iCompanyId);
                if (dsMapping != null)
                {
                    if (dsMapping.Tables[0].Rows.Count > 0)
                    {
                        iCount = Convert.ToInt32(dsMapping.Tables[0].Rows[0][0]);
                    }
                    else { return -1; }
                }
                else { return -1; }

                return iCount;
            }
            catch (Exception ex)
            {
               return -1;
            }
        }

        /// <summary>
        /// Returns the non-empty Excel captions of one map, aliased as Name. The != '' test also
        /// drops NULL captions, because a comparison with NULL is never true. A failure, no rows or
        /// any exception all give an empty list, since the catch discards the exception.
        /// </summary>
        public List<Focus.Common.DataStructs.IdNameTag> Get_ImpExpMappingExcelFields(int iCompanyId, int iMapid)
        {
            string sMasterName = string.Empty;
            List<Focus.Common.DataStructs.IdNameTag> lstExcelFields = new List<Focus.Common.DataStructs.IdNameTag>();
            DataSet dsExcelFields = new DataSet();
            string sQuery = string.Empty;
            try
            {
                sQuery = "select sExcelFieldCaption as Name from mGST_ImpExpMappingDetails where iMapid=" + iMapid + " and sExcelFieldCaption != '';";
                dsExcelFields = objBLReg.GetData(sQuery, ref sMasterName, iCompanyId);
                if (dsExcelFields != null)
                {
                    if (dsExcelFields.Tables.Count > 0)
                    {
                        if (dsExcelFields.Tables[0].Rows.Count > 0)
                        {
                            lstExcelFields = objBLGen.ConvertToList<Focus.Common.DataStructs.IdNameTag>(dsExcelFields);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return lstExcelFields;
        }

        /// <summary>
        /// Looks up the Excel caption mapped to one field name in one map and returns it. If
        /// several rows match, only the first row's value is used. It returns "" when there is no
        /// match, the dataset is null, or anything throws. The local objBLReg declared here hides
        /// the class-level field of the same name.
        /// </summary>
        public string GetMappedDocIsRunningSeries(int iCompanyId, int iMapid,string sFFieldName)
        {
            try
            {
                string sMastername = string.Empty;
                BL_Registry objBLReg = new BL_Registry();
                string sDocIsRunningSeries = string.Empty;
                string sQuery = "select sExcelFieldCaption as Name from mGST_ImpExpMappingDetails where iMapid=" + iMapid + " and sFFieldName = '" + EscapeSqlText(sFFieldName) + "';";
                DataSet dsExcelFields = objBLReg.GetData(sQuery, ref sMastername, iCompanyId);
                if (dsExcelFields != null)
                {
                    // Tables[0] is read without checking the table count, so a dataset with no
                    // tables throws and the catch returns "".
                    if (dsExcelFields.Tables[0].Rows.Count > 0)
                    {
                        sDocIsRunningSeries = Convert.ToString(dsExcelFields.Tables[0].Rows[0][0]);
                    }
                }
                return sDocIsRunningSeries;
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        /// <summary>
        /// Returns the iDefault of one mapped field as a string, e.g. a stored 5 becomes "5". A
        /// NULL value becomes "" because Convert.ToString turns DBNull into an empty string. A
        /// missing row, a null dataset and an exception also give "", so the caller cannot tell
        /// these cases apart.
        /// </summary>
        public string GetMappeddefaultValueByFieldName(int iCompanyId, int iMapid, string sFFieldName)
        {
            try
            {
                string sMastername = string.Empty;
                BL_Registry objBLReg = new BL_Registry();
                string iDefaultId = string.Empty;
                string sQuery = "select iDefault from mGST_ImpExpMappingDetails where iMapid=" + iMapid + " and sFFieldName = '" + EscapeSqlText(sFFieldName) + "';";
                DataSet dsExcelFields = objBLReg.GetData(sQuery, ref sMastername, iCompanyId);
                if (dsExcelFields != null)
                {
                    if (dsExcelFields.Tables[0].Rows.Count > 0)
                    {
                        iDefaultId = Convert.ToString(dsExcelFields.Tables[0].Rows[0][0]);
                    }
                }
                return iDefaultId;
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        /// <summary>
        /// Returns every column of every detail row of one map. It uses the same Err04/Err05 scheme
        /// as the header lookups, and MappedFields stays unset on either error.
        /// </summary>
        public ImpExpMappingDetailsList Get_ImpExpMappingFields(int iCompanyId, int iMapid)
        {
            string sMasterName = string.Empty;
            ImpExpMappingDetailsList objMapFieldsList= new ImpExpMappingDetailsList();
            DataSet dsMapFields = new DataSet();
            Error objError = new Error();
            string sQuery = string.Empty;
            try
            {
                sQuery = "select * from mGST_ImpExpMappingDetails where iMapid=" + iMapid + " ;";
                dsMapFields = objBLReg.GetData(sQuery, ref sMasterName, iCompanyId);
                if (dsMapFields != null && dsMapFields.Tables.Count > 0)
                {
                    if (dsMapFields.Tables[0].Rows.Count > 0)
                    {
                        objMapFieldsList.MappedFields = objBLGen.ConvertToList<ImpExpMappingDetails>(dsMapFields);
                    }
                    else
                    {
                        objError.Code = "Err05";
                        objError.Description = "No records found.";
                        objMapFieldsList.error = objError;
                        return objMapFieldsList;
                    }
                }
                else
                {
                    objError.Code = "Err04";
                    objError.Description = "Database error.";
                    objMapFieldsList.error = objError;
                    return objMapFieldsList;
                }
            }
            catch (Exception ex)
            {
                objError.Description = ex.Message;
                objMapFieldsList.error = objError;
                return objMapFieldsList;
            }
            return objMapFieldsList;
        }
        

        /// <summary>
        /// Lists the masters (rbmaster true) or vouchers (false) offered for mapping, as id/name
        /// pairs headed by a -1 placeholder. Both queries build, for each menu of role 1, a
        /// comma-separated list of its actions. That list combines profile rights with extra
        /// rights: bAdd = 1 adds a right and bAdd = 0 removes it through EXCEPT. The menu text,
        /// with underscores removed, is then matched to a master caption or a voucher name.
        /// </summary>
        public List<IdNamePair> GetLyteMastersOrTrans(bool rbmaster, int iCompID)
        {
            List<IdNamePair> lstItems = new List<IdNamePair>();
            string sMasterName = string.Empty;
            // The year id is computed outside the try, so an exception from GetYearId reaches the
            // caller instead of returning an empty list.
            int yearID = FConvert.GetYearId(iCompID);
            try
            {
                BL_Registry objBLReg = new BL_Registry();
                DataSet dsItems = null;

                if (rbmaster)
                {
                    // STUFF(..., 1, 2, '') strips the leading ", " that FOR XML PATH('') leaves on
                    // the joined action list. Because of "a.Action IS NOT NULL", a menu is kept
                    // only if at least one of actions 1 and 295 remains after the extra-right
                    // adjustments. Menu text "A_B" is compared as "AB" against
                    // cCore_MasterView.sCaption.
                    string sQuery = @"select m.iMasterId,m.sCaption from (
                    SELECT iRoleId, replace(sMenuText, '_', '')[MenuName],STUFF
                    (
	                    (
		                    SELECT ', ' + sAction FROM
		                    (
			                    SELECT DISTINCT ISNULL(sText,sAction)sAction 
			                    FROM mSec_RoleHeader
			                    JOIN mSec_RolesProfiles ON mSec_RolesProfiles.iRoleId = mSec_RoleHeader.iRoleId
			                    JOIN mSec_ProfileDetails ON mSec_RolesProfiles.iProfileId = mSec_ProfileDetails.iProfileId 
                                LEFT JOIN mSec_RolesExtraRights ON mSec_RolesExtraRights.iRoleId =  mSec_RolesProfiles.iRoleId
			                    JOIN mSec_Actions ON mSec_Actions.iActionId = mSec_ProfileDetails.iActionId OR mSec_Actions.iActionId = mSec_RolesExtraRights.iActionId 
                                JOIN 
			                    (
				                    SELECT iMenuId,iActionId FROM mSec_ProfileDetails 
				                    UNION
				                    SELECT iMenuId,iActionId FROM mSec_RolesExtraRights WHERE bAdd = 1
				                    EXCEPT
				                    SELECT iMenuId,iActionId FROM mSec_RolesExtraRights WHERE bAdd = 0
			                    )a ON a.iMenuId = mSec_ProfileDetails.iMenuId AND a.iActionId = mSec_Actions.iActionId
			                    WHERE mSec_ProfileDetails.iMenuId = Table1.iMenuId AND len(sAction) > 0  AND mSec_RoleHeader.iRoleId IN(1) 
								AND mSec_Actions.iActionId IN (1,295)
		                    )a 
		                    FOR XML PATH ('')
	                    ),1,2,''
                    )Action,sRoleName
                    FROM mCore_Menu Table1  
                    JOIN
                    (
	                    select distinct sRoleName, iMenuId,mSec_RoleHeader.iRoleId
	                    from mSec_RoleHeader
	                    JOIN mSec_RolesProfiles ON mSec_RolesProfiles.iRoleId = mSec_RoleHeader.iRoleId
	                    JOIN mSec_ProfileDetails ON mSec_RolesProfiles.iProfileId = mSec_ProfileDetails.iProfileId 
                    )Temp ON Temp.iMenuId = Table1.iMenuId WHERE sRoleName <> '' AND Table1.bGroup=0  
					AND Table1.iMenuGroupId IN (1000,220,221) 
					AND iRoleId = 1 --ORDER BY  sRoleName
				    )a join cCore_MasterView m on a.MenuName=m.sCaption 
					AND a.Action IS NOT NULL 
					ORDER BY m.iMasterId";
                    dsItems = objBLReg.GetData(sQuery, ref sMasterName, iCompID);
                }
                else
                {
                    // Vouchers are read from the year-specific table cCore_Vouchers_{yearID}, so
                    // the year decides which voucher names can match. This query has no Action IS
                    // NOT NULL condition, so a menu in these groups is matched whether or not its
                    // action list is empty.
                    string sQuery = @"select v.iVoucherType,v.sName from (
                    SELECT iRoleId, replace(sMenuText, '_', '')[MenuName],STUFF
                    (
	                    (
		                    SELECT ', ' + sAction FROM
		                    (
			                    SELECT DISTINCT ISNULL(sText,sAction)sAction 
			                    FROM mSec_RoleHeader
			                    JOIN mSec_RolesProfiles ON mSec_RolesProfiles.iRoleId = mSec_RoleHeader.iRoleId
			                    JOIN mSec_ProfileDetails ON mSec_RolesProfiles.iProfileId = mSec_ProfileDetails.iProfileId 
                                LEFT JOIN mSec_RolesExtraRights ON mSec_RolesExtraRights.iRoleId =  mSec_RolesProfiles.iRoleId
			                    JOIN mSec_Actions ON mSec_Actions.iActionId = mSec_ProfileDetails.iActionId OR mSec_Actions.iActionId = mSec_RolesExtraRights.iActionId 
                                JOIN 
			                    (
				                    SELECT iMenuId,iActionId FROM mSec_ProfileDetails 
				                    UNION
				                    SELECT iMenuId,iActionId FROM mSec_RolesExtraRights WHERE bAdd = 1
				                    EXCEPT
				                    SELECT iMenuId,iActionId FROM mSec_RolesExtraRights WHERE bAdd = 0
			                    )a ON a.iMenuId = mSec_ProfileDetails.iMenuId AND a.iActionId = mSec_Actions.iActionId
			                    WHERE mSec_ProfileDetails.iMenuId = Table1.iMenuId AND len(sAction) > 0  AND mSec_RoleHeader.iRoleId IN(1) 
								AND mSec_Actions.iActionId IN (1,295)
		                    )a 
		                    FOR XML PATH ('')
	                    ),1,2,''
                    )Action,sRoleName
                    FROM mCore_Menu Table1  
                    JOIN
                    (
	                    select distinct sRoleName, iMenuId,mSec_RoleHeader.iRoleId
	                    from mSec_RoleHeader
	                    JOIN mSec_RolesProfiles ON mSec_RolesProfiles.iRoleId = mSec_RoleHeader.iRoleId
	                    JOIN mSec_ProfileDetails ON mSec_RolesProfiles.iProfileId = mSec_ProfileDetails.iProfileId 
                    )Temp ON Temp.iMenuId = Table1.iMenuId WHERE sRoleName <> '' AND Table1.bGroup=0  
					AND Table1.iMenuGroupId IN (2001,2007,2014,2023,139,140,2033) 
					AND iRoleId = 1 
					)a join cCore_Vouchers_"+ yearID + @" v on a.MenuName=v.sName ORDER BY v.iVoucherOrder ";
                    dsItems = objBLReg.GetData(sQuery, ref sMasterName, iCompID);
                }

                if (dsItems != null)
                {
                    // The placeholder has ID -1 and an empty Name. After the sort by ID it comes
                    // before every item with a larger ID, and the query's own order (iMasterId or
                    // iVoucherOrder) is replaced by ID order.
                    List<IdNamePair> empty = new List<IdNamePair>();
                    empty.Add(new IdNamePair { ID = -1, Name =""});
                    lstItems = objBLGen.DsToList(dsItems).ToList();
                    lstItems = lstItems.Concat(empty).ToList();
                    lstItems = lstItems.OrderBy(x => x.ID).ToList();

                    return lstItems;
                }

                return lstItems;
            }
            catch (Exception exd)
            {
                // On an exception the method returns whatever lstItems holds at that point: the
                // empty list, or the converted list if the failure came later.
                return lstItems;
            }
        }

        /// <summary>
        /// Lists the existing maps of one mapper type as iMapid/name pairs, with the same -1
        /// placeholder and ID ordering as GetLyteMastersOrTrans. A type other than 0, 1 or 2 runs
        /// no query, leaves dsItems null, and returns an empty list without the placeholder.
        /// </summary>
        public List<IdNamePair> GetMappedMastersOrTrans(int iMapperType, int iCompID)
        {
            List<IdNamePair> lstItems = new List<IdNamePair>();
            string sMasterName = string.Empty;
            int yearID = FConvert.GetYearId(iCompID);
            try
            {
                BL_Registry objBLReg = new BL_Registry();
                DataSet dsItems = null;
                if (iMapperType == 0)
                {
                    // Names come from cCore_MasterDef for type 0 and from the fixed
                    // cCore_Vouchers_0 table for type 1, not from a year-specific voucher table.
                    string sQuery = @"select iMapid, case when iMapperType = 0 then md.sMasterName else cv.sName end as sMasterTransName  from mGST_ImpExpMapping ie
                        left join cCore_MasterDef md on md.iMasterTypeId = ie.iMasterTransId
                        left join cCore_Vouchers_0 cv on cv.iVoucherType = ie.iMasterTransId where iMapperType=0";
                    dsItems = objBLReg.GetData(sQuery, ref sMasterName, iCompID);
                }
                else if (iMapperType == 1)
                {
                    string sQuery = @"select iMapid, case when iMapperType = 0 then md.sMasterName else cv.sName end as sMasterTransName  from mGST_ImpExpMapping ie
                        left join cCore_MasterDef md on md.iMasterTypeId = ie.iMasterTransId
                        left join cCore_Vouchers_0 cv on cv.iVoucherType = ie.iMasterTransId where iMapperType=1";
                    dsItems = objBLReg.GetData(sQuery, ref sMasterName, iCompID);
                }
                else if (iMapperType == 2)
                {
                    // Price book maps have no joined name: iMasterTransId 1 is shown as Seller
                    // Price Book and any other value as Buyer Price Book.
                    string sQuery = @"select iMapid, case when iMasterTransId = 1 then 'Seller Price Book' else 'Buyer Price Book' end as sMasterTransName  from mGST_ImpExpMapping where iMapperType=2";
                    dsItems = objBLReg.GetData(sQuery, ref sMasterName, iCompID);
                }
               
                if (dsItems != null)
                {
                    List<IdNamePair> empty = new List<IdNamePair>();
                    empty.Add(new IdNamePair { ID = -1, Name = "" });
                   
                    lstItems = objBLGen.DsToList(dsItems).ToList();
                    lstItems = lstItems.Concat(empty).ToList();
                    lstItems = lstItems.OrderBy(x => x.ID).ToList();

                    return lstItems;
                }

                return lstItems;
            }
            catch (Exception exd)
            {
                return lstItems;
            }
        }
        /// <summary>
        /// Builds the field list for one master type (iMapperType 0), voucher type (1) or price
        /// book (2); problems are reported through Error. A negative id, such as the -1 placeholder
        /// from the list methods, returns an empty list at once without setting Error. A mapper
        /// type outside 0 to 2 also returns an empty list with Error untouched.
        /// </summary>
        public List<ClsVoucherFields> GetMasterOrTransFieldsData(int iMasterIdOrVoucherType, ref string Error, int iMapperType, int iCompID)
        {
            List<ClsVoucherFields> objVoucherFields = new List<ClsVoucherFields>();
            try
            {
                if (iMasterIdOrVoucherType < 0)
                {
                    return objVoucherFields;
                }

                if (iMapperType == 0)
                {
                    
                    Focus.Masters.DataStructs.FieldProperties[] MasID = null;
                    MasID = GetMasterFieldsByiMasterId(iCompID, Convert.ToInt32(iMasterIdOrVoucherType));
                    var i = 0;
                    if (MasID != null)
                    {
                        foreach (Focus.Masters.DataStructs.FieldProperties row in MasID)
                        {
                            // This field is always left out of the master field list, whatever its
                            // hidden or mandatory settings.
                            if (Convert.ToString(row.FieldName) == "iProductionLeadTime")
                            {
                                continue;
                            }
                            var iLinkMasterId = 0;
                            ClsVoucherFields objField = new ClsVoucherFields();
                            // Only fields with DataTypeId 12 get a linked master id, read through
                            // GetiFLinkMasterId; all others keep 0. A failed lookup also gives 0.
                            if (Convert.ToInt32(row.DataTypeId) == 12)
                            {
                                iLinkMasterId = this.GetiFLinkMasterId(Convert.ToInt32(row.FieldId), iCompID);
                            }
                            objField.iFieldId = Convert.ToInt32(row.FieldId);
                            objField.sFieldName = Convert.ToString(row.FieldName);
                            objField.sCaption = Convert.ToString(row.FieldCaption);
                            objField.iDataTypeId = Convert.ToInt32(row.DataTypeId);
                            objField.iLinkMasterId = iLinkMasterId;
                            objField.iHBSFM = -1;
                            string sMessage = string.Empty;
                            bool bMandatory = false;
                            // GetMasterFieldHidden returns the hidden flag and fills bMandatory
                            // through its ref argument. Hidden fields are dropped, and
                            // iProductType is always added as not mandatory, whatever that call
                            // reports.
                            bool isHidden = new BL_General().GetMasterFieldHidden(objField.iFieldId, ref bMandatory, ref sMessage);
                            if (!isHidden)
                            {
                                if ("iProductType" == Convert.ToString(row.FieldName))
                                {
                                    objField.bMandatory = false;
                                }
                                else
                                {
                                    objField.bMandatory = bMandatory;
                                }
                                objVoucherFields.Add(objField);
                            }
                            i += 1;
                        }
                    }
                    else
                    {
                        // A null field array ends the method with the fields collected so far,
                        // which is an empty list here.
                        Error = "Almeno 8 master fields are not found.";
                        return objVoucherFields;
                    }
                }
                else if (iMapperType == 1)
                {
                    
                    int ivouchertype = 0;
                    Focus.TranSettings.DataStructs.VWVoucherFields[] vouchers = null;
                    ivouchertype = Convert.ToInt32(iMasterIdOrVoucherType);
                    // The field array comes from GetVoucherFields. A second list, from
                    // GetVoucherFieldsByVoucherTypeFrmDb, supplies the iFieldPosition value for
                    // each field name, matched in the loop below.
                    vouchers = new BLPreferences().GetVoucherFields(iCompID, ivouchertype, ref Error);
                   
                    if (vouchers != null)
                    {
                        List<ClsVoucherFields> masterFields = new BLPreferences().GetVoucherFieldsByVoucherTypeFrmDb(iCompID, ivouchertype, ref Error);
                        // The check runs after the second call, so a non-empty Error at this point
                        // ends the method with an empty list even though the voucher fields were
                        // loaded.
                        if (!string.IsNullOrEmpty(Error))
                        {
                            return objVoucherFields;
                        }
                        int i = 0;
                        foreach (Focus.TranSettings.DataStructs.VWVoucherFields row in vouchers)
                        {
                            int iLinkMasterId = 0;
                            int iHBSFM = -1;
                            // A blank caption falls back to the field name, so the mapping screen
                            // never shows an empty label.
                            string sCaption = Convert.ToString(string.IsNullOrWhiteSpace(row.sCaption) ? row.sFieldName : row.sCaption);
                            // iHBSFM takes the iFieldPosition of the first entry with the same
                            // sFieldName; with no match it keeps -1.
                            List<ClsVoucherFields> objClsVoucherList = masterFields.Where(x => x.sFieldName == row.sFieldName).ToList();
                            if (objClsVoucherList.Count > 0)
                            {
                                iHBSFM = objClsVoucherList[0].iFieldPosition;
                            }
                            if (Convert.ToInt32(row.iDataTypeId) == 12)
                            {
                                  iLinkMasterId = row.iMasterTypeId;
                            }
                            // These field names always get iHBSFM 2, overriding the position found
                            // above. For example, Quantity with position 1 still ends up with 2.
                            if (row.sFieldName == "Item" || row.sFieldName == "Unit" || row.sFieldName == "ExchangeRate" || row.sFieldName == "Quantity" || row.sFieldName == "L-Purchases Orders"
                                || row.sFieldName == "L-Delivery Notes" || row.sFieldName == "Rate" || row.sFieldName == "Gross" || row.sFieldName == "RMA" || row.sFieldName == "Batch" || row.sFieldName == "Amount")
                            {
                                iHBSFM = 2;
                            }
                            // Hidden voucher fields are omitted. For DataTypeId 12, iLinkMasterId
                            // comes from the row's iMasterTypeId rather than from
                            // cCore_MasterFields as it does for masters.
                            if (!row.bHidden)
                            {
                                objVoucherFields.Add(new ClsVoucherFields()
                                {
                                    iFieldId = Convert.ToInt32(row.iFieldId),
                                    sFieldName = Convert.ToString(row.sFieldName),
                                    sCaption = Convert.ToString(sCaption),
                                    iDataTypeId = Convert.ToInt32(row.iDataTypeId),
                                    iLinkMasterId = Convert.ToInt32(iLinkMasterId),
                                    bMandatory = row.bMandatory,
                                    iHBSFM = iHBSFM
                                });
                            }
                            i += 1;
                        }
                    }
                    else
                    {
                        Error = "Almeno 8 voucher fields are not found.";
                        return objVoucherFields;
                    }
                }
                else if (iMapperType == 2)
                {
                    // Each price book header becomes a field whose id is sIndex converted to int,
                    // so a non-numeric sIndex throws and its message ends up in Error. Only
                    // ItemName, HSNSACCode and Val0 are mandatory. A null list from
                    // GetRateMasterFields makes the foreach throw, which is caught the same way.
                    List<PriceBookHeader> lstHeader = GetRateMasterFields(iCompID, iMasterIdOrVoucherType, ref Error);
                    foreach (PriceBookHeader objClPriceHader in lstHeader)
                    {
                        bool bMandatory = false;

                        if (objClPriceHader.sAPIName == "ItemName" || objClPriceHader.sAPIName == "HSNSACCode"
                            || objClPriceHader.sAPIName == "Val0" )
                        {
                            bMandatory = true;
                        }

                        objVoucherFields.Add(new ClsVoucherFields()
                        {
                            iFieldId = Convert.ToInt32(objClPriceHader.sIndex),
                            sFieldName = Convert.ToString(objClPriceHader.sAPIName),
                            sCaption = Convert.ToString(objClPriceHader.DisplayColumn),
                            bMandatory = bMandatory
                        });
                    }

                }
                return objVoucherFields;
            }
            catch (Exception Ex)
            {
                // Any exception leaves the message in Error and returns whatever fields were
                // collected before it.
                Error = Ex.Message.ToString();
                return objVoucherFields;
            }
        }

        /// <summary>
        /// Returns the iLinkMasterId of one master field, with ISNULL turning a NULL into 0. A
        /// missing row, a null dataset or an exception also return 0, so 0 means both "not linked"
        /// and "lookup failed".
        /// </summary>
        public int GetiFLinkMasterId(int FieldId, int iCompID)
        {
            try
            {
                string sMasterName = string.Empty;
                BL_Registry objBLReg = new BL_Registry();

                int iLinkMasterId = 0;

                DataSet ds = objBLReg.GetData("select ISNULL(iLinkMasterId,0)iLinkMasterId from cCore_MasterFields where iFieldId=" + FieldId, ref sMasterName, iCompID);

                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        iLinkMasterId = Convert.ToInt32(ds.Tables[0].Rows[0][0]);
                    }
                }
                return iLinkMasterId;
            }
            catch (Exception Ex)
            {
                return 0;
            }
        }

        /// <summary>
        /// The fields are loaded only when HttpRuntime.AppDomainAppId is non-null, that is, when
        /// running in an ASP.NET application domain; otherwise the method returns null, which
        /// GetMasterOrTransFieldsData reports through Error. The error text filled by
        /// GetMasterHeaderBodyFields stays local and is not passed back, and this method has no
        /// catch of its own.
        /// </summary>
        public Focus.Masters.DataStructs.FieldProperties[] GetMasterFieldsByiMasterId(int iCompId, int iMasterType)
        {
            string error = string.Empty;
            Focus.Masters.DataStructs.FieldProperties[] fields = null;
            if (HttpRuntime.AppDomainAppId != null)
            {
                Focus.Masters.BL.MasterGeneration masterGenBl = new Focus.Masters.BL.MasterGeneration(iCompId);
                fields = masterGenBl.GetMasterHeaderBodyFields(iMasterType, false, iCompId, ref error);
            }
            return fields;
        }
    }
}

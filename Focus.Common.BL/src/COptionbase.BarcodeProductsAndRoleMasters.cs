/*
 * Finds products from scanned barcode fields and works out which masters a user is limited to.
 * GetBarCodeProductId turns each barcode field into a LIKE or equality condition on the product
 * tables and returns each match's id, name, unit and batch. The other methods read the user's own
 * restrictions and role rights from the mSec_ tables, find a master type's view either from the
 * ProngHorn socket definition or from cCore_MasterDef, and use recursive SQL over iParentId to
 * expand the chosen masters down their trees. Results come back as SQL fragments, comma-separated
 * id lists or one MasterRights per master type, and each method opens its own database through
 * DatabaseWrapper or uses the one passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Focus.DataLayer;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using Focus.Common.DataStructs;
using Focus.RD.DataStructs;
using System.Data.OleDb;
using System.CodeDom.Compiler;
using Focus.Pronghorn.BL;

using Focus.Masters.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.DatabaseFactory;

namespace Focus.Common.BL
{
    public partial class COptionbase : IOptionbase
    {
        public IdNamePair[] GetBarCodeProductId(IdNamePair[] arrProductFields, int iCompanyId)
        {
            int iLoop = 0;
            bool bFlag = false;
            bool bSNFlag = false;
            int iBarcodeTag = 0;
            DbCommand objWTCmd = null;
            IDataReader objReader = null;
            List<IdNamePair> arrResult = null;
            IdNamePair objResult = null;
            IdValuePair objTag = null;
            string strSql = null;
            string strWhere = null;
            string strMatch = null;
            try
            {
                arrResult = new List<IdNamePair>();
                for (iLoop = 0; iLoop < arrProductFields.Length; iLoop++)
                {
                    strMatch = null;
                    // ID is cast through Byte before the switch, so only its low 8 bits choose the
                    // case.
                    switch ((BarCodeField)(Byte)arrProductFields[iLoop].ID)
                    {
                        case BarCodeField.ProductCode:
                            // bSNFlag records that a product code, id or name field has been seen,
                            // so a Batch field after one of them adds no condition, while a Batch
                            // field before them still does.
                            bSNFlag = true;
                            strMatch = String.Format(" LOWER(sCode) LIKE LOWER(@Tag{0} + '%')", iLoop);
                            break;
                        case BarCodeField.ProductId:
                            bSNFlag = true;
                            // iMasterId is compared as text, so it is matched by its leading
                            // digits, e.g. "12" also matches 120 and 1234.
                            strMatch = String.Format(" LOWER(iMasterId) LIKE LOWER(@Tag{0} + '%')", iLoop);
                            break;
                        case BarCodeField.ProductName:
                            bSNFlag = true;
                            strMatch = String.Format(" LOWER(sName) LIKE LOWER(@Tag{0} + '%')", iLoop);
                            break;
                        case BarCodeField.Batch:
                            if (bSNFlag)
                                break;
                            strMatch = String.Format(" LOWER(sBatch) LIKE LOWER(@Tag{0} + '%')", iLoop);
                            break;
                        // These fields add no condition, but they still get a parameter bound
                        // further down.
                        case BarCodeField.ExpireDate:
                            break;
                        case BarCodeField.ManufactorDate:
                            break;
                        case BarCodeField.Quantity:
                            break;
                        case BarCodeField.Unit:
                            break;
                        case BarCodeField.Serial:
                            break;
                        case BarCodeField.SerialFrom:
                            break;
                        case BarCodeField.SerialTo:
                            break;
                        case BarCodeField.Price:
                            break;
                        case BarCodeField.Currency:
                            break;
                        default:
                            // Any value not listed above is treated as a barcode and must equal
                            // the code or the barcode exactly. Only the first such field's index
                            // is kept in iBarcodeTag, and the barcode SELECT is built around it.
                            if (!bFlag)
                                iBarcodeTag = iLoop;
                            bFlag = true;
                            strMatch = String.Format(" (LOWER(sCode)=LOWER(@Tag{0}) OR LOWER(sBarcode)=LOWER(@Tag{0})) ", iLoop);
                            break;
                    }
                    // Conditions are joined with AND, e.g. a ProductCode "AB" at index 0 and a
                    // barcode at index 1 give " WHERE  LOWER(sCode) LIKE LOWER(@Tag0 + '%') AND
                    // (LOWER(sCode)=LOWER(@Tag1) OR LOWER(sBarcode)=LOWER(@Tag1)) ".
                    if (strMatch != null)
                    {
                        if (strWhere == null)
                            strWhere = " WHERE ";
                        else
                            strWhere += " AND ";
                        strWhere += strMatch;
                    }
                }
                // Rows with iStatus 5 are left out whether or not any field added a condition.
                if (strWhere != null && strWhere.Length > 0)
                {
                    strWhere += " AND iStatus <> 5";
                }
                else
                    strWhere = " Where iStatus <> 5";
                if (bFlag)
                {
                    // When a barcode field exists, unit and batch come from the classification row
                    // whose barcode equals it. Without such a row, the unit falls back to the
                    // product's default sales unit and the batch to an empty string.
                    strSql = @"SELECT distinct mCore_Product.iMasterId, mCore_Product.sName, 
                    ISNULL(case when LOWER(muCore_Product_Classification_Details.sBarcode) = LOWER(@Tag0) then muCore_Product_Classification_Details.iUnit else muCore_Product_Units.iDefaultSalesUnit end, 0)iUnit, 
                    ISNULL(case when LOWER(muCore_Product_Classification_Details.sBarcode) = LOWER(@Tag0) then muCore_Product_Classification_Details.sBatch  else '' end,'')sBatch
                    FROM mCore_Product JOIN muCore_Product_Units With (ReadUnCommitted) on muCore_Product_Units.iMasterId =  mCore_Product.iMasterId
                    LEFT JOIN muCore_Product_Classification_Details With (ReadUnCommitted) ON mCore_Product.iMasterId = muCore_Product_Classification_Details.iMasterId --AND muCore_Product_Classification_Details.iRowIndex = 0
                    AND LOWER(muCore_Product_Classification_Details.sBarcode)=LOWER(@Tag0)";
                    // The query is written against @Tag0 and renamed to the barcode field's index,
                    // e.g. with the barcode at index 2 every @Tag0 becomes @Tag2.
                    strSql = strSql.Replace("@Tag0", "@Tag" + iBarcodeTag);
                }
                else
                {
                    // Without a barcode field, unit and batch come from any classification row,
                    // and no DISTINCT is applied, so a product with several rows can be listed
                    // more than once.
                    strSql = @"SELECT mCore_Product.iMasterId, sName, ISNULL(muCore_Product_Classification_Details.iUnit,0)iUnit,ISNULL(muCore_Product_Classification_Details.sBatch,'')sBatch 
                    FROM mCore_Product 
                    LEFT JOIN muCore_Product_Classification_Details ON mCore_Product.iMasterId = muCore_Product_Classification_Details.iMasterId";
                }
                strSql += strWhere;
                if (strSql.Length > 0)
                {
                     Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);//get db instance based on iCompId
                     objWTCmd = objDb.GetSqlStringCommand(strSql);
                    // Every field gets a parameter, including those that added no condition. A
                    // null Tag is bound as an empty string by Convert.ToString.
                    for (iLoop = 0; iLoop < arrProductFields.Length; iLoop++)
                        objDb.AddInParameter(objWTCmd, "@Tag" + iLoop, DbType.String, Convert.ToString(arrProductFields[iLoop].Tag));
                    objReader = objDb.ExecuteReader(objWTCmd);
                    while (objReader.Read())
                    {
                        objResult = new IdNamePair();
                        objTag = new IdValuePair();
                        objResult.ID = Convert.ToInt32(objReader["iMasterId"]);
                        objResult.Name = Convert.ToString(objReader["sName"]);
                        objTag.ID = Convert.ToInt32(objReader["iUnit"]);
                        objTag.Value = Convert.ToString(objReader["sBatch"]);
                        objResult.Tag = objTag;
                        arrResult.Add(objResult);
                    }
                    objReader.Close();
                }
            }
            catch (Exception ex)
            {
                objResult = new IdNamePair();
                objResult.ID = -1;
                objResult.Name = ex.Message;
                arrResult.Add(objResult);
            }
            finally
            {
                // The connection is closed here only if the command still holds an open one.
                if ((objWTCmd != null) && (objWTCmd.Connection != null) && (objWTCmd.Connection.State != ConnectionState.Closed))
                {
                    objWTCmd.Connection.Close();
                }
            }
            return arrResult.ToArray();
        }
        /// <summary>
        /// Returns an OR chain of "a.iParentId = n" terms for iGroupId and every group below it in
        /// tree 0, plus any leaf that has no parent, e.g. rows 10 and 12 give " a.iParentId = 10 OR
        /// a.iParentId = 12". The result is an empty string when strMasterType is blank or no rows
        /// match. strMasterType must be a numeric master type id in text form.
        /// </summary>
        private string CheckGroupMasters(string strMasterType, bool IsMasterName, int iGroupId, int iEntryType, int iCoId)
        {
           
            string strSql2 = null;
            string strWhere = string.Empty;
            DbCommand objDbCommand = null;
            Database objDb = null;
            IDataReader objDataReader=null;
            StringBuilder strGroups = new StringBuilder("");
            if (strMasterType != null && strMasterType.Trim().Length > 0)
            {
                    objDb = DatabaseWrapper.GetDatabase(iCoId);//get db instance based on iCompId
                
                strWhere = String.Format("iMasterId = {0}", iGroupId);
                // For socket-enabled masters the view name comes from the ProngHorn definition;
                // otherwise cCore_MasterDef builds it as 'vm' + module + '_' + master name.
                if (ProngHorn.USESOCKET(iCoId) && ProngHorn.GetSocketFlag(iCoId).MastersEnabled)
                {
                    MasterDefRec objMast = ProngHorn.LoadMasterDefSocket(Convert.ToInt32(strMasterType), iCoId);
                    strMasterType = "v" + objMast.Table;
                }
                else
                {
                    strSql2 = String.Format("SELECT 'vm'+sModule+'_'+sMasterName FROM cCore_MasterDef WHERE iMasterTypeId={0}", Convert.ToInt32(strMasterType));
                    objDbCommand = objDb.GetSqlStringCommand(strSql2);
                    strMasterType = Convert.ToString(objDb.ExecuteScalar(objDbCommand));

                }

                // The CTE starts at iGroupId in tree 0 and walks down through children by
                // iParentId, keeping group rows and parentless leaves.
                strSql2 = string.Format(@"with RecursionCTE (iMasterId, iParentId, bGroup)
 									        as  
 									            (  
 										              select iMasterId, iParentId, bGroup
 										              from {1}
 										              where {0} and iTreeId = 0
 										              union all  
 										              select R1.iMasterId, R1.iParentId, R1.bGroup
 										              from {1} as R1
 										              join RecursionCTE as R2 on R1.iParentId = R2.iMasterId
 									            )  
 									            select iMasterId from RecursionCTE where bGroup = 1 or (bGroup = 0 and iParentId is null)", strWhere, strMasterType);

                objDbCommand = objDb.GetSqlStringCommand(strSql2);
                objDataReader = objDb.ExecuteReader(objDbCommand);
                int i = 0;
                while (objDataReader.Read())
                {
                    // i marks the first row, so "OR" only goes between terms.
                    strGroups.Append(string.Format( " {0} a.iParentId = {1}", (i == 0 ? "" : "OR"), Convert.ToInt32(objDataReader[0])));
                    i++;
                }
                objDataReader.Close();
            }
            return strGroups.ToString();
        }
        /// <summary>
        /// For a user id above 1 and a non-blank type, returns the comma-separated ids the user may
        /// use, e.g. "5,8,9". It returns an empty string when no view is found or no restriction
        /// rows exist, and null when the tree expansion yields no rows. bExclude is only ever set
        /// to true, never reset, whenever a matched row has bit 8 in iType.
        /// </summary>
        public string CheckRoleMasters(int UserId, string strMasterType, bool IsMasterName, int iEntryType, int iCoId, ref bool bExclude)
        {
           
            string strSql = null;
            string strWhere = string.Empty;
            DbCommand objDbCommand = null;
            Database objDb = null;
            IDataReader objDataReader=null;
            string strMasterTable = string.Empty;
            if (UserId > 1 && strMasterType != null && strMasterType.Trim().Length > 0)
            {
                    objDb = DatabaseWrapper.GetDatabase(iCoId);//get db instance based on iCompId
                
                // With IsMasterName, strMasterType is a master name and is first turned into its
                // type id, which the code below parses as a number.
                if (IsMasterName)
                {
                    strSql = "SELECT iMasterTypeId FROM cCore_MasterDef WHERE sMasterName = @sMasterName";
                    objDbCommand = objDb.GetSqlStringCommand(strSql);
                    objDb.AddInParameter(objDbCommand, "@sMasterName", DbType.String, strMasterType);
                    strMasterType = Convert.ToString(objDb.ExecuteScalar(objDbCommand));
                }
                int iMasterTypeId = Convert.ToInt32(strMasterType);
                if (ProngHorn.USESOCKET(iCoId) && ProngHorn.GetSocketFlag(iCoId).MastersEnabled)
                {
                    MasterDefRec objMast = ProngHorn.LoadMasterDefSocket(iMasterTypeId, iCoId);
                    strMasterTable = "v" + objMast.Table;
                }
                else
                {
                    strSql = String.Format("select 'vm'+sModule+'_'+sMasterName from cCore_MasterDef where iMasterTypeId = {0}", iMasterTypeId);
                    strMasterTable = Convert.ToString(objDb.ExecuteScalar(CommandType.Text, strSql));
                }
                // A type with no resolvable view adds no restriction.
                if (strMasterTable == string.Empty)
                    return "";
                StringBuilder ssSql= new StringBuilder("");
                // The user's own restriction rows come first, limited to rows with bit 1 of iType
                // set and to masters that still exist in the view.
                strSql = string.Format(@"select mSec_UserMasterRestriction.iMasterId, mSec_UserMasterRestriction.iType from mSec_UserMasterRestriction join {0} on mSec_UserMasterRestriction.iMasterId = {0}.iMasterId
                                            where iUserId = {1} and iMasterTypeId = {2} AND (mSec_UserMasterRestriction.iType & 1) > 0", strMasterTable, UserId, iMasterTypeId);
                objDbCommand = objDb.GetSqlStringCommand(strSql);
                objDataReader = objDb.ExecuteReader(objDbCommand);
                while (objDataReader.Read())
                {
                    // Builds an OR list such as " iMasterId = 3 OR iMasterId = 7 ", which becomes
                    // the CTE anchor condition below.
                    strWhere += string.Format("{0} iMasterId = {1} ",strWhere.Length == 0 ? string.Empty : "OR", objDataReader["iMasterId"]);
                    if ((Convert.ToInt32(objDataReader[1]) & 8) > 0)
                        bExclude = true;
                }
                objDataReader.Close();
                // Role rights are used only when the user has no own restriction rows, and only
                // those whose iType shares a bit with iEntryType.
                if (strWhere == string.Empty)
                {
                    strSql = string.Format(@"SELECT iMasterId, mSec_RolesMasters.iType FROM mSec_RolesMasters JOIN mSec_Users_Roles ON mSec_RolesMasters.iRoleId = mSec_Users_Roles.iERPRole  
                    WHERE mSec_Users_Roles.iUserId = {0} AND mSec_RolesMasters.iMasterTypeId = {1} AND (mSec_RolesMasters.iType & {2}) > 0", UserId, iMasterTypeId, iEntryType);
                    objDbCommand = objDb.GetSqlStringCommand(strSql);
                    objDataReader = objDb.ExecuteReader(objDbCommand);
                    while (objDataReader.Read())
                    {
                        strWhere += string.Format("{0} iMasterId = {1} ", strWhere.Length==0 ? string.Empty :"OR",objDataReader["iMasterId"]);
                        if ((Convert.ToInt32(objDataReader[1]) & 8) > 0)
                            bExclude = true;
                    }
                    objDataReader.Close();
                }
                // strMasterType is overwritten with the view name here, and the recursive query
                // below reads it from there.
                if (ProngHorn.USESOCKET(iCoId) && ProngHorn.GetSocketFlag(iCoId).MastersEnabled)
                {
                    MasterDefRec objMast = ProngHorn.LoadMasterDefSocket(Convert.ToInt32(strMasterType), iCoId);
                    strMasterType = "v" + objMast.Table;
                }
                else
                {
                    strSql = String.Format("SELECT 'vm'+sModule+'_'+sMasterName FROM cCore_MasterDef WHERE iMasterTypeId={0}", iMasterTypeId);
                    objDbCommand = objDb.GetSqlStringCommand(strSql);
                    strMasterType = Convert.ToString(objDb.ExecuteScalar(objDbCommand));

                }

                if (strWhere != null && strWhere.Length > 0)
                {
                    // Expands each listed master to every active (iStatus 0) descendant through
                    // iParentId and then appends all masters flagged bDoNotRestrict. Because of
                    // UNION ALL, an id can appear twice, e.g. group 5 with children 8 and 9 plus
                    // bDoNotRestrict master 9 gives "5,8,9,9".
                    strSql = string.Format(@"WITH RecursionCTE (iMasterId) AS  
                (  
                   SELECT iMasterId FROM {0} WHERE ({1}) and iStatus = 0
                   UNION ALL  
                   SELECT R1.iMasterId FROM {0} AS R1 JOIN RecursionCTE AS R2 ON R2.iMasterId = R1.iParentId and iStatus = 0
                )  
                SELECT DISTINCT iMasterId FROM RecursionCTE
                union all 
				SELECT DISTINCT iMasterId FROM {0} where bDoNotRestrict = 1 and iStatus = 0", strMasterType, strWhere);
                    objDbCommand = objDb.GetSqlStringCommand(strSql);
                    objDataReader = objDb.ExecuteReader(objDbCommand);
                    // Resetting to null lets the first id go in without a leading comma.
                    strWhere = null;
                    while (objDataReader.Read())
                    {
                        strWhere += String.Format("{0}{1}", strWhere == null ? string.Empty : ",", objDataReader["iMasterId"]);
                    }
                    objDataReader.Close();
                }
            }
            return strWhere;
        }
        /// <summary>
        /// Same role-rights lookup as the role step of CheckRoleMasters, but without the user's own
        /// restrictions, the view check, tree expansion or bExclude. It returns the raw ids, or an
        /// empty string for a user id of 1 or below, a blank type or no rows.
        /// </summary>
        public string CheckRoleMastersWithoutHierarchy(int UserId, string strMasterType, bool IsMasterName, int iEntryType, int iCoId)
        {
           
            string strSql = null;
            string strWhere = string.Empty;
            DbCommand objDbCommand = null;
            Database objDb = null;
            IDataReader objDataReader=null;
            if (UserId > 1 && strMasterType != null && strMasterType.Trim().Length > 0)
            {
                    objDb = DatabaseWrapper.GetDatabase(iCoId);//get db instance based on iCompId
                
                if (IsMasterName)
                {
                    strSql = "SELECT iMasterTypeId FROM cCore_MasterDef WHERE sMasterName = @sMasterName";
                    objDbCommand = objDb.GetSqlStringCommand(strSql);
                    objDb.AddInParameter(objDbCommand, "@sMasterName", DbType.String, strMasterType);
                    strMasterType = Convert.ToString(objDb.ExecuteScalar(objDbCommand));
                }
                strSql = string.Format(@"SELECT iMasterId FROM mSec_RolesMasters JOIN mSec_Users_Roles ON mSec_RolesMasters.iRoleId = mSec_Users_Roles.iERPRole  
                    WHERE mSec_Users_Roles.iUserId = {0} AND mSec_RolesMasters.iMasterTypeId = {1} AND (mSec_RolesMasters.iType & {2}) > 0", UserId, Convert.ToInt32(strMasterType), iEntryType);
                    objDb = DatabaseWrapper.GetDatabase(iCoId);//get db instance based on iCompId
                
                objDbCommand = objDb.GetSqlStringCommand(strSql);
                objDataReader = objDb.ExecuteReader(objDbCommand);
                while (objDataReader.Read())
                {
                    // The format pads each id with spaces, e.g. ids 3 and 7 give " 3 , 7 ".
                    strWhere += string.Format("{0} {1} ", strWhere.Length == 0 ? string.Empty : ",", objDataReader["iMasterId"]);
                }
                objDataReader.Close();
            }
            return strWhere;
        }
        /// <summary>
        /// For a user id above 1, collects the masters the user is limited to, grouped by master
        /// type and by whether bit 8 of iType is set, expands each group to its leaf masters, and
        /// returns one MasterRights per master type with the comma-joined ids. It returns null for
        /// user ids 1 and below. strActionTypeFilter is a comma list compared with the low three
        /// bits of iType. arrMasterField is replaced with each involved type's main-table sName
        /// field whenever any group is found.
        /// </summary>
        public List<MasterRights> CheckRoleMasters(int UserId, string strActionTypeFilter, ref List<FieldData> arrMasterField, Database objDb, int iCompId)
        {
            int iLoop = 0, iRightIndex = 0;
            string strSql = null;
            IdNamePair objPair = null;
            FieldData objField = null;
            List<string> arrMasterIds = null;
            List<IdNameTag> arrMasterGroups = null;
            List<MasterRights> arrRights = null;
            DbCommand cmdRecord = null;
            IDataReader objReader = null;
            if (UserId > 1)
            {
                if (!string.IsNullOrEmpty(strActionTypeFilter))
                    strActionTypeFilter = string.Format(" AND (iType & 0x7) IN ({0})", strActionTypeFilter);
                strSql = string.Format(@"SELECT COUNT(1)[MasterCount] FROM mSec_UserMasterRestriction WHERE iUserId = {0}", UserId);
                cmdRecord = objDb.GetSqlStringCommand(strSql);
                // A count above zero converts to true. In that case role rows are still read, but
                // only for master types the user has no own restriction on.
                if (Convert.ToBoolean(objDb.ExecuteScalar(cmdRecord)))
                {
                    strSql = string.Format(@"SELECT 'vr'+sModule+'_'+sMasterName[sMasterName],iMasterId,cCore_MasterDef.iMasterTypeId, case when iType & 0x8 > 0 then 1 else 0 end iType FROM 
                    mSec_UserMasterRestriction
                    JOIN cCore_MasterDef ON cCore_MasterDef.iMasterTypeId = mSec_UserMasterRestriction.iMasterTypeId
                    WHERE mSec_UserMasterRestriction.iUserId = {0} {1}
                    UNION 
                    SELECT 'vr'+sModule+'_'+sMasterName[sMasterName],iMasterId,cCore_MasterDef.iMasterTypeId, case when iType & 0x8 > 0 then 1 else 0 end iType FROM 
                    mSec_RolesMasters
                    JOIN mSec_RoleHeader ON mSec_RolesMasters.iRoleId = mSec_RoleHeader.iRoleId
                    JOIN mSec_Users_Roles ON mSec_Users_Roles.iERPRole =  mSec_RoleHeader.iRoleId
                    JOIN cCore_MasterDef ON cCore_MasterDef.iMasterTypeId = mSec_RolesMasters.iMasterTypeId
                    WHERE iUserId = {2}
                    AND cCore_MasterDef.iMasterTypeId NOT IN
                    (
                        SELECT cCore_MasterDef.iMasterTypeId 
                        FROM 
                        mSec_UserMasterRestriction
                        JOIN cCore_MasterDef ON cCore_MasterDef.iMasterTypeId = mSec_UserMasterRestriction.iMasterTypeId
                        WHERE mSec_UserMasterRestriction.iUserId = {3}
                    ) {4}", UserId, strActionTypeFilter, UserId, UserId, strActionTypeFilter);
                }
                else
                {
                    strSql = string.Format(@"SELECT 'vr'+sModule+'_'+sMasterName[sMasterName],iMasterId,cCore_MasterDef.iMasterTypeId, case when iType & 0x8 > 0 then 1 else 0 end iType FROM 
                    mSec_RolesMasters
                    JOIN mSec_RoleHeader ON mSec_RolesMasters.iRoleId = mSec_RoleHeader.iRoleId
                    JOIN mSec_Users_Roles ON mSec_Users_Roles.iERPRole =  mSec_RoleHeader.iRoleId
                    JOIN cCore_MasterDef ON cCore_MasterDef.iMasterTypeId = mSec_RolesMasters.iMasterTypeId
                    WHERE iUserId = {0} {1}", UserId, strActionTypeFilter);
                }
                // Ordering by type and then by the bit-8 flag keeps each group's rows together,
                // which the reading loop needs to tell where a group ends.
                strSql += " ORDER BY cCore_MasterDef.iMasterTypeId,case when iType & 0x8 > 0 then 1 else 0 end";

                cmdRecord = objDb.GetSqlStringCommand(strSql);
                objReader = objDb.ExecuteReader(cmdRecord);
                arrMasterGroups = new List<IdNameTag>();
                arrMasterIds = new List<string>();
                while (objReader.Read())//Collecting Master Table Name
                {
                    // When the type or the flag changes, the ids gathered so far become one
                    // IdNameTag: ID is the type, Name is the comma list, and Tag is an IdNamePair
                    // holding the view name and flag. e.g. rows (type 5, id 10), (5, 11), (7, 3)
                    // give the groups 5:"10,11" and 7:"3".
                    if (objPair != null)
                    {
                        // A pair with ID 0 or below never ends a group, so its ids carry into the
                        // next rows' group.
                        if (objPair.ID <= 0) { }
                        else if ((objPair.ID != Convert.ToInt32(objReader["iMasterTypeId"])) || Convert.ToBoolean(objPair.Tag) != Convert.ToBoolean(objReader["iType"]))
                        {
                            IdNameTag objItem = new IdNameTag();
                            objItem.Tag = objPair;
                            objItem.Name = string.Join(",", arrMasterIds.ToArray());
                            objItem.ID = objPair.ID;
                            arrMasterGroups.Add(objItem);
                            objPair = null;
                            arrMasterIds.Clear();
                        }
                    }
                    arrMasterIds.Add(Convert.ToString(objReader["iMasterId"]));
                    objPair = new IdNamePair();
                    objPair.Name = Convert.ToString(objReader["sMasterName"]);
                    objPair.ID = Convert.ToInt32(objReader["iMasterTypeId"]);
                    objPair.Tag = Convert.ToBoolean(objReader["iType"]);
                }
                objReader.Close();
                // The last group has no following row to end it, so it is added here.
                if (objPair != null && objPair.ID > 0 && arrMasterIds.Count > 0)// Adding the last master
                {
                    IdNameTag objItem = new IdNameTag();
                    objItem.Tag = objPair;
                    objItem.Name = string.Join(",", arrMasterIds.ToArray());
                    objItem.ID = objPair.ID;
                    arrMasterGroups.Add(objItem);
                }
                if (arrMasterGroups.Count > 0)
                {
                    // to Get MasterField with SubParentID as the MasterType ID
                    strSql = string.Format(@"SELECT iFieldId, 'vr'+sModule+'_'+sMasterName+'.sName'[MasterName],cCore_MasterDef.iMasterTypeId
                    FROM cCore_MasterFields 
                    JOIN cCore_MasterTables ON cCore_MasterFields.iTableId = cCore_MasterTables.iTableId
                    JOIN cCore_MasterTabs ON cCore_MasterTabs.iTabId = cCore_MasterTables.iTabId
                    JOIN cCore_MasterDef ON cCore_MasterDef.iMasterTypeId = cCore_MasterTabs.iMasterId
                    WHERE cCore_MasterDef.iMasterTypeId IN({0})
                    AND bMainTable = 1 and sFieldName = 'sName'",
                    string.Join(",", arrMasterGroups.Select(p => p.ID.ToString()).ToArray()));
                    cmdRecord = objDb.GetSqlStringCommand(strSql);
                    objReader = objDb.ExecuteReader(cmdRecord);
                    arrMasterField = new List<FieldData>();
                    while (objReader.Read())
                    {
                        objField = new FieldData();
                        objField.FieldName = Convert.ToString(objReader["MasterName"]);
                        objField.FieldId = Convert.ToInt32(objReader["iFieldId"]);
                        objField.SubParentId = Convert.ToInt32(objReader["iMasterTypeId"]);
                        arrMasterField.Add(objField);
                    }
                    objReader.Close();
                }

                arrRights = new List<MasterRights>();
                for (iLoop = 0; iLoop < arrMasterGroups.Count; iLoop++)
                {
                    arrMasterIds = new List<string>();
                    objPair = arrMasterGroups[iLoop].Tag as IdNamePair;
                    // When m_bFetchActualDataOnly is set, types 1 and 2 skip expansion and keep
                    // their ids exactly as listed.
                    if (!m_bFetchActualDataOnly || (m_bFetchActualDataOnly && arrMasterGroups[iLoop].ID > 2))
                    {
                        // Turns the view name into its table name by dropping "vr" and adding "m",
                        // e.g. "vrCore_Product" becomes "mCore_Product", then joins that table to
                        // its TreeDetails table with iStatus 5 left out.
                        string strTable = objPair.Name.Remove(0, 2);
                        strTable = 'm' + strTable;
                        string strMasterTable = string.Format("(SELECT a.iMasterId, iTreeId, iParentId, bGroup FROM {0} a JOIN {1}TreeDetails b ON a.iMasterId = b.iMasterId WHERE a.iStatus <> 5)", strTable, strTable);
                        // Keeps only leaves (bGroup 0) in tree 0 under the listed masters,
                        // including a listed master that is itself a leaf.
                        strSql = string.Format(@"WITH RecursionCTE (iMasterId, iParentId, bGroup)  AS  
                        (   SELECT iMasterId, iParentId, bGroup
                            FROM {0} Mast
                            WHERE iMasterId IN({1}) AND iTreeId = 0
                            UNION ALL  
                            SELECT R1.iMasterId, R1.iParentId, R1.bGroup
                            FROM {0} R1 
                            JOIN RecursionCTE AS R2 ON R1.iParentId = R2.iMasterId WHERE R1.iTreeId = 0
                        )SELECT iMasterId  FROM RecursionCTE WHERE bGroup = 0 ", strMasterTable, arrMasterGroups[iLoop].Name);
                        cmdRecord = objDb.GetSqlStringCommand(strSql);
                        objReader = objDb.ExecuteReader(cmdRecord);
                        while (objReader.Read())
                        {
                            arrMasterIds.Add(Convert.ToString(objReader["iMasterId"]));
                        }
                        objReader.Close();
                    }

                    // With no leaves found, the group's own id list is kept as it is. Otherwise,
                    // groups without the bit-8 flag also get a "0" appended.
                    if (arrMasterIds.Count == 0)
                        arrMasterIds.Add(arrMasterGroups[iLoop].Name);//As it dont have Sub Groups, directly adding it..Not Checking whether 0
                    else if (!Convert.ToBoolean(objPair.Tag))
                        arrMasterIds.Add("0");//Extra Adding 0 as we are exporting data from MASTER
                    // A type can form two groups, one for each flag; the second group's ids are
                    // appended to the first one's Tag, and the first group's name and flag stay.
                    for (iRightIndex = 0; iRightIndex < arrRights.Count; iRightIndex++)
                    {
                        if (arrRights[iRightIndex].ID == arrMasterGroups[iLoop].ID)
                        {
                            arrRights[iRightIndex].Tag = string.Format("{0},{1}", arrRights[iRightIndex].Tag, string.Join(",", arrMasterIds.ToArray()));//Adding more rights
                            break;
                        }
                    }
                    // The search loop ran to the end without a match, so this type gets its own
                    // MasterRights.
                    if (iRightIndex >= arrRights.Count)
                    {
                        arrRights.Add(new MasterRights(objPair.ID, objPair.Name, string.Join(",", arrMasterIds.ToArray()), Convert.ToBoolean(objPair.Tag)));//Adding more rights
                    }
                }
            }
            return arrRights;
        }
    }
}

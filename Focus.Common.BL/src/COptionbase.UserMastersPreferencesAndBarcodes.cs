/*
 * Resolves which masters a user may use, reads company preference values, builds formula variable
 * lists for voucher fields, and turns barcodes into product lookups. Every method builds SQL text
 * and runs it through an Enterprise Library Database for a company. Master restriction methods
 * read explicit user rows from mSec_UserMasterRestriction, fall back to role rows, and then expand
 * group nodes down the master tree. For a caret-prefixed code, GetBarCodeProductId first splits
 * the string through BarcodeDecoding and then hands the product-identifying fields to its array
 * overload. A plain code that matches nothing gets the default template prefix added and is
 * decoded once more.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using Focus.Common.DataStructs;
using Focus.RD.DataStructs;
using Focus.DatabaseFactory;
using Focus.Pronghorn.BL;


namespace Focus.Common.BL
{
    public partial class COptionbase : IOptionbase
    {
        #region ExistingMethods

        #region Roles Rights For Masters

        /// <summary>
        /// Returns null when UserId is 1 or lower. Otherwise it returns one MasterRights entry per
        /// master type the user is limited to, whose Tag is a comma list of allowed leaf master
        /// ids, and it replaces arrMasterField with the sName field of each type found.
        /// </summary>
        public List<MasterRights> CheckRoleMastersForMasterType(int UserId, string strActionTypeFilter, int iMasterTypeId, ref List<FieldData> arrMasterField, Database objDb, int iCompId)
        {
            int i, j;
            string sqlCommand = null;
            IdNamePair rights = null;
            FieldData field = null;
            List<string> strMasterIds = null;
            List<IdNameTag> items = null;
            List<MasterRights> arrMasterRights = null;
            DbCommand dbCmd = null;
            IDataReader idrRec = null;

            // Users with id 1 or lower skip every query, so the method returns null and leaves
            // arrMasterField as the caller passed it.
            if (UserId > 1)
            {
                sqlCommand = string.Format("SELECT COUNT(1)[MasterCount] FROM mSec_UserMasterRestriction WHERE iUserId = {0} and iMasterTypeId={1}", UserId, iMasterTypeId);
                dbCmd = objDb.GetSqlStringCommand(sqlCommand);

                // Any nonzero count converts to true, so explicit user rows exist for this master
                // type and the union query is used.
                if (Convert.ToBoolean(objDb.ExecuteScalar(dbCmd)))
                {
                    // This branch runs only when explicit rows exist, so the NOT IN subquery
                    // removes the role rows for the same type and explicit user rows take
                    // precedence. Each SELECT yields the view name built as 'vr'+module+'_'+master
                    // name, the master id, the type id, and a 0/1 column from bit 0x8 of iType.
                    sqlCommand = string.Format(@"SELECT 'vr'+sModule+'_'+sMasterName[sMasterName],iMasterId,cCore_MasterDef.iMasterTypeId, case when iType & 0x8 > 0 then 1 else 0 end iType FROM 
                    mSec_UserMasterRestriction
                    JOIN cCore_MasterDef ON cCore_MasterDef.iMasterTypeId = mSec_UserMasterRestriction.iMasterTypeId
                    WHERE mSec_UserMasterRestriction.iUserId = {0} and cCore_MasterDef.iMasterTypeId={1}
                    UNION 
                    SELECT 'vr'+sModule+'_'+sMasterName[sMasterName],iMasterId,cCore_MasterDef.iMasterTypeId, case when iType & 0x8 > 0 then 1 else 0 end iType FROM 
                    mSec_RolesMasters
                    JOIN mSec_RoleHeader ON mSec_RolesMasters.iRoleId = mSec_RoleHeader.iRoleId
                    JOIN mSec_Users_Roles ON mSec_Users_Roles.iERPRole =  mSec_RoleHeader.iRoleId
                    JOIN cCore_MasterDef ON cCore_MasterDef.iMasterTypeId = mSec_RolesMasters.iMasterTypeId
                    WHERE iUserId = {2} and cCore_MasterDef.iMasterTypeId={3}
                    AND cCore_MasterDef.iMasterTypeId NOT IN
                    (
                        SELECT cCore_MasterDef.iMasterTypeId 
                        FROM 
                        mSec_UserMasterRestriction
                        JOIN cCore_MasterDef ON cCore_MasterDef.iMasterTypeId = mSec_UserMasterRestriction.iMasterTypeId
                        WHERE mSec_UserMasterRestriction.iUserId = {4} and cCore_MasterDef.iMasterTypeId={5}
                    )", UserId, iMasterTypeId, UserId, iMasterTypeId, UserId, iMasterTypeId);
                }
                else
                {
                    // Without explicit rows, the allowed masters come from every role linked to
                    // the user through mSec_Users_Roles.
                    sqlCommand = string.Format(@"SELECT 'vr'+sModule+'_'+sMasterName[sMasterName],iMasterId,cCore_MasterDef.iMasterTypeId, case when iType & 0x8 > 0 then 1 else 0 end iType FROM 
                    mSec_RolesMasters
                    JOIN mSec_RoleHeader ON mSec_RolesMasters.iRoleId = mSec_RoleHeader.iRoleId
                    JOIN mSec_Users_Roles ON mSec_Users_Roles.iERPRole =  mSec_RoleHeader.iRoleId
                    JOIN cCore_MasterDef ON cCore_MasterDef.iMasterTypeId = mSec_RolesMasters.iMasterTypeId
                    WHERE iUserId = {0} and cCore_MasterDef.iMasterTypeId={1}", UserId, iMasterTypeId);

                }
                if (!string.IsNullOrEmpty(strActionTypeFilter))
                {
                    // The comma list is matched against the low three bits of iType. In the union
                    // query the clause follows the closing parenthesis of NOT IN, so it restricts
                    // only the last SELECT.
                    sqlCommand += string.Format(" AND (iType & 0x7) IN ({0})", strActionTypeFilter);
                }


                // The ORDER BY applies to the whole result and keeps rows with the same type id
                // and 0x8 flag adjacent, which the grouping loop below needs.
                sqlCommand += " ORDER BY cCore_MasterDef.iMasterTypeId,case when iType & 0x8 > 0 then 1 else 0 end";

                dbCmd = objDb.GetSqlStringCommand(sqlCommand);

                idrRec = objDb.ExecuteReader(dbCmd);

                items = new List<IdNameTag>();
                strMasterIds = new List<string>();

                // Rows are grouped in consecutive runs of equal type id and flag. When either
                // value changes, the previous run is stored as an IdNameTag whose Name is the
                // comma-joined master ids and whose Tag is the run's IdNamePair. For example, rows
                // (5,0,10), (5,0,12), (5,1,3) give the items '10,12' and '3'.
                while (idrRec.Read())
                {
                    // rights is null before the first row, so the first row never closes a run.
                    if (rights != null && rights.ID > 0)
                    {
                        if (rights.ID != Convert.ToInt32((idrRec)["iMasterTypeId"]) || Convert.ToBoolean(rights.Tag) != Convert.ToBoolean((idrRec)["iType"]))
                        {
                            IdNameTag item = new IdNameTag();
                            item.Tag = rights;
                            item.Name = string.Join(",", strMasterIds.ToArray());
                            item.ID = rights.ID;
                            items.Add(item);
                            rights = null;
                            strMasterIds.Clear();

                        }
                    }
                    strMasterIds.Add(Convert.ToString((idrRec)["iMasterId"]));

                    // rights is rebuilt on every row, so after the loop it describes the last row,
                    // and therefore the last open run.
                    rights = new IdNamePair();

                    rights.Name = Convert.ToString((idrRec)["sMasterName"]);
                    rights.ID = Convert.ToInt32((idrRec)["iMasterTypeId"]);
                    rights.Tag = Convert.ToBoolean((idrRec)["iType"]);

                }
                idrRec.Close();

                // Stores the final run, which the loop never stores because no later row changes
                // the key.
                if (rights != null && rights.ID > 0 && strMasterIds.Count > 0)
                {
                    IdNameTag item = new IdNameTag();
                    item.Tag = rights;
                    item.Name = string.Join(",", strMasterIds.ToArray());
                    item.ID = rights.ID;
                    items.Add(item);
                }

                // Runs only when runs were found. Duplicate type ids, from two runs of one type,
                // are harmless inside IN. When no runs exist, arrMasterField keeps the caller's
                // value.
                if (items.Count > 0)
                {
                    sqlCommand = string.Format(@"SELECT iFieldId, 'vr'+sModule+'_'+sMasterName+'.sName'[MasterName]
                    FROM cCore_MasterFields 
                    JOIN cCore_MasterTables ON cCore_MasterFields.iTableId = cCore_MasterTables.iTableId
                    JOIN cCore_MasterTabs ON cCore_MasterTabs.iTabId = cCore_MasterTables.iTabId
                    JOIN cCore_MasterDef ON cCore_MasterDef.iMasterTypeId = cCore_MasterTabs.iMasterId
                    WHERE cCore_MasterDef.iMasterTypeId IN({0})
                    AND bMainTable = 1 and sFieldName = 'sName'", string.Join(",", items.Select(p => p.ID.ToString()).ToArray()));


                    dbCmd = objDb.GetSqlStringCommand(sqlCommand);

                    idrRec = objDb.ExecuteReader(dbCmd);

                    arrMasterField = new List<FieldData>();

                    while (idrRec.Read())
                    {
                        field = new FieldData();
                        // FieldName gets the view-qualified name, such as
                        // 'vr'+module+'_'+master+'.sName', taken from the main table's sName
                        // field.
                        field.FieldName = Convert.ToString((idrRec)["MasterName"]);
                        field.FieldId = Convert.ToInt32((idrRec)["iFieldId"]);
                        arrMasterField.Add(field);


                    }
                    idrRec.Close();

                }

                arrMasterRights = new List<MasterRights>();

                // Each run is expanded through the master tree of its own view, whose name was
                // kept in rights.Name.
                for (i = 0; i < items.Count; i++)
                {
                    rights = items[i].Tag as IdNamePair;

                    // The recursive CTE starts from the run's ids in tree 0, follows iParentId
                    // links downward, and keeps only rows with bGroup = 0. A selected group
                    // therefore yields all leaf masters beneath it, and a selected leaf yields
                    // itself.
                    sqlCommand = string.Format(@"WITH RecursionCTE (iMasterId, iParentId, bGroup)  AS  
                    (   SELECT iMasterId, iParentId, bGroup
                        FROM {0}
                        WHERE iMasterId IN({1}) AND iTreeId = 0
                        UNION ALL  
                        SELECT R1.iMasterId, R1.iParentId, R1.bGroup
                        FROM {0} AS R1 
                        JOIN RecursionCTE AS R2 ON R1.iParentId = R2.iMasterId WHERE R1.iTreeId = 0
                    )SELECT iMasterId  FROM RecursionCTE WHERE bGroup = 0 ", rights.Name, items[i].Name);

                    dbCmd = objDb.GetSqlStringCommand(sqlCommand);

                    idrRec = objDb.ExecuteReader(dbCmd);

                    strMasterIds = new List<string>();

                    while (idrRec.Read())
                    {
                        strMasterIds.Add(Convert.ToString((idrRec)["iMasterId"]));

                    }
                    idrRec.Close();

                    // When the expansion finds no leaves, the run's raw comma list is kept as one
                    // element. Otherwise a "0" is appended after the leaf ids, so '7,8' becomes
                    // '7,8,0'.
                    if (strMasterIds.Count == 0)
                    {
                        strMasterIds.Add(items[i].Name);
                    }
                    else
                    {
                        strMasterIds.Add("0");
                    }

                    // Two runs of the same type, one per flag value, share one MasterRights entry.
                    // The later run's ids are appended to the existing Tag string with a comma.
                    for (j = 0; j < arrMasterRights.Count; j++)
                    {
                        if (arrMasterRights[j].ID == items[i].ID)
                        {
                            arrMasterRights[j].Tag = string.Format("{0},{1}", arrMasterRights[j].Tag, string.Join(",", strMasterIds.ToArray()));
                            break;
                        }
                    }

                    // j reaches Count only when the loop found no entry for this type id, so a new
                    // entry is added.
                    if (j >= arrMasterRights.Count)
                    {
                        arrMasterRights.Add(new MasterRights(rights.ID, rights.Name, string.Join(",", strMasterIds.ToArray()), Convert.ToBoolean(rights.Tag)));
                    }
                }
            }


            return arrMasterRights;
        }

        /// <summary>
        /// Returns a comma list of the master ids restricted for the user and type whose iType
        /// shares a bit with iEntryType, taken straight from mSec_UserMasterRestriction with no
        /// tree expansion. It returns an empty string for UserId of 1 or lower, for a blank type,
        /// or when no rows match.
        /// </summary>
        public string CheckUserMastersWithoutHierarchy(int UserId, string strMasterType, bool IsMasterName, int iEntryType, int iCoId)
        {
            string sqlCommand = null;
            string strMasterIds = string.Empty;

            DbCommand cmdSql = null;
            Database db = null;
            IDataReader idrRec = null;
            

            if (UserId > 1 && strMasterType != null && strMasterType.Trim().Length > 0)
            {
                db = DatabaseWrapper.GetDatabase(iCoId);

                // With IsMasterName, strMasterType holds a master name and is replaced by its type
                // id. An unknown name gives an empty string, which makes Convert.ToInt32 below
                // throw.
                if (IsMasterName)
                {
                    sqlCommand = "SELECT iMasterTypeId FROM cCore_MasterDef WHERE sMasterName = @sMasterName";

                    cmdSql = db.GetSqlStringCommand(sqlCommand);
                    db.AddInParameter(cmdSql, "@sMasterName", DbType.String, strMasterType);
                    
                    strMasterType = Convert.ToString(db.ExecuteScalar(cmdSql));
                }

                // (iType & iEntryType) > 0 keeps rows sharing at least one bit with iEntryType.
                // For example, iEntryType 3 matches iType 1, 2 or 3 but not 4.
                sqlCommand = string.Format(@"SELECT iMasterId FROM mSec_UserMasterRestriction
                    WHERE mSec_UserMasterRestriction.iUserId = {0} AND mSec_UserMasterRestriction.iMasterTypeId = {1} AND (mSec_UserMasterRestriction.iType & {2}) > 0",
                    UserId, Convert.ToInt32(strMasterType), iEntryType);
                                                
                
                db = DatabaseWrapper.GetDatabase(iCoId);
                
                cmdSql = db.GetSqlStringCommand(sqlCommand);

                
                idrRec = db.ExecuteReader(cmdSql);
                
                while (idrRec.Read())
                {
                    // Each id is followed by a space, and every id after the first is preceded by
                    // a comma, so ids 10 and 12 give "10 ,12 ".
                    strMasterIds += string.Format("{0}{1} ", (strMasterIds.Length == 0 ? string.Empty : ","), (idrRec)["iMasterId"]);
                }

                idrRec.Close();
            }

            return strMasterIds;
        }

        /// <summary>
        /// Like CheckUserMastersWithoutHierarchy, but the restricted ids are expanded to all active
        /// descendants in the master view, and masters marked bDoNotRestrict are added. The result
        /// is a comma list, an empty string when nothing applies, or null when the expansion
        /// returns no rows.
        /// </summary>
        public string CheckUserMasters(int UserId, string strMasterType, bool IsMasterName, int iEntryType, int iCoId)
        {
            string sqlCommand = null;
            string strMasterIds = string.Empty;
            DbCommand cmdSql = null;
            Database db = null;
            IDataReader idrRec = null;

            if (UserId > 1 && strMasterType != null && strMasterType.Trim().Length > 0)
            {
                db = DatabaseWrapper.GetDatabase(iCoId);

                if (IsMasterName)
                {
                    sqlCommand = "SELECT iMasterTypeId FROM cCore_MasterDef WHERE sMasterName = @sMasterName";

                    cmdSql = db.GetSqlStringCommand(sqlCommand);
                    db.AddInParameter(cmdSql, "@sMasterName", DbType.String, strMasterType);
                    
                    strMasterType = Convert.ToString(db.ExecuteScalar(cmdSql));
                }


                sqlCommand = string.Format(@"SELECT iMasterId FROM mSec_UserMasterRestriction
                    WHERE mSec_UserMasterRestriction.iUserId = {0} AND mSec_UserMasterRestriction.iMasterTypeId = {1} AND (mSec_UserMasterRestriction.iType & {2}) > 0",
                    UserId, Convert.ToInt32(strMasterType),iEntryType);
                                
                
                db = DatabaseWrapper.GetDatabase(iCoId);
                
                cmdSql = db.GetSqlStringCommand(sqlCommand);
                
                idrRec = db.ExecuteReader(cmdSql);
                
                while (idrRec.Read())
                {
                    // Builds a WHERE predicate for the recursive query. Ids 10 and 12 give "
                    // iMasterId = 10 OR iMasterId = 12 ".
                    strMasterIds += string.Format("{0} iMasterId = {1} ", (strMasterIds.Length == 0 ? string.Empty : "OR"), (idrRec)["iMasterId"]);
                }

                idrRec.Close();

                // The view name comes from the socket master definition ("v" plus its Table) when
                // ProngHorn reports socket use with masters enabled. Otherwise it comes from
                // cCore_MasterDef as 'vm'+module+'_'+name. Both branches reuse strMasterType to
                // hold the name.
                if (ProngHorn.USESOCKET(iCoId) && ProngHorn.GetSocketFlag(iCoId).MastersEnabled)
                {
                    MasterDefRec masterDef = ProngHorn.LoadMasterDefSocket(Convert.ToInt32(strMasterType), iCoId);

                    strMasterType = "v" + masterDef.Table;
                }
                else
                {
                    sqlCommand = string.Format("SELECT 'vm'+sModule+'_'+sMasterName FROM cCore_MasterDef WHERE iMasterTypeId={0}", Convert.ToInt32(strMasterType));

                    cmdSql = db.GetSqlStringCommand(sqlCommand);

                    strMasterType = Convert.ToString(db.ExecuteScalar(cmdSql));
                }

                // With no restriction rows the predicate stays empty, the expansion is skipped,
                // and the empty string is returned.
                if (strMasterIds != null && strMasterIds.Length > 0)
                {
                    // The anchor takes the restricted ids that have iStatus = 0, and the recursive
                    // part adds active children level by level, so restricting a group covers its
                    // whole active subtree. UNION ALL then adds every active bDoNotRestrict
                    // master, so an id can appear twice.
                    sqlCommand = string.Format(@"WITH RecursionCTE (iMasterId) AS  
                (  
                   SELECT iMasterId FROM {0} WHERE ({1}) and iStatus = 0
                   UNION ALL  
                   SELECT R1.iMasterId FROM {0} AS R1 JOIN RecursionCTE AS R2 ON R2.iMasterId = R1.iParentId and iStatus = 0
                )  
                SELECT DISTINCT iMasterId FROM RecursionCTE
                union all 
				SELECT DISTINCT iMasterId FROM {0} where bDoNotRestrict = 1 and iStatus = 0", strMasterType, strMasterIds);


                    cmdSql = db.GetSqlStringCommand(sqlCommand);
                    
                    idrRec = db.ExecuteReader(cmdSql);

                    // Reset to null so the first id gets no leading comma. If the query returns no
                    // rows, the method returns null rather than an empty string.
                    strMasterIds = null;

                    while (idrRec.Read())
                    {
                        strMasterIds += string.Format("{0}{1}", (strMasterIds == null ? string.Empty : ","), (idrRec)["iMasterId"]);
                    }

                    idrRec.Close();
                }
            }

            return strMasterIds;
        }

        #endregion

        /// <summary>
        /// Returns formula variables for a voucher type. Screen fields come first, then an entry
        /// with ID -1, then voucher fields. Each entry's Tag is a two-string array of "caption
        /// Input|code" and "caption Calculated Value|code plus field order".
        /// </summary>
        public IdNamePair[] GetExtraVariablesForFormula(int iVoucherType, int iCompId)
        {
            Database db = null;
            DbCommand cmd = null;
            IDataReader idr = null;
            List<IdNamePair> list = new List<IdNamePair>();
            string strQ = string.Empty;
            string strSFieldValue = string.Empty;
            string strSFieldVariable = string.Empty;

            try
            {
                db = DatabaseWrapper.GetDatabase(iCompId);

                // The table names are completed with the company suffix from FConvert.GetSuffix,
                // and screen fields are joined to cCore_Fields to get their captions.
                strQ = string.Format(@"select b.sCaption,a.bFooter,a.iFieldOrder from cCore_VoucherScreenFields{0} a 
                                        join cCore_Fields b on a.iUniqueId = b.iFieldId where a.iVoucherType = {1}", FConvert.GetSuffix(iCompId), iVoucherType);

                cmd = db.GetSqlStringCommand(strQ);

                idr = db.ExecuteReader(cmd);

                while (idr.Read())
                {
                    // bFooter picks the code: footer fields use SF and others use SB. For example,
                    // caption Discount in the footer with order 3 gives "Discount Input|SF" and
                    // "Discount Calculated Value|SF3".
                    if (Convert.ToBoolean(idr[1]))
                    {
                        strSFieldValue = string.Format("{0} Input|{1}", Convert.ToString(idr[0]), "SF");
                        strSFieldVariable = string.Format("{0} Calculated Value|{1}", Convert.ToString(idr[0]), string.Format("SF{0}", Convert.ToInt16(idr[2])));
                    }
                    else
                    {
                        strSFieldValue = string.Format("{0} Input|{1}", Convert.ToString(idr[0]), "SB");
                        strSFieldVariable = string.Format("{0} Calculated Value|{1}", Convert.ToString(idr[0]), string.Format("SB{0}", Convert.ToInt16(idr[2])));
                    }

                    list.Add(new IdNamePair() { Name = Convert.ToString(idr[0]), Tag = new string[] { strSFieldValue, strSFieldVariable } });
                }

                idr.Close();

                // This entry has ID -1 and no name, and marks where the screen fields end in the
                // returned array.
                list.Add(new IdNamePair() { ID = -1 });

                strQ = string.Format("select sFieldName,bHeader,iFieldOrder from cCore_VoucherFields{0} where iVoucherType = {1}", FConvert.GetSuffix(iCompId), iVoucherType);

                cmd = db.GetSqlStringCommand(strQ);

                idr = db.ExecuteReader(cmd);

                while (idr.Read())
                {
                    // bHeader picks LH for header fields and LB for body fields, formatted the
                    // same way as the screen fields above.
                    if (Convert.ToBoolean(idr[1]))
                    {
                        strSFieldValue = string.Format("{0} Input|{1}", Convert.ToString(idr[0]), "LH");
                        strSFieldVariable = string.Format("{0} Calculated Value|{1}", Convert.ToString(idr[0]), string.Format("LH{0}", Convert.ToInt16(idr[2])));
                    }
                    else
                    {
                        strSFieldValue = string.Format("{0} Input|{1}", Convert.ToString(idr[0]), "LB");
                        strSFieldVariable = string.Format("{0} Calculated Value|{1}", Convert.ToString(idr[0]), string.Format("LB{0}", Convert.ToInt16(idr[2])));
                    }

                    list.Add(new IdNamePair() { Name = Convert.ToString(idr[0]), Tag = new string[] { strSFieldValue, strSFieldVariable } });
                }

                idr.Close();

                return list.ToArray();
            }
            catch
            {
                // Any failure, including a field order outside the Int16 range, makes the whole
                // call return null instead of a partial list.
                return null;
            }
        }

        public int GetPreferenceValue(byte iCategory, int iFieldId, int iCompId)
        {
            // Passing a null Database makes the other overload open one for the company.
            return GetPreferenceValue(iCategory, iFieldId, null, iCompId);
        }

        /// <summary>
        /// Returns iValue for the category and field. A missing row gives 0 because Convert.ToInt32
        /// turns a null scalar into 0, while a DBNull value or a query error leaves the result at
        /// -1.
        /// </summary>
        public int GetPreferenceValue(byte iCategory, int iFieldId, Database objDB, int iCompId)
        {
            string sqlCommand = null;
            int value = -1;

            try
            {
                sqlCommand = string.Format("SELECT iValue FROM cCore_PreferenceVal{0} WHERE iCategory = {1} AND iFieldId = {2}", FConvert.GetSuffix(iCompId), iCategory, iFieldId);

                if (objDB == null)
                {
                    objDB = DatabaseWrapper.GetDatabase(iCompId);
                }

                value = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, sqlCommand));
            }
            catch (Exception exc)
            {
                // The error is swallowed, so callers see -1 for any failed read.
                sqlCommand = exc.Message;
            }
            finally
            {

            }
            return value;
        }

        /// <summary>
        /// Returns sValue for the category and field. A missing row gives an empty string through
        /// Convert.ToString of a null scalar, and any exception also gives an empty string.
        /// </summary>
        public string GetPreferenceText(byte iCategory, int iFieldId, int iCompId)
        {
            DbCommand cmdSql = null;

            string value = null;

            try
            {
                // value first holds the query text and is then overwritten with the scalar result.
                value = string.Format("SELECT sValue FROM cCore_PreferenceText{0} WHERE iCategory = {1} AND iFieldId = {2}", FConvert.GetSuffix(iCompId), iCategory, iFieldId);

                Database db = DatabaseWrapper.GetDatabase(iCompId);

                cmdSql = db.GetSqlStringCommand(value);
                
                value = Convert.ToString(db.ExecuteScalar(cmdSql));
            }
            catch (Exception)
            {
                value = string.Empty;
            }
            finally
            {
                // Closes the command's connection only when it is not already closed.
                if (cmdSql.Connection.State != ConnectionState.Closed)
                {
                    cmdSql.Connection.Close();
                }
            }

            return value;
        }

        /// <summary>
        /// Returns the products matching a barcode. Each result's Tag is a List&lt;IdValuePair&gt;
        /// holding ProductId, Barcode and every decoded template field. For pack templates it
        /// returns one entry carrying the decoded fields, with no product lookup.
        /// </summary>
        public IdNamePair[] GetBarCodeProductId(string strBarCode, int iCompanyId)
        {
            int i=0;
            bool bIsValid = false;
            IdNamePair item = null;
            List<IdNamePair> items = new List<IdNamePair>();
            List<IdNamePair> allItems = new List<IdNamePair>();
            List<IdNamePair> allcolItems = new List<IdNamePair>();
            List<IdValuePair> arr = null;

            if (strBarCode != null && strBarCode.Length > 0)
            {
                // A leading '^' marks a template-coded barcode that must be split into fields
                // before lookup.
                if (strBarCode[0] == '^')
                {
                    bool bIsPackData = false;

                    // BarcodeDecoding sets bIsPackData from the template. It reports problems as
                    // entries with ID -1 instead of throwing, so the count check alone does not
                    // tell success.
                    allcolItems.AddRange(BarcodeDecoding(strBarCode, iCompanyId, ref bIsPackData));

                    if (allcolItems != null && allcolItems.Count > 0)
                    {
                        
                        // Non-pack: only fields that identify a product are sent to the lookup.
                        // The other decoded fields stay in allcolItems and are attached to every
                        // match below.
                        if (!bIsPackData)
                        {
                            for (i = 0; i < allcolItems.Count; i++)
                            {
                                bIsValid = false;
                                // The ID is cast to byte before the enum, so only its low byte
                                // selects the BarCodeField value.
                                switch ((BarCodeField)(byte)allcolItems[i].ID)
                                {
                                    case BarCodeField.ProductCode:
                                    case BarCodeField.Barcode1Id:
                                    case BarCodeField.ProductId:
                                    case BarCodeField.Barcode1:
                                    case BarCodeField.Barcode2:
                                    case BarCodeField.Barcode3:
                                        {
                                            bIsValid = true;
                                            break;
                                        }
                                }

                                if (bIsValid)
                                {
                                    item = new IdNamePair();
                                    item.Tag = allcolItems[i].Tag;
                                    item.ID = allcolItems[i].ID;
                                    items.Add(item);
                                }
                            }
                        }
                        else
                        {
                            // Pack: the decoded fields are returned directly as one entry. Its ID
                            // is the ProductId field, or 0 when that field is absent, and its Tag
                            // is the list of all field values. The default-template fallback is
                            // never reached from here.
                            List<IdValuePair> list = new List<IdValuePair>();
                            int iProductId = 0;

                            for (i = 0; i < allcolItems.Count; i++)
                            {
                                if (allcolItems[i].ID == (byte)BarCodeField.ProductId)
                                {
                                    // Convert.ToInt32 of the ProductId Tag throws for a
                                    // non-numeric value.
                                    iProductId = Convert.ToInt32(allcolItems[i].Tag);
                                }
                                list.Add(new IdValuePair(allcolItems[i].ID, allcolItems[i].Tag));
                            }

                            IdNamePair[] packItems = new IdNamePair[] {new IdNamePair()};
                            packItems[0].ID = iProductId;
                            packItems[0].Tag = list;

                            return packItems;
                        }
                    }

                }
                else
                {
                    // A plain code is sent whole, as the Tag of one entry with ID -1.
                    item = new IdNamePair();
                    item.Tag = strBarCode;
                    item.ID = -1;
                    items.Add(item);
                }

                if (items.Count > 0)
                {
                    // Each result from the array overload must carry an IdValuePair in Tag. Its ID
                    // becomes the ProductId field and its Value becomes the Barcode field.
                    allItems.AddRange(GetBarCodeProductId(items.ToArray(), iCompanyId));

                    for (i = 0; i < allItems.Count; i++)
                    {
                        IdValuePair pair = ((IdValuePair)allItems[i].Tag);
                        arr = new List<IdValuePair>();

                        arr.Add(new IdValuePair((int)InventoryFields.ProductId, pair.ID));
                        arr.Add(new IdValuePair((int)InventoryFields.Barcode, pair.Value));

                        // Every decoded template field is appended after ProductId and Barcode.
                        // For a plain code allcolItems is empty, so only those two are present.
                        foreach (IdNamePair pairItem in allcolItems)
                        {
                            arr.Add(new IdValuePair(pairItem.ID, pairItem.Tag));
                        }

                        allItems[i].Tag = arr;
                    }
                }                
            }

            // Fallback runs only for a plain code, not starting with '^', that matched no product.
            if (allItems.Count == 0 && strBarCode != null && strBarCode.Length > 0 && strBarCode[0] != '^')
            {
                Filter objfilter = new Filter();
                string strBcdTemplateName = string.Empty;

                // Returns the default template's prefix character, or 0 when there is none, and
                // fills strBcdTemplateName.
                char BcdPrefix = objfilter.LoadDefaultBarcodeTemplate(iCompanyId, ref strBcdTemplateName);

                if (BcdPrefix != 0)
                {
                    bool IsDefaultTemplate = true;

                    // When a template name is set, the retry happens only if the code starts with
                    // that name, compared case-insensitively.
                    if (!string.IsNullOrEmpty(strBcdTemplateName))
                    {
                        if (!strBarCode.StartsWith(strBcdTemplateName, StringComparison.CurrentCultureIgnoreCase))
                            IsDefaultTemplate = false;
                    }

                    if (IsDefaultTemplate)
                    {
                        // For example, "AB123" with prefix 'X' becomes "^XAB123" and is decoded
                        // with template X. Because it now starts with '^', the recursive call
                        // cannot enter this fallback again, so recursion stops after one level.
                        strBarCode = strBarCode.Insert(0, string.Format("{0}{1}", '^', BcdPrefix));

                        IdNamePair[] arBarDate = GetBarCodeProductId(strBarCode, iCompanyId);

                        // The decoded results are passed by ref to
                        // CheckProductInDefaultBarcodeTemplate before they are added, so that call
                        // can replace the array.
                        objfilter.CheckProductInDefaultBarcodeTemplate(ref arBarDate, BcdPrefix, iCompanyId);

                        allItems.AddRange(arBarDate);
                    }
                }
            }


            return allItems.ToArray();
        }

        /// <summary>
        /// Splits a template barcode into BarCodeField entries: ID is the field, Name is the enum
        /// name, and Tag is the value. Failures, including exceptions, become entries with ID -1
        /// whose Name carries the message, so the method does not throw.
        /// </summary>
        private IdNamePair[] BarcodeDecoding(string strBarcode, int iCompanyId, ref bool bIsPack)
        {
            char cCharacter = '\0';
            int i = 0, iSkippedLen = 0;
            long gID = -1;
            BarCodeGenerator genData = null;
            BarCodePackField data = null;
            IdNamePair item = null;
            List<IdNamePair> allItems = new List<IdNamePair>();
            Filter objfilter = new Filter();

            try
            {
                // Codes shorter than 3 characters are rejected before any template lookup.
                if (strBarcode == null || strBarcode.Length < 3)
                {
                    item = new IdNamePair();
                    item.ID = -1;
                    item.Name = "Invalid Bar Code";
                    allItems.Add(item);

                    return allItems.ToArray();
                }

                // The layout is an optional '^', one character that selects the template, the
                // template's InitialString, then the data. InitialString is skipped by length only
                // and never compared. For example, "^X" followed by a two-character InitialString
                // makes the data start at index 4.
                iSkippedLen = ((strBarcode[0] == '^') ? 1 : 0);

                cCharacter = strBarcode[iSkippedLen];

                genData = objfilter.LoadBarCodeData(cCharacter, iCompanyId);

                iSkippedLen++;

                if (genData == null)
                {
                    item = new IdNamePair();
                    item.ID = -1;
                    item.Name = "No data found";
                    allItems.Add(item);
                }
                else
                {
                    // bIsPack is set only when a template was found; otherwise the caller's value
                    // stays.
                    bIsPack = genData.IsPackData;

                    iSkippedLen += genData.InitialString.Length;

                    if (genData.IsPackData)
                    {
                        // Pack data is the rest of the string read as an Int64 key for the stored
                        // pack record. A non-numeric value throws and ends up as an error entry.
                        if (iSkippedLen < strBarcode.Length)
                        {
                            gID = Convert.ToInt64(strBarcode.Substring(iSkippedLen, strBarcode.Length - iSkippedLen));
                            data = objfilter.LoadPackFieldData(gID, iCompanyId);

                            // Each field id listed in PackData becomes one entry with its value
                            // taken from the pack record. ProductId and Barcode1Id both take
                            // data.ProductId, and ids not handled by the switch keep a null Tag.
                            foreach (int id in genData.PackData)
                            {
                                item = new IdNamePair();
                                item.ID = id;
                                item.Name = Convert.ToString((BarCodeField)(byte)id);

                                switch ((BarCodeField)(byte)id)
                                {
                                    case BarCodeField.Batches:
                                        {
                                            item.Tag = data.Batches;
                                            break;
                                        }
                                    case BarCodeField.Gross:
                                        {
                                            item.Tag = data.Gross;
                                            break;
                                        }
                                    case BarCodeField.Quantity:
                                        {
                                            item.Tag = data.Quantity;
                                            break;
                                        }
                                    case BarCodeField.Rates:
                                        {
                                            item.Tag = data.Rates;
                                            break;
                                        }
                                    case BarCodeField.ProductId:
                                    case BarCodeField.Barcode1Id:
                                        {
                                            item.Tag = data.ProductId;
                                            break;
                                        }
                                    case BarCodeField.RMA:
                                        {
                                            item.Tag = data.RMA;
                                            break;
                                        }
                                    case BarCodeField.Units:
                                        {
                                            item.Tag = data.Units;
                                            break;
                                        }
                                    case BarCodeField.Spaces:
                                        {
                                            item.Tag = data.Spaces;
                                            break;
                                        }
                                    case BarCodeField.Slash:
                                        {
                                            item.Tag = data.Slash;
                                            break;
                                        }
                                    case BarCodeField.Minus:
                                        {
                                            item.Tag = data.Minus;
                                            break;
                                        }
                                    case BarCodeField.Underscore:
                                        {
                                            item.Tag = data.Underscore;
                                            break;
                                        }
                                    case BarCodeField.Barcode1:
                                        {
                                            item.Tag = data.Barcode1;
                                            break;
                                        }
                                    case BarCodeField.Barcode2:
                                        {
                                            item.Tag = data.Barcode2;
                                            break;
                                        }
                                    case BarCodeField.Barcode3:
                                        {
                                            item.Tag = data.Barcode3;
                                            break;
                                        }
                                }
                                allItems.Add(item);
                            }
                        }
                        else
                        {
                            item = new IdNamePair();
                            item.ID = -1;
                            item.Name = "Body Id Not Found for Pack data";
                            allItems.Add(item);
                        }
                    }
                    else
                    {
                        // Non-pack templates need at least one body definition to slice the code.
                        if (genData.BodyData == null || genData.BodyData.Length == 0)
                        {
                            item = new IdNamePair();
                            item.ID = -1;
                            item.Name = "No definition found for Nonpack data";
                            allItems.Add(item);
                        }
                        else
                        {
                            // The data is cut into fixed-width fields in BodyData order, and a
                            // field that runs past the end takes whatever remains. For example,
                            // data "001234" with a 3-char ProductCode and a 3-char Quantity with
                            // Divider 100 gives "001" and 2.34.
                            foreach (BarCodeBody body in genData.BodyData)
                            {
                                item = new IdNamePair();
                                item.ID = body.Field;
                                item.Name = Convert.ToString((BarCodeField)(byte)body.Field);

                                if ((iSkippedLen + body.NoOfChar) <= strBarcode.Length)
                                {
                                    item.Tag = strBarcode.Substring(iSkippedLen, body.NoOfChar);
                                }
                                else
                                {
                                    item.Tag = strBarcode.Substring(iSkippedLen, (strBarcode.Length - iSkippedLen));
                                }

                                if (body.Divider != 0)
                                {
                                    // A nonzero Divider turns the slice into a double divided by
                                    // it. A non-numeric slice throws and ends up as an error
                                    // entry.
                                    item.Tag = Convert.ToDouble(item.Tag) / (double)body.Divider;
                                }

                                allItems.Add(item);
                                // The position advances by the full NoOfChar even for a short last
                                // field. A later field starting beyond the end makes Substring
                                // throw, which the catch turns into an error entry.
                                iSkippedLen += body.NoOfChar;
                            }
                        }
                    }
                }
                
                
            }
            catch (Exception exc)
            {
                // The error entry is appended after any fields already decoded, so callers can
                // receive partial fields followed by an ID -1 entry.
                item = new IdNamePair();
                item.ID = -1;
                item.Name = exc.Message;
                allItems.Add(item);
            }

            return allItems.ToArray();
        }

        #endregion
    }
}

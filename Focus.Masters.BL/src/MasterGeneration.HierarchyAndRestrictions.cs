/*
 * Expands master records into their descendants within a tree and returns the ids, taking them
 * from the ProngHorn cache when sockets and masters are enabled for the company and from stored
 * procedures otherwise. One overload then filters the ids by a user's report rights:
 * ReportRestrictionMasterIds yields an id list plus an exclude flag, and these decide whether that
 * list is subtracted from the expansion or intersected with it. The database paths share the m_db
 * and m_dbCon fields, and some methods create m_db on demand when it is null. The file also pushes
 * a do-not-restrict flag down tree 0 inside the current transaction, and tests whether a product
 * hierarchy appears in the year's RMA rows.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.ServiceModel;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;
using Focus.DatabaseFactory;
using Focus.Pronghorn.BL;

namespace Focus.Masters.BL
{
    public partial class MasterGeneration:IMaster
    {
        #region tree replication

        /// <summary>
        /// Sets bDoNotRestrict on one master, then copies a value of 1 down to every descendant in
        /// tree 0 with a recursive CTE. It runs on m_Trans, so it commits or rolls back with the
        /// caller's transaction.
        /// </summary>
        private void UpdateDonnotRestrict(int MasterId, int MasterTypeId, string strMasterName,short DonotRestrict)
        {
            string strDonotRestrict = string.Empty;
            string strDonotRestrictAlies = string.Empty;
            DbCommand dbCommand = null;
            // Whatever NonReadUncommited returns for this master type is placed right after the
            // table name in both FROM clauses of the CTE.
            string strNoLockForMaster =  NonReadUncommited(MasterTypeId, "");
            // The CTE anchor picks the master only if its flag is now 1, and the recursive part
            // adds the children of each row found. Example: setting 1 on master 10, whose child is
            // 11 and grandchild is 12, marks all three. Setting 0 leaves the anchor empty, so
            // descendants keep their current values.
            strDonotRestrict = string.Format(@" update {0} set bDoNotRestrict={1} where iMasterId={2};
                        with Masters(iMaserId , iParentID )
                        as
                        (
                        Select {3}.iMasterId, {4}TreeDetails.iParentId from {5} {6}
                        inner join {7}TreeDetails on {8}.iMasterId= {9}TreeDetails.iMasterId
                        where bDoNotRestrict=1 and iTreeId=0 and  {10}.iMasterId={11}
                        union all
                        Select {12}.iMasterId, {13}TreeDetails.iParentId from {14} {15}
                        inner join {16}TreeDetails on {17}.iMasterId= {18}TreeDetails.iMasterId
                        inner join Masters on Masters.iMaserId= {19}TreeDetails.iParentId
                        where {19}TreeDetails.iTreeId=0

                        )
                        Update {20} set bDoNotRestrict=1
                        from {21} 
                        inner join Masters on {22}.iMasterId=Masters.iMaserId", 
                        strMasterName, DonotRestrict, MasterId, strMasterName, strMasterName, strMasterName, 
                        strNoLockForMaster, strMasterName, strMasterName, strMasterName, strMasterName,MasterId,        
                        strMasterName, strMasterName, strMasterName, strNoLockForMaster, strMasterName, strMasterName, 
                        strMasterName, strMasterName, strMasterName, strMasterName, strMasterName);



            // The statement text is built by string formatting. Table names and ids come straight
            // from the arguments, with no parameters.
            dbCommand = m_db.GetSqlStringCommand(strDonotRestrict);
            m_db.ExecuteNonQuery(dbCommand, m_Trans);
        }


        #endregion

        /// <summary>
        /// Returns true when the hierarchy of MasterId has any product, other than those with
        /// iStatus 5, in this year's RMA body rows. A failure also returns false, so callers must
        /// check strErrorMsg to tell "not found" apart from an error.
        /// </summary>
        private bool IsProductInRma(int iCompanyId, int MasterId, ref string strErrorMsg)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            try
            {
                // The RMA and inventory-data table names carry the year id as a suffix, so each
                // lookup reads only the current year's tables.
                int iYearId = FConvert.GetYearId(iCompanyId);
                DbCommand dbCommand = null;
                string strIsProductExistQuery = string.Format(@"select case count(*) when  0 then 0 else 1 end IsProductExist  from tCore_Rma_{0} R
                                join tCore_Indta_{1} I on I.iBodyId = R.iBodyId
                                join mCore_Product P on P.iMasterId = I.iProduct
                                join fCore_GetProductHierarchy ({2},0) Hierarchy on Hierarchy.iMasterId=P.iMasterId
                                where P.iStatus<>5", iYearId, iYearId, MasterId);

                dbCommand = m_db.GetSqlStringCommand(strIsProductExistQuery);
                
                // The query yields 0 or 1 whatever the match count, which converts directly to a
                // bool.
                return Convert.ToBoolean(m_db.ExecuteScalar(dbCommand));
            }
            catch (Exception e) 
            {
                strErrorMsg = e.Message;
                return false;
            }
        }

        #region Master Hirarchy
        /// <summary>
        /// Returns the comma-separated ids of each given master and its descendants in tree
        /// iTreeId. Saved is true on success, and ID echoes the tree id.
        /// </summary>
        public ReturnMessege GetMasterHirarchy(int iMasterTypeId, string sMasterIds, int iTreeId, bool bIsReport, bool IsCustomerReport, int iCompanyId)
        {
            if (bWriteLog) FConvert.LogFile("ReportSpeedTest.txt", string.Format("Enter in  METHOD:{1} Time:{0}  ", DateTime.Now, MethodBase.GetCurrentMethod().Name));
            
            ReturnMessege objMessage=new ReturnMessege();
            objMessage.ErrorMessege = "";
            try
            {
                objMessage.ErrorMessege = "";
                // Cache path: each id is expanded separately through ProngHorn, and the stored
                // procedures are not used.
                if (ProngHorn.USESOCKET(iCompanyId) && ProngHorn.GetSocketFlag(iCompanyId).MastersEnabled)
                {
                    string strMasterHierarchyIds = string.Empty;
                    // Each element must parse as an int. An empty or non-numeric entry throws, and
                    // the outer catch then sets ErrorMessege.
                    string[] masterIds = sMasterIds.Split(',');
                    List<MasterIdAndParentId> objMaster = new List<MasterIdAndParentId>();
                    int iIsReport = 0;
                    // The report variant is used only when both flags are set. The
                    // non-short-circuit & gives the same result as && for bools.
                    if (bIsReport & IsCustomerReport)
                    {
                        iIsReport = 1;
                    }
                    for (int i = 0; i < masterIds.Length; i++)
                    {
                        // Results are appended without removing duplicates, so overlapping
                        // subtrees can repeat ids.
                        objMaster.AddRange(ProngHorn.GetMasterHierarchy(iMasterTypeId, Convert.ToInt32(masterIds[i]), iTreeId, iIsReport, iCompanyId).ToList());
                    }
                        strMasterHierarchyIds = GetMasterHierarchyStringIds(objMaster.ToArray());
                    objMessage.Value = strMasterHierarchyIds;
                    objMessage.Saved = true;
                    objMessage.ID = iTreeId;

                    return objMessage;
                }
                
                if (m_db == null)
                {
                    m_db = DatabaseWrapper.GetDatabase(iCompanyId);
                }
                int iUserId = 0;
               // C r e a t i n g   d b   c o m m a n d
                DbCommand dBCommand=null;
                dBCommand = m_db.DbProviderFactory.CreateCommand();
                dBCommand.CommandType = CommandType.StoredProcedure;
                System.Text.StringBuilder strIds;
                using (m_dbCon = m_db.CreateConnection())
                {
                    try
                    {
                        
                        m_dbCon.Open();
                        // The same flag test picks the report-specific procedure on the database
                        // path. Both procedures take the same three parameters.
                        if (bIsReport & IsCustomerReport)
                        {

                            dBCommand = m_db.GetStoredProcCommand("pCore_GetMasterHierarchyForReport");
                        }
                        else
                        {
                            dBCommand = m_db.GetStoredProcCommand("pCore_GetMasterHierarchy");
                        }
                        
                        m_db.AddInParameter(dBCommand, "@iMasterTypeId", DbType.Int32, iMasterTypeId);
                        m_db.AddInParameter(dBCommand, "@sMasterIds", DbType.String, sMasterIds);
                        m_db.AddInParameter(dBCommand, "@TreeId", DbType.Int32, iTreeId);
                        // A timeout of 0 lets the procedure run without a time limit.
                        dBCommand.CommandTimeout = 0;
                        IDataReader reader=m_db.ExecuteReader(dBCommand);
                        strIds = new System.Text.StringBuilder();
                        // Each Master_Id row is followed by a comma. The last comma is trimmed
                        // after the connection is closed.
                        while (reader.Read())
                        {
                            strIds.Append(reader["Master_Id"]);
                            strIds.Append(",");
                        }
                        reader.Close();
                    }
                    catch (Exception e)
                    {
                        
                        // Failures inside the connection block return at once with Saved false.
                        // The finally block still closes m_dbCon.
                        FConvert.LogFile(strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, MethodBase.GetCurrentMethod().Name, "Errro: " + e.ToString()));
                        objMessage.ErrorMessege = e.Message;
                        objMessage.Saved = false;

                        return objMessage;
                    }
                    finally
                    {
                        if (m_dbCon != null && m_dbCon.State == System.Data.ConnectionState.Open)
                        {
                            m_dbCon.Close();
                        }
                        
                    }
                }

                // Example: rows 5, 7 and 9 build "5,7,9,", which becomes "5,7,9". With no rows the
                // value is an empty string.
                if (strIds.Length > 0) strIds.Remove(strIds.Length - 1, 1);
                objMessage.Value = strIds.ToString();
                objMessage.Saved = true;
                objMessage.ID = iTreeId;
                // The exit timing line is written only on the database success path.
                if (bWriteLog) FConvert.LogFile("ReportSpeedTest.txt", string.Format("Exit from  METHOD:{1} Time:{0}  ", DateTime.Now, MethodBase.GetCurrentMethod().Name));
                return objMessage;
            }
            catch (Exception e)
            {
                // Errors outside the connection block set ErrorMessege but leave Saved at its
                // default.
                FConvert.LogFile(strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, MethodBase.GetCurrentMethod().Name, "Errro: " + e.ToString()));
                objMessage.ErrorMessege = e.Message;
            }
            return objMessage;
        }
        
        /// <summary>
        /// Joins the ids with commas and no trailing separator. Example: ids -4 and 6 give "4,6",
        /// and an empty array gives "".
        /// </summary>
        private string GetMasterHierarchyStringIds(MasterIdAndParentId[] arrMaster)  {
           
            StringBuilder strbldr = new StringBuilder("");
            for (int i = 0; i < arrMaster.Length; i++)
            {
                // Negative ids from the cache are turned positive before they are returned.
                strbldr.Append(Math.Abs(arrMaster[i].MasterId).ToString());
                if (i < arrMaster.Length - 1)
                    strbldr.Append(",");
            }
            return strbldr.ToString();
        }
        
        /// <summary>
        /// Same expansion as GetMasterHirarchy, but each row keeps its group flag as a
        /// CheckedBuffer instead of being joined into a string.
        /// </summary>
        public List<CheckedBuffer> GetMasterHirarchyCheckedBuffer(int iMasterTypeId, string sMasterIds, int iTreeId, int iCompanyId)  
        {
            List<CheckedBuffer> objCheckedBufferList = new List<CheckedBuffer>();
            // The cache path sits outside the try block, so parse or cache exceptions reach the
            // caller.
            if (ProngHorn.USESOCKET(iCompanyId) && ProngHorn.GetSocketFlag(iCompanyId).MastersEnabled)
            {
                List<MasterIdAndParentId> objMaster = new List<MasterIdAndParentId>();
                string[] masterIds = sMasterIds.Split(',');
                for (int i = 0; i < masterIds.Length; i++)
                {
                    // Always asks the cache for the non-report hierarchy.
                    objMaster.AddRange(ProngHorn.GetMasterHierarchy(iMasterTypeId, Convert.ToInt32(masterIds[i]), iTreeId, 0, iCompanyId).ToList());
                }
                for (int i = 0; i < objMaster.Count; i++)
                {
                    CheckedBuffer objBuffer = new CheckedBuffer();
                    // Unlike GetMasterHierarchyStringIds, this keeps the id's sign.
                    objBuffer.ID = Convert.ToInt32(objMaster[i].MasterId);
                    objBuffer.IsGroup = Convert.ToBoolean(objMaster[i].bGroup);
                    objCheckedBufferList.Add(objBuffer);
                }
                return objCheckedBufferList;
            }
            try
            {
                int iUserId = 0;
                // C r e a t i n g   d b   c o m m a n d
                DbCommand dBCommand = null;
                // This method does not create m_db. It must already be set, or the resulting
                // exception is logged and an empty list is returned.
                dBCommand = m_db.DbProviderFactory.CreateCommand();
                dBCommand.CommandType = CommandType.StoredProcedure;
                using (m_dbCon = m_db.CreateConnection())
                {
                        m_dbCon.Open();
                        // Always uses the non-report procedure, matching the cache path's report
                        // value of 0.
                        dBCommand = m_db.GetStoredProcCommand("pCore_GetMasterHierarchy");
                        m_db.AddInParameter(dBCommand, "@iMasterTypeId", DbType.Int32, iMasterTypeId);
                        m_db.AddInParameter(dBCommand, "@sMasterIds", DbType.String, sMasterIds);
                        m_db.AddInParameter(dBCommand, "@TreeId", DbType.Int32, iTreeId);
                        dBCommand.CommandTimeout = 0;
                        IDataReader reader = m_db.ExecuteReader(dBCommand);
                        System.Text.StringBuilder strIds = new System.Text.StringBuilder();
                        while (reader.Read())
                        {
                            CheckedBuffer objBuffer = new CheckedBuffer();
                            objBuffer.ID = Convert.ToInt32(reader["Master_Id"]);
                            objBuffer.IsGroup = Convert.ToBoolean(reader["bGroup"]);
                            objCheckedBufferList.Add(objBuffer);
                        }
                        reader.Close();
              
                return objCheckedBufferList;
                    
                }
            }
            catch (Exception e)
            {
                FConvert.LogFile(strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, MethodBase.GetCurrentMethod().Name, "Errro: " + e.ToString()));
                // On failure, the rows already read are returned, so the list may be partial, with
                // no error flag.
                return objCheckedBufferList;
            }
        }
        
        /// <summary>
        /// Same expansion as the overload above, but on the database path the result is filtered by
        /// the report access rights of objMasterHierarchy.iUserId. The cache path applies the same
        /// rights to its expansion.
        /// </summary>
        public ReturnMessege GetMasterHirarchy(MasterHierarchy objMasterHierarchy, int iCompanyId)
        {
            // Filtering rule used on both paths: with the exclude flag, the access ids are removed
            // from the expansion; without it, only expansion ids that are also in the access list
            // are kept. Example: expansion "1,2,3" and access "2,3,4" give "1" when excluding and
            // "2,3" otherwise.
            ReturnMessege objReturnMssg = new ReturnMessege();
            objReturnMssg.ErrorMessege = "";
            List<string> lstRestricted = new List<string>();
            string strMasterAccess = string.Empty;
            string strError = string.Empty;
            bool bExclude = false;
            bool bRestricted = false;
            if (ProngHorn.USESOCKET(iCompanyId) && ProngHorn.GetSocketFlag(iCompanyId).MastersEnabled)
            {
                string strMasterHierarchyIds = string.Empty;
                string[] masterIds = objMasterHierarchy.MasterIds.Split(',');
                List<MasterIdAndParentId> objMaster = new List<MasterIdAndParentId>();
                int iIsReport = 0;
                if (objMasterHierarchy.IsReport && objMasterHierarchy.IsCustomerReport)
                {
                    iIsReport = 1;
                }
                for (int i = 0; i < masterIds.Length; i++)
                {
                    objMaster.AddRange(ProngHorn.GetMasterHierarchy(objMasterHierarchy.MasterTypeId, Convert.ToInt32(masterIds[i]),objMasterHierarchy.TreeId, iIsReport, iCompanyId).ToList());
                }
                strMasterHierarchyIds = GetMasterHierarchyStringIds(objMaster.ToArray());
                strMasterAccess = ReportRestrictionMasterIds(objMasterHierarchy.iUserId, objMasterHierarchy.TreeId, objMasterHierarchy.MasterTypeId, ref strError, ref bExclude);
                // An empty or null access string means no restriction, and the expansion is
                // returned unchanged.
                if (strMasterHierarchyIds.Length > 0 && strMasterAccess?.Length > 0)
                {
                    List<string> lstResult = strMasterHierarchyIds.Split(',').ToList();
                    List<string> lstMasterAccess = strMasterAccess.Split(',').ToList();
                    // Except and Intersect also drop duplicate ids. Intersect keeps the order of
                    // the access list, and ids are compared as strings.
                    strMasterHierarchyIds = String.Join(",", bExclude ? lstResult.Except(lstMasterAccess) : lstMasterAccess.Intersect(lstResult));
                }
                objReturnMssg.Value = strMasterHierarchyIds;
                objReturnMssg.Saved = true;
                objReturnMssg.ID = objMasterHierarchy.TreeId;

                return objReturnMssg;
            }
            // Rights are read before the try block, so an exception here is not caught by this
            // method.
            strMasterAccess = ReportRestrictionMasterIds(objMasterHierarchy.iUserId, objMasterHierarchy.TreeId, objMasterHierarchy.MasterTypeId, ref strError,ref bExclude);
            try
            {
                objReturnMssg.ErrorMessege = "";
                if (m_db == null)
                {
                    m_db = DatabaseWrapper.GetDatabase(iCompanyId);
                }
                
                int iUserId = 0;
                // C r e a t i n g   d b   c o m m a n d
                DbCommand dBCommand = null;
                dBCommand = m_db.DbProviderFactory.CreateCommand();
                dBCommand.CommandType = CommandType.StoredProcedure;
                StringBuilder strIds;
                using (m_dbCon = m_db.CreateConnection())
                {
                    try
                    {
                        m_dbCon.Open();
                        if (objMasterHierarchy.IsReport && objMasterHierarchy.IsCustomerReport)
                        {

                            dBCommand = m_db.GetStoredProcCommand("pCore_GetMasterHierarchyForReport");
                        }
                        else
                        {
                            dBCommand = m_db.GetStoredProcCommand("pCore_GetMasterHierarchy");
                        }

                        m_db.AddInParameter(dBCommand, "@iMasterTypeId", DbType.Int32, objMasterHierarchy.MasterTypeId);
                        m_db.AddInParameter(dBCommand, "@sMasterIds", DbType.String, objMasterHierarchy.MasterIds);
                        m_db.AddInParameter(dBCommand, "@TreeId", DbType.Int32, objMasterHierarchy.TreeId);
                        dBCommand.CommandTimeout = 0;
                        IDataReader reader = m_db.ExecuteReader(dBCommand);
                        strIds = new StringBuilder();
                        while (reader.Read())
                        {
                            strIds.Append(reader["Master_Id"]);
                            strIds.Append(",");
                        }
                        reader.Close();
                    }
                    catch (Exception e)
                    {
                        FConvert.LogFile(strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, MethodBase.GetCurrentMethod().Name, "Errro: " + e.ToString()));
                        objReturnMssg.ErrorMessege = e.Message;
                        objReturnMssg.Saved = false;
                        return objReturnMssg;
                    }
                    finally
                    {
                        if (m_dbCon != null && m_dbCon.State == System.Data.ConnectionState.Open)
                        {
                            m_dbCon.Close();
                        }

                    }
                }// using for DB Connection
                if (strIds.Length > 0) strIds.Remove(strIds.Length - 1, 1);
                // bRestricted records that filtering took place. That way an empty filtered list
                // is returned as empty instead of falling back to the full expansion.
                if (strIds != null && strIds.Length > 0 && strMasterAccess?.Length > 0)
                {
                    bRestricted = true;
                    List<string> lstResult = strIds.ToString().Split(',').ToList();
                    List<string> lstMasterAccess = strMasterAccess.Split(',').ToList();


                    if (bExclude)
                    {
                        lstRestricted = lstResult.Except(lstMasterAccess).ToList();
                    }
                    else
                    {
                        lstRestricted = lstMasterAccess.Intersect(lstResult).ToList();
                    }
                }
                objReturnMssg.Value = bRestricted ? String.Join(",", lstRestricted) : strIds.ToString();
                objReturnMssg.Saved = true;
                // iUserId is still 0 at this point, so ID carries 0 on this path.
                objReturnMssg.ID = iUserId;
                return objReturnMssg;
            }
             catch (Exception e)
            {
                FConvert.LogFile(strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, MethodBase.GetCurrentMethod().Name, "Errro: " + e.ToString()));
                objReturnMssg.ErrorMessege = e.Message;
            }
            return objReturnMssg;
        }

        /// <summary>
        /// Returns the comma-separated master ids that limit a user's reports for one master type
        /// and tree. It sets bExclude to say whether the list is a deny list or an allow list.
        /// Company and database come from the m_iCompanyId and m_db fields, not from a parameter.
        /// </summary>
        public string ReportRestrictionMasterIds(int UserId, int TreeId, int MasterTypeId, ref string strError,ref bool bExclude)
        {
            // The type list "2,3,6,7" is passed through to CheckRoleMastersForMasterType
            // unchanged.
            List<MasterRights> objUserRights = CheckRoleMastersForMasterType(UserId, "2,3,6,7", MasterTypeId, m_db, m_iCompanyId, TreeId);
            string strMasterAccess = string.Empty;
            if (objUserRights != null)
            {
                for (int irole = 0; irole < objUserRights.Count; irole++)
                {
                    // When several role entries match the master type, the last one decides
                    // bExclude.
                    if (objUserRights[irole].ID == MasterTypeId)
                    {
                        bExclude = objUserRights[irole].Exclude;
                        strMasterAccess = Convert.ToString(objUserRights[irole].Tag);
                        
                    }
                }
            }

            string strMasterName= GetMasterName(MasterTypeId, m_iCompanyId, ref strError);

            // User-level restrictions are checked first, using the bExclude found above. Their
            // result replaces the string taken from the role loop.
            strMasterAccess = MastersCheckUserMasters(UserId, MasterTypeId.ToString(), false, 2, m_iCompanyId, strMasterName, TreeId, bExclude);
            if (strMasterAccess == string.Empty) 
            {
                // Role-level restrictions apply only when the user has none, and they may change
                // bExclude through the ref parameter.
                strMasterAccess = MastersCheckRoleMasters(UserId, MasterTypeId.ToString(), false, 2, m_iCompanyId, strMasterName, TreeId, ref bExclude);
            }
 
            // An empty result means neither the user nor the role restricts this master type.
            return strMasterAccess;
        }


        #endregion
        
    }
}

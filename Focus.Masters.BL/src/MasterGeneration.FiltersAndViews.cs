/*
 * Builds SQL fragments for filtering and paging master records, expands restricted master ids
 * through their group hierarchy, and saves, reads and deletes saved views and tree column layouts.
 * The text-filter and paging helpers only return strings for callers to splice into larger
 * queries, while the view and layout methods run their own commands against cCore_TreeView,
 * cCore_ViewConditions and cCore_TreeCustomization. The public entry points create m_db from the
 * company id when it is still null. SaveTreeCustomization, CreateView and DeleteView store their
 * connection and transaction in the shared m_dbCon and m_Trans fields, and SaveViewCondition and
 * CreateCustomizedTreeMasterView run their commands on whatever m_Trans holds. That is why
 * CreateView can open the transaction, call SaveViewCondition, and commit or roll back both steps
 * together. Failures are logged to strImportLogBC and reported through the returned message object
 * or an empty string instead of being rethrown.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections;
using System.Data;
using System.Data.Common;

using Focus.Common.DataStructs;
using Focus.Common;
using Focus.DatabaseFactory;
using Focus.Masters.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.Common.BL;
using Focus.CoreMasters.DataStructs;
using CompareWith = Focus.Masters.DataStructs.CompareWith;
#endregion
namespace Focus.Masters.BL
{
    /// <summary>
    /// This class performs all the database operations related to master operations
    /// </summary>
    public partial class MasterGeneration : IMaster
    {
        /// <summary>
        /// Returns a comma-separated list of the given master ids plus every master reachable
        /// beneath them through group nodes in the tree details table, or an empty string when the
        /// query yields nothing. strTableName must contain an underscore and have at least one
        /// character before it, otherwise the Substring calls below throw.
        /// </summary>
        private string GetRestrictedHierarchyMasterIds(string strRestriction, string strTableName)
        {
            // Timing entries go to ReportSpeedTest.txt only when bWriteLog is set; the same
            // pattern brackets the query execution further down.
            if (bWriteLog)
                FConvert.LogFile("ReportSpeedTest.txt", "Enter in  METHOD:" + System.Reflection.MethodBase.GetCurrentMethod().Name + " Time:" + DateTime.Now.ToString() + "  ");
            string strSql = "";
            string strHierarchyMasterIds = "";
            ArrayList lstMasterIds = new ArrayList();
            StringBuilder strQueryCondition = new StringBuilder();
            DbCommand dbCommand;

            // Example: "mCore_Account" has its underscore at index 5, so the type part is
            // Substring(1, 4) = "Core" and the name part is everything after the underscore,
            // "Account".
            string sTableTypeName = strTableName.Substring(1, strTableName.IndexOf('_') - 1);
            string sTableName = strTableName.Substring(strTableName.IndexOf('_') + 1, strTableName.Length - (strTableName.IndexOf('_') + 1));

            string accountrestriction = String.Empty;

            // For the account table only, both halves of the recursive query get an extra
            // condition on iAccountType, so rows with that type are left out of the anchor and are
            // never followed during recursion.
            if (strTableName.Length > 0 && strTableName.ToLower() == "mcore_account")
            {
                accountrestriction = string.Format("and {0}.iAccountType<>31", strTableName);
            }

            // This hint is placed directly after the table name in both the anchor and the
            // recursive select. For the account and product tables it is emptied, so those two
            // tables are read without it.
            string NoLock = "WITH(NOLOCK ReadUnCommitted)";
            if (strTableName.ToLower() == "mcore_account" || strTableName.ToLower() == "mcore_product")
            { NoLock = ""; }

            // The anchor selects the requested ids by joining the XML list, whose R elements carry
            // ID attributes, against the table and its TreeDetails rows with iTreeId 0. The
            // recursive part adds any row whose parent is already in the CTE and is a group
            // (bGroup = 1), so leaf masters stop the descent. MAXRECURSION 0 removes SQL Server's
            // recursion depth limit for deep trees. Duplicates in the input are removed first, for
            // example "5,7,5" becomes "5,7". The 22 format arguments fill placeholders {0} to {21}
            // in order, so adding a placeholder means shifting the argument list to match.
            strSql = string.Format(
                @"declare @AccountClubBy as xml
                    Set @AccountClubBy= '{0}';
                    with RecursionCTE (iMasterId ,iParentId,bGroup  )  
                    as  
                    (  
                    select {1}.iMasterId,isnull({2}TreeDetails.iParentId,0),{3}.bGroup   from {4} {5}
                    inner JOIN {6}TreeDetails WITH(NOLOCK ReadUnCommitted) on {7}.iMasterId=ISNULL({8}TreeDetails.iMasterId,0)  
	                inner join (SELECT T.c.value('./@ID', 'int') as iMasterId, T.c.value('./@P', 'int') as iParentId , T.c.value('./@iR', 'int') as iRowSeq
                                FROM @AccountClubBy.nodes('/R') T(c) 
                                ) MasterIds on {9}.iMasterId=MasterIds.iMasterId
                    where iTreeId=0 --and {10}.iMasterId=@iMasterId  
	                {11}   
                        union all  
                        Select R1.iMasterId,R1.iParentId,R1.bGroup from  
                        (select {12}.iMasterId,isnull({13}TreeDetails.iParentId,0) iParentId,{14}.bGroup  from {15} {16}  
                    inner JOIN {17}TreeDetails WITH(NOLOCK ReadUnCommitted) on {18}.iMasterId=ISNULL({19}TreeDetails.iMasterId,0)  
                    where iTreeId=0 and {20}.iMasterId>0
                   {21} 
                    ) R1  
                        join RecursionCTE as R2 on R2.iMasterId = R1.iParentId and  R2.bGroup=1   
                        )  

		                select distinct iMasterId  from RecursionCTE OPTION (MAXRECURSION 0)  "
            , GetMasterIdsXML(string.Join(",", strRestriction.Split(',').Distinct().ToArray())), strTableName, strTableName,
              strTableName, strTableName, NoLock, strTableName, strTableName, strTableName, strTableName, strTableName, accountrestriction,
              strTableName, strTableName, strTableName, strTableName, NoLock, strTableName, strTableName, strTableName, strTableName, accountrestriction);
            // A CommandTimeout of 0 lets the command wait without limit, because a large hierarchy
            // walk may take longer than the default.
            dbCommand = m_db.GetSqlStringCommand(strSql);
            dbCommand.CommandTimeout = 0;
            if (bWriteLog)
                FConvert.LogFile("ReportSpeedTest.txt", "Before Executing Query in  METHOD:" + System.Reflection.MethodBase.GetCurrentMethod().Name + " Time:" + DateTime.Now.ToString() + "  Query:" + strSql);
            IDataReader dataReader = m_db.ExecuteReader(dbCommand);
            while (dataReader.Read())
            {
                // Each row holds one id from the CTE's distinct select; the values are kept as
                // boxed objects and are only turned into text when joined.
                lstMasterIds.Add(dataReader[0]);
            }

            if (lstMasterIds != null && lstMasterIds.Count > 0)
            {
                // Distinct on the boxed values compares them by value, and string.Join turns each
                // one into text. Example: rows 5, 12, 31 give "5,12,31".
                strHierarchyMasterIds = string.Join(",", lstMasterIds.ToArray().Distinct());

            }
            // The reader is closed before the command's connection so the connection is not closed
            // under an open reader.
            dataReader.Close();
            dbCommand.Connection.Close();
            if (bWriteLog)
                FConvert.LogFile("ReportSpeedTest.txt", "After Executing Query and filling data  METHOD:" + System.Reflection.MethodBase.GetCurrentMethod().Name + " Time:" + DateTime.Now.ToString() + "  ");

            return strHierarchyMasterIds;
        }


        /// <summary>
        /// Reads a master group id from the year-specific preference table (category 0, field
        /// iTag). A positive id is passed to COptionbase.CheckRoleMasters, which builds the role
        /// filter string and may set bExcluded. When there is no row, ExecuteScalar gives null and
        /// Convert.ToInt32 turns it into 0, so the method returns "" and bExcluded keeps the
        /// caller's value.
        /// </summary>
        private string GetSecurityFilterStringForBalances(int iUserId, int iCompanyId, int iYearId, int iTag, ref bool bExcluded)
        {
            string strSql = string.Format("select iValue from cCore_PreferenceVal_{0}  WITH (READUNCOMMITTED) " +
                                           "where iCategory = {1} and iFieldId = {2}", iYearId, 0, iTag);
            DbCommand dbCommand = null;
            dbCommand = m_db.GetSqlStringCommand(strSql);
            int iMasterGroupId = Convert.ToInt32(m_db.ExecuteScalar(dbCommand));
            if (iMasterGroupId > 0)
            {
                COptionbase objOptionBase = new COptionbase();
                return objOptionBase.CheckRoleMasters(iUserId, iMasterGroupId.ToString(), false, 1, iCompanyId, ref bExcluded);
            }
            return "";
        }




        /// <summary>
        /// Turns one search value into a case-insensitive predicate on strFeildName by wrapping
        /// both sides in LOWER and using a Unicode literal. Single quotes are doubled first and
        /// null becomes empty. Example: StartsWith with value O'Neil on sName yields LOWER(sName)
        /// Like LOWER(N'O''Neil%'). With an empty value, Contains becomes Like '%%', which matches
        /// every non-null value.
        /// </summary>
        private string FilterType(int iFilterType, string strValue, string strFeildName)
        {
            string strQry = "";
            strValue = (strValue ?? "").Replace("'", "''");
            #region Switch for Filters
            switch (iFilterType)
            {
                case (int)DataStructs.TextFilterTypes.IsExactly:
                    strQry = "LOWER(" + strFeildName + ")=LOWER( N'" + strValue + "')";
                    break;
                case (int)DataStructs.TextFilterTypes.Contains:
                    strQry = "LOWER(" + strFeildName + ") Like LOWER(N'%" + strValue + "%')";
                    break;
                case (int)DataStructs.TextFilterTypes.IsNotEqualTo:
                    strQry = "LOWER(" + strFeildName + ")<> LOWER(N'" + strValue + "')";
                    break;
                case (int)DataStructs.TextFilterTypes.StartsWith:
                    strQry = "LOWER(" + strFeildName + ") Like LOWER(N'" + strValue + "%') ";
                    break;
                case (int)DataStructs.TextFilterTypes.EndWith:
                    strQry = "LOWER(" + strFeildName + ") Like LOWER(N'%" + strValue + "') ";
                    break;
                // default c contains
                default:
                    // Any filter type not listed above, including Contains itself, gives the same
                    // contains pattern.
                    strQry = "LOWER(" + strFeildName + ") Like LOWER(N'%" + strValue + "%') ";
                    break;
            }
            #endregion
            return strQry;

        }

        /// <summary>
        /// ORs one FilterType predicate per requested field into a single condition string. With
        /// bRowCount true, sName and Alias are used as bare column names. Otherwise sName is
        /// qualified with strViewName and Alias is mapped to the language alias tables
        /// AL{LangId}.sName. Other fields go through QuoteColumnName.
        /// </summary>
        private string RetrunFilterQuery(string[] arrFeildName, string strSearchText, int iFilterType, string strTableName, string strViewName, bool bRowCount,
                                            int LoginLangId, int LoginAltLangId, int DefLangId)
        {
            StringBuilder strQry = new StringBuilder();

            // The extra alias search is switched on only for non-count queries when Alias was not
            // requested, the login language is not the default language, and sName is among the
            // fields. In that case, a name search also matches the translated names after the
            // loop.
            bool bcheckSecondAlise = false;
            if (bRowCount == false)
            {
                if (arrFeildName != null && arrFeildName.Length > 0 && arrFeildName.Where(s => s == "Alias").Count() == 0
                    && LoginLangId != DefLangId)
                {
                    if (arrFeildName.Where(s => s == "sName").Count() > 0)
                        bcheckSecondAlise = true;
                }
            }
            try
            {
                // A null field array throws here, and the catch below turns that into an empty
                // string result.
                for (int j = 0; j < arrFeildName.Length; j++)
                {
                    // Predicates are joined with " or ", so a record matches if any field matches
                    // the search text.
                    if (j > 0)
                    {
                        strQry.Append(" or ");
                    }
                    // sName gets the view-qualified form only when a table name is supplied;
                    // otherwise it falls through to the general branch below and is quoted like
                    // any other column.
                    if (strTableName.Length > 0 && string.Compare(arrFeildName[j].ToString(), "sName") == 0)
                    {
                        if (bRowCount)
                        {
                            string strname = string.Format("sName");
                            strQry.Append(FilterType(iFilterType, strSearchText, strname));
                        }
                        else
                        {
                            string strname = string.Format("{0}.sName", strViewName);
                            strQry.Append(FilterType(iFilterType, strSearchText, strname));
                        }

                    }
                    else if (string.Compare(arrFeildName[j].ToString(), "Alias") == 0)
                    {
                        if (bRowCount)
                        {
                            string strname = string.Format("Alias");
                            strQry.Append(FilterType(iFilterType, strSearchText, strname));
                        }
                        else
                        {
                            string strname = "";
                            // With a non-default login language, the alias is searched in that
                            // language's alias table. The alternate language is added only when it
                            // differs from both the default and the login language, and the " or "
                            // between the two is written only if the first term was written.
                            if (LoginLangId != DefLangId)
                            {
                                strname = string.Format("AL{0}.sName", LoginLangId);
                                strQry.Append(FilterType(iFilterType, strSearchText, strname));
                            }
                            if (LoginAltLangId != DefLangId && LoginAltLangId != LoginLangId)
                            {
                                strname = string.Format("AL{0}.sName", LoginAltLangId);
                                if (LoginLangId != DefLangId)
                                    strQry.Append(" or ");
                                strQry.Append(FilterType(iFilterType, strSearchText, strname));
                            }

                        }

                    }//query for feild
                    else
                    {
                        strQry.Append(FilterType(iFilterType, strSearchText, QuoteColumnName(arrFeildName[j])));
                    }
                }
                // Example: fields {"sName","sCode"}, view V, LoginLangId 2, LoginAltLangId 1,
                // DefLangId 1 gives pred(V.sName) or pred(quoted sCode) or pred(AL2.sName). AL1 is
                // skipped because the alternate language equals the default.
                if (bcheckSecondAlise && bRowCount == false)
                {
                    string strname = string.Format("AL{0}.sName", LoginLangId);
                    strQry.Append(" or " + FilterType(iFilterType, strSearchText, strname));

                    if (LoginAltLangId != DefLangId && LoginAltLangId != LoginLangId)
                    {
                        strname = string.Format("AL{0}.sName", LoginAltLangId);
                        strQry.Append(" or " + FilterType(iFilterType, strSearchText, strname));
                    }
                }
            }
            catch (Exception exBC)
            {

                // Any failure is logged and yields an empty condition rather than a partial one.
                FConvert.LogFile(strImportLogBC, "Master -Log:\t" + DateTime.Now.ToString() + "\t METHOD:" + System.Reflection.MethodBase.GetCurrentMethod().Name
                                  + " \t  Message-:" + "Errro: " + exBC.ToString());
                return "";
            }
            return strQry.ToString();
        }


        /// <summary>
        /// Gives the sequence bound for record navigation. Next keeps rows with iSequence below
        /// iSequenceId and Previous keeps rows above it; for example, Next with 50 gives " and
        /// iSequence &lt; 50  ". Latest, Oldest and unknown types add no bound. The leading " and "
        /// means the caller must already have a WHERE clause.
        /// </summary>
        private string RetrunWhereQuery(byte bySearchType, int iSequenceId)
        {
            string strWhrQuery = "";
            try
            {
                #region Switch
                switch ((SearchType)bySearchType)
                {
                    case SearchType.Next:
                        strWhrQuery = string.Format(" and iSequence < {0}  ", iSequenceId);
                        break;
                    case SearchType.Previous:
                        strWhrQuery = string.Format(" and iSequence > {0}  ", iSequenceId);
                        break;
                    // for latest or oldest records where condition is not required
                    default:
                        strWhrQuery = "";
                        break;
                }
                #endregion

            }
            catch (Exception exBC)
            {

                FConvert.LogFile(strImportLogBC, "Master -Log:\t" + DateTime.Now.ToString() + "\t METHOD:" + System.Reflection.MethodBase.GetCurrentMethod().Name
                                   + " \t  Message-:" + "Errro: " + exBC.ToString());
                return "";
            }
            return strWhrQuery;
        }

        /// <summary>
        /// Gives the ORDER BY matching RetrunWhereQuery for the same search type. For Next and
        /// Previous, the fragment also closes a parenthesised derived table named tmpTable, so the
        /// caller's query must have opened one. The inner sort is descending for Next and ascending
        /// for Previous, and the outer sort always returns rows in ascending iSequence. Latest and
        /// Oldest both sort ascending with no subquery, and unknown types return "".
        /// </summary>
        private string RetrunOrderbyQuery(byte bySearchType)
        {
            string strWhrQuery = "";
            try
            {
                #region Switch
                switch ((SearchType)bySearchType)
                {

                    case SearchType.Latest:
                        strWhrQuery = " order by iSequence asc ";
                        break;
                    case SearchType.Next:
                        strWhrQuery = "  order by iSequence Desc ) tmpTable order by iSequence asc ";
                        break;
                    case SearchType.Oldest:
                        strWhrQuery = " order by iSequence asc ";
                        break;
                    case SearchType.Previous:
                        strWhrQuery = "  order by iSequence asc ) tmpTable order by iSequence asc ";
                        break;
                    default:
                        strWhrQuery = "";
                        break;
                }
                #endregion

            }
            catch (Exception exBC)
            {

                FConvert.LogFile(strImportLogBC, "Master -Log:\t" + DateTime.Now.ToString() + "\t METHOD:" + System.Reflection.MethodBase.GetCurrentMethod().Name
                                  + " \t  Message-:" + "Errro: " + exBC.ToString());
                return "";
            }
            return strWhrQuery;
        }


        /// <summary>
        ///  this method is used to Filter master data by defined view
        /// </summary>
        /// <returns>Saved - is true if the view condition was read, Error MSG - if any error occured</returns>
        public Focus.Masters.DataStructs.ReturnMessege FilterByView(int iViewId, int iMasterDefId, ref string strViewQuery, string strMasterName,
                                               string strModule, int iCompanyId)
        {
            // The database is created from iCompanyId only on first use; after that, the existing
            // m_db is reused whatever company id is passed.
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            // The year id is forwarded because both the view names and the mobile rewrite in the
            // internal method carry it as a suffix.
            int iYearId = FConvert.GetYearId(m_iCompanyId);
            return FilterByViewInternal(iViewId, iMasterDefId, ref strViewQuery, strMasterName,
                                               strModule, iYearId);

        }

        /// <summary>
        /// Works in two modes chosen by strViewQuery. When it is non-empty, it is used as a WHERE
        /// condition on view vm{module}_{master}_{year}. When it is empty, the saved sCondition for
        /// the tree and master type is read instead. In both modes, strViewQuery is overwritten
        /// with the first column of the first row returned, or "" if there is none.
        /// </summary>
        private Focus.Masters.DataStructs.ReturnMessege FilterByViewInternal(int iViewId, int iMasterDefId, ref string strViewQuery,
                                                        string strMasterName,
                                               string strModule, int iYearId)
        {
            ReturnMessege objReturnMsg = new ReturnMessege();
            objReturnMsg.ErrorMessege =
           objReturnMsg.ErrorMessege = "";

            DbCommand dbCommand = null;

            try
            {
                string Query = "";
                dbCommand = m_db.DbProviderFactory.CreateCommand();
                dbCommand.CommandType = CommandType.Text;

                if (strViewQuery.Length > 0)
                {
                    // Example: module "Core", master "Account", year 3 gives "Select * from
                    // vmCore_Account_3 where " followed by the caller's condition.
                    Query = string.Format("Select * from vm{0}_{1}_{3} where {2}", strModule, strMasterName, strViewQuery, iYearId);
                }
                else
                {
                    if (!m_bForMobile)
                    {
                        Query = string.Format("select sCondition from cCore_TreeView With (ReadUncommitted)\r\n                            where cCore_TreeView.iTreeId= {0} and iMasterTypeId= {1}", iViewId, iMasterDefId);
                    }
                    else
                    {
                        // For mobile use, the stored condition is rewritten to point at the vp
                        // views without the year suffix. With year 3, "(vmCore_Account_3" becomes
                        // "(vpCore_Account".
                        Query = string.Format("select Replace(Replace(sCondition,'(vm','(vp'),'_{2}','') from cCore_TreeView With (ReadUncommitted)\r\n                            where cCore_TreeView.iTreeId= {0} and iMasterTypeId= {1}", iViewId, iMasterDefId, iYearId);
                    }
                }
                dbCommand = m_db.GetSqlStringCommand(Query);
                dbCommand.CommandTimeout = 0;
                object obj = m_db.ExecuteScalar(dbCommand);
                // A missing row gives null and a NULL column gives DBNull; both end up as an empty
                // string.
                strViewQuery = (obj != DBNull.Value && obj != null) ? Convert.ToString(obj) : "";

                dbCommand.Connection.Close();
                objReturnMsg.Saved = true;
            }
            catch (Exception exBC)
            {
                FConvert.LogFile(strImportLogBC, "Master -Log:\t" + DateTime.Now.ToString() + "\t METHOD:" + System.Reflection.MethodBase.GetCurrentMethod().Name
                                  + " \t  Message-:" + "Errro: " + exBC.ToString());
                // On failure, the out query is cleared so callers never continue with a half-built
                // condition, and Saved is false with the exception message.
                strViewQuery = "";
                objReturnMsg.ErrorMessege = exBC.Message;
                objReturnMsg.Saved = false;
            }
            return objReturnMsg;
        }

        /// <summary>
        ///  this method is used to save tree customization
        /// </summary>
        /// <param name="objSaveTreeCustomization">Treecustomization Condition to Save</param>
        /// <returns>Saved  - > is true if transaction is success Error MSG ->If any error occured</returns>

        public Focus.Masters.DataStructs.ReturnMessege SaveTreeCustomization(DataStructs.MasterTreeCustomization objSaveTreeCustomization, int iCompanyId)
        {
            // Replaces the whole column layout for one master type and bType (report flag stored
            // as 1, otherwise 0). All existing rows are deleted, then one insert per
            // TreeCustomization entry is sent as a single batch, all inside one ReadUncommitted
            // transaction. A failure at any step rolls back, so the old layout stays in place.
            ReturnMessege objReturnMesege = new ReturnMessege();
            objReturnMesege.ErrorMessege = "";
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DbCommand dbCommand = null;
            //Create Command Object.
            dbCommand = m_db.DbProviderFactory.CreateCommand();
            dbCommand.CommandType = CommandType.Text;

            Param objParam = new Param();
            string strQry = "";
            // The new connection is stored both in the local for disposal and in the shared
            // m_dbCon field that the transaction and finally block use.
            using (DbConnection dbCon = m_dbCon = m_db.CreateConnection())
            {
                try
                {
                    m_dbCon.Open();
                    m_Trans = m_dbCon.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);
                    //First Delete the records related to the List 
                    string strDelQuery = string.Format("Delete from cCore_TreeCustomization where iMasterTypeId={0} and bType={1}"
                                                                , objSaveTreeCustomization.MasterTypeId, objSaveTreeCustomization.IsReport == true ? 1 : 0);
                    dbCommand.CommandText = strDelQuery;
                    dbCommand.CommandTimeout = 0;
                    // The delete runs first inside the transaction, so the following inserts
                    // cannot collide with the old rows and a later error restores them.
                    m_db.ExecuteNonQuery(dbCommand, m_Trans);
                    StringBuilder strQueryCondition = new StringBuilder();
                    //Loop For Adding Customization details of the List
                    for (int i = 0; i < objSaveTreeCustomization.TreeCustomization.Length; i++)
                    {
                        strQry = "";
                        // Field name and header text have single quotes doubled, and the header is
                        // written as a Unicode literal so non-Latin headers survive. Width, column
                        // index and alignment are stored exactly as given.
                        strQry = string.Format(@"insert into cCore_TreeCustomization
                                    (iMasterTypeId,sFieldName,sHeaderText,iWidth,iColumnIndex,iAllignment,bType) 
                                    Values ({0},'{1}',N'{2}',{3},{4},{5},{6}) ;", objSaveTreeCustomization.MasterTypeId,
                                             (objSaveTreeCustomization.TreeCustomization[i].FieldName ?? "").Replace("'", "''"),
                                             (objSaveTreeCustomization.TreeCustomization[i].HeaderText ?? "").Replace("'", "''"),
                                             objSaveTreeCustomization.TreeCustomization[i].Width,
                                             objSaveTreeCustomization.TreeCustomization[i].ColumnIndex,
                                             objSaveTreeCustomization.TreeCustomization[i].Allignment,
                                             objSaveTreeCustomization.IsReport == true ? 1 : 0);
                        strQueryCondition.Append(strQry);
                    }
                    dbCommand.CommandText = strQueryCondition.ToString();
                    dbCommand.CommandTimeout = 0;
                    // All inserts go to the server in one command, and the commit follows only if
                    // that whole batch succeeds.
                    m_db.ExecuteNonQuery(dbCommand, m_Trans);
                    m_Trans.Commit();

                }
                catch (Exception exBC)
                {
                    FConvert.LogFile(strImportLogBC, "Master -Log:\t" + DateTime.Now.ToString() + "\t METHOD:" + System.Reflection.MethodBase.GetCurrentMethod().Name
                                       + " \t  Message-:" + "Errro: " + exBC.ToString());
                    // The error is reported through ErrorMessege with Saved false; the finally
                    // block still closes the connection before the return completes.
                    if(m_Trans!=null)
                        m_Trans.Rollback();
                    objReturnMesege.ErrorMessege = exBC.Message;
                    objReturnMesege.Saved = false;
                    return objReturnMesege;
                }
                finally
                {
                    // The connection is closed here as well as disposed by the using block, so it
                    // is released on both the success and the error path.
                    if (m_dbCon != null)
                    {
                        if (m_dbCon.State == ConnectionState.Open)
                        {
                            m_dbCon.Close();
                        }
                    }
                }

            }
            objReturnMesege.Saved = true;
            return objReturnMesege;
        }

        public bool CreateCustomizedTreeMasterView(int iMasterTypeId, bool bType, int iCompanyId, ref string strErrorMsg)
        {
            DbCommand dbCmd = null;
            try
            {
                dbCmd = m_db.GetStoredProcCommand("pCore_CreateCustomizedTreeMasterView");
                m_db.AddInParameter(dbCmd, "@iMasterTypeId", System.Data.DbType.Int32, iMasterTypeId);
                m_db.AddInParameter(dbCmd, "@bType", System.Data.DbType.Byte, Convert.ToByte(bType));
                dbCmd.Parameters.Add(AddOutParameter("@sErrorMsg", DbType.String, "", ParameterDirection.InputOutput));
                m_db.ExecuteNonQuery(dbCmd, m_Trans);
                strErrorMsg = m_db.GetParameterValue(dbCmd, "@sErrorMsg").ToString();
                if (strErrorMsg.Length > 0)
                {
                    return false;

                }
            }
            catch (Exception exBC)
            {

                strErrorMsg = exBC.Message;
                return false;
            }
            return true;
        }



        /// <summary>
        ///  this method is used to Create the View
        /// </summary>
        /// <param name="objViewCondition">View Condition Object</param>
        /// <returns>Retunrs if the SaveView operation was success</returns>

        public Focus.Masters.DataStructs.ReturnMessege CreateView(DataStructs.ViewCondition objViewCondition, int iCompanyId)
        {
            // Saves a view header and its rule rows as one unit. pCore_SaveMasterTreeView receives
            // the current TreeId through an InputOutput parameter and returns the saved tree id
            // and an error number. The rules are then written by SaveViewCondition on the same
            // m_Trans, and the transaction commits only if both steps succeed. On success, ID
            // carries the tree id.
            ReturnMessege objReturnMesege = new ReturnMessege();
            objReturnMesege.ErrorMessege = "";
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            int iTreeId = 0;
            DbCommand dbCommand = null;
            //Create Command Object.
            dbCommand = m_db.DbProviderFactory.CreateCommand();
            dbCommand.CommandType = CommandType.StoredProcedure;
            // MasterCommon is used only to build the InputOutput parameters below.
            MasterCommon objCommon = new MasterCommon(iCompanyId);
            using (DbConnection dbCon = m_dbCon = m_db.CreateConnection())
            {
                try
                {
                    m_dbCon.Open();
                    m_Trans = m_dbCon.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);

                    dbCommand = m_db.GetStoredProcCommand("pCore_SaveMasterTreeView");
                    m_db.AddInParameter(dbCommand, "@iMasterTypeId", System.Data.DbType.Int32, objViewCondition.MasterTypeId);
                    m_db.AddInParameter(dbCommand, "@sTreeName", System.Data.DbType.String, objViewCondition.ViewName);
                    m_db.AddInParameter(dbCommand, "@sCondition", System.Data.DbType.String, objViewCondition.Condition);
                    m_db.AddInParameter(dbCommand, "@bAvailInMobileApp", System.Data.DbType.String, objViewCondition.IsAvlblOnMobile);
                    dbCommand.Parameters.Add(objCommon.AddOutParameter("@iTreeId", System.Data.DbType.Int32, objViewCondition.TreeId, ParameterDirection.InputOutput));
                    dbCommand.Parameters.Add(objCommon.AddOutParameter("@iErrorNo", System.Data.DbType.Int32, 0, ParameterDirection.InputOutput));
                    dbCommand.CommandTimeout = 0;
                    int i = m_db.ExecuteNonQuery(dbCommand, m_Trans);
                    //after insertion get the codes and error messges from database 
                    int iErrorNo = Convert.ToInt32(m_db.GetParameterValue(dbCommand, "@iErrorNo"));
                    // A positive error number from the procedure rolls back and returns Saved
                    // false with an empty ErrorMessege, so callers cannot tell this case apart by
                    // message alone.
                    if (iErrorNo > 0)
                    {
                        m_Trans.Rollback();
                        objReturnMesege.Saved = false;
                        return objReturnMesege;
                    }
                    iTreeId = Convert.ToInt32(m_db.GetParameterValue(dbCommand, "@iTreeId"));
                    // A non-positive tree id also counts as failure, because the condition rows
                    // need a real tree id to reference.
                    if (iTreeId <= 0)
                    {
                        m_Trans.Rollback();
                        objReturnMesege.Saved = false;
                        return objReturnMesege;
                    }

                    //after tree is saved filter by the new view
                    objReturnMesege = SaveViewCondition(objViewCondition.RuleCondition, iTreeId);
                    // SaveViewCondition does not commit; it relies on the m_Trans opened above.
                    // This check therefore decides whether the header and its rules are kept
                    // together or discarded together.
                    if (objReturnMesege.Saved && objReturnMesege.ErrorMessege != null && objReturnMesege.ErrorMessege.Length == 0)
                    {
                        m_Trans.Commit();
                    }
                    else
                    {
                        m_Trans.Rollback();
                        return objReturnMesege;
                    }

                }
                catch (Exception exBC)
                {

                    FConvert.LogFile(strImportLogBC, "Master -Log:\t" + DateTime.Now.ToString() + "\t METHOD:" + System.Reflection.MethodBase.GetCurrentMethod().Name
                                       + " \t  Message-:" + "Errro: " + exBC.ToString());
                    // Any exception rolls back the header insert as well, so no tree row is left
                    // without its conditions.
                    m_Trans.Rollback();
                    objReturnMesege.ErrorMessege = exBC.Message;
                    objReturnMesege.Saved = false;
                    return objReturnMesege;
                }
                finally
                {
                    if (m_dbCon != null)
                    {
                        if (m_dbCon.State == ConnectionState.Open)
                        {
                            m_dbCon.Close();
                        }
                    }
                }
            }
            objReturnMesege.Saved = true;
            // The id returned by the procedure is passed back so the caller can refer to the saved
            // view.
            objReturnMesege.ID = iTreeId;
            return objReturnMesege;

        }

        /// <summary>
        ///  this method is used to Save/Update the View
        /// </summary>
        /// <param name="objViewConditionDtls">View Condition Details</param>
        /// <returns>Retunrs if the Update operation was success</returns>

        public Focus.Masters.DataStructs.ReturnMessege SaveViewCondition(DataStructs.RuleCondition[] objViewConditionDtls, int iTreeId)
        {
            // Replaces all condition rows of one tree: delete, then one batched insert. It uses
            // m_db and m_Trans as already set, so it must run inside a transaction that the caller
            // commits or rolls back, as CreateView does. An exception returns Saved false with the
            // message and leaves the rollback to the caller.
            ReturnMessege objReturnMesege = new ReturnMessege();
            objReturnMesege.ErrorMessege = "";
            DbCommand dbCommand = null;
            //Create Command Object.
            dbCommand = m_db.DbProviderFactory.CreateCommand();
            dbCommand.CommandType = CommandType.Text;
            string strQry = "";
            try
            {
                //NOte:First Delete all the conditions for this tree
                string strDelCondition = string.Format("delete from cCore_ViewConditions where iTreeId={0}", iTreeId);
                dbCommand.CommandText = strDelCondition;
                dbCommand.CommandTimeout = 0;
                m_db.ExecuteNonQuery(dbCommand, m_Trans);
                StringBuilder strQueryCondition = new StringBuilder();
                // A fresh command is built for the insert batch after the delete has run on the
                // first one.
                dbCommand = m_db.DbProviderFactory.CreateCommand();
                dbCommand.CommandType = CommandType.Text;
                for (int i = 0; i < objViewConditionDtls.Length; i++)
                {
                    // The single sValue column holds CompareFieldName for AnotherField,
                    // VariableName for Variable, and Value otherwise, with quotes doubled and null
                    // stored as empty. iSequence comes from the rule, while iMasterId receives the
                    // loop index i. Example: two rules are stored with iMasterId 0 and 1.
                    strQry = string.Format(@"insert into cCore_ViewConditions 
                    (iTreeId,sOpenBrackets,iFieldId,iOperatorId,
                    iCompareWith,sValue,sCloseBrackets,iConjunction,iSequence,iMasterId)
                    values({0},'{1}',{2},{3},'{4}','{5}','{6}',{7},{8},{9}) ;",
                    iTreeId,
                    (objViewConditionDtls[i].OpenBrackets ?? "").Replace("'", "''"),
                    objViewConditionDtls[i].FieldId,
                    objViewConditionDtls[i].OperatorId, (int)objViewConditionDtls[i].CompareWith,
                    ((objViewConditionDtls[i].CompareWith == CompareWith.AnotherField ?
                    objViewConditionDtls[i].CompareFieldName : objViewConditionDtls[i].CompareWith == CompareWith.Variable ?
                    objViewConditionDtls[i].VariableName : objViewConditionDtls[i].Value) ?? "").Replace("'", "''"),
                    (objViewConditionDtls[i].CloseBrackets ?? "").Replace("'", "''"),
                    (int)objViewConditionDtls[i].Conjunction, objViewConditionDtls[i].Sequence, i
                    );
                    strQueryCondition.Append(strQry);
                }
                dbCommand.CommandText = strQueryCondition.ToString();
                dbCommand.CommandTimeout = 0;
                // An empty rule array still clears the old conditions through the delete above
                // before this batch runs.
                m_db.ExecuteNonQuery(dbCommand, m_Trans);
                dbCommand.CommandText = "";

            }
            catch (Exception exBC)
            {

                FConvert.LogFile(strImportLogBC, "Master -Log:\t" + DateTime.Now.ToString() + "\t METHOD:" + System.Reflection.MethodBase.GetCurrentMethod().Name
                                   + " \t  Message-:" + "Errro: " + exBC.ToString());
                objReturnMesege.ErrorMessege = exBC.Message;
                objReturnMesege.Saved = false;
                return objReturnMesege;
            }
            objReturnMesege.Saved = true;
            return objReturnMesege;
        }

        /// <summary>
        ///  this method is used to get the View
        /// </summary>
        /// <param name="iTreeId">Tree Id</param> 
        /// <returns>Returns Object contains View Condition Details in ViewCondition</returns>
        public Focus.Masters.DataStructs.ViewCondition GetViewCondition(int iTreeId, int iMasterTypeId, int iCompanyId)
        {
            // Reads a view back into the same shape CreateView accepts: the header row from
            // cCore_TreeView, then its rule rows from cCore_ViewConditions. If no header row
            // matches, the header fields keep their defaults. Errors are reported only through
            // ErrorMessege, so the returned object may be partly filled.
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }

            //Query for geting the record of the given treeId
            string Query = "";
            //Obect to hold the return result
            Focus.Masters.DataStructs.ViewCondition objViewCondition = new ViewCondition();
            objViewCondition.ErrorMessege = "";
            try
            {
                // isnull turns a missing mobile flag into 0, so the bool cast below never meets
                // DBNull.
                Query = string.Format(@"select iTreeId,iMasterTypeId,sTreeName,sCondition,isnull(bAvailInMobileApp,0) as bAvailInMobileApp from  cCore_TreeView With (ReadUncommitted) where iTreeId={0} 
                    and iMasterTypeId={1}", iTreeId, iMasterTypeId);
                DbCommand dbCommand = m_db.GetSqlStringCommand(Query);

                dbCommand.CommandTimeout = 0;
                IDataReader dataReader = m_db.ExecuteReader(dbCommand);
                while (dataReader.Read())
                {
                    // If more than one header row matched, each read overwrites the previous one
                    // and the last row wins.
                    objViewCondition.ViewName = dataReader["sTreeName"].ToString();
                    objViewCondition.TreeId = Convert.ToInt32(dataReader["iTreeId"]);
                    objViewCondition.MasterTypeId = Convert.ToInt32(dataReader["iMasterTypeId"]);
                    objViewCondition.Condition = dataReader["sCondition"].ToString();
                    objViewCondition.IsAvlblOnMobile = (bool)dataReader["bAvailInMobileApp"];
                }
                dataReader.Close();

                // The rule query filters by tree id only, while the header query above also checks
                // the master type.
                Query = string.Format(@"select sOpenBrackets,iFieldId,
                           iOperatorId,iCompareWith,sValue,sCloseBrackets,iConjunction,iSequence
                           from cCore_ViewConditions With (ReadUncommitted)  where iTreeId={0}", iTreeId);
                dbCommand = m_db.GetSqlStringCommand(Query);
                dbCommand.CommandTimeout = 0;
                dataReader = m_db.ExecuteReader(dbCommand);
                List<RuleCondition> objLstView = new List<RuleCondition>();
                //Object for iteration
                while (dataReader.Read())
                {
                    RuleCondition objViewConditions = new RuleCondition();

                    objViewConditions.OpenBrackets = dataReader["sOpenBrackets"].ToString();
                    objViewConditions.FieldId = Convert.ToInt32(dataReader["iFieldId"]);
                    objViewConditions.OperatorId = Convert.ToInt32(dataReader["iOperatorId"]);
                    // This reverses the mapping in SaveViewCondition: sValue goes into
                    // CompareFieldName, Value or VariableName according to CompareWith. Any other
                    // CompareWith value leaves all three unset.
                    objViewConditions.CompareWith = (CompareWith)Convert.ToInt32(dataReader["iCompareWith"]);
                    if (objViewConditions.CompareWith == CompareWith.AnotherField)
                    {
                        objViewConditions.CompareFieldName = dataReader["sValue"].ToString();
                    }
                    else if (objViewConditions.CompareWith == CompareWith.StaticValue)
                    {
                        objViewConditions.Value = dataReader["sValue"].ToString();
                    }
                    else if (objViewConditions.CompareWith == CompareWith.Variable)
                    {
                        objViewConditions.VariableName = dataReader["sValue"].ToString();
                    }
                    objViewConditions.CloseBrackets = dataReader["sCloseBrackets"].ToString();
                    objViewConditions.Conjunction = (DataStructs.ConjunctionType)Convert.ToInt32(dataReader["iConjunction"]);
                    objViewConditions.Sequence = Convert.ToInt32(dataReader["iSequence"]);
                    objLstView.Add(objViewConditions);
                }
                dataReader.Close();
                dbCommand.Connection.Close();
                // An empty list gives an empty array rather than null when the tree has no
                // conditions.
                objViewCondition.RuleCondition = objLstView.ToArray();


            }
            catch (Exception exBC)
            {
                FConvert.LogFile(strImportLogBC, "Master -Log:\t" + DateTime.Now.ToString() + "\t METHOD:" + System.Reflection.MethodBase.GetCurrentMethod().Name
                                  + " \t  Message-:" + "Errro: " + exBC.ToString());
                objViewCondition.ErrorMessege = exBC.Message;
            }
            return objViewCondition;
        }


        /// <summary>
        ///  this method is used to Delete the View
        /// </summary>
        /// <param name="iTreeId">TreeId</param> 
        /// <returns> Returns Tree Delete operation was success or not</returns>
        public Focus.Masters.DataStructs.ReturnMessege DeleteView(int iTreeId, int iMasterTypeId, int iCompanyId)
        {
            // Removes a saved view within one ReadUncommitted transaction: condition rows are
            // deleted first, then the tree row itself. An error in either delete rolls back both,
            // so a view is never left half-deleted. Only iTreeId is used in the delete statements.
            ReturnMessege objReturnMesege = new ReturnMessege();
            objReturnMesege.ErrorMessege = "";
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DbCommand dbCommand = null;
            //Create Command Object.
            dbCommand = m_db.DbProviderFactory.CreateCommand();
            dbCommand.CommandType = CommandType.Text;
            using (DbConnection dbCon = m_dbCon = m_db.CreateConnection())
            {
                try
                {
                    m_dbCon.Open();
                    m_Trans = m_dbCon.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);
                    //Delete The View Condition fist
                    string strQry = string.Format("delete from cCore_ViewConditions  where iTreeId ={0}", iTreeId);
                    dbCommand.CommandText = strQry;
                    dbCommand.CommandTimeout = 0;
                    // The condition rows are deleted before the tree row they belong to.
                    m_db.ExecuteNonQuery(dbCommand, m_Trans);
                    strQry = "";
                    strQry = string.Format("delete from cCore_TreeView  where iTreeId ={0}", iTreeId);
                    dbCommand.CommandText = strQry;
                    dbCommand.CommandTimeout = 0;
                    m_db.ExecuteNonQuery(dbCommand, m_Trans);
                    m_Trans.Commit();
                }
                catch (Exception exBC)
                {
                    FConvert.LogFile(strImportLogBC, "Master -Log:\t" + DateTime.Now.ToString() + "\t METHOD:" + System.Reflection.MethodBase.GetCurrentMethod().Name
                                       + " \t  Message-:" + "Errro: " + exBC.ToString());
                    // Rolling back here restores the condition rows if the second delete failed,
                    // and the error message is returned with Saved false.
                    m_Trans.Rollback();
                    objReturnMesege.Saved = false;
                    objReturnMesege.ErrorMessege = exBC.Message;
                    return objReturnMesege;
                }
                finally
                {
                    if (m_dbCon != null)
                    {
                        if (m_dbCon.State == ConnectionState.Open)
                        {
                            m_dbCon.Close();
                        }
                    }
                }
            }
            // Saved is set only after the using block has closed the connection, on the path where
            // both deletes committed.
            objReturnMesege.Saved = true;
            return objReturnMesege;


        }
    }
}

/*
 * Builds the data source for master lookup lists. GetMasterValues resolves a master, given by name
 * or by type id, to its database view. It then either returns rows straight from a ProngHorn
 * socket search or assembles a SQL fragment in optVals.TableView with language joins, optional
 * stock or account balance joins, and tag, status and group filters. The changed OptionValues is
 * then handed to GetTableViewValues. Type 1 is handled as accounts and type 2 as products
 * throughout, each with its own columns, balance joins and role-tag filters. GetSearchString
 * separately turns a master's searchable fields into an OR-chained, case-insensitive LIKE
 * condition.
 */
using System;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using Focus.Common.DataStructs;
using System.Linq;
using System.Data.SqlClient;
using System.Text;
using Focus.DatabaseFactory;
using Focus.DataLayer;
using Focus.Pronghorn.BL;

namespace Focus.Common.BL
{
    public partial class COptionbase : IOptionbase
    {
        /// <summary>
        /// Number of low bits of optVals.AccTypes scanned when building the account-type filter; a
        /// set bit i selects account type i + 1, so bits 50 and above are never read.
        /// </summary>
        public const int BUFFER = 50;
        public bool m_bFetchActualDataOnly;
        private const char SPECIAL_CHAR = '^';
        private const char NULL_CHAR = '\0';

        #region GetMasterValues

        /// <summary>
        /// Returns the lookup rows for a master, or null when the master name is empty or cannot be
        /// resolved to a view. optVals is both input and output: FilterCondition, TableView,
        /// PrimaryFieldName, DisplayFieldName and SearchOn are overwritten here before
        /// GetTableViewValues reads them. Callers should not expect the instance to keep its
        /// original values. iSearchBy picks the display column: 1 is code, 2 is the
        /// alternate-language name, and anything else is the primary name.
        /// </summary>
        public string[] GetMasterValues(OptionValues optVals, int iCoId, int iLanguageId, int iAlternateLanguage, int iSearchBy = -1, bool bShowAll = false)
        {
            bShowAll = true;
            DbCommand objCmd = null;
            Database objDB = null;
            string strSQL = null;
            string strMasterTableName = string.Empty;

            // The database is chosen per company, and every query below, including the scalar
            // preference reads, runs against it.
            objDB = DatabaseWrapper.GetDatabase(iCoId);

            byte iYearId = FConvert.GetYearId(iCoId);
            string strSuffix = string.Empty;
            // With CheckClosing, view names carry "_" plus the year id, so year 3 turns
            // vmCore_Account into vmCore_Account_3; the table-stem derivation further down strips
            // this suffix again.
            if (optVals.CheckClosing)
            {
                strSuffix = "_" + iYearId;
            }
            // A search term starting with '#' or '$' is treated like ShowAll, which selects the
            // full vm views.
            if (optVals.ShowAll || (optVals.SearchOn != null && (optVals.SearchOn.IndexOf('#') == 0 || optVals.SearchOn.IndexOf('$') == 0)))
            {
                bShowAll = true;
            }
            if (!string.IsNullOrEmpty(optVals.MasterName))
            {
                int iMasterTypeId = 0;
                // When IsMasterName is false, MasterName holds the numeric master type id; for a
                // name it stays 0, so the account, product and type-11 checks below do not match
                // named masters. Convert.ToInt32 throws on non-numeric text.
                if (!optVals.IsMasterName)
                {
                    iMasterTypeId = Convert.ToInt32(optVals.MasterName);
                }
                // Types 1 and 2 map to fixed account and product view names without any database
                // lookup.
                if (iMasterTypeId == 1 || iMasterTypeId == 2)
                {
                    if (bShowAll)
                    {
                        if (iMasterTypeId == 1)
                            strMasterTableName = "vmCore_Account" + strSuffix;
                        else
                            strMasterTableName = "vmCore_Product" + strSuffix;
                    }
                    else
                    {
                        if (iMasterTypeId == 1)
                            strMasterTableName = "mCore_Account";
                        else
                            strMasterTableName = "mCore_Product";
                        optVals.MandatoryFields = string.Empty;
                        var list = optVals.OptFields.ToList();
                        list.RemoveRange(1, list.Count - 1);
                        optVals.OptFields = list.ToArray();
                    }
                }
                else
                {
                    // For other numeric types with sockets and master caching enabled, the table
                    // name comes from the socket master definition, prefixed with "v" and given
                    // the same year suffix.
                    if (ProngHorn.USESOCKET(iCoId) && !optVals.IsMasterName && ProngHorn.GetSocketFlag(iCoId).MastersEnabled)
                    {
                        var masterDef = ProngHorn.LoadMasterDefSocket(Convert.ToInt32(optVals.MasterName), iCoId);
                        strMasterTableName = "v" + masterDef.Table + strSuffix;
                    }
                    else
                    {

                        // Otherwise the view name is composed in SQL as 'vm' + module + '_' +
                        // master name + suffix. The master key is passed as @param, so one query
                        // serves both the name lookup and the id lookup.
                        strSQL = String.Format("SELECT 'vm'+sModule+'_'+sMasterName+'{0}' FROM cCore_MasterDef With (ReadUnCommitted) WHERE ", strSuffix);
                        if (optVals.IsMasterName)
                        {
                            strSQL += " sMasterName=@param";
                        }
                        else
                        {
                            strSQL += " iMasterTypeId=@param";
                        }
                        objCmd = objDB.GetSqlStringCommand(strSQL);
                        SqlParameter objParam = new SqlParameter("@param", optVals.MasterName);

                        objCmd.Parameters.Add(objParam);
                        // ExecuteScalar yields null when no definition matches; Convert.ToString
                        // turns that into an empty string, which the check below catches.
                        strMasterTableName = Convert.ToString(objDB.ExecuteScalar(objCmd)).Trim();
                    }

                    if (string.IsNullOrEmpty(strMasterTableName))
                    {
                        // Null tells the caller that the master could not be resolved to a view.
                        return null;
                    }
                }

                string strTableName = string.Empty;
                bool bSkipAccTypes = false;

                // The socket search shortcut is used only when the socket master cache is on, the
                // type is not 11 and the caller passed no filter conditions, since
                // GetSearchMasters receives no free-form SQL.
                if (iMasterTypeId != 11 && ProngHorn.USESOCKET(iCoId) && ProngHorn.GetSocketFlag(iCoId).MastersEnabled && string.IsNullOrEmpty(optVals.FilterCondition) && string.IsNullOrEmpty(optVals.ExtraFilter))
                {
                    // Only a single requested field can be answered by GetSearchMasters; with more
                    // fields, the SQL path below is used.
                    if (optVals.OptFields?.Length == 1)
                    {
                        int groupType = 0;
                        // IncludeGroups maps to the group codes passed to the socket: Both is 6,
                        // Group is 2, NonGroup is 4 and any other value is 0.
                        if (optVals.IncludeGroups == GroupType.Both)
                        {
                            groupType = 6;
                        }
                        else if (optVals.IncludeGroups == GroupType.Group)
                        {
                            groupType = 2;
                        }
                        else if (optVals.IncludeGroups == GroupType.NonGroup)
                        {
                            groupType = 4;
                        }
                        bool FT = true;
                        // Full-text matching is turned off when searching by code, either through
                        // iSearchBy 1 or because the only field is sCode.
                        if (iSearchBy == 1 || optVals.OptFields[0].Name == "sCode")
                            FT = false;
                        var rows = ProngHorn.GetSearchMasters(iMasterTypeId, optVals.SearchOn, optVals.GroupId, groupType, optVals.AccTypes, FT, optVals.UserIdId, iCoId);
                        // A non-null result is returned directly and GetTableViewValues is
                        // skipped. On null, the SQL path runs but without the account-type filter,
                        // because bSkipAccTypes is set.
                        if (rows != null)
                        {
                            return rows.ToArray();
                        }
                        bSkipAccTypes = true;
                    }
                }

                // Converts the AccTypes bitmask into an OR chain on a.iAccountTypeId. For example,
                // AccTypes 5 (bits 0 and 2) yields " a.iAccountTypeId = 1 OR  a.iAccountTypeId =
                // 3". That becomes the whole FilterCondition when none exists, or is appended as "
                // AND (...)".
                if (!bSkipAccTypes && optVals.AccTypes != 0)
                {
                    string strAccType = string.Empty;
                    for (int i = 0; i < BUFFER; i++)
                    {
                        // The shift is done on a long so bits 32 to 49 are tested correctly; an
                        // int shift count would wrap modulo 32.
                        if ((optVals.AccTypes & (Convert.ToInt64(1) << i)) > 0)
                        {
                            if (strAccType != string.Empty)
                                strAccType += " OR ";
                            strAccType += String.Format(" a.iAccountTypeId = {0}", i + 1);

                        }
                    }
                    if (strAccType != string.Empty)
                    {
                        if (string.IsNullOrEmpty(optVals.FilterCondition))
                        {
                            optVals.FilterCondition = strAccType;
                        }
                        else
                        {
                            optVals.FilterCondition += String.Format(" AND ({0})", strAccType);
                        }
                    }
                }

                // Derives the bare table stem used for the language and extension tables. For
                // example, vmCore_Account gives Core_Account; with CheckClosing, vmCore_Account_3
                // gives Substring(2, 14 - 2) = Core_Account, cutting at the last underscore.
                strTableName = strMasterTableName;
                if ((iMasterTypeId != 1 && iMasterTypeId != 2) | bShowAll)
                {
                    strTableName = strMasterTableName.Substring(2);
                    if (optVals.CheckClosing)
                    {
                        strTableName = strMasterTableName.Substring(2, strMasterTableName.LastIndexOf('_') - 2);
                    }
                }
                else
                {
                    // Base table names such as mCore_Product carry a one-letter prefix, so one
                    // character is dropped to reach Core_Product.
                    strTableName = strMasterTableName.Substring(1);
                }
                string strLanguageTableJoin = string.Empty;
                // Alias c is the language row for the alternate language, used by iSearchBy 2 and
                // the c.iLanguageId filter; alias b, joined later, is the primary language.
                strLanguageTableJoin = String.Format("join m{0}Language c on a.iMasterId = c.iMasterId", strTableName);

                // Balance joins are built only when fBalance or fOverAllBalance is among the
                // requested fields.
                bool isNeededBalance = optVals.OptFields.Where(p => p.Name == "fBalance").ToArray().Length != 0;
                bool isNeededOverAllBalance = optVals.OptFields.Where(p => p.Name == "fOverAllBalance").ToArray().Length != 0;
                int tableView = 0;
                // TableView is read as a numeric master id here, before it is overwritten with the
                // SQL fragment further down; parsing it after that assignment would lose the id.
                if (!string.IsNullOrEmpty(optVals.TableView) && FConvert.IsNumeric(optVals.TableView))
                {
                    tableView = Convert.ToInt32(optVals.TableView);
                }

                var strqtyJoin = string.Empty;
                var strOverAllbalanceJoin = string.Empty;

                // Product balance is the per-product quantity from vCore_ibals, limited either by
                // the inventory tag in Param or by the user's role tags, and joined as alias bal
                // on a.iMasterId.
                if (!optVals.IsMasterName & isNeededBalance)
                {
                    if (Convert.ToInt32(optVals.MasterName) == 2) //Product
                    {
                        string AddColumn = string.Empty;
                        string condition = string.Empty;

                        // The role restriction applies only to user ids above 1 and only when no
                        // explicit tag (Param) was passed; the preference at category 0, field 1
                        // must exceed 2.
                        if (optVals.UserIdId > 1)
                        {
                            int prefvalue = 0;
                            if (ProngHorn.USESOCKET(iCoId) && ProngHorn.GetSocketFlag(iCoId).PreferenceEnabled)
                            {
                                prefvalue = ProngHorn.GetPrefValueFromSocket(0, 1, iCoId);
                            }
                            else
                            {
                                strSQL = String.Format("select iValue from cCore_PreferenceVal{0} where iCategory = {1} and iFieldId = {2}", FConvert.GetSuffix(iCoId), 0, 1);
                                prefvalue = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strSQL));
                            }
                            if (prefvalue > 2 && optVals.Param <= 0)
                            {
                                bool bLn = false;
                                // CheckRoleMasters returns a tag id list, and bLn decides whether
                                // it is an exclusion (not in) or an inclusion (in) list. condition
                                // carries the WHERE form for the balance subquery, and AddColumn
                                // carries the AND form for the reserved-stock subquery.
                                AddColumn = CheckRoleMasters(optVals.UserIdId, prefvalue.ToString(), false, 1, iCoId, ref bLn);
                                if (AddColumn != string.Empty)
                                {
                                    if (bLn)
                                    {
                                        condition = String.Format(" {0} D.iInvTag not in ({1})", (optVals.Param <= 0 ? "WHERE" : "AND"), AddColumn);
                                        AddColumn = String.Format(" AND D.iInvTag not in ({0})", AddColumn);
                                    }
                                    else
                                    {
                                        condition = String.Format(" {0} D.iInvTag in ({1})", (optVals.Param <= 0 ? "WHERE" : "AND"), AddColumn);
                                        AddColumn = String.Format(" AND D.iInvTag in ({0})", AddColumn);
                                    }
                                }
                            }
                        }

                        // Balances are joined only when LoadBalance is set; otherwise strqtyJoin
                        // stays empty and drops out of the fragment.
                        if (optVals.LoadBalance)
                        {
                            // For year id 0, the balance is summed up to optVals.Date, and a Date
                            // of 0 or less uses Int32.MaxValue, so no cut-off applies. A
                            // preference value above 1 at category 6, field 28 also subtracts the
                            // net reserved quantity, where reservations add and releases subtract.
                            if (iYearId == 0)
                            {
                                if (Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory = {1} and iFieldId = {2}", iYearId, 6, 28))) > 1)
                                {
                                    // Placeholders are {0} table suffix, {1} tag filter, {2} role
                                    // filter, {3} tag WHERE, {4} role WHERE and {5} the connector
                                    // before iDate. Param 0 with no role list gives "D WHERE iDate
                                    // <= ...", and Param 7 gives "D WHERE D.iInvTag = 7 AND iDate
                                    // <= ...". Exactly one WHERE appears, because a role condition
                                    // exists only when Param is 0 or less.
                                    strqtyJoin = string.Format(@"LEFT JOIN 
                                    (
                                        select a.iProduct, fBalance-ISNULL(b.fQuantity, 0) fBalance from
                                        (
		                                    select iProduct, sum(fQiss+fQrec) fBalance 
		                                    from vCore_ibals{0} D {3} {4} {5} iDate <= {6} group by iProduct
                                        ) a
                                        LEFT join 
                                        (
		                                    select iProduct, IsNull(Sum(Case When bReserveOrRelease = 0 then R.fQuantity else -R.fQuantity end),0) fQuantity    
		                                    from tCore_ReservedStock{0} R With (ReadUnCommitted) join 
                                            tCore_Data{0} D On D.iTransactionId =R.iReqTransactionId 
                                            join tCore_Data{0} DL on DL.iTransactionId = R.iTransactionId
                                            Join tCore_Indta{0} I On I.iBodyId =D.iBodyId 
                                            JOIN tCore_Header{0} H on H.iHeaderId = D.iHeaderId
                                            WHERE bSuspended = 0 AND DL.bSuspendUpdateStocks = 0 {1} {2} and iDate <= {6}
                                            group by iProduct 
                                        )b on a.iProduct = b.iProduct
                                    ) bal on a.iMasterId = bal.iProduct",

                                            FConvert.GetSuffix(iCoId), (optVals.Param <= 0 ? "" : "AND D.iInvTag = " + optVals.Param), AddColumn,
                                            (optVals.Param <= 0 ? "" : "WHERE D.iInvTag = " + optVals.Param), condition,
                                            (optVals.Param <= 0 ? (condition == string.Empty ? "WHERE" : "AND") : "AND"),
                                            optVals.Date <= 0 ? Int32.MaxValue : optVals.Date);
                                }
                                else
                                {
                                    // Without the reservation deduction, every product is listed
                                    // from mCore_Product with its summed balance or 0, so products
                                    // with no movements still join with a zero balance.
                                    strqtyJoin = string.Format(@"LEFT join 
                                    (
                                        Select p.iMasterId iProduct, isnull(b.fBalance,0)fBalance from mCore_Product p 
                                        left join
                                        (
		                                    select iProduct, sum(fQiss+fQrec) fBalance 
		                                    from vCore_ibals{0} D {3} {4} {5} iDate <= {6} group by iProduct
                                        ) b on b.iProduct= p.iMasterId
                                    ) bal on a.iMasterId = bal.iProduct",

                                        FConvert.GetSuffix(iCoId), (optVals.Param <= 0 ? "" : "AND D.iInvTag = " + optVals.Param), AddColumn,
                                        (optVals.Param <= 0 ? "" : "WHERE D.iInvTag = " + optVals.Param), condition,
                                        (optVals.Param <= 0 ? (condition == string.Empty ? "WHERE" : "AND") : "AND"),
                                        optVals.Date <= 0 ? Int32.MaxValue : optVals.Date);
                                }

                            }
                            else
                            {
                                // For a non-zero year, the balance adds the opening quantities
                                // from tCore_ibalsOb to the movements and has no date cut-off. The
                                // WHERE comes either from Param or from the role condition, never
                                // both.
                                strqtyJoin = string.Format(@"left join 
                                    (
                                        select iProduct, sum(fBalance) fBalance  from
                                        (
                                            select iProduct, fQiss+fQrec fBalance from vCore_ibals{0} D {1} {2}
                                            union all 
                                            select iProduct, fQty fBalance from tCore_ibalsOb{0} D {1} {2}
                                        ) a group by iProduct
                                    ) bal on a.iMasterId = bal.iProduct", FConvert.GetSuffix(iCoId), (optVals.Param <= 0 ? "" : "where iInvTag = " + optVals.Param), condition);//fQrec
                            }
                        }
                    }
                    else if (Convert.ToInt32(optVals.MasterName) == 1) // Account Master
                    {
                        // Account balance mirrors the product path but filters on iFaTag, using
                        // the preference at category 0, field 0.
                        string AddColumn = string.Empty;
                        if (optVals.UserIdId > 1)
                        {
                            int prefvalue = 0;
                            if (ProngHorn.USESOCKET(iCoId) && ProngHorn.GetSocketFlag(iCoId).PreferenceEnabled)
                            {
                                prefvalue = ProngHorn.GetPrefValueFromSocket(0, 0, iCoId);
                            }
                            else
                            {
                                strSQL = String.Format("select iValue from cCore_PreferenceVal{0} where iCategory = {1} and iFieldId = {2}", FConvert.GetSuffix(iCoId), 0, 0);
                                prefvalue = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strSQL));
                            }
                            if (prefvalue > 2 && optVals.Param <= 0)
                            {
                                bool bLn = false;
                                AddColumn = CheckRoleMasters(optVals.UserIdId, prefvalue.ToString(), false, 1, iCoId, ref bLn);
                                if (AddColumn != string.Empty)
                                {
                                    if (bLn)
                                    {
                                        AddColumn = string.Format(" AND iFaTag not in ({0})", AddColumn);
                                    }
                                    else
                                    {
                                        AddColumn = string.Format(" AND iFaTag in ({0})", AddColumn);
                                    }
                                }
                            }
                        }

                        if (optVals.LoadBalance)
                        {
                            // The balance is the sum of mAmount1 grouped by iCode plus the sum of
                            // mAmount2 grouped by iBookNo. Only rows that update FA, are not
                            // suspended and have iAuthStatus below 2 count. For a non-zero year,
                            // the opening balances from tCore_abalsOb_ plus the year id are
                            // unioned in.
                            strqtyJoin += string.Format(@"left join
                                                    (
                                                        select iAccount, ISNULL(sum(amt), 0) fBalance from 
                                                        (
                                                            select iCode iAccount , sum(mAmount1) amt from tCore_Data{0} join tCore_Header{0} on tCore_Data{0}.iHeaderId = tCore_Header{0}.iHeaderId
                                                            where bUpdateFA = 1 AND bSuspendUpdateFA = 0 AND iAuthStatus < 2 AND bSuspended = 0 {1} {2}
                                                            group by iCode
                                                            union all 
                                                            select iBookNo iAccount, sum(mAmount2) amt from tCore_Data{0} join tCore_Header{0} on tCore_Data{0}.iHeaderId = tCore_Header{0}.iHeaderId
                                                            where bUpdateFA = 1 AND bSuspendUpdateFA = 0 AND iAuthStatus < 2 AND bSuspended = 0 {1} {2}
                                                            group by iBookNo
                                                            {3}
                                                        )a group by iAccount
                                                    ) bal on a.iMasterId = bal.iAccount",
                                FConvert.GetSuffix(iCoId), (optVals.Param <= 0 ? "" : "AND iFaTag = " + optVals.Param), AddColumn,
                                (iYearId == 0 ? "" : string.Format(@"union all
                                                        select iAccount, sum(mBalance) amt from tCore_abalsOb_{0}
                                                        where bUpdateFA = 1
                                                        group by iAccount", iYearId)));
                        }
                    }
                }

                // The overall balance is the same account sum without the tag or role filters,
                // exposed as fOverAllBalance through alias obal.
                if (!optVals.IsMasterName & isNeededOverAllBalance && Convert.ToInt32(optVals.MasterName) == 1 && optVals.LoadBalance)
                {
                    // Account Master
                    strOverAllbalanceJoin = string.Format(@"left join
                                                    (
                                                        select iAccount, ISNULL(sum(amt), 0) fOverAllBalance from 
                                                        (
                                                            select iCode iAccount , sum(mAmount1) amt from tCore_Data{0} join tCore_Header{0} on tCore_Data{0}.iHeaderId = tCore_Header{0}.iHeaderId
                                                            where bUpdateFA = 1 AND bSuspendUpdateFA = 0 AND iAuthStatus < 2 AND bSuspended = 0
                                                            group by iCode
                                                            union all 
                                                            select iBookNo iAccount, sum(mAmount2) amt from tCore_Data{0} join tCore_Header{0} on tCore_Data{0}.iHeaderId = tCore_Header{0}.iHeaderId
                                                            where bUpdateFA = 1 AND bSuspendUpdateFA = 0 AND iAuthStatus < 2 AND bSuspended = 0
                                                            group by iBookNo
                                                            {1}
                                                        )a group by iAccount
                                                    ) obal on a.iMasterId = obal.iAccount",
                                    FConvert.GetSuffix(iCoId), (iYearId == 0 ? "" : string.Format(@"union all
                                                        select iAccount, sum(mBalance) amt from tCore_abalsOb_{0}
                                                        where bUpdateFA = 1
                                                        group by iAccount", iYearId)));
                }

                var strTagJoin = string.Empty;
                var strCondition = string.Empty;
                // With an explicit tag on accounts and the FA branch preference (category 1, field
                // 29) on, an account is kept when its filter tag equals Param or is absent, since
                // a missing row counts as 0.
                if (!optVals.IsMasterName && Convert.ToInt32(optVals.MasterName) == 1 && optVals.Param > 0)
                {
                    var FABranchEnable = false;
                    if (ProngHorn.USESOCKET(iCoId) && ProngHorn.GetSocketFlag(iCoId).PreferenceEnabled)
                    {
                        FABranchEnable = Convert.ToBoolean(ProngHorn.GetPrefValueFromSocket(1, 29, iCoId));
                    }
                    else
                    {
                        strSQL = String.Format("SELECT iValue FROM cCore_PreferenceVal{0} WHERE iCategory = {1} AND iFieldId = {2}", FConvert.GetSuffix(iCoId), 1, 29);
                        FABranchEnable = Convert.ToBoolean(objDB.ExecuteScalar(CommandType.Text, strSQL));
                    }

                    if (FABranchEnable)
                    {
                        strTagJoin = " left join muCore_Account_FilterTag_Details AccDet on a.iMasterId = AccDet.iMasterId";
                        strCondition = string.Format(" and isnull(AccDet.FilterTag, 0) in ({0},0)", optVals.Param);
                    }
                }
                // For base tables, the fragment wraps the master and its TreeDetails in a derived
                // table a. Only rows with iAuthStatus 1, in tree 0 and in the requested language
                // are kept, and ShowInactive widens the status list to anything below 5.
                if (!optVals.IsMasterName && (Convert.ToInt32(optVals.MasterName) == 1 || Convert.ToInt32(optVals.MasterName) == 2) && !bShowAll)
                {
                    if (Convert.ToInt32(optVals.MasterName) == 1)
                    {
                        optVals.TableView = String.Format(@"(SELECT m.iMasterId, m.sName, m.sCode, iAccountType iAccountTypeId, iAccountType, iAuthStatus, iStatus, bGroup, t.iParentId, iTreeId
                        from {0} m join {0}TreeDetails t on m.iMasterId = t.iMasterId) a 
                        join m{1}Language b on a.iMasterId = b.iMasterId {2} {3} {4} {5}
                        where {9} and a.iAuthStatus = 1 
                        and a.iTreeId = 0 and b.iLanguageId = {6} {7} {8}", strMasterTableName, strTableName,
                            strLanguageTableJoin, strqtyJoin, strOverAllbalanceJoin, strTagJoin, iLanguageId, (strLanguageTableJoin.Length > 0 ? "and c.iLanguageId = " + iAlternateLanguage : ""), strCondition, (optVals.ShowInactive ? "a.iStatus < 5" : "a.iStatus in (0,2,3,4)"));
                    }
                    else
                    {
                        // Product rows also pull bIsAttribute, product type and make from the mu
                        // extension table; bIsAttribute is needed by the Attribute group filter
                        // below.
                        optVals.TableView = String.Format(@"(SELECT m.iMasterId, m.sName, m.sCode, bIsAttribute, iAuthStatus, iStatus, bGroup, t.iParentId, iTreeId, iProductType, iProductMake
                        from {0} m join {0}TreeDetails t on m.iMasterId = t.iMasterId
                        join mu{1} mu on m.iMasterId = mu.iMasterId) a 
                        join m{1}Language b on a.iMasterId = b.iMasterId
                        {2} {3} {4} 
                        where {8} and a.iAuthStatus = 1 
                        and a.iTreeId = 0 and b.iLanguageId = {5} {6} {7}", strMasterTableName, strTableName,
                            strLanguageTableJoin, strqtyJoin, strTagJoin, iLanguageId, (strLanguageTableJoin.Length > 0 ? "and c.iLanguageId = " + iAlternateLanguage : ""), strCondition, (optVals.ShowInactive ? "a.iStatus < 5" : "a.iStatus in (0,2,3,4)"));
                    }
                }
                else
                {
                    // For views, the fragment joins directly on the view. {10} adds "a.iStatus <>
                    // 1 and" unless ShowInactive is set, and the alternate-language filter on c is
                    // always added because the language join is never empty here.
                    optVals.TableView = String.Format("{0} a join m{1}Language b on a.iMasterId = b.iMasterId {2} {3} {4} {5} where {10} a.iAuthStatus = 1 and a.iTreeId = 0 and b.iLanguageId = {6} {7} {8}", strMasterTableName, strTableName,
                             strLanguageTableJoin, strqtyJoin, strOverAllbalanceJoin, strTagJoin, iLanguageId, (strLanguageTableJoin.Length > 0 ? "and c.iLanguageId = " + iAlternateLanguage : ""), strCondition, (optVals.IsMasterName ? "" : (Convert.ToInt32(optVals.MasterName) == 1 ? ", iAccountType iAccountTypeId, iAccountType" : (Convert.ToInt32(optVals.MasterName) == 2 ? ", iProductType" : ""))), (optVals.ShowInactive ? "" : "a.iStatus <> 1 and"));
                }

                // Group filters are appended to the end of TableView, which by then ends inside a
                // WHERE clause, so each one starts with "and". Products also accept Attribute,
                // which keeps rows whose bGroup equals bIsAttribute; other IncludeGroups values
                // add nothing.
                if (!optVals.IsMasterName && Convert.ToInt32(optVals.MasterName) == 2)
                {
                    switch (optVals.IncludeGroups)
                    {
                        case GroupType.NonGroup:
                            optVals.TableView = String.Format(" {0} and a.bGroup = 1", optVals.TableView);
                            break;
                        case GroupType.Group:
                            optVals.TableView = String.Format(" {0} and a.bGroup = 0", optVals.TableView);
                            break;
                        case GroupType.Attribute:
                            optVals.TableView = string.Format(" {0} and (a.bGroup = a.bIsAttribute)", optVals.TableView);
                            break;
                    }
                }
                else
                {
                    switch (optVals.IncludeGroups)
                    {
                        case GroupType.Group:
                            optVals.TableView = String.Format(" {0} and a.bGroup = 0", optVals.TableView);
                            break;
                        case GroupType.NonGroup:
                            optVals.TableView = String.Format(" {0} and a.bGroup = 1", optVals.TableView);
                            break;
                    }
                }

                //adding master type specific fields
                optVals.PrimaryFieldName = "a.iMasterId";

                // A value of 1 selects a.sCode and 2 selects the alternate-language name c.sName;
                // -1, 0 or any other value selects the primary-language name b.sName.
                if (iSearchBy == -1)
                {
                    optVals.DisplayFieldName = "b.sName";
                }
                else if (iSearchBy == 0)
                {
                    optVals.DisplayFieldName = "b.sName";
                }
                else if (iSearchBy == 1)
                {
                    optVals.DisplayFieldName = "a.sCode";
                }
                else if (iSearchBy == 2)
                {
                    optVals.DisplayFieldName = "c.sName";
                }
                else
                {
                    optVals.DisplayFieldName = "b.sName";
                }

                // A positive numeric TableView names a single master id. Its code or name is
                // looked up and stored in SearchOn, so the search narrows to that record. With
                // iSearchBy -1, the first requested field decides between code and name.
                if (tableView > 0)
                {
                    string strValue = (iSearchBy == -1 ? optVals.OptFields[0].Name : optVals.DisplayFieldName);
                    if (strValue.Contains("sCode"))
                    {
                        string code = Convert.ToString(objDB.ExecuteScalar(CommandType.Text, string.Format("select sCode from {0} where iMasterId = {1}", strMasterTableName, tableView)));
                        optVals.SearchOn = code;
                    }
                    else
                    {
                        string name = Convert.ToString(objDB.ExecuteScalar(CommandType.Text, string.Format("select c.sName from {0} a {1} where a.iMasterId = {2} and c.iLanguageId = {3}", strMasterTableName, strLanguageTableJoin, tableView, iLanguageId)));
                        optVals.SearchOn = name;
                    }
                }
            }
            else
            {
                // No master was given, so nothing can be listed.
                return null;
            }

            // The fully prepared optVals is passed on, and its TableView, filter and field names
            // drive the final query.
            return GetTableViewValues(optVals, iCoId, iSearchBy);
        }
        #endregion


        #region Additional Functions
        
        /// <summary>
        /// Builds a WHERE-clause fragment that matches strSearchString in any searchable field of a
        /// master. bMasterName says whether strMasterName is a name to resolve through
        /// cCore_MasterDef or already a numeric type id. strSearchString must not be null, since
        /// ToLower is called on it. Returns an empty string when no field qualifies.
        /// </summary>
        public string GetSearchString(string strMasterName, bool bMasterName, string strSearchString, Database objDB)
        {
            int iMasterId = 0;
            string strQuery = string.Empty;
            if (bMasterName)
            {
                strQuery = "select iMasterTypeId from cCore_MasterDef where sMasterName = @master";
                DbCommand objCmd = objDB.GetSqlStringCommand(strQuery);
                objCmd.Parameters.Add(new SqlParameter("@master", strMasterName));
                iMasterId = Convert.ToInt32(objDB.ExecuteScalar(objCmd));
            }
            else
            {
                iMasterId = Convert.ToInt32(strMasterName);
            }
            // The list starts with a synthetic row 0 for iMasterId. It is followed by base-table
            // fields not flagged bDonotAllowSearch and, for data types 12, 14 and 9, an extra
            // field name with "Name" appended. Ordering by iFieldId keeps the synthetic row first.
            strQuery = String.Format(@"Select iFieldId, sFieldName from 
                            (
	                            Select 0 iFieldId, 'iMasterId' sFieldName
	                            union all
	                            Select mf.iFieldId,sFieldName from cCore_MasterFields mf
	                            inner join cCore_MasterTables mt on mf.iTableId = mt.iTableId
	                            inner join cCore_MasterTabs mtb on mt.iTabId= mtb.iTabId
	                            inner join cCore_Fields f on mf.iFieldId= f.iFieldId
	                            where iMasterId={0} and mt.bTableType=0 and sFieldName <>'iMasterId' and bDonotAllowSearch = 0
	                            union all
	                            Select mf.iFieldId, sFieldName+'Name' sFieldName  from cCore_MasterFields mf
	                            inner join cCore_Fields f on mf.iFieldId= f.iFieldId
	                            inner join cCore_MasterTables mt on mf.iTableId = mt.iTableId
	                            inner join cCore_MasterTabs mtb on mt.iTabId= mtb.iTabId
	                            where iMasterId={1} and iDataTypeId in(12,14,9) and mt.bTableType=0 and sFieldName <>'iMasterId' and bDonotAllowSearch = 0
                            ) A
                            order by iFieldId,sFieldName", iMasterId, iMasterId);

            IDataReader rdrGetCols = objDB.ExecuteReader(CommandType.Text, strQuery);
            StringBuilder sbSearchString = new StringBuilder("");
            int i = 0;
            // Lower-casing matches the LOWER() applied to each column, and doubling single quotes
            // keeps the term inside the N'...' literal.
            strSearchString = strSearchString.ToLower().Replace("'", "''");
            string strFields = string.Empty;
            while (rdrGetCols.Read())
            {
                // The first row is always the synthetic iMasterId and is skipped; i then becomes
                // 1, meaning no term has been written yet.
                if (i == 0) //as iMasterId is there in field name
                {
                    i++;
                }
                else
                {
                    strFields = rdrGetCols[1].ToString();
                    // Tree, status and audit columns are skipped without changing i, so the first
                    // real field still gets no OR.
                    if (strFields == "iStatus" || strFields == "iParentId" || strFields == "iSequence" || strFields == "iLevel" || strFields == "iTreeId" || strFields == "iAuthStatus" || strFields == "iCreatedBy" || strFields == "iModifiedBy" || strFields == "bGroup" || strFields == "iEditingLocation")
                    {
                        continue;
                    }
                    else
                    {
                        // Only the first term gets the "a." alias and no leading OR. For example,
                        // fields sName then sCode with the term "ab" give " LOWER(a.sName) like
                        // N'%ab%' OR LOWER(sCode) like N'%ab%'".
                        sbSearchString.Append(String.Format(" {0} LOWER({1}{2}) like N'%{3}%'", i == 1 ? "" : "OR", i == 1 ? "a." : "", strFields, strSearchString));
                        i++;
                    }
                }
            }
            rdrGetCols.Close();
            return sbSearchString.ToString();
        }

        #endregion
    }
}

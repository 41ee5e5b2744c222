/*
 * Builds SQL for lookup lists in two ways. For a master, it resolves the master's view and
 * language tables. It then adds optional stock or account balances, role-based tag filters and
 * group filters. Finally it passes the prepared OptionValues to GetTableViewOptionAdvanceSearch.
 * For BOMs, it queries BomHeader with its variant and extra tables and turns each row into one
 * delimited string. The BOM methods share one pattern: load custom header field definitions, build
 * the column list from OptFields, run the search, then turn type codes, tick dates and combo
 * indexes into display text.
 */
using System;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Collections;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.Pronghorn.BL;
using Focus.DatabaseFactory;

namespace Focus.Common.BL
{
    ///<summary>
    ///The Component Interface.
    ///</summary>
    public partial class COptionbase : IOptionbase
    {
        /// <summary>
        /// To Get Values for Master Option Advance Search
        /// </summary>
        public String[] GetMasterOptionAdvanceSearch(OptionValues optVals, int iCoId, int iLanguageId, int iAlternateLanguage)
        {
            DbCommand dbcm = null;
            Database db = null;
            string qry = null;
            // The database is chosen per company id; when none is found the method returns null
            // before optVals is touched.
            db = DatabaseWrapper.GetDatabase(iCoId);
            if (db == null)
                return null;
            // YearId is used as a view-name suffix when CheckClosing is set, as the table suffix
            // for year-scoped preference and opening-balance tables, and to decide whether opening
            // balances are added.
            int YearId = iCoId.GetYearId();
            string YId = string.Empty;
            // With CheckClosing, "_" plus the year id is appended to the view name read from
            // cCore_MasterDef, so a view such as vmX_Y becomes vmX_Y_5 when YearId is 5.
            if (optVals.CheckClosing)
                YId = "_" + YearId;
            // These flags only record whether the caller asked for the fBalance or fOverAllBalance
            // columns; the balance joins below also need optVals.LoadBalance to be true.
            bool LoadBalance = optVals.OptFields.Where(p => p.Name == "fBalance").ToArray().Length > 0;
            bool OAbalance = optVals.OptFields.Where(p => p.Name == "fOverAllBalance").ToArray().Length > 0;

            // An empty MasterName yields null; every later step assumes a master was named.
            if (!string.IsNullOrEmpty(optVals.MasterName))
            {
                string YTable = string.Empty;
                string sJoin, sWhere;

                // this if condition is only set variable values depending on 
                // Master table id and table name.
                if (optVals.IsMasterName)
                {
                    // When IsMasterName is set, MasterName holds a master name, not a type id. An
                    // existing TableView is only suffixed with that name, which leaves YTable
                    // empty and skips the whole view-building block below.
                    if (string.IsNullOrEmpty(optVals.TableView))
                    {
                        // One lookup returns both the numeric master type id and the view name
                        // built from sModule and sMasterName plus the optional year suffix.
                        qry = string.Format("select iMasterTypeId, 'vm'+sModule+'_'+sMasterName+'{0}' from cCore_MasterDef With (ReadUnCommitted) where sMasterName = @MasterName", YId);
                        dbcm = db.GetSqlStringCommand(qry);
                        db.AddInParameter(dbcm, "@MasterName", DbType.String, optVals.MasterName);
                        IDataReader dr = db.ExecuteReader(dbcm);
                        if (dr.Read())
                        {
                            // MasterName is overwritten with the numeric type id, so the
                            // Convert.ToInt32(optVals.MasterName) calls below work after a name
                            // lookup. If no row matches, both values stay unchanged and YTable
                            // stays empty.
                            optVals.MasterName = dr[0].ToString();
                            YTable = dr[1].ToString();
                        }
                        // The reader and its connection are closed before the next command runs on
                        // the same Database object.
                        dr.Close();
                        dbcm.Connection.Close();
                    }
                    else
                        optVals.TableView = optVals.TableView + "_" + optVals.MasterName.Trim();
                }
                else
                {
                    // In this branch MasterName must already be a numeric type id. When the socket
                    // flags report masters enabled, the definition comes from the socket instead
                    // of cCore_MasterDef.
                    if (ProngHorn.USESOCKET(iCoId) && ProngHorn.GetSocketFlag(iCoId).MastersEnabled)
                    {
                        MasterDefRec recMaster = ProngHorn.LoadMasterDefSocket(Convert.ToInt32(optVals.MasterName), iCoId);
                        YTable = "v" + recMaster.Table + YId;
                    }
                    else
                    {
                        qry = string.Format("SELECT 'vm'+sModule+'_'+sMasterName+'{0}' FROM cCore_MasterDef With (ReadUnCommitted) WHERE iMasterTypeId=@MasterTypeId", YId);
                        dbcm = db.GetSqlStringCommand(qry);
                        db.AddInParameter(dbcm, "@MasterTypeId", DbType.String, optVals.MasterName);
                        // A missing row gives null from ExecuteScalar, which Convert.ToString
                        // turns into an empty string, so the view-building block is skipped.
                        YTable = Convert.ToString(db.ExecuteScalar(dbcm));
                    }
                }
                // Both role-filter strings start empty, so they add nothing to the balance SQL
                // unless the role check below fills them.
                sJoin = string.Empty; sWhere = string.Empty;
                // Check table name is not empty
                if (YTable != string.Empty)
                {
                    // YIndex drops the first two characters of the view name; with CheckClosing it
                    // also drops the year suffix. For example, "vmCore_Product_5" gives
                    // Substring(2, 14 - 2) = "Core_Product". That name is used to form the
                    // m…Language table names.
                    string YIndex = YTable.Substring(2);
                    if (optVals.CheckClosing)
                        YIndex = YTable.Substring(2, YTable.LastIndexOf('_') - 2);

                    string sAlternateJoin = string.Empty;
                    // The language table is joined a second time as alias c so that names in the
                    // alternate language can also be searched. Because this string is never empty,
                    // the c.iLanguageId filter is always added to the WHERE clause.
                    sAlternateJoin = string.Format("join m{0}Language c on a.iMasterId = c.iMasterId", YIndex);

                    string sLoadBal = string.Empty;
                    string sOAbal = string.Empty;

                    // Balances are only computed when the master was given by type id and fBalance
                    // was requested. Item masters get stock balances, accounts get ledger
                    // balances, and other masters get no balance join.
                    if (!optVals.IsMasterName && LoadBalance)
                    {
                        //RBAC for the advance search for Balance Load
                        if (Convert.ToInt32(optVals.MasterName) == (int)MastersEnum.Master.ItemMaster)
                        {
                            // The current role comes from the socket preferences when enabled,
                            // otherwise from cCore_PreferenceVal with the company suffix.
                            int iRoleId = 0;
                            if (ProngHorn.USESOCKET(iCoId) && ProngHorn.GetSocketFlag(iCoId).PreferenceEnabled)
                                iRoleId = ProngHorn.GetPrefValueFromSocket((int)PreferenceCategory.UserRoles, 1, iCoId);
                            else
                            {
                                qry = String.Format("select iValue from cCore_PreferenceVal{0} where iCategory = {1} and iFieldId = {2}", iCoId.GetSuffix(), (int)PreferenceCategory.UserRoles, (int)PreferenceFields.CurrentUserRole);
                                iRoleId = Convert.ToInt32(db.ExecuteScalar(CommandType.Text, qry));
                            }
                            // The tag restriction is only built for roles above Supervisor and
                            // only when no specific tag (Param) was chosen. A chosen tag is
                            // applied directly in the SQL instead.
                            if (iRoleId > (int)DefaultUserRoles.Supervisor && optVals.Param <= 0)
                            {
                                bool isExcluded = false;
                                // CheckRoleMasters returns text that is placed inside IN (...). It
                                // sets isExcluded to tell whether the listed tags are allowed or
                                // blocked, and an empty result means no restriction.
                                sWhere = CheckRoleMasters(optVals.UserIdId, iRoleId.ToString(), false, (int)RoleFeatureLevelId.ItemMaster, iCoId, ref isExcluded);
                                if (sWhere != string.Empty)
                                {
                                    if (isExcluded)
                                    {
                                        // Two forms are needed. sJoin opens the WHERE clause of
                                        // the vCore_ibals subquery, which has no WHERE yet because
                                        // Param <= 0 here. sWhere is appended with AND to the
                                        // reserved-stock subquery, which already has one.
                                        sJoin = string.Format(" {0} D.iInvTag not in ({1})", optVals.Param > 0 ? "AND" : "WHERE", sWhere);
                                        sWhere = string.Format(" AND D.iInvTag not in ({0})", sWhere);
                                    }
                                    else
                                    {
                                        sJoin = string.Format(" {0} D.iInvTag in ({1})", optVals.Param > 0 ? "AND" : "WHERE", sWhere);
                                        sWhere = string.Format(" AND D.iInvTag in ({0})", sWhere);
                                    }
                                }
                            }

                            // optVals.LoadBalance is the caller's switch for balance loading.
                            // Without it the fBalance request produces no join and sLoadBal stays
                            // empty.
                            if (optVals.LoadBalance)
                            {
                                // The inventory balance preference is read from the year-suffixed
                                // preference table. A value above 1 selects the version that
                                // subtracts net reserved stock.
                                if (Convert.ToInt32(db.ExecuteScalar(CommandType.Text, string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory = {1} and iFieldId = {2}",
                                    YearId, (int)PreferenceCategory.General, (int)PreferenceFields.InventoryBalance))) > 1)
                                {
                                    // Placeholders: {0} is the table suffix, {1}/{3} filter by the
                                    // chosen tag, {2}/{4} are the role filters, {5} picks WHERE or
                                    // AND before the date test, and {6} is the date cutoff. For
                                    // example, Param 0 with no role filter gives "from vCore_ibals
                                    // D WHERE iDate <= 2147483647". Reservations add quantity and
                                    // releases subtract it before the total is taken from the
                                    // balance.
                                    sLoadBal = string.Format(@"left join 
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
                                                                                iCoId.GetSuffix(),
                                                                                optVals.Param <= 0 ? "" : string.Format("AND D.iInvTag = {0}", optVals.Param),
                                                                                sWhere,
                                                                                optVals.Param <= 0 ? "" : string.Format("WHERE D.iInvTag = {0}", optVals.Param),
                                                                                sJoin,
                                                                                optVals.Param <= 0 ? sJoin == string.Empty ? "WHERE" : "AND" : "AND",
                                                                                optVals.Date <= 0 ? Int32.MaxValue : optVals.Date);
                                }
                                else
                                {
                                    // Same balance as above without the reserved-stock
                                    // subtraction: the sum of fQiss+fQrec per product up to the
                                    // cutoff date. A Date of zero or less becomes Int32.MaxValue,
                                    // so all dates are included.
                                    sLoadBal = string.Format(@"LEFT join 
                                        (
                                            select a.iProduct, fBalance from
                                            (
		                                        select iProduct, sum(fQiss+fQrec) fBalance 
		                                        from vCore_ibals{0} D {3} {4} {5} iDate <= {6} group by iProduct
                                            ) a
                                        ) bal on a.iMasterId = bal.iProduct",
                                                                            iCoId.GetSuffix(),
                                                                            optVals.Param <= 0 ? "" : string.Format("AND D.iInvTag = {0}", optVals.Param),
                                                                            sWhere,
                                                                            optVals.Param <= 0 ? "" : string.Format("WHERE D.iInvTag = {0}", optVals.Param),
                                                                            sJoin,
                                                                            optVals.Param <= 0 ? sJoin == string.Empty ? "WHERE" : "AND" : "AND",
                                                                            optVals.Date <= 0 ? Int32.MaxValue : optVals.Date);
                                }
                            }
                        }
                        else
                            if (Convert.ToInt32(optVals.MasterName) == (int)MastersEnum.Master.Account)
                        {
                            //RBAC for the advance search for Balance Load
                            string sJoin1 = string.Empty;
                            // The role restriction for accounts is only looked up when UserIdId is
                            // above 1; otherwise sJoin1 stays empty and all tags are included.
                            if (optVals.UserIdId > 1)
                            {
                                int iRoleId = 0;
                                if (ProngHorn.USESOCKET(iCoId) && ProngHorn.GetSocketFlag(iCoId).PreferenceEnabled)
                                    iRoleId = ProngHorn.GetPrefValueFromSocket((int)PreferenceCategory.UserRoles, 1, iCoId);
                                else
                                {
                                    qry = String.Format("select iValue from cCore_PreferenceVal{0} where iCategory = {1} and iFieldId = {2}", iCoId.GetSuffix(), (int)PreferenceCategory.UserRoles, (int)PreferenceFields.CurrentUserRole);
                                    iRoleId = Convert.ToInt32(db.ExecuteScalar(CommandType.Text, qry));
                                }
                                if (iRoleId > (int)DefaultUserRoles.Supervisor && optVals.Param <= 0)
                                {
                                    bool isExcluded = false;
                                    // The returned list filters the ledger rows on iFaTag, in or
                                    // not in depending on isExcluded. It is appended to the WHERE
                                    // clauses of both halves of the union.
                                    sJoin1 = CheckRoleMasters(optVals.UserIdId, iRoleId.ToString(), false, (int)RoleFeatureLevelId.ItemMaster, iCoId, ref isExcluded);
                                    if (sJoin1 != string.Empty)
                                    {
                                        if (isExcluded)
                                            sJoin1 = string.Format(" AND iFaTag not in ({0})", sJoin1);
                                        else
                                            sJoin1 = string.Format(" AND iFaTag in ({0})", sJoin1);
                                    }
                                }
                            }
                            if (optVals.LoadBalance)
                            {
                                // The account balance adds mAmount1 over rows where the account is
                                // iCode and mAmount2 over rows where it is iBookNo. The two sums
                                // are joined by UNION ALL and summed again per account. A non-zero
                                // Param limits both halves to that iFaTag.
                                sLoadBal = string.Format(@"left join
                                                    (
                                                        select iAccount, ISNULL(sum(amt), 0) fBalance from 
                                                        (
                                                            select iCode iAccount , sum(mAmount1) amt from tCore_Data{0} join tCore_Header{0} on tCore_Data{0}.iHeaderId = tCore_Header{0}.iHeaderId
                                                            where bUpdateFA = 1 {1} {2}
                                                            group by iCode
                                                            union all 
                                                            select iBookNo iAccount, sum(mAmount2) amt from tCore_Data{0} join tCore_Header{0} on tCore_Data{0}.iHeaderId = tCore_Header{0}.iHeaderId
                                                            where bUpdateFA = 1 {1} {2}
                                                            group by iBookNo
                                                            
                                                        )a group by iAccount
                                                    ) bal on a.iMasterId = bal.iAccount", iCoId.GetSuffix(),
                                                     optVals.Param == 0 ? "" : string.Format("AND iFaTag = {0}",optVals.Param), sJoin1);
                            }
                        }
                    }
                    // The overall balance is only joined for the Account master, when the caller
                    // asked for fOverAllBalance and LoadBalance is set. It ignores the tag, role
                    // and date filters used by fBalance.
                    if (!optVals.IsMasterName && OAbalance && Convert.ToInt32(optVals.MasterName) == (int)MastersEnum.Master.Account && optVals.LoadBalance)
                    {
                        // This sum only counts rows that are not suspended and have iAuthStatus
                        // below 2. When YearId is non-zero, a third UNION ALL branch adds mBalance
                        // from the year's tCore_abalsOb table, so opening balances are included.
                        sOAbal = string.Format(@"left join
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
                                                    ) obal on a.iMasterId = obal.iAccount", iCoId.GetSuffix(),
                                                     YearId == 0 ? "" :
                                                     string.Format(@"union all
                                                        select iAccount, sum(mBalance) amt from tCore_abalsOb_{0}
                                                        where bUpdateFA = 1
                                                        group by iAccount", YearId));
                    }
                    // The final view joins the master view as a, the chosen-language names as b
                    // and the alternate-language names as c, then adds the balance joins. It keeps
                    // only rows with iTreeId 0 and iAuthStatus 1. The aliases a and b must match
                    // the field names set below.
                    optVals.TableView = string.Format(@"{0} a join m{1}Language b on a.iMasterId = b.iMasterId {2} {3} {4} where a.iTreeId = 0 and a.iAuthStatus = 1 and b.iLanguageId = {5} {6}",
                        YTable, YIndex, sAlternateJoin, sLoadBal, sOAbal, iLanguageId, sAlternateJoin.Length > 0 ? "and c." + "iLanguageId" + " = " + iAlternateLanguage : "");

                    // Group handling differs by master: item masters distinguish attributes from
                    // groups, while other masters only filter on bGroup.
                    if (Convert.ToInt32(optVals.MasterName) == (int)MastersEnum.Master.ItemMaster)
                    {
						GroupType groupType = optVals.IncludeGroups;
						switch(groupType)
						{
							case (GroupType.OnlyAttributes):
								// Keeps every row that is not an attribute, and attribute rows
								// only when they are also groups.
								optVals.TableView = string.Format(" {0} and (a.bIsAttribute = 0 or (a.bIsAttribute = 1 and a.bGroup = 1))", optVals.TableView);
								break;
							case (GroupType.Mergered):
								// Keeps only rows that are not groups.
								optVals.TableView = string.Format(" {0} and a.bGroup = 0", optVals.TableView);
								break;
							case (GroupType.AttributeVsGroups):
								// Keeps rows where bGroup equals bIsAttribute, that is, plain
								// items or attribute groups.
								optVals.TableView = string.Format(" {0} and (a.bGroup = a.bIsAttribute)", optVals.TableView);
								break;
							// Any other IncludeGroups value adds no group filter.
							default:
								break;
						}
							
                    }
                    else
                    {
						GroupType groupType = optVals.IncludeGroups;
                        // For other masters, Mergered keeps only non-group rows and OnlyAttributes
                        // keeps only group rows; any other value adds no filter.
                        if (groupType == GroupType.Mergered)
                        {
                            optVals.TableView = string.Format(" {0} and a.bGroup = 0", optVals.TableView); 
                        }
                        else if (groupType == GroupType.OnlyAttributes)
                        {
                            optVals.TableView = string.Format(" {0} and a.bGroup = 1", optVals.TableView); ;
                        }
                    }
                }
                // These aliases are set even when YTable was empty, so a TableView supplied by the
                // caller must also expose aliases a and b.
                optVals.PrimaryFieldName = "a.iMasterId";
                optVals.DisplayFieldName = "b.sName";
            }
            else
                return null;

            // The result comes from GetTableViewOptionAdvanceSearch, using the TableView,
            // MasterName and field names rewritten above.
            return GetTableViewOptionAdvanceSearch(optVals, true, iCoId);
        }

        /// <summary>
        /// to get the list of boms
        /// </summary>
        public String[] GetBomValues(OptionValues optVals, int iCoId)
        {
            // parameter added in this method optVals i.e. structure variable
            string[] sals = optVals.SearchOn.Split(FConvert.SPLIT_CHAR);
            // SearchOn holds a column name, then optionally a search prefix, separated by
            // FConvert.SPLIT_CHAR. The column name is used directly in SQL, so anything other than
            // letters, digits and underscores falls back to szName.
            sals[0] = sals[0].Trim();
            if (sals[0].Length == 0 || !sals[0].All(c => char.IsLetterOrDigit(c) || c == '_'))
                sals[0] = "szName";
            // count is the number of rows to skip. It is only positive once Limit reaches
            // 2*BUFFER: with Limit = 3*BUFFER, count = (3 - 1) * BUFFER = 2*BUFFER, and only the
            // last BUFFER rows of the top Limit are returned. Below BUFFER, count is -BUFFER and
            // no paging applies.
            int count = optVals.Limit / BUFFER - 1;
            count *= BUFFER;
            byte i = 0;
            string str = null;
            DbCommand dbcm = null;
            IDataReader dr;
            Database db = null;
            // Each custom header field definition gives a column name, a control type and a list
            // of values. They are used later to turn stored combo indexes and tick dates into
            // display text.
            string qry = "SELECT szColName,iCtrlType,szValues FROM BomFldsDef With (ReadUnCommitted) WHERE BitHeader=1";
            db = DatabaseWrapper.GetDatabase(iCoId);
            if (db == null)
                return null;
            dbcm = db.GetSqlStringCommand(qry);
            dr = db.ExecuteReader(dbcm);
            ArrayList afld = new ArrayList();
            while (dr.Read())
            {
                afld.Add(new string[] { dr.GetValue(0).ToString(), dr.GetValue(1).ToString(), dr.GetValue(2).ToString() });
            }
            dr.Close();

            qry = "";
            // Each requested field adds one column according to its TableType; any other TableType
            // adds nothing.
            for (i = 0; i < optVals.OptFields.Length; i++)
            {
                switch (optVals.OptFields[i].TableType)
                {
                    case 0://BOMHeader
                        qry += "x." + optVals.OptFields[i].Name + ",";
                        break;
                    case 1://BOMExtra
                        // BomExtraHeader columns are selected with a "Col" suffix, so the
                        // definition lookup below matches on that suffixed name.
                        qry += "y." + optVals.OptFields[i].Name + "Col,";
                        break;
                    case 2://BomVariantHeader, Select the name from this table.
                        qry += "z.szName AS VariantName,";
                        break;
                }
            }
            // With no usable columns there is nothing to select, so null is returned instead of an
            // empty array.
            if (qry == "")
                return null;
            qry = qry.Substring(0, qry.Length - 1);

            // The variant id is always the first column; it drives the per-row name lookup and is
            // also included in the output string.
            qry = "SELECT TOP " + optVals.Limit.ToString() + " z.iVariantId," + qry;
            if (count > 0)
            {
                // RowNum is appended as the last column so the paging wrapper can filter on it. It
                // is later dropped from the output by reducing iMax.
                qry += ",ROW_NUMBER() OVER (ORDER BY x.szName) AS RowNum ";
            }
            // Only authorised BOM headers with iProdOrderID 0 are listed. The search value is
            // bound as a parameter, not concatenated into the SQL.
            qry += " FROM BomHeader x  JOIN BomVariantHeader z ON (z.iBomId=x.iBomId) LEFT JOIN BomExtraHeader y ON (x.iExtraOff = y.iHeaderId)  Where ( x." + sals[0] + " LIKE @SearchVal AND x.iProdOrderID = 0 AND x.bAuthorized=1)";
            if (count > 0)
            {
                // When paging, the TOP Limit rows are wrapped and only rows numbered above count
                // are kept. The ORDER BY on the search column is only added when not paging.
                str = string.Format("SELECT * From ({0}) AS Details  With (ReadUnCommitted) WHERE RowNum>{1}", qry, count);
            }
            else
                str = qry + " ORDER BY x." + sals[0];
            qry = str;
            dbcm = db.GetSqlStringCommand(qry);
            // The search text becomes a prefix pattern. For example, "ab" becomes "ab%", and a
            // missing second part becomes "%", which matches every row.
            db.AddInParameter(dbcm, "@SearchVal", DbType.String, sals.Length > 1 ? sals[1] + "%" : "%");
            dr = db.ExecuteReader(dbcm);
            ArrayList ret = new ArrayList();

            int iMax = dr.FieldCount;
            // This hides the trailing RowNum column from the output string when the paging wrapper
            // is used.
            if (count > 0)
                iMax--;
            string szVar;
            while (dr.Read())
            {
                qry = "";
                // A second query per row reads the variant's own name. Variants named "Default"
                // show the parent BOM header's name instead, and that name replaces the
                // VariantName column.
                string szVariantId = Convert.ToString(dr.GetValue(0));
                Database db1 = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCoId);
                string qry1 = "SELECT szName FROM BomVariantHeader With (ReadUnCommitted) WHERE iVariantId=";
                qry1 += szVariantId;
                DbCommand dbcm1 = db1.GetSqlStringCommand(qry1);
                string szName = Convert.ToString(db1.ExecuteScalar(dbcm1));
                if (szName == "Default")
                {
                    qry1 = "SELECT x.szName FROM BomVariantHeader z JOIN BomHeader x ON (z.iBomId=x.iBomId) WHERE z.iVariantId=";
                    qry1 += szVariantId;
                    dbcm1 = db1.GetSqlStringCommand(qry1);
                    szName = Convert.ToString(db1.ExecuteScalar(dbcm1));
                }

                for (short j = 0; j < iMax; j++)
                {
                    szVar = Convert.ToString(dr.GetValue(j));
                    if (dr.GetName(j) == "VariantName")
                    {
                        szVar = szName;
                    }
                    else
                    if (dr.GetName(j) == "iType")
                    {
                        // iType codes 0 to 5 map to fixed labels; any other code shows as an empty
                        // string.
                        switch (Convert.ToInt16(dr.GetValue(j)))
                        {
                            case 0:
                                szVar = "Production";
                                break;
                            case 1:
                                szVar = "Engg";
                                break;
                            case 2:
                                szVar = "Universal";
                                break;
                            case 3:
                                szVar = "Plant Maintenance";
                                break;
                            case 4:
                                szVar = "Sales";
                                break;
                            case 5:
                                szVar = "Dist";
                                break;
                            default:
                                szVar = "";
                                break;
                        }
                    }
                    else
                    if (dr.GetName(j) == "dtFrom" || dr.GetName(j) == "dtTo" || dr.GetName(j) == "dtChange")
                    {
                        // These dates are stored as tick counts, so the Int64 is passed to the
                        // DateTime(ticks) constructor and formatted with the caller's DateFormat.
                        szVar = new System.DateTime((Int64)dr.GetValue(j)).ToString(optVals.DateFormat);
                    }
                    else
                    {
                        // Only the first definition whose name matches the column is applied; each
                        // break leaves this loop. Columns without a definition keep their raw
                        // text.
                        for (i = 0; i < afld.Count; i++)
                        {
                            string[] ss = (string[])afld[i];
                            if (ss[0] == dr.GetName(j)) //Column Name
                            {
                                if (ss[1] == "1") // Combo box
                                {
                                    try
                                    {
                                        szVar = dr.GetValue(j).ToString();
                                        // A stored -1 means no selection and shows as an empty
                                        // string.
                                        if (szVar == "-1")
                                        {
                                            szVar = "";
                                            break;
                                        }
                                        Int16 x = Convert.ToInt16(szVar);
                                        // The stored value is an index into the
                                        // semicolon-separated value list. For example, values
                                        // "A;B;C" with stored 2 show "C".
                                        szVar = ss[2].Split(";"[0])[x];
                                    }
                                    catch (Exception ex)
                                    {
                                        // Any conversion or index failure leaves the cell empty
                                        // instead of failing the whole list.
                                        szVar = ex.Message; szVar = string.Empty;
                                    }
                                    break;
                                }
                                else
                                    if (ss[1] == "3") // Date control.
                                    {
                                        try
                                        {
                                            szVar = new System.DateTime((Int64)dr.GetValue(j)).ToString(optVals.DateFormat);
                                        }
                                        catch (Exception ex)
                                        {
                                            szVar = ex.Message; szVar = string.Empty;
                                        }
                                        break;
                                    }
                            }
                        }
                    }
                    // Cells are joined with commas, so a value that itself contains a comma cannot
                    // be told apart from a separator.
                    qry += szVar + ",";
                }
                // Drops the trailing comma; at least one column always exists because iVariantId
                // is always selected.
                qry = qry.Substring(0, qry.Length - 1);
                if (optVals.OptFields.Length == 0)
                    qry = qry ?? "";
                ret.Add(qry);
            }
            dr.Close();
            return (string[])ret.ToArray(typeof(string));
        }

        /// <summary>
        /// To Get Values for BOM option Advance Search
        /// </summary>
        public String[] GetBomOptionAdvanceSearch(OptionValues optVals, int iCoId)
        {
            byte i = 0;
            DbCommand dbcm = null;
            IDataReader dr;
            Database db = null;
            // Loads the same custom field definitions as the paged BOM list, for the same value
            // translation.
            string qry = "SELECT szColName,iCtrlType,szValues FROM BomFldsDef  With (ReadUnCommitted) WHERE BitHeader=1";
            ArrayList afld = new ArrayList(); // for the date & combo_value are retrived from Database.

            db = DatabaseWrapper.GetDatabase(iCoId);
            if (db == null)
                return null;
            dbcm = db.GetSqlStringCommand(qry);
            dr = db.ExecuteReader(dbcm);

            while (dr.Read())
            {
                afld.Add(new string[] { dr.GetValue(0).ToString(), dr.GetValue(1).ToString(), dr.GetValue(2).ToString() });
            }
            dr.Close();

            qry = "";
            // Unlike the paged list, BomExtraHeader fields are selected without the "Col" suffix,
            // so definitions are matched on the plain column name.
            for (i = 0; i < optVals.OptFields.Length; i++)
            {
                switch (optVals.OptFields[i].TableType)
                {
                    case 0://BOMHeader
                        qry += "x." + optVals.OptFields[i].Name + ",";
                        break;
                    case 1://BOMExtra
                        qry += "y." + optVals.OptFields[i].Name + ",";
                        break;
                    case 2://BomVariantHeader, Select the name from this table.
                        qry += "z.szName AS VariantName,";
                        break;
                }
            }
            if (qry == "")
                return null;
            qry = qry.Substring(0, qry.Length - 1);

            // No TOP limit or paging is used here, so every matching row is returned.
            qry = "SELECT z.iVariantId," + qry;
            qry += " FROM BomHeader x JOIN BomVariantHeader z ON (z.iBomId=x.iBomId)  ";
            qry += " LEFT JOIN BomExtraHeader y ON (x.iExtraOff = y.iHeaderId) Where (";
            // SearchOn is inserted as the whole WHERE condition inside parentheses. It must be a
            // complete SQL predicate over the aliases x, y and z.
            qry += optVals.SearchOn;
            qry += ")";

            dbcm = db.GetSqlStringCommand(qry);
            dr = db.ExecuteReader(dbcm);
            ArrayList ret = new ArrayList();

            string szVar;
            while (dr.Read())
            {
                qry = "";
                string szVariantId = Convert.ToString(dr.GetValue(0));
                // As in the paged list, "Default" variants take the parent BOM header's name for
                // the VariantName column.
                Database db1 = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCoId);
                string qry1 = "SELECT szName FROM BomVariantHeader  With (ReadUnCommitted) WHERE iVariantId=";
                qry1 += szVariantId;
                DbCommand dbcm1 = db1.GetSqlStringCommand(qry1);
                string szName = Convert.ToString(db1.ExecuteScalar(dbcm1));
                if (szName == "Default")
                {
                    qry1 = "SELECT x.szName FROM BomVariantHeader z JOIN BomHeader x ON (z.iBomId=x.iBomId) WHERE z.iVariantId=";
                    qry1 += szVariantId;
                    dbcm1 = db1.GetSqlStringCommand(qry1);
                    szName = Convert.ToString(db1.ExecuteScalar(dbcm1));
                }
                // All columns are output here because no RowNum column is added.
                for (short j = 0; j < dr.FieldCount; j++)
                {
                    szVar = Convert.ToString(dr.GetValue(j));
                    if (dr.GetName(j) == "VariantName")
                    {
                        szVar = szName;
                    }
                    else
                        if (dr.GetName(j) == "iType")
                        {
                            switch (Convert.ToInt16(dr.GetValue(j)))
                            {
                                case 0:
                                    szVar = "Production";
                                    break;
                                case 1:
                                    szVar = "Engg";
                                    break;
                                case 2:
                                    szVar = "Universal";
                                    break;
                                case 3:
                                    szVar = "Plant Maintenance";
                                    break;
                                case 4:
                                    szVar = "Sales";
                                    break;
                                case 5:
                                    szVar = "Dist";
                                    break;
                                default:
                                    szVar = "";
                                    break;
                            }
                        }
                        else
                            if (dr.GetName(j) == "dtFrom" || dr.GetName(j) == "dtTo" || dr.GetName(j) == "dtChange")
                            {
                                szVar = new System.DateTime((Int64)dr.GetValue(j)).ToString(optVals.DateFormat);
                            }
                            else
                            {
                                for (i = 0; i < afld.Count; i++)
                                {
                                    string[] ss = (string[])afld[i];
                                    if (ss[0] == dr.GetName(j)) //Column Name
                                    {
                                        if (ss[1] == "1") // Combo box
                                        {
                                            // There is no try/catch here, so a non-numeric value
                                            // or an index past the end of the value list throws to
                                            // the caller.
                                            szVar = szVar = dr.GetValue(j).ToString();
                                            if (szVar == "-1")
                                            {
                                                szVar = "";
                                                break;
                                            }
                                            Int16 x = Convert.ToInt16(szVar);
                                            szVar = ss[2].Split(";"[0])[x];
                                            break;
                                        }
                                        else
                                            if (ss[1] == "3") // Date control.
                                            {
                                                // An unconvertible date value also throws here
                                                // instead of leaving the cell empty.
                                                szVar = new System.DateTime((Int64)dr.GetValue(j)).ToString(optVals.DateFormat);
                                                break;
                                            }
                                    }
                                }
                            }
                    qry += szVar + ",";
                }
                qry = qry.Substring(0, qry.Length - 1);
                if (optVals.OptFields.Length == 0)
                    qry = qry ?? "";
                ret.Add(qry);
            }
            dr.Close();
            return (string[])ret.ToArray(typeof(string));
        }

        /// <summary>
        /// Get BOM Values for Main BOM
        /// </summary>
        public String[] GetMainBomValues(OptionValues optVals, int iCoId)
        {
            // parameter added in this method optVals i.e. structure variable
            string[] sals = optVals.SearchOn.Split(FConvert.SPLIT_CHAR);
            string str = null;
            // The column part of SearchOn gets the same check as in the BOM list: anything other
            // than letters, digits or underscores falls back to szName.
            sals[0] = sals[0].Trim();
            if (sals[0].Length == 0 || !sals[0].All(c => char.IsLetterOrDigit(c) || c == '_'))
                sals[0] = "szName";
            byte i = 0;
            // The same paging arithmetic as in the BOM list: rows numbered above count are kept
            // once Limit reaches 2*BUFFER.
            int count = optVals.Limit / BUFFER - 1;
            count *= BUFFER;
            DbCommand dbcm = null;
            IDataReader dr;
            Database db = null;
            string qry = "SELECT szColName,iCtrlType,szValues FROM BomFldsDef  With (ReadUnCommitted) WHERE BitHeader=1";
            ArrayList afld = new ArrayList(); // for the date & combo_value are retrived from Database.

            db = DatabaseWrapper.GetDatabase(iCoId);
            if (db == null)
                return null;
            dbcm = db.GetSqlStringCommand(qry);
            dr = db.ExecuteReader(dbcm);

            while (dr.Read())
            {
                afld.Add(new string[] { dr.GetValue(0).ToString(), dr.GetValue(1).ToString(), dr.GetValue(2).ToString() });
            }
            dr.Close();

            qry = "";
            // Only header and extra-header fields are used; a variant field request (TableType 2)
            // adds no column because this query has no variant join.
            for (i = 0; i < optVals.OptFields.Length; i++)
            {
                switch (optVals.OptFields[i].TableType)
                {
                    case 0://BOMHeader
                        qry += "x." + optVals.OptFields[i].Name + ",";
                        break;
                    case 1://BomExtra HEader
                        qry += "y." + optVals.OptFields[i].Name + "Col,";
                        break;
                }
            }
            if (qry == "")
                return null;
            qry = qry.Substring(0, qry.Length - 1);

            // Rows are keyed by iBomId instead of a variant id, so each BOM appears once with no
            // per-row variant name lookup.
            qry = "SELECT TOP " + optVals.Limit.ToString() + " x.iBomId," + qry;
            if (count > 0)
            {
                qry += ",ROW_NUMBER() OVER (ORDER BY x.szName) AS RowNum ";
            }
            qry += " FROM BomHeader x Left JOIN BomExtraHeader y ON (x.iExtraOff = y.iHeaderId) Where ( x." + sals[0] + " LIKE @SearchVal AND  x.iProdOrderID = 0 AND x.bAuthorized=1)";

            // Without paging, no ORDER BY is added, so row order is left to the database.
            if (count > 0)
            {
                str = string.Format("SELECT * FROM ({0}) As Details  With (ReadUnCommitted) WHERE RowNum>{1}", qry, count);
                qry = str;
            }

            dbcm = db.GetSqlStringCommand(qry);
            db.AddInParameter(dbcm, "@SearchVal", DbType.String, sals.Length > 1 ? sals[1] + "%" : "%");
            dr = db.ExecuteReader(dbcm);
            ArrayList ret = new ArrayList();

            // As in the BOM list, the trailing RowNum column is excluded from the output when
            // paging.
            int iMax = dr.FieldCount;
            if (count > 0)
                iMax--;
            string szVar;
            while (dr.Read())
            {
                qry = "";
                for (short j = 0; j < iMax; j++)
                {
                    szVar = Convert.ToString(dr.GetValue(j));
                    if (dr.GetName(j) == "iType")
                    {
                        switch (Convert.ToInt16(dr.GetValue(j)))
                        {
                            case 0:
                                szVar = "Production";
                                break;
                            case 1:
                                szVar = "Engg";
                                break;
                            case 2:
                                szVar = "Universal";
                                break;
                            case 3:
                                szVar = "Plant Maintenance";
                                break;
                            case 4:
                                szVar = "Sales";
                                break;
                            case 5:
                                szVar = "Dist";
                                break;
                            default:
                                szVar = "";
                                break;
                        }
                    }
                    else
                        if (dr.GetName(j) == "dtFrom" || dr.GetName(j) == "dtTo" || dr.GetName(j) == "dtChange")
                        {
                            szVar = new System.DateTime((Int64)dr.GetValue(j)).ToString(optVals.DateFormat);
                        }
                        else
                        {
                            // Custom field translation matches the BOM list: the first matching
                            // definition wins, and failures leave the cell empty.
                            for (i = 0; i < afld.Count; i++)
                            {
                                string[] ss = (string[])afld[i];
                                if (ss[0] == dr.GetName(j)) //Column Name
                                {
                                    if (ss[1] == "1") // Combo box
                                    {
                                        try
                                        {
                                            szVar = dr.GetValue(j).ToString();
                                            if (szVar == "-1")
                                            {
                                                szVar = "";
                                                break;
                                            }

                                            Int16 x = Convert.ToInt16(szVar);
                                            szVar = ss[2].Split(";"[0])[x];

                                        }
                                        catch (Exception ex)
                                        {
                                            szVar = ex.Message; szVar = string.Empty;
                                        }
                                        break;
                                    }
                                    else
                                        if (ss[1] == "3") // Date control.
                                        {
                                            try
                                            {
                                                szVar = new System.DateTime((Int64)dr.GetValue(j)).ToString(optVals.DateFormat);
                                            }
                                            catch (Exception ex)
                                            {
                                                szVar = ex.Message; szVar = string.Empty;
                                            }
                                            break;
                                        }
                                }
                            }
                        }
                    // Cells are joined with FConvert.SPLIT_CHAR instead of the comma used by the
                    // other BOM methods; the single trailing separator is then removed.
                    qry += szVar + FConvert.SPLIT_CHAR;
                }
                qry = qry.Substring(0, qry.Length - 1);
                ret.Add(qry);
            }
            dr.Close();
            return (string[])ret.ToArray(typeof(string));
        }
    }
}

/*
 * Builds and runs SELECT statements over master views to fill option and combo-box lists, and
 * returns each result row as one string with its columns joined by FConvert.SPLIT_CHAR.
 * GetTableViewValues pages through rows and filters by a typed search text whose first character
 * picks the search mode. GetTableViewOptionAdvanceSearch takes a ready-made search predicate and
 * returns every matching row. Both screen the OptionValues fragments with FConvert.IsSqlInjection,
 * map combo field names to the view aliases a, b, c, bal and obal, append mandatory fields,
 * filters, group restrictions and user-access clauses from Utilities and CheckGroupMasters, and
 * then format balance columns using GetDecimalsInQuantity. Both write changes back into the
 * OptionValues they are given (TableView, FilterCondition, MandatoryFields and others), so a
 * caller that reuses the object sees the rewritten values.
 */
using System;
using System.Data;
using Focus.Common.DataStructs;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Text;
using Focus.DatabaseFactory;

namespace Focus.Common.BL
{
    #region Public methods/Options/Functions
    
    /// <summary>
    /// See O-Base.cs
    /// </summary>
    public partial class COptionbase : IOptionbase
    {
        /// <summary>
        /// Get the values for a masters fields from a View
        /// </summary>
        /// <param name="optVals"> </param>
        /// <param name="iCoId">corporate company id.</param>
        /// <returns></returns>
        public string[] GetTableViewValues(OptionValues optVals, int iCoId, int iSearchBy = -1)
        {
            // Receives the ref output of GetDecimalsInQuantity; the balance formatting below works
            // from the returned count iDecimal.
            string sDecimals = string.Empty;
            int iIndex = 0;
            // Holds the number of rows to skip when paging, and is later reused as the column
            // index in the row-reading loop.
            int iPageNo = 0;
            int iRowCount = 0;
            int iDecimal = 0;
            // Stays false when OptFields is empty, which makes the select list fall back to
            // DisplayFieldName after the field loop.
            bool bAddComma = false;
            // Records whether Utilities.AddJoins has already rewritten the query, so the
            // custom-group block does not add the same joins a second time.
            bool bNeedJoins = false;
            string sSQLQuery = null;
            string strBuff = null;
            string strTemp = null;
            string strFieldName = null;
            // First used as scratch space for splitting the mandatory field list, then cleared and
            // reused to collect the result rows; after an exception it holds a single error entry.
            List<string> oStrArrayList = null;
            IDataReader dr = null;
            DbCommand cmd = null;
            Database db = null;
            // Any exception inside is caught and returned as a one-element result holding the
            // error message, so callers get no exception from this method.
            try
            {
                // Turns a null SearchOn into an empty string so the IndexOf calls below cannot
                // throw; after this, the null test on the next line can never be true.
                optVals.SearchOn = optVals.SearchOn == null ? "" : optVals.SearchOn;
                // A search text starting with '#' forces DISTINCT and turns off the ROW_NUMBER
                // paging column and the RowNum filter, for example "#cash".
                bool bNameStart = optVals.SearchOn == null || optVals.SearchOn.IndexOf('#') == 0;
                // When TableView is empty nothing runs, oStrArrayList stays null and the method
                // returns an empty array.
                if (!string.IsNullOrEmpty(optVals.TableView))
                {
                    // Each fragment that is spliced into the query text is screened; a flagged
                    // fragment makes the method return null rather than an empty array, so callers
                    // must handle both.
                    if (FConvert.IsSqlInjection(optVals.TableView))
                        return null;
                    if (!string.IsNullOrEmpty(optVals.FilterCondition) && FConvert.IsSqlInjection(optVals.FilterCondition))
                        return null;
                    if (!string.IsNullOrEmpty(optVals.ExtraFilter) && FConvert.IsSqlInjection(optVals.ExtraFilter))
                        return null;
                    if (!string.IsNullOrEmpty(optVals.MandatoryFields) && FConvert.IsSqlInjection(optVals.MandatoryFields))
                        return null;
                    if (!string.IsNullOrEmpty(optVals.PrimaryFieldName) && FConvert.IsSqlInjection(optVals.PrimaryFieldName))
                        return null;
                    if (!string.IsNullOrEmpty(optVals.DisplayFields) && FConvert.IsSqlInjection(optVals.DisplayFields))
                        return null;
                    if (!string.IsNullOrEmpty(optVals.DisplayFieldName) && FConvert.IsSqlInjection(optVals.DisplayFieldName))
                        return null;

                    #region Used to search for currency converstion for exchange values
                    // For the exchange view, FilterCondition carries the real view text; it is
                    // moved into TableView and then cleared so it is not appended again as a
                    // filter.
                    if (optVals.TableView == "vCore_CurrencyExchange")
                    {
                        optVals.TableView = optVals.FilterCondition;
                        optVals.FilterCondition = string.Empty;
                    }
                    #endregion

                    //Get the start and end records given
                    optVals.Limit = optVals.Limit > 0 ? optVals.Limit : (BUFFER);

                    // Works out how many rows to skip before the requested page. With Limit = 3 ×
                    // BUFFER this gives (3 − 1) × BUFFER = 2 × BUFFER. With Limit = BUFFER it
                    // gives 0, so there is no paging. A positive Limit below BUFFER gives a
                    // negative value, which every later test of iPageNo > 0 also treats as no
                    // paging.
                    iPageNo = (optVals.Limit / BUFFER) - 1;
                    iPageNo *= BUFFER;

                    //Retrieve the data for the given fields
                    oStrArrayList = new List<string>();
                    // TOP uses the whole Limit, and the outer query later keeps only RowNum >
                    // iPageNo. For Limit = 3 × BUFFER that leaves at most the last BUFFER rows.
                    // The primary field is always the first column, and its trailing comma is
                    // closed either by the fields or by the DisplayFieldName fallback.
                    strBuff = string.Format("SELECT {0} TOP {1} {2},", (optVals.IsDistinct || bNameStart) ? ("DISTINCT") : (""), optVals.Limit, optVals.PrimaryFieldName);

                    // Each OptFields entry becomes a column aliased as its name plus "Fld" plus
                    // its index; for example, a combo field sCode at index 1 becomes "a.sCode AS
                    // sCodeFld1".
                    for (iIndex = 0; iIndex < optVals.OptFields.Length; iIndex++)
                    {
                        if (bAddComma)
                            strBuff += ",";
                        else
                            bAddComma = true;

                        // strFieldName keeps the trimmed raw name for the alias, while strTemp is
                        // rewritten into the SQL expression.
                        strFieldName = strTemp = optVals.OptFields[iIndex].Name.Trim();

                        //Insert Prefix for Masters
                        if (optVals.optType == OptionControlType.COMBOBOX)
                        {
                            // For combos with iSearchBy given, the first column is replaced before
                            // prefixing: 0 selects sName, 1 selects sCode and any other value
                            // selects sAlias. The alias still uses the original field name.
                            if (iIndex == 0 && iSearchBy != -1)
                            {
                                if (iSearchBy == 0)
                                    strTemp = "sName";
                                else if (iSearchBy == 1)
                                    strTemp = "sCode";
                                else strTemp = "sAlias";
                            }
                            // Combo views are queried through the aliases a, b, c, bal and obal.
                            // sName reads from b, sAlias reads c.sName, and any name not listed
                            // here is read from a.
                            if (strTemp == "sName")
                                strTemp = "b.sName";
                            else if (strTemp == "sAlias")
                                strTemp = "c.sName";
                            else if (strTemp == "fBalance")
                            {
                                // Without LoadBalance, the balance column becomes the literal 0,
                                // so the column count and aliases stay the same while the bal
                                // alias is not referenced.
                                if (optVals.LoadBalance)
                                    strTemp = "ISNULL(bal.fBalance, 0)";
                                else strTemp = "0";
                            }
                            else if (strTemp == "fOverAllBalance")
                            {
                                if (optVals.LoadBalance)
                                    strTemp = "obal.fOverAllBalance";
                                else strTemp = "0";
                            }
                            else if (strTemp == "fBuyingRate")
                            {
                                // The rate columns call dbo.fCore_GetLiteRate with optVals.Date
                                // placed into the text as it is; buying and selling differ only in
                                // the last argument (1 here, 0 below).
                                if (optVals.LoadBalance)
                                    strTemp = "dbo.fCore_GetLiteRate(a.iMasterId, 0, " + optVals.Date + ", 1)";
                                else strTemp = "0";
                            }
                            else if (strTemp == "fSellingRate")
                            {
                                if (optVals.LoadBalance)
                                    strTemp = "dbo.fCore_GetLiteRate(a.iMasterId, 0, " + optVals.Date + ", 0)";
                                else strTemp = "0";
                            }
                            else
                                strTemp = "a." + strTemp;
                        }
                        // Only when iSearchBy is not given does the first field's expression
                        // become DisplayFieldName. The search comparison, the ROW_NUMBER ordering
                        // and the final ORDER BY all use this value; otherwise the caller's
                        // DisplayFieldName is kept.
                        if (iIndex == 0 && iSearchBy == (-1))
                            optVals.DisplayFieldName = strTemp;
                        strBuff += string.Format("{0} AS {1}Fld{2}", strTemp, strFieldName, iIndex);
                    }

                    // With no OptFields, the display field alone follows the primary field's
                    // comma.
                    if (!bAddComma)
                        strBuff += optVals.DisplayFieldName;

                    //Retrieve the data for the mandatory field
                    if (!String.IsNullOrEmpty(optVals.MandatoryFields) && optVals.MandatoryFields.Trim().Length > 0)
                    {
                        if (optVals.optType == OptionControlType.COMBOBOX)
                        {
                            // Each comma-separated mandatory name gets a prefix: sName becomes
                            // b.sName; names starting with sAlias become c.sName plus the rest of
                            // the name, so "sAlias AS Mand1" becomes "c.sName AS Mand1"; all
                            // others get "a.". Substring(6) removes the six characters of
                            // "sAlias".
                            oStrArrayList.AddRange(optVals.MandatoryFields.Split(','));
                            strTemp = string.Empty;
                            for (iIndex = 0; iIndex < oStrArrayList.Count; iIndex++)
                            {
                                if (oStrArrayList[iIndex] == "sName")
                                {
                                    strTemp += string.Format("b.{0}", oStrArrayList[iIndex]);
                                }
                                else if (oStrArrayList[iIndex].StartsWith("sAlias"))
                                {
                                    strTemp = strTemp + "c.sName" + oStrArrayList[iIndex].Substring(6);
                                }
                                else
                                {
                                    strTemp += string.Format("a.{0}", oStrArrayList[iIndex]);
                                }

                                if (iIndex + 1 != oStrArrayList.Count)
                                {
                                    strTemp += ",";
                                }
                            }
                            // The prefixed list is stored back on optVals, so the caller's object
                            // now holds the rewritten text.
                            optVals.MandatoryFields = strTemp;
                        }
                        // For non-combo controls the mandatory fields are appended exactly as
                        // given.
                        strBuff = (strBuff + "," + optVals.MandatoryFields);
                    }


                    // The RowNum column is added only when paging without a '#' search, and is
                    // ordered by DisplayFieldName. The reading loop drops it again by excluding
                    // the last column.
                    if (iPageNo > 0 && !bNameStart)
                        strBuff += string.Format(",ROW_NUMBER() OVER (ORDER BY {0} ) AS RowNum", optVals.DisplayFieldName);

                    // The database is resolved for the company. The decimal count returned next is
                    // used only to format balances when MasterName is "2".
                    db = DatabaseWrapper.GetDatabase(iCoId);
                    iDecimal = GetDecimalsInQuantity(db, iCoId, ref sDecimals);

                    bool bNameContains = false, bHasPairedCharacter;
                    string strTempPairedValue;

                    // The first character of SearchOn picks the search mode. '*' requires every
                    // space-separated word to appear. '#' or '$' on combos does a contains search.
                    // Anything else does a ">=" start-from comparison. Each mode opens a "(" that
                    // is closed after the filters.
                    if (optVals.SearchOn.IndexOf('*') == 0)
                    {
                        string sSearchOnString = optVals.SearchOn.Remove(0, 1);
                        string strSearchStringFilter = string.Empty;
                        // Splits on single spaces, so "*red box" gives "X like N'%red%' AND X like
                        // N'%box%'". Consecutive spaces produce empty words, which become like
                        // N'%%' and match every row.
                        string[] arrSearchParameters = sSearchOnString.Split(new char[] { ' ' });
                        for (int iLoopSearchParam = 0; iLoopSearchParam < arrSearchParameters.Length; iLoopSearchParam++)
                        {
                            if (iLoopSearchParam > 0)
                                strSearchStringFilter += " AND ";
                            strSearchStringFilter += string.Format(" {0} like N'%{1}%'", optVals.DisplayFieldName, arrSearchParameters[iLoopSearchParam].Replace("'", "''"));
                        }
                        // Combo TableView text already ends in its own WHERE clause, so the search
                        // is joined with AND; other views start their WHERE here.
                        strBuff += string.Format(" FROM {0} {1} ({2}", optVals.TableView, (optVals.optType == OptionControlType.COMBOBOX) ? ("AND") : ("WHERE"), strSearchStringFilter);
                    }
                    else if (((optVals.optType == OptionControlType.COMBOBOX) && optVals.SearchOn.IndexOf('#') == 0)
                        || ((optVals.optType == OptionControlType.COMBOBOX) && optVals.SearchOn.IndexOf('$') == 0))
                    {
                        if ((optVals.optType == OptionControlType.COMBOBOX) && optVals.SearchOn.IndexOf('#') == 0)
                        {
                            // Product views, whose text starts with vmCore_Product with or without
                            // a leading space, also match on barcode and supplier code.
                            bool mastersWithBarcodeSupCodeField = optVals.TableView.StartsWith(" vmCore_Product") || optVals.TableView.StartsWith("vmCore_Product");
                            // Builds the barcode and supplier-code terms with the search text
                            // after the '#', with quotes doubled; these terms are placed in front
                            // of the GetSearchString output and joined with OR.
                            string searchByBarcodeSupCode = mastersWithBarcodeSupCodeField ? string.Format("lower(isnull(cd.sBarcode, '')) like N'%{0}%' OR lower(isnull(pod.sSupCode, '')) like N'%{0}%' OR ", optVals.SearchOn.Remove(0, 1).Replace("'", "''")) : "";
                            if (mastersWithBarcodeSupCodeField)
                            {
                                // The joins that supply the cd and pod aliases are inserted just
                                // before the last lowercase " where " in the view text, and only
                                // when that text is found after position 0.
                                var lastIndexOfwhere = optVals.TableView.LastIndexOf(" where ");
                                if (lastIndexOfwhere > 0)
                                {
                                    optVals.TableView = optVals.TableView.Insert(lastIndexOfwhere, " left join muCore_Product_Classification_Details cd on a.iMasterId = cd.iMasterId left join muCore_Product_OtherDetails_Details pod on a.iMasterId = pod.iMasterId ");
                                }
                            }
                            // The placeholders are deliberately out of order: {2} (the barcode
                            // terms) comes before {1} (the GetSearchString clause). "((" opens two
                            // groups; the inner one is closed a few lines below and the outer one
                            // after the filters.
                            strBuff += string.Format(" FROM {0} AND (( {2} {1}", optVals.TableView, GetSearchString(optVals.MasterName, optVals.IsMasterName, optVals.SearchOn.Remove(0, 1), db), searchByBarcodeSupCode);
                        }
                        else
                            strBuff += string.Format(" FROM {0} AND ((LOWER(b.sName) like '%{1}%' OR LOWER(a.sCode) like '%{1}%' OR LOWER(c.sName) like '%{1}%'", optVals.TableView, optVals.SearchOn.Remove(0, 1).ToLower().Replace("'", "''"));
                        //To support Alias search on account master
                        if (optVals.TableView.Contains("c.iLanguageId"))
                            strBuff = strBuff + " OR LOWER(c.sName) like N'%" + optVals.SearchOn.Remove(0, 1).Replace("'", "''") + "%'";
                        // Closes the inner contains group. bNameContains then makes the paged
                        // outer query use DISTINCT and skip the RowNum filter.
                        strBuff += ")";
                        bNameContains = true;
                    }
                    else
                    {
                        // The N prefix for a Unicode literal is left off when the connection
                        // string, in lower case, contains the text checked here.
                        var QueryString = (db.ConnectionString.ToLower().Contains("focus5") ? ("") : ("N"));
                        // The start-from mode keeps rows whose display field sorts at or after the
                        // typed text, with '$' and '#' removed wherever they occur and quotes
                        // doubled. For example, "ab" on a non-combo control gives "FROM view WHERE
                        // (X>=N'ab'". Together with TOP and ORDER BY, this lists rows starting at
                        // that text.
                        strBuff += string.Format(" FROM {0} {1} ({2}>={4}'{3}'", optVals.TableView, (optVals.optType == OptionControlType.COMBOBOX) ? ("AND") : ("WHERE"), optVals.DisplayFieldName, optVals.SearchOn.Replace("'", "''").Replace("$", "").Replace("#", ""), QueryString);
                    }

                    // FilterCondition and ExtraFilter are each wrapped in parentheses and joined
                    // with AND inside the search group, so they narrow every search mode.
                    if (!string.IsNullOrEmpty(optVals.FilterCondition))
                    {
                        strBuff += string.Format("  AND ({0})", optVals.FilterCondition);
                    }
                    if (!string.IsNullOrEmpty(optVals.ExtraFilter))
                    {
                        strBuff += string.Format("  AND ({0})", optVals.ExtraFilter);
                    }
                    // Closes the "(" opened by whichever search mode ran.
                    strBuff += ")";

                    //For User level Access Assigning.

                    #region User level Access Assigning.
                    bNeedJoins = false;
                    // User id 1 gets no access restriction. For other users, the company-specific
                    // hierarchy (true) is tried first, and the main-company hierarchy (false) is
                    // used only when that returns an empty clause.
                    if (optVals.UserIdId != 1)
                    {
                        Utilities utilities = new Utilities();

                        bHasPairedCharacter = false;
                        strTempPairedValue = "";
                        strTemp = utilities.GetMasterGroupHierarchy(optVals.MasterName, optVals.IsMasterName, optVals.UserIdId, true, iCoId, ref strTempPairedValue, ref bHasPairedCharacter);
                        if (strTemp.Length > 0)
                        {
                            // When the hierarchy reports a paired character, AddJoins rewrites the
                            // query with the joins for the returned table before the clause is
                            // appended; bNeedJoins stops the custom-group block from joining
                            // again.
                            if (bHasPairedCharacter)
                            {
                                strBuff = utilities.AddJoins(strBuff, strTempPairedValue, iCoId);
                                bNeedJoins = true;
                            }
                            strBuff += strTemp;
                        }
                        else
                        {
                            //If we dont have specific accees for the corporates.. we need to look for the main corporate
                            strTemp = utilities.GetMasterGroupHierarchy(optVals.MasterName, optVals.IsMasterName, optVals.UserIdId, false, iCoId, ref strTempPairedValue, ref bHasPairedCharacter);
                            if (strTemp.Length > 0)
                            {
                                if (bHasPairedCharacter)
                                {
                                    strBuff = utilities.AddJoins(strBuff, strTempPairedValue, iCoId);
                                    bNeedJoins = true;
                                }
                                strBuff += strTemp;
                            }
                        }
                    }
                    #endregion

                    #region Group level Assignments
                    // When a group id is set, the CheckGroupMasters clause is joined with AND in
                    // parentheses, but only when it is not empty.
                    if (optVals.GroupId > 0)
                    {
                        strTemp = CheckGroupMasters(optVals.MasterName, optVals.IsMasterName, optVals.GroupId, 1, iCoId);
                        if (!string.IsNullOrEmpty(strTemp))
                            strBuff = strBuff + string.Format(" AND ({0})", strTemp);
                    }
                    #endregion

                    #region Custom Group level Assigments
                    // Custom groups filter on a.iMasterId or on any of l1 to l6. Those aliases
                    // exist only after AddJoins, so the joins are added here if the access block
                    // did not already add them.
                    if (optVals.Groups != null && optVals.Groups.Length > 0)
                    {
                        if (!bNeedJoins)
                        {
                            Utilities utilities = new Utilities();
                            string strTablename = string.Empty;

                            int iMasterTypeId = 0;
                            string sqlstr = string.Empty;
                            // MasterName holds either a numeric type id or a master name,
                            // depending on IsMasterName; a name is resolved to its type id with a
                            // parameterised lookup.
                            if (!optVals.IsMasterName)
                                iMasterTypeId = Convert.ToInt32(optVals.MasterName);
                            else
                            {
                                sqlstr = "SELECT iMasterTypeId FROM cCore_MasterDef WHERE sMasterName = @sMasterName";
                                DbCommand cmdMasterType = db.GetSqlStringCommand(sqlstr);
                                db.AddInParameter(cmdMasterType, "@sMasterName", DbType.String, optVals.MasterName);
                                iMasterTypeId = Convert.ToInt32(db.ExecuteScalar(cmdMasterType));
                            }

                            //get master view name
                            sqlstr = string.Format("select 'vm'+sModule+'_'+sMasterName from cCore_MasterDef where iMasterTypeId = {0}", iMasterTypeId);
                            // Reads the view name built as 'vm' + sModule + '_' + sMasterName; if
                            // no row matches, strTablename stays empty.
                            IDataReader dr1 = db.ExecuteReader(CommandType.Text, sqlstr);
                            if (dr1.Read())
                            {
                                strTablename = dr1[0].ToString();
                            }
                            // The lookup reader is closed before AddJoins runs.
                            dr1.Close();

                            strBuff = utilities.AddJoins(strBuff, strTablename, iCoId);
                            bNeedJoins = true;
                        }
                        // The group ids are joined with commas and tested against every level, so
                        // {5, 9} gives "a.iMasterId in (5,9) OR l1.iMasterId in (5,9) …".
                        strTemp = string.Format(" AND ( a.iMasterId in ({0}) OR l1.iMasterId in ({0}) OR l2.iMasterId in ({0}) OR l3.iMasterId in ({0}) OR l4.iMasterId in ({0}) OR l5.iMasterId in ({0}) OR l6.iMasterId in ({0}) )", FConvert.ArrayToCommaSeparated<int>(optVals.Groups));
                        strBuff = strBuff + strTemp;
                    }
                    #endregion

                    // When paging, the query becomes a derived table named Details, and the RowNum
                    // filter is added only when that column exists and no contains search ran.
                    // Without paging, the query is ordered by the display field.
                    if (iPageNo > 0)
                    {
                        // The contains-search case applies DISTINCT in the outer query and filters
                        // on no RowNum, so every row from the inner TOP comes back.
                        strBuff = string.Format("SELECT {1} * FROM ({0}) As Details", strBuff, (bNameContains ? ("DISTINCT") : ("")));
                        if (!bNameContains && !bNameStart)
                            strBuff += string.Format(" WHERE RowNum > {0}", iPageNo);
                    }
                    else
                    {
                        if (optVals.optType == OptionControlType.COMBOBOX)
                            optVals.TableView = optVals.TableView.Split(' ')[0].Trim();
                        strBuff = string.Format("{0} ORDER BY {2}", strBuff,
                             (optVals.optType == OptionControlType.COMBOBOX) ? ("") : (optVals.TableView + "."), optVals.DisplayFieldName);
                    }

                    cmd = db.GetSqlStringCommand(strBuff);
                    // A CommandTimeout of 0 lets the query run with no time limit.
                    cmd.CommandTimeout = 0;
                    dr = db.ExecuteReader(cmd);
                    oStrArrayList.Clear();
                    // iIndex now counts the columns to output; the trailing RowNum column is left
                    // out whenever it was added to the select list.
                    iIndex = dr.FieldCount;
                    if (iPageNo > 0 && !bNameStart)
                        iIndex--;

                    strTemp = string.Empty;
                    //Added this variable on 26-10-16
                    bool isExchangeSelection = (optVals.optType == OptionControlType.OPTIONCONTROL && optVals.TableView.Contains("vCore_CurrencyExchange")) ? true : false;
                    // Each row becomes one string that starts with a space, followed by its
                    // columns joined by FConvert.SPLIT_CHAR, for example " 12" + SPLIT_CHAR +
                    // "Cash".
                    while (dr.Read())
                    {
                        strTempPairedValue = string.Empty;
                        // iPageNo is reused as the column index, since the paging offset is no
                        // longer needed.
                        for (iPageNo = 0; iPageNo < iIndex; iPageNo++)
                        {
                            //Added below if and else condition on 26-10-16
                            var fieldName = dr.GetName(iPageNo);
                            if (isExchangeSelection)
                            {
                                // For the exchange selection, the Mand0 and Mand2 columns go
                                // through a decimal conversion; a DBNull there throws, and the
                                // error is caught and returned as the single error entry.
                                if (fieldName == "Mand0" || fieldName == "Mand2")
                                    strTemp = Convert.ToDecimal(dr.GetValue(iPageNo)).ToString();
                                else
                                    strTemp = Convert.ToString(dr.GetValue(iPageNo));
                            }
                            else
                                strTemp = Convert.ToString(dr.GetValue(iPageNo));

                            //This decides which master we are working on..
                            if (optVals.optType == OptionControlType.COMBOBOX)
                            {
                                //Set the balance based on the masters decimal and based on short form getting
                                if (fieldName.StartsWith("fBalance") || fieldName.StartsWith("fOverAllBalance"))
                                {
                                    // Balance columns are recognised by their alias prefix (the
                                    // name plus "Fld" plus the index); empty values, such as a
                                    // DBNull, are left unchanged.
                                    if (strTemp != string.Empty)
                                    {
                                        // When MasterName is "2", the balance is rounded to
                                        // iDecimal places for values 1 to 5, and to 2 places
                                        // otherwise; with iDecimal 3, "12.5" becomes "12.500".
                                        if (optVals.MasterName == "2")
                                        {

                                            switch (iDecimal)
                                            {
                                                case 1:
                                                    strTemp = string.Format("{0:f1}", Convert.ToDouble(strTemp));
                                                    break;
                                                case 2:
                                                    strTemp = string.Format("{0:f2}", Convert.ToDouble(strTemp));
                                                    break;
                                                case 3:
                                                    strTemp = string.Format("{0:f3}", Convert.ToDouble(strTemp));
                                                    break;
                                                case 4:
                                                    strTemp = string.Format("{0:f4}", Convert.ToDouble(strTemp));
                                                    break;
                                                case 5:
                                                    strTemp = string.Format("{0:f5}", Convert.ToDouble(strTemp));
                                                    break;
                                                default:
                                                    strTemp = string.Format("{0:f2}", Convert.ToDouble(strTemp));
                                                    break;
                                            }

                                        }
                                        // When MasterName is "1", the sign is replaced by a
                                        // suffix: "-250.5" becomes "250.5 Dr", and a zero or
                                        // positive value gets "Cr".
                                        if (optVals.MasterName == "1")
                                        {

                                            strTemp = string.Format("{0} {1}", Math.Abs(Convert.ToDouble(strTemp)),
                                                                                strTemp.StartsWith("-") ? ("Dr") : ("Cr"));

                                        }

                                    }
                                }
                            }

                            // The first column gets a leading space instead of a separator, so
                            // every row string starts with a space.
                            strTempPairedValue += string.Format("{0}{1}", (iPageNo > 0) ? (FConvert.SPLIT_CHAR) : (' '), strTemp);
                        }

                        oStrArrayList.Add(strTempPairedValue);
                    }

                    dr.Close();
                }
            }
            catch (Exception ex)
            {

                // Any partial results are discarded, so an error always yields exactly one entry.
                oStrArrayList.Clear();
                // The entry is "0", then FConvert.SEPARATOR, then the exception message.
                strBuff = "0" + FConvert.SEPARATOR + ex.Message;
                oStrArrayList.Add(strBuff);
            }
            // A list that was never created, because TableView was empty, becomes an empty array.
            return oStrArrayList != null ? oStrArrayList.ToArray() : new string[0];

        }

        /// <summary>
        /// Checks for SQL injection.
        /// </summary>
        /// <param name="optVals">The opt vals.</param>
        /// <returns></returns>
        private bool CheckForSQLInjection(Focus.Common.DataStructs.OptionValues optVals)
        {
            // Returns false as soon as any non-empty field is flagged, and true when all pass,
            // including when all are empty. So true means every check passed. Unlike the inline
            // checks in GetTableViewValues, this also covers MasterName, MasterViewName and
            // SearchOn.
            if (!string.IsNullOrEmpty(optVals.MasterName) && Common.DataStructs.FConvert.IsSqlInjection(optVals.MasterName))
                return false;
            if (!string.IsNullOrEmpty(optVals.MandatoryFields) && Common.DataStructs.FConvert.IsSqlInjection(optVals.MandatoryFields))
                return false;
            if (!string.IsNullOrEmpty(optVals.MasterViewName) && Common.DataStructs.FConvert.IsSqlInjection(optVals.MasterViewName))
                return false;
            if (!string.IsNullOrEmpty(optVals.PrimaryFieldName) && Common.DataStructs.FConvert.IsSqlInjection(optVals.PrimaryFieldName))
                return false;
            if (!string.IsNullOrEmpty(optVals.DisplayFields) && Common.DataStructs.FConvert.IsSqlInjection(optVals.DisplayFields))
                return false;
            if (!string.IsNullOrEmpty(optVals.DisplayFieldName) && Common.DataStructs.FConvert.IsSqlInjection(optVals.DisplayFieldName))
                return false;
            if (!string.IsNullOrEmpty(optVals.SearchOn) && Common.DataStructs.FConvert.IsSqlInjection(optVals.SearchOn))
                return false;
            if (!string.IsNullOrEmpty(optVals.TableView) && Common.DataStructs.FConvert.IsSqlInjection(optVals.TableView))
                return false;
            if (!string.IsNullOrEmpty(optVals.FilterCondition) && Common.DataStructs.FConvert.IsSqlInjection(optVals.FilterCondition))
                return false;
            if (!string.IsNullOrEmpty(optVals.ExtraFilter) && Common.DataStructs.FConvert.IsSqlInjection(optVals.ExtraFilter))
                return false;
            return true;
        }

        /// <summary>
        /// Get the Code and Short Form fields from the View 
        /// </summary>
        /// <param name="optVals"></param>
        /// <param name="bMaster"></param>
        /// <param name="iCoId">corporate company id.</param>
        /// <returns></returns>
        public string[] GetTableViewOptionAdvanceSearch(OptionValues optVals, bool bMaster, int iCoId)
        {
            // Receives the ref output of GetDecimalsInQuantity; the formatting uses the returned
            // iDecimal.
            string sDecimals = string.Empty;
            int iIndex = 0;
            int iDecimal = 0;
            DbCommand cmd = null;
            IDataReader dr = null;
            Database db = null;
            // Byte index over OptFields, which is also used as the numeric suffix in each column
            // alias.
            byte b = 0;
            int iFieldCount = 0;
            bool bAddComma = false;
            StringBuilder strBuff = null;
            // An untyped list of row strings, converted to string[] at the end.
            ArrayList objStrArrayList = new ArrayList();
            // Any exception returns an empty array with no error text, unlike GetTableViewValues,
            // which returns an error entry.
            try
            {
                // A flagged field returns null, so callers must handle null as well as an empty
                // array.
                if (!CheckForSQLInjection(optVals))
                    return null;
                #region Used to search for currency converstion for exchange values
                if (optVals.TableView == "vCore_CurrencyExchange")
                {
                    optVals.TableView = optVals.FilterCondition;
                    optVals.FilterCondition = string.Empty;
                }
                #endregion
                // Unlike GetTableViewValues, this query has no TOP, DISTINCT or paging, so every
                // matching row is returned.
                strBuff = new StringBuilder(string.Format("SELECT {0},", optVals.PrimaryFieldName));
                for (b = 0; b < optVals.OptFields.Length; b++)
                {
                    if (bAddComma)
                        strBuff.Append(",");
                    if (!bAddComma)
                        bAddComma = true;

                    // Field names may be qualified; only the part after the first dot is kept, so
                    // "p.sCode" becomes "sCode". A name that starts with a dot (index 0) is left
                    // unchanged.
                    int iIndexofDot = optVals.OptFields[b].Name.IndexOf('.');
                    string sDotDC = optVals.OptFields[b].Name;
                    if (iIndexofDot > 0)
                    {
                        sDotDC = optVals.OptFields[b].Name.Substring(iIndexofDot + 1);
                    }

                    // Keeps the unqualified name for the column alias before the prefix mapping
                    // rewrites sDotDC.
                    string sDotDCNoChange = sDotDC;

                    //Insert Prefix for Masters
                    if (optVals.optType == OptionControlType.COMBOBOX)
                    {
                        // Uses the same alias mapping as GetTableViewValues: sName reads from b,
                        // sAlias from c.sName, balances and rates become expressions or the
                        // literal 0, and all other names read from a.
                        if (sDotDC == "sName")
                            sDotDC = "b.sName";
                        else if (sDotDC == "sAlias")
                            sDotDC = "c.sName";
                        else if (sDotDC == "fBalance")
                        {
                            if (optVals.LoadBalance)
                                sDotDC = "ISNULL(bal.fBalance, 0)";
                            else sDotDC = "0";
                        }
                        else if (sDotDC == "fOverAllBalance")
                        {
                            if (optVals.LoadBalance)
                                sDotDC = "obal.fOverAllBalance";
                            else sDotDC = "0";
                        }
                        else if (sDotDC == "fBuyingRate")
                        {
                            if (optVals.LoadBalance)
                                sDotDC = "dbo.fCore_GetLiteRate(a.iMasterId, 0, " + optVals.Date + ", 1)";
                            else sDotDC = "0";
                        }
                        else if (sDotDC == "fSellingRate")
                        {
                            if (optVals.LoadBalance)
                                sDotDC = "dbo.fCore_GetLiteRate(a.iMasterId, 0, " + optVals.Date + ", 0)";
                            else sDotDC = "0";
                        }
                        else
                            sDotDC = "a." + sDotDC;
                    }

                    // The alias is the bare name plus "Fld" plus the index, for example
                    // "sCodeFld2".
                    strBuff.Append(string.Format("{0} AS {1}Fld{2}", sDotDC, sDotDCNoChange, b));
                }
                if (!bAddComma)
                    strBuff.Append(optVals.DisplayFieldName);

                //Retrieve the data for the mandatory field
                if (!String.IsNullOrEmpty(optVals.MandatoryFields) && optVals.MandatoryFields.Trim().Length > 0)
                {
                    // Uses the same mandatory-field prefixing as GetTableViewValues, and writes
                    // the result back to optVals.MandatoryFields.
                    if (optVals.optType == OptionControlType.COMBOBOX)
                    {
                        StringBuilder s = new StringBuilder("");
                        string[] astr_IN = optVals.MandatoryFields.Split(',');

                        for (int i = 0; i < astr_IN.Length; i++)
                        {
                            if (astr_IN[i] == "sName")
                            {
                                s.Append("b." + astr_IN[i]);
                            }
                            else if (astr_IN[i].StartsWith("sAlias"))
                            {
                                s.Append("c.sName" + astr_IN[i].Substring(6));
                            }
                            else
                            {
                                s.Append("a." + astr_IN[i]);
                            }

                            if (i + 1 != astr_IN.Length)
                            {
                                s.Append(",");
                            }
                        }
                        optVals.MandatoryFields = s.ToString();
                    }
                    strBuff.Append(string.Format(",{0}", optVals.MandatoryFields));
                }

                strBuff.Append(" From ");
                strBuff.Append(optVals.TableView);
                // SearchOn is appended as a complete predicate. bMaster picks "and", when
                // TableView already contains a WHERE clause, or "where" to start one.
                if (!string.IsNullOrEmpty(optVals.SearchOn))
                {
                    strBuff.Append(string.Format("  {0} {1}", bMaster ? "and" : "where", optVals.SearchOn));
                }
                // FilterCondition always follows with "and", so when no "where" was added before,
                // TableView itself must already end in a WHERE clause.
                if (optVals.FilterCondition != null && optVals.FilterCondition != string.Empty)
                {
                    strBuff.Append(string.Format(" and ({0})", optVals.FilterCondition));
                }
                #region Group level Assignments

                // Here the group restriction is added before the user-access clause, the reverse
                // of GetTableViewValues; both are joined with AND, so the order does not change
                // which rows are kept.
                if (optVals.GroupId > 0)
                {
                    string strResults = CheckGroupMasters(optVals.MasterName, optVals.IsMasterName, optVals.GroupId, 1, iCoId);
                    if (strResults != string.Empty)
                        strBuff.Append(string.Format(" AND ({0})", strResults));
                }
                #endregion

                #region User level Access
                // The access restriction applies only to users other than 1, and only when
                // MasterName is set, because the hierarchy lookup keys on it.
                if (optVals.UserIdId != 1 && !string.IsNullOrEmpty(optVals.MasterName))
                {
                    Utilities utilities = new Utilities();
                    bool bHasPairedCharacter = false;
                    string strTempPairedValue = "";
                    string strTemp = utilities.GetMasterGroupHierarchy(optVals.MasterName, optVals.IsMasterName, optVals.UserIdId, true, iCoId, ref strTempPairedValue, ref bHasPairedCharacter);
                    if (strTemp.Length > 0)
                    {
                        if (bHasPairedCharacter)
                        {
                            // AddJoins works on a string, so the builder is turned into text and
                            // rebuilt from the result.
                            string strBuff1 = strBuff.ToString();
                            strBuff = new StringBuilder(utilities.AddJoins(strBuff1, strTempPairedValue, iCoId));
                        }
                        strBuff.Append(strTemp);
                    }
                    else
                    {
                        //If we dont have specific accees for the corporates.. we need to look for the main corporate
                        strTemp = utilities.GetMasterGroupHierarchy(optVals.MasterName, optVals.IsMasterName, optVals.UserIdId, false, iCoId, ref strTempPairedValue, ref bHasPairedCharacter);
                        if (strTemp.Length > 0)
                        {
                            if (bHasPairedCharacter)
                            {
                                string strBuff1 = strBuff.ToString();
                                strBuff = new StringBuilder(utilities.AddJoins(strBuff1, strTempPairedValue, iCoId));
                            }
                            strBuff.Append(strTemp);
                        }
                    }
                }
                #endregion

                // Leading spaces are trimmed and stored back. A filter starting with "and", "And"
                // or "AND" is appended as it is; anything else gets " AND " in front, so
                // "iStatus=1" becomes " AND iStatus=1".
                if (!string.IsNullOrEmpty(optVals.ExtraFilter))
                {
                    optVals.ExtraFilter = optVals.ExtraFilter.TrimStart(' ');
                    if (optVals.ExtraFilter.StartsWith("and") || optVals.ExtraFilter.StartsWith("And") || optVals.ExtraFilter.StartsWith("AND"))
                        strBuff.Append(" " + optVals.ExtraFilter);
                    else
                        strBuff.Append(" AND " + optVals.ExtraFilter);
                }

                //Take care of member function for connection
                db = DatabaseWrapper.GetDatabase(iCoId);

                // With no database for the company, the method returns null.
                if (db == null)
                    return null;

                //Retrieve adocommand and recordset to retrieve the combo box values
                iDecimal = GetDecimalsInQuantity(db, iCoId, ref sDecimals);
                // No CommandTimeout is set here, so the command keeps the provider's default
                // timeout.
                cmd = db.GetSqlStringCommand(strBuff.ToString());
                dr = db.ExecuteReader(cmd);

                iIndex = 0;
                iFieldCount = dr.FieldCount;
                objStrArrayList = new ArrayList();

                string sTemp = string.Empty;
                // Same exchange-view test as in GetTableViewValues; it decides which columns go
                // through the decimal conversion.
                bool isExchangeSelection = (optVals.optType == OptionControlType.OPTIONCONTROL && optVals.TableView.Contains("vCore_CurrencyExchange")) ? true : false;
                while (dr.Read())
                {
                    // The first-column flag is reset for each row; columns are joined by
                    // SPLIT_CHAR with no leading space, unlike the rows from GetTableViewValues.
                    bAddComma = false;
                    string objectDataCollection = string.Empty;

                    // Every column is returned, because this query adds no RowNum column.
                    for (iIndex = 0; iIndex < iFieldCount; iIndex++)
                    {
                        //Added below if and else condition on 26-10-16
                        var fieldName = dr.GetName(iIndex);
                        if (isExchangeSelection)
                        {
                            // For the exchange selection, Mand0 and Mand2 go through a decimal
                            // conversion; a DBNull there throws and ends in the empty-array
                            // result.
                            if (fieldName == "Mand0" || fieldName == "Mand2")
                                sTemp = Convert.ToDecimal(dr.GetValue(iIndex)).ToString();
                            else
                                sTemp = Convert.ToString(dr.GetValue(iIndex));
                        }
                        else
                            sTemp = Convert.ToString(dr.GetValue(iIndex));

                        if (bAddComma)
                            objectDataCollection += FConvert.SPLIT_CHAR;
                        if (!bAddComma)
                            bAddComma = true;

                        //This decides which master we are working on..
                        if (optVals.optType == OptionControlType.COMBOBOX)
                        {
                            //Set the balance based on the masters decimal and based on short form getting
                            if (fieldName.StartsWith("fBalance") || fieldName.StartsWith("fOverAllBalance"))
                            {
                                // Empty values are left unchanged; balance columns are found by
                                // the prefix of their alias.
                                if (sTemp != string.Empty)
                                {
                                    if (optVals.MasterName == "2")
                                    {

                                        // When MasterName is "2", the value is rounded to iDecimal
                                        // places for values 1 to 5, and to 2 places otherwise;
                                        // with iDecimal 4, "3" becomes "3.0000".
                                        switch (iDecimal)
                                        {
                                            case 1:
                                                sTemp = string.Format("{0:f1}", Convert.ToDouble(sTemp));
                                                break;
                                            case 2:
                                                sTemp = string.Format("{0:f2}", Convert.ToDouble(sTemp));
                                                break;
                                            case 3:
                                                sTemp = string.Format("{0:f3}", Convert.ToDouble(sTemp));
                                                break;
                                            case 4:
                                                sTemp = string.Format("{0:f4}", Convert.ToDouble(sTemp));
                                                break;
                                            case 5:
                                                sTemp = string.Format("{0:f5}", Convert.ToDouble(sTemp));
                                                break;
                                            default:
                                                sTemp = string.Format("{0:f2}", Convert.ToDouble(sTemp));
                                                break;
                                        }

                                    }
                                    // When MasterName is "1", the value is written as its absolute
                                    // value with "Dr" for a negative number and "Cr" otherwise, so
                                    // "-40" becomes "40 Dr".
                                    if (optVals.MasterName == "1")
                                    {

                                        sTemp = string.Format("{0} {1}", Math.Abs(Convert.ToDouble(sTemp)),
                                                                            (sTemp.StartsWith("-")) ? "Dr" : "Cr");

                                    }

                                }
                            }
                        }


                        objectDataCollection += sTemp;

                    }
                    objStrArrayList.Add(objectDataCollection);

                }

                // The reader is closed only on the success path, before the rows are returned.
                dr.Close();


                // ToArray with typeof(string) builds a typed array, which the cast then exposes as
                // string[].
                return (string[])objStrArrayList.ToArray(typeof(string));
            }
            catch
            {
                return new string[0];
            }
        }
    }

    #endregion
}

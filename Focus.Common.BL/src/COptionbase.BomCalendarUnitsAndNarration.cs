/*
 * Runs SQL lookups for option controls: a BOM header advance search, calendar lists, unit pickers
 * with their conversion rows, a unit prefetch for product grids, and distinct narration values.
 * Each method gets the company database from DatabaseWrapper.GetDatabase, builds SQL text from
 * OptionValues or plain string arguments, reads the rows with a data reader and flattens each row
 * into one string joined by FConvert.SEPARATOR or FConvert.SPLIT_CHAR. The unit queries combine
 * three sources with UNION ALL: conversions based on the unit, reversed conversions into it, and
 * the unit itself with factor 1. Product-specific rows are sorted ahead of generic ones
 * (iProductId 0), so the first row seen for a unit wins. The methods share no instance state; the
 * paging ones derive a row offset from BUFFER.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;
using Focus.DataLayer;
using Focus.DatabaseFactory;
using Focus.Common.DataStructs;
using Focus.Pronghorn.BL;
using System.Linq;
using System.Collections.Generic;

namespace Focus.Common.BL
{
   
    public partial class COptionbase : IOptionbase
    {
        /// <summary>
        /// Function to get the values for Bom Advance Search
        /// </summary>
        public string[] GetMainBomOptionAdvanceSearch(OptionValues optVals, int iCoId)
        {
            System.Data.Common.DbCommand dbCmd = null;
            IDataReader dr = null;
            Microsoft.Practices.EnterpriseLibrary.Data.Database dbDatabase = null;

            string strExtraFlds = "";

            byte i = 0;

            // Returns null without opening a connection when CheckForSQLInjection rejects optVals.
            if (!CheckForSQLInjection(optVals))
            {
                return null;
            }

            // This first query loads the header field definitions: column name, control type and a
            // semicolon-separated value list. The row loop below uses them to turn stored codes
            // into display text.
            strExtraFlds = @"SELECT szColName,iCtrlType,szValues FROM BomFldsDef  With (ReadUnCommitted) WHERE BitHeader=1";

            dbDatabase = DatabaseWrapper.GetDatabase(iCoId);
            
            if (dbDatabase == null)
            {
                return null;
            }

            dbCmd = dbDatabase.GetSqlStringCommand(strExtraFlds);
            dr = dbDatabase.ExecuteReader(dbCmd);
            // Each entry is a string[3] of {szColName, iCtrlType as text, szValues}, matched later
            // by column name.
            ArrayList list = new ArrayList();
            while (dr.Read())
            {
                list.Add(new string[] { dr.GetValue(0).ToString(), dr.GetValue(1).ToString(), dr.GetValue(2).ToString() });
            }
            // The reader must be closed here because dr and dbCmd are reused for the second query.
            dr.Close();

            // strExtraFlds is reused to build the select list. BomHeader fields get alias x,
            // BomExtraHeader fields get alias y, and fields of any other table type are skipped.
            strExtraFlds = "";
            for (i = 0; i < optVals.OptFields.Length; i++)
            {
                switch (optVals.OptFields[i].TableType)
                {
                    case (byte)FieldTableTypes.BomHeader:
                        strExtraFlds += "x." + optVals.OptFields[i].Name + ",";
                        break;
                    case (byte)FieldTableTypes.BomExtraHeader:
                        strExtraFlds += "y." + optVals.OptFields[i].Name + ",";
                        break;
                }
            }

            // If no requested field belongs to either table, null is returned instead of a query
            // that would select only iBomId.
            if (strExtraFlds == "")
            {
                return null;
            }

            // Drops the trailing comma left by the loop above.
            strExtraFlds = strExtraFlds.Substring(0, strExtraFlds.Length - 1) + "";
            strExtraFlds = "SELECT x.iBomId," + strExtraFlds;

            strExtraFlds += @" FROM BomHeader x LEFT JOIN BomExtraHeader y ON (x.iExtraOff = y.iHeaderId AND ";

            // SearchOn is placed inside the LEFT JOIN's ON clause. It therefore limits which
            // BomExtraHeader rows join, not which BomHeader rows come back. Every BomHeader row is
            // returned, with y columns null where nothing matched.
            strExtraFlds += optVals.SearchOn;
            strExtraFlds += ")";

            dbCmd = dbDatabase.GetSqlStringCommand(strExtraFlds);
            dr = dbDatabase.ExecuteReader(dbCmd);
            ArrayList alist = new ArrayList();

            // Each result row becomes one string. Its first value is always iBomId, followed by
            // the requested fields in select-list order.
            while (dr.Read())
            {
                strExtraFlds = "";

                for (short j = 0; j < dr.FieldCount; j++)
                {
                    string strValue = Convert.ToString(dr.GetValue(j));

                    // iType holds codes 0 to 5, mapped here to fixed labels. Any other code
                    // becomes an empty string.
                    if (dr.GetName(j) == "iType")
                    {
                        switch (Convert.ToInt16(dr.GetValue(j)))
                        {
                            case 0:
                                strValue = "Production";
                                break;
                            case 1:
                                strValue = "Engg";
                                break;
                            case 2:
                                strValue = "Universal";
                                break;
                            case 3:
                                strValue = "Plant Maintenance";
                                break;
                            case 4:
                                strValue = "Sales";
                                break;
                            case 5:
                                strValue = "Dist";
                                break;
                            default:
                                strValue = "";
                                break;
                        }
                    }
                    else if (dr.GetName(j) == "dtFrom" || dr.GetName(j) == "dtTo" || dr.GetName(j) == "dtChange")
                    {
                        // These date columns hold DateTime tick counts. The (long) cast needs the
                        // reader to return a 64-bit integer, and the ticks are rendered with
                        // optVals.DateFormat.
                        strValue = new DateTime((long)dr.GetValue(j)).ToString(optVals.DateFormat);
                    }
                    else {
                        for (i = 0; i < list.Count; i++)
                        {
                            string[] strVals = (string[])list[i];
                            if (strVals[0] == dr.GetName(j))
                            {
                                // Control type "1" stores an index into the semicolon-separated
                                // szValues list, and -1 means no selection. Example: szValues
                                // "Low;Medium;High" with a stored value of 2 gives "High". The
                                // stored index must fall within the list or Split(...)[iVal]
                                // throws.
                                if (strVals[1] == "1")
                                {
                                    strValue = dr.GetValue(j).ToString();
                                    if (strValue == "-1")
                                    {
                                        strValue = "";
                                        break;
                                    }
                                    else
                                    {
                                        short iVal = Convert.ToInt16(strValue);
                                        strValue = strVals[2].Split(';')[iVal];
                                        break;
                                    }
                                }
                                else if (strVals[1] == "3")
                                {
                                    // Control type "3" is a date stored as ticks and is formatted
                                    // the same way as the fixed date columns.
                                    strValue = new DateTime((long)dr.GetValue(j)).ToString(optVals.DateFormat);
                                    break;
                                }
                            }
                        }
                    }
                    strExtraFlds += strValue + FConvert.SEPARATOR;
                }
                // Every value is followed by a separator, so the last character is cut off.
                // Example: values 5 and "Engg" give "5" SEPARATOR "Engg".
                strExtraFlds = strExtraFlds.Substring(0, strExtraFlds.Length - 1) + "";
                alist.Add(strExtraFlds);
            }
            dr.Close();
            return (string[])alist.ToArray(typeof(string));
        }

        /// <summary>
        /// Gets the values of Calendar
        /// used for master form searches
        /// </summary>
        public string[] GetCalValues(string strFind, int iLimit, int iCoId)
        {
            // Page offset is (iLimit / BUFFER - 1) * BUFFER using integer division. If iLimit is
            // three times BUFFER, the offset is two BUFFERs. For iLimit below 2 * BUFFER the
            // offset is zero or negative, so the simple first-page query is used.
            int iRowOffset = (iLimit / BUFFER - 1) * BUFFER;

            System.Data.Common.DbCommand dbCmd = null;
            IDataReader dr = null;
            Microsoft.Practices.EnterpriseLibrary.Data.Database dbDatabase = null;

            string strSelect = null;

            if (iRowOffset > 0)
            {
                // Later pages: the inner query numbers up to iLimit names at or after @Find by
                // szName, and the outer filter keeps only RowNum above the offset. Example: iLimit
                // 3*BUFFER and offset 2*BUFFER return the last BUFFER rows.
                strSelect = string.Format(@"SELECT * From(SELECT TOP {0} iCalId,szName,ROW_NUMBER() OVER (ORDER BY szName) AS RowNum FROM Cal WHERE szName >= @Find) AS Details WHERE RowNum>{1}", iLimit, iRowOffset);
            }
            else
            {
                // First page: up to iLimit calendars whose names sort at or after @Find, in name
                // order.
                strSelect = string.Format("SELECT TOP {0} iCalId,szName FROM Cal WHERE szName >= @Find ORDER BY szName", iLimit);
            }
            dbDatabase = DatabaseWrapper.GetDatabase(iCoId);
           
            if (dbDatabase == null)
            {
                return null;
            }

            dbCmd = dbDatabase.GetSqlStringCommand(strSelect);
            // strFind is bound as a parameter rather than concatenated. null is replaced so the
            // parameter always has a value.
            dbDatabase.AddInParameter(dbCmd, "@Find", DbType.String, strFind ?? string.Empty);
            dr = dbDatabase.ExecuteReader(dbCmd);
            ArrayList list = new ArrayList();
            while (dr.Read())
            {
                // Each row becomes "iCalId" SEPARATOR "szName".
                strSelect = string.Format("{0}{1}{2}", dr.GetValue(0).ToString(), FConvert.SEPARATOR, dr.GetValue(1).ToString());
                list.Add(strSelect);
            }
            dr.Close();
            return (string[])list.ToArray(typeof(string));
        }

        /// <summary>
        /// Gets the values of Calendar
        /// to be used for search
        /// </summary>
        public string[] GetCalSearchValues(string strCond, int iCoId)
        {
            System.Data.Common.DbCommand dbCmd = null;
            IDataReader dr = null;
            Microsoft.Practices.EnterpriseLibrary.Data.Database dbDatabase = null;
            StringBuilder strSelect;
            // Returns null when FConvert.IsSqlInjection flags the condition text.
            if (FConvert.IsSqlInjection(strCond))
            {
                return null;
            }
            // A condition mentioning szName is treated as a shift-name search. Only the text
            // between the first and second '=' is kept, and calendars are found through the Shifts
            // join. Example: "szName='Night'" becomes WHERE b.szShiftName = 'Night'.
            if (strCond.Contains("szName"))
            {
                strCond = strCond.Split(new Char[] { '=' })[1];
                strSelect = new StringBuilder("SELECT a.iCalId,a.szName FROM Cal a LEFT JOIN Shifts b ON a.iCalId=b.iCalId WHERE b.szShiftName = ");
                strSelect.Append(strCond);
            }
            else
            {
                // Otherwise strCond is appended unchanged, so it must be a complete predicate on
                // Cal columns.
                strSelect = new StringBuilder("SELECT iCalId,szName FROM Cal  With (ReadUnCommitted) WHERE ");
                strSelect.Append(strCond);
            }
            dbDatabase = DatabaseWrapper.GetDatabase(iCoId);

            if (dbDatabase == null)
            {
                return null;
            }

            dbCmd = dbDatabase.GetSqlStringCommand(strSelect.ToString());
            dr = dbDatabase.ExecuteReader(dbCmd);
            ArrayList list = new ArrayList();
            while (dr.Read())
            {
                // Rows are returned as "iCalId" SEPARATOR "szName", the same shape GetCalValues
                // uses.
                strSelect = new StringBuilder(dr.GetValue(0).ToString());
                strSelect.Append(FConvert.SEPARATOR);
                strSelect.Append(dr.GetValue(1).ToString());
                list.Add(strSelect.ToString());
            }
            dr.Close();

            return (string[])list.ToArray(typeof(string));
        }

        /// <summary>
        /// Gets the values of Units
        /// </summary>
        public string[] GetUnitValues(OptionValues optVals, int iLanguageId, int iCoId)
        {
            int iRowOffset = 0;
            byte i = 0;
            // bCol records whether any field has been written and controls the commas. bColName
            // and bColCode pick the ORDER BY used when no SearchOn is given.
            bool bCol = false;
            bool bColName = false;
            bool bColCode = false;

            StringBuilder strFields = null;
            StringBuilder strReverseFields = null;
            StringBuilder strUnitFields = null;
            string strQuery = null;

            System.Collections.ArrayList alist = null;

            try
            {
                if (!CheckForSQLInjection(optVals))
                {
                    return null;
                }


                // Same paging formula as GetCalValues: (Limit / BUFFER - 1) * BUFFER.
                iRowOffset = optVals.Limit / BUFFER - 1;
                iRowOffset = iRowOffset * BUFFER;

                // Three SELECTs are built in parallel. strFields covers conversions based on the
                // master unit, strReverseFields covers conversions into it, and strUnitFields
                // covers the unit itself. UNION ALL needs all three to yield the same number of
                // columns in the same order, which is why every branch below appends to all three.
                strFields = new StringBuilder(string.Format("SELECT mCore_Units.iMasterId,", optVals.Limit));
                strReverseFields = new StringBuilder(string.Format("SELECT iBaseUnitId,", optVals.Limit));
                strUnitFields = new StringBuilder(string.Format("SELECT mCore_Units.iMasterId,", optVals.Limit));
                for (i = 0; i < optVals.OptFields.Length; i++)
                {
                    if (bCol)
                    {
                        strFields.Append(",");
                        strReverseFields.Append(",");
                        strUnitFields.Append(",");
                    }
                    else
                        bCol = true;

                    string strFld = optVals.OptFields[i].Name.Trim();
                    string strqryFld = strFld;

                    // Each requested field is aliased as its name plus "Fld" plus its position,
                    // e.g. sName at index 0 becomes sNameFld0. The SearchOn query further down
                    // filters on sNameFld0, so it relies on sName being the first field.
                    if (strFld == "iUnitId")
                    {
                        strFields.Append(string.Format("mCore_Units.iMasterId AS {0}Fld{1}", strqryFld, i));
                        strReverseFields.Append(string.Format("mCore_UnitConversion.iBaseUnitId AS {0}Fld{1}", strqryFld, i));
                        strUnitFields.Append(string.Format("mCore_Units.iMasterId AS {0}Fld{1}", strqryFld, i));
                    }
                    else if (strFld == "sName")
                    {
                        strFields.Append(string.Format("mCore_UnitsLanguage.sName AS {0}Fld{1}", strqryFld, i));
                        strReverseFields.Append(string.Format("mCore_UnitsLanguage.sName AS {0}Fld{1}", strqryFld, i));
                        strUnitFields.Append(string.Format("mCore_UnitsLanguage.sName AS {0}Fld{1}", strqryFld, i));

                        bColName = true;
                    }
                    else if (strFld == "sCode")
                    {
                        strFields.Append(string.Format("mCore_Units.sCode AS {0}Fld{1}", strqryFld, i));
                        strReverseFields.Append(string.Format("mCore_Units.sCode AS {0}Fld{1}", strqryFld, i));
                        strUnitFields.Append(string.Format("mCore_Units.sCode AS {0}Fld{1}", strqryFld, i));

                        bColCode = true;
                    }
                    else if (strFld == "fConversion")
                    {
                        // The forward branch uses fXFactor + fAdditionalQty. The reverse branch
                        // uses its reciprocal, or 1 when the sum is 0 to avoid dividing by zero.
                        // The unit's own row always converts at 1. Example: a sum of 12 gives 12
                        // forward and about 0.0833 in reverse.
                        strFields.Append(string.Format("cast(fXFactor + fAdditionalQty as numeric(32,16)) AS {0}Fld{1}", strqryFld, i));
                        strReverseFields.Append(string.Format("cast(CASE WHEN fXFactor + fAdditionalQty = 0 THEN 1 ELSE 1/(fXFactor + fAdditionalQty) END as numeric(32,16)) AS {0}Fld{1}", strqryFld, i));
                        strUnitFields.Append(string.Format("cast(1  as numeric(28,10)) {0}Fld{1}", strqryFld, i));
                    }
                    else if (strFld == "iNoOfDecimals")
                    {
                        strFields.Append(string.Format("iNoOfDecimals AS {0}Fld{1}", strqryFld, i));
                        strReverseFields.Append(string.Format("iNoOfDecimals AS {0}Fld{1}", strqryFld, i));
                        strUnitFields.Append(string.Format("iNoOfDecimals AS {0}Fld{1}", strqryFld, i));
                    }
                }

                // With no requested fields, the name is the only column after iMasterId.
                if (!bCol)
                {
                    strFields.Append("mCore_UnitsLanguage.sName");
                    strReverseFields.Append("mCore_UnitsLanguage.sName");
                    strUnitFields.Append("mCore_UnitsLanguage.sName");
                }

                if (!string.IsNullOrEmpty(optVals.MandatoryFields) && optVals.MandatoryFields.Trim().Length > 0)
                {
                    // NOTE: product units will be prefetched with only standasrd fields! Hence change the following order when
                    // updating the prefetch method
                    strFields.Append(",cast(fXFactor + fAdditionalQty as numeric(32,16)) fConversion");
                    // The unit's own row reports a round-off of 1 and a factor of 1. Column names
                    // come from the first SELECT of the union, so the Mand aliases on the other
                    // branches do not affect the output.
                    strFields.Append(",fRoundOff");
                    strFields.Append(",iNoOfDecimals");

                    strReverseFields.Append(",cast(CASE WHEN fXFactor + fAdditionalQty = 0 THEN 1 ELSE 1/(fXFactor + fAdditionalQty) END  as numeric(32,16)) Mand0");
                    strReverseFields.Append(",fRoundOff Mand1");
                    strReverseFields.Append(",iNoOfDecimals Mand2");

                    strUnitFields.Append(",cast(1 as numeric(32,16)) Mand0");
                    strUnitFields.Append(",1 Mand1");
                    strUnitFields.Append(",iNoOfDecimals Mand2");
                }

                if (iRowOffset > 0)
                {
                    // RowNum is ordered by optVals.DisplayFieldName and is added to all three
                    // branches to keep their column counts equal. No filter on it is applied in
                    // this method.
                    string strRowNum = string.Format(",ROW_NUMBER() OVER (ORDER BY {0} ) AS RowNum", optVals.DisplayFieldName);
                    strFields.Append(strRowNum);
                    strReverseFields.Append(strRowNum);
                    strUnitFields.Append(strRowNum);
                }

                strFields.Append(", iProductId FROM ");
                strReverseFields.Append(", iProductId FROM ");
                // The unit's own row reports product 0, so it sorts after product-specific rows in
                // the iProductId DESC ordering.
                strUnitFields.Append(",0 iProductId FROM ");

                // Forward conversions whose base is MasterName, for the product in Param or for
                // all products (0), excluding deleted ones. A MasterName that is not a number
                // makes Convert.ToInt32 throw, and the catch below reports it.
                strFields.AppendFormat(@"mCore_UnitConversion 
                                        INNER JOIN mCore_Units ON mCore_Units.iMasterId = mCore_UnitConversion.iUnitId
                                        JOIN mCore_UnitsLanguage ON mCore_Units.iMasterId = mCore_UnitsLanguage.iMasterId 
                                        AND iLanguageId = {2}
                                        WHERE iBaseUnitId={0} and (iProductId = {1} OR iProductId = 0) And bIsDeleted = 0 ", Convert.ToInt32(optVals.MasterName), optVals.Param, iLanguageId);

                strReverseFields.AppendFormat(@" mCore_UnitConversion 
                                        INNER JOIN mCore_Units ON mCore_Units.iMasterId = mCore_UnitConversion.iBaseUnitId
                                        JOIN mCore_UnitsLanguage ON mCore_Units.iMasterId = mCore_UnitsLanguage.iMasterId 
                                        AND iLanguageId = {2}
                                        WHERE mCore_UnitConversion.iUnitId = {0} AND (iProductId = {1} OR iProductId = 0) And bIsDeleted = 0 ", Convert.ToInt32(optVals.MasterName), optVals.Param, iLanguageId);

                strUnitFields.AppendFormat(@" mCore_Units
                                        JOIN mCore_UnitsLanguage ON mCore_Units.iMasterId = mCore_UnitsLanguage.iMasterId 
                                        AND iLanguageId = {1}
                                        where mCore_Units.iMasterId={0}", Convert.ToInt32(optVals.MasterName), iLanguageId);

                // Both format templates end with a space after "bIsDeleted = 0", and this removes
                // it. The strUnitFields template has no trailing space and is left as is.
                strFields.Remove(strFields.Length - 1, 1);
                strReverseFields.Remove(strReverseFields.Length - 1, 1);

                if (optVals.SearchOn != string.Empty)
                {
                    // With SearchOn, the union is wrapped in a derived table, made DISTINCT and
                    // filtered to names at or after the SearchOn text.
                    strQuery = string.Format("SELECT DISTINCT * FROM ( {0} UNION ALL {1} UNION ALL {2} ) un WHERE sNameFld0 >= '{3}' ORDER BY sNameFld0, iProductId DESC",
                    strFields, strReverseFields, strUnitFields, optVals.SearchOn);
                }
                else if (bColName)
                {
                    // Without SearchOn, the order follows name or code when those columns were
                    // requested, and iProductId DESC always comes last. Product-specific rows for
                    // a unit therefore come before generic ones.
                    strQuery = string.Format("{0} UNION ALL {1} UNION ALL {2} ORDER BY mCore_UnitsLanguage.sName, iProductId DESC", strFields, strReverseFields, strUnitFields);
                }
                else if (bColCode)
                {
                    strQuery = string.Format("{0} UNION ALL {1} UNION ALL {2} ORDER BY mCore_Units.sCode, iProductId DESC", strFields, strReverseFields, strUnitFields);
                }
                else
                {
                    strQuery = string.Format("{0} UNION ALL {1} UNION ALL {2} ORDER BY iProductId DESC", strFields, strReverseFields, strUnitFields);
                }

                System.Data.Common.DbCommand dbCmd = null;
                IDataReader dr = null;
                Microsoft.Practices.EnterpriseLibrary.Data.Database dbDatabase = null;

                dbDatabase = DatabaseWrapper.GetDatabase(iCoId);

                if (dbDatabase == null)
                {
                    return null;
                }

                dbCmd = dbDatabase.GetSqlStringCommand(strQuery);
                dr = dbDatabase.ExecuteReader(dbCmd);
                alist = new System.Collections.ArrayList();

                string strVal = null;
                short iFldCount = 0;
                short j = 0;

                iFldCount = (short)dr.FieldCount;
                // When paging, one trailing column fewer is copied into each row string.
                if (iRowOffset > 0)
                {
                    iFldCount--;
                }

                List<int> lstUnitIds = new List<int>();
                int iunitId = 0;
                while (dr.Read())
                {
                    strVal = string.Empty;

                    for (j = 0; j < iFldCount; j++)
                    {
                        if (j == 0)
                        {
                            iunitId = Convert.ToInt32(dr[j]);
                            if (lstUnitIds.Contains(iunitId))    //this to make sure we don't add duplicates
                                break;
                            else
                                lstUnitIds.Add(iunitId);
                        }

                        if (j != 0)
                            strVal += FConvert.SPLIT_CHAR;
                       
                        strVal += Convert.ToString(dr.GetValue(j));
                    }

                    if (j == iFldCount)
                        alist.Add(strVal);
                }
                dr.Close();

                return (string[])alist.ToArray(typeof(string));
            }
            catch (Exception ex)
            {
                // Any exception comes back as a one-element array holding its message instead of
                // being thrown to the caller.
                return new string[] { ex.Message };
            }

        }

        /* common function to get the unit info for values displayed in productgrid */
        public string[] PrefetchUnits(IdNamePair[] arrUnits, int iLanguageId, int iCompId, ref string sDisplayColumn)
        {
            // The comment above the method explains its purpose. It resolves a base unit and one
            // display row per arrUnits entry. arrUnits[i].Tag is read as a product id and
            // arrUnits[i].ID as the unit id.
            string sQuery = string.Empty;
            List<string> alist = new List<string>();
            Microsoft.Practices.EnterpriseLibrary.Data.Database dbDataBase = DatabaseWrapper.GetDatabase(iCompId);

            // The year id chooses which per-year option control settings tables the field query
            // reads.
            int iFinYearId = FConvert.GetYearId(iCompId);

            bool bCol = false;
            string strVal = String.Empty;   //for storing the data after concatenating

            //based on the cr_option_ctrl settings prepare the query
            string strFieldList = "mCore_Units.iMasterId";
            string strFieldList2 = "iBaseUnitId";
            string strFieldList3 = "mCore_Units.iMasterId";
            sDisplayColumn = string.Empty;

            // Reads the field names configured for the Unit view, in the order the settings return
            // them.
            sQuery = string.Format("select Name from cCore_OptCtrlFieldSettings_{0} a join cCore_OptCtrlColumnsFields_{1} b on a.Id = b.Id where ViewForm = 'Unit'", iFinYearId, iFinYearId);
            IDataReader dr = dbDataBase.ExecuteReader(CommandType.Text, sQuery);
            List<string> lstFields = new List<string>();
            while (dr.Read())
            {
                lstFields.Add(Convert.ToString(dr[0]));
            }
            dr.Close();
            
            // sDisplayColumn returns the column headers of each row string to the caller, joined
            // by SEPARATOR and starting with iMasterId, e.g. "iMasterId" SEPARATOR "sName"
            // SEPARATOR "fConversion".
            sDisplayColumn = "iMasterId";
            // With no configured fields, only the unit name is shown, under the header "Name".
            if (lstFields.Count == 0)
            {
                strFieldList += ",mCore_UnitsLanguage.sName AS sNameFld0";
                strFieldList2 += ",mCore_UnitsLanguage.sName AS sNameFld0";
                strFieldList3 += ",mCore_UnitsLanguage.sName AS sNameFld0";
                sDisplayColumn += FConvert.SEPARATOR + "Name";
            }
            else 
            {
                for (int i = 0; i < lstFields.Count; i++)
                {
                    string strFld = lstFields[i].Trim();
                    string strqryFld = strFld;

                    if (strFld == "iUnitId")
                    {
                        sDisplayColumn += FConvert.SEPARATOR + strFld;
                        strFld = "mCore_Units.iMasterId";
                    }
                    else if (strFld == "sName")
                    {
                        sDisplayColumn += FConvert.SEPARATOR + strFld;
                        strFld = "mCore_UnitsLanguage." + strFld;
                    }
                    else if (strFld == "sCode")
                    {
                        sDisplayColumn += FConvert.SEPARATOR + strFld;
                        strFld = "mCore_Units." + strFld;
                    }
                    else if (strFld == "fConversion")
                    {
                        sDisplayColumn += FConvert.SEPARATOR + strFld;
                        strFld = "fXFactor + fAdditionalQty";
                        strFieldList2 += string.Format(", case when fXFactor + fAdditionalQty = 0 then 1 else 1/(fXFactor + fAdditionalQty) end as {0}Fld{1}", strqryFld, i);

                        strFieldList3 += ",1";
                    }
                    else if (strFld == "iNoOfDecimals")
                    {
                        sDisplayColumn += FConvert.SEPARATOR + strFld;
                        strFieldList2 += string.Format(", iNoOfDecimals as {0}Fld{1}", strqryFld, i);

                        strFieldList3 += ",iNoOfDecimals";
                    }
                    // The forward list always gets the field. A name not matched above is used as
                    // a raw column name in all three lists.
                    strFieldList += string.Format(",{0} AS {1}Fld{2}", strFld, strqryFld, i);

                    if (strFld != "fXFactor + fAdditionalQty" && strFld != "iNoOfDecimals")
                    {
                        strFieldList2 += string.Format(",{0} AS {1}Fld{2}", strFld, strqryFld, i);
                        strFieldList3 += string.Format(",{0} AS {1}Fld{2}", strFld, strqryFld, i);
                    }

                }
            }

            // Mandatory columns Mand0 to Mand2 and iProductId end every branch, in the same order
            // as the mandatory block in GetUnitValues.
            strFieldList += ",fXFactor + fAdditionalQty AS Mand0,fRoundOff AS Mand1,iNoOfDecimals AS Mand2, iProductId";
            strFieldList2 += ",case when fXFactor +fAdditionalQty = 0 then 1 else 1 / (fXFactor + fAdditionalQty) end AS Mand0,fRoundOff AS Mand1,iNoOfDecimals AS Mand2, iProductId";
            strFieldList3 += ",1 AS Mand0,1 AS Mand1,iNoOfDecimals AS Mand2, 0 iProductId";

            string strPreFetchUnitFlds = @"select * from 
                                ( 
                                SELECT {strFieldList} FROM mCore_UnitConversion 
                                inner join mCore_Units on mCore_Units.iMasterId = mCore_UnitConversion.iUnitId
                                join mCore_UnitsLanguage on mCore_Units.iMasterId = mCore_UnitsLanguage.iMasterId and iLanguageId = {3}
                                Where iBaseUnitId = {2} and (iProductId = {1} or iProductId = 0) And bIsDeleted = 0
                                Union all
                                Select {strFieldList2} from mCore_UnitConversion 
                                inner join mCore_Units on mCore_Units.iMasterId = mCore_UnitConversion.iBaseUnitId
                                join mCore_UnitsLanguage on mCore_Units.iMasterId = mCore_UnitsLanguage.iMasterId and iLanguageId = {3}
                                Where mCore_UnitConversion.iUnitId = {2} and (iProductId = {1} or iProductId = 0) And bIsDeleted = 0
                                union all
                                select {strFieldList3} from mCore_Units 
                                join mCore_UnitsLanguage on mCore_Units.iMasterId = mCore_UnitsLanguage.iMasterId and iLanguageId = {3}                                
                                where mCore_Units.iMasterId={2}
                                ) un where iMasterId={0} ORDER BY iProductId DESC";

            strPreFetchUnitFlds = strPreFetchUnitFlds.Replace("{strFieldList}", strFieldList);
            strPreFetchUnitFlds = strPreFetchUnitFlds.Replace("{strFieldList2}", strFieldList2);
            strPreFetchUnitFlds = strPreFetchUnitFlds.Replace("{strFieldList3}", strFieldList3);

            // Per-call cache keyed by product id (ID), holding that product's default base unit in
            // Tag. A product repeated in arrUnits is looked up only once.
            List<IdNamePair> lstDefUnitIds = new List<IdNamePair>();

            for (int i = 0; i < arrUnits.Length; i++)
            {
                int iBaseUnitId = 0;

                var baseunits = lstDefUnitIds.Where(p => p.ID == Convert.ToInt32(arrUnits[i].Tag)).ToArray();
                if (baseunits.Length != 0)
                {
                    iBaseUnitId = Convert.ToInt32(baseunits[0].Tag);
                }
                else
                {
                    // Uses ProngHorn's master data when sockets and masters are enabled for the
                    // company. Otherwise it queries muCore_Product_Units, where a missing default
                    // base unit reads as 0.
                    if (ProngHorn.USESOCKET(iCompId) && ProngHorn.GetSocketFlag(iCompId).MastersEnabled)
                    {
                        iBaseUnitId = Convert.ToInt32(ProngHorn.GetMasterInfos(2, Convert.ToInt32(arrUnits[i].Tag), iCompId).iBaseUnit);
                    }
                    else
                    {
                        sQuery = string.Format(@"SELECT ISNULL(iDefaultBaseUnit, 0) FROM muCore_Product_Units WITH(READUNCOMMITTED) WHERE iMasterId = {0}",
                                Convert.ToInt32(arrUnits[i].Tag));
                        iBaseUnitId = Convert.ToInt32(dbDataBase.ExecuteScalar(CommandType.Text, sQuery));
                    }
                    lstDefUnitIds.Add(new IdNamePair() { ID = Convert.ToInt32(arrUnits[i].Tag), Tag = iBaseUnitId });
                }

                // A unit id of 0 is replaced with the base unit and written back into arrUnits, so
                // the caller's array also shows the chosen unit.
                if (arrUnits[i].ID == 0 && iBaseUnitId > 0)
                    arrUnits[i].ID = iBaseUnitId;

                // Example: unit 0 for product 15 whose base unit is 3 becomes unit 3, and the
                // union is filtered to iMasterId 3 for product 15 or generic rows.
                sQuery = string.Format(strPreFetchUnitFlds, arrUnits[i].ID,Convert.ToInt32(arrUnits[i].Tag), iBaseUnitId, iLanguageId);
                dr = dbDataBase.ExecuteReader(CommandType.Text, sQuery);

                // The last column, iProductId, is left out of the row string.
                int iFldCount2 = dr.FieldCount-1;
                bool bExists = false;
                // Only the first row is read. Because of ORDER BY iProductId DESC, it is the
                // product-specific conversion when one exists.
                if (dr.Read())
                {
                    
                    bExists = true;
                    bCol = false;
                    strVal = string.Empty;
                    for (int iFld = 0; iFld < iFldCount2; iFld++)
                    {
                        if (bCol)
                            strVal += FConvert.SPLIT_CHAR;

                        if (!bCol)
                            bCol = true;

                        strVal += Convert.ToString(dr.GetValue(iFld));
                    }

                    alist.Add(strVal);
                }
                dr.Close();

                if (!bExists)
                {
                    alist.Clear();
                    alist.Add(string.Format("~Error in unit at line {0}",i+1));
                    return alist.ToArray();
                }
            }
            return alist.ToArray();            
        }

        /// <summary>
        /// Gets the list of values for Units
        /// used to search for a unit
        /// </summary>
        public string[] GetUnitSearchValues(OptionValues optVals, int iLanguageId, int iCoId)
        {
            // Same paging formula: (Limit / BUFFER - 1) * BUFFER.
            int iRowOffset = optVals.Limit / BUFFER - 1;
            iRowOffset *= BUFFER;

            byte i = 0;
            bool bCol = false;

            StringBuilder strFields = null;
            string strQuery = null;

            System.Collections.ArrayList alist = null;

            bool bMand0 = false;

            try
            {
                if (!CheckForSQLInjection(optVals))
                {
                    return null;
                }

                // Only the first SELECT is built from OptFields. The other two branches have fixed
                // column lists (id, name, optional conversion, round-off, decimals, optional
                // RowNum, product). The requested and mandatory fields must line up with those
                // lists for the UNION ALL to succeed.
                strFields = new StringBuilder(string.Format("SELECT mCore_Units.iMasterId,", optVals.Limit));
                for (i = 0; i < optVals.OptFields.Length; i++)
                {
                    if (bCol)
                        strFields.Append(",");
                    if (!bCol)
                        bCol = true;

                    string strFld = optVals.OptFields[i].Name.Trim();
                    string strqryFld = strFld;

                    if (strFld == "iUnitId")
                    {
                        // iUnitId and sName are qualified with their tables. Other names except
                        // fConversion, including sCode, are used unqualified.
                        strFld = "mCore_Units." + strFld;
                    }
                    else if (strFld == "sName")
                    {
                        strFld = "mCore_UnitsLanguage." + strFld;
                    }
                    else if (strFld == "fConversion")
                    {
                        strFld = "fXFactor + fAdditionalQty";
                        bMand0 = true;
                    }
                    strFields.Append(string.Format("{0} AS {1}Fld{2}", strFld, strqryFld, i));
                }

                if (!bCol)
                    strFields.Append("mCore_UnitsLanguage.sName");

                if (!string.IsNullOrEmpty(optVals.MandatoryFields) && optVals.MandatoryFields.Trim().Length > 0)
                {
                    // MandatoryFields is appended unchanged after a comma, so it must be a valid
                    // column list.
                    strFields.Append(string.Format(",{0}", optVals.MandatoryFields));
                }
                if (iRowOffset > 0)
                {
                    strFields.Append(string.Format(",ROW_NUMBER() OVER (ORDER BY {0} ) AS RowNum", optVals.DisplayFieldName));
                }

                strFields.Append(" , iProductId FROM ");

                // {0} is the master unit and {1} the product. {2} and {3} add the conversion
                // columns when bMand0 is set. {4} is the language, and {5} is the RowNum
                // expression when paging. As in GetUnitValues, the reverse branch inverts the
                // factor and uses 1 when the sum is 0.
                string strUnion = string.Format(@"mCore_UnitConversion 
                                                inner join mCore_Units on mCore_Units.iMasterId = mCore_UnitConversion.iUnitId
                                                join mCore_UnitsLanguage on mCore_Units.iMasterId = mCore_UnitsLanguage.iMasterId and iLanguageId = {4}
                                                Where iBaseUnitId={0} and (iProductId = {1} or iProductId = 0) And bIsDeleted = 0
                                                Union all
                                                Select iBaseUnitId, mCore_UnitsLanguage.sName,case when fXFactor + fAdditionalQty = 0 then 1 else 1/(fXFactor + fAdditionalQty) end, {2} fRoundOff, iNoOfDecimals, {5}iProductId from mCore_UnitConversion 
                                                inner join mCore_Units on mCore_Units.iMasterId = mCore_UnitConversion.iBaseUnitId
                                                join mCore_UnitsLanguage on mCore_Units.iMasterId = mCore_UnitsLanguage.iMasterId and iLanguageId = {4}
                                                Where mCore_UnitConversion.iUnitId = {0} and (iProductId = {1} or iProductId = 0) And bIsDeleted = 0
                                                union all
                                                select mCore_Units.iMasterId, mCore_UnitsLanguage.sName, 1, 1,{3} iNoOfDecimals, {5}0 iProductId from mCore_Units
                                                join mCore_UnitsLanguage on mCore_Units.iMasterId = mCore_UnitsLanguage.iMasterId and iLanguageId = {4}
                                                where mCore_Units.iMasterId={0}",
                            Convert.ToInt32(optVals.MasterName), optVals.Param, bMand0 ? "case when fXFactor + fAdditionalQty = 0 then 1 else 1/(fXFactor + fAdditionalQty) end as Mand0," : "",
                            bMand0 ? "1," : "", iLanguageId,
                            iRowOffset > 0 ? string.Format("ROW_NUMBER() OVER (ORDER BY {0} ) AS RowNum,", optVals.DisplayFieldName) : "");

                strFields.Append(strUnion);

                // SearchOn becomes the whole outer WHERE over the union, so it must be a complete
                // predicate on the output column names. Sorting by iProductId DESC sets up the
                // duplicate check below.
                strQuery = string.Format("select * from ( {0} ) un where {1} ORDER by iProductId DESC", strFields.ToString(), optVals.SearchOn);
                                            
                System.Data.Common.DbCommand dbCmd = null;
                IDataReader dr = null;
                Microsoft.Practices.EnterpriseLibrary.Data.Database dbDatabase = null;

                dbDatabase = DatabaseWrapper.GetDatabase(iCoId);
                
                if (dbDatabase == null)
                {
                    return null;
                }

                dbCmd = dbDatabase.GetSqlStringCommand(strQuery);
                dr = dbDatabase.ExecuteReader(dbCmd);
                alist = new System.Collections.ArrayList();

                string strVal = null;
                short iLen = 0;
                short iFldCount = 0;

                iFldCount = (short)dr.FieldCount;
                if (iRowOffset > 0)
                {
                    iFldCount--;
                }

                List<int> lstUnitIds = new List<int>();
                int iunitId = 0;

                while (dr.Read())
                {
                    bCol = false;
                    strVal = string.Empty;

                    for (iLen = 0; iLen < iFldCount; iLen++)
                    {
                        if (iLen == 0)
                        {
                            iunitId = Convert.ToInt32(dr[iLen]);
                            if (lstUnitIds.Contains(iunitId))
                                break;
                            else
                                lstUnitIds.Add(iunitId);
                        }
                        if (bCol)
                            strVal += FConvert.SPLIT_CHAR;

                        if (!bCol)
                            bCol = true;

                        strVal += Convert.ToString(dr.GetValue(iLen));
                    }

                    if (iLen == iFldCount)
                        alist.Add(strVal);
                }

                dr.Close();

                return (string[])alist.ToArray(typeof(string));
            }
            catch (Exception ex)
            {
                // As in GetUnitValues, errors return the message as the only element.
                return new string[] { ex.Message };
            }

        }

        /// <summary>
        /// Gets the narrations
        /// </summary>
        public string[] GetNarrationValues(string strFormCaption, int iCoId)
        {
            // Returns null when FConvert.IsSqlInjection flags the argument.
            if (FConvert.IsSqlInjection(strFormCaption))
            {
                return null;
            }

            string[] strVals;

            // The argument carries a table name and a column name separated by SPLIT_CHAR, table
            // first. Without a second part, strVals[1] throws IndexOutOfRangeException.
            strVals = strFormCaption.Split(FConvert.SPLIT_CHAR);
            // Selects every distinct value of that column from that table, unfiltered and
            // unordered.
            string strQuery = string.Format(@"Select Distinct {0} From {1}  With (ReadUnCommitted) ", strVals[1].Trim(), strVals[0].Trim());

            System.Data.Common.DbCommand dbCmd = null;
            IDataReader dr = null;
            Microsoft.Practices.EnterpriseLibrary.Data.Database dbDatabase = null;

            dbDatabase = DatabaseWrapper.GetDatabase(iCoId);

            if (dbDatabase == null)
            {
                return null;
            }

            dbCmd = dbDatabase.GetSqlStringCommand(strQuery);
            dr = dbDatabase.ExecuteReader(dbCmd);
            ArrayList list = new ArrayList();

            while (dr.Read())
            {
                // Only the first column is read. Database nulls become empty strings through
                // Convert.ToString.
                list.Add(Convert.ToString(dr.GetValue(0)));

            }
            dr.Close();

            return (string[])list.ToArray(typeof(string));
        }
    }
}

/*
 * Resolves a formula variable name to its value for one row of the transaction being edited,
 * reading live data from the body grid, the header and footer controls and m_objTrans.BodyData, or
 * asking the server. GetVariableValue first normalises the name: it lowercases it, turns a leading
 * minus into a sign multiplier, and splits off prefixes such as "acc." and numeric suffixes. It
 * then tries master variables, then the numbered field patterns, then a switch of reserved words.
 * Three lists, m_lstMasterVars, m_lstRatesParam and m_lstItemRates, are shared across calls as
 * lookup caches, so repeated requests with the same key skip the server. The boxed result type
 * varies by variable: double, decimal, int, string or a date value.
 */
using System;
using FieldProperties = Focus.Transactions.DataStructs.FieldProperties;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO.Packaging;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Markup;
using System.Windows.Threading;
using FControls;
using Focus;
using Focus.Common.DataStructs;
using Focus.Conn;
using Focus.CoreMasters.DataStructs;
using Focus.Export;
using Focus.Masters.DataStructs;
using Focus.Masters.UI;
using Focus.Pos.BusinessObjects;
using Focus.Printing.UI;
using Focus.RD.DataStructs;
using Focus.Security.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.Transactions.UI;
using Focus.TranSettings.DataStructs;
using Focus.TranSettings.UI;
using global::Transitionals;
using System.Windows.Media.Effects;

namespace Focus.Transactions.UI
{
    public partial class wndTransactions : Grid, ITabMdi, ITabClose, IComponentConnector
    {
        /// <summary>
        /// Returns the value of objVar for grid row iRowIndex as a boxed object. The runtime type
        /// depends on the branch taken, so callers must convert rather than cast. objVar.Var is
        /// rewritten in place while the name is normalised. After the call, the caller's
        /// VariablePar therefore holds the lowercased name, with any leading minus and any prefix
        /// or suffix removed. Names that match nothing, and branches that find nothing, return 0.
        /// </summary>
        private object GetVariableValue(VariablePar objVar, int iRowIndex, object objTag = null)
        {
            // An empty or null name gives a boxed int 0, before any parsing, sign handling or
            // lookup.
            if (string.IsNullOrEmpty(objVar.Var))
            {
                return 0;
            }

            // Numeric literals in a formula come back as their double value at once, e.g. "12.5"
            // gives 12.5. A literal carries its own sign, so no lookup, caching or sign stripping
            // happens for it.
            if (FConvert.IsNumeric(objVar.Var))
            {
                return Convert.ToDouble(objVar.Var);
            }

            // Lowercasing once here is what lets every later prefix test, regex and switch label
            // be written in lowercase only, e.g. "QTY" and "qty" reach the same case.
            objVar.Var = objVar.Var.ToLower();

            // A leading minus becomes a multiplier: "-qty" gives iSign -1 and the name "qty", and
            // most numeric branches multiply their result by iSign. Branches that return ids,
            // strings, dates, totals such as tgr, or unsigned server results ignore it.
            var iSign = objVar.Var.IndexOf('-') == 0 ? -1 : 1;
            if (iSign == -1)
            {
                objVar.Var = objVar.Var.Substring(1);
            }

            // A negative row index is clamped to the first row, so grid cells and the per-row
            // lists keyed by ID are never read with a negative index.
            if (iRowIndex < 0)
            {
                iRowIndex = 0;
            }

            // iStructIndex is the position used to index m_objTrans.BodyData. It is kept apart
            // from iRowIndex, which addresses grdBody cells and the per-row lists whose ID is the
            // grid row.
            var iStructIndex = GetStructIndex(iRowIndex);

            Int32 iMasterType = 0;
            bool bFetchTag = true;

            // The "acc." prefix selects master type 1 and strips four characters, so "acc.xyz" is
            // looked up as "xyz". bFetchTag becomes false, and that flag is passed on to
            // GetTagValue.
            if (objVar.Var.ToLower().StartsWith("acc."))
            {
                iMasterType = 1;
                objVar.Var = objVar.Var.Substring(4);
                bFetchTag = false;
            }
            else if (objVar.Var.ToLower().StartsWith("acc2."))
            {
                // The "acc2." prefix also resolves against master type 1, but it leaves bFetchTag
                // true, so the two prefixes ask GetTagValue for the master id differently.
                // "acc2.xyz" becomes "xyz".
                iMasterType = 1;
                objVar.Var = objVar.Var.Substring(5);
            }
            else
            {
                // Any other name asks FConvert.GetMasterTypeIdFromVariable for a master type. A
                // result of zero or less skips the master branch and sends the name on to the
                // field patterns and reserved words below.
                iMasterType = FConvert.GetMasterTypeIdFromVariable(objVar.Var);
            }

            if (iMasterType > 0)
            {
                try
                {
                    // iRowId is part of both the cache key and the server request. It stays 0
                    // except for the two prefixes tested next.
                    Int32 iRowId = 0;

                    // For names starting with mpb6c or mpb5c, the row's Book from BodyData becomes
                    // the row id, so the same name can give a different value for each book. The
                    // bounds check leaves iRowId at 0 when the body is missing or shorter than
                    // iStructIndex.
                    if (objVar.Var.ToLower().StartsWith("mpb6c") || objVar.Var.ToLower().StartsWith("mpb5c"))
                    {
                        if (m_objTrans != null && m_objTrans.BodyData != null && m_objTrans.BodyData.Length > iStructIndex)
                        {
                            iRowId = m_objTrans.BodyData[iStructIndex].Book;
                        }
                    }

                    // GetTagValue supplies the master record id for this row and master type. That
                    // id, together with the type, the stripped name and iRowId, keys both the
                    // cache lookup and the server call.
                    var iTagValue = GetTagValue(iRowIndex, iMasterType, bFetchTag);

                    // m_lstMasterVars caches server answers per master type, master id, name and
                    // row id, so a hit avoids a round trip. Values are stored unsigned and the
                    // sign is applied on return: an unsigned hit keeps its stored type, while a
                    // negated hit becomes a double.
                    var objMVars = m_lstMasterVars.Where(p => p.MasterTypeId == iMasterType && p.MasterId == iTagValue &&
                        p.Var == objVar.Var && p.RowId == iRowId).ToArray();
                    if (objMVars.Length > 0)
                    {
                        return iSign >= 0 ? objMVars[0].Value : Convert.ToDouble(objMVars[0].Value) * iSign;
                    }
                    else
                    {
                        // On a cache miss, the Masters service is asked for MasterVariable with
                        // the name, master id and row id. The answer is added to the cache before
                        // it is returned, so later calls with the same key are answered from the
                        // list. Any failure in this block, including the server call, is caught
                        // and turned into 0.
                        var objResponse = (Focus.Masters.DataStructs.ReturnMessege)Connection.CallServeRequest(ServiceType.Masters,
                            new object[] { MastersMethods.MasterVariable, objVar.Var, iTagValue, iRowId }).ReturnData;
                        m_lstMasterVars.Add(new MasterVars()
                        {
                            MasterTypeId = iMasterType,
                            MasterId = iTagValue,
                            Var = objVar.Var,
                            RowId = iRowId,
                            Value = objResponse.Value
                        });

                        return iSign >= 0 ? objResponse.Value : Convert.ToDouble(objResponse.Value) * iSign;
                    }
                }
                catch (Exception) {  return 0; }
                finally { }
            }
            else
            {
                // Each field-pattern regex requires the whole name to be a prefix followed by
                // digits only. So "sb3" matches here but "sbo3" does not, because "o" is not a
                // digit, and the order of the pattern checks never decides which one wins.
                var objInputVar = new Regex("^sb[\\d]+$");
                if (objInputVar.IsMatch(objVar.Var))
                {
                    // "sb" reads the current grid cell of the screen column whose
                    // FieldProperties.FieldOrder equals the number. For example, "-sb3" finds the
                    // column with FieldOrder 3 and returns minus its cell value. When no column
                    // matches, the result is 0.
                    var iSBOFieldOrder = Convert.ToInt32(objVar.Var.Substring(2));

                    // m_lstScreenColIndex holds grid column indices, and each column's Tag is cast
                    // to FieldProperties so its field order can be compared.
                    for (int i = 0; i < m_lstScreenColIndex.Count; i++)
                    {
                        if (((FieldProperties)(grdBody.Columns[m_lstScreenColIndex[i]].Tag)).FieldOrder == iSBOFieldOrder)
                        {
                            return Convert.ToDouble(grdBody[iRowIndex, m_lstScreenColIndex[i]]) * iSign;
                        }
                    }

                    return 0;
                }

                // "tsb" totals one screen column over the edited rows and signs each addend. For
                // example, "tsb2" over cells 10, 20 and 5 gives 35. If no column has that field
                // order, the total stays 0.
                Regex objTotalInputVar = new Regex("^tsb[\\d]+$");
                if (objTotalInputVar.IsMatch(objVar.Var))
                {
                    Int32 iSBOFieldOrder = Convert.ToInt32(objVar.Var.Substring(3));
                    int iScreenColIndex = -1;
                    double dVal = 0;

                    for (int i = 0; i < m_lstScreenColIndex.Count; i++)
                    {
                        if (((FieldProperties)(grdBody.Columns[m_lstScreenColIndex[i]].Tag)).FieldOrder == iSBOFieldOrder)
                        {
                            iScreenColIndex = m_lstScreenColIndex[i];
                            break;
                        }
                    }

                    if (iScreenColIndex >= 0)
                    {
                        // The end index is exclusive, so the loop covers rows 0 through
                        // GetLastEditRowIndex()-1.
                        Int32 iLastEditRowIndex = grdBody.GetLastEditRowIndex();
                        for (int i = 0; i < iLastEditRowIndex; i++)
                        {
                            dVal += Convert.ToDouble(grdBody[i, iScreenColIndex]) * iSign;
                        }
                    }

                    return dVal;
                }

                // "sbo" reads the stored screen data of the body row instead of the grid cell. It
                // matches entries by FieldId, comparing only the low 24 bits on both sides.
                Regex objSBOInputVar = new Regex("^sbo[\\d]+$");
                if (objSBOInputVar.IsMatch(objVar.Var))
                {
                    Int32 iSBOFieldOrder = Convert.ToInt32(objVar.Var.Substring(3));

                    for (int i = 0; i < m_lstScreenColIndex.Count; i++)
                    {
                        // The i < ScreenData.Length guard only considers screen columns whose
                        // position in m_lstScreenColIndex lies within that row's ScreenData array.
                        // A matching column with no matching ScreenData entry lets the search go
                        // on to later columns.
                        if (((FieldProperties)(grdBody.Columns[m_lstScreenColIndex[i]].Tag)).FieldOrder == iSBOFieldOrder &&
                            i < m_objTrans.BodyData[iStructIndex].Sales.ScreenData.Length)
                        {
                            for (int j = 0; j < m_objTrans.BodyData[iStructIndex].Sales.ScreenData.Length; j++)
                            {
                                if ((m_objTrans.BodyData[iStructIndex].Sales.ScreenData[j].FieldId & 0xFFFFFF) ==
                                    (((FieldProperties)(grdBody.Columns[m_lstScreenColIndex[i]].Tag)).FieldId & 0xFFFFFF))
                                {
                                    return Convert.ToDouble(m_objTrans.BodyData[iStructIndex].Sales.ScreenData[j].Value) * iSign;
                                }
                            }
                        }
                    }

                    return 0;
                }

                // "tsbo" first finds the ScreenData slot for the field in the row at iRowIndex. It
                // then sums that same slot position across every body row that has Sales data, so
                // it relies on each row holding that field at the same position.
                Regex objTotalSBOInputVar = new Regex("^tsbo[\\d]+$");
                if (objTotalSBOInputVar.IsMatch(objVar.Var))
                {
                    Int32 iSBOFieldOrder = Convert.ToInt32(objVar.Var.Substring(4));
                    Int32 iIndex = -1;
                    double dVal = 0;

                    // Without body data there is nothing to total, so the result is 0.
                    if (m_objTrans.BodyData == null)
                    {
                        return 0;
                    }

                    // iField is declared outside the loop so that it can be tested afterwards. If
                    // the loop ends without a break, iField equals the count, which means no
                    // column with a matching ScreenData entry was found.
                    int iField = 0;

                    for (iField = 0; iField < m_lstScreenColIndex.Count; iField++)
                    {
                        if (((FieldProperties)(grdBody.Columns[m_lstScreenColIndex[iField]].Tag)).FieldOrder == iSBOFieldOrder)
                        {
                            iIndex = 0;

                            for (; iIndex < m_objTrans.BodyData[iRowIndex].Sales.ScreenData.Length; iIndex++)
                            {
                                if ((m_objTrans.BodyData[iRowIndex].Sales.ScreenData[iIndex].FieldId & 0xFFFFFF) ==
                                    (((FieldProperties)(grdBody.Columns[m_lstScreenColIndex[iField]].Tag)).FieldId & 0xFFFFFF))
                                {
                                    break;
                                }
                            }

                            if (iIndex < m_objTrans.BodyData[iRowIndex].Sales.ScreenData.Length)
                            {
                                break;
                            }
                        }
                    }

                    // The sum only runs when a slot was found. Rows whose Sales is null are
                    // skipped, and each addend carries the sign.
                    if (iField != m_lstScreenColIndex.Count)
                    {
                        for (int i = 0; i < m_objTrans.BodyData.Length; i++)
                        {
                            if (m_objTrans.BodyData[i].Sales != null)
                            {
                                dVal += Convert.ToDouble(m_objTrans.BodyData[i].Sales.ScreenData[iIndex].Value) * iSign;
                            }
                        }
                    }

                    return dVal;
                }

                // "sf" returns the Input of a footer field. m_lstFooterFields and
                // m_objTrans.Footer are treated as parallel lists, so the i-th field's data is
                // Footer[i], cast to ScreenData.
                Regex objFBOInputVar = new Regex("^sf[\\d]+$");
                if (objFBOInputVar.IsMatch(objVar.Var))
                {
                    Int32 iFBOFieldOrder = Convert.ToInt32(objVar.Var.Substring(2));

                    for (int i = 0; i < m_lstFooterFields.Count; i++)
                    {
                        if ((m_lstFooterFields[i]).FieldOrder == iFBOFieldOrder)
                        {
                            return Convert.ToDouble(((ScreenData)(m_objTrans.Footer[i])).Input) * iSign;
                        }
                    }

                    return 0;
                }

                // "sfo" finds the footer field the same way as "sf" but returns that slot's Value
                // instead of its Input.
                Regex objFooterInputVar = new Regex("^sfo[\\d]+$");
                if (objFooterInputVar.IsMatch(objVar.Var))
                {
                    Int32 iFooterFieldOrder = Convert.ToInt32(objVar.Var.Substring(3));

                    for (int i = 0; i < m_lstFooterFields.Count; i++)
                    {
                        if ((m_lstFooterFields[i]).FieldOrder == iFooterFieldOrder)
                        {
                            return Convert.ToDouble(((ScreenData)(m_objTrans.Footer[i])).Value) * iSign;
                        }
                    }

                    return 0;
                }

                // "lb" reads layout columns in the current row. A column only counts if its field
                // order matches and its cell is non-null, so a null cell lets the search move on
                // to any later column with the same order.
                Regex objLBOInputVar = new Regex("^lb[\\d]+$");
                if (objLBOInputVar.IsMatch(objVar.Var))
                {
                    Int32 iLBOFieldOrder = Convert.ToInt32(objVar.Var.Substring(2));

                    for (int i = 0; i < m_lstLayoutColIndex.Count; i++)
                    {
                        if (((FieldProperties)(grdBody.Columns[m_lstLayoutColIndex[i]].Tag)).FieldOrder == iLBOFieldOrder &&
                            grdBody[iRowIndex, m_lstLayoutColIndex[i]] != null)
                        {
                            if (grdBody.Columns[m_lstLayoutColIndex[i]].ColumnType == GridColumnType.TextBox ||
                                grdBody.Columns[m_lstLayoutColIndex[i]].ColumnType == GridColumnType.Label ||
                                grdBody.Columns[m_lstLayoutColIndex[i]].ColumnType == GridColumnType.PlusMinusTextBox ||
                                (grdBody.Columns[m_lstLayoutColIndex[i]].ColumnType == GridColumnType.CheckBox &&
                                grdBody.Columns[m_lstLayoutColIndex[i]].DataType == ColumnDataType.Decimal))
                            {
                                return (grdBody.GetValue(iRowIndex, m_lstLayoutColIndex[i]) * iSign);
                            }
                            else
                            {
                                return (Convert.ToDouble(grdBody[iRowIndex, m_lstLayoutColIndex[i]]) * iSign);
                            }
                        }
                    }

                    return 0;
                }

                // "tlb" picks the first layout column with the matching order whose cell in the
                // current row is non-null. It then sums that column over the edited rows and
                // applies the sign once to the total rather than to each row.
                Regex objTLBOInputVar = new Regex("^tlb[\\d]+$");
                if (objTLBOInputVar.IsMatch(objVar.Var))
                {
                    Int32 iLBOFieldOrder = Convert.ToInt32(objVar.Var.Substring(3));
                    int iColIndex = 0;
                    double dVal = 0;
                    for (iColIndex = 0; iColIndex < m_lstLayoutColIndex.Count; iColIndex++)
                    {
                        if (((FieldProperties)(grdBody.Columns[m_lstLayoutColIndex[iColIndex]].Tag)).FieldOrder == iLBOFieldOrder &&
                            grdBody[iRowIndex, m_lstLayoutColIndex[iColIndex]] != null)
                        {
                            break;
                        }
                    }

                    // If iColIndex equals the count, no qualifying column was found and the result
                    // is 0.
                    if (iColIndex != m_lstLayoutColIndex.Count)
                    {
                        Int32 iLastEditRowIndex = grdBody.GetLastEditRowIndex();
                        for (int i = 0; i < iLastEditRowIndex; i++)
                        {
                            dVal += Convert.ToDouble(grdBody[i, m_lstLayoutColIndex[iColIndex]]);
                        }

                        return (dVal * iSign);
                    }

                    return 0;
                }

                // "lh" reads a header control. Only header fields whose FieldId has the 0x4000000
                // bit set and whose FieldOrder equals the number are considered.
                Regex objHeaderLOInputVar = new Regex("^lh[\\d]+$");
                if (objHeaderLOInputVar.IsMatch(objVar.Var))
                {
                    Int32 iHLOFieldOrder = Convert.ToInt32(objVar.Var.Substring(2));

                    for (int i = 0; i < m_lstHeaderFields.Count; i++)
                    {
                        if ((m_lstHeaderFields[i].FieldId & 0x4000000) > 0 && m_lstHeaderFields[i].FieldOrder == iHLOFieldOrder)
                        {
                            // A plain text box returns its text as an unsigned string. Other text
                            // box kinds convert their text to a signed double, so non-numeric text
                            // in them throws out of this method.
                            if (m_lstHeaderFields[i].Control is FTextBox)
                            {
                                if ((m_lstHeaderFields[i].Control as FTextBox).TextBoxType == FTextBox.FTextBoxType.TextBox)
                                {
                                    return (m_lstHeaderFields[i].Control as FTextBox).FText;
                                }
                                else
                                {
                                    return Convert.ToDouble((m_lstHeaderFields[i].Control as FTextBox).FText) * iSign;
                                }
                            }
                            else if (m_lstHeaderFields[i].Control is FComboBox)
                            {
                                return Convert.ToDouble((m_lstHeaderFields[i].Control as FComboBox).SelectedValue) * iSign;
                            }
                            else if (m_lstHeaderFields[i].Control is FDateTimePicker)
                            {
                                return Convert.ToDouble((m_lstHeaderFields[i].Control as FDateTimePicker).Date) * iSign;
                            }
                            else if (m_lstHeaderFields[i].Control is FControls.FOptionControl)
                            {
                                // The option control's selected id, the check box state and the
                                // time are converted without the sign. A checked box gives 1, and
                                // an unchecked or indeterminate box gives 0.
                                return Convert.ToDouble((m_lstHeaderFields[i].Control as FControls.FOptionControl).SelectedID);
                            }
                            else if (m_lstHeaderFields[i].Control is System.Windows.Controls.CheckBox)
                            {
                                return Convert.ToDouble((m_lstHeaderFields[i].Control as System.Windows.Controls.CheckBox).IsChecked);
                            }
                            else if (m_lstHeaderFields[i].Control is FTimePickerControl)
                            {
                                return Convert.ToDouble((m_lstHeaderFields[i].Control as FTimePickerControl).Time);
                            }
                        }
                    }

                    return 0;
                }

                // iSQLFValCol and iPeriodicTag keep the numeric suffix that the next blocks strip
                // from the name, so the switch below only sees the base words.
                int iSQLFValCol = 0;
                int iPeriodicTag = 0;

                // For example, "sqlf3" sets iSQLFValCol to 3 and renames the variable "sqlf".
                // "sqlfa3" is not matched here, because "a" is not a digit, so it reaches its own
                // block below.
                Regex objSQLFInputVar = new Regex("^sqlf[\\d]+$");
                if (objSQLFInputVar.IsMatch(objVar.Var))
                {
                    iSQLFValCol = Convert.ToInt32(objVar.Var.Substring(4));
                    objVar.Var = "sqlf";
                }

                Regex objSQLFAInputVar = new Regex("^sqlfa[\\d]+$");
                if (objSQLFAInputVar.IsMatch(objVar.Var))
                {
                    iSQLFValCol = Convert.ToInt32(objVar.Var.Substring(5));
                    objVar.Var = "sqlfa";
                }

                Regex objSQLSFInputVar = new Regex("^sqlsf[\\d]+$");
                if (objSQLSFInputVar.IsMatch(objVar.Var))
                {
                    iSQLFValCol = Convert.ToInt32(objVar.Var.Substring(5));
                    objVar.Var = "sqlsf";
                }

                // For example, "pv2" sets iPeriodicTag to 2 and leaves the name "pv". The pv case
                // then uses that number as an index into the row's Links.
                Regex objPVInputVar = new Regex("^pv[\\d]+$");
                if (objPVInputVar.IsMatch(objVar.Var))
                {
                    iPeriodicTag = Convert.ToInt32(objVar.Var.Substring(2));
                    objVar.Var = "pv";
                }

                Int32 iKey = 0;
                // A name longer than five characters that contains "purrt", other than "purrtlst"
                // and "purrtgrp", carries a key after its first five characters. For example,
                // "purrt12" becomes "purrt" with key 12. The key becomes the single parameter only
                // when no parameters were supplied.
                if (objVar.Var.Length > 5 && objVar.Var.IndexOf("purrt") != -1 && objVar.Var != "purrtlst" && objVar.Var != "purrtgrp")
                {
                    iKey = Convert.ToInt32(objVar.Var.Substring(5, objVar.Var.Length - 5));
                    objVar.Var = objVar.Var.Substring(0, 5);
                    if (objVar.Params == null)
                    {
                        objVar.Params = new decimal[] { iKey };
                    }
                }

                // The same key split applies to salrt names, e.g. "salrt7" becomes "salrt" with
                // key 7, while "salrtlst" and "salrtgrp" keep their own cases.
                if (objVar.Var.Length > 5 && objVar.Var.IndexOf("salrt") != -1 && objVar.Var != "salrtlst" && objVar.Var != "salrtgrp")
                {
                    iKey = Convert.ToInt32(objVar.Var.Substring(5, objVar.Var.Length - 5));
                    objVar.Var = objVar.Var.Substring(0, 5);
                    if (objVar.Params == null)
                    {
                        objVar.Params = new decimal[] { iKey };
                    }
                }

                string strAbbr = string.Empty;
                // A name starting with "srt" or "prt" that has exactly one parameter keeps the
                // rest of its name as strAbbr and is then handled as salrt or purrt. For example,
                // "srtabc" gives strAbbr "abc". strAbbr is only used in the ItemRates request and
                // the stored cache entry.
                if (objVar.Var.StartsWith("srt") && objVar.Params.Length == 1)
                {
                    strAbbr = objVar.Var.Substring(3);
                    objVar.Var = "salrt";
                }
                else if (objVar.Var.StartsWith("prt") && objVar.Params.Length == 1)
                {
                    strAbbr = objVar.Var.Substring(3);
                    objVar.Var = "purrt";
                }

                // Reserved words. A name that matches no case, and any case that ends in break,
                // falls through to the final return 0.
                switch (objVar.Var)
                {
                    // These are the reserved words(key words)
                    case "dt": return dtDate.Date;
                    // "dt" returns the header date control's value, and "ddt" returns the DueDate
                    // stored on the body row at iStructIndex. "td" returns today's date in the
                    // configured calendar type.
                    case "ddt": return (m_objTrans.BodyData[iStructIndex]).DueDate;
                    case "td": return new Date().GetToday(GlobalPref.CalType).Value;
                    // Column index fields such as m_iQtyCol are negative when the grid has no such
                    // column, and that gives 0. Any conversion failure is also caught and returned
                    // as 0.
                    case "qty":
                        try
                        {
                            if (m_iQtyCol >= 0)
                            {
                                return (Convert.ToDouble(grdBody[iRowIndex, m_iQtyCol]) * iSign);
                            }
                            else
                            {
                                return 0;
                            }
                        }
                        catch (Exception) { return 0; }
                    case "ut":
                        try
                        {
                            if (m_iUnitCol >= 0)
                            {
                                return (Convert.ToDouble(grdBody.GetValue(iRowIndex, m_iUnitCol)) * iSign);
                            }
                            else
                            {
                                return 0;
                            }
                        }
                        catch (Exception) { return 0; }
                    // "tqty" sums the quantity column over the edited rows. When a unit column
                    // exists, each row is scaled by its factor from m_lstUnitConversion, the entry
                    // whose ID equals the row index. For example, rows of 2 and 3 with factors 12
                    // and 1 give 27.
                    case "tqty":
                        try
                        {
                            double dQty = 0; double dAmount = 0;
                            if (m_iQtyCol >= 0)
                            {
                                for (int i = 0; i < grdBody.GetLastEditRowIndex(); i++)
                                {
                                    dAmount = Convert.ToDouble(grdBody[i, m_iQtyCol]) * iSign;
                                    if (m_iUnitCol > 0)
                                    {
                                        // A row without a conversion entry is counted at its
                                        // entered quantity.
                                        IdNamePair[] objPairs = m_lstUnitConversion.Where(p => p.ID == i).ToArray();

                                        if (objPairs.Length > 0)
                                        {
                                            dAmount = dAmount * Convert.ToDouble(objPairs[0].Tag);
                                        }
                                    }
                                    dQty += dAmount;
                                }

                                return dQty;
                            }
                            else
                            {
                                return 0;
                            }
                        }
                        catch (Exception) { return 0; }
                    // "ttqty" is the same signed total without any unit conversion. For example,
                    // rows of 2 and 3 give 5.
                    case "ttqty":
                        try
                        {
                            double dQty = 0; double dAmount = 0;
                            if (m_iQtyCol >= 0)
                            {
                                for (int i = 0; i < grdBody.GetLastEditRowIndex(); i++)
                                {
                                    dAmount = Convert.ToDouble(grdBody[i, m_iQtyCol]) * iSign;
                                    dQty += dAmount;
                                }

                                return dQty;
                            }
                            else
                            {
                                return 0;
                            }
                        }
                        catch (Exception) { return 0; }
                    case "rt":
                        try
                        {
                            if (m_iRateCol >= 0)
                            {
                                return (Convert.ToDouble(grdBody[iRowIndex, m_iRateCol]) * iSign);
                            }
                            else
                            {
                                return 0;
                            }
                        }
                        catch (Exception) { return 0; }
                    case "gr":
                        try
                        {
                            if (m_iGrossCol >= 0)
                            {
                                return (Convert.ToDouble(grdBody[iRowIndex, m_iGrossCol]) * iSign);
                            }
                            else
                            {
                                return 0;
                            }
                        }
                        catch (Exception) { return 0; }
                    // "tgr" totals the gross column over the edited rows and does not apply the
                    // sign. The sum is built in decimal and returned as a double.
                    case "tgr":
                        try
                        {
                            if (m_iGrossCol >= 0)
                            {
                                Int32 iLastEditRowIndex = grdBody.GetLastEditRowIndex();
                                decimal dVal = 0;
                                _AuthStatus iAuthStatus = _AuthStatus.Pending;
                                for (int i = 0; i < iLastEditRowIndex; i++)
                                {
                                    // Column 0 of a grid row holds the body id that is matched
                                    // against m_lstLoadedData. Rows with no loaded entry are
                                    // always included in the total.
                                    var objLds = m_lstLoadedData.Where(p => p.BodyId == Convert.ToInt32(grdBody[i, 0])).ToArray();
                                    if (objLds.Length > 0)
                                    {
                                        iAuthStatus = objLds[0].AuthStatus;

                                        // A loaded row flagged SuspendFA whose auth status is
                                        // still pending is left out of the total.
                                        if (objLds[0].Flags.SuspendFA && iAuthStatus == _AuthStatus.Pending)
                                        {
                                            continue;
                                        }
                                    }
                                    dVal += Convert.ToDecimal(grdBody[i, m_iGrossCol]);
                                }
                                return Convert.ToDouble(dVal);
                            }
                            else
                            {
                                return 0;
                            }
                        }
                        catch (Exception)
                        {
                            return 0;
                        }
                    case "qtya":
                        try
                        {
                            if (m_iAltQtyCol >= 0)
                            {
                                return (Convert.ToDouble(grdBody[iRowIndex, m_iAltQtyCol]) * iSign);
                            }
                            else
                            {
                                return 0;
                            }
                        }
                        catch (Exception) { return 0; }
                    // The stock cases share one pattern. The item id comes from the item column,
                    // or is 0 without one. The transaction id is taken from m_lstLoadedData only
                    // for rows that have a positive body id. The batch id comes from the
                    // m_lstInvBatches entry whose ID is the row index.
                    case "stkv":
                        {
                            Int32 iItem = 0;

                            if (m_iItemCol > 0)
                            {
                                iItem = Convert.ToInt32(grdBody.GetValue(iRowIndex, m_iItemCol));
                            }

                            Int32 iBodyId = Convert.ToInt32(grdBody[iRowIndex, 0]);
                            Int64 lTransactionId = 0;
                            decimal lTransQty = 0;
                            if (iBodyId > 0 && m_lstLoadedData.Count > 0)
                            {
                                var objLds = m_lstLoadedData.Where(p => p.BodyId == iBodyId).ToArray();
                                if (objLds.Length > 0)
                                {
                                    lTransactionId = objLds[0].transactionId;
                                }
                            }

                            // The BatchData held in the entry's Tag supplies the batch id. With no
                            // entry, 0 is sent.
                            var iBatch = m_lstInvBatches.Where(p => p.ID == iRowIndex).ToArray();

                            Int64 iBatchId = 0;
                            if (iBatch.Length > 0)
                            {
                                iBatchId = (iBatch[0].Tag as BatchData).BatchId;
                            }

                            // StockAndValueByCode is called with its flag false, the row's
                            // inventory and FA tag values, and a transaction quantity of 0. Only
                            // the Value of the returned StockData is used, and the sign is not
                            // applied.
                            return ((StockData)Connection.CallServeRequest(ServiceType.Transactions,
                                new object[] { TransMethods.StockAndValueByCode, iItem, dtDate.Date,
                  false, GetTagValue(iRowIndex, GlobalPref.Pref.InvTag, true), GetTagValue(iRowIndex, GlobalPref.Pref.FATag, true),
                  lTransactionId, lTransQty, iBatchId }).ReturnData).Value;
                        }
                    // "stkq" asks SingleStockByCode for the item, date, inventory tag, transaction
                    // id and batch id. Its ReturnData is unboxed to decimal.
                    case "stkq":
                        {
                            Int32 iItem = 0;

                            if (m_iItemCol > 0)
                            {
                                iItem = Convert.ToInt32(grdBody.GetValue(iRowIndex, m_iItemCol));
                            }

                            Int32 iBodyId = Convert.ToInt32(grdBody[iRowIndex, 0]);
                            Int64 lTransactionId = 0;

                            if (iBodyId > 0 && m_lstLoadedData.Count > 0)
                            {
                                var objLds = m_lstLoadedData.Where(p => p.BodyId == iBodyId).ToArray();

                                if (objLds.Length > 0)
                                {
                                    lTransactionId = objLds[0].transactionId;
                                }
                            }

                            var iBatch = m_lstInvBatches.Where(p => p.ID == iRowIndex).ToArray();

                            Int64 iBatchId = 0;
                            if (iBatch.Length > 0)
                            {
                                iBatchId = (iBatch[0].Tag as BatchData).BatchId;
                            }

                            int iInvTag = 0;

                            // A single parameter overrides the inventory tag value. For example,
                            // stkq with Params [5] uses 5 instead of the row's tag value.
                            if (objVar.Params != null && objVar.Params.Length == 1)
                            {
                                iInvTag = Convert.ToInt32(objVar.Params[0]);
                            }
                            else
                            {
                                iInvTag = GetTagValue(iRowIndex, GlobalPref.Pref.InvTag, true);
                            }

                            return (decimal)Connection.CallServeRequest(ServiceType.Transactions,
                                new object[] { TransMethods.SingleStockByCode, iItem, dtDate.Date,
                iInvTag, lTransactionId, iBatchId }).ReturnData;
                        }
                    // "stkc" gathers the same inputs as stkv but calls StockForCost and returns
                    // the decimal result directly.
                    case "stkc":
                        {
                            Int32 iItem = 0;

                            if (m_iItemCol > 0)
                            {
                                iItem = Convert.ToInt32(grdBody.GetValue(iRowIndex, m_iItemCol));
                            }

                            Int32 iBodyId = Convert.ToInt32(grdBody[iRowIndex, 0]);
                            Int64 lTransactionId = 0;
                            decimal lTransQty = 0;

                            if (iBodyId > 0 && m_lstLoadedData.Count > 0)
                            {
                                var objLds = m_lstLoadedData.Where(p => p.BodyId == iBodyId).ToArray();

                                if (objLds.Length > 0)
                                {
                                    lTransactionId = objLds[0].transactionId;
                                }
                            }

                            var iBatch = m_lstInvBatches.Where(p => p.ID == iRowIndex).ToArray();

                            Int64 iBatchId = 0;
                            if (iBatch.Length > 0)
                            {
                                iBatchId = (iBatch[0].Tag as BatchData).BatchId;
                            }

                            return (decimal)Connection.CallServeRequest(ServiceType.Transactions,
                                new object[] { TransMethods.StockForCost, iItem, dtDate.Date,
                  false, GetTagValue(iRowIndex, GlobalPref.Pref.InvTag, true), GetTagValue(iRowIndex, GlobalPref.Pref.FATag, true),
                  lTransactionId, lTransQty, iBatchId }).ReturnData;
                        }
                    // "rstk" asks RateStock for the item on the header date, with the inventory
                    // tag taken from a single parameter or from the row.
                    case "rstk":
                        {
                            Int32 iItem = 0;

                            if (m_iItemCol > 0)
                            {
                                iItem = Convert.ToInt32(grdBody.GetValue(iRowIndex, m_iItemCol));
                            }

                            int iInvTag = 0;

                            if (objVar.Params != null && objVar.Params.Length == 1)
                            {
                                iInvTag = Convert.ToInt32(objVar.Params[0]);
                            }
                            else
                            {
                                iInvTag = GetTagValue(iRowIndex, GlobalPref.Pref.InvTag, true);
                            }

                            return (decimal)Connection.CallServeRequest(ServiceType.Transactions,
                                new object[] { TransMethods.RateStock, iItem, dtDate.Date, iInvTag }).ReturnData;
                        }
                    // "accbal" uses the header code when it is positive, otherwise the row's body
                    // Code. It asks for that account's closing balance as of today under the row's
                    // FA tag value.
                    case "accbal":
                        {
                            Int32 iAccKey = 0;

                            if (m_iHeaderCode > 0)
                            {
                                iAccKey = m_iHeaderCode;
                            }
                            else if (m_objTrans.BodyData != null && m_objTrans.BodyData.Length > iStructIndex)
                            {
                                iAccKey = m_objTrans.BodyData[iStructIndex].Code;
                            }

                            var iFATag = GetTagValue(iRowIndex, GlobalPref.Pref.FATag, true);

                            return (decimal)Connection.CallServeRequest(ServiceType.Transactions,
                                new object[] { TransMethods.AccountBalance, iAccKey, new Date().GetToday(GlobalPref.CalType).Value, iFATag,
                  BalanceType._Closing }).ReturnData;
                        }
                    // "acc2bal" works like accbal but takes the account from the header book
                    // number or the row's Book.
                    case "acc2bal":
                        {
                            Int32 iAccKey = 0;

                            if (m_iHeaderBookNo > 0)
                            {
                                iAccKey = m_iHeaderBookNo;
                            }
                            else if (m_objTrans.BodyData != null && m_objTrans.BodyData.Length > iStructIndex)
                            {
                                iAccKey = m_objTrans.BodyData[iStructIndex].Book;
                            }

                            var iFATag = GetTagValue(iRowIndex, GlobalPref.Pref.FATag, true);

                            return (decimal)Connection.CallServeRequest(ServiceType.Transactions,
                                new object[] { TransMethods.AccountBalance, iAccKey, new Date().GetToday(GlobalPref.CalType).Value, iFATag,
                  BalanceType._Closing }).ReturnData;
                        }
                    // "accbalo" and "acc2balo" repeat accbal and acc2bal but send an FA tag of 0
                    // instead of the row's value.
                    case "accbalo":
                        {
                            var iAccKey = 0;

                            if (m_iHeaderCode > 0)
                            {
                                iAccKey = m_iHeaderCode;
                            }
                            else if (m_objTrans.BodyData != null && m_objTrans.BodyData.Length > iStructIndex)
                            {
                                iAccKey = m_objTrans.BodyData[iStructIndex].Code;
                            }

                            var iFATag = 0;

                            return (decimal)Connection.CallServeRequest(ServiceType.Transactions,
                                new object[] { TransMethods.AccountBalance, iAccKey, new Date().GetToday(GlobalPref.CalType).Value, iFATag,
                    BalanceType._Closing }).ReturnData;
                        }
                    case "acc2balo":
                        {
                            var iAccKey = 0;

                            if (m_iHeaderBookNo > 0)
                            {
                                iAccKey = m_iHeaderBookNo;
                            }
                            else if (m_objTrans.BodyData != null && m_objTrans.BodyData.Length > iStructIndex)
                            {
                                iAccKey = m_objTrans.BodyData[iStructIndex].Book;
                            }

                            var iFATag = 0;

                            return (decimal)Connection.CallServeRequest(ServiceType.Transactions,
                                new object[] { TransMethods.AccountBalance, iAccKey, new Date().GetToday(GlobalPref.CalType).Value, iFATag,
                    BalanceType._Closing }).ReturnData;
                        }
                    // "clr" asks CashBankBalance for the book account, using the FA tag from a
                    // single parameter or from the row, and today's date.
                    case "clr":
                        {
                            Int32 iAccKey = 0;

                            if (m_iHeaderBookNo > 0)
                            {
                                iAccKey = m_iHeaderBookNo;
                            }
                            else if (m_objTrans.BodyData != null && m_objTrans.BodyData.Length > iStructIndex)
                            {
                                iAccKey = m_objTrans.BodyData[iStructIndex].Book;
                            }

                            Int32 iFATag = 0;

                            if (objVar.Params != null && objVar.Params.Length == 1)
                            {
                                iFATag = Convert.ToInt32(objVar.Params[0]);
                            }
                            else
                            {
                                iFATag = GetTagValue(iRowIndex, GlobalPref.Pref.FATag, true);
                            }

                            return (decimal)Connection.CallServeRequest(ServiceType.Transactions,
                                new object[] { TransMethods.CashBankBalance, iAccKey, iFATag,
                    new Date().GetToday(GlobalPref.CalType).Value}).ReturnData;
                        }
                    // "prod" returns the row's item id as an unsigned int, or 0 when the grid has
                    // no item column.
                    case "prod":
                        {
                            if (m_iItemCol > 0)
                            {
                                return Convert.ToInt32(grdBody.GetValue(iRowIndex, m_iItemCol));
                            }
                            else
                            {
                                return 0;
                            }
                        }
                    // "acc" reads the selection of the header AccountBook field with FieldId 3,
                    // and "acc2" the one with FieldId 4. The first matching field returns its id,
                    // even when that id is 0.
                    case "acc":
                    case "acc2":
                        {
                            var objAccFlds = m_lstHeaderFields.Where(p => p.DataTypeId == (int)FDataType.AccountBook).ToArray();

                            if (objAccFlds.Length > 0)
                            {
                                for (int i = 0; i < objAccFlds.Length; i++)
                                {
                                    var iAccVal = (objAccFlds[i].Control as FControls.FOptionControl).SelectedID;
                                    if (objVar.Var == "acc" && objAccFlds[i].FieldId == 3)
                                    {
                                        return iAccVal;
                                    }
                                    else if (objVar.Var == "acc2" && objAccFlds[i].FieldId == 4)
                                    {
                                        return iAccVal;
                                    }
                                }
                            }

                            // Without a matching header field, the value falls back to the row's
                            // code or book column. If neither exists, the case breaks and the
                            // method returns 0.
                            if (objVar.Var == "acc" && m_iCodeCol >= 0)
                            {
                                return Convert.ToInt32(grdBody.GetValue(iRowIndex, m_iCodeCol));
                            }
                            else if (objVar.Var == "acc2" && m_iBookCol >= 0)
                            {
                                return Convert.ToInt32(grdBody.GetValue(iRowIndex, m_iBookCol));
                            }

                            break;
                        }
                    // "accname" and "acc2name" find the same account id as acc and acc2, but
                    // scanning continues and the last matching header field wins.
                    case "accname":
                    case "acc2name":
                        {
                            var iAccVal = 0;

                            var objAccFlds = m_lstHeaderFields.Where(p => p.DataTypeId == (int)FDataType.AccountBook).ToArray();
                            if (objAccFlds.Length > 0)
                            {
                                for (int i = 0; i < objAccFlds.Length; i++)
                                {
                                    var iSelVal = (objAccFlds[i].Control as FControls.FOptionControl).SelectedID;
                                    if (objVar.Var == "accname" && objAccFlds[i].FieldId == 3)
                                    {
                                        iAccVal = iSelVal;
                                    }
                                    else if (objVar.Var == "acc2name" && objAccFlds[i].FieldId == 4)
                                    {
                                        iAccVal = iSelVal;
                                    }
                                }
                            }

                            // A selection of zero or less falls back to the grid code or book
                            // column of the row.
                            if (iAccVal <= 0)
                            {
                                if (objVar.Var == "accname" && m_iCodeCol >= 0)
                                {
                                    iAccVal = Convert.ToInt32(grdBody.GetValue(iRowIndex, m_iCodeCol));
                                }
                                if (objVar.Var == "acc2name" && m_iBookCol >= 0)
                                {
                                    iAccVal = Convert.ToInt32(grdBody.GetValue(iRowIndex, m_iBookCol));
                                }
                            }

                            // A positive id is turned into a name through GetNameOrAbbrForTag,
                            // with type 1 and the current language. No id or a null response gives
                            // an empty string.
                            if (iAccVal > 0)
                            {
                                var objResponse = GlobalPref.CallServeRequest(TransMethods.GetNameOrAbbrForTag, 1, iAccVal, GlobalPref.LanguageId);

                                if (objResponse != null)
                                {
                                    return Convert.ToString(objResponse.ReturnData);
                                }
                            }

                            return string.Empty;
                        }
                    case "grpa":
                        {
                            var iGrpStCol = objVar.Params.Length;

                            break;
                        }
                    case "grpp":
                        {
                            var iGrpStCol = objVar.Params.Length;

                            break;
                        }
                    // "exrt" returns m_dExchangeRate when a header field with FieldId 10 exists.
                    case "exrt":
                        {
                            var objFlds = m_lstHeaderFields.Where(p => p.FieldId == 10).ToArray();
                            if (objFlds.Length > 0)
                            {
                                return Convert.ToDouble(m_dExchangeRate);
                            }
                            else
                            {
                                // Otherwise it uses the row's rate from m_lstCurrencyExchange,
                                // matched on ID equal to the row index. With no entry it falls
                                // back to 1, so multiplying by the result leaves amounts
                                // unchanged.
                                var objLExrs = m_lstCurrencyExchange.Where(p => p.ID == iRowIndex).ToArray();
                                if (objLExrs.Length > 0)
                                {
                                    return Convert.ToDouble(objLExrs[0].Tag);
                                }
                                else
                                {
                                    return 1;
                                }
                            }
                        }
                    // "lexrt" returns the LocalExchangeRate stored on the body row, or 0 when that
                    // row is missing.
                    case "lexrt":
                        {
                            if (m_objTrans.BodyData != null && m_objTrans.BodyData.Length > iStructIndex)
                            {
                                return m_objTrans.BodyData[iStructIndex].LocalExchangeRate;
                            }
                            else
                            {
                                return 0;
                            }
                        }
                    case "trt":
                        {
                            return 0;
                        }
                    // The batch cases read from the BatchData of the row's m_lstInvBatches entry,
                    // and a row without an entry gives 0. "bnum" returns the batch number.
                    case "bnum":
                        {
                            var iBatch = m_lstInvBatches.Where(p => p.ID == iRowIndex).ToArray();
                            if (iBatch.Length > 0)
                            {
                                return (iBatch[0].Tag as BatchData).BatchNo;
                            }
                            else
                            {
                                return 0;
                            }
                        }
                    // "btexp" and "btmfg" return the stored expiry or manufacturing date's Value.
                    // "btval1" and "btval2" return the batch's Value1 and Value2.
                    case "btexp":
                        {
                            var iBatch = m_lstInvBatches.Where(p => p.ID == iRowIndex).ToArray();
                            if (iBatch.Length > 0)
                            {
                                return (iBatch[0].Tag as BatchData).ExpDate.Value;
                            }
                            else
                            {
                                return 0;
                            }
                        }
                    // "btrt" prefers a non-empty batch rate typed into the grid's batch rate
                    // column.
                    case "btrt":
                        {
                            if (m_iBatchRateCol > 0)
                            {
                                var iTmpVal = grdBody.GetText(iRowIndex, m_iBatchRateCol);

                                // A null cell returns 0 at once, while an empty string falls
                                // through to the rate stored with the batch data.
                                if (iTmpVal == null)
                                {
                                    return 0;
                                }
                                else if (!string.IsNullOrEmpty(iTmpVal.ToString()))
                                {
                                    return Convert.ToDouble(iTmpVal);
                                }
                            }

                            var iBatch = m_lstInvBatches.Where(p => p.ID == iRowIndex).ToArray();
                            if (iBatch.Length > 0)
                            {
                                return (iBatch[0].Tag as BatchData).BatchRate;
                            }
                            else
                            {
                                return 0;
                            }
                        }
                    case "btval1":
                        {

                            var iBatch = m_lstInvBatches.Where(p => p.ID == iRowIndex).ToArray();
                            if (iBatch.Length > 0)
                            {
                                return (iBatch[0].Tag as BatchData).Value1;
                            }
                            else
                            {
                                return 0;
                            }
                        }
                    case "btval2":
                        {
                            var iBatch = m_lstInvBatches.Where(p => p.ID == iRowIndex).ToArray();
                            if (iBatch.Length > 0)
                            {
                                return (iBatch[0].Tag as BatchData).Value2;
                            }
                            else
                            {
                                return 0;
                            }
                        }
                    case "btmfg":
                        {
                            var iBatch = m_lstInvBatches.Where(p => p.ID == iRowIndex).ToArray();
                            if (iBatch.Length > 0)
                            {
                                return (iBatch[0].Tag as BatchData).MfgDate.Value;
                            }
                            else
                            {
                                return 0;
                            }
                        }
                    // "uncrt" is the absolute ratio of base quantity to entered quantity. For
                    // example, a base quantity of 24 for 2 entered gives 12.
                    case "uncrt":
                        {
                            if (m_objTrans.BodyData != null && m_objTrans.BodyData.Length > iStructIndex
                            && m_objTrans.BodyData[iStructIndex].Sales != null)
                            {
                                return (double)Math.Abs(m_objTrans.BodyData[iStructIndex].Sales.BaseQuantity / m_objTrans.BodyData[iStructIndex].Sales.Quantity);
                            }
                            else
                            {
                                return 0;
                            }
                        }
                    // "qtyb" returns the absolute base quantity of the row's sales data, or 0 when
                    // the row or its sales data is missing.
                    case "qtyb":
                        {
                            if (m_objTrans.BodyData != null && m_objTrans.BodyData.Length > iStructIndex
                            && m_objTrans.BodyData[iStructIndex].Sales != null)
                            {
                                return (double)Math.Abs(m_objTrans.BodyData[iStructIndex].Sales.BaseQuantity);
                            }
                            else
                            {
                                return 0;
                            }
                        }
                    // "crn" returns GetCurrencyId for the row, and the same helper also feeds the
                    // rate requests below.
                    case "crn":
                        {
                            return GetCurrencyId(iRowIndex);
                        }
                    // "invtag" and "fatag" return the preference values themselves, not the row's
                    // tag values.
                    case "invtag": { return GlobalPref.Pref.InvTag; }
                    case "fatag": { return GlobalPref.Pref.FATag; }
                    // "tgval" returns the row's value for the tag type given as its single
                    // parameter. Any other parameter count gives 0.
                    case "tgval":
                        {
                            if (objVar.Params.Length != 1)
                            {
                                return 0;
                            }

                            return GetTagValue(iRowIndex, Convert.ToInt32(objVar.Params[0]), true);
                        }
                    // "net" returns the absolute value of Amounts[1] for the row.
                    case "net":
                        {
                            if (m_objTrans.BodyData != null && m_objTrans.BodyData.Length > iStructIndex)
                            {
                                return (double)Math.Abs(m_objTrans.BodyData[iStructIndex].Amounts[1]);
                            }
                            else
                            {
                                return 0;
                            }
                        }
                    // "tnet" sums Amounts[1] over every body row that shares row 0's Book and
                    // returns the absolute total. For example, 100 and -30 in that book give 70.
                    case "tnet":
                        {
                            if (m_objTrans.BodyData != null && m_objTrans.BodyData.Length > iRowIndex)
                            {
                                decimal dNet = 0;

                                for (int iLoop = 0; iLoop < m_objTrans.BodyData.Length; iLoop++)
                                {
                                    if (m_objTrans.BodyData[iLoop].Book == m_objTrans.BodyData[0].Book)
                                    {
                                        dNet += m_objTrans.BodyData[iLoop].Amounts[1];
                                    }
                                }

                                return (double)Math.Abs(dNet);
                            }
                            else
                            {
                                return 0;
                            }
                        }
                    // "tneto" is the same book-filtered total built from OriginalAmounts instead.
                    case "tneto":
                        {
                            if (m_objTrans.BodyData != null && m_objTrans.BodyData.Length > iRowIndex)
                            {
                                decimal dNet = 0;

                                for (int iLoop = 0; iLoop < m_objTrans.BodyData.Length; iLoop++)
                                {
                                    if (m_objTrans.BodyData[iLoop].Book == m_objTrans.BodyData[0].Book)
                                    {
                                        dNet += m_objTrans.BodyData[iLoop].OriginalAmounts[1];
                                    }
                                }

                                return (double)Math.Abs(dNet);
                            }
                            else
                            {
                                return 0;
                            }
                        }
                    // "amt" reads the amount column as a positive value. Without an amount column
                    // it reads the debit column, negated. For example, a debit of 50 gives -50.
                    case "amt":
                        {
                            double iAmt = 0.0;
                            object objAmt = null;
                            if (m_iAmountCol > 0)
                            {
                                objAmt = grdBody.GetText(iRowIndex, m_iAmountCol);
                                if (objAmt != null)
                                {
                                    iAmt = (double)Math.Abs(Convert.ToDouble(objAmt));
                                }
                            }
                            else if (m_iDebitCol > 0)
                            {
                                objAmt = grdBody.GetText(iRowIndex, m_iDebitCol);
                                if (objAmt != null)
                                {
                                    iAmt = (double)Math.Abs(Convert.ToDouble(objAmt)) * -1;
                                }
                            }

                            // If the result is still zero, the credit column is read as a positive
                            // value. For example, an empty debit and a credit of 30 give 30. The
                            // variable's own sign is not applied here.
                            if (iAmt == 0)
                            {
                                if (m_iCreditCol > 0)
                                {
                                    objAmt = grdBody.GetText(iRowIndex, m_iCreditCol);
                                    if (objAmt != null)
                                    {
                                        iAmt = (double)Math.Abs(Convert.ToDouble(objAmt));
                                    }
                                }
                            }
                            return iAmt;
                        }
                    // "neto" returns the absolute value of OriginalAmounts[1] for the row.
                    case "neto":
                        {
                            if (m_objTrans.BodyData != null && m_objTrans.BodyData.Length > iStructIndex)
                            {
                                return (double)Math.Abs(m_objTrans.BodyData[iStructIndex].OriginalAmounts[1]);
                            }
                            else
                            {
                                return 0;
                            }
                        }
                    // The rate cases price an item through the CoreMasters ItemRates request.
                    // Names longer than five characters, the grp forms, are priced by group.
                    case "salrt":
                    case "purrt":
                    case "salrtgrp":
                    case "purrtgrp":
                        {
                            // Only five parameters or one are accepted. Any other count, and any
                            // exception, which is traced, gives 0.
                            if (objVar.Params.Length == 5 || objVar.Params.Length == 1)
                            {
                                try
                                {
                                    // dQty is 0 when there is no quantity column. It is part of
                                    // both the cache key and the request.
                                    var dQty = m_iQtyCol <= 0 ? 0 : Convert.ToDecimal(grdBody[iRowIndex, m_iQtyCol]);

                                    int iProd = 0, iDate = 0, iCust = 0, iTag = 0;
                                    int[] arrVal = new int[1];
                                    int iCurrencyId = 0;
                                    bool bPurchase = objVar.Var.StartsWith("p");

                                    // With five parameters, the product, date, customer, tag and
                                    // value are all taken from the parameters.
                                    if (objVar.Params.Length == 5)
                                    {
                                        iProd = Convert.ToInt32(objVar.Params[0]);
                                        iDate = Convert.ToInt32(objVar.Params[1]);
                                        iCust = Convert.ToInt32(objVar.Params[2]);
                                        iTag = Convert.ToInt32(objVar.Params[3]);
                                        arrVal[0] = Convert.ToInt32(objVar.Params[4]);
                                    }
                                    else
                                    {
                                        // With one parameter, the product comes from the row and
                                        // the date from the header. The parameter becomes
                                        // arrVal[0].
                                        iProd = grdBody.GetValue(iRowIndex, m_iItemCol);
                                        iDate = dtDate.Date;

                                        var objF = m_lstHeaderFields.Where(p => p.DataTypeId == (int)FDataType.AccountBook).ToArray();

                                        if (objF.Length > 0)
                                        {
                                            for (int i = 0; i < objF.Length; i++)
                                            {
                                                // The loop stops at the field with FieldId 4.
                                                // Without one, the last AccountBook field's
                                                // selection remains in iCust.
                                                iCust = (objF[i].Control as FControls.FOptionControl).SelectedID;
                                                if (objF[i].FieldId == 4) { break; }
                                            }
                                        }

                                        if (iCust == 0 && m_iBookCol >= 0)
                                        {
                                            iCust = Convert.ToInt32(grdBody.GetValue(iRowIndex, m_iBookCol));
                                        }

                                        // The tag type comes from the inventory voucher preference
                                        // for the purchase or sales segment, chosen by the name's
                                        // first letter, and is resolved for this row.
                                        iTag = GetTagValue(iRowIndex, Preference.GetValue(GlobalPref.Preferences,
                                            PreferenceCategories.InventoryVoucher, bPurchase ? (int)IVPref.SegmentForPurchase : (int)IVPref.SegmentForSales), true);

                                        arrVal[0] = Convert.ToInt32(objVar.Params[0]);
                                    }

                                    int iUnit = 0;
                                    if (m_iUnitCol > 0)
                                    {
                                        iUnit = grdBody.GetValue(iRowIndex, m_iUnitCol);
                                    }

                                    iCurrencyId = Convert.ToInt32(GetCurrencyId(iRowIndex));

                                    // The numeric key was already stripped from names such as
                                    // "salrt12", so only "salrtgrp" and "purrtgrp" are longer than
                                    // five characters here.
                                    bool bChkGroup = objVar.Var.Length > 5;
                                    // m_lstRatesParam caches unsigned rates keyed on every request
                                    // input except strAbbr. A hit returns the stored rate with the
                                    // sign applied.
                                    var objLRTs = m_lstRatesParam.Where(p => p.iDate == iDate && p.iProd == iProd && p.iCust == iCust
                                        && p.iTag == iTag && p.bPurchase == bPurchase && p.iCurrencyId == iCurrencyId && p.iUnit == iUnit
                                        && p.dQty == dQty && p.bChkInGroup == bChkGroup && p.Val == arrVal[0]).ToArray();

                                    if (objLRTs.Length > 0)
                                    {
                                        return objLRTs[0].Rate * iSign;
                                    }
                                    else
                                    {
                                        // Only the first element of the returned rate array is
                                        // used and cached.
                                        decimal[] arrRates = (decimal[])Connection.CallServeRequest
                    (ServiceType.CoreMasters, new object[] { CoreMastersMethods.ItemRates, iCust, iProd, iTag, iDate,
                     iCurrencyId, iUnit, dQty, arrVal, bPurchase, bChkGroup ? RateType.Group : RateType.Rate, strAbbr }).ReturnData;

                                        m_lstRatesParam.Add(new RatesParam()
                                        {
                                            iCust = iCust,
                                            iProd = iProd,
                                            iTag = iTag,
                                            iDate = iDate,
                                            iCurrencyId = iCurrencyId,
                                            iUnit = iUnit,
                                            dQty = dQty,
                                            Val = arrVal[0],
                                            bPurchase = bPurchase,
                                            bChkInGroup = bChkGroup,
                                            Rate = (double)arrRates[0],
                                            Abbr = strAbbr
                                        });

                                        return (double)arrRates[0] * iSign;
                                    }
                                }
                                catch (Exception ex) { General.TraceError(ex.Message); }
                            }

                            return 0;
                        }
                    // The list-rate cases take either no parameters, in which case the item,
                    // customer and inventory tag come from the row and the header, or exactly
                    // three explicit ones. Any other count gives 0.
                    case "salrtlst":
                    case "purrtlst":
                        {
                            if (objVar.Params == null || objVar.Params.Length == 3)
                            {
                                int iItem = 0;
                                int iCust = 0;
                                int iTag = 0;

                                // Here the customer comes only from the header field with FieldId
                                // 4, falling back to the book column when that is zero.
                                if (objVar.Params == null)
                                {
                                    iItem = grdBody.GetValue(iRowIndex, m_iItemCol);

                                    var objF = m_lstHeaderFields.Where(p => p.DataTypeId == (int)FDataType.AccountBook).ToArray();

                                    if (objF.Length > 0)
                                    {
                                        for (int i = 0; i < objF.Length; i++)
                                        {
                                            if (objF[i].FieldId == 4)
                                            {
                                                iCust = (objF[i].Control as FControls.FOptionControl).SelectedID;
                                                break;
                                            }
                                        }
                                    }

                                    if (iCust == 0 && m_iBookCol >= 0)
                                    {
                                        iCust = Convert.ToInt32(grdBody.GetValue(iRowIndex, m_iBookCol));
                                    }

                                    iTag = GetTagValue(iRowIndex, GlobalPref.Pref.InvTag, true);
                                }
                                else
                                {
                                    iItem = Convert.ToInt32(objVar.Params[0]);
                                    iCust = Convert.ToInt32(objVar.Params[1]);
                                    iTag = Convert.ToInt32(objVar.Params[2]);
                                }

                                try
                                {
                                    // The rate is rounded with m_dGeneralRoundOff and
                                    // m_iRoundingType, then signed. A name starting with "s" sends
                                    // true for the sales flag.
                                    return FConvert.RoundOff(Convert.ToDecimal(GlobalPref.CallServeRequest(TransMethods.ItemRateList, iItem, iTag, iCust,
                     objVar.Var.StartsWith("s")).ReturnData), m_dGeneralRoundOff, (Focus.Common.DataStructs.RoundingType)(int)m_iRoundingType) * iSign;
                                }
                                catch (Exception ex)
                                {
                                    General.TraceError(ex.Message);
                                }
                            }

                            return 0;
                        }

                    // The rtstk family returns the internal stock rate. Saved rows also send their
                    // loaded quantity with the transaction id.
                    case "rtstk":
                    case "rtstklst":
                    case "rtstknr":
                        {
                            var iItem = 0;
                            if (m_iItemCol > 0)
                            {
                                iItem = Convert.ToInt32(grdBody.GetValue(iRowIndex, m_iItemCol));
                            }

                            // dTransClBalQty stays 0 unless the valuation method checked below
                            // needs it.
                            var iBodyId = Convert.ToInt32(grdBody[iRowIndex, 0]);
                            Int64 lTransactionId = 0;
                            decimal dTransQty = 0;
                            decimal dTransClBalQty = 0;
                            if (iBodyId > 0 && m_lstLoadedData.Count > 0)
                            {
                                var objLds = m_lstLoadedData.Where(p => p.BodyId == iBodyId).ToArray();
                                if (objLds.Length > 0)
                                {
                                    lTransactionId = objLds[0].transactionId;
                                    dTransQty = objLds[0].Quantity;
                                }
                            }

                            var iBatch = m_lstInvBatches.Where(p => p.ID == iRowIndex).ToArray();
                            Int64 iBatchId = 0;
                            if (iBatch.Length > 0)
                            {
                                iBatchId = (iBatch[0].Tag as BatchData).BatchId;
                            }

                            var iInvTag = 0;
                            if (objVar.Params != null && objVar.Params.Length > 0)
                            {
                                iInvTag = Convert.ToInt32(objVar.Params[0]);
                            }
                            else
                            {
                                iInvTag = GetTagValue(iRowIndex, GlobalPref.Pref.InvTag, true);
                            }

                            // The valuation method is read from the item's "iValuationMethod"
                            // mandatory value, defaulting to Inward when none is returned.
                            var iVM = ValuationMethod.Inward;
                            var objVM = grdBody.GetMandatoryValues("Item", iRowIndex, "iValuationMethod", 0);

                            if (objVM != null)
                            {
                                iVM = (ValuationMethod)Convert.ToByte(objVM);
                            }

                            // For OutwardByPO, AverageCost and AverageCostWithTag, the row's
                            // absolute base quantity is sent as dTransClBalQty.
                            if (iVM == ValuationMethod.OutwardByPO ||
                                iVM == ValuationMethod.AverageCost || iVM == ValuationMethod.AverageCostWithTag)
                            {
                                if (m_objTrans.BodyData != null && m_objTrans.BodyData.Length > iStructIndex
                                && m_objTrans.BodyData[iStructIndex].Sales != null)
                                {
                                    dTransClBalQty = Math.Abs(m_objTrans.BodyData[iStructIndex].Sales.BaseQuantity);
                                }
                            }

                            // m_lstItemRates is only consulted for valuation methods other than
                            // these three and StockStatement. So those four methods always go to
                            // the server.
                            if (iVM != ValuationMethod.StockStatement &&
                                iVM != ValuationMethod.OutwardByPO && iVM != ValuationMethod.AverageCost && iVM != ValuationMethod.AverageCostWithTag)
                            {
                                var objLRTs = m_lstItemRates.Where(p => p.Item == iItem && p.InvTag == iInvTag
                                    && p.Date == dtDate.Date && p.Variable == objVar.Var).ToArray();

                                if (objLRTs.Length > 0)
                                {
                                    return objLRTs[0].Rate * iSign;
                                }
                            }

                            // StockAndValueByCode is called with its flag true, and the Internal
                            // value of the returned StockData is used.
                            var dRetVal = Convert.ToDecimal(((StockData)Connection.CallServeRequest(ServiceType.Transactions,
                              new object[] { TransMethods.StockAndValueByCode, iItem, dtDate.Date, true, iInvTag, GetTagValue(iRowIndex,
                 GlobalPref.Pref.FATag, true), lTransactionId, dTransQty, iBatchId, false, dTransClBalQty }).ReturnData).Internal);

                            // "rtstknr" skips rounding. Because Variable is part of the cache key,
                            // rtstk and rtstknr for the same item keep separate entries.
                            if (objVar.Var != "rtstknr")
                            {
                                dRetVal = FConvert.RoundOff(dRetVal, m_dGeneralRoundOff, (Focus.Common.DataStructs.RoundingType)(int)m_iRoundingType);
                            }

                            // Stock-statement rates are never cached. The other valuation methods
                            // are cached per item, tag, date and variable, without the sign, which
                            // is applied on return.
                            if (iVM != ValuationMethod.StockStatement)
                            {
                                m_lstItemRates.Add(new ItemRates()
                                {
                                    Item = iItem,
                                    InvTag = iInvTag,
                                    Date = dtDate.Date,
                                    Variable = objVar.Var,
                                    Rate = Convert.ToDecimal(dRetVal)
                                });
                            }

                            return dRetVal * iSign;
                        }
                    // "prl" asks the Masters IItemValuation request for the item and the row's
                    // inventory tag value, and signs the result.
                    case "prl":
                        {
                            int iItem = 0;

                            if (m_iItemCol > 0)
                            {
                                iItem = Convert.ToInt32(grdBody.GetValue(iRowIndex, m_iItemCol));
                            }

                            return Convert.ToDouble(Connection.CallServeRequest(ServiceType.Masters, new object[] {
            MastersMethods.IItemValuation, iItem, GetTagValue(iRowIndex, GlobalPref.Pref.InvTag, true) }).ReturnData) * iSign;
                        }
                    // "uv0" to "uv4" return the matching GlobalPref.UserVals entry, signed.
                    case "uv0": { return GlobalPref.UserVals[0] * iSign; }
                    case "uv1": { return GlobalPref.UserVals[1] * iSign; }
                    case "uv2": { return GlobalPref.UserVals[2] * iSign; }
                    case "uv3": { return GlobalPref.UserVals[3] * iSign; }
                    case "uv4": { return GlobalPref.UserVals[4] * iSign; }
                    // "ordrt" resolves the book with the same header scan as the rate cases,
                    // falling back to the book column. It then asks GetMaxOrderRate for this
                    // voucher type, book and item.
                    case "ordrt":
                        {
                            var iItem = 0;
                            var iBook = 0;

                            if (m_iItemCol > 0)
                            {
                                iItem = Convert.ToInt32(grdBody.GetValue(iRowIndex, m_iItemCol));
                            }

                            var objF = m_lstHeaderFields.Where(p => p.DataTypeId == (int)FDataType.AccountBook).ToArray();

                            if (objF.Length > 0)
                            {
                                for (int i = 0; i < objF.Length; i++)
                                {
                                    iBook = (objF[i].Control as FControls.FOptionControl).SelectedID;
                                    if (objF[i].FieldId == 4) { break; }
                                }
                            }

                            if (iBook == 0 && m_iBookCol >= 0)
                            {
                                iBook = Convert.ToInt32(grdBody.GetValue(iRowIndex, m_iBookCol));
                            }

                            return Convert.ToDouble(Connection.CallServeRequest(ServiceType.Transactions, new object[] {
                TransMethods.GetMaxOrderRate, m_iVoucherType, iBook, iItem  }).ReturnData) * iSign;
                        }
                    // The expression cases send the whole transaction to the server together with
                    // the column number from the name suffix and the row index.
                    case "sqlf":
                    case "sqlsf":
                    case "sqlfa":
                        {
                            // When there is no body yet, one body row is built from the header so
                            // that the server has a code, book, tags, currency and exchange rate
                            // to work with. This row stays on m_objTrans, so later calls see a
                            // body of length 1.
                            if (m_objTrans.BodyData == null)
                            {
                                m_objTrans.BodyData = new TransBody[1];
                                m_objTrans.BodyData[0] = new TransBody();

                                m_objTrans.BodyData[0].Code = m_iHeaderCode;
                                m_objTrans.BodyData[0].Book = m_iHeaderBookNo;

                                // Header fields with MasterTypeId above 2 are treated as tags. FA
                                // and inventory tag types fill their dedicated fields, and every
                                // other type goes into the Tags list.
                                var objMFlds = m_lstHeaderFields.Where(p => p.MasterTypeId > 2).ToArray();
                                var lstTag = new List<IdNamePair>();

                                if (objMFlds.Length > 0)
                                {
                                    for (int i = 0; i < objMFlds.Length; i++)
                                    {
                                        if (objMFlds[i].MasterTypeId == GlobalPref.Pref.FATag)
                                        {
                                            m_objTrans.BodyData[0].FATag = (objMFlds[i].Control as FControls.FOptionControl).SelectedID;
                                        }
                                        else if (objMFlds[i].MasterTypeId == GlobalPref.Pref.InvTag)
                                        {
                                            m_objTrans.BodyData[0].InvTag = (objMFlds[i].Control as FControls.FOptionControl).SelectedID;
                                        }
                                        else
                                        {
                                            lstTag.Add(new IdNamePair()
                                            {
                                                ID = objMFlds[i].MasterTypeId,
                                                Tag = (objMFlds[i].Control as FControls.FOptionControl).SelectedID
                                            });
                                        }
                                    }
                                }

                                // Grid columns from index 1 onward then add their row-0 values in
                                // the same way. Because they run after the header loop, a grid FA
                                // or inventory tag overwrites the one taken from the header.
                                for (int iLoop = 1; iLoop < grdBody.Columns.Count; iLoop++)
                                {
                                    if (grdBody.Columns[iLoop].MasterTypeId > 2)
                                    {
                                        if (grdBody.Columns[iLoop].MasterTypeId == GlobalPref.Pref.FATag)
                                        {
                                            m_objTrans.BodyData[0].FATag = grdBody.GetValue(0, iLoop);
                                        }
                                        else if (grdBody.Columns[iLoop].MasterTypeId == GlobalPref.Pref.InvTag)
                                        {
                                            m_objTrans.BodyData[0].InvTag = grdBody.GetValue(0, iLoop);
                                        }
                                        else
                                        {
                                            lstTag.Add(new IdNamePair()
                                            {
                                                ID = grdBody.Columns[iLoop].MasterTypeId,
                                                Tag = grdBody.GetValue(0, iLoop)
                                            });
                                        }
                                    }
                                }

                                // Tags, currency and exchange rate are set last, after both loops
                                // have filled lstTag.
                                m_objTrans.BodyData[0].Tags = lstTag.ToArray();
                                m_objTrans.BodyData[0].CurrencyId = Convert.ToInt32(GetCurrencyId(0));
                                m_objTrans.BodyData[0].ExchangeRate = m_dExchangeRate;
                            }

                            // "sqlf" and "sqlfa" return a decimal from GetExpressionsValueAt, with
                            // "sqlfa" setting its boolean argument. "sqlsf" returns the
                            // GetExpressionsValue result as a string.
                            if (objVar.Var == "sqlf" || objVar.Var == "sqlfa")
                            {
                                return (decimal)GlobalPref.CallServeRequest(
                  TransMethods.GetExpressionsValueAt, m_objTrans, iSQLFValCol, iRowIndex, objVar.Var == "sqlfa").ReturnData;
                            }
                            else
                            {
                                return GlobalPref.CallServeRequest(
                  TransMethods.GetExpressionsValue, m_objTrans, iSQLFValCol, iRowIndex).ReturnData.ToString();
                            }
                        }
                    // "vnum" joins the voucher abbreviation and the document number text with a
                    // colon. For example, "INV" and "42" give "INV:42".
                    case "vnum":
                        {
                            return m_objVoucherSettings.Misc.Abbr + ":" + txtDocNo.Text;
                        }
                    // "brt" applies when the row has links. It reads mOriginalAmount for the first
                    // link's base transaction from the tCore_Data table of the current company's
                    // year id, via ExternalCall GetScalarValue. A null result or no links gives 0.
                    case "brt":
                        {
                            if (m_objTrans.BodyData[iStructIndex].Links != null
                            && m_objTrans.BodyData[iStructIndex].Links.Length > 0)
                            {
                                string strSql = string.Format("select mOriginalAmount from tCore_Data_{0} where iTransactionId = {1}",
                                  FConvert.GetYearId(GlobalPref.iCompId), m_objTrans.BodyData[iStructIndex].Links[0].BaseTransactionId);

                                var objReturns = Connection.CallServeRequest(ServiceType.ExternalCall, new object[] { ExternalCallMethods.GetScalarValue, strSql });
                                if (objReturns.ReturnData != null)
                                {
                                    return Convert.ToDouble(objReturns.ReturnData);
                                }
                            }
                            return 0;
                        }
                    // "ln" returns the text in the first link column for the row, or an empty
                    // string when there is no link column.
                    case "ln":
                        {
                            if (m_lstLinkColumns.Count > 0)
                            {
                                return grdBody.GetText(iRowIndex, m_lstLinkColumns[0].ID);
                            }
                            else
                            {
                                return "";
                            }
                        }
                    case "taxcode":
                        {
                            return GetTaxCode(iRowIndex);
                        }
                    // "tce" returns 1 when the row's tax code is TaxExempted, OutsideScope or
                    // ZeroRate. Any other code, and a missing tax code column, give 0.
                    case "tce":
                        {
                            if ((m_iTaxCodeCol >= 0 && (grdBody.GetValue(iRowIndex, m_iTaxCodeCol) == (int)FOmanTaxCode.TaxExempted ||
                                grdBody.GetValue(iRowIndex, m_iTaxCodeCol) == (int)FOmanTaxCode.OutsideScope ||
                                grdBody.GetValue(iRowIndex, m_iTaxCodeCol) == (int)FOmanTaxCode.ZeroRate)))
                            {
                                return 1;
                            }
                            else
                            {
                                return 0;
                            }
                        }
                    // For the country code tested here, "vatdt" defers to IsVatApplicable.
                    // Otherwise it compares the header date's year, in the configured calendar,
                    // against a fixed year.
                    case "vatdt":
                        {
                            if (GlobalPref.Country == "OMN")
                            {
                                return (IsVatApplicable(iRowIndex)) ? 1 : 0;
                            }
                            else
                            {
                                return (new Date(dtDate.Date, GlobalPref.CalType).Year > 2017) ? 1 : 0;
                            }
                        }
                    case "vatrt":
                        {
                            return GetVatRate(iRowIndex);
                        }
                    // "pv" applies only when the row has more links than iPeriodicTag. The RefId
                    // and LinkId of that link, plus the saved row's transaction id, are sent to
                    // PVCalculationValue.
                    case "pv":
                        {
                            if (m_objTrans.BodyData[iStructIndex].Links != null
                            && m_objTrans.BodyData[iStructIndex].Links.Length > iPeriodicTag)
                            {
                                var iBodyId = Convert.ToInt32(grdBody[iRowIndex, 0]);
                                long lTransactionId = 0;

                                if (iBodyId > 0 && m_lstLoadedData.Count > 0)
                                {
                                    var objLds = m_lstLoadedData.Where(p => p.BodyId == iBodyId).ToArray();
                                    if (objLds.Length > 0)
                                    {
                                        lTransactionId = objLds[0].transactionId;
                                    }
                                }

                                return Convert.ToDouble(GlobalPref.CallServeRequest(TransMethods.PVCalculationValue,
                                    m_objTrans.BodyData[iStructIndex].Links[iPeriodicTag].RefId, lTransactionId,
                                        m_objTrans.BodyData[iStructIndex].Links[iPeriodicTag].LinkId).ReturnData);
                            }
                            else
                            {
                                return 0;
                            }
                        }
                    // The budget cases resolve the item, size and account tag types from the
                    // budget preferences for this row. The code comes from the header field with
                    // FieldId 3, the last such field winning, and otherwise from the code column.
                    case "cbud":
                    case "pcbud":
                    case "bud":
                    case "sbud":
                    case "bbud":
                        {
                            var iItemTag = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.BudgetManagement, (int)Masters.DataStructs.BdPref.ItemTag);
                            var iSizeTag = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.BudgetManagement, (int)Masters.DataStructs.BdPref.SizeTag);
                            var iAccTag = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.BudgetManagement, (int)Masters.DataStructs.BdPref.AccountTag);

                            var iItemTagValue = GetTagValue(iRowIndex, iItemTag, true);
                            var iSizeTagValue = GetTagValue(iRowIndex, iSizeTag, true);
                            var iAccTagValue = GetTagValue(iRowIndex, iAccTag, true);

                            var iCode = 0;

                            var objF = m_lstHeaderFields.Where(p => p.DataTypeId == (int)FDataType.AccountBook).ToArray();

                            if (objF.Length > 0)
                            {
                                for (int i = 0; i < objF.Length; i++)
                                {
                                    var iSelVal = (objF[i].Control as FControls.FOptionControl).SelectedID;
                                    if (objF[i].FieldId == 3) { iCode = iSelVal; }
                                }
                            }

                            if (iCode == 0 && m_iCodeCol >= 0)
                            {
                                iCode = Convert.ToInt32(grdBody.GetValue(iRowIndex, m_iCodeCol));
                            }

                            var iProd = 0;
                            if (m_iItemCol > 0)
                            {
                                iProd = Convert.ToInt32(grdBody.GetValue(iRowIndex, m_iItemCol));
                            }

                            // Each name maps to a fixed balance type number: bud 1, sbud 2, cbud
                            // 3, pcbud 4, bbud 5. That number is the last argument to BudgetCalc.
                            int iBalType = 0;
                            if (objVar.Var == "bud")
                            {
                                iBalType = 1;
                            }
                            else if (objVar.Var == "sbud")
                            {
                                iBalType = 2;
                            }
                            else if (objVar.Var == "cbud")
                            {
                                iBalType = 3;
                            }
                            else if (objVar.Var == "pcbud")
                            {
                                iBalType = 4;
                            }
                            else if (objVar.Var == "bbud")
                            {
                                iBalType = 5;
                            }

                            // A null ReturnData gives 0. Otherwise the result is converted to
                            // decimal and returned unsigned.
                            var objResponse = GlobalPref.CallServeRequest(TransMethods.BudgetCalc, dtDate.Date, iProd, iCode,
                                iItemTagValue, iSizeTagValue, iAccTagValue, iBalType);

                            if (objResponse.ReturnData != null)
                            {
                                return Convert.ToDecimal(objResponse.ReturnData);
                            }
                            else
                            {
                                return 0;
                            }
                        }
                }

                // Reached by names no case handles and by the cases that break, such as acc with
                // nothing to read.
                return 0;
            }
        }
    }
}

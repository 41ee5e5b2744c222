/*
 * Fills a GSTSugamDataList with the fixed rows of every table in the simplified return, 3A through
 * 8, without reading any stored figure. One method builds each table as a List<DGVGSTSugam>,
 * taking its amounts from zero decimals (Tables 3B and 3C) or from freshly created holder
 * instances (3D onward), and sets the matching lstTbl_* property on the result. Within a table,
 * rows differ only in SNO and label, because they read the same holder. All data lives in locals,
 * so calls share no state and need no set order. Any exception is logged and answered with a new,
 * empty GSTSugamDataList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Script.Serialization;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Focus.GSTN;
using Focus.GSTN.API;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using Focus.Transactions.Web;
using FControls;
using StackExchange.Redis;
namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// Builds the display model for the simplified monthly return screen. No figures are read from
    /// anywhere; every table gets fixed labelled rows with zero or empty amounts for the user or
    /// later code to fill.
    /// </summary>
    public partial class NewGSTReturnsBLW
    {
        /// <summary>
        /// Returns one GSTSugamDataList with every lstTbl_* list set, from 3A through 8. If
        /// anything throws, the error is logged and a fresh, empty GSTSugamDataList is returned
        /// instead of the partly filled one. Callers therefore get either all tables or none, never
        /// some.
        /// </summary>
        public GSTSugamDataList LoadRet3SugamData()
        {
            // Built up table by table and returned only at the end, after every list has been
            // assigned.
            GSTSugamDataList l = new GSTSugamDataList();
            // A single try covers all tables, so a failure while building any one row discards the
            // whole result.
            try
            {
                // These holders are created fresh and never filled in this method. Their amounts
                // are whatever DGVGSTSugam gives a new instance.
                DGVGSTSugam OutwardSupplies_taxable = new DGVGSTSugam();
                DGVGSTSugam OutwardSupplies_zerorated = new DGVGSTSugam();
                DGVGSTSugam OutwardSupplies_nill = new DGVGSTSugam();
                DGVGSTSugam OutwardSupplies_exempted = new DGVGSTSugam();
                // The Table 3D total row below reads this holder. Any amount on it that is null or
                // empty shows as "0.00".
                DGVGSTSugam OutwardSupplies_sum = new DGVGSTSugam();


                // The decimal literals keep two places of scale, so Convert.ToString turns 0.00M
                // into "0.00" rather than "0". The decimal separator follows the current culture,
                // so a culture that uses a comma gives "0,00".
                decimal decValue = 0.00M;
                // decCgst is the only source of the Centraltax column in the two rows of Table 3B
                // and the six rows of Table 3C. Changing this one literal changes those eight
                // cells together, for example 5.00M gives "5.00" in each of them.
                decimal decCgst = 0.00M;
                // decIgst feeds the Integratedtax column of the same eight rows. It is declared
                // before decSgst, but every initializer below sets StateUTtax first, and the order
                // of the declarations has no effect on the output.
                decimal decIgst = 0.00M;
                // decSgst supplies StateUTtax for every row of Tables 3B and 3C, converted with
                // the same culture-dependent formatting as the other four decimals.
                decimal decSgst = 0.00M;
                // decCess fills the Cess column of Tables 3B and 3C. None of these five decimals
                // reaches Table 3A, 3D or any later table, which take their amounts from literals
                // or from the holder instances instead.
                decimal decCess = 0.00M;


                #region Table 3

                #region Table 3A
                // Table 3A rows carry String.Empty in every amount column, so the grid shows blank
                // cells here, unlike 3B and 3C, which show zeros.
                List<DGVGSTSugam> lstType = new List<DGVGSTSugam>();
                // Rows are appended in display order, so list index 0 holds SNO "1". All four rows
                // of this table fill TypeofSupply as the label and leave Description unset,
                // matching the other Table 3 lists but not Tables 4 to 8.
                lstType.Add(new DGVGSTSugam
                {
                    SNO = "1",
                    TypeofSupply = "Taxable supplies made to consumers and unregistered persons (B2C) [table 3A of FORM GST ANX-1]",
                    Value = String.Empty,
                    Centraltax = String.Empty,
                    StateUTtax = String.Empty,
                    Integratedtax = String.Empty,
                    Cess = String.Empty
                });

                // B2B row. Only its SNO and label text set it apart from row 1, since all five
                // amount columns are empty strings here as well.
                lstType.Add(new DGVGSTSugam
                {
                    SNO = "2",
                    TypeofSupply = "Taxable supplies made to registered persons (other than those attracting reverse charge) (B2B) [table 3B of FORM GST ANX-1]",
                    Value = string.Empty,
                    Centraltax = String.Empty,
                    StateUTtax = String.Empty,
                    Integratedtax = String.Empty,
                    Cess = string.Empty
                });
                // Third row, for liabilities carried from before the current filing system. Like
                // rows 1 and 2, it leaves every amount column empty for later entry.
                lstType.Add(new DGVGSTSugam
                {
                    SNO = "3",
                    TypeofSupply = "Liabilities relating to the period prior to the introduction of current return filing system and any other liability to be paid]",
                    Value = string.Empty,
                    Centraltax = string.Empty,
                    StateUTtax = string.Empty,
                    Integratedtax = string.Empty,
                    Cess = string.Empty
                });
                // The sub-total row is a label only. Nothing in this method adds rows 1 to 3
                // together.
                lstType.Add(new DGVGSTSugam
                {
                    SNO = "4",
                    TypeofSupply = "Sub-total (A) [sum of 1 to 3]",
                    Value = string.Empty,
                    Centraltax = string.Empty,
                    StateUTtax = string.Empty,
                    Integratedtax = string.Empty,
                    Cess = string.Empty
                });

                #endregion Table 3A

                #region Table 3B

                // Every amount comes from the zero decimals above, so each cell reads "0.00". For
                // example, Value = Convert.ToString(0.00M) = "0.00".
                List<DGVGSTSugam> lstSupplies = new List<DGVGSTSugam>
                {
                    new DGVGSTSugam
                    {
                        // SNO is a display string and numbering restarts at "1" in each table, so
                        // it does not identify a row across tables.
                        SNO = "1",
                        TypeofSupply = "Inward supplies attracting reverse charge (net of debit / credit notes and advances paid, if any) [table 3H of FORM GST ANX-1]",
                        Value = Convert.ToString(decValue),
                        Centraltax = Convert.ToString(decCgst),
                        StateUTtax = Convert.ToString(decSgst),
                        Integratedtax = Convert.ToString(decIgst),
                        Cess = Convert.ToString(decCess)
                    },

                    new DGVGSTSugam
                    {
                        SNO = "2",
                        TypeofSupply = "Sub-total (B) [sum of 1 ]",
                        Value = Convert.ToString(decValue),
                        Centraltax = Convert.ToString(decCgst),
                        StateUTtax = Convert.ToString(decSgst),
                        Integratedtax = Convert.ToString(decIgst),
                        Cess = Convert.ToString(decCess)
                    }
                };
                #endregion Table 3B

                #region Table 3C
                // Six rows. Row 6 is labelled as 1-2+3-4-5, but it is filled with the same zero
                // values as the others, not computed.
                List<DGVGSTSugam> lstAmend = new List<DGVGSTSugam>
                {
                        new DGVGSTSugam
                        {
                            // The sub-total label treats rows 1 and 3 as additions and rows 2, 4
                            // and 5 as subtractions. With every cell at "0.00", the labelled
                            // formula gives 0 + 0 - 0 - 0 - 0 = 0, which agrees with the "0.00"
                            // that row 6 shows.
                            SNO = "1",
                            TypeofSupply = "Debit notes issued (FORM GST ANX-1) (Other than those attracting reverse charge)",
                            Value = Convert.ToString(decValue),
                            Centraltax = Convert.ToString(decCgst),
                            StateUTtax = Convert.ToString(decSgst),
                            Integratedtax = Convert.ToString(decIgst),
                            Cess = Convert.ToString(decCess)
                        },

                        new DGVGSTSugam
                        {
                            SNO = "2",
                            TypeofSupply = "Credit notes issued (FORM GST ANX-1) (Other than those attracting reverse charge)",
                            Value = Convert.ToString(decValue),
                            Centraltax = Convert.ToString(decCgst),
                            StateUTtax = Convert.ToString(decSgst),
                            Integratedtax = Convert.ToString(decIgst),
                            Cess = Convert.ToString(decCess)
                        },

                        new DGVGSTSugam
                        {
                            SNO = "3",
                            TypeofSupply = "Advances received (net of refund vouchers and including adjustments on account of wrong reporting of advances earlier)",
                            Value = Convert.ToString(decValue),
                            Centraltax = Convert.ToString(decCgst),
                            StateUTtax = Convert.ToString(decSgst),
                            Integratedtax = Convert.ToString(decIgst),
                            Cess = Convert.ToString(decCess)
                        },

                        new DGVGSTSugam
                        {
                            SNO = "4",
                            TypeofSupply = "Advances adjusted",
                            Value = Convert.ToString(decValue),
                            Centraltax = Convert.ToString(decCgst),
                            StateUTtax = Convert.ToString(decSgst),
                            Integratedtax = Convert.ToString(decIgst),
                            Cess = Convert.ToString(decCess)
                        },

                        new DGVGSTSugam
                        {
                            SNO = "5",
                            TypeofSupply = "Reduction in output tax liability on account of transition from composition levy to normal levy, if any or any other reduction in liability",
                            Value = Convert.ToString(decValue),
                            Centraltax = Convert.ToString(decCgst),
                            StateUTtax = Convert.ToString(decSgst),
                            Integratedtax = Convert.ToString(decIgst),
                            Cess = Convert.ToString(decCess)
                        },

                        new DGVGSTSugam
                        {
                            SNO = "6",
                            TypeofSupply ="Sub-total (C) [1-2+3-4-5]",
                            Value = Convert.ToString(decValue),
                            Centraltax = Convert.ToString(decCgst),
                            StateUTtax = Convert.ToString(decSgst),
                            Integratedtax = Convert.ToString(decIgst),
                            Cess = Convert.ToString(decCess)
                        }
                };
                #endregion Table 3C

                #region Table 3D
                // Single-row table. Each amount falls back to "0.00" when the matching
                // OutwardSupplies_sum field is null or empty. Convert.ToString on a string returns
                // that same string, so the fallback decides the text.
                List<DGVGSTSugam> lstTotal = new List<DGVGSTSugam>();
                // OutwardSupplies_sum is not assigned between its construction and this read. Each
                // ternary therefore takes the "0.00" branch whenever DGVGSTSugam starts its string
                // properties as null or empty. If a field held "12.50", that text would pass
                // through unchanged. The label keeps its leading "D." in TypeofSupply, like the
                // other Table 3 rows.
                lstTotal.Add(new DGVGSTSugam
                {
                    SNO = "1",
                    TypeofSupply = "D. Total value and tax liability (A+B+C)",
                    Value = Convert.ToString(string.IsNullOrEmpty(OutwardSupplies_sum.Value) ? "0.00" : OutwardSupplies_sum.Value),
                    Centraltax = Convert.ToString(string.IsNullOrEmpty(OutwardSupplies_sum.Centraltax) ? "0.00" : OutwardSupplies_sum.Centraltax),
                    StateUTtax = Convert.ToString(string.IsNullOrEmpty(OutwardSupplies_sum.StateUTtax) ? "0.00" : OutwardSupplies_sum.StateUTtax),
                    Integratedtax = Convert.ToString(string.IsNullOrEmpty(OutwardSupplies_sum.Integratedtax) ? "0.00" : OutwardSupplies_sum.Integratedtax),
                    Cess = Convert.ToString(string.IsNullOrEmpty(OutwardSupplies_sum.Cess) ? "0.00" : OutwardSupplies_sum.Cess)
                });

                #endregion Table 3D
                // Table 3 lists are attached only after all four are built. An exception before
                // this point leaves l with none of them.
                l.lstTbl_3A = lstType;
                // The lists are reference types, so l receives the same List objects the locals
                // point to, not copies. Any change to lstSupplies after this line would also show
                // through l.lstTbl_3B.
                l.lstTbl_3B = lstSupplies;
                // lstTbl_3C gets the six-row adjustment list, with its sub-total row last at SNO
                // "6".
                l.lstTbl_3C = lstAmend;
                // lstTbl_3D gets the single total row. After this line, all four Table 3
                // properties are set on l.
                l.lstTbl_3D = lstTotal;
                #endregion Table 3

                #region Table 4
                // Fresh holders, never filled here. Table 4 rows copy their fields, so every row
                // in a table shows the same amounts.
                DGVGSTSugam ItcAvailable = new DGVGSTSugam();
                // ItcReversed feeds all five rows of Table 4B and the single row of Table 4E. A
                // value placed on it would therefore appear in six rows across two tables.
                DGVGSTSugam ItcReversed = new DGVGSTSugam();
                // netItcAvailable is read only by Table 4D, where all three rows, the sub-total
                // included, copy its fields.
                DGVGSTSugam netItcAvailable = new DGVGSTSugam();
                DGVGSTSugam ItcReclaimed = new DGVGSTSugam();

                #region Table 4A

                // Each Table 4A amount uses the same null-or-empty test, falling back to a literal
                // zero string when the ItcAvailable field has no text.
                List<DGVGSTSugam> lstImport = new List<DGVGSTSugam>();
                // From Table 4 onward, the row label sits in Description rather than TypeofSupply.
                // All seven rows read the same ItcAvailable fields, and the fallback applies only
                // to null or empty text. A Value of "125.50" on ItcAvailable would therefore
                // appear unchanged in every row of this table.
                lstImport.Add(new DGVGSTSugam
                {
                    SNO = "1",
                    Description = "Credit on all documents which have been rejected in FORM GST ANX-2 (net of debit /credit notes)",
                    Value = Convert.ToString(string.IsNullOrEmpty(ItcAvailable.Value) ? "0.00" : ItcAvailable.Value),
                    Centraltax = Convert.ToString(string.IsNullOrEmpty(ItcAvailable.Centraltax) ? "0.00" : ItcAvailable.Centraltax),
                    StateUTtax = Convert.ToString(string.IsNullOrEmpty(ItcAvailable.StateUTtax) ? "0.00" : ItcAvailable.StateUTtax),
                    Integratedtax = Convert.ToString(string.IsNullOrEmpty(ItcAvailable.Integratedtax) ? "0.00" : ItcAvailable.Integratedtax),
                    Cess = Convert.ToString(string.IsNullOrEmpty(ItcAvailable.Cess) ? "0.00" : ItcAvailable.Cess)
                });
                // Rows 1 and 2 cover rejected and pending documents. The sub-total label names
                // only rows 3 to 6, so by that label these two sit outside the sum.
                lstImport.Add(new DGVGSTSugam
                {
                    SNO = "2",
                    Description = "Credit on all documents which have been kept pending in FORM GST ANX-2 (net of debit /credit notes)",
                    Value = Convert.ToString(string.IsNullOrEmpty(ItcAvailable.Value) ? "0.0" : ItcAvailable.Value),
                    Centraltax = Convert.ToString(string.IsNullOrEmpty(ItcAvailable.Centraltax) ? "0.00" : ItcAvailable.Centraltax),
                    StateUTtax = Convert.ToString(string.IsNullOrEmpty(ItcAvailable.StateUTtax) ? "0.00" : ItcAvailable.StateUTtax),
                    Integratedtax = Convert.ToString(string.IsNullOrEmpty(ItcAvailable.Integratedtax) ? "0.00" : ItcAvailable.Integratedtax),
                    Cess = Convert.ToString(string.IsNullOrEmpty(ItcAvailable.Cess) ? "0.00" : ItcAvailable.Cess)
                });
                // Accepted-documents row, the first of the four rows that the sub-total label "sum
                // of 3 to 6" counts.
                lstImport.Add(new DGVGSTSugam
                {
                    SNO = "3",
                    Description = "Credit on all documents which have been accepted (including deemed accepted) in FORM GST ANX-2 (net of debit/credit notes)",
                    Value = Convert.ToString(string.IsNullOrEmpty(ItcAvailable.Value) ? "0.00" : ItcAvailable.Value),
                    Centraltax = Convert.ToString(string.IsNullOrEmpty(ItcAvailable.Centraltax) ? "0.00" : ItcAvailable.Centraltax),
                    StateUTtax = Convert.ToString(string.IsNullOrEmpty(ItcAvailable.StateUTtax) ? "0.00" : ItcAvailable.StateUTtax),
                    Integratedtax = Convert.ToString(string.IsNullOrEmpty(ItcAvailable.Integratedtax) ? "0.00" : ItcAvailable.Integratedtax),
                    Cess = Convert.ToString(string.IsNullOrEmpty(ItcAvailable.Cess) ? "0.00" : ItcAvailable.Cess)
                });
                // Transition credit row, the second row counted in the labelled sub-total. Its
                // amounts come from the same ItcAvailable fields as every other row in this table.
                lstImport.Add(new DGVGSTSugam
                {
                    SNO = "4",
                    Description = "Eligible credit (after 1st July, 2017) not availed prior to the introduction of this return but admissible as per Law (transition to new return system)",
                    Value = Convert.ToString(string.IsNullOrEmpty(ItcAvailable.Value) ? "0.00" : ItcAvailable.Value),
                    Centraltax = Convert.ToString(string.IsNullOrEmpty(ItcAvailable.Centraltax) ? "0.00" : ItcAvailable.Centraltax),
                    StateUTtax = Convert.ToString(string.IsNullOrEmpty(ItcAvailable.StateUTtax) ? "0.00" : ItcAvailable.StateUTtax),
                    Integratedtax = Convert.ToString(string.IsNullOrEmpty(ItcAvailable.Integratedtax) ? "0.00" : ItcAvailable.Integratedtax),
                    Cess = Convert.ToString(string.IsNullOrEmpty(ItcAvailable.Cess) ? "0.00" : ItcAvailable.Cess)
                });
                // Reverse-charge credit row. Its label nearly matches row 1 of Table 3B, but here
                // it sits under Description in the credit table, not under TypeofSupply in the
                // liability table.
                lstImport.Add(new DGVGSTSugam
                {
                    SNO = "5",
                    Description = "Inward supplies attracting reverse charge (net of debit/credit notes and advances paid, if any) [table 3H of FORM GST ANX-1]",
                    Value = Convert.ToString(string.IsNullOrEmpty(ItcAvailable.Value) ? "0.00" : ItcAvailable.Value),
                    Centraltax = Convert.ToString(string.IsNullOrEmpty(ItcAvailable.Centraltax) ? "0.00" : ItcAvailable.Centraltax),
                    StateUTtax = Convert.ToString(string.IsNullOrEmpty(ItcAvailable.StateUTtax) ? "0.00" : ItcAvailable.StateUTtax),
                    Integratedtax = Convert.ToString(string.IsNullOrEmpty(ItcAvailable.Integratedtax) ? "0.00" : ItcAvailable.Integratedtax),
                    Cess = Convert.ToString(string.IsNullOrEmpty(ItcAvailable.Cess) ? "0.00" : ItcAvailable.Cess)
                });

                // Upward adjustments and reclaims, the last row in the labelled sum.
                lstImport.Add(new DGVGSTSugam
                {
                    SNO = "6",
                    Description = "Upward adjustment in input tax credit due to receipt of credit notes and all other adjustments and reclaims",
                    Value = Convert.ToString(string.IsNullOrEmpty(ItcAvailable.Value) ? "0.00" : ItcAvailable.Value),
                    Centraltax = Convert.ToString(string.IsNullOrEmpty(ItcAvailable.Centraltax) ? "0.00" : ItcAvailable.Centraltax),
                    StateUTtax = Convert.ToString(string.IsNullOrEmpty(ItcAvailable.StateUTtax) ? "0.00" : ItcAvailable.StateUTtax),
                    Integratedtax = Convert.ToString(string.IsNullOrEmpty(ItcAvailable.Integratedtax) ? "0.00" : ItcAvailable.Integratedtax),
                    Cess = Convert.ToString(string.IsNullOrEmpty(ItcAvailable.Cess) ? "0.00" : ItcAvailable.Cess)
                });

                // This row shows the same holder text as rows 1 to 6, not the sum of rows 3 to 6.
                // With a fresh holder, both read "0.00". If ItcAvailable.Value were "10.00", this
                // row would show "10.00" rather than the 40.00 that the label's four rows would
                // add up to.
                lstImport.Add(new DGVGSTSugam
                {
                    SNO = "7",
                    Description = "Sub-total (A) [sum of 3 to 6]",
                    Value = Convert.ToString(string.IsNullOrEmpty(ItcAvailable.Value) ? "0.00" : ItcAvailable.Value),
                    Centraltax = Convert.ToString(string.IsNullOrEmpty(ItcAvailable.Centraltax) ? "0.00" : ItcAvailable.Centraltax),
                    StateUTtax = Convert.ToString(string.IsNullOrEmpty(ItcAvailable.StateUTtax) ? "0.00" : ItcAvailable.StateUTtax),
                    Integratedtax = Convert.ToString(string.IsNullOrEmpty(ItcAvailable.Integratedtax) ? "0.00" : ItcAvailable.Integratedtax),
                    Cess = Convert.ToString(string.IsNullOrEmpty(ItcAvailable.Cess) ? "0.00" : ItcAvailable.Cess)
                });
                #endregion Table 4A

                #region Table 4B

                // Table 4B copies ItcReversed fields with no fallback. A null field passes through
                // Convert.ToString as null, so these cells can be null, not "0.00".
                List<DGVGSTSugam> lstOthers = new List<DGVGSTSugam>()
                {
                    new DGVGSTSugam
                    {
                        // Unlike Table 4A, an empty or null ItcReversed field reaches the cell as
                        // it is. Where Table 4A shows "0.00", these rows can show blank text for
                        // the same default holder.
                        SNO = "1",
                        Description = "Credit on documents which have been accepted in previous returns but rejected in current tax period (net of debit/ credit notes)",
                        Value = Convert.ToString(ItcReversed.Value),
                        Centraltax = Convert.ToString(ItcReversed.Centraltax),
                        StateUTtax = Convert.ToString(ItcReversed.StateUTtax),
                        Integratedtax = Convert.ToString(ItcReversed.Integratedtax),
                        Cess = Convert.ToString(ItcReversed.Cess)
                    },
                    new DGVGSTSugam
                    {
                        SNO = "2",
                        Description = "Supplies not eligible for credit [out of net credit available in table 4A above]",
                        Value = Convert.ToString(ItcReversed.Value),
                        Centraltax = Convert.ToString(ItcReversed.Centraltax),
                        StateUTtax = Convert.ToString(ItcReversed.StateUTtax),
                        Integratedtax = Convert.ToString(ItcReversed.Integratedtax),
                        Cess = Convert.ToString(ItcReversed.Cess)
                    },
                    new DGVGSTSugam
                    {
                        SNO = "3",
                        Description = "Reversal of input tax credit as per law (Rule 37, 39, 42 & 43)",
                        Value = Convert.ToString(ItcReversed.Value),
                        Centraltax = Convert.ToString(ItcReversed.Centraltax),
                        StateUTtax = Convert.ToString(ItcReversed.StateUTtax),
                        Integratedtax = Convert.ToString(ItcReversed.Integratedtax),
                        Cess = Convert.ToString(ItcReversed.Cess)
                    },
                    new DGVGSTSugam
                    {
                        SNO = "4",
                        Description = "Other reversals including downward adjustment of ITC on account of transition from composition levy to normal levy, If any",
                        Value = Convert.ToString(ItcReversed.Value),
                        Centraltax = Convert.ToString(ItcReversed.Centraltax),
                        StateUTtax = Convert.ToString(ItcReversed.StateUTtax),
                        Integratedtax = Convert.ToString(ItcReversed.Integratedtax),
                        Cess = Convert.ToString(ItcReversed.Cess)
                    },
                    new DGVGSTSugam
                    {
                        SNO = "5",
                        Description = "Sub-total (B) [sum of 1 to 4]",
                        Value = Convert.ToString(ItcReversed.Value),
                        Centraltax = Convert.ToString(ItcReversed.Centraltax),
                        StateUTtax = Convert.ToString(ItcReversed.StateUTtax),
                        Integratedtax = Convert.ToString(ItcReversed.Integratedtax),
                        Cess = Convert.ToString(ItcReversed.Cess)
                    }
                };
                #endregion Table 4B

                #region Table 4C

                // The net ITC row copies ItcAvailable fields directly, again with no zero
                // fallback.
                List<DGVGSTSugam> lstItcNetAvailable = new List<DGVGSTSugam>()
                {
                    new DGVGSTSugam
                    {
                        // Table 4C reads ItcAvailable, the holder behind Table 4A. When those
                        // fields have text, this row shows exactly what 4A shows. When they are
                        // null or empty, 4A falls back to a zero string while this row keeps the
                        // null or empty text.
                        SNO = "1",
                        Description = "C. ITC available (net of reversals) (A- B)",
                        Value = Convert.ToString(ItcAvailable.Value),
                        Centraltax = Convert.ToString(ItcAvailable.Centraltax),
                        StateUTtax = Convert.ToString(ItcAvailable.StateUTtax),
                        Integratedtax = Convert.ToString(ItcAvailable.Integratedtax),
                        Cess = Convert.ToString(ItcAvailable.Cess)
                    }
                };

                #endregion Table 4C

                #region Table 4D

                // Table 4D copies netItcAvailable fields directly, so null fields stay null.
                List<DGVGSTSugam> lstnetItcAvailableInelligible = new List<DGVGSTSugam>()
                {
                    new DGVGSTSugam
                    {
                        // The rows are labelled by month position within the period, not by
                        // calendar month.
                        SNO = "1",
                        Description = "First month",
                        Value = Convert.ToString(netItcAvailable.Value),
                        Centraltax = Convert.ToString(netItcAvailable.Centraltax),
                        StateUTtax = Convert.ToString(netItcAvailable.StateUTtax),
                        Integratedtax = Convert.ToString(netItcAvailable.Integratedtax),
                        Cess = Convert.ToString(netItcAvailable.Cess)
                    },
                    new DGVGSTSugam
                    {
                        SNO = "2",
                        Description = "Second month",
                        Value = Convert.ToString(netItcAvailable.Value),
                        Centraltax = Convert.ToString(netItcAvailable.Centraltax),
                        StateUTtax = Convert.ToString(netItcAvailable.StateUTtax),
                        Integratedtax = Convert.ToString(netItcAvailable.Integratedtax),
                        Cess = Convert.ToString(netItcAvailable.Cess)
                    },
                    new DGVGSTSugam
                    {
                        SNO = "3",
                        Description = "Sub-total (D) [sum of 1& 2]",
                        Value = Convert.ToString(netItcAvailable.Value),
                        Centraltax = Convert.ToString(netItcAvailable.Centraltax),
                        StateUTtax = Convert.ToString(netItcAvailable.StateUTtax),
                        Integratedtax = Convert.ToString(netItcAvailable.Integratedtax),
                        Cess = Convert.ToString(netItcAvailable.Cess)
                    }

                };

                #endregion Table 4D

                #region Table 4E
                // Single-row table copying ItcReversed fields directly.
                List<DGVGSTSugam> lstItcAvailable = new List<DGVGSTSugam>()
                {
                    new DGVGSTSugam
                    {
                        // Its cells match the five Table 4B rows text for text, because both
                        // tables read the same ItcReversed fields.
                        SNO = "1",
                        Description = "E. Net ITC available (C-D)",
                        Value = Convert.ToString(ItcReversed.Value),
                        Centraltax = Convert.ToString(ItcReversed.Centraltax),
                        StateUTtax = Convert.ToString(ItcReversed.StateUTtax),
                        Integratedtax = Convert.ToString(ItcReversed.Integratedtax),
                        Cess = Convert.ToString(ItcReversed.Cess)
                    }
                };
                #endregion Table 4E
                // All five Table 4 lists are attached together, after each has been built.
                l.lstTbl_4A = lstImport;
                // The locals are not used after these assignments, so once the method returns, l
                // is the only holder of each Table 4 list.
                l.lstTbl_4B = lstOthers;
                // lstTbl_4C holds the single net-of-reversals row.
                l.lstTbl_4C = lstItcNetAvailable;
                // lstTbl_4D gets three rows: first month, second month and a sub-total, all
                // reading the same netItcAvailable fields.
                l.lstTbl_4D = lstnetItcAvailableInelligible;
                // The list is named lstItcAvailable, but its one row takes its values from
                // ItcReversed, so lstTbl_4E mirrors Table 4B's amounts.
                l.lstTbl_4E = lstItcAvailable;
                #endregion Table 4

                #region Table 5
                // Table 5 has only the Central, State/UT and Integrated columns. Value and Cess
                // are not set on these rows.
                DGVGSTSugam TaxPayable = new DGVGSTSugam();

                // Three rows: TDS, TCS and Total. The Total row copies the same TaxPayable fields
                // as the other two, so it does not add them. Properties left out of these
                // initializers keep whatever a new DGVGSTSugam holds.
                List<DGVGSTSugam> lstTax = new List<DGVGSTSugam>()
                {
                    new DGVGSTSugam
                    {
                        // TypeofTax is the row label here, in place of TypeofSupply or Description
                        // used by other tables.
                        SNO = "1",
                        TypeofTax = "TDS",
                        Centraltax = Convert.ToString(TaxPayable.Centraltax),
                        StateUTtax = Convert.ToString(TaxPayable.StateUTtax),
                        Integratedtax = Convert.ToString(TaxPayable.Integratedtax)
                    },
                    new DGVGSTSugam
                    {
                        SNO = "2",
                        TypeofTax = "TCS",
                        Centraltax = Convert.ToString(TaxPayable.Centraltax),
                        StateUTtax = Convert.ToString(TaxPayable.StateUTtax),
                        Integratedtax = Convert.ToString(TaxPayable.Integratedtax)
                    },
                    new DGVGSTSugam
                    {
                        SNO = "3",
                        TypeofTax = "Total",
                        Centraltax = Convert.ToString(TaxPayable.Centraltax),
                        StateUTtax = Convert.ToString(TaxPayable.StateUTtax),
                        Integratedtax = Convert.ToString(TaxPayable.Integratedtax)
                    }

                };
                // lstTbl_5 is set before Table 6 starts. Because the catch returns a new instance
                // rather than l, a failure in Table 6 still discards this table along with the
                // rest.
                l.lstTbl_5 = lstTax;
                #endregion Table 5

                #region Table 6
                // Interest and late-fee fields are assigned straight from this fresh instance
                // without Convert.ToString, so they carry whatever the type defaults to.
                DGVGSTSugam Interest = new DGVGSTSugam();
                // Rows 2 to 4 set both late-fee columns to the literal "0". Row 1 takes them from
                // Interest, and the Total row sets them to an empty string, so that column can
                // differ in text from row to row.
                List<DGVGSTSugam> lstIntrest = new List<DGVGSTSugam>()
                {
                    new DGVGSTSugam
                    {
                        // Table 6 uses the Interest* and LateFee* properties and sets no Value or
                        // Cess. This row's six amounts are plain assignments from Interest with no
                        // conversion step, so each cell holds exactly the value the holder's
                        // property has.
                        SNO = "1",
                        Description = "Interest and late fee due to late filing of return (including late reporting of liability of previous tax periods, rejection of accepted documents by the recipient) (to be computed by the system)",
                        InterestIntegratedtax = Interest.InterestIntegratedtax,
                        InterestCentraltax = Interest.InterestCentraltax,
                        InterestStateUTtax = Interest.InterestStateUTtax,
                        InterestCess = Interest.InterestCess,
                        LateFeeCentraltax = Interest.LateFeeCentraltax,
                        LateFeeStateUTtax = Interest.LateFeeStateUTtax
                    },
                    new DGVGSTSugam
                    {
                        SNO = "2",
                        Description = "Interest on account of reversal of input tax credit (to be calculated by the taxpayer)",
                        InterestIntegratedtax = Interest.InterestIntegratedtax,
                        InterestCentraltax = Interest.InterestCentraltax,
                        InterestStateUTtax = Interest.InterestStateUTtax,
                        InterestCess = Interest.InterestCess,
                        LateFeeCentraltax = "0",
                        LateFeeStateUTtax = "0"

                    },
                    new DGVGSTSugam
                    {
                        SNO = "3",
                        Description = "Interest on account of late reporting of reverse charge supplies (to be calculated by the taxpayer)",
                        InterestIntegratedtax = Interest.InterestIntegratedtax,
                        InterestCentraltax = Interest.InterestCentraltax,
                        InterestStateUTtax = Interest.InterestStateUTtax,
                        InterestCess = Interest.InterestCess,
                        LateFeeCentraltax = "0",
                        LateFeeStateUTtax = "0"
                    },
                    new DGVGSTSugam
                    {
                        SNO = "4",
                        Description = "Other interest liability (to be specified) (to be calculated by the taxpayer)",
                        InterestIntegratedtax = Interest.InterestIntegratedtax,
                        InterestCentraltax = Interest.InterestCentraltax,
                        InterestStateUTtax = Interest.InterestStateUTtax,
                        InterestCess = Interest.InterestCess,
                        LateFeeCentraltax = "0",
                        LateFeeStateUTtax = "0"
                    },
                    new DGVGSTSugam
                    {
                        SNO = "5",
                        Description = "Total",
                        InterestIntegratedtax = Interest.InterestIntegratedtax,
                        InterestCentraltax = Interest.InterestCentraltax,
                        InterestStateUTtax = Interest.InterestStateUTtax,
                        InterestCess = Interest.InterestCess,
                        LateFeeCentraltax = "",
                        LateFeeStateUTtax = ""
                    }

                };
                // lstTbl_6 gets all five rows. The interest columns are the same in every row,
                // Total included, because all of them read Interest's fields.
                l.lstTbl_6 = lstIntrest;
                #endregion Table 6

            #region Table 7
            // Table 7 rows are keyed by tax head in Description. The columns cover reverse-charge
            // and other liabilities, amounts already paid, negative adjustments, and the payment
            // split.
            DGVGSTSugam ParticularsTax = new DGVGSTSugam();

            // All five rows copy the same ParticularsTax fields, so they start identical apart
            // from SNO and Description.
            List<DGVGSTSugam> lstParticulars = new List<DGVGSTSugam>()
            {
                new DGVGSTSugam
                {
                    // Here Description names the tax head the row stands for, while properties
                    // such as CGST, SGST and IGST name columns. Every amount comes from
                    // ParticularsTax, so the Total row shows the same text as the four tax-head
                    // rows rather than their sum. A holder value of "5.00" would give "5.00" on
                    // every row, not 20.00 on Total.
                    SNO = "1",
                    Description = "Integrated tax",
                    TaxPayableRC = Convert.ToString(ParticularsTax.TaxPayableRC),
                    TaxPayableOtherRC = Convert.ToString(ParticularsTax.TaxPayableOtherRC),
                    TaxAlreadyPaidRC = Convert.ToString(ParticularsTax.TaxAlreadyPaidRC),
                    TaxAlreadyPaidOtherRC = Convert.ToString(ParticularsTax.TaxAlreadyPaidOtherRC),
                    AdjNegtiveRC= Convert.ToString(ParticularsTax.AdjNegtiveRC),
                    AdjNegtiveOtherRC = Convert.ToString(ParticularsTax.AdjNegtiveOtherRC),
                    CGST = Convert.ToString(ParticularsTax.CGST),
                    SGST = Convert.ToString(ParticularsTax.SGST),
                    IGST = Convert.ToString(ParticularsTax.SGST),
                    Cess = Convert.ToString(ParticularsTax.Cess),
                    TaxCess = Convert.ToString(ParticularsTax.TaxCess),
                    Interest = Convert.ToString(ParticularsTax.Interest),
                    LateFee = Convert.ToString(ParticularsTax.LateFee)
                },
                new DGVGSTSugam
                {
                    SNO = "2",
                    Description = "Central tax",
                    TaxPayableRC = Convert.ToString(ParticularsTax.TaxPayableRC),
                    TaxPayableOtherRC = Convert.ToString(ParticularsTax.TaxPayableOtherRC),
                    TaxAlreadyPaidRC = Convert.ToString(ParticularsTax.TaxAlreadyPaidRC),
                    TaxAlreadyPaidOtherRC = Convert.ToString(ParticularsTax.TaxAlreadyPaidOtherRC),
                    AdjNegtiveRC= Convert.ToString(ParticularsTax.AdjNegtiveRC),
                    AdjNegtiveOtherRC = Convert.ToString(ParticularsTax.AdjNegtiveOtherRC),
                    CGST = Convert.ToString(ParticularsTax.CGST),
                    SGST = Convert.ToString(ParticularsTax.SGST),
                    IGST = Convert.ToString(ParticularsTax.SGST),
                    Cess = Convert.ToString(ParticularsTax.Cess),
                    TaxCess = Convert.ToString(ParticularsTax.TaxCess),
                    Interest = Convert.ToString(ParticularsTax.Interest),
                    LateFee = Convert.ToString(ParticularsTax.LateFee)
                },
                new DGVGSTSugam
                {
                    SNO = "3",
                    Description = "State/UT tax",
                    TaxPayableRC = Convert.ToString(ParticularsTax.TaxPayableRC),
                    TaxPayableOtherRC = Convert.ToString(ParticularsTax.TaxPayableOtherRC),
                    TaxAlreadyPaidRC = Convert.ToString(ParticularsTax.TaxAlreadyPaidRC),
                    TaxAlreadyPaidOtherRC = Convert.ToString(ParticularsTax.TaxAlreadyPaidOtherRC),
                    AdjNegtiveRC= Convert.ToString(ParticularsTax.AdjNegtiveRC),
                    AdjNegtiveOtherRC = Convert.ToString(ParticularsTax.AdjNegtiveOtherRC),
                    CGST = Convert.ToString(ParticularsTax.CGST),
                    SGST = Convert.ToString(ParticularsTax.SGST),
                    IGST = Convert.ToString(ParticularsTax.SGST),
                    Cess = Convert.ToString(ParticularsTax.Cess),
                    TaxCess = Convert.ToString(ParticularsTax.TaxCess),
                    Interest = Convert.ToString(ParticularsTax.Interest),
                    LateFee = Convert.ToString(ParticularsTax.LateFee)
                },
                new DGVGSTSugam
                {
                    SNO = "4",
                    Description = "Cess",
                    TaxPayableRC = Convert.ToString(ParticularsTax.TaxPayableRC),
                    TaxPayableOtherRC = Convert.ToString(ParticularsTax.TaxPayableOtherRC),
                    TaxAlreadyPaidRC = Convert.ToString(ParticularsTax.TaxAlreadyPaidRC),
                    TaxAlreadyPaidOtherRC = Convert.ToString(ParticularsTax.TaxAlreadyPaidOtherRC),
                    AdjNegtiveRC= Convert.ToString(ParticularsTax.AdjNegtiveRC),
                    AdjNegtiveOtherRC = Convert.ToString(ParticularsTax.AdjNegtiveOtherRC),
                    CGST = Convert.ToString(ParticularsTax.CGST),
                    SGST = Convert.ToString(ParticularsTax.SGST),
                    IGST = Convert.ToString(ParticularsTax.SGST),
                    Cess = Convert.ToString(ParticularsTax.Cess),
                    TaxCess = Convert.ToString(ParticularsTax.TaxCess),
                    Interest = Convert.ToString(ParticularsTax.Interest),
                    LateFee = Convert.ToString(ParticularsTax.LateFee)
                },
                new DGVGSTSugam
                {
                    SNO = "5",
                    Description = "Total",
                    TaxPayableRC = Convert.ToString(ParticularsTax.TaxPayableRC),
                    TaxPayableOtherRC = Convert.ToString(ParticularsTax.TaxPayableOtherRC),
                    TaxAlreadyPaidRC = Convert.ToString(ParticularsTax.TaxAlreadyPaidRC),
                    TaxAlreadyPaidOtherRC = Convert.ToString(ParticularsTax.TaxAlreadyPaidOtherRC),
                    AdjNegtiveRC= Convert.ToString(ParticularsTax.AdjNegtiveRC),
                    AdjNegtiveOtherRC = Convert.ToString(ParticularsTax.AdjNegtiveOtherRC),
                    CGST = Convert.ToString(ParticularsTax.CGST),
                    SGST = Convert.ToString(ParticularsTax.SGST),
                    IGST = Convert.ToString(ParticularsTax.SGST),
                    Cess = Convert.ToString(ParticularsTax.Cess),
                    TaxCess = Convert.ToString(ParticularsTax.TaxCess),
                    Interest = Convert.ToString(ParticularsTax.Interest),
                    LateFee = Convert.ToString(ParticularsTax.LateFee)
                }
            };
            #endregion Table 7
            // Attached only after all five Table 7 rows are built.
            l.lstTbl_7 = lstParticulars;

                #region Table 8
                // Table 8 rows are keyed by tax head. The columns are Tax, Interest, Penalty, Fee,
                // Other and Total, all copied from this fresh instance.
                DGVGSTSugam ApplicationFees = new DGVGSTSugam();
                // Five rows: four tax heads and a Total. Both the Total column of each row and the
                // whole Total row copy ApplicationFees fields, so neither is the sum of Tax,
                // Interest, Penalty, Fee and Other.
                List<DGVGSTSugam> lstRefund = new List<DGVGSTSugam>()
                {
                    new DGVGSTSugam
                    {
                        // Row order matches Table 7, with Integrated, Central, State/UT, Cess and
                        // Total at SNO 1 to 5 in both. Only the third label differs, reading
                        // "State/UT" here but "State/UT tax" in Table 7, so matching rows across
                        // the two tables by Description text would miss that row.
                        SNO = "1",
                        Description = "Integrated tax",
                        Tax = Convert.ToString(ApplicationFees.Tax),
                        Interest = Convert.ToString(ApplicationFees.Interest),
                        Penalty = Convert.ToString(ApplicationFees.Penalty),
                        Fee = Convert.ToString(ApplicationFees.Fee),
                        Other = Convert.ToString(ApplicationFees.Other),
                        Total = Convert.ToString(ApplicationFees.Total)
                    },
                    new DGVGSTSugam
                    {
                        SNO = "2",
                        Description = "Central tax",
                        Tax = Convert.ToString(ApplicationFees.Tax),
                        Interest = Convert.ToString(ApplicationFees.Interest),
                        Penalty = Convert.ToString(ApplicationFees.Penalty),
                        Fee = Convert.ToString(ApplicationFees.Fee),
                        Other = Convert.ToString(ApplicationFees.Other),
                        Total = Convert.ToString(ApplicationFees.Total)
                    },
                    new DGVGSTSugam
                    {
                        SNO = "3",
                        Description = "State/UT",
                        Tax = Convert.ToString(ApplicationFees.Tax),
                        Interest = Convert.ToString(ApplicationFees.Interest),
                        Penalty = Convert.ToString(ApplicationFees.Penalty),
                        Fee = Convert.ToString(ApplicationFees.Fee),
                        Other = Convert.ToString(ApplicationFees.Other),
                        Total = Convert.ToString(ApplicationFees.Total)
                    },
                    new DGVGSTSugam
                    {
                        SNO = "4",
                        Description = "Cess",
                        Tax = Convert.ToString(ApplicationFees.Tax),
                        Interest = Convert.ToString(ApplicationFees.Interest),
                        Penalty = Convert.ToString(ApplicationFees.Penalty),
                        Fee = Convert.ToString(ApplicationFees.Fee),
                        Other = Convert.ToString(ApplicationFees.Other),
                        Total = Convert.ToString(ApplicationFees.Total)
                    },
                    new DGVGSTSugam
                    {
                        SNO = "5",
                        Description = "Total",
                        Tax = Convert.ToString(ApplicationFees.Tax),
                        Interest = Convert.ToString(ApplicationFees.Interest),
                        Penalty = Convert.ToString(ApplicationFees.Penalty),
                        Fee = Convert.ToString(ApplicationFees.Fee),
                        Other = Convert.ToString(ApplicationFees.Other),
                        Total = Convert.ToString(ApplicationFees.Total)
                    }
                };
                // Last assignment. After this, l holds every table from 3A to 8.
                l.lstTbl_8 = lstRefund;
                #endregion Table 8

            }
            catch (Exception ex)
            {
                // The log line joins the file tag, the current local time and the exception
                // message only. No stack trace or inner exception is written.
                FConvert.LogFile("NorvaRaBL", DateTime.Now.ToString() + " SugamW LoadNormalFormData : " + ex.Message);
                // A new, empty list is returned instead of l. Code that relies on the lists inside
                // being set must allow for them being unset after a failure.
                return new GSTSugamDataList();
            }
            // Reached only when every table was built without an exception.
            return l;
        }

    }
}

/*
 * Builds the row data for a GST return form laid out as tables 3 through 8 and hands it back as
 * one GSTSahajDataList. Each table is a list of DGVGSTSahaj rows, each with a serial number, a
 * caption and amount text. The amounts come from blank strings, zero decimals or the properties of
 * freshly constructed DGVGSTSahaj objects, so no figure here is read from stored data or computed
 * from other rows. The lists are attached to the result only after every one of them has been
 * built. If anything throws, the error is logged and a new, empty GSTSahajDataList is returned
 * instead.
 */
using System;
using System.Xml.Serialization;
using System.Security.AccessControl;
using System.Security.Policy;
using System.Security.Permissions;
using System.Security.Principal;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;

namespace DradeVel.IXVEBEX
{
    public partial class NewGSTReturnsBLW
    {
        /// <summary>
        /// Returns one GSTSahajDataList holding thirteen row lists (3A–3D, 4A–4E, 5, 6, 7 and 8).
        /// It takes no input and reads no fields of NewGSTReturnsBLW, so every call yields the same
        /// layout and values. The only other outcome is the empty container returned from the catch
        /// block.
        /// </summary>
        public GSTSahajDataList LoadRet2SahajData()
        {
            // The result container. It is filled only at the end of the try block, so a failure
            // part way through never leaves it half assigned for the caller.
            GSTSahajDataList objGSTSahaj = new GSTSahajDataList();

            // Everything that builds rows sits inside this try, so an exception from any object
            // initializer or conversion goes to the single catch below.
            try
            {
                // These objects act as per-table value sources. dgvTbl_3A feeds table 3D,
                // dgvTbl_3B feeds 4A, dgvTbl_3C feeds 4B, and dgvTbl_4 feeds 4C, 4D and 4E.
                // Nothing in this method assigns their properties after construction, so every row
                // that reads them shows whatever a new DGVGSTSahaj holds.
                DGVGSTSahaj dgvTbl_3A = new DGVGSTSahaj();
                DGVGSTSahaj dgvTbl_3B = new DGVGSTSahaj();
                DGVGSTSahaj dgvTbl_3C = new DGVGSTSahaj();
                DGVGSTSahaj dgvTbl_3D = new DGVGSTSahaj();
                DGVGSTSahaj dgvTbl_4 = new DGVGSTSahaj();
                // These five decimals are the only numeric source for tables 3B and 3C. They are
                // set once and never changed, so every amount cell in those two tables gets the
                // same text.
                decimal iValue, iCentraltax, iStateUTtax, iIntegratedtax, iCess;
                // A chained assignment sets all five to 0.00m. A decimal keeps its scale of two,
                // so Convert.ToString gives "0.00" under a culture that uses a period as the
                // decimal separator, or "0,00" under one that uses a comma.
                iValue = iCentraltax = iStateUTtax = iIntegratedtax = iCess = 0.00m;

                #region Table 3
                // Table 3A rows carry only captions. Every amount is string.Empty, so these cells
                // show blank, unlike the "0.00" cells of 3B and 3C.
                List<DGVGSTSahaj> lstTbl_3A = new List<DGVGSTSahaj>();
                // Each row is its own new object, so changing one row's properties later does not
                // affect its siblings.
                lstTbl_3A.Add(new DGVGSTSahaj
                {
                    SNO = "1",
                    TypeofSupply = "Taxable supplies made to consumers and unregistered persons (B2C) [table 3A of FORM GST ANX-1]",
                    Value = string.Empty,
                    Centraltax = string.Empty,
                    StateUTtax = string.Empty,
                    Integratedtax = string.Empty,
                    Cess = string.Empty
                });

                // The second 3A row has the same blank amounts as the first.
                lstTbl_3A.Add(new DGVGSTSahaj
                {
                    SNO = "2",
                    TypeofSupply = "Liabilities relating to the period prior to the introduction of current return filing system and any other liability to be paid",
                    Value = string.Empty,
                    Centraltax = string.Empty,
                    StateUTtax = string.Empty,
                    Integratedtax = string.Empty,
                    Cess = string.Empty
                });

                // The sub-total row's caption describes a sum of rows 1 and 2, but its amounts are
                // also string.Empty. Nothing is added up here.
                lstTbl_3A.Add(new DGVGSTSahaj
                {
                    SNO = "3",
                    TypeofSupply = "Sub-total (A) [sum of 1 & 2]",
                    Value = string.Empty,
                    Centraltax = string.Empty,
                    StateUTtax = string.Empty,
                    Integratedtax = string.Empty,
                    Cess = string.Empty
                });

                // Table 3B is built with a collection initializer. That gives the same result as
                // the Add calls used for 3A: the rows are appended in the order written.
                List<DGVGSTSahaj> lstTbl_3B = new List<DGVGSTSahaj>()
                {
                    new DGVGSTSahaj()
                    {
                          // Each amount is Convert.ToString of a zero decimal. For example, iValue
                          // 0.00m becomes "0.00" for Value, and the four tax columns get the same
                          // text.
                          SNO = "1",
                          TypeofSupply = "Inward supplies attracting reverse charge (net of debit / credit notes and advances paid, if any) [table 3H of FORM GST ANX-1]",
                          Value = Convert.ToString(iValue),
                          Centraltax = Convert.ToString(iCentraltax),
                          StateUTtax = Convert.ToString(iStateUTtax),
                          Integratedtax = Convert.ToString(iIntegratedtax),
                          Cess = Convert.ToString(iCess)
                    },
                    new DGVGSTSahaj()
                    {
                          SNO = "2",
                          TypeofSupply = "Sub-total (B) [sum of 1 ]",
                          Value = Convert.ToString(iValue),
                          Centraltax = Convert.ToString(iCentraltax),
                          StateUTtax = Convert.ToString(iStateUTtax),
                          Integratedtax = Convert.ToString(iIntegratedtax),
                          Cess = Convert.ToString(iCess)
                    }
                };

                // Table 3C has four rows. Every one, including the "[1-2-3]" sub-total, takes the
                // same zero decimals, so no subtraction is performed.
                List<DGVGSTSahaj> lstTbl_3C = new List<DGVGSTSahaj>()
                {
                    new DGVGSTSahaj()
                    {
                          // The serial numbers restart at "1" within each table. SNO orders rows
                          // only inside its own list, not across tables.
                          SNO = "1",
                          TypeofSupply = "Advances received (net of refund vouchers and including adjustments on account of wrong reporting of advances earlier)",
                          Value = Convert.ToString(iValue),
                          Centraltax = Convert.ToString(iCentraltax),
                          StateUTtax = Convert.ToString(iStateUTtax),
                          Integratedtax = Convert.ToString(iIntegratedtax),
                          Cess = Convert.ToString(iCess)
                    },
                    new DGVGSTSahaj()
                    {
                          SNO = "2",
                          TypeofSupply = "Advances adjusted",
                          Value = Convert.ToString(iValue),
                          Centraltax = Convert.ToString(iCentraltax),
                          StateUTtax = Convert.ToString(iStateUTtax),
                          Integratedtax = Convert.ToString(iIntegratedtax),
                          Cess = Convert.ToString(iCess)
                    },
                    new DGVGSTSahaj()
                    {
                          SNO = "3",
                          TypeofSupply = "Reduction in output tax liability on account of transition from composition levy to normal levy, if any or any other reduction in liability",
                          Value = Convert.ToString(iValue),
                          Centraltax = Convert.ToString(iCentraltax),
                          StateUTtax = Convert.ToString(iStateUTtax),
                          Integratedtax = Convert.ToString(iIntegratedtax),
                          Cess = Convert.ToString(iCess)
                    },
                    new DGVGSTSahaj()
                    {
                          SNO = "4",
                          TypeofSupply = "Sub-total (C) [1-2-3]",
                          Value = Convert.ToString(iValue),
                          Centraltax = Convert.ToString(iCentraltax),
                          StateUTtax = Convert.ToString(iStateUTtax),
                          Integratedtax = Convert.ToString(iIntegratedtax),
                          Cess = Convert.ToString(iCess)
                    }
                };

                // Table 3D has a single total row. Its amounts do not come from the 3A, 3B or 3C
                // lists above but from the separate dgvTbl_3A object.
                List<DGVGSTSahaj> lstTbl_3D = new List<DGVGSTSahaj>();
                // Each amount uses the string from dgvTbl_3A unless it is null or empty, in which
                // case it uses "0.00". So a Value of "" shows "0.00", and a Value of "150.00"
                // passes through unchanged. Convert.ToString on a string returns that string as it
                // is.
                lstTbl_3D.Add(new DGVGSTSahaj
                {
                    SNO = "1",
                    TypeofSupply = "D. Total value and tax liability (A+B+C)",
                    Value = Convert.ToString(string.IsNullOrEmpty(dgvTbl_3A.Value) ? "0.00" : dgvTbl_3A.Value),
                    Centraltax = Convert.ToString(string.IsNullOrEmpty(dgvTbl_3A.Centraltax) ? "0.00" : dgvTbl_3A.Centraltax),
                    StateUTtax = Convert.ToString(string.IsNullOrEmpty(dgvTbl_3A.StateUTtax) ? "0.00" : dgvTbl_3A.StateUTtax),
                    Integratedtax = Convert.ToString(string.IsNullOrEmpty(dgvTbl_3A.Integratedtax) ? "0.00" : dgvTbl_3A.Integratedtax),
                    Cess = Convert.ToString(string.IsNullOrEmpty(dgvTbl_3A.Cess) ? "0.00" : dgvTbl_3A.Cess)
                });
                #endregion Table 3

                #region Table 4
                // Table 4A has seven rows. Every row, including the "sum of 3 to 6" sub-total,
                // reads the same dgvTbl_3B properties, so all rows show identical amounts.
                List<DGVGSTSahaj> lstTbl_4A = new List<DGVGSTSahaj>();
                // These rows set Description rather than TypeofSupply. Table 3 rows use
                // TypeofSupply, so any code that displays the caption has to look at the matching
                // property for each table.
                lstTbl_4A.Add(new DGVGSTSahaj
                {
                    SNO = "1",
                    Description = "Credit on all documents which have been rejected in FORM GST ANX-2 (net of debit /credit notes)",
                    Value = Convert.ToString(string.IsNullOrEmpty(dgvTbl_3B.Value) ? "0.00" : dgvTbl_3B.Value),
                    Centraltax = Convert.ToString(string.IsNullOrEmpty(dgvTbl_3B.Centraltax) ? "0.00" : dgvTbl_3B.Centraltax),
                    StateUTtax = Convert.ToString(string.IsNullOrEmpty(dgvTbl_3B.StateUTtax) ? "0.00" : dgvTbl_3B.StateUTtax),
                    Integratedtax = Convert.ToString(string.IsNullOrEmpty(dgvTbl_3B.Integratedtax) ? "0.00" : dgvTbl_3B.Integratedtax),
                    Cess = Convert.ToString(string.IsNullOrEmpty(dgvTbl_3B.Cess) ? "0.00" : dgvTbl_3B.Cess)
                });

                lstTbl_4A.Add(new DGVGSTSahaj
                {
                    SNO = "2",
                    Description = "Credit on all documents which have been kept pending in FORM GST ANX-2 (net of debit /credit notes)",
                    Value = Convert.ToString(string.IsNullOrEmpty(dgvTbl_3B.Value) ? "0.0" : dgvTbl_3B.Value),
                    Centraltax = Convert.ToString(string.IsNullOrEmpty(dgvTbl_3B.Centraltax) ? "0.00" : dgvTbl_3B.Centraltax),
                    StateUTtax = Convert.ToString(string.IsNullOrEmpty(dgvTbl_3B.StateUTtax) ? "0.00" : dgvTbl_3B.StateUTtax),
                    Integratedtax = Convert.ToString(string.IsNullOrEmpty(dgvTbl_3B.Integratedtax) ? "0.00" : dgvTbl_3B.Integratedtax),
                    Cess = Convert.ToString(string.IsNullOrEmpty(dgvTbl_3B.Cess) ? "0.00" : dgvTbl_3B.Cess)
                });

                // Same null-or-empty fallback as the rows above. An unset dgvTbl_3B property gives
                // "0.00" in every column.
                lstTbl_4A.Add(new DGVGSTSahaj
                {
                    SNO = "3",
                    Description = "Credit on all documents which have been accepted (including deemed accepted) in FORM GST ANX-2 (net of debit/credit notes)",
                    Value = Convert.ToString(string.IsNullOrEmpty(dgvTbl_3B.Value) ? "0.00" : dgvTbl_3B.Value),
                    Centraltax = Convert.ToString(string.IsNullOrEmpty(dgvTbl_3B.Centraltax) ? "0.00" : dgvTbl_3B.Centraltax),
                    StateUTtax = Convert.ToString(string.IsNullOrEmpty(dgvTbl_3B.StateUTtax) ? "0.00" : dgvTbl_3B.StateUTtax),
                    Integratedtax = Convert.ToString(string.IsNullOrEmpty(dgvTbl_3B.Integratedtax) ? "0.00" : dgvTbl_3B.Integratedtax),
                    Cess = Convert.ToString(string.IsNullOrEmpty(dgvTbl_3B.Cess) ? "0.00" : dgvTbl_3B.Cess)
                });

                lstTbl_4A.Add(new DGVGSTSahaj
                {
                    SNO = "4",
                    Description = "Eligible credit (after 1st July, 2017) not availed prior to the introduction of this return but admissible as per Law (transition to new return system)",
                    Value = Convert.ToString(string.IsNullOrEmpty(dgvTbl_3B.Value) ? "0.00" : dgvTbl_3B.Value),
                    Centraltax = Convert.ToString(string.IsNullOrEmpty(dgvTbl_3B.Centraltax) ? "0.00" : dgvTbl_3B.Centraltax),
                    StateUTtax = Convert.ToString(string.IsNullOrEmpty(dgvTbl_3B.StateUTtax) ? "0.00" : dgvTbl_3B.StateUTtax),
                    Integratedtax = Convert.ToString(string.IsNullOrEmpty(dgvTbl_3B.Integratedtax) ? "0.00" : dgvTbl_3B.Integratedtax),
                    Cess = Convert.ToString(string.IsNullOrEmpty(dgvTbl_3B.Cess) ? "0.00" : dgvTbl_3B.Cess)
                });

                // This caption repeats a table 3B caption, but the amounts still come from
                // dgvTbl_3B with the "0.00" fallback. The values of lstTbl_3B are not used.
                lstTbl_4A.Add(new DGVGSTSahaj
                {
                    SNO = "5",
                    Description = "Inward supplies attracting reverse charge (net of debit/credit notes and advances paid, if any) [table 3H of FORM GST ANX-1]",
                    Value = Convert.ToString(string.IsNullOrEmpty(dgvTbl_3B.Value) ? "0.00" : dgvTbl_3B.Value),
                    Centraltax = Convert.ToString(string.IsNullOrEmpty(dgvTbl_3B.Centraltax) ? "0.00" : dgvTbl_3B.Centraltax),
                    StateUTtax = Convert.ToString(string.IsNullOrEmpty(dgvTbl_3B.StateUTtax) ? "0.00" : dgvTbl_3B.StateUTtax),
                    Integratedtax = Convert.ToString(string.IsNullOrEmpty(dgvTbl_3B.Integratedtax) ? "0.00" : dgvTbl_3B.Integratedtax),
                    Cess = Convert.ToString(string.IsNullOrEmpty(dgvTbl_3B.Cess) ? "0.00" : dgvTbl_3B.Cess)
                });

                lstTbl_4A.Add(new DGVGSTSahaj
                {
                    SNO = "6",
                    Description = "Upward adjustment in input tax credit due to receipt of credit notes and all other adjustments and reclaims",
                    Value = Convert.ToString(string.IsNullOrEmpty(dgvTbl_3B.Value) ? "0.00" : dgvTbl_3B.Value),
                    Centraltax = Convert.ToString(string.IsNullOrEmpty(dgvTbl_3B.Centraltax) ? "0.00" : dgvTbl_3B.Centraltax),
                    StateUTtax = Convert.ToString(string.IsNullOrEmpty(dgvTbl_3B.StateUTtax) ? "0.00" : dgvTbl_3B.StateUTtax),
                    Integratedtax = Convert.ToString(string.IsNullOrEmpty(dgvTbl_3B.Integratedtax) ? "0.00" : dgvTbl_3B.Integratedtax),
                    Cess = Convert.ToString(string.IsNullOrEmpty(dgvTbl_3B.Cess) ? "0.00" : dgvTbl_3B.Cess)
                });

                // The sub-total row copies the same source instead of adding rows 3 to 6. With
                // dgvTbl_3B unset, it shows "0.00" like the others.
                lstTbl_4A.Add(new DGVGSTSahaj
                {
                    SNO = "7",
                    Description = "Sub-total (A) [sum of 3 to 6]",
                    Value = Convert.ToString(string.IsNullOrEmpty(dgvTbl_3B.Value) ? "0.00" : dgvTbl_3B.Value),
                    Centraltax = Convert.ToString(string.IsNullOrEmpty(dgvTbl_3B.Centraltax) ? "0.00" : dgvTbl_3B.Centraltax),
                    StateUTtax = Convert.ToString(string.IsNullOrEmpty(dgvTbl_3B.StateUTtax) ? "0.00" : dgvTbl_3B.StateUTtax),
                    Integratedtax = Convert.ToString(string.IsNullOrEmpty(dgvTbl_3B.Integratedtax) ? "0.00" : dgvTbl_3B.Integratedtax),
                    Cess = Convert.ToString(string.IsNullOrEmpty(dgvTbl_3B.Cess) ? "0.00" : dgvTbl_3B.Cess)
                });

                // Table 4B rows take dgvTbl_3C values with no null-or-empty check.
                // Convert.ToString on a string returns it unchanged, so a null property stays null
                // in the row, unlike in 3D and 4A.
                List<DGVGSTSahaj> lstTbl_4B = new List<DGVGSTSahaj>()
                {
                    new DGVGSTSahaj()
                    {
                          // All five 4B rows, including the "sum of 1 to 4" sub-total, get the
                          // same five dgvTbl_3C values.
                          SNO = "1",
                          Description = "Credit on documents which have been accepted in previous returns but rejected in current tax period (net of debit/ credit notes)",
                          Value = Convert.ToString(dgvTbl_3C.Value),
                          Centraltax = Convert.ToString(dgvTbl_3C.Centraltax),
                          StateUTtax = Convert.ToString(dgvTbl_3C.StateUTtax),
                          Integratedtax = Convert.ToString(dgvTbl_3C.Integratedtax),
                          Cess = Convert.ToString(dgvTbl_3C.Cess)
                    },
                    new DGVGSTSahaj()
                    {
                          SNO = "2",
                          Description = "Supplies not eligible for credit [out of net credit available in table 4A above]",
                          Value = Convert.ToString(dgvTbl_3C.Value),
                          Centraltax = Convert.ToString(dgvTbl_3C.Centraltax),
                          StateUTtax = Convert.ToString(dgvTbl_3C.StateUTtax),
                          Integratedtax = Convert.ToString(dgvTbl_3C.Integratedtax),
                          Cess = Convert.ToString(dgvTbl_3C.Cess)
                    },
                    new DGVGSTSahaj()
                    {
                          SNO = "3",
                          Description = "Reversal of input tax credit as per law (Rule 37, 39, 42 & 43)",
                          Value = Convert.ToString(dgvTbl_3C.Value),
                          Centraltax = Convert.ToString(dgvTbl_3C.Centraltax),
                          StateUTtax = Convert.ToString(dgvTbl_3C.StateUTtax),
                          Integratedtax = Convert.ToString(dgvTbl_3C.Integratedtax),
                          Cess = Convert.ToString(dgvTbl_3C.Cess)
                    },
                    new DGVGSTSahaj()
                    {
                          SNO = "4",
                          Description = "Other reversals including downward adjustment of ITC on account of transition from composition levy to normal levy, If any",
                          Value = Convert.ToString(dgvTbl_3C.Value),
                          Centraltax = Convert.ToString(dgvTbl_3C.Centraltax),
                          StateUTtax = Convert.ToString(dgvTbl_3C.StateUTtax),
                          Integratedtax = Convert.ToString(dgvTbl_3C.Integratedtax),
                          Cess = Convert.ToString(dgvTbl_3C.Cess)
                    },
                    new DGVGSTSahaj()
                    {
                          SNO = "5",
                          Description = "Sub-total (B) [sum of 1 to 4]",
                          Value = Convert.ToString(dgvTbl_3C.Value),
                          Centraltax = Convert.ToString(dgvTbl_3C.Centraltax),
                          StateUTtax = Convert.ToString(dgvTbl_3C.StateUTtax),
                          Integratedtax = Convert.ToString(dgvTbl_3C.Integratedtax),
                          Cess = Convert.ToString(dgvTbl_3C.Cess)
                    }
                };

                // Tables 4C, 4D and 4E all draw from dgvTbl_4 with no fallback. Their single-row
                // or sub-total figures therefore match each other rather than being computed from
                // 4A minus 4B.
                List<DGVGSTSahaj> lstTbl_4C = new List<DGVGSTSahaj>()
                {
                    new DGVGSTSahaj()
                    {
                          // The caption describes A minus B, but the values are copied straight
                          // from dgvTbl_4.
                          SNO = "1",
                          Description = "C. ITC available (net of reversals) (A- B)",
                          Value = Convert.ToString(dgvTbl_4.Value),
                          Centraltax = Convert.ToString(dgvTbl_4.Centraltax),
                          StateUTtax = Convert.ToString(dgvTbl_4.StateUTtax),
                          Integratedtax = Convert.ToString(dgvTbl_4.Integratedtax),
                          Cess = Convert.ToString(dgvTbl_4.Cess)
                    }
                };

                // Table 4D has two month rows and a sub-total. All three get identical dgvTbl_4
                // values.
                List<DGVGSTSahaj> lstTbl_4D = new List<DGVGSTSahaj>()
                {
                    new DGVGSTSahaj()
                    {
                          // The first-month row has the same amounts as the second-month and
                          // sub-total rows below it.
                          SNO = "1",
                          Description = "First month",
                          Value = Convert.ToString(dgvTbl_4.Value),
                          Centraltax = Convert.ToString(dgvTbl_4.Centraltax),
                          StateUTtax = Convert.ToString(dgvTbl_4.StateUTtax),
                          Integratedtax = Convert.ToString(dgvTbl_4.Integratedtax),
                          Cess = Convert.ToString(dgvTbl_4.Cess)
                    },
                    new DGVGSTSahaj()
                    {
                          SNO = "2",
                          Description = "Second month",
                          Value = Convert.ToString(dgvTbl_4.Value),
                          Centraltax = Convert.ToString(dgvTbl_4.Centraltax),
                          StateUTtax = Convert.ToString(dgvTbl_4.StateUTtax),
                          Integratedtax = Convert.ToString(dgvTbl_4.Integratedtax),
                          Cess = Convert.ToString(dgvTbl_4.Cess)
                    },
                    new DGVGSTSahaj()
                    {
                          SNO = "3",
                          Description = "Sub-total (D) [sum of 1& 2]",
                          Value = Convert.ToString(dgvTbl_4.Value),
                          Centraltax = Convert.ToString(dgvTbl_4.Centraltax),
                          StateUTtax = Convert.ToString(dgvTbl_4.StateUTtax),
                          Integratedtax = Convert.ToString(dgvTbl_4.Integratedtax),
                          Cess = Convert.ToString(dgvTbl_4.Cess)
                    }
                };

                // The net ITC row is built the same way as 4C, so it has the same values as 4C and
                // the 4D rows.
                List<DGVGSTSahaj> lstTbl_4E = new List<DGVGSTSahaj>()
                {
                    new DGVGSTSahaj()
                    {
                          // E is described as C minus D, but no subtraction takes place. The text
                          // is copied from dgvTbl_4.
                          SNO = "1",
                          Description = "E. Net ITC available (C-D)",
                          Value = Convert.ToString(dgvTbl_4.Value),
                          Centraltax = Convert.ToString(dgvTbl_4.Centraltax),
                          StateUTtax = Convert.ToString(dgvTbl_4.StateUTtax),
                          Integratedtax = Convert.ToString(dgvTbl_4.Integratedtax),
                          Cess = Convert.ToString(dgvTbl_4.Cess)
                    }
                };
                #endregion Table 4

                #region Table 5
                // The table 5 source object is created immediately before use, and none of its
                // properties are set in between.
                DGVGSTSahaj dgvTbl_5 = new DGVGSTSahaj();
                // Table 5 rows set only SNO, TypeofTax and three tax columns. Value, Cess and
                // Description are left at whatever DGVGSTSahaj starts with.
                List<DGVGSTSahaj> lstTbl_5 = new List<DGVGSTSahaj>()
                {
                    new DGVGSTSahaj()
                    {
                          // The TDS, TCS and Total rows all copy the same three dgvTbl_5 values.
                          // The Total row is not a sum of the other two.
                          SNO = "1",
                          TypeofTax = "TDS",
                          Centraltax = Convert.ToString(dgvTbl_5.Centraltax),
                          StateUTtax = Convert.ToString(dgvTbl_5.StateUTtax),
                          Integratedtax = Convert.ToString(dgvTbl_5.Integratedtax)
                    },
                    new DGVGSTSahaj()
                    {
                          SNO = "2",
                          TypeofTax = "TCS",
                          Centraltax = Convert.ToString(dgvTbl_5.Centraltax),
                          StateUTtax = Convert.ToString(dgvTbl_5.StateUTtax),
                          Integratedtax = Convert.ToString(dgvTbl_5.Integratedtax)
                    },
                    new DGVGSTSahaj()
                    {
                          SNO = "3",
                          TypeofTax = "Total",
                          Centraltax = Convert.ToString(dgvTbl_5.Centraltax),
                          StateUTtax = Convert.ToString(dgvTbl_5.StateUTtax),
                          Integratedtax = Convert.ToString(dgvTbl_5.Integratedtax)
                    }
                };
                #endregion Table 5

                #region Table 6
                // The table 6 source object, also freshly constructed and left unset.
                DGVGSTSahaj dgvTbl_6 = new DGVGSTSahaj();
                // Table 6 has five rows. The interest columns are assigned directly from dgvTbl_6,
                // without Convert.ToString. The late-fee columns differ by row: row 1 copies them
                // from dgvTbl_6, rows 2–4 use the literal "0", and the Total row uses an empty
                // string.
                List<DGVGSTSahaj> lstTbl_6 = new List<DGVGSTSahaj>()
                {
                    new DGVGSTSahaj()
                    {
                          // Only this row takes its late-fee values from dgvTbl_6. In the rows
                          // that follow, late fee is fixed text.
                          SNO = "1",
                          Description = "Interest and late fee due to late filing of return (including late reporting of liability of previous tax periods, rejection of accepted documents by the recipient) (to be computed by the system)",
                          InterestIntegratedtax = dgvTbl_6.InterestIntegratedtax,
                          InterestCentraltax = dgvTbl_6.InterestCentraltax,
                          InterestStateUTtax = dgvTbl_6.InterestStateUTtax,
                          InterestCess = dgvTbl_6.InterestCess,
                          LateFeeCentraltax = dgvTbl_6.LateFeeCentraltax,
                          LateFeeStateUTtax = dgvTbl_6.LateFeeStateUTtax
                    },
                    new DGVGSTSahaj()
                    {
                          SNO = "2",
                          Description = "Interest on account of reversal of input tax credit (to be calculated by the taxpayer)",
                          InterestIntegratedtax = dgvTbl_6.InterestIntegratedtax,
                          InterestCentraltax = dgvTbl_6.InterestCentraltax,
                          InterestStateUTtax = dgvTbl_6.InterestStateUTtax,
                          InterestCess = dgvTbl_6.InterestCess,
                          LateFeeCentraltax = "0",
                          LateFeeStateUTtax = "0"
                    },
                    new DGVGSTSahaj()
                    {
                          SNO = "3",
                          Description = "Interest on account of late reporting of reverse charge supplies (to be calculated by the taxpayer)",
                          InterestIntegratedtax = dgvTbl_6.InterestIntegratedtax,
                          InterestCentraltax = dgvTbl_6.InterestCentraltax,
                          InterestStateUTtax = dgvTbl_6.InterestStateUTtax,
                          InterestCess = dgvTbl_6.InterestCess,
                          LateFeeCentraltax = "0",
                          LateFeeStateUTtax = "0"
                    },
                    new DGVGSTSahaj()
                    {
                          SNO = "4",
                          Description = "Other interest liability (to be specified) (to be calculated by the taxpayer)",
                          InterestIntegratedtax = dgvTbl_6.InterestIntegratedtax,
                          InterestCentraltax = dgvTbl_6.InterestCentraltax,
                          InterestStateUTtax = dgvTbl_6.InterestStateUTtax,
                          InterestCess = dgvTbl_6.InterestCess,
                          LateFeeCentraltax = "0",
                          LateFeeStateUTtax = "0"
                    },
                    new DGVGSTSahaj()
                    {
                          SNO = "5",
                          Description = "Total",
                          InterestIntegratedtax = dgvTbl_6.InterestIntegratedtax,
                          InterestCentraltax = dgvTbl_6.InterestCentraltax,
                          InterestStateUTtax = dgvTbl_6.InterestStateUTtax,
                          InterestCess = dgvTbl_6.InterestCess,
                          LateFeeCentraltax = "",
                          LateFeeStateUTtax = ""
                    }
                };
                #endregion Table 6

                #region Table 7
                // The table 7 source object, constructed and then read without being assigned.
                DGVGSTSahaj dgvTbl_7 = new DGVGSTSahaj();
                // Table 7 has one row per tax head (integrated, central, state/UT, cess) plus a
                // Total row. Every column in every row takes its text from dgvTbl_7, so the rows
                // differ only in SNO and Description.
                List<DGVGSTSahaj> lstTbl_7 = new List<DGVGSTSahaj>()
                {
                    new DGVGSTSahaj()
                    {
                          // Each field goes through Convert.ToString, whose result depends on the
                          // declared type of that DGVGSTSahaj property. A string passes through
                          // unchanged, including null.
                          SNO = "1",
                          Description = "Integrated tax",
                          TaxPayableRC = Convert.ToString(dgvTbl_7.TaxPayableRC),
                          TaxPayableOtherRC = Convert.ToString(dgvTbl_7.TaxPayableOtherRC),
                          TaxAlreadyPaidRC = Convert.ToString(dgvTbl_7.TaxAlreadyPaidRC),
                          TaxAlreadyPaidOtherRC = Convert.ToString(dgvTbl_7.TaxAlreadyPaidOtherRC),
                          AdjNegtiveRC = Convert.ToString(dgvTbl_7.AdjNegtiveRC),
                          AdjNegtiveOtherRC = Convert.ToString(dgvTbl_7.AdjNegtiveOtherRC),
                          CGST = Convert.ToString(dgvTbl_7.CGST),
                          SGST = Convert.ToString(dgvTbl_7.SGST),
                          IGST = Convert.ToString(dgvTbl_7.SGST),
                          Cess = Convert.ToString(dgvTbl_7.Cess),
                          TaxCess = Convert.ToString(dgvTbl_7.TaxCess),
                          Interest = Convert.ToString(dgvTbl_7.Interest),
                          LateFee = Convert.ToString(dgvTbl_7.LateFee)
                    },
                    new DGVGSTSahaj()
                    {
                          SNO = "2",
                          Description = "Central tax",
                          TaxPayableRC = Convert.ToString(dgvTbl_7.TaxPayableRC),
                          TaxPayableOtherRC = Convert.ToString(dgvTbl_7.TaxPayableOtherRC),
                          TaxAlreadyPaidRC = Convert.ToString(dgvTbl_7.TaxAlreadyPaidRC),
                          TaxAlreadyPaidOtherRC = Convert.ToString(dgvTbl_7.TaxAlreadyPaidOtherRC),
                          AdjNegtiveRC = Convert.ToString(dgvTbl_7.AdjNegtiveRC),
                          AdjNegtiveOtherRC = Convert.ToString(dgvTbl_7.AdjNegtiveOtherRC),
                          CGST = Convert.ToString(dgvTbl_7.CGST),
                          SGST = Convert.ToString(dgvTbl_7.SGST),
                          IGST = Convert.ToString(dgvTbl_7.SGST),
                          Cess = Convert.ToString(dgvTbl_7.Cess),
                          TaxCess = Convert.ToString(dgvTbl_7.TaxCess),
                          Interest = Convert.ToString(dgvTbl_7.Interest),
                          LateFee = Convert.ToString(dgvTbl_7.LateFee)
                    },
                    new DGVGSTSahaj()
                    {
                          SNO = "3",
                          Description = "State/UT tax",
                          TaxPayableRC = Convert.ToString(dgvTbl_7.TaxPayableRC),
                          TaxPayableOtherRC = Convert.ToString(dgvTbl_7.TaxPayableOtherRC),
                          TaxAlreadyPaidRC = Convert.ToString(dgvTbl_7.TaxAlreadyPaidRC),
                          TaxAlreadyPaidOtherRC = Convert.ToString(dgvTbl_7.TaxAlreadyPaidOtherRC),
                          AdjNegtiveRC = Convert.ToString(dgvTbl_7.AdjNegtiveRC),
                          AdjNegtiveOtherRC = Convert.ToString(dgvTbl_7.AdjNegtiveOtherRC),
                          CGST = Convert.ToString(dgvTbl_7.CGST),
                          SGST = Convert.ToString(dgvTbl_7.SGST),
                          IGST = Convert.ToString(dgvTbl_7.SGST),
                          Cess = Convert.ToString(dgvTbl_7.Cess),
                          TaxCess = Convert.ToString(dgvTbl_7.TaxCess),
                          Interest = Convert.ToString(dgvTbl_7.Interest),
                          LateFee = Convert.ToString(dgvTbl_7.LateFee)
                    },
                    new DGVGSTSahaj()
                    {
                          SNO = "4",
                          Description = "Cess",
                          TaxPayableRC = Convert.ToString(dgvTbl_7.TaxPayableRC),
                          TaxPayableOtherRC = Convert.ToString(dgvTbl_7.TaxPayableOtherRC),
                          TaxAlreadyPaidRC = Convert.ToString(dgvTbl_7.TaxAlreadyPaidRC),
                          TaxAlreadyPaidOtherRC = Convert.ToString(dgvTbl_7.TaxAlreadyPaidOtherRC),
                          AdjNegtiveRC = Convert.ToString(dgvTbl_7.AdjNegtiveRC),
                          AdjNegtiveOtherRC = Convert.ToString(dgvTbl_7.AdjNegtiveOtherRC),
                          CGST = Convert.ToString(dgvTbl_7.CGST),
                          SGST = Convert.ToString(dgvTbl_7.SGST),
                          IGST = Convert.ToString(dgvTbl_7.SGST),
                          Cess = Convert.ToString(dgvTbl_7.Cess),
                          TaxCess = Convert.ToString(dgvTbl_7.TaxCess),
                          Interest = Convert.ToString(dgvTbl_7.Interest),
                          LateFee = Convert.ToString(dgvTbl_7.LateFee)
                    },
                    new DGVGSTSahaj()
                    {
                          SNO = "5",
                          Description = "Total",
                          TaxPayableRC = Convert.ToString(dgvTbl_7.TaxPayableRC),
                          TaxPayableOtherRC = Convert.ToString(dgvTbl_7.TaxPayableOtherRC),
                          TaxAlreadyPaidRC = Convert.ToString(dgvTbl_7.TaxAlreadyPaidRC),
                          TaxAlreadyPaidOtherRC = Convert.ToString(dgvTbl_7.TaxAlreadyPaidOtherRC),
                          AdjNegtiveRC = Convert.ToString(dgvTbl_7.AdjNegtiveRC),
                          AdjNegtiveOtherRC = Convert.ToString(dgvTbl_7.AdjNegtiveOtherRC),
                          CGST = Convert.ToString(dgvTbl_7.CGST),
                          SGST = Convert.ToString(dgvTbl_7.SGST),
                          IGST = Convert.ToString(dgvTbl_7.SGST),
                          Cess = Convert.ToString(dgvTbl_7.Cess),
                          TaxCess = Convert.ToString(dgvTbl_7.TaxCess),
                          Interest = Convert.ToString(dgvTbl_7.Interest),
                          LateFee = Convert.ToString(dgvTbl_7.LateFee)
                    }
                };

                // The table 8 source object. Its rows are built inside the region that begins as
                // Table 7 and closes as Table 8.
                DGVGSTSahaj dgvTbl_8 = new DGVGSTSahaj();
                // Table 8 lists the same four tax heads and a Total row. Each row has Tax,
                // Interest, Penalty, Fee, Other and Total columns.
                List<DGVGSTSahaj> lstTbl_8 = new List<DGVGSTSahaj>()
                {
                    new DGVGSTSahaj()
                    {
                          // The Total column is copied from dgvTbl_8.Total, not summed from the
                          // other five columns of the row.
                          SNO = "1",
                          Description = "Integrated tax",
                          Tax = Convert.ToString(dgvTbl_8.Tax),
                          Interest = Convert.ToString(dgvTbl_8.Interest),
                          Penalty = Convert.ToString(dgvTbl_8.Penalty),
                          Fee = Convert.ToString(dgvTbl_8.Fee),
                          Other = Convert.ToString(dgvTbl_8.Other),
                          Total = Convert.ToString(dgvTbl_8.Total)
                    },
                    new DGVGSTSahaj()
                    {
                          SNO = "2",
                          Description = "Central tax",
                          Tax = Convert.ToString(dgvTbl_8.Tax),
                          Interest = Convert.ToString(dgvTbl_8.Interest),
                          Penalty = Convert.ToString(dgvTbl_8.Penalty),
                          Fee = Convert.ToString(dgvTbl_8.Fee),
                          Other = Convert.ToString(dgvTbl_8.Other),
                          Total = Convert.ToString(dgvTbl_8.Total)
                    },
                    new DGVGSTSahaj()
                    {
                          SNO = "3",
                          Description = "State/UT",
                          Tax = Convert.ToString(dgvTbl_8.Tax),
                          Interest = Convert.ToString(dgvTbl_8.Interest),
                          Penalty = Convert.ToString(dgvTbl_8.Penalty),
                          Fee = Convert.ToString(dgvTbl_8.Fee),
                          Other = Convert.ToString(dgvTbl_8.Other),
                          Total = Convert.ToString(dgvTbl_8.Total)
                    },
                    new DGVGSTSahaj()
                    {
                          SNO = "4",
                          Description = "Cess",
                          Tax = Convert.ToString(dgvTbl_8.Tax),
                          Interest = Convert.ToString(dgvTbl_8.Interest),
                          Penalty = Convert.ToString(dgvTbl_8.Penalty),
                          Fee = Convert.ToString(dgvTbl_8.Fee),
                          Other = Convert.ToString(dgvTbl_8.Other),
                          Total = Convert.ToString(dgvTbl_8.Total)
                    },
                    new DGVGSTSahaj()
                    {
                          SNO = "5",
                          Description = "Total",
                          Tax = Convert.ToString(dgvTbl_8.Tax),
                          Interest = Convert.ToString(dgvTbl_8.Interest),
                          Penalty = Convert.ToString(dgvTbl_8.Penalty),
                          Fee = Convert.ToString(dgvTbl_8.Fee),
                          Other = Convert.ToString(dgvTbl_8.Other),
                          Total = Convert.ToString(dgvTbl_8.Total)
                    }
                };
                #endregion Table 8


                // The table 3 lists are attached only now, after every list has been built. An
                // exception earlier jumps to the catch and leaves the result container untouched.
                objGSTSahaj.lstTbl_3A = lstTbl_3A;
                objGSTSahaj.lstTbl_3B = lstTbl_3B;
                objGSTSahaj.lstTbl_3C = lstTbl_3C;
                objGSTSahaj.lstTbl_3D = lstTbl_3D;

                // The table 4 lists are attached the same way. Each property name matches its
                // local variable, which keeps the pairing easy to check.
                objGSTSahaj.lstTbl_4A = lstTbl_4A;
                objGSTSahaj.lstTbl_4B = lstTbl_4B;
                objGSTSahaj.lstTbl_4C = lstTbl_4C;
                objGSTSahaj.lstTbl_4D = lstTbl_4D;
                objGSTSahaj.lstTbl_4E = lstTbl_4E;

                // Tables 5 to 8 each have a single list. This is the last step before the success
                // return.
                objGSTSahaj.lstTbl_5 = lstTbl_5;
                objGSTSahaj.lstTbl_6 = lstTbl_6;
                objGSTSahaj.lstTbl_7 = lstTbl_7;
                objGSTSahaj.lstTbl_8 = lstTbl_8;
            }
            catch (Exception ex)
            {
                // Writes the current time and only ex.Message to the log file, so stack traces and
                // inner exceptions are not recorded.
                Focus.Common.DataStructs.FConvert.LogFile("NorvaRaBL", DateTime.Now.ToString() + " SugamW LoadNormalFormData : " + ex.Message);
                // Returns a fresh container instead of objGSTSahaj, with none of the lists
                // assigned in this method. Callers cannot tell a failure from an empty result by
                // the return type alone.
                return new GSTSahajDataList();
            }

            // Reached only when the try block completes, with all thirteen lists set.
            return objGSTSahaj;
        }
    }
}

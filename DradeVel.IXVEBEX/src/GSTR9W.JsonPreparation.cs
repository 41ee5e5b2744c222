/*
 * Builds the Save_GSTR9 request object from the grid rows held in an LstGSTR9, working through the
 * return's tables in a fixed order: 4, 5, 6, 7, 8, 9, 10, 14, 15, 16, 17 and 18. Each table has
 * its own grid list and its own counter loop, and inside a loop the counter alone picks the target
 * member, so every grid must keep its rows in the agreed order. Amount cells are read as text,
 * admitted by a per-table parse-and-sign rule, and rounded to two decimals through an
 * invariant-culture F02 string before being placed in newly created schema objects. Tables 17 and
 * 18 differ: they add one HSN item per row and apply no sign rule. The method touches none of the
 * GSTR9W service fields and writes only to its local payload and, on failure, to the log.
 */
using TelsaRix.Schema.Models.GSTR9;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.GSTN.API;
using Focus.Common.DataStructs;
using System;
using System.Globalization;
using System.Collections.Generic;

namespace DradeVel.IXVEBEX
{
    public partial class GSTR9W
    {
        /// <summary>
        /// Turns the annual-return grids in lstGSTR9 into a Save_GSTR9 payload. Each grid is read
        /// by row position, so the meaning of a row comes from its index and not from its content.
        /// Returns null if any step throws. Callers must treat null as failure, because no partial
        /// payload is returned.
        /// </summary>
        public Save_GSTR9 PrepareJSONData(LstGSTR9 lstGSTR9)
        {
            // Created outside the try so the completed object can be returned after the try. The
            // catch discards it and returns null instead.
            Save_GSTR9 sData = new Save_GSTR9();
            // Everything from table creation to the last HSN item runs inside this one try, so a
            // failure in a late table, such as a bad cell in gvPTVI18, also throws away tables 4
            // to 16 that were already built. The grids gvPTII4 through gvPTVI16 are used without a
            // null check. A null grid, or a null lstGSTR9, therefore throws NullReferenceException
            // at the first Count read and lands in the catch below.
            try
            {
                // Every table object is created before any grid is read. Tables whose rows are all
                // skipped or absent still appear in the payload as empty objects and are never
                // null.
                sData.table4 = new Table4();
                // Tables 5 to 18 are created up front as well. Later code writes straight into
                // members such as table5.flag, table6.supp_non_rchrg and table7.other, which only
                // works because these objects already exist when their loops start.
                sData.table5 = new Table5();
                sData.table6 = new Table6();
                sData.table7 = new Table7();
                sData.table8 = new Table8();
                sData.table9 = new Table9();
                sData.table10 = new Table10();
                // The assignments jump from table10 to table14. This method creates no table11,
                // table12 or table13 object.
                sData.table14 = new Table14();
                sData.table15 = new Table15();
                sData.table16 = new Table16();
                sData.table17 = new Table17();
                sData.table18 = new Table18();

                #region Part-II Details of advances, inward and outward supplies made during the financial year on which tax is payable (4. Details of Outward and inward supplies made during the financial year (This table is to be auto-populated from the records of Table No. 4,5,6 and 7 of Form GSTR -1))

                // Table 4 reads gvPTII4 by position: index 0 is B2C, 1 is B2B, and so on up to 11.
                // Fewer rows leave the later properties unset. Rows beyond index 13 are parsed but
                // assigned nowhere.
                int rec = 0;
                // The grid's Count is read again on every pass. rec advances only at the end of
                // the body, so an early continue added inside the loop would skip the increment
                // and the loop would never finish.
                while (rec < lstGSTR9.gvPTII4.Count)
                {
                    // All five accumulators are declared inside the loop body. Each row therefore
                    // starts from 0.00, and a value accepted on one row can never carry over into
                    // the next row's blank or rejected cell.
                    decimal Taxable = 0.00m;
                    decimal CentralTax = 0.00m;
                    decimal StateGST = 0.00m;
                    decimal IGST = 0.00m;
                    decimal Cess = 0.00m;
                    // The row is fetched by position from the grid list. A null entry at an index
                    // that is not skipped would throw on its first property read, which ends the
                    // whole method in the catch.
                    DGVGSTR9 row = lstGSTR9.gvPTII4[rec];
                    // bNegative is true only for index 0 (b2c) and index 5 (at), the two targets
                    // typed TaxableNegativeTaxes. For example, "-120.50" in CGST on index 5 makes
                    // CentralTax -120.50, while the same text on index 6 leaves CentralTax at
                    // 0.00.
                    bool bNegative = rec == 0 || rec == 5;
                    // Indexes 7, 12 and 13 produce no output, so their properties stay unset.
                    // Shifting the grid's row order changes which table field every later row
                    // fills.
                    if (rec == 7 || rec == 12 || rec == 13)
                    {
                    }
                    else
                    {
                        // Each amount is kept only if its text parses as a decimal greater than
                        // zero, or as any decimal on the B2C and advances rows, whose payload types
                        // take negative values. Blank, unparsable, zero and other negative entries
                        // become 0.00. For example, "-250" on the B2B row is sent as 0.00.
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(row.TaxableValue)))
                        {
                            // The initial 0 is not relied on. TryParse sets its out argument
                            // either to the parsed value or to zero, and only the boolean result
                            // and the sign of the value are used afterwards.
                            decimal GrossTaxableValue = 0;
                            // TryParse without a format provider reads the text with the current
                            // culture and number style, so group and decimal separators follow the
                            // machine's settings. Under an en-US culture "1,234.50" parses as
                            // 1234.50, while "1.234,50" fails and leaves Taxable at 0.00. When the
                            // cell holds text, the later Convert.ToDecimal uses the same culture,
                            // so both conversions agree.
                            if (decimal.TryParse(Convert.ToString(row.TaxableValue), out GrossTaxableValue))
                            {
                                // The sign test uses the parsed copy. On the B2B row, "0" and
                                // "-10" both fail here and Taxable stays 0.00, so in the payload a
                                // zero and a rejected negative look the same.
                                if (GrossTaxableValue > 0 || bNegative)
                                {
                                    // The value is converted a second time with Convert.ToDecimal
                                    // rather than reusing the parsed GrossTaxableValue. Both
                                    // conversions must succeed for the row to go through.
                                    Taxable = Convert.ToDecimal(row.TaxableValue);
                                }
                            }
                        }
                        // CGST, SGST, IGST and cess pass through the same three checks one column
                        // at a time. A row can keep a valid IGST while its CGST is rejected,
                        // because one bad column never clears the others.
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(row.CGST)))
                        {
                            decimal GCentralTax = 0;
                            // Convert.ToString turns a null cell into null or an empty string. The
                            // IsNullOrWhiteSpace check above already filters out both before
                            // TryParse is reached.
                            if (decimal.TryParse(Convert.ToString(row.CGST), out GCentralTax))
                            {
                                if (GCentralTax > 0 || bNegative)
                                {
                                    CentralTax = Convert.ToDecimal(row.CGST);
                                }
                            }
                        }
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(row.SGST)))
                        {
                            decimal GStateGST = 0;
                            if (decimal.TryParse(Convert.ToString(row.SGST), out GStateGST))
                            {
                                if (GStateGST > 0 || bNegative)
                                {
                                    StateGST = Convert.ToDecimal(row.SGST);
                                }
                            }
                        }
                        // IGST follows the same rule. On the exports and SEZ rows, indexes 2 and
                        // 3, it is one of only three values that are sent.
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(row.IGST)))
                        {
                            decimal GIGST = 0;
                            if (decimal.TryParse(Convert.ToString(row.IGST), out GIGST))
                            {
                                if (GIGST > 0 || bNegative)
                                {
                                    IGST = Convert.ToDecimal(row.IGST);
                                }
                            }
                        }
                        // Cess is the last column gated. After this point all five locals hold
                        // either 0.00 or the accepted cell value for this row, ready for the
                        // position-based assignment below.
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(row.Cess)))
                        {
                            decimal GCess = 0;
                            if (decimal.TryParse(Convert.ToString(row.Cess), out GCess))
                            {
                                if (GCess > 0 || bNegative)
                                {
                                    Cess = Convert.ToDecimal(row.Cess);
                                }
                            }
                        }
                        // Each index maps to exactly one table4 property. A second grid with the
                        // same index would overwrite the earlier one, because each branch assigns
                        // rather than adds.
                        if (rec == 0)
                        {
                            #region B2C-Others
                            // The "F02" format rounds to two decimals using the invariant culture
                            // before the result is converted back to decimal. For example, 1234.5
                            // becomes 1234.50, and 10.005 becomes 10.01.
                            sData.table4.b2c = new TaxableNegativeTaxes
                            {
                                txval = Convert.ToDecimal((Taxable).ToString("F02", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture),
                                camt = Convert.ToDecimal((CentralTax).ToString("F02", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture),
                                samt = Convert.ToDecimal((StateGST).ToString("F02", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture),
                                iamt = Convert.ToDecimal((IGST).ToString("F02", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture),
                                csamt = Convert.ToDecimal((Cess).ToString("F02", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture)
                            };
                            #endregion
                        }
                        else if (rec == 1)
                        {
                            #region B2B-Others
                            // B2B at index 1 has bNegative false, so every field of this
                            // TaxableTaxes is zero or positive. Each amount is rounded to two
                            // decimals through the same F02 string as b2c.
                            sData.table4.b2b = new TaxableTaxes
                            {
                                txval = Convert.ToDecimal(Taxable.ToString("F02", CultureInfo.InvariantCulture)),
                                camt = Convert.ToDecimal((CentralTax).ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal((StateGST).ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal((IGST).ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal((Cess).ToString("F02", CultureInfo.InvariantCulture))
                            };
                            #endregion
                        }
                        else if (rec == 2)
                        {
                            #region Exports
                            // Exports carry only taxable value, IGST and cess. Any CGST or SGST
                            // entered on this row is parsed and then dropped.
                            sData.table4.exp = new TaxableSemiTaxes
                            {
                                txval = Convert.ToDecimal(Taxable.ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal((IGST).ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal((Cess).ToString("F02", CultureInfo.InvariantCulture))
                            };
                            #endregion
                        }
                        else if (rec == 3)
                        {
                            #region SEZ
                            // SEZ supplies use the same reduced shape as exports: taxable value,
                            // IGST and cess only.
                            sData.table4.sez = new TaxableSemiTaxes
                            {
                                txval = Convert.ToDecimal(Taxable.ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal((IGST).ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal((Cess).ToString("F02", CultureInfo.InvariantCulture))
                            };
                            #endregion
                        }
                        else if (rec == 4)
                        {
                            #region deemed
                            // Deemed exports at index 4 keep all five fields, unlike exports and
                            // SEZ at indexes 2 and 3, which drop CGST and SGST.
                            sData.table4.deemed = new TaxableTaxes
                            {
                                txval = Convert.ToDecimal(Taxable.ToString("F02", CultureInfo.InvariantCulture)),
                                camt = Convert.ToDecimal((CentralTax).ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal((StateGST).ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal((IGST).ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal((Cess).ToString("F02", CultureInfo.InvariantCulture))
                            };
                            #endregion
                        }
                        else if (rec == 5)
                        {
                            #region advances
                            // Advances at index 5 reuse the TaxableNegativeTaxes type of b2c,
                            // matching the second index on which bNegative is true. A negative
                            // taxable value such as -5000 therefore arrives here as -5000.00.
                            sData.table4.at = new TaxableNegativeTaxes
                            {
                                txval = Convert.ToDecimal(Taxable.ToString("F02", CultureInfo.InvariantCulture)),
                                camt = Convert.ToDecimal((CentralTax).ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal((StateGST).ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal((IGST).ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal((Cess).ToString("F02", CultureInfo.InvariantCulture))
                            };
                            #endregion
                        }
                        else if (rec == 6)
                        {
                            #region Inward supplies liable to reverse charge
                            // Reverse-charge inward supplies sit at index 6, the last index before
                            // the skipped index 7. Every amount here has passed the positive-only
                            // gate.
                            sData.table4.rchrg = new TaxableTaxes
                            {
                                txval = Convert.ToDecimal(Taxable.ToString("F02", CultureInfo.InvariantCulture)),
                                camt = Convert.ToDecimal((CentralTax).ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal((StateGST).ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal((IGST).ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal((Cess).ToString("F02", CultureInfo.InvariantCulture))
                            };
                            #endregion
                        }
                        else if (rec == 8)
                        {
                            #region Credit Notes issued in respect of transactions
                            // Credit notes read index 8. Because the gate is positive-only here, a
                            // credit note typed as "-300" is sent as 0.00, while "300" is sent as
                            // 300.00.
                            sData.table4.cr_nt = new TaxableTaxes
                            {
                                txval = Convert.ToDecimal(Taxable.ToString("F02", CultureInfo.InvariantCulture)),
                                camt = Convert.ToDecimal((CentralTax).ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal((StateGST).ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal((IGST).ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal((Cess).ToString("F02", CultureInfo.InvariantCulture))
                            };
                            #endregion
                        }
                        else if (rec == 9)
                        {
                            #region Debit Notes issued in respect of transactions
                            // Debit notes at index 9 follow the same positive-only rule and the
                            // same five-field shape as the credit notes.
                            sData.table4.dr_nt = new TaxableTaxes
                            {
                                txval = Convert.ToDecimal(Taxable.ToString("F02", CultureInfo.InvariantCulture)),
                                camt = Convert.ToDecimal((CentralTax).ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal((StateGST).ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal((IGST).ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal((Cess).ToString("F02", CultureInfo.InvariantCulture))
                            };
                            #endregion
                        }
                        else if (rec == 10)
                        {
                            #region Supplies / tax declared tobe amended through Table-9 of FORM GSTR-1 of succeeding Financial year (+)
                            // Index 10 fills amd_pos with the full five-field shape, each value
                            // rounded to two decimals.
                            sData.table4.amd_pos = new TaxableTaxes
                            {
                                txval = Convert.ToDecimal(Taxable.ToString("F02", CultureInfo.InvariantCulture)),
                                camt = Convert.ToDecimal((CentralTax).ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal((StateGST).ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal((IGST).ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal((Cess).ToString("F02", CultureInfo.InvariantCulture))
                            };
                            #endregion
                        }
                        else if (rec == 11)
                        {
                            #region Supplies / tax declared tobe amended through Table-9 of FORM GSTR-1 of succeeding Financial year (-)
                            // amd_neg at index 11 receives the same positive-only values as
                            // amd_pos. A minus sign typed in this row turns the amount into 0.00,
                            // so the only thing that separates the two is the property that gets
                            // filled.
                            sData.table4.amd_neg = new TaxableTaxes
                            {
                                txval = Convert.ToDecimal(Taxable.ToString("F02", CultureInfo.InvariantCulture)),
                                camt = Convert.ToDecimal((CentralTax).ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal((StateGST).ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal((IGST).ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal((Cess).ToString("F02", CultureInfo.InvariantCulture))
                            };
                            #endregion
                        }
                    }
                    // The counter also moves on for skipped indexes, so indexes 7, 12 and 13 still
                    // take up a position, and the rows after them keep their fixed meaning.
                    rec++;
                }
                #endregion
                #region  5. Details of Outward supplies made during the financial year on which tax is not payable (Nil rated, exempted and non GST outward supplies )
                // The flag value "A" is set on table 5 even when gvPTII5 has no rows.
                sData.table5.flag = "A";
                // Table 5 maps indexes 0 to 5 and 7 to 10. Indexes 6, 11, 12 and 13 are skipped.
                // Only the taxable value reaches the payload, although all tax columns are parsed.
                int row1 = 0;
                // Table 5 walks gvPTII5 with its own counter and the same read-by-position scheme
                // as table 4, but no index here allows negative values.
                while (row1 < lstGSTR9.gvPTII5.Count)
                {
                    // The four tax locals are filled for every mapped row and then thrown away,
                    // because table5 entries take only txval.
                    decimal Taxable = 0.00m;
                    decimal CentralTax = 0.00m;
                    decimal StateGST = 0.00m;
                    decimal IGST = 0.00m;
                    decimal Cess = 0.00m;
                    DGVGSTR9 row = lstGSTR9.gvPTII5[row1];
                    // Skipped indexes leave their table5 properties unset. Index 7 maps to credit
                    // notes, not to index 6, so inserting a grid row moves every later mapping.
                    if (row1 == 6 || row1 == 11 || row1 == 12 || row1 == 13)
                    {
                    }
                    else
                    {
                        // Table 5 has no bNegative, so the taxable value of every mapped row must
                        // be strictly positive. For example, "-500" on the nil-rated row, index 4,
                        // is sent as txval 0.00.
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(row.TaxableValue)))
                        {
                            decimal GrossTaxableValue = 0;
                            if (decimal.TryParse(Convert.ToString(row.TaxableValue), out GrossTaxableValue))
                            {
                                if (GrossTaxableValue > 0)
                                {
                                    Taxable = Convert.ToDecimal(row.TaxableValue);
                                }
                            }
                        }
                        // The tax columns are checked and converted the same way as in table 4,
                        // but their results are never read again in this loop.
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(row.CGST)))
                        {
                            decimal GCentralTax = 0;
                            if (decimal.TryParse(Convert.ToString(row.CGST), out GCentralTax))
                            {
                                if (GCentralTax > 0)
                                {
                                    CentralTax = Convert.ToDecimal(row.CGST);
                                }
                            }
                        }
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(row.SGST)))
                        {
                            decimal GStateGST = 0;
                            if (decimal.TryParse(Convert.ToString(row.SGST), out GStateGST))
                            {
                                if (GStateGST > 0)
                                {
                                    StateGST = Convert.ToDecimal(row.SGST);
                                }
                            }
                        }
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(row.IGST)))
                        {
                            decimal GIGST = 0;
                            if (decimal.TryParse(Convert.ToString(row.IGST), out GIGST))
                            {
                                if (GIGST > 0)
                                {
                                    IGST = Convert.ToDecimal(row.IGST);
                                }
                            }
                        }
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(row.Cess)))
                        {
                            decimal GCess = 0;
                            if (decimal.TryParse(Convert.ToString(row.Cess), out GCess))
                            {
                                if (GCess > 0)
                                {
                                    Cess = Convert.ToDecimal(row.Cess);
                                }
                            }
                        }
                        if (row1 == 0)
                        {
                            #region ZERO RATED
                            // Table 5 entries carry only txval, so the tax amounts parsed above
                            // are not sent for these rows.
                            sData.table5.zero_rtd = new TaxableValueTax
                            {
                                txval = Convert.ToDecimal((Taxable).ToString("F02", CultureInfo.InvariantCulture))
                            };
                            #endregion
                        }
                        else if (row1 == 1)
                        {
                            #region SEZ(Supplies to SEZs)
                            // Index 1 maps to table5.sez. This is a single-value TaxableValueTax,
                            // unlike table4.sez, which also carries IGST and cess.
                            sData.table5.sez = new TaxableValueTax
                            {
                                txval = Convert.ToDecimal((Taxable).ToString("F02", CultureInfo.InvariantCulture))
                            };
                            #endregion
                        }
                        else if (row1 == 2)
                        {
                            #region ON WHICH TAX IS PAYABLE BY RCM
                            // Index 2 fills rchrg with the taxable value only.
                            sData.table5.rchrg = new TaxableValueTax
                            {
                                txval = Convert.ToDecimal((Taxable).ToString("F02", CultureInfo.InvariantCulture))
                            };
                            #endregion
                        }
                        else if (row1 == 3)
                        {
                            #region EXEMPTED (FROM GST)
                            // Exempted supplies come from index 3. Like every table 5 entry, they
                            // are sent as a single rounded txval, so 7500.456 becomes 7500.46.
                            sData.table5.exmt = new TaxableValueTax
                            {
                                txval = Convert.ToDecimal((Taxable).ToString("F02", CultureInfo.InvariantCulture))
                            };
                            #endregion
                        }
                        else if (row1 == 4)
                        {
                            #region NIL RATED
                            // Nil-rated supplies come from index 4. A blank taxable cell still
                            // creates the nil object, with txval 0.00, as long as the grid has
                            // that row. A grid with only four rows leaves nil unset.
                            sData.table5.nil = new TaxableValueTax
                            {
                                txval = Convert.ToDecimal((Taxable).ToString("F02", CultureInfo.InvariantCulture))
                            };
                            #endregion
                        }
                        else if (row1 == 5)
                        {
                            #region NON - GST OUTWARD SUPPLIES
                            // Index 5 is the last mapped row before the skipped index 6.
                            sData.table5.non_gst = new TaxableValueTax
                            {
                                txval = Convert.ToDecimal((Taxable).ToString("F02", CultureInfo.InvariantCulture))
                            };
                            #endregion
                        }
                        else if (row1 == 7)
                        {
                            #region 13.Credit Note issued in respect of transactions specified in (B) to (E) above (-)
                            // A minus sign typed for a credit note is not kept. The positive-only
                            // gate turns "-300" into 0.00, and only "300" reaches cr_nt as 300.00.
                            sData.table5.cr_nt = new TaxableValueTax
                            {
                                txval = Convert.ToDecimal((Taxable).ToString("F02", CultureInfo.InvariantCulture))
                            };
                            #endregion
                        }
                        else if (row1 == 8)
                        {
                            #region 14.Debit Note issued in respect of transactions specified in (B) to (E) above(+)
                            // Debit notes at index 8 go to dr_nt with the same single-value shape.
                            sData.table5.dr_nt = new TaxableValueTax
                            {
                                txval = Convert.ToDecimal((Taxable).ToString("F02", CultureInfo.InvariantCulture))
                            };
                            #endregion
                        }
                        else if (row1 == 9)
                        {
                            #region 15. Supplies / tax declared to be amended through  Table - 9 of Form GSTR - 1 of succeeding financial year(+)														
                            // Index 9 fills amd_pos with the taxable value only.
                            sData.table5.amd_pos = new TaxableValueTax
                            {
                                txval = Convert.ToDecimal((Taxable).ToString("F02", CultureInfo.InvariantCulture))
                            };
                            #endregion
                        }
                        else if (row1 == 10)
                        {
                            #region 16. Supplies / tax declared to be amended through  Table - 9 of Form GSTR - 1 of succeeding financial year(-)														
                            // Index 10 fills amd_neg, the last mapped table 5 row. Rows 11 to 13
                            // are skipped, and any row beyond 13 is parsed but matches no branch.
                            sData.table5.amd_neg = new TaxableValueTax
                            {
                                txval = Convert.ToDecimal((Taxable).ToString("F02", CultureInfo.InvariantCulture))
                            };
                            #endregion
                        }
                    }
                    // The counter is incremented for every row, skipped ones included, so each
                    // grid position keeps its fixed meaning.
                    row1++;
                }
                #endregion
                #region 6. Details of ITC availed during the financial year (A. ITC as declared in returns filed during the financial year)
                // The four lists are created before the loop. An empty grid therefore yields empty
                // lists, not null lists, in table 6.
                sData.table6.flag = "A";
                // Each of the three supply lists can receive at most three entries, one per index
                // in its group, and iog at most two. A grid that ends before a group's last index
                // gives that list fewer entries.
                sData.table6.supp_non_rchrg = new List<SupplyTypeTaxes>();
                sData.table6.supp_rchrg_unreg = new List<SupplyTypeTaxes>();
                sData.table6.supp_rchrg_reg = new List<SupplyTypeTaxes>();
                sData.table6.iog = new List<IOGSupplyTypeTaxes>();
                // Table 6 reads gvPTIII6 by position. Index 0 is read but produces nothing.
                // Indexes 15, 16, 20 and 21 are skipped outright. Indexes 1 to 14 and 17 to 19 are
                // mapped.
                int row2 = 0;
                // Table 6 walks gvPTIII6 with its own counter. Only the index decides which list
                // or object a row feeds.
                while (row2 < lstGSTR9.gvPTIII6.Count)
                {
                    // Table 6 has no taxable-value local, so the TaxableValue column of gvPTIII6
                    // is never read.
                    decimal CentralTax = 0.00m;
                    decimal StateGST = 0.00m;
                    decimal IGST = 0.00m;
                    decimal Cess = 0.00m;
                    DGVGSTR9 row = lstGSTR9.gvPTIII6[row2];
                    // Skipped rows are not even parsed, so their contents never affect the
                    // payload.
                    if (row2 == 15 || row2 == 16 || row2 == 20 || row2 == 21)
                    {
                    }
                    else
                    {
                        // Every column here is gated positive-only. A reversal typed as "-40" on
                        // the ISD row, for example, becomes 0.00 rather than -40.
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(row.CGST)))
                        {
                            decimal GCentralTax = 0;
                            if (decimal.TryParse(Convert.ToString(row.CGST), out GCentralTax))
                            {
                                if (GCentralTax > 0)
                                {
                                    CentralTax = Convert.ToDecimal(row.CGST);
                                }
                            }
                        }
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(row.SGST)))
                        {
                            decimal GStateGST = 0;
                            if (decimal.TryParse(Convert.ToString(row.SGST), out GStateGST))
                            {
                                if (GStateGST > 0)
                                {
                                    StateGST = Convert.ToDecimal(row.SGST);
                                }
                            }
                        }
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(row.IGST)))
                        {
                            decimal GIGST = 0;
                            if (decimal.TryParse(Convert.ToString(row.IGST), out GIGST))
                            {
                                if (GIGST > 0)
                                {
                                    IGST = Convert.ToDecimal(row.IGST);
                                }
                            }
                        }
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(row.Cess)))
                        {
                            decimal GCess = 0;
                            if (decimal.TryParse(Convert.ToString(row.Cess), out GCess))
                            {
                                if (GCess > 0)
                                {
                                    Cess = Convert.ToDecimal(row.Cess);
                                }
                            }
                        }
                        // Row 0 falls through with no output. Its amounts are still parsed, unlike
                        // the skipped indexes above.
                        if (row2 == 0)
                        {
                        }
                        else if (row2 == 1 || row2 == 2 || row2 == 3)
                        {
                            #region Inward supplies (other than imports and inward supplies liable to reverse charge)(a)Input(b)Capital Goods(c)Input Services
                            // Each group of three consecutive rows maps to the itc_typ codes "ip",
                            // "cg" and "is" in that order. Every group member adds its own list
                            // entry, so a full grid adds three entries per list.
                            string taxtype = string.Empty;
                            // Only 1, 2 or 3 can reach this chain, so taxtype always ends up as
                            // one of the three codes and is never left empty.
                            if (row2 == 1)
                            {
                                taxtype = "ip";
                            }
                            else if (row2 == 2)
                            {
                                taxtype = "cg";
                            }
                            else if (row2 == 3)
                            {
                                taxtype = "is";
                            }
                            // Add rather than assign means the entries appear in the list in
                            // grid-row order, "ip" first.
                            sData.table6.supp_non_rchrg.Add(new SupplyTypeTaxes
                            {
                                itc_typ = taxtype,
                                camt = Convert.ToDecimal((CentralTax).ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal((StateGST).ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal((IGST).ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal((Cess).ToString("F02", CultureInfo.InvariantCulture))
                            });
                            #endregion
                        }
                        else if (row2 == 4 || row2 == 5 || row2 == 6)
                        {
                            #region Inward supplies liable to reverse charge (other than 1 & 2 above) received from Unregistered Registered
                            // Rows 4 to 6 feed supp_rchrg_unreg using the same "ip", "cg", "is"
                            // order as rows 1 to 3.
                            string taxtype = string.Empty;
                            // Only 4, 5 or 6 can reach this chain, and they give "ip", "cg" and
                            // "is" respectively.
                            if (row2 == 4)
                            {
                                taxtype = "ip";
                            }
                            else if (row2 == 5)
                            {
                                taxtype = "cg";
                            }
                            else if (row2 == 6)
                            {
                                taxtype = "is";
                            }
                            // Entries are appended row by row. A grid that ends after index 5
                            // gives supp_rchrg_unreg two entries, "ip" then "cg", and no "is"
                            // entry.
                            sData.table6.supp_rchrg_unreg.Add(new SupplyTypeTaxes
                            {
                                itc_typ = taxtype,
                                camt = Convert.ToDecimal((CentralTax).ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal((StateGST).ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal((IGST).ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal((Cess).ToString("F02", CultureInfo.InvariantCulture))
                            });

                            #endregion
                        }
                        else if (row2 == 7 || row2 == 8 || row2 == 9)
                        {
                            #region Inward supplies liable to reverse charge (other than 1 & 2 above)received from Registered(a)Input(b)Capital Goods(c)Input Services
                            // Rows 7 to 9 feed supp_rchrg_reg in the same order.
                            string taxtype = string.Empty;
                            // For the registered reverse-charge group, index 7 is "ip", 8 is "cg"
                            // and 9 is "is".
                            if (row2 == 7)
                            {
                                taxtype = "ip";
                            }
                            else if (row2 == 8)
                            {
                                taxtype = "cg";
                            }
                            else if (row2 == 9)
                            {
                                taxtype = "is";
                            }
                            // Append order follows grid order here too, so a full grid yields
                            // three entries in ip, cg, is order.
                            sData.table6.supp_rchrg_reg.Add(new SupplyTypeTaxes
                            {
                                itc_typ = taxtype,
                                camt = Convert.ToDecimal((CentralTax).ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal((StateGST).ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal((IGST).ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal((Cess).ToString("F02", CultureInfo.InvariantCulture))
                            });
                            #endregion
                        }
                        else if (row2 == 10 || row2 == 11)
                        {
                            #region Import of Goods (a)Input (b)Capital Goods
                            // Import of goods has only two rows, "ip" and "cg". There is no "is"
                            // entry.
                            string taxtype = string.Empty;
                            // Only 10 or 11 arrive here, mapped to "ip" and "cg".
                            if (row2 == 10)
                            {
                                taxtype = "ip";
                            }
                            else if (row2 == 11)
                            {
                                taxtype = "cg";
                            }
                            // IOG entries carry only IGST and cess. CGST and SGST parsed for rows
                            // 10 and 11 are dropped.
                            sData.table6.iog.Add(new IOGSupplyTypeTaxes
                            {
                                itc_typ = taxtype,
                                iamt = Convert.ToDecimal((IGST).ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal((Cess).ToString("F02", CultureInfo.InvariantCulture))
                            });
                            #endregion
                        }
                        else if (row2 == 12)
                        {
                            #region Import of Services
                            // Import of services keeps only IGST and cess.
                            sData.table6.ios = new SemiTaxes
                            {
                                iamt = Convert.ToDecimal((IGST).ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal((Cess).ToString("F02", CultureInfo.InvariantCulture))
                            };
                            #endregion
                        }
                        else if (row2 == 13)
                        {
                            #region Input Tax Credit received from ISD
                            // ISD credit at index 13 keeps all four tax heads in a single Taxes
                            // object rather than in a list entry.
                            sData.table6.isd = new TelsaRix.Schema.Models.GSTR9.Taxes
                            {
                                camt = Convert.ToDecimal((CentralTax).ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal((StateGST).ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal((IGST).ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal((Cess).ToString("F02", CultureInfo.InvariantCulture))
                            };
                            #endregion
                        }
                        else if (row2 == 14)
                        {
                            #region ITC Claimed which was either reserved in part or reversed in full
                            // Index 14 fills itc_clmd. The next two indexes, 15 and 16, are
                            // skipped before any parsing.
                            sData.table6.itc_clmd = new TelsaRix.Schema.Models.GSTR9.Taxes
                            {
                                camt = Convert.ToDecimal((CentralTax).ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal((StateGST).ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal((IGST).ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal((Cess).ToString("F02", CultureInfo.InvariantCulture))
                            };
                            #endregion
                        }
                        else if (row2 == 17)
                        {
                            #region TRAN1
                            // TRAN rows carry only CGST and SGST. IGST and cess parsed for rows 17
                            // and 18 are not sent.
                            sData.table6.tran1 = new TRANSTaxes
                            {
                                camt = Convert.ToDecimal((CentralTax).ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal((StateGST).ToString("F02", CultureInfo.InvariantCulture))
                            };
                            #endregion
                        }
                        else if (row2 == 18)
                        {
                            #region TRAN2
                            // Index 18 fills tran2 with the same two-field shape as tran1.
                            sData.table6.tran2 = new TRANSTaxes
                            {
                                camt = Convert.ToDecimal((CentralTax).ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal((StateGST).ToString("F02", CultureInfo.InvariantCulture))
                            };
                            #endregion
                        }
                        else if (row2 == 19)
                        {
                            #region OTHER
                            // Index 19 is the last mapped table 6 row. Here other is a single
                            // Taxes object, whereas table7.other is a list. Indexes 20 and 21 are
                            // skipped, and later indexes are parsed but not assigned.
                            sData.table6.other = new TelsaRix.Schema.Models.GSTR9.Taxes
                            {
                                camt = Convert.ToDecimal((CentralTax).ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal((StateGST).ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal((IGST).ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal((Cess).ToString("F02", CultureInfo.InvariantCulture))
                            };
                            #endregion
                        }
                    }
                    // The counter also advances for skipped rows, so each later index stays pinned
                    // to its field.
                    row2++;
                }
                #endregion
                #region  7. Details of ITC Reversed and Ineligible ITC for the financial year
                // The other list is created even when gvPTIII7 is empty, so table7.other is never
                // null.
                sData.table7.flag = "A";
                sData.table7.other = new List<OtherTaxes>();
                // Table 7 uses its own counter over gvPTIII7 with the same position-based mapping.
                int row3 = 0;
                while (row3 < lstGSTR9.gvPTIII7.Count)
                {
                    // Table 7 reads only the four tax heads. There is no taxable-value local, so
                    // that column of the grid is ignored.
                    decimal CentralTax = 0.00m;
                    decimal StateGST = 0.00m;
                    decimal IGST = 0.00m;
                    decimal Cess = 0.00m;
                    DGVGSTR9 row = lstGSTR9.gvPTIII7[row3];
                    // Table 7 skips indexes 8 and 9. Indexes 0 to 7 map to the rule, section and
                    // TRAN reversals and to one "other" entry.
                    if (row3 == 8 || row3 == 9)
                    {
                    }
                    else
                    {
                        // Reversals are accepted only as positive amounts. For example, "2500" on
                        // the rule 42 row becomes 2500.00, while "-2500" becomes 0.00.
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(row.CGST)))
                        {
                            decimal GCentralTax = 0;
                            if (decimal.TryParse(Convert.ToString(row.CGST), out GCentralTax))
                            {
                                if (GCentralTax > 0)
                                {
                                    CentralTax = Convert.ToDecimal(row.CGST);
                                }
                            }
                        }
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(row.SGST)))
                        {
                            decimal GStateGST = 0;
                            if (decimal.TryParse(Convert.ToString(row.SGST), out GStateGST))
                            {
                                if (GStateGST > 0)
                                {
                                    StateGST = Convert.ToDecimal(row.SGST);
                                }
                            }
                        }
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(row.IGST)))
                        {
                            decimal GIGST = 0;
                            if (decimal.TryParse(Convert.ToString(row.IGST), out GIGST))
                            {
                                if (GIGST > 0)
                                {
                                    IGST = Convert.ToDecimal(row.IGST);
                                }
                            }
                        }
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(row.Cess)))
                        {
                            decimal GCess = 0;
                            if (decimal.TryParse(Convert.ToString(row.Cess), out GCess))
                            {
                                if (GCess > 0)
                                {
                                    Cess = Convert.ToDecimal(row.Cess);
                                }
                            }
                        }
                        if (row3 == 0)
                        {
                            #region As per rule 37
                            // The rule 37 reversal comes from index 0 and keeps all four tax
                            // heads, each rounded to two decimals.
                            sData.table7.rule37 = new TelsaRix.Schema.Models.GSTR9.Taxes
                            {
                                camt = Convert.ToDecimal((CentralTax).ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal((StateGST).ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal((IGST).ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal((Cess).ToString("F02", CultureInfo.InvariantCulture))
                            };
                            #endregion
                        }
                        else if (row3 == 1)
                        {
                            #region As per rule 39
                            // Index 1 fills rule39.
                            sData.table7.rule39 = new TelsaRix.Schema.Models.GSTR9.Taxes
                            {
                                camt = Convert.ToDecimal((CentralTax).ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal((StateGST).ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal((IGST).ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal((Cess).ToString("F02", CultureInfo.InvariantCulture))
                            };
                            #endregion
                        }
                        else if (row3 == 2)
                        {
                            #region As per rule 42
                            // Index 2 fills rule42.
                            sData.table7.rule42 = new TelsaRix.Schema.Models.GSTR9.Taxes
                            {
                                camt = Convert.ToDecimal((CentralTax).ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal((StateGST).ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal((IGST).ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal((Cess).ToString("F02", CultureInfo.InvariantCulture))
                            };
                            #endregion
                        }
                        else if (row3 == 3)
                        {
                            #region As per rule 43
                            // Index 3 fills rule43.
                            sData.table7.rule43 = new TelsaRix.Schema.Models.GSTR9.Taxes
                            {
                                camt = Convert.ToDecimal((CentralTax).ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal((StateGST).ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal((IGST).ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal((Cess).ToString("F02", CultureInfo.InvariantCulture))
                            };
                            #endregion
                        }
                        else if (row3 == 4)
                        {
                            #region As per section 17(5)
                            // Index 4 fills sec17, the last four-head object before the two TRAN
                            // reversals.
                            sData.table7.sec17 = new TelsaRix.Schema.Models.GSTR9.Taxes
                            {
                                camt = Convert.ToDecimal((CentralTax).ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal((StateGST).ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal((IGST).ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal((Cess).ToString("F02", CultureInfo.InvariantCulture))
                            };
                            #endregion
                        }
                        else if (row3 == 5)
                        {
                            #region TRAN1
                            // Reversal TRAN entries carry CGST and SGST only.
                            sData.table7.revsl_tran1 = new TRANSTaxes
                            {
                                camt = Convert.ToDecimal((CentralTax).ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal((StateGST).ToString("F02", CultureInfo.InvariantCulture))
                            };
                            #endregion
                        }
                        else if (row3 == 6)
                        {
                            #region TRAN2
                            // Index 6 fills revsl_tran2, again with CGST and SGST only. IGST and
                            // cess parsed for indexes 5 and 6 are dropped.
                            sData.table7.revsl_tran2 = new TRANSTaxes
                            {
                                camt = Convert.ToDecimal((CentralTax).ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal((StateGST).ToString("F02", CultureInfo.InvariantCulture))
                            };
                            #endregion
                        }
                        else if (row3 == 7)
                        {
                            #region Other
                            // Only one "other" entry is ever added, always with the fixed
                            // description "other1", because only index 7 reaches this branch.
                            sData.table7.other.Add(new OtherTaxes
                            {
                                desc = "other1",
                                camt = Convert.ToDecimal((CentralTax).ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal((StateGST).ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal((IGST).ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal((Cess).ToString("F02", CultureInfo.InvariantCulture))
                            }); ;
                            #endregion
                        }
                    }
                    // Indexes after 9 reach the else branch, are parsed and then match no mapping,
                    // so they add nothing to table7.
                    row3++;
                }
                #endregion
                #region  8. Details of ITC availed during the financial year (B. ITC availed  for the financial year)
                // Table 8 has no flag set here. Only indexes 2, 4, 5 and 6 of gvPTIII8 produce
                // output. Index 10 is skipped, and the remaining indexes are parsed but not sent.
                int row4 = 0;
                // Table 8 walks gvPTIII8 by position. A grid with fewer than three rows leaves
                // every table8 member unset, because the first mapped index is 2.
                while (row4 < lstGSTR9.gvPTIII8.Count)
                {
                    // Only the four tax heads are tracked for table 8.
                    decimal CentralTax = 0.00m;
                    decimal StateGST = 0.00m;
                    decimal IGST = 0.00m;
                    decimal Cess = 0.00m;
                    DGVGSTR9 row = lstGSTR9.gvPTIII8[row4];
                    // Index 10 is excluded before parsing, so nothing typed on that row can reach
                    // the payload.
                    if (row4 == 10) //Total AddLine
                    {

                    }
                    else
                    {
                        // This is the same positive-only gate as the other ITC tables. Blank,
                        // zero, negative and non-numeric text all give 0.00.
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(row.CGST)))
                        {
                            decimal GCentralTax = 0;
                            if (decimal.TryParse(Convert.ToString(row.CGST), out GCentralTax))
                            {
                                if (GCentralTax > 0)
                                {
                                    CentralTax = Convert.ToDecimal(row.CGST);
                                }
                            }
                        }
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(row.SGST)))
                        {
                            decimal GStateGST = 0;
                            if (decimal.TryParse(Convert.ToString(row.SGST), out GStateGST))
                            {
                                if (GStateGST > 0)
                                {
                                    StateGST = Convert.ToDecimal(row.SGST);
                                }
                            }
                        }
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(row.IGST)))
                        {
                            decimal GIGST = 0;
                            if (decimal.TryParse(Convert.ToString(row.IGST), out GIGST))
                            {
                                if (GIGST > 0)
                                {
                                    IGST = Convert.ToDecimal(row.IGST);
                                }
                            }
                        }
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(row.Cess)))
                        {
                            decimal GCess = 0;
                            if (decimal.TryParse(Convert.ToString(row.Cess), out GCess))
                            {
                                if (GCess > 0)
                                {
                                    Cess = Convert.ToDecimal(row.Cess);
                                }
                            }
                        }
                        // Indexes 0, 1, 3 and 7 to 9 have no branch, so their values never leave
                        // this loop.
                        if (row4 == 2)
                        {
                            #region ITC on inward supplies
                            // Index 2 fills itc_inwd_supp with all four heads.
                            sData.table8.itc_inwd_supp = new TelsaRix.Schema.Models.GSTR9.Taxes()
                            {
                                camt = Convert.ToDecimal(CentralTax.ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal(StateGST.ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal(IGST.ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal(Cess.ToString("F02", CultureInfo.InvariantCulture))
                            };
                            #endregion
                        }
                        else if (row4 == 4)
                        {
                            #region ITC available but not availed
                            // Index 4 fills itc_nt_availd. Index 3, which falls between the two,
                            // has no mapping.
                            sData.table8.itc_nt_availd = new TelsaRix.Schema.Models.GSTR9.Taxes()
                            {
                                camt = Convert.ToDecimal(CentralTax.ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal(StateGST.ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal(IGST.ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal(Cess.ToString("F02", CultureInfo.InvariantCulture))
                            };
                            #endregion
                        }
                        else if (row4 == 5)
                        {
                            #region ITC which is ineligible
                            // Index 5 fills itc_nt_eleg.
                            sData.table8.itc_nt_eleg = new TelsaRix.Schema.Models.GSTR9.Taxes()
                            {
                                camt = Convert.ToDecimal(CentralTax.ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal(StateGST.ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal(IGST.ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal(Cess.ToString("F02", CultureInfo.InvariantCulture))
                            };
                            #endregion
                        }
                        else if (row4 == 6)
                        {
                            #region IGST paid on import of goods
                            // All four tax heads are sent for the import row, unlike the
                            // IGST-and-cess shape used in table 6.
                            sData.table8.iog_taxpaid = new TelsaRix.Schema.Models.GSTR9.Taxes()
                            {
                                camt = Convert.ToDecimal(CentralTax.ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal(StateGST.ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal(IGST.ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal(Cess.ToString("F02", CultureInfo.InvariantCulture))
                            };
                            #endregion
                        }
                    }
                    // Moving past index 10 keeps the loop going, so rows 11 and beyond are also
                    // parsed and then dropped.
                    row4++;
                }

                #endregion
                #region 9. Details of tax paid as declared in returns filed during the financial year
                // Table 9 reads gvPTIV9 by position: IGST, CGST, SGST, cess, interest, late fee,
                // penalty and others, at indexes 0 to 7. No index is skipped.
                sData.table9.flag = "A";
                // Table 9 walks gvPTIV9 with its own counter. There is no skip list, so every row
                // is parsed.
                int row5 = 0;
                while (row5 < lstGSTR9.gvPTIV9.Count)
                {
                    // Taxable here stores the TaxPayable column, not a taxable value. It is the
                    // one local that every table9 object reads.
                    decimal Taxable = 0.00m;
                    decimal Cash = 0.00m;
                    decimal CentralTax = 0.00m;
                    decimal StateGST = 0.00m;
                    decimal IGST = 0.00m;
                    decimal Cess = 0.00m;

                    DGVGSTR9 row = lstGSTR9.gvPTIV9[row5];
                    // TaxPayable is held in Taxable and is the only value these table9 entries
                    // carry. The other columns are parsed but not placed in this table.
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(row.TaxPayable)))
                    {
                        // A TaxPayable that is "0", blank or negative gives txpyble 0.00, while
                        // "18000.5" gives 18000.50.
                        decimal GTax = 0;
                        if (decimal.TryParse(Convert.ToString(row.TaxPayable), out GTax))
                        {
                            if (GTax > 0)
                            {
                                Taxable = Convert.ToDecimal(row.TaxPayable);
                            }
                        }
                    }
                    // The paid-through-cash gate mirrors the TaxPayable gate, so Cash keeps 0.00
                    // for blank, zero, negative or unparsable text.
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(row.Paidthroughcash)))
                    {
                        decimal GCash = 0;
                        if (decimal.TryParse(Convert.ToString(row.Paidthroughcash), out GCash))
                        {
                            if (GCash > 0)
                            {
                                Cash = Convert.ToDecimal(row.Paidthroughcash);
                            }
                        }
                    }
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(row.CGST)))
                    {
                        decimal GCentralTax = 0;
                        if (decimal.TryParse(Convert.ToString(row.CGST), out GCentralTax))
                        {
                            if (GCentralTax > 0)
                            {
                                CentralTax = Convert.ToDecimal(row.CGST);
                            }
                        }
                    }
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(row.SGST)))
                    {
                        decimal GStateGST = 0;
                        if (decimal.TryParse(Convert.ToString(row.SGST), out GStateGST))
                        {
                            if (GStateGST > 0)
                            {
                                StateGST = Convert.ToDecimal(row.SGST);
                            }
                        }
                    }
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(row.IGST)))
                    {
                        decimal GIGST = 0;
                        if (decimal.TryParse(Convert.ToString(row.IGST), out GIGST))
                        {
                            if (GIGST > 0)
                            {
                                IGST = Convert.ToDecimal(row.IGST);
                            }
                        }
                    }
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(row.Cess)))
                    {
                        decimal GCess = 0;
                        if (decimal.TryParse(Convert.ToString(row.Cess), out GCess))
                        {
                            if (GCess > 0)
                            {
                                Cess = Convert.ToDecimal(row.Cess);
                            }
                        }
                    }
                    if (row5 == 0)
                    {
                        #region IGST
                        // Only txpyble is filled, from the TaxPayable column of that row.
                        sData.table9.iamt = new TaxpayablePaidIGSTTaxes
                        {
                            txpyble = Convert.ToDecimal(Taxable.ToString("F02", CultureInfo.InvariantCulture))
                        };
                        #endregion
                    }
                    else if (row5 == 1)
                    {
                        #region CGST
                        // Each head has its own payload type, here TaxpayablePaidCGSTTaxes for
                        // index 1, even though all four carry only txpyble in this method.
                        sData.table9.camt = new TaxpayablePaidCGSTTaxes
                        {
                            txpyble = Convert.ToDecimal(Taxable.ToString("F02", CultureInfo.InvariantCulture))
                        };
                        #endregion
                    }
                    else if (row5 == 2)
                    {
                        #region SGST
                        // Index 2 fills samt.
                        sData.table9.samt = new TaxpayablePaidSGSTTaxes
                        {
                            txpyble = Convert.ToDecimal(Taxable.ToString("F02", CultureInfo.InvariantCulture))
                        };
                        #endregion
                    }
                    else if (row5 == 3)
                    {
                        #region CESS
                        // Index 3 fills csamt.
                        sData.table9.csamt = new TaxpayablePaidCessTaxes
                        {
                            txpyble = Convert.ToDecimal(Taxable.ToString("F02", CultureInfo.InvariantCulture))
                        };
                        #endregion
                    }
                    else if (row5 == 4)
                    {
                        #region Interest
                        // Interest, late fee, penalty and others at indexes 4 to 7 all use the
                        // TaxpayablePaidCashTaxes type.
                        sData.table9.intr = new TaxpayablePaidCashTaxes
                        {
                            txpyble = Convert.ToDecimal(Taxable.ToString("F02", CultureInfo.InvariantCulture))
                        };
                        #endregion
                    }
                    else if (row5 == 5)
                    {
                        #region Late Fee
                        // Index 5 fills fee.
                        sData.table9.fee = new TaxpayablePaidCashTaxes
                        {
                            txpyble = Convert.ToDecimal(Taxable.ToString("F02", CultureInfo.InvariantCulture))
                        };
                        #endregion
                    }
                    else if (row5 == 6)
                    {
                        #region Penalty
                        // Index 6 fills pen.
                        sData.table9.pen = new TaxpayablePaidCashTaxes
                        {
                            txpyble = Convert.ToDecimal(Taxable.ToString("F02", CultureInfo.InvariantCulture))
                        };
                        #endregion
                    }
                    else if (row5 == 7)
                    {
                        #region Others
                        // Index 7 fills other, the last mapped row. Later rows are parsed and
                        // discarded.
                        sData.table9.other = new TaxpayablePaidCashTaxes
                        {
                            txpyble = Convert.ToDecimal(Taxable.ToString("F02", CultureInfo.InvariantCulture))
                        };
                        #endregion
                    }
                    row5++;
                }
                #endregion
                #region 10. Particulars of the transactions for the financial year declared in returns of succeeding financial year or upto september of next financial year 
                // Table 10 maps indexes 0 to 3 of gvPTV10: debit-note amendments, credit-note
                // amendments, ITC reversal and ITC availed. No index is skipped.
                int row6 = 0;
                // Table 10 walks gvPTV10 by position and, like table 8, sets no flag.
                while (row6 < lstGSTR9.gvPTV10.Count)
                {
                    // The five locals reset on every row, and only indexes 0 and 1 use the taxable
                    // value.
                    decimal Taxable = 0.00m;
                    decimal CentralTax = 0.00m;
                    decimal StateGST = 0.00m;
                    decimal IGST = 0.00m;
                    decimal Cess = 0.00m;

                    DGVGSTR9 row = lstGSTR9.gvPTV10[row6];
                    // All five columns use the positive-only gate, including on the credit-note
                    // amendment row, so "-900" there is sent as 0.00.
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(row.TaxableValue)))
                    {
                        decimal GTaxable = 0;
                        if (decimal.TryParse(Convert.ToString(row.TaxableValue), out GTaxable))
                        {
                            if (GTaxable > 0)
                            {
                                Taxable = Convert.ToDecimal(row.TaxableValue);
                            }
                        }
                    }
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(row.CGST)))
                    {
                        decimal GCentralTax = 0;
                        if (decimal.TryParse(Convert.ToString(row.CGST), out GCentralTax))
                        {
                            if (GCentralTax > 0)
                            {
                                CentralTax = Convert.ToDecimal(row.CGST);
                            }
                        }
                    }
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(row.SGST)))
                    {
                        decimal GStateGST = 0;
                        if (decimal.TryParse(Convert.ToString(row.SGST), out GStateGST))
                        {
                            if (GStateGST > 0)
                            {
                                StateGST = Convert.ToDecimal(row.SGST);
                            }
                        }
                    }
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(row.IGST)))
                    {
                        decimal GIGST = 0;
                        if (decimal.TryParse(Convert.ToString(row.IGST), out GIGST))
                        {
                            if (GIGST > 0)
                            {
                                IGST = Convert.ToDecimal(row.IGST);
                            }
                        }
                    }
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(row.Cess)))
                    {
                        decimal GCess = 0;
                        if (decimal.TryParse(Convert.ToString(row.Cess), out GCess))
                        {
                            if (GCess > 0)
                            {
                                Cess = Convert.ToDecimal(row.Cess);
                            }
                        }
                    }
                    if (row6 == 0)
                    {
                        #region Debit Notes(Amendments)
                        // Debit-note amendments at index 0 send all five fields, each rounded to
                        // two decimals.
                        sData.table10.dbn_amd = new TaxableTaxes
                        {
                            txval = Convert.ToDecimal((Taxable).ToString("F02", CultureInfo.InvariantCulture)),
                            camt = Convert.ToDecimal((CentralTax).ToString("F02", CultureInfo.InvariantCulture)),
                            samt = Convert.ToDecimal((StateGST).ToString("F02", CultureInfo.InvariantCulture)),
                            iamt = Convert.ToDecimal((IGST).ToString("F02", CultureInfo.InvariantCulture)),
                            csamt = Convert.ToDecimal((Cess).ToString("F02", CultureInfo.InvariantCulture))
                        };
                        #endregion
                    }
                    else if (row6 == 1)
                    {
                        #region Credit Notes(Amendments)
                        // Credit-note amendments at index 1 use the same five-field shape.
                        sData.table10.cdn_amd = new TaxableTaxes
                        {
                            txval = Convert.ToDecimal((Taxable).ToString("F02", CultureInfo.InvariantCulture)),
                            camt = Convert.ToDecimal((CentralTax).ToString("F02", CultureInfo.InvariantCulture)),
                            samt = Convert.ToDecimal((StateGST).ToString("F02", CultureInfo.InvariantCulture)),
                            iamt = Convert.ToDecimal((IGST).ToString("F02", CultureInfo.InvariantCulture)),
                            csamt = Convert.ToDecimal((Cess).ToString("F02", CultureInfo.InvariantCulture))
                        };
                        #endregion
                    }
                    else if (row6 == 2)
                    {
                        #region ITC Reversal
                        // ITC rows carry tax heads only. The taxable value parsed for rows 2 and 3
                        // is not sent.
                        sData.table10.itc_rvsl = new TelsaRix.Schema.Models.GSTR9.Taxes
                        {
                            camt = Convert.ToDecimal((CentralTax).ToString("F02", CultureInfo.InvariantCulture)),
                            samt = Convert.ToDecimal((StateGST).ToString("F02", CultureInfo.InvariantCulture)),
                            iamt = Convert.ToDecimal((IGST).ToString("F02", CultureInfo.InvariantCulture)),
                            csamt = Convert.ToDecimal((Cess).ToString("F02", CultureInfo.InvariantCulture))
                        };
                        #endregion
                    }
                    else if (row6 == 3)
                    {
                        #region ITC Availed
                        // Index 3 fills itc_availd, the last mapped row. Any later row is parsed
                        // and dropped.
                        sData.table10.itc_availd = new TelsaRix.Schema.Models.GSTR9.Taxes
                        {
                            camt = Convert.ToDecimal((CentralTax).ToString("F02", CultureInfo.InvariantCulture)),
                            samt = Convert.ToDecimal((StateGST).ToString("F02", CultureInfo.InvariantCulture)),
                            iamt = Convert.ToDecimal((IGST).ToString("F02", CultureInfo.InvariantCulture)),
                            csamt = Convert.ToDecimal((Cess).ToString("F02", CultureInfo.InvariantCulture))
                        };
                        #endregion
                    }
                    row6++;
                }


                #endregion
                #region 14. Particulars of payment of tax, interest, penalty and late fee payable as per Of Assessment (Point - 1)
                // Table 14 maps indexes 0 to 4 of gvPTV14 to IGST, CGST, SGST, cess and interest.
                // Each entry carries a payable and paid pair.
                int row7 = 0;
                // Table 14 reads only the Payable and Paid columns of gvPTV14. Its tax-head
                // columns are never looked at.
                while (row7 < lstGSTR9.gvPTV14.Count)
                {
                    // Both locals restart at 0.00 for every row, so a blank Paid never inherits
                    // the previous row's amount.
                    decimal Payable = 0.00m;
                    decimal Paid = 0.00m;
                    DGVGSTR9 row = lstGSTR9.gvPTV14[row7];
                    // Payable and paid follow the same positive-only rule as the other columns. A
                    // zero, negative or blank entry is sent as 0.00.
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(row.Payable)))
                    {
                        decimal GPayable = 0;
                        if (decimal.TryParse(Convert.ToString(row.Payable), out GPayable))
                        {
                            if (GPayable > 0)
                            {
                                Payable = Convert.ToDecimal(row.Payable);
                            }
                        }
                    }
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(row.Paid)))
                    {
                        decimal GPaid = 0;
                        if (decimal.TryParse(Convert.ToString(row.Paid), out GPaid))
                        {
                            if (GPaid > 0)
                            {
                                Paid = Convert.ToDecimal(row.Paid);
                            }
                        }
                    }
                    if (row7 == 0)
                    {
                        #region IGST
                        // Index 0 fills iamt with the payable and paid pair. For example, Payable
                        // "1200" with a blank Paid gives txpyble 1200.00 and txpaid 0.00.
                        sData.table14.iamt = new TaxpayablePaidTaxes
                        {
                            txpyble = Convert.ToDecimal(Payable.ToString("F02", CultureInfo.InvariantCulture)),
                            txpaid = Convert.ToDecimal(Paid.ToString("F02", CultureInfo.InvariantCulture))
                        };
                        #endregion
                    }
                    else if (row7 == 1)
                    {
                        #region CGST
                        // Index 1 fills camt.
                        sData.table14.camt = new TaxpayablePaidTaxes
                        {
                            txpyble = Convert.ToDecimal(Payable.ToString("F02", CultureInfo.InvariantCulture)),
                            txpaid = Convert.ToDecimal(Paid.ToString("F02", CultureInfo.InvariantCulture))
                        };
                        #endregion
                    }
                    else if (row7 == 2)
                    {
                        #region SGST
                        // Index 2 fills samt.
                        sData.table14.samt = new TaxpayablePaidTaxes
                        {
                            txpyble = Convert.ToDecimal(Payable.ToString("F02", CultureInfo.InvariantCulture)),
                            txpaid = Convert.ToDecimal(Paid.ToString("F02", CultureInfo.InvariantCulture))
                        };
                        #endregion
                    }
                    else if (row7 == 3)
                    {
                        #region CESS
                        // Index 3 fills csamt.
                        sData.table14.csamt = new TaxpayablePaidTaxes
                        {
                            txpyble = Convert.ToDecimal(Payable.ToString("F02", CultureInfo.InvariantCulture)),
                            txpaid = Convert.ToDecimal(Paid.ToString("F02", CultureInfo.InvariantCulture))
                        };
                        #endregion
                    }
                    else if (row7 == 4)
                    {
                        #region Interest
                        // Index 4 fills intr, the last mapped row. This method gives table14 no
                        // penalty or fee entry, and later grid rows are dropped.
                        sData.table14.intr = new TaxpayablePaidTaxes
                        {
                            txpyble = Convert.ToDecimal(Payable.ToString("F02", CultureInfo.InvariantCulture)),
                            txpaid = Convert.ToDecimal(Paid.ToString("F02", CultureInfo.InvariantCulture))
                        };
                        #endregion
                    }
                    row7++;
                }
                #endregion
                #region 15. Particulars of payment of tax, interest, penalty and late fee payable/paid as per Order Of Appeeal/Tribunal/Court (Point - 2)  
                // Table 15 maps indexes 0 to 6 of gvPTVI15. Rows 0 to 3 are refunds and carry tax
                // heads only. Rows 4 to 6 are demands and also carry interest, penalty and fee.
                int row8 = 0;
                // Table 15 walks gvPTVI15 by position with its own counter and sets no flag.
                while (row8 < lstGSTR9.gvPTVI15.Count)
                {
                    // Seven locals reset on each row: the four tax heads plus interest, penalty
                    // and fee.
                    decimal CentralTax = 0.00m;
                    decimal StateGST = 0.00m;
                    decimal IGST = 0.00m;
                    decimal Cess = 0.00m; ;
                    decimal Interest = 0.00m;
                    decimal Penalty = 0.00m;
                    decimal Fee = 0.00m;
                    DGVGSTR9 row = lstGSTR9.gvPTVI15[row8];
                    // All seven columns are gated positive-only. A penalty typed as "-50", for
                    // example, is sent as pen 0.00.
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(row.CGST)))
                    {
                        decimal GCentralTax = 0;
                        if (decimal.TryParse(Convert.ToString(row.CGST), out GCentralTax))
                        {
                            if (GCentralTax > 0)
                            {
                                CentralTax = Convert.ToDecimal(row.CGST);
                            }
                        }
                    }
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(row.SGST)))
                    {
                        decimal GStateGST = 0;
                        if (decimal.TryParse(Convert.ToString(row.SGST), out GStateGST))
                        {
                            if (GStateGST > 0)
                            {
                                StateGST = Convert.ToDecimal(row.SGST);
                            }
                        }
                    }
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(row.IGST)))
                    {
                        decimal GIGST = 0;
                        if (decimal.TryParse(Convert.ToString(row.IGST), out GIGST))
                        {
                            if (GIGST > 0)
                            {
                                IGST = Convert.ToDecimal(row.IGST);
                            }
                        }
                    }
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(row.Cess)))
                    {
                        decimal GCess = 0;
                        if (decimal.TryParse(Convert.ToString(row.Cess), out GCess))
                        {
                            if (GCess > 0)
                            {
                                Cess = Convert.ToDecimal(row.Cess);
                            }
                        }
                    }
                    // Interest is parsed on every row, but only rows 4 to 6 use it.
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(row.Interest)))
                    {
                        decimal GInterest = 0;
                        if (decimal.TryParse(Convert.ToString(row.Interest), out GInterest))
                        {
                            if (GInterest > 0)
                            {
                                Interest = Convert.ToDecimal(row.Interest);
                            }
                        }
                    }
                    // Penalty follows the same pattern as interest.
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(row.Penalty)))
                    {
                        decimal GPenalty = 0;
                        if (decimal.TryParse(Convert.ToString(row.Penalty), out GPenalty))
                        {
                            if (GPenalty > 0)
                            {
                                Penalty = Convert.ToDecimal(row.Penalty);
                            }
                        }
                    }
                    // The fee comes from the latefeeOthers column of the grid.
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(row.latefeeOthers)))
                    {
                        // GLateFee is the parsed copy used only for the sign test. Fee is then set
                        // from a second conversion of the same cell.
                        decimal GLateFee = 0;
                        if (decimal.TryParse(Convert.ToString(row.latefeeOthers), out GLateFee))
                        {
                            if (GLateFee > 0)
                            {
                                Fee = Convert.ToDecimal(row.latefeeOthers);
                            }
                        }
                    }
                    if (row8 == 0)
                    {
                        #region 1.Refund Claimed
                        // Refund rows drop the interest, penalty and fee values parsed above.
                        sData.table15.rfd_clmd = new TelsaRix.Schema.Models.GSTR9.Taxes
                        {
                            camt = Convert.ToDecimal((CentralTax).ToString("F02", CultureInfo.InvariantCulture)),
                            samt = Convert.ToDecimal((StateGST).ToString("F02", CultureInfo.InvariantCulture)),
                            iamt = Convert.ToDecimal((IGST).ToString("F02", CultureInfo.InvariantCulture)),
                            csamt = Convert.ToDecimal((Cess).ToString("F02", CultureInfo.InvariantCulture))
                        };
                        #endregion
                    }
                    else if (row8 == 1)
                    {
                        #region 2.Refund Sanctioned
                        // Index 1 fills rfd_sanc with the four tax heads.
                        sData.table15.rfd_sanc = new TelsaRix.Schema.Models.GSTR9.Taxes
                        {
                            camt = Convert.ToDecimal((CentralTax).ToString("F02", CultureInfo.InvariantCulture)),
                            samt = Convert.ToDecimal((StateGST).ToString("F02", CultureInfo.InvariantCulture)),
                            iamt = Convert.ToDecimal((IGST).ToString("F02", CultureInfo.InvariantCulture)),
                            csamt = Convert.ToDecimal((Cess).ToString("F02", CultureInfo.InvariantCulture))
                        };
                        #endregion
                    }
                    else if (row8 == 2)
                    {
                        #region 3.Refund Rejected
                        // Index 2 fills rfd_rejt.
                        sData.table15.rfd_rejt = new TelsaRix.Schema.Models.GSTR9.Taxes
                        {
                            camt = Convert.ToDecimal((CentralTax).ToString("F02", CultureInfo.InvariantCulture)),
                            samt = Convert.ToDecimal((StateGST).ToString("F02", CultureInfo.InvariantCulture)),
                            iamt = Convert.ToDecimal((IGST).ToString("F02", CultureInfo.InvariantCulture)),
                            csamt = Convert.ToDecimal((Cess).ToString("F02", CultureInfo.InvariantCulture))
                        };
                        #endregion
                    }
                    else if (row8 == 3)
                    {
                        #region 4.Refund Pending
                        // Index 3 fills rfd_pend, the last refund row.
                        sData.table15.rfd_pend = new TelsaRix.Schema.Models.GSTR9.Taxes
                        {
                            camt = Convert.ToDecimal((CentralTax).ToString("F02", CultureInfo.InvariantCulture)),
                            samt = Convert.ToDecimal((StateGST).ToString("F02", CultureInfo.InvariantCulture)),
                            iamt = Convert.ToDecimal((IGST).ToString("F02", CultureInfo.InvariantCulture)),
                            csamt = Convert.ToDecimal((Cess).ToString("F02", CultureInfo.InvariantCulture))
                        };
                        #endregion
                    }
                    else if (row8 == 4)
                    {
                        #region 5.Demand of tax
                        // ExtraTaxes adds intr, pen and fee to the four tax heads. Each is rounded
                        // to two decimals in the same way.
                        sData.table15.tax_dmnd = new ExtraTaxes
                        {
                            camt = Convert.ToDecimal((CentralTax).ToString("F02", CultureInfo.InvariantCulture)),
                            samt = Convert.ToDecimal((StateGST).ToString("F02", CultureInfo.InvariantCulture)),
                            iamt = Convert.ToDecimal((IGST).ToString("F02", CultureInfo.InvariantCulture)),
                            csamt = Convert.ToDecimal((Cess).ToString("F02", CultureInfo.InvariantCulture)),
                            intr = Convert.ToDecimal((Interest).ToString("F02", CultureInfo.InvariantCulture)),
                            pen = Convert.ToDecimal((Penalty).ToString("F02", CultureInfo.InvariantCulture)),
                            fee = Convert.ToDecimal((Fee).ToString("F02", CultureInfo.InvariantCulture))
                        };
                        #endregion
                    }
                    else if (row8 == 5)
                    {
                        #region 6.Taxpaid as declared in returns
                        // Index 5 fills tax_paid with the same seven-field ExtraTaxes shape as
                        // tax_dmnd.
                        sData.table15.tax_paid = new ExtraTaxes
                        {
                            camt = Convert.ToDecimal((CentralTax).ToString("F02", CultureInfo.InvariantCulture)),
                            samt = Convert.ToDecimal((StateGST).ToString("F02", CultureInfo.InvariantCulture)),
                            iamt = Convert.ToDecimal((IGST).ToString("F02", CultureInfo.InvariantCulture)),
                            csamt = Convert.ToDecimal((Cess).ToString("F02", CultureInfo.InvariantCulture)),
                            intr = Convert.ToDecimal((Interest).ToString("F02", CultureInfo.InvariantCulture)),
                            pen = Convert.ToDecimal((Penalty).ToString("F02", CultureInfo.InvariantCulture)),
                            fee = Convert.ToDecimal((Fee).ToString("F02", CultureInfo.InvariantCulture))
                        };
                        #endregion
                    }
                    else if (row8 == 6)
                    {
                        #region 7.Demand Pending
                        // Index 6 fills dmnd_pend, the last mapped row. For example, interest
                        // "312.3456" is sent as intr 312.35. Rows after index 6 are parsed and
                        // dropped.
                        sData.table15.dmnd_pend = new ExtraTaxes
                        {
                            camt = Convert.ToDecimal((CentralTax).ToString("F02", CultureInfo.InvariantCulture)),
                            samt = Convert.ToDecimal((StateGST).ToString("F02", CultureInfo.InvariantCulture)),
                            iamt = Convert.ToDecimal((IGST).ToString("F02", CultureInfo.InvariantCulture)),
                            csamt = Convert.ToDecimal((Cess).ToString("F02", CultureInfo.InvariantCulture)),
                            intr = Convert.ToDecimal((Interest).ToString("F02", CultureInfo.InvariantCulture)),
                            pen = Convert.ToDecimal((Penalty).ToString("F02", CultureInfo.InvariantCulture)),
                            fee = Convert.ToDecimal((Fee).ToString("F02", CultureInfo.InvariantCulture))
                        };
                        #endregion
                    }
                    row8++;
                }
                #endregion
                #region 16. Supplies earlier declared in returns of April-September but declared in April-September but declared in FORM GSTR-1/IFF of the financial year
                // Table 16 maps indexes 0 to 2 of gvPTVI16: composition or self-invoice, deemed
                // supplies, and invoices not returned.
                int row9 = 0;
                // Table 16 walks gvPTVI16 by position and sets no flag.
                while (row9 < lstGSTR9.gvPTVI16.Count)
                {
                    // The locals reset for each row, so values from the composition row never leak
                    // into the deemed-supplies row.
                    decimal Taxable = 0.00m;
                    decimal CentralTax = 0.00m;
                    decimal StateGST = 0.00m;
                    decimal IGST = 0.00m;
                    decimal Cess = 0.00m;
                    DGVGSTR9 row = lstGSTR9.gvPTVI16[row9];
                    // This is the same positive-only gate. Blanks, zeros, negatives and unparsable
                    // text become 0.00.
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(row.TaxableValue)))
                    {
                        decimal GTaxable = 0;
                        if (decimal.TryParse(Convert.ToString(row.TaxableValue), out GTaxable))
                        {
                            if (GTaxable > 0)
                            {
                                Taxable = Convert.ToDecimal(row.TaxableValue);
                            }
                        }
                    }
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(row.CGST)))
                    {
                        decimal GCentralTax = 0;
                        if (decimal.TryParse(Convert.ToString(row.CGST), out GCentralTax))
                        {
                            if (GCentralTax > 0)
                            {
                                CentralTax = Convert.ToDecimal(row.CGST);
                            }
                        }
                    }
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(row.SGST)))
                    {
                        decimal GStateGST = 0;
                        if (decimal.TryParse(Convert.ToString(row.SGST), out GStateGST))
                        {
                            if (GStateGST > 0)
                            {
                                StateGST = Convert.ToDecimal(row.SGST);
                            }
                        }
                    }
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(row.IGST)))
                    {
                        decimal GIGST = 0;
                        if (decimal.TryParse(Convert.ToString(row.IGST), out GIGST))
                        {
                            if (GIGST > 0)
                            {
                                IGST = Convert.ToDecimal(row.IGST);
                            }
                        }
                    }
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(row.Cess)))
                    {
                        decimal GCess = 0;
                        if (decimal.TryParse(Convert.ToString(row.Cess), out GCess))
                        {
                            if (GCess > 0)
                            {
                                Cess = Convert.ToDecimal(row.Cess);
                            }
                        }
                    }
                    if (row9 == 0)
                    {
                        #region COMPOSITION SUPPLIES/SELF INVOICE
                        // Composition supplies carry only a taxable value. Tax amounts parsed for
                        // row 0 are not sent.
                        sData.table16.comp_supp = new TaxableValueTax
                        {
                            txval = Convert.ToDecimal((Taxable).ToString("F02", CultureInfo.InvariantCulture))
                        };
                        #endregion
                    }
                    else if (row9 == 1)
                    {
                        #region DEEMED SUPPLIES
                        // Index 1 fills deemed_supp with all five fields, unlike comp_supp.
                        sData.table16.deemed_supp = new TaxableTaxes
                        {
                            txval = Convert.ToDecimal((Taxable).ToString("F02", CultureInfo.InvariantCulture)),
                            camt = Convert.ToDecimal((CentralTax).ToString("F02", CultureInfo.InvariantCulture)),
                            samt = Convert.ToDecimal((StateGST).ToString("F02", CultureInfo.InvariantCulture)),
                            iamt = Convert.ToDecimal((IGST).ToString("F02", CultureInfo.InvariantCulture)),
                            csamt = Convert.ToDecimal((Cess).ToString("F02", CultureInfo.InvariantCulture))
                        };
                        #endregion
                    }
                    else if (row9 == 2)
                    {
                        #region INVOICE NOT RETURNED
                        // Index 2 fills not_returned. Rows after index 2 are parsed and dropped.
                        sData.table16.not_returned = new TaxableTaxes
                        {
                            txval = Convert.ToDecimal((Taxable).ToString("F02", CultureInfo.InvariantCulture)),
                            camt = Convert.ToDecimal((CentralTax).ToString("F02", CultureInfo.InvariantCulture)),
                            samt = Convert.ToDecimal((StateGST).ToString("F02", CultureInfo.InvariantCulture)),
                            iamt = Convert.ToDecimal((IGST).ToString("F02", CultureInfo.InvariantCulture)),
                            csamt = Convert.ToDecimal((Cess).ToString("F02", CultureInfo.InvariantCulture))
                        };
                        #endregion
                    }
                    row9++;
                }
                #endregion
                #region 17. Particulars of HSN wise outward supplies for the financial year   	
                // Unlike the tables above, table 17 has a null check on its grid. When gvPTVI17 is
                // null, items is left unassigned, whereas table 18 always gets a list.
                sData.table17.flag = "A";
                if (lstGSTR9.gvPTVI17 != null)
                {
                    // One item is added per grid row, in grid order. No row is skipped or merged,
                    // and no positive-only filtering applies here.
                    sData.table17.items = new List<Item>();
                    // Every amount on an item is rounded to two decimals through the F02 round
                    // trip, and blank cells become 0.00. For example, a TotalQuantity of 12.3456
                    // is sent as 12.35, and a blank rate is sent as 0.00.
                    int row10 = 0;
                    // No TryParse guards these conversions. A non-blank cell that is not a number,
                    // such as "abc" in CGST, throws inside Convert.ToDecimal, and the whole method
                    // then returns null.
                    while (row10 < lstGSTR9.gvPTVI17.Count)
                    {
                        // HSNCode is passed through Convert.ToString unchecked, so a blank cell
                        // gives an empty or null hsn_sc rather than an exception. A non-blank UQC
                        // keeps only its first three characters: "KGS-KILOGRAMS" becomes "KGS". A
                        // non-blank UQC shorter than three characters makes Substring throw, which
                        // ends in the catch.
                        DGVGSTR9 row = lstGSTR9.gvPTVI17[row10];
                        // Description and concession flag are fixed values for every item: "Item"
                        // and "N".
                        sData.table17.items.Add(new Item
                        {
                            hsn_sc = Convert.ToString(row.HSNCode),
                            uqc = string.IsNullOrWhiteSpace(Convert.ToString(row.UQC)) ? "" : Convert.ToString(row.UQC).Substring(0, 3),
                            desc = "Item",
                            isconcesstional = "N",
                            qty = Convert.ToDecimal((Convert.ToDecimal(string.IsNullOrWhiteSpace(Convert.ToString(row.TotalQuantity)) ? 0.00m : Convert.ToDecimal((Convert.ToDecimal(row.TotalQuantity)).ToString("F02", CultureInfo.InvariantCulture))))),
                            txval = Convert.ToDecimal((string.IsNullOrWhiteSpace(Convert.ToString(row.TaxableValue)) ? 0.00m : Convert.ToDecimal((Convert.ToDecimal(row.TaxableValue)).ToString("F02", CultureInfo.InvariantCulture)))),
                            rt = Convert.ToDecimal((string.IsNullOrWhiteSpace(Convert.ToString(row.RateofTax)) ? 0.00m : Convert.ToDecimal((Convert.ToDecimal(row.RateofTax)).ToString("F02", CultureInfo.InvariantCulture)))),
                            camt = Convert.ToDecimal((string.IsNullOrWhiteSpace(Convert.ToString(row.CGST)) ? 0.00m : Convert.ToDecimal((Convert.ToDecimal(row.CGST)).ToString("F02", CultureInfo.InvariantCulture)))),
                            samt = Convert.ToDecimal((string.IsNullOrWhiteSpace(Convert.ToString(row.SGST)) ? 0.00m : Convert.ToDecimal((Convert.ToDecimal(row.SGST)).ToString("F02", CultureInfo.InvariantCulture)))),
                            iamt = Convert.ToDecimal((string.IsNullOrWhiteSpace(Convert.ToString(row.IGST)) ? 0.00m : Convert.ToDecimal((Convert.ToDecimal(row.IGST)).ToString("F02", CultureInfo.InvariantCulture)))),
                            csamt = Convert.ToDecimal((string.IsNullOrWhiteSpace(Convert.ToString(row.Cess)) ? 0.00m : Convert.ToDecimal((Convert.ToDecimal(row.Cess)).ToString("F02", CultureInfo.InvariantCulture))))
                        });
                        row10++;
                    }
                }
                #endregion
                #region 18. Particulars of advances ,inwards supplies received from registered and unregistered persons on behalf of pricipal and outwards supplies made on behalf of principal where the penultimate person pays tax as the case may be.	
                // The flag is set to "A" before the null check, so table18 is flagged even when
                // gvPTVI18 is null. Table 17 is flagged in the same way.
                sData.table18.flag = "A";
                // Table 18 always gets a list. A null grid therefore yields an empty items list
                // rather than an absent one.
                sData.table18.items = new List<Item>();
                // Only the filling depends on the grid. With a null grid, the empty list created
                // above is what gets sent.
                if (lstGSTR9.gvPTVI18 != null)
                {
                    int row11 = 0;
                    // This is the same walk as table 17: every row becomes one item, in grid
                    // order, with nothing skipped.
                    while (row11 < lstGSTR9.gvPTVI18.Count)
                    {
                        // Every conversion rule of table 17 holds here. Blanks become 0.00,
                        // amounts are rounded to two decimals, non-numeric text throws and sends
                        // the method to its catch, and a UQC shorter than three characters also
                        // throws.
                        DGVGSTR9 row = lstGSTR9.gvPTVI18[row11];
                        // Table 18 items are built exactly like table 17 items, with the same
                        // fixed description and flag and the same three-character UQC.
                        sData.table18.items.Add(new Item
                        {
                            hsn_sc = Convert.ToString(row.HSNCode),
                            uqc = string.IsNullOrWhiteSpace(Convert.ToString(row.UQC)) ? "" : Convert.ToString(row.UQC).Substring(0, 3),
                            desc = "Item",
                            isconcesstional = "N",
                            qty = Convert.ToDecimal((Convert.ToDecimal(string.IsNullOrWhiteSpace(Convert.ToString(row.TotalQuantity)) ? 0.00m : Convert.ToDecimal((Convert.ToDecimal(row.TotalQuantity)).ToString("F02", CultureInfo.InvariantCulture))))),
                            txval = Convert.ToDecimal((string.IsNullOrWhiteSpace(Convert.ToString(row.TaxableValue)) ? 0.00m : Convert.ToDecimal((Convert.ToDecimal(row.TaxableValue)).ToString("F02", CultureInfo.InvariantCulture)))),
                            rt = Convert.ToDecimal((string.IsNullOrWhiteSpace(Convert.ToString(row.RateofTax)) ? 0.00m : Convert.ToDecimal((Convert.ToDecimal(row.RateofTax)).ToString("F02", CultureInfo.InvariantCulture)))),
                            camt = Convert.ToDecimal((string.IsNullOrWhiteSpace(Convert.ToString(row.CGST)) ? 0.00m : Convert.ToDecimal((Convert.ToDecimal(row.CGST)).ToString("F02", CultureInfo.InvariantCulture)))),
                            samt = Convert.ToDecimal((string.IsNullOrWhiteSpace(Convert.ToString(row.SGST)) ? 0.00m : Convert.ToDecimal((Convert.ToDecimal(row.SGST)).ToString("F02", CultureInfo.InvariantCulture)))),
                            iamt = Convert.ToDecimal((string.IsNullOrWhiteSpace(Convert.ToString(row.IGST)) ? 0.00m : Convert.ToDecimal((Convert.ToDecimal(row.IGST)).ToString("F02", CultureInfo.InvariantCulture)))),
                            csamt = Convert.ToDecimal((string.IsNullOrWhiteSpace(Convert.ToString(row.Cess)) ? 0.00m : Convert.ToDecimal((Convert.ToDecimal(row.Cess)).ToString("F02", CultureInfo.InvariantCulture))))
                        });
                        row11++;
                    }
                }
                #endregion
            }
            catch (Exception Ex)
            {
                // Only the exception message is logged, with a local timestamp, to
                // NorvaRaBL.log. The stack trace and the index of the failing row are not
                // recorded.
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [GSTR9W] PrepareJSONData :" + Ex.Message);
                // Any failure discards all tables built so far. The caller receives null, not a
                // partly filled payload.
                return null;
            }
            // This is reached only when every table has completed. Members whose grid rows were
            // missing stay unset, while tables 6, 7 and 18 always carry their lists, even if
            // empty.
            return sData;
        }
    }
}

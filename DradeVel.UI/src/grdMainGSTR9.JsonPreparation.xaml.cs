/*
 * Builds one Save_GSTR9 payload object from the on-screen GSTR9 grids, with PrepareJSONData as the
 * single entry point. Each table region walks its own grid by index, turns each cell's text into a
 * decimal that starts at 0.00, and lets the row's position choose which payload field receives the
 * amounts, so grid row order is part of the contract. Tables 17 and 18 work differently: they
 * append one item per grid row. The regions share only the payload object being filled, and each
 * writes a different table. Any exception stops the whole build, shows a message, writes a log
 * entry and yields null.
 */
using FControls;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using TelsaRix.Schema.Models.GSTR9;
using Taxes = TelsaRix.Schema.Models.GSTR9.Taxes;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DradeVel.UI
{
    public partial class grdMainGSTR9 : Grid
    {
        #region Prepare JSON Data

        /// <summary>
        /// METHOD TO PREPARE JSON DATA
        /// </summary>
        /// <returns></returns>
        public Save_GSTR9 PrepareJSONData()
        {
            // Any exception thrown while reading the grids lands in the catch below, so the caller
            // gets either a complete payload or null, never a half-filled one.
            try
            {
                // Every table object is created up front. A section whose grid has no rows, or
                // only skipped rows, is still sent as an empty object rather than left null.
                Save_GSTR9 objsavegstr9 = new Save_GSTR9();

                // Tables 4 to 10 and 14 to 18 get objects here. The regions below fill them in
                // that same order, but each region reads only its own grid and writes only its own
                // table, so moving a region would not change the result.
                objsavegstr9.table4 = new Table4();
                objsavegstr9.table5 = new Table5();
                objsavegstr9.table6 = new Table6();
                objsavegstr9.table7 = new Table7();
                objsavegstr9.table8 = new Table8();
                objsavegstr9.table9 = new Table9();
                objsavegstr9.table10 = new Table10();
                objsavegstr9.table14 = new Table14();
                objsavegstr9.table15 = new Table15();
                objsavegstr9.table16 = new Table16();
                objsavegstr9.table17 = new Table17();
                objsavegstr9.table18 = new Table18();

                #region Table 4

                // Grid rows are matched to payload fields purely by their position. Inserting,
                // removing or reordering a row in dgPTII4 shifts every field after it.
                int rowCount4 = 0;

                // Items.Count is checked on every pass, so every item in dgPTII4 is visited,
                // including any past row 13. Those extra rows match no branch below and are
                // dropped without error. An empty grid leaves all table 4 fields unset by this
                // code.
                while (rowCount4 < dgPTII4.Items.Count)
                {
                    // Each value defaults to zero with scale two, so it prints as 0.00. A cell
                    // that is blank, non-numeric, zero or negative keeps this default, except
                    // that the B2C and advances rows, whose payload type takes negative values,
                    // keep a negative amount.
                    var Taxable = new decimal(00, 00, 00, false, 2);
                    // The five amounts are declared inside the loop, so each row starts again from
                    // 0.00. A blank cell on one row can never pick up the value read from the row
                    // before it.
                    var CGST = new decimal(00, 00, 00, false, 2);
                    var SGST = new decimal(00, 00, 00, false, 2);
                    var IGST = new decimal(00, 00, 00, false, 2);
                    var Cess = new decimal(00, 00, 00, false, 2);

                    // The cast assumes every item in the grid is a DGVGSTR9. Any other item type
                    // throws, and the method returns null.
                    DGVGSTR9 rows = (DGVGSTR9)dgPTII4.Items[rowCount4];
                    // Only row 0 (b2c) and row 5 (at) keep a zero or negative amount. For example,
                    // a taxable cell of -150.5 on row 0 is sent as -150.50, while the same text on
                    // row 1 (b2b) fails the > 0 test and b2b gets txval 0.00.
                    bool bNegative = rowCount4 == 0 || rowCount4 == 5;

                    // Rows 7, 12 and 13 are read past without touching the payload. The indices on
                    // both sides of them are fixed, so row 8 is still cr_nt.
                    if (rowCount4 == 7 || rowCount4 == 12 || rowCount4 == 13)
                    {
                        //No Assign Done for these Rows
                    }
                    else
                    {

                        //get taxable value >0

                        if (!string.IsNullOrWhiteSpace(Convert.ToString(rows.TaxableValue)))
                        {
                            // Number4 only receives the TryParse result. The value that is
                            // actually stored is read from the cell again by the Convert.ToDecimal
                            // call inside this block.
                            decimal Number4;
                            // Only values that parse and are greater than zero, or any value on
                            // the B2C and advances rows, are kept. TryParse and Convert.ToDecimal both
                            // use the current culture, so they agree on what counts as a number.
                            if (decimal.TryParse(Convert.ToString(rows.TaxableValue), out Number4))
                            {
                                // After TryParse succeeds, this conversion reads the same text in
                                // the same culture, so it does not throw here.
                                if (Convert.ToDecimal(rows.TaxableValue) > 00.00M || bNegative)
                                {
                                    // Text too large for a decimal fails TryParse, so an
                                    // overflowing cell leaves Taxable at 0.00 instead of throwing.
                                    // A value such as "12,500.75" is accepted in a culture whose
                                    // group separator is a comma and yields 12500.75.
                                    Taxable = Convert.ToDecimal(rows.TaxableValue);
                                }
                            }
                        }

                        //get CGST value > 0

                        if (!string.IsNullOrWhiteSpace(Convert.ToString(rows.CGST)))
                        {
                            // Each column is parsed on its own. A CGST cell that is not a number
                            // resets only camt to 0.00 and leaves the taxable value and the other
                            // tax amounts on the same row unchanged.
                            decimal Number4;
                            if (decimal.TryParse(Convert.ToString(rows.CGST), out Number4))
                            {
                                // On rows other than 0 and 5, this strict > 0 test treats a cell
                                // of -25 the same as a blank one, and camt is sent as 0.00.
                                if (Convert.ToDecimal(rows.CGST) > 00.00M || bNegative)
                                {
                                    CGST = Convert.ToDecimal(rows.CGST);
                                }
                            }
                        }


                        //get SGST value

                        if (!string.IsNullOrWhiteSpace(Convert.ToString(rows.SGST)))
                        {
                            // SGST goes through the same three checks as CGST: the text is not
                            // blank, it parses in the current culture, and it is positive unless
                            // bNegative is set.
                            decimal Number4;
                            if (decimal.TryParse(Convert.ToString(rows.SGST), out Number4))
                            {
                                if (Convert.ToDecimal(rows.SGST) > 00.00M || bNegative)
                                {
                                    SGST = Convert.ToDecimal(rows.SGST);
                                }
                            }
                        }

                        //get IGST value

                        if (!string.IsNullOrWhiteSpace(Convert.ToString(rows.IGST)))
                        {
                            // On the EXP and SEZ rows (2 and 3), IGST and cess are the only tax
                            // columns that reach the payload, so this parse alone decides their
                            // iamt.
                            decimal Number4;
                            if (decimal.TryParse(Convert.ToString(rows.IGST), out Number4))
                            {
                                if (Convert.ToDecimal(rows.IGST) > 00.00M || bNegative)
                                {
                                    IGST = Convert.ToDecimal(rows.IGST);
                                }
                            }
                        }

                        //get Cess value

                        if (!string.IsNullOrWhiteSpace(Convert.ToString(rows.Cess)))
                        {
                            // Cess is read last. After this block all five amounts for the row are
                            // fixed, and only the branch chosen below decides which of them are
                            // sent.
                            decimal Number4;
                            if (decimal.TryParse(Convert.ToString(rows.Cess), out Number4))
                            {
                                if (Convert.ToDecimal(rows.Cess) > 00.00M || bNegative)
                                {
                                    Cess = Convert.ToDecimal(rows.Cess);
                                }
                            }
                        }

                        // Every amount goes through ToString("F02") and back, which rounds it to
                        // two decimals with midpoints away from zero. For example, 1234.565
                        // becomes 1234.57 and 0.004 becomes 0.00.
                        if (rowCount4 == 0) //B2C
                        {
                            // b2c and at are the only table 4 fields of type TaxableNegativeTaxes.
                            // They are also the two positions where bNegative lets an amount below
                            // zero through.
                            objsavegstr9.table4.b2c = new TaxableNegativeTaxes
                            {
                                txval = Convert.ToDecimal(Taxable.ToString("F02", CultureInfo.InvariantCulture)),
                                camt = Convert.ToDecimal(CGST.ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal(SGST.ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal(IGST.ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal(Cess.ToString("F02", CultureInfo.InvariantCulture))
                            };
                        }

                        else if (rowCount4 == 1) //B2B
                        {
                            // Row 1 sends all five amounts. Because bNegative is false here, each
                            // field is either 0.00 or a positive value rounded to two places. For
                            // example, a CGST cell of 9.005 is sent as 9.01.
                            objsavegstr9.table4.b2b = new TaxableTaxes
                            {
                                txval = Convert.ToDecimal(Taxable.ToString("F02", CultureInfo.InvariantCulture)),
                                camt = Convert.ToDecimal(CGST.ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal(SGST.ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal(IGST.ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal(Cess.ToString("F02", CultureInfo.InvariantCulture))

                            };
                        }

                        else if (rowCount4 == 2) //EXP
                        {
                            // Exports carry only taxable value, IGST and cess. The CGST and SGST
                            // columns for this row are read but never sent.
                            objsavegstr9.table4.exp = new TaxableSemiTaxes
                            {
                                txval = Convert.ToDecimal(Taxable.ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal(IGST.ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal(Cess.ToString("F02", CultureInfo.InvariantCulture)),
                            };
                        }

                        else if (rowCount4 == 3) //SEZ
                        {
                            // SEZ supplies, like exports, send only taxable value, IGST and cess.
                            objsavegstr9.table4.sez = new TaxableSemiTaxes
                            {
                                txval = Convert.ToDecimal(Taxable.ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal(IGST.ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal(Cess.ToString("F02", CultureInfo.InvariantCulture))
                            };

                        }


                        else if (rowCount4 == 4) //DEEMED
                        {
                            // deemed comes from row 4 and has the same shape as b2b, with all five
                            // amounts read from the same columns.
                            objsavegstr9.table4.deemed = new TaxableTaxes
                            {


                                txval = Convert.ToDecimal(Taxable.ToString("F02", CultureInfo.InvariantCulture)),
                                camt = Convert.ToDecimal(CGST.ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal(SGST.ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal(IGST.ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal(Cess.ToString("F02", CultureInfo.InvariantCulture))

                            };

                        }


                        else if (rowCount4 == 5)//AT
                        {
                            // at is row 5. With bNegative true, a blank cell still gives 0.00, but
                            // a typed 0 or a negative figure is taken as entered and then rounded.
                            objsavegstr9.table4.at = new TaxableNegativeTaxes
                            {
                                txval = Convert.ToDecimal(Taxable.ToString("F02", CultureInfo.InvariantCulture)),
                                camt = Convert.ToDecimal(CGST.ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal(SGST.ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal(IGST.ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal(Cess.ToString("F02", CultureInfo.InvariantCulture))

                            };

                        }

                        else if (rowCount4 == 6) //RCHRG
                        {
                            // rchrg is row 6, the last position filled before the skipped row 7.
                            objsavegstr9.table4.rchrg = new TaxableTaxes
                            {
                                txval = Convert.ToDecimal(Taxable.ToString("F02", CultureInfo.InvariantCulture)),
                                camt = Convert.ToDecimal(CGST.ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal(SGST.ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal(IGST.ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal(Cess.ToString("F02", CultureInfo.InvariantCulture))

                            };

                        }

                        else if (rowCount4 == 8)//CR_NT
                        {
                            // cr_nt is read from row 8, not row 7, because row 7 is passed over.
                            // Its amounts are kept only when positive, so a cell of -500 is sent
                            // as 0.00.
                            objsavegstr9.table4.cr_nt = new TaxableTaxes
                            {
                                txval = Convert.ToDecimal(Taxable.ToString("F02", CultureInfo.InvariantCulture)),
                                camt = Convert.ToDecimal(CGST.ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal(SGST.ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal(IGST.ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal(Cess.ToString("F02", CultureInfo.InvariantCulture))

                            };

                        }

                        else if (rowCount4 == 9)//DR_NT
                        {
                            // dr_nt is row 9 and follows the same positive-only rule as cr_nt.
                            objsavegstr9.table4.dr_nt = new TaxableTaxes
                            {
                                txval = Convert.ToDecimal(Taxable.ToString("F02", CultureInfo.InvariantCulture)),
                                camt = Convert.ToDecimal(CGST.ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal(SGST.ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal(IGST.ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal(Cess.ToString("F02", CultureInfo.InvariantCulture))

                            };

                        }

                        else if (rowCount4 == 10) //AMD_POS
                        {
                            // amd_pos is row 10. Each amount is rounded to two places exactly as
                            // for the other table 4 fields.
                            objsavegstr9.table4.amd_pos = new TaxableTaxes
                            {
                                txval = Convert.ToDecimal(Taxable.ToString("F02", CultureInfo.InvariantCulture)),
                                camt = Convert.ToDecimal(CGST.ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal(SGST.ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal(IGST.ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal(Cess.ToString("F02", CultureInfo.InvariantCulture))

                            };

                        }

                        else if (rowCount4 == 11)//AMD_NEG
                        {
                            // amd_neg is row 11, the last position that is filled. Rows 12 and 13
                            // after it are skipped, and any later row falls through this whole
                            // chain. A reduction entered here as -40 becomes 0.00, because only
                            // positive amounts are kept on this row.
                            objsavegstr9.table4.amd_neg = new TaxableTaxes
                            {
                                txval = Convert.ToDecimal(Taxable.ToString("F02", CultureInfo.InvariantCulture)),
                                camt = Convert.ToDecimal(CGST.ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal(SGST.ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal(IGST.ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal(Cess.ToString("F02", CultureInfo.InvariantCulture))

                            };

                        }
                    }
                    // The row index is advanced outside the skip test, so skipped rows still use
                    // up their position.
                    rowCount4++;
                }
                #endregion

                #region Table 5

                //Define Flag here
                objsavegstr9.table5.flag = "A";

                // Table 5 follows the same positional rules as table 4. Here rows 6 and 11 to 13
                // are the ones that are skipped.
                int rowCount5 = 0;

                // As with table 4, every item of dgPTII5 is visited. Positions above 13 match no
                // branch and add nothing.
                while (rowCount5 < dgPTII5.Items.Count)
                {
                    // Fresh 0.00 defaults on every row mean a blank or rejected taxable cell is
                    // sent as txval 0.00, never as the previous row's value.
                    var Taxable = new decimal(00, 00, 00, false, 2);
                    var CGST = new decimal(00, 00, 00, false, 2);
                    var SGST = new decimal(00, 00, 00, false, 2);
                    var IGST = new decimal(00, 00, 00, false, 2);
                    var Cess = new decimal(00, 00, 00, false, 2);

                    // The cast is the same as in table 4. Any item that is not a DGVGSTR9 ends the
                    // whole build, and the method returns null.
                    DGVGSTR9 rows = (DGVGSTR9)dgPTII5.Items[rowCount5];

                    // Row 6 sits between non_gst (row 5) and cr_nt (row 7), so removing it from
                    // the grid would shift every later field by one.
                    if (rowCount5 == 6 || rowCount5 == 11 || rowCount5 == 12 || rowCount5 == 13)
                    {
                        // No Assign Done for these Rows
                    }
                    else
                    {
                        //get taxable value >0

                        if (!string.IsNullOrWhiteSpace(Convert.ToString(rows.TaxableValue)))
                        {
                            // Number5 only serves as the TryParse target. The value that is kept
                            // is read from the cell again by Convert.ToDecimal.
                            decimal Number5;
                            if (decimal.TryParse(Convert.ToString(rows.TaxableValue), out Number5))
                            {
                                // Table 5 has no bNegative exception. A negative taxable value
                                // such as -1200 is therefore sent as 0.00 on every row, including
                                // the cr_nt and amd_neg rows.
                                if (Convert.ToDecimal(rows.TaxableValue) > 00.00M)
                                {
                                    // Only the taxable value is sent for table 5. The four tax
                                    // amounts below are parsed but never reach the payload.
                                    Taxable = Convert.ToDecimal(rows.TaxableValue);
                                }
                            }
                        }

                        //get CGST value >0

                        if (!string.IsNullOrWhiteSpace(Convert.ToString(rows.CGST)))
                        {
                            decimal Number5;
                            if (decimal.TryParse(Convert.ToString(rows.CGST), out Number5))
                            {
                                // No table 5 row is exempt from this > 0 test, so every amount
                                // read here is zero or positive.
                                if (Convert.ToDecimal(rows.CGST) > 00.00M)
                                {
                                    CGST = Convert.ToDecimal(rows.CGST);
                                }
                            }
                        }

                        //get SGST value


                        if (!string.IsNullOrWhiteSpace(Convert.ToString(rows.SGST)))
                        {
                            decimal Number5;
                            if (decimal.TryParse(Convert.ToString(rows.SGST), out Number5))
                            {
                                if (Convert.ToDecimal(rows.SGST) > 00.00M)
                                {
                                    SGST = Convert.ToDecimal(rows.SGST);
                                }
                            }
                        }

                        //get IGST value

                        if (!string.IsNullOrWhiteSpace(Convert.ToString(rows.IGST)))
                        {
                            decimal Number5;
                            if (decimal.TryParse(Convert.ToString(rows.IGST), out Number5))
                            {
                                if (Convert.ToDecimal(rows.IGST) > 00.00M)
                                {
                                    IGST = Convert.ToDecimal(rows.IGST);
                                }
                            }
                        }

                        //get Cess value

                        if (!string.IsNullOrWhiteSpace(Convert.ToString(rows.Cess)))
                        {
                            decimal Number5;
                            if (decimal.TryParse(Convert.ToString(rows.Cess), out Number5))
                            {
                                if (Convert.ToDecimal(rows.Cess) > 00.00M)
                                {
                                    Cess = Convert.ToDecimal(rows.Cess);
                                }
                            }
                        }


                        //4. Nil rated, exempted and non GST outward supplies
                        //5. Non-GST outward supplies

                        if (rowCount5 == 0) //ZERO_RTD
                        {
                            // Each table 5 entry carries just txval, rounded to two decimals the
                            // same way as in table 4.
                            objsavegstr9.table5.zero_rtd = new TaxableValueTax
                            {
                                txval = Convert.ToDecimal(Taxable.ToString("F02", CultureInfo.InvariantCulture)),
                            };
                        }
                        else if (rowCount5 == 1) //SEZ
                        {
                            // Row 1 maps to sez. Its txval goes through the same positive-only
                            // filter and two-place rounding as row 0.
                            objsavegstr9.table5.sez = new TaxableValueTax
                            {
                                txval = Convert.ToDecimal(Taxable.ToString("F02", CultureInfo.InvariantCulture)),
                            };
                        }

                        else if (rowCount5 == 2) //RCHRG
                        {
                            // Row 2 maps to rchrg. A blank cell still produces an object with
                            // txval 0.00 rather than leaving the field empty.
                            objsavegstr9.table5.rchrg = new TaxableValueTax
                            {
                                txval = Convert.ToDecimal(Taxable.ToString("F02", CultureInfo.InvariantCulture)),
                            };

                        }

                        else if (rowCount5 == 3) //EXMT
                        {
                            // Row 3 maps to exmt.
                            objsavegstr9.table5.exmt = new TaxableValueTax
                            {
                                txval = Convert.ToDecimal(Taxable.ToString("F02", CultureInfo.InvariantCulture)),
                            };


                        }

                        else if (rowCount5 == 4) //NIL
                        {
                            // Row 4 maps to nil. A blank nil-rated cell is sent as 0.00, not left
                            // out, because this position always creates its object when the row
                            // exists.
                            objsavegstr9.table5.nil = new TaxableValueTax
                            {
                                txval = Convert.ToDecimal(Taxable.ToString("F02", CultureInfo.InvariantCulture)),
                            };
                        }

                        else if (rowCount5 == 5) //NON_GST
                        {
                            // Row 5 maps to non_gst, the last position before the skipped row 6.
                            objsavegstr9.table5.non_gst = new TaxableValueTax
                            {
                                txval = Convert.ToDecimal(Taxable.ToString("F02", CultureInfo.InvariantCulture)),
                            };
                        }

                        else if (rowCount5 == 7)//CR_NT
                        {

                            // cr_nt is read from row 7 here, one place earlier than in table 4,
                            // where it is row 8. The two grids therefore do not share a row
                            // layout, and their indices cannot be copied between regions.
                            objsavegstr9.table5.cr_nt = new TaxableValueTax
                            {
                                txval = Convert.ToDecimal(Taxable.ToString("F02", CultureInfo.InvariantCulture)),
                            };
                        }

                        else if (rowCount5 == 8)//DR_NT
                        {
                            // dr_nt is row 8, directly after cr_nt.
                            objsavegstr9.table5.dr_nt = new TaxableValueTax
                            {
                                txval = Convert.ToDecimal(Taxable.ToString("F02", CultureInfo.InvariantCulture)),
                            };
                        }

                        else if (rowCount5 == 9)//AMD_POS
                        {
                            // amd_pos is row 9.
                            objsavegstr9.table5.amd_pos = new TaxableValueTax
                            {
                                txval = Convert.ToDecimal(Taxable.ToString("F02", CultureInfo.InvariantCulture)),
                            };

                        }

                        else if (rowCount5 == 10)//AMD_NEG
                        {
                            // amd_neg is row 10. Rows 11 to 13 after it are skipped, and nothing
                            // beyond them is mapped.
                            objsavegstr9.table5.amd_neg = new TaxableValueTax
                            {
                                txval = Convert.ToDecimal(Taxable.ToString("F02", CultureInfo.InvariantCulture)),
                            };
                        }
                    }

                    // Incrementing here, after the skip test, keeps every later position aligned
                    // even when row 6 or rows 11 to 13 are passed over.
                    rowCount5++;
                }

                #endregion

                #region Table 6

                // define flag and assign zero to absent

                objsavegstr9.table6.flag = "A";

                // The three supply lists and iog are created empty before the loop, so the Add
                // calls below never hit a null list. A list stays empty if its rows are absent.
                objsavegstr9.table6.supp_non_rchrg = new List<SupplyTypeTaxes>();

                // supp_rchrg_unreg receives rows 4 to 6.
                objsavegstr9.table6.supp_rchrg_unreg = new List<SupplyTypeTaxes>();

                // supp_rchrg_reg receives rows 7 to 9.
                objsavegstr9.table6.supp_rchrg_reg = new List<SupplyTypeTaxes>();

                // iog holds IOGSupplyTypeTaxes, a different item type from the three supply lists,
                // and receives rows 10 and 11.
                objsavegstr9.table6.iog = new List<IOGSupplyTypeTaxes>();

                // Table 6 has no taxable column. Only CGST, SGST, IGST and cess are read from each
                // row.
                int rowCount6 = 0;

                // Rows past 21 are visited but match no branch, so they add nothing.
                while (rowCount6 < dgPTIII6.Items.Count)
                {

                    // These amounts are declared inside the loop, so each row starts again from
                    // 0.00 for CGST, SGST, IGST and cess.
                    var CGST = new decimal(00, 00, 00, false, 2);
                    var SGST = new decimal(00, 00, 00, false, 2);
                    var IGST = new decimal(00, 00, 00, false, 2);
                    var Cess = new decimal(00, 00, 00, false, 2);

                    // An item that is not a DGVGSTR9 throws InvalidCastException here, and the
                    // caller gets null instead of a partial payload.
                    DGVGSTR9 rows = (DGVGSTR9)dgPTIII6.Items[rowCount6];

                    // Rows 15, 16, 20 and 21 are skipped. The remaining rows keep their fixed
                    // positions, for example row 17 is tran1.
                    if (rowCount6 == 15 || rowCount6 == 16 || rowCount6 == 20 || rowCount6 == 21)
                    {
                        //No Assigning Done here
                    }
                    else
                    {
                        //get CGST value>0

                        if (!string.IsNullOrWhiteSpace(Convert.ToString(rows.CGST)))
                        {
                            // Number6 is only the TryParse target. The kept value is read from the
                            // cell again just below.
                            decimal Number6;
                            if (decimal.TryParse(Convert.ToString(rows.CGST), out Number6))
                            {
                                // Every table 6 column is positive-only. A reversal typed as a
                                // negative number, for example -120, is sent as 0.00.
                                if (Convert.ToDecimal(rows.CGST) > 00.00M)
                                {
                                    CGST = Convert.ToDecimal(rows.CGST);
                                }
                            }
                        }

                        //get SGST value


                        if (!string.IsNullOrWhiteSpace(Convert.ToString(rows.SGST)))
                        {
                            // SGST uses the same blank, parse and > 0 checks. On rows 10 to 12 the
                            // value read here is never sent.
                            decimal Number6;
                            if (decimal.TryParse(Convert.ToString(rows.SGST), out Number6))
                            {
                                if (Convert.ToDecimal(rows.SGST) > 00.00M)
                                {
                                    SGST = Convert.ToDecimal(rows.SGST);
                                }
                            }
                        }

                        //get IGST value

                        if (!string.IsNullOrWhiteSpace(Convert.ToString(rows.IGST)))
                        {
                            // IGST, together with cess, is the only amount that reaches the iog
                            // and ios positions on rows 10 to 12.
                            decimal Number6;
                            if (decimal.TryParse(Convert.ToString(rows.IGST), out Number6))
                            {
                                if (Convert.ToDecimal(rows.IGST) > 00.00M)
                                {
                                    IGST = Convert.ToDecimal(rows.IGST);
                                }
                            }

                        }

                        //get Cess value
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(rows.Cess)))
                        {
                            // Cess is sent on every filled table 6 position except tran1 and
                            // tran2.
                            decimal Number6;
                            if (decimal.TryParse(Convert.ToString(rows.Cess), out Number6))
                            {
                                if (Convert.ToDecimal(rows.Cess) > 00.00M)
                                {
                                    Cess = Convert.ToDecimal(rows.Cess);
                                }
                            }

                        }
                        // Row 0 is parsed but nothing is assigned from it, so its amounts are
                        // never sent.
                        if (rowCount6 == 0)
                        {
                            //REVERSAL OF TAX

                        }

                        else if (rowCount6 == 1 || rowCount6 == 2 || rowCount6 == 3) //ITC AVAILED
                        {
                            // Within each group of rows the order is fixed as ip, cg, is. The
                            // first row of a group is always "ip".
                            string itc_typ = string.Empty;

                            // The enclosing test admits only rows 1 to 3, so one of these three
                            // branches always runs, and itc_typ is never sent empty.
                            if (rowCount6 == 1)
                            {
                                itc_typ = "ip";
                            }
                            else if (rowCount6 == 2)
                            {
                                itc_typ = "cg";
                            }
                            else if (rowCount6 == 3)
                            {
                                itc_typ = "is";
                            }

                            // Rows 1 to 3 each add one entry, so supp_non_rchrg ends up with at
                            // most three items, in grid order.
                            objsavegstr9.table6.supp_non_rchrg.Add(new SupplyTypeTaxes
                            {
                                itc_typ = itc_typ,
                                camt = Convert.ToDecimal(CGST.ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal(SGST.ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal(IGST.ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal(Cess.ToString("F02", CultureInfo.InvariantCulture))

                            });

                        }

                        else if (rowCount6 == 4 || rowCount6 == 5 || rowCount6 == 6)
                        {
                            // Rows 4 to 6 reuse the ip, cg, is sequence. A row's place within its
                            // group, not its absolute index, sets the type.
                            string itc_typ = string.Empty;

                            if (rowCount6 == 4)
                            {
                                itc_typ = "ip";
                            }
                            else if (rowCount6 == 5)
                            {
                                itc_typ = "cg";
                            }
                            else if (rowCount6 == 6)
                            {
                                itc_typ = "is";
                            }
                            // Rows 4 to 6 fill supp_rchrg_unreg, using the same ip, cg, is order.
                            objsavegstr9.table6.supp_rchrg_unreg.Add(new SupplyTypeTaxes
                            {
                                itc_typ = itc_typ,
                                camt = Convert.ToDecimal(CGST.ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal(SGST.ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal(IGST.ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal(Cess.ToString("F02", CultureInfo.InvariantCulture))

                            });

                        }
                        else if (rowCount6 == 7 || rowCount6 == 8 || rowCount6 == 9)
                        {
                            // Rows 7 to 9 follow the same pattern. If a row is missing from the
                            // grid, its entry is simply absent from supp_rchrg_reg.
                            string itc_typ = string.Empty;

                            if (rowCount6 == 7)
                            {
                                itc_typ = "ip";
                            }
                            else if (rowCount6 == 8)
                            {
                                itc_typ = "cg";
                            }
                            else if (rowCount6 == 9)
                            {
                                itc_typ = "is";
                            }
                            // Rows 7 to 9 fill supp_rchrg_reg, using the same ip, cg, is order.
                            objsavegstr9.table6.supp_rchrg_reg.Add(new SupplyTypeTaxes
                            {
                                itc_typ = itc_typ,
                                camt = Convert.ToDecimal(CGST.ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal(SGST.ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal(IGST.ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal(Cess.ToString("F02", CultureInfo.InvariantCulture))

                            });
                        }
                        else if (rowCount6 == 10 || rowCount6 == 11)
                        {
                            // Only two rows feed iog, 10 as "ip" and 11 as "cg", and only IGST and
                            // cess are sent for them.
                            string itc_typ = string.Empty;

                            // Only rows 10 and 11 reach this branch, so itc_typ is always "ip" or
                            // "cg", and iog never receives an "is" entry.
                            if (rowCount6 == 10)
                            {
                                itc_typ = "ip";
                            }
                            else if (rowCount6 == 11)
                            {
                                itc_typ = "cg";
                            }
                            // iog ends with at most two entries, "ip" before "cg", in grid order.
                            objsavegstr9.table6.iog.Add(new IOGSupplyTypeTaxes()
                            {
                                itc_typ = itc_typ,
                                iamt = Convert.ToDecimal(IGST.ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal(Cess.ToString("F02", CultureInfo.InvariantCulture))

                            });
                        }
                        else if (rowCount6 == 12)
                        {
                            // Row 12 sends IGST and cess only. Its CGST and SGST cells are
                            // ignored.
                            objsavegstr9.table6.ios = new SemiTaxes

                            {

                                iamt = Convert.ToDecimal(IGST.ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal(Cess.ToString("F02", CultureInfo.InvariantCulture))


                            };

                        }
                        else if (rowCount6 == 13)//ISD
                        {
                            // isd is row 13 and, unlike ios just above it, carries all four tax
                            // amounts.
                            objsavegstr9.table6.isd = new Taxes()
                            {

                                camt = Convert.ToDecimal(CGST.ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal(SGST.ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal(IGST.ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal(Cess.ToString("F02", CultureInfo.InvariantCulture))

                            };
                        }

                        else if (rowCount6 == 14)//ISD_CLAIMED
                        {
                            // itc_clmd is row 14. The two skipped rows, 15 and 16, follow it.
                            objsavegstr9.table6.itc_clmd = new Taxes()
                            {

                                camt = Convert.ToDecimal(CGST.ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal(SGST.ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal(IGST.ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal(Cess.ToString("F02", CultureInfo.InvariantCulture))

                            };

                        }

                        else if (rowCount6 == 17)
                        {
                            // Rows 17 and 18 send only CGST and SGST. The IGST and cess cells on
                            // these rows are ignored.
                            objsavegstr9.table6.tran1 = new TRANSTaxes()

                            {

                                camt = Convert.ToDecimal(CGST.ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal(SGST.ToString("F02", CultureInfo.InvariantCulture))
                            };
                            //CGST & SGST only
                        }


                        else if (rowCount6 == 18)
                        {

                            // tran2 is row 18, the second of the two positions that send only CGST
                            // and SGST.
                            objsavegstr9.table6.tran2 = new TRANSTaxes()
                            {
                                camt = Convert.ToDecimal(CGST.ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal(SGST.ToString("F02", CultureInfo.InvariantCulture))
                            };

                            //CGST & SGST only
                        }
                        else if (rowCount6 == 19)//OTHER
                        {

                            // other is row 19. Rows 20 and 21 after it are skipped, and any later
                            // row is ignored.
                            objsavegstr9.table6.other = new Taxes()
                            {
                                camt = Convert.ToDecimal(CGST.ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal(SGST.ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal(IGST.ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal(Cess.ToString("F02", CultureInfo.InvariantCulture))

                            };
                        }
                    }

                    rowCount6++;
                }

                #endregion

                #region Table 7

                // The flag is set before the loop, so it is present even when dgPTIII7 has no
                // rows.
                objsavegstr9.table7.flag = "A";

                // Row 7 adds the only item to other, with the fixed description "other1".
                objsavegstr9.table7.other = new List<OtherTaxes>();

                // Rows above 9 are visited but match no branch and add nothing.
                int rowCount7 = 0;

                while (rowCount7 < dgPTIII7.Items.Count)
                {
                    // The four amounts restart at 0.00 on each row, so a blank cell never carries
                    // a value over from the row above.
                    var CGST = new decimal(00, 00, 00, false, 2);
                    var SGST = new decimal(00, 00, 00, false, 2);
                    var IGST = new decimal(00, 00, 00, false, 2);
                    var Cess = new decimal(00, 00, 00, false, 2);


                    // The cast is the same as in the other regions. A foreign item type ends the
                    // build with null.
                    DGVGSTR9 rows = (DGVGSTR9)dgPTIII7.Items[rowCount7];

                    // Rows 8 and 9 are skipped. Rows 0 to 7 map in order to rule37, rule39,
                    // rule42, rule43, sec17, revsl_tran1, revsl_tran2 and other.
                    if (rowCount7 == 8 || rowCount7 == 9)
                    {
                        //No Assigning Done here
                    }
                    else
                    {
                        //CGST
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(rows.CGST)))
                        {
                            // Number7 only receives the TryParse result. The stored amount comes
                            // from Convert.ToDecimal below.
                            decimal Number7;
                            if (decimal.TryParse(Convert.ToString(rows.CGST), out Number7))
                            {
                                // The amounts are positive-only. A reversal entered as -300 on the
                                // rule42 row (row 2) is sent as 0.00.
                                if (Convert.ToDecimal(rows.CGST) > 00.00M)
                                {
                                    CGST = Convert.ToDecimal(rows.CGST);
                                }
                            }
                        }

                        //SGST
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(rows.SGST)))
                        {
                            decimal Number7;
                            if (decimal.TryParse(Convert.ToString(rows.SGST), out Number7))
                            {
                                if (Convert.ToDecimal(rows.SGST) > 00.00M)
                                {
                                    SGST = Convert.ToDecimal(rows.SGST);
                                }
                            }
                        }

                        //IGST
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(rows.IGST)))
                        {
                            // IGST is parsed on rows 5 and 6 as well, but their TRANSTaxes objects
                            // carry only CGST and SGST.
                            decimal Number7;
                            if (decimal.TryParse(Convert.ToString(rows.IGST), out Number7))
                            {
                                if (Convert.ToDecimal(rows.IGST) > 00.00M)
                                {
                                    IGST = Convert.ToDecimal(rows.IGST);
                                }
                            }
                        }

                        //get Cess value
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(rows.Cess)))
                        {
                            // Cess is sent for rows 0 to 4 and row 7. Rows 5 and 6 do not take it.
                            decimal Number7;
                            if (decimal.TryParse(Convert.ToString(rows.Cess), out Number7))
                            {
                                if (Convert.ToDecimal(rows.Cess) > 00.00M)
                                {
                                    Cess = Convert.ToDecimal(rows.Cess);
                                }
                            }
                        }
                        // Each assignment replaces the field outright. If the grid had duplicate
                        // positions, the later row would simply overwrite the earlier one.
                        if (rowCount7 == 0)
                            objsavegstr9.table7.rule37 = new Taxes()
                            {
                                camt = Convert.ToDecimal(CGST.ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal(SGST.ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal(IGST.ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal(Cess.ToString("F02", CultureInfo.InvariantCulture))

                            };
                        else if (rowCount7 == 1)
                            objsavegstr9.table7.rule39 = new Taxes()
                            {
                                camt = Convert.ToDecimal(CGST.ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal(SGST.ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal(IGST.ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal(Cess.ToString("F02", CultureInfo.InvariantCulture))

                            };
                        else if (rowCount7 == 2)
                            objsavegstr9.table7.rule42 = new Taxes()
                            {

                                camt = Convert.ToDecimal(CGST.ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal(SGST.ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal(IGST.ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal(Cess.ToString("F02", CultureInfo.InvariantCulture))

                            };
                        else if (rowCount7 == 3)
                            objsavegstr9.table7.rule43 = new Taxes()
                            {
                                camt = Convert.ToDecimal(CGST.ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal(SGST.ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal(IGST.ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal(Cess.ToString("F02", CultureInfo.InvariantCulture))

                            };
                        else if (rowCount7 == 4)
                            objsavegstr9.table7.sec17 = new Taxes()
                            {

                                camt = Convert.ToDecimal(CGST.ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal(SGST.ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal(IGST.ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal(Cess.ToString("F02", CultureInfo.InvariantCulture))

                            };
                        else if (rowCount7 == 5)
                            objsavegstr9.table7.revsl_tran1 = new TRANSTaxes()
                            {
                                camt = Convert.ToDecimal(CGST.ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal(SGST.ToString("F02", CultureInfo.InvariantCulture))
                            };
                        else if (rowCount7 == 6)
                            objsavegstr9.table7.revsl_tran2 = new TRANSTaxes()
                            {
                                camt = Convert.ToDecimal(CGST.ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal(SGST.ToString("F02", CultureInfo.InvariantCulture))

                            };
                        else if (rowCount7 == 7)
                            objsavegstr9.table7.other.Add(new OtherTaxes()
                            {
                                desc = "other1",
                                camt = Convert.ToDecimal(CGST.ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal(SGST.ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal(IGST.ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal(Cess.ToString("F02", CultureInfo.InvariantCulture))
                            });

                    }

                    // Advancing after the skip test keeps rows 8 and 9 counted, so any row added
                    // after them would still be ignored rather than shifting the mapping.
                    rowCount7++;
                }

                #endregion

                #region Table 8

                // Table 8 sets no flag, unlike tables 5, 6, 7, 9, 17 and 18.
                int rowCount8 = 0;

                // Rows above 10 are visited but match no branch.
                while (rowCount8 < dgPTIII8.Items.Count)
                {
                    // All four amounts restart at 0.00 for each row.
                    var CGST = new decimal(00, 00, 00, false, 2);
                    var SGST = new decimal(00, 00, 00, false, 2);
                    var IGST = new decimal(00, 00, 00, false, 2);
                    var Cess = new decimal(00, 00, 00, false, 2);


                    // A non-DGVGSTR9 item throws here, and PrepareJSONData returns null.
                    DGVGSTR9 rows = (DGVGSTR9)dgPTIII8.Items[rowCount8];

                    // Row 10 is skipped explicitly. Rows 0, 1, 3, 7, 8 and 9 are also read but
                    // fall through every branch below, so they send nothing.
                    if (rowCount8 == 10)
                    {
                        //No Assigning Done here
                    }
                    else
                    {
                        //CGST
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(rows.CGST)))
                        {
                            // Number8 only receives the TryParse result. The amount is re-read
                            // with Convert.ToDecimal.
                            decimal Number8;
                            if (decimal.TryParse(Convert.ToString(rows.CGST), out Number8))
                            {
                                // The amounts are positive-only. A negative figure on rows 2 or 4
                                // to 6 is sent as 0.00.
                                if (Convert.ToDecimal(rows.CGST) > 00.00M)
                                {
                                    CGST = Convert.ToDecimal(rows.CGST);
                                }
                            }
                        }

                        //SGST
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(rows.SGST)))
                        {
                            decimal Number8;
                            if (decimal.TryParse(Convert.ToString(rows.SGST), out Number8))
                            {
                                if (Convert.ToDecimal(rows.SGST) > 00.00M)
                                {
                                    SGST = Convert.ToDecimal(rows.SGST);
                                }
                            }
                        }



                        //IGST
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(rows.IGST)))
                        {
                            // IGST is read for every row that is not skipped, but only rows 2, 4,
                            // 5 and 6 send it.
                            decimal Number8;
                            if (decimal.TryParse(Convert.ToString(rows.IGST), out Number8))
                            {
                                if (Convert.ToDecimal(rows.IGST) > 00.00M)
                                {
                                    IGST = Convert.ToDecimal(rows.IGST);
                                }
                            }
                        }

                        //get Cess value
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(rows.Cess)))
                        {
                            // Cess is parsed the same way. Its value matters only on the four
                            // positions that are filled below.
                            decimal Number8;
                            if (decimal.TryParse(Convert.ToString(rows.Cess), out Number8))
                            {
                                if (Convert.ToDecimal(rows.Cess) > 00.00M)
                                {
                                    Cess = Convert.ToDecimal(rows.Cess);
                                }
                            }
                        }
                        // Only rows 2, 4, 5 and 6 reach the payload.
                        if (rowCount8 == 2)
                            objsavegstr9.table8.itc_inwd_supp = new Taxes()
                            {

                                camt = Convert.ToDecimal(CGST.ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal(SGST.ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal(IGST.ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal(Cess.ToString("F02", CultureInfo.InvariantCulture))

                            };
                        else if (rowCount8 == 4)
                            objsavegstr9.table8.itc_nt_availd = new Taxes()
                            {
                                camt = Convert.ToDecimal(CGST.ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal(SGST.ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal(IGST.ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal(Cess.ToString("F02", CultureInfo.InvariantCulture))

                            };
                        else if (rowCount8 == 5)
                            objsavegstr9.table8.itc_nt_eleg = new Taxes()
                            {

                                camt = Convert.ToDecimal(CGST.ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal(SGST.ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal(IGST.ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal(Cess.ToString("F02", CultureInfo.InvariantCulture))

                            };
                        else if (rowCount8 == 6)
                            objsavegstr9.table8.iog_taxpaid = new Taxes()
                            {

                                camt = Convert.ToDecimal(CGST.ToString("F02", CultureInfo.InvariantCulture)),
                                samt = Convert.ToDecimal(SGST.ToString("F02", CultureInfo.InvariantCulture)),
                                iamt = Convert.ToDecimal(IGST.ToString("F02", CultureInfo.InvariantCulture)),
                                csamt = Convert.ToDecimal(Cess.ToString("F02", CultureInfo.InvariantCulture))
                            };
                    }

                    // Incrementing here keeps the row positions fixed even though row 10 is passed
                    // over.
                    rowCount8++;
                }

                #endregion

                #region Table 9

                // Define the Flag

                objsavegstr9.table9.flag = "A";

                // Table 9 has no skipped rows. Rows 0 to 7 map to iamt, camt, samt, csamt, intr,
                // fee, pen and other, and any row beyond 7 is ignored.
                int rowCount9 = 0;

                // There is no skip test here, so all six columns of every row are parsed before
                // the position picks a field.
                while (rowCount9 < dgPTIV9.Items.Count)
                {
                    // Txpyble comes from the TaxPayable column and is the one value that reaches
                    // the payload for every mapped row.
                    var Txpyble = new decimal(00, 00, 00, false, 2);
                    // Paid is read from the Paidthroughcash column.
                    var Paid = new decimal(00, 00, 00, false, 2);
                    var CGST = new decimal(00, 00, 00, false, 2);
                    var SGST = new decimal(00, 00, 00, false, 2);
                    var IGST = new decimal(00, 00, 00, false, 2);
                    var Cess = new decimal(00, 00, 00, false, 2);



                    // A foreign item type throws on this cast, which ends the whole build with
                    // null.
                    DGVGSTR9 rows = (DGVGSTR9)dgPTIV9.Items[rowCount9];

                    //TxPyble

                    if (!string.IsNullOrWhiteSpace(Convert.ToString(rows.TaxPayable)))
                    {
                        // Number9 only receives the TryParse result. The kept value is read from
                        // the cell again.
                        decimal Number9;
                        if (decimal.TryParse(Convert.ToString(rows.TaxPayable), out Number9))
                        {
                            // A negative tax payable such as -75 fails this test, and txpyble is
                            // sent as 0.00.
                            if (Convert.ToDecimal(rows.TaxPayable) > 00.00M)
                            {
                                Txpyble = Convert.ToDecimal(rows.TaxPayable);
                            }
                        }
                    }

                    //Paid

                    if (!string.IsNullOrWhiteSpace(Convert.ToString(rows.Paidthroughcash)))
                    {
                        // Paidthroughcash is checked for blank text, parseability and a positive
                        // value, the same as the other columns.
                        decimal Number9;
                        if (decimal.TryParse(Convert.ToString(rows.Paidthroughcash), out Number9))
                        {
                            if (Convert.ToDecimal(rows.Paidthroughcash) > 00.00M)
                            {
                                Paid = Convert.ToDecimal(rows.Paidthroughcash);
                            }
                        }
                    }


                    //CGST value

                    if (!string.IsNullOrWhiteSpace(Convert.ToString(rows.CGST)))
                    {
                        // The CGST, SGST, IGST and cess checks from here down run for every table
                        // 9 row, whatever its position.
                        decimal Number9;
                        if (decimal.TryParse(Convert.ToString(rows.CGST), out Number9))
                        {
                            if (Convert.ToDecimal(rows.CGST) > 00.00M)
                            {
                                CGST = Convert.ToDecimal(rows.CGST);
                            }
                        }
                    }


                    //get SGST value

                    if (!string.IsNullOrWhiteSpace(Convert.ToString(rows.SGST)))
                    {
                        decimal Number9;
                        if (decimal.TryParse(Convert.ToString(rows.SGST), out Number9))
                        {
                            if (Convert.ToDecimal(rows.SGST) > 00.00M)
                            {
                                SGST = Convert.ToDecimal(rows.SGST);
                            }
                        }
                    }

                    //get IGST value

                    if (!string.IsNullOrWhiteSpace(Convert.ToString(rows.IGST)))
                    {
                        decimal Number9;
                        if (decimal.TryParse(Convert.ToString(rows.IGST), out Number9))
                        {
                            if (Convert.ToDecimal(rows.IGST) > 00.00M)
                            {
                                IGST = Convert.ToDecimal(rows.IGST);
                            }
                        }
                    }

                    //get Cess value

                    if (!string.IsNullOrWhiteSpace(Convert.ToString(rows.Cess)))
                    {
                        decimal Number9;
                        if (decimal.TryParse(Convert.ToString(rows.Cess), out Number9))
                        {
                            if (Convert.ToDecimal(rows.Cess) > 00.00M)
                            {
                                Cess = Convert.ToDecimal(rows.Cess);
                            }
                        }
                    }

                    // Only txpyble is filled for table 9. Paid and the four tax columns are parsed
                    // above but never sent.
                    if (rowCount9 == 0)
                        objsavegstr9.table9.iamt = new TaxpayablePaidIGSTTaxes()
                        {
                            txpyble = Convert.ToDecimal(Txpyble.ToString("F02", CultureInfo.InvariantCulture))


                        };
                    else if (rowCount9 == 1)
                        objsavegstr9.table9.camt = new TaxpayablePaidCGSTTaxes()
                        {
                            txpyble = Convert.ToDecimal(Txpyble.ToString("F02", CultureInfo.InvariantCulture))


                        };
                    else if (rowCount9 == 2)
                        objsavegstr9.table9.samt = new TaxpayablePaidSGSTTaxes()
                        {
                            txpyble = Convert.ToDecimal(Txpyble.ToString("F02", CultureInfo.InvariantCulture))


                        };
                    else if (rowCount9 == 3)
                        objsavegstr9.table9.csamt = new TaxpayablePaidCessTaxes()
                        {
                            txpyble = Convert.ToDecimal(Txpyble.ToString("F02", CultureInfo.InvariantCulture))
                        };
                    else if (rowCount9 == 4)
                        objsavegstr9.table9.intr = new TaxpayablePaidCashTaxes()
                        {
                            txpyble = Convert.ToDecimal(Txpyble.ToString("F02", CultureInfo.InvariantCulture))


                        };

                    else if (rowCount9 == 5)
                        objsavegstr9.table9.fee = new TaxpayablePaidCashTaxes()
                        {
                            txpyble = Convert.ToDecimal(Txpyble.ToString("F02", CultureInfo.InvariantCulture))


                        };

                    else if (rowCount9 == 6)
                        objsavegstr9.table9.pen = new TaxpayablePaidCashTaxes()
                        {
                            txpyble = Convert.ToDecimal(Txpyble.ToString("F02", CultureInfo.InvariantCulture))


                        };


                    else if (rowCount9 == 7)
                        objsavegstr9.table9.other = new TaxpayablePaidCashTaxes()
                        {
                            txpyble = Convert.ToDecimal(Txpyble.ToString("F02", CultureInfo.InvariantCulture))


                        };


                    // Every table 9 row advances the index, so rows 0 to 7 always map by position.
                    rowCount9++;
                }

                #endregion

                #region Table 10

                // Rows 0 to 3 map to dbn_amd, cdn_amd, itc_rvsl and itc_availd. Any row beyond 3
                // is ignored.
                int rowCount10 = 0;

                // Table 10 has no skip test and sets no flag. Every row is parsed in full.
                while (rowCount10 < dgPTV10.Items.Count)
                {
                    // Five amounts restart at 0.00 on each row. Here the taxable value is called
                    // TaxableValue rather than Taxable.
                    var TaxableValue = new decimal(00, 00, 00, false, 2);
                    var CGST = new decimal(00, 00, 00, false, 2);
                    var SGST = new decimal(00, 00, 00, false, 2);
                    var IGST = new decimal(00, 00, 00, false, 2);
                    var Cess = new decimal(00, 00, 00, false, 2);


                    // The cast expects DGVGSTR9. Any other item type ends the build with null.
                    DGVGSTR9 rows = (DGVGSTR9)dgPTV10.Items[rowCount10];

                    //Taxable Value
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(rows.TaxableValue)))
                    {
                        // Number10 only receives the TryParse result. The stored value comes from
                        // the Convert.ToDecimal call inside the block.
                        decimal Number10;
                        if (decimal.TryParse(Convert.ToString(rows.TaxableValue), out Number10))
                        {
                            // The amounts are positive-only. An amendment entered as -250 on the
                            // cdn_amd row (row 1) is sent as 0.00.
                            if (Convert.ToDecimal(rows.TaxableValue) > 00.00M)
                            {
                                TaxableValue = Convert.ToDecimal(rows.TaxableValue);
                            }
                        }
                    }
                    //CGST
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(rows.CGST)))
                    {
                        // CGST through cess are read for every row, but rows past 3 use none of
                        // them.
                        decimal Number10;
                        if (decimal.TryParse(Convert.ToString(rows.CGST), out Number10))
                        {
                            if (Convert.ToDecimal(rows.CGST) > 00.00M)
                            {
                                CGST = Convert.ToDecimal(rows.CGST);
                            }
                        }
                    }

                    //SGST
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(rows.SGST)))
                    {
                        decimal Number10;
                        if (decimal.TryParse(Convert.ToString(rows.SGST), out Number10))
                        {
                            if (Convert.ToDecimal(rows.SGST) > 00.00M)
                            {
                                SGST = Convert.ToDecimal(rows.SGST);
                            }
                        }
                    }

                    //IGST
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(rows.IGST)))
                    {
                        decimal Number10;
                        if (decimal.TryParse(Convert.ToString(rows.IGST), out Number10))
                        {
                            if (Convert.ToDecimal(rows.IGST) > 00.00M)
                            {
                                IGST = Convert.ToDecimal(rows.IGST);
                            }
                        }
                    }

                    //Cess
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(rows.Cess)))
                    {
                        decimal Number10;
                        if (decimal.TryParse(Convert.ToString(rows.Cess), out Number10))
                        {
                            if (Convert.ToDecimal(rows.Cess) > 00.00M)
                            {
                                Cess = Convert.ToDecimal(rows.Cess);
                            }
                        }
                    }


                    // Rows 2 and 3 send tax amounts only, so their taxable value is dropped.
                    if (rowCount10 == 0)
                        objsavegstr9.table10.dbn_amd = new TaxableTaxes()
                        {
                            txval = Convert.ToDecimal(TaxableValue.ToString("F02", CultureInfo.InvariantCulture)),
                            camt = Convert.ToDecimal(CGST.ToString("F02", CultureInfo.InvariantCulture)),
                            samt = Convert.ToDecimal(SGST.ToString("F02", CultureInfo.InvariantCulture)),
                            iamt = Convert.ToDecimal(IGST.ToString("F02", CultureInfo.InvariantCulture)),
                            csamt = Convert.ToDecimal(Cess.ToString("F02", CultureInfo.InvariantCulture))

                        };

                    else if (rowCount10 == 1)
                        objsavegstr9.table10.cdn_amd = new TaxableTaxes()
                        {
                            txval = Convert.ToDecimal(TaxableValue.ToString("F02", CultureInfo.InvariantCulture)),
                            camt = Convert.ToDecimal(CGST.ToString("F02", CultureInfo.InvariantCulture)),
                            samt = Convert.ToDecimal(SGST.ToString("F02", CultureInfo.InvariantCulture)),
                            iamt = Convert.ToDecimal(IGST.ToString("F02", CultureInfo.InvariantCulture)),
                            csamt = Convert.ToDecimal(Cess.ToString("F02", CultureInfo.InvariantCulture))

                        };
                    else if (rowCount10 == 2)
                        objsavegstr9.table10.itc_rvsl = new Taxes()
                        {

                            camt = Convert.ToDecimal(CGST.ToString("F02", CultureInfo.InvariantCulture)),
                            samt = Convert.ToDecimal(SGST.ToString("F02", CultureInfo.InvariantCulture)),
                            iamt = Convert.ToDecimal(IGST.ToString("F02", CultureInfo.InvariantCulture)),
                            csamt = Convert.ToDecimal(Cess.ToString("F02", CultureInfo.InvariantCulture))

                        };
                    else if (rowCount10 == 3)
                        objsavegstr9.table10.itc_availd = new Taxes()
                        {
                            camt = Convert.ToDecimal(CGST.ToString("F02", CultureInfo.InvariantCulture)),
                            samt = Convert.ToDecimal(SGST.ToString("F02", CultureInfo.InvariantCulture)),
                            iamt = Convert.ToDecimal(IGST.ToString("F02", CultureInfo.InvariantCulture)),
                            csamt = Convert.ToDecimal(Cess.ToString("F02", CultureInfo.InvariantCulture))

                        };
                    // The index advances once per row, so the four mapped positions are fixed at 0
                    // to 3.
                    rowCount10++;
                }

                #endregion

                #region Table 14


                // Table 14 reads only the Payable and Paid columns. Rows 0 to 4 map to iamt, camt,
                // samt, csamt and intr.
                int rowCount14 = 0;

                // Rows after 4 are read but not mapped. Table 14 sets no flag.
                while (rowCount14 < dgPTV14.Items.Count)
                {
                    // Payable and Paid are the only amounts read per row. The tax columns of
                    // dgPTV14 are not looked at.
                    var Payable = new decimal(00, 00, 00, false, 2);
                    // Paid restarts at 0.00 on each row, so a blank Paid cell is sent as txpaid
                    // 0.00.
                    var Paid = new decimal(00, 00, 00, false, 2);

                    // A foreign item type throws on this cast, and the build returns null.
                    DGVGSTR9 rows = (DGVGSTR9)dgPTV14.Items[rowCount14];

                    //TxPyble

                    if (!string.IsNullOrWhiteSpace(Convert.ToString(rows.Payable)))
                    {
                        // A negative payable fails the > 0 test below and is sent as 0.00.
                        decimal Number14;
                        if (decimal.TryParse(Convert.ToString(rows.Payable), out Number14))
                        {
                            if (Convert.ToDecimal(rows.Payable) > 00.00M)
                            {
                                Payable = Convert.ToDecimal(rows.Payable);
                            }
                        }
                    }

                    //Paid

                    if (!string.IsNullOrWhiteSpace(Convert.ToString(rows.Paid)))
                    {
                        // Number9 here is a fresh local that only receives the TryParse result.
                        // The kept value is read from rows.Paid again.
                        decimal Number9;
                        if (decimal.TryParse(Convert.ToString(rows.Paid), out Number9))
                        {
                            if (Convert.ToDecimal(rows.Paid) > 00.00M)
                            {
                                Paid = Convert.ToDecimal(rows.Paid);
                            }
                        }
                    }

                    // Both fields are set on every mapped row. For example, Payable 1500 with a
                    // blank Paid gives txpyble 1500.00 and txpaid 0.00.
                    if (rowCount14 == 0)
                        objsavegstr9.table14.iamt = new TaxpayablePaidTaxes()
                        {
                            txpyble = Convert.ToDecimal(Payable.ToString("F02", CultureInfo.InvariantCulture)),
                            txpaid = Convert.ToDecimal(Paid.ToString("F02", CultureInfo.InvariantCulture))


                        };
                    else if (rowCount14 == 1)
                        objsavegstr9.table14.camt = new TaxpayablePaidTaxes()
                        {
                            txpyble = Convert.ToDecimal(Payable.ToString("F02", CultureInfo.InvariantCulture)),
                            txpaid = Convert.ToDecimal(Paid.ToString("F02", CultureInfo.InvariantCulture))


                        };
                    else if (rowCount14 == 2)
                        objsavegstr9.table14.samt = new TaxpayablePaidTaxes()
                        {
                            txpyble = Convert.ToDecimal(Payable.ToString("F02", CultureInfo.InvariantCulture)),
                            txpaid = Convert.ToDecimal(Paid.ToString("F02", CultureInfo.InvariantCulture))


                        };
                    else if (rowCount14 == 3)
                        objsavegstr9.table14.csamt = new TaxpayablePaidTaxes()
                        {
                            txpyble = Convert.ToDecimal(Payable.ToString("F02", CultureInfo.InvariantCulture)),
                            txpaid = Convert.ToDecimal(Paid.ToString("F02", CultureInfo.InvariantCulture))
                        };
                    else if (rowCount14 == 4)
                        objsavegstr9.table14.intr = new TaxpayablePaidTaxes()
                        {
                            txpyble = Convert.ToDecimal(Payable.ToString("F02", CultureInfo.InvariantCulture)),
                            txpaid = Convert.ToDecimal(Paid.ToString("F02", CultureInfo.InvariantCulture))


                        };

                    // Advancing per row keeps the mapping fixed at positions 0 to 4.
                    rowCount14++;
                }

                #endregion

                #region Table 15

                // Table 15 also reads interest, penalty and late fee, but these are sent only for
                // rows 4 to 6.
                int rowCount15 = 0;

                // Rows after 6 are visited but match no branch. Table 15 sets no flag.
                while (rowCount15 < dgPTVI15.Items.Count)
                {
                    // The four tax amounts restart at 0.00 on every row.
                    var CGST = new decimal(00, 00, 00, false, 2);
                    var SGST = new decimal(00, 00, 00, false, 2);
                    var IGST = new decimal(00, 00, 00, false, 2);
                    var Cess = new decimal(00, 00, 00, false, 2);
                    // Interest, penalty and late fee default to 0.00, the same as the tax amounts.
                    var Intr = new decimal(00, 00, 00, false, 2);
                    // Pen is read from the Penalty column.
                    var Pen = new decimal(00, 00, 00, false, 2);
                    // LateFee is read from the latefeeOthers column and is sent as fee.
                    var LateFee = new decimal(00, 00, 00, false, 2);

                    // A non-DGVGSTR9 item throws here, and PrepareJSONData returns null.
                    DGVGSTR9 rows = (DGVGSTR9)dgPTVI15.Items[rowCount15];

                    //CGST
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(rows.CGST)))
                    {
                        // Number15 only receives the TryParse result. The stored value is read
                        // from the cell again.
                        decimal Number15;
                        if (decimal.TryParse(Convert.ToString(rows.CGST), out Number15))
                        {
                            if (Convert.ToDecimal(rows.CGST) > 00.00M)
                            {
                                CGST = Convert.ToDecimal(rows.CGST);
                            }
                        }
                    }
                    //SGST
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(rows.SGST)))
                    {
                        decimal Number15;
                        if (decimal.TryParse(Convert.ToString(rows.SGST), out Number15))
                        {
                            if (Convert.ToDecimal(rows.SGST) > 00.00M)
                            {
                                SGST = Convert.ToDecimal(rows.SGST);
                            }
                        }
                    }
                    //IGST
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(rows.IGST)))
                    {
                        // The IGST block reuses the name Number9 for its own local. It plays the
                        // same TryParse-only role.
                        decimal Number9;
                        if (decimal.TryParse(Convert.ToString(rows.IGST), out Number9))
                        {
                            if (Convert.ToDecimal(rows.IGST) > 00.00M)
                            {
                                IGST = Convert.ToDecimal(rows.IGST);
                            }
                        }
                    }

                    //CESS

                    if (!string.IsNullOrWhiteSpace(Convert.ToString(rows.Cess)))
                    {
                        decimal Number9;
                        if (decimal.TryParse(Convert.ToString(rows.Cess), out Number9))
                        {
                            if (Convert.ToDecimal(rows.Cess) > 00.00M)
                            {
                                Cess = Convert.ToDecimal(rows.Cess);
                            }
                        }
                    }

                    //INTEREST

                    if (!string.IsNullOrWhiteSpace(Convert.ToString(rows.Interest)))
                    {
                        // Interest is parsed on every row, but only rows 4 to 6 pass it on as
                        // intr.
                        decimal Number9;
                        if (decimal.TryParse(Convert.ToString(rows.Interest), out Number9))
                        {
                            if (Convert.ToDecimal(rows.Interest) > 00.00M)
                            {
                                Intr = Convert.ToDecimal(rows.Interest);
                            }
                        }
                    }

                    //PENALTY

                    if (!string.IsNullOrWhiteSpace(Convert.ToString(rows.Penalty)))
                    {
                        // The penalty is positive-only like every other column. A negative value
                        // is sent as pen 0.00.
                        decimal Number9;
                        if (decimal.TryParse(Convert.ToString(rows.Penalty), out Number9))
                        {
                            if (Convert.ToDecimal(rows.Penalty) > 00.00M)
                            {
                                Pen = Convert.ToDecimal(rows.Penalty);
                            }
                        }
                    }

                    //LATE FEE

                    if (!string.IsNullOrWhiteSpace(Convert.ToString(rows.latefeeOthers)))
                    {
                        // The late fee is checked the same way. For example, a cell of 200 on row
                        // 5 is sent as fee 200.00 in tax_paid.
                        decimal Number9;
                        if (decimal.TryParse(Convert.ToString(rows.latefeeOthers), out Number9))
                        {
                            if (Convert.ToDecimal(rows.latefeeOthers) > 00.00M)
                            {
                                LateFee = Convert.ToDecimal(rows.latefeeOthers);
                            }
                        }
                    }

                    // Rows 0 to 3 are refund entries with tax amounts only. The interest, penalty
                    // and late fee read for these rows are dropped.
                    if (rowCount15 == 0)
                        objsavegstr9.table15.rfd_clmd = new Taxes()
                        {
                            camt = Convert.ToDecimal(CGST.ToString("F02", CultureInfo.InvariantCulture)),
                            samt = Convert.ToDecimal(SGST.ToString("F02", CultureInfo.InvariantCulture)),
                            iamt = Convert.ToDecimal(IGST.ToString("F02", CultureInfo.InvariantCulture)),
                            csamt = Convert.ToDecimal(Cess.ToString("F02", CultureInfo.InvariantCulture))

                        };
                    else if (rowCount15 == 1)
                        objsavegstr9.table15.rfd_sanc = new Taxes()
                        {
                            camt = Convert.ToDecimal(CGST.ToString("F02", CultureInfo.InvariantCulture)),
                            samt = Convert.ToDecimal(SGST.ToString("F02", CultureInfo.InvariantCulture)),
                            iamt = Convert.ToDecimal(IGST.ToString("F02", CultureInfo.InvariantCulture)),
                            csamt = Convert.ToDecimal(Cess.ToString("F02", CultureInfo.InvariantCulture))

                        };
                    else if (rowCount15 == 2)
                        objsavegstr9.table15.rfd_rejt = new Taxes()
                        {
                            camt = Convert.ToDecimal(CGST.ToString("F02", CultureInfo.InvariantCulture)),
                            samt = Convert.ToDecimal(SGST.ToString("F02", CultureInfo.InvariantCulture)),
                            iamt = Convert.ToDecimal(IGST.ToString("F02", CultureInfo.InvariantCulture)),
                            csamt = Convert.ToDecimal(Cess.ToString("F02", CultureInfo.InvariantCulture))

                        };
                    else if (rowCount15 == 3)
                        objsavegstr9.table15.rfd_pend = new Taxes()
                        {
                            camt = Convert.ToDecimal(CGST.ToString("F02", CultureInfo.InvariantCulture)),
                            samt = Convert.ToDecimal(SGST.ToString("F02", CultureInfo.InvariantCulture)),
                            iamt = Convert.ToDecimal(IGST.ToString("F02", CultureInfo.InvariantCulture)),
                            csamt = Convert.ToDecimal(Cess.ToString("F02", CultureInfo.InvariantCulture))

                        };
                    else if (rowCount15 == 4)
                        objsavegstr9.table15.tax_dmnd = new ExtraTaxes()
                        {
                            camt = Convert.ToDecimal(CGST.ToString("F02", CultureInfo.InvariantCulture)),
                            samt = Convert.ToDecimal(SGST.ToString("F02", CultureInfo.InvariantCulture)),
                            iamt = Convert.ToDecimal(IGST.ToString("F02", CultureInfo.InvariantCulture)),
                            csamt = Convert.ToDecimal(Cess.ToString("F02", CultureInfo.InvariantCulture)),
                            intr = Convert.ToDecimal(Intr.ToString("F02", CultureInfo.InvariantCulture)),
                            pen = Convert.ToDecimal(Pen.ToString("F02", CultureInfo.InvariantCulture)),
                            fee = Convert.ToDecimal(LateFee.ToString("F02", CultureInfo.InvariantCulture))

                        };
                    else if (rowCount15 == 5)
                        objsavegstr9.table15.tax_paid = new ExtraTaxes()
                        {
                            camt = Convert.ToDecimal(CGST.ToString("F02", CultureInfo.InvariantCulture)),
                            samt = Convert.ToDecimal(SGST.ToString("F02", CultureInfo.InvariantCulture)),
                            iamt = Convert.ToDecimal(IGST.ToString("F02", CultureInfo.InvariantCulture)),
                            csamt = Convert.ToDecimal(Cess.ToString("F02", CultureInfo.InvariantCulture)),
                            intr = Convert.ToDecimal(Intr.ToString("F02", CultureInfo.InvariantCulture)),
                            pen = Convert.ToDecimal(Pen.ToString("F02", CultureInfo.InvariantCulture)),
                            fee = Convert.ToDecimal(LateFee.ToString("F02", CultureInfo.InvariantCulture))

                        };
                    else if (rowCount15 == 6)
                        objsavegstr9.table15.dmnd_pend = new ExtraTaxes()
                        {
                            camt = Convert.ToDecimal(CGST.ToString("F02", CultureInfo.InvariantCulture)),
                            samt = Convert.ToDecimal(SGST.ToString("F02", CultureInfo.InvariantCulture)),
                            iamt = Convert.ToDecimal(IGST.ToString("F02", CultureInfo.InvariantCulture)),
                            csamt = Convert.ToDecimal(Cess.ToString("F02", CultureInfo.InvariantCulture)),
                            intr = Convert.ToDecimal(Intr.ToString("F02", CultureInfo.InvariantCulture)),
                            pen = Convert.ToDecimal(Pen.ToString("F02", CultureInfo.InvariantCulture)),
                            fee = Convert.ToDecimal(LateFee.ToString("F02", CultureInfo.InvariantCulture))

                        };

                    // The index advances once per row, which keeps the seven positions fixed at 0
                    // to 6.
                    rowCount15++;
                }

                #endregion

                #region Table 16

                // Table 16 maps rows 0 to 2 to comp_supp, deemed_supp and not_returned.
                int rowCount16 = 0;

                // Rows after 2 are ignored, and table 16 sets no flag.
                while (rowCount16 < dgPTVI16.Items.Count)
                {
                    // TaxableVal and the four tax amounts restart at 0.00 for each row.
                    var TaxableVal = new decimal(00, 00, 00, false, 2);
                    var CGST = new decimal(00, 00, 00, false, 2);
                    var SGST = new decimal(00, 00, 00, false, 2);
                    var IGST = new decimal(00, 00, 00, false, 2);
                    var Cess = new decimal(00, 00, 00, false, 2);

                    // The cast expects DGVGSTR9. Any other item type ends the build with null.
                    DGVGSTR9 rows = (DGVGSTR9)dgPTVI16.Items[rowCount16];

                    //Taxable Value
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(rows.TaxableValue)))
                    {
                        // Number16 only receives the TryParse result. The stored value is read
                        // from the cell again.
                        decimal Number16;
                        if (decimal.TryParse(Convert.ToString(rows.TaxableValue), out Number16))
                        {
                            // The amounts are positive-only. A negative taxable value on any table
                            // 16 row is sent as 0.00.
                            if (Convert.ToDecimal(rows.TaxableValue) > 00.00M)
                            {
                                TaxableVal = Convert.ToDecimal(rows.TaxableValue);
                            }
                        }
                    }
                    //CGST
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(rows.CGST)))
                    {
                        // The CGST through cess checks run for every row, but row 0 sends none of
                        // these amounts.
                        decimal Number16;
                        if (decimal.TryParse(Convert.ToString(rows.CGST), out Number16))
                        {
                            if (Convert.ToDecimal(rows.CGST) > 00.00M)
                            {
                                CGST = Convert.ToDecimal(rows.CGST);
                            }
                        }
                    }

                    //SGST
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(rows.SGST)))
                    {
                        decimal Number16;
                        if (decimal.TryParse(Convert.ToString(rows.SGST), out Number16))
                        {
                            if (Convert.ToDecimal(rows.SGST) > 00.00M)
                            {
                                SGST = Convert.ToDecimal(rows.SGST);
                            }
                        }
                    }

                    //IGST
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(rows.IGST)))
                    {
                        decimal Number16;
                        if (decimal.TryParse(Convert.ToString(rows.IGST), out Number16))
                        {
                            if (Convert.ToDecimal(rows.IGST) > 00.00M)
                            {
                                IGST = Convert.ToDecimal(rows.IGST);
                            }
                        }
                    }

                    //Cess
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(rows.Cess)))
                    {
                        decimal Number16;
                        if (decimal.TryParse(Convert.ToString(rows.Cess), out Number16))
                        {
                            if (Convert.ToDecimal(rows.Cess) > 00.00M)
                            {
                                Cess = Convert.ToDecimal(rows.Cess);
                            }
                        }
                    }

                    // comp_supp carries only the taxable value. Its tax cells are ignored.
                    if (rowCount16 == 0)
                        objsavegstr9.table16.comp_supp = new TaxableValueTax()
                        {
                            txval = Convert.ToDecimal(TaxableVal.ToString("F02", CultureInfo.InvariantCulture))



                        };
                    else if (rowCount16 == 1)
                        objsavegstr9.table16.deemed_supp = new TaxableTaxes()
                        {
                            txval = Convert.ToDecimal(TaxableVal.ToString("F02", CultureInfo.InvariantCulture)),
                            camt = Convert.ToDecimal(CGST.ToString("F02", CultureInfo.InvariantCulture)),
                            samt = Convert.ToDecimal(SGST.ToString("F02", CultureInfo.InvariantCulture)),
                            iamt = Convert.ToDecimal(IGST.ToString("F02", CultureInfo.InvariantCulture)),
                            csamt = Convert.ToDecimal(Cess.ToString("F02", CultureInfo.InvariantCulture))

                        };
                    else if (rowCount16 == 2)
                        objsavegstr9.table16.not_returned = new TaxableTaxes()
                        {
                            txval = Convert.ToDecimal(TaxableVal.ToString("F02", CultureInfo.InvariantCulture)),
                            camt = Convert.ToDecimal(CGST.ToString("F02", CultureInfo.InvariantCulture)),
                            samt = Convert.ToDecimal(SGST.ToString("F02", CultureInfo.InvariantCulture)),
                            iamt = Convert.ToDecimal(IGST.ToString("F02", CultureInfo.InvariantCulture)),
                            csamt = Convert.ToDecimal(Cess.ToString("F02", CultureInfo.InvariantCulture))

                        };

                    // The index advances once per row, so positions 0 to 2 always map the same
                    // way.
                    rowCount16++;
                }

                #endregion

                #region Table 17

                // Assign flag according to Portal

                objsavegstr9.table17.flag = "A";

                // Unlike the tables above, every row of dgPTVI17 becomes one item, in grid order.
                // No row is skipped and the position does not choose the field.
                objsavegstr9.table17.items = new List<Item>();

                // An empty dgPTVI17 leaves items as an empty list, not null. A foreign item type
                // in the grid throws from the foreach cast and ends the build with null. Each
                // amount is rounded to two places. For example, a RateofTax of 18 is sent as
                // 18.00, and a blank rate is sent as 0.00.
                foreach (DGVGSTR9 dr in dgPTVI17.Items)
                {
                    // Here the amounts are not checked with TryParse and not limited to positive
                    // values. Negative numbers pass through unchanged, and non-numeric text
                    // throws, so the whole method returns null.
                    objsavegstr9.table17.items.Add(new Item()
                    {
                        hsn_sc = Convert.ToString(dr.HSNCode),
                        uqc = string.IsNullOrWhiteSpace(Convert.ToString(dr.UQC)) ? "" : Convert.ToString(dr.UQC).Substring(0, 3),
                        desc = "Item", //hardcode as discussed rather then using it from load method reference
                        isconcesstional = "N",//hard code as discussed
                        qty = Convert.ToDecimal(Convert.ToDecimal(string.IsNullOrWhiteSpace(Convert.ToString(dr.TotalQuantity)) ? new decimal(00, 00, 00, false, 2) : Convert.ToDecimal(Convert.ToDecimal(dr.TotalQuantity).ToString("F02", CultureInfo.InvariantCulture)))),
                        txval = Convert.ToDecimal(string.IsNullOrWhiteSpace(Convert.ToString(dr.TaxableValue)) ? new decimal(00, 00, 00, false, 2) : Convert.ToDecimal(Convert.ToDecimal(dr.TaxableValue).ToString("F02", CultureInfo.InvariantCulture))),
                        rt = Convert.ToDecimal(string.IsNullOrWhiteSpace(Convert.ToString(dr.RateofTax)) ? new decimal(00, 00, 00, false, 2) : Convert.ToDecimal(Convert.ToDecimal(dr.RateofTax).ToString("F02", CultureInfo.InvariantCulture))),
                        camt = Convert.ToDecimal(string.IsNullOrWhiteSpace(Convert.ToString(dr.CGST)) ? new decimal(00, 00, 00, false, 2) : Convert.ToDecimal(Convert.ToDecimal(dr.CGST).ToString("F02", CultureInfo.InvariantCulture))),
                        samt = Convert.ToDecimal(string.IsNullOrWhiteSpace(Convert.ToString(dr.SGST)) ? new decimal(00, 00, 00, false, 2) : Convert.ToDecimal(Convert.ToDecimal(dr.SGST).ToString("F02", CultureInfo.InvariantCulture))),
                        iamt = Convert.ToDecimal(string.IsNullOrWhiteSpace(Convert.ToString(dr.IGST)) ? new decimal(00, 00, 00, false, 2) : Convert.ToDecimal(Convert.ToDecimal(dr.IGST).ToString("F02", CultureInfo.InvariantCulture))),
                        csamt = Convert.ToDecimal(string.IsNullOrWhiteSpace(Convert.ToString(dr.Cess)) ? new decimal(00, 00, 00, false, 2) : Convert.ToDecimal(Convert.ToDecimal(dr.Cess).ToString("F02", CultureInfo.InvariantCulture)))
                    });
                }
                #endregion

                #region Table 18
                // Assign flag according to Portal
                objsavegstr9.table18.flag = "A";

                // Table 18 is built exactly like table 17, one item per grid row of dgPTVI18.
                objsavegstr9.table18.items = new List<Item>();

                // The rules are the same as for table 17: an empty grid gives an empty items list,
                // negative values pass through, and non-numeric text stops the whole build.
                foreach (DGVGSTR9 dr in dgPTVI18.Items)
                {
                    // The UQC is cut to its first three characters. A non-blank value shorter than
                    // three characters makes Substring throw, and the method then returns null.
                    objsavegstr9.table18.items.Add(new Item()
                    {
                        hsn_sc = Convert.ToString(dr.HSNCode),
                        uqc = string.IsNullOrWhiteSpace(Convert.ToString(dr.UQC)) ? "" : Convert.ToString(dr.UQC).Substring(0, 3),
                        desc = "Item", //hardcode as discussed rather then using it from load method reference
                        isconcesstional = "N",//hard code as discussed
                        qty = Convert.ToDecimal(Convert.ToDecimal(string.IsNullOrWhiteSpace(Convert.ToString(dr.TotalQuantity)) ? new decimal(00, 00, 00, false, 2) : Convert.ToDecimal(Convert.ToDecimal(dr.TotalQuantity).ToString("F02", CultureInfo.InvariantCulture)))),
                        txval = Convert.ToDecimal(string.IsNullOrWhiteSpace(Convert.ToString(dr.TaxableValue)) ? new decimal(00, 00, 00, false, 2) : Convert.ToDecimal(Convert.ToDecimal(dr.TaxableValue).ToString("F02", CultureInfo.InvariantCulture))),
                        rt = Convert.ToDecimal(string.IsNullOrWhiteSpace(Convert.ToString(dr.RateofTax)) ? new decimal(00, 00, 00, false, 2) : Convert.ToDecimal(Convert.ToDecimal(dr.RateofTax).ToString("F02", CultureInfo.InvariantCulture))),
                        camt = Convert.ToDecimal(string.IsNullOrWhiteSpace(Convert.ToString(dr.CGST)) ? new decimal(00, 00, 00, false, 2) : Convert.ToDecimal(Convert.ToDecimal(dr.CGST).ToString("F02", CultureInfo.InvariantCulture))),
                        samt = Convert.ToDecimal(string.IsNullOrWhiteSpace(Convert.ToString(dr.SGST)) ? new decimal(00, 00, 00, false, 2) : Convert.ToDecimal(Convert.ToDecimal(dr.SGST).ToString("F02", CultureInfo.InvariantCulture))),
                        iamt = Convert.ToDecimal(string.IsNullOrWhiteSpace(Convert.ToString(dr.IGST)) ? new decimal(00, 00, 00, false, 2) : Convert.ToDecimal(Convert.ToDecimal(dr.IGST).ToString("F02", CultureInfo.InvariantCulture))),
                        csamt = Convert.ToDecimal(string.IsNullOrWhiteSpace(Convert.ToString(dr.Cess)) ? new decimal(00, 00, 00, false, 2) : Convert.ToDecimal(Convert.ToDecimal(dr.Cess).ToString("F02", CultureInfo.InvariantCulture)))
                    });
                }


                #endregion

                // The payload is returned only after every table has been built without an
                // exception.
                return objsavegstr9;
            }
            catch (Exception exa)
            {
                // The arrow cursor is forced while the message box is open, then restored when the
                // using block ends.
                using (new OverrideCursor(Cursors.Arrow))
                {
                    // Only exa.Message is shown. The stack trace is neither displayed nor logged.
                    FMessageBox.Show(exa.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                // DateTime.Now.ToString() uses the current culture, so the timestamp format in
                // Focus8GSTUI.log follows the machine's settings. The entry carries the label
                // UploadExcelDataToOfflineTool, so that is the text to search for in the log.
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR9] UploadExcelDataToOfflineTool : " + exa.Message);
                // A null return is the only failure signal. The message box and log entry have
                // already been produced, so callers must check for null and not report the error
                // again.
                return null;
            }
        }

        #endregion
    }
}

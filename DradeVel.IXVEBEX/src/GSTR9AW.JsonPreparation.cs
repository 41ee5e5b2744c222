/*
 * Converts the text cells of the annual-return screen grids into a typed Save_GSTR9A payload in
 * one pass. PrepareJSONData walks the tables in a fixed order: 5, 6, 7, 8, 9, 10, 14, 15, 16. For
 * each row it parses the cell strings into local decimals that default to zero, then copies them
 * into the payload block chosen by the row's index. Every amount is rounded to two decimals
 * through the same ToString("F02") and Convert.ToDecimal round trip. Table 5 is the only table fed
 * from the turnover argument rather than a grid, and the tables share nothing except the payload
 * object.
 */
using System;
using DradeVel.DataStructs;
using System.Globalization;
using TelsaRix.Schema.Models.GSTR9A;

namespace DradeVel.IXVEBEX
{
    public partial class GSTR9AW
    {
        /// <summary>
        /// Builds the annual-return payload from the screen grids. Each grid row's position decides
        /// which payload field it fills, so the row order on the screens is part of this method's
        /// contract. Any exception, such as a grid with fewer rows than the fixed indexes below
        /// expect, is logged and makes the method return null instead of a partial payload.
        /// </summary>
        public TelsaRix.Schema.Models.GSTR9A.Save_GSTR9A PrepareJSONData(LstGSTR9A lstGSTR9A, decimal fAggregateTurnOverLFY)
        {
        // A null lstGSTR9A, or a null grid list, throws on first access. The catch turns that into
        // a null result like any other failure.
        try
        {

            // All tables are created before any grid is read. A table whose grid has no matching
            // rows is then sent empty rather than null.
            TelsaRix.Schema.Models.GSTR9A.Save_GSTR9A gstr9A = new TelsaRix.Schema.Models.GSTR9A.Save_GSTR9A();

            // Assignments of the blocks below happen only for rows that exist. A grid shorter than
            // its mapped rows therefore leaves the later blocks of its table never assigned.
            gstr9A.table5 = new Table5();
            gstr9A.table6 = new Table6();
            gstr9A.table7 = new Table7();
            gstr9A.table8 = new Table8();
            gstr9A.table9 = new Table9();
            gstr9A.table10 = new Table10();
            gstr9A.table14 = new Table14();
            gstr9A.table15 = new Table15();
            gstr9A.table16 = new Table16();

            //TABLE - 5
            gstr9A.table5.gt = Convert.ToDecimal(fAggregateTurnOverLFY.ToString("F02", CultureInfo.InvariantCulture));

            //TABLE - 6
            gstr9A.table6.tx_trnovr = new System.Collections.Generic.List<TurnoverRateTaxes>();
            // Only rows 0 and 1 fill a field. Row 2 is skipped before parsing, and rows after
            // index 2 are parsed but never used.
            for (int fP = 0; fP < lstGSTR9A.gvPTII6.Count; fP++)
            {
                // All six amounts restart at zero for every row, so a value parsed for one row
                // never carries into the next.
                decimal fTurnover = 0.00M;
                decimal fRateofTax = 0.00M;
                decimal fCGST = 0.00M;
                decimal fSGST = 0.00M;
                decimal fIGST = 0.00M;
                decimal fCess = 0.00M;

                // This check runs before any TryParse, so whatever is typed in row 2 never reaches
                // the payload.
                if (fP == 2)
                    continue;

                // With the default number style, text with surrounding spaces and group separators
                // parses: under a culture with comma groups and point decimals, " 1,250.75 " gives
                // 1250.75. A currency sign, a percent sign or an exponent such as 1E3 makes
                // TryParse fail, and the amount stays zero.
                decimal dOutValue = 0;

                // TryParse uses the current culture and returns false for null, empty or
                // non-numeric text. The field then keeps its 0.00 default, so a blank cell is sent
                // as zero and is not reported as an error.
                if (decimal.TryParse(lstGSTR9A.gvPTII6[fP].Turnover, out dOutValue))
                {
                    fTurnover = dOutValue;
                }

                dOutValue = 0;

                // The rate is read as a plain number, so a cell reading 5 yields rt 5.00. A cell
                // reading "5%" fails to parse and sends a rate of zero.
                if (decimal.TryParse(lstGSTR9A.gvPTII6[fP].RateofTax, out dOutValue))
                {
                    fRateofTax = dOutValue;
                }

                dOutValue = 0;

                if (decimal.TryParse(lstGSTR9A.gvPTII6[fP].CGST, out dOutValue))
                {
                    fCGST = dOutValue;
                }

                dOutValue = 0;

                if (decimal.TryParse(lstGSTR9A.gvPTII6[fP].SGST, out dOutValue))
                {
                    fSGST = dOutValue;
                }

                dOutValue = 0;

                // IGST and cess are parsed for every row of this grid. However, neither the
                // rate-wise entry nor the exempt block has a field that receives them.
                if (decimal.TryParse(lstGSTR9A.gvPTII6[fP].IGST, out dOutValue))
                {
                    fIGST = dOutValue;
                }

                dOutValue = 0;

                if (decimal.TryParse(lstGSTR9A.gvPTII6[fP].Cess, out dOutValue))
                {
                    fCess = dOutValue;
                }

                // Row 0 adds the single entry of the rate-wise list, with rate, turnover, CGST and
                // SGST.
                if (fP == 0)
                {
                    // tx_trnovr gets at most this one entry, and with an empty grid it stays an
                    // empty list rather than null. Each amount goes through ToString("F02") and
                    // back, which rounds to two places and keeps two decimal digits. For example,
                    // 1234.567 becomes 1234.57, 5 becomes 5.00, and the midpoint 0.125 becomes
                    // 0.13.
                    gstr9A.table6.tx_trnovr.Add(new TelsaRix.Schema.Models.GSTR9A.TurnoverRateTaxes
                    { rt = Convert.ToDecimal(fRateofTax.ToString("F02", CultureInfo.InvariantCulture)),
                        trnovr = Convert.ToDecimal(fTurnover.ToString("F02", CultureInfo.InvariantCulture)),
                        camt = Convert.ToDecimal(fCGST.ToString("F02", CultureInfo.InvariantCulture)),
                        samt = Convert.ToDecimal(fSGST.ToString("F02", CultureInfo.InvariantCulture))
                    });
                }
                else if (fP == 1)
                {
                    // Row 1 fills the exempt block, which carries turnover, CGST and SGST but no
                    // rate.
                    gstr9A.table6.exmp = new TelsaRix.Schema.Models.GSTR9A.ExmpTaxes
                        { trnovr = Convert.ToDecimal(fTurnover.ToString("F02", CultureInfo.InvariantCulture)),
                        camt = Convert.ToDecimal(fCGST.ToString("F02", CultureInfo.InvariantCulture)),
                        samt = Convert.ToDecimal(fSGST.ToString("F02", CultureInfo.InvariantCulture))
                    };
                }
            }

            //TABLE - 7
            for (int fP = 0; fP < lstGSTR9A.gvPTII7.Count; fP++)
            {
                // Table 7 takes five amounts per gvPTII7 row, restarting from zero on each row.
                // This grid is walked by its real count, so two rows leave imps unassigned instead
                // of throwing.
                decimal fTaxableValue = 0.00M;
                decimal fCGST = 0.00M;
                decimal fSGST = 0.00M;
                decimal fIGST = 0.00M;
                decimal fCess = 0.00M;

                // Row 3 of this grid is never mapped. Rows 0 to 2 fill b2b, b2bur and imps, and
                // any row after 3 matches no branch.
                if (fP == 3)
                    continue;

                decimal dOutValue = 0;

                if (decimal.TryParse(lstGSTR9A.gvPTII7[fP].TaxableValue, out dOutValue))
                {
                    fTaxableValue = dOutValue;
                }

                dOutValue = 0;

                if (decimal.TryParse(lstGSTR9A.gvPTII7[fP].CGST, out dOutValue))
                {
                    fCGST = dOutValue;
                }

                dOutValue = 0;

                if (decimal.TryParse(lstGSTR9A.gvPTII7[fP].SGST, out dOutValue))
                {
                    fSGST = dOutValue;
                }

                dOutValue = 0;

                if (decimal.TryParse(lstGSTR9A.gvPTII7[fP].IGST, out dOutValue))
                {
                    fIGST = dOutValue;
                }

                dOutValue = 0;

                if (decimal.TryParse(lstGSTR9A.gvPTII7[fP].Cess, out dOutValue))
                {
                    fCess = dOutValue;
                }

                if (fP == 0)
                {
                    // b2b and b2bur take the same five amounts, so rows 0 and 1 differ only in
                    // which block they fill. Swapping those two grid rows swaps the two blocks in
                    // the payload.
                    gstr9A.table7.b2b = new TelsaRix.Schema.Models.GSTR9A.TaxableTaxes
                    { txval = Convert.ToDecimal(fTaxableValue.ToString("F02", CultureInfo.InvariantCulture)),
                        camt = Convert.ToDecimal(fCGST.ToString("F02", CultureInfo.InvariantCulture)),
                        samt = Convert.ToDecimal(fSGST.ToString("F02", CultureInfo.InvariantCulture)),
                        iamt = Convert.ToDecimal(fIGST.ToString("F02", CultureInfo.InvariantCulture)),
                        csamt = Convert.ToDecimal(fCess.ToString("F02", CultureInfo.InvariantCulture))
                    };
                }
                else if (fP == 1)
                {
                    gstr9A.table7.b2bur = new TelsaRix.Schema.Models.GSTR9A.TaxableTaxes
                    { txval = Convert.ToDecimal(fTaxableValue.ToString("F02", CultureInfo.InvariantCulture)),
                        camt = Convert.ToDecimal(fCGST.ToString("F02", CultureInfo.InvariantCulture)),
                        samt = Convert.ToDecimal(fSGST.ToString("F02", CultureInfo.InvariantCulture)),
                        iamt = Convert.ToDecimal(fIGST.ToString("F02", CultureInfo.InvariantCulture)),
                        csamt = Convert.ToDecimal(fCess.ToString("F02", CultureInfo.InvariantCulture))
                    };
                }
                else if (fP == 2)
                {
                    // The imps block takes only taxable value, IGST and cess. CGST and SGST parsed
                    // for this row are not sent.
                    gstr9A.table7.imps = new TelsaRix.Schema.Models.GSTR9A.TaxableSemiTaxes
                    { txval = Convert.ToDecimal(fTaxableValue.ToString("F02", CultureInfo.InvariantCulture)),
                        iamt = Convert.ToDecimal(fIGST.ToString("F02", CultureInfo.InvariantCulture)),
                        csamt = Convert.ToDecimal(fCess.ToString("F02", CultureInfo.InvariantCulture))
                    };
                }
            }

            //TABLE - 8
            for (int fP = 0; fP < lstGSTR9A.gvPTII8.Count; fP++)
            {
                // Unlike tables 6 and 7, no row of gvPTII8 is skipped before parsing. Every row is
                // parsed into these five amounts, but only the first two rows reach a block.
                decimal fTaxableValue = 0.00M;
                decimal fCGST = 0.00M;
                decimal fSGST = 0.00M;
                decimal fIGST = 0.00M;
                decimal fCess = 0.00M;

                decimal dOutValue = 0;

                if (decimal.TryParse(lstGSTR9A.gvPTII8[fP].TaxableValue, out dOutValue))
                {
                    fTaxableValue = dOutValue;
                }

                dOutValue = 0;

                if (decimal.TryParse(lstGSTR9A.gvPTII8[fP].CGST, out dOutValue))
                {
                    fCGST = dOutValue;
                }

                dOutValue = 0;

                if (decimal.TryParse(lstGSTR9A.gvPTII8[fP].SGST, out dOutValue))
                {
                    fSGST = dOutValue;
                }

                dOutValue = 0;

                if (decimal.TryParse(lstGSTR9A.gvPTII8[fP].IGST, out dOutValue))
                {
                    fIGST = dOutValue;
                }

                dOutValue = 0;

                if (decimal.TryParse(lstGSTR9A.gvPTII8[fP].Cess, out dOutValue))
                {
                    fCess = dOutValue;
                }

                // Row 0 maps to b2b with all five amounts, and row 1 maps to impg with taxable
                // value, IGST and cess only. Later rows are ignored.
                if (fP == 0)
                {
                    gstr9A.table8.b2b = new TelsaRix.Schema.Models.GSTR9A.TaxableTaxes
                    { txval = Convert.ToDecimal(fTaxableValue.ToString("F02", CultureInfo.InvariantCulture)),
                        camt = Convert.ToDecimal(fCGST.ToString("F02", CultureInfo.InvariantCulture)),
                        samt = Convert.ToDecimal(fSGST.ToString("F02", CultureInfo.InvariantCulture)),
                        iamt = Convert.ToDecimal(fIGST.ToString("F02", CultureInfo.InvariantCulture)),
                        csamt = Convert.ToDecimal(fCess.ToString("F02", CultureInfo.InvariantCulture))
                    };
                }
                else if (fP == 1)
                {
                    // impg has the same shape as table7.imps, so CGST and SGST typed in row 1 of
                    // this grid are dropped as well.
                    gstr9A.table8.impg = new TelsaRix.Schema.Models.GSTR9A.TaxableSemiTaxes
                    { txval = Convert.ToDecimal(fTaxableValue.ToString("F02", CultureInfo.InvariantCulture)),
                        iamt = Convert.ToDecimal(fIGST.ToString("F02", CultureInfo.InvariantCulture)),
                        csamt = Convert.ToDecimal(fCess.ToString("F02", CultureInfo.InvariantCulture))
                    };
                }
            }

            //TABLE - 9
            for (int fP = 0; fP < 2; fP++)
            {
                // Table 9 reads gvPTIII9 by fixed index, one row per amount. Rows 0 to 6 become
                // IGST, CGST, SGST, cess, interest, fee and fOthers, so the grid's row order
                // decides which tx_pay field each value lands in. The loop always makes two
                // passes, whatever the grid's count.
                decimal fPIGST = 0.00M;
                decimal fPCGST = 0.00M;
                decimal fPSGST = 0.00M;
                decimal fPCess = 0.00M;
                decimal fIntr = 0.00M;
                decimal fFee = 0.00M;
                decimal fOthers = 0.00M;

                // Only the first pass builds tx_pay. The second pass assigns nothing.
                if (fP == 0)
                {
                    decimal dOutValue = 0;

                    // gvPTIII9 must have at least seven rows. With only four, the read of index 4
                    // throws, and the method returns null even though tables 5 to 8 were already
                    // built.
                    if (decimal.TryParse(lstGSTR9A.gvPTIII9[0].TaxPayable, out dOutValue))
                    {
                        fPIGST = dOutValue;
                    }

                    dOutValue = 0;

                    if (decimal.TryParse(lstGSTR9A.gvPTIII9[1].TaxPayable, out dOutValue))
                    {
                        fPCGST = dOutValue;
                    }

                    dOutValue = 0;

                    if (decimal.TryParse(lstGSTR9A.gvPTIII9[2].TaxPayable, out dOutValue))
                    {
                        fPSGST = dOutValue;
                    }

                    dOutValue = 0;

                    if (decimal.TryParse(lstGSTR9A.gvPTIII9[3].TaxPayable, out dOutValue))
                    {
                        fPCess = dOutValue;
                    }

                    dOutValue = 0;

                    if (decimal.TryParse(lstGSTR9A.gvPTIII9[4].TaxPayable, out dOutValue))
                    {
                        fIntr = dOutValue;
                    }

                    dOutValue = 0;

                    if (decimal.TryParse(lstGSTR9A.gvPTIII9[5].TaxPayable, out dOutValue))
                    {
                        fFee = dOutValue;
                    }

                    dOutValue = 0;

                    // Row 6 is parsed into fOthers, but tx_pay has no field that receives it.
                    if (decimal.TryParse(lstGSTR9A.gvPTIII9[6].TaxPayable, out dOutValue))
                    {
                        fOthers = dOutValue;
                    }

                    // tx_pay is assigned once, from the first pass, so a value typed in row 4
                    // becomes intr and a value in row 5 becomes fee, each rounded to two places.
                    gstr9A.table9.tx_pay = new TelsaRix.Schema.Models.GSTR9A.TaxPayPaidTaxes
                    { iamt = Convert.ToDecimal(fPIGST.ToString("F02", CultureInfo.InvariantCulture)),
                        camt = Convert.ToDecimal(fPCGST.ToString("F02", CultureInfo.InvariantCulture)),
                        samt = Convert.ToDecimal(fPSGST.ToString("F02", CultureInfo.InvariantCulture)),
                        csamt = Convert.ToDecimal(fPCess.ToString("F02", CultureInfo.InvariantCulture)),
                        intr = Convert.ToDecimal(fIntr.ToString("F02", CultureInfo.InvariantCulture)),
                        fee = Convert.ToDecimal(fFee.ToString("F02", CultureInfo.InvariantCulture))
                    };
                }
            }

            //TABLE - 10
            for (int fP = 0; fP < lstGSTR9A.gvPTIV.Count; fP++)
            {
                // gvPTIV is walked by its real count. Fewer than four rows leave the later debit
                // or credit blocks unassigned instead of throwing, and rows after index 3 are
                // parsed but match no branch.
                decimal fTurnover = 0.00M;
                decimal fCGST = 0.00M;
                decimal fSGST = 0.00M;
                decimal fIGST = 0.00M;
                decimal fCess = 0.00M;
                decimal dOutValue = 0;

                if (decimal.TryParse(lstGSTR9A.gvPTIV[fP].Turnover, out dOutValue))
                {
                    fTurnover = dOutValue;
                }

                dOutValue = 0;

                if (decimal.TryParse(lstGSTR9A.gvPTIV[fP].CGST, out dOutValue))
                {
                    fCGST = dOutValue;
                }

                dOutValue = 0;

                if (decimal.TryParse(lstGSTR9A.gvPTIV[fP].SGST, out dOutValue))
                {
                    fSGST = dOutValue;
                }

                dOutValue = 0;

                if (decimal.TryParse(lstGSTR9A.gvPTIV[fP].IGST, out dOutValue))
                {
                    fIGST = dOutValue;
                }

                dOutValue = 0;

                if (decimal.TryParse(lstGSTR9A.gvPTIV[fP].Cess, out dOutValue))
                {
                    fCess = dOutValue;
                }

                // The four rows must stay in this order: debit-note turnover, debit-note B2B,
                // credit-note turnover, then credit-note B2B. The turnover-only entries send CGST
                // and SGST only, and the B2B entries also send IGST and cess.
                if (fP == 0)
                {
                    gstr9A.table10.txosa_dn = new TelsaRix.Schema.Models.GSTR9A.TurnoverCGSTSGSTTaxes
                    { trnovr = Convert.ToDecimal(fTurnover.ToString("F02", CultureInfo.InvariantCulture)),
                        camt = Convert.ToDecimal(fCGST.ToString("F02", CultureInfo.InvariantCulture)),
                        samt = Convert.ToDecimal(fSGST.ToString("F02", CultureInfo.InvariantCulture))
                    };
                }
                else if (fP == 1)
                {
                    // b2b_dn and b2b_cn use TurnoverTaxes, which has room for all five amounts.
                    // txosa_dn and txosa_cn use TurnoverCGSTSGSTTaxes, so IGST and cess typed in
                    // rows 0 and 2 are dropped.
                    gstr9A.table10.b2b_dn = new TelsaRix.Schema.Models.GSTR9A.TurnoverTaxes
                    { trnovr = Convert.ToDecimal(fTurnover.ToString("F02", CultureInfo.InvariantCulture)),
                        camt = Convert.ToDecimal(fCGST.ToString("F02", CultureInfo.InvariantCulture)),
                        samt = Convert.ToDecimal(fSGST.ToString("F02", CultureInfo.InvariantCulture)),
                        iamt = Convert.ToDecimal(fIGST.ToString("F02", CultureInfo.InvariantCulture)),
                        csamt = Convert.ToDecimal(fCess.ToString("F02", CultureInfo.InvariantCulture))
                    };
                }
                else if (fP == 2)
                {
                    gstr9A.table10.txosa_cn = new TelsaRix.Schema.Models.GSTR9A.TurnoverCGSTSGSTTaxes
                    { trnovr = Convert.ToDecimal(fTurnover.ToString("F02", CultureInfo.InvariantCulture)),
                        camt = Convert.ToDecimal(fCGST.ToString("F02", CultureInfo.InvariantCulture)),
                        samt = Convert.ToDecimal(fSGST.ToString("F02", CultureInfo.InvariantCulture))
                    };
                }
                else if (fP == 3)
                {
                    gstr9A.table10.b2b_cn = new TelsaRix.Schema.Models.GSTR9A.TurnoverTaxes
                    { trnovr = Convert.ToDecimal(fTurnover.ToString("F02", CultureInfo.InvariantCulture)),
                        camt = Convert.ToDecimal(fCGST.ToString("F02", CultureInfo.InvariantCulture)),
                        samt = Convert.ToDecimal(fSGST.ToString("F02", CultureInfo.InvariantCulture)),
                        iamt = Convert.ToDecimal(fIGST.ToString("F02", CultureInfo.InvariantCulture)),
                        csamt = Convert.ToDecimal(fCess.ToString("F02", CultureInfo.InvariantCulture))
                    };
                }
            }

            //TABLE - 14
            for (int fP = 0; fP < 2; fP++)
            {
                // Table 14 makes exactly two passes and needs at least five rows in gvPT14, one
                // per amount. Rows 0 to 4 are IGST, CGST, SGST, cess and interest. The first pass
                // reads their Payable cells into pay, and the second reads their Paid cells into
                // paid.
                decimal fIGST = 0.00M;
                decimal fCGST = 0.00M;
                decimal fSGST = 0.00M;
                decimal fCess = 0.00M;
                decimal fInterest = 0.00M;
                decimal dOutValue = 0;

                if (fP == 0)
                {
                    // The index is fixed here, not taken from fP, so both passes read the same
                    // rows and differ only in the column.
                    if (decimal.TryParse(lstGSTR9A.gvPT14[0].Payable, out dOutValue))
                    {
                        fIGST = dOutValue;
                    }

                    dOutValue = 0;

                    if (decimal.TryParse(lstGSTR9A.gvPT14[1].Payable, out dOutValue))
                    {
                        fCGST = dOutValue;
                    }

                    dOutValue = 0;

                    if (decimal.TryParse(lstGSTR9A.gvPT14[2].Payable, out dOutValue))
                    {
                        fSGST = dOutValue;
                    }

                    dOutValue = 0;

                    if (decimal.TryParse(lstGSTR9A.gvPT14[3].Payable, out dOutValue))
                    {
                        fCess = dOutValue;
                    }

                    dOutValue = 0;

                    if (decimal.TryParse(lstGSTR9A.gvPT14[4].Payable, out dOutValue))
                    {
                        fInterest = dOutValue;
                    }

                    // pay and paid share the InterestTaxes shape, so a row's two cells land in the
                    // same field of both blocks. For example, row 4 with Payable 150.5 and Paid
                    // 100 gives pay.intr 150.50 and paid.intr 100.00.
                    gstr9A.table14.pay = new TelsaRix.Schema.Models.GSTR9A.InterestTaxes
                    { iamt = Convert.ToDecimal(fIGST.ToString("F02", CultureInfo.InvariantCulture)),
                        camt = Convert.ToDecimal(fCGST.ToString("F02", CultureInfo.InvariantCulture)),
                        samt = Convert.ToDecimal(fSGST.ToString("F02", CultureInfo.InvariantCulture)),
                        csamt = Convert.ToDecimal(fCess.ToString("F02", CultureInfo.InvariantCulture)),
                        intr = Convert.ToDecimal(fInterest.ToString("F02", CultureInfo.InvariantCulture))
                    };
                }
                else if (fP == 1)
                {
                    // dOutValue may still hold a value from an earlier parse when this first
                    // TryParse runs. TryParse always overwrites it, so a failed parse still yields
                    // zero.
                    if (decimal.TryParse(lstGSTR9A.gvPT14[0].Paid, out dOutValue))
                    {
                        fIGST = dOutValue;
                    }

                    dOutValue = 0;

                    if (decimal.TryParse(lstGSTR9A.gvPT14[1].Paid, out dOutValue))
                    {
                        fCGST = dOutValue;
                    }

                    dOutValue = 0;

                    if (decimal.TryParse(lstGSTR9A.gvPT14[2].Paid, out dOutValue))
                    {
                        fSGST = dOutValue;
                    }

                    dOutValue = 0;

                    if (decimal.TryParse(lstGSTR9A.gvPT14[3].Paid, out dOutValue))
                    {
                        fCess = dOutValue;
                    }

                    dOutValue = 0;

                    if (decimal.TryParse(lstGSTR9A.gvPT14[4].Paid, out dOutValue))
                    {
                        fInterest = dOutValue;
                    }

                    // If gvPT14 has five rows, both passes finish and pay and paid are both
                    // assigned. A shorter grid throws in the first pass, before either block
                    // exists.
                    gstr9A.table14.paid = new TelsaRix.Schema.Models.GSTR9A.InterestTaxes
                    { iamt = Convert.ToDecimal(fIGST.ToString("F02", CultureInfo.InvariantCulture)),
                        camt = Convert.ToDecimal(fCGST.ToString("F02", CultureInfo.InvariantCulture)),
                        samt = Convert.ToDecimal(fSGST.ToString("F02", CultureInfo.InvariantCulture)),
                        csamt = Convert.ToDecimal(fCess.ToString("F02", CultureInfo.InvariantCulture)),
                        intr = Convert.ToDecimal(fInterest.ToString("F02", CultureInfo.InvariantCulture))
                    };
                }
            }

            //TABLE - 15
            for (int fP = 0; fP < lstGSTR9A.gvPT15.Count; fP++)
            {
                // Table 15 reads seven columns of each gvPT15 row. Rows 0 to 6, in order, fill
                // rfd_clmd, rfd_sanc, rfd_rejt, rfd_pend, tax_dmnd, txpd and dmnd_pend. A longer
                // grid has its extra rows parsed and dropped, and a shorter one leaves the later
                // blocks unassigned.
                decimal fIGST = 0.00M;
                decimal fCGST = 0.00M;
                decimal fSGST = 0.00M;
                decimal fCess = 0.00M;
                decimal fInterest = 0.00M;
                decimal fPenalty = 0.00M;
                decimal fLatefeeOthers = 0.00M;

                decimal dOutValue = 0;

                if (decimal.TryParse(lstGSTR9A.gvPT15[fP].IGST, out dOutValue))
                {
                    fIGST = dOutValue;
                }

                dOutValue = 0;

                if (decimal.TryParse(lstGSTR9A.gvPT15[fP].CGST, out dOutValue))
                {
                    fCGST = dOutValue;
                }

                dOutValue = 0;

                if (decimal.TryParse(lstGSTR9A.gvPT15[fP].SGST, out dOutValue))
                {
                    fSGST = dOutValue;
                }

                dOutValue = 0;

                if (decimal.TryParse(lstGSTR9A.gvPT15[fP].Cess, out dOutValue))
                {
                    fCess = dOutValue;
                }
                dOutValue = 0;

                // Interest and penalty go to intr and pen. Among the blocks built here, only table
                // 15's blocks carry a pen field.
                if (decimal.TryParse(lstGSTR9A.gvPT15[fP].Interest, out dOutValue))
                {
                    fInterest = dOutValue;
                }
                dOutValue = 0;

                if (decimal.TryParse(lstGSTR9A.gvPT15[fP].Penalty, out dOutValue))
                {
                    fPenalty = dOutValue;
                }
                dOutValue = 0;

                // The latefeeOthers column is sent in the fee field.
                if (decimal.TryParse(lstGSTR9A.gvPT15[fP].latefeeOthers, out dOutValue))
                {
                    fLatefeeOthers = dOutValue;
                }


                if (fP == 0)
                {
                    // All seven blocks use ExtraTaxes with the same seven fields, so they differ
                    // only by row position. Inserting or removing a screen row shifts every later
                    // row into the next or previous block.
                    gstr9A.table15.rfd_clmd = new TelsaRix.Schema.Models.GSTR9A.ExtraTaxes
                    { iamt = Convert.ToDecimal(fIGST.ToString("F02", CultureInfo.InvariantCulture)),
                        camt = Convert.ToDecimal(fCGST.ToString("F02", CultureInfo.InvariantCulture)),
                        samt = Convert.ToDecimal(fSGST.ToString("F02", CultureInfo.InvariantCulture)),
                        csamt = Convert.ToDecimal(fCess.ToString("F02", CultureInfo.InvariantCulture)),
                        intr = Convert.ToDecimal(fInterest.ToString("F02", CultureInfo.InvariantCulture)),
                        pen = Convert.ToDecimal(fPenalty.ToString("F02", CultureInfo.InvariantCulture)),
                        fee = Convert.ToDecimal(fLatefeeOthers.ToString("F02", CultureInfo.InvariantCulture))
                    };
                }
                else if (fP == 1)
                {
                    gstr9A.table15.rfd_sanc = new TelsaRix.Schema.Models.GSTR9A.ExtraTaxes
                    { iamt = Convert.ToDecimal(fIGST.ToString("F02", CultureInfo.InvariantCulture)),
                        camt = Convert.ToDecimal(fCGST.ToString("F02", CultureInfo.InvariantCulture)),
                        samt = Convert.ToDecimal(fSGST.ToString("F02", CultureInfo.InvariantCulture)),
                        csamt = Convert.ToDecimal(fCess.ToString("F02", CultureInfo.InvariantCulture)),
                        intr = Convert.ToDecimal(fInterest.ToString("F02", CultureInfo.InvariantCulture)),
                        pen = Convert.ToDecimal(fPenalty.ToString("F02", CultureInfo.InvariantCulture)),
                        fee = Convert.ToDecimal(fLatefeeOthers.ToString("F02", CultureInfo.InvariantCulture))
                    };
                }
                else if (fP == 2)
                {
                    gstr9A.table15.rfd_rejt = new TelsaRix.Schema.Models.GSTR9A.ExtraTaxes
                    { iamt = Convert.ToDecimal(fIGST.ToString("F02", CultureInfo.InvariantCulture)),
                        camt = Convert.ToDecimal(fCGST.ToString("F02", CultureInfo.InvariantCulture)),
                        samt = Convert.ToDecimal(fSGST.ToString("F02", CultureInfo.InvariantCulture)),
                        csamt = Convert.ToDecimal(fCess.ToString("F02", CultureInfo.InvariantCulture)),
                        intr = Convert.ToDecimal(fInterest.ToString("F02", CultureInfo.InvariantCulture)),
                        pen = Convert.ToDecimal(fPenalty.ToString("F02", CultureInfo.InvariantCulture)),
                        fee = Convert.ToDecimal(fLatefeeOthers.ToString("F02", CultureInfo.InvariantCulture))
                    };
                }
                else if (fP == 3)
                {
                    gstr9A.table15.rfd_pend = new TelsaRix.Schema.Models.GSTR9A.ExtraTaxes
                    { iamt = Convert.ToDecimal(fIGST.ToString("F02", CultureInfo.InvariantCulture)),
                        camt = Convert.ToDecimal(fCGST.ToString("F02", CultureInfo.InvariantCulture)),
                        samt = Convert.ToDecimal(fSGST.ToString("F02", CultureInfo.InvariantCulture)),
                        csamt = Convert.ToDecimal(fCess.ToString("F02", CultureInfo.InvariantCulture)),
                        intr = Convert.ToDecimal(fInterest.ToString("F02", CultureInfo.InvariantCulture)),
                        pen = Convert.ToDecimal(fPenalty.ToString("F02", CultureInfo.InvariantCulture)),
                        fee = Convert.ToDecimal(fLatefeeOthers.ToString("F02", CultureInfo.InvariantCulture))
                    };
                }
                else if (fP == 4)
                {
                    gstr9A.table15.tax_dmnd = new TelsaRix.Schema.Models.GSTR9A.ExtraTaxes
                    { iamt = Convert.ToDecimal(fIGST.ToString("F02", CultureInfo.InvariantCulture)),
                        camt = Convert.ToDecimal(fCGST.ToString("F02", CultureInfo.InvariantCulture)),
                        samt = Convert.ToDecimal(fSGST.ToString("F02", CultureInfo.InvariantCulture)),
                        csamt = Convert.ToDecimal(fCess.ToString("F02", CultureInfo.InvariantCulture)),
                        intr = Convert.ToDecimal(fInterest.ToString("F02", CultureInfo.InvariantCulture)),
                        pen = Convert.ToDecimal(fPenalty.ToString("F02", CultureInfo.InvariantCulture)),
                        fee = Convert.ToDecimal(fLatefeeOthers.ToString("F02", CultureInfo.InvariantCulture))
                    };
                }
                else if (fP == 5)
                {
                    gstr9A.table15.txpd = new TelsaRix.Schema.Models.GSTR9A.ExtraTaxes
                    { iamt = Convert.ToDecimal(fIGST.ToString("F02", CultureInfo.InvariantCulture)),
                        camt = Convert.ToDecimal(fCGST.ToString("F02", CultureInfo.InvariantCulture)),
                        samt = Convert.ToDecimal(fSGST.ToString("F02", CultureInfo.InvariantCulture)),
                        csamt = Convert.ToDecimal(fCess.ToString("F02", CultureInfo.InvariantCulture)),
                        intr = Convert.ToDecimal(fInterest.ToString("F02", CultureInfo.InvariantCulture)),
                        pen = Convert.ToDecimal(fPenalty.ToString("F02", CultureInfo.InvariantCulture)),
                        fee = Convert.ToDecimal(fLatefeeOthers.ToString("F02", CultureInfo.InvariantCulture))
                    };
                }
                else if (fP == 6)
                {
                    gstr9A.table15.dmnd_pend = new TelsaRix.Schema.Models.GSTR9A.ExtraTaxes
                    { iamt = Convert.ToDecimal(fIGST.ToString("F02", CultureInfo.InvariantCulture)),
                        camt = Convert.ToDecimal(fCGST.ToString("F02", CultureInfo.InvariantCulture)),
                        samt = Convert.ToDecimal(fSGST.ToString("F02", CultureInfo.InvariantCulture)),
                        csamt = Convert.ToDecimal(fCess.ToString("F02", CultureInfo.InvariantCulture)),
                        intr = Convert.ToDecimal(fInterest.ToString("F02", CultureInfo.InvariantCulture)),
                        pen = Convert.ToDecimal(fPenalty.ToString("F02", CultureInfo.InvariantCulture)),
                        fee = Convert.ToDecimal(fLatefeeOthers.ToString("F02", CultureInfo.InvariantCulture))
                    };
                }
            }

            //TABLE - 16
            for (int fP = 0; fP < lstGSTR9A.gvPT16.Count; fP++)
            {
                // Table 16 takes four amounts per gvPT16 row and, like table 8, skips no row. A
                // third row is parsed but reaches no block.
                decimal fIGST = 0.00M;
                decimal fCGST = 0.00M;
                decimal fSGST = 0.00M;
                decimal fCess = 0.00M;

                decimal dOutValue = 0;

                if (decimal.TryParse(lstGSTR9A.gvPT16[fP].IGST, out dOutValue))
                {
                    fIGST = dOutValue;
                }

                dOutValue = 0;

                if (decimal.TryParse(lstGSTR9A.gvPT16[fP].CGST, out dOutValue))
                {
                    fCGST = dOutValue;
                }

                dOutValue = 0;

                if (decimal.TryParse(lstGSTR9A.gvPT16[fP].SGST, out dOutValue))
                {
                    fSGST = dOutValue;
                }

                dOutValue = 0;

                if (decimal.TryParse(lstGSTR9A.gvPT16[fP].Cess, out dOutValue))
                {
                    fCess = dOutValue;
                }

                // Row 0 fills debit and row 1 fills credit. Each carries only IGST, CGST, SGST and
                // cess.
                if (fP == 0)
                {
                    // debit and credit hold only the four tax amounts. No other column of gvPT16
                    // is read, so neither block has a taxable value or interest.
                    gstr9A.table16.debit = new TelsaRix.Schema.Models.GSTR9A.Taxes
                    { iamt = Convert.ToDecimal(fIGST.ToString("F02", CultureInfo.InvariantCulture)),
                        camt = Convert.ToDecimal(fCGST.ToString("F02", CultureInfo.InvariantCulture)),
                        samt = Convert.ToDecimal(fSGST.ToString("F02", CultureInfo.InvariantCulture)),
                        csamt = Convert.ToDecimal(fCess.ToString("F02", CultureInfo.InvariantCulture))
                    };
                }
                else if (fP == 1)
                {
                    gstr9A.table16.credit = new TelsaRix.Schema.Models.GSTR9A.Taxes
                    { iamt = Convert.ToDecimal(fIGST.ToString("F02", CultureInfo.InvariantCulture)),
                        camt = Convert.ToDecimal(fCGST.ToString("F02", CultureInfo.InvariantCulture)),
                        samt = Convert.ToDecimal(fSGST.ToString("F02", CultureInfo.InvariantCulture)),
                        csamt = Convert.ToDecimal(fCess.ToString("F02", CultureInfo.InvariantCulture))
                    };
                }
            }

            // This is reached only when every table finished without an exception. Blocks that a
            // short grid never reached are still left unassigned.
            return gstr9A;
        }
        catch(Exception ex)
        {
                // Only the exception message goes to the log, with a local timestamp. The caller
                // gets null and has to treat it as a failed build.
                Focus.Common.DataStructs.FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [GSTR9AW] PrepareJSONData :" + ex.Message);
                // Null is also the result when lstGSTR9A itself is null. The log entry is the only
                // way to tell a missing input from a grid that was too short.
                return null;
            }
        }
    }
}

/*
 * Turns the rows a user ticked in several grids into the tables that are handed to
 * objBLG2.UploadGSTR2JsonData. Each section takes one invoice list held on the class and keeps
 * only lines whose (VType, InvNo) pair was ticked in the matching grid. Each line is then stamped
 * with the grid's Flag and, where relevant, an eligibility code `elg` that is worked out once per
 * invoice. The section trims place of supply to two characters and maps long invoice-type names to
 * short codes. It then groups lines by invoice and rate, summing the tax amounts, and projects the
 * groups into row classes whose short field names match the upload schema. Every result list,
 * empty or not, goes through ToDataTable and into one upload call together with the preferences,
 * the date, the home place of supply and the GSTIN fields.
 */
using System;
using System.Linq;
using System.Data;
using Newtonsoft.Json;
using System.Collections.Generic;
using DradeVel.DataStructs;
using DradeVel.BL;
using TelsaRix.Schema.Models.GSTR2;

namespace DradeVel.IXVEBEX
{
    public partial class GSTR2AW
    {
        /// <summary>
        /// Builds every section's rows from the class's prepared lists and the ticked grid rows,
        /// then uploads them in one call. The sections must run in this order: B2B and import
        /// selections feed lstDataHsn, which later drives the credit/debit note and HSN sections.
        /// Several class fields (lstB2BJs, lstB2BURJs, lstIMPJs, lstAPJs, lstNilSuppliesJs,
        /// lstHSNTempJs) are overwritten with their filtered versions. After a call they hold only
        /// the ticked lines, and those lines keep the flag, elg, place-of-supply and invoice-type
        /// changes made here.
        /// </summary>
        public void SaveGstr2Data(string date, List<GSTRReportDataSaving> lstmatchdataGrid, List<GSTRReportDataSaving> lstavilableaccountGrid, List<GSTRReportDataSaving> lstimportGrid, List<GSTRReportDataSaving> lstURDPurchaseGrid, List<GSTRReportDataSaving> lstothersGrid, List<GSTRReportDataSaving> lstadvpaymentGrid, GSTPreferences objPrefDATA)
        {
            GSTPreferences objPrefData = objPrefDATA;
            // Collects every selection that later decides which credit/debit note lines and which
            // HSN lines are included. It gets the available-account selections here and the import
            // selections further down. The advance-payment and others selections are never added
            // to it.
            List<SelectedData> lstDataHsn = new List<SelectedData>();
            // Selections are (VType, InvNo, Flag) entries taken from the available-account grid.
            // Both the B2B list and the unregistered B2B list are filtered against this one
            // selection.
            List<SelectedData> lstData = GetCheckedVnoVTypeBType(lstavilableaccountGrid);
            // Concat followed by ToList makes a new list, so the later reassignment of lstData to
            // other grids' selections does not change what is already stored here.
            lstDataHsn = lstDataHsn.Concat(lstData).ToList();

            #region B2B & B2BURJs

            // Both lists start empty so that ToDataTable gets a list even when nothing is ticked
            // or nothing matches.
            List<B2BG2Js> b2baJs = new List<B2BG2Js>();
            List<B2BG2Js> b2burJs = new List<B2BG2Js>();
            if (lstData != null && lstData.Count > 0)
            {
                // Keeps only lines whose voucher type and invoice number both match a ticked row.
                // A line with a matching InvNo but a different VType is dropped. The result
                // replaces the field itself.
                lstB2BJs = lstB2BJs.Where(x => lstData.Any(y => y.VType == x.VType && y.InvNo == x.InvNo)).ToList();
                if (lstB2BJs.Count() > 0)
                {
                    // Copies the Flag of the first matching selection onto each line. The Where
                    // filter just above ensures at least one match exists, so indexing [0] always
                    // finds an entry. If the same pair is ticked twice, the first entry's Flag
                    // wins.
                    lstB2BJs.ForEach(x => x.flag = lstData.Where(y => y.VType == x.VType && y.InvNo == x.InvNo).ToList()[0].Flag);
                    // One entry per distinct (InvNo, VType) pair, in order of first appearance.
                    // Each entry drives the eligibility pass below exactly once per invoice.
                    List<B2BIMPRCMInvoices> lstDistinctVnosVTypesB2Bs = lstB2BJs.GroupBy(y => new { y.InvNo, y.VType }).Select(y => new B2BIMPRCMInvoices { InvNo = y.Key.InvNo, VType = y.Key.VType }).ToList();
                    int intVType = 0;
                    foreach (B2BIMPRCMInvoices item in lstDistinctVnosVTypesB2Bs)
                    {
                        intVType = 0;
                        List<B2BIMPRCMInvoices> lstB2BActualJs = lstB2BJs.Where(x => x.VType == item.VType && x.InvNo == item.InvNo).ToList();
                        // The break at the end of the loop body means only the first line of each
                        // invoice is classified. The other lines get their elg from the
                        // propagation pass that follows.
                        foreach (B2BIMPRCMInvoices itemInd in lstB2BActualJs)
                        {
                            if (intVType == 0)
                            {
                                // Eligibility comes from product type, product category and
                                // TypeofTaxpayers. Types 3, 4 and 5 give "ip" for normal goods,
                                // "cp" for capital goods and "is" for normal services. Types 0, 1
                                // and 2 give "no" for any of those three product kinds. Any other
                                // combination, such as a service marked "Capital Goods" or
                                // taxpayer type 6, leaves elg at whatever it already held.
                                if (itemInd.ProdType == "Goods" && itemInd.ProdCategory == "Normal" && (itemInd.TypeofTaxpayers == 3 || itemInd.TypeofTaxpayers == 4 || itemInd.TypeofTaxpayers == 5))
                                {
                                    itemInd.elg = "ip";
                                }
                                else if (itemInd.ProdType == "Goods" && itemInd.ProdCategory == "Capital Goods" && (itemInd.TypeofTaxpayers == 3 || itemInd.TypeofTaxpayers == 4 || itemInd.TypeofTaxpayers == 5))
                                {
                                    itemInd.elg = "cp";
                                }
                                else if (itemInd.ProdType == "Service" && itemInd.ProdCategory == "Normal" && (itemInd.TypeofTaxpayers == 3 || itemInd.TypeofTaxpayers == 4 || itemInd.TypeofTaxpayers == 5))
                                {
                                    itemInd.elg = "is";
                                }
                                else if ((itemInd.ProdType == "Goods" && (itemInd.ProdCategory == "Normal" || itemInd.ProdCategory == "Capital Goods")
                                        || (itemInd.ProdType == "Service" && itemInd.ProdCategory == "Normal"))
                                        && (itemInd.TypeofTaxpayers == 0 || itemInd.TypeofTaxpayers == 1 || itemInd.TypeofTaxpayers == 2))
                                {
                                    itemInd.elg = "no";
                                }
                            }
                            break;
                        }
                    }
                    // Walks the lines in list order and copies the elg of the first line of each
                    // run of equal (VType, InvNo) onto the rest of the run. For example, lines A1,
                    // A2, B1 give A2 the elg of A1, and B1 starts a new run with its own value.
                    // The pass depends on an invoice's lines sitting next to each other. A line
                    // that comes back to an earlier invoice after a different one starts a new run
                    // and keeps its own elg.
                    int hMVType = 0;
                    string hMVoucherNo = string.Empty;
                    string elg = string.Empty;
                    foreach (B2BIMPRCMInvoices itemInd in lstB2BJs)
                    {
                        if (hMVType == itemInd.VType && hMVoucherNo == itemInd.InvNo)
                        {
                            itemInd.elg = elg;
                        }
                        else
                        {
                            hMVType = itemInd.VType;
                            hMVoucherNo = itemInd.InvNo;
                            // elg is reset and then loaded from the run's first line, which is the
                            // line the classification pass above gave a value.
                            elg = string.Empty;
                            elg = itemInd.elg;
                        }
                    }

                    // Place of supply is trimmed and cut to its first two characters when longer.
                    // For example, " 27-ABC " becomes "27". Null, empty and whitespace values are
                    // left untouched. Values of two characters or fewer are not trimmed here.
                    lstB2BJs.ForEach(x =>
                    {
                        if (!string.IsNullOrWhiteSpace(x.PlaceofSupply))
                        {
                            if (x.PlaceofSupply.Trim().Length > 2)
                            {
                                x.PlaceofSupply = x.PlaceofSupply.Trim().Remove(2);
                            }
                        }

                        // Maps the four known invoice-type names to their short codes. Any other
                        // text, including a value that is already a short code, passes through
                        // unchanged, so running this again on already-converted lines has no
                        // effect.
                        switch (x.InvType)
                        {
                            case "Regular":
                                x.InvType = "R";
                                break;
                            case "SEZ supplies with payment":
                                x.InvType = "SEWP";
                                break;
                            case "SEZ supplies without payment":
                                x.InvType = "SEWOP";
                                break;
                            case "Deemed Exp":
                                x.InvType = "DE";
                                break;
                        }
                    });

                    // Merges an invoice's lines that share rate, GSTIN, date, place of supply,
                    // reverse-charge value, type, invoice value and elg into one row, summing
                    // taxable value, CGST, SGST, IGST and cess. For example, two 18% lines of the
                    // same invoice with taxable values 100 and 50 give one row with 150. Lines
                    // with different rates stay as separate rows. The normalisation above has to
                    // run first, because the truncated place of supply and the short invoice type
                    // are part of the key.
                    List<B2BIMPRCMInvoices> lstB2BFinalJs = lstB2BJs.GroupBy(x => new { x.InvNo, x.Rate, x.GSTIN, x.InvDate, x.PlaceofSupply, x.ReverseCharge, x.InvType, x.InvValue, x.elg })
                        .Select(y => new B2BIMPRCMInvoices
                        {
                            GSTIN = y.Key.GSTIN,
                            InvNo = y.Key.InvNo,
                            InvDate = y.Key.InvDate,
                            InvValue = y.Key.InvValue,
                            PlaceofSupply = y.Key.PlaceofSupply,
                            ReverseCharge = y.Key.ReverseCharge,
                            InvType = y.Key.InvType,
                            Rate = Convert.ToDouble(y.Key.Rate),
                            TaxableValue = y.Sum(z => z.TaxableValue),
                            CGSTAmount = y.Sum(z => z.CGSTAmount),
                            SGSTAmount = y.Sum(z => z.SGSTAmount),
                            IGSTAmount = y.Sum(z => z.IGSTAmount),
                            Cess = y.Sum(z => z.Cess),
                            elg = y.Key.elg,
                        }).ToList();

                    // Projects each grouped row onto the upload field names. Each numeric value
                    // goes through Convert.ToDecimal, which throws OverflowException for a double
                    // that is NaN, infinite or out of decimal range.
                    b2baJs = lstB2BFinalJs.Select(x => new B2BG2Js
                    {
                        ctin = x.GSTIN,
                        inum = x.InvNo,
                        idt = x.InvDate,
                        val = Convert.ToDecimal(x.InvValue),
                        pos = x.PlaceofSupply,
                        rchrg = x.ReverseCharge,
                        inv_typ = x.InvType,
                        rt = Convert.ToDecimal(x.Rate),
                        txval = Convert.ToDecimal(x.TaxableValue),
                        camt = Convert.ToDecimal(x.CGSTAmount),
                        samt = Convert.ToDecimal(x.SGSTAmount),
                        iamt = Convert.ToDecimal(x.IGSTAmount),
                        csamt = Convert.ToDecimal(x.Cess),
                        elg = x.elg
                    }).ToList();

                    // Sorts by supplier GSTIN. LINQ OrderBy is stable, so rows with the same GSTIN
                    // keep their grouped order, which is invoice by invoice and then rate by rate.
                    b2baJs = b2baJs.OrderBy(x => x.ctin).ToList();
                }
            }

            if (lstData != null && lstData.Count > 0)
            {
                // Runs the same filter, flag, eligibility, propagation and normalisation steps as
                // the B2B section, this time against the unregistered-supplier list and the same
                // available-account selection.
                lstB2BURJs = lstB2BURJs.Where(x => lstData.Any(y => y.VType == x.VType && y.InvNo == x.InvNo)).ToList();
                if (lstB2BURJs.Count() > 0)
                {
                    // Indexing [0] is always in range because the Where filter above kept only
                    // lines with a matching selection.
                    lstB2BURJs.ForEach(x => x.flag = lstData.Where(y => y.VType == x.VType && y.InvNo == x.InvNo).ToList()[0].Flag);
                    List<B2BIMPRCMInvoices> lstDistinctVnosVTypesB2BURs = lstB2BURJs.GroupBy(y => new { y.InvNo, y.VType }).Select(y => new B2BIMPRCMInvoices { InvNo = y.Key.InvNo, VType = y.Key.VType }).ToList();

                    int intVType = 0;

                    foreach (B2BIMPRCMInvoices item in lstDistinctVnosVTypesB2BURs)
                    {
                        intVType = 0;
                        List<B2BIMPRCMInvoices> lstB2BURActualJs = lstB2BURJs.Where(x => x.VType == item.VType && x.InvNo == item.InvNo).ToList();
                        foreach (B2BIMPRCMInvoices itemInd in lstB2BURActualJs)
                        {
                            if (intVType == 0)
                            {
                                if (itemInd.ProdType == "Goods" && itemInd.ProdCategory == "Normal" && (itemInd.TypeofTaxpayers == 3 || itemInd.TypeofTaxpayers == 4 || itemInd.TypeofTaxpayers == 5))
                                {
                                    itemInd.elg = "ip";
                                }
                                else if (itemInd.ProdType == "Goods" && itemInd.ProdCategory == "Capital Goods" && (itemInd.TypeofTaxpayers == 3 || itemInd.TypeofTaxpayers == 4 || itemInd.TypeofTaxpayers == 5))
                                {
                                    itemInd.elg = "cp";
                                }
                                else if (itemInd.ProdType == "Service" && itemInd.ProdCategory == "Normal" && (itemInd.TypeofTaxpayers == 3 || itemInd.TypeofTaxpayers == 4 || itemInd.TypeofTaxpayers == 5))
                                {
                                    itemInd.elg = "is";
                                }
                                else if ((itemInd.ProdType == "Goods" && (itemInd.ProdCategory == "Normal" || itemInd.ProdCategory == "Capital Goods")
                                        || (itemInd.ProdType == "Service" && itemInd.ProdCategory == "Normal"))
                                        && (itemInd.TypeofTaxpayers == 0 || itemInd.TypeofTaxpayers == 1 || itemInd.TypeofTaxpayers == 2))
                                {
                                    itemInd.elg = "no";
                                }
                            }
                            break;
                        }
                    }

                    // Same run-based copy as in the B2B section: each invoice's first line
                    // supplies elg to its adjacent following lines.
                    int hMVType = 0;
                    string hMVoucherNo = string.Empty;
                    string elg = string.Empty;
                    foreach (B2BIMPRCMInvoices itemInd in lstB2BURJs)
                    {
                        if (hMVType == itemInd.VType && hMVoucherNo == itemInd.InvNo)
                        {
                            itemInd.elg = elg;
                        }
                        else
                        {
                            hMVType = itemInd.VType;
                            hMVoucherNo = itemInd.InvNo;
                            elg = string.Empty;
                            elg = itemInd.elg;
                        }
                    }

                    lstB2BURJs.ForEach(x =>
                    {
                        if (!string.IsNullOrWhiteSpace(x.PlaceofSupply))
                        {
                            if (x.PlaceofSupply.Trim().Length > 2)
                            {
                                x.PlaceofSupply = x.PlaceofSupply.Trim().Remove(2);
                            }
                        }

                        switch (x.InvType)
                        {
                            case "Regular":
                                x.InvType = "R";
                                break;
                            case "SEZ supplies with payment":
                                x.InvType = "SEWP";
                                break;
                            case "SEZ supplies without payment":
                                x.InvType = "SEWOP";
                                break;
                            case "Deemed Exp":
                                x.InvType = "DE";
                                break;
                        }
                    });

                    // Unlike the B2B key, GSTIN is not part of this key and is not carried into
                    // the result. Lines of one invoice with matching date, type, place of supply
                    // and elg therefore merge per rate, whatever their GSTIN.
                    List<B2BIMPRCMInvoices> lstB2BURFinalJs = lstB2BURJs.GroupBy(x => new { x.InvNo, x.Rate, x.InvDate, x.PlaceofSupply, x.ReverseCharge, x.InvType, x.InvValue, x.elg })
                    .Select(y => new B2BIMPRCMInvoices
                    {
                        InvNo = y.Key.InvNo,
                        InvDate = y.Key.InvDate,
                        InvValue = y.Key.InvValue,
                        PlaceofSupply = y.Key.PlaceofSupply,
                        ReverseCharge = y.Key.ReverseCharge,
                        InvType = y.Key.InvType,
                        Rate = Convert.ToDouble(y.Key.Rate),
                        TaxableValue = y.Sum(z => z.TaxableValue),
                        CGSTAmount = y.Sum(z => z.CGSTAmount),
                        SGSTAmount = y.Sum(z => z.SGSTAmount),
                        IGSTAmount = y.Sum(z => z.IGSTAmount),
                        Cess = y.Sum(z => z.Cess),
                        elg = y.Key.elg
                    }).ToList();

                    // The unregistered rows have no ctin field set. The list is left in grouped
                    // order with no sort by supplier.
                    b2burJs = lstB2BURFinalJs.Select(x => new B2BG2Js
                    {
                        inum = x.InvNo,
                        idt = x.InvDate,
                        val = Convert.ToDecimal(x.InvValue),
                        pos = x.PlaceofSupply,
                        rchrg = x.ReverseCharge,
                        inv_typ = x.InvType,
                        rt = Convert.ToDecimal(x.Rate),
                        txval = Convert.ToDecimal(x.TaxableValue),
                        camt = Convert.ToDecimal(x.CGSTAmount),
                        samt = Convert.ToDecimal(x.SGSTAmount),
                        iamt = Convert.ToDecimal(x.IGSTAmount),
                        csamt = Convert.ToDecimal(x.Cess),
                        elg = x.elg
                    }).ToList();
                }
            }

            #endregion B2B & B2BURJs

            #region IMPJs & IMPSJs

            List<IMPGG2Js> impgJs = new List<IMPGG2Js>();
            List<IMPSG2Js> impsJs = new List<IMPSG2Js>();
            // lstData now holds the import grid's selections. From here on the B2B sections no
            // longer see it, and they have already finished with it.
            lstData = GetCheckedVnoVTypeBType(lstimportGrid);

            // Adds the import selections, so credit/debit notes and HSN lines tied to ticked
            // imports are also picked up further down.
            lstDataHsn = lstDataHsn.Concat(lstData).ToList();
            if (lstData != null && lstData.Count > 0)
            {
                // The Count check on the next line uses the List property, and an empty result
                // skips both the goods and the service branches.
                lstIMPJs = lstIMPJs.Where(x => lstData.Any(y => y.VType == x.VType && y.InvNo == x.InvNo)).ToList();
                if (lstIMPJs.Count > 0)
                {
                    // The filter on the previous statement guarantees each line a matching
                    // selection, so [0] is in range.
                    lstIMPJs.ForEach(x => x.flag = lstData.Where(y => y.VType == x.VType && y.InvNo == x.InvNo).ToList()[0].Flag);
                    // Splits imports by ProdType. Lines with any ProdType other than exactly
                    // "Goods" or "Service" fall into neither list and do not reach the upload.
                    List<B2BIMPRCMInvoices> lstIMPGJs = lstIMPJs.Where(x => x.ProdType == "Goods").ToList();
                    List<B2BIMPRCMInvoices> lstIMPSJs = lstIMPJs.Where(x => x.ProdType == "Service").ToList();

                    if (lstIMPGJs.Count() > 0)
                    {
                        List<B2BIMPRCMInvoices> lstDistinctVnosVTypesIMPGs = lstIMPGJs.GroupBy(y => new { y.InvNo, y.VType }).Select(y => new B2BIMPRCMInvoices { InvNo = y.Key.InvNo, VType = y.Key.VType }).ToList();
                        int intVType = 0;

                        foreach (B2BIMPRCMInvoices item in lstDistinctVnosVTypesIMPGs)
                        {
                            intVType = 0;
                            List<B2BIMPRCMInvoices> lstIMPGActualJs = lstIMPGJs.Where(x => x.VType == item.VType && x.InvNo == item.InvNo).ToList();
                            foreach (B2BIMPRCMInvoices itemInd in lstIMPGActualJs)
                            {
                                if (intVType == 0)
                                {
                                    // Within this list every line has ProdType "Goods", so only
                                    // the "ip", "cp" and "no" outcomes can be reached here.
                                    if (itemInd.ProdType == "Goods" && itemInd.ProdCategory == "Normal" && (itemInd.TypeofTaxpayers == 3 || itemInd.TypeofTaxpayers == 4 || itemInd.TypeofTaxpayers == 5))
                                    {
                                        itemInd.elg = "ip";
                                    }
                                    else if (itemInd.ProdType == "Goods" && itemInd.ProdCategory == "Capital Goods" && (itemInd.TypeofTaxpayers == 3 || itemInd.TypeofTaxpayers == 4 || itemInd.TypeofTaxpayers == 5))
                                    {
                                        itemInd.elg = "cp";
                                    }
                                    else if (itemInd.ProdType == "Service" && itemInd.ProdCategory == "Normal" && (itemInd.TypeofTaxpayers == 3 || itemInd.TypeofTaxpayers == 4 || itemInd.TypeofTaxpayers == 5))
                                    {
                                        itemInd.elg = "is";
                                    }
                                    else if ((itemInd.ProdType == "Goods" && (itemInd.ProdCategory == "Normal" || itemInd.ProdCategory == "Capital Goods")
                                            || (itemInd.ProdType == "Service" && itemInd.ProdCategory == "Normal"))
                                            && (itemInd.TypeofTaxpayers == 0 || itemInd.TypeofTaxpayers == 1 || itemInd.TypeofTaxpayers == 2))
                                    {
                                        itemInd.elg = "no";
                                    }
                                }
                                break;
                            }
                        }

                        // Copies each invoice's first-line elg onto the adjacent following lines
                        // of that invoice within the goods list.
                        int hMVType = 0;
                        string hMVoucherNo = string.Empty;
                        string elg = string.Empty;
                        foreach (B2BIMPRCMInvoices itemInd in lstIMPGJs)
                        {
                            if (hMVType == itemInd.VType && hMVoucherNo == itemInd.InvNo)
                            {
                                itemInd.elg = elg;
                            }
                            else
                            {
                                hMVType = itemInd.VType;
                                hMVoucherNo = itemInd.InvNo;
                                elg = string.Empty;
                                elg = itemInd.elg;
                            }
                        }

                        // Marks a goods import as SEZ ("Y") when TypeofTaxpayers is 8 or 14, and
                        // "N" otherwise. The value has to be set before grouping because is_sez is
                        // part of the group key.
                        lstIMPGJs.ForEach(x => x.is_sez = (x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14) ? "Y" : "N");

                        // Groups goods-import lines by document number, date, value, rate, GSTIN,
                        // SEZ marker, port code and elg, summing taxable value, IGST and cess.
                        // CGST and SGST are not carried, because these rows only have
                        // integrated-tax fields.
                        List<B2BIMPRCMInvoices> lstIMPJsFinal = lstIMPGJs.GroupBy(x => new { x.InvNo, x.InvDate, x.InvValue, x.Rate, x.GSTIN, x.is_sez, x.port_code, x.elg })
                        .Select(y => new B2BIMPRCMInvoices
                        {
                            GSTIN = y.Key.GSTIN,
                            InvNo = y.Key.InvNo,
                            InvDate = y.Key.InvDate,
                            InvValue = y.Key.InvValue,
                            Rate = Convert.ToDouble(y.Key.Rate),
                            TaxableValue = y.Sum(z => z.TaxableValue),
                            IGSTAmount = y.Sum(z => z.IGSTAmount),
                            Cess = y.Sum(z => z.Cess),
                            is_sez = y.Key.is_sez,
                            port_code = y.Key.port_code,
                            elg = y.Key.elg
                        }).ToList();

                        // The invoice number, date and value become the bill-of-entry number, date
                        // and value. GSTIN goes into stin, and the port code passes straight
                        // through.
                        impgJs = lstIMPJsFinal.Select(x => new IMPGG2Js
                        {
                            is_sez = x.is_sez,
                            stin = x.GSTIN,
                            boe_num = x.InvNo,
                            boe_dt = x.InvDate,
                            boe_val = Convert.ToDecimal(x.InvValue),
                            port_code = x.port_code,
                            rt = Convert.ToDecimal(x.Rate),
                            txval = Convert.ToDecimal(x.TaxableValue),
                            iamt = Convert.ToDecimal(x.IGSTAmount),
                            csamt = Convert.ToDecimal(x.Cess),
                            elg = x.elg
                        }).ToList();
                    }

                    if (lstIMPSJs.Count() > 0)
                    {
                        List<B2BIMPRCMInvoices> lstDistinctVnosVTypesIMPSs = lstIMPSJs.GroupBy(y => new { y.InvNo, y.VType }).Select(y => new B2BIMPRCMInvoices { InvNo = y.Key.InvNo, VType = y.Key.VType }).ToList();

                        int intVType = 0;

                        foreach (B2BIMPRCMInvoices item in lstDistinctVnosVTypesIMPSs)
                        {
                            intVType = 0;
                            List<B2BIMPRCMInvoices> lstIMPSActualJs = lstIMPSJs.Where(x => x.VType == item.VType && x.InvNo == item.InvNo).ToList();
                            foreach (B2BIMPRCMInvoices itemInd in lstIMPSActualJs)
                            {
                                if (intVType == 0)
                                {
                                    // In the service list only "is" and "no" can be assigned,
                                    // since every line here has ProdType "Service".
                                    if (itemInd.ProdType == "Goods" && itemInd.ProdCategory == "Normal" && (itemInd.TypeofTaxpayers == 3 || itemInd.TypeofTaxpayers == 4 || itemInd.TypeofTaxpayers == 5))
                                    {
                                        itemInd.elg = "ip";
                                    }
                                    else if (itemInd.ProdType == "Goods" && itemInd.ProdCategory == "Capital Goods" && (itemInd.TypeofTaxpayers == 3 || itemInd.TypeofTaxpayers == 4 || itemInd.TypeofTaxpayers == 5))
                                    {
                                        itemInd.elg = "cp";
                                    }
                                    else if (itemInd.ProdType == "Service" && itemInd.ProdCategory == "Normal" && (itemInd.TypeofTaxpayers == 3 || itemInd.TypeofTaxpayers == 4 || itemInd.TypeofTaxpayers == 5))
                                    {
                                        itemInd.elg = "is";
                                    }
                                    else if ((itemInd.ProdType == "Goods" && (itemInd.ProdCategory == "Normal" || itemInd.ProdCategory == "Capital Goods")
                                            || (itemInd.ProdType == "Service" && itemInd.ProdCategory == "Normal"))
                                            && (itemInd.TypeofTaxpayers == 0 || itemInd.TypeofTaxpayers == 1 || itemInd.TypeofTaxpayers == 2))
                                    {
                                        itemInd.elg = "no";
                                    }
                                }
                                break;
                            }
                        }

                        // Same adjacency-based copy of the first line's elg, limited to the
                        // service-import lines.
                        int hMVType = 0;
                        string hMVoucherNo = string.Empty;
                        string elg = string.Empty;
                        foreach (B2BIMPRCMInvoices itemInd in lstIMPSJs)
                        {
                            if (hMVType == itemInd.VType && hMVoucherNo == itemInd.InvNo)
                            {
                                itemInd.elg = elg;
                            }
                            else
                            {
                                hMVType = itemInd.VType;
                                hMVoucherNo = itemInd.InvNo;
                                elg = string.Empty;
                                elg = itemInd.elg;
                            }
                        }

                        // Service imports group on the integer place of supply iPlaceofSupply
                        // instead of the string PlaceofSupply, and neither GSTIN nor a port code
                        // is part of the key.
                        List<B2BIMPRCMInvoices> lstIMPSJsFinal = lstIMPSJs.GroupBy(x => new { x.InvNo, x.InvDate, x.InvValue, x.iPlaceofSupply, x.Rate, x.elg })
                        .Select(y => new B2BIMPRCMInvoices
                        {
                            InvNo = y.Key.InvNo,
                            InvDate = y.Key.InvDate,
                            InvValue = y.Key.InvValue,
                            Rate = Convert.ToDouble(y.Key.Rate),
                            TaxableValue = y.Sum(z => z.TaxableValue),
                            IGSTAmount = y.Sum(z => z.IGSTAmount),
                            Cess = y.Sum(z => z.Cess),
                            iPlaceofSupply = y.Key.iPlaceofSupply,
                            elg = y.Key.elg
                        }).ToList();

                        // The numeric place of supply becomes the pos string through
                        // Convert.ToString. For example, 27 becomes "27". It is not trimmed or
                        // padded.
                        impsJs = lstIMPSJsFinal.Select(x => new IMPSG2Js
                        {
                            inum = x.InvNo,
                            idt = x.InvDate,
                            ival = Convert.ToDecimal(x.InvValue),
                            pos = Convert.ToString(x.iPlaceofSupply),
                            rt = Convert.ToDecimal(x.Rate),
                            txval = Convert.ToDecimal(x.TaxableValue),
                            iamt = Convert.ToDecimal(x.IGSTAmount),
                            csamt = Convert.ToDecimal(x.Cess),
                            elg = x.elg
                        }).ToList();
                    }
                }
            }

            #endregion IMPJs & IMPSJs

            #region ATJs

            List<APG2Js> atJs = new List<APG2Js>();
            // Advance payments use their own grid. These selections are not added to lstDataHsn,
            // so they have no effect on the note or HSN sections.
            lstData = GetCheckedVnoVTypeBType(lstadvpaymentGrid);
            if (lstData != null && lstData.Count > 0)
            {
                // Advance-payment lines carry their number in VoucherNo, so here a selection's
                // InvNo is compared with VoucherNo, not with InvNo.
                lstAPJs = lstAPJs.Where(x => lstData.Any(y => y.VType == x.VType && y.InvNo == x.VoucherNo)).ToList();
                if (lstAPJs.Count() > 0)
                {
                    lstAPJs.ForEach(x => x.flag = lstData.Where(y => y.VType == x.VType && y.InvNo == x.VoucherNo).ToList()[0].Flag);
                    // Advance payments are summed per (place of supply, rate) pair with no invoice
                    // in the key. For example, three payments at 18% for the same state give one
                    // row whose net amount is the sum of the three. PlaceofSupply.ToString() is
                    // called on the key, so a null place of supply would throw here.
                    List<ATInvoices> lstAPFinalJs = lstAPJs.GroupBy(x => new { x.PlaceofSupply, x.Rate })
                    .Select(y => new ATInvoices
                    {
                        PlaceofSupply = y.Key.PlaceofSupply.ToString(),
                        Rate = Convert.ToDouble(y.Key.Rate),
                        NetAmount = y.Sum(z => z.NetAmount),
                        CGSTAmount = y.Sum(z => z.CGSTAmount),
                        SGSTAmount = y.Sum(z => z.SGSTAmount),
                        IGSTAmount = y.Sum(z => z.IGSTAmount),
                        Cess = y.Sum(z => z.Cess),
                    }).ToList();

                    // Rate and amounts are assigned without Convert.ToDecimal, so the types of the
                    // APG2Js fields must accept the ATInvoices values as they are.
                    atJs = lstAPFinalJs.Select(x => new APG2Js
                    {
                        pos = x.PlaceofSupply,
                        rt = x.Rate,
                        adamt = x.NetAmount,
                        camt = x.CGSTAmount,
                        samt = x.SGSTAmount,
                        iamt = x.IGSTAmount,
                        csamt = x.Cess
                    }).ToList();

                    // The truncation runs after grouping. Two keys that differ only beyond the
                    // second character, such as "27-A" and "27-B", end up as two rows with the
                    // same pos.
                    atJs.ForEach(x =>
                    {
                        if (!string.IsNullOrWhiteSpace(x.pos))
                        {
                            if (x.pos.Trim().Length > 2)
                            {
                                x.pos = x.pos.Trim().Remove(2);
                            }
                        }
                    });

                    // Supply type is decided after truncation, because pos is compared with the
                    // home place of supply as a string. For example, a home value of 27 gives
                    // "27", so pos "27" is INTRA and any other value, including null, is INTER.
                    atJs.ForEach(x =>
                    {
                        if (x.pos == iPrefPlaceofSupply.ToString())
                        {
                            x.sply_ty = "INTRA";
                        }
                        else
                        {
                            x.sply_ty = "INTER";
                        }
                    });
                    // Sorted by pos as a string, so ordering is lexical; for example, "10" comes
                    // before "9".
                    atJs = atJs.OrderBy(x => x.pos).ToList();
                }
            }

            #endregion ATJs

            #region ATADJJs

            // Declared before the block so that the upload call always gets a list for this
            // section, empty unless the block fills it.
            List<APADJG2Js> atadjJs = new List<APADJG2Js>();
            lstData = new List<SelectedData>();
            if (lstData != null && lstData.Count > 0)
            {
                lstAPJs = lstAPJs.Where(x => lstData.Any(y => y.VType == x.VType && y.InvNo == x.VoucherNo)).ToList();
                lstAPJs.ForEach(x => x.flag = lstData.Where(y => y.VType == x.VType && y.InvNo == x.VoucherNo).ToList()[0].Flag);
                if (lstAPADJJs.Count() > 0)
                {
                    List<ATADJInvoices> lstATADJFinalJs = lstAPADJJs.GroupBy(x => new { x.PlaceofSupply, x.Rate })
                    .Select(y => new ATADJInvoices
                    {
                        PlaceofSupply = y.Key.PlaceofSupply.ToString(),
                        Rate = Convert.ToDouble(y.Key.Rate),
                        AdjAmount = y.Sum(z => z.AdjAmount),
                        CGSTAmount = y.Sum(z => z.CGSTAmount),
                        SGSTAmount = y.Sum(z => z.SGSTAmount),
                        IGSTAmount = y.Sum(z => z.IGSTAmount),
                        Cess = y.Sum(z => z.Cess),
                    }).ToList();

                    atadjJs = lstATADJFinalJs.Select(x => new APADJG2Js
                    {
                        pos = x.PlaceofSupply,
                        rt = Convert.ToDecimal(x.Rate),
                        adamt = Convert.ToDecimal(x.AdjAmount),
                        camt = Convert.ToDecimal(x.CGSTAmount),
                        samt = Convert.ToDecimal(x.SGSTAmount),
                        iamt = Convert.ToDecimal(x.IGSTAmount),
                        csamt = Convert.ToDecimal(x.Cess)
                    }).ToList();

                    atadjJs.ForEach(x =>
                    {
                        if (!string.IsNullOrWhiteSpace(x.pos))
                        {
                            if (x.pos.Trim().Length > 2)
                            {
                                x.pos = x.pos.Trim().Remove(2);
                            }
                        }
                    });

                    atadjJs.ForEach(x =>
                    {
                        if (x.pos == iPrefPlaceofSupply.ToString())
                        {
                            x.sply_ty = "INTRA";
                        }
                        else
                        {
                            x.sply_ty = "INTER";
                        }
                    });

                    atadjJs = atadjJs.OrderBy(x => x.pos).ToList();
                }
            }

            #endregion ATADJJs

            #region CDNRJs & CDNURJs

            // Credit/debit notes are split by supplier registration into the registered and
            // unregistered lists declared here. Both stay empty unless notes match a ticked
            // available-account or import selection.
            List<CDNRG2Js> cdnrJs = new List<CDNRG2Js>();
            List<CDNURG2Js> cdnurJs = new List<CDNURG2Js>();

            // Notes are selected through lstDataHsn, which holds the combined available-account
            // and import selections, rather than through a grid of their own.
            if (lstDataHsn != null && lstDataHsn.Count > 0)
            {
                List<CDNRCDNURInvoices> lstCdnrFinalJs = new List<CDNRCDNURInvoices>();
                List<CDNRCDNURInvoices> lstCdnFinalRJs = new List<CDNRCDNURInvoices>();
                List<CDNRCDNURInvoices> lstCdnFinalURJs = new List<CDNRCDNURInvoices>();

                // Credit notes and debit notes are merged into one working list, so the same
                // filter and grouping apply to both kinds. A null or empty source list is skipped.
                if (lstCNJs != null && lstCNJs.Count > 0)
                    lstCdnrFinalJs = lstCdnrFinalJs.Concat(lstCNJs).ToList();

                if (lstDNJs != null && lstDNJs.Count > 0)
                    lstCdnrFinalJs = lstCdnrFinalJs.Concat(lstDNJs).ToList();

                // A note is kept when its (VType, InvNo) pair matches any collected selection. The
                // same pair can therefore pull in a note and the invoice it belongs to.
                lstCdnrFinalJs = lstCdnrFinalJs.Where(x => lstDataHsn.Any(y => y.VType == x.VType && y.InvNo == x.InvNo)).ToList();

                if (lstCdnrFinalJs.Count > 0)
                {
                    // The Where filter above ensures each note has at least one match in
                    // lstDataHsn, so [0] is safe to index.
                    lstCdnrFinalJs.ForEach(x => x.flag = lstDataHsn.Where(y => y.VType == x.VType && y.InvNo == x.InvNo).ToList()[0].Flag);
                    // An empty or null GSTIN sends a note to the unregistered list, and any other
                    // value sends it to the registered list. The two conditions are exact
                    // opposites, so every kept note lands in exactly one list.
                    lstCdnFinalRJs = lstCdnrFinalJs.Where(x => !string.IsNullOrEmpty(x.GSTIN)).ToList();
                    lstCdnFinalURJs = lstCdnrFinalJs.Where(x => string.IsNullOrEmpty(x.GSTIN)).ToList();

                    if (lstCdnFinalRJs.Count() > 0)
                    {
                        List<CDNRCDNURInvoices> lstDistinctVnosVTypesIMPCDNRs = lstCdnFinalRJs.GroupBy(y => new { y.InvNo, y.VType }).Select(y => new CDNRCDNURInvoices { InvNo = y.Key.InvNo, VType = y.Key.VType }).ToList();

                        int intVType = 0;

                        foreach (CDNRCDNURInvoices item in lstDistinctVnosVTypesIMPCDNRs)
                        {
                            intVType = 0;
                            List<CDNRCDNURInvoices> lstCDNRActualJs = lstCdnFinalRJs.Where(x => x.VType == item.VType && x.InvNo == item.InvNo).ToList();
                            foreach (CDNRCDNURInvoices itemInd in lstCDNRActualJs)
                            {
                                if (intVType == 0)
                                {
                                    // Classification again looks only at each note's first line,
                                    // because of the break at the end of the inner loop.
                                    if (itemInd.ProdType == "Goods" && itemInd.ProdCategory == "Normal" && (itemInd.TypeofTaxpayers == 3 || itemInd.TypeofTaxpayers == 4 || itemInd.TypeofTaxpayers == 5))
                                    {
                                        itemInd.elg = "ip";
                                    }
                                    else if (itemInd.ProdType == "Goods" && itemInd.ProdCategory == "Capital Goods" && (itemInd.TypeofTaxpayers == 3 || itemInd.TypeofTaxpayers == 4 || itemInd.TypeofTaxpayers == 5))
                                    {
                                        itemInd.elg = "cp";
                                    }
                                    else if (itemInd.ProdType == "Service" && itemInd.ProdCategory == "Normal" && (itemInd.TypeofTaxpayers == 3 || itemInd.TypeofTaxpayers == 4 || itemInd.TypeofTaxpayers == 5))
                                    {
                                        itemInd.elg = "is";
                                    }
                                    else if ((itemInd.ProdType == "Goods" && (itemInd.ProdCategory == "Normal" || itemInd.ProdCategory == "Capital Goods")
                                            || (itemInd.ProdType == "Service" && itemInd.ProdCategory == "Normal"))
                                            && (itemInd.TypeofTaxpayers == 0 || itemInd.TypeofTaxpayers == 1 || itemInd.TypeofTaxpayers == 2))
                                    {
                                        itemInd.elg = "no";
                                    }
                                }
                                break;
                            }
                        }

                        // Gives every registered-note line the elg of the first line in its
                        // adjacent run of equal VType and InvNo.
                        int intVTypeR = 0;
                        string hMVoucherNo = string.Empty;
                        string elg = string.Empty;

                        foreach (CDNRCDNURInvoices itemInd in lstCdnFinalRJs)
                        {
                            if (intVTypeR == itemInd.VType && hMVoucherNo == itemInd.InvNo)
                            {
                                itemInd.elg = elg;
                            }
                            else
                            {
                                intVTypeR = itemInd.VType;
                                hMVoucherNo = itemInd.InvNo;
                                elg = string.Empty;
                                elg = itemInd.elg;
                            }
                        }

                        // Groups registered-note lines by note and original-invoice fields,
                        // reason, pre-GST marker, GSTIN and elg, summing taxable value and the
                        // three tax heads plus cess. DocType is trimmed after grouping, so values
                        // that differ only in surrounding spaces form separate groups but produce
                        // the same trimmed text. A null DocType would throw on Trim.
                        List<CDNRCDNURInvoices> lstIMPCDNRFinalJs = lstCdnFinalRJs.GroupBy(x => new { x.InvNo, x.Rate, x.InvDate, x.PlaceofSupply, x.GSTIN, x.DocType, x.InvValue, x.AdjInvNo, x.AdjInvDate, x.ReasonIssueNote, x.PreGST, x.elg })
                            .Select(y => new CDNRCDNURInvoices
                            {
                                InvNo = y.Key.InvNo,
                                InvDate = y.Key.InvDate,
                                InvValue = y.Key.InvValue,
                                PlaceofSupply = y.Key.PlaceofSupply,
                                DocType = y.Key.DocType.Trim(),
                                AdjInvNo = y.Key.AdjInvNo,
                                AdjInvDate = y.Key.AdjInvDate,
                                GSTIN = y.Key.GSTIN,
                                ReasonIssueNote = y.Key.ReasonIssueNote,
                                PreGST = y.Key.PreGST,
                                Rate = Convert.ToDouble(y.Key.Rate),
                                TaxableValue = y.Sum(z => z.TaxableValue),
                                CGST = y.Sum(z => z.CGST),
                                SGST = y.Sum(z => z.SGST),
                                IGST = y.Sum(z => z.IGST),
                                Cess = y.Sum(z => z.Cess),
                                elg = y.Key.elg
                            }).ToList();

                        // AdjInvNo and AdjInvDate go into nt_num and nt_dt, while InvNo and
                        // InvDate go into inum and idt. DocType goes into ntty.
                        cdnrJs = lstIMPCDNRFinalJs.Select(x => new CDNRG2Js
                        {
                            ctin = x.GSTIN,
                            nt_num = x.AdjInvNo,
                            nt_dt = x.AdjInvDate,
                            inum = x.InvNo,
                            idt = x.InvDate,
                            rsn = x.ReasonIssueNote,
                            p_gst = x.PreGST,
                            ntty = x.DocType,
                            val = Convert.ToDecimal(x.InvValue),
                            rt = Convert.ToDecimal(x.Rate),
                            txval = Convert.ToDecimal(x.TaxableValue),
                            camt = Convert.ToDecimal(x.CGST),
                            samt = Convert.ToDecimal(x.SGST),
                            iamt = Convert.ToDecimal(x.IGST),
                            csamt = Convert.ToDecimal(x.Cess),
                            elg = x.elg
                        }).ToList();

                        // Stable sort by ctin, so notes from the same supplier keep their grouped
                        // order.
                        cdnrJs = cdnrJs.OrderBy(x => x.ctin).ToList();
                    }

                    if (lstCdnFinalURJs.Count() > 0)
                    {
                        List<CDNRCDNURInvoices> lstDistinctVnosVTypesIMPCDNURs = lstCdnFinalURJs.GroupBy(y => new { y.InvNo, y.VType }).Select(y => new CDNRCDNURInvoices { InvNo = y.Key.InvNo, VType = y.Key.VType }).ToList();

                        int intVType = 0;

                        foreach (CDNRCDNURInvoices item in lstDistinctVnosVTypesIMPCDNURs)
                        {
                            intVType = 0;
                            List<CDNRCDNURInvoices> lstCDNURActualJs = lstCdnFinalURJs.Where(x => x.VType == item.VType && x.InvNo == item.InvNo).ToList();
                            foreach (CDNRCDNURInvoices itemInd in lstCDNURActualJs)
                            {
                                if (intVType == 0)
                                {
                                    if (itemInd.ProdType == "Goods" && itemInd.ProdCategory == "Normal" && (itemInd.TypeofTaxpayers == 3 || itemInd.TypeofTaxpayers == 4 || itemInd.TypeofTaxpayers == 5))
                                    {
                                        itemInd.elg = "ip";
                                    }
                                    else if (itemInd.ProdType == "Goods" && itemInd.ProdCategory == "Capital Goods" && (itemInd.TypeofTaxpayers == 3 || itemInd.TypeofTaxpayers == 4 || itemInd.TypeofTaxpayers == 5))
                                    {
                                        itemInd.elg = "cp";
                                    }
                                    else if (itemInd.ProdType == "Service" && itemInd.ProdCategory == "Normal" && (itemInd.TypeofTaxpayers == 3 || itemInd.TypeofTaxpayers == 4 || itemInd.TypeofTaxpayers == 5))
                                    {
                                        itemInd.elg = "is";
                                    }
                                    else if ((itemInd.ProdType == "Goods" && (itemInd.ProdCategory == "Normal" || itemInd.ProdCategory == "Capital Goods")
                                            || (itemInd.ProdType == "Service" && itemInd.ProdCategory == "Normal"))
                                            && (itemInd.TypeofTaxpayers == 0 || itemInd.TypeofTaxpayers == 1 || itemInd.TypeofTaxpayers == 2))
                                    {
                                        itemInd.elg = "no";
                                    }
                                }
                                break;
                            }
                        }
                        // Same run-based elg copy as for registered notes, using a separate set of
                        // tracking variables.
                        int intVTypeUR = 0;
                        string hMVoucherNoUR = string.Empty;
                        string flgUR = string.Empty;
                        foreach (CDNRCDNURInvoices itemInd in lstCdnFinalURJs)
                        {
                            if (intVTypeUR == itemInd.VType && hMVoucherNoUR == itemInd.InvNo)
                            {
                                itemInd.elg = flgUR;
                            }
                            else
                            {
                                intVTypeUR = itemInd.VType;
                                hMVoucherNoUR = itemInd.InvNo;
                                flgUR = string.Empty;
                                flgUR = itemInd.elg;
                            }
                        }

                        // The unregistered key uses URType in place of GSTIN. URType is carried
                        // out as inv_typ, so notes that differ in URType stay in separate rows.
                        List<CDNRCDNURInvoices> lstIMPCDNURFinalJs = lstCdnFinalURJs.GroupBy(x => new { x.InvNo, x.Rate, x.InvDate, x.PlaceofSupply, x.URType, x.DocType, x.InvValue, x.AdjInvNo, x.AdjInvDate, x.ReasonIssueNote, x.PreGST, x.elg })
                            .Select(y => new CDNRCDNURInvoices
                            {
                                InvNo = y.Key.InvNo,
                                InvDate = y.Key.InvDate,
                                InvValue = y.Key.InvValue,
                                PlaceofSupply = y.Key.PlaceofSupply,
                                DocType = y.Key.DocType,
                                AdjInvNo = y.Key.AdjInvNo,
                                AdjInvDate = y.Key.AdjInvDate,
                                inv_typ = y.Key.URType,
                                ReasonIssueNote = y.Key.ReasonIssueNote,
                                PreGST = y.Key.PreGST,
                                Rate = Convert.ToDouble(y.Key.Rate),
                                TaxableValue = y.Sum(z => z.TaxableValue),
                                CGST = y.Sum(z => z.CGST),
                                SGST = y.Sum(z => z.SGST),
                                IGST = y.Sum(z => z.IGST),
                                Cess = y.Sum(z => z.Cess),
                                elg = y.Key.elg
                            }).ToList();

                        // The unregistered rows get inv_typ from the URType value and no ctin
                        // field. DocType is passed through untrimmed and the list is not sorted.
                        cdnurJs = lstIMPCDNURFinalJs.Select(x => new CDNURG2Js
                        {
                            inv_typ = x.inv_typ,
                            ntty = x.DocType,
                            inum = x.InvNo,
                            idt = x.InvDate,
                            nt_num = x.AdjInvNo,
                            nt_dt = x.AdjInvDate,
                            rsn = x.ReasonIssueNote,
                            val = Convert.ToDecimal(x.InvValue),
                            rt = Convert.ToDecimal(x.Rate),
                            txval = Convert.ToDecimal(x.TaxableValue),
                            camt = Convert.ToDecimal(x.CGST),
                            samt = Convert.ToDecimal(x.SGST),
                            iamt = Convert.ToDecimal(x.IGST),
                            csamt = Convert.ToDecimal(x.Cess),
                            p_gst = x.PreGST,
                            elg = x.elg
                        }).ToList();
                    }
                }
            }

            #endregion CDNRJs & CDNURJs

            #region Nil

            // The nil/exempt section produces at most two rows, one for the other-state total and
            // one for the home-state total, and no rows when nothing is selected.
            List<NILG2Js> lstNIRG2J = new List<NILG2Js>();
            // lstData is replaced with the others grid's selections. These are not added to
            // lstDataHsn.
            lstData = GetCheckedVnoVTypeBType(lstothersGrid);
            if (lstData != null && lstData.Count > 0)
            {
                if (lstNilSuppliesJs != null && lstNilSuppliesJs.Count > 0)
                {
                    // Unlike the other sections, there is no per-invoice grouping here. Ticked
                    // lines are only filtered, flagged and then summed by category.
                    lstNilSuppliesJs = lstNilSuppliesJs.Where(x => lstData.Any(y => y.VType == x.VType && y.InvNo == x.InvNo)).ToList();
                    if (lstNilSuppliesJs.Count > 0)
                    {
                        // The Where filter just above ensures each line matches at least one
                        // selection, so [0] is in range.
                        lstNilSuppliesJs.ForEach(x => x.flag = lstData.Where(y => y.VType == x.VType && y.InvNo == x.InvNo).ToList()[0].Flag);
                        ExcelNil ExcelRows = new ExcelNil();
                        ExcelNil outputClassRows = new ExcelNil();
                        NilDetails obNilDetailsRow1 = new NilDetails();
                        NilDetails obNilDetailsRow2 = new NilDetails();

                        // Home-state totals: lines whose integer place of supply equals
                        // iPrefPlaceofSupply. Gross is summed separately for TypeofTaxpayers 1
                        // (cpddr), for category "Nil", for "Exempted" and for "Non-GST". A line of
                        // taxpayer type 1 that also has one of those categories is counted in both
                        // cpddr and its category.
                        obNilDetailsRow1.cpddr = lstNilSuppliesJs.Where(x => x.iPlaceofSupply == iPrefPlaceofSupply && x.TypeofTaxpayers == 1).ToList().Sum(x => x.Gross);
                        obNilDetailsRow1.NilRated = lstNilSuppliesJs.Where(x => x.iPlaceofSupply == iPrefPlaceofSupply && x.ProdCategory == "Nil").ToList().Sum(x => x.Gross);
                        obNilDetailsRow1.Exempted = lstNilSuppliesJs.Where(x => x.iPlaceofSupply == iPrefPlaceofSupply && x.ProdCategory == "Exempted").ToList().Sum(x => x.Gross);
                        obNilDetailsRow1.NonGST = lstNilSuppliesJs.Where(x => x.iPlaceofSupply == iPrefPlaceofSupply && x.ProdCategory == "Non-GST").ToList().Sum(x => x.Gross);

                        // Other-state totals use the same four sums over lines whose place of
                        // supply differs from the home value. Every line therefore falls on
                        // exactly one side.
                        obNilDetailsRow2.cpddr = lstNilSuppliesJs.Where(x => x.iPlaceofSupply != iPrefPlaceofSupply && x.TypeofTaxpayers == 1).ToList().Sum(x => x.Gross);
                        obNilDetailsRow2.NilRated = lstNilSuppliesJs.Where(x => x.iPlaceofSupply != iPrefPlaceofSupply && x.ProdCategory == "Nil").ToList().Sum(x => x.Gross);
                        obNilDetailsRow2.Exempted = lstNilSuppliesJs.Where(x => x.iPlaceofSupply != iPrefPlaceofSupply && x.ProdCategory == "Exempted").ToList().Sum(x => x.Gross);
                        obNilDetailsRow2.NonGST = lstNilSuppliesJs.Where(x => x.iPlaceofSupply != iPrefPlaceofSupply && x.ProdCategory == "Non-GST").ToList().Sum(x => x.Gross);

                        outputClassRows.IntraStateRegisteredExemp = obNilDetailsRow1;
                        outputClassRows.InterStateRegisteredExemp = obNilDetailsRow2;

                        if (outputClassRows != null)
                        {
                            ExcelRows = outputClassRows;
                            // The other-state row is added first, marked "INTR", followed by the
                            // home-state row marked "INTRA". Each Gross total is converted to
                            // decimal.
                            lstNIRG2J.Add(new NILG2Js()
                            {
                                cpddr = Convert.ToDecimal(ExcelRows.InterStateRegisteredExemp.cpddr),
                                nilsply = Convert.ToDecimal(ExcelRows.InterStateRegisteredExemp.NilRated),
                                exptdsply = Convert.ToDecimal(ExcelRows.InterStateRegisteredExemp.Exempted),
                                ngsply = Convert.ToDecimal(ExcelRows.InterStateRegisteredExemp.NonGST),
                                sply_ty = "INTR"
                            });

                            lstNIRG2J.Add(new NILG2Js()
                            {
                                cpddr = Convert.ToDecimal(ExcelRows.IntraStateRegisteredExemp.cpddr),
                                nilsply = Convert.ToDecimal(ExcelRows.IntraStateRegisteredExemp.NilRated),
                                exptdsply = Convert.ToDecimal(ExcelRows.IntraStateRegisteredExemp.Exempted),
                                ngsply = Convert.ToDecimal(ExcelRows.IntraStateRegisteredExemp.NonGST),
                                sply_ty = "INTRA",
                            });
                        }
                    }
                }
            }

            #endregion Nil

            #region HSN

            // HSN rows are built only from lines tied to selections in lstDataHsn, that is, ticked
            // available-account and import entries.
            List<HSNsummaryG2Js> hSNsummaryJs = new List<HSNsummaryG2Js>();
            if (lstDataHsn != null && lstDataHsn.Count > 0)
            {

                if (lstHSNTempJs != null && lstHSNTempJs.Count > 0)
                {
                    // The filtered list replaces the field, and each line gets the Flag of its
                    // first matching selection. The filter guarantees a match, so [0] is in range.
                    lstHSNTempJs = lstHSNTempJs.Where(x => lstDataHsn.Any(y => y.VType == x.VType && y.InvNo == x.InvNo)).ToList();
                    if (lstHSNTempJs.Count > 0)
                    {
                        lstHSNTempJs.ForEach(x => x.flag = lstDataHsn.Where(y => y.VType == x.VType && y.InvNo == x.InvNo).ToList()[0].Flag);
                        // Summarises lines by HSN code, unit and product name, summing quantity,
                        // invoice value, taxable value and each tax. The same HSN with two units
                        // or two product names gives two rows. InvValue is summed per line, so an
                        // invoice value repeated on several lines of one invoice is added once per
                        // line.
                        List<ExcelHSN> newHSN = lstHSNTempJs.GroupBy(x => new { x.HSN, x.Units, x.Product }).Select(y => new ExcelHSN
                        {
                            HSN = Convert.ToString(y.Key.HSN),
                            Description = y.Key.Product,
                            UQC = Convert.ToString(y.Key.Units),
                            TotalQuantity = y.Sum(z => z.Quantity),
                            TotalValue = y.Sum(z => z.InvValue),
                            TaxableValue = y.Sum(z => z.TaxableValue),
                            IGST = y.Sum(z => z.IGSTAmount),
                            CGST = y.Sum(z => z.CGSTAmount),
                            SGST = y.Sum(z => z.SGSTAmount),
                            Cess = y.Sum(z => z.Cess),
                        }).ToList();

                        // Projects the summaries onto the upload field names. HSN and UQC were
                        // already turned into strings through Convert.ToString, and the numeric
                        // totals are converted to decimal here.
                        hSNsummaryJs = newHSN.Select(x => new HSNsummaryG2Js
                        {
                            hsn_sc = x.HSN,
                            desc = x.Description,
                            uqc = x.UQC,
                            qty = Convert.ToDecimal(x.TotalQuantity),
                            val = Convert.ToDecimal(x.TotalValue),
                            txval = Convert.ToDecimal(x.TaxableValue),
                            iamt = Convert.ToDecimal(x.IGST),
                            camt = Convert.ToDecimal(x.CGST),
                            samt = Convert.ToDecimal(x.SGST),
                            csamt = Convert.ToDecimal(x.Cess),
                        }).ToList();
                    }
                }
            }

            #endregion HSN
            // Every list, including the empty ones, is converted with ToDataTable and passed in
            // one fixed argument order together with the preferences, date, home place of supply
            // and GSTIN. Any error text comes back through the strError field, which is passed by
            // ref.
            String strOutput = objBLG2.UploadGSTR2JsonData(objPrefData, date, iPrefPlaceofSupply, sPrefGSTIN, ToDataTable(b2baJs), ToDataTable(b2burJs), ToDataTable(impgJs), ToDataTable(impsJs), ToDataTable(atJs), ToDataTable(atadjJs), ToDataTable(cdnrJs), ToDataTable(cdnurJs), ToDataTable(hSNsummaryJs), ToDataTable(lstNIRG2J), ref strError);
        }
    }
}

/*
 * Builds e-way bill JSON from flat invoice line rows and returns it after schema validation.
 * GenerateEWayBillJSON first normalises the rows in place: date separators, vehicle number case
 * and transport mode codes. It then walks the rows and gathers each invoice's lines by InvNo and
 * VType. Identical lines are merged into items, tax totals are summed, and one BillList is filled
 * whose from and to parties depend on the code returned by objBLgen.GetTypeOfVoucher. Rows of a
 * finished invoice are dropped from the working list, so later rows of that invoice match nothing.
 * The bills then go to SchemaValidator; its JSON is returned, and failures are reported through
 * sError and sSchemaLogPath.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using Focus.GSTN.API;
using TelsaRix.Schema;
using TelsaRix.Schema.Models.EWaybill;
using Newtonsoft.Json;

namespace DradeVel.BL
{
    public partial class BLEWaybill
    {
        /// <summary>
        /// Returns the validated JSON, or null when any exception is thrown, for example from a
        /// null InvDate, TransDate or address field. sError is overwritten on every path that
        /// reaches validation. dOtherCharges and dCessNonAdvolValue apply unchanged to every
        /// invoice when bBulkReport is false; when it is true they are recomputed for each invoice.
        /// </summary>
        public string GenerateEWayBillJSON(Int32 iCompId, Boolean bBulkReport, List<EWayBillExcelJSON> lstEWayBillDataTemp, Boolean bPurchase, Boolean bProductName, Boolean Online, ref string sError, ref String sSchemaLogPath, Decimal dOtherCharges = 0, Decimal dCessNonAdvolValue = 0)
        {
            try
            {
                string json = string.Empty;

                // The validator is used only once, after every bill has been collected.
                var cTalroFen = new SchemaValidator();

                // Hyphen separators in invoice and transport dates become slashes, so a value such
                // as "a-b-c" is sent as "a/b/c". A null date throws here, and the catch block then
                // returns null.
                lstEWayBillDataTemp.ForEach(x => x.InvDate = x.InvDate.Replace("-", "/"));
                lstEWayBillDataTemp.ForEach(x => x.TransDate = x.TransDate.Replace("-", "/"));
                // Only non-empty vehicle numbers are upper-cased, so a null VehicleNo never
                // reaches ToUpper.
                lstEWayBillDataTemp.Where(x => !string.IsNullOrEmpty(x.VehicleNo)).ToList().ForEach(x => x.VehicleNo = x.VehicleNo.ToUpper());
                // The order of these two passes matters. Code 4 rows lose vehicleType here before
                // code 6 is remapped to 4 on the next line. A row that starts as 6 therefore ends
                // as 4 but keeps its vehicleType, and a row that starts as 5 ends as 1.
                lstEWayBillDataTemp.ForEach(x => { if (x.TransModeCode == 5) x.TransModeCode = 1; else if (x.TransModeCode == 4) x.vehicleType = null; });
                lstEWayBillDataTemp.ForEach(x => { if (x.TransModeCode == 6) x.TransModeCode = 4; });

                var lstBillList = new List<BillList>();
                // i always equals the count of bills added so far. It is raised only after a
                // BillList is added, so lstBillList[i] in the switch addresses the bill just
                // created.
                Int32 i = 0;

                // The foreach keeps walking the list object that existed when the loop began, even
                // though lstEWayBillDataTemp is reassigned further down. Reassignment creates a
                // new list and never changes the enumerated one, so enumeration does not fail.
                foreach (EWayBillExcelJSON eWayBillExcelJSON in lstEWayBillDataTemp)
                {
                    // Collects every line of the current invoice from the working list. After that
                    // invoice has been handled its rows are gone from the working list, so later
                    // rows of the same invoice get an empty result and are skipped by the Count
                    // check.
                    List<EWayBillExcelJSON> lreWayBillExcelJSONobj = lstEWayBillDataTemp.Where(x => x.InvNo == eWayBillExcelJSON.InvNo && x.VType == eWayBillExcelJSON.VType).ToList();

                    if (lreWayBillExcelJSONobj.Count > 0)
                    {
                        // Header totals are summed from the raw lines before grouping. Grouping
                        // also sums these amounts, so item totals and header totals agree.
                        var dTotVal = Convert.ToDecimal(lreWayBillExcelJSONobj.Sum(x => x.TaxableValue));
                        var dcgstValue = Convert.ToDecimal(lreWayBillExcelJSONobj.Sum(x => x.CGSTAmount));
                        var dsgstValue = Convert.ToDecimal(lreWayBillExcelJSONobj.Sum(x => x.SGSTAmount));
                        var digstValue = Convert.ToDecimal(lreWayBillExcelJSONobj.Sum(x => x.IGSTAmount));
                        var dcessValueValue = Convert.ToDecimal(lreWayBillExcelJSONobj.Sum(x => x.CessAmount));
                        List<ItemList> lstitemlsit = new List<ItemList>();
                        Int32 itemno = 0;
                        // In bulk mode the two charge parameters are rebuilt for each invoice from
                        // the rows themselves, and the caller's values are replaced.
                        if (bBulkReport)
                        {
                            decimal dRoundOff = 0.00M; decimal dOtherCrg = 0.00M; decimal dDiscount = 0.00M; decimal dCesNonAd = 0.00M; decimal dStCesAmt = 0.00M; decimal dStCesNonAdv = 0.00M;
                            // Each bFooter flag equal to 1 means the amount is taken once, from
                            // the first row, because the same value sits on every row. Otherwise
                            // it is summed across rows. For other charges of 10 and 15 on two
                            // rows, flag 1 gives 10 and flag 0 gives 25. Round-off and discount
                            // have no summing branch, so they are 0 unless their flag is 1.
                            if (lreWayBillExcelJSONobj[0].bFooterRoundOff == 1) { dRoundOff = lreWayBillExcelJSONobj[0].RoundOff; }
                            if (lreWayBillExcelJSONobj[0].bFooterOthChg == 1) { dOtherCrg = lreWayBillExcelJSONobj[0].OtherCharges; }
                            else { dOtherCrg = lreWayBillExcelJSONobj.Sum(x => x.OtherCharges); }
                            if (lreWayBillExcelJSONobj[0].bFooterDiscount == 1) { dDiscount = lreWayBillExcelJSONobj[0].Discount; }
                            if (lreWayBillExcelJSONobj[0].bFooterCesNonAdVal == 1) { dCesNonAd = lreWayBillExcelJSONobj[0].CesNonAdVal; }
                            else { dCesNonAd = lreWayBillExcelJSONobj.Sum(x => x.CesNonAdVal); }
                            if (lreWayBillExcelJSONobj[0].bFooterStateCes == 1) { dStCesAmt = lreWayBillExcelJSONobj[0].StateCesAmt; }
                            else { dStCesAmt = lreWayBillExcelJSONobj.Sum(x => x.StateCesAmt); }
                            if (lreWayBillExcelJSONobj[0].bFooterStateCesNonAdvlAmt == 1) { dStCesNonAdv = lreWayBillExcelJSONobj[0].StateCesNonAdvlAmt; }
                            else { dStCesNonAdv = lreWayBillExcelJSONobj.Sum(x => x.StateCesNonAdvlAmt); }
                            // Round-off, discount and both state cess amounts are folded into the
                            // single other-charges value sent as OthValue. Non-advalorem cess is
                            // kept apart and sent as TotNonAdvolVal.
                            dOtherCharges = dOtherCrg + dStCesAmt + dStCesNonAdv + dRoundOff + dDiscount;
                            dCessNonAdvolValue = dCesNonAd;
                        }

                        // Lines whose key fields are all equal are merged into one item, and their
                        // quantity, values and tax amounts are summed. Fields outside the key,
                        // such as the bFooter flags and OtherCharges, are not copied and fall back
                        // to their defaults. A null address field throws at its Replace call, and
                        // the catch block then returns null.
                        lreWayBillExcelJSONobj = lreWayBillExcelJSONobj.GroupBy(x => new
                        {
                            x.sBType, x.ExportType, x.VType, x.VName, x.PrefGSTIN, x.SupplyTypeAbbr, x.SupplyType, x.SubTypeCode, x.SubType, x.SubSupplyDescription, x.DocTypeAbbr, x.DocType, x.TransactionType,
                            x.TransactionTypeCode, x.InvNo, x.InvDate, x.PrefCompName, x.PrefAddress1, x.PrefAddress2, x.PrefCity, x.PrefPIN, x.PrefStateCode, x.PrefStateName, x.ActualPrefStateCode, x.ActualPrefStateName,
                            x.CustGSTIN, x.CustName, x.CustAddress1, x.CustAddress2, x.CustCity, x.CustPIN, x.CustStateCode, x.CustState, x.CustVenStateCode, x.CustVenState, x.ActualCustStateCode, x.ActualCustState,
                            x.TransModeCode, x.TransMode, x.ApproxKM, x.TransName, x.TransId, x.TransDocNo, x.TransDate, x.VehicleNo, x.vehicleType, x.VouPlaceofSupplyCode, x.Product, x.ProductCode, x.HSN, x.Units,
                            x.IGST, x.CGST, x.SGST, x.Cess
                        }).Select(y => new EWayBillExcelJSON()
                        {
                            sBType = y.Key.sBType,
                            ExportType = y.Key.ExportType,
                            VType = y.Key.VType,
                            VName = y.Key.VName,
                            Quantity = y.Sum(z => z.Quantity),
                            InvValue = y.Sum(z => z.InvValue),
                            TaxableValue = y.Sum(z => z.TaxableValue),
                            IGSTAmount = y.Sum(z => z.IGSTAmount),
                            CGSTAmount = y.Sum(z => z.CGSTAmount),
                            SGSTAmount = y.Sum(z => z.SGSTAmount),
                            CessAmount = y.Sum(z => z.CessAmount),
                            PrefGSTIN = Convert.ToString(y.Key.PrefGSTIN),
                            SupplyTypeAbbr = Convert.ToString(y.Key.SupplyTypeAbbr),
                            SupplyType = Convert.ToString(y.Key.SupplyType),
                            SubTypeCode = Convert.ToInt32(y.Key.SubTypeCode),
                            SubType = Convert.ToString(y.Key.SubType),
                            SubSupplyDescription = Convert.ToString(y.Key.SubSupplyDescription),
                            DocTypeAbbr = Convert.ToString(y.Key.DocTypeAbbr),
                            DocType = Convert.ToString(y.Key.DocType),
                            TransactionType = Convert.ToString(y.Key.TransactionType),
                            TransactionTypeCode = Convert.ToInt32(y.Key.TransactionTypeCode),
                            InvNo = Convert.ToString(y.Key.InvNo),
                            InvDate = Convert.ToString(y.Key.InvDate),
                            PrefCompName = Convert.ToString(y.Key.PrefCompName),
                            PrefAddress1 = Convert.ToString(y.Key.PrefAddress1.Replace("\r", "").Replace("\n", "")),
                            PrefAddress2 = Convert.ToString(y.Key.PrefAddress2.Replace("\r", "").Replace("\n", "")),
                            PrefCity = Convert.ToString(y.Key.PrefCity),
                            PrefPIN = Convert.ToString(y.Key.PrefPIN),
                            PrefStateCode = Convert.ToInt32(y.Key.PrefStateCode),
                            PrefStateName = Convert.ToString(y.Key.PrefStateName),
                            ActualPrefStateCode = Convert.ToInt32(y.Key.ActualPrefStateCode),
                            ActualPrefStateName = Convert.ToString(y.Key.ActualPrefStateName),
                            CustGSTIN = Convert.ToString(y.Key.CustGSTIN),
                            CustName = Convert.ToString(y.Key.CustName),
                            CustAddress1 = Convert.ToString(y.Key.CustAddress1.Replace("\r", "").Replace("\n", "")),
                            CustAddress2 = Convert.ToString(y.Key.CustAddress2.Replace("\r", "").Replace("\n", "")),
                            CustCity = Convert.ToString(y.Key.CustCity),
                            CustPIN = Convert.ToString(y.Key.CustPIN),
                            CustStateCode = Convert.ToInt32(y.Key.CustStateCode),
                            CustState = Convert.ToString(y.Key.CustState),
                            CustVenStateCode = Convert.ToInt32(y.Key.CustVenStateCode),
                            CustVenState = Convert.ToString(y.Key.CustVenState),
                            ActualCustStateCode = Convert.ToInt32(y.Key.ActualCustStateCode),
                            ActualCustState = Convert.ToString(y.Key.ActualCustState),
                            TransModeCode = Convert.ToInt32(y.Key.TransModeCode),
                            TransMode = Convert.ToString(y.Key.TransMode),
                            ApproxKM = Convert.ToInt32(y.Key.ApproxKM),
                            TransName = Convert.ToString(y.Key.TransName),
                            TransId = Convert.ToString(y.Key.TransId),
                            TransDocNo = Convert.ToString(y.Key.TransDocNo),
                            TransDate = Convert.ToString(y.Key.TransDate),
                            VehicleNo = Convert.ToString(y.Key.VehicleNo),
                            vehicleType = Convert.ToString(y.Key.vehicleType),
                            VouPlaceofSupplyCode = Convert.ToString(y.Key.VouPlaceofSupplyCode),
                            Product = Convert.ToString(y.Key.Product),
                            ProductCode = Convert.ToString(y.Key.ProductCode),
                            HSN = Convert.ToString(y.Key.HSN),
                            Units = Convert.ToString(y.Key.Units),
                            IGST = Convert.ToDecimal(y.Key.IGST),
                            CGST = Convert.ToDecimal(y.Key.CGST),
                            SGST = Convert.ToDecimal(y.Key.SGST),
                            Cess = Convert.ToDecimal(y.Key.Cess)
                        }).ToList();


                        // Each merged line becomes one item, with item numbers starting at 1 for
                        // every invoice because itemno is reset per invoice.
                        foreach (var cstrd in lreWayBillExcelJSONobj)
                        {
                            // Names are blanked only after grouping, so lines that differed only
                            // by product still stay as separate items.
                            if (bProductName)
                            {
                                cstrd.Product = "";
                                cstrd.ProductCode = "";
                            }
                            // A CGST or SGST rate anywhere from 0.12 to 0.13 inclusive sets both
                            // rates to exactly 0.125. Without this branch, Math.Round(0.125, 2)
                            // uses banker's rounding by default and would give 0.12.
                            if ((cstrd.CGST >= 0.12M && cstrd.CGST <= 0.13M) || (cstrd.SGST >= 0.12M && cstrd.SGST <= 0.13M))
                            {
                                cstrd.CGST = 0.125M;
                                cstrd.SGST = 0.125M;
                            }
                            else
                            {
                                // Other rates are cut to two places, so 9.004 becomes 9.00.
                                cstrd.CGST = Math.Round(cstrd.CGST, 2);
                                cstrd.SGST = Math.Round(cstrd.SGST, 2);
                            }

                            itemno = itemno + 1;
                            lstitemlsit.Add(new ItemList()
                            {
                                itemNo = itemno,
                                productName = cstrd.Product,
                                productDesc = cstrd.Product,
                                hsnCode = string.IsNullOrWhiteSpace(cstrd.HSN) ? "" : Convert.ToString(cstrd.HSN),
                                quantity = cstrd.Quantity,


                                qtyUnit = string.IsNullOrWhiteSpace(cstrd.Units) ? "" : (cstrd.Units.Length > 3 ? Convert.ToString(cstrd.Units).Substring(0, 3) : Convert.ToString(cstrd.Units)),

                                // rounding off values to 2 decimal point as API doesn't accept more than 2 decimal places
                                taxableAmount = Math.Round(cstrd.TaxableValue, 2),
                                cgstRate = cstrd.CGST,
                                sgstRate = cstrd.SGST,
                                igstRate = Math.Round(cstrd.IGST, 2),
                                cessRate = Math.Round(cstrd.Cess, 2)
                            });
                        }

                        // A result of zero or less skips the invoice without adding a bill. Its
                        // rows are not removed and i is not raised, which keeps i equal to the
                        // bill count.
                        int doc = objBLgen.GetTypeOfVoucher(eWayBillExcelJSON.VType, ref sError);

                        if (!(doc > 0))
                        {
                            continue;
                        }

                        // Header values come from the first merged line. When lines of one invoice
                        // differ in a header field, that line's value wins.
                        var gstr_veh = lreWayBillExcelJSONobj[0].VehicleNo;
                        var gstr_mod = lreWayBillExcelJSONobj[0].TransModeCode.ToString();
                        var gstr_id = lreWayBillExcelJSONobj[0].TransId;
                        // For online output with no vehicle number, a transporter id and mode "1",
                        // the mode and the transport document number are both cleared. This must
                        // run before the BillList is built, because the bill reads TransDocNo from
                        // that same first line.
                        if (Online)
                        {
                            if (string.IsNullOrWhiteSpace(gstr_veh))
                            {
                                if (!string.IsNullOrWhiteSpace(gstr_id))
                                {
                                    if (gstr_mod == "1")
                                    {
                                        gstr_mod = "";
                                        lreWayBillExcelJSONobj[0].TransDocNo = "";
                                    }
                                }
                            }
                        }


                        // totInvValue adds the taxable total, other charges, every tax amount and
                        // non-advalorem cess, then rounds to two places. For example, 1000 + 50 +
                        // 90 + 90 + 0 + 0 + 0 gives 1230.00. mainHsnCode is taken from the first
                        // merged line.
                        lstBillList.Add(new BillList()
                        {
                            userGstin = lreWayBillExcelJSONobj[0].PrefGSTIN,
                            supplyType = lreWayBillExcelJSONobj[0].SupplyTypeAbbr,
                            subSupplyType = Convert.ToInt32(lreWayBillExcelJSONobj[0].SubTypeCode).ToString(),
                            subSupplyDesc = lreWayBillExcelJSONobj[0].SubSupplyDescription,
                            docType = lreWayBillExcelJSONobj[0].DocTypeAbbr,
                            transType = lreWayBillExcelJSONobj[0].TransactionTypeCode,
                            docNo = lreWayBillExcelJSONobj[0].InvNo,
                            docDate = lreWayBillExcelJSONobj[0].InvDate,
                            transMode = gstr_mod,
                            transporterName = lreWayBillExcelJSONobj[0].TransName,
                            transporterId = lreWayBillExcelJSONobj[0].TransId,
                            transDocNo = lreWayBillExcelJSONobj[0].TransDocNo,
                            transDocDate = lreWayBillExcelJSONobj[0].TransDate,
                            vehicleNo = lreWayBillExcelJSONobj[0].VehicleNo,
                            transDistance = lreWayBillExcelJSONobj[0].ApproxKM,
                            vehicleType = lreWayBillExcelJSONobj[0].vehicleType,
                            mainHsnCode = string.IsNullOrWhiteSpace(lreWayBillExcelJSONobj[0].HSN) ? "" : Convert.ToString(lreWayBillExcelJSONobj[0].HSN),
                            totalValue = Math.Round(dTotVal, 2),
                            TotNonAdvolVal = Math.Round(dCessNonAdvolValue, 2),
                            OthValue = Math.Round(dOtherCharges, 2),
                            totInvValue = Math.Round(dTotVal + dOtherCharges + dcgstValue + dsgstValue + digstValue + dcessValueValue + dCessNonAdvolValue, 2),
                            cgstValue = Math.Round(dcgstValue, 2),
                            sgstValue = Math.Round(dsgstValue, 2),
                            igstValue = Math.Round(digstValue, 2),
                            cessValue = Math.Round(dcessValueValue, 2),
                            itemList = lstitemlsit,
                        });

                        // The voucher code decides which side is the company (Pref fields) and
                        // which is the customer. Codes 1 and 4 send from the company to the
                        // customer; codes 2 and 3 send from the customer to the company. A bill
                        // for any other positive code keeps its party fields unset.
                        switch (doc)
                        {
                            case 1:
                                lstBillList[i].fromGstin = lreWayBillExcelJSONobj[0].PrefGSTIN;
                                lstBillList[i].fromTrdName = lreWayBillExcelJSONobj[0].PrefCompName;
                                lstBillList[i].fromAddr1 = objBLgen.RemoveSpecialCharsfromAddress(lreWayBillExcelJSONobj[0].PrefAddress1);
                                lstBillList[i].fromAddr2 = objBLgen.RemoveSpecialCharsfromAddress(lreWayBillExcelJSONobj[0].PrefAddress2);
                                lstBillList[i].fromPlace = lreWayBillExcelJSONobj[0].PrefCity;
                                // Blank PIN values become 0. A non-numeric PIN makes
                                // Convert.ToInt32 throw, and the method then returns null.
                                lstBillList[i].fromPincode = string.IsNullOrWhiteSpace(lreWayBillExcelJSONobj[0].PrefPIN) ? 0 : Convert.ToInt32(lreWayBillExcelJSONobj[0].PrefPIN);
                                lstBillList[i].fromStateCode = Convert.ToInt32(lreWayBillExcelJSONobj[0].PrefStateCode);
                                // For transaction type 1 the actual from state equals the stated
                                // one; every other type uses ActualPrefStateCode.
                                if (lreWayBillExcelJSONobj[0].TransactionTypeCode == 1)
                                    lstBillList[i].actualFromStateCode = Convert.ToInt32(lreWayBillExcelJSONobj[0].PrefStateCode);
                                else
                                    lstBillList[i].actualFromStateCode = Convert.ToInt32(lreWayBillExcelJSONobj[0].ActualPrefStateCode);
                                lstBillList[i].toGstin = lreWayBillExcelJSONobj[0].CustGSTIN;
                                lstBillList[i].toTrdName = lreWayBillExcelJSONobj[0].CustName;
                                lstBillList[i].toAddr1 = objBLgen.RemoveSpecialCharsfromAddress(lreWayBillExcelJSONobj[0].CustAddress1);
                                lstBillList[i].toAddr2 = objBLgen.RemoveSpecialCharsfromAddress(lreWayBillExcelJSONobj[0].CustAddress2);
                                lstBillList[i].toPlace = lreWayBillExcelJSONobj[0].CustCity;

                                // For "EXP" rows the destination state is taken from the voucher
                                // place of supply rather than from the customer's state.
                                if (lreWayBillExcelJSONobj[0].sBType == "EXP")
                                {
                                    lstBillList[i].toPincode = string.IsNullOrWhiteSpace(lreWayBillExcelJSONobj[0].CustPIN) ? 0 : Convert.ToInt32(lreWayBillExcelJSONobj[0].CustPIN);
                                    lstBillList[i].toStateCode = Convert.ToInt32(lreWayBillExcelJSONobj[0].VouPlaceofSupplyCode);
                                    if ((lreWayBillExcelJSONobj[0].TransactionTypeCode == 2) || (lreWayBillExcelJSONobj[0].TransactionTypeCode == 4))
                                        lstBillList[i].actualToStateCode = Convert.ToInt32(lreWayBillExcelJSONobj[0].ActualCustStateCode);
                                    else
                                        lstBillList[i].actualToStateCode = Convert.ToInt32(lreWayBillExcelJSONobj[0].CustStateCode);
                                    // The inner test is the same as SubTypeCode being 8 or 9. When
                                    // IsEXPDeliveryNoteV also returns true, the destination state
                                    // is replaced by the actual one worked out just above.
                                    if (lreWayBillExcelJSONobj[0].TransactionTypeCode == 1 || lreWayBillExcelJSONobj[0].TransactionTypeCode == 3)
                                        if (lreWayBillExcelJSONobj[0].SubTypeCode - 1 == 7 || lreWayBillExcelJSONobj[0].SubTypeCode - 1 == 8)
                                        {
                                            if (IsEXPDeliveryNoteV(iCompId, lreWayBillExcelJSONobj[0].VType))
                                                lstBillList[i].toStateCode = lstBillList[i].actualToStateCode;
                                        }
                                }
                                else
                                {
                                    lstBillList[i].toPincode = string.IsNullOrWhiteSpace(lreWayBillExcelJSONobj[0].CustPIN) ? 0 : Convert.ToInt32(lreWayBillExcelJSONobj[0].CustPIN);
                                    lstBillList[i].toStateCode = Convert.ToInt32(lreWayBillExcelJSONobj[0].CustStateCode);
                                    if (lreWayBillExcelJSONobj[0].TransactionTypeCode == 1)
                                        lstBillList[i].actualToStateCode = Convert.ToInt32(lreWayBillExcelJSONobj[0].VouPlaceofSupplyCode);
                                    else
                                        lstBillList[i].actualToStateCode = Convert.ToInt32(lreWayBillExcelJSONobj[0].ActualCustStateCode);
                                }
                                break;

                            case 2:
                                lstBillList[i].fromGstin = lreWayBillExcelJSONobj[0].CustGSTIN;
                                lstBillList[i].fromTrdName = lreWayBillExcelJSONobj[0].CustName;
                                lstBillList[i].fromAddr1 = objBLgen.RemoveSpecialCharsfromAddress(lreWayBillExcelJSONobj[0].CustAddress1);
                                lstBillList[i].fromAddr2 = objBLgen.RemoveSpecialCharsfromAddress(lreWayBillExcelJSONobj[0].CustAddress2);
                                lstBillList[i].fromPlace = lreWayBillExcelJSONobj[0].CustCity;
                                // For "IMP" rows the from state code is fixed at 99, while the
                                // actual from state comes from the customer's state code.
                                if (lreWayBillExcelJSONobj[0].sBType == "IMP")
                                {
                                    lstBillList[i].fromPincode = string.IsNullOrWhiteSpace(lreWayBillExcelJSONobj[0].CustPIN) ? 0 : Convert.ToInt32(lreWayBillExcelJSONobj[0].CustPIN);
                                    lstBillList[i].fromStateCode = 99;
                                    lstBillList[i].actualFromStateCode = Convert.ToInt32(lreWayBillExcelJSONobj[0].CustStateCode);
                                }
                                else
                                {
                                    lstBillList[i].fromPincode = string.IsNullOrWhiteSpace(lreWayBillExcelJSONobj[0].CustPIN) ? 0 : Convert.ToInt32(lreWayBillExcelJSONobj[0].CustPIN);
                                    lstBillList[i].fromStateCode = Convert.ToInt32(lreWayBillExcelJSONobj[0].CustVenStateCode);
                                    lstBillList[i].actualFromStateCode = Convert.ToInt32(lreWayBillExcelJSONobj[0].CustVenStateCode);
                                }
                                lstBillList[i].toGstin = lreWayBillExcelJSONobj[0].PrefGSTIN;
                                lstBillList[i].toTrdName = lreWayBillExcelJSONobj[0].PrefCompName;
                                lstBillList[i].toAddr1 = objBLgen.RemoveSpecialCharsfromAddress(lreWayBillExcelJSONobj[0].PrefAddress1);
                                lstBillList[i].toAddr2 = objBLgen.RemoveSpecialCharsfromAddress(lreWayBillExcelJSONobj[0].PrefAddress2);
                                lstBillList[i].toPlace = lreWayBillExcelJSONobj[0].PrefCity;
                                lstBillList[i].toPincode = string.IsNullOrWhiteSpace(lreWayBillExcelJSONobj[0].PrefPIN) ? 0 : Convert.ToInt32(lreWayBillExcelJSONobj[0].PrefPIN);
                                // In code 2 both destination state codes come from the voucher
                                // place of supply, not from the company's state.
                                lstBillList[i].toStateCode = Convert.ToInt32(lreWayBillExcelJSONobj[0].VouPlaceofSupplyCode);
                                lstBillList[i].actualToStateCode = Convert.ToInt32(lreWayBillExcelJSONobj[0].VouPlaceofSupplyCode);
                                break;

                            case 3:

                                lstBillList[i].fromGstin = lreWayBillExcelJSONobj[0].CustGSTIN;
                                lstBillList[i].fromTrdName = lreWayBillExcelJSONobj[0].CustName;
                                lstBillList[i].fromAddr1 = objBLgen.RemoveSpecialCharsfromAddress(lreWayBillExcelJSONobj[0].CustAddress1);
                                lstBillList[i].fromAddr2 = objBLgen.RemoveSpecialCharsfromAddress(lreWayBillExcelJSONobj[0].CustAddress2);
                                lstBillList[i].fromPlace = lreWayBillExcelJSONobj[0].CustCity;
                                lstBillList[i].fromPincode = string.IsNullOrWhiteSpace(lreWayBillExcelJSONobj[0].CustPIN) ? 0 : Convert.ToInt32(lreWayBillExcelJSONobj[0].CustPIN);
                                lstBillList[i].fromStateCode = Convert.ToInt32(lreWayBillExcelJSONobj[0].CustStateCode);
                                // As in code 1, transaction type 1 reuses the stated state code
                                // and other types use the Actual field.
                                if (lreWayBillExcelJSONobj[0].TransactionTypeCode == 1)
                                    lstBillList[i].actualFromStateCode = Convert.ToInt32(lreWayBillExcelJSONobj[0].CustStateCode);
                                else
                                    lstBillList[i].actualFromStateCode = Convert.ToInt32(lreWayBillExcelJSONobj[0].ActualCustStateCode);

                                lstBillList[i].toGstin = lreWayBillExcelJSONobj[0].PrefGSTIN;
                                lstBillList[i].toTrdName = lreWayBillExcelJSONobj[0].PrefCompName;
                                lstBillList[i].toAddr1 = objBLgen.RemoveSpecialCharsfromAddress(lreWayBillExcelJSONobj[0].PrefAddress1);
                                lstBillList[i].toAddr2 = objBLgen.RemoveSpecialCharsfromAddress(lreWayBillExcelJSONobj[0].PrefAddress2);
                                lstBillList[i].toPlace = lreWayBillExcelJSONobj[0].PrefCity;
                                lstBillList[i].toPincode = string.IsNullOrWhiteSpace(lreWayBillExcelJSONobj[0].PrefPIN) ? 0 : Convert.ToInt32(lreWayBillExcelJSONobj[0].PrefPIN);
                                lstBillList[i].toStateCode = Convert.ToInt32(lreWayBillExcelJSONobj[0].PrefStateCode);
                                if (lreWayBillExcelJSONobj[0].TransactionTypeCode == 1)
                                    lstBillList[i].actualToStateCode = Convert.ToInt32(lreWayBillExcelJSONobj[0].PrefStateCode);
                                else
                                    lstBillList[i].actualToStateCode = Convert.ToInt32(lreWayBillExcelJSONobj[0].ActualPrefStateCode);
                                break;

                            case 4:

                                lstBillList[i].fromGstin = lreWayBillExcelJSONobj[0].PrefGSTIN;
                                lstBillList[i].fromTrdName = lreWayBillExcelJSONobj[0].PrefCompName;
                                lstBillList[i].fromAddr1 = objBLgen.RemoveSpecialCharsfromAddress(lreWayBillExcelJSONobj[0].PrefAddress1);
                                lstBillList[i].fromAddr2 = objBLgen.RemoveSpecialCharsfromAddress(lreWayBillExcelJSONobj[0].PrefAddress2);
                                lstBillList[i].fromPlace = lreWayBillExcelJSONobj[0].PrefCity;
                                lstBillList[i].fromPincode = string.IsNullOrWhiteSpace(lreWayBillExcelJSONobj[0].PrefPIN) ? 0 : Convert.ToInt32(lreWayBillExcelJSONobj[0].PrefPIN);
                                lstBillList[i].fromStateCode = Convert.ToInt32(lreWayBillExcelJSONobj[0].PrefStateCode);
                                lstBillList[i].actualFromStateCode = Convert.ToInt32(lreWayBillExcelJSONobj[0].PrefStateCode);
                                lstBillList[i].toGstin = lreWayBillExcelJSONobj[0].CustGSTIN;
                                lstBillList[i].toTrdName = lreWayBillExcelJSONobj[0].CustName;
                                lstBillList[i].toAddr1 = objBLgen.RemoveSpecialCharsfromAddress(lreWayBillExcelJSONobj[0].CustAddress1);
                                lstBillList[i].toAddr2 = objBLgen.RemoveSpecialCharsfromAddress(lreWayBillExcelJSONobj[0].CustAddress2);
                                lstBillList[i].toPlace = lreWayBillExcelJSONobj[0].CustCity;
                                lstBillList[i].toPincode = string.IsNullOrWhiteSpace(lreWayBillExcelJSONobj[0].CustPIN) ? 0 : Convert.ToInt32(lreWayBillExcelJSONobj[0].CustPIN);
                                // Code 4 sends the customer's vendor state as the stated
                                // destination and the place of supply as the actual destination.
                                lstBillList[i].toStateCode = Convert.ToInt32(lreWayBillExcelJSONobj[0].CustVenStateCode);
                                lstBillList[i].actualToStateCode = Convert.ToInt32(lreWayBillExcelJSONobj[0].VouPlaceofSupplyCode);
                                break;
                        }

                        // Removes this invoice's rows from the working list, so later rows of the
                        // same invoice fall through the Count check instead of producing a
                        // duplicate bill.
                        var lstsearch = lstEWayBillDataTemp.Where(x => x.InvNo == eWayBillExcelJSON.InvNo && x.VType == eWayBillExcelJSON.VType).ToList();
                        lstEWayBillDataTemp = lstEWayBillDataTemp.Except(lstsearch).ToList();

                        i = i + 1;
                    }
                }

                var objTaxTrans = new EWaybill_Data();
                // The payload version is a fixed string written into every output.
                objTaxTrans.version = "1.0.0219";
                objTaxTrans.billLists = lstBillList;

                // sError is cleared first, so an error left by GetTypeOfVoucher is neither logged
                // nor mistaken for a schema error.
                sError = string.Empty;
                var schemaResponse = cTalroFen.ValidateEWaybillSchema(objTaxTrans, ref sError);
                // The JSON is kept even when validation fails, so callers must check sError and
                // not only the return value.
                json = schemaResponse.json;

                if (!schemaResponse.result)
                {
                    // The log path is passed back only when running inside a hosted web
                    // application domain, where AppDomainAppId is set.
                    if (System.Web.HttpRuntime.AppDomainAppId != null)
                    {
                        sSchemaLogPath = schemaResponse.logfilepath;
                    }
                    if (!string.IsNullOrEmpty(sError))
                    {
                        SetLog.Log("TalroFen", "[GenerateEWayBillJSON] Validate EWaybill Schema Error : " + sError);
                    }
                    // After a failed validation the detailed message goes to the log and the
                    // caller gets a fixed message instead.
                    sError = "EWaybill schema validation failed.Clear the log to generate JSON.";
                }

                return json;
            }
            catch (Exception ex)
            {
                // Any exception is only logged with its message, and null is returned. sError is
                // left as it was at the moment of failure.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLEWaybill] GenerateEWayBillJSON : " + ex.Message);
                return null;
            }
        }
    }
}

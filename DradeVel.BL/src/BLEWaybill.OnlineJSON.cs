/*
 * Builds the request JSON for generating an e-way bill online, starting from flat rows where
 * several rows can belong to one invoice. GenerateEWayBillOnlineJSON first normalizes the rows in
 * place. It then takes each distinct pair of invoice number and voucher type, totals that
 * invoice's taxes and merges matching lines into an item list. It maps the company and customer
 * details onto the from and to sides, using the voucher type code returned by objBLgen. The
 * BillList entries built this way are copied onto one EWaybill_OnlineData object, which is either
 * handed to SchemaValidator or serialized directly with Json.NET. Problems are reported through
 * the ref strings, and any exception makes the method return null.
 */
using Newtonsoft.Json;
using DradeVel.DataStructs;
using TelsaRix.Schema;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Web;
using FConvert = Focus.Common.DataStructs.FConvert;
using TelsaRix.Schema.Models.EWaybill;
namespace DradeVel.BL
{
    public partial class BLEWaybill
    {
        

        #region -------------------------Public List & Other Methods-------------------------

        /// <summary>
        /// Returns the JSON text, or null if anything throws. With bBulkReport, the per-invoice
        /// footer values on the rows replace the dOtherCharges and dCessNonAdvolValue arguments.
        /// Otherwise the passed values are used for every invoice. bProductName blanks product
        /// names and codes, and Online enables the transport-mode blanking described further down.
        /// sError may be written by the voucher-type lookup and by schema validation.
        /// sSchemaLogPath is written only when validation fails in a web process.
        /// </summary>
        public string GenerateEWayBillOnlineJSON(int iCompId, bool bBulkReport, List<EWayBillExcelJSON> lstEWayBillDataTemp, bool bPurchase, bool bProductName, bool Online, ref string sError, ref string sSchemaLogPath, bool bSchemaValidate = false, decimal dOtherCharges = 0.00M, decimal dCessNonAdvolValue = 0.00M)
        {
            // Everything runs inside this try, so a null date or address, or PIN text that
            // Convert.ToInt32 cannot parse, ends in the catch below with a null return rather than
            // a partial result.
            try
            {
                string sSiginedJSON = string.Empty;
                // The validator is created up front but is only used when bSchemaValidate is true.
                SchemaValidator Val = new SchemaValidator();
                // These ForEach calls change the caller's row objects directly, so the caller sees
                // the slash-separated dates afterwards. A row with a null InvDate or TransDate
                // throws here.
                lstEWayBillDataTemp.ForEach(x => x.InvDate = x.InvDate.Replace("-", "/"));
                lstEWayBillDataTemp.ForEach(x => x.TransDate = x.TransDate.Replace("-", "/"));
                // Only non-empty vehicle numbers are upper-cased, which keeps ToUpper from running
                // on null.
                lstEWayBillDataTemp.Where(x => !string.IsNullOrEmpty(x.VehicleNo)).ToList().ForEach(x => x.VehicleNo = x.VehicleNo.ToUpper());
                // Each row goes through this chain once, so a row is remapped at most one time. A
                // code of 5 becomes 1. A code of 6 becomes 4 but keeps its vehicleType, because
                // the branch for 4 was already passed over for that row.
                lstEWayBillDataTemp.ForEach(x =>
                {
                    if (x.TransModeCode == 5)
                    { 
                        x.TransModeCode = 1;
                    }
                    else if (x.TransModeCode == 4)
                    {
                        // The null vehicleType passes through the grouping unchanged, since
                        // Convert.ToString on a string returns it as is. When no schema validation
                        // is requested, the serializer then leaves the property out of the JSON.
                        x.vehicleType = null;
                    }
                    else if (x.TransModeCode == 6)
                    {
                        x.TransModeCode = 4;
                    }
                });

                List<EWayBillExcelJSON> lstEWayBillData = lstEWayBillDataTemp;
                // Holds one bill per invoice that gets processed. rowNo always equals the number
                // of bills added so far, so lstbilllst[rowNo] in the switch refers to the bill
                // just added.
                List<BillList> lstbilllst = new List<BillList>();
                int rowNo = 0;
                // The foreach walks the list object that the variable pointed to when the loop
                // began. Reassigning the variable further down does not disturb the enumeration,
                // while the Where inside the loop reads the shrinking list.
                foreach (EWayBillExcelJSON item in lstEWayBillDataTemp)
                {
                    // This lookup is how duplicate invoices are skipped. Suppose the rows are A1,
                    // A2 (invoice A) and B1. At A1 the query collects A1 and A2, and both are
                    // removed once the bill is built. At A2 the query then finds nothing and the
                    // row is skipped, and B1 is processed normally. The same InvNo under a
                    // different VType counts as a separate bill.
                    List<EWayBillExcelJSON> lstproduct = lstEWayBillDataTemp.Where(x => x.InvNo == item.InvNo && x.VType == item.VType).ToList();
                    if (lstproduct.Count > 0)
                    {
                        // The header totals are summed over the raw rows before they are merged,
                        // so they do not depend on how the grouping combines lines.
                        decimal dTotVal = lstproduct.Sum(x => x.TaxableValue);
                        decimal dCgstAmt = lstproduct.Sum(x => x.CGSTAmount);
                        decimal dSgstAmt = lstproduct.Sum(x => x.SGSTAmount);
                        decimal dIgstAmt = lstproduct.Sum(x => x.IGSTAmount);
                        decimal dCessAmt = lstproduct.Sum(x => x.CessAmount);
                        List<ItemList> liItemList = new List<ItemList>();
                        int ItemNo = 0;
                        // In bulk mode the charges come from each invoice's own rows, not from the
                        // method arguments.
                        if (bBulkReport == true)
                        {
                            decimal dRoundOffVal = 0.00M;
                            decimal dOtherChargesVal = 0.00M;
                            decimal dDiscountVal = 0.00M;
                            decimal ddCessNonAdvol = 0.00M;
                            decimal ddStateCess = 0.00M;
                            decimal ddStateCessNonAdvolAmt = 0.00M;

                            // A footer flag of 1 means the first row's value stands for the whole
                            // invoice. Without the flag, other charges, cess non-advol, state cess
                            // and state cess non-advol are summed over all rows, while round-off
                            // and discount stay at zero.
                            if (lstproduct[0].bFooterRoundOff == 1)
                            {
                                dRoundOffVal = lstproduct[0].RoundOff;
                            }
                            if (lstproduct[0].bFooterOthChg == 1)
                            {                                
                                dOtherChargesVal = lstproduct[0].OtherCharges;
                            }
                            else
                            {
                                dOtherChargesVal=lstproduct.Sum(x => x.OtherCharges);
                            }
                            if (lstproduct[0].bFooterDiscount == 1)
                            {
                                dDiscountVal = lstproduct[0].Discount;
                            }
                            if (lstproduct[0].bFooterCesNonAdVal == 1)
                            {
                                ddCessNonAdvol = lstproduct[0].CesNonAdVal;
                            }
                            else
                            {
                                ddCessNonAdvol = lstproduct.Sum(x => x.CesNonAdVal);
                            }
                            if (lstproduct[0].bFooterStateCes == 1)
                            {
                                ddStateCess = lstproduct[0].StateCesAmt;
                            }
                            else
                            {
                                ddStateCess = lstproduct.Sum(x => x.StateCesAmt);
                            }
                            if (lstproduct[0].bFooterStateCesNonAdvlAmt == 1)
                            {
                                ddStateCessNonAdvolAmt = lstproduct[0].StateCesNonAdvlAmt;
                            }
                            else
                            {
                                ddStateCessNonAdvolAmt = lstproduct.Sum(x => x.StateCesNonAdvlAmt);
                            }
                            // Worked example: flagged other charges of 50 on the first row, state
                            // cess rows of 10 and 8, no state non-advol, round-off 0.40 and
                            // discount 0 give 50 + 18 + 0 + 0.40 + 0 = 68.40. This overwrites the
                            // parameters, so the value carries over to the totals and to
                            // otherValue further down.
                            dOtherCharges = dOtherChargesVal + ddStateCess + ddStateCessNonAdvolAmt + dRoundOffVal + dDiscountVal;
                            dCessNonAdvolValue = ddCessNonAdvol;
                        }
                        // Rows with identical header, product, HSN, unit and rate values are
                        // merged into one line, with quantity, values and tax amounts summed. For
                        // example, two rows of the same product with quantities 2 and 3 become one
                        // line with quantity 5. Fields outside the key that are not summed, such
                        // as the footer flags and round-off, are left at their defaults on the
                        // merged rows. The Replace calls on the addresses strip CR and LF, and
                        // they throw if an address is null.
                        lstproduct = lstproduct.GroupBy(x => new
                        {
                            x.sBType
                            ,
                            x.ExportType
                            ,
                            x.VType
                            ,
                            x.VName
                            ,
                            x.PrefGSTIN
                           ,
                            x.SupplyTypeAbbr
                           ,
                            x.SupplyType
                            ,
                            x.SubTypeCode
                            ,
                            x.SubType
                            ,
                            x.SubSupplyDescription
                            ,
                            x.DocTypeAbbr
                            ,
                            x.DocType
                            ,
                            x.TransactionType
                            ,
                            x.TransactionTypeCode
                            ,
                            x.InvNo
                            ,
                            x.InvDate
                            ,
                            x.PrefCompName
                            ,
                            x.PrefAddress1
                            ,
                            x.PrefAddress2
                            ,
                            x.PrefCity
                            ,
                            x.PrefPIN
                            ,
                            x.PrefStateCode
                            ,
                           x.PrefStateName
                            ,
                            x.ActualPrefStateCode
                            ,
                           x.ActualPrefStateName
                            ,
                            x.CustGSTIN
                            ,                      
                            x.CustName
                            ,
                            x.CustAddress1
                            ,
                            x.CustAddress2
                            ,
                            x.CustCity
                            ,
                            x.CustPIN
                            ,
                            x.CustStateCode
                            ,
                           x.CustState
                            ,
                            x.ActualCustStateCode
                            ,
                           x.ActualCustState
                            ,
                            x.CustVenStateCode
                            ,
                            x.CustVenState
                            ,
                            x.TransModeCode
                            ,
                            x.TransMode
                            ,
                            x.ApproxKM
                            ,
                            x.TransName
                            ,
                            x.TransId
                            ,
                            x.TransDocNo
                            ,
                            x.TransDate
                            ,
                            x.VehicleNo,
                            x.vehicleType,
                            x.VouPlaceofSupplyCode,
                            x.Product
                            ,
                            x.ProductCode
                            ,
                            x.HSN
                            ,
                            x.Units
                            ,
                            x.IGST
                            ,
                            x.CGST
                            ,
                            x.SGST
                            ,
                            x.Cess
                        }).Select(y => new EWayBillExcelJSON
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
                            ActualCustStateCode = Convert.ToInt32(y.Key.ActualCustStateCode),
                            ActualCustState = Convert.ToString(y.Key.ActualCustState),
                            CustVenStateCode = Convert.ToInt32(y.Key.CustVenStateCode),
                            CustVenState = Convert.ToString(y.Key.CustVenState),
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

                        // Builds the item list for this invoice, in the order the groups come out
                        // of the grouping.
                        foreach (EWayBillExcelJSON objh in lstproduct)
                        {
                            if (bProductName)
                            {
                                objh.Product = "";
                                objh.ProductCode = "";
                            }
                            // A rate between 0.12 and 0.13 in either column sets both CGST and
                            // SGST to 0.125. Plain two-place rounding cannot keep that value:
                            // Math.Round(0.125M, 2) uses banker's rounding and gives 0.12.
                            if ((objh.CGST >= 0.12M && objh.CGST <= 0.13M) || (objh.SGST >= 0.12M && objh.SGST <= 0.13M))
                            {
                                objh.CGST = 0.125M;
                                objh.SGST = 0.125M;
                            }
                            else
                            {
                                // All other rates are kept to two decimals, so for example 0.0900
                                // becomes 0.09.
                                objh.CGST = Math.Round(objh.CGST, 2);
                                objh.SGST = Math.Round(objh.SGST, 2);
                            }

                            // Item numbers start at 1 and restart for each invoice, because ItemNo
                            // is declared inside the per-invoice block.
                            ItemNo = ItemNo + 1;
                            // A unit longer than three characters is cut to its first three, so
                            // "PCS1" becomes "PCS" and "NOS" stays as it is. A blank HSN or unit
                            // becomes an empty string.
                            liItemList.Add(new ItemList
                            {
                                itemNo = ItemNo,
                                productName = objh.Product,
                                productDesc = objh.Product,
                                hsnCode = string.IsNullOrWhiteSpace(objh.HSN) ? "" : Convert.ToString(objh.HSN),
                                quantity = objh.Quantity,
                                qtyUnit = string.IsNullOrWhiteSpace(objh.Units) ? "" : (objh.Units.Length > 3 ? Convert.ToString(objh.Units).Substring(0, 3) : Convert.ToString(objh.Units)),
                                taxableAmount = Math.Round(objh.TaxableValue, 2),
                                cgstRate = objh.CGST,
                                sgstRate = objh.SGST,
                                igstRate = Math.Round(objh.IGST, 2),
                                cessRate = Math.Round(objh.Cess, 2)
                            });
                        }

                        // The voucher type code picks which party is the sender in the switch
                        // below. A result of zero or less adds no bill and leaves the rows in
                        // place, so each later row of the same invoice repeats this lookup and
                        // gets the same result.
                        int TypeOfVoucher = objBLgen.GetTypeOfVoucher(item.VType, ref sError);
                        if (TypeOfVoucher > 0)
                        {
                            string VehicleNo = lstproduct[0].VehicleNo;
                            string vTransMode = lstproduct[0].TransModeCode.ToString();
                            string TransporterId = lstproduct[0].TransId;
                            // For online generation, a bill with no vehicle number but a
                            // transporter ID has transport mode "1" blanked and its transport
                            // document number cleared.
                            if (Online == true)
                            {
                                if (string.IsNullOrWhiteSpace(VehicleNo))
                                {
                                    if (!string.IsNullOrWhiteSpace(TransporterId))
                                    {
                                        if (vTransMode == "1")
                                        {
                                            vTransMode = "";
                                            // The merged row itself is cleared, and this happens
                                            // before the BillList is built from it, so the bill
                                            // carries the blank value. Moving this after the Add
                                            // would send the old number.
                                            lstproduct[0].TransDocNo = "";
                                        }
                                    }
                                }
                            }
                            // Header fields come from the first merged row. Worked example:
                            // taxable 1000, CGST 90, SGST 90, no IGST or cess, other charges 68.40
                            // and non-advol 0 give totInvValue = 1248.40, each part rounded to two
                            // places.
                            lstbilllst.Add(new BillList
                            {
                                userGstin = lstproduct[0].PrefGSTIN,
                                supplyType = lstproduct[0].SupplyTypeAbbr,
                                subSupplyType = Convert.ToInt32(lstproduct[0].SubTypeCode).ToString(),
                                subSupplyDesc = lstproduct[0].SubSupplyDescription,
                                docType = lstproduct[0].DocTypeAbbr,
                                transType = lstproduct[0].TransactionTypeCode,
                                docNo = lstproduct[0].InvNo,
                                docDate = lstproduct[0].InvDate,
                                transMode = vTransMode,
                                transporterName = lstproduct[0].TransName,
                                transporterId = lstproduct[0].TransId,
                                transDocNo = lstproduct[0].TransDocNo,
                                transDocDate = lstproduct[0].TransDate,
                                vehicleNo = lstproduct[0].VehicleNo,
                                transDistance = lstproduct[0].ApproxKM,
                                vehicleType = lstproduct[0].vehicleType,
                                mainHsnCode = string.IsNullOrWhiteSpace(lstproduct[0].HSN) ? "" : Convert.ToString(lstproduct[0].HSN),
                                totalValue = Math.Round(dTotVal, 2),
                                TotNonAdvolVal = Math.Round(dCessNonAdvolValue, 2),
                                OthValue = Math.Round(dOtherCharges, 2),
                                totInvValue = Math.Round((dTotVal + dCgstAmt + dSgstAmt + dIgstAmt + dCessAmt + dOtherCharges + dCessNonAdvolValue), 2),
                                cgstValue = Math.Round(dCgstAmt, 2),
                                sgstValue = Math.Round(dSgstAmt, 2),
                                igstValue = Math.Round(dIgstAmt, 2),
                                cessValue = Math.Round(dCessAmt, 2),
                                itemList = liItemList
                            });
                            // The voucher type decides direction. Types 1 and 4 send from the
                            // company to the customer, and types 2 and 3 send from the customer to
                            // the company. Any other positive type keeps the bill, but its from
                            // and to fields stay at their defaults.
                            switch (TypeOfVoucher)
                            {
                                // Company as sender: the from side uses the company (Pref)
                                // details, and the to side uses the customer.
                                case 1:
                                    lstbilllst[rowNo].fromGstin = lstproduct[0].PrefGSTIN;
                                    lstbilllst[rowNo].fromTrdName = lstproduct[0].PrefCompName;
                                    lstbilllst[rowNo].fromAddr1 = objBLgen.RemoveSpecialCharsfromAddress(lstproduct[0].PrefAddress1);
                                    lstbilllst[rowNo].fromAddr2 = objBLgen.RemoveSpecialCharsfromAddress(lstproduct[0].PrefAddress2);
                                    lstbilllst[rowNo].fromPlace = lstproduct[0].PrefCity;
                                    lstbilllst[rowNo].fromPincode = string.IsNullOrWhiteSpace(lstproduct[0].PrefPIN) ? 0 : Convert.ToInt32(lstproduct[0].PrefPIN);
                                    lstbilllst[rowNo].fromStateCode = Convert.ToInt32(lstproduct[0].PrefStateCode);
                                    
                                    //THIS IS FOR  WITHOUT E INVOICE // BRANCH SALES or BILL TO SHIP.
                                    if (lstproduct[0].TransactionTypeCode == 1)
                                    {
                                        // For transaction type 1 the actual origin state equals
                                        // the company's state. Other types take the separately
                                        // stored actual company state.
                                        lstbilllst[rowNo].actualFromStateCode = Convert.ToInt32(lstproduct[0].PrefStateCode);
                                    }
                                    else
                                    {
                                        lstbilllst[rowNo].actualFromStateCode = Convert.ToInt32(lstproduct[0].ActualPrefStateCode);
                                    }

                                    lstbilllst[rowNo].toGstin = lstproduct[0].CustGSTIN;
                                    lstbilllst[rowNo].toTrdName = lstproduct[0].CustName;
                                    lstbilllst[rowNo].toAddr1 = objBLgen.RemoveSpecialCharsfromAddress(lstproduct[0].CustAddress1);
                                    lstbilllst[rowNo].toAddr2 = objBLgen.RemoveSpecialCharsfromAddress(lstproduct[0].CustAddress2);
                                    lstbilllst[rowNo].toPlace = lstproduct[0].CustCity;
                                    // Export bills use the voucher's place of supply as the
                                    // destination state code. The actual destination follows the
                                    // transaction type.
                                    if (lstproduct[0].sBType == "EXP")
                                    {
                                        lstbilllst[rowNo].toPincode = string.IsNullOrWhiteSpace(lstproduct[0].CustPIN) ? 0 : Convert.ToInt32(lstproduct[0].CustPIN);

                                        lstbilllst[rowNo].toStateCode = Convert.ToInt32(lstproduct[0].VouPlaceofSupplyCode);

                                        //THIS IS FOR E INVOICE WITH DN-WRONG TO/SHIP IT IS PICK USER WRONG SELECTED STATE.
                                        if (lstproduct[0].TransactionTypeCode == 2 || lstproduct[0].TransactionTypeCode == 4)
                                        {
                                            // Transaction types 2 and 4 take the stored actual
                                            // customer state. All other types use the customer
                                            // state code.
                                            lstbilllst[rowNo].actualToStateCode = Convert.ToInt32(lstproduct[0].ActualCustStateCode);
                                        }
                                        else
                                        {
                                            lstbilllst[rowNo].actualToStateCode = Convert.ToInt32(lstproduct[0].CustStateCode);
                                        }

                                        //EXPORT BRANCH SALES InvSubType == Document Through Other State //Delivery Note //Delivery Note For Job Work 
                                        if (lstproduct[0].TransactionTypeCode == 1 || lstproduct[0].TransactionTypeCode == 3)
                                        {                                            
                                            // SubTypeCode - 1 equal to 7 or 8 means SubTypeCode 8
                                            // or 9. For example, 9 - 1 = 8 matches.
                                            if (lstproduct[0].SubTypeCode - 1 == 7 || lstproduct[0].SubTypeCode - 1 == 8)
                                            {
                                                // When the company and voucher type pass
                                                // IsEXPDeliveryNoteV, the destination state is
                                                // replaced with the actual destination chosen just
                                                // above. Because of that, this check must stay after
                                                // that assignment.
                                                if (IsEXPDeliveryNoteV(iCompId, lstproduct[0].VType)) //DN for Bl=JD with TO=Branch in EXPORT
                                                {
                                                    lstbilllst[rowNo].toStateCode = lstbilllst[rowNo].actualToStateCode;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Non-export bills use the customer's state code as the
                                        // destination. The actual destination depends on the
                                        // transaction type.
                                        lstbilllst[rowNo].toPincode = string.IsNullOrWhiteSpace(lstproduct[0].CustPIN) ? 0 : Convert.ToInt32(lstproduct[0].CustPIN);
                                        lstbilllst[rowNo].toStateCode = Convert.ToInt32(lstproduct[0].CustStateCode);

                                        //THIS IS FOR  WITHOUT E INVOICE // BRANCH SALES or BILL TO SHIP.                                        
                                        if (lstproduct[0].TransactionTypeCode == 1)
                                        {
                                            // For transaction type 1 the actual destination is the
                                            // voucher's place of supply, not a customer state
                                            // field.
                                            lstbilllst[rowNo].actualToStateCode = Convert.ToInt32(lstproduct[0].VouPlaceofSupplyCode);
                                        }
                                        else
                                        {
                                            lstbilllst[rowNo].actualToStateCode = Convert.ToInt32(lstproduct[0].ActualCustStateCode);
                                        }
                                    }
                                    break;

                                // Customer as sender: the from side is filled from the customer
                                // fields, and the company is the receiver.
                                case 2:
                                    lstbilllst[rowNo].fromGstin = lstproduct[0].CustGSTIN;
                                    lstbilllst[rowNo].fromTrdName = lstproduct[0].CustName;
                                    lstbilllst[rowNo].fromAddr1 = objBLgen.RemoveSpecialCharsfromAddress(lstproduct[0].CustAddress1);
                                    lstbilllst[rowNo].fromAddr2 = objBLgen.RemoveSpecialCharsfromAddress(lstproduct[0].CustAddress2);
                                    lstbilllst[rowNo].fromPlace = lstproduct[0].CustCity;
                                    if (lstproduct[0].sBType == "IMP")
                                    {
                                        lstbilllst[rowNo].fromPincode = string.IsNullOrWhiteSpace(lstproduct[0].CustPIN) ? 0 : Convert.ToInt32(lstproduct[0].CustPIN);
                                        // Imports get a fixed from-state code of 99, while the
                                        // actual origin keeps the customer's state code.
                                        // Non-imports use CustVenStateCode for both.
                                        lstbilllst[rowNo].fromStateCode = 99;
                                        lstbilllst[rowNo].actualFromStateCode = Convert.ToInt32(lstproduct[0].CustStateCode);
                                    }
                                    else
                                    {
                                        lstbilllst[rowNo].fromPincode = string.IsNullOrWhiteSpace(lstproduct[0].CustPIN) ? 0 : Convert.ToInt32(lstproduct[0].CustPIN);
                                        lstbilllst[rowNo].fromStateCode = Convert.ToInt32(lstproduct[0].CustVenStateCode);
                                        lstbilllst[rowNo].actualFromStateCode = Convert.ToInt32(lstproduct[0].CustVenStateCode);
                                    }

                                    lstbilllst[rowNo].toGstin = lstproduct[0].PrefGSTIN;
                                    lstbilllst[rowNo].toTrdName = lstproduct[0].PrefCompName;
                                    lstbilllst[rowNo].toAddr1 = objBLgen.RemoveSpecialCharsfromAddress(lstproduct[0].PrefAddress1);
                                    lstbilllst[rowNo].toAddr2 = objBLgen.RemoveSpecialCharsfromAddress(lstproduct[0].PrefAddress2);
                                    lstbilllst[rowNo].toPlace = lstproduct[0].PrefCity;
                                    lstbilllst[rowNo].toPincode = string.IsNullOrWhiteSpace(lstproduct[0].PrefPIN) ? 0 : Convert.ToInt32(lstproduct[0].PrefPIN);
                                    // Both destination state codes come from the voucher's place
                                    // of supply, not from the company's state fields.
                                    lstbilllst[rowNo].toStateCode = Convert.ToInt32(lstproduct[0].VouPlaceofSupplyCode);
                                    lstbilllst[rowNo].actualToStateCode = Convert.ToInt32(lstproduct[0].VouPlaceofSupplyCode);
                                    break;

                                // Customer as sender again, but here the state codes come from the
                                // customer and company state fields.
                                case 3:
                                    lstbilllst[rowNo].fromGstin = lstproduct[0].CustGSTIN;
                                    lstbilllst[rowNo].fromTrdName = lstproduct[0].CustName;
                                    lstbilllst[rowNo].fromAddr1 = objBLgen.RemoveSpecialCharsfromAddress(lstproduct[0].CustAddress1);
                                    lstbilllst[rowNo].fromAddr2 = objBLgen.RemoveSpecialCharsfromAddress(lstproduct[0].CustAddress2);
                                    lstbilllst[rowNo].fromPlace = lstproduct[0].CustCity;
                                    lstbilllst[rowNo].fromPincode = string.IsNullOrWhiteSpace(lstproduct[0].CustPIN) ? 0 : Convert.ToInt32(lstproduct[0].CustPIN);
                                    lstbilllst[rowNo].fromStateCode = Convert.ToInt32(lstproduct[0].CustStateCode);

                                    // For transaction type 1 the actual origin equals the customer
                                    // state. Other types use the stored actual customer state.
                                    if (lstproduct[0].TransactionTypeCode == 1)
                                    {
                                        lstbilllst[rowNo].actualFromStateCode = Convert.ToInt32(lstproduct[0].CustStateCode);
                                    }
                                    else
                                    {
                                        lstbilllst[rowNo].actualFromStateCode = Convert.ToInt32(lstproduct[0].ActualCustStateCode);
                                    }

                                    lstbilllst[rowNo].toGstin = lstproduct[0].PrefGSTIN;
                                    lstbilllst[rowNo].toTrdName = lstproduct[0].PrefCompName;
                                    lstbilllst[rowNo].toAddr1 = objBLgen.RemoveSpecialCharsfromAddress(lstproduct[0].PrefAddress1);
                                    lstbilllst[rowNo].toAddr2 = objBLgen.RemoveSpecialCharsfromAddress(lstproduct[0].PrefAddress2);
                                    lstbilllst[rowNo].toPlace = lstproduct[0].PrefCity;
                                    lstbilllst[rowNo].toPincode = string.IsNullOrWhiteSpace(lstproduct[0].PrefPIN) ? 0 : Convert.ToInt32(lstproduct[0].PrefPIN);
                                    lstbilllst[rowNo].toStateCode = Convert.ToInt32(lstproduct[0].PrefStateCode);
                                    // The same rule applies on the receiving side: type 1 repeats
                                    // the company state, and other types use the actual company
                                    // state.
                                    if (lstproduct[0].TransactionTypeCode == 1)
                                    {
                                        lstbilllst[rowNo].actualToStateCode = Convert.ToInt32(lstproduct[0].PrefStateCode);
                                    }
                                    else
                                    {
                                        lstbilllst[rowNo].actualToStateCode = Convert.ToInt32(lstproduct[0].ActualPrefStateCode);
                                    }

                                    break;

                                // Company as sender, with the actual origin always equal to the
                                // company's state code.
                                case 4:
                                    lstbilllst[rowNo].fromGstin = lstproduct[0].PrefGSTIN;
                                    lstbilllst[rowNo].fromTrdName = lstproduct[0].PrefCompName;
                                    lstbilllst[rowNo].fromAddr1 = objBLgen.RemoveSpecialCharsfromAddress(lstproduct[0].PrefAddress1);
                                    lstbilllst[rowNo].fromAddr2 = objBLgen.RemoveSpecialCharsfromAddress(lstproduct[0].PrefAddress2);
                                    lstbilllst[rowNo].fromPlace = lstproduct[0].PrefCity;
                                    lstbilllst[rowNo].fromPincode = string.IsNullOrWhiteSpace(lstproduct[0].PrefPIN) ? 0 : Convert.ToInt32(lstproduct[0].PrefPIN);
                                    lstbilllst[rowNo].fromStateCode = Convert.ToInt32(lstproduct[0].PrefStateCode);
                                    lstbilllst[rowNo].actualFromStateCode = Convert.ToInt32(lstproduct[0].PrefStateCode);

                                    lstbilllst[rowNo].toGstin = lstproduct[0].CustGSTIN;
                                    lstbilllst[rowNo].toTrdName = lstproduct[0].CustName;
                                    lstbilllst[rowNo].toAddr1 = objBLgen.RemoveSpecialCharsfromAddress(lstproduct[0].CustAddress1);
                                    lstbilllst[rowNo].toAddr2 = objBLgen.RemoveSpecialCharsfromAddress(lstproduct[0].CustAddress2);
                                    lstbilllst[rowNo].toPlace = lstproduct[0].CustCity;
                                    lstbilllst[rowNo].toPincode = string.IsNullOrWhiteSpace(lstproduct[0].CustPIN) ? 0 : Convert.ToInt32(lstproduct[0].CustPIN);
                                    // The destination state uses CustVenStateCode, while the
                                    // actual destination uses the voucher's place of supply.
                                    lstbilllst[rowNo].toStateCode = Convert.ToInt32(lstproduct[0].CustVenStateCode);
                                    lstbilllst[rowNo].actualToStateCode = Convert.ToInt32(lstproduct[0].VouPlaceofSupplyCode);
                                    break;
                            }
                            // Incremented only after a bill is added and filled, which keeps rowNo
                            // in step with lstbilllst.
                            rowNo = rowNo + 1;

                            //removing the processed EWayBillData
                            List<EWayBillExcelJSON> dr = lstEWayBillDataTemp.Where(x => x.InvNo == item.InvNo && x.VType == item.VType).ToList();
                            // Removes this invoice's rows from the working list, so later rows of
                            // the same invoice find nothing at the lookup above.
                            lstEWayBillDataTemp = lstEWayBillDataTemp.Except(dr).ToList();
                        }
                    }
                }

                bool YesEWBF = true;
                // A single output object is filled from the bills.
                EWaybill_OnlineData ewbf = new EWaybill_OnlineData();

                // Every pass assigns the same fields on that one object, so each bill overwrites
                // the previous one. The object that gets serialized reflects the last bill in
                // lstbilllst. When there are no bills it keeps its constructor defaults.
                foreach (BillList obj in lstbilllst)
                {
                    List<onlineItemList> liItemList = new List<onlineItemList>();
                    foreach (ItemList j in obj.itemList)
                    {
                        // Items are copied field by field into the online item type, with
                        // cessNonAdvol always set to zero.
                        liItemList.Add(new onlineItemList
                        {
                            itemNo = j.itemNo,
                            productName = j.productName,
                            productDesc = j.productDesc,
                            hsnCode = j.hsnCode,
                            quantity = j.quantity,
                            qtyUnit = j.qtyUnit,
                            taxableAmount = j.taxableAmount,
                            cgstRate = j.cgstRate,
                            sgstRate = j.sgstRate,
                            igstRate = j.igstRate,
                            cessRate = j.cessRate,
                            cessNonAdvol = 0.00M
                        });
                    }

                    ewbf.supplyType = obj.supplyType;
                    ewbf.subSupplyType = obj.subSupplyType;
                    // The sub-supply description is sent only when the sub-supply type is "8", and
                    // is empty otherwise.
                    ewbf.subSupplyDesc = obj.subSupplyType == "8" ? obj.subSupplyDesc : "";
                    ewbf.docType = obj.docType;
                    ewbf.docNo = obj.docNo;
                    ewbf.docDate = obj.docDate;
                    ewbf.fromGstin = obj.fromGstin;
                    ewbf.fromTrdName = obj.fromTrdName;
                    // The addresses were already passed through RemoveSpecialCharsfromAddress when
                    // the bill was filled. This applies it again to the stored values.
                    ewbf.fromAddr1 = objBLgen.RemoveSpecialCharsfromAddress(obj.fromAddr1);
                    ewbf.fromAddr2 = objBLgen.RemoveSpecialCharsfromAddress(obj.fromAddr2);
                    ewbf.fromPlace = obj.fromPlace;
                    ewbf.fromPincode = obj.fromPincode;
                    ewbf.actFromStateCode = obj.actualFromStateCode;
                    ewbf.fromStateCode = obj.fromStateCode;
                    ewbf.toGstin = obj.toGstin;
                    ewbf.toTrdName = obj.toTrdName;
                    ewbf.toAddr1 = objBLgen.RemoveSpecialCharsfromAddress(obj.toAddr1);
                    ewbf.toAddr2 = objBLgen.RemoveSpecialCharsfromAddress(obj.toAddr2);
                    ewbf.toPlace = obj.toPlace;
                    ewbf.toPincode = obj.toPincode;
                    ewbf.actToStateCode = obj.actualToStateCode;
                    ewbf.toStateCode = obj.toStateCode;
                    ewbf.totalValue = obj.totalValue;
                    ewbf.cgstValue = obj.cgstValue;
                    ewbf.sgstValue = obj.sgstValue;
                    ewbf.igstValue = obj.igstValue;
                    ewbf.cessValue = obj.cessValue;
                    ewbf.transactionType = obj.transType;
                    // Dispatch-from and ship-to parties are always sent as empty strings.
                    ewbf.dispatchFromGSTIN = "";
                    ewbf.dispatchFromTradeName = "";
                    ewbf.shipToGSTIN = "";
                    ewbf.shipToTradeName = "";
                    // otherValue comes from the dOtherCharges variable, not from the bill's
                    // rounded OthValue. It is the caller's value, or in bulk mode the value
                    // computed for the last invoice processed.
                    ewbf.otherValue = dOtherCharges;
                    // The header cessNonAdvolValue is fixed at zero, even though totInvValue above
                    // already includes dCessNonAdvolValue.
                    ewbf.cessNonAdvolValue = 0.00M;
                    ewbf.totInvValue = obj.totInvValue;
                    ewbf.transMode = obj.transMode;
                    ewbf.transDistance = obj.transDistance;
                    ewbf.transporterName = obj.transporterName;
                    ewbf.transporterId = obj.transporterId;
                    ewbf.transDocNo = obj.transDocNo;
                    ewbf.transDocDate = obj.transDocDate;
                    ewbf.vehicleNo = obj.vehicleNo;
                    ewbf.vehicleType = obj.vehicleType;
                    ewbf.itemList = liItemList;
                }


                // With validation, the returned JSON comes from the validator rather than from the
                // serializer call below.
                if (bSchemaValidate)
                {
                    // sError is cleared first so that any text in it after the call comes from the
                    // validator.
                    sError = string.Empty;
                    SchemaResponse Result = Val.ValidateOnline_EWaybillSchema(ewbf, ref sError);
                    // The JSON is taken before the result is checked, so it is returned even when
                    // validation fails. In that case sError holds the generic message set below.
                    sSiginedJSON = Result.json;
                    if (!(Result.result))
                    {
                        // The log path is passed back only when running inside an ASP.NET
                        // application, where HttpRuntime.AppDomainAppId is set.
                        if (HttpRuntime.AppDomainAppId != null) // Log path only for web
                        {
                            sSchemaLogPath = Result.logfilepath;
                        }
                        if (!string.IsNullOrEmpty(sError))
                        {
                            // The validator's detailed message is logged before sError is replaced
                            // with the fixed message shown to the user.
                            SetLog.Log("FocusGSPAPI", "[GenerateEWayBillJSON] Validate EWaybill Schema Error : " + sError);
                        }
                        sError = "EWaybill schema validation failed.Clear the log to generate JSON.";
                    }
                }
                else
                {
                    // NullValueHandling.Ignore drops null properties, such as a nulled
                    // vehicleType, from the output. Formatting.None produces compact JSON.
                    var newJson = JsonConvert.SerializeObject(ewbf, Formatting.None,
                        new JsonSerializerSettings
                        {
                            NullValueHandling = NullValueHandling.Ignore
                        });
                    sSiginedJSON = newJson;
                }
                return sSiginedJSON;
            }
            catch (Exception ex)
            {
                // Only the exception message is written, with a timestamp, to the BL log file.
                // sError is left as it was.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLEWaybill] GenerateEWayBillJSON : " + ex.Message);
                // A null return is the only sign of an exception, so callers must check for it.
                return null;
            }
        }

        #endregion
    }
}

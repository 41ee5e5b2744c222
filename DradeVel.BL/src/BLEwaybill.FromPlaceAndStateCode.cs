/*
 * Turns e-way bill spreadsheet rows into per-invoice BillList records, and checks the same rows
 * against field rules before they are sent. GetEWayBillFromPlaceAndStateCode first rewrites the
 * caller's rows in place. It then groups them by invoice number and voucher type and builds one
 * BillList per group, with item lines, tax totals, and from and to parties chosen by voucher type.
 * Of that work it returns only the start state code and place of the first bill. CheckValidDataLog
 * walks every row, gathers missing-field and invalid-field messages, removes repeats and appends
 * them to the caller's log string, returning false when that string is non-empty. Both methods
 * catch every exception, write it to Focus8GSTBL.log and return null or false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using FControls;
using Newtonsoft.Json;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ClosedXML.Excel;
using System.Data.SqlClient;
using TelsaRix.Schema;
using TelsaRix.Schema.Models.EWaybill;

namespace DradeVel.BL
{
    public partial class BLEWaybill
    {
        /// <summary>
        /// Builds one waybill per invoice (by invoice number and voucher type) and returns the
        /// start place and state of the first one built. On any exception it logs and returns null.
        /// When no waybill is built it returns an empty IdNamePair. The caller's list is altered in
        /// place: dates, vehicle numbers, transport modes and product names are rewritten.
        /// </summary>
        public IdNamePair GetEWayBillFromPlaceAndStateCode(List<EWayBillExcelJSON> lstEWayBillDataTemp, bool bPurchase, bool bProductName,bool Online,
            ref string sError
            )
        {
            // Starts as an empty pair so that a run which builds no bill still returns a non-null
            // result, unlike the exception path, which returns null.
            IdNamePair objfirstplace = new IdNamePair();
            // Any exception in here ends in the catch, including a null InvDate or TransDate
            // hitting Replace, or a non-numeric PIN or state code hitting Convert.ToInt32.
            try
            {
                SchemaValidator schemaValidator = new SchemaValidator();
               
                // Rewrites the caller's rows, not copies: every '-' in the invoice date becomes
                // '/', and the same is done to the transport date on the next step.
                lstEWayBillDataTemp.ForEach(x=> x.InvDate = x.InvDate.Replace("-", "/"));

                lstEWayBillDataTemp.ForEach(x=> x.TransDate= x.TransDate.Replace("-", "/"));

                // Rows with a blank vehicle number are filtered out first so ToUpper is never
                // called on null; the rest are upper-cased in the caller's list.
                lstEWayBillDataTemp.Where(x => !string.IsNullOrEmpty(x.VehicleNo)).ToList().ForEach(x => { x.VehicleNo = x.VehicleNo.ToUpper(); });

                // Transport mode 5 is stored back as 1, and the next step stores 6 as 4; since
                // neither 1 nor 4 is remapped, the order of these two passes does not matter.
                lstEWayBillDataTemp.ForEach(x => { if (x.TransModeCode == 5) { x.TransModeCode = 1; } });

                lstEWayBillDataTemp.ForEach(x => { if (x.TransModeCode == 6) { x.TransModeCode = 4; } });

                // Collects one BillList per invoice group; only its first element feeds the return
                // value.
                List<BillList> lstEWayBill = new List<BillList>();
                // Index of the next bill to be added, so after each Add it addresses that new
                // bill; it only moves after an Add, which keeps the switch below writing to the
                // right element.
                int lstEWayBillCount = 0;
                // The foreach keeps enumerating the list object it started with, even though the
                // variable is reassigned to a shorter list further down, so every original row is
                // visited once.
                foreach (EWayBillExcelJSON eItem in lstEWayBillDataTemp)
                {
                    // Reads the current value of the variable, from which already-built groups
                    // have been removed; a row whose group was built earlier therefore gets an
                    // empty list here.
                    List<EWayBillExcelJSON> lstEWayBillItemData = lstEWayBillDataTemp.Where(x => x.InvNo == eItem.InvNo && x.VType == eItem.VType).ToList();

                    // An empty group means this row's invoice was already turned into a bill, so
                    // the row is skipped rather than producing a duplicate bill.
                    if (lstEWayBillItemData.Count > 0)
                    {
                        // Header totals are sums over every row of the invoice group; e.g. two
                        // rows with taxable values 600 and 400 give a total of 1000.
                        decimal nTotTaxableValue = lstEWayBillItemData.Sum(x => x.TaxableValue);
                        decimal nTotCGSTAmount = lstEWayBillItemData.Sum(x => x.CGSTAmount);
                        decimal nTotSGSTAmount = lstEWayBillItemData.Sum(x => x.SGSTAmount);
                        decimal nTotIGSTAmount = lstEWayBillItemData.Sum(x => x.IGSTAmount);
                        decimal nTotCessAmount = lstEWayBillItemData.Sum(x => x.CessAmount);

                        // Item lines for this one bill, built in the group's row order.
                        List<ItemList> lstEWayBillItem = new List<ItemList>();
                        // Running counter that gives item numbers starting at 1.
                        int nTrans = 0;
                        foreach (EWayBillExcelJSON eIItem in lstEWayBillItemData)
                        {
                            // When the product flag is set, the product text is cleared on the
                            // caller's row itself, so both productName and productDesc are sent
                            // empty.
                            if (bProductName)
                            {
                                eIItem.Product = "";
                            }
                            nTrans++;
                            // A blank HSN becomes an empty string, and the unit text is cut to its
                            // first three characters, e.g. "BOXES" becomes "BOX", while "NOS" is
                            // kept whole.
                            lstEWayBillItem.Add(new ItemList()
                            {
                                itemNo = nTrans,

                                productName = eIItem.Product,
                                productDesc = eIItem.Product,
                                hsnCode = string.IsNullOrWhiteSpace(eIItem.HSN) ? "" : Convert.ToString(eIItem.HSN),
                                quantity = eIItem.Quantity,
                                qtyUnit = string.IsNullOrWhiteSpace(eIItem.Units) ? "" : (eIItem.Units.Length > 3 ? Convert.ToString(eIItem.Units).Substring(0,3) : Convert.ToString(eIItem.Units)),
                                taxableAmount =eIItem.TaxableValue ,
                                cgstRate = eIItem.CGST,
                                sgstRate = eIItem.SGST,
                                igstRate = eIItem.IGST,
                                cessRate = eIItem.Cess
                            });
                        }
                        // Looks up the voucher kind for this group's voucher type; the result
                        // picks a case in the switch further down, and any error text goes back
                        // through sError.
                        int nFromPlaceType = objBLgen.GetTypeOfVoucher(eItem.VType, ref sError);

                        // A result of zero or less skips the group before the Add and before its
                        // rows are removed, so each later row of the same invoice repeats this
                        // lookup and is skipped again.
                        if (!(nFromPlaceType > 0))
                        {
                            continue;
                        }

                        // Header-level fields are all taken from the first row of the group, so
                        // differing values on later rows are ignored.
                        string sVehNo = lstEWayBillItemData[0].VehicleNo;
                        string sTranMode = lstEWayBillItemData[0].TransModeCode.ToString();
                        string sTranId= lstEWayBillItemData[0].TransId;
                        // In online mode, a group with no vehicle number but a transporter id and
                        // road mode "1" (which includes rows remapped from 5) sends an empty
                        // transport mode.
                        if (Online)
                        {
                            if (string.IsNullOrWhiteSpace(sVehNo))
                            {
                                if (!string.IsNullOrWhiteSpace(sTranId))
                                {
                                    if (sTranMode == "1")
                                    {
                                        sTranMode = "";
                                        // The transport document number is cleared on the caller's
                                        // first row before the bill is built, so transDocNo is
                                        // also sent empty for this case.
                                        lstEWayBillItemData[0].TransDocNo="";
                                    }
                                }
                            }
                        }

                        // subSupplyType is the stored code plus one as text, e.g. 0 gives "1" and
                        // 7 gives "8"; totInvValue adds all four tax sums to the taxable total,
                        // e.g. 1000 + 90 + 90 + 0 + 0 = 1180.
                        lstEWayBill.Add(new BillList()
                        {
                            userGstin =lstEWayBillItemData[0].PrefGSTIN,
                            supplyType = lstEWayBillItemData[0].SupplyTypeAbbr,
                            subSupplyType = Convert.ToInt32(lstEWayBillItemData[0].SubTypeCode + 1).ToString(),
                            docType = lstEWayBillItemData[0].DocTypeAbbr,
                            transType = lstEWayBillItemData[0].TransactionTypeCode,
                            docNo = lstEWayBillItemData[0].InvNo,
                            docDate = lstEWayBillItemData[0].InvDate,
                            transMode = sTranMode,
                            transporterName = lstEWayBillItemData[0].TransName,
                            transporterId = lstEWayBillItemData[0].TransId,
                            transDocNo = lstEWayBillItemData[0].TransDocNo,
                            transDocDate = lstEWayBillItemData[0].TransDate,
                            vehicleNo =lstEWayBillItemData[0].VehicleNo,
                            transDistance = lstEWayBillItemData[0].ApproxKM,
                            vehicleType = lstEWayBillItemData[0].vehicleType,

                            mainHsnCode = string.IsNullOrWhiteSpace(lstEWayBillItemData[0].HSN) ? "" : Convert.ToString(lstEWayBillItemData[0].HSN),
                            totalValue = nTotTaxableValue,
                            TotNonAdvolVal=0.00m,
                            OthValue=0.00m,
                            totInvValue = nTotTaxableValue + nTotCGSTAmount + nTotSGSTAmount + nTotIGSTAmount + nTotCessAmount,
                            cgstValue = nTotCGSTAmount,
                            sgstValue = nTotSGSTAmount,
                            igstValue =  nTotIGSTAmount,
                            cessValue = nTotCessAmount,

                            itemList = lstEWayBillItem
                        });
                        // Fills the from and to parties on the bill just added; a voucher kind
                        // matching none of these cases leaves all from and to fields unassigned.
                        switch (nFromPlaceType)
                        {
                            // Sales: the company's own details (Pref fields) are the sender and
                            // the customer is the receiver.
                            case (int)Vouchertype.Sales:
                                lstEWayBill[lstEWayBillCount].fromGstin = lstEWayBillItemData[0].PrefGSTIN;
                                lstEWayBill[lstEWayBillCount].fromTrdName = lstEWayBillItemData[0].PrefCompName;
                                lstEWayBill[lstEWayBillCount].fromAddr1 = lstEWayBillItemData[0].PrefAddress1;
                                lstEWayBill[lstEWayBillCount].fromAddr2 = lstEWayBillItemData[0].PrefAddress2;
                                lstEWayBill[lstEWayBillCount].fromPlace = lstEWayBillItemData[0].PrefCity;
                                // A blank PIN becomes 0; a non-blank one that is not a valid
                                // integer throws and sends the whole call to the catch.
                                lstEWayBill[lstEWayBillCount].fromPincode = string.IsNullOrWhiteSpace(lstEWayBillItemData[0].PrefPIN) ? 0 : Convert.ToInt32(lstEWayBillItemData[0].PrefPIN);
                                lstEWayBill[lstEWayBillCount].fromStateCode = Convert.ToInt32(lstEWayBillItemData[0].PrefStateCode);
                                lstEWayBill[lstEWayBillCount].actualFromStateCode = Convert.ToInt32(lstEWayBillItemData[0].PrefStateCode);

                                lstEWayBill[lstEWayBillCount].toGstin = lstEWayBillItemData[0].CustGSTIN;
                                lstEWayBill[lstEWayBillCount].toTrdName = lstEWayBillItemData[0].CustName;
                                lstEWayBill[lstEWayBillCount].toAddr1 = lstEWayBillItemData[0].CustAddress1;
                                lstEWayBill[lstEWayBillCount].toAddr2 = lstEWayBillItemData[0].CustAddress2;
                                lstEWayBill[lstEWayBillCount].toPlace = lstEWayBillItemData[0].CustCity;
                                // For EXP bills with ExportType 0 or 1 the actual destination
                                // state is the customer's state code; the else branch keeps the
                                // same PIN and state but takes the actual destination from the
                                // voucher's place of supply.
                                if (lstEWayBillItemData[0].sBType == "EXP" && (lstEWayBillItemData[0].ExportType == 0 || lstEWayBillItemData[0].ExportType == 1))
                                {
                                    lstEWayBill[lstEWayBillCount].toPincode = string.IsNullOrWhiteSpace(lstEWayBillItemData[0].CustPIN) ? 0 : Convert.ToInt32(lstEWayBillItemData[0].CustPIN);
                                    lstEWayBill[lstEWayBillCount].toStateCode = Convert.ToInt32(lstEWayBillItemData[0].CustStateCode);
                                    lstEWayBill[lstEWayBillCount].actualToStateCode = Convert.ToInt32(lstEWayBillItemData[0].CustStateCode);
                                }
                                else
                                {
                                    lstEWayBill[lstEWayBillCount].toPincode = string.IsNullOrWhiteSpace(lstEWayBillItemData[0].CustPIN) ? 0 : Convert.ToInt32(lstEWayBillItemData[0].CustPIN);
                                    lstEWayBill[lstEWayBillCount].toStateCode = Convert.ToInt32(lstEWayBillItemData[0].CustStateCode);
                                    lstEWayBill[lstEWayBillCount].actualToStateCode = Convert.ToInt32(lstEWayBillItemData[0].VouPlaceofSupplyCode);
                                }
                                break;
                            // Purchase: the party is the sender and the company is the receiver,
                            // with the company side's state taken from the voucher's place of
                            // supply.
                            case (int)Vouchertype.Purchase:
                                lstEWayBill[lstEWayBillCount].fromGstin = lstEWayBillItemData[0].CustGSTIN;
                                lstEWayBill[lstEWayBillCount].fromTrdName = lstEWayBillItemData[0].CustName;
                                lstEWayBill[lstEWayBillCount].fromAddr1 = lstEWayBillItemData[0].CustAddress1;
                                lstEWayBill[lstEWayBillCount].fromAddr2 = lstEWayBillItemData[0].CustAddress2;
                                lstEWayBill[lstEWayBillCount].fromPlace = lstEWayBillItemData[0].CustCity;
                                // For imports the from state is set to the fixed code 99 while the
                                // actual from state keeps the party's CustStateCode; other
                                // purchases use CustVenStateCode for both.
                                if (lstEWayBillItemData[0].sBType=="IMP")
                                {
                                    lstEWayBill[lstEWayBillCount].fromPincode = string.IsNullOrWhiteSpace(lstEWayBillItemData[0].CustPIN) ? 0 : Convert.ToInt32(lstEWayBillItemData[0].CustPIN);
                                    lstEWayBill[lstEWayBillCount].fromStateCode = 99;
                                    lstEWayBill[lstEWayBillCount].actualFromStateCode = Convert.ToInt32(lstEWayBillItemData[0].CustStateCode);
                                }
                                else
                                {
                                    lstEWayBill[lstEWayBillCount].fromPincode= string.IsNullOrWhiteSpace(lstEWayBillItemData[0].CustPIN) ? 0 : Convert.ToInt32(lstEWayBillItemData[0].CustPIN);
                                    lstEWayBill[lstEWayBillCount].fromStateCode = Convert.ToInt32(lstEWayBillItemData[0].CustVenStateCode);
                                    lstEWayBill[lstEWayBillCount].actualFromStateCode = Convert.ToInt32(lstEWayBillItemData[0].CustVenStateCode);
                                }
                                    lstEWayBill[lstEWayBillCount].toGstin = lstEWayBillItemData[0].PrefGSTIN;
                                lstEWayBill[lstEWayBillCount].toTrdName = lstEWayBillItemData[0].PrefCompName;
                                lstEWayBill[lstEWayBillCount].toAddr1 = lstEWayBillItemData[0].PrefAddress1;
                                lstEWayBill[lstEWayBillCount].toAddr2 = lstEWayBillItemData[0].PrefAddress2;
                                lstEWayBill[lstEWayBillCount].toPlace = lstEWayBillItemData[0].PrefCity;
                                lstEWayBill[lstEWayBillCount].toPincode= string.IsNullOrWhiteSpace(lstEWayBillItemData[0].PrefPIN) ? 0 : Convert.ToInt32(lstEWayBillItemData[0].PrefPIN);
                                lstEWayBill[lstEWayBillCount].toStateCode = Convert.ToInt32(lstEWayBillItemData[0].VouPlaceofSupplyCode);
                                lstEWayBill[lstEWayBillCount].actualToStateCode = Convert.ToInt32(lstEWayBillItemData[0].VouPlaceofSupplyCode);
                                break;
                            // Delincment: same direction as a purchase (party to company), but
                            // both state codes come from CustStateCode and PrefStateCode directly.
                            case (int)Vouchertype.Delincment:
                                lstEWayBill[lstEWayBillCount].fromGstin= lstEWayBillItemData[0].CustGSTIN;
                                lstEWayBill[lstEWayBillCount].fromTrdName= lstEWayBillItemData[0].CustName;
                                lstEWayBill[lstEWayBillCount].fromAddr1 = lstEWayBillItemData[0].CustAddress1;
                                lstEWayBill[lstEWayBillCount].fromAddr2 = lstEWayBillItemData[0].CustAddress2;
                                lstEWayBill[lstEWayBillCount].fromPlace = lstEWayBillItemData[0].CustCity;
                                lstEWayBill[lstEWayBillCount].fromPincode = string.IsNullOrWhiteSpace(lstEWayBillItemData[0].CustPIN) ? 0 : Convert.ToInt32(lstEWayBillItemData[0].CustPIN);
                                lstEWayBill[lstEWayBillCount].fromStateCode = Convert.ToInt32(lstEWayBillItemData[0].CustStateCode);
                                lstEWayBill[lstEWayBillCount].actualFromStateCode = Convert.ToInt32(lstEWayBillItemData[0].CustStateCode);

                                lstEWayBill[lstEWayBillCount].toGstin = lstEWayBillItemData[0].PrefGSTIN;
                                lstEWayBill[lstEWayBillCount].toTrdName = lstEWayBillItemData[0].PrefCompName;
                                lstEWayBill[lstEWayBillCount].toAddr1 = lstEWayBillItemData[0].PrefAddress1;
                                lstEWayBill[lstEWayBillCount].toAddr2 = lstEWayBillItemData[0].PrefAddress2;
                                lstEWayBill[lstEWayBillCount].toPlace = lstEWayBillItemData[0].PrefCity;
                                lstEWayBill[lstEWayBillCount].toPincode =string.IsNullOrWhiteSpace(lstEWayBillItemData[0].PrefPIN) ? 0 : Convert.ToInt32(lstEWayBillItemData[0].PrefPIN);
                                lstEWayBill[lstEWayBillCount].toStateCode =Convert.ToInt32(lstEWayBillItemData[0].PrefStateCode);
                                lstEWayBill[lstEWayBillCount].actualToStateCode = Convert.ToInt32(lstEWayBillItemData[0].PrefStateCode);
                                break;
                            // PurchaseReturn: the company sends back to the party; the to state
                            // uses CustVenStateCode and the actual to state uses the voucher's
                            // place of supply.
                            case (int)Vouchertype.PurchaseReturn:
                                lstEWayBill[lstEWayBillCount].fromGstin = lstEWayBillItemData[0].PrefGSTIN;
                                lstEWayBill[lstEWayBillCount].fromTrdName = lstEWayBillItemData[0].PrefCompName;
                                lstEWayBill[lstEWayBillCount].fromAddr1 = lstEWayBillItemData[0].PrefAddress1;
                                lstEWayBill[lstEWayBillCount].fromAddr2 = lstEWayBillItemData[0].PrefAddress2;
                                lstEWayBill[lstEWayBillCount].fromPlace = lstEWayBillItemData[0].PrefCity;
                                lstEWayBill[lstEWayBillCount].fromPincode = string.IsNullOrWhiteSpace(lstEWayBillItemData[0].PrefPIN) ? 0 : Convert.ToInt32(lstEWayBillItemData[0].PrefPIN);
                                lstEWayBill[lstEWayBillCount].fromStateCode = Convert.ToInt32(lstEWayBillItemData[0].PrefStateCode);
                                lstEWayBill[lstEWayBillCount].actualFromStateCode = Convert.ToInt32(lstEWayBillItemData[0].PrefStateCode);

                                lstEWayBill[lstEWayBillCount].toGstin = lstEWayBillItemData[0].CustGSTIN;
                                lstEWayBill[lstEWayBillCount].toTrdName = lstEWayBillItemData[0].CustName;
                                lstEWayBill[lstEWayBillCount].toAddr1 = lstEWayBillItemData[0].CustAddress1;
                                lstEWayBill[lstEWayBillCount].toAddr2 = lstEWayBillItemData[0].CustAddress2;
                                lstEWayBill[lstEWayBillCount].toPlace = lstEWayBillItemData[0].CustCity;
                                lstEWayBill[lstEWayBillCount].toPincode = string.IsNullOrWhiteSpace(lstEWayBillItemData[0].CustPIN) ? 0 : Convert.ToInt32(lstEWayBillItemData[0].CustPIN); ;
                                lstEWayBill[lstEWayBillCount].toStateCode = Convert.ToInt32(lstEWayBillItemData[0].CustVenStateCode);
                                lstEWayBill[lstEWayBillCount].actualToStateCode = Convert.ToInt32(lstEWayBillItemData[0].VouPlaceofSupplyCode);
                                break;
                        }

                        // Moves the index past the bill just completed so the next Add and switch
                        // pair line up.
                        lstEWayBillCount++;

                        // Re-selects the same rows gathered at the top of this iteration; the list
                        // has not changed since then.
                        List<EWayBillExcelJSON> lstVoucherDatacurrent = lstEWayBillDataTemp.Where(x => x.InvNo == eItem.InvNo && x.VType == eItem.VType).ToList();


                        // Drops this group's rows from the working list so later rows of the same
                        // invoice find an empty group; Except also removes duplicate entries from
                        // what remains.
                        lstEWayBillDataTemp = lstEWayBillDataTemp.Except(lstVoucherDatacurrent).ToList();
                    }
                }
                // Only the first built bill is reported; with no bill the empty pair from the
                // start is returned.
                if (lstEWayBill.Count > 0)
                {
                    objfirstplace.ID = lstEWayBill[0].fromStateCode;
                    objfirstplace.Name = lstEWayBill[0].fromPlace;
                }
                return objfirstplace;
            }
            catch (Exception Ex)
            {
                // The log line carries the current time, the class and method name and only the
                // exception message.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLEWaybill] GetEWayBillFromPlaceAndStateCode : " + Ex.Message);
                // Null on failure lets callers tell an exception apart from the empty pair of a
                // run that built nothing.
                return null;
            }
        }
        /// <summary>
        /// Checks each row against length, presence and range rules and appends the results to
        /// sLogManMsg; returns true only when that string is still empty, so any text it already
        /// held on entry also yields false.
        /// </summary>
        private Boolean CheckValidDataLog(List<EWayBillExcelJSON> lstJSTemp,  bool bPurchase,  bool bProductName,ref string sLogManMsg,bool bValidateHSN = true )
        {
            try
            {
                // Missing-field names; each later gets " is mandatory." appended, e.g. "Approx KM"
                // becomes "Approx KM is mandatory.".
                List<string> mandatoryMsg = new List<string>();
                // Complete messages for values that are present but fail a rule; these are written
                // out as they stand.
                List<string> invalidMsg = new List<string>();
                // Today's date as an integer, compared below with the rows' integer invoice and
                // transport dates.
                int nCurDate = objBLDT.DateToInt(DateTime.Now);

                foreach (EWayBillExcelJSON eItem in lstJSTemp)
                {
                    // Presence and length are checked as an if/else chain, but the validity check
                    // that follows runs separately, so a blank supply type can add both a
                    // mandatory and an invalid message.
                    if (string.IsNullOrWhiteSpace(eItem.SupplyTypeAbbr))
                    {
                        mandatoryMsg.Add("Supply Type");
                    }
                    else if (eItem.SupplyTypeAbbr.Length > 7)
                    {
                        invalidMsg.Add("Supply Type length must not exceeds 7.");
                    }
                    if ((!objBE.IsValidSupplyType(eItem.SupplyTypeAbbr)))
                    {
                        invalidMsg.Add("Supply Type is not valid.It allows only (I/O).");
                    }

                    // A negative sub-type code counts as not selected; the range check below then
                    // also runs on the same code.
                    if (eItem.SubTypeCode<0)
                    {
                        mandatoryMsg.Add("Sub Type selection");
                    }
                    if (!(objBE.IsValidSubSupplyType(eItem.SubTypeCode.ToString())))
                    {
                        invalidMsg.Add("Sub Supply Type is not valid. Must be between 1 to 12.");
                    }
                    else
                    {
                        // Code 8 as stored here needs a description of at most 20 characters; the
                        // builder sends this code as "9" because it adds one.
                        if (eItem.SubTypeCode == 8)
                        {
                            if (string.IsNullOrWhiteSpace(eItem.SubSupplyDescription))
                            {
                                mandatoryMsg.Add("Sub Supply Description");
                            }
                            else if (eItem.SubSupplyDescription.Length > 20)
                            {
                                invalidMsg.Add("Sub Supply Description length must not exceeds 20.");
                            }
                        }
                    }

                    // Doc type is checked in a chain: missing, then longer than 10, then not an
                    // accepted value, with at most one message per row.
                    if (string.IsNullOrWhiteSpace(eItem.DocTypeAbbr))
                    {
                        mandatoryMsg.Add("Doc Type");
                    }
                    else if (eItem.DocTypeAbbr.Length > 10)
                    {
                        invalidMsg.Add("Doc Type length must not exceeds 10.");
                    }
                    else if (!(objBE.IsValidDocType(eItem.DocTypeAbbr)))
                    {
                        invalidMsg.Add("Doc Type is not valid.It allows only (INV/BIL/BOE/CHL/CNT/OTH).");
                    }
                    if (string.IsNullOrWhiteSpace(eItem.InvNo))
                    {
                        mandatoryMsg.Add("Doc No");
                    }
                    else if (eItem.InvNo.Length > 20)
                    {
                        invalidMsg.Add("Doc No length must not exceeds 20.");
                    }
                    // The invoice-number format check runs even when the number is blank or too
                    // long, so one row can add several messages.
                    if (!objBE.IsValidInvoiceNo(eItem.InvNo))
                    {
                        invalidMsg.Add("Doc No is not valid.");
                    }
                    if (string.IsNullOrWhiteSpace(eItem.InvDate))
                    {
                        mandatoryMsg.Add("Doc Date");
                    }
                    else if (eItem.InvDate.Length > 10)
                    {
                        invalidMsg.Add("Doc Date length must not exceeds 10.");
                    }
                    // Relies on iInvDate being in the same integer form as the current date; a
                    // later date is reported.
                    if (eItem.iInvDate > nCurDate)
                    {
                        mandatoryMsg.Add("The Document Date should be less than or equal to current date");
                    }
                    // A code of zero or less means no transaction type was chosen; only a positive
                    // code is passed to the validity check.
                    if (!(eItem.TransactionTypeCode > 0))
                    {
                        mandatoryMsg.Add("Transaction Type selection");
                    }
                    else if (!objBE.IsValidTransTypeandTransMode(eItem.TransactionTypeCode.ToString()))
                    {
                        invalidMsg.Add("Transaction Type is not valid.");
                    }
                    string sCustPrefixMsg = "";
                    string  sPrefPrefixMsg = "";
                    // Purchases treat the party as the "From" side and the company as "To";
                    // otherwise the sides swap, which changes only message prefixes.
                    if (bPurchase)
                    {
                        sCustPrefixMsg = "From";
                        sPrefPrefixMsg = "To";

                    }
                    else
                    {
                        sCustPrefixMsg = "To";
                        sPrefPrefixMsg = "From";
                    }
                    // Index -1 means no disallowed character; any other index reports the party
                    // name quoted in full.
                    if (objBLgen.GetSpecialCharIndexforAccount( eItem.CustName) > -1)
                    {
                        invalidMsg.Add(sCustPrefixMsg  + "TrdName Account/Pref Company Name (" + eItem.CustName + ") contains other than ('-','&','(),','.' and '/' characters). EWaybill tool does not allow this Account/Pref Company Name (Change your name).");
                    }
                    // These length checks call Length directly, so a null name, address or city
                    // throws and the method returns false through the catch.
                    if (eItem.CustName.Length > 100)
                    {
                        invalidMsg.Add(sCustPrefixMsg + "TrdName length must not exceeds 100.");
                    }
                    if(string.IsNullOrWhiteSpace(eItem.CustGSTIN))
                    {
                        mandatoryMsg.Add(sCustPrefixMsg + " Gstin");
                    }
                    else if (!objBE.IsValidFromToGSTIN(eItem.CustGSTIN))
                    {
                        invalidMsg.Add(sCustPrefixMsg + " Gstin is not valid.");
                    }
                    if (eItem.CustAddress1.Length > 120)
                    {
                        invalidMsg.Add(sCustPrefixMsg + " Address1 length must not exceeds 120.");
                    }
                    if (eItem.CustAddress2.Length > 120)
                    {
                        invalidMsg.Add(sCustPrefixMsg + " Address2 length must not exceeds 120.");
                    }
                    if (eItem.CustCity.Length > 50)
                    {
                        invalidMsg.Add(sCustPrefixMsg + " Place length must not exceeds 50.");
                    }
                    // PIN must be present; if present it is checked for length up to 6 first, and
                    // only a short enough value goes to the format check.
                    if (string.IsNullOrWhiteSpace(eItem.CustPIN))
                    {
                        mandatoryMsg.Add(sCustPrefixMsg + " Pincode");
                    }
                    else
                    {
                        if (eItem.CustPIN.Length>6)
                        {
                            invalidMsg.Add(sCustPrefixMsg + " Pincode length must not exceeds 6.");
                        }
                        else if (!objBE.IsValidFromToPincode(eItem.CustPIN))
                        {
                            invalidMsg.Add(sCustPrefixMsg + " Pincode is not valid.");
                        }
                    }
                    // State checks are skipped for EXP rows with ExportType 0 or 1 and for IMP
                    // rows, matching the bill builder, which takes state codes differently for
                    // those.
                    if (!((eItem.sBType == "EXP") && (eItem.ExportType == 0 || eItem.ExportType == 1)) && !(eItem.sBType == "IMP"))
                    {
                        // For purchases only a positive CustVenStateCode is required and no
                        // validity check is made; other rows need a positive CustStateCode that
                        // also passes the check.
                        if (bPurchase)
                        {
                            if (!(eItem.CustVenStateCode > 0))
                            {
                                mandatoryMsg.Add(sCustPrefixMsg + " State Name selection");
                            }
                        }
                        else if (!(eItem.CustStateCode > 0))
                        {
                            mandatoryMsg.Add(sCustPrefixMsg + " State Name selection");
                        }
                        else if (!objBE.IsValidFromToStateCode(eItem.CustStateCode.ToString()))
                        {
                            invalidMsg.Add(sCustPrefixMsg + " State is not valid.");
                        }
                    }

                    // The company side gets the same name, GSTIN, address, city and PIN rules as
                    // the party side, under the other prefix.
                    if (objBLgen.GetSpecialCharIndexforAccount(eItem.PrefCompName) > -1)
                    {
                        invalidMsg.Add(sPrefPrefixMsg  + "TrdName Account/Pref Company Name (" + eItem.PrefCompName + ") contains other than ('-','&','(),','.' and '/' characters). EWaybill tool does not allow this Account/Pref Company Name (Change your name).");
                    }
                    if (eItem.PrefCompName.Length > 100)
                    {
                        invalidMsg.Add( sPrefPrefixMsg + "TrdName length must not exceeds 100.");
                    }
                    if (string.IsNullOrWhiteSpace(eItem.PrefGSTIN))
                    {
                        mandatoryMsg.Add(sPrefPrefixMsg + " Gstin");
                    }
                    else if (!objBE.IsValidFromToGSTIN(eItem.PrefGSTIN))
                    {
                        invalidMsg.Add(sPrefPrefixMsg + " Gstin is not valid.");
                    }
                    if (eItem.PrefAddress1.Length > 120)
                    {
                        invalidMsg.Add(sPrefPrefixMsg + " Address1 length must not exceeds 120.");
                    }
                    if (eItem.PrefAddress2.Length > 120)
                    {
                        invalidMsg.Add(sPrefPrefixMsg + " Address2 length must not exceeds 120.");
                    }
                    if (eItem.PrefCity.Length > 50)
                    {
                        invalidMsg.Add(sPrefPrefixMsg + " Place length must not exceeds 50.");
                    }
                    if (string.IsNullOrWhiteSpace(eItem.PrefPIN))
                    {
                        mandatoryMsg.Add(sPrefPrefixMsg + " Pincode");
                    }
                    else
                    {
                        if (eItem.PrefPIN.Length > 6)
                        {
                            invalidMsg.Add(sPrefPrefixMsg + " Pincode length must not exceeds 6.");
                        }
                        else if (!objBE.IsValidFromToPincode(eItem.PrefPIN))
                        {
                            invalidMsg.Add(sPrefPrefixMsg + " Pincode is not valid.");
                        }
                    }
                    // Same export and import exclusion as for the party side; here PrefStateCode
                    // is checked whatever the purchase flag.
                    if (!((eItem.sBType == "EXP") && (eItem.ExportType == 0 || eItem.ExportType == 1)) && !(eItem.sBType == "IMP"))
                    {
                        if (!(eItem.PrefStateCode > 0))
                        {
                            mandatoryMsg.Add(sPrefPrefixMsg + " State Name selection");
                        }
                        else if (!objBE.IsValidFromToStateCode(eItem.PrefStateCode.ToString()))
                        {
                            invalidMsg.Add(sPrefPrefixMsg + " State is not valid.");
                        }
                    }

                    // Product length is only checked when the product name is kept; with the flag
                    // set the builder clears it anyway.
                    if (!bProductName)
                    {
                        if (eItem.Product.Length > 100)
                        {
                            invalidMsg.Add("Product Code length must not exceeds 100.");
                        }
                    }
                    // HSN is validated when HSN checking is on or when an HSN was given; the
                    // "mandatory" message can only appear in the first case. A null HSN throws on
                    // Trim and is caught.
                    if (bValidateHSN || !string.IsNullOrWhiteSpace(eItem.HSN.Trim()))
                    {
                        if (string.IsNullOrWhiteSpace(eItem.HSN))
                        {
                            mandatoryMsg.Add("HSN");
                        }
                        else if (eItem.HSN.Length > 8)
                        {
                            invalidMsg.Add("HSN Code length must not exceeds 8.");
                        }
                        else if (!objBE.IsValidEwaybillHSN(eItem.HSN.ToString()))
                        {
                            invalidMsg.Add("HSN is not valid.");
                        }
                    }

                    // Units depend on the HSN, so they are not checked at all when the HSN is
                    // blank.
                    if (!string.IsNullOrWhiteSpace(eItem.HSN.Trim()))
                    {
                        // HSN codes starting with "99" make units optional, checking only the
                        // 50-character limit; any other HSN requires units.
                        if (eItem.HSN.Trim().StartsWith("99"))
                        {
                            if (!string.IsNullOrWhiteSpace(eItem.Units) && eItem.Units.Length > 50)
                            {  
                                invalidMsg.Add("Units length must not exceeds 50.");
                            }
                        }
                        else
                        {
                            if (string.IsNullOrWhiteSpace(eItem.Units))
                            {
                                mandatoryMsg.Add("Units");
                            }
                            else if (eItem.Units.Length > 50)
                            {
                                invalidMsg.Add("Units length must not exceeds 50.");
                            }
                        }
                    }
                    // Codes 5 and 6 skip the validity check and are accepted; the builder later
                    // rewrites them to 1 and 4.
                    if (!(eItem.TransModeCode > 0))
                    {
                        mandatoryMsg.Add("Trans Mode selection");
                    }
                    else if ((!(eItem.TransModeCode==5)) && (!(eItem.TransModeCode == 6)) && (!objBE.IsValidTransTypeandTransMode(eItem.TransModeCode.ToString())))
                    {
                        mandatoryMsg.Add("Trans Mode is not valid.");
                    }

                    // Distance must be from 1 up to 4000 inclusive; 0 reports it as missing and
                    // 4001 reports the limit.
                    if (!(eItem.ApproxKM > 0))
                    {
                        mandatoryMsg.Add("Approx KM");
                    }
                    else if(eItem.ApproxKM > 4000)
                    {
                        mandatoryMsg.Add("Approx KM cannot be greater than 4000 km");
                    }
                    if (!string.IsNullOrWhiteSpace(eItem.TransDate) && eItem.TransDate.Length > 10)
                    {
                        invalidMsg.Add("Trans Date length must not exceeds 10.");
                    }

                    // Modes 1 and 6 carry vehicle rules; mode 6 always requires a vehicle number,
                    // while mode 1 accepts either a vehicle number or a transporter id.
                    if (eItem.TransModeCode == 1 || eItem.TransModeCode == 6)
                    {

                        if(eItem.TransModeCode==6)
                        {
                            if (string.IsNullOrWhiteSpace(eItem.VehicleNo))
                            {
                                mandatoryMsg.Add("Vehicle No");
                            }
                        }

                        // For mode 6 this branch is never taken, so an empty vehicle number there
                        // only adds the "Vehicle No" message and the else still checks the
                        // transporter id length.
                        if (string.IsNullOrWhiteSpace(eItem.VehicleNo) && string.IsNullOrWhiteSpace(eItem.TransId) && ( !(eItem.TransModeCode == 6)))
                        {
                             mandatoryMsg.Add("Vehicle No/Trans Id");
                        }
                        else
                        {
                            // A given vehicle number must pass the format check and be at most 20
                            // characters; both messages can appear together.
                            if (!string.IsNullOrWhiteSpace(eItem.VehicleNo))
                            {
                                if (!objBE.IsValidVehicleNo(eItem.VehicleNo))
                                {
                                    invalidMsg.Add("Vehicle No is not valid.It allows alphanumeric characters only.");
                                }
                                if (eItem.VehicleNo.Length > 20)
                                {
                                    invalidMsg.Add("Vehicle No length must not exceeds 20.");
                                }
                            }
                            if (!string.IsNullOrWhiteSpace(eItem.TransId))
                            {                               
                                if (eItem.TransId.Length > 15)
                                {
                                    invalidMsg.Add("Trans Id length must not exceeds 15.");
                                }
                            }
                        }
                    }
                    // Modes 2, 3, 4 and 6 need a transport document number and a positive
                    // transport date.
                    if ((eItem.TransModeCode == 2 || eItem.TransModeCode == 3 || eItem.TransModeCode == 4)||eItem.TransModeCode == 6)
                    {
                        if (string.IsNullOrWhiteSpace(eItem.TransDocNo))
                        {
                            mandatoryMsg.Add("Trans DocNo");
                        }
                        if (!(eItem.iTransDate > 0))
                        {
                            mandatoryMsg.Add("Trans Date");
                        }

                    }

                    if(!string.IsNullOrWhiteSpace(eItem.TransName) && eItem.TransName.Length>25)
                    {
                        invalidMsg.Add("TransName length must not exceeds 25.");
                    }
                    if (!string.IsNullOrWhiteSpace(eItem.TransDocNo) && eItem.TransDocNo.Length > 16)
                    {
                        invalidMsg.Add("Trans DocNo length must not exceeds 16.");
                    }
                    if (!string.IsNullOrWhiteSpace(eItem.TransDate) && eItem.TransDate.Length > 10)
                    {
                        invalidMsg.Add("Trans Date length must not exceeds 10.");
                    }
                    // For modes 2 to 4, when both dates are set, a transport date before the
                    // invoice date is reported; equal dates pass.
                    if ((eItem.TransModeCode == 2 || eItem.TransModeCode == 3) || eItem.TransModeCode == 4)
                    {
                        if (eItem.iInvDate>0&&eItem.iTransDate>0)
                        {
                            if (eItem.iTransDate < eItem.iInvDate)
                            {
                                invalidMsg.Add("Transport document date should be greater than or equal to Document date.");
                            }
                        }
                    }
                    // Any set transport date later than today is reported, whatever the mode.
                    if (eItem.iTransDate > 0)
                    {
                        if (eItem.iTransDate > nCurDate)
                        {
                            invalidMsg.Add("Transport document date should be less than or equal to current date.");
                        }
                    }
                }

                // Repeats are removed before writing, so a message raised by many rows or by more
                // than one check appears only once.
                mandatoryMsg = mandatoryMsg.Distinct().ToList<string>();
                foreach (string sMsg in mandatoryMsg)
                {
                    // Messages are appended after whatever the caller already put in sLogManMsg,
                    // one per line.
                    sLogManMsg = sLogManMsg + sMsg + " is mandatory." + Environment.NewLine;
                }
                invalidMsg = invalidMsg.Distinct().ToList<string>();
                foreach (string sMsg in invalidMsg)
                {
                    sLogManMsg = sLogManMsg + sMsg  + Environment.NewLine;
                }

                // The result is decided by the whole string, so earlier caller text also makes
                // this return false.
                if (!string.IsNullOrEmpty(sLogManMsg))
                {
                    return false;
                }
            }
            catch (Exception Ex)
            {
                // Any exception, such as a null field hitting Length or Trim, is logged and
                // reported as failed validation, leaving sLogManMsg with whatever was appended
                // before the throw.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLEWaybill] CheckValidDataLog : " + Ex.Message);
                return false;
            }
            // Reached only when no message was written and sLogManMsg was empty on entry.
            return true;
        }
    }
}

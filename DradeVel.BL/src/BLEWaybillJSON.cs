/*
 * Checks e-way bill rows before export and collects every problem into one message, then writes
 * that message to a timestamped log file that can be opened on request. It also reads the company
 * database to tell whether a voucher type has e-invoicing or an export delivery-note section, and
 * keeps the portal's error-code list in memory after the first non-empty reply.
 * CheckValidDataReportLog makes two passes over the rows. The first pass checks each distinct
 * product once. The second pass checks each document's header, party and transport fields.
 * Messages from both passes are deduplicated and then joined.
 */
using System;
using SetLog = TelsaRix.Schema.SetLog;
using System.Collections.Generic;
using System.Data;
using Focus.GSTN.API.Models.EWayBill;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using System.Linq;
using System.IO;

namespace DradeVel.BL
{
    /// <summary>
    /// Bl for EWaybillJSON JSON
    /// </summary>
    public partial class BLEWaybill
    {
        /// <summary>
        /// Returns true when nothing is wrong, and in that case sLogManMsg is left as it was. When
        /// any check fails, it returns false and puts the joined messages in sLogManMsg. If an
        /// exception occurs, the method also returns false, but sLogManMsg is left unchanged, so
        /// the caller can see a failure with no message text. A null string field that is read with
        /// Trim, Replace or Length before any null test lands in that catch.
        /// </summary>
        private bool CheckValidDataReportLog(List<EWayBillExcelJSON> lstJSTemp, bool bPurchase, bool bProductName, ref string sLogManMsg,bool bValidateHSN=true)
        {
            try
            {
                List<string> lstManLogs = new List<string>();

                string sLogMsg = string.Empty;

                List<ValidateProduct> lstProdJSON = new List<ValidateProduct>();
                // Projects each row down to just the product fields that the product checks need,
                // so that products can be checked apart from documents.
                lstProdJSON = lstProdJSON.Concat(lstJSTemp.Select(x=>new ValidateProduct() { Name = x.Product, HSN = x.HSN, Units = x.Units,FUnits=x.FUnits ,ProductCode = x.ProductCode}).ToList()).ToList();
                // Products are grouped by Name plus ProductCode and only the first row of each
                // group is kept. If two rows name the same product with different HSN or Units
                // values, only the first row's values are checked.
                lstProdJSON = lstProdJSON.GroupBy(x => new { x.Name, x.ProductCode }).Select(x => x.First()).ToList();
                // Products whose name is empty once all spaces are removed are skipped altogether,
                // so they get no HSN or Units checks.
                var lstProduct = lstProdJSON.Where(x =>  Convert.ToString(x.Name.Replace(" ", "").ToString()) != "").ToList<ValidateProduct>();
                foreach (var lPr in lstProduct)
                {
                    string sCmnEntry = string.Empty;
                    // The 100-character name limit only applies when bProductName is false.
                    if (!bProductName)
                    {
                        if (lPr.Name.Length > 100)
                        {
                            sCmnEntry += " Product Code length must not exceeds 100.";
                        }
                    }

                    // When bValidateHSN is false, a blank HSN passes and is not checked at all. A
                    // non-blank HSN is always checked. The else-if chain reports only the first
                    // failure, so a 9-character HSN gets the length message and never reaches
                    // IsValidHSN.
                    if (bValidateHSN || !string.IsNullOrWhiteSpace(lPr.HSN.Trim()))
                    {
                        if (string.IsNullOrWhiteSpace(lPr.HSN))
                        {
                            sCmnEntry += " HSN is mandatory.";
                        }
                        else if (lPr.HSN.Length > 8)
                        {
                            sCmnEntry += " HSN Code length must not exceeds 8.";
                        }
                        else if (!objBE.IsValidHSN(lPr.HSN.ToString()))
                        {
                            sCmnEntry += " HSN Code is not valid.";
                        }
                    }

                    // Units are only checked when an HSN is present. An HSN that starts with "99"
                    // makes Units optional but still limited to 50 characters. For example, HSN
                    // "998314" with blank Units passes, while HSN "8471" with blank Units gets
                    // "Units is mandatory."
                    if (!string.IsNullOrWhiteSpace(lPr.HSN.Trim()))
                    {
                        if (lPr.HSN.Trim().StartsWith("99"))
                        {
                            if (!string.IsNullOrWhiteSpace(lPr.Units) && lPr.Units.Length > 50)
                            {
                                sCmnEntry += " Units length must not exceeds 50.";
                            }
                        }
                        else
                        {
                            if (string.IsNullOrWhiteSpace(lPr.Units))
                            {
                                sCmnEntry += " Units is mandatory.";
                            }
                            else if (lPr.Units.Length > 50)
                            {
                                sCmnEntry += " Units length must not exceeds 50.";
                            }
                        }
                    }

                    // Each product with problems adds one line, such as "[Product : Bolt (B01)]
                    // HSN is mandatory.". The part in parentheses is left out when ProductCode is
                    // empty.
                    if (!string.IsNullOrEmpty(sCmnEntry))
                    {
                        string sProdCode = string.Empty;
                        if (!string.IsNullOrEmpty(lPr.ProductCode))
                        {
                            sProdCode = " (" + lPr.ProductCode + ")";
                        }
                        lstManLogs.Add("[Product : " + lPr.Name + sProdCode + "]" + sCmnEntry + Environment.NewLine);
                    }
                }

                // Today's date in the same integer form as iInvDate and iTransDate. It is the
                // upper bound for both the document date and the transport date below.
                int iInvDate = objBLDT.DateToInt(System.DateTime.Now);

                foreach (var lJS in lstJSTemp)
                {
                    // Gathers all messages for one document. Each message carries the voucher type
                    // and number, so the joined log shows which document it belongs to.
                    string inEntry = string.Empty;

                    if (lJS.iInvDate > iInvDate)
                    {
                        inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] The Document Date should be less than or equal to current date" + Environment.NewLine;
                    }

                    if (string.IsNullOrWhiteSpace(lJS.SupplyTypeAbbr))
                    {
                        inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] Supply Type is mandatory." + Environment.NewLine;
                    }
                    else if (lJS.SupplyTypeAbbr.Length > 7)
                    {
                        inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] Supply Type length must not exceeds 7." + Environment.NewLine;
                    }

                    // This check sits outside the else-if chain above, so it runs whatever the
                    // earlier result was. A single Supply Type value can therefore get two
                    // messages.
                    if (!objBE.IsValidSupplyType(lJS.SupplyTypeAbbr))
                    {
                        inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] Supply Type is not valid.It allows only (I/O)." + Environment.NewLine;
                    }

                    // Only negative sub-type codes count as missing here. Zero passes this test
                    // and is left to IsValidSubSupplyType.
                    if (lJS.SubTypeCode < 0)
                    {
                        inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] Sub Type selection is mandatory." + Environment.NewLine;
                    }

                    if(!objBE.IsValidSubSupplyType(lJS.SubTypeCode.ToString()))
                    {
                        inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] Sub Supply Type is not valid." + Environment.NewLine;
                    }
                    else
                    {
                        // Sub type 8 is the only code that needs a description, and that
                        // description may be at most 20 characters long.
                        if (lJS.SubTypeCode == 8)
                        {
                            if(string.IsNullOrWhiteSpace(lJS.SubSupplyDescription))
                            {
                                inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] Sub Supply Description is mandatory." + Environment.NewLine;
                            }
                            else
                            {
                                if (lJS.SubSupplyDescription.Length>20)
                                {
                                    inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] Sub Supply Description length must not exceeds 20." + Environment.NewLine;
                                }
                            }
                        }
                    }

                    if (string.IsNullOrWhiteSpace(lJS.DocTypeAbbr))
                    {
                        inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] Doc Type is mandatory." + Environment.NewLine;
                    }
                    else
                    {
                        if (lJS.DocTypeAbbr.Length>10)
                        {
                            inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] Doc Type length must not exceeds 10." + Environment.NewLine;
                        }
                    }

                    // Like the supply type check, this runs apart from the mandatory and length
                    // checks. A Doc Type that is blank or too long can collect a second message
                    // here.
                    if (!objBE.IsValidDocType(lJS.DocTypeAbbr))
                    {
                        inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] Doc Type is not valid.It allows only (INV/BIL/BOE/CHL/CNT/OTH)." + Environment.NewLine;
                    }

                    if (string.IsNullOrWhiteSpace(lJS.InvNo))
                    {
                        inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] Doc No is mandatory." + Environment.NewLine;
                    }
                    else if (lJS.InvNo.Length > 20)
                    {
                        inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] Doc No length must not exceeds 20." + Environment.NewLine;
                    }
                    else if (!objBE.IsValidInvoiceNo(lJS.InvNo))
                    {
                        inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] Doc No is not valid." + Environment.NewLine;
                    }

                    // Only presence and a maximum of 10 characters are checked for the date text.
                    // The date limit uses iInvDate, which is checked above.
                    if (string.IsNullOrWhiteSpace(lJS.InvDate))
                    {
                        inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] Doc Date is mandatory." + Environment.NewLine;
                    }
                    else if (lJS.InvDate.Length > 10)
                    {
                        inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] Doc Date length must not exceeds 10." + Environment.NewLine;
                    }

                    // Transaction types and transport modes are both validated by
                    // IsValidTransTypeandTransMode. Zero or negative counts as not selected.
                    if (lJS.TransactionTypeCode <= 0)
                    {
                        inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] Transaction Type selection is mandatory." + Environment.NewLine;
                    }
                    else if (!objBE.IsValidTransTypeandTransMode(lJS.TransactionTypeCode.ToString()))
                    {
                        inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] Transaction Type is not valid." + Environment.NewLine;
                    }

                    string strUnder=string.Empty;
                    string strOther = string.Empty;
                    // Picks the label for each party. For a purchase, the customer fields (Cust*)
                    // are reported as "From" and the company's own fields (Pref*) as "To". For a
                    // sale, the labels are the other way round.
                    if (bPurchase)
                    {
                        strUnder = "From";
                        strOther = "To";
                    }
                    else
                    {
                        strUnder = "To";
                        strOther = "From";
                    }

                    // A result greater than -1 is the position of a character that names may not
                    // contain, so any such character rejects the name.
                    if (objBLgen.GetSpecialCharIndexforAccount(lJS.CustName)>-1)
                    {
                        inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] " +  strUnder + "TrdName Account/Pref Company Name ("+ lJS.CustName + ") contains other than ('-','&','(),','.' and '/' characters). EWaybill tool does not allow this Account/Pref Company Name (Change your name)." + Environment.NewLine;
                    }

                    if (lJS.CustName.Length>100)
                    {
                        inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] " + strUnder + "TrdName length must not exceeds 100." + Environment.NewLine;
                    }

                    if (string.IsNullOrWhiteSpace(lJS.CustGSTIN))
                    {
                        inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] " + strUnder + " Gstin is mandatory." + Environment.NewLine;
                    }
                    else if (!objBE.IsValidFromToGSTIN(lJS.CustGSTIN))
                    {
                        inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] ." + strUnder + " Gstin is not valid." + Environment.NewLine;
                    }

                    // The address and city lengths are read without a null test, so these fields
                    // must be non-null strings.
                    if (lJS.CustAddress1.Length>120)
                    {
                        inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] " + strUnder + " Address1 length must not exceeds 120." + Environment.NewLine;
                    }

                    if (lJS.CustAddress2.Length > 120)
                    {
                        inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] " + strUnder + " Address2 length must not exceeds 120." + Environment.NewLine;
                    }
                    
                    if (lJS.CustCity.Length>50)
                    {
                        inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] " + strUnder + " Place length must not exceeds 50." + Environment.NewLine;
                    }

                    // PIN checks on the customer side are nested. A blank PIN gets only the
                    // mandatory message, and the length and IsValidFromToPincode checks run only
                    // on non-blank values.
                    if (string.IsNullOrWhiteSpace(lJS.CustPIN))
                    {
                        inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] " + strUnder + " Pincode is mandatory." + Environment.NewLine;
                    }
                    else
                    {
                        if (lJS.CustPIN.Length>6)
                        {
                            inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] " + strUnder + " Pincode length must not exceeds 6." + Environment.NewLine;
                        }
                        else if (!objBE.IsValidFromToPincode(lJS.CustPIN))
                        {
                            inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] " + strUnder + " Pincode is not valid." + Environment.NewLine;
                        }
                    }
                    // State checks are skipped for imports and for exports with ExportType 0 or 1.
                    // For a purchase, only CustVenStateCode being above zero is required. For a
                    // sale, CustStateCode must also pass IsValidFromToStateCode.
                    if (!((lJS.sBType == "EXP" && (lJS.ExportType == 0 || lJS.ExportType == 1)) || lJS.sBType=="IMP"))
                    {
                        if (bPurchase)
                        {
                            if (lJS.CustVenStateCode <= 0)
                            {
                                inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] " + strUnder + " State Name selection is mandatory." + Environment.NewLine;
                            }
                        }
                        else
                        {
                            if (lJS.CustStateCode <= 0)
                            {
                                inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] " + strUnder + " State Name selection is mandatory." + Environment.NewLine;
                            }
                            else if (!objBE.IsValidFromToStateCode(lJS.CustStateCode.ToString()))
                            {
                                inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] " + strUnder + " State Code is not valid." + Environment.NewLine;
                            }
                        }
                    }

                    if (objBLgen.GetSpecialCharIndexforAccount(lJS.PrefCompName) > -1)
                    {
                        inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] " + strOther + "TrdName Account/Pref Company Name (" + lJS.PrefCompName + ") contains other than ('-','&','(),','.' and '/' characters). EWaybill tool does not allow this Account/Pref Company Name (Change your name)." + Environment.NewLine;
                    }

                    if (lJS.PrefCompName.Length > 100)
                    {
                        inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] " + strOther + "TrdName length must not exceeds 100." + Environment.NewLine;
                    }

                    if (string.IsNullOrWhiteSpace(lJS.PrefGSTIN))
                    {
                        inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] " + strOther + " Gstin is mandatory." + Environment.NewLine;
                    }
                    else if (!objBE.IsValidFromToGSTIN(lJS.PrefGSTIN))
                    {
                        inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] ." + strOther + " Gstin is not valid." + Environment.NewLine;
                    }

                    if (lJS.PrefAddress1.Length > 120)
                    {
                        inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] " + strOther + " Address1 length must not exceeds 120." + Environment.NewLine;
                    }

                    if (lJS.PrefAddress2.Length > 120)
                    {
                        inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] " + strOther + " Address2 length must not exceeds 120." + Environment.NewLine;
                    }

                    if (lJS.PrefCity.Length > 50)
                    {
                        inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] " + strOther + " Place length must not exceeds 50." + Environment.NewLine;
                    }

                    // Unlike the customer side, the mandatory test here is not linked to the tests
                    // that follow. A blank PrefPIN still goes on to the length and
                    // IsValidFromToPincode checks.
                    if (string.IsNullOrWhiteSpace(lJS.PrefPIN))
                    {
                        inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] " + strOther + " Pincode is mandatory." + Environment.NewLine;
                    }                
                    if (lJS.PrefPIN.Length > 6)
                    {
                        inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] " + strOther + " Pincode length must not exceeds 6." + Environment.NewLine;
                    }
                    else if (!objBE.IsValidFromToPincode(lJS.PrefPIN))
                    {
                        inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] " + strOther + " Pincode is not valid." + Environment.NewLine;
                    }

                    // Uses the same import/export exemption as the customer side. Here the state
                    // code must be above zero and must also pass IsValidFromToStateCode, whether
                    // the voucher is a purchase or a sale.
                    if (!((lJS.sBType == "EXP" && (lJS.ExportType == 0 || lJS.ExportType == 1)) || lJS.sBType=="IMP"))
                    {
                        if (lJS.PrefStateCode <= 0)
                        {
                            inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] " + strOther + " State Name selection is mandatory." + Environment.NewLine;
                        }
                        else if (!objBE.IsValidFromToStateCode(lJS.PrefStateCode.ToString()))
                        {
                            inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] " + strOther + " State Code is not valid." + Environment.NewLine;
                        }
                    }

                    if (lJS.TransModeCode <= 0)
                    {
                        inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] Trans Mode selection is mandatory." + Environment.NewLine;
                    }
                    else if (lJS.TransModeCode != 5 && lJS.TransModeCode != 6 && !objBE.IsValidTransTypeandTransMode(lJS.TransModeCode.ToString()))
                    {
                        inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] Trans Mode is not valid." + Environment.NewLine;
                    }

                    // The valid distance range is 1 to 4000 inclusive. For example, 0 gets the
                    // mandatory message and 4500 gets the upper-limit message.
                    if (lJS.ApproxKM <= 0)
                    {
                         inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] Approx KM selection is mandatory." + Environment.NewLine;
                    }
                    else if (lJS.ApproxKM>4000)
                    {
                        inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] Approx KM cannot be greater than 4000 km." + Environment.NewLine;
                    }

                    if (!string.IsNullOrWhiteSpace(lJS.TransName) && lJS.TransName.Length>25)
                    {
                        inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] TransName length must not exceeds 25." + Environment.NewLine;
                    }
                    if (!string.IsNullOrWhiteSpace(lJS.TransDocNo) && lJS.TransDocNo.Length>20)
                    {
                        inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] Trans DocNo length must not exceeds 20." + Environment.NewLine;
                    }
                    if (!string.IsNullOrWhiteSpace(lJS.TransDate) && lJS.TransDate.Length > 10)
                    {
                        inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] Trans Date length must not exceeds 10." + Environment.NewLine;
                    }

                    // Modes 1 and 6 need a vehicle. Mode 6 requires VehicleNo itself, while mode 1
                    // accepts either VehicleNo or TransId. Because mode 6 is excluded from the
                    // combined test, a blank VehicleNo under mode 6 goes to the else branch, where
                    // nothing more is added.
                    if (lJS.TransModeCode == 1 || lJS.TransModeCode == 6)
                    {
                        if (lJS.TransModeCode == 6)
                        {
                            if (string.IsNullOrWhiteSpace(lJS.VehicleNo))
                            {
                                inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] Vehicle No is mandatory." + Environment.NewLine;
                            }
                        }
                        if (string.IsNullOrWhiteSpace(lJS.VehicleNo) && string.IsNullOrWhiteSpace(lJS.TransId) && lJS.TransModeCode != 6)
                        {
                            inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] Vehicle No/Trans Id is mandatory." + Environment.NewLine;
                        }
                        else
                        {
                            if (!string.IsNullOrWhiteSpace(lJS.VehicleNo)){
                                // The format check and the length check are independent. A
                                // 22-character value with symbols gets both messages.
                                if (!objBE.IsValidVehicleNo(lJS.VehicleNo))
                                {
                                    inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] Vehicle No is not valid.It allows alphanumeric characters only." + Environment.NewLine;
                                }
                                if (lJS.VehicleNo.Length > 20)
                                {
                                    inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] Vehicle No length must not exceeds 20." + Environment.NewLine;
                                }
                            }                       

                            if (!string.IsNullOrWhiteSpace(lJS.TransId))
                            {
                                if (lJS.TransId.Length > 15)
                                {
                                    inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] Trans Id length must not exceeds 15." + Environment.NewLine;
                                }
                            }
                        }                    
                    }


                    // Modes 2, 3, 4 and 6 need a transport document number and a transport date
                    // greater than zero.
                    if (lJS.TransModeCode == 2 || lJS.TransModeCode == 3 || lJS.TransModeCode == 4 || lJS.TransModeCode == 6)
                    {
                        if (string.IsNullOrWhiteSpace(lJS.TransDocNo))
                        {
                            inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] Trans DocNo is mandatory." + Environment.NewLine;
                        }
                        

                        if (lJS.iTransDate <= 0)
                        {
                            inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] Trans Date is mandatory." + Environment.NewLine;
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(lJS.TransName) && lJS.TransName.Length > 25)
                    {
                        inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] TransName length must not exceeds 25." + Environment.NewLine;
                    }
                    // This check works together with the 20-character check above. An 18-character
                    // TransDocNo gets only this 16-character message, while a 25-character one
                    // gets both.
                    if (!string.IsNullOrWhiteSpace(lJS.TransDocNo) && lJS.TransDocNo.Length > 16)
                    {
                        inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] Trans DocNo length must not exceeds 16." + Environment.NewLine;
                    }
                    if (!string.IsNullOrWhiteSpace(lJS.TransDate) && lJS.TransDate.Length > 10)
                    {
                        inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] Trans Date length must not exceeds 10." + Environment.NewLine;
                    }

                    // For modes 2 to 4, the transport date may not be earlier than the document
                    // date. The comparison is skipped when either date is zero or below, and mode
                    // 6 is not checked here.
                    if (lJS.TransModeCode == 2 || lJS.TransModeCode == 3 || lJS.TransModeCode == 4)
                    {
                        if (lJS.iInvDate > 0 && lJS.iTransDate > 0)
                        {
                            if (lJS.iTransDate < lJS.iInvDate)
                            {
                                inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] Transport document date should be greater than or equal to Document date." + Environment.NewLine;
                            }
                        }
                    }
                    // Any positive transport date, whatever the mode, must not be later than
                    // today.
                    if (lJS.iTransDate > 0)
                    {
                        if (lJS.iTransDate > iInvDate)
                        {
                            inEntry += "[VoucherType : " + lJS.VName + " and VoucherNo : " + lJS.InvNo + "] Transport document date should be less than or equal to current date." + Environment.NewLine;
                        }
                    }


                    // A document with no problems adds nothing, so the final log only names
                    // documents that failed.
                    if (!string.IsNullOrEmpty(inEntry.Trim()))
                    {
                        lstManLogs.Add(inEntry);
                    }
                }


                // Distinct removes whole entries that are exactly the same. For example, two rows
                // with the same voucher type, number and problems produce a single entry, but
                // repeated lines inside one entry stay.
                lstManLogs = lstManLogs.Distinct().ToList();
                foreach (string str in lstManLogs)
                {
                    sLogMsg += str;
                }


                if (!string.IsNullOrEmpty(sLogMsg.Trim()))
                {
                    sLogManMsg = sLogMsg;
                    return false;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLEWaybill] CheckValidDataReportLog : " + ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the message to the log file and then, if bOPen is set, opens it. Any error from
        /// either step is logged and not passed to the caller.
        /// </summary>
        public void EWaybillLogOpen(string sMessage, string sFileName, bool bOPen)
        {
            try
            {
                EWaybillLog(sMessage, sFileName);
                if (bOPen)
                {
                    EWaybillLogOpen(sFileName);
                }

            }
            catch (Exception ex)
            {
                SetLog.Log("DradeVelBL", DateTime.Now.ToString() + " EWaybillLogOpen : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Each call replaces the file in DradeVelLog under the application base folder, creating
        /// the folder if needed. The old content is not kept.
        /// </summary>
        public void EWaybillLog(string content, string sFileName)
        {
            var sDesPath = AppDomain.CurrentDomain.BaseDirectory.ToString() + "DradeVelLog";
            if (!Directory.Exists(sDesPath))
            {
                Directory.CreateDirectory(sDesPath);
            }

            if (File.Exists(sDesPath + "\\" + sFileName))
            {
                File.Delete(sDesPath + "\\" + sFileName);
            }

            string Pth = sDesPath + "\\" + sFileName;
            // The file was deleted just above, so OpenOrCreate always starts a new file and the
            // seek to the end lands at position 0.
            FileStream myFsNew = new FileStream(Pth, FileMode.OpenOrCreate, FileAccess.ReadWrite);
            StreamWriter mySW = new StreamWriter(myFsNew);
            mySW.BaseStream.Seek(0, SeekOrigin.End);

            // Each line break in the content is followed by a date-time and "[E-Way Bill]" prefix,
            // so every line is stamped. For example, "A"+NewLine+"B" becomes two stamped lines.
            // Content that ends with a line break, as the validation messages do, ends with a
            // stamped line that is otherwise empty.
            content = content.Replace(System.Environment.NewLine, Environment.NewLine + DateTime.Now.ToShortDateString() + "-" + DateTime.Now.ToShortTimeString() + " [E-Way Bill] ");

            mySW.WriteLine(DateTime.Now.ToShortDateString() + "-" + DateTime.Now.ToShortTimeString() + " [E-Way Bill] " + content);
            mySW.Flush();
            // Closing the writer also closes the FileStream it wraps, which releases the file so
            // that it can be opened afterwards.
            mySW.Close();

        }

        /// <summary>
        /// Creates the folder but not the file, so EWaybillLog must have written sFileName first,
        /// as the three-argument overload does. The path is passed to Process.Start so the system
        /// opens the file.
        /// </summary>
        public void EWaybillLogOpen(string sFileName)
        {
            var sDesPath = AppDomain.CurrentDomain.BaseDirectory.ToString() + "DradeVelLog";
            if (!Directory.Exists(sDesPath))
            {
                Directory.CreateDirectory(sDesPath);
            }
            string Pth = sDesPath + "\\" + sFileName;
            System.Diagnostics.Process.Start(Pth);
        }

        public bool IsEInvoiceEnabled(int iCompId,int iVoucherType, ref string strError)
        {
            bool bEInvoiceEnabled = false;
            try
            {
                // Uses the current year's section and voucher tables. A row exists only when the
                // voucher type has an e-invoice section there. EInvoiceEnabled is a count over all
                // of cGST_EInvoice, so the result is true when that section exists and the table
                // holds at least one row. Only the first row is read.
                string strTestQry = "select (select COUNT(iEInvoiceId) from cGST_EInvoice) EInvoiceEnabled,iEInvoiceSId from cGST_EInvoiceSections_" + GetiYearID.iYearID.ToString() + " s JOIN cCore_Vouchers_" + GetiYearID.iYearID.ToString() + " vtypes ON vtypes.iVoucherType=s.iVoucherType WHERE s.iVoucherType = " + iVoucherType.ToString();
                DataSet dsTest = objBLreg.GetData(strTestQry, ref strError, iCompId);
                if (dsTest != null)
                {
                    if (dsTest.Tables[0].Rows.Count > 0)
                    {
                        if (Convert.ToInt32(dsTest.Tables[0].Rows[0]["EInvoiceEnabled"]) > 0)
                        {
                            bEInvoiceEnabled = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SetLog.Log("DradeVelBL", DateTime.Now.ToString() + "[BLEWaybill] IsEInvoiceEnabled : " + ex.Message + Environment.NewLine);
                // On failure, the exception text is returned through strError and the result stays
                // false.
                strError = ex.Message;
            }
            return bEInvoiceEnabled;
        }

        public bool IsEXPDeliveryNoteV(int iCompId,int iVoucherType)
        {
            bool bVoucher = false;
            try
            {
                // Finds a section for this voucher type in the current year's table with
                // iNatureOfDocument 3, section name 'EXP' and bEWaybill set. Any matching row
                // makes the result true.
                string strTestQry = "SELECT iSId FROM cGST_Sections_" + GetiYearID.iYearID.ToString() + " s JOIN cCore_Vouchers_" + GetiYearID.iYearID.ToString() + " vt ON vt.iVoucherType=s.iVoucherType WHERE s.iNatureOfDocument = 3 AND s.sSectionName = 'EXP' AND s.bEWaybill = 1 AND s.iVoucherType =" + iVoucherType.ToString();

                // The error text from GetData goes to the shared sError field, not to the caller,
                // and the method only tests for rows.
                DataSet dsTest = objBLreg.GetData(strTestQry, ref sError, iCompId);
                if (dsTest != null)
                {
                    if (dsTest.Tables[0].Rows.Count > 0)
                    {
                        bVoucher = true;
                    }
                }
            }

            catch(Exception Ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLEWaybill] IsEXPDeliveryNoteV : " + Ex.Message + Environment.NewLine);                
            }
            return bVoucher;
        }

        /// <summary>
        /// Returns the cached list when it holds items. Otherwise it calls the portal and returns
        /// that reply, or an empty list. The cached list is returned as the same object, so changes
        /// a caller makes to it also change the cache.
        /// </summary>
        public List<Focus.GSTN.API.Models.EWayBill.ErrorList> GetErrorList(string gstin, string authtoken, string sek, byte[] appkbyte = null)
        {
            List<Focus.GSTN.API.Models.EWayBill.ErrorList> lstErrList = new System.Collections.Generic.List<Focus.GSTN.API.Models.EWayBill.ErrorList>();
            try
            {
                if (_EWBErrorList == null || !(_EWBErrorList.Count > 0))
                {
                    // The call is made once per request. Exceptions (logged by the catch below)
                    // and empty replies leave the cache empty so a later call tries again, and
                    // only a non-empty list is cached.
                    lstErrList = _EWayBillAPI.GetErrorList(gstin, authtoken, sek, appkbyte) ?? lstErrList;
                    if (lstErrList.Count > 0)
                    {
                        _EWBErrorList = lstErrList;
                    }

                }
                else
                {
                    lstErrList = _EWBErrorList;
                }
            }
            catch (Exception Ex)
            {
                // After an exception, the caller gets the empty list that was created at the
                // start.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [GenerateEWaybillPDF] GetErrorList : " + Ex.Message);
            }
            return lstErrList;
        }
    }
}

/*
 * Builds the e-way bill line data and, when enabled, an SMS text for a voucher. It reads the
 * company's e-way bill settings and GST preferences, and an optional per-entity tag can override
 * whether content is shown and whether an SMS is prepared. It then checks that the voucher's
 * mapped fields include eTransType and validates product HSN and units. It checks every tax line's
 * rates against a fixed list of allowed rates, and finally loads the mapped entry rows and merges
 * them by HSN, units, vehicle and rates. Settings are passed back to the caller through the ref
 * header, SmsBtn and Conformationmsg.
 */
using Focus.Common.DataStructs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Globalization;
using System.Xml.Serialization;
using System.Xml.XPath;


namespace DradeVel.IXVEBEX
{
    public partial class ClsTriggersW
    {
        /// <summary>
        /// Generate Sms Message And It Will Check Ewaybill Conditions
        /// </summary>
        public List<DradeVel.DataStructs.EWayBillBody> GenerateEWayBillData(bool bFocusVersion,int iCompanyId, int iHeaderId, string sVoucherNo,int iVoucherType,  int iFATag, int iVoucherDate, int iBook, string [] sArrProducts, ref DradeVel.DataStructs.EWayBillHeader objEWayBillHeader, List<TelbeDex.EWayBillTaxes> lstTaxesTemp, ref string sReferencemsg, List<Focus.Common.DataStructs.IdNamePair> lstMasterTags, ref string Conformationmsg, ref bool SmsBtn, List<DradeVel.DataStructs.Header> templstHeaderInfo)
        {
            // Result list returned on most exits, usually still empty; only a missing or unset
            // e-way bill configuration returns null instead, so callers must handle both.
            List<DradeVel.DataStructs.EWayBillBody> lstEWayEntryDetails = new List<DradeVel.DataStructs.EWayBillBody>();

            try
            {
                // A non-positive iBook skips all processing and falls through to return the empty
                // list.
                if (iBook > 0)
                {
                    string retValue = string.Empty;
                    List<string> retValueHSN = new List<string>();
                    string msg = string.Empty, msg2 = string.Empty, creMailAdd = string.Empty;
                    List<DradeVel.DataStructs.GSTFieldsMapping> lstDataMap = new List<DradeVel.DataStructs.GSTFieldsMapping>();
                    string sBType = string.Empty;
                    bool showContent = false;
                    bool bSendSmsBtnStatus = false;
                    string strGetiPosID = string.Empty;
                    string sGSTINIsGroup = string.Empty;
                    int shipAddress = 0, iShipAddASeperate = -1;
                    DradeVel.DataStructs.GSTEWayBill objEta = new DradeVel.DataStructs.GSTEWayBill();
                    string strEtaErrorMessage = "";
                    // Loads the company's e-way bill settings; a null result means the lookup
                    // failed and strEtaErrorMessage may hold the reason, which is logged below.
                    objEta = objBLPreferences.GetEWayBill(iCompanyId, ref strEtaErrorMessage);
                    if (objEta != null)
                    {
                        if (objEta.iEWId > 0)
                        {
                            // With voucher triggering switched off, nothing is built and the
                            // caller gets an empty list rather than null.
                            if (objEta.bVoucherTrigger == false)
                            {
                                return lstEWayEntryDetails;
                            }
                            // bVoucherTrigger is already known to be true here, so this
                            // effectively turns on content display whenever bShowcontent is set.
                            if (objEta.bShowcontent == true && objEta.bVoucherTrigger == true)
                            {
                                showContent = true;
                            }
                            // Message type 1 enables the SMS path and pushes the flag and
                            // configured mobile number back to the caller; type 2 only enables
                            // content display. Any other value leaves both flags as set above.
                            if (objEta.iSendMsgType == 1)
                            {
                                bSendSmsBtnStatus = true;
                                SmsBtn = bSendSmsBtnStatus;
                                objEWayBillHeader.Mobile = objEta.sMobileNo;
                            }
                            else if (objEta.iSendMsgType == 2)
                            {
                                showContent = true;
                            }
                        }
                        else
                        {
                            // Settings exist but carry no id, which is treated as "not configured"
                            // and reported as null.
                            return null;
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(strEtaErrorMessage))
                        {
                            Focus.Common.DataStructs.FConvert.LogFile("EwayBill.log", System.DateTime.Now.ToString() + " ClsTriggersW:GenerateEwayBillData : " + strEtaErrorMessage);
                        }
                        return null;
                    }
                    DradeVel.DataStructs.GSTPreferences objPrefInfo = new DradeVel.DataStructs.GSTPreferences();
                    int finyear = DradeVel.BL.GetiYearID.iYearID;
                    // Preferences are read for the current financial year and reuse the same
                    // error-message variable, so any text left from the earlier lookup can still
                    // be there.
                    objPrefInfo = objBLPreferences.GetPreferencesDetails(iCompanyId, finyear, ref strEtaErrorMessage);
                    if (objPrefInfo != null)
                    {
                        if (objPrefInfo.iCDId > 0)
                        {
                            shipAddress = objPrefInfo.iShippingDetails;
                            iShipAddASeperate = objPrefInfo.iShipAddIsASeperateMaster;

                            // When preferences name a tag master, GSTIN, PIN and the display/SMS
                            // flags come from the voucher's tag entry (iFATag) instead of from
                            // preferences. With iTag set but iFATag zero, neither source fills
                            // PrefGSTIN or PrefPIN.
                            if (objPrefInfo.iTag > 0)
                            {
                                int tag = iFATag;
                                // The master table name is resolved from the preference tag id.
                                // The entity row is only fetched when the name is non-empty.
                                string tableName = objBLGen.GetMasterTableName(iCompanyId, objPrefInfo.iTag, ref strEtaErrorMessage);
                                string masterName = tableName.Substring(tableName.LastIndexOf("_") + 1);
                                if (tag > 0)
                                {
                                    if (!string.IsNullOrEmpty(tableName))
                                    {
                                        DradeVel.DataStructs.ValidateMultiEntityTag stMultiEnityTag = objBLGen.GetEWayBillMultiEntityTagData(tag, tableName, ref strEtaErrorMessage);
                                        if (stMultiEnityTag != null)
                                        {
                                            // A tag entry replaces the company-level showContent
                                            // and SMS decisions, so an entity can switch either of
                                            // them off.
                                            if (stMultiEnityTag.ShowContent)
                                            {
                                                showContent = true;
                                            }
                                            else
                                            {
                                                showContent = false;
                                            }
                                            // SmsBtn is only ever raised here. A SendSMS other
                                            // than 1 clears the local flag but leaves the caller's
                                            // SmsBtn as it was set earlier.
                                            if (stMultiEnityTag.SendSMS == 1)
                                            {
                                                bSendSmsBtnStatus = true;
                                                SmsBtn = bSendSmsBtnStatus;
                                            }
                                            else
                                            {
                                                bSendSmsBtnStatus = false;
                                            }
                                            // The entity PIN is stored with all spaces removed,
                                            // and a blank PIN becomes an empty string.
                                            objEWayBillHeader.PrefPIN = string.IsNullOrWhiteSpace(Convert.ToString(stMultiEnityTag.PIN)) ? "" : Convert.ToString(stMultiEnityTag.PIN).Replace(" ", "");
                                            if (string.IsNullOrEmpty(stMultiEnityTag.GSTIN))
                                            {
                                                if (string.IsNullOrEmpty(stMultiEnityTag.GSTIN))
                                                {
                                                    decimal dTempChk = 0;
                                                    decimal dTAggteInFinancial = 0;
                                                    bool bIsgroup = false;
                                                    strEtaErrorMessage = string.Empty;
                                                    // Without a GSTIN on the entity itself, a
                                                    // group-level GSTIN is looked up. This call also
                                                    // returns the aggregate turnover of the last
                                                    // financial year, which overwrites the preference
                                                    // value used later by product validation.
                                                    sGSTINIsGroup = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompanyId, objPrefInfo.iTag, tag, ref bIsgroup, ref dTAggteInFinancial, ref dTempChk, ref strEtaErrorMessage);
                                                    if (!string.IsNullOrEmpty(sGSTINIsGroup))
                                                    {
                                                        objEWayBillHeader.PrefGSTIN = sGSTINIsGroup;
                                                    }
                                                    // This turnover figure is what GSTRValidateProduct
                                                    // receives below, so the entity's group figure takes
                                                    // precedence over the company preference.
                                                    objPrefInfo.fAggregateTurnOverLFY = dTAggteInFinancial;
                                                }
                                            }
                                            else
                                            {
                                                objEWayBillHeader.PrefGSTIN = stMultiEnityTag.GSTIN;
                                            }
                                        }
                                    }
                                }

                            }
                            else
                            {
                                //GSTIN and PIN from Preferences
                                objEWayBillHeader.PrefPIN = objPrefInfo.sPIN;
                                objEWayBillHeader.PrefGSTIN = objPrefInfo.sGSTIN;
                            }
                        }
                        else
                        {
                            // Only the case of preferences without a valid id is logged. A null
                            // preferences object passes silently, and objPrefInfo is still
                            // dereferenced later during product validation.
                            Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWEWayBill.log", System.DateTime.Now.ToString() + " [ClsTriggersW] GenerateEwayBillData - GetPreferencesDetails : " + strEtaErrorMessage);
                        }
                    }
                    // The export type is read from the header field "ex_tp". A value that does not
                    // parse as an integer leaves iExportType at 0, and that 0 is still written to
                    // the header.
                    List<DradeVel.DataStructs.Header> Subhdr = templstHeaderInfo.Where(x => x.sFieldName == "ex_tp").ToList();
                    if (Subhdr.Count > 0)
                    {
                        int iExportType = 0;

                        if (int.TryParse(Convert.ToString(Subhdr[0].FieldValue), out iExportType))
                        {

                        }
                        objEWayBillHeader.ExportType = iExportType;
                    }
                    // Nothing further is built unless content display or SMS is enabled. Otherwise
                    // the empty list is returned at the end.
                    if (showContent || bSendSmsBtnStatus)
                    {
                        sBType = objEWayBillHeader.BusinessType;
                        List<IdNamePair> lstVTypes = new List<IdNamePair>();
                        // Fetches the voucher types derived from the listed base types. Vouchers
                        // of those types are looked up with an empty business type below.
                        lstVTypes = objBLGen.GetVTypesByBaseVType("6400,1792,2048", ref strEtaErrorMessage, 0);
                        if (lstVTypes == null)
                        {
                            Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWEWayBill.log", System.DateTime.Now.ToString() + " [ClsTriggersW] GenerateEwayBillData : " + strError);
                        }
                        // For a voucher type outside that list, the header's business type is
                        // used, and export type 4 forces "EXP". For example, ExportType 4 with
                        // BusinessType "B2B" makes the mapping query use "EXP".
                        if (lstVTypes.Where(x => x.ID == iVoucherType).Count() <= 0)
                        {
                            if (objEWayBillHeader.ExportType == 4)
                            {
                                sBType = "EXP";
                            }
                            // The condition string limits the field mapping to rows whose
                            // bEWaybill flag is 1.
                            lstDataMap = objBLPreferences.GetVoucherMappingDatabyVtBt(iVoucherType, sBType, "s.bEWaybill = 1", ref strEtaErrorMessage, 0);

                        }
                        else
                        {
                            sBType = "";
                            lstDataMap = objBLPreferences.GetVoucherMappingDatabyVtBt(iVoucherType, "", "s.bEWaybill = 1", ref strEtaErrorMessage, 0);

                        }
                        if (lstDataMap.Count > 0)
                        {
                            if (lstDataMap.Count > 0)
                            {
                                // A mapping without an eTransType parameter is treated as
                                // unmapped. The method logs it and returns the still empty list
                                // before any validation.
                                if (lstDataMap.Where(x => x.sParameterName == "eTransType").ToList().Count <= 0)
                                {
                                    Focus.Common.DataStructs.FConvert.LogFile("EwayBill.log", System.DateTime.Now.ToString() + " GenerateEwayBillData : E-Way bill Voucher fields are not mapped.");
                                    return lstEWayEntryDetails;
                                }
                            }

                            // The product identifiers are joined with commas and fetched in one
                            // call. A product is flagged when its HSN or units are empty.
                            if (sArrProducts.Length > 0)
                            {
                                DradeVel.BL.GSTRValidate GSTRValidate = new DradeVel.BL.GSTRValidate();
                                string product = string.Join(",", sArrProducts);
                                if (!string.IsNullOrEmpty(product))
                                {
                                    List<DradeVel.DataStructs.ValidateProduct> lstProducts = objBLGen.GetProductData(product, ref strEtaErrorMessage);
                                    var lstTemp = lstProducts.Where(x => string.IsNullOrEmpty(x.HSN) || string.IsNullOrEmpty(x.Units)).ToList();
                                    if (lstTemp.Count() > 0)
                                    {
                                        if (lstProducts.Count > 0)
                                        {
                                            // Identical product rows are collapsed so that each
                                            // distinct product goes to the validator once.
                                            lstProducts = lstProducts.GroupBy(x => new { x.Name, x.HSN, x.ProductCode, x.Units, x.FUnits, x.ProdCategory, x.IsServc }).Select(y => new DradeVel.DataStructs.ValidateProduct() { Name = y.Key.Name, HSN = y.Key.HSN, ProductCode = y.Key.ProductCode, Units = y.Key.Units, FUnits = y.Key.FUnits, ProdCategory = y.Key.ProdCategory, IsServc = y.Key.IsServc }).ToList();
                                            var iDueDate = 0;
                                            // iDueDate becomes 6 when the voucher date is at or
                                            // above this threshold and stays 0 below it. The value
                                            // is passed straight to the validator.
                                            if (!(iVoucherDate < 132515841))
                                            {
                                                iDueDate = 6;
                                            }
                                            // The strings returned by the validator are
                                            // de-duplicated and kept in retValueHSN. When present,
                                            // they replace the single HSN in the SMS text.
                                            List<string> ReValidate = GSTRValidate.GSTRValidateProduct(lstProducts, ref strEtaErrorMessage, iDueDate, false, objPrefInfo.fAggregateTurnOverLFY, false, false, 0);
                                            if (ReValidate != null)
                                            {
                                                if (ReValidate.Count > 0)
                                                {
                                                    ReValidate = ReValidate.Distinct().ToList();

                                                    foreach (string value in ReValidate)
                                                    {
                                                        retValueHSN.Add(value);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // When every product has HSN and units, only the first
                                        // product's HSN is kept for the SMS text. This throws if
                                        // the lookup returned no products at all.
                                        retValue = lstProducts[0].HSN;
                                    }
                                }
                            }
                            List<TelbeDex.EWayBillTaxes> lstTax = new List<TelbeDex.EWayBillTaxes>();

                            // Allowed total GST percentages. An IGST rate, or the CGST plus SGST
                            // sum, must match one of these exactly, or the whole method stops.
                            List<double> lstTaxRate = new List<double>() { 0, 0.10, 0.25, 1.00, 1.50, 3.00, 5.00, 6.00, 7.50, 12.00, 18.00, 28.00 };
                            for (int iLineNo = 0; iLineNo < lstTaxesTemp.Count; iLineNo++)
                            {
                                int i = iLineNo;
                                decimal dTmpCGST = 0; decimal dTmpCGST1 = 0;
                                decimal dTmpSGST = 0; decimal dTmpSGST1 = 0;
                                decimal dTmpIGST = 0; decimal dTmpIGST1 = 0;
                                decimal dCess = 0; decimal dCess1 = 0;
                                decimal dTaxableValue = 0;
                                decimal dTaxabValue = 0;

                                dTmpCGST = Convert.ToDecimal(lstTaxesTemp[iLineNo].CGST);
                                dTmpCGST1 = Convert.ToDecimal(lstTaxesTemp[iLineNo].CGSTAmount);
                                dTmpSGST = Convert.ToDecimal(lstTaxesTemp[iLineNo].SGST);
                                dTmpSGST1 = Convert.ToDecimal(lstTaxesTemp[iLineNo].SGSTAmount);
                                dTmpIGST = Convert.ToDecimal(lstTaxesTemp[iLineNo].IGST);
                                dTmpIGST1 = Convert.ToDecimal(lstTaxesTemp[iLineNo].IGSTAmount);
                                dCess = Convert.ToDecimal(lstTaxesTemp[iLineNo].Cess);
                                dCess1 = Convert.ToDecimal(lstTaxesTemp[iLineNo].CessAmount);
                                dTaxableValue = Convert.ToDecimal(lstTaxesTemp[iLineNo].TaxableValue);
                                dTaxabValue = Convert.ToDecimal(lstTaxesTemp[iLineNo].TaxableAmount);
                                // A missing taxable amount is rebuilt from tax. For example, IGST
                                // 18% with 180 tax gives (100/18)*180, about 1000. CGST 9% plus
                                // SGST 9% with 90+90 tax gives the same. With no IGST and no
                                // CGST/SGST pair, it stays as read.
                                if (dTaxabValue <= 0)
                                {
                                    if (dTmpIGST > 0)
                                    {
                                        dTaxabValue = (100 / dTmpIGST) * dTmpIGST1;
                                        dTaxableValue = dTaxabValue;
                                    }
                                    else if (dTmpCGST > 0 && dTmpSGST > 0)
                                    {
                                        dTaxabValue = (100 / (dTmpCGST + dTmpSGST)) * (dTmpCGST1 + dTmpSGST1);
                                        dTaxableValue = dTaxabValue;
                                    }
                                }
                                // IGST takes precedence: when it is positive, CGST and SGST are
                                // not checked. For example, IGST 8 is not in the list, so the line
                                // number is logged and the empty list is returned.
                                if (dTmpIGST > 0)
                                {
                                    if (!lstTaxRate.Contains(Convert.ToDouble(dTmpIGST)))
                                    {
                                        Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWEWayBill.log", System.DateTime.Now.ToString() + " [ClsTriggersW] GenerateEwayBillData :Line No: " + (iLineNo + 1) + " has invalid tax rate(s).");
                                        return lstEWayEntryDetails;
                                    }
                                }
                                else if (dTmpCGST > 0 && dTmpSGST > 0)
                                {
                                    // Intra-state lines must split the rate evenly. For example,
                                    // CGST 6 with SGST 9 is rejected, while 9 and 9 pass because
                                    // 18 is allowed.
                                    if (dTmpCGST != dTmpSGST)
                                    {
                                        Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWEWayBill.log", System.DateTime.Now.ToString() + " [ClsTriggersW] GenerateEwayBillData :Line No: " + (iLineNo + 1) + " has CGST and SGST are different tax rates.");
                                        return lstEWayEntryDetails;
                                    }
                                    if (!lstTaxRate.Contains(Convert.ToDouble(dTmpCGST) + Convert.ToDouble(dTmpSGST)))
                                    {
                                        Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWEWayBill.log", System.DateTime.Now.ToString() + " [ClsTriggersW] GenerateEwayBillData :Line No: " + (iLineNo + 1) + " has invalid tax rate(s).");
                                        return lstEWayEntryDetails;
                                    }

                                }
                                // TaxableAmount is stored as the gross line value: taxable value
                                // plus all tax amounts. For example, 1000 + 90 + 90 + 0 + 0 =
                                // 1180.
                                lstTax.Add(new TelbeDex.EWayBillTaxes { CGST = dTmpCGST, SGST = dTmpSGST, IGST = dTmpIGST, Cess = dCess, TaxableValue = dTaxableValue, CGSTAmount = dTmpCGST1, SGSTAmount = dTmpSGST1, IGSTAmount = dTmpIGST1, CessAmount = dCess1, TaxableAmount = (dTaxableValue + dTmpCGST1 + dTmpSGST1 + dTmpIGST1 + dCess1) });
                            }
                            if (lstTax.Count > 0)
                            {
                                // The gross total of all tax lines becomes the invoice value in
                                // the SMS text. With an empty tax list, no SMS text or entry data
                                // is produced.
                                decimal tAbleAmt = lstTax.Sum(x => x.TaxableAmount);
                                if (lstDataMap != null)
                                {
                                    if (lstDataMap.Count > 0)
                                    {
                                        // The SMS text is these parts joined with single spaces,
                                        // in this order: the fixed prefix, transaction type name,
                                        // GSTIN, PIN, voucher number, invoice date, value, HSN or
                                        // validator strings, distance and vehicle number.
                                        if (bSendSmsBtnStatus)
                                        {
                                            List<string> sMessage = new List<string>();
                                            sMessage.Add("EWBG");
                                            sMessage.Add(((DradeVel.DataStructs.ETransType)objEWayBillHeader.eTransType).ToString());
                                            sMessage.Add(objEWayBillHeader.GSTIN);
                                            sMessage.Add(objEWayBillHeader.PIN);
                                            sMessage.Add(sVoucherNo);
                                            // Dashes in the invoice date are turned into slashes
                                            // for the message.
                                            sMessage.Add(objEWayBillHeader.InvoiceDate.Replace("-", "/"));
                                            // The amount is formatted with two decimals and a dot
                                            // separator regardless of machine culture. For
                                            // example, 1180 becomes "1180.00".
                                            sMessage.Add(tAbleAmt.ToString("F2", CultureInfo.InvariantCulture));
                                            if (retValueHSN.Count > 0)
                                            {
                                                foreach (string iHSN in retValueHSN)
                                                {
                                                    sMessage.Add(iHSN);
                                                }
                                            }
                                            else
                                            {
                                                sMessage.Add(retValue);
                                            }
                                            sMessage.Add(objEWayBillHeader.ApproxKM.ToString());
                                            sMessage.Add(objEWayBillHeader.VehicleNo);
                                            objEWayBillHeader.SMSMessage = String.Join(" ", sMessage.ToArray());
                                        }
                                        // Both alternatives need showContent, so the entry rows
                                        // are built whenever content is shown, whether or not SMS
                                        // is enabled. In that case, no confirmation message is
                                        // set.
                                        if ((showContent && bSendSmsBtnStatus) || (showContent && !bSendSmsBtnStatus))
                                        {
                                            // Loads the voucher's body rows using the field
                                            // mapping. An empty table skips the list building and
                                            // falls through to return the empty list.
                                            DataTable dtProdEntry = objBLPreferences.GetEWayBillEntryData(iCompanyId, iVoucherType, sVoucherNo, lstDataMap, ref strEtaErrorMessage);
                                            if (dtProdEntry.Rows.Count > 0)
                                            {
                                                List<DradeVel.DataStructs.EWayBillBody> lstTempRecords = objBLGen.ConvertToList<DradeVel.DataStructs.EWayBillBody>(dtProdEntry);
                                                decimal dTotOtherChrgs = 0.00M;
                                                decimal dTotrndOff = 0.00M;
                                                decimal dTotOtherValue = 0.00M;
                                                decimal dTotDiscount = 0.00M;
                                                decimal dTotCesAdVal = 0.00M;
                                                decimal dTotStateCesAmt = 0.00M;
                                                decimal dTotStateCesNonAdvlAmt = 0.00M;
                                                if (lstTempRecords.Count > 0)
                                                {
                                                    string pHSN = string.Empty;
                                                    string pUQC = string.Empty;
                                                    List<DradeVel.DataStructs.EWayBillBody> nameData = new List<DradeVel.DataStructs.EWayBillBody>();
                                                    List<DradeVel.DataStructs.EWayBillBody> tmpData = lstTempRecords;

                                                    // This walks the records once. Each time the
                                                    // HSN/units pair changes from the previous record,
                                                    // every record with that pair is given the first
                                                    // matching record's product name. The same pass
                                                    // accumulates the line-level charges.
                                                    for (int i = 0; i < lstTempRecords.Count; i++)
                                                    {
                                                        string sHSN = lstTempRecords[i].sHSN;
                                                        string sUQC = lstTempRecords[i].sUnits;
                                                        // Only a change from the immediately preceding pair
                                                        // triggers renaming. A pair that reappears later is
                                                        // renamed again to the same first name.
                                                        if (pHSN != sHSN || pUQC != sUQC)
                                                        {
                                                            var tempnamedata = tmpData.Where(x => x.sHSN == sHSN && x.sUnits == sUQC).ToList();
                                                            if (tempnamedata.Count > 0)
                                                            {
                                                                nameData = nameData.Concat(tempnamedata).ToList();

                                                            }
                                                            string value = lstTempRecords.Where(x => x.sHSN == sHSN && x.sUnits == sUQC).ToList()[0].sProduct;
                                                            var iTemp = lstTempRecords.Where(x => x.sHSN == sHSN && x.sUnits == sUQC).ToList();
                                                            foreach (var vId in iTemp)
                                                            {
                                                                vId.sProduct = value;
                                                            }
                                                            pHSN = sHSN;
                                                            pUQC = sUQC;
                                                        }
                                                        // The footer flags of the first record decide, for
                                                        // the whole voucher, whether a charge is summed per
                                                        // line (flag 0) or taken once from the footer (flag
                                                        // 1, below).
                                                        if (lstTempRecords[0].bFooterOthChg == 0)
                                                        {
                                                            dTotOtherChrgs = dTotOtherChrgs + lstTempRecords[i].OtherCharges;
                                                        }
                                                        if (lstTempRecords[0].bFooterCesNonAdVal == 0)
                                                        {
                                                            dTotCesAdVal = dTotCesAdVal + lstTempRecords[i].CesNonAdVal;
                                                        }
                                                        if (lstTempRecords[0].bFooterStateCes == 0)
                                                        {
                                                            dTotStateCesAmt = dTotStateCesAmt + lstTempRecords[i].StateCesAmt;
                                                        }
                                                        if (lstTempRecords[0].bFooterStateCesNonAdvlAmt == 0)
                                                        {

                                                            dTotStateCesNonAdvlAmt = dTotStateCesNonAdvlAmt + lstTempRecords[i].StateCesNonAdvlAmt;
                                                        }
                                                    }
                                                    // Round-off and discount have no per-line branch.
                                                    // They count only when their footer flag is 1 and
                                                    // are otherwise zero.
                                                    if (lstTempRecords[0].bFooterRoundOff == 1)
                                                    {
                                                        dTotrndOff = lstTempRecords[0].RoundOff;
                                                    }
                                                    if (lstTempRecords[0].bFooterOthChg == 1)
                                                    {
                                                        dTotOtherChrgs = lstTempRecords[0].OtherCharges;
                                                    }

                                                    if (lstTempRecords[0].bFooterDiscount == 1)
                                                    {
                                                        dTotDiscount = lstTempRecords[0].Discount;
                                                    }
                                                    if (lstTempRecords[0].bFooterCesNonAdVal == 1)
                                                    {
                                                        dTotCesAdVal = lstTempRecords[0].CesNonAdVal;
                                                    }

                                                    if (lstTempRecords[0].bFooterStateCes == 1)
                                                    {
                                                        dTotStateCesAmt = lstTempRecords[0].StateCesAmt;
                                                    }

                                                    if (lstTempRecords[0].bFooterStateCesNonAdvlAmt == 1)
                                                    {

                                                        dTotStateCesNonAdvlAmt = lstTempRecords[0].StateCesNonAdvlAmt;
                                                    }
                                                    // Combined other value. For example, other charges
                                                    // 50, state cess 10, state non-ad-valorem cess 0,
                                                    // round-off 0.4 and discount 20 give 50+10+0+0.4-20
                                                    // = 40.4. The non-ad-valorem cess total is kept
                                                    // apart in dTotCesAdVal.
                                                    dTotOtherValue = dTotOtherChrgs + dTotStateCesAmt + dTotStateCesNonAdvlAmt + dTotrndOff - dTotDiscount;
                                                }
                                                // Every record gets the same voucher-level totals.
                                                // Including them in the grouping key below therefore
                                                // does not split any group.
                                                for (int y = 0; y < lstTempRecords.Count; y++)
                                                {
                                                    lstTempRecords[y].OtherValueCalcValue = dTotOtherValue;
                                                    lstTempRecords[y].CesNonAdValCalcValue = dTotCesAdVal;
                                                }

                                                // Rows are merged by HSN, units, vehicle and the
                                                // four rates, and quantity and amounts are summed.
                                                // For example, two rows with the same key,
                                                // quantities 2 and 3 and taxable values 100 and 150,
                                                // become one row with quantity 5 and taxable value
                                                // 250.
                                                var query = lstTempRecords.GroupBy(x => new { x.sHSN, x.sUnits, x.VehicleNo, x.dCGSTRate, x.dSGSTRate, x.dIGSTRate, x.dCessRate, x.OtherValueCalcValue, x.CesNonAdValCalcValue }).Select(y => new DradeVel.DataStructs.EWayBillBody()
                                                {
                                                    sHSN = Convert.ToString(y.Key.sHSN),
                                                    sUnits = y.Key.sUnits,
                                                    VehicleNo = y.Key.VehicleNo,
                                                    dQuantity = y.Sum(z => z.dQuantity),
                                                    dIGSTRate = Convert.ToDecimal(y.Key.dIGSTRate),
                                                    dCGSTRate = Convert.ToDecimal(y.Key.dCGSTRate),
                                                    dSGSTRate = Convert.ToDecimal(y.Key.dSGSTRate),
                                                    dCessRate = Convert.ToDecimal(y.Key.dCessRate),
                                                    dTaxableValue = y.Sum(z => z.dTaxableValue),
                                                    dCGSTAmount = y.Sum(z => z.dCGSTAmount),
                                                    dSGSTAmount = y.Sum(z => z.dSGSTAmount),
                                                    dIGSTAmount = y.Sum(z => z.dIGSTAmount),
                                                    dCessAmount = y.Sum(z => z.dCessAmount),
                                                    OtherValueCalcValue = y.Key.OtherValueCalcValue,
                                                    CesNonAdValCalcValue = y.Key.CesNonAdValCalcValue,
                                                });
                                                List<DradeVel.DataStructs.EWayBillBody> lstlstAccountingEntry = query.ToList();
                                                if (lstlstAccountingEntry.Count > 0)
                                                {
                                                    lstEWayEntryDetails = lstlstAccountingEntry;
                                                }
                                                // Returns the merged rows as soon as entry data has
                                                // been read, skipping the SMS confirmation branch.
                                                return lstEWayEntryDetails;
                                            }
                                        }
                                        else if (bSendSmsBtnStatus)
                                        {
                                            // SMS-only mode builds no rows. The caller gets the
                                            // bracketed SMS text followed by a notice line to
                                            // confirm, together with an empty list.
                                            string msg1 = "[" + objEWayBillHeader.SMSMessage + "]" + Environment.NewLine + " It will send sms";
                                            Conformationmsg = msg1;
                                            return lstEWayEntryDetails;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Reached when a condition above short-circuits. The list is still empty at this
                // point.
                return lstEWayEntryDetails;
            }
            catch (Exception ex)
            {
                // Any exception is logged with only its message, and the list is returned as it
                // stood, so the caller sees an empty result rather than an error.
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWEWayBill.log", System.DateTime.Now.ToString() + " [ClsTriggersW] GenerateEWayBillData : " + ex.Message);
                return lstEWayEntryDetails;
            }
        }
    }
}

/*
 * Edits a Transaction's header extras and body rows in place through three handlers. GSTR2DataNA
 * shows the stored records that have no matching entry in the accounts and lets the user pick from
 * them. It then copies the first picked record's vendor, bill number and bill date into the
 * voucher and posts a one-unit product line whose CGST, SGST, IGST and Cess screen fields hold
 * each tax as a percentage of the invoice value. UpdateDataNAAccounts reads those bill fields, the
 * vendor and the product back and passes them to UpdateDNAAcctsData with the vendor's GSTIN and
 * the product's HSN/SAC. ISIGSTPOS works out a party state code and a supply-side state code from
 * preferences, shipping settings, tags or masters, then sets the voucher's place-of-supply and
 * IsIGST header fields. All three share the sError field with the business-layer calls, log
 * problems to files, and return false only when an exception is caught.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;



using DradeVel.BL;
using DradeVel.DataStructs;

using Focus.Common.DataStructs;

using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;

using FControls;

namespace DradeVel.UI
{
    public partial class ClsDradeVel
    {
        //-------------------------------------
        //Purpose: To Get Data not available coloumn details
        //-------------------------------------
        public bool GSTR2DataNA(Transaction objTrans, VWVoucherSettings objSettings, int iFieldId, string strFieldName, int iRowindex)
        {
            // Every path inside this try returns true, including the ones that log and stop early;
            // the caller sees false only when an exception reaches the catch below.
            try
            {
                Int64 igridrow = 0;
                int iexpsection = 0;
                decimal dInvoiceValue = 0;
                decimal iCGST = 0;
                decimal iSGST = 0;
                decimal iIGST = 0;
                decimal iCess = 0;

                bool blstatus = false;
  
                // The company id comes from the WPF application-wide property bag; a missing entry
                // converts to 0 because Convert.ToInt32 maps a null object to 0.
                Int32 iCompId = System.Convert.ToInt32(Application.Current.Properties["CompId"]);


                List<GSTRDNAFields> lstGSTRDNAFields = new List<GSTRDNAFields>();

                // iRowindex must be a valid index into the body rows; an out-of-range row throws
                // and ends in the catch with a false return.
                TransBody[] TransDetails = objTrans.BodyData;
                int iVType = objTrans.Header.VoucherType;
               


                // Posting is enabled per company and voucher type; when it is off, the message
                // left in sError is logged by the else branch and the method still returns true.
                if (objBLGSTR2.IsEnabledPostDataNotAvailableInAccounts(iCompId, iVType, ref sError))
                {
                    List<GSTRDNAFields> lstDNAData = objBLGSTR2.GetDataNotAvailableInAccounts(iCompId, ref sError);
                    if (lstDNAData.Count() > 0)
                    {
                        // The window is shown modally, so lstPostNAData is read only after the
                        // user closes it, and that list alone decides what gets posted.
                        wndDataNotAvailableInAccts wndDNA = new wndDataNotAvailableInAccts(lstDNAData);
                        wndDNA.ShowDialog();


                        lstGSTRDNAFields = wndDNA.lstPostNAData;


                        // Only the first entry of the returned list is used by the rest of this
                        // method.
                        if (lstGSTRDNAFields.Count() > 0)
                        {

                            // The invoice value is the divisor for all four rates below and later
                            // becomes the posted line's rate.
                            dInvoiceValue = lstGSTRDNAFields[0].InvValue;


                            iCGST = lstGSTRDNAFields[0].CGST;
                            // Each tax amount becomes a rate: amount × 100 / invoice value,
                            // rounded to two places. For an invoice value of 1000 with CGST 90 and
                            // IGST 180, iCGST becomes 9.00 and iIGST 18.00. A zero invoice value
                            // makes the decimal division throw, which ends in the catch.
                            iCGST = Math.Round(((iCGST * 100) / dInvoiceValue),2);


                            iSGST = lstGSTRDNAFields[0].SGST;
                            iSGST = Math.Round(((iSGST * 100) / dInvoiceValue), 2);



                            iIGST = lstGSTRDNAFields[0].IGST;
                            iIGST = Math.Round(((iIGST * 100) / dInvoiceValue),2);


                            iCess = lstGSTRDNAFields[0].Cess;
                            // Cess uses the same formula; for example Cess 12.345 on 1000 gives
                            // 1.2345, rounded to 1.23.
                            iCess = Math.Round(((iCess * 100) / dInvoiceValue), 2);

                            //------Update data from DNA Account to Voucher Level ---------
                            //------grid column level

                            if (TransDetails[iRowindex].Code > 0)
                            {
                                TransDetails[iRowindex].Code = TransDetails[iRowindex].Code;
                            }
                            else
                            {
                                // Zero or negative row codes are set to 0; a positive code is left
                                // as it is.
                                TransDetails[iRowindex].Code = 0;
                            }

                            // The row's Book is replaced only when the record has a positive
                            // vendor id; otherwise the existing Book stays.
                            if (lstGSTRDNAFields[0].iVendor > 0)
                            {
                                TransDetails[iRowindex].Book =lstGSTRDNAFields[0].iVendor ;

                            }



                            //------Voucher level Data ---------

                            for (int i = 0; i < objTrans.HeaderExtra.Count(); i++)
                            {


                                // The level-1 BillNo and BillDate ids are fetched on each
                                // iteration and combined with the 0x04000000 bit, the same form
                                // the other two methods use when matching HeaderExtra IDs. A
                                // voucher without these fields keeps its headers unchanged.
                                if (objTrans.HeaderExtra[i].ID == (objBLGen.getFieldId(iCompId, iVType, "BillNo", 1)|0x04000000))
                                {
                                    objTrans.HeaderExtra[i].Tag = lstGSTRDNAFields[0].sBillNo;

                                }
                                else if (objTrans.HeaderExtra[i].ID == (objBLGen.getFieldId(iCompId, iVType, "BillDate", 1)|0x04000000))
                                {
                                    // The bill date is stored as the record's iBillDate value;
                                    // UpdateDataNAAccounts reads this Tag back with
                                    // Convert.ToInt32.
                                    objTrans.HeaderExtra[i].Tag = lstGSTRDNAFields[0].iBillDate;

                                }
                            }



                            // Without a positive product id no line is posted; the method logs and
                            // returns true, but the vendor and bill fields above have already been
                            // written.
                            if (lstGSTRDNAFields[0].iProduct > 0)
                            {
                                //------------Sales Post ---------------

                                TransDetails[iRowindex].Sales = new TransSales();
                                // A fresh TransSales replaces whatever sales data the row had, so
                                // any earlier product, quantity and screen values on the row are
                                // discarded. The line is one unit at a rate equal to the invoice
                                // value.
                                TransDetails[iRowindex].Sales.Product = Convert.ToInt32(lstGSTRDNAFields[0].iProduct);
                                TransDetails[iRowindex].Sales.Quantity = 1;
                                TransDetails[iRowindex].Sales.Rate = Convert.ToDecimal(lstGSTRDNAFields[0].InvValue);
                                TransDetails[iRowindex].Sales.OrigRate = Convert.ToDecimal(lstGSTRDNAFields[0].InvValue);

                                // A null screen-field list is logged with sError; an empty list
                                // leaves the new sales line without screen data.
                                List<ClsScreenFields> lstscrFlds = objBLGSTR2.GetScreenFieldsFieldId(iCompId, iVType, ref sError);

                                if (lstscrFlds != null)
                                {
                                    if (lstscrFlds.Count > 0)
                                    {

                                        // Only fields whose caption is exactly CGST, SGST, IGST or
                                        // Cess are kept; the comparison is case-sensitive, so any
                                        // other spelling is dropped and gets no rate.
                                        lstscrFlds = lstscrFlds.Where(x => x.sCaption == "CGST" || x.sCaption == "SGST" || x.sCaption == "IGST" || (x.sCaption == "Cess")).ToList();


                                        if (lstscrFlds.Count > 0)
                                        {
                                            // The ScreenData array has one entry per kept tax
                                            // field, in the order the business layer returned
                                            // them.
                                            TransDetails[iRowindex].Sales.ScreenData = new ScreenData[lstscrFlds.Count];


                                            if (lstscrFlds.Count > 0)
                                            {
                                                for (int i = 0; i < lstscrFlds.Count; i++)
                                                {
                                                    // Because the filter admits only the four captions,
                                                    // p always ends up holding one of the four computed
                                                    // rates.
                                                    decimal p = 0;
                                                    if (lstscrFlds[i].sCaption == "CGST")
                                                    {
                                                        p = iCGST;
                                                    }
                                                    else if (lstscrFlds[i].sCaption == "SGST")
                                                    {
                                                        p = iSGST;
                                                    }
                                                    else if (lstscrFlds[i].sCaption == "IGST")
                                                    {
                                                        p = iIGST;
                                                    }
                                                    else if (lstscrFlds[i].sCaption == "Cess")
                                                    {
                                                        p = iCess;
                                                    }
                                                    TransDetails[iRowindex].Sales.ScreenData[i] = new ScreenData();


                                                    // ColMap is converted to Int16, so a column map that
                                                    // does not fit a short throws and the whole call
                                                    // ends in the catch.
                                                    TransDetails[iRowindex].Sales.ScreenData[i].ColMap = Convert.ToInt16(lstscrFlds[i].iColMap);
                                                    TransDetails[iRowindex].Sales.ScreenData[i].FieldId = lstscrFlds[i].iFieldId;

                                                    //----------------------------- GST Number 1 = GST Rate

                                                    TransDetails[iRowindex].Sales.ScreenData[i].Input = p;

                                                }
                                            }
                                        }
                                    }

                                }
                                else
                                {
                                    // Reached when GetScreenFieldsFieldId returns null; the
                                    // product line stays posted without tax screen data.
                                    FConvert.LogFile("BeldaVikUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] PostDataNotAvailableInAccounts : GetScreenFieldsFieldId - " + sError);
                                }

                            }
                            else
                            {
                                FConvert.LogFile("BeldaVikUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] GSTR2DataNA : GetScreenFieldsFieldId - Item not available");
                                return true;
                            }







                        }
                        else
                        {
                            // Reached when the dialog leaves an empty selection; the voucher row
                            // and headers are not touched.
                            FConvert.LogFile("BeldaVikUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] GSTR2DataNA : IsEnabledPostDataNotAvailableInAccounts - No data available");
                            return true;

                        }
                    }
                    else
                    {
                        // No stored records exist to choose from, so no dialog is shown.
                        FConvert.LogFile("BeldaVikUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] GSTR2DataNA :  No data available");
                        return true;

                    }
                }
                else
                {
                    FConvert.LogFile("BeldaVikUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] GSTR2DataNA : " + sError);
                }
                return true;


            }
            catch (Exception ex)
            {
                // Any exception, such as a bad row index or a zero invoice value, is shown to the
                // user, logged and reported as false.
                FMessageBox.Show(ex.Message, "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("BeldaVikUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] GSTR2DataNA : - " + ex.Message);
                return false;
            }
        }

        //-------------------------------------
        //Purpose: To Update Data not available coloumn details into Database
        //-------------------------------------
        public bool UpdateDataNAAccounts(Transaction objTrans, VWVoucherSettings objSettings, int iFieldId, string strFieldName, int iRowindex)
        {
            // Bill number and date come from the same header fields GSTR2DataNA writes, and vendor
            // and product from the row it fills, so values posted there are what get stored here.
            try
            {
                string sBillNo = string.Empty;
                string strBillNo = string.Empty;
                string strVendorHSNSAC = string.Empty;
                long lBilldt = 0;
                string strVendorGSTIN = string.Empty;
                string strVendorHSNSAC1 = string.Empty;

                int iVendor = 0;
                int iProduct = 0;

                int iStatus = 0;

                int iCompId = System.Convert.ToInt32(Application.Current.Properties["CompId"]);
                int iVType = objTrans.Header.VoucherType;


                // Both ids carry the 0x04000000 bit so they compare directly with HeaderExtra IDs;
                // if a field is absent on the voucher, the bill number stays empty and the date
                // stays 0.
                int iBillNoLvl1Fld = objBLGen.getFieldId(iCompId, iVType, "BillNo", 1);
                iBillNoLvl1Fld = iBillNoLvl1Fld | 0x04000000;

                int iBillDtLvl1Fld = objBLGen.getFieldId(iCompId, iVType, "BillDate", 1);
                iBillDtLvl1Fld = iBillDtLvl1Fld | 0x04000000;



                for (Int32 i = 0; i < objTrans.HeaderExtra.Count(); i++)
                {
                    if (objTrans.HeaderExtra[i].ID == iBillNoLvl1Fld)
                    {
                        // Convert.ToString of a null Tag object gives an empty string.
                        strBillNo = Convert.ToString(objTrans.HeaderExtra[i].Tag);
                    }

                    if (objTrans.HeaderExtra[i].ID == iBillDtLvl1Fld)
                    {
                        // The date tag is parsed as a 32-bit integer and widened into the long; a
                        // non-numeric tag throws and ends in the catch.
                        lBilldt = Convert.ToInt32(objTrans.HeaderExtra[i].Tag);
                    }


                }


                //------GetAccountMasterPostingValues-----------

                iVendor = objTrans.BodyData[iRowindex].Book;
                // The row must already have sales data; a row whose Sales is null throws here, and
                // the catch reports it as false.
                iProduct = objTrans.BodyData[iRowindex].Sales.Product;

                // GSTIN comes from the vendor's master and HSN/SAC from the product's master; both
                // are passed on as returned, with no check for empty values.
                strVendorGSTIN = objBLGSTR2.GetMasterGSTIN(iCompId, iVendor, ref sError);
                strVendorHSNSAC1 = objBLGSTR2.GetMasterHSNSAC(iCompId, iProduct, ref sError);



                //------Update Database---------

                iStatus = objBLGSTR2.UpdateDNAAcctsData(iCompId, strBillNo, lBilldt, strVendorGSTIN, strVendorHSNSAC1, ref sError);
                // A status of 0 or less is only logged; the method returns true in both cases.
                if (iStatus <= 0)
                {
                    FConvert.LogFile("BeldaVikUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] UpdateDataNotAvailableAccounts : - " + sError.ToString());


                }
                return true;
            }
            catch (Exception ex)
            {
                // Only exceptions produce a false return, after a message box and a log entry.
                FMessageBox.Show(ex.Message, "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("BeldaVikUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] UpdateDataNotAvailableAccounts : - " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Compares two state codes from GetStateTIN or the multiple-entity lookup: the party state
        /// (GSTIN state, account master, shipping tag or voucher state field) and the supply-side
        /// state (preferences or a multiple-entity tag). It writes the place-of-supply header field
        /// and sets IsIGST to 1 when the codes differ, 0 when they match or either is missing.
        /// Every exit except the catch returns true.
        /// </summary>
        public bool ISIGSTPOS(Transaction objTrans, VWVoucherSettings objSettings, int iFieldId, string strFieldName, int iRowindex)
        {
            try
            {
                string sStateCode = string.Empty;

                string strStateName = "";
                string strStateCode = "";
                string strPlaceofSupply = "";
                string strPOS = "";
                bool blMinApp = false;
                bool blTPShip = false;
                bool IsGSTNValidget = false;

                int iInvTag = 0;
                int iEIGST = -1;
                int ioldIgst = 0;
                int iSSC = 0;
                int pos = 0;
                int igstin = 0;
                int igstinfieldid = 0;
                string strStateTin = "";
                int iGSTINfield = 0;

                int iCompId = System.Convert.ToInt32(Application.Current.Properties["CompId"]);
                int iVType = objTrans.Header.VoucherType;
                // The voucher date is passed to GetPlaceofSupply and to every TIN validation call
                // below.
                int lBilldate = objTrans.Header.Date;

                // Each level-1 id is kept in two forms: the raw id (the *Old variables) to test
                // whether the field exists, and the id with the 0x04000000 bit set to match
                // HeaderExtra IDs.
                int iLvlPOS = objBLGen.getFieldId(iCompId, iVType, "PlaceofSupply", 1);
                int iLvlPOSOld = iLvlPOS;

                iLvlPOS = iLvlPOS | 0x04000000;

                int iEIGSTFld = objBLGen.getFieldId(iCompId, iVType, "IsIGST", 1);
                int iLvlIGSTOld = iEIGSTFld;

                iEIGSTFld = iEIGSTFld | 0x04000000;

                int iStateFld = objBLGen.getFieldId(iCompId, iVType, "StateName", 1);
                int iLvlStateOld = iStateFld;

                iStateFld = iStateFld | 0x04000000;

                // When this voucher type validates GSTIN, the inward branch takes the party state
                // from the GSTINState header, and a value of 0 or less there stops the method
                // early.
                IsGSTNValidget = objBLGen.Is_ValidateGSTINfromvoucher(iVType, ref sError);

                if (IsGSTNValidget)
                {
                    iGSTINfield = objBLGen.getFieldId(iCompId, iVType, "GSTINState", 1);
                    igstinfieldid = iGSTINfield;

                    iGSTINfield = iGSTINfield | 0x04000000;
                }

                // Both the place-of-supply and IsIGST fields must exist for this voucher type;
                // otherwise nothing is written.
                if (iLvlPOSOld == 0 || iLvlIGSTOld == 0)
                {
                    FConvert.LogFile("BeldaVikUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] ISIGSTPOS : Place of supply or IsIGST fields are not available ");
                    return true;

                }

                //------Voucher level Data ---------

                for (Int32 i = 0; i < objTrans.HeaderExtra.Count(); i++)
                {


                    // A single pass collects the current place of supply, IsIGST flag, voucher
                    // state and GSTIN state tags; a null Tag converts to 0.
                    if (objTrans.HeaderExtra[i].ID == iLvlPOS)
                    {
                        pos = Convert.ToInt32(objTrans.HeaderExtra[i].Tag);
                    }

                    if (objTrans.HeaderExtra[i].ID == iEIGSTFld)
                    {
                        // An empty IsIGST tag is skipped instead of parsed, leaving ioldIgst at 0.
                        if (Convert.ToString(objTrans.HeaderExtra[i].Tag)!="")
                        ioldIgst = Convert.ToInt32(objTrans.HeaderExtra[i].Tag);
                        
                    }
                    if (objTrans.HeaderExtra[i].ID == iStateFld)
                    {
                        iSSC = Convert.ToInt32(objTrans.HeaderExtra[i].Tag);
                    }
                    if (IsGSTNValidget)
                    {
                        if (objTrans.HeaderExtra[i].ID == iGSTINfield)
                        {
                            igstin = Convert.ToInt32(objTrans.HeaderExtra[i].Tag);
                            // A GSTIN state of 0 or less ends the method here, before any header
                            // field is changed.
                            if (!(igstin > 0))
                            {
                                FConvert.LogFile("BeldaVikUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] ISIGSTPOS : GSTIN State field is empty in voucher level.");
                                return true;
                            }

                        }
                    }

                }


                // The party account is the first body row's Book; a voucher with no body rows
                // throws here and ends in the catch.
                int iAccountTag = objTrans.BodyData[0].Book;

                // GetPlaceofSupply fills the preference values by ref: blMinApp, strStateName
                // (used as the tag argument of GetStateCodefromMultipleEntity when not "-1"),
                // strStateCode, and strPlaceofSupply (used as a tag id in the shipping branch). A
                // result of 0 or less stops the method without writing.
                int ret = objBLGen.GetPlaceofSupply(lBilldate, ref blMinApp, ref strStateName, ref strStateCode, ref strPlaceofSupply, ref iEIGST, 0);

                if (ret <= 0)
                {
                    FConvert.LogFile("BeldaVikUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] ISIGSTPOS : No data available in Preferences ");
                    return true;
                }
                // ---------------------------------GST With Multiple Entity-----------------------

                bool IsGSTR2Inward = objBLGen.Is_GSTR2InwardSupplyVoucher(iVType, ref sError);
                // GSTR2 inward-supply voucher types take this path and return at its end; the
                // shipping-based logic below applies only to other voucher types.
                if (IsGSTR2Inward)
                {
                    // With blMinApp set and a state name other than "-1", the place of supply is
                    // the multiple-entity state for the first row's FATag; with blMinApp clear it
                    // is the preference state code. If blMinApp is set but no tag applies, strPOS
                    // stays empty.
                    if (blMinApp)
                    {
                        if (strStateName != "-1")
                        {
                            int FATag = objTrans.BodyData[0].FATag;
                            if (FATag != 0)
                            {
                                strPOS = GetStateCodefromMultipleEntity(iCompId, Convert.ToInt32(strStateName), FATag);
                                // An empty result is only logged; an empty strPOS later becomes
                                // "0" and forces IsIGST to 0.
                                if (strPOS == "")
                                {
                                    FConvert.LogFile("BeldaVikBL.log", System.DateTime.Now.ToString() + " [ClsDradeVel] ISIGSTPOS : TIN field is empty in Multi Entity tag");

                                }

                            }

                        }

                    }
                    else
                    {
                        strPOS = strStateCode;
                        if (strStateCode == "")
                        {
                            FConvert.LogFile("BeldaVikBL.log", System.DateTime.Now.ToString() + " [ClsDradeVel] ISIGSTPOS : TIN field is empty in state master (Preferences state)");
                        }


                    }
                    // The party state comes from the GSTIN state tag when GSTIN validation is on,
                    // otherwise from the account master's state; both are turned into a TIN string
                    // by GetStateTIN.
                    if (IsGSTNValidget)
                    {
                        sStateCode = Convert.ToString(objBLGen.GetStateTIN(igstin));
                        if (sStateCode == "")
                        {
                            FConvert.LogFile("BeldaVikBL.log", System.DateTime.Now.ToString() + " [ClsDradeVel] ISIGSTPOS : TIN field is empty in voucher level GSTIN State");
                        }
                        else
                        {
                            // A non-empty message from ValidateGSTINTIN_Damanand_Diu rejects the
                            // TIN for this date: the user is told, and the method returns without
                            // writing either header field.
                            string strMsgvgst = objBLGen.ValidateGSTINTIN_Damanand_Diu(lBilldate, "", Convert.ToInt32(sStateCode));
                            if (!string.IsNullOrEmpty(strMsgvgst))
                            {
                                sStateCode = "";
                                FMessageBox.Show(strMsgvgst + "in GSTIN State field", "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                                FConvert.LogFile("BeldaVikUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] ISIGSTPOS : " + strMsgvgst + "in GSTIN State field");
                                return true;

                            }

                        }


                    }
                    else
                    {
                        if (iAccountTag != 0)
                        {
                            sStateCode = objBLGen.GetAccountMasterStateCode(iAccountTag);
                            // The account master's state code is passed through GetStateTIN, with
                            // an empty code looked up as 0.
                            sStateCode = Convert.ToString(objBLGen.GetStateTIN(sStateCode == "" ? 0 : Convert.ToInt32(sStateCode)));
                            if (sStateCode == "")
                            {
                                FConvert.LogFile("BeldaVikBL.log", System.DateTime.Now.ToString() + " [ClsDradeVel] ISIGSTPOS : TIN field is empty in Account master state");
                            }
                            else
                            {
                                string strMsg = objBLGen.ValidateGSTINTIN_Damanand_Diu(lBilldate, "", Convert.ToInt32(sStateCode));
                                if (!string.IsNullOrEmpty(strMsg))
                                {
                                    // Here, unlike the GSTIN-state case, a rejected TIN only
                                    // clears sStateCode; the loop below still runs and then writes
                                    // IsIGST as 0.
                                    sStateCode = "";
                                    FMessageBox.Show(strMsg + "in Account master", "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                                    FConvert.LogFile("BeldaVikBL.log", System.DateTime.Now.ToString() + " [ClsDradeVel] ISIGSTPOS : " + strMsg + "in Account Master");

                                }
                            }

                        }
                    }

                    // The place-of-supply field receives the master id of the strPOS state, with
                    // an empty strPOS looked up as "0".
                    for (Int32 i = 0; i < objTrans.HeaderExtra.Count(); i++)
                    {
                        if (objTrans.HeaderExtra[i].ID == iLvlPOS)
                        {
                            if (strPOS == "")
                            {
                                strPOS = "0";
                            }
                            // strStateCode is reused for the master id; the IsIGST branch compares
                            // strPOS with sStateCode, so the result is the same whichever field
                            // comes first.
                            strStateCode = Convert.ToString(objBLGen.GetPOSStateiMasterId(Convert.ToInt32(strPOS)));
                            objTrans.HeaderExtra[i].Tag = Convert.ToInt32(strStateCode);
                        }



                        //----------------------------- GSTR2 ISIGSTPOS-----------------------------------

                        if (objTrans.HeaderExtra[i].ID == iEIGSTFld)
                        {
                            // IsIGST is 1 only when both codes are present, non-zero and
                            // different. For example strPOS "27" with sStateCode "29" gives 1,
                            // "27" with "27" gives 0, and an empty or "0" on either side gives 0.
                            if (strPOS == sStateCode)
                            {
                                ioldIgst = 0;
                            }
                            else
                            {
                                ioldIgst = 1;
                            }

                            if (sStateCode == "" || sStateCode == "0" || (strPOS == "" || strPOS == "0"))
                            {
                                ioldIgst = 0;
                            }



                            objTrans.HeaderExtra[i].Tag = ioldIgst;

                        }

                    }
                    return true;
                }

                //----------------------------- Regular GST setup Before Multiple Entity-----------------------------------------------
                blTPShip = false;
                // Outside the inward path the party state depends on the shipping setting: 0 uses
                // the account master's state, 1 a shipping tag, 2 the voucher-level state field.
                // Any other value leaves sStateCode empty, so both fields are reset to 0 below
                // unless the multiple-entity check returns first.
                int iShippingSetting = objBLGen.GetShippingDetails(ref blTPShip);
                if (iShippingSetting == 0)
                {
                    // Setting 0 needs a party account on the first row; without one the method
                    // stops before writing.
                    if (iAccountTag != 0)
                    {
                        sStateCode = objBLGen.GetAccountMasterStateCode(iAccountTag);
                        sStateCode = Convert.ToString(objBLGen.GetStateTIN(sStateCode == "" ? 0 : Convert.ToInt32(sStateCode)));
                        if (sStateCode == "")
                        {
                            FConvert.LogFile("BeldaVikBL.log", System.DateTime.Now.ToString() + " [ClsDradeVel] ISIGSTPOS : TIN field is empty in Account master state");
                        }
                        else
                        {
                            // A rejected TIN is reported and sStateCode cleared, so the later
                            // comparison fails and both fields are reset to 0 unless the
                            // multiple-entity check returns first.
                            string strMsg = objBLGen.ValidateGSTINTIN_Damanand_Diu(lBilldate, "", Convert.ToInt32(sStateCode));
                            if (!string.IsNullOrEmpty(strMsg))
                            {
                                sStateCode = "";
                                FMessageBox.Show(strMsg + "in Account master", "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                                FConvert.LogFile("BeldaVikBL.log", System.DateTime.Now.ToString() + " [ClsDradeVel] ISIGSTPOS : " + strMsg + "in Account Master");

                            }
                        }

                    }
                    else
                    {

                        FConvert.LogFile("BeldaVikUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] ISIGSTPOS : Customer/Vendor is not select in voucher level");
                        return true;



                    }




                }
                else if (iShippingSetting == 1)
                {
                    bool blShipTagDone = false;
                    // The preference place-of-supply value is used as the id of the tag that
                    // carries shipping details; a non-numeric value throws and ends in the catch.
                    int nnotag = Convert.ToInt32(strPlaceofSupply);
                    // The first row's InvTag is used directly only when GetInventorytag reports
                    // the same tag id; otherwise the value of tag nnotag is looked up in the row's
                    // Tags.
                    iInvTag = objTrans.BodyData[0].InvTag;
                    if (iInvTag != 0)
                    {
                        // When the row has an InvTag but GetInventorytag returns 0, the method
                        // stops without writing.
                        int invtag = objBLGen.GetInventorytag();
                        if (invtag != 0)
                        {
                            if (invtag == nnotag)
                            {
                                string code = objBLGen.GetMasterTagFieldValue(iCompId, nnotag, iInvTag, "sCode", ref sError);
                                // When the master behind the shipping tag has sCode "NA", the
                                // account master state is used instead of the tag's state.
                                if (code == "NA")
                                {
                                    if (iAccountTag != 0)
                                    {
                                        sStateCode = objBLGen.GetAccountMasterStateCode(iAccountTag);
                                        sStateCode = Convert.ToString(objBLGen.GetStateTIN(sStateCode == "" ? 0 : Convert.ToInt32(sStateCode)));
                                        if (sStateCode == "")
                                        {
                                            FConvert.LogFile("BeldaVikBL.log", System.DateTime.Now.ToString() + " [ClsDradeVel] ISIGSTPOS : TIN field is empty in Account master state");
                                        }


                                        else
                                        {
                                            string strMsg = objBLGen.ValidateGSTINTIN_Damanand_Diu(lBilldate, "", Convert.ToInt32(sStateCode));
                                            if (!string.IsNullOrEmpty(strMsg))
                                            {
                                                sStateCode = "";
                                                FMessageBox.Show(strMsg + "in Account master", "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                                                FConvert.LogFile("BeldaVikBL.log", System.DateTime.Now.ToString() + " [ClsDradeVel] ISIGSTPOS : " + strMsg + "in Account Master");

                                            }

                                        }

                                    }
                                    else
                                    {

                                        FConvert.LogFile("BeldaVikUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] ISIGSTPOS : Customer/Vendor is not select in voucher level");
                                        return true;



                                    }



                                }
                                else
                                {
                                    // Otherwise the state comes from
                                    // GetStateCodefromMultipleEntity for this tag id and master.
                                    sStateCode = GetStateCodefromMultipleEntity(iCompId, nnotag, iInvTag);
                                    if (sStateCode == "")
                                    {
                                        FConvert.LogFile("BeldaVikBL.log", System.DateTime.Now.ToString() + " [ClsDradeVel] ISIGSTPOS : TIN field is empty in Shipping master state");
                                    }
                                    else
                                    {
                                        string strMsg = objBLGen.ValidateGSTINTIN_Damanand_Diu(lBilldate, "", Convert.ToInt32(sStateCode));
                                        if (!string.IsNullOrEmpty(strMsg))
                                        {
                                            sStateCode = "";
                                            FMessageBox.Show(strMsg + "in Shipping tag", "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                                            FConvert.LogFile("BeldaVikBL.log", System.DateTime.Now.ToString() + " [ClsDradeVel] ISIGSTPOS : " + strMsg + "in Shipping master state");

                                        }
                                    }


                                }

                                // blShipTagDone keeps the shared block below from resolving the
                                // same tag a second time.
                                blShipTagDone = true;

                            }

                            else
                            {


                                // If no tag in the row matches nnotag, iInvTag keeps the row's
                                // InvTag value and is used as it is below.
                                for (int i = 0; i < objTrans.BodyData[0].Tags.Count(); i++)
                                {
                                    if (Convert.ToInt32(objTrans.BodyData[0].Tags[i].ID) == nnotag)
                                    {
                                        iInvTag = Convert.ToInt32(objTrans.BodyData[0].Tags[i].Tag);
                                    }

                                }
                            }

                        }
                        else
                        {
                            FConvert.LogFile("BeldaVikUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] ISIGSTPOS : Shipping details tag is not defined in voucher level ");
                            return true;

                        }




                    }

                    else
                    {
                        // A row with InvTag 0 takes its shipping value only from the matching
                        // entry in Tags; with no match it stays 0 and the method stops below.
                        for (int i = 0; i < objTrans.BodyData[0].Tags.Count(); i++)
                        {
                            if (Convert.ToInt32(objTrans.BodyData[0].Tags[i].ID) == nnotag)
                            {
                                iInvTag = Convert.ToInt32(objTrans.BodyData[0].Tags[i].Tag);
                            }

                        }
                    }

                    // Shared resolution for a tag value found in the row; 0 and -1 both count as
                    // no selection.
                    if (!blShipTagDone && iInvTag != 0 && iInvTag != -1)
                    {
                        string code = objBLGen.GetMasterTagFieldValue(iCompId, nnotag, iInvTag, "sCode", ref sError);
                        if (code == "NA")
                        {
                            if (iAccountTag != 0)
                            {
                                sStateCode = objBLGen.GetAccountMasterStateCode(iAccountTag);
                                sStateCode = Convert.ToString(objBLGen.GetStateTIN(sStateCode == "" ? 0 : Convert.ToInt32(sStateCode)));
                                if (sStateCode == "")
                                {
                                    FConvert.LogFile("BeldaVikBL.log", System.DateTime.Now.ToString() + " [ClsDradeVel] ISIGSTPOS : TIN field is empty in Account master state");
                                }
                                else
                                {
                                    string strMsg = objBLGen.ValidateGSTINTIN_Damanand_Diu(lBilldate, "", Convert.ToInt32(sStateCode));
                                    if (!string.IsNullOrEmpty(strMsg))
                                    {
                                        sStateCode = "";
                                        FMessageBox.Show(strMsg + "in Account master", "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                                        FConvert.LogFile("BeldaVikBL.log", System.DateTime.Now.ToString() + " [ClsDradeVel] ISIGSTPOS : " + strMsg + "in Account master state");

                                    }
                                }

                            }
                            else
                            {

                                FConvert.LogFile("BeldaVikUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] ISIGSTPOS : Customer/Vendor is not select in voucher level");
                                return true;


                            }


                        }
                        else
                        {
                            // Same lookup as in the InvTag case, keyed by the tag value taken from
                            // the row.
                            sStateCode = GetStateCodefromMultipleEntity(iCompId, nnotag, Convert.ToInt32(iInvTag));
                            if (sStateCode == "")
                            {
                                FConvert.LogFile("BeldaVikBL.log", System.DateTime.Now.ToString() + " [ClsDradeVel] ISIGSTPOS : TIN field is empty");
                            }
                            else
                            {
                                string strMsg = objBLGen.ValidateGSTINTIN_Damanand_Diu(lBilldate, "", Convert.ToInt32(sStateCode));
                                if (!string.IsNullOrEmpty(strMsg))
                                {
                                    sStateCode = "";
                                    FMessageBox.Show(strMsg + "in Shipping tag", "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                                    FConvert.LogFile("BeldaVikBL.log", System.DateTime.Now.ToString() + " [ClsDradeVel] ISIGSTPOS : " + strMsg + "in Shipping master state");

                                }
                            }
                        }
                    }
                    else if (!blShipTagDone)
                    {
                        // No usable shipping tag value was found, so the method stops without
                        // writing.
                        FConvert.LogFile("BeldaVikUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] ISIGSTPOS : Shipping details tag is not defined in voucher level ");
                        return true;

                    }

                }
                else if (iShippingSetting == 2)
                {
                    // Setting 2 needs the voucher-level StateName field; a raw id of 0 means the
                    // field is absent for this voucher type.
                    if (iLvlStateOld == 0)
                    {
                        FConvert.LogFile("BeldaVikUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] ISIGSTPOS : State fileld is not defined in voucher level ");
                        return true;
                    }
                    // A state value of 0 or -1 counts as not selected and stops the method.
                    if (iSSC != 0 && iSSC != -1)
                    {

                        sStateCode = Convert.ToString(objBLGen.GetStateTIN(iSSC));
                        if (sStateCode == "")
                        {
                            FConvert.LogFile("BeldaVikBL.log", System.DateTime.Now.ToString() + " [ClsDradeVel] ISIGSTPOS : TIN field is empty in Voucher level state");
                        }


                        else
                        {
                            string strMsg = objBLGen.ValidateGSTINTIN_Damanand_Diu(lBilldate, "", Convert.ToInt32(sStateCode));
                            if (!string.IsNullOrEmpty(strMsg))
                            {
                                sStateCode = "";
                                FMessageBox.Show(strMsg + "in voucher field", "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                                FConvert.LogFile("BeldaVikBL.log", System.DateTime.Now.ToString() + " [ClsDradeVel] ISIGSTPOS : " + strMsg + "in Voucher level state");

                            }

                        }

                    }

                    else
                    {

                        FConvert.LogFile("BeldaVikUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] ISIGSTPOS : State is not select in voucher level ");
                        return true;
                    }
                }

                // With blMinApp set and a state name other than "-1", the preference strStateCode
                // is replaced by the multiple-entity state for the first row's FATag, and a FATag
                // of 0 stops the method. Without blMinApp the value from GetPlaceofSupply stays.
                if (blMinApp)
                {
                    if (strStateName != "-1")
                    {
                        int FATag = objTrans.BodyData[0].FATag;
                        if (FATag != 0)
                        {
                            strStateCode = GetStateCodefromMultipleEntity(iCompId, Convert.ToInt32(strStateName), FATag);
                            if (strStateCode == "")
                            {
                                FConvert.LogFile("BeldaVikBL.log", System.DateTime.Now.ToString() + " [ClsDradeVel] ISIGSTPOS : TIN field is empty in Multi Entity tag");
                            }
                            else
                            {

                                string strMsgvgst = objBLGen.ValidateGSTINTIN_Damanand_Diu(lBilldate, "", Convert.ToInt32(strStateCode));
                                if (!string.IsNullOrEmpty(strMsgvgst))
                                {
                                    // A rejected entity TIN clears strStateCode, so both fields
                                    // are reset to 0 below.
                                    strStateCode = "";
                                    FMessageBox.Show(strMsgvgst + "in MultiEntity tag", "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                                    FConvert.LogFile("BeldaVikBL.log", System.DateTime.Now.ToString() + " [ClsDradeVel] ISIGSTPOS : " + strMsgvgst + "in Multi Entity tag");

                                }
                            }

                        }
                        else
                        {
                            FConvert.LogFile("BeldaVikUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] ISIGSTPOS : FATag not found in voucher level ");
                            return true;
                        }
                    }
                }

                //-----------------------------------------GSTR2 ISIGSTPOS------------------------------------

                if (sStateCode != "" && sStateCode != "0" && (strStateCode != "" && strStateCode != "0"))
                {
                    // This if governs the whole if/else beneath it; when sStateCode parses to 0,
                    // for example "00", ioldIgst keeps the value read from the voucher's IsIGST
                    // tag.
                    if (Convert.ToInt32(sStateCode) != 0)
                        if (strStateCode == sStateCode)
                        {
                            ioldIgst = 0;
                        }
                        else
                        {
                            ioldIgst = 1;
                        }

                    // A same-state result is changed to IsIGST 1 when the party account's
                    // TypeofTaxpayer is 8, 10 or 14; a null account master leaves it at 0.
                    if (ioldIgst == 0)
                    {

                        if (iAccountTag > 0)
                        {
                            MAccount objMaster = objBLGen.GetAccountMasterDetails(iAccountTag, ref sError);
                            if (objMaster != null)
                            {
                                if (objMaster.TypeofTaxpayer == 8 || objMaster.TypeofTaxpayer == 14 || objMaster.TypeofTaxpayer == 10)
                                {
                                    ioldIgst = 1;
                                }
                            }
                        }
                    }
                    // Unlike the inward branch, the place-of-supply field here gets the master id
                    // of the party state sStateCode, not of the supply-side code. ioldIgst is
                    // settled before the loop, so the order of the fields does not change the
                    // result.
                    for (Int32 i = 0; i < objTrans.HeaderExtra.Count(); i++)
                    {
                        if (objTrans.HeaderExtra[i].ID == iLvlPOS)
                        {
                            sStateCode = Convert.ToString(objBLGen.GetPOSStateiMasterId(Convert.ToInt32(sStateCode)));
                            objTrans.HeaderExtra[i].Tag = Convert.ToInt32(sStateCode);
                        }



                        //----------------------------- GSTR2 ISIGSTPOS-----------------------------------

                        if (objTrans.HeaderExtra[i].ID == iEIGSTFld)
                        {
                            objTrans.HeaderExtra[i].Tag = ioldIgst;


                        }

                    }


                }
                else
                {
                    //----Default value "0"------------
                    for (Int32 i = 0; i < objTrans.HeaderExtra.Count(); i++)
                    {
                        // Both fields are reset to 0 when either state code is missing or was
                        // rejected.
                        if (objTrans.HeaderExtra[i].ID == iLvlPOS)
                        {
                            objTrans.HeaderExtra[i].Tag = 0;
                        }



                        //----------------------------- GSTR2 ISIGSTPOS-----------------------------------

                        if (objTrans.HeaderExtra[i].ID == iEIGSTFld)
                        {
                            objTrans.HeaderExtra[i].Tag = 0;

                        }

                    }


                    return true;
                }

                return true;



            }
            catch (Exception ex)
            {
                // Any exception, such as a non-numeric tag or state code, is shown to the user,
                // logged and reported as false.
                FMessageBox.Show(ex.Message, "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("BeldaVikUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] ISIGSTPOS : " + ex.Message);
                return false;
            }
        }
    }
}

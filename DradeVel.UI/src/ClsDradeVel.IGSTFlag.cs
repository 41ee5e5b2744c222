/*
 * Decides whether the IsIGST header field of a transaction should be 0 or 1 and writes that value
 * back into the transaction's HeaderExtra entry. Field IDs come from objBLGen.getFieldId and are
 * OR-ed with a fixed constant so they can be matched against HeaderExtra IDs; a single pass then
 * collects place of supply, IsIGST, state and optional GSTIN state tags. GSTR2 inward-supply
 * vouchers compare the place-of-supply state TIN with a GSTIN-state or account-master TIN and
 * return straight away. Other vouchers consult the shipping details option and the IST preference,
 * compare the place-of-supply TIN with the FA state code, and can force 1 for certain account
 * taxpayer types. The method shares objBLGen and sError with the rest of the partial class and
 * logs each early exit.
 */
using FControls;
using Focus.Common.DataStructs;
using Focus.Conn;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.Help;
using Focus.Masters.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.DataStructs;
using System;
using System.Linq;
using System.Windows;


namespace DradeVel.UI
{
    public partial class ClsDradeVel
    {
        /// <summary>
        /// Returns true on every path except a caught exception, including early exits for missing
        /// setup that leave the IsIGST field untouched, so the return value tells only whether an
        /// exception occurred.
        /// </summary>
        public bool ISIGST(Transaction objTrans, VWVoucherSettings objSettings, int iFieldId, string strFieldName, int iRowindex)
        {
            try
            {
                string strStateCode = string.Empty;
                string strTaxPayerType = "";
                string strAccountStateCode = "";
                string strFAStatecode = "";
                string strInventoryStateCode = "", strInventoryTag = "";
                bool isISTVoucher = false;
                bool IsGSTR2IvcType = false;
                bool IsGSTINfieldexists = false;
                int InventoryTagvalue = -1, freight = 0, iPlaceOfSupply = 0, igstvalue = 0, igstState = 0, IGSTGSTIN = 0;
                // Convert.ToInt32 turns a missing "CompId" property (null) into 0 rather than
                // throwing.
                int iCompanyid = Convert.ToInt32(System.Windows.Application.Current.Properties["CompId"]);
                int iVoctype = objTrans.Header.VoucherType;
                int Voucherdate = objTrans.Header.Date;
                // The raw ID is kept in igstfield for the existence check at the guard below. The
                // OR-ed copy cannot serve that purpose because 0 OR-ed with the constant is
                // nonzero. The IsIGST and StateName lookups follow the same raw/OR-ed pattern.
                int iPOSField = objBLGen.getFieldId(iCompanyid, iVoctype, "PlaceofSupply", 1);
                int igstfield = iPOSField;
                iPOSField = iPOSField | 67108864;
                int igstid = objBLGen.getFieldId(iCompanyid, iVoctype, "IsIGST", 1);
                int igstcheckfiel = igstid;
                igstid = igstid | 67108864;
                int igstStatefield = objBLGen.getFieldId(iCompanyid, iVoctype, "StateName", 1);
                int stategid = igstStatefield;
                igstStatefield = igstStatefield | 67108864;
                var GSTINvalueField = 0;
                var gstinstate = 0;
                // When this returns false, GSTINvalueField stays 0 and the GSTIN branch inside the
                // loop is never entered.
                IsGSTINfieldexists = objBLGen.Is_ValidateGSTINfromvoucher(iVoctype, ref sError);
                if (IsGSTINfieldexists)
                {
                    GSTINvalueField = objBLGen.getFieldId(iCompanyid, iVoctype, "GSTINState", 1);
                    gstinstate = GSTINvalueField;
                    GSTINvalueField = GSTINvalueField | 67108864;
                }
                // Only place of supply and IsIGST are required here. A missing StateName field
                // matters only for shipping option 2, and a missing GSTIN field only disables the
                // GSTIN path.
                if (igstfield == 0 || igstcheckfiel == 0)
                {
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] ISIGST : Place of supply or IsIGST fields are not available ");
                    return true;
                }
                // A single pass picks up every needed tag. If an ID occurs more than once, the
                // last occurrence wins.
                for (int i = 0; i < objTrans.HeaderExtra.Count(); i++)
                {
                    if (objTrans.HeaderExtra[i].ID == iPOSField)
                    {
                        iPlaceOfSupply = Convert.ToInt32(objTrans.HeaderExtra[i].Tag);
                        // The place of supply tag is a state reference; GetStateTIN turns it into
                        // the TIN string that every later comparison uses as strStateCode.
                        strStateCode = Convert.ToString(objBLGen.GetStateTIN(iPlaceOfSupply));
                    }
                    if (objTrans.HeaderExtra[i].ID == igstid)
                    {
                        // An empty IsIGST tag leaves igstvalue at 0 instead of letting
                        // Convert.ToInt32 throw on "".
                        if (objTrans.HeaderExtra[i].Tag.ToString() != "")
                        igstvalue = Convert.ToInt32(objTrans.HeaderExtra[i].Tag);
                    }
                    if (objTrans.HeaderExtra[i].ID == igstStatefield)
                    {
                        igstState = Convert.ToInt32(objTrans.HeaderExtra[i].Tag);
                    }
                    if (IsGSTINfieldexists)
                    {
                        if (objTrans.HeaderExtra[i].ID == GSTINvalueField)
                        {
                            IGSTGSTIN = Convert.ToInt32(objTrans.HeaderExtra[i].Tag);
                            // A GSTIN state tag of 0 or below stops the whole method with true
                            // before the body rows or preferences are read.
                            if (!(IGSTGSTIN > 0))
                            {
                                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] ISIGST : GSTIN State field is empty in voucher level.");
                                return true;
                            }
                        }
                    }
                }
                // The first body row's Book is taken as the customer/vendor. With no body rows,
                // this index throws, the catch shows the message and the method returns false.
                int iCustomerVendor = objTrans.BodyData[0].Book;
                // GetPlaceofSupply fills isISTVoucher, the inventory and FA state codes and the
                // inventory tag through its ref parameters. A result of 0 or less means no
                // preference data, so nothing else is computed.
                int Isplaceofsupply = objBLGen.GetPlaceofSupply(Voucherdate, ref isISTVoucher, ref strInventoryStateCode, ref strFAStatecode, ref strInventoryTag, ref InventoryTagvalue, 0);
                if (Isplaceofsupply <= 0)
                {
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] ISIGST : No data available in Preferences ");
                    return true;

                }
                IsGSTR2IvcType = objBLGen.Is_GSTR2InwardSupplyVoucher(iVoctype, ref sError);
                if (IsGSTR2IvcType)
                {
                    if (IsGSTINfieldexists)
                    {
                        // With a GSTIN state field present, the GSTIN state tag wins over the
                        // account master as the party state.
                        strAccountStateCode = Convert.ToString(objBLGen.GetStateTIN(IGSTGSTIN));
                        if (strAccountStateCode == "")
                        {
                            // An empty TIN is logged to the BL log but processing continues. With
                            // place of supply "5", the empty party code then differs and yields 1.
                            FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [ClsDradeVel] ISIGST : TIN field is empty in voucher level GSTIN State");
                        }
                    }
                    else
                    {
                        if (iCustomerVendor != 0)
                        {
                            strAccountStateCode = objBLGen.GetAccountMasterStateCode(iCustomerVendor);
                            // An empty account state code is mapped to 0 before GetStateTIN, so ""
                            // never reaches Convert.ToInt32.
                            strAccountStateCode = Convert.ToString(objBLGen.GetStateTIN(strAccountStateCode == "" ? 0 : Convert.ToInt32(strAccountStateCode)));

                            if (strAccountStateCode == "")
                            {
                                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [ClsDradeVel] ISIGST : TIN field is empty in Account master state");
                            }

                        }
                    }

                    // Example: place of supply "5" and account "5" give 0, and account "7" gives
                    // 1. A place of supply of "" or "0" always gives 0, whatever the account
                    // state.
                    if (strStateCode != "" && strStateCode != "0")
                    {
                        if (strAccountStateCode == strStateCode)
                        {
                            igstvalue = 0;
                        }
                        else
                        {
                            igstvalue = 1;
                        }
                    }
                    else
                    {
                        igstvalue = 0;
                    }
                    // Every HeaderExtra entry with the IsIGST ID is updated. The method then
                    // returns, skipping the IST and taxpayer-type steps used for other vouchers.
                    for (int i = 0; i < objTrans.HeaderExtra.Count(); i++)
                    {
                        if (objTrans.HeaderExtra[i].ID == igstid)
                        {
                            objTrans.HeaderExtra[i].Tag = igstvalue;
                        }
                    }
                    return true;

                }
                else
                {
                    bool isShippingDetailspresent = false;
                    // Options 0, 1 and 2 choose where the party state is read from. Any other
                    // value leaves strTaxPayerType empty and goes straight to the IST step.
                    int shippingDetailsOption = objBLGen.GetShippingDetails(ref isShippingDetailspresent);
                    if (shippingDetailsOption == 0)
                    {
                        if (iCustomerVendor != 0)
                        {
                            // strTaxPayerType receives the account master's state TIN here, using
                            // the same ""-to-0 mapping as the GSTR2 path.
                            strTaxPayerType = objBLGen.GetAccountMasterStateCode(iCustomerVendor);
                            strTaxPayerType = Convert.ToString(objBLGen.GetStateTIN(strTaxPayerType == "" ? 0 : Convert.ToInt32(strTaxPayerType)));
                        }
                        else
                        {
                            FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] ISIGST : Customer/Vendor is not select in voucher level");
                            return true;
                        }
                    }
                    else if (shippingDetailsOption == 1)
                    {
                        // strInventoryTag comes from GetPlaceofSupply. A non-numeric or empty
                        // value makes Convert.ToInt32 throw, which ends in the catch block with
                        // false.
                        int tag = Convert.ToInt32(strInventoryTag);
                        bool isInventoryTagMatched = false;
                        // freight starts as the first row's InvTag and may be replaced below by a
                        // tag value found in that row's Tags.
                        freight = objTrans.BodyData[0].InvTag;
                        if (freight != 0)
                        {
                            int inventoryTag = objBLGen.GetInventorytag();
                            if (inventoryTag != 0)
                            {
                                // When the configured inventory tag equals the preference tag, the
                                // master's sCode decides the source. "NA" falls back to the
                                // account master; any other value uses
                                // GetStateCodefromMultipleEntity. isInventoryTagMatched then skips
                                // the second lookup further down.
                                if (inventoryTag == tag)
                                {
                                    isInventoryTagMatched = true;
                                    string ismultiplevalue = objBLGen.GetMasterTagFieldValue(iCompanyid, tag, freight, "sCode", ref sError);
                                    if (ismultiplevalue == "NA")
                                    {
                                        if (iCustomerVendor != 0)
                                        {
                                            strTaxPayerType = objBLGen.GetAccountMasterStateCode(iCustomerVendor);
                                            strTaxPayerType = Convert.ToString(objBLGen.GetStateTIN(strTaxPayerType == "" ? 0 : Convert.ToInt32(strTaxPayerType)));
                                        }
                                        else
                                        {
                                            FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] ISIGST : Customer/Vendor is not select in voucher level");
                                            return true;
                                        }
                                    }
                                    else
                                    {
                                        strTaxPayerType = GetStateCodefromMultipleEntity(iCompanyid, tag, freight);
                                    }
                                }
                                else
                                {
                                    // Otherwise the first row's Tags are scanned for the
                                    // preference tag ID and freight takes that tag's value. With
                                    // several matches the last one wins, and with none freight
                                    // keeps its InvTag value.
                                    for (int q = 0; q < objTrans.BodyData[0].Tags.Count(); q++)
                                    {
                                        if (Convert.ToInt32(objTrans.BodyData[0].Tags[q].ID) == tag)
                                        {
                                            freight = Convert.ToInt32(objTrans.BodyData[0].Tags[q].Tag);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] ISIGST : Shipping details tag is not defined in voucher level ");
                                return true;
                            }
                        }
                        else
                        {
                            // With an InvTag of 0, the value has to come from the row's Tags. If
                            // none matches, freight stays 0 and the check below exits.
                            for (int q = 0; q < objTrans.BodyData[0].Tags.Count(); q++)
                            {
                                if (Convert.ToInt32(objTrans.BodyData[0].Tags[q].ID) == tag)
                                {
                                    freight = Convert.ToInt32(objTrans.BodyData[0].Tags[q].Tag);
                                }
                            }
                        }
                        if (!isInventoryTagMatched)
                        {
                            // Both 0 and -1 count as no selection here, for example a tag left
                            // unset in the row.
                            if (freight != 0 && freight != -1)
                            {
                                string ismultiplevalue = objBLGen.GetMasterTagFieldValue(iCompanyid, tag, freight, "sCode", ref sError);
                                if (ismultiplevalue == "NA")
                                {
                                    if (iCustomerVendor != 0)
                                    {
                                        strTaxPayerType = objBLGen.GetAccountMasterStateCode(iCustomerVendor);
                                        strTaxPayerType = Convert.ToString(objBLGen.GetStateTIN(strTaxPayerType == "" ? 0 : Convert.ToInt32(strTaxPayerType)));
                                    }
                                    else
                                    {
                                        FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] ISIGST : Customer/Vendor is not select in voucher level");
                                        return true;
                                    }
                                }
                                else
                                {
                                    strTaxPayerType = GetStateCodefromMultipleEntity(iCompanyid, tag, Convert.ToInt32(freight));
                                }
                            }
                            else
                            {
                                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] ISIGST : Shipping details tag is not defined in voucher level ");
                                return true;
                            }
                        }
                    }
                    else if (shippingDetailsOption == 2)
                    {
                        // stategid is the raw StateName field ID, 0 when the voucher has no such
                        // field. Option 2 cannot work without that field.
                        if (stategid == 0)
                        {
                            FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] ISIGST : State fileld is not defined in voucher level ");
                            return true;
                        }
                        // igstState was read from the header during the first loop. Values 0 and
                        // -1 are both treated as no state selected.
                        if (igstState != 0 && igstState != -1)
                        {
                            strTaxPayerType = Convert.ToString(objBLGen.GetStateTIN(igstState));
                        }
                        else
                        {
                            FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] ISIGST : State is not select in voucher level ");
                            return true;
                        }
                    }
                }

                if (isISTVoucher)
                {
                    // For IST vouchers, strFAStatecode is recomputed from the first row's FATag,
                    // with strInventoryStateCode used as a numeric tag ID, so it must convert to
                    // an int. A value of "-1" keeps the code returned by GetPlaceofSupply.
                    if (strInventoryStateCode != "-1")
                    {
                        int fatag = objTrans.BodyData[0].FATag;
                        if (fatag != 0)
                        {
                            strFAStatecode = GetStateCodefromMultipleEntity(iCompanyid, Convert.ToInt32(strInventoryStateCode), fatag);
                        }
                        else
                        {
                            FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] ISIGST : FATag not found in voucher level ");
                            return true;
                        }
                    }
                }
                // Both codes must be present and not "0" before they are compared. Example: place
                // of supply "5" with FA code "5" gives 0, FA code "7" gives 1, and an FA code of
                // "" gives 0.
                if (strStateCode != "" && strStateCode != "0" && (strFAStatecode != "" && strFAStatecode != "0"))
                {
                    if (strFAStatecode == strStateCode)
                    {
                        igstvalue = 0;
                    }
                    else
                    {
                        igstvalue = 1;
                    }
                }
                else
                {
                    igstvalue = 0;
                }
                // Only a 0 result can be overridden. An account whose TypeofTaxpayer is 8, 14 or
                // 10 is forced to 1, while a null account record leaves it at 0.
                if (igstvalue == 0)
                {

                    if (iCustomerVendor > 0)
                    {
                        MAccount customerDetails = objBLGen.GetAccountMasterDetails(iCustomerVendor, ref sError);
                        if (customerDetails != null)
                        {
                            if (customerDetails.TypeofTaxpayer == 8 || customerDetails.TypeofTaxpayer == 14 || customerDetails.TypeofTaxpayer == 10)
                            {
                                igstvalue = 1;
                            }
                        }
                    }
                }
                // Unlike the GSTR2 path, only the first matching IsIGST entry is written before
                // returning. If no entry matches, nothing is written and the method still returns
                // true.
                for (int i = 0; i < objTrans.HeaderExtra.Count(); i++)
                {
                    if (objTrans.HeaderExtra[i].ID == igstid)
                    {
                        objTrans.HeaderExtra[i].Tag = igstvalue;
                        return true;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {

                // The message box is shown before logging, so the log entry is written only after
                // the user closes it. This is the only path that returns false.
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] ISIGST : " + ex.Message);
                return false;
            }
        }
    }
}

/*
 * Works out the GST place of supply for a transaction and whether its tax is inter-state.
 * GetPlaceofSupply reads the place-of-supply, IGST and state-name header extra fields and loads
 * the tax preferences for the voucher date. It then finds the buyer state code in one of three
 * shipping-detail modes: the account master of the first body line, a multiple-entity inventory
 * tag on that line, or the state picked in the header. When the preferences ask for address-based
 * shipping, the shipping state comes from a multiple-entity master through
 * GetStateCodefromMultipleEntity, which also serves the tag-based buyer lookups. Comparing the two
 * codes sets iIsIGST, and the buyer code, parsed as an integer, is returned; failure paths return
 * 0, most after a log entry.
 */
using System;
using System.Linq;
using System.Windows;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.Transactions.DataStructs;

using FControls;
namespace DradeVel.UI
{
    public partial class ClsDradeVel
    {
        #region GetStateCodefromMultipleEntity
        /// <summary>
        /// Resolves the master table behind the tag iMulEntTag for the company, then reads the
        /// state code stored for the master record iStMasterId in that table.
        /// </summary>
        public string GetStateCodefromMultipleEntity(int iCompId, int iMulEntTag, int iStMasterId)
        {
            // Stays empty when either lookup throws, so callers get an empty code rather than an
            // exception; GetPlaceofSupply later treats an empty buyer code as "no place of
            // supply".
            string sStateCode = string.Empty;

            try
            {
                // The table name must come first because the state-code query runs against that
                // table.
                string sTableName = objBLGen.GetMasterTableName(iCompId, iMulEntTag, ref sError);
                //Retriving State Code 
                sStateCode = objBLGen.GetMultipleEntityStateCode(sTableName, iStMasterId);
                return sStateCode;
            }
            catch (Exception ex)
            {
                // Errors are both shown to the user and appended to Focus8GSTUI.log, and execution
                // continues with the empty code.
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] GetStateCodefromMultipleEntity : " + ex.Message);
                return sStateCode;
            }
        }
        #endregion

        #region GetPlaceofSupply
        /// <summary>
        /// Returns the buyer state master id, or 0 when it cannot be resolved. iIsIGST and
        /// iTaxRatesPopup are outputs: iTaxRatesPopup is filled by the preferences lookup, and
        /// iIsIGST first takes the header value, then the state comparison overwrites it whenever
        /// the method gets that far.
        /// </summary>
        public int GetPlaceofSupply(Transaction objTransaction, ref int iIsIGST, ref int iTaxRatesPopup)
        {
            int imyState = 0;

            try
            {
                string sShippingDtlsMehod = string.Empty, sBuyerAccountStateCode = "", sShipToMasterId = "", sShippingStateCode = "", sInventoryTagCode = "", sStateCode = "";

                string sShippingAccountStateCode = "";

                bool bShippingDtlsMehodAddr = false;
                int iInvTag = 0;
                int iMulEntTagId = 0;
                int iStateMasterId = 0;
                // The company id comes from application-wide properties, so the method depends on
                // it being set before the call.
                int iCompId = Convert.ToInt32(Application.Current.Properties["CompId"]);
                int ivtypeId = objTransaction.Header.VoucherType;
                int iVDate = objTransaction.Header.Date;

                int iMyCompId = objBLGen.getFieldId(iCompId, ivtypeId, "PlaceofSupply", 1);
                int iPlaceofSupplyfld = objBLGen.getFieldId(iCompId, ivtypeId, "PlaceofSupply", 1);
                // The constant is ORed into the field id so it can be compared with the IDs stored
                // in HeaderExtra; the IsIGST and StateName ids below get the same treatment.
                iPlaceofSupplyfld = iPlaceofSupplyfld | 67108864;

                //Local & IGST lookups compid
                int igen = objBLGen.getFieldId(iCompId, ivtypeId, "IsIGST", 1);
                int iIsIGSTfld = objBLGen.getFieldId(iCompId, ivtypeId, "IsIGST", 1);
                iIsIGSTfld = iIsIGSTfld | 67108864;
                // State Name
                int iStateName = objBLGen.getFieldId(iCompId, ivtypeId, "StateName", 1);
                iStateName = iStateName | 67108864;

                //Header level
                for (int i = 0; i < objTransaction.HeaderExtra.Count(); i++)
                {
                    // Each matching entry overwrites the earlier value, so if an ID appears twice
                    // the last entry wins.
                    if (objTransaction.HeaderExtra[i].ID == iPlaceofSupplyfld)
                    {
                        iInvTag = Convert.ToInt32(objTransaction.HeaderExtra[i].Tag);
                    }
                    //Handling local & IGST lookups
                    if (objTransaction.HeaderExtra[i].ID == iIsIGSTfld)
                    {
                        // This header value only survives if the method returns before the state
                        // comparison further down.
                        iIsIGST = Convert.ToInt32(objTransaction.HeaderExtra[i].Tag);
                    }
                    if (objTransaction.HeaderExtra[i].ID == iStateName)
                    {
                        // In mode 2 this value is used directly as the buyer state code.
                        iStateMasterId = Convert.ToInt32(objTransaction.HeaderExtra[i].Tag);
                    }
                }

                //line level
                int iAccTag = objTransaction.BodyData[0].Code;

                //Getting Tax rules from Taxrates popup 
                imyState = objBLGen.GetPlaceofSupply(iVDate, ref bShippingDtlsMehodAddr, ref sShipToMasterId, ref sShippingStateCode, ref sInventoryTagCode, ref iTaxRatesPopup, 0);
                // A non-positive result means no preferences exist for the voucher date, and the
                // method gives up before reading shipping details.
                if (imyState <= 0)
                {
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] GetPlaceofSupply : No data available in Preferences ");
                    return 0;
                }

                bool bShippingDetails = false;
                // The return value picks the mode: 0 uses the account state, 1 uses the
                // multiple-entity tag, and 2 uses the header state; any other value leaves the
                // buyer code empty, so the method ends with 0.
                int iShippingDetails = objBLGen.GetShippingDetails(ref bShippingDetails);
                if (iShippingDetails == 0)
                {
                    //Getting Buyer account Gst Registration Type and State code and Conntry code
                    if (iAccTag != 0)
                    {
                        // The account is the Code of the first body line, so only that line
                        // decides the buyer state.
                        sBuyerAccountStateCode = objBLGen.GetAccountMasterStateCode(iAccTag);
                    }
                    else
                    {
                        FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] GetPlaceofSupply : Account was not select in voucher level ");
                        return 0;
                    }
                }
                else if (iShippingDetails == 1)
                {
                    bool bStateResolved = false;
                    // The inventory tag code from the preferences is parsed only in this mode; a
                    // non-numeric string throws and ends in the catch block with 0.
                    int iInvTagID = Convert.ToInt32(sInventoryTagCode);
                    iMulEntTagId = objTransaction.BodyData[0].InvTag;

                    if (iMulEntTagId != 0)
                    {
                        // The line's own InvTag is used directly only when the configured
                        // inventory tag matches the one from preferences; otherwise the method
                        // searches the line tags.
                        int iMulEntInvTagId = objBLGen.GetInventorytag();
                        if (iMulEntInvTagId != 0)
                        {
                            if (iMulEntInvTagId == iInvTagID)
                            {
                                string sMulEntInvTagCode = objBLGen.GetMasterTagFieldValue(iCompId, iInvTagID, iMulEntTagId, "sCode", ref sError); ;
                                // A code of "NA" on the tag master means "use the account state
                                // instead"; any other code means the state is held in the
                                // multiple-entity table.
                                if (sMulEntInvTagCode == "NA")
                                {
                                    if (iAccTag != 0)
                                    {
                                        sBuyerAccountStateCode = objBLGen.GetAccountMasterStateCode(iAccTag);
                                    }
                                    else
                                    {
                                        FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] GetPlaceofSupply : Account was not select in voucher level ");
                                        return 0;
                                    }
                                }
                                else
                                {
                                    sBuyerAccountStateCode = GetStateCodefromMultipleEntity(iCompId, iInvTagID, Convert.ToInt32(iMulEntTagId));
                                }
                                // Marks the state as found so the fallback block below does not
                                // look it up again.
                                bStateResolved = true;
                            }
                            else
                            {
                                // Replaces the line's InvTag with the value of the tag whose ID
                                // equals the preferences tag; when several tags match, the last
                                // one wins.
                                for (int i = 0; i < objTransaction.BodyData[0].Tags.Count(); i++)
                                {
                                    if (Convert.ToInt32(objTransaction.BodyData[0].Tags[i].ID) == iInvTagID)
                                    {
                                        iMulEntTagId = Convert.ToInt32(objTransaction.BodyData[0].Tags[i].Tag);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Only logs here; iMulEntTagId keeps the line's InvTag and the
                            // fallback block below still tries to resolve it.
                            FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] ISIGST : No Inventory Tag found in voucher level ");
                        }
                    }
                    else
                    {
                        for (int i = 0; i < objTransaction.BodyData[0].Tags.Count(); i++)
                        {
                            if (Convert.ToInt32(objTransaction.BodyData[0].Tags[i].ID) == iInvTagID)
                            {
                                iMulEntTagId = Convert.ToInt32(objTransaction.BodyData[0].Tags[i].Tag);
                            }
                        }
                    }
                    if (!bStateResolved)
                    {
                        // Both 0 and -1 count as "no tag selected" and end the method with 0.
                        if (iMulEntTagId != 0 && iMulEntTagId != -1)
                        {
                            // Despite the variable name, this holds the tag's sCode, and the same
                            // "NA" rule as above applies.
                            string sTableName = objBLGen.GetMasterTagFieldValue(iCompId, iInvTagID, iMulEntTagId, "sCode", ref sError);

                            if (sTableName == "NA")
                            {
                                if (iAccTag != 0)
                                {
                                    sBuyerAccountStateCode = objBLGen.GetAccountMasterStateCode(iAccTag);
                                }
                                else
                                {
                                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] GetPlaceofSupply : Account was not select in voucher level ");
                                    return 0;
                                }
                            }
                            else
                            {
                                sBuyerAccountStateCode = GetStateCodefromMultipleEntity(iCompId, iInvTagID, Convert.ToInt32(iMulEntTagId));
                            }
                        }
                        else
                        {
                            FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] GetPlaceofSupply : No tag found in voucher level. ");
                            return 0;
                        }
                    }

                }
                else if (iShippingDetails == 2)
                {
                    // The header StateName tag is taken as the state code itself, so no master
                    // lookup happens in this mode.
                    if (iStateMasterId != 0 && iStateMasterId != -1)
                    {
                        sBuyerAccountStateCode = Convert.ToString(iStateMasterId);
                    }
                    else
                    {
                        FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] GetPlaceofSupply : State was not select in voucher level ");
                        return 0;
                    }
                }
                // Only address-based shipping replaces the shipping state code from the
                // preferences; otherwise the preference value is compared as it is.
                if (bShippingDtlsMehodAddr == true)
                {
                    if (sShipToMasterId != "-1")
                    {
                        // The first body line's FATag selects the record, and sShipToMasterId
                        // serves as the tag whose master table holds the shipping address.
                        int iFATaxTag = objTransaction.BodyData[0].FATag;
                        if (iFATaxTag != 0)
                        {
                            sShippingStateCode = GetStateCodefromMultipleEntity(iCompId, Convert.ToInt32(sShipToMasterId), iFATaxTag);
                        }
                        else
                        {
                            FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] GetPlaceofSupply : No tag found in voucher level. ");
                            return 0;
                        }
                    }
                }

                // The codes are compared as strings: for example "27" against "27" gives 0 (same
                // state), while "27" against "29" gives 1 (inter-state).
                if (sShippingStateCode == sBuyerAccountStateCode)
                {
                    iIsIGST = 0;
                }
                else
                {
                    iIsIGST = 1;
                }

                // This check comes after iIsIGST is set, so the caller still gets a comparison
                // result even when no buyer state is found.
                if (sBuyerAccountStateCode == "")
                {
                    return 0;
                }
                else
                {
                    // A non-numeric buyer state code throws here and ends in the catch block with
                    // 0.
                    iStateMasterId = Convert.ToInt32(sBuyerAccountStateCode);
                }
                return iStateMasterId;
            }
            catch (Exception ex)
            {
                // Every unexpected error in the lookups ends here, so the caller gets 0 and cannot
                // tell it apart from the logged "not found" cases.
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] GetPlaceofSupply : " + ex.Message);
                return 0;
            }
        }
        #endregion


    }
}

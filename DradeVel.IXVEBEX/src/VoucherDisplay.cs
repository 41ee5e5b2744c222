/*
 * Builds the list of shipping-address fields to show on a voucher. It reads preferences for a
 * fixed transaction type and the current year, and returns four name/tag pairs only when the
 * shipping-details setting is 2. Callers get an empty list otherwise, or null after an exception.
 */
using System;
using System.Collections.Generic;
using DradeVel.DataStructs;
using DradeVel.BL;
using Focus.Common.DataStructs;

namespace DradeVel.IXVEBEX
{
    public class VoucherDisplay
    {
        /// <summary>
        /// Filled by GetPreferencesDetails through ref and logged when no preferences return; kept
        /// across calls and never reset.
        /// </summary>
        string sError = string.Empty;

        BLPreferences objBLPref = new BLPreferences();
        BL_General objBLGen = new BL_General();

        List<IDNameTag> lstGSTShipFileds = new List<IDNameTag>();
        public List<IDNameTag> ShippingAtVoucherLevel()
        {
            List<IDNameTag> lstGSTView = new List<IDNameTag>();
            try
            {
                int iYearID = GetiYearID.iYearID;

                int iTranTypeID = 360;
                int iShipPOSSetting = -1;

                GSTPreferences objGSTPref;
                objGSTPref = this.objBLPref.GetPreferencesDetails(iTranTypeID, iYearID, ref sError);

                if (objGSTPref != null)
                {
                    // A record with iCDId of zero or below leaves the list empty without logging.
                    if (objGSTPref.iCDId > 0)
                    {
                        iShipPOSSetting = objGSTPref.iShippingDetails;
                        if (iShipPOSSetting == 2)
                        {
                            // Each Tag repeats its Name without spaces, except StateName, whose
                            // label has a space.
                            lstGSTView.Add(new IDNameTag() { Name = "Shipping Address1", Tag = "ShippingAddress1" });
                            lstGSTView.Add(new IDNameTag() { Name = "Shipping Address2", Tag = "ShippingAddress2" });
                            lstGSTView.Add(new IDNameTag() { Name = "City", Tag = "City" });
                            lstGSTView.Add(new IDNameTag() { Name = "State Name", Tag = "StateName" });
                        }
                    }
                }
                else
                {
                    FConvert.LogFile("Almeno8GSTWBL", System.DateTime.Now.ToString() + " VoucherDisplay  ShippingAtVoucherLevel : GetPreferencesDetails - " + sError);

                }
                

                return lstGSTView;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Almeno8GSTWBL", System.DateTime.Now.ToString() + " VoucherDisplay ShippingAtVoucherLevel : " + ex.Message);
                // Null, unlike the empty list from normal paths, signals failure.
                return null;
            }
        }
    }
}

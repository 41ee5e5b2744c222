/*
 * Works out, for one row of the transaction grid, which tax code applies and what VAT percentage
 * goes with it. GetTaxCode and GetVatRate follow the same route. They narrow the tax-rate table to
 * entries valid for the document date and read the row's jurisdiction and place-of-supply tags.
 * They then branch on the masked voucher type, the item's TaxCategory and the header's
 * ReverseCharge, TRN and permit-number values, and take the first matching rate row.
 * GetVatRateInternal instead applies fixed rules to the row's taxcode column and tag ids,
 * returning 5 or zero, and reads the same form state (grdBody, m_iVoucherType, m_bSalesType).
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using Focus.Common.DataStructs;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Windows.Forms;
using Focus.Transactions.DataStructs;
using Focus.Common.UI;

using Microsoft.Win32;

namespace Focus.Transactions.UI
{
    public partial class wndTransactions : Grid, ITabMdi,ITabClose
    {              
        /// <summary>
        /// Returns the VAT percentage for row iRowIndex, or zero whenever a required input is
        /// missing or no rate row matches. The checks run in a fixed order, and each early return
        /// stops before the later voucher-type, category and reverse-charge rules are consulted.
        /// </summary>
        private decimal GetVatRate(int iRowIndex)
        {
            Transactions.DataStructs.TransGeneral objTransGeneral = new Transactions.DataStructs.TransGeneral();
            // Rates are narrowed to those valid for dtDate using the TaxDate array kept in the
            // application properties. The result may be null, which later branches test before
            // filtering it.
            TaxRates[] arrTaxRates = objTransGeneral.GetTaxRateSubset(GlobalPref.TaxRate, System.Windows.Application.Current.Properties["TaxDate"] as int[], dtDate.Date);
            // Rows for which IsVatApplicable is false get zero before any tag or column is read.
            if (!IsVatApplicable(iRowIndex))
                return decimal.Zero;
            int iTaxCode = 0;
            // Without a tax code column iTaxCode stays 0, so none of the code-specific branches
            // below can match.
            if (m_iTaxCodeCol > 0)
            {
                iTaxCode = this.grdBody.GetValue(iRowIndex, m_iTaxCodeCol);
            }
            // Tax codes 24 through 27 get a fixed 5 percent ahead of the jurisdiction and place
            // checks, so they need no tags on the row.
            if (iTaxCode >= 24 && iTaxCode <= 27)
            {
                return 5;
            }
            // The jurisdiction master is found by its ExtraInfo marker compared in lower case, and
            // only the first match is used. A missing master or a tag value of zero or below
            // yields zero.
            IdNamePair[] idNamePairArray = (from p in GlobalPref.Masters
                                            where p.ExtraInfo.ToLower() == "jurisdiction"
                                            select p).ToArray<IdNamePair>();
            int iJurisdictionId = 0;
            if (idNamePairArray.Length != 0)
            {
                iJurisdictionId = this.GetTagValue(iRowIndex, idNamePairArray[0].ID, true);
                if (iJurisdictionId <= 0)
                    return decimal.Zero;
            }
            else
                return decimal.Zero;
            // Same lookup for the place-of-supply master; both ids must be positive to go on,
            // since the rate rows are keyed on them.
            idNamePairArray = (from p in GlobalPref.Masters
                               where p.ExtraInfo.ToLower() == "placeofsupply"
                               select p).ToArray<IdNamePair>();
            int iPlace = 0;
            if (idNamePairArray.Length != 0)
            {
                iPlace = this.GetTagValue(iRowIndex, idNamePairArray[0].ID, true);
                if (iPlace <= 0)
                    return decimal.Zero;
            }
            else
                return decimal.Zero;
            // The voucher type is masked with 65280, which keeps bits 8 to 15 and drops the low
            // byte, and is compared against seven group values. For these groups the rate is the
            // first row for the jurisdiction and place, ignoring tax code, category and type.
            if ((m_iVoucherType & 65280) == 4864 || (m_iVoucherType & 65280) == 4608 || (m_iVoucherType & 65280) == 3584 || (m_iVoucherType & 65280) == 8704 || (m_iVoucherType & 65280) == 3840 || (m_iVoucherType & 65280) == 4096 || (m_iVoucherType & 65280) == 5120)
            {
                TaxRates[] taxRates = arrTaxRates;
                if (taxRates == null)
                {
                    return decimal.Zero;
                }
                taxRates = (from p in taxRates
                            where p.Jurisdiction == iJurisdictionId && p.Place == iPlace
                            select p).ToArray<TaxRates>();
                
                if (taxRates.Length == 0)
                    return decimal.Zero;
                
                // For groups 3840 and 4096 the header field with FieldId 4 is consulted. A null
                // ReverseCharge gives zero, and ReverseCharge 0 with a null TRN gives zero; any
                // other value falls through to the matched rate.
                if ((this.m_iVoucherType & 65280) == 3840 || (this.m_iVoucherType & 65280) == 4096)
                {    
                    HeaderFieldProperties[] arrAccountField = (from p in this.m_lstHeaderFields
                                                      where p.FieldId == 4
                                                      select p).ToArray<HeaderFieldProperties>();
                    if (arrAccountField.Length != 0)
                    {
                        object mandatoryValue = (arrAccountField[0].Control as FControls.FOptionControl).GetMandatoryValue("ReverseCharge");
                        if (mandatoryValue == null)
                        {
                            return decimal.Zero;
                        }
                        else if (!string.IsNullOrEmpty(mandatoryValue.ToString()) && Convert.ToInt32(mandatoryValue) == 0)
                        {
                            mandatoryValue = (arrAccountField[0].Control as FControls.FOptionControl).GetMandatoryValue("TRN");
                            if (mandatoryValue == null)
                            {
                                return decimal.Zero;
                            }
                        }
                    }
                }
                
                // Example: rows (Jurisdiction 3, Place 12, Perc 5) and (3, 12, Perc 0) both match,
                // and the first one wins, giving 5.
                return taxRates[0].Perc;
            }
            // From here the rate depends on the item's TaxCategory, read through the Item column.
            // A missing item column or an empty category gives zero.
            int iTaxCat = 0;
            if (this.m_iItemCol > 0)
            {
                object mandatoryValues = this.grdBody.GetMandatoryValues("Item", iRowIndex, "TaxCategory", 0);
                if (mandatoryValues != null && !string.IsNullOrEmpty(Convert.ToString(mandatoryValues)))
                {
                    iTaxCat = Convert.ToInt32(mandatoryValues);
                }
                else
                    return decimal.Zero;
                // Codes 17 and 18 on a category 0 item take the form-level m_dVATPerc without
                // consulting the rate table.
                if (iTaxCode == 17 || iTaxCode == 18)
                {
                    if (iTaxCat == 0)
                    {
                        return m_dVATPerc;
                    }
                }

            }
            else
            {
                return decimal.Zero;
            }
            
            // bReverseCharge only becomes true on the path below, and it then selects Type 2
            // rather than Type 1 in the fallback lookup.
            bool bReverseCharge = false;
            if (this.m_bSalesType)
            {
                // The reverse-charge path applies to sales-type forms that are inward documents
                // outside group 1792, or to any document in group 6400.
                if ((this.m_bInwardsDoc && (this.m_iVoucherType & 65280) != 1792) || (this.m_iVoucherType & 65280) == 6400)
                {
                    // Code 19 returns m_dVATPerc before the header is read.
                    if (iTaxCode == 19)
                    {
                        return m_dVATPerc;
                    }
                    bReverseCharge = true;
                    HeaderFieldProperties[] arrAccountField = (from p in this.m_lstHeaderFields
                                                      where p.FieldId == 4
                                                      select p).ToArray<HeaderFieldProperties>();
                    if (arrAccountField.Length != 0)
                    {
                        object mandatoryValue = (arrAccountField[0].Control as FControls.FOptionControl).GetMandatoryValue("ReverseCharge");
                        if (mandatoryValue == null)
                        {
                            return decimal.Zero;
                        }
                        else
                        {
                            // With ReverseCharge 1 the answer depends on the permit number text.
                            // Text longer than one character gives m_dVATPerc only for category 0
                            // and zero otherwise, while a shorter text or no permit field gives
                            // m_dVATPerc. Other ReverseCharge values drop to the table lookup with
                            // bReverseCharge still true.
                            if (!string.IsNullOrEmpty(mandatoryValue.ToString()) && Convert.ToInt32(mandatoryValue) == 1)
                            {
                                int iPermitNoField = this.m_lstHeaderFields.FindIndex((Predicate<HeaderFieldProperties>)(p => p.FieldName.ToLower() == "permitno"));
                                if (iPermitNoField >= 0 && (this.m_lstHeaderFields[iPermitNoField].Control as FControls.FTextBox).FText.Length > 1)
                                {
                                    if (iTaxCat == 0)
                                    {
                                        return m_dVATPerc;
                                    }
                                    return decimal.Zero;
                                }
                                return m_dVATPerc;
                            }
                        }
                    }
                }
            }

            // A null subset from the date filter yields zero. The table lookup first wants an
            // exact match on jurisdiction, place, category and code with Type 0.
            if (arrTaxRates == null)
                return decimal.Zero;
            TaxRates[] filteredRates = (from p in arrTaxRates
                             where p.Jurisdiction == iJurisdictionId && p.Place == iPlace && p.TaxCat == iTaxCat
                                 && p.TaxCode == iTaxCode && p.Type == 0
                             select p).ToArray<TaxRates>();
            if (filteredRates.Length == 0)
            {
                // Under reverse charge, code 18 with no row of its own borrows the code 1 row of
                // the same Type.
                if (bReverseCharge && iTaxCode == 18)
                {
                    filteredRates = (from p in arrTaxRates
                                             where p.Jurisdiction == iJurisdictionId && p.Place == iPlace && p.TaxCat == iTaxCat
                                                 && p.TaxCode == 1 && p.Type == 0
                                             select p).ToArray<TaxRates>();
                }
                if (filteredRates.Length != 0)
                {
                    return filteredRates[0].Perc;
                }

                // The second pass uses Type 2 under reverse charge and Type 1 otherwise, again
                // retrying code 18 as code 1. Example: reverse charge, code 18, category 0 and no
                // Type 0 rows; a Type 2 row with code 1 and Perc 5 returns 5.
                short Type = (short)(bReverseCharge ? 2 : 1);
                filteredRates = (from p in arrTaxRates
                             where p.Jurisdiction == iJurisdictionId && p.Place == iPlace && p.TaxCat == iTaxCat
                                 && p.TaxCode == iTaxCode && p.Type == Type
                             select p).ToArray<TaxRates>();
                if (filteredRates.Length == 0)
                {
                    if (bReverseCharge && iTaxCode == 18)
                    {
                        filteredRates = (from p in arrTaxRates
                                       where p.Jurisdiction == iJurisdictionId && p.Place == iPlace && p.TaxCat == iTaxCat
                                         && p.TaxCode == 1 && p.Type == Type
                                       select p).ToArray<TaxRates>();
                    }
                }
                // Zero when every pass comes back empty.
                if (filteredRates.Length == 0)
                    return decimal.Zero;
            }
            // The first matching row decides, so the order of rows in the rate table matters.
            return filteredRates[0].Perc;
        }

        /// <summary>
        /// Gives 5 or zero for the row from fixed rules on its taxcode column value, the item's tax
        /// category and the jurisdiction and place tag ids, without consulting the rate table.
        /// </summary>
        private decimal GetVatRateInternal(int iRowIndex)
        {
            int index = -1;
            // In sales-type mode the first "taxcode" column is taken, otherwise the last one. With
            // no such column the index stays -1 and the rate is zero.
            for (int columnIndex = 0; columnIndex < this.m_lstLayoutColIndex.Count; ++columnIndex)
            {
                // Each layout column's Tag is cast to FieldProperties to read its field name.
                if (((Focus.Transactions.DataStructs.FieldProperties)this.grdBody.Columns[this.m_lstLayoutColIndex[columnIndex]].Tag).FieldName.ToLower() == "taxcode")
                {
                    index = columnIndex;
                    if (m_bSalesType)
                        break;
                }
            }
            if (index < 0)
                return decimal.Zero;
            // A tax code of zero or below yields zero.
            int taxCode = this.grdBody.GetValue(iRowIndex, m_lstLayoutColIndex[index]);
            if (taxCode <= 0)
                return decimal.Zero;

            // Masters here are matched by Name, the jurisdiction exactly and the place
            // case-insensitively, unlike the ExtraInfo markers used by the other two methods.
            IdNamePair[] idNamePairArray = (from p in GlobalPref.Masters
                                            where p.Name == "Jurisdiction"
                                            select p).ToArray<IdNamePair>();
            int jurId = 0;
            if (idNamePairArray.Length != 0)
            {
                jurId = this.GetTagValue(iRowIndex, idNamePairArray[0].ID, true);
                if (jurId <= 0)
                    return decimal.Zero;
            }
            else
                return decimal.Zero;
            idNamePairArray = (from p in GlobalPref.Masters where p.Name.ToLower() == "place of supply" select p).ToArray<IdNamePair>();
            int placeId = 0;
            if (idNamePairArray.Length != 0)
            {
                placeId = this.GetTagValue(iRowIndex, idNamePairArray[0].ID, true);
                if (placeId <= 0)
                    return decimal.Zero;
            }
            else
                return decimal.Zero;
            if (this.m_iItemCol > (short)0)
            {
                int iItemType = 0;
                // The item's TaxCategory drives the rules below; when it is null or empty the rate
                // is zero.
                object mandatoryValues = this.grdBody.GetMandatoryValues("Item", iRowIndex, "TaxCategory", 0);
                if (mandatoryValues != null && !string.IsNullOrEmpty(Convert.ToString(mandatoryValues)))
                {
                    iItemType = Convert.ToInt32(mandatoryValues);
                }
                else
                    return decimal.Zero;
                Convert.ToInt32(this.grdBody.GetMandatoryValues("Item", iRowIndex, "iProductType", 0));
                // Category 3 gets 5 in three cases: place 41-60 with jurisdiction at most 7, place
                // at most 7 with jurisdiction 34-53, or place 41-60 with jurisdiction 34-53.
                // Example: place 45 and jurisdiction 5 give 5, while place 45 and jurisdiction 20
                // give zero.
                if (iItemType == 3)
                {
                    if (placeId >= 41 && placeId <= 60 && jurId <= 7 || (placeId <= 7 && jurId >= 34 && jurId <= 53 || placeId >= 41 && placeId <= 60 && jurId >= 34 && jurId <= 53))
                        return 5;
                    else
                        return decimal.Zero;
                }
                else
                {
                    // Other categories get zero for places 41-60. Otherwise they get 5 for codes
                    // 1, 18 and 19, for code 8 unless the category is 2, and for codes 13 or 17
                    // only with category 0, since && binds tighter than ||. Example: code 8 with
                    // category 2 falls through to zero.
                    if (placeId >= 41 && placeId <= 60)
                        return decimal.Zero;
                    if (taxCode == 1 || taxCode == 8 && 
                        iItemType != 2 || taxCode == 13 && iItemType == 0 || taxCode == 17 && iItemType == 0 || taxCode == 18  || taxCode == 19)
                        return 5;
                }
            }
            else
            {
                // Without an item column the tax code alone decides, and the six listed codes give
                // 5.
                switch (taxCode)
                {
                    case 1:
                    case 8:
                    case 13:
                    case 17:
                    case 18:
                    case 19:
                        return 5;
                }
            }
            // Any other code, or a category case not matched above, reaches zero.
            return decimal.Zero;
        }

        // Tax code change depending on whether the Reverse Charge is selected or not
        private int GetTaxCode(int iRowIndex)
        {
            // Returns 0 when no code can be chosen; every early exit below uses that value.
            Transactions.DataStructs.TransGeneral objTransGeneral = new Transactions.DataStructs.TransGeneral();
            // Get the rates that relate to the current TaxDate
            TaxRates[] arrTaxRates = objTransGeneral.GetTaxRateSubset(GlobalPref.TaxRate, System.Windows.Application.Current.Properties["TaxDate"] as int[], dtDate.Date);
            // Jurisdiction and place of supply are found by the same ExtraInfo markers as in
            // GetVatRate, and both must be positive.
            IdNamePair[] idNamePairArray = (from p in GlobalPref.Masters
                                            where p.ExtraInfo.ToLower() == "jurisdiction"
                                            select p).ToArray<IdNamePair>();
            int iJurisdictionId = 0;
            if (idNamePairArray.Length != 0)
            {
                iJurisdictionId = this.GetTagValue(iRowIndex, idNamePairArray[0].ID, true);
                if (iJurisdictionId <= 0)
                    return 0;
            }
            else
                return 0;
            idNamePairArray = (from p in GlobalPref.Masters
                               where p.ExtraInfo.ToLower() == "placeofsupply"
                               select p).ToArray<IdNamePair>();
            int iPlace = 0;
            if (idNamePairArray.Length != 0)
            {
                iPlace = this.GetTagValue(iRowIndex, idNamePairArray[0].ID, true);
                if (iPlace <= 0)
                    return 0;
                // A place tag whose text reads na or not applicable, in any letter case, forces
                // code 16 before the voucher-type rules.
                string tagText = this.GetTagText(iRowIndex, idNamePairArray[0].ID);
                if (tagText.ToLower() == "na" || tagText.ToLower() == "not applicable")
                {
                    return 16;
                }
            }
            else
                return 0;
            // These are the same seven masked voucher groups as in GetVatRate, but here each group
            // filters the rate rows differently before the first row's TaxCode is taken.
            if ((m_iVoucherType & 65280) == 4864 || (m_iVoucherType & 65280) == 4608 || (m_iVoucherType & 65280) == 3584 || (m_iVoucherType & 65280) == 8704
                || (m_iVoucherType & 65280) == 3840 || (m_iVoucherType & 65280) == 4096 || (m_iVoucherType & 65280) == 5120)
            {
                TaxRates[] taxRates = arrTaxRates;
                if (taxRates == null)
                {
                    return 0;
                }
                // Groups 4608 and 4096 drop Type 2 rows, and 4864 and 3840 drop Type 1 rows. Group
                // 8704 prefers Type 0 and falls back to any type, while the remaining groups take
                // any type.
                if ((m_iVoucherType & 65280) == 4608 || (m_iVoucherType & 65280) == 4096)
                {
                    taxRates = (from p in taxRates
                                where p.Jurisdiction == iJurisdictionId && p.Place == iPlace && p.Type != 2
                                select p).ToArray<TaxRates>();
                }
                else
                    if ((m_iVoucherType & 65280) == 4864 || (m_iVoucherType & 65280) == 3840)
                {
                    taxRates = (from p in taxRates
                                where p.Jurisdiction == iJurisdictionId && p.Place == iPlace && p.Type != 1
                                select p).ToArray<TaxRates>();
                }
                else
                    if ((m_iVoucherType & 65280) == 8704)
                {
                    taxRates = (from p in taxRates
                                where p.Jurisdiction == iJurisdictionId && p.Place == iPlace && p.Type == 0
                                select p).ToArray<TaxRates>();
                    if (taxRates.Length == 0)
                    {
                        taxRates = (from p in arrTaxRates
                                    where p.Jurisdiction == iJurisdictionId && p.Place == iPlace
                                    select p).ToArray<TaxRates>();
                    }
                }
                else
                {
                    taxRates = (from p in taxRates
                                where p.Jurisdiction == iJurisdictionId && p.Place == iPlace
                                select p).ToArray<TaxRates>();
                }
                if (taxRates.Length == 0)
                    return 0;

                int iTaxCode = taxRates[0].TaxCode;
                // For groups 3840 and 4096 the header's ReverseCharge overrides the table. A value
                // of 1 gives 13 when the permit number text is longer than one character and 8
                // otherwise. A value of 0 with a non-empty TRN gives 18 when place is below 8 or
                // jurisdiction is 41-60, and a null ReverseCharge or TRN gives 0.
                if ((this.m_iVoucherType & 65280) == 3840 || (this.m_iVoucherType & 65280) == 4096)
                {
                    HeaderFieldProperties[] arrAccountField = (from p in this.m_lstHeaderFields
                                                      where p.FieldId == 4
                                                      select p).ToArray<HeaderFieldProperties>();
                    if (arrAccountField.Length != 0)
                    {
                        object mandatoryValue = (arrAccountField[0].Control as FControls.FOptionControl).GetMandatoryValue("ReverseCharge");
                        if (mandatoryValue == null)
                        {
                            return 0;
                        }
                        else if (!string.IsNullOrEmpty(mandatoryValue.ToString()))
                        {
                            if (Convert.ToInt32(mandatoryValue) == 1)
                            {
                                int iPermitNoField = this.m_lstHeaderFields.FindIndex((Predicate<HeaderFieldProperties>)(p =>
                                {
                                    if (p.FieldName.ToLower() == "permitno")
                                        return true;
                                    return false;
                                }
                                ));
                                if (iPermitNoField >= 0 && (this.m_lstHeaderFields[iPermitNoField].Control as FControls.FTextBox).FText.Length > 1)
                                {
                                    return 13;
                                }
                                return 8;
                            }
                            else if (Convert.ToInt32(mandatoryValue) == 0)
                            {
                                mandatoryValue = (arrAccountField[0].Control as FControls.FOptionControl).GetMandatoryValue("TRN");
                                if (mandatoryValue == null)
                                {
                                    return 0;
                                }
                                if(Convert.ToString(mandatoryValue).Length > 0)
                                {
                                    if (iPlace < 8 || (iJurisdictionId >= 41 && iJurisdictionId <= 60))
                                    {
                                        return 18;
                                    }
                                }
                            }
                        }
                    }
                }
                // In groups 4864 and 5120 a table code of 1 is reported as 18. Example: group 4864
                // with a first matching row of code 1 returns 18.
                iTaxCode = taxRates[0].TaxCode;
                if (iTaxCode == 1)
                {
                    if ((this.m_iVoucherType & 65280) == 4864 || (this.m_iVoucherType & 65280) == 5120)
                    {
                        iTaxCode = 18;
                    }
                }
                return iTaxCode;
            }
            // Other vouchers need the item's TaxCategory; a missing item column, an empty category
            // or a null rate subset gives 0.
            int iTaxCat = 0;
            if (this.m_iItemCol > 0)
            {
                object mandatoryValues = this.grdBody.GetMandatoryValues("Item", iRowIndex, "TaxCategory", 0);
                if (mandatoryValues != null && !string.IsNullOrEmpty(Convert.ToString(mandatoryValues)))
                {
                    iTaxCat = Convert.ToInt32(mandatoryValues);
                }
                else
                    return 0;
            }
            else
                return 0;
            if (arrTaxRates == null)
                return 0;
            bool bReverseCharge = false;
            if (this.m_bSalesType)
            {
                // The reverse-charge condition matches GetVatRate's. ReverseCharge 1 gives 13 or 8
                // by permit length as above. Any other value gives 18 for a category 0 item with a
                // non-empty TRN and place below 8.
                if ((this.m_bInwardsDoc && (this.m_iVoucherType & 65280) != 1792) || (this.m_iVoucherType & 65280)== 6400)
                {
                    bReverseCharge = true;
                    HeaderFieldProperties[] arrAccountField = (from p in this.m_lstHeaderFields
                                                      where p.FieldId == 4
                                                      select p).ToArray<HeaderFieldProperties>();
                    if (arrAccountField.Length != 0)
                    {
                        object mandatoryValue = (arrAccountField[0].Control as FControls.FOptionControl).GetMandatoryValue("ReverseCharge");
                        if (mandatoryValue == null)
                        {
                            return 0;
                        }
                        else if (!string.IsNullOrEmpty(mandatoryValue.ToString()))
                        {
                            if (Convert.ToInt32(mandatoryValue) == 1)
                            {
                                int iPermitNoField = this.m_lstHeaderFields.FindIndex((Predicate<HeaderFieldProperties>)(p =>
                                {
                                    if (p.FieldName.ToLower() == "permitno")
                                        return true;
                                    return false;
                                }
                                ));
                                if (iPermitNoField >= 0 && (this.m_lstHeaderFields[iPermitNoField].Control as FControls.FTextBox).FText.Length > 1)
                                {
                                    return 13;
                                }
                                return 8;
                            }
                            else
                            {
                                if (iTaxCat == 0)
                                {
                                    mandatoryValue = (arrAccountField[0].Control as FControls.FOptionControl).GetMandatoryValue("TRN");
                                    if (mandatoryValue == null)
                                    {
                                        return 0;
                                    }
                                    if (Convert.ToString(mandatoryValue).Length > 0 && iPlace < 8)
                                    { 
                                        return 18;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // This lookup ignores the tax code and matches jurisdiction, place and category. It
            // prefers Type 0, then Type 2 under reverse charge or Type 1 otherwise.
            TaxRates[] filteredRates = (from p in arrTaxRates
                             where p.Jurisdiction == iJurisdictionId && p.Place == iPlace && p.TaxCat == iTaxCat && p.Type == 0
                             select p).ToArray<TaxRates>();
            if (filteredRates.Length == 0)
            {
                short Type = (short)(bReverseCharge ? 2 : 1);
                filteredRates = (from p in arrTaxRates
                             where p.Jurisdiction == iJurisdictionId && p.Place == iPlace && p.TaxCat == iTaxCat && p.Type == Type
                             select p).ToArray<TaxRates>();
                if (filteredRates.Length == 0)
                    return 0;
            }
            // The first matching row supplies the code, so the order of rows in the rate table
            // decides ties.
            int iTaxCode2 = filteredRates[0].TaxCode;
            // Under reverse charge a table code of 1 is returned as 18.
            if (bReverseCharge && 
                iTaxCode2 == 1)
            {
                iTaxCode2 = 18;
            }
            return iTaxCode2;
        }
    }
}

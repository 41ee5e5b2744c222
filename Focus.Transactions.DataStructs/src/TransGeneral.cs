/*
 * Builds a new, unsaved transaction of another voucher type from an existing one, and separately
 * adjusts rounding on sales vouchers. CreateTransactionFromMappingNew copies the Default rows,
 * clears the fields no mapping sources, adds links, then sorts the mapping entries into groups by
 * the flag bits of their field ids and runs them in a fixed order: fixed values, standard fields
 * through CopyDefaultHeaderMapTypeFields, link sums, tag matching, CopyHeaderLayoutMapTypeFields,
 * CopyBodyLayoutMapTypeFields, screen fields, then footer fields. Every step appends to the shared
 * lists lstHeaderExtra, lstBodyExtra and lstBodyScreen, and those lists become the new document's
 * extras and screen data only at the end, so later steps add entries after earlier ones and some
 * skip a target that is already present. Any step with a tag target writes through
 * CopyMappedMasters. GetTaxRateSubset and FineRoundOff work only on their arguments, with
 * FineRoundOff rounding each amount through FRoundOff.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Pos.BusinessObjects;
using Focus.TranSettings.DataStructs;
using System.Data;
using Focus.RD.DataStructs;

namespace Focus.Transactions.DataStructs
{
	/// <summary>
	/// Holds no fields, so its instance methods give the same result on any instance, and the
	/// static copy helpers can be called with no instance at all. Both serialization attributes
	/// apply to the class, but it has no data members to serialize.
	/// </summary>
	[Serializable]
	[System.Runtime.Serialization.DataContract]
	public class TransGeneral
	{
		#region Defaults
		#region Taxrate Subset

        /// <summary>
        /// Returns the rates for the latest effective date in arrDates that is on or before iDate.
        /// arrDates must not be null and is scanned from the end, so it is taken to be in ascending
        /// order. For example, with dates {100, 200, 300} and iDate 250, only the rates whose
        /// EffectiveDate is 200 are returned.
        /// </summary>
        public TaxRates[] GetTaxRateSubset(TaxRates[] arrRate, int[] arrDates, int iDate)
        {
            // A null rate list passes through as null, so callers must handle a null result.
            if (arrRate == null)
                return null;
            // With a single effective date the whole list is returned unfiltered, even if that
            // date is later than iDate.
            if (arrDates.Length == 1)
                return arrRate;
            // The list copy only feeds the final filter, and arrRate itself is not modified; an
            // empty arrRate gives an empty result unless arrDates has exactly one entry, in which
            // case the same empty array is returned.
            List<TaxRates> lstRates = arrRate.ToList();
            // If every date is after iDate this stays 0, and only rates with EffectiveDate 0 are
            // returned.
            int iEffectDate = 0;
            // Scanning from the last index means the first hit is the largest date not after iDate
            // when the dates ascend. With {100, 200, 300} and iDate 100, indexes 2 and 1 fail and
            // index 0 matches, giving 100. With iDate 50, or an empty arrDates, the loop finds
            // nothing and the filter below runs with 0.
            for (int i = arrDates.Length - 1; i >= 0; i--)
            {
                if (arrDates[i] <= iDate)
                {
                    iEffectDate = arrDates[i];
                    // Stopping at the first hit keeps the latest qualifying date; carrying on
                    // would replace it with an earlier one.
                    break;
                }
            }
            // Rates are kept only on exact equality with the chosen date, so a rate dated between
            // two entries of arrDates is never returned, and the result is an empty array when
            // nothing matches.
            return lstRates.Where(p => p.EffectiveDate == iEffectDate).ToArray();
        }
		#endregion

        #region Fine Roundoff
        /// <summary>
        /// Rounds the magnitude and then restores the sign, so a negative amount rounds the same
        /// way as its positive counterpart. For example, -2.345 becomes -(RoundOff(2.345)) and not
        /// RoundOff(-2.345).
        /// </summary>
        private decimal FRoundOff(decimal dAmt, decimal dGeneralRoundOff, RoundingType iRoundingType)
        {
            // Zero counts as positive here; 0 rounds to 0 either way.
            int iPos = dAmt < 0 ? -1 : 1;
            // The magnitude goes through double for FConvert.RoundOff and comes back through
            // Convert.ToDecimal, so the result carries double precision; dGeneralRoundOff and
            // iRoundingType pass through unchanged and RoundOff alone decides the step and
            // direction.
            dAmt = Convert.ToDecimal(Common.DataStructs.FConvert.RoundOff(Math.Abs((double)dAmt), (double)dGeneralRoundOff, iRoundingType));
            // Multiplying by -1 or 1 puts the sign back: if RoundOff turns 2.345 into 2.35, an
            // input of -2.345 returns -2.35.
            dAmt = (iPos * dAmt);

            return dAmt;
        }
		#endregion
		
        #region Create Transaction From Mapping

        /// <summary>
        /// Adapts a plain id/tag pair list into direct-map entries. Each entry's Tag must convert
        /// to an int (the new field id), otherwise Convert.ToInt32 throws before any copying
        /// starts.
        /// </summary>
        public Transaction CreateTransactionFromMapping(Transaction objTrans, int iNewVoucherType, List<IdNamePair> lstMapping, bool bUseLink, int iLinkValue, int iLinkPathId, int iFATagId, int iInvTagId, int[] arrBaseDates = null, bool bMapAll = false, string[] arrBaseDocNo = null, int[] arrFooters = null)
        {

            // Each pair becomes a DirectMap entry with ID as the source field id and Tag as the
            // target, so no fixed values can be expressed through this overload; an empty
            // lstMapping gives an empty list, and a null one throws on Count.
            List<VWVoucherTriggersFldMap> lstTriggerMapping = new List<VWVoucherTriggersFldMap>();

            for (int i = 0; i < lstMapping.Count; i++)
                lstTriggerMapping.Add(new VWVoucherTriggersFldMap() { iCurrDocFieldId = lstMapping[i].ID, iNewDocFieldId = Convert.ToInt32(lstMapping[i].Tag), MapType = MapType.DirectMap });

            // All optional arguments, including the null defaults, pass through unchanged to the
            // overload taking mapping entries.
            return CreateTransactionFromMapping(objTrans, iNewVoucherType, lstTriggerMapping, bUseLink, iLinkValue, iLinkPathId, iFATagId, iInvTagId, arrBaseDates, bMapAll, arrBaseDocNo, arrFooters);
        }
        
        /// <summary>
        /// Passes every argument straight to CreateTransactionFromMappingNew, so both public
        /// overloads end up in one implementation.
        /// </summary>
        public Transaction CreateTransactionFromMapping(Transaction objTrans, int iNewVoucherType, List<VWVoucherTriggersFldMap> lstMapping, bool bUseLink, int iLinkValue, int iLinkPathId, int iFATagId, int iInvTagId, int[] arrBaseDates = null, bool bMapAll = false, string[] arrBaseDocNo = null, int[] arrFooters = null)
        {
            return CreateTransactionFromMappingNew(objTrans, iNewVoucherType, lstMapping, bUseLink, iLinkValue, iLinkPathId, iFATagId, iInvTagId, arrBaseDates, bMapAll, arrBaseDocNo, arrFooters);
        }

        /// <summary>
        /// Builds a suspended, unsaved copy of objTrans as voucher type iNewVoucherType. The source
        /// is only read, except that negative mapping ids are made positive in place further down.
        /// Only Default rows are carried over. Fields are then cleared or filled according to
        /// lstMapping, links back to the source are added when bUseLink is set, and quantities are
        /// negated when the new type is not inward.
        /// </summary>
        public Transaction CreateTransactionFromMappingNew(Transaction objTrans, int iNewVoucherType, List<VWVoucherTriggersFldMap> lstMapping, bool bUseLink, int iLinkValue, int iLinkPathId, int iFATagId, int iInvTagId, int[] arrBaseDates = null, bool bMapAll = false, string[] arrBaseDocNo = null, int[] arrFooters = null)
        {
            // iFieldId and iCounter are shared by all the mapping loops below; each loop sets them
            // before reading them, so no value carries from one group to the next.
            int iFieldId, iCounter;
            // sError goes by reference into each copy helper, which resets it on entry and stores
            // a caught exception message; it is not returned from this method.
            string sError = string.Empty;
            // iTemp1 holds a tag id with its flag bits stripped, reused by the fixed-tag and
            // tag-matching loops.
            int iTemp1 = 0;
            // Holds the source tag value read in the tag-matching loop and is reset there for
            // every entry.
            int iMappingValue = 0;
            Transaction objTransNew = new Transaction();
            objTransNew.Header = new TransHeader(objTrans.Header);
            // The document number is blanked so the new document is numbered on its own, unless a
            // DocNo mapping sets it later.
            objTransNew.Header.DocNo = string.Empty;
            // The copy starts suspended and not in edit mode, so it behaves as a new draft rather
            // than as an edit of the source.
            objTransNew.Header.Flags.Suspended = true;
            objTransNew.Header.Flags.Editing = false;
            objTransNew.Header.VoucherType = iNewVoucherType;
            // EnteredBy and ModifiedBy are set from the source after the header copy, so they
            // match objTrans whatever the TransHeader constructor does with them.
            objTransNew.Header.EnteredBy = objTrans.Header.EnteredBy;
            // From here on only objTransNew.Header is changed; objTrans.Header is only read.
            objTransNew.Header.ModifiedBy = objTrans.Header.ModifiedBy;

            // Only Default rows are copied. arrBody therefore has the same row order as
            // objTransNew.BodyData, and rows of objTrans may be more numerous than rows of the new
            // document.
            TransBody[] arrBody = objTrans.BodyData.Where(p => p.RowType == _RowType.Default).ToArray();
            // One slot per Default source row. Several later steps read objTransNew.BodyData[0],
            // so a source with no Default rows gives an empty body that those steps cannot handle;
            // at least one Default row is expected.
            objTransNew.BodyData = new TransBody[arrBody.Length];

            // The mapping tests inside this loop do not depend on the row, so every row is cleared
            // the same way; they are simply repeated for each row.
            for (int i = 0; i < arrBody.Length; i++)
            {
                // Each new row is built from the matching Default source row, so new row i and
                // arrBody[i] line up by index throughout the method.
                objTransNew.BodyData[i] = new TransBody(arrBody[i]);
                // Unless bMapAll is set, any header value that no mapping sources is cleared, so
                // the new document does not silently inherit it. Each check tests for the absence
                // of any mapping entry with that source field id.
                if (!bMapAll)
                {
                    // Book is cleared only when neither Book nor BookTag is a source and Book is
                    // not a target either.
                    if (lstMapping.Where(p => p.iCurrDocFieldId == 4).ToArray().Length == 0) //Book doesn't exist
                    {
                        if (lstMapping.Where(p => p.iCurrDocFieldId == 39).ToArray().Length == 0) //BookTag doesn't exist
                        {
                            if (lstMapping.Where(p => p.iNewDocFieldId == 4).ToArray().Length == 0) //Book doesn't exist in new voucher
                                objTransNew.BodyData[i].Book = 0;
                        }
                    }
                    // Currency is reset to base currency with rate 1 when neither currency field
                    // is mapped, keeping the amounts and the rate consistent.
                    if (lstMapping.Where(p => p.iCurrDocFieldId == 10).ToArray().Length == 0)
                    {
                        if (lstMapping.Where(p => p.iCurrDocFieldId == 14).ToArray().Length == 0)
                        {
                            objTransNew.BodyData[i].CurrencyId = 0;
                            objTransNew.BodyData[i].ExchangeRate = 1;
                        }
                    }
                    // Code is cleared unless source field 3 or source field 12 is mapped; unlike
                    // Book, the target side is not checked.
                    if (lstMapping.Where(p => p.iCurrDocFieldId == 3).ToArray().Length == 0)
                    {
                        if (lstMapping.Where(p => p.iCurrDocFieldId == 12).ToArray().Length == 0)
                            objTransNew.BodyData[i].Code = 0;
                    }
                    // Tag mappings carry 268435456 or 536870912 as flags, with the tag id in the
                    // low 24 bits (mask 16777215). That is how a mapping is matched to the FA tag
                    // id here.
                    if (lstMapping.Where(p => ((p.iCurrDocFieldId & 268435456) > 0 || (p.iCurrDocFieldId & 536870912) > 0) && ((p.iCurrDocFieldId & 16777215) == iFATagId)).ToArray().Length == 0)
                        objTransNew.BodyData[i].FATag = 0;

                    // The inventory tag is kept if it is mapped as a tag field or as field 86.
                    if (lstMapping.Where(p => ((p.iCurrDocFieldId & 268435456) > 0 || (p.iCurrDocFieldId & 536870912) > 0) && ((p.iCurrDocFieldId & 16777215) == iInvTagId)).ToArray().Length == 0)
                        if (lstMapping.Where(p => p.iCurrDocFieldId == 86).ToArray().Length == 0)//has not been mapped
                            objTransNew.BodyData[i].InvTag = 0;

                    // DueDate is cleared unless source field 6 or source field 7 is mapped.
                    if (lstMapping.Where(p => p.iCurrDocFieldId == 6).ToArray().Length == 0)
                        if (lstMapping.Where(p => p.iCurrDocFieldId == 7).ToArray().Length == 0)
                            objTransNew.BodyData[i].DueDate = 0;

                    // OrigRate is cleared only on rows that have Sales; rows without Sales have no
                    // rate to clear.
                    if (lstMapping.Where(p => p.iCurrDocFieldId == 27).ToArray().Length == 0)//OrgRate doesn't exist
                        if (objTransNew.BodyData[i].Sales != null)
                            objTransNew.BodyData[i].Sales.OrigRate = decimal.Zero;

                    // Rows with a null or empty tag list have nothing to clear and are skipped.
                    if (objTransNew.BodyData[i].Tags != null && objTransNew.BodyData[i].Tags.Length > 0)
                    {
                        for (int j = 0; j < objTransNew.BodyData[i].Tags.Length; j++)
                        {
                            // A row tag survives only if some mapping uses it as a source, under
                            // either flag combined with its id.
                            int iHeaderFieldId = 268435456 | objTransNew.BodyData[i].Tags[j].ID, iBodyFieldId = 536870912 | objTransNew.BodyData[i].Tags[j].ID;
                            // The tag entry stays in the array with value 0, so its ID is still
                            // there for the fixed-tag and tag-matching steps below to find by
                            // position.
                            if (lstMapping.Where(p => p.iCurrDocFieldId == iHeaderFieldId).ToArray().Length == 0 && lstMapping.Where(p => p.iCurrDocFieldId == iBodyFieldId).ToArray().Length == 0)
                                objTransNew.BodyData[i].Tags[j].Tag = 0;
                        }
                    }
                }
            }

            //Set transaction link information
            for (int i = 0; i < objTransNew.BodyData.Length; i++)
            {
                // When bUseLink is set, each row gets exactly one new link, replacing any links
                // the new row already had; without it the row's links are left as they are.
                if (bUseLink)
                {
                    objTransNew.BodyData[i].Links = new DataLink[1];
                    objTransNew.BodyData[i].Links[0] = new DataLink();
                    // Every row gets the same link path id.
                    objTransNew.BodyData[i].Links[0].LinkId = iLinkPathId;
                    // This must run before TransactionId is zeroed below, because it records the
                    // source transaction id as both the reference and the base of the link.
                    objTransNew.BodyData[i].Links[0].RefId = objTransNew.BodyData[i].Links[0].BaseTransactionId = objTransNew.BodyData[i].TransactionId;
                    // Used values are stored as absolute numbers. Any iLinkValue other than 0 to 3
                    // leaves UsedValue at its default. Cases 1 and 3 need Sales to be present on
                    // the row.
                    switch (iLinkValue)
                    {
                        // The amount case needs at least one entry in Amounts and the
                        // second-amount case at least two.
                        case 0://amount
                            objTransNew.BodyData[i].Links[0].UsedValue = Math.Abs(objTransNew.BodyData[i].Amounts[0]);
                            break;
                        case 1://gross
                            objTransNew.BodyData[i].Links[0].UsedValue = Math.Abs(objTransNew.BodyData[i].Sales.Gross);
                            break;
                        case 2://second amount
                            objTransNew.BodyData[i].Links[0].UsedValue = Math.Abs(objTransNew.BodyData[i].Amounts[1]);
                            break;
                        case 3://quantity
                            objTransNew.BodyData[i].Links[0].UsedValue = Math.Abs(objTransNew.BodyData[i].Sales.Quantity);
                            break;
                    }
                }
                // Ids are reset so that saving creates new rows instead of overwriting the source
                // rows. Extra and screen data are dropped here and rebuilt from the mapping lists
                // at the end.
                objTransNew.BodyData[i].BodyId = 0;
                objTransNew.BodyData[i].TransactionId = 0;
                objTransNew.BodyData[i].BodyExtra = null;
                // Screen data is dropped only where Sales exists; the final step rebuilds it only
                // for those same rows.
                if (objTransNew.BodyData[i].Sales != null)
                    objTransNew.BodyData[i].Sales.ScreenData = null;
            }

            // With an empty mapping nothing below runs. The copy then keeps the cleared fields and
            // gets no HeaderExtra, BodyExtra or screen data.
            if (lstMapping.Count > 0)
            {
                // Gathers header extras from every step in step order and becomes
                // objTransNew.HeaderExtra. Entries are never de-duplicated, so two maps to one
                // target give two entries.
                List<IdNamePair> lstHeaderExtra = new List<IdNamePair>();
                // Receives only values that CopyHeaderLayoutMapTypeFields finds in the source
                // HeaderDocs and not in HeaderExtra, and becomes objTransNew.HeaderDocs.
                List<IdNamePair> lstHeaderExtraDocs = new List<IdNamePair>();
                // One body-extra list per source row, indexed like objTrans.BodyData; the final
                // copy reads list i into new row i.
                List<List<IdNamePair>> lstBodyExtra = new List<List<IdNamePair>>();
                // The per-row lists are sized by the source row count, which is at least the new
                // row count, so indexing them by new row stays in range.
                for (int i = 0; i < objTrans.BodyData.Length; i++)
                    lstBodyExtra.Add(new List<IdNamePair>());
                // Screen entries per source row, built the same way as the body-extra lists, and
                // written only to new rows that have Sales.
                List<List<ScreenData>> lstBodyScreen = new List<List<ScreenData>>();
                for (int i = 0; i < objTrans.BodyData.Length; i++)
                    lstBodyScreen.Add(new List<ScreenData>());

                //Arrange map fields in respective groups
                VWVoucherTriggersFldMap[] arrDefHeaderFlds = lstMapping.Where(p => p.iCurrDocFieldId < 100 || p.iCurrDocFieldId == Convert.ToInt32(VTFIELDID.PartyDate)).Where(p => p.MapType == MapType.DirectMap).ToArray();
                // Source ids carrying 67108864 are read from objTrans.HeaderExtra by
                // CopyHeaderLayoutMapTypeFields.
                VWVoucherTriggersFldMap[] arrHeaderFlds = lstMapping.Where(p => (p.iCurrDocFieldId & 67108864) > 0 && p.MapType == MapType.DirectMap).ToArray();
                // Source ids carrying 16777216 are read from each source row's BodyExtra by
                // CopyBodyLayoutMapTypeFields.
                VWVoucherTriggersFldMap[] arrBodyFlds = lstMapping.Where(p => (p.iCurrDocFieldId & 16777216) > 0 && p.MapType == MapType.DirectMap).ToArray();
                // Source ids carrying 33554432 are read from the screen data of the source rows;
                // requiring a positive id keeps negative ids out, since they have their own group.
                VWVoucherTriggersFldMap[] arrScreenBodyFlds = lstMapping.Where(p => p.iCurrDocFieldId > 0 && ((p.iCurrDocFieldId & 33554432) > 0) && p.MapType == MapType.DirectMap).ToArray();
                // Screen fields mapped with a negative source id are handled separately, and they
                // copy Value where positive ids copy Input.
                VWVoucherTriggersFldMap[] arrScreenBodyOpFlds = lstMapping.Where(p => p.iCurrDocFieldId < 0 && ((-p.iCurrDocFieldId & 33554432) > 0) && p.MapType == MapType.DirectMap).ToArray();
                // Source ids carrying 134217728 are read from objTrans.Footer in the footer step
                // near the end.
                VWVoucherTriggersFldMap[] arrScreenFooterFlds = lstMapping.Where(p => (p.iCurrDocFieldId & 134217728) > 0 && p.MapType == MapType.DirectMap).ToArray();
                // Either tag flag on the source id sends the entry to tag matching, which reads
                // source row 0's FATag, InvTag or Tags.
                VWVoucherTriggersFldMap[] arrTagMatching = lstMapping.Where(p => ((p.iCurrDocFieldId & 536870912) > 0 || (p.iCurrDocFieldId & 268435456) > 0) && p.MapType == MapType.DirectMap).ToArray();
                // Source ids carrying 1073741824 are summed over all source rows in the link-map
                // step.
                VWVoucherTriggersFldMap[] arrLinkMaps = lstMapping.Where(p => (p.iCurrDocFieldId & 1073741824) > 0 && p.MapType == MapType.DirectMap).ToArray();
                // Fixed values for standard fields go into the document itself. Tag, header and
                // body fixed values are collected into the lists that become extras.
                VWVoucherTriggersFldMap[] arrDefaultBaseHeader = lstMapping.Where(p => p.iNewDocFieldId > 0 && p.iCurrDocFieldId < 200 && p.MapType == MapType.FixedMap).ToArray();
                // The other fixed groups are picked by flags on the target id rather than the
                // source id, since a fixed value has no source field to read.
                VWVoucherTriggersFldMap[] arrBaseHeaderFlds = lstMapping.Where(p => (p.iNewDocFieldId & 67108864) > 0 && p.MapType == MapType.FixedMap).ToArray();
                VWVoucherTriggersFldMap[] arrBaseBodyFlds = lstMapping.Where(p => (p.iNewDocFieldId & 16777216) > 0 && p.MapType == MapType.FixedMap).ToArray();
                VWVoucherTriggersFldMap[] arrBaseScreenBodyFlds = lstMapping.Where(p => (p.iNewDocFieldId & 33554432) > 0 && p.MapType == MapType.FixedMap).ToArray();
                VWVoucherTriggersFldMap[] arrBaseScreenFooterFlds = lstMapping.Where(p => (p.iNewDocFieldId & 134217728) > 0 && p.MapType == MapType.FixedMap).ToArray();
                VWVoucherTriggersFldMap[] arrBaseTagFlds = lstMapping.Where(p => ((p.iNewDocFieldId & 268435456) > 0 || (p.iNewDocFieldId & 536870912) > 0) && p.MapType == MapType.FixedMap).ToArray();

                // Fixed tag values apply to every new row. sValue must convert to an int.
                for (iCounter = 0; iCounter < arrBaseTagFlds.Length; iCounter++)
                {
                    // The stripped id decides which of the three tag stores receives the fixed
                    // value: FATag, InvTag, or the matching entry in the row's Tags.
                    iTemp1 = arrBaseTagFlds[iCounter].iNewDocFieldId & 16777215;
                    if (iTemp1 == iFATagId)
                    {
                        for (int i = 0; i < objTransNew.BodyData.Length; i++)
                            objTransNew.BodyData[i].FATag = Convert.ToInt32(arrBaseTagFlds[iCounter].sValue);
                    }
                    else if (iTemp1 == iInvTagId)
                    {
                        for (int i = 0; i < objTransNew.BodyData.Length; i++)
                            objTransNew.BodyData[i].InvTag = Convert.ToInt32(arrBaseTagFlds[iCounter].sValue);
                    }
                    else
                        if (objTransNew.BodyData[0].Tags != null && objTransNew.BodyData[0].Tags.Length > 0)
                        {
                            // Other tags are found by position on row 0 and the same index is
                            // written on every row, so all new rows are expected to share row 0's
                            // tag layout.
                            for (int i = 0; i < objTransNew.BodyData[0].Tags.Length; i++)
                            {
                                if (objTransNew.BodyData[0].Tags[i].ID == iTemp1)
                                {
                                    for (int j = 0; j < objTransNew.BodyData.Length; j++)
                                        objTransNew.BodyData[j].Tags[i].Tag = Convert.ToInt32(arrBaseTagFlds[iCounter].sValue);
                                    // Only the first matching position is written; a tag id that
                                    // row 0's list lacks is dropped without a value being set.
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // With no tags on row 0, every row gets a new one-entry Tags array,
                            // replacing any tags the other rows had. A second fixed tag then finds
                            // row 0's list and goes through the matching branch above; if its id
                            // differs, it is dropped.
                            for (int j = 0; j < objTransNew.BodyData.Length; j++)
                                objTransNew.BodyData[j].Tags = new IdNamePair[] { new IdNamePair() { ID = iTemp1, Tag = Convert.ToInt32(arrBaseTagFlds[iCounter].sValue) } };
                        }
                }

                //Base Header Map fields
                for (iCounter = 0; iCounter < arrBaseHeaderFlds.Length; iCounter++)
                {
                    iFieldId = arrBaseHeaderFlds[iCounter].iNewDocFieldId;
                    // sValue is stored in Tag as given, with no conversion, so header fixed values
                    // reach HeaderExtra unchanged.
                    lstHeaderExtra.Add(new IdNamePair() { ID = iFieldId, Tag = arrBaseHeaderFlds[iCounter].sValue });
                }

                //Base Body Map fields
                for (iCounter = 0; iCounter < arrBaseBodyFlds.Length; iCounter++)
                {
                    // Every source row's list gets the fixed body value, including rows that are
                    // not Default; only the first lists, one per new row, are read at the end.
                    iFieldId = arrBaseBodyFlds[iCounter].iNewDocFieldId;
                    for (int i = 0; i < objTrans.BodyData.Length; i++)
                        lstBodyExtra[i].Add(new IdNamePair(iFieldId, "", arrBaseBodyFlds[iCounter].sValue));
                }

                //Base Body Screen Mapping
                for (iCounter = 0; iCounter < arrBaseScreenBodyFlds.Length; iCounter++)
                {
                    // sValue must convert to a decimal, since screen entries hold their value in
                    // Input.
                    iFieldId = arrBaseScreenBodyFlds[iCounter].iNewDocFieldId;
                    // The screen field id is stored without its flag bits (mask 16777215), as
                    // every other screen entry is.
                    for (int i = 0; i < objTrans.BodyData.Length; i++)
                        lstBodyScreen[i].Add(new ScreenData() { FieldId = iFieldId & 16777215, Input = Convert.ToDecimal(arrBaseScreenBodyFlds[iCounter].sValue) });
                }

                //Default Base Header Map Fields
                for (iCounter = 0; iCounter < arrDefaultBaseHeader.Length; iCounter++)
                {
                    iFieldId = arrDefaultBaseHeader[iCounter].iNewDocFieldId;
                    // Fixed values for Product, OrigRate and OrgQty assume each new row has Sales.
                    // BatchNo and Unit fixed values are ignored here.
                    switch ((VTFIELDID)iFieldId)
                    {
                        case VTFIELDID.Date:
                            objTransNew.Header.Date = Convert.ToInt32(arrDefaultBaseHeader[iCounter].sValue);
                            break;
                        case VTFIELDID.Product:
                            for (int i = 0; i < objTransNew.BodyData.Length; i++)
                                objTransNew.BodyData[i].Sales.Product = Convert.ToInt32(arrDefaultBaseHeader[iCounter].sValue);
                            break;
                        // Account and its tag id share a case, as do Book and BookTag, Currency
                        // and CurrencyTag, and BillDate and DueDate; each pair writes the same row
                        // field.
                        case VTFIELDID.Account:
                        case VTFIELDID.AccountTag:
                            for (int i = 0; i < objTransNew.BodyData.Length; i++)
                                objTransNew.BodyData[i].Code = Convert.ToInt32(arrDefaultBaseHeader[iCounter].sValue);
                            break;
                        case VTFIELDID.Book:
                        case VTFIELDID.BookTag:
                            for (int i = 0; i < objTransNew.BodyData.Length; i++)
                                objTransNew.BodyData[i].Book = Convert.ToInt32(arrDefaultBaseHeader[iCounter].sValue);
                            break;
                        // Only CurrencyId changes; ExchangeRate keeps whatever the copy or the
                        // clearing step left, which is 1 when no currency field was mapped.
                        case VTFIELDID.Currency:
                        case VTFIELDID.CurrencyTag:
                            for (int i = 0; i < objTransNew.BodyData.Length; i++)
                                objTransNew.BodyData[i].CurrencyId = Convert.ToInt32(arrDefaultBaseHeader[iCounter].sValue);
                            break;
                        case VTFIELDID.BillDate:
                        case VTFIELDID.DueDate:
                            for (int i = 0; i < objTransNew.BodyData.Length; i++)
                                objTransNew.BodyData[i].DueDate = Convert.ToInt32(arrDefaultBaseHeader[iCounter].sValue);
                            break;
                        case VTFIELDID.OrgRate:
                            for (int i = 0; i < objTransNew.BodyData.Length; i++)
                                objTransNew.BodyData[i].Sales.OrigRate = Convert.ToDecimal(arrDefaultBaseHeader[iCounter].sValue);
                            break;
                        case VTFIELDID.OrgQty:
                            for (int i = 0; i < objTransNew.BodyData.Length; i++)
                                objTransNew.BodyData[i].Sales.Quantity = Convert.ToDecimal(arrDefaultBaseHeader[iCounter].sValue);
                            break;
                        // OrigAmount is the only amount field set here; OriginalAmounts and
                        // Amounts are left as copied.
                        case VTFIELDID.OrgAmt:
                            for (int i = 0; i < objTransNew.BodyData.Length; i++)
                                objTransNew.BodyData[i].OrigAmount = Convert.ToDecimal(arrDefaultBaseHeader[iCounter].sValue);
                            break;
                        case VTFIELDID.BatchNo:
                        case VTFIELDID.Unit:
                            break;
                    }
                }

                //Default Header Mapping
                CopyDefaultHeaderMapTypeFields(arrDefHeaderFlds, iFATagId, iInvTagId, objTrans, objTransNew, arrBody, lstHeaderExtra, lstBodyExtra, lstBodyScreen, arrBaseDates, arrBaseDocNo, false, true, ref sError);

                //Link Map: take the sum of base values into body level
                for (iCounter = 0; iCounter < arrLinkMaps.Length; iCounter++)
                {
                    // The link flag is stripped from the source id to choose the field to sum,
                    // while the target id decides where the total goes.
                    iFieldId = arrLinkMaps[iCounter].iNewDocFieldId;
                    // The total starts at 0, so a source field with no case below writes 0 into
                    // every row of a standard target that has a case.
                    Decimal dMappingValue = 0;
                    switch ((VTFIELDID)(arrLinkMaps[iCounter].iCurrDocFieldId & ~1073741824))
                    {
                        case VTFIELDID.OrgAmt:
                            // The sums run over all source rows, Default or not, unlike the copied
                            // rows themselves.
                            for (int i = 0; i < objTrans.BodyData.Length; i++)
                                dMappingValue += objTrans.BodyData[i].OrigAmount;
                            break;
                        case VTFIELDID.OrgQty:
                            for (int i = 0; i < objTrans.BodyData.Length; i++)
                            {
                                // Rows without Sales add nothing to the quantity, alternate
                                // quantity and gross totals.
                                if (objTrans.BodyData[i].Sales != null)
                                    dMappingValue += objTrans.BodyData[i].Sales.BaseQuantity;
                            }
                            break;
                        case VTFIELDID.AltOrgQty:
                            for (int i = 0; i < objTrans.BodyData.Length; i++)
                            {
                                if (objTrans.BodyData[i].Sales != null)
                                    dMappingValue += objTrans.BodyData[i].Sales.AlternateQuantity;
                            }
                            break;
                        case VTFIELDID.OrgGross:
                            for (int i = 0; i < objTrans.BodyData.Length; i++)
                            {
                                if (objTrans.BodyData[i].Sales != null)
                                    dMappingValue += objTrans.BodyData[i].Sales.Gross;
                            }
                            break;
                        case VTFIELDID.Amount:
                            for (int i = 0; i < objTrans.BodyData.Length; i++)
                            {
                                // Only rows on the same book as the first row are summed, so
                                // contra rows posted to another book are left out.
                                if (objTrans.BodyData[i].Book == objTrans.BodyData[0].Book)// Ignored contra re-transposition entries
                                    dMappingValue += objTrans.BodyData[i].Amounts[1];
                            }
                            break;

                    }
                    // Totals are stored unsigned: source rows summing to -150 give 150 on every
                    // new row.
                    dMappingValue = Math.Abs(dMappingValue);
                    // Link maps write only these three standard targets; any target of 200 or
                    // above, and any other standard target, gets nothing.
                    if (iFieldId < 200)
                    {
                        switch ((VTFIELDID)iFieldId)
                        {
                            case VTFIELDID.OrgAmt:
                                for (int i = 0; i < objTransNew.BodyData.Length; i++)
                                    objTransNew.BodyData[i].OrigAmount = dMappingValue;
                                break;
                            case VTFIELDID.OrgQty:
                                // Sales is checked on row 0 only, and every other new row is
                                // expected to have Sales as well.
                                if (objTransNew.BodyData[0].Sales == null)
                                    break;
                                // This loop runs over the new row count.
                                for (int i = 0; i < objTransNew.BodyData.Length; i++)
                                    objTransNew.BodyData[i].Sales.Quantity = dMappingValue;
                                break;
                            case VTFIELDID.OrgRate:
                                if (objTransNew.BodyData[0].Sales != null)
                                {
                                    for (int i = 0; i < objTransNew.BodyData.Length; i++)
                                        objTransNew.BodyData[i].Sales.OrigRate = dMappingValue;
                                }
                                break;
                        }
                    }
                }

                //Header Tag Mapping
                for (iCounter = 0; iCounter < arrTagMatching.Length; iCounter++)
                {
                    // The value always comes from source row 0, so each tag-matching entry carries
                    // a single value to all its targets, whatever the row count.
                    iTemp1 = arrTagMatching[iCounter].iCurrDocFieldId & 16777215;
                    // Reset for every entry, so a tag that row 0 lacks gives 0 instead of the
                    // previous entry's value.
                    iMappingValue = 0;
                    if (iTemp1 == iFATagId)
                        iMappingValue = objTrans.BodyData[0].FATag;
                    else if (iTemp1 == iInvTagId)
                        iMappingValue = objTrans.BodyData[0].InvTag;
                    else
                    {
                        if (objTrans.BodyData[0].Tags != null)
                            for (int i = 0; i < objTrans.BodyData[0].Tags.Length; i++)
                            {
                                if (objTrans.BodyData[0].Tags[i].ID == iTemp1)
                                {
                                    // Convert.ToInt32 needs a numeric Tag; a null Tag gives 0.
                                    iMappingValue = Convert.ToInt32(objTrans.BodyData[0].Tags[i].Tag);
                                    break;
                                }
                            }
                    }

                    iFieldId = arrTagMatching[iCounter].iNewDocFieldId;
                    // The target's flags choose the destination: a header extra, a tag on the
                    // first new row, or a body extra on every row. A target with none of these
                    // three flags is skipped in this step.
                    if ((iFieldId & 67108864) > 0)
                    {
                        // A zero value adds no header extra; the two branches below need a
                        // positive value, so a negative tag value can reach only a header extra.
                        if (iMappingValue != 0)
                            lstHeaderExtra.Add(new IdNamePair(iFieldId, iMappingValue));
                    }
                    else if ((iFieldId & 268435456) > 0)
                    {
                        // A header-tag target sets only the first new row. Other rows keep what
                        // the earlier steps gave them.
                        if (iMappingValue > 0)
                        {
                            iTemp1 = iFieldId & 16777215;
                            if (iTemp1 == iFATagId)
                                objTransNew.BodyData[0].FATag = iMappingValue;
                            else if (iTemp1 == iInvTagId)
                                objTransNew.BodyData[0].InvTag = iMappingValue;
                            else if (objTransNew.BodyData[0].Tags != null)
                            {
                                for (int i = 0; i < objTransNew.BodyData[0].Tags.Length; i++)
                                {
                                    if (objTransNew.BodyData[0].Tags[i].ID == iTemp1)
                                    {
                                        objTransNew.BodyData[0].Tags[i].Tag = iMappingValue;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else if ((iFieldId & 16777216) > 0)//body fields
                    {
                        // Every row gets the same value from source row 0, and no duplicate check
                        // is made against extras added earlier.
                        for (int i = 0; i < objTransNew.BodyData.Length; i++)
                            if (iMappingValue > 0)
                                lstBodyExtra[i].Add(new IdNamePair(iFieldId, iMappingValue));
                    }
                }

                //Header Mapping
                int iDocInvTag = 0;
                // Errors from the copy helpers land in sError, and each call resets it, so only
                // the last helper's error survives. Mapping carries on regardless.
                CopyHeaderLayoutMapTypeFields(arrHeaderFlds, iFATagId, iInvTagId, objTrans, objTransNew, arrBody, lstHeaderExtra, lstHeaderExtraDocs, lstBodyExtra, ref iDocInvTag, ref sError);

                //Body Mapping
                CopyBodyLayoutMapTypeFields(arrBodyFlds, iFATagId, iInvTagId, objTrans, objTransNew, arrBody, lstHeaderExtra, lstBodyExtra, lstBodyScreen, ref sError);

                //Body Screen Mapping
                for (iCounter = 0; iCounter < arrScreenBodyFlds.Length; iCounter++)
                {
                    // Screen positions are looked up on source row 0 by exact field id; the flag
                    // bits are stripped from the mapping id before comparing.
                    iFieldId = arrScreenBodyFlds[iCounter].iNewDocFieldId;
                    int iScreenPos = -1;
                    if (objTrans.BodyData[0].Sales != null && objTrans.BodyData[0].Sales.ScreenData != null)
                    {
                        for (int i = 0; i < objTrans.BodyData[0].Sales.ScreenData.Length; i++)
                        {
                            // An exact id match is used to find the position, while the body and
                            // screen branches below compare ids without their flag bits.
                            if (objTrans.BodyData[0].Sales.ScreenData[i].FieldId == (arrScreenBodyFlds[iCounter].iCurrDocFieldId & 16777215))
                            {
                                iScreenPos = i;
                                break;
                            }
                        }
                    }
                    if ((iFieldId & 67108864) > 0)
                    {
                        if (iScreenPos >= 0)
                        {
                            // A header target takes the Input of source row 0 only.
                            lstHeaderExtra.Add(new IdNamePair(iFieldId, objTrans.BodyData[0].Sales.ScreenData[iScreenPos].Input));
                        }
                    }
                    else if ((iFieldId & 16777216) > 0)
                    {
                        if (objTrans.BodyData[0].Sales != null && objTrans.BodyData[0].Sales.ScreenData != null)
                        {
                            int i = 0;
                            // The loop leaves i at the first matching position, or at the array
                            // length when nothing matches, which the test below uses as the
                            // not-found signal.
                            for (i = 0; i < objTrans.BodyData[0].Sales.ScreenData.Length; i++)
                            {
                                if ((objTrans.BodyData[0].Sales.ScreenData[i].FieldId & 16777215) == (arrScreenBodyFlds[iCounter].iCurrDocFieldId & 16777215))
                                    break;
                            }

                            if (i != objTrans.BodyData[0].Sales.ScreenData.Length)
                            {
                                // Other rows are read at the same position i, so every source row
                                // that has screen data must hold at least i+1 entries in the same
                                // order as row 0.
                                for (int j = 0; j < objTrans.BodyData.Length; j++)
                                {
                                    if (objTrans.BodyData[j].Sales != null && objTrans.BodyData[j].Sales.ScreenData != null)
                                        lstBodyExtra[j].Add(new IdNamePair(iFieldId, "", objTrans.BodyData[j].Sales.ScreenData[i].Input));
                                }
                            }
                        }
                    }
                    else if ((iFieldId & 33554432) > 0)
                    {
                        if (objTrans.BodyData[0].Sales != null && objTrans.BodyData[0].Sales.ScreenData != null)
                        {
                            // This first lookup on row 0 only decides whether the field exists;
                            // the per-row lookups below find each row's own entry by id.
                            ScreenData[] scrDatas = objTrans.BodyData[0].Sales.ScreenData.Where(p => (p.FieldId & 16777215) == (arrScreenBodyFlds[iCounter].iCurrDocFieldId & 16777215)).ToArray();
                            if (scrDatas.Length > 0)
                            {
                                for (int i = 0; i < objTrans.BodyData.Length; i++)
                                {
                                    // Each row is looked up again, but every source row is
                                    // required to have Sales with ScreenData once row 0 has them.
                                    scrDatas = objTrans.BodyData[i].Sales.ScreenData.Where(p => (p.FieldId & 16777215) == (arrScreenBodyFlds[iCounter].iCurrDocFieldId & 16777215)).ToArray();
                                    // Only the first matching entry's Input is copied, and the new
                                    // entry takes the target id without its flags.
                                    if (scrDatas.Length > 0)
                                        lstBodyScreen[i].Add(new ScreenData() { FieldId = Convert.ToInt32(arrScreenBodyFlds[iCounter].iNewDocFieldId) & 16777215, Input = scrDatas[0].Input });
                                }
                            }
                        }
                    }
                    else if (iFieldId < 200)
                    {
                        // Standard targets read source row i at row 0's position iScreenPos and
                        // write new row i, pairing rows by index.
                        switch ((VTFIELDID)iFieldId)
                        {
                            case VTFIELDID.OrgAmt:
                                if (iScreenPos < 0)
                                    break;
                                for (int i = 0; i < objTransNew.BodyData.Length; i++)
                                {
                                    // New rows whose source row lacks Sales or screen data keep
                                    // the value from earlier steps.
                                    if (objTrans.BodyData[i].Sales != null && objTrans.BodyData[i].Sales.ScreenData != null)
                                        objTransNew.BodyData[i].OrigAmount = objTrans.BodyData[i].Sales.ScreenData[iScreenPos].Input;
                                }
                                break;
                            case VTFIELDID.OrgQty:
                                // OrgQty and OrgRate check Sales on new row 0 only, so every new
                                // row is expected to have Sales once row 0 does.
                                if (objTransNew.BodyData[0].Sales == null || iScreenPos < 0)
                                    break;
                                for (int i = 0; i < objTransNew.BodyData.Length; i++)
                                {
                                    if (objTrans.BodyData[i].Sales != null && objTrans.BodyData[i].Sales.ScreenData != null)
                                        objTransNew.BodyData[i].Sales.Quantity = objTrans.BodyData[i].Sales.ScreenData[iScreenPos].Input;
                                }
                                break;
                            case VTFIELDID.OrgRate:
                                if (objTransNew.BodyData[0].Sales != null && iScreenPos >= 0)
                                {
                                    for (int i = 0; i < objTransNew.BodyData.Length; i++)
                                    {
                                        if (objTrans.BodyData[i].Sales != null && objTrans.BodyData[i].Sales.ScreenData != null)
                                            objTransNew.BodyData[i].Sales.OrigRate = objTrans.BodyData[i].Sales.ScreenData[iScreenPos].Input;
                                    }
                                }
                                break;
                        }
                    }
                }

                // The ids are made positive before the masks are applied, so every bit test below
                // works exactly as in the loop for positive screen ids.
                for (iCounter = 0; iCounter < arrScreenBodyOpFlds.Length; iCounter++)
                {
                    // This changes the caller's mapping entry in place: after the first call it is
                    // no longer negative and will be grouped with the ordinary screen maps.
                    arrScreenBodyOpFlds[iCounter].iCurrDocFieldId = Math.Abs(arrScreenBodyOpFlds[iCounter].iCurrDocFieldId);
                    iFieldId = arrScreenBodyOpFlds[iCounter].iNewDocFieldId;
                    int iScreenPos = -1;
                    if (objTrans.BodyData[0].Sales != null && objTrans.BodyData[0].Sales.ScreenData != null)
                    {
                        for (int i = 0; i < objTrans.BodyData[0].Sales.ScreenData.Length; i++)
                        {
                            if (objTrans.BodyData[0].Sales.ScreenData[i].FieldId == (arrScreenBodyOpFlds[iCounter].iCurrDocFieldId & 16777215))
                            {
                                iScreenPos = i;
                                break;
                            }
                        }
                    }
                    if ((iFieldId & 67108864) > 0)
                    {
                        if (iScreenPos >= 0)
                        {
                            // A header target takes Value from source row 0 only.
                            lstHeaderExtra.Add(new IdNamePair(iFieldId, objTrans.BodyData[0].Sales.ScreenData[iScreenPos].Value));
                        }
                    }
                    else if ((iFieldId & 16777216) > 0)
                    {
                        if (objTrans.BodyData[0].Sales != null && objTrans.BodyData[0].Sales.ScreenData != null)
                        {
                            int i = 0;
                            for (i = 0; i < objTrans.BodyData[0].Sales.ScreenData.Length; i++)
                            {
                                if ((objTrans.BodyData[0].Sales.ScreenData[i].FieldId & 16777215) == (arrScreenBodyOpFlds[iCounter].iCurrDocFieldId & 16777215))
                                    break;
                            }

                            if (i != objTrans.BodyData[0].Sales.ScreenData.Length)
                            {
                                for (int j = 0; j < objTrans.BodyData.Length; j++)
                                {
                                    // No per-row Sales check is made here, so every source row
                                    // must have Sales with screen data holding at least i+1
                                    // entries once row 0 has them.
                                    lstBodyExtra[j].Add(new IdNamePair(iFieldId, "", objTrans.BodyData[j].Sales.ScreenData[i].Value));
                                }
                            }
                        }
                    }
                    else if ((iFieldId & 33554432) > 0)
                    {
                        if (objTrans.BodyData[0].Sales != null && objTrans.BodyData[0].Sales.ScreenData != null)
                        {
                            ScreenData[] scrDatas = objTrans.BodyData[0].Sales.ScreenData.Where(p => (p.FieldId & 16777215) == (arrScreenBodyOpFlds[iCounter].iCurrDocFieldId & 16777215)).ToArray();
                            if (scrDatas.Length > 0)
                            {
                                for (int i = 0; i < objTrans.BodyData.Length; i++)
                                {
                                    scrDatas = objTrans.BodyData[i].Sales.ScreenData.Where(p => (p.FieldId & 16777215) == (arrScreenBodyOpFlds[iCounter].iCurrDocFieldId & 16777215)).ToArray();
                                    if (scrDatas.Length > 0)
                                        lstBodyScreen[i].Add(new ScreenData() { FieldId = Convert.ToInt32(arrScreenBodyOpFlds[iCounter].iNewDocFieldId) & 16777215, Input = scrDatas[0].Value });
                                }
                            }
                        }
                    }
                    else if (iFieldId < 200)
                    {
                        switch ((VTFIELDID)iFieldId)
                        {
                            case VTFIELDID.OrgAmt:
                                if (iScreenPos < 0)
                                    break;
                                for (int i = 0; i < objTransNew.BodyData.Length; i++)
                                {
                                    if (objTrans.BodyData[i].Sales != null && objTrans.BodyData[i].Sales.ScreenData != null)
                                        objTransNew.BodyData[i].OrigAmount = objTrans.BodyData[i].Sales.ScreenData[iScreenPos].Value;
                                }
                                break;
                            case VTFIELDID.OrgQty:
                                if (objTransNew.BodyData[0].Sales == null || iScreenPos < 0)
                                    break;
                                for (int i = 0; i < objTransNew.BodyData.Length; i++)
                                {
                                    if (objTrans.BodyData[i].Sales != null && objTrans.BodyData[i].Sales.ScreenData != null)
                                        objTransNew.BodyData[i].Sales.Quantity = objTrans.BodyData[i].Sales.ScreenData[iScreenPos].Value;
                                }
                                break;
                            case VTFIELDID.OrgRate:
                                if (objTransNew.BodyData[0].Sales != null && iScreenPos >= 0)
                                {
                                    for (int i = 0; i < objTransNew.BodyData.Length; i++)
                                    {
                                        if (objTrans.BodyData[i].Sales != null && objTrans.BodyData[i].Sales.ScreenData != null)
                                            objTransNew.BodyData[i].Sales.OrigRate = objTrans.BodyData[i].Sales.ScreenData[iScreenPos].Value;
                                    }
                                }
                                break;
                        }
                    }
                }

                //Footer Fields mapping
                var lstHeaderDocs = new List<FooterData>();
                // Footer slots requested by the caller are pre-created empty, keyed by field id
                // without flags. Mapped values then fill them in, or are appended when no slot
                // matches.
                if (arrFooters != null)
                {
                    for (int i = 0; i < arrFooters.Length; i++)
                    {
                        // arrFooters holds target footer field ids; the flags are stripped so they
                        // compare with the stripped ids used when filling slots below.
                        var tempArr = Convert.ToInt32(arrFooters[i]) & 16777215;
                        lstHeaderDocs.Add(new FooterData() { FieldId = tempArr });
                    }
                }
                for (iCounter = 0; iCounter < arrScreenFooterFlds.Length; iCounter++)
                {
                    iFieldId = arrScreenFooterFlds[iCounter].iNewDocFieldId;
                    // Only targets with the footer flag become footer entries; other targets fall
                    // to the standard-field branch.
                    if ((iFieldId & 134217728) > 0)//New voucher footer field
                    {
                        if (objTrans.Footer != null)
                        {
                            // Source footer entries are matched on the id without flags, and only
                            // the first match is used.
                            FooterData[] arrFooter = objTrans.Footer.Where(p => (p.FieldId & 16777215) == (arrScreenFooterFlds[iCounter].iCurrDocFieldId & 16777215)).ToArray();
                            if (arrFooter.Length > 0)
                            {
                                // A pre-created slot with the target id is filled in place;
                                // otherwise a new entry is appended after the existing slots.
                                int FooterInx = lstHeaderDocs.FindIndex(p => p.FieldId == (Convert.ToInt32(arrScreenFooterFlds[iCounter].iNewDocFieldId) & 16777215));
                                if (FooterInx >= 0)
                                    lstHeaderDocs[FooterInx].Input = arrFooter[0].Input;
                                else
                                    lstHeaderDocs.Add(new FooterData() { FieldId = Convert.ToInt32(arrScreenFooterFlds[iCounter].iNewDocFieldId) & 16777215, Input = arrFooter[0].Input });
                            }
                            // The account lookup runs whether or not a footer value was found, and
                            // only an exact source id, flags included, matches a position.
                            int iAccCode = 0;
                            for (int i = 0; i < objTrans.Footer.Length; i++)
                            {
                                // Footer accounts are addressed by position. The row at index i
                                // has its first account at 134217728 + i + 1001 and its second at
                                // 134217728 + i + 2001, so the second footer row's first account
                                // is 134217728 + 1002.
                                if (arrScreenFooterFlds[iCounter].iCurrDocFieldId == (134217728 + i + 1001))
                                {
                                    iAccCode = objTrans.Footer[i].Account1;
                                    break;
                                }
                                else if (arrScreenFooterFlds[iCounter].iCurrDocFieldId == (134217728 + i + 2001))
                                {
                                    iAccCode = objTrans.Footer[i].Account2;
                                    break;
                                }
                            }
                            // An account of 0 is never copied, and a target position beyond the
                            // current footer list finds no entry and is dropped.
                            if (iAccCode > 0)
                            {
                                for (int i = 0; i < lstHeaderDocs.Count; i++)
                                {
                                    // The target index is matched against the position in
                                    // lstHeaderDocs, so the account goes to the footer entry at
                                    // that position.
                                    if (iFieldId == (134217728 + i + 1001))
                                    {
                                        lstHeaderDocs[i].Account1 = iAccCode;
                                        break;
                                    }
                                    else if (iFieldId == (134217728 + i + 2001))
                                    {
                                        lstHeaderDocs[i].Account2 = iAccCode;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else if (iFieldId < 200)
                    {
                        // Without a source footer the entry is skipped and the row fields keep
                        // their earlier values.
                        if (objTrans.Footer == null) continue;
                        Decimal dValue = 0;
                        // When the source footer has no such field, the value stays 0 and is still
                        // written to every row.
                        ScreenData[] arrScreenDatas = objTrans.Footer.Where(p => p.FieldId == (arrScreenFooterFlds[iCounter].iCurrDocFieldId & 16777215)).ToArray();
                        // Only the first source entry with that id supplies the value.
                        if (arrScreenDatas.Length != 0)
                            dValue = arrScreenDatas[0].Value;
                        switch ((VTFIELDID)iFieldId)
                        {
                            case VTFIELDID.OrgAmt:
                                for (int i = 0; i < objTransNew.BodyData.Length; i++)
                                {
                                    objTransNew.BodyData[i].OrigAmount = dValue;
                                    // The original amounts take the new magnitude but keep their
                                    // existing signs, so debit and credit sides survive. A zero
                                    // amount stays zero.
                                    objTransNew.BodyData[i].OriginalAmounts[0] = dValue * Math.Sign(objTransNew.BodyData[i].OriginalAmounts[0]);
                                    objTransNew.BodyData[i].OriginalAmounts[1] = dValue * Math.Sign(objTransNew.BodyData[i].OriginalAmounts[1]);
                                }
                                break;
                            case VTFIELDID.OrgQty:
                                // The quantity, rate and gross targets write Sales on every new
                                // row without a null check, so every row is expected to have
                                // Sales.
                                for (int i = 0; i < objTransNew.BodyData.Length; i++)
                                    objTransNew.BodyData[i].Sales.Quantity = dValue;
                                break;
                            case VTFIELDID.OrgRate:
                                for (int i = 0; i < objTransNew.BodyData.Length; i++)
                                    objTransNew.BodyData[i].Sales.OrigRate = dValue;
                                break;
                            case VTFIELDID.OrgGross:
                                for (int i = 0; i < objTransNew.BodyData.Length; i++)
                                    objTransNew.BodyData[i].Sales.OrigGross = dValue;
                                break;
                        }
                    }
                }

                // Extras and the footer are replaced only when something was mapped. BodyExtra and
                // ScreenData are always replaced, possibly with empty arrays.
                if (lstHeaderExtra.Count > 0) objTransNew.HeaderExtra = lstHeaderExtra.ToArray();
                if (lstHeaderExtraDocs.Count > 0) objTransNew.HeaderDocs = lstHeaderExtraDocs.ToArray();
                if (lstHeaderDocs.Count > 0) objTransNew.Footer = lstHeaderDocs.ToArray();
                for (int i = 0; i < objTransNew.BodyData.Length; i++)
                {
                    // BodyExtra is replaced even when the list is empty, so the source extras
                    // dropped earlier never come back unless a mapping copied them.
                    objTransNew.BodyData[i].BodyExtra = lstBodyExtra[i].ToArray();
                    if (objTransNew.BodyData[i].Sales != null)
                        objTransNew.BodyData[i].Sales.ScreenData = lstBodyScreen[i].ToArray();
                }

            }

            //Reverse Inward Quantities for Outward Transactions
            for (int i = 0; i < objTransNew.BodyData.Length; i++)
            {
                // This runs even with an empty mapping, on every new row with Sales when the
                // target type is not inward.
                if (objTransNew.BodyData[i].Sales != null && !Common.DataStructs.FConvert.IsItInwardVoucher(iNewVoucherType))
                {
                    // The current sign is flipped, not forced: a quantity of 5 with base quantity
                    // 10 becomes -5 and -10, and the batch Qty becomes -10; a quantity that was
                    // already negative becomes positive.
                    objTransNew.BodyData[i].Sales.Quantity *= -1;
                    objTransNew.BodyData[i].Sales.BaseQuantity *= -1;
                    objTransNew.BodyData[i].Sales.AlternateQuantity *= -1;
                    // The batch quantity is kept equal to the negated base quantity.
                    if (objTransNew.BodyData[i].Sales.BatchNo != null)
                        objTransNew.BodyData[i].Sales.BatchNo.Qty = objTransNew.BodyData[i].Sales.BaseQuantity;
                }
            }

            return objTransNew;
        }

		#region Copy Map Fields
        /// <summary>
        /// Copies direct-mapped standard source fields (Date, DocNo, Book, Account and so on) into
        /// header extras, body extras, screen data, standard fields or tags, depending on the flags
        /// of the target id. Any exception is caught and its message is stored in sError.
        /// </summary>
        public static void CopyDefaultHeaderMapTypeFields(VWVoucherTriggersFldMap[] arrDefHeaderFlds, int iFATagId, int iInvTagId, Transaction objTrans, Transaction objTransNew, TransBody[] arrBody, List<IdNamePair> lstHeaderExtra, List<List<IdNamePair>> lstBodyExtra, List<List<ScreenData>> lstBodyScreen, int[] arrBaseDates, string[] arrBaseDocNo, bool bFromTrigger, bool bFromDataStruct, ref string sError)
        {
            // CreateTransactionFromMappingNew calls this with bFromTrigger false and
            // bFromDataStruct true, so on that path the transfer InvTag2 case and the
            // quantity-to-rate and quantity-to-quantity copies never run.
            int i = 0, j, iFieldId;
            // objValue keeps the value read by the first switch, so the header-extra branch and
            // the DocNo target branch below can use it.
            object objValue = null;
            try
            {
                // Cleared first so a run without exceptions leaves sError empty, whatever earlier
                // helpers stored in it.
                sError = string.Empty;
                for (i = 0; i < arrDefHeaderFlds.Length; i++)
                {
                    // The MapType test repeats the caller's filter, so fixed entries are skipped
                    // even when an unfiltered array is passed.
                    if (arrDefHeaderFlds[i].MapType == MapType.DirectMap)
                    {
                        iFieldId = arrDefHeaderFlds[i].iNewDocFieldId;
                        // Reset for every entry because only some source fields set it; without
                        // the reset a value would leak into the next entry.
                        objValue = null;
                        switch ((VTFIELDID)arrDefHeaderFlds[i].iCurrDocFieldId)
                        {
                            case VTFIELDID.Date:
                                objValue = objTrans.Header.Date;
                                break;
                            case VTFIELDID.DocNo:
                                objValue = objTrans.Header.DocNo;
                                break;
                            case VTFIELDID.Book:
                                // Book, Account and InvTag are read from source row 0, not from
                                // arrBody, so a non-Default first row supplies them.
                                objValue = objTrans.BodyData[0].Book;
                                break;
                            case VTFIELDID.Account:
                                objValue = objTrans.BodyData[0].Code;
                                break;
                            case VTFIELDID.InvTag:
                                objValue = objTrans.BodyData[0].InvTag;
                                break;
                            case VTFIELDID.InvTag2:
                                // For a transfer source copied to a non-transfer voucher, where
                                // the source has exactly twice as many rows, the second half of
                                // the source rows supplies the inventory tags. For example, with 6
                                // source rows and 3 new rows, source rows 3 to 5 feed new rows 0
                                // to 2.
                                if (bFromTrigger)
                                    if (Common.DataStructs.FConvert.IsItTransfer(objTrans.Header.VoucherType) && !Common.DataStructs.FConvert.IsItTransfer(objTransNew.Header.VoucherType))
                                        if ((iFieldId & 268435456) != 0 || (iFieldId & 536870912) != 0)
                                            if ((iFieldId & 16777215) == iInvTagId)
                                                if (bFromTrigger && objTrans.BodyData.Length == (objTransNew.BodyData.Length * 2))
                                                {
                                                    // j starts at the new row count and k at 0, so the
                                                    // two indexes walk the second half of objTrans and
                                                    // all of objTransNew together.
                                                    j = objTransNew.BodyData.Length;
                                                    for (int k = 0; j < objTrans.BodyData.Length; j++, k++)
                                                        objTransNew.BodyData[k].InvTag = objTrans.BodyData[j].InvTag;
                                                }
                                break;
                        }

                        // A header extra is added only when a value was read. Source fields other
                        // than the ones in the switch above produce nothing here.
                        if ((iFieldId & 67108864) > 0 && objValue != null)
                        {
                            lstHeaderExtra.Add(new IdNamePair(iFieldId, "", objValue));
                        }
                        else if ((iFieldId & 16777216) > 0)
                        {
                            // The body-extra branch switches on the source id again to pick a
                            // value per source row, instead of reusing objValue.
                            switch ((VTFIELDID)arrDefHeaderFlds[i].iCurrDocFieldId)
                            {
                                case VTFIELDID.Date:
                                    for (int k = 0; k < objTrans.BodyData.Length; k++)
                                    {
                                        // An existing body extra for the same target wins, so
                                        // values collected earlier are not duplicated or
                                        // overwritten.
                                        if (lstBodyExtra[k].Where(p => p.ID == iFieldId).ToArray().Length == 0)
                                            lstBodyExtra[k].Add(new IdNamePair(iFieldId, "", arrBaseDates == null ? objTrans.Header.Date : arrBaseDates[k]));
                                    }
                                    break;
                                case VTFIELDID.DueDate:
                                    for (int k = 0; k < objTrans.BodyData.Length; k++)
                                    {
                                        if (lstBodyExtra[k].Where(p => p.ID == iFieldId).ToArray().Length == 0)
                                            lstBodyExtra[k].Add(new IdNamePair(iFieldId, "", objTrans.BodyData[k].DueDate));
                                    }
                                    break;
                                case VTFIELDID.DocNo:
                                    for (int k = 0; k < objTrans.BodyData.Length; k++)
                                    {
                                        // DocNo prefers the row's first link voucher number, then
                                        // arrBaseDocNo at that row, then the header DocNo. With no
                                        // links and a one-entry arrBaseDocNo, row 0 takes that
                                        // entry and row 1 takes the header DocNo.
                                        if (lstBodyExtra[k].Where(p => p.ID == iFieldId).ToArray().Length == 0)
                                            if (objTrans.BodyData[k].Links != null && objTrans.BodyData[k].Links.Length != 0)
                                                lstBodyExtra[k].Add(new IdNamePair(iFieldId, "", objTrans.BodyData[k].Links[0].VoucherNo));
                                            else
                                                if (arrBaseDocNo != null && arrBaseDocNo.Length > k)
                                                    lstBodyExtra[k].Add(new IdNamePair(iFieldId, "", arrBaseDocNo[k])); //InvRefNo
                                                else
                                                    lstBodyExtra[k].Add(new IdNamePair(iFieldId, "", objTrans.Header.DocNo)); //InvRefNo

                                    }
                                    break;
                                case VTFIELDID.BatchNo:
                                    // Batch numbers and quantities are added without the duplicate
                                    // check used for dates and DocNo, and rows without Sales or a
                                    // batch get no entry.
                                    for (int k = 0; k < objTrans.BodyData.Length; k++)
                                    {
                                        if (objTrans.BodyData[k].Sales != null && objTrans.BodyData[k].Sales.BatchNo != null)
                                            lstBodyExtra[k].Add(new IdNamePair(iFieldId, "", objTrans.BodyData[k].Sales.BatchNo.BatchNo)); //InvRefNo
                                    }
                                    break;
                                case VTFIELDID.OrgQty:
                                    for (int k = 0; k < objTrans.BodyData.Length; k++)
                                    {
                                        if (objTrans.BodyData[k].Sales != null)
                                            lstBodyExtra[k].Add(new IdNamePair(iFieldId, "", Math.Abs(objTrans.BodyData[k].Sales.Quantity)));
                                    }
                                    break;
                            }
                        }
                        else if ((iFieldId & 33554432) > 0)
                        {
                            // Screen targets are skipped when the caller passes no screen list.
                            if (lstBodyScreen != null)
                            {
                                switch ((VTFIELDID)arrDefHeaderFlds[i].iCurrDocFieldId)
                                {
                                    case VTFIELDID.OrgQty:
                                        for (int k = 0; k < objTrans.BodyData.Length; k++)
                                            lstBodyScreen[k].Add(new ScreenData() { FieldId = iFieldId & 16777215, Input = objTrans.BodyData[k].Sales == null ? 0 : Math.Abs(objTrans.BodyData[k].Sales.Quantity) });
                                        break;
                                    case VTFIELDID.OrgGross:
                                        for (int k = 0; k < objTrans.BodyData.Length; k++)
                                            lstBodyScreen[k].Add(new ScreenData() { FieldId = iFieldId & 16777215, Input = objTrans.BodyData[k].Sales == null ? 0 : Math.Abs(objTrans.BodyData[k].Sales.OrigGross) });
                                        break;
                                    case VTFIELDID.OrgRate:
                                        for (int k = 0; k < objTrans.BodyData.Length; k++)
                                            lstBodyScreen[k].Add(new ScreenData() { FieldId = iFieldId & 16777215, Input = objTrans.BodyData[k].Sales == null ? 0 : Math.Abs(objTrans.BodyData[k].Sales.OrigRate) });
                                        break;
                                }
                            }
                        }
                        else if (iFieldId < 200)
                        {
                            // Standard targets switch on the target id; each case then tests the
                            // source id to decide what to copy.
                            switch ((VTFIELDID)iFieldId)
                            {
                                case VTFIELDID.OrgRate:
                                    // Quantity copied into rate is skipped when called from the
                                    // data structure path. In all cases the gross is recomputed as
                                    // |quantity| × rate; for example, quantity -3 at rate 5 gives
                                    // 15.
                                    if (!bFromDataStruct && arrDefHeaderFlds[i].iCurrDocFieldId == Convert.ToInt32(VTFIELDID.OrgQty))
                                    {
                                        for (int k = 0; k < objTrans.BodyData.Length; k++)
                                        {
                                            if (objTransNew.BodyData[k].Sales != null)
                                            {
                                                // The rate takes the source quantity with its sign,
                                                // while gross uses the new row's absolute quantity;
                                                // source rows are read without a Sales check.
                                                objTransNew.BodyData[k].Sales.OrigRate = objTrans.BodyData[k].Sales.Quantity;
                                                objTransNew.BodyData[k].Sales.OrigGross = Math.Abs(objTransNew.BodyData[k].Sales.Quantity) * objTransNew.BodyData[k].Sales.OrigRate;
                                            }
                                        }
                                    }
                                    break;
                                case VTFIELDID.OrgQty:
                                    // A rate mapped into quantity copies the source rate, then
                                    // recomputes gross: a source rate of 4 against a new rate of
                                    // 2.5 gives quantity 4 and gross 10.
                                    if (arrDefHeaderFlds[i].iCurrDocFieldId == Convert.ToInt32(VTFIELDID.OrgRate))
                                    {
                                        // Bounded by both row counts, so differing counts cannot
                                        // index past either array.
                                        for (int k = 0; k < objTrans.BodyData.Length && k < objTransNew.BodyData.Length; k++)
                                        {
                                            if (objTransNew.BodyData[k].Sales != null)
                                            {
                                                objTransNew.BodyData[k].Sales.Quantity = objTrans.BodyData[k].Sales.OrigRate;
                                                objTransNew.BodyData[k].Sales.OrigGross = Math.Abs(objTransNew.BodyData[k].Sales.Quantity) * objTransNew.BodyData[k].Sales.OrigRate;
                                            }
                                        }
                                    }
                                    else
                                        if (arrDefHeaderFlds[i].iCurrDocFieldId == Convert.ToInt32(VTFIELDID.OrgQty) && !bFromDataStruct)
                                        {
                                            for (int k = 0; k < objTrans.BodyData.Length && k < objTransNew.BodyData.Length; k++)
                                            {
                                                if (objTransNew.BodyData[k].Sales != null)
                                                {
                                                    // Both quantities are copied as magnitudes, so a
                                                    // source quantity of -4 becomes 4.
                                                    objTransNew.BodyData[k].Sales.Quantity = Math.Abs(objTrans.BodyData[k].Sales.Quantity);
                                                    objTransNew.BodyData[k].Sales.BaseQuantity = Math.Abs(objTrans.BodyData[k].Sales.BaseQuantity);
                                                }
                                            }
                                        }
                                    break;
                                case VTFIELDID.OrgAmt:
                                    if (arrDefHeaderFlds[i].iCurrDocFieldId == Convert.ToInt32(VTFIELDID.OrgGross))
                                    {
                                        // The loop is bounded by the source row count only, so the
                                        // new document is expected to have at least as many rows.
                                        for (int k = 0; k < objTrans.BodyData.Length; k++)
                                        {
                                            if (objTrans.BodyData[k].Sales != null)
                                                objTransNew.BodyData[k].OrigAmount = objTrans.BodyData[k].Sales.Gross;
                                        }
                                    }
                                    else
                                        if (arrDefHeaderFlds[i].iCurrDocFieldId == Convert.ToInt32(VTFIELDID.PartyDate))
                                        {
                                            // A PartyDate source mapped into OrgAmt puts the
                                            // source header Net into every row's OrigAmount.
                                            for (int k = 0; k < objTrans.BodyData.Length; k++)
                                                objTransNew.BodyData[k].OrigAmount = objTrans.Header.Net;
                                        }
                                    break;
                                case VTFIELDID.Account:
                                case VTFIELDID.AccountTag:
                                    switch ((VTFIELDID)arrDefHeaderFlds[i].iCurrDocFieldId)
                                    {
                                        case VTFIELDID.Account:
                                        case VTFIELDID.AccountTag:
                                            for (int k = 0; k < objTransNew.BodyData.Length; k++)
                                                objTransNew.BodyData[k].Code = objTrans.BodyData[k].Code;
                                            // Account copies per row index, so new row k takes
                                            // source row k's Code, including from non-Default
                                            // source rows.
                                            break;
                                        case VTFIELDID.Book:
                                        case VTFIELDID.BookTag:
                                            for (int k = 0; k < objTransNew.BodyData.Length; k++)
                                            {
                                                // Book mapped into account moves the book into Code
                                                // and clears the row's Book.
                                                objTransNew.BodyData[k].Code = objTrans.BodyData[k].Book;
                                                objTransNew.BodyData[k].Book = 0;
                                            }
                                            break;
                                    }
                                    break;
                                case VTFIELDID.Book:
                                case VTFIELDID.BookTag:
                                    switch ((VTFIELDID)arrDefHeaderFlds[i].iCurrDocFieldId)
                                    {
                                        case VTFIELDID.Account:
                                        case VTFIELDID.AccountTag:
                                            for (int k = 0; k < objTransNew.BodyData.Length; k++)
                                                objTransNew.BodyData[k].Book = objTrans.BodyData[k].Code;
                                            break;
                                        // A BookTag source has no case here, so it leaves the
                                        // rows' Book unchanged.
                                        case VTFIELDID.Book:
                                            for (int k = 0; k < objTransNew.BodyData.Length; k++)
                                                objTransNew.BodyData[k].Book = objTrans.BodyData[k].Book;
                                            break;
                                    }
                                    break;
                                case VTFIELDID.DocNo:
                                    // objValue is set only for the sources handled in the first
                                    // switch; its string form becomes the new document number.
                                    if (objValue != null)
                                        objTransNew.Header.DocNo = Convert.ToString(objValue);
                                    break;
                                case VTFIELDID.Date:
                                    // Only a Date source sets the header date; any other source
                                    // mapped to Date does nothing.
                                    if (arrDefHeaderFlds[i].iCurrDocFieldId == Convert.ToInt32(VTFIELDID.Date))
                                        objTransNew.Header.Date = objTrans.Header.Date;
                                    break;
                            }
                        }
                        else
                        {
                            // Any target with a tag flag is passed to CopyMappedMasters.
                            if ((iFieldId & 268435456) > 0 || (iFieldId & 536870912) > 0)
                                CopyMappedMasters(arrDefHeaderFlds[i].iCurrDocFieldId, arrDefHeaderFlds[i].iNewDocFieldId, iFATagId, iInvTagId, arrBody, objTrans, ref objTransNew, ref sError);
                        }
                    }
                }
            }
            catch (Exception ee) { sError = ee.Message; }
        }

        /// <summary>
        /// Copies header extra fields of the source into the new document according to the target
        /// flag or standard id. A value missing from HeaderExtra is looked up in HeaderDocs only
        /// for header targets. HeaderExtra of the source must not be null. Any exception is caught
        /// and its message is stored in sError.
        /// </summary>
        public static void CopyHeaderLayoutMapTypeFields(VWVoucherTriggersFldMap[] arrHeaderFlds, int iFATagId, int iInvTagId, Transaction objTrans, Transaction objTransNew, TransBody[] arrBody, List<IdNamePair> lstHeaderExtra, List<IdNamePair> lstHeaderExtraDocs, List<List<IdNamePair>> lstBodyExtra, ref int iInvTag2, ref string sError)
        {
            // i holds a parsed date only in the Date branch, j walks the rows and k holds the
            // current target id.
            int iCounter = 0, j = 0, k = 0, i = 0;
            IdNamePair[] aryExtra = null;
            try
            {
                sError = string.Empty;
                // Reset so a run without an InvTag2 target returns 0 to the caller.
                iInvTag2 = 0;
                // A failed conversion on any entry jumps to the catch, so the entries after it are
                // not processed and sError holds the message.
                for (iCounter = 0; iCounter < arrHeaderFlds.Length; iCounter++)
                {
                    k = arrHeaderFlds[iCounter].iNewDocFieldId;
                    // Target flags are tested before the standard ids, so a flagged target never
                    // reaches the standard branches.
                    if ((k & 67108864) > 0)
                    {
                        // The lambda reads iCounter but runs at once through ToArray, so it always
                        // sees the current entry; only the first matching extra is used.
                        aryExtra = objTrans.HeaderExtra.Where(p => p.ID == arrHeaderFlds[iCounter].iCurrDocFieldId).ToArray();
                        if (aryExtra.Length != 0)
                            lstHeaderExtra.Add(new IdNamePair(k, aryExtra[0].Tag));
                        else if (objTrans.HeaderDocs != null)
                        {
                            // HeaderDocs is consulted only when HeaderExtra lacks the field, and
                            // the value goes to lstHeaderExtraDocs, not lstHeaderExtra.
                            aryExtra = objTrans.HeaderDocs.Where(p => p.ID == arrHeaderFlds[iCounter].iCurrDocFieldId).ToArray();
                            if (aryExtra.Length != 0)
                                lstHeaderExtraDocs.Add(new IdNamePair(k, aryExtra[0].Tag));
                        }
                    }
                    else if ((k & 16777216) > 0)
                    {
                        aryExtra = objTrans.HeaderExtra.Where(p => p.ID == arrHeaderFlds[iCounter].iCurrDocFieldId).ToArray();
                        if (aryExtra.Length != 0)
                        {
                            // Every source row's list gets the same header value.
                            for (j = 0; j < objTrans.BodyData.Length; j++)
                                lstBodyExtra[j].Add(new IdNamePair(k, aryExtra[0].Tag));
                        }
                    }
                    else if (k == Convert.ToInt32(VTFIELDID.Book) || k == Convert.ToInt32(VTFIELDID.BookTag))
                    {
                        aryExtra = objTrans.HeaderExtra.Where(p => p.ID == arrHeaderFlds[iCounter].iCurrDocFieldId).ToArray();
                        if (aryExtra.Length != 0)
                        {
                            // An empty value is skipped, so an unset source field does not wipe a
                            // book that has already been copied.
                            if (aryExtra[0].Tag != null && !string.IsNullOrEmpty(aryExtra[0].Tag.ToString()))
                            {
                                for (j = 0; j < objTrans.BodyData.Length; j++)
                                {
                                    if (!string.IsNullOrEmpty(Convert.ToString(aryExtra[0].Tag))) objTransNew.BodyData[j].Book = Convert.ToInt32(aryExtra[0].Tag);
                                }
                            }
                        }
                    }
                    else if (k == Convert.ToInt32(VTFIELDID.Account) || k == Convert.ToInt32(VTFIELDID.AccountTag))
                    {
                        // Account and BillDate skip empty values the same way; Convert.ToString
                        // turns a null Tag into an empty string, so null is skipped too.
                        aryExtra = objTrans.HeaderExtra.Where(p => p.ID == arrHeaderFlds[iCounter].iCurrDocFieldId).ToArray();
                        if (aryExtra.Length != 0)
                        {
                            for (j = 0; j < objTrans.BodyData.Length; j++)
                            {
                                if (!string.IsNullOrEmpty(Convert.ToString(aryExtra[0].Tag))) objTransNew.BodyData[j].Code = Convert.ToInt32(aryExtra[0].Tag);
                            }
                        }
                    }
                    else if (k == Convert.ToInt32(VTFIELDID.BillDate))
                    {
                        aryExtra = objTrans.HeaderExtra.Where(p => p.ID == arrHeaderFlds[iCounter].iCurrDocFieldId).ToArray();
                        if (aryExtra.Length != 0)
                        {
                            for (j = 0; j < objTrans.BodyData.Length; j++)
                            {
                                // DueDate takes the value as an int, so the Tag must be an integer
                                // string.
                                if (!string.IsNullOrEmpty(Convert.ToString(aryExtra[0].Tag))) objTransNew.BodyData[j].DueDate = Convert.ToInt32(aryExtra[0].Tag);
                            }
                        }
                    }
                    else if (k == Convert.ToInt32(VTFIELDID.InvTag2))
                    {
                        aryExtra = objTrans.HeaderExtra.Where(p => p.ID == arrHeaderFlds[iCounter].iCurrDocFieldId).ToArray();
                        if (aryExtra.Length != 0)
                        {
                            // Only returned to the caller; the document is not changed here.
                            iInvTag2 = Convert.ToInt32(aryExtra[0].Tag);
                        }
                    }
                    else if (k == Convert.ToInt32(VTFIELDID.OrgQty))
                    {
                        aryExtra = objTrans.HeaderExtra.Where(p => p.ID == arrHeaderFlds[iCounter].iCurrDocFieldId).ToArray();
                        if (aryExtra.Length != 0)
                        {
                            // Gross is recomputed from the new quantity and the row's current
                            // rate: quantity -3 at rate 2.5 gives 7.5.
                            for (j = 0; j < objTrans.BodyData.Length; j++)
                            {
                                if (objTransNew.BodyData[j].Sales != null)
                                {
                                    objTransNew.BodyData[j].Sales.Quantity = Convert.ToDecimal(aryExtra[0].Tag);
                                    objTransNew.BodyData[j].Sales.OrigGross = Math.Abs(objTransNew.BodyData[j].Sales.Quantity) * objTransNew.BodyData[j].Sales.OrigRate;
                                }
                            }
                        }
                    }
                    else if (k == Convert.ToInt32(VTFIELDID.OrgRate))
                    {
                        aryExtra = objTrans.HeaderExtra.Where(p => p.ID == arrHeaderFlds[iCounter].iCurrDocFieldId).ToArray();
                        if (aryExtra.Length != 0)
                        {
                            for (j = 0; j < objTrans.BodyData.Length; j++)
                            {
                                if (objTransNew.BodyData[j].Sales != null)
                                {
                                    objTransNew.BodyData[j].Sales.OrigRate = Convert.ToDecimal(aryExtra[0].Tag);
                                    objTransNew.BodyData[j].Sales.OrigGross = Math.Abs(objTransNew.BodyData[j].Sales.Quantity) * objTransNew.BodyData[j].Sales.OrigRate;
                                }
                            }
                        }
                    }
                    else if (k == Convert.ToInt32(VTFIELDID.OrgAmt))
                    {
                        aryExtra = objTrans.HeaderExtra.Where(p => p.ID == arrHeaderFlds[iCounter].iCurrDocFieldId).ToArray();
                        if (aryExtra.Length != 0)
                        {
                            // OrgAmt loops over the new rows, whereas the other branches loop over
                            // the source rows.
                            for (j = 0; j < objTransNew.BodyData.Length; j++)
                                objTransNew.BodyData[j].OrigAmount = Convert.ToDecimal(aryExtra[0].Tag);
                        }
                    }
                    else if ((k & 536870912) > 0 || (k & 268435456) > 0)
                    {
                        // Each call to CopyMappedMasters resets sError, so only its last message
                        // survives.
                        CopyMappedMasters(arrHeaderFlds[iCounter].iCurrDocFieldId, k, iFATagId, iInvTagId, arrBody, objTrans, ref objTransNew, ref sError);
                    }
                    else if (k == Convert.ToInt32(VTFIELDID.Date))
                    {
                        i = 0;
                        aryExtra = objTrans.HeaderExtra.Where(p => p.ID == arrHeaderFlds[iCounter].iCurrDocFieldId).ToArray();
                        // A Tag that does not convert to an int throws here and ends this method
                        // through the catch.
                        if (aryExtra.Length != 0)
                            i = Convert.ToInt32(aryExtra[0].Tag);
                        // Only a positive date replaces the header date, so a missing or zero
                        // value keeps the copied date.
                        if (i > 0)
                            objTransNew.Header.Date = i;
                    }
                }
            }
            catch (Exception ee) { sError = ee.Message; }
        }

        /// <summary>
        /// Copies body extra fields of the source, matched by position on the first source row,
        /// into header extras, body extras, screen data, tags or standard row fields. Any exception
        /// is caught and its message is stored in sError.
        /// </summary>
        public static void CopyBodyLayoutMapTypeFields(VWVoucherTriggersFldMap[] arrBodyFlds, int iFATagId, int iInvTagId, Transaction objTrans, Transaction objTransNew, TransBody[] arrBody, List<IdNamePair> lstHeaderExtra, List<List<IdNamePair>> lstBodyExtra, List<List<ScreenData>> lstBodyScreen, ref string sError)
        {
            // k keeps the position found on source row 0 and is reused to index the extras of
            // every other row.
            int iCounter = 0, j = 0, k = 0, iFieldId = 0;
            IdNamePair[] aryExtra = null;
            Decimal iValue = 0;

            try
            {
                sError = string.Empty;
                for (iCounter = 0; iCounter < arrBodyFlds.Length; iCounter++)
                {
                    iFieldId = arrBodyFlds[iCounter].iNewDocFieldId;
                    if ((iFieldId & 67108864) > 0)
                    {
                        // A header target takes its value from the first source row only.
                        aryExtra = objTrans.BodyData[0].BodyExtra.Where(p => p.ID == arrBodyFlds[iCounter].iCurrDocFieldId).ToArray();
                        // Row 0 must have BodyExtra here, unlike the branches below, which check
                        // for null first.
                        if (aryExtra.Length != 0)
                        {
                            lstHeaderExtra.Add(new IdNamePair(iFieldId, aryExtra[0].Tag));
                        }
                    }
                    else if ((iFieldId & 16777216) > 0)
                    {
                        if (objTrans.BodyData[0].BodyExtra != null)
                        {
                            for (k = 0; k < objTrans.BodyData[0].BodyExtra.Length; k++)
                            {
                                if (objTrans.BodyData[0].BodyExtra[k].ID == arrBodyFlds[iCounter].iCurrDocFieldId)
                                    break;
                            }
                            if (k != objTrans.BodyData[0].BodyExtra.Length)
                            {
                                for (j = 0; j < objTrans.BodyData.Length; j++)
                                {
                                    // Rows are skipped unless they are Default rows holding at
                                    // least k+1 extras. The same position k is assumed to hold the
                                    // same field on every row.
                                    if (objTrans.BodyData[j].RowType == _RowType.Default && objTrans.BodyData[j].BodyExtra != null && objTrans.BodyData[j].BodyExtra.Length > k)
                                    {
                                        if (lstBodyExtra[j].Where(p => p.ID == iFieldId).ToArray().Length == 0)
                                            lstBodyExtra[j].Add(new IdNamePair(iFieldId, objTrans.BodyData[j].BodyExtra[k].Name, objTrans.BodyData[j].BodyExtra[k].Tag));
                                    }
                                }
                            }
                        }
                    }
                    else if ((iFieldId & 268435456) > 0 || (iFieldId & 536870912) > 0)
                    {
                        // Tag targets are handed to CopyMappedMasters with arrBody, so they read
                        // the Default rows rather than all source rows.
                        CopyMappedMasters(arrBodyFlds[iCounter].iCurrDocFieldId, iFieldId, iFATagId, iInvTagId, arrBody, objTrans, ref objTransNew, ref sError);
                    }
                    else if ((iFieldId & 33554432) > 0)
                    {
                        if (objTrans.BodyData[0].BodyExtra != null)
                        {
                            for (k = 0; k < objTrans.BodyData[0].BodyExtra.Length; k++)
                            {
                                if (objTrans.BodyData[0].BodyExtra[k].ID == arrBodyFlds[iCounter].iCurrDocFieldId)
                                    break;
                            }
                            if (k != objTrans.BodyData[0].BodyExtra.Length)
                            {
                                for (j = 0; j < objTrans.BodyData.Length; j++)
                                {
                                    // Unlike the body-extra branch, RowType is not checked here,
                                    // so non-Default source rows add screen entries too.
                                    if (objTrans.BodyData[j].BodyExtra != null && objTrans.BodyData[j].BodyExtra.Length > k)
                                    {
                                        iValue = 0;
                                        // Non-numeric or null values become 0 rather than failing
                                        // the conversion.
                                        if (objTrans.BodyData[j].BodyExtra[k].Tag != null && Common.DataStructs.FConvert.IsNumeric(Convert.ToString(objTrans.BodyData[j].BodyExtra[k].Tag)))
                                            iValue = Convert.ToDecimal(objTrans.BodyData[j].BodyExtra[k].Tag);
                                        // An entry is added whenever the row has enough extras,
                                        // even when the value falls back to 0, and no duplicate
                                        // check is made.
                                        lstBodyScreen[j].Add(new ScreenData() { FieldId = Convert.ToInt32(arrBodyFlds[iCounter].iNewDocFieldId) & 16777215, Input = iValue });
                                    }
                                }
                            }
                        }
                    }
                    else if (iFieldId < 200)
                    {
                        // Standard targets need BodyExtra on row 0 to find the position.
                        if (objTrans.BodyData[0].BodyExtra == null) continue;
                        for (k = 0; k < objTrans.BodyData[0].BodyExtra.Length; k++)
                        {
                            if (objTrans.BodyData[0].BodyExtra[k].ID == Convert.ToInt32(arrBodyFlds[iCounter].iCurrDocFieldId))
                                break;
                        }
                        if (k != objTrans.BodyData[0].BodyExtra.Length)
                        {
                            switch ((VTFIELDID)iFieldId)
                            {
                                // Each case writes new row j from source row j at position k, so
                                // every source row with BodyExtra must hold at least k+1 entries,
                                // and Tag must convert to the field's type.
                                case VTFIELDID.OrgAmt:
                                    for (j = 0; j < objTrans.BodyData.Length; j++)
                                    {
                                        if (objTrans.BodyData[j].BodyExtra != null)
                                            objTransNew.BodyData[j].OrigAmount = Convert.ToDecimal(objTrans.BodyData[j].BodyExtra[k].Tag);
                                    }
                                    break;
                                case VTFIELDID.OrgQty:
                                    for (j = 0; j < objTrans.BodyData.Length; j++)
                                    {
                                        if (objTrans.BodyData[j].BodyExtra != null && objTransNew.BodyData[j].Sales != null)
                                        {
                                            objTransNew.BodyData[j].Sales.Quantity = Convert.ToDecimal(objTrans.BodyData[j].BodyExtra[k].Tag);
                                            // Gross follows the new quantity: quantity 4 at rate
                                            // 2.5 gives 10.
                                            objTransNew.BodyData[j].Sales.OrigGross = Math.Abs(objTransNew.BodyData[j].Sales.Quantity) * objTransNew.BodyData[j].Sales.OrigRate;
                                        }
                                    }
                                    break;
                                case VTFIELDID.OrgRate:
                                    for (j = 0; j < objTrans.BodyData.Length; j++)
                                    {
                                        if (objTrans.BodyData[j].BodyExtra != null && objTransNew.BodyData[j].Sales != null)
                                        {
                                            objTransNew.BodyData[j].Sales.OrigRate = Convert.ToDecimal(objTrans.BodyData[j].BodyExtra[k].Tag);
                                            objTransNew.BodyData[j].Sales.OrigGross = Math.Abs(objTransNew.BodyData[j].Sales.Quantity) * objTransNew.BodyData[j].Sales.OrigRate;
                                        }
                                    }
                                    break;
                                // Book and Account are replaced outright, including with 0 when
                                // the Tag converts to 0.
                                case VTFIELDID.Book:
                                case VTFIELDID.BookTag:
                                    for (j = 0; j < objTrans.BodyData.Length; j++)
                                    {
                                        if (objTrans.BodyData[j].BodyExtra != null)
                                            objTransNew.BodyData[j].Book = Convert.ToInt32(objTrans.BodyData[j].BodyExtra[k].Tag);
                                    }
                                    break;
                                case VTFIELDID.Account:
                                case VTFIELDID.AccountTag:
                                    for (j = 0; j < objTrans.BodyData.Length; j++)
                                    {
                                        if (objTrans.BodyData[j].BodyExtra != null)
                                            objTransNew.BodyData[j].Code = Convert.ToInt32(objTrans.BodyData[j].BodyExtra[k].Tag);
                                    }
                                    break;
                                case VTFIELDID.Product:
                                    for (j = 0; j < objTrans.BodyData.Length; j++)
                                    {
                                        if (objTrans.BodyData[j].BodyExtra != null && objTransNew.BodyData[j].Sales != null)
                                        {
                                            objTransNew.BodyData[j].Sales.Product = Convert.ToInt32(objTrans.BodyData[j].BodyExtra[k].Tag);
                                        }
                                    }
                                    break;
                                case VTFIELDID.Unit:
                                    for (j = 0; j < objTrans.BodyData.Length; j++)
                                    {
                                        if (objTrans.BodyData[j].BodyExtra != null && objTransNew.BodyData[j].Sales != null)
                                        {
                                            objTransNew.BodyData[j].Sales.Unit = Convert.ToInt32(objTrans.BodyData[j].BodyExtra[k].Tag);
                                        }
                                    }
                                    break;
                                case VTFIELDID.BatchNo:
                                    for (j = 0; j < objTrans.BodyData.Length; j++)
                                    {
                                        if (objTrans.BodyData[j].BodyExtra != null && objTransNew.BodyData[j].Sales != null)
                                        {
                                            // A fresh batch object replaces any existing batch
                                            // details, keeping only the number.
                                            objTransNew.BodyData[j].Sales.BatchNo = new BatchData();
                                            // The Tag is stored as a string, and a null Tag gives
                                            // an empty batch number.
                                            objTransNew.BodyData[j].Sales.BatchNo.BatchNo = Convert.ToString(objTrans.BodyData[j].BodyExtra[k].Tag);
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ee)
            {
                // Only the message is kept; the lists and rows stay as they were when the
                // exception occurred.
                sError = ee.Message;
            }
        }

        /// <summary>
        /// Writes a tag value into every new row's FA tag, inventory tag or tag list, depending on
        /// the target id in its low 24 bits. A header source is read once for all rows; body-extra
        /// and body-tag sources are read per row using arrSourceBodyData, which must have at least
        /// as many rows as the new document. When the FA and inventory tag ids are equal, both
        /// fields are kept in step.
        /// </summary>
        public static void CopyMappedMasters(int iSourceFieldId, int iTargetFieldId, int iFATagId, int iInvTagId, TransBody[] arrSourceBodyData, Transaction objTrans, ref Transaction objTransNew, ref string sError)
        {
            // iValue carries the value to write; for a header-extra source it is set once before
            // the row loop and reused for every row.
            int i = 0, k = 0, j = 0, iValue = 0;
            IdNamePair[] aryExtra;
            try
            {
                sError = string.Empty;
                // Targets without a tag flag are ignored.
                if ((iTargetFieldId & 268435456) == 0 && (iTargetFieldId & 536870912) == 0)
                    return;

                // j is the target tag id, which also serves as the lookup id for tag sources.
                j = iTargetFieldId & 16777215;
                // Header sources are read once here; body sources are read per row inside the loop
                // below.
                if ((iSourceFieldId & 67108864) > 0)
                {
                    // objTrans.HeaderExtra must not be null for a header source; a missing entry
                    // leaves iValue 0 for all rows.
                    aryExtra = objTrans.HeaderExtra.Where(p => p.ID == iSourceFieldId).ToArray();
                    if (aryExtra.Length != 0)
                        iValue = Convert.ToInt32(aryExtra[0].Tag);
                }
                else if ((iSourceFieldId & 268435456) > 0)
                {
                    // A header-tag source is read from the first row and looked up by the target's
                    // tag id, not the source's.
                    if (arrSourceBodyData[0].Tags != null)
                    {
                        for (i = 0; i < arrSourceBodyData[0].Tags.Length; i++)
                        {
                            if (arrSourceBodyData[0].Tags[i].ID == j)
                            {
                                iValue = Convert.ToInt32(arrSourceBodyData[0].Tags[i].Tag);
                                break;
                            }
                        }
                    }
                }
                for (k = 0; k < objTransNew.BodyData.Length; k++)
                {
                    // A header-extra source skips all per-row reads, so its single value goes to
                    // every row.
                    if ((iSourceFieldId & 67108864) <= 0)
                    {
                        if ((iSourceFieldId & 16777216) > 0)
                        {
                            iValue = 0;
                            // The source row index equals the new row index, and each such source
                            // row must have BodyExtra; a missing entry gives 0.
                            aryExtra = arrSourceBodyData[k].BodyExtra.Where(p => p.ID == iSourceFieldId).ToArray();
                            if (aryExtra.Length != 0)
                                iValue = Convert.ToInt32(aryExtra[0].Tag);
                        }
                        else if ((iSourceFieldId & 268435456) <= 0)
                        {
                            // A header-tag source falls through with the value read from row 0; a
                            // body-tag source looks up the target's tag id on each row.
                            if ((iSourceFieldId & 536870912) > 0)
                            {
                                iValue = 0;
                                if (arrSourceBodyData[k].Tags != null)
                                {
                                    for (i = 0; i < arrSourceBodyData[k].Tags.Length; i++)
                                    {
                                        if (arrSourceBodyData[k].Tags[i].ID == j)
                                        {
                                            iValue = Convert.ToInt32(arrSourceBodyData[k].Tags[i].Tag);
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Only InvTag and InvTag2 standard sources give a value. Any other
                                // standard source writes 0 into the target.
                                switch ((VTFIELDID)iSourceFieldId)
                                {
                                    case VTFIELDID.InvTag:
                                    case VTFIELDID.InvTag2:
                                        // InvTag and InvTag2 both copy the row's InvTag, so they
                                        // give the same value.
                                        iValue = arrSourceBodyData[k].InvTag;
                                        break;
                                }
                            }
                        }
                    }
                    // The FA tag is tested first, so when both ids are equal, say both 7, this
                    // branch handles the target and sets both fields.
                    if (j == iFATagId)
                    {
                        objTransNew.BodyData[k].FATag = iValue;
                        if (iFATagId == iInvTagId)
                            objTransNew.BodyData[k].InvTag = iValue;
                    }
                    else if (j == iInvTagId)
                    {
                        objTransNew.BodyData[k].InvTag = iValue;
                        if (iFATagId == iInvTagId)
                            objTransNew.BodyData[k].FATag = iValue;
                    }
                    else
                    {
                        // A row with no tag list gets a new one-entry list, while a row whose list
                        // lacks j is left unchanged.
                        if (objTransNew.BodyData[k].Tags != null)
                        {
                            for (i = 0; i < objTransNew.BodyData[k].Tags.Length; i++)
                            {
                                if (objTransNew.BodyData[k].Tags[i].ID == j)
                                {
                                    objTransNew.BodyData[k].Tags[i].Tag = iValue;
                                    break;
                                }
                            }
                        }
                        else
                            objTransNew.BodyData[k].Tags = new IdNamePair[] { new IdNamePair() { ID = j, Tag = iValue } };
                    }
                }
            }
            catch (Exception ee) { sError = ee.Message; }
        }

        /// <summary>
        /// Sets one tag value on a single new row. A value that does not parse as an int becomes 0.
        /// Unlike CopyMappedMasters, a missing tag is appended to the row's tag list, and tag ids
        /// of 0 or less never match the FA or inventory tag.
        /// </summary>
        public static void CopyMappedMaster(int iRow, object objValue, int iTargetFieldId, int iFATagId, int iInvTagId, ref Transaction objTransNew, ref string sError)
        {
            // iRow must index an existing new row; an index out of range ends in the catch.
            int i = 0, iValue = 0, j = 0;
            List<IdNamePair> lstTags = null;
            try
            {
                sError = string.Empty;
                if ((iTargetFieldId & 268435456) == 0 && (iTargetFieldId & 536870912) == 0)
                    return;

                j = iTargetFieldId & 16777215;
               
                // TryParse leaves iValue 0 on failure, for instance for a null objValue, which
                // Convert.ToString turns into an empty string, or for a decimal string such as
                // 12.5.
                int.TryParse(Convert.ToString(objValue), out iValue);
                // The positive guard means that with iFATagId 0, a target whose low bits are 0
                // goes to the tag list as tag id 0 instead of writing FATag.
                if (iFATagId > 0 && j == iFATagId)
                {
                    objTransNew.BodyData[iRow].FATag = iValue;
                    if (iInvTagId > 0 && iFATagId == iInvTagId)
                        objTransNew.BodyData[iRow].InvTag = iValue;
                }
                else if (iInvTagId > 0 && j == iInvTagId)
                {
                    objTransNew.BodyData[iRow].InvTag = iValue;
                    if (iFATagId > 0 && iFATagId == iInvTagId)
                        objTransNew.BodyData[iRow].FATag = iValue;
                }
                else
                {
                    lstTags = null;
                    if (objTransNew.BodyData[iRow].Tags != null)
                    {
                        // The list is rebuilt into a new array on every call, even when only an
                        // existing entry changes.
                        lstTags = objTransNew.BodyData[iRow].Tags.ToList();
                    }
                    else
                    {
                        lstTags = new List<IdNamePair>();
                    }

                    for (i = 0; i < lstTags.Count; i++)
                    {
                        if (lstTags[i].ID == j)
                        {
                            lstTags[i].Tag = iValue;
                            break;
                        }
                    }
                    // The loop index reaches the list count only when no tag matched, which is the
                    // signal to append.
                    if (i >= lstTags.Count)
                    {
                        lstTags.Add(new IdNamePair() { ID = j, Tag = iValue });
                    }
                    objTransNew.BodyData[iRow].Tags = lstTags.ToArray();
                }
            }
            catch (Exception ee) { sError = ee.Message; }
        }
        #endregion
        #endregion

        #region Fine Round Off
        /// <summary>
        /// Sales vouchers only. Within each Code and Book group, the difference between the raw
        /// total and the total of the individually rounded amounts is added to the group's first
        /// row, for both Amounts[0] and Amounts[1]. With rounding to the nearest 0.01, two rows of
        /// 10.004 have a raw total of 20.008 against a rounded total of 20.00, so the first row is
        /// increased by 0.008. The transaction is changed in place and returned.
        /// </summary>
        public Transaction FineRoundOff(Transaction objTrans, DefaultCurrency objDefCurrency)
        {
            // Non-sales vouchers come back untouched.
            if (!Common.DataStructs.FConvert.IsItSales(objTrans.Header.VoucherType))
                return objTrans;
            if (objTrans.BodyData == null)
                return objTrans;

            // Records the Code and Book pairs already adjusted, so each pair is adjusted once.
            List<AccCombo> lstAcc = new List<AccCombo>();
            decimal dResultAmt = 0, dResultGrossAmt = 0, dReferenceAmt = 0, dReferenceGrossAmt = 0;
            for (int i = 0; i < objTrans.BodyData.Length; i++)
            {
                // Each Code and Book pair is handled once, at its first row. Later rows of the
                // pair only contribute to the sums.
                if (lstAcc.FindIndex(p => p.Code == objTrans.BodyData[i].Code && p.Book == objTrans.BodyData[i].Book) < 0)
                {
                    lstAcc.Add(new AccCombo() { Code = objTrans.BodyData[i].Code, Book = objTrans.BodyData[i].Book });
                    // The four sums are reset for every new pair, so totals never mix between
                    // groups.
                    dReferenceAmt = 0; dResultAmt = 0; dReferenceGrossAmt = 0; dResultGrossAmt = 0;
                    // The scan starts at i because a pair first seen at i has no rows before it.
                    for (int j = i; j < objTrans.BodyData.Length; j++)
                    {
                        if (objTrans.BodyData[j].Book == objTrans.BodyData[i].Book && objTrans.BodyData[j].Code == objTrans.BodyData[i].Code)
                        {
                            dReferenceAmt += objTrans.BodyData[j].Amounts[0];
                            dReferenceGrossAmt += objTrans.BodyData[j].Amounts[1];

                            // Each row is rounded through FRoundOff, so negative amounts round by
                            // magnitude.
                            dResultAmt += FRoundOff(objTrans.BodyData[j].Amounts[0], objDefCurrency.GeneralRoundOff, (RoundingType)objDefCurrency.RoundingType);
                            dResultGrossAmt += FRoundOff(objTrans.BodyData[j].Amounts[1], objDefCurrency.GeneralRoundOff, (RoundingType)objDefCurrency.RoundingType);
                        }
                    }

                    // The adjustment is worked out on magnitudes and then given the sign of the
                    // raw total, so the same rule applies to credit groups as to debit groups.
                    if (Math.Abs(dResultAmt) > Math.Abs(dReferenceAmt))
                    {
                        // In all four branches, the first row gains the raw total minus the
                        // rounded total when the two share a sign. Two rows of 10.006 rounding to
                        // 10.01 give 20.012 against 20.02, so the first row loses 0.008.
                        if (dReferenceAmt < 0)
                            objTrans.BodyData[i].Amounts[0] += (Math.Abs(dResultAmt) - Math.Abs(dReferenceAmt));
                        else
                            objTrans.BodyData[i].Amounts[0] -= (Math.Abs(dResultAmt) - Math.Abs(dReferenceAmt));
                    }
                    else
                    {
                        // A negative group: raw -20.008 against rounded -20.00 lands here and
                        // subtracts 0.008, making the first row 0.008 more negative.
                        if (dReferenceAmt < 0)
                            objTrans.BodyData[i].Amounts[0] -= (Math.Abs(dReferenceAmt) - Math.Abs(dResultAmt));
                        else
                            objTrans.BodyData[i].Amounts[0] += (Math.Abs(dReferenceAmt) - Math.Abs(dResultAmt));
                    }
                    // Amounts[1] gets the same adjustment from its own pair of totals,
                    // independently of Amounts[0].
                    if (Math.Abs(dResultGrossAmt) > Math.Abs(dReferenceGrossAmt))
                    {
                        if (dReferenceGrossAmt < 0)
                            objTrans.BodyData[i].Amounts[1] += (Math.Abs(dResultGrossAmt) - Math.Abs(dReferenceGrossAmt));
                        else
                            objTrans.BodyData[i].Amounts[1] -= (Math.Abs(dResultGrossAmt) - Math.Abs(dReferenceGrossAmt));
                    }
                    else
                    {
                        if (dReferenceGrossAmt < 0)
                            objTrans.BodyData[i].Amounts[1] -= (Math.Abs(dReferenceGrossAmt) - Math.Abs(dResultGrossAmt));
                        else
                            objTrans.BodyData[i].Amounts[1] += (Math.Abs(dReferenceGrossAmt) - Math.Abs(dResultGrossAmt));
                    }
                }
            }
            // The same object that was passed in is returned, with its first rows adjusted.
            return objTrans;
        }
        #endregion
        #endregion
	}
}

/*
 * Translates the line tags and footer accounts of a transaction from one company into the ids used
 * by the receiving company, editing the mapped transaction in place. MappingTagDetails reads the
 * target voucher's tag fields and the FA and inventory tag types each company sets in its
 * preferences. It then rewrites each body row's FATag, InvTag and Tags from the rows in
 * objMappingData.objTagsMapping, and a missing mandatory tag mapping only flags the caller through
 * bIsSuspended. MappingFooterData remaps footer Account1 and Account2 through objAccountMapping
 * and stops with an error key when a mandatory footer account cannot be mapped. Both methods log
 * to m_strLogFileName and report failures they catch by returning false.
 */
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.CoreMasters.DataStructs;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using Focus.Security.BL;
using Focus.Security.DataStructs;
using Focus.Pos.DataAccessLayer;
using Focus.Masters.BL;
using System.Reflection;
using System.ServiceModel;


namespace Focus.CoreMasters.BL
{
    public partial class DataSyncInboxOutbox : IDataSyncInboxOutbox
    {
        /// <summary>
        /// Returns true on success, including when the target voucher has no tag fields, and false
        /// only when an exception is caught and logged. Source rows are walked by index and written
        /// to the same index of objMapTransaction.BodyData, so both arrays must line up row for row
        /// and the target must be at least as long as the source.
        /// </summary>
        bool MappingTagDetails(IOMappingData objMappingData, Transaction objSrcTransaction, ref Transaction objMapTransaction, int iToCompanyId, ref bool bIsSuspended, int iLanguageId, int iFromCompanyId)
        {
            try
            {
                 FConvert.LogFile(m_strLogFileName, string.Format("Method: {0};Tag Mapping start", MethodBase.GetCurrentMethod().Name));

                VWVoucherFields[] objOrgDocFields = new VoucherWiz().GetDocFields(objMapTransaction.Header.VoucherType, iToCompanyId, 0, iLanguageId);
                // Keeps only tag-type fields whose master type id is above 2; those ids are the
                // tag types matched against CurrDocTypeId in the mapping rows.
                VWVoucherFields[] objDocFields = objOrgDocFields.Where(p => p.iDataTypeId == Convert.ToByte(MasterDataType.Tags) && p.iMasterTypeId > 2).ToArray();
                VWVoucherFields[] objMandatoryDocFields = objDocFields.Where(p => p.bMandatory).ToArray();

                bIsSuspended = false;
                int iMappedMandatory = 0;

                // With no tag fields on the target voucher, FA and inventory tags are cleared so
                // no source ids reach the target company; Tags is left untouched in this case.
                if (objDocFields.Length == 0)
                {
                    for (int iRow = 0; iRow < objMapTransaction.BodyData.Length; iRow++)
                    {
                        objMapTransaction.BodyData[iRow].FATag =0;
                        objMapTransaction.BodyData[iRow].InvTag =0;
                    }
                    return true;
                }
                else
                {
                    // Counts mandatory target tag fields that have at least one mapping row; the
                    // break keeps each field counted once, so iMappedMandatory never exceeds the
                    // mandatory count.
                    for (int j = 0; j < objMandatoryDocFields.Length; ++j)
                    {
                        for (int k = 0; k < objMappingData.objTagsMapping.Length; ++k)
                        {
                            if (objMandatoryDocFields[j].iMasterTypeId == objMappingData.objTagsMapping[k].CurrDocTypeId)
                            {
                                ++iMappedMandatory;
                                break;
                            }
                        }
                    }

                    // A missing mandatory mapping does not abort: every row is still mapped and
                    // the caller decides what a suspended result means.
                    if (iMappedMandatory < objMandatoryDocFields.Length)
                    {
                        bIsSuspended = true;
                        FConvert.LogFile(m_strLogFileName, "Mandatory Tags Mapping does not exists.");
                    }
                    for (int iRow = 0; iRow < objSrcTransaction.BodyData.Length; iRow++)
				    {
                        string strFieldName = "";
                        // Both preference lists are read again on every row. Tag 0 marks the FA
                        // tag type and Tag 1 the inventory tag type, and FirstOrDefault yields 0
                        // when a company defines neither.
                        List<IdNamePair> objTargetTags = GetFAInvTagsFromPreferences(iToCompanyId, ref strFieldName);
                        List<IdNamePair> objsrcTags = GetFAInvTagsFromPreferences(iFromCompanyId, ref strFieldName);
                        int iScrFATagId = objsrcTags.Where(p => (int)p.Tag == 0).Select(p => p.ID).FirstOrDefault();
                        int iTargetFATagId = objTargetTags.Where(p => (int)p.Tag == 0).Select(p => p.ID).FirstOrDefault();

                        // Direct lookup on the row's FATag. Example: target FA type 5, source FA
                        // type 7, source FATag 12 and a mapping row with CurrDocTypeId 5,
                        // MapDocTypeId 7, MapDocId 12 and CurrDocId 40 give a target FATag of 40.
                        int iMappedAcc = (from p in objMappingData.objTagsMapping
                                          where p.CurrDocTypeId == iTargetFATagId && p.MapDocTypeId == iScrFATagId && p.MapDocId == objSrcTransaction.BodyData[iRow].FATag
                                          select p.CurrDocId).FirstOrDefault();

                        // Reset before the lookups so an unmapped tag ends as 0 rather than
                        // keeping the source company's id.
                        objMapTransaction.BodyData[iRow].FATag = 0;

                        if (iMappedAcc > 0)
                        {
                            objMapTransaction.BodyData[iRow].FATag = iMappedAcc;
                        }
                        else
                        {
                            // Fallback: the first mapping row aimed at the target FA type names
                            // the source tag type, whose value is then read from the source row's
                            // Tags list.
                            int iSrcFATagId = (from p in objMappingData.objTagsMapping
                                               where p.CurrDocTypeId == iTargetFATagId
                                               select p.MapDocTypeId).FirstOrDefault();

                            object objSrcTagValue = objSrcTransaction.BodyData[iRow].Tags == null ? null : objSrcTransaction.BodyData[iRow].Tags.Where(p => p.ID == iSrcFATagId).Select(q => q.Tag).FirstOrDefault();

                            // Convert.ToInt32 turns a missing tag value (null) into 0, so the
                            // lookup then matches only a mapping row whose MapDocId is 0. Only a
                            // positive result below replaces the zero set earlier.
                            object objTagMapping = (from r in objMappingData.objTagsMapping
                                                    where r.CurrDocTypeId == iTargetFATagId
                                                    && r.MapDocTypeId == iSrcFATagId
                                                    && r.MapDocId == Convert.ToInt32(objSrcTagValue)
                                                    select r.CurrDocId).FirstOrDefault();

                            if (objTagMapping != null)
                            {
                                if (Convert.ToInt64(objTagMapping) > 0)
                                {
                                    objMapTransaction.BodyData[iRow].FATag = Convert.ToInt32(objTagMapping);
                                }
                            }
                        }

                        // Same two-step mapping as for FATag, applied to InvTag using the tag
                        // types flagged 1 in preferences.
                        int iScrInvTagId = objsrcTags.Where(p => (int)p.Tag == 1).Select(p => p.ID).FirstOrDefault();
                        int iTargetInvTagId = objTargetTags.Where(p => (int)p.Tag == 1).Select(p => p.ID).FirstOrDefault();

                         int iMappedProd =  (from p in objMappingData.objTagsMapping
                                          where p.CurrDocTypeId == iTargetInvTagId && p.MapDocTypeId == iScrInvTagId && p.MapDocId == objSrcTransaction.BodyData[iRow].InvTag 
                                          select p.CurrDocId).FirstOrDefault();
                         objMapTransaction.BodyData[iRow].InvTag = 0;
                         if (iMappedProd > 0)
                        {
                            objMapTransaction.BodyData[iRow].InvTag = iMappedProd;
                        }
                        else
                        {
                            int iSrcInvTagId = (from p in objMappingData.objTagsMapping
                                                where p.CurrDocTypeId == iTargetInvTagId
                                                select p.MapDocTypeId).FirstOrDefault();

                            object objSrcTagValue = objSrcTransaction.BodyData[iRow].Tags == null ? null : objSrcTransaction.BodyData[iRow].Tags.Where(p => p.ID == iSrcInvTagId).Select(q => q.Tag).FirstOrDefault();

                            object objTagMapping = (from r in objMappingData.objTagsMapping
                                                    where r.CurrDocTypeId == iTargetInvTagId 
                                                    && r.MapDocTypeId == iSrcInvTagId 
                                                    && r.MapDocId == Convert.ToInt32(objSrcTagValue)
                                                    select r.CurrDocId).FirstOrDefault();

                            if (objTagMapping != null)
                            {
                                if (Convert.ToInt64(objTagMapping) > 0)
                                {
                                    objMapTransaction.BodyData[iRow].InvTag = Convert.ToInt32(objTagMapping);
                                }
                            }
                        }

                        // A source row without tags gives the target an empty array, not null.
                        if (objSrcTransaction.BodyData[iRow].Tags == null || (objSrcTransaction.BodyData[iRow].Tags != null && objSrcTransaction.BodyData[iRow].Tags.Length==0))
                        {
                            objMapTransaction.BodyData[iRow].Tags=new IdNamePair[0];
                        }
                        else
                        {
                            List<IdNamePair> objIOSrcTransTags = new List<IdNamePair>();

                            for (int iDocField = 0; iDocField < objDocFields.Length; iDocField++)
                            {
                                int iTargetTagId = objDocFields[iDocField].iMasterTypeId;

                                // The first mapping row for this target type decides which source
                                // tag type feeds it; 0 means no mapping exists and the field is
                                // skipped.
                                int iSrcTagId = (from p in objMappingData.objTagsMapping
                                                 where p.CurrDocTypeId == iTargetTagId
                                                 select p.MapDocTypeId).FirstOrDefault();

                                if (iSrcTagId > 0)
                                {
                                    object objSrcTagValue = objSrcTransaction.BodyData[iRow].Tags.Where(p => p.ID == iSrcTagId).Select(q => q.Tag).FirstOrDefault();

                                    object objTagMapping = (from r in objMappingData.objTagsMapping
                                                            where r.CurrDocTypeId == iTargetTagId && r.MapDocTypeId == iSrcTagId && r.MapDocId == Convert.ToInt32(objSrcTagValue)
                                                            select r.CurrDocId).FirstOrDefault();

                                    if (objTagMapping !=null && Convert.ToInt64(objTagMapping) > 0)
                                    {
                                        IdNamePair objIONewTag = new IdNamePair
                                        {
                                            ID = iTargetTagId,
                                            Tag = objTagMapping
                                        };
                                        objIOSrcTransTags.Add(objIONewTag);
                                    }
                                    else if (iScrInvTagId == iSrcTagId)
                                    {
                                        // When the value mapping fails and the source type is the
                                        // source inventory tag, the value is looked up by the
                                        // row's InvTag instead; the pair is added even if that
                                        // lookup gives 0.
                                        IdNamePair objIONewTag = new IdNamePair
                                        {
                                            ID = iTargetTagId,
                                            Tag = objMappingData.objTagsMapping.Where(r => r.CurrDocTypeId == iTargetTagId && r.MapDocTypeId == iSrcTagId && r.MapDocId == objSrcTransaction.BodyData[iRow].InvTag).Select(s => s.CurrDocId).FirstOrDefault()
                                        };
                                        objIOSrcTransTags.Add(objIONewTag);
                                    }
                                    else if (iScrFATagId == iSrcTagId)
                                    {
                                        // Same fallback for the source FA tag type, looked up by
                                        // the row's FATag; the pair is added even when no mapping
                                        // row matches and the tag is 0.
                                        IdNamePair objIONewTag = new IdNamePair
                                        {
                                            ID = iTargetTagId,
                                            Tag = objMappingData.objTagsMapping.Where(r => r.CurrDocTypeId == iTargetTagId && r.MapDocTypeId == iSrcTagId && r.MapDocId == objSrcTransaction.BodyData[iRow].FATag).Select(s => s.CurrDocId).FirstOrDefault()
                                        };
                                        objIOSrcTransTags.Add(objIONewTag);
                                    }
                                }
                            }
                            // FA and inventory tags are carried in FATag and InvTag, so their
                            // entries are dropped from Tags.
                            objMapTransaction.BodyData[iRow].Tags = objIOSrcTransTags.Where(p => p.ID != iTargetInvTagId && p.ID != iTargetFATagId).ToArray();
                        }
                    }
                            }
                            return true;
                        }
            catch (Exception ex)
            {
                // Any exception ends mapping with false; rows changed before it keep their new
                // values.
                FConvert.LogFile(m_strLogFileName, ex.Message);
                return false;
            }
                    }

        /// <summary>
        /// Account1 and Account2 are read from objMapTransaction itself, so they must still hold
        /// source-company ids when this runs. Returns false with strErrorMsg set when a mandatory
        /// footer account has no mapping or an exception is caught.
        /// </summary>
        bool MappingFooterData(IOMappingData objMappingData, Transaction objSrcTransaction, 
                    ref Transaction objMapTransaction, 
                    ref string strErrorMsg, int iToCompanyId, int iLanguageId)
        {
            // Footer fields are the voucher fields with this bit set, and subtracting it gives the
            // FieldId used in Footer. Example: a voucher field whose iFieldId is the flag plus 3
            // matches the footer entry with FieldId 3.
            const int iFooterTagsFlag = 134217728;
             FConvert.LogFile(m_strLogFileName, string.Format("Method: {0};Footer Mapping start", MethodBase.GetCurrentMethod().Name));
            // Loaded outside the try, so an exception here reaches the caller instead of returning
            // false.
            VWVoucherFields[] objOrgDocFields = new VoucherWiz().GetDocFields(objMapTransaction.Header.VoucherType, iToCompanyId, 0, iLanguageId);
            VWVoucherFields[] objFooterFields = objOrgDocFields.Where(p => (p.iFieldId & iFooterTagsFlag) > 0).ToArray();
            VWVoucherFields[] objMandatoryFooterFields = objOrgDocFields.Where(p => (p.iFieldId & iFooterTagsFlag) > 0 && p.bMandatory).ToArray();

            try
            {
                // No footer means there is nothing to remap.
                if (objMapTransaction.Footer == null)
                {
                    return true;
                }
                    for (int i = 0; i < objMapTransaction.Footer.Length; i++)
                    {
                      int iFieldId=objMapTransaction.Footer[i].FieldId;
                      // FirstOrDefault gives false when no footer field matches, so unknown
                      // footers fall to the else branch and lose both accounts.
                      if (objFooterFields.Where(p => (p.iFieldId - iFooterTagsFlag) == iFieldId).Select(p => p.bPostToAccount).FirstOrDefault())
                        {
                            // Nonzero only when the matching footer field is mandatory; it decides
                            // between failing and clearing an unmapped account.
                            int iFooterFieldCount = objMandatoryFooterFields.Where(p => (p.iFieldId - iFooterTagsFlag) == iFieldId).Count();
                            int iMappedAcc = 0; int iMappedAccountId = 0;

                            // Accounts of 0 or less are left as they are.
                            if (objMapTransaction.Footer[i].Account1 > 0)
                            {
                                int iSrcAcc1 = objMapTransaction.Footer[i].Account1;

                                // Source account ids map through MappedMasterId to
                                // CurrentMasterId; 0 from FirstOrDefault means no mapping row
                                // exists.
                                iMappedAcc = (from p in objMappingData.objAccountMapping
                                              where p.MappedMasterId == iSrcAcc1
                                              select p.CurrentMasterId).FirstOrDefault();

                                if (iMappedAcc > 0)
                                {
                                    objMapTransaction.Footer[i].Account1 = iMappedAcc;
                                }
                                else
                                {
                                    if (iFooterFieldCount > 0)
                                    {
                                        // Returns at the first unmapped mandatory account; footers
                                        // before it are already remapped and later ones are
                                        // untouched.
                                        strErrorMsg = "msgIONoFooterMap";
                                         FConvert.LogFile(m_strLogFileName, "Footer account mapping doesnt exists.");
                                        return false;

                                    }
                                    else
                                    {
                                        // An optional footer without a mapping has its account
                                        // cleared rather than failing the whole mapping.
                                        objMapTransaction.Footer[i].Account1 = 0;
                                    }
                                }
                            }
                            // Account2 follows the same rules as Account1, sharing the mandatory
                            // count of this footer field.
                            if (objMapTransaction.Footer[i].Account2 > 0)
                            {
                                int iSrcAcc2 = objMapTransaction.Footer[i].Account2;

                                iMappedAccountId = (from p in objMappingData.objAccountMapping
                                                    where p.MappedMasterId == iSrcAcc2
                                                    select p.CurrentMasterId).FirstOrDefault();

                                if (iMappedAccountId > 0)
                                {
                                    objMapTransaction.Footer[i].Account2 = iMappedAccountId;
                                }
                                else
                                {
                                    if (iFooterFieldCount > 0)
                                    {
                                        strErrorMsg = "msgIONoFooterMap";
                                         FConvert.LogFile(m_strLogFileName, "Footer account mapping doesnt exists.");
                                        return false;
                                    }
                                    else
                                    {
                                        objMapTransaction.Footer[i].Account2 = 0;
                                    }

                                }
                            }
                        }
                      else
                      {
                          // Footers that do not post to an account carry no account ids into the
                          // target company.
                          objMapTransaction.Footer[i].Account1 = 0;
                          objMapTransaction.Footer[i].Account2 = 0;
                      }
                    }
                return true;
            }
            catch (Exception ex)
            {
                // The exception text replaces any message key in strErrorMsg.
                strErrorMsg = ex.Message;
                 FConvert.LogFile(m_strLogFileName, ex.Message);
                return false;
            }
        }
    }
}

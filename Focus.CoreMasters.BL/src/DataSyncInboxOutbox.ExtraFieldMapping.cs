/*
 * Copies extra-field values from a source transaction into its mapped target transaction when
 * vouchers are synced between companies. The target voucher type's field definitions are loaded
 * and filtered, and the document-type mapping rows pair each target field id (CurrDocId) with a
 * source field id (MapDocId). Values are then written into the target's header extras, header
 * documents, per-row body extras, sales screen data and footer, in that order. The target
 * transaction is changed in place through its ref parameter. Missing mandatory mappings only flag
 * the voucher as suspended, while any exception makes the method report failure through a return
 * value and error number.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Focus.CoreMasters.DataStructs;

namespace Focus.CoreMasters.BL
{
    public partial class DataSyncInboxOutbox : IDataSyncInboxOutbox
    {
        /// <summary>
        /// Returns true when mapping finishes, including when mandatory mappings are missing and
        /// bIsSuspended is set, and false only when an exception was caught. The two flags
        /// bIsCreditToJournals and bIsJournalToCreditNote change how body rows are written back.
        /// objMapTransaction must already hold body rows that line up with the source rows, because
        /// values are assigned into existing rows rather than new ones being added.
        /// </summary>
        private bool MappingExtraFields(int iToCompanyId, IOMappingData objMappingData, Focus.Transactions.DataStructs.Transaction objSrcTransaction, ref Focus.Transactions.DataStructs.Transaction objMapTransaction, ref bool bIsSuspended, ref int iErrorNo, bool bIsCreditToJournals, bool bIsJournalToCreditNote, int iLanguageId)
        {
            try
            {
                Common.DataStructs.FConvert.LogFile(m_strLogFileName, string.Format("Method: {0};Voucher Extra Field Mapping start", System.Reflection.MethodBase.GetCurrentMethod().Name));

                // The target voucher type is read before any mapping, so the mapping rows and
                // field definitions both refer to the type the target transaction already carries.
                int iMapVoucherTypeId = objMapTransaction.Header.VoucherType;

                List<Common.DataStructs.IdNamePair> objHeaderExtra = new List<Common.DataStructs.IdNamePair>();
                List<DocumentTypeMapping> objDocMapping = new List<DocumentTypeMapping>();

                // View details of Mapped Doc and current voucher
                objDocMapping = objMappingData.objVoucherMapping.Where(p => p.MapDocTypeId == objSrcTransaction.Header.VoucherType && p.CurrDocTypeId == iMapVoucherTypeId).ToList();

                // Loads the field definitions of the target voucher type for the target company
                // and language. The third argument is passed as 0.
                TranSettings.DataStructs.VWVoucherFields[] objMapFields = new TranSettings.BL.VoucherWiz().GetDocFields(objMapTransaction.Header.VoucherType, iToCompanyId, 0, iLanguageId);
                // Keeps only fields whose id has at least one of four single flag bits set. Each
                // bit is split into its own group below, and fields with none of these bits are
                // never mapped.
                objMapFields = objMapFields.Where(p => (p.iFieldId & 16777216) > 0 || (p.iFieldId & 33554432) > 0 || (p.iFieldId & 67108864) > 0 || (p.iFieldId & 134217728) > 0).ToArray();

                // Collect Mandatory fields
                TranSettings.DataStructs.VWVoucherFields[] objMandFields = objMapFields.Where(p => p.bMandatory).ToArray();

                // Reset before the early return, so a target voucher with no such fields is never
                // reported as suspended.
                bIsSuspended = false;
                int i = 0;
                if (objMapFields.Length == 0)
                    return true;

                // Counts how many mandatory target fields have at least one mapping row. The break
                // stops a field from being counted twice when it has duplicate rows. For example,
                // with 3 mandatory fields of which 2 are mapped, i ends at 2, which is less than
                // 3, so the voucher is suspended.
                for (int j = 0; j < objMandFields.Length; j++)
                {
                    for (int t = 0; t < objDocMapping.Count; t++)
                    {
                        if (objMandFields[j].iFieldId == objDocMapping[t].CurrDocId)
                        {
                            i++;
                            break;
                        }
                    }
                }
                // Suspension only sets the flag and logs a message. Mapping still continues, and
                // the method still returns true.
                if (i < objMandFields.Length)
                {
                    bIsSuspended = true;
                    Common.DataStructs.FConvert.LogFile(m_strLogFileName, "Mandatory Voucher ExtraFields Mapping data does not exists.");
                }
                // Header Extra Fields
                TranSettings.DataStructs.VWVoucherFields[] objHeadExtraFields = objMapFields.Where(p => (p.iFieldId & 67108864) > 0 && p.iDataTypeId != 10).ToArray();
                TranSettings.DataStructs.VWVoucherFields[] objBodyExtraFields = objMapFields.Where(p => (p.iFieldId & 16777216) > 0).ToArray();
                TranSettings.DataStructs.VWVoucherFields[] objHeadSalesFields = objMapFields.Where(p => (p.iFieldId & 33554432) > 0).ToArray();
                TranSettings.DataStructs.VWVoucherFields[] objSourceFooter = objMapFields.Where(p => (p.iFieldId & 134217728) > 0).ToArray();
                TranSettings.DataStructs.VWVoucherFields[] objAttachFields = objMapFields.Where(p => p.iDataTypeId == 10 && !p.bBody).ToArray();


                int iSourceFieldId = 0;
                int iTargetFieldId = 0;

                // With no source header extras, the target header extras are cleared and none of
                // the mapped header fields below are produced.
                if (objSrcTransaction.HeaderExtra == null)
                {
                    objMapTransaction.HeaderExtra = null;
                }
                else
                {

                    // Header Extra Fields
                    for (int x = 0; x < objHeadExtraFields.Length; x++)
                    {
                        iSourceFieldId = 0;
                        iTargetFieldId = objHeadExtraFields[x].iFieldId;
                        // When several mapping rows share a target id, the first row's source id
                        // is used here and in every later section.
                        if (objDocMapping.Where(p => p.CurrDocId == Convert.ToInt32(iTargetFieldId)).Select(q => q.MapDocId).ToArray().Count() > 0)
                        {
                            iSourceFieldId = objDocMapping.Where(p => p.CurrDocId == Convert.ToInt32(iTargetFieldId)).Select(q => q.MapDocId).ToArray()[0];
                            Common.DataStructs.IdNamePair objTmpHE = new Common.DataStructs.IdNamePair();
                            object objValue = new object();
                            // The flag bits on the source id decide where the value is read from.
                            // A header-extra source is matched by id in HeaderExtra. A body-extra
                            // source and a sales source are read from body row 0 only. The literal
                            // source ids 1 and 2 carry none of these bits, so they reach their own
                            // branches after the bit tests.
                            if ((iSourceFieldId & 67108864) > 0)
                            {
                                objValue = objSrcTransaction.HeaderExtra.Where(p => p.ID == iSourceFieldId).Select(q => q.Tag).FirstOrDefault();
                                objTmpHE = new Common.DataStructs.IdNamePair { ID = iTargetFieldId, Tag = objValue };
                                objHeaderExtra.Add(objTmpHE);
                            }
                            else if ((iSourceFieldId & 16777216) > 0)
                            {
                                objValue = objSrcTransaction.BodyData[0].BodyExtra.Where(p=>p.ID == iSourceFieldId).Select(q => q.Tag).FirstOrDefault();
                                objTmpHE = new Common.DataStructs.IdNamePair { ID = iTargetFieldId, Tag = objValue };
                                objHeaderExtra.Add(objTmpHE);
                            }
                            else if ((iSourceFieldId & 33554432) > 0)
                            {
                                if (objSrcTransaction.BodyData[0].Sales != null && objSrcTransaction.BodyData[0].Sales.ScreenData != null)
                                {
                                    // Sales screen data stores the field id without the sales bit,
                                    // so the bit is added back before comparing. For example, a
                                    // FieldId of 5 becomes 33554437 and matches a source id of
                                    // 33554437. Input, not Value, becomes the tag.
                                    objValue = objSrcTransaction.BodyData[0].Sales.ScreenData.Where(p => Convert.ToInt32((Common.DataStructs.VTFIELDFLAG)(p.FieldId + 33554432)) == iSourceFieldId).Select(q => q.Input).FirstOrDefault();
                                    objTmpHE = new Common.DataStructs.IdNamePair { ID = iTargetFieldId, Tag = objValue };
                                    objHeaderExtra.Add(objTmpHE);
                                }
                            }
                            else if (iSourceFieldId == 1)
                            {
                                // Source id 1 fills the target field with a text reference built
                                // from the source document number rather than a copied field
                                // value.
                                objTmpHE = new Common.DataStructs.IdNamePair { ID = iTargetFieldId, Tag = "InterCompany RefDocNo : " + objSrcTransaction.Header.DocNo };
                                objHeaderExtra.Add(objTmpHE);
                            }
                            else if (iSourceFieldId == 2)
                            {
                                objTmpHE = new Common.DataStructs.IdNamePair { ID = iTargetFieldId, Tag = objSrcTransaction.Header.Date };
                                objHeaderExtra.Add(objTmpHE);
                            }
                        }
                    }
                    // The target header extras are replaced as a whole. Target fields with no
                    // mapping row, or with a source bit that matches no branch, are dropped rather
                    // than kept from the target's previous values.
                    objMapTransaction.HeaderExtra = objHeaderExtra.ToArray();
                }

                // Documents
                List<Common.DataStructs.IdNamePair> objDocs = new List<Common.DataStructs.IdNamePair>();
                for (int x = 0; x < objAttachFields.Length; x++)
                {
                    iSourceFieldId = 0;
                    iTargetFieldId = objAttachFields[x].iFieldId;
                    if (objDocMapping.Where(p => p.CurrDocId == Convert.ToInt32(iTargetFieldId)).Select(q => q.MapDocId).ToArray().Count() > 0)
                    {
                        iSourceFieldId = objDocMapping.Where(p => p.CurrDocId == Convert.ToInt32(iTargetFieldId)).Select(q => q.MapDocId).ToArray()[0];
                        Common.DataStructs.IdNamePair objTmpHE = new Common.DataStructs.IdNamePair();
                        object objValue = new object();
                        // A body-extra source is read from body row 0. Its value is wrapped in an
                        // IdNamePair with ID 0 and the name "h.jpg", and that pair becomes the
                        // tag, so the target document entry holds a nested pair. Any other source
                        // id is looked up in the source header documents, and only a non-null
                        // match is added.
                        if ((iSourceFieldId & 16777216) > 0)
                        {
                            objValue = objSrcTransaction.BodyData[0].BodyExtra.Where(p => p.ID == iSourceFieldId).Select(q => q.Tag).FirstOrDefault();
                            Common.DataStructs.IdNamePair objTmpHDoc = new Common.DataStructs.IdNamePair { ID = 0, Name = "h.jpg", Tag = objValue };
                            objTmpHE = new Common.DataStructs.IdNamePair { ID = iTargetFieldId, Tag = objTmpHDoc };
                            objDocs.Add(objTmpHE);
                        }
                        else
                        {
                            objValue = objSrcTransaction.HeaderDocs.Where(p => p.ID == iSourceFieldId).Select(q => q.Tag).FirstOrDefault();
                            if (objValue != null)
                            {
                                objTmpHE = new Common.DataStructs.IdNamePair { ID = iTargetFieldId, Tag = objValue };
                                objDocs.Add(objTmpHE);
                            }
                        }
                    }
                }

                // The target header documents are always replaced, and become an empty array when
                // no attachment field is mapped.
                objMapTransaction.HeaderDocs = objDocs.ToArray();

                // Body Extra Fields
                for (int iRow = 0; iRow < objSrcTransaction.BodyData.Length; iRow++)
                {
                    // A fresh list is built for each source row, so values from one row never leak
                    // into the next.
                    List<Common.DataStructs.IdNamePair> objBodyExtra = new List<Common.DataStructs.IdNamePair>();
                    for (int x = 0; x < objBodyExtraFields.Length; x++)
                    {
                        int iTargetFldId = objBodyExtraFields[x].iFieldId;
                        iSourceFieldId = 0;
                        if (objDocMapping.Where(p => p.CurrDocId == Convert.ToInt32(iTargetFldId)).Select(q => q.MapDocId).ToArray().Count() > 0)
                        {
                            iSourceFieldId = objDocMapping.Where(p => p.CurrDocId == Convert.ToInt32(iTargetFldId)).Select(q => q.MapDocId).FirstOrDefault();
                            Common.DataStructs.IdNamePair objTmpHE = new Common.DataStructs.IdNamePair();
                            object objValue = new object();
                            // This continue moves on to the next field, not the next row. The
                            // target row's body extras set to null here are overwritten by the
                            // assignment after the field loop.
                            if ((iSourceFieldId & 16777216) > 0)
                            {
                                if (objSrcTransaction.BodyData[iRow].BodyExtra == null)
                                {
                                    objMapTransaction.BodyData[iRow].BodyExtra = null;
                                    continue;
                                }
                                else
                                {
                                    objValue = objSrcTransaction.BodyData[iRow].BodyExtra.Where(p => p.ID == iSourceFieldId).Select(q => q.Tag).FirstOrDefault();
                                    objTmpHE = new Common.DataStructs.IdNamePair { ID = iTargetFldId, Tag = objValue };
                                    objBodyExtra.Add(objTmpHE);
                                }
                            }
                            else if ((iSourceFieldId & 33554432) > 0)
                            {
                                if (objSrcTransaction.BodyData[iRow].Sales != null && objSrcTransaction.BodyData[iRow].Sales.ScreenData != null)
                                {
                                    objValue = objSrcTransaction.BodyData[iRow].Sales.ScreenData.Where(p => Convert.ToInt32((Common.DataStructs.VTFIELDFLAG)(p.FieldId + 33554432)) == iSourceFieldId).Select(q => q.Input).FirstOrDefault();
                                    objTmpHE = new Common.DataStructs.IdNamePair { ID = iTargetFldId, Tag = objValue };
                                    objBodyExtra.Add(objTmpHE);
                                }
                            }
                            else if ((iSourceFieldId & 67108864) > 0)
                            {
                                // A header-extra source is looked up first in the source header
                                // extras. If nothing is found there, it falls back to the source
                                // header documents, where the matched tag is cast to IdNamePair
                                // and that pair's own Tag is used.
                                objValue = objSrcTransaction.HeaderExtra.Where(p => p.ID == iSourceFieldId).Select(q => q.Tag).FirstOrDefault();
                                if (objValue == null)
                                {
                                    objValue = ((Common.DataStructs.IdNamePair)objSrcTransaction.HeaderDocs.Where(p => p.ID == iSourceFieldId).Select(q => q.Tag).FirstOrDefault()).Tag;
                                }
                                objTmpHE = new Common.DataStructs.IdNamePair { ID = iTargetFldId, Tag = objValue };
                                objBodyExtra.Add(objTmpHE);
                            }
                        }
                    }
                    // For credit-to-journal mapping, every source row writes its list to target
                    // rows 0 and 1, so the last source row's values end up in both. For
                    // journal-to-credit-note mapping, only source row 0 is used before the loop
                    // exits. Otherwise source row n goes to target row n.
                    if (bIsCreditToJournals)
                    {
                        objMapTransaction.BodyData[0].BodyExtra = objBodyExtra.ToArray();
                        objMapTransaction.BodyData[1].BodyExtra = objBodyExtra.ToArray();
                    }
                    else if (bIsJournalToCreditNote)
                    {
                        objMapTransaction.BodyData[0].BodyExtra = objBodyExtra.ToArray();
                        break;
                    }
                    else
                    {
                        objMapTransaction.BodyData[iRow].BodyExtra = objBodyExtra.ToArray();
                    }
                }

                // Sales screen data and footer are mapped only when the source voucher type is a
                // sales type, as decided by IsItSales. For other types the target keeps its
                // existing sales data and footer.
                if (Common.DataStructs.FConvert.IsItSales(objSrcTransaction.Header.VoucherType))
                {
                    // Sales Fields
                    for (int iRow = 0; iRow < objSrcTransaction.BodyData.Length; iRow++)
                    {
                        List<Focus.Transactions.DataStructs.ScreenData> objHFooter = new List<Focus.Transactions.DataStructs.ScreenData>();
                        for (int x = 0; x < objHeadSalesFields.Length; x++)
                        {
                            int iTargetFldId = objHeadSalesFields[x].iFieldId;
                            iSourceFieldId = 0;
                            if (objDocMapping.Where(p => p.CurrDocId == Convert.ToInt32(iTargetFldId)).Select(q => q.MapDocId).ToArray().Count() > 0)
                            {
                                iSourceFieldId = objDocMapping.Where(p => p.CurrDocId == Convert.ToInt32(iTargetFldId)).Select(q => q.MapDocId).FirstOrDefault();
                                Focus.Transactions.DataStructs.ScreenData objTmpHE = new Focus.Transactions.DataStructs.ScreenData();
                                object objValue = new object();
                                // This continue skips only the current field. The per-row checks
                                // after the field loop make the final decision on the target's
                                // Sales and ScreenData.
                                if ((iSourceFieldId & 33554432) > 0)
                                {
                                    if (objSrcTransaction.BodyData[iRow].Sales == null)
                                    {
                                        objMapTransaction.BodyData[iRow].Sales = null;
                                        continue;
                                    }
                                    else if (objSrcTransaction.BodyData[iRow].Sales.ScreenData == null)
                                    {
                                        objMapTransaction.BodyData[iRow].Sales.ScreenData = null;
                                        continue;
                                    }
                                    else
                                    {
                                        decimal iValue = objSrcTransaction.BodyData[iRow].Sales.ScreenData.Where(p => Convert.ToInt32((Common.DataStructs.VTFIELDFLAG)(p.FieldId + 33554432)) == iSourceFieldId).Select(q => q.Value).FirstOrDefault();
                                        decimal iInput = objSrcTransaction.BodyData[iRow].Sales.ScreenData.Where(p => Convert.ToInt32((Common.DataStructs.VTFIELDFLAG)(p.FieldId + 33554432)) == iSourceFieldId).Select(q => q.Input).FirstOrDefault();
                                        // The target screen-data id drops the sales bit from the
                                        // target field id. For example, 33554440 becomes 8. Both
                                        // Input and Value are copied from the first source entry
                                        // that matches.
                                        objTmpHE = new Focus.Transactions.DataStructs.ScreenData { ColMap = 0, FieldId = Convert.ToInt32((Common.DataStructs.VTFIELDFLAG)(iTargetFldId - 33554432)), Input = Convert.ToDecimal((iInput)), Value = Convert.ToDecimal(((iValue))) };
                                        objHFooter.Add(objTmpHE);
                                    }
                                }
                                else if ((iSourceFieldId & 16777216) > 0)
                                {
                                    if (objSrcTransaction.BodyData[iRow].BodyExtra == null)
                                    {
                                        objMapTransaction.BodyData[iRow].BodyExtra = null;
                                        continue;
                                    }
                                    else
                                    {
                                        objValue = objSrcTransaction.BodyData[iRow].BodyExtra.Where(p => p.ID == iSourceFieldId).Select(q => q.Tag).FirstOrDefault();
                                        // A body-extra value is converted to decimal and stored
                                        // only as Input, so Value keeps its default. A value that
                                        // cannot be converted throws, which lands in the catch.
                                        objTmpHE = new Focus.Transactions.DataStructs.ScreenData { FieldId = Convert.ToInt32((Common.DataStructs.VTFIELDFLAG)(iTargetFldId - 33554432)), Input = Convert.ToDecimal(objValue) };
                                        objHFooter.Add(objTmpHE);
                                    }
                                }
                                else if ((iSourceFieldId & 67108864) > 0)
                                {
                                    objValue = objSrcTransaction.HeaderExtra.Where(p => p.ID == iSourceFieldId).Select(q => q.Tag).FirstOrDefault();
                                    // A header-extra value is converted once and stored as both
                                    // Input and Value.
                                    objTmpHE = new Focus.Transactions.DataStructs.ScreenData { FieldId = Convert.ToInt32((Common.DataStructs.VTFIELDFLAG)(iTargetFldId - 33554432)), Input = Convert.ToDecimal(objValue), Value = Convert.ToDecimal(objValue) };
                                    objHFooter.Add(objTmpHE);
                                }
                            }
                        }
                        // The source row's shape wins. A missing Sales or ScreenData on the source
                        // row clears the same member on the target row. Otherwise the target's
                        // screen data is fully replaced by the list built for this row.
                        if (objSrcTransaction.BodyData[iRow].Sales == null)
                        {
                            objMapTransaction.BodyData[iRow].Sales = null;
                            continue;
                        }
                        else if (objSrcTransaction.BodyData[iRow].Sales.ScreenData == null)
                        {
                            objMapTransaction.BodyData[iRow].Sales.ScreenData = null;
                            continue;
                        }
                        else
                        {
                            objMapTransaction.BodyData[iRow].Sales.ScreenData = objHFooter.ToArray();
                        }
                    }


                    List<Focus.Transactions.DataStructs.FooterData> objFooterExtra = new List<Focus.Transactions.DataStructs.FooterData>();
                    Focus.Transactions.DataStructs.FooterData objTmpFE = new Focus.Transactions.DataStructs.FooterData();
                    for (int x = 0; x < objSourceFooter.Length; x++)
                    {
                        objTmpFE = new Focus.Transactions.DataStructs.FooterData();
                        int iSrcFldId = 0;
                        int iTargetFldId = objSourceFooter[x].iFieldId;
                        // An unmapped target footer field is still added, with its id stripped of
                        // the footer bit, ColMap set to 0 and an empty FieldName. This keeps an
                        // entry for that field in the target footer.
                        if (objDocMapping.Where(p => p.CurrDocId == Convert.ToInt32(iTargetFldId)).Select(q => q.MapDocId).ToArray().Count() <= 0)
                        {
                            objTmpFE.FieldId = Convert.ToInt32((Common.DataStructs.VTFIELDFLAG)(iTargetFldId - 134217728));
                            objTmpFE.ColMap = 0;
                            objTmpFE.FieldName = "";
                            objFooterExtra.Add(objTmpFE);
                            continue;
                        }

                        iSrcFldId = objDocMapping.Where(p => p.CurrDocId == Convert.ToInt32(iTargetFldId)).Select(q => q.MapDocId).ToArray()[0];

                        for (int z = 0; z < objSrcTransaction.Footer.Length; z++)
                        {

                            // Source footer entries store the field id without the footer bit. For
                            // example, a source id of 134217731 matches a footer entry whose
                            // FieldId is 3. A mapped field with no matching source entry adds
                            // nothing to the footer.
                            if (objSrcTransaction.Footer[z].FieldId == Convert.ToInt32((Common.DataStructs.VTFIELDFLAG)(iSrcFldId - 134217728)))
                            {
                                // The source footer row is passed through DeepCopy before its id,
                                // ColMap and FieldName are overwritten for the target field. Only
                                // the first matching source entry is used.
                                objTmpFE = DeepCopy(objSrcTransaction.Footer[z]);
                                objTmpFE.FieldId = Convert.ToInt32((Common.DataStructs.VTFIELDFLAG)(iTargetFldId - 134217728));
                                objTmpFE.ColMap = 0;
                                objTmpFE.FieldName = "";
                                objFooterExtra.Add(objTmpFE);
                                break;
                            }
                        }
                    }

                    // The target footer is replaced by the list built here, in the order of the
                    // target field definitions.
                    objMapTransaction.Footer = objFooterExtra.ToArray();
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any exception sets the error number to -10, logs the message and returns false.
                // Changes already made to objMapTransaction and bIsSuspended before the failure
                // are not undone.
                iErrorNo = -10;
                Common.DataStructs.FConvert.LogFile(m_strLogFileName, "Voucher ExtraFields Mapping is Invalid:" + ex.Message);
                return false;
            }
        }
    }
}

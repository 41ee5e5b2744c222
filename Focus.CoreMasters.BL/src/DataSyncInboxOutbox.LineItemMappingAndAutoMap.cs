/*
 * Maps the body lines of a source company's voucher onto a target company's masters so the voucher
 * can be posted there, matching or creating missing products and units by code along the way.
 * MappingAccProdDetails walks the source lines, translates account, book, product, unit, bill-wise
 * tag and batch ids through the supplied mapping tables, and appends a deep copy of each
 * translated line to the caller's list. When a product or unit has no mapping and the run is
 * online, AutoMapProducts and AutoMapUnits look up the source master's code in the target company,
 * and CreateMaster adds the master when no match is found. Each pair found or created is collected
 * in one Mapping object, and SaveAutoMapData writes it to the target company in a finally block,
 * so it is saved even when mapping stops on an error. FormTransactionObject separately flips
 * amount and quantity signs on a loaded transaction according to its voucher type.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Focus.Common.DataStructs;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.DatabaseFactory;
using System.Reflection;
using Focus.CoreMasters.DataStructs;
using System.IO;
using System.Linq;
using Focus.Transactions.DataStructs;
using Focus.Transactions.BL;
using Focus.Masters.BL;


namespace Focus.CoreMasters.BL
{
    /// <summary>
    /// Business Logic component for Sync Inbox Outbox.
    /// </summary>
    public partial class DataSyncInboxOutbox : IDataSyncInboxOutbox
    {
        /// <summary>
        /// Returns true when every source line was mapped and appended to lstMapTransBody. It
        /// returns false on the first line that cannot be mapped, setting iErrorNo to -3 for
        /// account, product or unexpected failures and to -9 for units. An empty source list
        /// returns false without touching iErrorNo. Lines appended before a failure stay in
        /// lstMapTransBody. bIsOffline turns off lookup and creation of missing products and units,
        /// so only the ids already in objMappingData are used.
        /// </summary>
        private bool MappingAccProdDetails(int iSrcCompanyId, int iTargerCompanyId,
            IOMappingData objMappingData, List<TransBody> lstSrcTransBody, ref List<TransBody> lstMapTransBody,
            int iSrcVoucherType, int iMapVoucherType, ref int iErrorNo, bool bIsOffline, int iUserId,
            int iLanguageId, int iTargetHeaderId)
        {

            FConvert.LogFile(m_strLogFileName, string.Format("Method: {0};Account and Product Mapping start", MethodBase.GetCurrentMethod().Name));
            // Collects the product and unit pairs that are matched or created during this call.
            // The finally block hands it to SaveAutoMapData.
            Mapping objAutoMappingData = new Mapping();
            try
            {
                List<MasterMappingDetails> lstMasterMappingList = new List<MasterMappingDetails>();
                bool bReturn = false;
                string strErrorMessage = string.Empty;

                // bReturn starts false and becomes true only after a line is appended, so an empty
                // list falls through to return false.
                if (lstSrcTransBody.Count > 0)
                {
                    // -1 means that no mapping has been found. After each appended line the three
                    // ids are set back to -1, so a failed lookup on the next line cannot reuse the
                    // previous line's ids and is caught by the check below.
                    Int32 iCodeId = -1, iBookId = -1, iProdId = -1;
                    for (int i = 0; i < lstSrcTransBody.Count; i++)
                    {
                        int[] iCurrMastCodeIdArr = null;
                        int[] iCurrMastBookIdArr = null;
                        // A Code of 0 or less means the line has no account, so 0 is used as the
                        // mapped id and no lookup is done. A positive Code that is not in
                        // objAccountMapping leaves iCodeId at -1.
                        if (lstSrcTransBody[i].Code > 0)
                        {
                            // objAccountMapping holds pairs of (source id in MappedMasterId,
                            // target id in CurrentMasterId). If a source id appears more than
                            // once, the first match wins. For example, source 57 mapped to target
                            // 12 gives iCodeId 12.
                            iCurrMastCodeIdArr = (from p in objMappingData.objAccountMapping
                                                  where p.MappedMasterId == lstSrcTransBody[i].Code
                                                  select p.CurrentMasterId).ToArray();
                            if (iCurrMastCodeIdArr != null && iCurrMastCodeIdArr.Count() > 0)
                            {
                                iCodeId = iCurrMastCodeIdArr[0];
                            }
                        }
                        else
                        {
                            iCodeId = 0;
                        }
                        // Book is resolved the same way as Code, through the same account mapping
                        // table.
                        if (lstSrcTransBody[i].Book > 0)
                        {
                            iCurrMastBookIdArr = (from p in objMappingData.objAccountMapping
                                                  where p.MappedMasterId == lstSrcTransBody[i].Book
                                                  select p.CurrentMasterId).ToArray();

                            if (iCurrMastBookIdArr != null && iCurrMastBookIdArr.Count() > 0)
                            {
                                iBookId = iCurrMastBookIdArr[0];
                            }
                        }
                        else
                        {
                            iBookId = 0;
                        }
                        // Both ids must be resolved, with 0 allowed for "none", before the line is
                        // copied. Otherwise the else branch fails the whole call with -3.
                        if (iCodeId > -1 && iBookId > -1)
                        {
                            // The line is deep-copied so the edits below do not change the
                            // caller's source line objects.
                            TransBody objTransBody = DeepCopy<TransBody>(lstSrcTransBody[i]);

                            #region [1 - in +> Stock Posting with Sales Info]

                            // Only lines with stock details carry a product and unit that need
                            // mapping. Lines without them skip this region and keep iProdId at -1,
                            // which is not checked again.
                            if (lstSrcTransBody[i].Sales != null)
                            {

                                int iSrcProdId = lstSrcTransBody[i].Sales.Product;
                                int[] iCurrMastProdIdArr = null;

                                // Product 0 maps to 0 and stays valid. A nonzero product must come
                                // from the mapping table, or, when online, from a match by code or
                                // a newly created master.
                                if (lstSrcTransBody[i].Sales.Product != 0)
                                {
                                    iCurrMastProdIdArr = (from p in objMappingData.objProductMapping
                                                          where p.MappedMasterId == iSrcProdId
                                                          select p.CurrentMasterId).ToArray();

                                    // If several mappings exist for the same source product, the
                                    // first one is used.
                                    if (iCurrMastProdIdArr.Count() > 0)
                                    {
                                        iProdId = iCurrMastProdIdArr[0];
                                    }
                                    else if (!bIsOffline)//Auto mapping
                                    {
                                        // The lookup fills in the Name and Tag (the product code)
                                        // of this pair, and CreateMaster then uses them.
                                        IdNamePair objSrcProductDetails = new IdNamePair() { ID = iSrcProdId };
                                        // A non-positive result, whether 0 for "no product with
                                        // that code" or -1 for an error, falls through to creating
                                        // the master in the target company.
                                        int iDesProdId = AutoMapProducts(iSrcCompanyId, iTargerCompanyId, ref objSrcProductDetails, ref objAutoMappingData);
                                        if (iDesProdId > 0)
                                        {
                                            iProdId = iDesProdId;
                                        }
                                        else
                                        {
                                            // CreateMaster returns -1 when the save throws. In
                                            // that case iProdId stays -1 and the check further
                                            // down fails the call with -3.
                                            iProdId = CreateMaster(iTargerCompanyId,
                                                                        MasterTypeId.Product,
                                                                        iLanguageId,
                                                                        iUserId,
                                                                        objSrcProductDetails.Tag.ToString(),
                                                                        objSrcProductDetails.Name,
                                                                        "",
                                                                        ref strErrorMessage
                                                                        );
                                            // The array may still be null if no product has been
                                            // auto-mapped yet in this call. It is replaced by an
                                            // empty array so ToList works.
                                            if (objAutoMappingData.objProductMapping == null)
                                            {
                                                objAutoMappingData.objProductMapping = new List<MasterMappingDetails>().ToArray();
                                            }
                                            // Arrays cannot grow, so the current pairs are copied
                                            // to a list, extended, and written back as a new
                                            // array.
                                            lstMasterMappingList = objAutoMappingData.objProductMapping.ToList();
                                            // The mapping is recorded only when CreateMaster
                                            // returned a valid id. A -1 fails the check below
                                            // with error -3.
                                            if (iProdId > 0)
                                            {
                                                lstMasterMappingList.Add(new MasterMappingDetails()
                                                {
                                                    CurrentMasterTypeId = Convert.ToInt32(MasterTypeId.Product),
                                                    CurrentMasterId = iProdId,
                                                    MappedMasterTypeId = Convert.ToInt32(MasterTypeId.Product),
                                                    MappedMasterId = iSrcProdId
                                                });
                                                objAutoMappingData.objProductMapping = lstMasterMappingList.ToArray();
                                            }
                                        }

                                    }
                                }
                                else
                                {
                                    // A line with product 0 keeps Product 0 in the copy and
                                    // continues to unit and quantity handling.
                                    iProdId = 0;
                                }

                                // At this point iProdId is -1 only when an offline lookup found
                                // nothing or when creating the master failed.
                                if (iProdId != -1)
                                {
                                    objTransBody.Sales.Product = iProdId;

                                    // A unit id of 0 or less is left as copied from the source,
                                    // with no mapping.
                                    int iSrcUnitId = lstSrcTransBody[i].Sales.Unit;
                                    if (iSrcUnitId > 0)
                                    {
                                        // Units are mapped through the tag mapping table, using
                                        // only entries whose current and mapped doc type ids are
                                        // both 11. FirstOrDefault gives 0 when no entry matches,
                                        // and the code below treats that as "unmapped".
                                        int iMapUnitId = objMappingData.objTagsMapping.Where(p =>
                                                                                             p.CurrDocTypeId == 11 &&
                                                                                             p.MapDocTypeId == 11 &&
                                                                                             p.MapDocId == iSrcUnitId
                                                                                             ).Select(p => p.CurrDocId).FirstOrDefault();
                                        if (iMapUnitId == 0)
                                        {
                                            // Offline runs skip matching and creation, so an
                                            // unmapped unit goes straight to the -9 failure below.
                                            if (!bIsOffline)//Auto mapping
                                            {
                                                IdNamePair objSrcUnitDetails = new IdNamePair() { ID = iSrcUnitId };
                                                int iDesUnitId = AutoMapUnits(iSrcCompanyId, iTargerCompanyId, ref objSrcUnitDetails, ref objAutoMappingData);
                                                if (iDesUnitId > 0)
                                                {
                                                    iMapUnitId = iDesUnitId;
                                                }
                                                else
                                                {
                                                    iMapUnitId = CreateMaster(iTargerCompanyId,
                                                                                MasterTypeId.Units,
                                                                                iLanguageId,
                                                                                iUserId,
                                                                                objSrcUnitDetails.Tag.ToString(),
                                                                                objSrcUnitDetails.Name,
                                                                                "",
                                                                                ref strErrorMessage
                                                                                );

                                                    if (objAutoMappingData.objUnitsMapping == null)
                                                    {
                                                        objAutoMappingData.objUnitsMapping = new List<MasterMappingDetails>().ToArray();
                                                    }
                                                    List<MasterMappingDetails> lstUnitMasterMappingList = objAutoMappingData.objUnitsMapping.ToList();
                                                    // As with products, a unit that fails to be created
                                                    // is not recorded in the auto-map list.
                                                    if (iMapUnitId > 0)
                                                    {
                                                        lstUnitMasterMappingList.Add(new MasterMappingDetails()
                                                        {
                                                            CurrentMasterTypeId = Convert.ToInt32(MasterTypeId.Units),
                                                            CurrentMasterId = iMapUnitId,
                                                            MappedMasterTypeId = Convert.ToInt32(MasterTypeId.Units),
                                                            MappedMasterId = objSrcUnitDetails.ID
                                                        });
                                                        objAutoMappingData.objUnitsMapping = lstUnitMasterMappingList.ToArray();
                                                    }
                                                }
                                            }
                                            // This test covers both offline runs and online
                                            // attempts where matching and creation both failed to
                                            // produce an id.
                                            if (iMapUnitId <= 0) //To cater offline 
                                            {
                                                iErrorNo = -9;
                                                FConvert.LogFile(m_strLogFileName, "Unit Mapping does not exist.");
                                                return false;

                                            }
                                        }
                                        // The mapped unit replaces the source unit. It is written
                                        // only after a positive id has been confirmed.
                                        objTransBody.Sales.Unit = iMapUnitId;
                                    }

                                    // The high byte of the target voucher type decides whether
                                    // quantities keep their sign. For example, 0x0C05 & 0xFF00 is
                                    // 0x0C00, so the signs are kept, while 0x0B02 gives 0x0B00 and
                                    // all three quantities are made positive.
                                    if ((iMapVoucherType & 0xFF00) != 0x0C00)
                                    {
                                        objTransBody.Sales.Quantity = Math.Abs(objTransBody.Sales.Quantity);
                                        objTransBody.Sales.AlternateQuantity = Math.Abs(objTransBody.Sales.AlternateQuantity);
                                        objTransBody.Sales.BaseQuantity = Math.Abs(objTransBody.Sales.BaseQuantity);
                                    }

                                }
                                else
                                {
                                    // iErrorNo -3 is shared with account-mapping failures and
                                    // unexpected exceptions, so the log line is what tells them
                                    // apart.
                                    iErrorNo = -3;
                                    bReturn = false;
                                    FConvert.LogFile(m_strLogFileName, "Product Mapping does not exist.");
                                    return bReturn;
                                }
                            }

                            #endregion

                            #region Billwise Mapping
                            // This target-company database handle is also used for the preference
                            // queries and the batch lookup further down this iteration.
                            Database db = DatabaseWrapper.GetDatabase(iTargerCompanyId, -1, false);
                            if (lstSrcTransBody[i].BillwiseData != null)
                            {

                                // The loop indexes objTransBody.BillwiseData with the source's k.
                                // This relies on the deep copy having the same number of bill
                                // entries as the source.
                                for (int k = 0; k < lstSrcTransBody[i].BillwiseData.Length; k++)
                                {

                                    BillAdjustment objAdjustment = new BillAdjustment();
                                    // The body id is cleared because the entry belongs to a line
                                    // that the target has not saved yet.
                                    objTransBody.BillwiseData[k].iBodyId = 0;

                                    // When a target voucher already exists, the reference is
                                    // copied from that voucher's bill entry at the same line index
                                    // i and bill index k. This assumes the target body lines line
                                    // up with the source lines.
                                    if (iTargetHeaderId > 0)
                                    {
                                        try
                                        {
                                            Transaction objTransaction = new Transaction();
                                            // The target voucher is reloaded once for each bill
                                            // entry, not once per line.
                                            objTransaction = new Focus.Transactions.BL.Transactions().LoadVoucherById(iMapVoucherType, iTargetHeaderId, LoadTransactionBy.VoucherId, iTargerCompanyId, 0, false, false, true);
                                            objTransBody.BillwiseData[k].iRef = objTransaction.BodyData[i].BillwiseData[k].iRef;

                                        }
                                        catch (Exception ex)
                                        {
                                            // A failed reload or an index out of range is only
                                            // logged. iRef then keeps the value copied from the
                                            // source line.
                                            FConvert.LogFile(m_strLogFileName, "Error Filling Billwise DAta.-->" + ex.Message);
                                        }
                                    }
                                    else
                                    {
                                        objTransBody.BillwiseData[k].iRef = 0;
                                    }

                                    // The reference type is reset to 0, and the bill entry is
                                    // pointed at the mapped account and book of this line.
                                    objTransBody.BillwiseData[k].iRefType = (byte)0;
                                    objTransBody.BillwiseData[k].iCode = iCodeId;
                                    objTransBody.BillwiseData[k].iAccount = iBookId;
                                    bool bMaintainInvoiceCurrency = false;
                                    int iDefaultCurrencyId = 0;
                                    int iActualCurrencyId = 0;
                                    string sqlMaintInvCurr = string.Format("select iValue  from cCore_PreferenceVal_{0} where iCategory={1} and iFieldId={2}", FConvert.GetYearId(iTargerCompanyId), 3, 12);
                                    bMaintainInvoiceCurrency = Convert.ToBoolean(db.ExecuteScalar(CommandType.Text, sqlMaintInvCurr));
                                    string sqlDefCurr = string.Empty;
                                    sqlDefCurr = string.Format("select iValue  from cCore_PreferenceVal_{0} where iCategory={1} and iFieldId={2}", FConvert.GetYearId(iTargerCompanyId), 4, 10);
                                    iDefaultCurrencyId = Convert.ToInt32(db.ExecuteScalar(CommandType.Text, sqlDefCurr));
                                    objTransBody.BillwiseData[k].MaintainInInviceCurrency = bMaintainInvoiceCurrency;
                                    // When invoice currency is kept, iActualCurrencyId is used as
                                    // declared above. Otherwise the target's default currency id
                                    // from the second preference is used.
                                    objTransBody.BillwiseData[k].iCurrencyId = (bMaintainInvoiceCurrency ? iActualCurrencyId : iDefaultCurrencyId);
                                    // Without a tag mapping table, the bill entry has no master
                                    // type or tag in the target.
                                    if ((objMappingData != null) && (objMappingData.objTagsMapping != null))
                                    {
                                        // The master type is translated by matching the source
                                        // type against MapDocTypeId. If no entry matches,
                                        // FirstOrDefault returns 0.
                                        objTransBody.BillwiseData[k].iMasterTypeId = objMappingData.objTagsMapping.
                                                Where(p => p.MapDocTypeId == lstSrcTransBody[i].BillwiseData[k].iMasterTypeId).
                                                Select(q => q.CurrDocTypeId).FirstOrDefault();

                                        // The tag needs both the source type and the source tag id
                                        // to match. Otherwise it also becomes 0.
                                        objTransBody.BillwiseData[k].iTag = objMappingData.objTagsMapping.
                                                Where(p => (p.MapDocTypeId == lstSrcTransBody[i].BillwiseData[k].iMasterTypeId
                                                && p.MapDocId == lstSrcTransBody[i].BillwiseData[k].iTag)).
                                                Select(q => q.CurrDocId).FirstOrDefault();
                                    }
                                    else
                                    {
                                        objTransBody.BillwiseData[k].iMasterTypeId = 0;
                                        objTransBody.BillwiseData[k].iTag = 0;
                                    }

                                }
                            }
                            #endregion
                            // decSrcAmtArr is read from the source line, not from the copy, and
                            // becomes the copy's Amounts below.
                            decimal[] decSrcAmtArr = lstSrcTransBody[i].Amounts;

                            // The copy gets the mapped account and book, a cleared body id,
                            // authorised status and no links, so it is saved in the target as a
                            // fresh line.
                            objTransBody.Code = iCodeId;
                            objTransBody.Book = iBookId;
                            objTransBody.BodyId = 0;
                            objTransBody.DueDate = lstSrcTransBody[i].DueDate;
                            objTransBody.AuthStatus = _AuthStatus.Auth;
                            objTransBody.Links = null;

                            // For non-sales vouchers, FillDbCrAcountsForPosting receives the ids,
                            // amounts, the copy and the output list by reference. Whatever amounts
                            // it leaves are stored as both Amounts and OriginalAmounts.
                            if (!FConvert.IsItSales(iSrcVoucherType))
                            {
                                FillDbCrAcountsForPosting(iSrcVoucherType, iMapVoucherType, ref iCodeId, ref iBookId, ref decSrcAmtArr, ref objTransBody, ref lstMapTransBody);
                                objTransBody.Amounts = decSrcAmtArr;
                                objTransBody.OriginalAmounts = decSrcAmtArr;
                            }
                            else
                            {
                                // For sales vouchers only the first two amounts are made positive.
                                // This requires the array to have at least two elements.
                                decSrcAmtArr[0] = Math.Abs(decSrcAmtArr[0]);
                                decSrcAmtArr[1] = Math.Abs(decSrcAmtArr[1]);
                                objTransBody.Amounts = decSrcAmtArr;
                            }

                            // The line is appended before the batch lookup below, which still
                            // changes it through the same reference.
                            lstMapTransBody.Add(objTransBody);
                            bReturn = true;
                            //To Avoid error while saving Additional Entry in case of Multiple Code and Account of Same Type
                            iCodeId = -1;
                            // Clearing the ids here means that the next line must resolve its own
                            // account, book and product again.
                            iBookId = -1;
                            iProdId = -1;

                            // The batch lookup runs only for stock lines whose source batch had a
                            // positive id. It uses the product that has already been mapped.
                            if ((objTransBody.Sales != null) && (objTransBody.Sales.BatchNo != null) && (objTransBody.Sales.BatchNo.BatchId > 0))
                            {
                                // This finds the highest batch id in the target year's batch table
                                // for the mapped product and the given batch number. isnull gives
                                // 0 when the target has no such batch.
                                string sql = string.Format(@"select  isnull(max(iBatchId),0) from tCore_Batch_{0}
                                    inner join tCore_Indta_{0} on tCore_Indta_{0}.iBodyId = tCore_Batch_{0}.iBodyId where iProduct = {1} and sBatchNo = @sBatchNo",
                                                               FConvert.GetYearId(iTargerCompanyId), objTransBody.Sales.Product);

                                DbCommand cmdBatch = db.GetSqlStringCommand(sql);
                                // The batch number is passed as a parameter, and a null number is
                                // sent as an empty string.
                                db.AddInParameter(cmdBatch, "@sBatchNo", DbType.String, objTransBody.Sales.BatchNo.BatchNo ?? string.Empty);
                                // The source batch id is replaced by the target's id, or by 0 when
                                // no matching batch exists.
                                long iBatchId = (long)db.ExecuteScalar(cmdBatch);
                                objTransBody.Sales.BatchNo.BatchId = iBatchId;
                            }
                        }
                        else
                        {
                            iErrorNo = -3;
                            bReturn = false;
                            FConvert.LogFile(m_strLogFileName, "Account Mapping does not exist.");
                            return bReturn;
                        }
                    }
                }

                // Reaching here means that every line was appended, or that the list was empty.
                return bReturn;
            }

            catch
            {
                // Any exception, including one from DeepCopy or the database calls, is reported as
                // -3. The auto-mapped pairs are still saved by the finally block.
                iErrorNo = -3;
                return false;
            }
            finally
            {
                //Saving the Auto Mapped Masters
                SaveAutoMapData(iTargerCompanyId, iSrcCompanyId, objAutoMappingData);
            }

        }

        /// <summary>
        /// Clones an object graph by serializing it to memory with BinaryFormatter and reading it
        /// back. T and every object it references must be marked serializable, or Serialize throws.
        /// </summary>
        public static T DeepCopy<T>(T other)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                formatter.Serialize(ms, other);
                // The stream is rewound so that Deserialize reads from the start of what was just
                // written.
                ms.Position = 0;
                return (T)formatter.Deserialize(ms);
            }
        }


        /// <summary>
        /// Rewrites the signs of a loaded transaction in place according to its voucher type.
        /// Amount sign is adjusted on every body line, and quantities only on sales lines that have
        /// stock details.
        /// </summary>
        private void FormTransactionObject(ref Transaction objLoadedTransaction)
        {
            bool bIsSales = FConvert.IsItSales(objLoadedTransaction.Header.VoucherType);
            bool bIsNegative = FConvert.IsItNegative(objLoadedTransaction.Header.VoucherType);
            bool bIsInwardVoucher = FConvert.IsItInwardVoucher(objLoadedTransaction.Header.VoucherType);
            for (int i = 0; i < objLoadedTransaction.BodyData.Length; i++)
            {
                // Negative voucher types negate amount index 0, and all others negate index 1. The
                // same index is changed in both OriginalAmounts and Amounts, so the two stay
                // consistent.
                if (bIsNegative)
                {
                    objLoadedTransaction.BodyData[i].OriginalAmounts[0] *= decimal.MinusOne;
                    objLoadedTransaction.BodyData[i].Amounts[0] *= decimal.MinusOne;
                }
                else
                {

                    objLoadedTransaction.BodyData[i].OriginalAmounts[1] *= decimal.MinusOne;
                    objLoadedTransaction.BodyData[i].Amounts[1] *= decimal.MinusOne;
                }
                if (bIsSales && objLoadedTransaction.BodyData[i].Sales != null)
                {
                    // For types whose high byte is 0x0B00, a negative quantity is first made
                    // positive. For example, an outward 0x0B03 line with quantity -5 becomes 5
                    // here and then -5 in the next block. An inward line with -5 ends at 5.
                    if (((objLoadedTransaction.Header.VoucherType & 0xFF00) == 0x0B00) && (objLoadedTransaction.BodyData[i].Sales.Quantity < decimal.Zero))
                    {

                        objLoadedTransaction.BodyData[i].Sales.Quantity *= decimal.MinusOne;
                        objLoadedTransaction.BodyData[i].Sales.AlternateQuantity *= decimal.MinusOne;

                    }
                    // Non-inward vouchers negate all three quantities. Inward ones keep the sign
                    // left by the step above.
                    if (!bIsInwardVoucher)
                    {
                        objLoadedTransaction.BodyData[i].Sales.Quantity *= decimal.MinusOne;
                        objLoadedTransaction.BodyData[i].Sales.AlternateQuantity *= decimal.MinusOne;
                        objLoadedTransaction.BodyData[i].Sales.BaseQuantity *= decimal.MinusOne;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the id of the saved master, -1 for Fail
        /// </summary>
        private int CreateMaster(int iCompanyId, MasterTypeId eMasterType, int iLangId, int iUserId, string strCode, string strName,
                                string strAlias, ref string strErrorMsg)
        {
            // Builds a minimal master record for the target company from the type, language, user,
            // code, name and alias, and saves it.
            try
            {
                HomeData.BL.AutoGenerationInfo objBLAutoGenerate = new HomeData.BL.AutoGenerationInfo(iCompanyId);
                Masters.BL.MasterGeneration objMasterGen = new Masters.BL.MasterGeneration(iCompanyId);
                Masters.DataStructs.MasterAPI objMasterAPI = new Masters.DataStructs.MasterAPI();

                objMasterAPI.MasterTypeId = Convert.ToInt32(eMasterType);
                objMasterAPI.LanguageId = iLangId;
                objMasterAPI.UserId = iUserId;

                objMasterAPI.Code = strCode;
                objMasterAPI.Name = strName;
                objMasterAPI.Alias = strAlias;

                // The result of SaveMaster is returned unchanged. Callers treat any value of 0 or
                // less as a failure.
                return objMasterGen.SaveMaster(objMasterAPI, ref strErrorMsg, iCompanyId, iUserId);
            }
            catch (Exception)
            {
                // Any exception while building or saving the master becomes -1. strErrorMsg holds
                // only what SaveMaster wrote before the failure.
                return -1;
            }
        }

        //return -1 if error occurs and also set iSrcProductDetails.Name if valid product found
        //return 0 if not mapped
        //if found, return mapped CompanyProdId
        private int AutoMapProducts(int iSrcCompanyId, int iTargetCompanyId, ref IdNamePair iSrcProductDetails, ref Mapping objAutoMappingData)
        {
            // Looks up the source product's name and code, then searches the target company for a
            // product with that code. A match is also added to objAutoMappingData.
            try
            {
                Database SrcDB = DatabaseWrapper.GetDatabase(iSrcCompanyId, -1, false);
                string strSrcDB = DatabaseWrapper.GetCompanyCode(iSrcCompanyId);
                // The source company's product table is addressed through its company code in the
                // database name, and the query reads the row for the given master id.
                string strQ = string.Format("select sName, sCode from Focus8{0}..mCore_Product where iMasterId= {1}", strSrcDB, iSrcProductDetails.ID);

                IDataReader idrSrc = SrcDB.ExecuteReader(System.Data.CommandType.Text, strQ);

                // If the reader returns several rows, the last row's name and code are kept. If it
                // returns none, Name and Tag are left as they came in.
                while (idrSrc.Read())
                {
                    iSrcProductDetails.Name = idrSrc["sName"].ToString();
                    iSrcProductDetails.Tag = idrSrc["sCode"]; //here tag holds code of product
                }
                idrSrc.Dispose();
                idrSrc.Close();

                Database TargetDB = DatabaseWrapper.GetDatabase(iTargetCompanyId, -1, false);
                // Matching is by code only, and rows with iStatus 5 are left out. The code is
                // passed as a parameter.
                strQ = "select iMasterId from mCore_Product where sCode = @sCode and iStatus!=5 ";
                DbCommand cmdTarget = TargetDB.GetSqlStringCommand(strQ);
                TargetDB.AddInParameter(cmdTarget, "@sCode", DbType.String, iSrcProductDetails.Tag.ToString());
                object oProdId = TargetDB.ExecuteScalar(cmdTarget);

                // ExecuteScalar returns null when no row matches. In that case nothing is added
                // and 0 is returned.
                if (oProdId != null)
                {
                    if (objAutoMappingData.objProductMapping == null)
                    {
                        objAutoMappingData.objProductMapping = new List<MasterMappingDetails>().ToArray();
                    }
                    List<MasterMappingDetails> lstMasterMappingList = objAutoMappingData.objProductMapping.ToList();
                    lstMasterMappingList.Add(new MasterMappingDetails()
                    {
                        CurrentMasterTypeId = Convert.ToInt32(MasterTypeId.Product),
                        CurrentMasterId = Convert.ToInt32(oProdId),
                        MappedMasterId = iSrcProductDetails.ID,
                        MappedMasterTypeId = Convert.ToInt32(MasterTypeId.Product)
                    });
                    objAutoMappingData.objProductMapping = lstMasterMappingList.ToArray();
                }

                // The caller receives the target product id, which it uses in place of the source
                // id, or 0 when no match exists.
                return (oProdId == null) ? 0 : Convert.ToInt32(oProdId);
            }
            catch (Exception)
            {
                // Any failure, in either database, returns -1. The caller then creates a new
                // product.
                return -1;
            }
        }

        //return -1 if error occurs and also set objSrcUnitDetails.Name if valid unit found
        //return 0 if not mapped
        //if found, return mapped CompanyUnitId
        private int AutoMapUnits(int iSrcCompanyId, int iTargetCompanyId, ref IdNamePair objSrcUnitDetails, ref Mapping objAutoMappingData)
        {
            // Works like AutoMapProducts for units: it reads the source unit's name and code, then
            // matches the code in the target company.
            try
            {
                Database SrcDB = DatabaseWrapper.GetDatabase(iSrcCompanyId, -1, false);
                string strSrcDB = DatabaseWrapper.GetCompanyCode(iSrcCompanyId);
                // If several rows are returned, the last one wins. If none are, Name and Tag are
                // unchanged, as for products.
                string strQ = string.Format("select sName, sCode from Focus8{0}..mCore_Units where iMasterId= {1}", strSrcDB, objSrcUnitDetails.ID);

                IDataReader idrSrc = SrcDB.ExecuteReader(System.Data.CommandType.Text, strQ);

                while (idrSrc.Read())
                {
                    objSrcUnitDetails.Name = idrSrc["sName"].ToString();
                    objSrcUnitDetails.Tag = idrSrc["sCode"]; //here tag holds code of unit
                }
                idrSrc.Dispose();
                idrSrc.Close();

                Database TargetDB = DatabaseWrapper.GetDatabase(iTargetCompanyId, -1, false);
                // Unlike the product lookup, this query has no iStatus filter. A unit with a
                // matching code is found whatever its status.
                strQ = "select iMasterId from mCore_Units where sCode = @sCode";
                DbCommand cmdTarget = TargetDB.GetSqlStringCommand(strQ);
                TargetDB.AddInParameter(cmdTarget, "@sCode", DbType.String, objSrcUnitDetails.Tag.ToString());
                object oUnitId = TargetDB.ExecuteScalar(cmdTarget);

                // Only a matched unit is recorded here. A newly created unit is recorded by
                // MappingAccProdDetails after CreateMaster.
                if (oUnitId != null)
                {
                    if (objAutoMappingData.objUnitsMapping == null)
                    {
                        objAutoMappingData.objUnitsMapping = new List<MasterMappingDetails>().ToArray();
                    }
                    List<MasterMappingDetails> lstMasterMappingList = objAutoMappingData.objUnitsMapping.ToList();
                    lstMasterMappingList.Add(new MasterMappingDetails()
                    {
                        CurrentMasterTypeId = Convert.ToInt32(MasterTypeId.Units),
                        CurrentMasterId = Convert.ToInt32(oUnitId),
                        MappedMasterTypeId = Convert.ToInt32(MasterTypeId.Units),
                        MappedMasterId = objSrcUnitDetails.ID
                    });
                    objAutoMappingData.objUnitsMapping = lstMasterMappingList.ToArray();
                }

                // 0 means no unit with that code exists in the target company, and the caller then
                // creates one.
                return (oUnitId == null) ? 0 : Convert.ToInt32(oUnitId);
            }

            catch (Exception)
            {
                // -1 on any failure. The caller treats it like 0 and creates the unit.
                return -1;
            }
        }

        /// <summary>
        /// Writes the collected product and unit pairs to the target company's mapping tables in
        /// one database transaction. It returns true unless an exception escapes. When there is
        /// nothing to save or no mapping row exists, it still returns true.
        /// </summary>
        private bool SaveAutoMapData(int iTargetCompanyId, int iSrcCompanyId, Mapping objAutoMapData)
        {
            try
            {
                // With no pairs of either kind, no database work is done.
                if ((objAutoMapData.objProductMapping != null && objAutoMapData.objProductMapping.Count() > 0) ||
                    (objAutoMapData.objUnitsMapping != null && objAutoMapData.objUnitsMapping.Count() > 0))
                {
                    Database db = DatabaseWrapper.GetDatabase(iTargetCompanyId, -1, false);
                    // The mapping header for the source company is looked up in the target
                    // company. The pairs are saved under its iMapId.
                    string sql = string.Format("select iMapId from mCore_Mapping where iMapCompanyId = {0}", iSrcCompanyId);
                    object iMapId = db.ExecuteScalar(CommandType.Text, sql);
                    // If no header row exists, the id stays 0 and the block below writes nothing.
                    int iMapCompanyId = iMapId != null ? Convert.ToInt32(iMapId) : 0;

                    DbCommand cmd = null;
                    DbConnection objSQLCon = null;
                    DbTransaction objSQLTrans = null;


                    objSQLCon = db.CreateConnection();
                    objSQLCon.Open();
                    try
                    {
                    // Both the product and the unit saves use this transaction, so they succeed or
                    // fail together.
                    objSQLTrans = objSQLCon.BeginTransaction(IsolationLevel.ReadCommitted);

                    var objDataSyncMapping = new DataSyncMapping();

                    Int32 iRetStatus = 0;
                    string strErrorMessage = string.Empty;

                    if (iMapCompanyId > 0)
                    {
                        //Product Mapping
                        if (objAutoMapData.objProductMapping != null && objAutoMapData.objProductMapping.Length > 0)
                        {
                            // SaveAccProdUnitMappingDetails reports failure through iRetStatus. A
                            // nonzero value rolls back the transaction.
                            objDataSyncMapping.SaveAccProdUnitMappingDetails(db, cmd, objSQLTrans, objAutoMapData.objProductMapping,
                                                                                                           ref iRetStatus, ref strErrorMessage, iMapCompanyId,
                                                                                                           MasterTypeId.Product);
                            if (iRetStatus != 0)
                            {
                                objSQLTrans.Rollback();
                                if (objSQLCon.State == ConnectionState.Open)
                                    objSQLCon.Close();
                            }
                        }
                        //Units Mapping

                        if (objAutoMapData.objUnitsMapping != null && objAutoMapData.objUnitsMapping.Length > 0)
                        {
                            // Units are saved with the same call under MasterTypeId.Units.
                            // iRetStatus is not reset, so it still holds the product save's result
                            // if the unit save leaves it untouched.
                            objDataSyncMapping.SaveAccProdUnitMappingDetails(db, cmd, objSQLTrans, objAutoMapData.objUnitsMapping,
                                                                                                           ref iRetStatus, ref strErrorMessage, iMapCompanyId,
                                                                                                           MasterTypeId.Units);

                            if (iRetStatus != 0)
                            {
                                objSQLTrans.Rollback();
                                if (objSQLCon.State == ConnectionState.Open)
                                    objSQLCon.Close();
                            }
                        }
                        // Commits both kinds of pairs together.
                        objSQLTrans.Commit();
                        if (objSQLCon.State == ConnectionState.Open)
                            objSQLCon.Close();
                    }
                    }
                    finally
                    {
                        // Once opened, the connection is closed here whether the saves commit,
                        // roll back or throw.
                        if (objSQLCon.State == ConnectionState.Open)
                            objSQLCon.Close();
                    }
                }
                // true covers both a completed save and the cases where nothing needed saving.
                return true;
            }
            catch (Exception)
            {
                // Any exception is turned into false. MappingAccProdDetails calls this from its
                // finally block and does not check the result.
                return false;
            }
        }
    }
}

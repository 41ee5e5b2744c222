/*
 * Builds one stock-transfer voucher from a quality-inspection split of a batch and hands it to the
 * transactions layer for posting. The method fills the header from the caller's user, date and
 * voucher type. It maps named document fields to field ids taken from that voucher type's
 * definitions. It then turns each split line into an outflow from the batch's store and, for
 * positive quantities, an inflow into that line's rejected or accepted store. Header and per-line
 * tags are routed onto every body line the same way in all four passes, and outflows are placed
 * before inflows in the body. Every exception inside the method is caught, so the caller sees only
 * the returned status object or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Focus.Common.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using System.Data;
using DravaTra.DataStructs;
using Focus.QC.DataStructs;

namespace DravaTra.BL
{
    /// <summary>
    /// Turns a quality-inspection split of one batch into a single stock-transfer voucher, which is
    /// posted through the transactions layer.
    /// </summary>
    public partial class QCIntigration
    {
        /// <summary>
        /// Returns the posting status, whether or not the voucher was posted. It returns null if
        /// anything throws before the post call returns, so callers must check for null before
        /// reading Posted. Body tag lists are matched to quantity lines by position.
        /// lstBodyFailedTags[i] belongs to the i-th rejected line and lstBodyTagsPassed[i] to the
        /// i-th accepted line, each counted after filtering. A non-null list therefore needs at
        /// least as many entries as there are lines of that kind.
        /// </summary>
        public Focus.Transactions.DataStructs.VoucherPostStatus PostVoucherToFocus8StockTransfer(QuantityBreakUpData objQuantityBreakUpData, BatchRMAData objBatchRMAData, int PostingVoucherType, bool bInvTag, int iDate,bool bMaintainInventoryInAlternateUnit,
             int iUserId, string strUser, int iLogId, int iCompanyId, List<FocusTags> lstHeaderTags,
             List<List<FocusTags>> lstBodyFailedTags, List<List<FocusTags>> lstBodyTagsPassed, List<IdNamePair> lstDocumentFieldsValues)
        {
            // Declared outside the try so the catch block can return it. It is assigned in one
            // place only, the post call near the end.
            Focus.Transactions.DataStructs.VoucherPostStatus objPostingStatus = null;
            // Passed by reference to the post call at the end. The header field loop also clears
            // it once for each document value.
            string sErrorMessage = "";
            // Receives the voucher number only when the post call reports success.
            string sDocumentNo = "";
            try
            {
                // Shared by the rejected and accepted outflow passes. Each iteration assigns it
                // from the current line before it is negated into the outflow quantity.
                decimal decPassedQuantity;
                string sSerialNo = string.Empty;  
                sSerialNo = "";

                // Serial numbers for the current outflow line. It starts empty, so if the first
                // rejected line has a null arrRMA, that line gets no serials.
                List<string> arrSerialNosList = new List<string>();
                // The posting object is created up front. The only setting made on it is the flag
                // written just before the post call.
                Focus.Transactions.BL.Transactions objTransactions = new Focus.Transactions.BL.Transactions();
                // The transaction is filled in three stages: the header, the optional HeaderExtra
                // document fields, and BodyData, which is assembled from the two body lists at the
                // end.
                Focus.Transactions.DataStructs.Transaction objTransaction = new Focus.Transactions.DataStructs.Transaction();
                // Despite its name, this list collects every outflow line, rejected and accepted
                // alike, each with a negative quantity out of the batch store.
                List<Focus.Transactions.DataStructs.TransBody> lstPassedTransBody = new List<Focus.Transactions.DataStructs.TransBody>();
                // Collects inflow lines with positive quantities, one for each split whose
                // quantity is above zero. Rejected inflows come before accepted ones.
                List<Focus.Transactions.DataStructs.TransBody> lstFailedTransBody = new List<Focus.Transactions.DataStructs.TransBody>();
                // A new instance is created for every body line, so no TransBody is shared between
                // lines.
                Focus.Transactions.DataStructs.TransBody objTransBody = null;

                objTransaction.Header = new Focus.Transactions.DataStructs.TransHeader();
                // CreatedDate and CreatedTime come from two separate reads of the clock, each
                // converted to its integer form by the Date and Time helpers.
                objTransaction.Header.CreatedByUser = strUser;
                objTransaction.Header.CreatedDate = Date.DateToInt(DateTime.Now);
                objTransaction.Header.CreatedTime = Time.TimeToInt(DateTime.Now);
                // The voucher date comes from the caller as an already converted integer,
                // independent of the creation stamp above.
                objTransaction.Header.Date = iDate;
                objTransaction.Header.DocNo = "";
                objTransaction.Header.EditingLocation = 0;
                // The same caller id and name are written as both creator and last modifier of the
                // new voucher.
                objTransaction.Header.EnteredBy = iUserId;
                objTransaction.Header.ModifiedBy = iUserId;
                objTransaction.Header.ModifiedByUser = strUser;
                objTransaction.Header.ModifiedDate = Date.DateToInt(DateTime.Now);
                objTransaction.Header.ModifiedDiffLoc = false;
                objTransaction.Header.ModifiedTime = Time.TimeToInt(DateTime.Now);
                objTransaction.Header.ProdOrderId = 0;
                // ProductionSize is the whole inspected quantity, not the quantity of any single
                // line.
                objTransaction.Header.ProductionSize = objQuantityBreakUpData.fQuantity; // qc batch quantity.
                // The voucher type chosen by the caller also selects the field definitions loaded
                // below.
                objTransaction.Header.VoucherType = PostingVoucherType;

                #region Header Document Fields

                // Scratch variable for every IdNamePair built in this method: header fields, tags
                // and body extras alike. Each use assigns a new instance before adding it to a
                // list.
                Focus.Common.DataStructs.IdNamePair objField = null;
                // Shared loop index. It is set here for the header section and later reused as the
                // split line index, which must line up with the positions in the body tag lists.
                int i = 0;
                // Later reused as the per-line tag list and then as the per-line extra field list.
                // Each time it is replaced by a new instance before use.
                List<Focus.Common.DataStructs.IdNamePair> lstHeaderExtra = new List<Focus.Common.DataStructs.IdNamePair>();
                // If the definitions come back null, the header loop throws and the method returns
                // null. A body extra mapping that throws instead fails silently inside its own
                // try.
                Focus.TranSettings.BL.VoucherWiz objVoucherWiz = new Focus.TranSettings.BL.VoucherWiz();
                // The voucher type's field definitions are used to turn field names into field
                // ids. This applies to header document fields and to each line's extra fields.
                Focus.TranSettings.DataStructs.VWVoucherFields[] arrFields = objVoucherWiz.GetDocFields(PostingVoucherType, iCompanyId, iLogId, 0);

                // Only entries with ID 1 count as header fields. A name with no matching voucher
                // field is dropped without any error. HeaderExtra stays unset when no values are
                // passed. If values are passed but none match, it becomes an empty array.
                if (lstDocumentFieldsValues != null && lstDocumentFieldsValues.Count() > 0)
                {
                    i = 0;
                    // Every value is checked against every field definition, so the work grows
                    // with values times fields. An entry whose ID is not 1 still walks the whole
                    // definition list without matching.
                    for (int iValuescount = 0; iValuescount < lstDocumentFieldsValues.Count; iValuescount++)
                    {
                        sErrorMessage = string.Empty;
                        i = 0;
                        for (int iFieldsCount = 0; iFieldsCount < arrFields.Length; iFieldsCount++)
                        {
                            // Example: the values {ID 1, Name F, Tag x} and {ID 2, Name F},
                            // against a definition named F with field id 12, yield one HeaderExtra
                            // entry with ID 12, Name F and Tag x. The ID 2 entry is ignored.
                            if (lstDocumentFieldsValues[iValuescount].ID == 1) // Header Fields
                            {
                                // Names are compared exactly, so case and spacing must match the
                                // voucher field definition.
                                if (lstDocumentFieldsValues[iValuescount].Name == arrFields[iFieldsCount].sFieldName)
                                {
                                    // A new pair is created for each match, so two header values
                                    // with the same name produce two HeaderExtra entries for the
                                    // same field id.
                                    objField = new Focus.Common.DataStructs.IdNamePair();
                                    // The incoming ID only marks the value as a header field. The
                                    // posted ID is replaced by the definition's field id.
                                    objField.ID = arrFields[iFieldsCount].iFieldId;
                                    objField.Name = arrFields[iFieldsCount].sFieldName;
                                    // Tag carries the value itself and is copied as given, with no
                                    // conversion to the field's type.
                                    objField.Tag = lstDocumentFieldsValues[iValuescount].Tag;
                                    lstHeaderExtra.Add(objField);
                                    // The first field with a matching name wins, so a duplicate
                                    // field name in the definitions never gets the value.
                                    break;
                                }
                            }
                        }
                    }
                    objTransaction.HeaderExtra = lstHeaderExtra.ToArray();
                }

                #endregion
                // Rejected lines produce two body lines each. The first takes the quantity out of
                // the batch's store. The second puts it into the line's own rejected store. For
                // example, if a batch of 100 splits into 30 rejected and 70 accepted, the voucher
                // holds -30 and -70 from the batch store, then +30 into the rejected store and +70
                // into the accepted store. The net change is 0.
                List<QuantityBreakUpQuantities> lstFailedQuntData = objQuantityBreakUpData.lstQuantityBreakUpQuantities.Where(p => p.bPassed == false).ToList();
                // Where keeps the source order, so index i counts rejected lines in the order they
                // appear in lstQuantityBreakUpQuantities. A null lstQuantityBreakUpQuantities
                // makes Where throw, and the method returns null.
                if (lstFailedQuntData != null && lstFailedQuntData.Count > 0)
                {
                    // Each iteration creates exactly one body line, so this loop adds as many
                    // outflow lines as there are rejected splits.
                    for (i = 0; i < lstFailedQuntData.Count; i++)
                    {
                        #region Fail Quantity pass QA 
                        // This local holds the rejected quantity here, despite its name.
                        decPassedQuantity = lstFailedQuntData[i].dQSplityQuantity;
                        // ToList makes a new list, so later changes to arrSerialNosList do not
                        // touch the split data.
                        if (lstFailedQuntData[i].arrRMA != null)
                        {
                            // The serial list is replaced for each rejected line, so each outflow
                            // carries only its own line's serials. A null arrRMA keeps the
                            // previous line's list.
                            arrSerialNosList = lstFailedQuntData[i].arrRMA.ToList();
                        }
                        // A new body line starts with every field at its default. The tag passes
                        // below fill only the fields whose tags are present.
                        objTransBody = new Focus.Transactions.DataStructs.TransBody();
                        // Starts the accumulator for this line's generic tags. Header and body
                        // tags both land here before it becomes Tags.
                        lstHeaderExtra = new List<Focus.Common.DataStructs.IdNamePair>();

                        // Header tags are applied first and body tags second. A body tag of the
                        // same kind overrides the header value, and both add to the same Tags
                        // array. Tags whose master type matches iFATag or iInvTag, or whose name
                        // is one of the three known names, go to dedicated fields. All other tags
                        // go into Tags, carrying their master type as the id.
                        if (lstHeaderTags != null)
                        {
                            // Header tags are applied again for each body line. FieldName is
                            // lowered here without a null check, so a header tag whose master type
                            // matches neither the FA nor the inventory tag id must have a name, or
                            // the method returns null.
                            for (int j = 0; j < lstHeaderTags.Count; j++)
                            {
                                // The FA and inventory tag master types come from the split data,
                                // not from the tag. A tag is routed by comparing its master type
                                // against them, FA first, so if both ids are equal the FA branch
                                // takes the tag.
                                if (lstHeaderTags[j].iMasterType == objQuantityBreakUpData.iFATag)
                                {                                        
                                    objTransBody.FATag = lstHeaderTags[j].FieldValue;
                                }
                                else if (lstHeaderTags[j].iMasterType == objQuantityBreakUpData.iInvTag)
                                {                                        
                                    objTransBody.InvTag = lstHeaderTags[j].FieldValue;
                                }
                                else if (lstHeaderTags[j].FieldName.ToLower() == "Work in progress".ToLower())
                                {                                        
                                    // Book, Code and DueDate take the tag value as given. Names
                                    // are compared after lowering both sides, so "WORK IN
                                    // PROGRESS" and "Work in progress" both set Book.
                                    objTransBody.Book = lstHeaderTags[j].FieldValue;
                                }
                                else if (lstHeaderTags[j].FieldName.ToLower() == "Stocks Account".ToLower())
                                {                                        
                                    objTransBody.Code = lstHeaderTags[j].FieldValue;
                                }
                                else if (lstHeaderTags[j].FieldName.ToLower() == "Due Date".ToLower())
                                {                                       
                                    // Only these three names are recognised. Any other name, even
                                    // a close spelling, falls through to the generic tag list.
                                    objTransBody.DueDate = lstHeaderTags[j].FieldValue;
                                }
                                else
                                {
                                    // Generic tags keep only the master type and the value. No
                                    // Name is set, unlike document fields, which carry the
                                    // definition name.
                                    objField = new Focus.Common.DataStructs.IdNamePair();
                                    objField.ID = lstHeaderTags[j].iMasterType;
                                    objField.Tag = lstHeaderTags[j].FieldValue;
                                    // Unrouted header tags are added in list order, before any
                                    // body tags of the same line.
                                    lstHeaderExtra.Add(objField);
                                }
                            }
                        }
                        // If this list is non-empty, it must hold an entry for every rejected
                        // line. A shorter list throws at index i.
                        if (lstBodyFailedTags != null && lstBodyFailedTags.Count > 0)
                        {
                            // Inner lists are used as given, so a null inner list at position i
                            // throws and the method returns null. Here FieldName is checked for
                            // null before lowering, so a nameless rejected tag falls through to
                            // the generic Tags list.
                            for (int k = 0; k < lstBodyFailedTags[i].Count; k++)
                            {
                                // Body entries are applied in order, so among several body tags
                                // routed to the same dedicated field, the last one wins.
                                if (lstBodyFailedTags[i][k].iMasterType == objQuantityBreakUpData.iFATag)
                                {                                        
                                    objTransBody.FATag = lstBodyFailedTags[i][k].FieldValue;
                                }
                                else if (lstBodyFailedTags[i][k].iMasterType == objQuantityBreakUpData.iInvTag)
                                {                                        
                                    objTransBody.InvTag = lstBodyFailedTags[i][k].FieldValue;
                                }
                                else if (lstBodyFailedTags[i][k].FieldName != null && lstBodyFailedTags[i][k].FieldName.ToLower() == "Work in progress".ToLower())
                                {                                        
                                    objTransBody.Book = lstBodyFailedTags[i][k].FieldValue;
                                }
                                else if (lstBodyFailedTags[i][k].FieldName != null && lstBodyFailedTags[i][k].FieldName.ToLower() == "Stocks Account".ToLower())
                                {                                        
                                    objTransBody.Code = lstBodyFailedTags[i][k].FieldValue;
                                }
                                else if (lstBodyFailedTags[i][k].FieldName != null && lstBodyFailedTags[i][k].FieldName.ToLower() == "Due Date".ToLower())
                                {                                       
                                    objTransBody.DueDate = lstBodyFailedTags[i][k].FieldValue;
                                }
                                else
                                {
                                    objField = new Focus.Common.DataStructs.IdNamePair();
                                    objField.ID = lstBodyFailedTags[i][k].iMasterType;
                                    objField.Tag = lstBodyFailedTags[i][k].FieldValue;
                                    // Example: a header tag {type 5, value 10} and a body tag
                                    // {type 5, value 11}, neither routed, both end up in Tags as
                                    // two entries, 5 with 10 and then 5 with 11. Only the
                                    // dedicated fields are overwritten.
                                    lstHeaderExtra.Add(objField);
                                }
                            }
                        }
                        // This list is reused for the body extra fields below, so Tags must be
                        // captured into an array here first.
                        objTransBody.Tags = lstHeaderExtra.ToArray();

                        #region Body Extra
                        // If an extra field fails to map, the exception is swallowed. The line is
                        // still posted, with BodyExtra unset.
                        try
                        {
                            // The accumulator is replaced by a new list inside the try, so tag
                            // entries already captured into Tags cannot leak into BodyExtra.
                            lstHeaderExtra = new List<Focus.Common.DataStructs.IdNamePair>();
                            // A line with no extra fields leaves BodyExtra at its default, not an
                            // empty array.
                            if (lstFailedQuntData[i].lstBodyExtraFields != null && lstFailedQuntData[i].lstBodyExtraFields.Count > 0)
                            {
                                // Extra field names are matched exactly against the same
                                // definitions as header fields, but without the ID 1 filter used
                                // there.
                                for (int iBodyExtraCount = 0; iBodyExtraCount < lstFailedQuntData[i].lstBodyExtraFields.Count; iBodyExtraCount++)
                                {
                                    for (int iFieldsCount = 0; iFieldsCount < arrFields.Length; iFieldsCount++)
                                    {
                                        if (lstFailedQuntData[i].lstBodyExtraFields[iBodyExtraCount].Name == arrFields[iFieldsCount].sFieldName)
                                        {
                                            objField = new Focus.Common.DataStructs.IdNamePair();
                                            objField.ID = arrFields[iFieldsCount].iFieldId;
                                            objField.Name = arrFields[iFieldsCount].sFieldName;
                                            objField.Tag = lstFailedQuntData[i].lstBodyExtraFields[iBodyExtraCount].Tag;
                                            lstHeaderExtra.Add(objField);
                                            break;
                                        }
                                    }
                                }
                                // Assigned only after all fields are matched, so an exception
                                // midway leaves BodyExtra unset rather than partly filled. Names
                                // with no matching definition are dropped.
                                objTransBody.BodyExtra = lstHeaderExtra.ToArray();
                            }
                        }
                        catch (Exception)
                        { }
                        #endregion

                        // This overrides any inventory tag taken from the tags above. The outflow
                        // always comes from the inspected batch's store.
                        objTransBody.InvTag = objBatchRMAData.iInvTag;
                        // Sales holds the line's quantity, product, rate, unit, batch and serials.
                        // A new instance for each line keeps outflow and inflow data apart.
                        objTransBody.Sales = new Focus.Transactions.DataStructs.TransSales();
                        objTransBody.Sales.Unit = 0;
                        // The quantity is negative because stock leaves the batch store. This
                        // outflow is added even when the split quantity is zero or negative. Only
                        // the matching inflow below skips such lines.
                        objTransBody.Sales.Quantity = -Convert.ToDecimal(decPassedQuantity);
                        // Every body line uses the single product, unit and average rate of the
                        // inspected quantity. Only store, quantity, tags, batch sign and serials
                        // differ between lines.
                        objTransBody.Sales.Product = objQuantityBreakUpData.iProductId;
                        // The double-to-decimal cast throws on NaN, infinity or values out of
                        // decimal range. The outer catch then returns null.
                        objTransBody.Sales.OrigRate = (decimal)objQuantityBreakUpData.dAverageRate;
                        objTransBody.Sales.Unit = objQuantityBreakUpData.iUnitId;
                        // Batch data is attached only when inventory is tracked by tag. The batch
                        // quantity carries the same sign as the line quantity.
                        if (bInvTag == true)
                        {
                            // Example: batch B with id 4, batch store 9 and a rejected split of 30
                            // gives BatchNo.Qty -30, BatchId 4 and InvTagId 9. The inflow for the
                            // same split carries Qty +30 with BatchId 4 and InvTagId 9, while its
                            // line InvTag is the rejected store.
                            objTransBody.Sales.BatchNo = new Focus.Transactions.DataStructs.BatchData();
                            objTransBody.Sales.BatchNo.BatchNo = objBatchRMAData.sBatchNo;
                            objTransBody.Sales.BatchNo.Qty = -Convert.ToDecimal(decPassedQuantity);
                            objTransBody.Sales.BatchNo.BatchId = objBatchRMAData.iBatchId;
                            objTransBody.Sales.BatchNo.InvTagId = objBatchRMAData.iInvTag;
                            objTransBody.Sales.BatchNo.BatchRate = (decimal)objQuantityBreakUpData.dAverageRate;
                            // Expiry and manufacture dates are left as default Gregorian dates.
                            // They are not copied from the batch.
                            objTransBody.Sales.BatchNo.ExpDate = new Date(CalendarType.EN);
                            objTransBody.Sales.BatchNo.MfgDate = new Date(CalendarType.EN);
                            // Value1 and Value2 are posted as zero on every batch line.
                            objTransBody.Sales.BatchNo.Value1 = 0;
                            objTransBody.Sales.BatchNo.Value2 = 0;
                        }
                        else
                        {                                
                        }                            
                        // With bRMA false no serials are posted on any line, whatever arrRMA
                        // holds.
                        if (objQuantityBreakUpData.bRMA == true && arrSerialNosList.Count > 0)
                        {
                            objTransBody.Sales.RMANos = arrSerialNosList.ToArray();
                        }
                        // Rejected outflows go into the same list as accepted outflows, so every
                        // outflow is posted ahead of every inflow.
                        lstPassedTransBody.Add(objTransBody);
                        #endregion // Fail Quantity pass QA
                    }

                    // This is the second pass over the same rejected lines. The index i matches
                    // the first pass, so the body tags and extra fields line up with the same
                    // quantity line.
                    for (i = 0; i < lstFailedQuntData.Count; i++)
                    {
                        #region Fail Quantity Fail QA
                        // Lines with a zero or negative quantity get no inflow line.
                        if (lstFailedQuntData[i].dQSplityQuantity <= 0)
                            continue;
                            // Inflow lines are built from scratch rather than copied from the
                            // outflow line, so header and body tags are applied a second time.
                            objTransBody = new Focus.Transactions.DataStructs.TransBody();
                            lstHeaderExtra = new List<Focus.Common.DataStructs.IdNamePair>();
                            // Header tags are applied to inflows exactly as to outflows, including
                            // the need for a name on unrouted tags.
                            if (lstHeaderTags != null)
                            {
                                for (int j = 0; j < lstHeaderTags.Count; j++)
                                {
                                    if (lstHeaderTags[j].iMasterType == objQuantityBreakUpData.iFATag)
                                    {
                                        objTransBody.FATag = lstHeaderTags[j].FieldValue;
                                    }
                                    else if (lstHeaderTags[j].iMasterType == objQuantityBreakUpData.iInvTag)
                                    {
                                        objTransBody.InvTag = lstHeaderTags[j].FieldValue;
                                    }
                                    else if (lstHeaderTags[j].FieldName.ToLower() == "Work in progress".ToLower())
                                    {
                                        objTransBody.Book = lstHeaderTags[j].FieldValue;
                                    }
                                    else if (lstHeaderTags[j].FieldName.ToLower() == "Stocks Account".ToLower())
                                    {
                                        objTransBody.Code = lstHeaderTags[j].FieldValue;
                                    }
                                    else if (lstHeaderTags[j].FieldName.ToLower() == "Due Date".ToLower())
                                    {
                                        objTransBody.DueDate = lstHeaderTags[j].FieldValue;
                                    }
                                    else
                                    {
                                        objField = new Focus.Common.DataStructs.IdNamePair();
                                        objField.ID = lstHeaderTags[j].iMasterType;
                                        objField.Tag = lstHeaderTags[j].FieldValue;
                                        lstHeaderExtra.Add(objField);
                                    }
                                }
                            }
                            // The same rejected tag entry i is used again, so values such as Book
                            // or Code match on the outflow and inflow of one split. InvTag
                            // differs, because it is replaced further down.
                            if (lstBodyFailedTags != null && lstBodyFailedTags.Count > 0)
                            {
                                for (int k = 0; k < lstBodyFailedTags[i].Count; k++)
                                {
                                    if (lstBodyFailedTags[i][k].iMasterType == objQuantityBreakUpData.iFATag)
                                    {
                                        objTransBody.FATag = lstBodyFailedTags[i][k].FieldValue;
                                    }
                                    else if (lstBodyFailedTags[i][k].iMasterType == objQuantityBreakUpData.iInvTag)
                                    {
                                        objTransBody.InvTag = lstBodyFailedTags[i][k].FieldValue;
                                    }
                                    else if (lstBodyFailedTags[i][k].FieldName != null && lstBodyFailedTags[i][k].FieldName.ToLower() == "Work in progress".ToLower())
                                    {
                                        objTransBody.Book = lstBodyFailedTags[i][k].FieldValue;
                                    }
                                    else if (lstBodyFailedTags[i][k].FieldName != null && lstBodyFailedTags[i][k].FieldName.ToLower() == "Stocks Account".ToLower())
                                    {
                                        objTransBody.Code = lstBodyFailedTags[i][k].FieldValue;
                                    }
                                    else if (lstBodyFailedTags[i][k].FieldName != null && lstBodyFailedTags[i][k].FieldName.ToLower() == "Due Date".ToLower())
                                    {
                                        objTransBody.DueDate = lstBodyFailedTags[i][k].FieldValue;
                                    }
                                    else
                                    {
                                        objField = new Focus.Common.DataStructs.IdNamePair();
                                        objField.ID = lstBodyFailedTags[i][k].iMasterType;
                                        objField.Tag = lstBodyFailedTags[i][k].FieldValue;
                                        lstHeaderExtra.Add(objField);
                                    }
                                }
                            }
                            objTransBody.Tags = lstHeaderExtra.ToArray();

                            #region Body Extra
                            // As on the outflow line, a failure while mapping extra fields leaves
                            // BodyExtra unset without stopping the post.
                            try
                            {
                                lstHeaderExtra = new List<Focus.Common.DataStructs.IdNamePair>();
                                if (lstFailedQuntData[i].lstBodyExtraFields != null && lstFailedQuntData[i].lstBodyExtraFields.Count > 0)
                                {
                                    for (int iBodyExtraCount = 0; iBodyExtraCount < lstFailedQuntData[i].lstBodyExtraFields.Count; iBodyExtraCount++)
                                    {
                                        for (int iFieldsCount = 0; iFieldsCount < arrFields.Length; iFieldsCount++)
                                        {
                                            if (lstFailedQuntData[i].lstBodyExtraFields[iBodyExtraCount].Name == arrFields[iFieldsCount].sFieldName)
                                            {
                                                objField = new Focus.Common.DataStructs.IdNamePair()
                                                {
                                                    ID = arrFields[iFieldsCount].iFieldId,
                                                    Name = arrFields[iFieldsCount].sFieldName,
                                                    Tag = lstFailedQuntData[i].lstBodyExtraFields[iBodyExtraCount].Tag
                                                };
                                                lstHeaderExtra.Add(objField);
                                                break;
                                            }
                                        }
                                    }
                                    objTransBody.BodyExtra = lstHeaderExtra.ToArray();
                                }
                            }
                            catch (Exception)
                            { }
                            #endregion

                            // Rejected stock is received into the store chosen for this line, not
                            // the batch store.
                            objTransBody.InvTag = lstFailedQuntData[i].iFailedWarehouse; 
                            // Rate, product and unit match the outflow line, so the two lines of a
                            // split differ in store, sign and serials.
                            objTransBody.Sales = new Focus.Transactions.DataStructs.TransSales();
                            objTransBody.Sales.Unit = 0;
                            // The quantity is positive, mirroring the outflow line for the same
                            // split.
                            objTransBody.Sales.Quantity = Convert.ToDecimal(lstFailedQuntData[i].dQSplityQuantity);
                            objTransBody.Sales.Product = objQuantityBreakUpData.iProductId;
                            objTransBody.Sales.OrigRate = (decimal)objQuantityBreakUpData.dAverageRate;
                            objTransBody.Sales.Unit = objQuantityBreakUpData.iUnitId;
                            if (bInvTag == true)
                            {
                                objTransBody.Sales.BatchNo = new Focus.Transactions.DataStructs.BatchData();
                                objTransBody.Sales.BatchNo.BatchNo = objBatchRMAData.sBatchNo;
                                // BatchNo.Qty takes the split quantity directly and is positive,
                                // like the line quantity.
                                objTransBody.Sales.BatchNo.Qty = lstFailedQuntData[i].dQSplityQuantity;
                                objTransBody.Sales.BatchNo.BatchId = objBatchRMAData.iBatchId;
                                objTransBody.Sales.BatchNo.InvTagId = objBatchRMAData.iInvTag;
                                objTransBody.Sales.BatchNo.BatchRate = (decimal)objQuantityBreakUpData.dAverageRate;
                                objTransBody.Sales.BatchNo.ExpDate = new Date(CalendarType.EN);
                                objTransBody.Sales.BatchNo.MfgDate = new Date(CalendarType.EN);
                                objTransBody.Sales.BatchNo.Value1 = 0;
                                objTransBody.Sales.BatchNo.Value2 = 0;
                            }
                            sSerialNo = "";

                            // This condition tests the list left from the rejected outflow pass,
                            // but the serials posted are this line's own arrRMA.
                            if (objQuantityBreakUpData.bRMA == true && arrSerialNosList.Count > 0)
                            {
                                objTransBody.Sales.RMANos = lstFailedQuntData[i].arrRMA;
                            }

                            // Rejected inflows are appended in rejected order. Accepted inflows
                            // are appended after this loop finishes.
                            lstFailedTransBody.Add(objTransBody);
                            #endregion Fail Quantity Fail QA
                    }
                }
                // The quantity and serial list are reset so that values from the rejected lines do
                // not carry into the accepted lines.
                decPassedQuantity = new decimal();
                arrSerialNosList = new List<string>();
                // Accepted lines follow the same two-pass pattern: an outflow from the batch store
                // first, then an inflow into the accepted store.
                List<QuantityBreakUpQuantities> lstPassedQntData = objQuantityBreakUpData.lstQuantityBreakUpQuantities.Where(p => p.bPassed == true).ToList();

                // Accepted splits keep their source order. When lstBodyTagsPassed is not null,
                // their count sets how many entries it needs.
                if (lstPassedQntData != null && lstPassedQntData.Count > 0)
                {
                    // Each accepted split yields one outflow line, whatever its quantity.
                    for (i = 0; i < lstPassedQntData.Count; i++)
                    {
                        #region Passed Quantity
                        decPassedQuantity = lstPassedQntData[i].dQSplityQuantity;
                        // Unlike the rejected pass, the list is recreated before arrRMA is
                        // checked, so an accepted line with a null arrRMA carries no serials.
                        arrSerialNosList = new List<string>();
                        if (lstPassedQntData[i].arrRMA != null)
                        {
                            // The serial list is rebuilt for each accepted line, so each
                            // outflow carries only its own line's serials.
                            arrSerialNosList.AddRange(lstPassedQntData[i].arrRMA);
                        }

                        objTransBody = new Focus.Transactions.DataStructs.TransBody();
                        lstHeaderExtra = new List<Focus.Common.DataStructs.IdNamePair>();
                        // Header tags follow the same routing as for rejected lines. Only the
                        // source of the body tags differs.
                        if (lstHeaderTags != null)
                        {
                            for (int j = 0; j < lstHeaderTags.Count; j++)
                            {
                                if (lstHeaderTags[j].iMasterType == objQuantityBreakUpData.iFATag)
                                {
                                    objTransBody.FATag = lstHeaderTags[j].FieldValue;
                                }
                                else if (lstHeaderTags[j].iMasterType == objQuantityBreakUpData.iInvTag)
                                {
                                    objTransBody.InvTag = lstHeaderTags[j].FieldValue;
                                }
                                else if (lstHeaderTags[j].FieldName.ToLower() == "Work in progress".ToLower())
                                {
                                    objTransBody.Book = lstHeaderTags[j].FieldValue;
                                }
                                else if (lstHeaderTags[j].FieldName.ToLower() == "Stocks Account".ToLower())
                                {
                                    objTransBody.Code = lstHeaderTags[j].FieldValue;
                                }
                                else if (lstHeaderTags[j].FieldName.ToLower() == "Due Date".ToLower())
                                {
                                    objTransBody.DueDate = lstHeaderTags[j].FieldValue;
                                }
                                else
                                {
                                    objField = new Focus.Common.DataStructs.IdNamePair();
                                    objField.ID = lstHeaderTags[j].iMasterType;
                                    objField.Tag = lstHeaderTags[j].FieldValue;
                                    lstHeaderExtra.Add(objField);
                                }
                            }
                        }
                        // Unlike the rejected tag list, an empty non-null list still gets indexed
                        // here, so it must match the accepted lines one for one. Body tag names
                        // here also need a non-null FieldName.
                        if (lstBodyTagsPassed != null)
                        {
                            // Example: with three accepted splits and lstBodyTagsPassed holding
                            // two lists, the third split reaches index 2 and throws, so the method
                            // returns null before posting.
                            for (int k = 0; k < lstBodyTagsPassed[i].Count; k++)
                            {
                                if (lstBodyTagsPassed[i][k].iMasterType == objQuantityBreakUpData.iFATag)
                                {
                                    objTransBody.FATag = lstBodyTagsPassed[i][k].FieldValue;
                                }
                                else if (lstBodyTagsPassed[i][k].iMasterType == objQuantityBreakUpData.iInvTag)
                                {
                                    objTransBody.InvTag = lstBodyTagsPassed[i][k].FieldValue;
                                }
                                else if (lstBodyTagsPassed[i][k].FieldName.ToLower() == "Work in progress".ToLower())
                                {
                                    objTransBody.Book = lstBodyTagsPassed[i][k].FieldValue;
                                }
                                else if (lstBodyTagsPassed[i][k].FieldName.ToLower() == "Stocks Account".ToLower())
                                {
                                    objTransBody.Code = lstBodyTagsPassed[i][k].FieldValue;
                                }
                                else if (lstBodyTagsPassed[i][k].FieldName.ToLower() == "Due Date".ToLower())
                                {
                                    objTransBody.DueDate = lstBodyTagsPassed[i][k].FieldValue;
                                }
                                else
                                {
                                    objField = new Focus.Common.DataStructs.IdNamePair();
                                    objField.ID = lstBodyTagsPassed[i][k].iMasterType;
                                    objField.Tag = lstBodyTagsPassed[i][k].FieldValue;
                                    lstHeaderExtra.Add(objField);
                                }
                            }
                        }
                        objTransBody.Tags = lstHeaderExtra.ToArray();

                        #region Body Extra
                        try
                        {
                            lstHeaderExtra = new List<Focus.Common.DataStructs.IdNamePair>();
                            // An accepted line's extra fields are resolved against the same
                            // definitions, with exact, case-sensitive names.
                            if (lstPassedQntData[i].lstBodyExtraFields != null && lstPassedQntData[i].lstBodyExtraFields.Count > 0)
                            {
                                for (int iBodyExtraCount = 0; iBodyExtraCount < lstPassedQntData[i].lstBodyExtraFields.Count; iBodyExtraCount++)
                                {
                                    for (int iFieldsCount = 0; iFieldsCount < arrFields.Length; iFieldsCount++)
                                    {
                                        if (lstPassedQntData[i].lstBodyExtraFields[iBodyExtraCount].Name == arrFields[iFieldsCount].sFieldName)
                                        {
                                            objField = new Focus.Common.DataStructs.IdNamePair();
                                            objField.ID = arrFields[iFieldsCount].iFieldId;
                                            objField.Name = arrFields[iFieldsCount].sFieldName;
                                            objField.Tag = lstPassedQntData[i].lstBodyExtraFields[iBodyExtraCount].Tag;
                                            lstHeaderExtra.Add(objField);
                                            break;
                                        }
                                    }
                                }
                                objTransBody.BodyExtra = lstHeaderExtra.ToArray();
                            }
                        }
                        catch (Exception)
                        { }
                        #endregion

                        // As with rejected lines, the outflow always comes from the batch store,
                        // whatever inventory tag the tags supplied.
                        objTransBody.InvTag = objBatchRMAData.iInvTag;
                        objTransBody.Sales = new Focus.Transactions.DataStructs.TransSales();
                        objTransBody.Sales.Unit = 0;
                        // The quantity is negative because stock leaves the batch store. It is not
                        // filtered for zero or negative splits.
                        objTransBody.Sales.Quantity = -Convert.ToDecimal(decPassedQuantity);
                        objTransBody.Sales.Product = objQuantityBreakUpData.iProductId;
                        objTransBody.Sales.OrigRate = (decimal)objQuantityBreakUpData.dAverageRate;
                        objTransBody.Sales.Unit = objQuantityBreakUpData.iUnitId;
                        // Batch data on accepted outflows mirrors rejected outflows: the batch's
                        // own id, store and a negative quantity.
                        if (bInvTag == true)
                        {
                            objTransBody.Sales.BatchNo = new Focus.Transactions.DataStructs.BatchData();
                            objTransBody.Sales.BatchNo.BatchNo = objBatchRMAData.sBatchNo;
                            objTransBody.Sales.BatchNo.Qty = -Convert.ToDecimal(decPassedQuantity);
                            objTransBody.Sales.BatchNo.BatchId = objBatchRMAData.iBatchId;
                            objTransBody.Sales.BatchNo.InvTagId = objBatchRMAData.iInvTag;
                            objTransBody.Sales.BatchNo.BatchRate = (decimal)objQuantityBreakUpData.dAverageRate;
                            objTransBody.Sales.BatchNo.ExpDate = new Date(CalendarType.EN);
                            objTransBody.Sales.BatchNo.MfgDate = new Date(CalendarType.EN);
                            objTransBody.Sales.BatchNo.Value1 = 0;
                            objTransBody.Sales.BatchNo.Value2 = 0;
                        }
                        else
                        {
                        }
                        if (objQuantityBreakUpData.bRMA == true && arrSerialNosList.Count > 0)
                        {
                            objTransBody.Sales.RMANos = arrSerialNosList.ToArray();
                        }
                        // Accepted outflows follow all rejected outflows in the same list.
                        lstPassedTransBody.Add(objTransBody);
                        #endregion Passed Quantity
                    }

                    // This pass reuses the same filtered list, so the tag and extra-field
                    // positions match the outflow pass.
                    for (i = 0; i < lstPassedQntData.Count; i++)
                    {
                        #region Passed Quantity
                        // Example: an accepted split of 0 still produced an outflow line of 0
                        // above but gets no inflow here. The body then has one more outflow than
                        // inflows.
                        if (lstPassedQntData[i].dQSplityQuantity <= 0)
                            continue;
                            // Accepted inflows start from an empty body line, just like rejected
                            // inflows.
                            objTransBody = new Focus.Transactions.DataStructs.TransBody();
                            lstHeaderExtra = new List<Focus.Common.DataStructs.IdNamePair>();
                            if (lstHeaderTags != null)
                            {
                                for (int j = 0; j < lstHeaderTags.Count; j++)
                                {
                                    if (lstHeaderTags[j].iMasterType == objQuantityBreakUpData.iFATag)
                                    {
                                        objTransBody.FATag = lstHeaderTags[j].FieldValue;
                                    }
                                    else if (lstHeaderTags[j].iMasterType == objQuantityBreakUpData.iInvTag)
                                    {
                                        objTransBody.InvTag = lstHeaderTags[j].FieldValue;
                                    }
                                    else if (lstHeaderTags[j].FieldName.ToLower() == "Work in progress".ToLower())
                                    {
                                        objTransBody.Book = lstHeaderTags[j].FieldValue;
                                    }
                                    else if (lstHeaderTags[j].FieldName.ToLower() == "Stocks Account".ToLower())
                                    {
                                        objTransBody.Code = lstHeaderTags[j].FieldValue;
                                    }
                                    else if (lstHeaderTags[j].FieldName.ToLower() == "Due Date".ToLower())
                                    {
                                        objTransBody.DueDate = lstHeaderTags[j].FieldValue;
                                    }
                                    else
                                    {
                                        objField = new Focus.Common.DataStructs.IdNamePair();
                                        objField.ID = lstHeaderTags[j].iMasterType;
                                        objField.Tag = lstHeaderTags[j].FieldValue;
                                        lstHeaderExtra.Add(objField);
                                    }
                                }
                            }
                            // Entry i of lstBodyTagsPassed is applied to both the outflow and the
                            // inflow of accepted split i.
                            if (lstBodyTagsPassed != null)
                            {
                                for (int k = 0; k < lstBodyTagsPassed[i].Count; k++)
                                {
                                    if (lstBodyTagsPassed[i][k].iMasterType == objQuantityBreakUpData.iFATag)
                                    {
                                        objTransBody.FATag = lstBodyTagsPassed[i][k].FieldValue;
                                    }
                                    else if (lstBodyTagsPassed[i][k].iMasterType == objQuantityBreakUpData.iInvTag)
                                    {
                                        objTransBody.InvTag = lstBodyTagsPassed[i][k].FieldValue;
                                    }
                                    else if (lstBodyTagsPassed[i][k].FieldName.ToLower() == "Work in progress".ToLower())
                                    {
                                        objTransBody.Book = lstBodyTagsPassed[i][k].FieldValue;
                                    }
                                    else if (lstBodyTagsPassed[i][k].FieldName.ToLower() == "Stocks Account".ToLower())
                                    {
                                        objTransBody.Code = lstBodyTagsPassed[i][k].FieldValue;
                                    }
                                    else if (lstBodyTagsPassed[i][k].FieldName.ToLower() == "Due Date".ToLower())
                                    {
                                        objTransBody.DueDate = lstBodyTagsPassed[i][k].FieldValue;
                                    }
                                    else
                                    {
                                        objField = new Focus.Common.DataStructs.IdNamePair();
                                        objField.ID = lstBodyTagsPassed[i][k].iMasterType;
                                        objField.Tag = lstBodyTagsPassed[i][k].FieldValue;
                                        lstHeaderExtra.Add(objField);
                                    }
                                }
                            }
                            objTransBody.Tags = lstHeaderExtra.ToArray();

                            #region Body Extra
                            try
                            {
                                lstHeaderExtra = new List<Focus.Common.DataStructs.IdNamePair>();
                                if (lstPassedQntData[i].lstBodyExtraFields != null && lstPassedQntData[i].lstBodyExtraFields.Count > 0)
                                {
                                    for (int iBodyExtraCount = 0; iBodyExtraCount < lstPassedQntData[i].lstBodyExtraFields.Count; iBodyExtraCount++)
                                    {
                                        for (int iFieldsCount = 0; iFieldsCount < arrFields.Length; iFieldsCount++)
                                        {
                                            if (lstPassedQntData[i].lstBodyExtraFields[iBodyExtraCount].Name == arrFields[iFieldsCount].sFieldName)
                                            {
                                                objField = new Focus.Common.DataStructs.IdNamePair()
                                                {
                                                    ID = arrFields[iFieldsCount].iFieldId,
                                                    Name = arrFields[iFieldsCount].sFieldName,
                                                    Tag = lstPassedQntData[i].lstBodyExtraFields[iBodyExtraCount].Tag
                                                };
                                                lstHeaderExtra.Add(objField);
                                                break;
                                            }
                                        }
                                    }
                                    objTransBody.BodyExtra = lstHeaderExtra.ToArray();
                                }
                            }
                            catch (Exception)
                            { }
                            #endregion
                            
                            // Accepted stock is received into the store chosen for this line.
                            objTransBody.InvTag = lstPassedQntData[i].iPassedWarehouse;
                            objTransBody.Sales = new Focus.Transactions.DataStructs.TransSales();
                            objTransBody.Sales.Unit = 0;
                            objTransBody.Sales.Quantity = lstPassedQntData[i].dQSplityQuantity;
                            objTransBody.Sales.Product = objQuantityBreakUpData.iProductId;
                            objTransBody.Sales.OrigRate = (decimal)objQuantityBreakUpData.dAverageRate;
                            objTransBody.Sales.Unit = objQuantityBreakUpData.iUnitId;
                            if (bInvTag == true)
                            {
                                objTransBody.Sales.BatchNo = new Focus.Transactions.DataStructs.BatchData();
                                objTransBody.Sales.BatchNo.BatchNo = objBatchRMAData.sBatchNo;
                                objTransBody.Sales.BatchNo.Qty = lstPassedQntData[i].dQSplityQuantity;
                                objTransBody.Sales.BatchNo.BatchId = objBatchRMAData.iBatchId;
                                objTransBody.Sales.BatchNo.InvTagId = objBatchRMAData.iInvTag;
                                objTransBody.Sales.BatchNo.BatchRate = (decimal)objQuantityBreakUpData.dAverageRate;
                                objTransBody.Sales.BatchNo.ExpDate = new Date(CalendarType.EN);
                                objTransBody.Sales.BatchNo.MfgDate = new Date(CalendarType.EN);
                                objTransBody.Sales.BatchNo.Value1 = 0;
                                objTransBody.Sales.BatchNo.Value2 = 0;
                            }
                            sSerialNo = "";
                            // Each accepted inflow carries its own line's serials.
                            if (objQuantityBreakUpData.bRMA == true && lstPassedQntData[i].arrRMA != null && lstPassedQntData[i].arrRMA.Any())
                            {
                                // An empty arrRMA attaches no serials, because Any() needs at
                                // least one entry.
                                objTransBody.Sales.RMANos = lstPassedQntData[i].arrRMA;
                            }
                            // Accepted inflows join the rejected inflows, keeping every receipt
                            // after every issue in the posted body.
                            lstFailedTransBody.Add(objTransBody);
                        #endregion Passed Quantity
                    }
                }
                // Set on the posting object once all body lines are built and before
                // PostVoucherFromWeb runs. Any earlier exception skips it.
                objTransactions.bInfPresent = true;
                // The body order is outflows first, then inflows: rejected outflows, accepted
                // outflows, rejected inflows, then accepted inflows.
                List<Focus.Transactions.DataStructs.TransBody> lstTransBody=new List<Focus.Transactions.DataStructs.TransBody>();
                // Example: rejected splits of 10 and 0 and one accepted split of 90 give outflow
                // lines -10, 0 and -90, then inflow lines +10 and +90, five lines in all.
                lstTransBody.AddRange(lstPassedTransBody);
                lstTransBody.AddRange(lstFailedTransBody);
                // If the split list is empty, neither pass adds a line, and the transaction is
                // posted with an empty body array.
                objTransaction.BodyData = lstTransBody.ToArray();
                // The status is returned as the post call gives it. A failed post is not turned
                // into an exception here.
                objPostingStatus = objTransactions.PostVoucherFromWeb(objTransaction, iLogId, iCompanyId, iUserId, ref sErrorMessage, false, false, true, "");
                // A null status from the post call makes this line throw, and the catch then
                // returns that same null.
                if (objPostingStatus.Posted == true)
                {
                    // The voucher number is read only when the post succeeded.
                    sDocumentNo = objPostingStatus.VoucherNo;
                    return objPostingStatus;
                }
                // A status with Posted false is returned unchanged, so the outcome is read from
                // the status itself.
                return objPostingStatus;
            }
            catch (Exception)
            {
                // The exception is discarded, so a null return does not show which step failed.
                return objPostingStatus;
            }
        }
    }
}

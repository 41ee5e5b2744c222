/*
 * Turns QC shortage-stock data into a Focus transaction voucher and posts it, and offers two
 * lookups: batch and RMA details for one body line, and a voucher's usable doc fields.
 * PostVoucherToFocus8ShortageStocks builds a header, then one body line per shortage item, mapping
 * header and body tags, extra fields, batch and RMA data onto it. It matches extra fields by name
 * against the doc fields that VoucherWiz returns for the posting voucher type.
 * GetVoucherFieldsForQCSeries uses the same VoucherWiz call to list the fields a QC series can
 * map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using Focus.DatabaseFactory;
using Focus.Transactions.DataStructs;
using Focus.Common.DataStructs;
using Focus.Transactions.BL;
using Transactions = Focus.Transactions.BL.Transactions;
using Focus.Common.BL;
using Focus.QC.DataStructs;
using Focus.Security.BL;
using Focus.MRP.DataStructs;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Focus.QC.BL;
using Focus.CoreMasters.DataStructs;

using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using Focus.RD.DataStructs;
using DravaTra.DataStructs;
using Focus.CoreMasters.BL;
using Focus.CoreTransaction.DataStructs;

namespace DravaTra.BL
{
    public partial class QCIntigration
    {
        /// <summary>
        /// Builds the whole voucher in memory and posts it in one call; any exception, including
        /// one from an empty body list, is logged and yields an empty VoucherPostStatus.
        /// </summary>
        public VoucherPostStatus PostVoucherToFocus8ShortageStocks(ShortageStockData objShortageStockData, int iCompanyId)
        {

            try
            {

                // Receives the document number by ref from PostVoucherWithTrans; it is not
                // returned to the caller.
                string sDocNo = string.Empty;
                Transactions objtrans = new Transactions();
                Transaction trans = new Transaction();
                trans.Header = new TransHeader();
                trans.Header.CreatedByUser = objShortageStockData.strUser;
                // Created and modified stamps use today's date in the MRP calendar type, while
                // Header.Date is the voucher date the caller supplies.
                trans.Header.CreatedDate = new Date().GetToday(MRPGlobal.m_objCalType).Value;
                trans.Header.CreatedTime = (int)Time.Now;
                trans.Header.ModifiedDate = trans.Header.CreatedDate;
                trans.Header.ModifiedTime = trans.Header.CreatedTime;
                trans.Header.Date = objShortageStockData.iDate;
                // Left empty; posting returns the number through sDocNo.
                trans.Header.DocNo = "";
                trans.Header.EditingLocation = 0;
                trans.Header.EnteredBy = objShortageStockData.iUserId;
                trans.Header.ModifiedBy = objShortageStockData.iUserId;
                trans.Header.ModifiedByUser = objShortageStockData.strUser;
                trans.Header.ModifiedDiffLoc = false;
                trans.Header.ProdOrderId = 0;
                // Production size comes from the first body line's quantity only, so an empty
                // lstShortageStocksBody throws here and ends in the outer catch.
                trans.Header.ProductionSize = objShortageStockData.lstShortageStocksBody[0].fQty;
                trans.Header.VoucherType = objShortageStockData.iPostingVoucherType;

                IdNamePair objtemp = null;

                int i = 0;
                List<IdNamePair> lstheadernameextra = new List<IdNamePair>();

                string Srtcon = string.Empty;

                VoucherWiz objVoucherWiz = new VoucherWiz();
                // Doc fields for the posting voucher type; the code matches both header and body
                // extra fields against this one array.
                VWVoucherFields[] strHeader = objVoucherWiz.GetDocFields(objShortageStockData.iPostingVoucherType, iCompanyId, objShortageStockData.iLogId, 0);

                // Header extras are kept only when a name exactly matches a doc field name
                // (case-sensitive); unmatched names are dropped silently.
                if (objShortageStockData.lstHeaderExtraFields != null && objShortageStockData.lstHeaderExtraFields.Count() > 0)
                {
                    i = 0;
                    for (; i < objShortageStockData.lstHeaderExtraFields.Count; i++)
                    {
                        Srtcon = string.Empty;
                        for (int a = 0; a < strHeader.Length; a++)
                        {
                            if (objShortageStockData.lstHeaderExtraFields[i].Name == strHeader[a].sFieldName)
                            {
                                objtemp = new IdNamePair();
                                objtemp.ID = strHeader[a].iFieldId;
                                objtemp.Name = strHeader[a].sFieldName;
                                objtemp.Tag = objShortageStockData.lstHeaderExtraFields[i].Tag;
                                lstheadernameextra.Add(objtemp);
                                // Stops at the first matching doc field, so each extra field adds
                                // at most one entry.
                                break;
                            }
                        }
                    }
                    // HeaderExtra is set only when extra fields were supplied; otherwise it keeps
                    // its default.
                    trans.HeaderExtra = lstheadernameextra.ToArray();
                }


                List<TransBody> objtempvalue = new List<TransBody>();


                // One TransBody is built for each shortage line, in list order, so BodyData keeps
                // the caller's line order.
                for (int k = 0; k < objShortageStockData.lstShortageStocksBody.Count; k++)
                {
                    TransBody trns = new TransBody();
                    List<IdNamePair> TransTags = new List<IdNamePair>();

                    if (objShortageStockData.lstShortageStocksBody[k].lstBodyTags != null)
                    {
                        for (int c = 0; c < objShortageStockData.lstShortageStocksBody[k].lstBodyTags.Count; c++)
                        {
                            // Body tags are routed by master type first (FA, then inventory tag),
                            // then by field name; anything else becomes a generic tag keyed by
                            // master type.
                            if (objShortageStockData.lstShortageStocksBody[k].lstBodyTags[c].iMasterType == objShortageStockData.iFATag)
                            {
                                trns.FATag = objShortageStockData.lstShortageStocksBody[k].lstBodyTags[c].FieldValue;
                            }
                            else if (objShortageStockData.lstShortageStocksBody[k].lstBodyTags[c].iMasterType == objShortageStockData.iInvTag)
                            {
                                // The inventory tag is always set to the transferred warehouse,
                                // not to the tag's own FieldValue.
                                trns.InvTag = objShortageStockData.iTransferredWareHouse;

                            }
                            else if (Convert.ToString(objShortageStockData.lstShortageStocksBody[k].lstBodyTags[c].FieldName).ToLower() == "Stocks Account".ToLower())
                            {
                                // Field names are compared case-insensitively, e.g. "STOCKS
                                // ACCOUNT" matches; the value is converted to int here, unlike the
                                // header-tag branch.
                                trns.Code = Convert.ToInt32(objShortageStockData.lstShortageStocksBody[k].lstBodyTags[c].FieldValue);
                            }
                            else if (Convert.ToString(objShortageStockData.lstShortageStocksBody[k].lstBodyTags[c].FieldName).ToLower() == "Due Date".ToLower())
                            {
                                trns.DueDate = Convert.ToInt32(objShortageStockData.lstShortageStocksBody[k].lstBodyTags[c].FieldValue);
                            }
                            else
                            {
                                IdNamePair tag = new IdNamePair();
                                tag.ID = objShortageStockData.lstShortageStocksBody[k].lstBodyTags[c].iMasterType;
                                tag.Tag = objShortageStockData.lstShortageStocksBody[k].lstBodyTags[c].FieldValue;
                                TransTags.Add(tag);
                            }
                        }
                    }

                    // Header tags run after body tags on every line, so a header FA, inventory
                    // tag, stocks account or due date overrides the body value, and header tags
                    // that match none of these are appended to each line's Tags.
                    if (objShortageStockData.lstHeaderTags != null)
                    {
                        for (int c = 0; c < objShortageStockData.lstHeaderTags.Count; c++)
                        {
                            if (objShortageStockData.lstHeaderTags[c].iMasterType == objShortageStockData.iFATag)
                            {
                                trns.FATag = objShortageStockData.lstHeaderTags[c].FieldValue;
                            }
                            else if (objShortageStockData.lstHeaderTags[c].iMasterType == objShortageStockData.iInvTag)
                            {
                                trns.InvTag = objShortageStockData.iTransferredWareHouse;

                            }
                            else if (objShortageStockData.lstHeaderTags[c].FieldName.ToLower() == "Work in progress".ToLower())
                            {
                                // Only header tags can set Book, through a "Work in progress"
                                // field.
                                trns.Book = objShortageStockData.lstHeaderTags[c].FieldValue;
                            }
                            else if (objShortageStockData.lstHeaderTags[c].FieldName.ToLower() == "Stocks Account".ToLower())
                            {
                                trns.Code = objShortageStockData.lstHeaderTags[c].FieldValue;
                            }
                            else if (objShortageStockData.lstHeaderTags[c].FieldName.ToLower() == "Due Date".ToLower())
                            {
                                trns.DueDate = objShortageStockData.lstHeaderTags[c].FieldValue;
                            }
                            else
                            {
                                IdNamePair tag = new IdNamePair();
                                tag.ID = objShortageStockData.lstHeaderTags[c].iMasterType;
                                tag.Tag = objShortageStockData.lstHeaderTags[c].FieldValue;
                                TransTags.Add(tag);
                            }
                        }
                    }

                    // Tags holds the unrouted body tags followed by the unrouted header tags.
                    trns.Tags = TransTags.ToArray();

                    try
                    {
                        // The list is recreated for each line, so one line's body extras never
                        // carry into the next; HeaderExtra was already copied to an array.
                        lstheadernameextra = new List<IdNamePair>();
                        if (objShortageStockData.lstShortageStocksBody[k].lstBodyExtraFields != null && objShortageStockData.lstShortageStocksBody[k].lstBodyExtraFields.Count > 0)
                        {
                            for (int l = 0; l < objShortageStockData.lstShortageStocksBody[k].lstBodyExtraFields.Count; l++)
                            {
                                i = 0;
                                // Body extra fields are matched against the same voucher doc
                                // fields as header extras, by exact name, with the first match
                                // taken.
                                for (; i < strHeader.Length; i++)
                                {
                                    if (objShortageStockData.lstShortageStocksBody[k].lstBodyExtraFields[l].Name == strHeader[i].sFieldName)
                                    {
                                        objtemp = new IdNamePair();
                                        objtemp.ID = strHeader[i].iFieldId;
                                        objtemp.Name = strHeader[i].sFieldName;
                                        objtemp.Tag = objShortageStockData.lstShortageStocksBody[k].lstBodyExtraFields[l].Tag;
                                        lstheadernameextra.Add(objtemp);
                                        break;
                                    }
                                }
                            }
                            // As with headers, BodyExtra is set only when the line has at least
                            // one extra field.
                            trns.BodyExtra = lstheadernameextra.ToArray();
                        }
                    }
                    catch (Exception)
                    {
                    }

                    trns.Sales = new TransSales();
                    trns.Sales.Unit = objShortageStockData.lstShortageStocksBody[k].iUnitId;
                    // Quantity and rate come from the line; the rate goes into OrigRate.
                    trns.Sales.Quantity = objShortageStockData.lstShortageStocksBody[k].fQty;
                    trns.Sales.Product = objShortageStockData.lstShortageStocksBody[k].iProductId;
                    trns.Sales.OrigRate = objShortageStockData.lstShortageStocksBody[k].dRate;
                    // Batch data is filled only when the batch flag is on; the batch quantity and
                    // rate repeat the line's quantity and rate.
                    if (objShortageStockData.bBatch)
                    {
                        trns.Sales.BatchNo = new BatchData();
                        trns.Sales.BatchNo.BatchNo = objShortageStockData.lstShortageStocksBody[k].sBatch;
                        trns.Sales.BatchNo.BatchId = objShortageStockData.lstShortageStocksBody[k].iBatchId;
                        trns.Sales.BatchNo.Qty = objShortageStockData.lstShortageStocksBody[k].fQty;
                        trns.Sales.BatchNo.BatchRate = objShortageStockData.lstShortageStocksBody[k].dRate;
                        // Batch inventory tag id is set from iInvTag, while the line's InvTag
                        // above uses iTransferredWareHouse.
                        trns.Sales.BatchNo.InvTagId = objShortageStockData.iInvTag;
                        // Expiry and manufacturing dates are new Gregorian Date objects, not dates
                        // taken from the input.
                        trns.Sales.BatchNo.ExpDate = new Date(CalendarType.Gregorian);
                        trns.Sales.BatchNo.MfgDate = new Date(CalendarType.Gregorian);
                        trns.Sales.BatchNo.Value1 = 0;
                        trns.Sales.BatchNo.Value2 = 0;
                    }
                    if (objShortageStockData.bRMA)
                    {
                        // RMA numbers are attached only when iNoRMA is 0; the comma list is split
                        // as is, e.g. "R1,R2" gives {"R1","R2"}, and a null sRMA throws into the
                        // outer catch.
                        if (objShortageStockData.lstShortageStocksBody[k].iNoRMA == 0)
                        {
                            trns.Sales.RMANos = objShortageStockData.lstShortageStocksBody[k].sRMA.Split(',');
                        }


                    }
                    objtempvalue.Add(trns);
                }


                trans.BodyData = objtempvalue.ToArray();

                // Set on the Transactions object before posting.
                objtrans.bInfPresent = true;

                // Posts the voucher with the log, company and user ids; its status is returned
                // directly.
                return objtrans.PostVoucherWithTrans(trans, objShortageStockData.iLogId, iCompanyId, objShortageStockData.iUserId, ref sDocNo, false, false, null, null);
            }
            catch (Exception ex)
            {
                // Only the exception message is written to the log file; the returned status
                // carries no error detail.
                FConvert.LogFile(strLogFile, ex.Message);

                return new VoucherPostStatus();

            }
        }
        /// <summary>
        /// Reads one body line's batch, base quantity, inventory tag and amount, plus all its RMA
        /// numbers, using one two-statement query.
        /// </summary>
        public BatchRMAData GetQCTotalCheckBatchRMADetailsQuantityBreakup(int iBodyId, int iCompanyId)
        {
            IDataReader dt = null;
            DbCommand command;
           
            // Connection for this company; the suffix picks that company's tCore tables.
            Database database = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            BatchRMAData objcoreRMAData = new BatchRMAData();

            string Suffix = FConvert.GetSuffix(iCompanyId);
            using (DbConnection connection = database.CreateConnection())
            {
                RMAData coreRMAData = null;

                // The first statement left-joins batch and Indta rows to the data row, so a data
                // row with no batch still yields a row with ISNULL defaults of 0; the second
                // returns one row per RMA number for the same body id.
                string strQuery = string.Format(string.Format
                    (@"select isnull(batch.iBatchId,0) iBatchId,isnull(batch.iBodyId,0) iBodyId,isnull(indta.fQuantityInBase,0) fQuantity,
                                                isnull(batch.sBatchNo,0) sBatchNo, isnull(Data1.iInvTag,0) iInvTag ,isnull(Data1.mOriginalAmount,0) mRate from tCore_Data{0} Data1
                                                left join tCore_Batch{1} batch on Data1.iBodyId=batch.iBodyId 
                                                left join tCore_Indta{2} indta on indta.iBodyId=batch.iBodyId
                                                where Data1.iBodyId={3}

                                               select isnull(RMA.iBodyId,0) iBodyId, isnull(RMA.sRmaNo,0) sRmaNo from tCore_Data{4} Data1
                                                inner join tCore_Rma{5} RMA on Data1.iBodyId=RMA.iBodyId where Data1.iBodyId={6}", Suffix, Suffix, Suffix, iBodyId, Suffix, Suffix, iBodyId));
                command = database.GetSqlStringCommand(strQuery.ToString());

                // A timeout of 0 lets the command wait without limit.
                command.CommandTimeout = 0;

                using (dt = database.ExecuteReader(command))
                {
                // Only the first row of the first result is read; if there is none, the empty
                // BatchRMAData made above is returned with default values.
                if (dt.Read())
                {
                    objcoreRMAData = new BatchRMAData();

                    objcoreRMAData.iBodyId = Convert.ToInt32(dt["iBodyId"]);
                    objcoreRMAData.iBatchId = Convert.ToInt64(dt["iBatchId"]);
                    objcoreRMAData.fQuantity = Convert.ToDecimal(dt["fQuantity"]);
                    objcoreRMAData.sBatchNo = Convert.ToString(dt["sBatchNo"]);
                    objcoreRMAData.iInvTag = Convert.ToInt32(dt["iInvTag"]);
                    // The rate is filled from the data row's original amount column (mRate).
                    objcoreRMAData.fRate =  Convert.ToDecimal(dt["mRate"]);
                   
                }


                // Moves to the RMA result; lstRMAData is set whenever that result exists, so it
                // can be an empty list.
                if (dt.NextResult())
                {
                    List<RMAData> lstcoreRMAData = new List<RMAData>();
                    while (dt.Read())
                    {
                        coreRMAData = new RMAData();
                        coreRMAData.iBodyId = Convert.ToInt32(dt["iBodyId"]);
                        coreRMAData.sRMANo = Convert.ToString(dt["sRmaNo"]);
                        lstcoreRMAData.Add(coreRMAData);
                    }
                    objcoreRMAData.lstRMAData = lstcoreRMAData;



                }
                }
            }
            return objcoreRMAData;

        }

        /// <summary>
        /// Lists the doc fields of a voucher type that a QC series can map, adding a Name and a
        /// Code entry for each field of data type 12.
        /// </summary>
        public List<QCDocFieldVoucherType> GetVoucherFieldsForQCSeries(int iVoucherType, int LogId, int iCompanyId)
        {
            List<QCDocFieldVoucherType> objFieldList = new List<QCDocFieldVoucherType>();
            VoucherWiz objVoucherWiz = new VoucherWiz();
            QCDocFieldVoucherType objTempField;

            VWVoucherFields[] fields = objVoucherWiz.GetDocFields(iVoucherType, iCompanyId, LogId, 0);
                       
            if (fields != null)
            {
                // Keeps fields whose voucher field type is not 1, that are not default fields, and
                // whose data type is 0 or 12.
                fields = fields.Where(p => p.iVoucherFieldType != 1 && !p.bDefault && (p.iDataTypeId == 0 || p.iDataTypeId == 12)).ToArray();

                if (fields != null && fields.Length > 0)
                {
                    for (int a = 0; a < fields.Length; a++)
                    {
                        if (fields[a].iFieldId == bEntity.ToInteger(Doc.Date) && fields[a].iFieldId == bEntity.ToInteger(Doc.MasterNo))
                            continue;
                        else if (fields[a].iDataTypeId != 12)
                        {
                            objTempField = new QCDocFieldVoucherType();
                            objTempField.iFieldId = fields[a].iFieldId;
                            objTempField.sFieldName = fields[a].sFieldName;
                            objTempField.sFieldCaption = fields[a].sCaption;
                            objTempField.iMap = fields[a].iColMap;
                            objTempField.iDataType = (int)fields[a].iDataTypeId;
                            objTempField.sCaption = fields[a].sCaption;
                            objFieldList.Add(objTempField);
                        }
                        else
                        {
                            objTempField = new QCDocFieldVoucherType();
                            objTempField.iFieldId = fields[a].iFieldId;
                            // A data type 12 field "Customer" with caption "Customer" becomes
                            // "CustomerName" / "Customer Name" here and "CustomerCode" / "Customer
                            // Code" below, both with the same field id and column map.
                            objTempField.sFieldName = fields[a].sFieldName + "Name";
                            objTempField.sFieldCaption = fields[a].sCaption + " Name";
                            objTempField.iMap = fields[a].iColMap;
                            objTempField.iDataType = (int)fields[a].iDataTypeId;
                            // sCaption keeps the plain caption, while sFieldCaption carries the
                            // Name or Code suffix.
                            objTempField.sCaption = fields[a].sCaption;
                            objFieldList.Add(objTempField);
                        if (1==1)
                            {
                                objTempField = new QCDocFieldVoucherType();
                                objTempField.iFieldId = fields[a].iFieldId;
                                objTempField.sFieldName = fields[a].sFieldName + "Code";
                                objTempField.sFieldCaption = fields[a].sCaption + " Code";
                                objTempField.iMap = fields[a].iColMap;
                                objTempField.iDataType = (int)fields[a].iDataTypeId;
                                objTempField.sCaption = fields[a].sCaption;
                                objFieldList.Add(objTempField);
                            }
                        }
                    }
                }
            }
            // Returns an empty list when VoucherWiz gives no fields or none pass the filter.
            return objFieldList;
        }
    }
}

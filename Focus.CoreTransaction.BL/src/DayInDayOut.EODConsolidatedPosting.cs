/*
 * Consolidates a range of day-in/day-out transactions into one posting per configured voucher type
 * at end of day. EODConsolidatedPosting first reads company preferences: the product and currency
 * tag masters, the batch and RMA switches, and the set of tag masters. For each configured entry
 * it builds and runs a grouped query over the entry's posting voucher type. When that voucher type
 * links other masters, it runs a second query that keeps the tag rows. FillConsolidatedData
 * attaches those tag rows to the grouped rows, and PostingEOD then posts the result under the
 * consolidated voucher type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using Focus.RD.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.CoreTransaction.DataStructs;

namespace Focus.CoreTransaction.BL
{
    public partial class DayInDayOut : IDayInDayOut
    {
        /// <summary>
        /// Returns true once every entry has been handled and false if anything throws. Because
        /// this method opens no transaction, postings already made for earlier entries stay in
        /// place when a later entry fails. iFromTransId and iToTransId bound D.iTransactionId
        /// inclusively in every query.
        /// </summary>
        private Boolean EODConsolidatedPosting(List<ConsolidatedPostingVType> lstConsVType,int iCompanyId,long iFromTransId,long iToTransId,int iUserId)
        {
            // Holds an extra JOIN fragment for the current entry. It is placed into both queries
            // through format slot {8}.
            String sAddFrom = "";
            // The year id is the suffix of every year-specific table used below, such as
            // cCore_PreferenceVal_{year} and tCore_Data_{year}.
            int iYearId = FConvert.GetYearId(iCompanyId);
            String sSql = "";
            int iProductMasterIndex;
            int iCurrencyMasterIndex;

            try
            {
                // Each preference is a single scalar lookup by category and field id. If no row
                // comes back, ExecuteScalar yields null and Convert turns it into 0 or false. A
                // DBNull value would throw instead and end in the false return.
                sSql = string.Format("select iValue from cCore_PreferenceVal_{0} with (readUncommitted) where iCategory ={1} and iFieldId ={2};", iYearId, (int)PreferenceCategories.Tags, (int)Tags.Product);
                iProductMasterIndex = Convert.ToInt32(m_Db.ExecuteScalar(CommandType.Text, sSql));

                sSql = string.Format("select iValue from cCore_PreferenceVal_{0} with (readUncommitted) where iCategory ={1} and iFieldId ={2};", iYearId, (int)PreferenceCategories.Tags, (int)Tags.Currency);
                iCurrencyMasterIndex = Convert.ToInt32(m_Db.ExecuteScalar(CommandType.Text, sSql));

                sSql = string.Format("select iValue from cCore_PreferenceVal_{0} with (readUncommitted) where iCategory ={1} and iFieldId ={2};", iYearId, (int)PreferenceCategories.InventoryBatch, (int)InventoryBatch.EnableBatchNo);
                // bEnableBatchNo and bRMASupport are class fields rather than locals. They are set
                // here and read later in the loop to decide which columns to select and which to
                // read back.
                bEnableBatchNo = Convert.ToBoolean(m_Db.ExecuteScalar(CommandType.Text, sSql));

                sSql = string.Format("select iValue from cCore_PreferenceVal_{0} with (readUncommitted) where iCategory ={1} and iFieldId ={2};", iYearId, (int)PreferenceCategories.RMA, (int)RMA.Activate);
                bRMASupport = Convert.ToBoolean(m_Db.ExecuteScalar(CommandType.Text, sSql));

                List<int> lstTag = new List<int>();
                // Collects every distinct master id stored in the Tags preference category, except
                // for field ids 0 and 1. A voucher master found in this list gets an inner join
                // below, and any other master gets a left join.
                sSql = string.Format("select distinct iValue from cCore_PreferenceVal_{0} with (readUncommitted) where iCategory ={1} and iFieldId not in (0,1);", iYearId, (int)PreferenceCategories.Tags, (int)Tags.Currency);
                IDataReader oReader = m_Db.ExecuteReader(CommandType.Text, sSql);
                while (oReader.Read())
                {
                    lstTag.Add(Convert.ToInt32(oReader["iValue"]));
                }
                oReader.Close();

                // Entries whose ConsVoucherType is 0 have no target voucher to post into, so they
                // are skipped.
                for (int i = 0; i < lstConsVType.Count; i++)
                {
                    if (lstConsVType[i].ConsVoucherType == 0)
                        continue;

                    List<VoucherTags> lstVTag;
                    // The day-in/day-out's own entry has nothing to consolidate. It is skipped,
                    // and the later entries are still processed.
                    if (lstConsVType[i].VoucherType == (int)Vouchers.DayInDayOut)
                    {   
                        continue;
                    }

                    else
                    {
                        // sAddWhere is a fresh local for each entry, while sAddFrom is reset by
                        // hand just after it. This keeps one entry's filter and join from leaking
                        // into the next.
                        String sAddWhere = "";
                        sAddFrom = "";
                        // Whether the entry counts as sales is decided from PostVoucherType, which
                        // is the type actually queried. The WHERE filter below is chosen from
                        // VoucherType instead.
                        bool bIsSales = FConvert.IsItSales((int)lstConsVType[i].PostVoucherType);

                        // Each fragment starts with " and " because it is appended through slot
                        // {9}, right after the transaction-id range condition. A VoucherType not
                        // listed here adds no filter, so every qualifying row of the posting
                        // voucher type in the range is taken. For Sales, rows whose
                        // iTransactionType is NULL are treated like 0.
                        if (lstConsVType[i].VoucherType == (int)Vouchers.Sales)
                            sAddWhere = string.Format(" and IsNull(iTransactionType,0) = 0 ");

                        else if (lstConsVType[i].VoucherType == (int)Vouchers.Billing)
                            sAddWhere = string.Format(" and iTransactionType = 3 ");

                        else if (lstConsVType[i].VoucherType == (int)Vouchers.MultiRefBilling)
                            sAddWhere = string.Format(" and iTransactionType = 7 ");
                                                   
                        else if (lstConsVType[i].VoucherType == (int)Vouchers.EPOSSales)
                            sAddWhere = string.Format(" and sBillReferenceNo like '%{0}%' ", "PosSal");

                        else if (lstConsVType[i].VoucherType == (int)Vouchers.SalesOrder)
                            sAddWhere = string.Format(" and sBillReferenceNo like '%{0}%' ", "SalOrd-");

                        else if (lstConsVType[i].VoucherType == (int)Vouchers.POSSalesOrder)
                            sAddWhere = string.Format(" and sBillReferenceNo like '%{0}%' ", "PosSal-");

                        else if (lstConsVType[i].VoucherType == (int)Vouchers.POSSalesReturn)
                            sAddWhere = string.Format(" and sBillReferenceNo like '%{0}%' ", "SalRet-");

                        else if (lstConsVType[i].VoucherType == (int)Vouchers.ROSSalesReturn)
                            sAddWhere = string.Format(" and iTransactionType = {0} ", 2);

                        else if (lstConsVType[i].VoucherType == (int)Vouchers.GiftVoucherSales)
                            sAddWhere = string.Format(" and sBillReferenceNo like '%{0}%' ", "GiftVoucherSales");

                        else if (lstConsVType[i].VoucherType == (int)Vouchers.CashIn)
                            sAddWhere = string.Format(" and sBillReferenceNo like '%{0}%' ", "CashIn");

                        else if (lstConsVType[i].VoucherType == (int)Vouchers.CashOut)
                            sAddWhere = string.Format(" and sBillReferenceNo like '%{0}%' ", "CashOut");

                        else if (lstConsVType[i].VoucherType == (int)Vouchers.CashCollected)
                            sAddWhere = string.Format(" and sBillReferenceNo like '%{0}%' ", "CashCollection");

                        else if (lstConsVType[i].VoucherType == (int)Vouchers.Kitting)
                        {
                            // Kitting also gets a join to mPos_KittingHeader on the transaction
                            // id. Only transactions that have a kitting header row remain in the
                            // query that uses sAddFrom.
                            sAddWhere = string.Format(" and sBillReferenceNo like '%{0}%' ", "CashCollection");
                            // sAddFrom is cleared for every entry, so the Kitting or Dekitting
                            // join applies to that voucher type's queries only.
                            sAddFrom = string.Format(" Join mPos_KittingHeader with (ReadUncommitted) on D.iTransactionId = mPos_KittingHeader.iTransactionId ");
                        }

                        else if (lstConsVType[i].VoucherType == (int)Vouchers.Dekitting)
                        {
                            sAddWhere = string.Format(" and sBillReferenceNo like '%{0}%' ", "CashCollection");
                            // This is the Dekitting counterpart of the Kitting join. It restricts
                            // the query to transactions that have an mPos_Dekitting row.
                            sAddFrom = string.Format(" Join mPos_Dekitting with (ReadUncommitted) on D.iTransactionId = mPos_Dekitting.iTransactionId "); 
                        }

                        else if (lstConsVType[i].VoucherType == (int)Vouchers.VoidAdjustment)
                            sAddWhere = string.Format(" and sBillReferenceNo like '%{0}%' ", "VoidAdj");

                        else if (lstConsVType[i].VoucherType == (int)Vouchers.EODCashDifference)
                            sAddWhere = string.Format(" and sBillReferenceNo like '%{0}%' ", "EODDiff");

                        // The builder gathers the JOIN fragments for tag masters, batch and RMA,
                        // which fill format slot {2}. sSelect and sGroupBy each end in a comma so
                        // they can sit directly before the next column list.
                        StringBuilder sb = new StringBuilder();
                        String sSelect = string.Empty;
                        String sGroupBy = string.Empty;
                        String sAddSelect = string.Empty;
                        lstVTag = new List<VoucherTags>();
                        // Lists each master linked to the posting voucher type and forms its table
                        // name as 'm' + module + '_' + master name. The result is used as the
                        // joined table in the tag joins.
                        sSql = string.Format(" Select distinct iMasterType, 'm'+ sModule+ '_' +sMasterName MasterName from cCore_VoucherMasters_{0} VM with (ReadUncommitted) join \r\n                                                          cCore_MasterDef MD with (ReadUncommitted) ON MD.iMasterTypeId = VM.iMasterType \r\n                                                    Where iVoucherType = {1};", iYearId, lstConsVType[i].PostVoucherType);
                        IDataReader objReader = m_Db.ExecuteReader(CommandType.Text, sSql);
                        while (objReader.Read())
                        {
                            VoucherTags oVouTag = new VoucherTags();
                            oVouTag.MasterType = Convert.ToInt32(objReader["iMasterType"]);
                            oVouTag.MasterName = Convert.ToString(objReader["MasterName"]);
                            lstVTag.Add(oVouTag);
                        }
                        objReader.Close();

                        for (int j = 0; j < lstVTag.Count; j++)
                        {                            
                            // Product and currency masters get no tag join, because both queries
                            // read them through I.iProduct and D.iCurrencyId.
                            if (lstVTag[j].MasterType != iProductMasterIndex && lstVTag[j].MasterType != iCurrencyMasterIndex)
                            {
                                if (lstTag.Count() > 0 && lstTag.Where(p => p == lstVTag[j].MasterType).Count() > 0)
                                {
                                    //if inner join means Default tag is also included else leftjoin
                                    sb.Append(string.Format(" Join {0} with (ReadUncommitted) on {0}.iMasterId = Tags.iTagValue  and Tags.iTagId = {1}", lstVTag[j].MasterName, lstVTag[j].MasterType));
                                }
                                else
                                    sb.Append(string.Format(" left Join {0} with (ReadUncommitted) on {0}.iMasterId = Tags.iTagValue  and Tags.iTagId = {1}", lstVTag[j].MasterName, lstVTag[j].MasterType));
                                // The tag id and value columns are added only once, however many
                                // masters are joined. A non-empty sAddSelect later decides whether
                                // the second query runs at all.
                                if (sAddSelect.Length == 0)
                                    sAddSelect = " Tags.iTagId,Tags.iTagValue ,";
                            }
                        }

                        // Batch details apply only to sales postings when batch numbers are
                        // enabled. The batch columns are grouped, while value and quantity are
                        // summed per batch.
                        if (bIsSales && bEnableBatchNo)
                        {
                            sSelect = " B.iBatchId,B.sBatchNo,B.iMfDate,B.iExpiryDate,B.fRate,Sum(B.fValue1) fValue1, Sum(B.fValue2) fValue2, Sum(B.fQuantity) fQuantity, ";
                            sGroupBy = " B.iBatchId,B.sBatchNo,B.iMfDate,B.iExpiryDate,B.fRate, ";
                            sb.Append(string.Format(" left Join tCore_Batch_{0} B  on B.iBodyId = D.iBodyId ", iYearId));
                        }

                        // The RMA number is appended after any batch columns and grouped the same
                        // way, so each distinct RMA number yields its own row.
                        if (bIsSales && bRMASupport)
                        {
                            sSelect += " R.sRmaNo ,";
                            sGroupBy += " R.sRmaNo ,";
                            sb.Append(string.Format(" left Join tCore_Rma_{0} R with (ReadUncommitted) on R.iBodyId = D.iBodyId ", iYearId));
                        }

                        String sSqlTags = "";
                        String sSqlTagsBP = "";
                        if (bIsSales)
                        {
                            // Sums base quantity and both amounts per product, account code, book,
                            // FA and inventory tags, currency and exchange rate. It keeps only
                            // headers that update both FA and stock, are neither suspended nor
                            // cancelled, and have authorized (iAuthStatus 1) detail rows. Slot
                            // {6}, the tag columns, is not part of this query.
                            sSqlTags = string.Format("Select   I.iProduct, D.iCode,D.iBookNo,iFaTag,iInvTag, {3} \r\n\t\t                                                           P.iDefaultBaseUnit,D.iCurrencyId,FX.fExchangeRate,Sum(I.fQuantityInBase) fQuantityInBase,\r\n\t\t                                                           Sum(D.mAmount1) mAmount1 , Sum(D.mAmount2)  mAmount2\r\n                                                          From     tCore_Header_{0} H  Join \r\n                                                                   tCore_HeaderData{1}_{0} HEx with (ReadUncommitted) On HEx.iHeaderId = H.iHeaderId Join                                                                    \r\n                                                                   tCore_Data_{0} D  On D.iHeaderId = H.iHeaderId Join \r\n                                                                   tCore_Indta_{0} I  On I.iBodyId = D.iBodyId left Join \r\n\t\t                                                           tCore_Data_FX_{0} FX  On FX.iBodyId = D.iBodyId Join\r\n                                                                   vCore_Product P  oN P.iMasterId = I.iProduct --left Join\r\n                                                                   --tCore_Data_Tags_{0} Tags  On Tags.iBodyId = D.iBodyId  {2} {8}\r\n                                                          Where    H.iVoucherType = {1} and H.bUpdateFA=1 and H.bUpdateStocks=1 and H.bSuspended=0 and H.bCancelled=0 and \r\n                                                                   D.iAuthStatus=1 and D.iTransactionId >= {4} and D.iTransactionId <= {5} {9}\r\n                                                          Group By I.iProduct,D.iCode,D.iBookNo,iFaTag,iInvTag,FX.fExchangeRate,{7}\r\n\t\t                                                           P.iDefaultBaseUnit,D.iCurrencyId;", iYearId, lstConsVType[i].PostVoucherType, sb.ToString(), sSelect, iFromTransId, iToTransId, sAddSelect, sGroupBy, sAddFrom, sAddWhere);
                            // This query adds the tag id and value to the grouping and keeps
                            // I.fQuantityInBase as a grouped column rather than a sum. It returns
                            // one row per tag pairing, which FillConsolidatedData later attaches
                            // to the matching summary row.
                            sSqlTagsBP = string.Format("Select   I.iProduct, D.iCode,D.iBookNo,iFaTag,iInvTag,{3} {6}\r\n\t\t                                                           D.iCurrencyId,FX.fExchangeRate,I.fQuantityInBase,\r\n\t\t                                                           Sum(D.mAmount1) mAmount1 , Sum(D.mAmount2)  mAmount2\r\n                                                          From     tCore_Header_{0} H  Join \r\n                                                                   tCore_HeaderData{1}_{0} HEx with (ReadUncommitted) On HEx.iHeaderId = H.iHeaderId Join                                                                    \r\n                                                                   tCore_Data_{0} D  On D.iHeaderId = H.iHeaderId Join \r\n                                                                   tCore_Indta_{0} I  On I.iBodyId = D.iBodyId left Join \r\n\t\t                                                           tCore_Data_FX_{0} FX  On FX.iBodyId = D.iBodyId Join\r\n                                                                   vCore_Product P  oN P.iMasterId = I.iProduct left Join\r\n                                                                   tCore_Data_Tags_{0} Tags  On Tags.iBodyId = D.iBodyId  {2} {8}\r\n                                                          Where    H.iVoucherType = {1} and H.bUpdateFA=1 and H.bUpdateStocks=1 and H.bSuspended=0 and H.bCancelled=0 and \r\n                                                                   D.iAuthStatus=1 and D.iTransactionId >= {4} and D.iTransactionId <= {5} {9}\r\n                                                          Group By I.iProduct,D.iCode,D.iBookNo,iFaTag,iInvTag,FX.fExchangeRate,I.fQuantityInBase,{7}{6}\r\n\t\t                                                           P.iDefaultBaseUnit,D.iCurrencyId;", iYearId, lstConsVType[i].PostVoucherType, sb.ToString(), sSelect, iFromTransId, iToTransId, sAddSelect, sGroupBy, sAddFrom, sAddWhere);
                        }
                        else
                        {
                            // The non-sales query has no inventory, product or stock-update
                            // conditions. It groups the amounts by account code, book, FA and
                            // inventory tags, currency and exchange rate.
                            sSqlTags = string.Format("Select     D.iCode,D.iBookNo,iFaTag,iInvTag,\r\n\t\t                                                           D.iCurrencyId,FX.fExchangeRate,\r\n\t\t                                                           Sum(D.mAmount1) mAmount1 , Sum(D.mAmount2)  mAmount2\r\n                                                          From     tCore_Header_{0} H  Join \r\n                                                                   tCore_HeaderData{1}_{0} HEx with (ReadUncommitted) On HEx.iHeaderId = H.iHeaderId Join\r\n                                                                   tCore_Data_{0} D  On D.iHeaderId = H.iHeaderId  left Join\r\n\t\t                                                           tCore_Data_FX_{0} FX  On FX.iBodyId = D.iBodyId --left Join\r\n                                                             --      tCore_Data_Tags_{0} Tags  On Tags.iBodyId = D.iBodyId  {2} {8}\r\n                                                          Where    H.iVoucherType = {1} and H.bUpdateFA=1 and H.bSuspended=0 and H.bCancelled=0 and \r\n                                                                   D.iAuthStatus=1 and D.iTransactionId >= {4} and D.iTransactionId <= {5} {9}\r\n                                                          Group By D.iCode,D.iBookNo,iFaTag,iInvTag,FX.fExchangeRate,{7}\r\n\t\t                                                           D.iCurrencyId;", iYearId, lstConsVType[i].PostVoucherType, sb.ToString(), sSelect, iFromTransId, iToTransId, sAddSelect, sGroupBy, sAddFrom, sAddWhere);
                            // This is the tag-level counterpart of the non-sales summary. It adds
                            // the left join to tCore_Data_Tags with the tag-master joins from sb,
                            // and groups by tag id and value as well.
                            sSqlTagsBP = string.Format("Select     D.iCode,D.iBookNo,iFaTag,iInvTag ,{6}\r\n\t\t                                                           D.iCurrencyId,FX.fExchangeRate,\r\n\t\t                                                           Sum(D.mAmount1) mAmount1 , Sum(D.mAmount2)  mAmount2\r\n                                                          From     tCore_Header_{0} H  Join \r\n                                                                   tCore_HeaderData{1}_{0} HEx with (ReadUncommitted) On HEx.iHeaderId = H.iHeaderId Join\r\n                                                                   tCore_Data_{0} D  On D.iHeaderId = H.iHeaderId  left Join\r\n\t\t                                                           tCore_Data_FX_{0} FX  On FX.iBodyId = D.iBodyId left Join\r\n                                                                   tCore_Data_Tags_{0} Tags  On Tags.iBodyId = D.iBodyId  {2} {8}\r\n                                                          Where    H.iVoucherType = {1} and H.bUpdateFA=1 and H.bSuspended=0 and H.bCancelled=0 and \r\n                                                                   D.iAuthStatus=1 and D.iTransactionId >= {4} and D.iTransactionId <= {5} {9}\r\n                                                          Group By D.iCode,D.iBookNo,iFaTag,iInvTag,FX.fExchangeRate,{7}{6}\r\n\t\t                                                           D.iCurrencyId;", iYearId, lstConsVType[i].PostVoucherType, sb.ToString(), sSelect, iFromTransId, iToTransId, sAddSelect, sGroupBy, sAddFrom, sAddWhere);
                        }

                        // Product, base unit and quantity are read only for sales, because only
                        // the sales query selects those columns. Reading them for a non-sales row
                        // would fail on a missing column.
                        IDataReader objReader1 = m_Db.ExecuteReader(CommandType.Text, sSqlTags);
                        List<ConsolidatedPosting> lstConsPosting = new List<ConsolidatedPosting>();
                        while (objReader1.Read())
                        {
                            ConsolidatedPosting oConsPosting = new ConsolidatedPosting();
                            if (bIsSales)
                            {
                                oConsPosting.Product = Convert.ToInt32(objReader1["iProduct"]);
                                oConsPosting.BaseUnit = Convert.ToInt32(objReader1["iDefaultBaseUnit"]);
                                oConsPosting.QtyInBase = Convert.ToDecimal(objReader1["fQuantityInBase"]);
                            }

                            oConsPosting.Code = Convert.ToInt32(objReader1["iCode"]);
                            oConsPosting.BookNo = Convert.ToInt32(objReader1["iBookNo"]);
                            oConsPosting.FATag = Convert.ToInt32(objReader1["iFaTag"]);
                            oConsPosting.InvTag = Convert.ToInt32(objReader1["iInvTag"]);
                            oConsPosting.CurrencyId = Convert.ToInt32(objReader1["iCurrencyId"]);
                            oConsPosting.ExchangeRate = Convert.ToDecimal(objReader1["fExchangeRate"]);
                            oConsPosting.Amount1 = Convert.ToDecimal(objReader1["mAmount1"]);
                            oConsPosting.Amount2 = Convert.ToDecimal(objReader1["mAmount2"]);

                            if (bIsSales && bEnableBatchNo)
                            {
                                oConsPosting.BatchId = Convert.ToInt32(objReader1["iBatchId"]);
                                oConsPosting.BatchNo = Convert.ToString(objReader1["sBatchNo"]);
                                oConsPosting.MfgDate = Convert.ToInt32(objReader1["iMfDate"]);
                                oConsPosting.ExpiryDate = Convert.ToInt32(objReader1["iExpiryDate"]);
                                oConsPosting.fRate = Convert.ToDecimal(objReader1["fRate"]);
                                // Both fValue1 and fValue2 are taken from the summed fQuantity
                                // column, not from the fValue1 and fValue2 sums.
                                oConsPosting.fValue1 = Convert.ToDecimal(objReader1["fQuantity"]);
                                oConsPosting.fValue2 = Convert.ToDecimal(objReader1["fQuantity"]);
                            }

                            if (bIsSales && bRMASupport)
                            {
                                oConsPosting.RMANo = Convert.ToString(objReader1["sRmaNo"]);
                            }

                            lstConsPosting.Add(oConsPosting);
                        }
                        objReader1.Close();

                        // Stays null when no tag master was joined. FillConsolidatedData then
                        // returns the summary list unchanged.
                        List<ConsolidatedPosting> lstConsTagPosting = null;
                        if (sAddSelect.Length > 0)
                        {
                            lstConsTagPosting = new List<ConsolidatedPosting>();
                            // The tag rows carry no amounts. Only the key fields, tag id and
                            // value, and any batch or RMA columns are read, since they are used
                            // only for matching and tagging.
                            IDataReader objReader2 = m_Db.ExecuteReader(CommandType.Text, sSqlTagsBP);
                            while (objReader2.Read())
                            {
                                ConsolidatedPosting oConsPosting = new ConsolidatedPosting();
                                if (bIsSales)
                                {
                                    oConsPosting.Product = Convert.ToInt32(objReader2["iProduct"]);
                                }

                                oConsPosting.Code = Convert.ToInt32(objReader2["iCode"]);
                                oConsPosting.BookNo = Convert.ToInt32(objReader2["iBookNo"]);
                                oConsPosting.FATag = Convert.ToInt32(objReader2["iFaTag"]);
                                oConsPosting.InvTag = Convert.ToInt32(objReader2["iInvTag"]);
                                oConsPosting.CurrencyId = Convert.ToInt32(objReader2["iCurrencyId"]);
                                oConsPosting.ExchangeRate = Convert.ToDecimal(objReader2["fExchangeRate"]);
                                oConsPosting.TagId = Convert.ToInt32(objReader2["iTagId"]);
                                oConsPosting.TagValue = Convert.ToInt32(objReader2["iTagValue"]);

                                if (bIsSales && bEnableBatchNo)
                                {
                                    oConsPosting.BatchId = Convert.ToInt32(objReader2["iBatchId"]);
                                    oConsPosting.BatchNo = Convert.ToString(objReader2["sBatchNo"]);
                                    oConsPosting.MfgDate = Convert.ToInt32(objReader2["iMfDate"]);
                                    oConsPosting.ExpiryDate = Convert.ToInt32(objReader2["iExpiryDate"]);
                                    oConsPosting.fRate = Convert.ToDecimal(objReader2["fRate"]);
                                    oConsPosting.fValue1 = Convert.ToDecimal(objReader2["fQuantity"]);
                                    oConsPosting.fValue2 = Convert.ToDecimal(objReader2["fQuantity"]);
                                }

                                if (bIsSales && bRMASupport)
                                {
                                    oConsPosting.RMANo = Convert.ToString(objReader2["sRmaNo"]);
                                }

                                lstConsTagPosting.Add(oConsPosting);
                            }
                            objReader2.Close();
                        }

                        // An entry whose query returns no rows posts nothing, and the loop moves
                        // on to the next entry.
                        if ((lstConsPosting.Count()) > 0)
                        {                          
                            lstConsPosting = FillConsolidatedData(lstConsPosting, lstConsTagPosting);
                            // Posts the tag-enriched rows as the consolidated voucher type given
                            // by ConsVoucherType, under the calling user and company.
                            PostingEOD(lstConsVType[i].ConsVoucherType, iUserId, lstConsPosting, iCompanyId);
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any failure in a query, a conversion or a posting ends the whole loop here and
                // returns false.
                string strMsg = ex.ToString();
                return false;
            }
        }

        /// <summary>
        /// Attaches to each summary row the tag pairs of every tag row that shares its key:
        /// product, code, book, FA and inventory tags, base unit, currency, exchange rate and batch
        /// number. The list is changed in place and also returned. Example: if two tag rows match a
        /// summary row, with tag ids 5 and 7, that row gets a two-element arrIdNamePair holding (5,
        /// value) and (7, value).
        /// </summary>
        private List<ConsolidatedPosting> FillConsolidatedData(List<ConsolidatedPosting> lstConsPosting, List<ConsolidatedPosting> lstConsTagPosting)
        {
            if (lstConsTagPosting == null)
                return lstConsPosting;

            for (int i = 0; i < lstConsPosting.Count(); i++)
            {
                // For every summary row, the whole tag list is scanned, so the cost grows with the
                // product of the two list sizes. Fields that neither query filled keep their
                // defaults on both sides and so still compare equal.
                ConsolidatedPosting[] oConsPosting = lstConsTagPosting.Where(p => p.Product == lstConsPosting[i].Product && p.Code == lstConsPosting[i].Code
                    && p.BookNo == lstConsPosting[i].BookNo && p.FATag == lstConsPosting[i].FATag && p.InvTag == lstConsPosting[i].InvTag && p.BaseUnit == lstConsPosting[i].BaseUnit
                    && p.CurrencyId == lstConsPosting[i].CurrencyId && p.ExchangeRate == lstConsPosting[i].ExchangeRate && p.BatchNo == lstConsPosting[i].BatchNo).ToArray();

                // A summary row with no matching tag rows keeps whatever arrIdNamePair it already
                // had. No empty array is assigned to it.
                if (oConsPosting.Length > 0)
                {
                    IdNamePair[] oIdLst = new IdNamePair[oConsPosting.Length];
                    for (int j = 0; j < oConsPosting.Length; j++)
                    {
                        oIdLst[j] = new IdNamePair();
                        // IdNamePair is used here only as a pair holder. ID takes the tag master
                        // id and Tag takes the chosen tag value.
                        oIdLst[j].ID = oConsPosting[j].TagId;
                        oIdLst[j].Tag = oConsPosting[j].TagValue;
                    }
                    lstConsPosting[i].arrIdNamePair = oIdLst;
                }
            }
            return lstConsPosting;
        }
    }
}

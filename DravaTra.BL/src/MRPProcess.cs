/*
 * Gathers MRP demand lines (PIO documents and pending sales orders) from a company database and
 * maps them to MRPDocsData. It also reads screen customization captions and per-warehouse product
 * reorder policies. GetMRPDocsData assembles one SQL batch from string fragments: date
 * expressions, replenishment, product and customer filters, caller tag filters, and tag limits
 * from the user's role rights. It runs the batch, maps each row, then adds a default routing and
 * requisition extra info to every row. The static MRPGlobal.m_objCalType is read by every date
 * expression, so it must be set before these methods run. Failures inside the try blocks are
 * written to strLogFile.
 */
namespace DravaTra.BL
{
    using Focus.Common.DataStructs;
    using Focus.DatabaseFactory;
    using Focus.MRP.DataStructs;
    using DravaTra.DataStructs;
    using Focus.RD.DataStructs;
    using Focus.Transactions.BL;
    using Focus.Transactions.DataStructs;
    using Microsoft.Practices.EnterpriseLibrary.Data;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Data.SqlClient;
    using System.Linq;
    using Focus.Common.BL;

    public partial class MRPProcess
    {
        /// <summary>
        /// Returns SQL text rather than a value: an expression that yields today's date as an int
        /// through dbo.DateToInt, ready to be spliced into a query.
        /// </summary>
        public string GetDateCal()
        {
            if (MRPGlobal.m_objCalType == CalendarType.FarsiCalendar)
            {
                // Style 23 formats getdate() as yyyy-mm-dd text, and that text is what
                // dbo.GregorianToPersian receives before the result is turned into an int.
                return String.Format("dbo.DateToInt(dbo.GregorianToPersian(convert(varchar, getdate(), 23)))");
            }
            else
            {
                return "dbo.DateToInt(getDate())";
            }
        }

        /// <summary>
        /// Returns demand rows whose due date falls between dtAsOnDate and dtEndDate inclusive,
        /// both given as int dates. The rows are sorted by the safety-adjusted due date and then by
        /// document number. No matching rows gives an empty list, while any exception gives null
        /// after the message is logged. iOrderTypeFilter selects which parts of the batch are
        /// built: 0 builds both, 1 builds only sales orders, 2 builds only PIO.
        /// </summary>
        public List<MRPDocsData> GetMRPDocsData(int dtAsOnDate, int dtEndDate, int iCustomerID, int iProductID, int iReplenishmentTypeID, int iWareHouseId,
                                                List<FocusTags> lstTags, int iFATag, int iInvTag, int iCompanyId, int iUserId, int iBaseQuantityUse = 0,
                                                int iOrderTypeFilter = 0, string sRestrictOrders = "", string strSalesOrderOrPIONUmber = "")
        {
            // This voucher type is used only to load tag definitions through GetFocusTags. It is
            // replaced when the company reports a positive default sales order voucher type.
            int iSalesOrderVType = 5632;
            List<MRPDocsData> lstMrpDocs = new List<MRPDocsData>();
            Database dbMRPReader = DatabaseWrapper.GetDatabase(iCompanyId);
            DbCommand querywrapper = null;

            // The suffix is appended to table and function names such as tMrp_PIO, tCore_Data and
            // v_PendingSO, so each query reads the tables that belong to iCompanyId.
            string strSuffix = FConvert.GetSuffix(iCompanyId);
            // sjoin (lower case j) holds the tCore_Data_Tags join used by the sales order part.
            // sJoin (upper case J) holds the tMrp_PIOTags join used by the PIO part. Mixing up the
            // two would join the wrong table alias.
            string sjoin = string.Empty;
            // sTagfilter holds conditions on alias A for the sales order part. pioTagFilter holds
            // the same conditions on alias b for the PIO part.
            string sTagfilter = string.Empty;
            string sJoin = string.Empty;
            string sProductFilter = string.Empty;
            string sCustomerCodeFilter = string.Empty;
            string pioTagFilter = string.Empty;
            string sReplishmentFilter = string.Empty;
            // An ID of zero or below adds no condition. Each filter is spliced into both query
            // parts.
            sProductFilter = iProductID > 0 ? " and ProductID=" + iProductID : string.Empty;
            sCustomerCodeFilter = iCustomerID > 0 ? " and CustomerID =" + iCustomerID : string.Empty;

            string sDueDateSal = string.Empty;
            string sDueDatePiOs = string.Empty;
            string sDueDatePio = string.Empty;
            string sDueDateSOs = string.Empty;
            // Exactly one of these three flags is true when iOrderTypeFilter is 0, 1 or 2.
            bool bFilter0 = iOrderTypeFilter == 0 ? true : false;

            bool bFilterSO = iOrderTypeFilter == 1 ? true : false;
            bool bFilterPIO = iOrderTypeFilter == 2 ? true : false;
            string sRestrict = String.Empty;
            // The order-number search is a substring match on the number as it is displayed. For
            // sales orders that is sAbbr + ':' + VoucherNo, and for PIO rows it is 'PIO:' +
            // sDocNo, so searching "12" matches both PIO:12 and PIO:112. The text is bound as
            // @sOrderNumber only when it is non-empty, which matches the condition used here.
            string sSoDocWhereNumber = strSalesOrderOrPIONUmber == string.Empty ? "" : " and A.sAbbr+':' + A.VoucherNo like ('%' + @sOrderNumber + '%') ";
            string sPIODOcWhereNumber = strSalesOrderOrPIONUmber == string.Empty ? "" : " and 'PIO:' + A.sDocNo like ('%' + @sOrderNumber + '%') ";
            // sRestrictOrders is a comma-separated list of voucher types that
            // dbo.fCore_GetTableFromString splits into rows. The exclusion is spliced only into
            // the sales order part.
            if (sRestrictOrders.Length > 0)
            {
                sRestrict = " and iVoucherType not  in (Select value From dbo.fCore_GetTableFromString(@sRestrictOrders,','))";
            }

            //get default salesorder voucher type
            int iDefaultSalesOrder = GetDefaultSalOrdVtype(iCompanyId);
            if (iDefaultSalesOrder > 0 && !(iSalesOrderVType == iDefaultSalesOrder))
                iSalesOrderVType = iDefaultSalesOrder;
            MRPGlobal objmrpGlobal = new MRPGlobal();
            // The tag definitions for the chosen sales order voucher type are used below to keep
            // only the role-restricted masters that are tags of that voucher type.
            FocusTagStruct objFocusTagStruct = objmrpGlobal.GetFocusTags(iSalesOrderVType,iCompanyId,true,0);            

            // Each DueDate expression moves the due date back by iSafetyLeadTime days, with a null
            // lead time counted as 0. For example, a due date of the 15th with a lead time of 3
            // becomes the 12th. Under the Farsi calendar the int is turned into a Gregorian date,
            // shifted, written as yyyy-mm-dd, converted to Persian and turned back into an int.
            // The variables that end with "as DueDate" fill select lists. The bare ones become
            // DateSorttingField. The b.iDueDate forms serve the PIO part and the A.DueDate forms
            // serve the sales order part.
            if (MRPGlobal.m_objCalType == CalendarType.FarsiCalendar)
            {
                sDueDateSal = String.Format("dbo.DateToInt( dbo.GregorianToPersian(((Convert(varchar, DATEADD(day,-(isnull(iSafetyLeadTime,0)), dbo.IntToGregDate(b.iDueDate)),23)))) ) as DueDate");
                sDueDatePiOs = String.Format("dbo.DateToInt( dbo.GregorianToPersian(((Convert(varchar, DATEADD(day,-(isnull(iSafetyLeadTime,0)), dbo.IntToGregDate(A.DueDate)),23)))) ) as DueDate");
                sDueDatePio = " dbo.DateToInt( dbo.GregorianToPersian(((Convert(varchar, DATEADD(day,-(isnull(iSafetyLeadTime,0)), dbo.IntToGregDate(b.iDueDate)),23)))) )";
                sDueDateSOs = " dbo.DateToInt( dbo.GregorianToPersian(((Convert(varchar, DATEADD(day,-(isnull(iSafetyLeadTime,0)), dbo.IntToGregDate(A.DueDate)),23)))) )";

            }
            else
            {
                sDueDateSal = String.Format(" dbo.DateToInt(DATEADD(day, -(isnull(iSafetyLeadTime, 0)), dbo.IntToDate(b.iDueDate))) as DueDate");
                sDueDatePiOs = String.Format(" dbo.DateToInt(DATEADD(day, -(isnull(iSafetyLeadTime, 0)), dbo.IntToDate(A.DueDate))) as DueDate");
                sDueDatePio = "dbo.DateToInt(DATEADD(day, -(isnull(iSafetyLeadTime, 0)), dbo.IntToDate(b.iDueDate)))";
                sDueDateSOs = "dbo.DateToInt(DATEADD(day, -(isnull(iSafetyLeadTime, 0)), dbo.IntToDate(A.DueDate)))";
            }

            // Both matches replenishment values 0 and 1. Any other value must match exactly.
            if (iReplenishmentTypeID == (int)MRPReplenishmentType.Both)
            {
                sReplishmentFilter = " and iDefaultReplenishment in (0,1)";
            }
            else
            {
                sReplishmentFilter = " and iDefaultReplenishment=" + Convert.ToString(iReplenishmentTypeID);
            }
            string sqlMRPDocDetails = string.Empty;
            try
            {
                // For tags the caller selected, FA and inventory tags are compared directly with
                // columns on the document row. Any other master needs the tag table joined once,
                // and the Contains check keeps the join from being added twice. That master then
                // adds a condition such as " And iTag7 = 42" for master type 7 with value 42. Two
                // loops build the same conditions with the PIO alias and then with the sales order
                // alias.
                if (lstTags != null && lstTags.Count > 0)
                {

                    for (int ik = 0; ik < lstTags.Count; ik++)
                    {
                        if (lstTags[ik].iMasterType == iFATag)
                        {
                            pioTagFilter += string.Format(" And b.iFaTag = {0}", Convert.ToInt64(lstTags[ik].FieldValue));
                        }
                        else if (lstTags[ik].iMasterType == iInvTag)
                        {
                            pioTagFilter += string.Format(" And b.iInvTag = {0}", Convert.ToInt64(lstTags[ik].FieldValue));
                        }
                        else
                        {
                            if (!sJoin.Contains("tMrp_PIOTags"))
                                sJoin = string.Format("Inner Join tMrp_PIOTags{0} Tags on b.iId = Tags.iPIODetailId ", strSuffix);
                            pioTagFilter += string.Format(" And iTag{0} = {1}", lstTags[ik].iMasterType, Convert.ToInt64(lstTags[ik].FieldValue));
                        }
                    }
                    for (int ik = 0; ik < lstTags.Count; ik++)
                    {
                        if (lstTags[ik].iMasterType == iFATag)
                        {
                            sTagfilter += string.Format(" And A.iFaTag = {0}", Convert.ToInt64(lstTags[ik].FieldValue));
                        }
                        else if (lstTags[ik].iMasterType == iInvTag)
                        {
                            sTagfilter += string.Format(" And A.iInvTag = {0}", Convert.ToInt64(lstTags[ik].FieldValue));
                        }
                        else
                        {
                            if (!sjoin.Contains("tCore_Data_Tags"))
                                sjoin = string.Format("Inner Join tCore_Data_Tags{0} Tags on A.BodyId = Tags.iBodyId ", strSuffix);
                            sTagfilter += string.Format(" And iTag{0} = {1}", lstTags[ik].iMasterType, Convert.ToInt64(lstTags[ik].FieldValue));
                        }
                    }
                }

                // Role-based tag limits apply only when iUserId is greater than 1. Each returned
                // MasterRights carries in Tag a list that is spliced directly into an IN (...)
                // clause.
                if (iUserId > 1)
                {
                    List<FieldData> lstreturnvals = new List<FieldData>();
                    COptionbase objbase = new COptionbase();

                    List<MasterRights> arrMasters = objbase.CheckRoleMasters(iUserId, "1,3,5,7", ref lstreturnvals, dbMRPReader, iCompanyId);
                    // Masters the caller already filtered by an exact value are removed here. Each
                    // such master then receives only its equality condition and no IN list as
                    // well.
                    if (lstTags != null && lstTags.Count > 0)
                    {
                        for (int il = 0; il < arrMasters.Count; il++)
                        {
                            int jl = 0;
                            for (jl = 0; jl < lstTags.Count; jl++)
                            {
                                if (arrMasters[il].ID == lstTags[jl].iMasterType)
                                {
                                    // Removing an item shifts the next item into index il.
                                    // Stepping il back one means that item is still checked, and
                                    // break stops comparing the removed master.
                                    arrMasters.RemoveAt(il);
                                    il = il - 1;
                                    break;
                                }
                            }

                        }
                    }

                    List<MasterRights> arrTags = new List<MasterRights>();
                    for (int i = 0; i < arrMasters.Count; i++)
                    {
                        if (objFocusTagStruct.arrFocusTags.Where(p => p.iMasterType == arrMasters[i].ID).Count() > 0)
                        {
                            arrTags.Add(arrMasters[i]);
                        }

                    }
                    // These loops mirror the tag loops above, but they emit IN lists of permitted
                    // values instead of single values, first for the PIO part and then for the
                    // sales order part.
                    for (int i = 0; i < arrTags.Count; i++)
                    {
                        if (arrTags[i].ID == iFATag)
                        {
                            pioTagFilter += string.Format(" And b.iFaTag in ({0})", arrTags[i].Tag);
                        }
                        else if (arrTags[i].ID == iInvTag)
                        {
                            pioTagFilter += string.Format(" And b.iInvTag in ({0})", arrTags[i].Tag);
                        }
                        else
                        {
                            if (!sJoin.Contains("tMrp_PIOTags"))
                                sJoin = string.Format("Inner Join tMrp_PIOTags{0} Tags on b.iId = Tags.iPIODetailId ", strSuffix);
                            pioTagFilter += string.Format(" And iTag{0} in ({1})", arrTags[i].ID, arrTags[i].Tag);
                        }
                    }
                    for (int i = 0; i < arrTags.Count; i++)
                    {
                        if (arrTags[i].ID == iFATag)
                        {
                            sTagfilter += string.Format(" And A.iFaTag in ({0})", arrTags[i].Tag);
                        }
                        else if (arrTags[i].ID == iInvTag)
                        {
                            sTagfilter += string.Format(" And A.iInvTag in ({0})", arrTags[i].Tag);
                        }
                        else
                        {
                            if (!sjoin.Contains("tCore_Data_Tags"))
                                sjoin = string.Format("Inner Join tCore_Data_Tags{0} Tags on A.BodyId = Tags.iBodyId ", strSuffix);
                            sTagfilter += string.Format(" And iTag{0} in ({1})", arrTags[i].ID, arrTags[i].Tag);
                        }
                    }
                }
                // The declarations come first in the batch, before the selects. @iBaseQuantityUse
                // is read by the sales order select to pick between Quantity and Qty2.
                sqlMRPDocDetails += string.Format(@"declare @StartDate int ={0}
                declare @EndDate int ={1}
                declare @iBaseQuantityUse int= {2}",
                dtAsOnDate, dtEndDate, iBaseQuantityUse);


                if (bFilter0 || bFilterPIO)
                {
                    // The PIO select must keep the same column count and order as the sales order
                    // select, because the two are joined by UNION ALL. DocumentType is 2 here and
                    // 0 for sales orders, and iVoucherType is 0. Quantities come from fMRP_PIO,
                    // and AdjQty is ordered minus pending: 100 ordered with 30 pending gives
                    // AdjQty 70. The unit is UnitId when it is positive, otherwise the product's
                    // default base unit. Products of type 1 are excluded, and only the
                    // replenishment details row with irWarehouse 0 is joined.
                    sqlMRPDocDetails += string.Format(
                      @"select iDefaultReplenishment AS ReplenishmentType,'PIO:' + A.sDocNo AS DocumentNo,'PIO' AS VoucherType,0 iVoucherType, A.sDocNo VoucherNo,mCore_Product.sName AS ProductName,
                mCore_Product.sCode AS ProductCode,mCore_Product.iMasterId ProductID,A.iDate AS Date,iSafetyLeadTime SaftyLeadTime,b.iDueDate AS CustomerDueDate,
                {9},
                PIO.PIOQuantity PIOQuantity, 0 RaisedQuantity,
                PIO.PendingQuantity AS PendingQuantity,case when UnitId >0 then  UnitId else  iDefaultBaseUnit end  AS Unit,'' AS Remarks,0 iInvTag, 0 iFaTag,iBOM AS VariantID,iDefaultVendor DefaultVendorID,''  AS DefaultVendorName,
                b.iId  AS TransactionID, (PIO.PIOQuantity-PIO.PendingQuantity)  AdjQty,0 ScrapPercentage,0 AS Rate,A.iPIOId DocumentId,b.iInvTag irWarehouse,iFlushing,
                b.iId PIODetailsID,2 DocumentType ,{14} DateSorttingField from tMrp_PIO{2} AS A 
                INNER JOIN tMrp_PIODetails{2} AS b ON A.iPIOId = b.iPIOId 
                INNER JOIN fMRP_PIO{2}(0) AS PIO ON PIO.PIODetailsID = b.iId 
                {3} 
                INNER JOIN mCore_Product ON  mCore_Product.iMasterId = ProductID and mCore_Product.iProductType<>1
                Inner join muCore_Product_Replenishment On muCore_Product_Replenishment.iMasterId = ProductID
                INNER JOIN muCore_Product_Replenishment_Details ON muCore_Product_Replenishment_Details.iMasterId = ProductID And irWarehouse =0
                Inner Join muCore_Product_Units on muCore_Product_Units.iMasterId = ProductID
                Where b.iDueDate >= {0}
                and b.iDueDate <= {1} 
                {8} -- sReplishmentFilter
                {6} -- Product Filter
                {7} -- Customer Filter
                {11} {16}", dtAsOnDate, dtEndDate, FConvert.GetSuffix(iCompanyId),
                      sJoin.Length > 0 ? sJoin : string.Empty, sjoin.Length > 0 ? sjoin : string.Empty, sTagfilter.Length > 0 ? sTagfilter : "", sProductFilter.Length > 0 ? sProductFilter : "", sCustomerCodeFilter.Length > 0 ? sCustomerCodeFilter : "", sReplishmentFilter, sDueDateSal, sDueDatePiOs, pioTagFilter, iBaseQuantityUse, sDueDateSOs, sDueDatePio, sRestrict, sPIODOcWhereNumber);
                }
                if (bFilter0 || bFilterSO)
                {
                    // UNION ALL is inserted only when the PIO part was also built, so an SO-only
                    // batch starts directly with select.
                    if (bFilter0)
                    {
                        sqlMRPDocDetails += String.Format(@"
                                    UNION ALL ");
                    }
                    // Sales order rows come from v_PendingSO and are kept only when the header is
                    // authorized (iAuth 1). Pending is the chosen quantity plus the summed adjQty
                    // from vMRP_SOAdjust: Quantity 50 with adjustments totalling -20 gives pending
                    // 30 and AdjQty 20. Rows whose pending is 0 or less are dropped. When
                    // @iBaseQuantityUse is nonzero, Qty2 and the product's default base unit are
                    // used instead. The vendor is the customer when CustomerID is positive,
                    // otherwise the product's default vendor.
                    sqlMRPDocDetails += string.Format(@"
                select iDefaultReplenishment AS ReplenishmentType,  A.sAbbr+':' + A.VoucherNo AS DocumentNo, 'SO' AS VoucherType,isnull(A.VoucherType,-1) iVoucherType, A.VoucherNo VoucherNo, mCore_Product.sName AS ProductName,
                mCore_Product.sCode AS ProductCode, mCore_Product.iMasterId ProductID, A.DueDate AS Date, iSafetyLeadTime SaftyLeadTime, A.DueDate AS CustomerDueDate,
                {10},
                case when @iBaseQuantityUse = 0 then Quantity else A.Qty2 end PIOQuantity ,0 RaisedQuantity,
                ISNULL((case when @iBaseQuantityUse = 0 then Quantity else A.Qty2 end+(isnull(DoneQty.adjQty,0))),0)  AS PendingQuantity, 
                case when @iBaseQuantityUse = 0 then a.Unit else muCore_Product_Units.iDefaultBaseUnit end Unit,
                --case when a.Unit>0 then  a.Unit else  iDefaultBaseUnit end  Unit,
                '' AS Remarks,tCore_Data{2}.iInvTag iInvTag, 0 iFaTag,iBOM AS VariantID,case when isnull(A.CustomerID,0)>0 then A.CustomerID else   iDefaultVendor end  DefaultVendorID,case when isnull(A.CustomerID,0)>0 then A.CustomerName else '' end  DefaultVendorName,
                a.BodyId AS TransactionID,ISNULL(abs(DoneQty.adjQty),0) AdjQty,0 ScrapPercentage,0 AS Rate, A.BodyId DocumentId,a.iInvTag irWarehouse, iFlushing,
                a.BodyId PIODetailsID,0 DocumentType ,{13} DateSorttingField from v_PendingSO{2} AS A
				inner join tCore_Data{2} on  a.BodyId=tCore_Data{2}.iBodyId
				inner join tCore_Header{2} on tCore_Header{2}.iHeaderId=tCore_Data{2}.iHeaderId  and isnull( iAuth,0) =1
                {4}
                INNER JOIN mCore_Product ON mCore_Product.iMasterId = ProductID and mCore_Product.iProductType<>1
                Inner join muCore_Product_Replenishment On muCore_Product_Replenishment.iMasterId = ProductID
				INNER JOIN muCore_Product_Replenishment_Details ON muCore_Product_Replenishment_Details.iMasterId = ProductID And irWarehouse =0
				Inner Join muCore_Product_Units on muCore_Product_Units.iMasterId = ProductID                
                LEFT JOIN (select sum(adjQty) adjQty,iTransactionId from  vMRP_SOAdjust{2} group by iTransactionId) DoneQty on DoneQty.iTransactionId=A.BodyId
				where   ISNULL((case when @iBaseQuantityUse = 0 then Quantity else A.Qty2 end+(isnull(DoneQty.adjQty,0))),0) > 0 and   A.DueDate >= {0} and   A.DueDate <= {1}	
                {8}  --sReplishmentFilter
                {6}  -- Product Filter
                {7}  -- Customer Filter
                {5}	 -- Tag Filter
                {15} {16}", dtAsOnDate, dtEndDate, FConvert.GetSuffix(iCompanyId), sJoin.Length > 0 ? sJoin : string.Empty, sjoin.Length > 0 ? sjoin : string.Empty, sTagfilter.Length > 0 ? sTagfilter : "", sProductFilter.Length > 0 ? sProductFilter : "", sCustomerCodeFilter.Length > 0 ? sCustomerCodeFilter : "", sReplishmentFilter, sDueDateSal, sDueDatePiOs, pioTagFilter, iBaseQuantityUse, sDueDateSOs, sDueDatePio, sRestrict, sSoDocWhereNumber);
                }
                // ORDER BY is appended after every part, so it sorts the whole union and not just
                // the last select.
                sqlMRPDocDetails += string.Format(@" order by DateSorttingField,DocumentNo asc  ");
                querywrapper = dbMRPReader.GetSqlStringCommand(sqlMRPDocDetails);
                // Each parameter is added under the same condition that emitted its placeholder.
                // That keeps the command's parameters and the SQL text in step.
                if (strSalesOrderOrPIONUmber != string.Empty)
                    dbMRPReader.AddInParameter(querywrapper, "@sOrderNumber", DbType.String, strSalesOrderOrPIONUmber ?? string.Empty);
                if (sRestrictOrders.Length > 0)
                    dbMRPReader.AddInParameter(querywrapper, "@sRestrictOrders", DbType.String, sRestrictOrders);
                // In ADO.NET a timeout of 0 means the command waits with no time limit.
                querywrapper.CommandTimeout = 0;
                IDataReader objSQLDataReaderCustomer = dbMRPReader.ExecuteReader(querywrapper);

                // Column names are the aliases shared by both selects. PendingQuantity fills both
                // dPendingQuantity and dPIOPendingQuantity.
                while (objSQLDataReaderCustomer.Read())
                {
                    MRPDocsData objmrpdetails = new MRPDocsData();
                    objmrpdetails.iReplenishmentType = Convert.ToInt32(objSQLDataReaderCustomer["ReplenishmentType"]);
                    objmrpdetails.sDocumentNo = Convert.ToString(objSQLDataReaderCustomer["DocumentNo"]);
                    objmrpdetails.sVoucherType = Convert.ToString(objSQLDataReaderCustomer["VoucherType"]);
                    objmrpdetails.iVoucherType = Convert.ToInt32(objSQLDataReaderCustomer["iVoucherType"]);
                    objmrpdetails.sVoucherNo = Convert.ToString(objSQLDataReaderCustomer["VoucherNo"]);
                    objmrpdetails.sProductName = Convert.ToString(objSQLDataReaderCustomer["ProductName"]);
                    objmrpdetails.sProductCode = Convert.ToString(objSQLDataReaderCustomer["ProductCode"]);
                    objmrpdetails.iProductID = Convert.ToInt32(objSQLDataReaderCustomer["ProductID"]);
                    objmrpdetails.iDate = Convert.ToInt32(objSQLDataReaderCustomer["Date"]);
                    objmrpdetails.iSaftyLeadTime = Convert.ToInt32(objSQLDataReaderCustomer["SaftyLeadTime"]);
                    objmrpdetails.iCustomerDueDate = Convert.ToInt32(objSQLDataReaderCustomer["CustomerDueDate"]);
                    objmrpdetails.iDueDate = Convert.ToInt32(objSQLDataReaderCustomer["DueDate"]);
                    objmrpdetails.dPIOQuantity = Convert.ToDouble(objSQLDataReaderCustomer["PIOQuantity"]);
                    objmrpdetails.dRaisedQuantity = Convert.ToDouble(objSQLDataReaderCustomer["RaisedQuantity"]);
                    objmrpdetails.dPendingQuantity = Convert.ToDouble(objSQLDataReaderCustomer["PendingQuantity"]);
                    objmrpdetails.iUnitID = Convert.ToInt32(objSQLDataReaderCustomer["Unit"]);
                    objmrpdetails.sRemarks = Convert.ToString(objSQLDataReaderCustomer["Remarks"]);
                    objmrpdetails.iInvTag = Convert.ToInt32(objSQLDataReaderCustomer["iInvTag"]);
                    objmrpdetails.iFaTag = Convert.ToInt32(objSQLDataReaderCustomer["iFaTag"]);
                    objmrpdetails.iVariantID = Convert.ToInt32(objSQLDataReaderCustomer["VariantID"]);
                    objmrpdetails.iDefaultVendorID = Convert.ToInt32(objSQLDataReaderCustomer["DefaultVendorID"]);
                    objmrpdetails.sTransactionID = Convert.ToString(objSQLDataReaderCustomer["TransactionID"]);
                    objmrpdetails.dAdjQty = Convert.ToDouble(objSQLDataReaderCustomer["AdjQty"]);
                    objmrpdetails.dScrapPercentage = Convert.ToDecimal(objSQLDataReaderCustomer["ScrapPercentage"]);
                    objmrpdetails.dBuyingRate = Convert.ToDecimal(objSQLDataReaderCustomer["Rate"]);
                    objmrpdetails.iDocumentId = Convert.ToInt32(objSQLDataReaderCustomer["DocumentId"]);
                    objmrpdetails.dPIOPendingQuantity = Convert.ToDouble(objSQLDataReaderCustomer["PendingQuantity"]);
                    objmrpdetails.irWarehouse = Convert.ToInt32(objSQLDataReaderCustomer["irWarehouse"]);
                    objmrpdetails.iFlushing = Convert.ToInt32(objSQLDataReaderCustomer["iFlushing"]);
                    objmrpdetails.iPIODetailsID = Convert.ToInt32(objSQLDataReaderCustomer["PIODetailsID"]);
                    objmrpdetails.iDocumentType = Convert.ToInt32(objSQLDataReaderCustomer["DocumentType"]);
                    objmrpdetails.dReserverQty = 0;
                    objmrpdetails.sStatus = "";
                    // With reserved quantity fixed at 0, the total pending is ordered minus
                    // adjusted. A PIO row of 100 with AdjQty 70 gives 30. A sales order of 50 with
                    // AdjQty 20 also gives 30, matching its PendingQuantity.
                    objmrpdetails.dTotalPendingQty = Convert.ToDouble(objmrpdetails.dPIOQuantity - objmrpdetails.dAdjQty - objmrpdetails.dReserverQty);
                    lstMrpDocs.Add(objmrpdetails);
                }
                objSQLDataReaderCustomer.Close();
                if (lstMrpDocs.Count > 0)
                {
                    Transactions objtransaction = new Transactions();
                    // Module flags are read for the company's current year. Routing lookup happens
                    // only when the bit given by 131072 is set.
                    int iModulesImplemented = Convert.ToInt32(dbMRPReader.ExecuteScalar(CommandType.Text, "select iModulesImplemented from tCore_Company_Details where iYearId = " + FConvert.GetYearId(iCompanyId)));
                    bool bBill = (iModulesImplemented & 131072) > 0 ? true : false;
                    for (int m = 0; m < lstMrpDocs.Count; m++)
                    {
                        if (bBill)
                        {
                            // When no default routing exists, ExecuteScalar returns null and
                            // Convert.ToInt32 turns that into 0, so iRoutingId is left unset.
                            if (lstMrpDocs[m].iVariantID > 0)
                            {
                                int iroutingid = Convert.ToInt32(dbMRPReader.ExecuteScalar(CommandType.Text, "select iRoutingid from mMRP_RoutingHeader where bSetAsDefault=1  and bBOMProcess=0 and iBomId= " + lstMrpDocs[m].iVariantID));
                                if (iroutingid > 0)
                                    lstMrpDocs[m].iRoutingId = iroutingid;
                            }
                        }
                        // With replenishment type 1, PIO rows (voucher type 0) are loaded as
                        // voucher type 1 with argument 10. Type 0 keeps each row's voucher type
                        // and uses argument 13. Other replenishment values load no extra info in
                        // this loop.
                        if (iReplenishmentTypeID == 1)
                        {
                            lstMrpDocs[m].iVoucherType = lstMrpDocs[m].iVoucherType == 0 ? 1 : lstMrpDocs[m].iVoucherType;
                            lstMrpDocs[m].lstExtraInfoData = objtransaction.LoadRequisionSettingsBasedOnProduct(lstMrpDocs[m].iProductID, 10, lstMrpDocs[m].iVoucherType, lstMrpDocs[m].sVoucherNo, Convert.ToInt64(lstMrpDocs[m].sTransactionID), iCompanyId, lstMrpDocs[m].iDocumentId);
                        }
                        else if (iReplenishmentTypeID == 0)
                        {
                            lstMrpDocs[m].lstExtraInfoData = objtransaction.LoadRequisionSettingsBasedOnProduct(lstMrpDocs[m].iProductID, 13, lstMrpDocs[m].iVoucherType, lstMrpDocs[m].sVoucherNo, Convert.ToInt64(lstMrpDocs[m].sTransactionID), iCompanyId, lstMrpDocs[m].iDocumentId);
                        }

                        // Customer due date and due time entries arrive as ints in Tag. They are
                        // rewritten as display text using the active calendar type, and all other
                        // entries are left as they are.
                        if (lstMrpDocs[m].lstExtraInfoData != null && lstMrpDocs[m].lstExtraInfoData.Count > 0)
                        {
                            for (int i = 0; i < lstMrpDocs[m].lstExtraInfoData.Count; i++)
                            {
                                if (Convert.ToInt32(lstMrpDocs[m].lstExtraInfoData[i].ExtraInfo) == (int)RequisitionTags.CustomerDueDate)
                                {
                                    lstMrpDocs[m].lstExtraInfoData[i].Tag = new FDateTime(Convert.ToInt32(lstMrpDocs[m].lstExtraInfoData[i].Tag), MRPGlobal.m_objCalType).DateTime.ToString();
                                }
                                else if (Convert.ToInt32(lstMrpDocs[m].lstExtraInfoData[i].ExtraInfo) == (int)RequisitionTags.CustomerDueTime)
                                {
                                    lstMrpDocs[m].lstExtraInfoData[i].Tag = new FDateTime(MRPGlobal.m_objCalType).IntToTime(Convert.ToInt32(lstMrpDocs[m].lstExtraInfoData[i].Tag)).ToString();
                                }
                            }
                        }
                    }
                }
                return lstMrpDocs;
            }
            catch (Exception exc)
            {
                // Callers must tell a failure (null) apart from an empty result (an empty list).
                FConvert.LogFile(strLogFile, exc.Message);
                return null;
            }
            finally
            {
                // The finally block closes the connection behind the command whenever it is still
                // open, including after an exception.
                if (querywrapper != null && querywrapper.Connection.State == ConnectionState.Open)
                    querywrapper.Connection.Close();
            }
        }


        /// <summary>
        /// Reads the customization fields for one screen ID. Each field becomes a pair: ID holds
        /// the voucher type, Name the caption and Tag the field name. No exception is caught here,
        /// so database errors reach the caller.
        /// </summary>
        public List<IdNamePair> GetExtraFieldsInfo(int iScreen, int iCompanyId)
        {
            Database dbMRPReader = DatabaseWrapper.GetDatabase(iCompanyId);
            DbCommand querywrapper = null;
            IDataReader objSQLDataReaderCustomer;
            string sCommandText = String.Format(@"select iVoucherType,sFieldName,sCaption from mQC_ProdCustomizationFields where iscreenid = {0}", iScreen);
            querywrapper = dbMRPReader.GetSqlStringCommand(sCommandText);
            querywrapper.CommandTimeout = 0;
            objSQLDataReaderCustomer = dbMRPReader.ExecuteReader(querywrapper);
            List<IdNamePair> returnvals = new List<IdNamePair>();
            while (objSQLDataReaderCustomer.Read())
            {
                IdNamePair objIdName = new IdNamePair();
                objIdName.ID = Convert.ToInt32(objSQLDataReaderCustomer["iVoucherType"]);
                objIdName.Name = Convert.ToString(objSQLDataReaderCustomer["sCaption"]);
                objIdName.Tag = Convert.ToString(objSQLDataReaderCustomer["sFieldName"]);
                returnvals.Add(objIdName);
            }
            return returnvals;

        }
        public List<MRPProductsPolicyInfo> GetProductsPolicyInfo(string strProductIDs, int iWarehouseID, int iCompanyId)
        {
            Database dbMRPReader = DatabaseWrapper.GetDatabase(iCompanyId);
            DbCommand querywrapper = null;
            IDataReader objSQLDataReaderDetails = null;
            List<MRPProductsPolicyInfo> lstProductPolicyInfo = new List<MRPProductsPolicyInfo>();
            try
            {
                // A null or 0 default replenishment is shown as 'Purchase' and any other value as
                // 'Production'. The trailing * also returns every joined column, but only the
                // aliased columns are read.
                string sCommandText = string.Format(@"SELECT vp.iMasterId iProductId,sName ProductName,sCode ProductCode
                                                ,case ISNULL(pr.iDefaultReplenishment,0) When 0 then  'Purchase' ELSE 'Production' END AS ReplenishmentType, 
                                                iReorderPolicy ,fReordercycle  ReorderCycle,fSafetyStock SafetyStock,fMaxOrderQuantity MaxOrderQty,
                                                fMinOrderQuantity MinOrderQty,fReorderPoint ReordePoint,fMaxInventoryLevel MaxInventory,pr.iBOM VariantID,
                                                fReorderQuantity ReorderQty,* from 
                                                VCore_Product vp 
                                                inner join  muCore_Product_Replenishment pr  on VP.iMasterId=pr.iMasterId
                                                inner join  muCore_Product_Replenishment_Details prd on prd.iMasterid=vp.iMasterid
                                                where  irWarehouse={0} and vp.iMasterId  in (Select value From dbo.fCore_GetTableFromString(@sProductIDs,','))", iWarehouseID);
                querywrapper = dbMRPReader.GetSqlStringCommand(sCommandText);
                dbMRPReader.AddInParameter(querywrapper, "@sProductIDs", DbType.String, strProductIDs ?? string.Empty);
                querywrapper.CommandTimeout = 0;
                objSQLDataReaderDetails = dbMRPReader.ExecuteReader(querywrapper);

                while (objSQLDataReaderDetails.Read())
                {
                    // If ReorderCycle holds a fractional value, Convert.ToInt32 rounds it to the
                    // nearest integer with ties going to even, so 2.5 becomes 2 and 3.5 becomes 4.
                    MRPProductsPolicyInfo objProductPolicyInfo = new MRPProductsPolicyInfo
                    {
                        iID = Convert.ToInt32(objSQLDataReaderDetails["iProductId"]),
                        sReplenishmentType = Convert.ToString(objSQLDataReaderDetails["ReplenishmentType"]),
                        iReorderPolicy = Convert.ToInt32(objSQLDataReaderDetails["iReorderPolicy"]),
                        iReorderCycle = Convert.ToInt32(objSQLDataReaderDetails["ReorderCycle"]),
                        dSafetyStock = Convert.ToDecimal(objSQLDataReaderDetails["SafetyStock"]),
                        dMaxOrderQty = Convert.ToDecimal(objSQLDataReaderDetails["MaxOrderQty"]),
                        dMinOrderQty = Convert.ToDecimal(objSQLDataReaderDetails["MinOrderQty"]),
                        dReordePoint = Convert.ToDecimal(objSQLDataReaderDetails["ReordePoint"]),
                        dMaxInventory = Convert.ToDecimal(objSQLDataReaderDetails["MaxInventory"]),
                        dReorderQty = Convert.ToDecimal(objSQLDataReaderDetails["ReorderQty"]),
                        iVariantID = Convert.ToInt32(objSQLDataReaderDetails["VariantID"])

                    };

                    lstProductPolicyInfo.Add(objProductPolicyInfo);
                }
                objSQLDataReaderDetails.Close();
                return lstProductPolicyInfo;
            }
            catch (System.Data.SqlClient.SqlException exSQL)
            {
                FConvert.LogFile(strLogFile, exSQL.Message);
                return null;
            }
            catch (System.Exception exc)
            {
                FConvert.LogFile(strLogFile, exc.Message);
                return null;
            }
            finally
            {
                // The finally block closes the connection if it is still open, on both the success
                // path and the failure path.
                if (querywrapper.Connection.State == ConnectionState.Open)
                    querywrapper.Connection.Close();
            }
        }
    }
}

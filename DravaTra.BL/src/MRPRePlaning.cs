/*
 * Reads PIO detail lines that are marked for replanning, reads the production orders reserved
 * against such a line, and cancels, closes or restores those orders and lines in a company's
 * database. Each method gets the company's Database from its id and adds the company suffix to
 * table and function names in SQL text that it formats itself. CancelPOForPIO collects the
 * reservations of one PIO detail and calls CancelPO once per order. It picks option 3 when
 * quantity was produced and option 1 when none was. CancelPO and AdjustCloseMRPPO run their writes
 * in a transaction on their own connection, and for option 2 they call PostingToFocus8 to post a
 * voucher before committing. Read methods report failure as null or as the rows gathered so far,
 * and write methods report it as false.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using System.Linq;
using Focus.MRP.DataStructs;
using Focus.Transactions.BL;
using DravaTra.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;

namespace DravaTra.BL
{
    /// <summary>
    /// Holds no connection or transaction between calls. Every method opens its own Database from
    /// the company id it is given, so calls for different companies can use one instance.
    /// </summary>
    public class MRPRePlaning
    {
        /// <summary>
        /// Evaluated once per instance, so an instance that lives past midnight keeps the old date.
        /// Day and month are padded to two digits, while {2:d2} only sets a minimum width, so the
        /// year prints in full. 5 March 2025 gives "MRP105032025.txt".
        /// </summary>
        private string strLogFile = string.Format( "MRP1" + "{0:d2}" + "{1:d2}" + "{2:d2}.txt", DateTime.Now.Day, DateTime.Now.Month,
               DateTime.Now.Year );
        /// <summary>
        /// No method in this class assigns this field. Errors come back through ref sError
        /// parameters or through null and false results.
        /// </summary>
        public string strErrorMessage;

        /// <summary>
        /// Builds the SQL text, runs it once and maps each row into an MRPReplanningData. The tag
        /// list and, for users above id 1, the role rights both turn into filter text that is
        /// spliced into the query. The result follows the query's ordering by due date, type,
        /// product and transaction.
        /// </summary>
        public List<MRPReplanningData> GetReplanRecords(int dtAsOnDate, int dtEndDate, int iCustomerID, int iProductID,
            int iReplenishmentTypeID, int iWareHouseId, List<FocusTags> lstTags, int iFATag, int iInvTag, bool isRePlantype, int iCompanyId, int iUserId)
        {
            // strTags and strPIOTagQuery hold filters and a join written against alias A.
            // strBodyTagQuery and strProductList hold the same filters written against alias B.
            // Each pair is built in step so that the A and B versions match.
            string strTags = string.Empty;
            string strBodyTagQuery = string.Empty;
            string strPIOTagQuery = string.Empty;
            string strProductList = string.Empty;
            // The suffix for the company is added to table and function names, so the same query
            // text reaches that company's tables, for example tMrp_PIOTags plus suffix.
            string sSuffix = FConvert.GetSuffix(iCompanyId);
            List<MRPReplanningData> lstVoucherPIODetails = new List<MRPReplanningData>();
            // The Database is taken once and used both for the role-rights lookup and for the main
            // query.
            Database db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            DbCommand dbCmd = null;
            try
            {
                // A null or empty tag list leaves all four fragments empty, so no explicit tag
                // filter is added and only role rights, if any, narrow the rows.
                if (lstTags != null && lstTags.Count > 0)
                {
                    // Each tag is sorted by master type into three cases: the FA tag, the
                    // inventory tag, or any other tag. Only the third case needs the tag table
                    // join.
                    for (int item = 0; item < lstTags.Count; item++)
                    {
                        if (lstTags[item].iMasterType == iFATag)
                        {
                            // For a tag whose iMasterType equals iFATag and whose FieldValue is
                            // 12, this appends " And A.iFaTag = 12". Several tags of the same type
                            // each add their own AND, so all of them must match.
                            strTags = strTags + string.Format(" And A.iFaTag = {0}", lstTags[item].FieldValue);
                        }
                        else if (lstTags[item].iMasterType == iInvTag)
                        {
                            // The inventory tag filters on A.iInvTag directly, so no join is
                            // needed for it.
                            strTags = strTags + string.Format(" And A.iInvTag = {0}", lstTags[item].FieldValue);
                        }
                        else
                        {
                            // The join is added once, however many tags need it.
                            if (!strPIOTagQuery.Contains("tMrp_PIOTags"))
                                strPIOTagQuery = string.Format("Inner Join tMrp_PIOTags{0} Tags on A.iId = Tags.iPIODetailId ", sSuffix);
                            // Other tags are matched on a column named after their master type.
                            // With iMasterType 5 and FieldValue 9, this appends " And iTag5 = 9"
                            // and relies on the join added just above.
                            strTags = strTags + string.Format(" And iTag{0} = {1}", lstTags[item].iMasterType, lstTags[item].FieldValue);
                        }
                    }

                    // A second pass over the same tags produces the B-aliased versions of the
                    // filters, with the same order and the same values as the first pass.
                    for (int item = 0; item < lstTags.Count; item++)
                    {
                        if (lstTags[item].iMasterType == iFATag)
                        {
                            strBodyTagQuery = strBodyTagQuery + string.Format(" And B.iFaTag = {0}", lstTags[item].FieldValue);
                        }
                        else if (lstTags[item].iMasterType == iInvTag)
                        {
                            strBodyTagQuery = strBodyTagQuery + string.Format(" And B.iInvTag = {0}", lstTags[item].FieldValue);
                        }
                        else
                        {
                            // The body tag join is added only once, the same way as the PIO tag
                            // join.
                            if (!strProductList.Contains("tCore_Data_Tags"))
                                strProductList = string.Format("Inner Join tCore_Data_Tags{0} Tags on B.BodyId = Tags.iBodyId ", sSuffix);
                            strBodyTagQuery = strBodyTagQuery + string.Format(" And iTag{0} = {1}", lstTags[item].iMasterType, lstTags[item].FieldValue);
                        }
                    }
                }

                // Users with an id above 1 are limited to the tag values their role allows. Other
                // users see everything.
                if (iUserId > 1)
                {
                    List<Focus.Common.DataStructs.FieldData> masterTags = new List<Focus.Common.DataStructs.FieldData>();
                    Focus.Common.BL.COptionbase masterTagOption = new Focus.Common.BL.COptionbase();
                    // CheckRoleMasters returns one right per restricted master type. Its ID is a
                    // master type and its Tag is a comma list of allowed values, which the loops
                    // below place inside IN lists.
                    List<Focus.Common.DataStructs.MasterRights> _MasterRights = masterTagOption.CheckRoleMasters(iUserId, "1,3,5,7", ref masterTags, db, iCompanyId);

                    if (lstTags != null && lstTags.Count > 0)
                    {
                        // For example, rights for types 3, 5 and 7 combined with an explicit tag
                        // of type 5 leave rights 3 and 7. Those two then add IN filters next to
                        // the explicit filter for type 5.
                        for (int i = 0; i < _MasterRights.Count; i++ )
                        {
                            for (int j = 0; j < lstTags.Count; j++ )
                            {
                                if (_MasterRights[i].ID == lstTags[j].iMasterType)
                                {
                                    // A right on a tag the caller already filtered by explicitly
                                    // is dropped, so the explicit value wins over the user's
                                    // allowed list.
                                    _MasterRights.RemoveAt(i);
                                    // RemoveAt shifts the next right into slot i. Stepping back
                                    // keeps it from being skipped.
                                    i--;
                                    break;
                                }
                            }
                        }
                    }

                    // Each remaining right becomes an IN filter on alias A. A right whose ID
                    // equals iInvTag and whose Tag is "4,6" appends " And A.iInvTag in (4,6)".
                    for (int i = 0; i < _MasterRights.Count; i++)
                    {
                        if (_MasterRights[i].ID == iFATag)
                        {
                            strTags = strTags + string.Format(" And A.iFaTag in ({0})", _MasterRights[i].Tag);
                        }
                        else if (_MasterRights[i].ID == iInvTag)
                        {
                            strTags = strTags + string.Format(" And A.iInvTag in ({0})", _MasterRights[i].Tag);
                        }
                        else
                        {
                            // Rights on other tags share the single join with explicit tags, so a
                            // user who has both explicit tags and rights still gets only one join.
                            if (!strPIOTagQuery.Contains("tMrp_PIOTags"))
                                strPIOTagQuery = string.Format("Inner Join tMrp_PIOTags{0} Tags on A.iId = Tags.iPIODetailId ", sSuffix);
                            strTags = strTags + string.Format(" And iTag{0} in ({1})", _MasterRights[i].ID, _MasterRights[i].Tag);
                        }
                    }

                    // Repeats the rights filters for alias B, in the same order as the A version.
                    for (int i = 0; i < _MasterRights.Count; i++)
                    {
                        if (_MasterRights[i].ID == iFATag)
                        {
                            strBodyTagQuery = strBodyTagQuery + string.Format(" And B.iFaTag in ({0})", _MasterRights[i].Tag);
                        }
                        else if (_MasterRights[i].ID == iInvTag)
                        {
                            strBodyTagQuery = strBodyTagQuery + string.Format(" And B.iInvTag in ({0})", _MasterRights[i].Tag);
                        }
                        else
                        {
                            // The body tag join is shared the same way between explicit tags and
                            // rights.
                            if (!strProductList.Contains("tCore_Data_Tags"))
                                strProductList = string.Format("Inner Join tCore_Data_Tags{0} Tags on B.BodyId = Tags.iBodyId ", sSuffix);
                            strBodyTagQuery = strBodyTagQuery + string.Format(" And iTag{0} in ({1})", _MasterRights[i].ID, _MasterRights[i].Tag);
                        }
                    }
                }

                // Only {0}, {1}, {2}, {4} and {5} reach the SQL. {2} is always 2, which makes the
                // replenishment CASE fall to its ELSE branch, so every type passes. @Product,
                // @PIO, @Documents, @iWarehouse and @CustomerID are declared empty or 0, so their
                // filters also pass every row. The start date is raised to today when it lies in
                // the past. Rows are kept only when some PIO quantity is still unproduced, the
                // adjusted quantity is above zero and the actual quantity differs from the PIO
                // quantity.
                string strQuery = string.Format(
                                                "declare @Documents as varchar(max) =N''  \r\n                                                "
                                              + "declare @PIO as varchar(100) = ''\r\n"
                                              + "declare @StartDate as int ={0}  \r\n                                                "
                                              + "declare  @EndDate as int = {1}\r\n                                                "
                                              + "declare @ReplenishmentTypeID int={2}\r\n                                                "
                                              + "declare @Product as VARCHAR(max) = ''  \r\n                                                "
                                              + "declare @iWarehouse int = 0\r\n                                                "
                                              + "declare  @CustomerID int= 0\r\n                                                "
                                              + "CREATE  table  #PIOIDS (PIOID VARCHAR(10))      \r\n"
                                              + "insert into #PIOIDS\r\n                                                "
                                              + "Select CAST(value as int)  from fCore_GetTableFromString(@PIO,',')\r\n                                                "
                                              + "Declare @ProdCnt int\r\n"
                                              + "set @ProdCnt = 0\r\n                                                "
                                              + "CREATE table  #ProductTable (ProductID VARCHAR(10))      \r\n                                                "
                                              + "if rtrim(@Product) <> ''\r\n                                                begin\r\n                                                "
                                              + "INSERT INTO #ProductTable (ProductID)      \t\t\r\n                                                "
                                              + "SELECT Master_Id FROM dbo.fMRP_GetProductHierarchy(@Product)\r\n                                                "
                                              + "Set @ProdCnt = @@rowcount\r\n                                                end\r\n                                                "
                                              + "CREATE  table  #WarehouseTable (WarehouseID VARCHAR(10))        \r\n                                                "
                                              + "INSERT INTO #WarehouseTable (WarehouseID)\r\n                                                "
                                              + "SELECT Master_Id FROM dbo.[fMRP_GetWarehouseHierarchy](case @iWarehouse When 0 Then '' else cast(@iWarehouse as varchar(10)) end)\r\n                                                "  
                                              + "SELECT  2 iType,  A.ReplenishmentType ,sDocumentNo, a.VoucherNo, ProductName, ProductCode, ProductID, Date, "
                                              + "DueDate as CustomerDueDate, \r\n                                                (DueDate-(isnull(A.SaftyLeadTime, 0)))as DueDate, PendingQuantity, "
                                              + "A.Unit, CustomerID, \r\n                                                CustomerName,'' CustomerCode, A.DefaultVendorID, "
                                              + " DefaultVendorName, TransactionID ,AdjQty,2 DocumentType,0 ReserverQty, A.iInvTag,A.iFaTag,0 UnitID,\r\n                                                "
                                              + "A.VariantID ,ScrapPercentage,ProductionType ,ProductionTypeID ,Rate  ,iRoutingId,786110 VoucherType,DocumentId,TransactionID, \r\n"
                                              + "0  iWIPAccount,\r\n"
                                              + "A.sFlushing,ReorderPolicyName,ReorderPolicy ,ReorderCycle , SafetyStock ,MaxOrderQty ,MinOrderQty ,-1 as SpecificVendorID,\r\n                                                "
                                              + "ReordePoint ,MaxInventory ,ReorderQty,a.PIOQuantity,AdjQty PlannedQuantity,isnull(ProducedQty,0) ProducedQuantity,"
                                              + "(a.PIOQuantity - isnull(ProducedQty,0)) PIOPendingQuantity,a.PIODetailsID,a.dActualQuantity\r\n                                                "
                                              + "FROM  dbo.fMRP_PIO" + sSuffix + "(0) A\r\n                                                "
                                              + "{4}--PIOFilter\r\n                                                left join mMRP_RoutingHeader RoutingHeader "
                                              + "on A.VariantID = RoutingHeader.iBomId and RoutingHeader.bSetAsDefault = 1 \r\n                                                "
                                              + "left Join ( Select iReqTransactionId iReserveBy, Sum(isnull(fQtyProduced,0)) ProducedQty "
                                              + "From tCore_ReservedStock" + sSuffix + "\r\n                                                "
                                              + "Inner Join tMRP_prodorderbody" + sSuffix + " On iFullfillTransId = iMasterID\r\n                                                "
                                              + "Inner Join (Select Sum(dDoneNow) ProducedQty,iProdorder,iProductId from tMRP_wipbody" + sSuffix + " Group by iProdorder,iProductId) as rct \r\n" +
                                              "on rct.iProdOrder =tMRP_prodorderbody" + sSuffix + ".iProdOrderId and rct.iProductId = iItem " +
                                              "where iResDocType = 1 and iType = 11\r\n                                                "
                                              + "Group by iReqTransactionId)\r\n                                                "
                                              + "as PIOProduced on iReserveBy = a.PIODetailsID\r\n                                                "
                                              + "where a.bRePlanRequired = 1\r\n                                                "
                                              + "{5}\r\n"
                                              + "and  (a.PIOQuantity - isnull(ProducedQty,0)) > 0 And a.bRePlanCompleted = 0 And AdjQty >0\r\n                                                "
                                              + "And (A.DueDate) >= case  when @StartDate < (dbo.DateToInt(getdate())) then dbo.DateToInt(getdate()) else @StartDate  end\r\n                                                "
                                              + "and  (A.DueDate) <=Case when @EndDate is null then (A.DueDate) else (@EndDate) End\r\n                                                "
                                              + "and A.ReplenishmentTypeID = case @ReplenishmentTypeID when 0 then 0 when 1 then 1 else A.ReplenishmentTypeID End\r\n                                                "
                                              + "and A.ProductID  in (Case when @ProdCnt> 0 then(SELECT ProductID FROM   #ProductTable) else A.ProductID End)\r\n                                                "
                                              + "and  DocumentId  in (case when @Documents <> '' then(SELECT PIOID FROM   #PIOIDS  ) else DocumentId End )\r\n                                                "
                                              + "And A.iInvTag = Case when @iWarehouse > 0 then @iWarehouse else A.iInvTag End\r\n                                                "
                                              + "And CustomerID = case @CustomerID when 0 then CustomerID else @CustomerID End\r\n"
                                              + "and dActualQuantity!=PIOQuantity\t\r\n                                                "
                                              + "order by DueDate, iType, ProductID, A.TransactionID",
                                              dtAsOnDate, dtEndDate, 2, FConvert.GetSuffix(iCompanyId), strPIOTagQuery.Length > 0 ? strPIOTagQuery : string.Empty, strBodyTagQuery.Length > 0 ? strBodyTagQuery : "");

                // Everything, including the filters, is already inside the command text, so the
                // command carries no parameters.
                dbCmd = db.GetSqlStringCommand(strQuery);
                // The reader is read to the end below. Any exception thrown while reading drops
                // the whole list.
                IDataReader idrReader = db.ExecuteReader(dbCmd);

                // Builds one object per row. Fields with no matching column are set to fixed
                // values in the same pass.
                while (idrReader.Read())
                {
                    MRPReplanningData MRPVoucherPIODetail = new MRPReplanningData();
                    // iType is the constant 2 from the query, not the ReplenishmentType column.
                    MRPVoucherPIODetail.iReplenishmentType = Convert.ToInt32(idrReader["iType"]);
                    // CustomerDueDate keeps the raw due date, while DueDate has the safety lead
                    // time taken off. A due date of 500 with SaftyLeadTime 3 gives DueDate 497 and
                    // CustomerDueDate 500.
                    MRPVoucherPIODetail.iCustomerDueDate = Convert.ToInt32(idrReader["CustomerDueDate"]);
                    MRPVoucherPIODetail.iDueDate = Convert.ToInt32(idrReader["DueDate"]);
                    MRPVoucherPIODetail.sDocumentNo = Convert.ToString(idrReader["sDocumentNo"]);
                    MRPVoucherPIODetail.sVoucherNo = Convert.ToString(idrReader["VoucherNo"]);
                    MRPVoucherPIODetail.sProductName = Convert.ToString(idrReader["ProductName"]);
                    MRPVoucherPIODetail.sProductCode = Convert.ToString(idrReader["ProductCode"]);
                    // ProductID, CustomerID and the other integer columns go through
                    // Convert.ToInt32, so a NULL in any of them throws and the method returns
                    // null.
                    MRPVoucherPIODetail.iProductID = Convert.ToInt32(idrReader["ProductID"]);
                    // UnitID is the constant 0 selected by the query. The unit is carried only as
                    // the text in sUnit.
                    MRPVoucherPIODetail.iUnitID = Convert.ToInt32(idrReader["UnitID"]);
                    MRPVoucherPIODetail.sUnit = Convert.ToString(idrReader["Unit"]);
                    MRPVoucherPIODetail.iCustomerID = Convert.ToInt32(idrReader["CustomerID"]);
                    MRPVoucherPIODetail.sCustomerName = Convert.ToString(idrReader["CustomerName"]);
                    MRPVoucherPIODetail.sCustomerCode = Convert.ToString(idrReader["CustomerCode"]);
                    MRPVoucherPIODetail.iDate = Convert.ToInt32(idrReader["Date"]);
                    // Convert.ToInt32 rounds fractional quantities to the nearest whole number,
                    // with halves going to the even neighbour: 2.5 becomes 2 and 3.5 becomes 4.
                    MRPVoucherPIODetail.dPendingQuantity = Convert.ToInt32(idrReader["PendingQuantity"]);
                    // iProductionStratDate, iPriority and the ids set to 0 below have no column in
                    // this query. They start at zero here.
                    MRPVoucherPIODetail.iProductionStratDate = 0;
                    MRPVoucherPIODetail.iDefaultVendorID = Convert.ToInt32(idrReader["DefaultVendorID"]);
                    MRPVoucherPIODetail.sDefaultVendorName = Convert.ToString(idrReader["DefaultVendorName"]);
                    MRPVoucherPIODetail.sTransactionID = Convert.ToString(idrReader["TransactionID"]);
                    // AdjQty is rounded to a whole number in the same way as PendingQuantity.
                    // PlannedQuantity reads the same column without rounding.
                    MRPVoucherPIODetail.dAdjQty = Convert.ToInt32(idrReader["AdjQty"]);
                    MRPVoucherPIODetail.iPriority = 0;
                    // DocumentType is the constant 2 from the query, so every record reports the
                    // same document type.
                    MRPVoucherPIODetail.iDocumentType = Convert.ToInt32(idrReader["DocumentType"]);
                    MRPVoucherPIODetail.iMRPID = 0;
                    MRPVoucherPIODetail.iMainProductID = 0;
                    MRPVoucherPIODetail.iParentID = 0;
                    MRPVoucherPIODetail.iMainProdID = 0;
                    MRPVoucherPIODetail.iProductionOrderID = 0;
                    MRPVoucherPIODetail.iInvTag = Convert.ToInt32(idrReader["iInvTag"]);
                    MRPVoucherPIODetail.iFaTag = Convert.ToInt32(idrReader["iFaTag"]);
                    MRPVoucherPIODetail.iVariantID = Convert.ToInt32(idrReader["VariantID"]);
                    MRPVoucherPIODetail.dRaisedQuantity = 0;
                    // ScrapPercentage and Rate keep their fractions because they are read as
                    // decimal.
                    MRPVoucherPIODetail.dScrapPercentage = Convert.ToDecimal(idrReader["ScrapPercentage"]);
                    MRPVoucherPIODetail.dBuyingRate = Convert.ToDecimal(idrReader["Rate"]);
                    // irWarehouse and iInvTag are both filled from the iInvTag column, so the two
                    // fields always hold the same value.
                    MRPVoucherPIODetail.irWarehouse = Convert.ToInt32(idrReader["iInvTag"]);
                    // SpecificVendorID is the constant -1 from the query.
                    MRPVoucherPIODetail.iSpecificVendorID = Convert.ToInt32(idrReader["SpecificVendorID"]);
                    // iWIPAccount is the constant 0 from the query.
                    MRPVoucherPIODetail.iWIPAccount = Convert.ToInt32(idrReader["iWIPAccount"]);
                    // The flushing column is turned into an int. A value that cannot be converted
                    // throws, and the method returns null.
                    MRPVoucherPIODetail.Flushing = Convert.ToInt32(idrReader["sFlushing"]);
                    // iRoutingId is NULL when the variant has no default routing header.
                    MRPVoucherPIODetail.iRoutingId = idrReader["iRoutingId"] == DBNull.Value ? 0 : Convert.ToInt32(idrReader["iRoutingId"]);
                    MRPVoucherPIODetail.sReorderPolicyName = Convert.ToString(idrReader["ReorderPolicyName"]);
                    MRPVoucherPIODetail.iReorderPolicy = Convert.ToInt32(idrReader["ReorderPolicy"]);
                    MRPVoucherPIODetail.iReorderCycle = Convert.ToInt32(idrReader["ReorderCycle"]);
                    MRPVoucherPIODetail.dSafetyStock = Convert.ToDecimal(idrReader["SafetyStock"]);
                    MRPVoucherPIODetail.dMaxOrderQty = Convert.ToDecimal(idrReader["MaxOrderQty"]);
                    MRPVoucherPIODetail.dMinOrderQty = Convert.ToDecimal(idrReader["MinOrderQty"]);
                    MRPVoucherPIODetail.dReordePoint = Convert.ToDecimal(idrReader["ReordePoint"]);
                    MRPVoucherPIODetail.dMaxInventory = Convert.ToDecimal(idrReader["MaxInventory"]);
                    MRPVoucherPIODetail.dReorderQty = Convert.ToDecimal(idrReader["ReorderQty"]);
                    // PIOQuantity and PIOPendingQuantity are read as double, while the planned and
                    // actual quantities are read as decimal.
                    MRPVoucherPIODetail.dPIOQuantity = Convert.ToDouble(idrReader["PIOQuantity"]);
                    // PlannedQuantity is AdjQty under another name, read as decimal without the
                    // rounding applied to dAdjQty. With AdjQty 2.5, dPlannedQty is 2.5 and dAdjQty
                    // is 2.
                    MRPVoucherPIODetail.dPlannedQty = Convert.ToDecimal(idrReader["PlannedQuantity"]);
                    // PIOPendingQuantity is the PIO quantity less what has been produced against
                    // it. 100 ordered and 30 produced gives 70.
                    MRPVoucherPIODetail.dPIOPendingQuantity = Convert.ToDouble(idrReader["PIOPendingQuantity"]);
                    MRPVoucherPIODetail.iPIODetailsID = Convert.ToInt32(idrReader["PIODetailsID"]);
                    // dActualQty is the quantity that MRPPIODisCardChanges later writes back into
                    // fQuantity when it is non-zero.
                    MRPVoucherPIODetail.dActualQty = Convert.ToDecimal(idrReader["dActualQuantity"]);
                    // dReserverQty is not read from the row, so this uses whatever value the
                    // object starts with. With PIOQuantity 100, AdjQty 40 and a reserve of 0, the
                    // result is 60.
                    MRPVoucherPIODetail.dTotalPendingQty = Convert.ToDecimal(MRPVoucherPIODetail.dPIOQuantity - MRPVoucherPIODetail.dAdjQty - MRPVoucherPIODetail.dReserverQty);

                    lstVoucherPIODetails.Add(MRPVoucherPIODetail);
                }

                // Returns an empty list, not null, when no row passes the filters.
                return lstVoucherPIODetails;

            }
            catch (Exception)
            {
                // Every failure, including a bad column conversion, yields null rather than a
                // partial list.
                return null;
            }
        }

        /// <summary>
        /// This procedure is to get Production Details for the PIO Detail.
        /// </summary>
        /// <param name="iPIODetailId">PIO ID</param>
        /// <returns>List of MRP Production Details.</returns>
        public List<MRPPIODetails> MRPGetPIODetails(int iPIODetailId, int iCompanyID)
        {
            // The connection is created inside the Database calls. The finally block below closes
            // it through the command.
            Database db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyID);
            DbCommand dbDBCmd = null;

            // The first SELECT only fills a variable and the PRINT returns no rows, so the
            // reader's first result set is the hierarchy select.
            try
            {
                // Collects the production orders reserved against the PIO detail as a comma list,
                // then expands it to the full production hierarchy. With no reservations, the list
                // stays NULL.
                string strQry = string.Format(
                                                        "declare @stringPOIds nvarchar(MAX)\r\n" + "select @stringPOIds = coalesce(@stringPOIds + ', ', '') +"
                                                        + "cast( tMrp_ProdOrder{1}.iProdOrderId as nvarchar(20))  From mMRP_StkReserve{1}\r\n                                                "
                                                        + "Inner Join tMrp_ProdOrderBody{1} On iReserveID = iMasterID\r\n                                                "
                                                        + "inner join tMrp_ProdOrder{1} on tMrp_ProdOrderBody{1}.iProdOrderId = tMrp_ProdOrder{1}.iProdOrderId\r\n                                                "
                                                        + "inner join tmrp_Piodetails{1} PIODetails on PIODetails.iId = iReserveBy\r\n                                                "
                                                        + "where iDocumentType = 2 and iReserveType = 3 \r\n                                                "
                                                        + "and PIODetails.iId ={0}\r\n                                                print @stringPOIds\r\n                                                "
                                                        + "select {0} PIODetailsId,tMrp_ProdOrder{1}.iProdOrderId  POID ,tMrp_ProdOrder{1}.iDate PODate, iStartDate,tMrp_ProdOrder{1}.bMRPDone,\r\n                                                "
                                                        + "case when tMrp_ProdOrder{1}.iMainProdId=0 then  iRoutingId else 0 "
                                                        + "end iMainRoutingId  ,iRoutingId\r\n                                                ,iScheduleID "
                                                        + "from  fMrp_GetCompleteProductionHierarchy{1}(@stringPOIds)\r\n                                                "
                                                        + "inner join tMrp_ProdOrder{1} on tMrp_ProdOrder{1}.iProdOrderId=Master_Id", iPIODetailId, FConvert.GetSuffix(iCompanyID));

                // The whole batch, including the variable build-up, runs as one text command.
                dbDBCmd = db.GetSqlStringCommand(strQry);
                // A timeout of 0 lets the hierarchy query run without a time limit.
                dbDBCmd.CommandTimeout = 0;
                // Each row is one production order in the hierarchy under the reserved orders.
                IDataReader idrProdOrder = db.ExecuteReader(dbDBCmd);

                // Stays empty when the PIO detail has no reservations or the hierarchy function
                // returns nothing.
                List<MRPPIODetails> lstProdDetails = new List<MRPPIODetails>();

                while (idrProdOrder.Read())
                {
                    MRPPIODetails lstDetails = new MRPPIODetails();
                    // PIODetailsId is the id passed in, echoed by the query as a constant, so it
                    // is the same on every row.
                    lstDetails.iPIODetailsId = Convert.ToInt32(idrProdOrder["PIODetailsId"]);
                    lstDetails.iPOID = Convert.ToInt32(idrProdOrder["POID"]);
                    lstDetails.iPODate = Convert.ToInt32(idrProdOrder["PODate"]);
                    lstDetails.iOrderStartDt = Convert.ToInt32(idrProdOrder["iStartDate"]);
                    lstDetails.bMRPDone = Convert.ToBoolean(idrProdOrder["bMRPDone"]);
                    // iRoutingId is the order's own routing. iMainRoutingId repeats it only for
                    // the top order, where iMainProdId is 0, and is 0 for child orders.
                    lstDetails.iRoutingId = Convert.ToInt32(idrProdOrder["iRoutingId"]);
                    lstDetails.iMainRoutingId = Convert.ToInt32(idrProdOrder["iMainRoutingId"]);
                    // iScheduleID is read as Int64, unlike the other ids, which are read as Int32.
                    lstDetails.iScheduleId = Convert.ToInt64(idrProdOrder["iScheduleID"]);

                    lstProdDetails.Add(lstDetails);
                }

                // Closing the reader ends the result before the list is returned. The finally
                // block still runs afterwards.
                idrProdOrder.Close();
                return lstProdDetails;
            }
            catch (Exception)
            {
                // Any failure, including a NULL in a column converted above, gives null instead of
                // a partial list.
                return null;
            }
            finally
            {
                // The reader is closed only on success, so the connection is closed here on every
                // path.
                if (dbDBCmd != null && dbDBCmd.Connection != null && dbDBCmd.Connection.State == ConnectionState.Open)
                    dbDBCmd.Connection.Close();
            }
        }

        /// <summary>
        /// Maps each row of the routing hierarchy function for a product and quantity into a
        /// RoutingHierarchy, with the quantity kept as decimal.
        /// </summary>
        public List<RoutingHierarchy> MRPGetRoutingHierarchyRePlanOrder(int iProduct, decimal dQuantity, int iCompanyID)
        {
            Database db;
            IDataReader idrRoutingHier = null;
            DbCommand dbCmd = null;
            List<RoutingHierarchy> lstRoutingHier = new List<RoutingHierarchy>();
            try
            {
                // Getting the database is inside the try, so a failure here also returns the empty
                // list.
                db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyID);
                // The quantity is formatted with the current culture's decimal separator.
                dbCmd = db.GetSqlStringCommand(string.Format("select * from fmrp_GetRoutingHierarchy({0},{1})", iProduct, dQuantity));
                // Removes the time limit, the same way as the PIO detail hierarchy query.
                dbCmd.CommandTimeout = 0;
                idrRoutingHier = db.ExecuteReader(dbCmd);

                while (idrRoutingHier.Read())
                {
                    // A NULL in any of the four columns throws, and the method falls through to
                    // the catch with the rows already added.
                    RoutingHierarchy lstRouting = new RoutingHierarchy()
                    {
                        iRoutingId = Convert.ToInt32(idrRoutingHier["iRoutingID"]),
                        iParentRoutingId = Convert.ToInt32(idrRoutingHier["iParentRoutingId"]),
                        iProduct = Convert.ToInt32(idrRoutingHier["iProduct"]),
                        dQty = Convert.ToDecimal(idrRoutingHier["dQuantity"])
                    };
                    lstRoutingHier.Add(lstRouting);
                }

                // The reader is closed only on this path. In the catch, the rows gathered so far
                // are returned directly.
                idrRoutingHier.Close();

                return lstRoutingHier;
            }
            catch (Exception)
            {
                // On failure, the rows read so far are returned instead of null.
                return lstRoutingHier;
            }
        }

        /// <summary>
        /// Cancels every production order reserved against one PIO detail. Orders with produced
        /// quantity take option 3 and have their reservation re-created. The rest take option 1 and
        /// are only cancelled. Each order commits in its own transaction, so a failure stops the
        /// loop but leaves earlier orders cancelled.
        /// </summary>
        public bool CancelPOForPIO(MRPPurchaseOrderPostingStructReplan objPurchaseOrderPostingStruct, int iPIODetailId, int iMainProduct,
           decimal dProducedQty, int iOptionType, ref string sError, ref List<POCancelStatus> lstobjstatus, int iUserId,int iCompanyId)
        {
            // Both locals are set inside the try, so a failure to get the database also returns
            // false.
            Database db = null;
            DbCommand dbDBCmd = null;
            try
            {
                db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
                // Returns one row per type-3 reservation made by the PIO detail as document type
                // 2. The WIP join is a left join, so an order with nothing produced comes back
                // with ProducedQty 0 and iProductId 0.
                string strQuery2 = string.Format(@"Select iReserveBy, isnull(ProducedQty,0)ProducedQty,tMrp_ProdOrder{1}.iProdOrderId iProdorder,isnull( rct.iProductId,0) iProductId,
                                                tMrp_ProdOrderBody{1}.iMasterID POBOdyId, tMrp_PIODetails{1}.iID PIODetailsId,tMrp_ProdOrder{1}.iProdOrderId POID,tMrp_ProdOrder{1}.iDate PODate,
                                                tMrp_ProdOrder{1}.bMRPDone From mMRP_stkreserve{1}
                                                Inner Join tMrp_ProdOrderBody{1} On iReserveID = iMasterID
                                                inner join tMrp_ProdOrder{1} on tMrp_ProdOrderBody{1}.iProdOrderId = tMrp_ProdOrder{1}.iProdOrderId
                                                left Join(Select Sum(dDoneNow) ProducedQty, iProdorder, iProductId from tmrp_WIPBody{1} Group by iProdorder, iProductId) as rct
                                                on rct.iProdOrder = tMrp_ProdOrderBody{1}.iProdOrderId and rct.iProductId = iItem
                                                inner join tMrp_PIODetails{1} on tMrp_PIODetails{1}.iId = iReserveBy
                                                where iDocumentType = 2 and iReserveType = 3 and tMrp_PIODetails{1}.iId = {0}",
                                                      iPIODetailId,FConvert.GetSuffix(iCompanyId));

                dbDBCmd = db.GetSqlStringCommand(strQuery2);

                // The reader is read to the end and closed before any CancelPO call. CancelPO then
                // opens its own connection and transaction.
                IDataReader idrReservations = db.ExecuteReader(dbDBCmd);
                // The three lists grow together, one entry per reservation row, so index i in each
                // refers to the same row.
                List<MRPStockReservation> arrStkReserves = new List<MRPStockReservation>();
                List<int> arrPOs = new List<int>();
                List<bool> arrPOBOMDone = new List<bool>();
                MRPStockReservation objStkReservation;

                while (idrReservations.Read())
                {
                    objStkReservation = new MRPStockReservation();
                    // Reservation type, reserve type and warehouse are fixed at 0. Document type 2
                    // matches the query's filter.
                    objStkReservation.iReservationType = 0;
                    objStkReservation.iDocumentType = 2;
                    // Taken from the parameter. The query filters on this same id, so it equals
                    // the row's iReserveBy.
                    objStkReservation.iReserveBy = iPIODetailId;
                    objStkReservation.iReserveType = 0;
                    // The production order body line that holds the reservation becomes
                    // iReserveID.
                    objStkReservation.iReserveID = Convert.ToInt32(idrReservations["POBOdyId"]);
                    // Comes from the WIP join and is 0 when the order has no WIP entries.
                    objStkReservation.iProductID = Convert.ToInt32(idrReservations["iProductId"]); ;
                    // Both dates take the production order date, so the reservation date and
                    // reserve date are the same.
                    objStkReservation.iDate = Convert.ToInt32(idrReservations["PODate"]);
                    objStkReservation.iDate1 = Convert.ToInt32(idrReservations["PODate"]);
                    objStkReservation.iWarehouseID = 0;
                    // Holds the produced quantity, not the reserved quantity. It decides which
                    // option each order takes below.
                    objStkReservation.dQuantity = Convert.ToDouble(idrReservations["ProducedQty"]);

                    arrStkReserves.Add(objStkReservation);
                    // The production order id passed to CancelPO, and the index that keeps the
                    // three lists in step.
                    arrPOs.Add(Convert.ToInt32(idrReservations["iProdorder"]));
                    arrPOBOMDone.Add(Convert.ToBoolean(idrReservations["bMRPDone"]));
                }

                idrReservations.Close();

                // Orders are cancelled in row order. With two orders that produced 5 and 0, the
                // first is cancelled with option 3 and the second with option 1.
                for (int i = 0; i < arrPOs.Count; i++)
                {
                    POCancelStatus objstatus = new POCancelStatus();
                    bool blnissued = true;

                    // Any produced quantity above zero chooses option 3. Exactly zero chooses
                    // option 1.
                    if (arrStkReserves[i].dQuantity > 0)
                    {
                        // The whole reservation list goes in as lstRec. The produced quantity of
                        // entry i goes in as dProducedQty, which CancelPO uses in its PDR quantity
                        // update.
                        blnissued = CancelPO(objPurchaseOrderPostingStruct, arrPOs[i], arrStkReserves[i].iProductID,
                            Convert.ToDecimal(arrStkReserves[i].dQuantity), 3, ref sError, ref objstatus, iUserId, iCompanyId, arrStkReserves);
                        // The status is added before the result is checked, so on failure the last
                        // entry in lstobjstatus belongs to the order that failed.
                        lstobjstatus.Add(objstatus);
                        if (!blnissued)
                        {
                            // Stops at the first failure. Later orders are not tried, and the
                            // orders already cancelled stay cancelled.
                            return false;
                        }
                    }
                    else
                    {
                        blnissued = CancelPO(objPurchaseOrderPostingStruct, arrPOs[i], arrStkReserves[i].iProductID,
                            Convert.ToDecimal(arrStkReserves[i].dQuantity), 1, ref sError, ref objstatus, iUserId, iCompanyId, arrStkReserves);
                        lstobjstatus.Add(objstatus);
                        if (!blnissued)
                        {
                            return false;
                        }
                    }
                }
                // Also returned when no reservation was found, because the loop then never runs.
                return true;
            }
            catch (Exception)
            {
                // sError is not set on this path, so the caller gets false with whatever sError
                // held before.
                return false;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Cancels a production order and its full hierarchy in one transaction. Option 1 only
        /// cancels, option 2 also posts a replacement voucher and reserves against it, and option 3
        /// re-creates the produced reservation. Returns false with sError set on each failure path.
        /// </summary>
        public bool CancelPO(MRPPurchaseOrderPostingStructReplan objPurchaseOrderPostingStruct, int iPOId, int iMainProduct,
           decimal dProducedQty, int iOptionType, ref string sError, ref POCancelStatus objstatus,int iUserId,int iCompanyId, List<MRPStockReservation> lstRec=null)
        {
            // The transaction and connection are declared outside the try so that the catch can
            // roll back and the finally can close.
            Database db = null;
            DbConnection dbConnection = null;
            DbTransaction transaction = null;
            DbCommand dbDBCmd = null;
            db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            // Reads the company's module bit mask for the current year id. This happens before the
            // connection opens and outside any transaction.
            int iModulesImplemented = Convert.ToInt32(db.ExecuteScalar(CommandType.Text, "select iModulesImplemented from tCore_Company_Details where iYearId = " + FConvert.GetYearId(iCompanyId)));
            // True when the Production bit or the VMI bit is set in the mask.
            bool blnPlan = ((iModulesImplemented & (int)Modules.Production) > 0) || ((iModulesImplemented & (int)Modules.VMI) > 0) ;
            try
            {
                // The using disposes the connection on exit. The finally also closes it, which
                // covers the early returns.
                using (dbConnection = db.CreateConnection())
                {
                    dbConnection.Open();

                    // Every write below goes through this transaction. Reads run through db
                    // without it.
                    transaction = dbConnection.BeginTransaction(IsolationLevel.ReadUncommitted);
                    string strQuery;
                    // iStatus is reused for the row count of each write, and each check below
                    // looks only at the latest count.
                    int iStatus = 0;
                    int iVariantId = 0;

                    // IsNull turns a missing variant into 0. If no order matches, ExecuteScalar
                    // returns null, which also converts to 0, and the call returns false.
                    strQuery = string.Format("select IsNull(iVaraintId,0) from tMrp_ProdOrder{1} where iProdOrderId={0}", iPOId,FConvert.GetSuffix(iCompanyId));
                    dbDBCmd = db.GetSqlStringCommand(strQuery);
                    // This read runs through db and not through the transaction, so it does not
                    // see any uncommitted writes on the transaction's connection.
                    iVariantId = Convert.ToInt32(db.ExecuteScalar(dbDBCmd));

                    // Check whether POs or replenishment orders are in process
                    if (iVariantId > 0)
                    {
                        // Filled with one entry per order in the hierarchy that has issues. Orders
                        // with no issues add no row.
                        List<IdNamePair> arrPOList = new List<IdNamePair>();
                        // Sums issued quantity per order in the hierarchy, skipping orders already
                        // cancelled (status 4).
                        strQuery = string.Format(@"select isnull(Sum (isnull(fQuantity,0)),0) cnt,iProductionOrderiD,sProdOrderNo from tmrp_Issues{1}  
                                                    Inner Join tMrp_ProdOrder{1} On tMrp_ProdOrder{1}.iProdOrderId = tmrp_Issues{1}.iProductionOrderID And iOrderStatus <> 4
                                                    where iProductionOrderID in (Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{1}('{0}')) 
                                                    Group By iProductionOrderiD,sProdOrderNo", iPOId,FConvert.GetSuffix(iCompanyId));
                        // The hierarchy function receives the order id as quoted text.
                        dbDBCmd = db.GetSqlStringCommand(strQuery);
                        IDataReader dr = db.ExecuteReader(dbDBCmd);

                        while (dr.Read())
                            arrPOList.Add(new IdNamePair() { ID = Convert.ToInt32(dr[1]), Tag = Convert.ToDouble(dr[0]), Name = Convert.ToString(dr[2]) });

                        bool blnIssue = false;
                        // The reader is closed before the WIP counts below reuse db.
                        dr.Close();

                        // Every order is checked before deciding, so all blocking order numbers
                        // are collected, not just the first.
                        for (int i = 0; i < arrPOList.Count; i++)
                        {
                            // Counts WIP entries for the order. Zero means material was issued but
                            // nothing has been recorded as worked on.
                            strQuery = string.Format("Select Count(iProdOrder) From tmrp_WIPBody{1} Where iProdOrder ={0}", arrPOList[i].ID,FConvert.GetSuffix(iCompanyId));
                            dbDBCmd = db.GetSqlStringCommand(strQuery);
                            int iCnt = Convert.ToInt32(db.ExecuteScalar(dbDBCmd));

                            // An order that has issued material but no WIP entries blocks the
                            // whole cancellation. Its number is collected so the caller can show
                            // which orders are issued.
                            if (iCnt == 0)
                            {
                                objstatus.bIssued = true;
                                objstatus.arrPOListIssued.Add(arrPOList[i].Name);
                                blnIssue = true;
                            }
                        }

                        // Returns before any write has been made. sError is left unchanged, and
                        // objstatus.bIssued carries the reason.
                        if (blnIssue)
                        {
                            return false;
                        }

                        // Stays null unless option 2 finds a type-3 reservation. The option-2
                        // insert below depends on it.
                        MRPStockReservation objstkRes = null;

                        // The first type-3 reservation is read before the deletes below remove it,
                        // so the replacement voucher's reservation can reuse its document type,
                        // reserve-by, dates and warehouse.
                        if (iOptionType == 2)
                        {
                            strQuery = string.Format(@"Select * From mMRP_StkReserve{1} where iReserveType = 3 
                                        And iReserveID in (Select iMasterID From tMrp_ProdOrderBody{1} where iProdOrderId = {0})", iPOId,FConvert.GetSuffix(iCompanyId));

                            dbDBCmd = db.GetSqlStringCommand(strQuery);
                            IDataReader iDRStkRes = db.ExecuteReader(dbDBCmd);

                            if (iDRStkRes.Read())
                            {
                                objstkRes = new MRPStockReservation();
                                objstkRes.iReservationType = 0;
                                objstkRes.iDocumentType = Convert.ToInt32(iDRStkRes["iDocumentType"]);
                                objstkRes.iReserveBy = Convert.ToInt32(iDRStkRes["iReserveBy"]);
                                objstkRes.iReserveType = Convert.ToInt32(iDRStkRes["iReserveType"]);
                                objstkRes.iReserveID = Convert.ToInt32(iDRStkRes["iReserveID"]);
                                objstkRes.iProductID = Convert.ToInt32(iDRStkRes["iProductID"]);
                                objstkRes.iDate = Convert.ToInt32(iDRStkRes["iDate"]);
                                objstkRes.iDate1 = Convert.ToInt32(iDRStkRes["iReserveDate"]);
                                objstkRes.iWarehouseID = Convert.ToInt32(iDRStkRes["iWarehouseID"]);
                            }

                            iDRStkRes.Close();

                        }

                        // Remove reservations made
                        strQuery = string.Format("Delete From mMRP_StkReserve{0} where iDocumentType = 4 And iReserveBy in (Select iPDRID From tMRP_IssueToProduction{0}\r\n                                                where iProdOrderId in  (Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{0}('{1}') ))", FConvert.GetSuffix(iCompanyId), iPOId);

                        // The second delete is added to the same batch. The count checked next
                        // therefore covers both the document-type-4 and the reserve-type-3
                        // deletes.
                        strQuery = strQuery + string.Format("Delete From mMRP_StkReserve{0} where iReserveType = 3 And iReserveID in (Select iMasterID From tMrp_ProdOrderBody{0}\r\n                                                where iProdOrderId in  (Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{0}('{1}') ))", FConvert.GetSuffix(iCompanyId), iPOId);

                        // Runs inside the transaction, so a later rollback restores the deleted
                        // reservations.
                        dbDBCmd = db.GetSqlStringCommand(strQuery);
                        // A positive count means at least one reservation was removed from the
                        // hierarchy.
                        iStatus = db.ExecuteNonQuery(dbDBCmd, transaction);

                        // If no reservation was deleted, nothing further changes, and the call
                        // fails with "Problem in Stock Delete".
                        if (iStatus > 0)
                        {
                            // Update PDR to the latest issues
                            // Only for those PDRs which are delinked with issues issued
                            strQuery = string.Format(@"delete  from tMRP_DepReqLinks{1} where iDRID in (
                                                        select iDRId  From tMRP_DependentRequirements{1} where  iPDRID in
                                                        (Select iPDRID From tMRP_PlannedDependentRequirement{1} where iPDRID in (select iPDRID from tMRP_IssueToProduction{1} where iProdOrderId in 
                                                        (Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{1}('{0}')) 
                                                        And iissToProdId not in (select iIssToProdId from tMRP_Issues{1} where iProductionOrderiD in (  Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{1}('{0}'))))))

                                                        Delete From tMRP_DependentRequirements{1}
                                                            where iPDRId in (Select iPDRId From tMRP_PlannedDependentRequirement{1} where iPDRId in (select iPDRId from tMRP_IssueToProduction{1} where iProdOrderId in ( Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{1}('{0}'))
                                                        And iIssToProdId not in (select iIssToProdId from tMRP_Issues{1} where iProductionOrderiD in (  Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{1}('{0}')))))

                                                        delete from tMRP_PDRStockReservationLink{1} where iPDRId in (select iPDRId from tMRP_IssueToProduction{1} where iProdOrderId in ( Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{1}('{0}')) 
                                                        And iIssToProdId not in (select iissToProdId from tMRP_Issues{1} where iProductionOrderiD in (  Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{1}('{0}'))))


                                                        delete from tMRP_PlannedDependentRequirement{1} where iPDRId in (select iPDRId from tMRP_IssueToProduction{1} where iProdOrderId in ( Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{1}('{0}')) 
                                                        And iIssToProdId not in (select iissToProdId from tMRP_Issues{1} where iProductionOrderiD in (  Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{1}('{0}'))))

                                                        delete from tMRP_IssueToProduction{1} where iProdOrderId  in ( Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{1}('{0}')) And
                                                        iIssToProdId not in (select iIssToProdId from tMRP_Issues{1} where iProductionOrderiD in (
                                                        Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{1}('{0}'))) ", iPOId,FConvert.GetSuffix(iCompanyId));

                            // The five deletes go from link tables up to tMRP_IssueToProduction.
                            // The earlier statements find their rows through that table, so it
                            // must be cleared last or they would match nothing.
                            dbDBCmd = db.GetSqlStringCommand(strQuery);
                            // This count is replaced by the next update before anything checks it,
                            // so deleting no PDR rows does not by itself fail the call.
                            iStatus = db.ExecuteNonQuery(dbDBCmd, transaction);

                            // Updating the Quantity Issued in tMRP_PlannedDependentRequirement
                            strQuery = string.Format(@"Update tMRP_PlannedDependentRequirement{5} Set fQuantity = CASE WHEN IssQty < dQty then IssQty ELSE dQty END From tMRP_IssueToProduction{5} 
                                                        Left join (Select  Sum(Issues.fQuantity) IssQty,iIssToProdID From tMRP_Issues{5} Issues Group By iIssToProdId) Iss On Iss.iIssToProdId = tMRP_IssueToProduction{5}.iIssToProdId
                                                        Left join (select dQty,iProductId from fMRP_GetBOMVariantWithAlternate ({1},{2},{3},1,1,2)  )BOM on BOM.iProductId=tMRP_IssueToProduction{5}.iProductID  
                                                        -- commented for testing and added above line                                              
                                                        --Left join (select dQty,iProduct from fMRP_GetBOMVariantWithAlternate ({1},{2},{3},1,1,2,{4},1,0)  )BOM on BOM.iProduct=IssueToProduction.iProductID
                                                        Where tMRP_PlannedDependentRequirement{5}.iPDRID =tMRP_IssueToProduction{5}.iPDRID And tMRP_IssueToProduction{5}.iProdOrderId  in (Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{5}('{0}'))", iPOId, iMainProduct, dProducedQty, iVariantId, System.DateTime.Now.ToShortDateString(),FConvert.GetSuffix(iCompanyId));

                            // Caps each PDR quantity at the smaller of issued and BOM quantity:
                            // issued 8 against BOM 10 gives 8, issued 12 gives 10. With no issues
                            // IssQty is NULL, the comparison is not true, and the ELSE keeps the
                            // BOM quantity.
                            dbDBCmd = db.GetSqlStringCommand(strQuery);
                            // The count from this update is the iStatus tested in the decision
                            // below.
                            iStatus = db.ExecuteNonQuery(dbDBCmd, transaction);

                            // To Update Status to CANCELLED for the PO lines
                            strQuery = string.Format("select count(*) IssuesCnt from tmrp_issues{1} where iProductionOrderiD in (Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{1}('{0}') )", iPOId,FConvert.GetSuffix(iCompanyId));
                            // Counts all issues in the hierarchy, including those of orders
                            // already cancelled.
                            dbDBCmd = db.GetSqlStringCommand(strQuery);
                            // A hierarchy with no issues passes the next check even when the PDR
                            // update changed no rows.
                            int iCntIssues = Convert.ToInt32(db.ExecuteScalar(dbDBCmd));

                            // Cancellation goes ahead when the PDR update touched rows, or when
                            // the hierarchy has no issues at all.
                            if (iStatus > 0 || iCntIssues == 0)
                            {
                                // The same status update runs twice in one batch, so iStatus
                                // counts each order twice. The cancel-user and cancel-date
                                // assignments sit inside an SQL comment, so {2} and {3} are
                                // formatted but never written.
                                strQuery = string.Format(@"Update tMrp_ProdOrder{1} Set bCancelled =1, iOrderStatus = 4
                                                        --,iCancelUserId={2},iCancelDate ={3}  
                                                        where iProdOrderId in (Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{1}('{0}'))
                                update tMrp_ProdOrder{1} Set bCancelled =1, iOrderStatus = 4 where  iProdOrderId in (Select Master_Id From dbo.fMRP_GetCompleteProductionHierarchyIDs{1}('{0}'))  ", iPOId, FConvert.GetSuffix(iCompanyId), iUserId, new Date().GetToday(MRPGlobal.m_objCalType).Value);

                                // Both status updates share one command and run inside the
                                // transaction.
                                dbDBCmd = db.GetSqlStringCommand(strQuery);
                                // The count includes both statements in the batch, so one order
                                // gives 2.
                                iStatus = db.ExecuteNonQuery(dbDBCmd, transaction);


                                // Zero means no order in the hierarchy matched the id, and the
                                // call fails with "Problem in Production Order Status Update".
                                if (iStatus > 0)
                                {
                                    if (iOptionType == 2)
                                    {
                                        // Filled by PostingToFocus8 with the posted transaction
                                        // ids. The insert below reads the ids from the status
                                        // object instead.
                                        List<long> lstTransId = new List<long>();
                                        // The voucher is posted through the transactions layer,
                                        // not through this DbTransaction. A later failure that
                                        // rolls back here cannot undo a voucher that has already
                                        // posted.
                                        VoucherPostStatus objPostStatus = PostingToFocus8(objPurchaseOrderPostingStruct, ref sError,iUserId, iCompanyId, ref lstTransId);

                                        // Only a posted voucher leads to the new reservation and
                                        // the commit. Any other result rolls back every write
                                        // above.
                                        if (objPostStatus.Posted)
                                        {
                                            // Requires objstkRes, which is set only when the
                                            // option-2 lookup found a reservation. The values are
                                            // positional, so they must follow the table's column
                                            // order. The new reservation has reserve type 1 and
                                            // points at the first posted transaction id, with the
                                            // quantity of the first purchase line.
                                            strQuery = string.Format(@"Insert into mMRP_stkReserve{9} Values (0,{0},{1},{2},{3},{4},{5},'{6}',0,0,'{7}',{8})", objstkRes.iDocumentType,
                                                objstkRes.iReserveBy,1, objPostStatus.TransIds[0],
                                               objPurchaseOrderPostingStruct.arrPurchaseOrderData[0].iProductID,
                                               objPurchaseOrderPostingStruct.arrPurchaseOrderData[0].dQty, objstkRes.iDate,objstkRes.iDate1,objstkRes.iWarehouseID,FConvert.GetSuffix(iCompanyId));
                                            // The insert's row count is stored but not checked, so
                                            // the commit follows whatever it reports.
                                            dbDBCmd = db.GetSqlStringCommand(strQuery);
                                            iStatus = db.ExecuteNonQuery(dbDBCmd, transaction);
                                            // Commits the reservation deletes, PDR cleanup, status
                                            // change and new reservation together.
                                            transaction.Commit();
                                        }
                                        else
                                        {
                                            // Undoes the deletes and the status change. The
                                            // message shown comes from the posting status, not
                                            // from this method.
                                            transaction.Rollback();
                                            sError = objPostStatus.Messages[0].ToString();
                                            // Returns false with sError holding the first message
                                            // reported by the posting.
                                            return false;
                                        }
                                    }
                                    else if (iOptionType == 3)
                                    {
                                        // Re-creates a type-3 reservation from the first entry of
                                        // lstRec only, carrying its produced quantity. Callers
                                        // that pass option 3 must supply lstRec.
                                        strQuery = string.Format(@"Insert into mMRP_stkReserve{9}(iReservType,DocumentType,ReserveBy,ReserveType,ReserveID,iProcuctID,dQty,dtDate,iLocation,bReservationType,ReserveDate,iWareHouseID) 
                                                                                   Values (0,{0},{1},{2},{3},{4},{5},'{6}',0,0,'{7}',{8})",
                                           lstRec[0].iDocumentType,
                                           lstRec[0].iReserveBy, 3, lstRec[0].iReserveID,
                                           lstRec[0].iProductID,
                                           lstRec[0].dQuantity, lstRec[0].iDate, lstRec[0].iDate1, lstRec[0].iWarehouseID,
                                            FConvert.GetSuffix(iCompanyId));
                                        // Runs in the same transaction as the cancellation, so the
                                        // produced reservation is re-created only if the
                                        // cancellation commits.
                                        dbDBCmd = db.GetSqlStringCommand(strQuery);
                                        iStatus = db.ExecuteNonQuery(dbDBCmd, transaction);
                                        // Commits the whole cancellation together with the
                                        // re-created reservation.
                                        transaction.Commit();
                                    }
                                    else
                                    {
                                        // Option 1, and any option other than 2 or 3, commits the
                                        // cancellation with no further reservation or posting.
                                        transaction.Commit();
                                    }
                                }
                                else
                                {
                                    sError = "Problem in Production Order Status Update";
                                    transaction.Rollback();

                                    return false;
                                }

                            }
                            else
                            {
                                sError = "Problem in PDR Data Update";
                                transaction.Rollback();
                                return false;
                            }
                        }
                        else
                        {
                            sError = "Problem in Stock Delete";
                            transaction.Rollback();

                            return false;
                        }
                    }
                    else
                    {
                        // No write has run yet. The call returns false with sError unchanged.
                        return false;
                    }
                }

                // Reached only after one of the commits above.
                return true;
            }
            catch (Exception ex)
            {
                // Covers exceptions before the transaction exists, such as a failure to open the
                // connection.
                if (transaction != null)
                {
                    transaction.Rollback();
                }

                // The exception message replaces any error text set earlier in the call.
                sError = ex.Message;
                return false;
            }
            finally
            {
                // Runs on every path, including the early returns inside the using block.
                if (dbConnection != null)
                    dbConnection.Close();
            }
        }

        /// <summary>
        /// Builds one voucher body line per purchase order line and posts it. When arrFocusBodyTags
        /// is not null, it must have an entry for every line.
        /// </summary>
        public VoucherPostStatus PostingToFocus8(MRPPurchaseOrderPostingStructReplan objPurchaseOrderPostingStruct, ref string sError, int iLogInId, int iCompanyId, ref List<long> TransIds)
        {
            // Posting happens in one call at the end. An exception anywhere while building the
            // header or lines is reported through sError and an empty status.
            try
            {
                //Providing details for Header of Posting
                Transaction objTransaction = new Transaction();
                // Created, modified and voucher dates all take today's date in the calendar held
                // by MRPGlobal.
                objTransaction.Header = new TransHeader();
                objTransaction.Header.CreatedByUser = objPurchaseOrderPostingStruct.strUser;
                objTransaction.Header.CreatedDate = new Date().GetToday(MRPGlobal.m_objCalType).Value;
                // Created and modified times are the same moment, so the voucher starts out
                // unmodified.
                objTransaction.Header.CreatedTime = (int)Focus.Common.DataStructs.Time.Now;
                objTransaction.Header.ModifiedDate = objTransaction.Header.CreatedDate;
                objTransaction.Header.ModifiedTime = objTransaction.Header.CreatedTime;
                objTransaction.Header.Date = objTransaction.Header.CreatedDate;
                objTransaction.Header.DocNo = "";
                objTransaction.Header.EditingLocation = 0;
                // The login id is recorded as both creator and modifier. The user names come from
                // the posting structure.
                objTransaction.Header.EnteredBy = iLogInId;
                objTransaction.Header.ModifiedBy = iLogInId;
                objTransaction.Header.ModifiedByUser = objPurchaseOrderPostingStruct.strUser;
                objTransaction.Header.ModifiedDiffLoc = false;
                objTransaction.Header.ProductionSize = 0;
                // The voucher type is whatever the caller set on the posting structure. This
                // method does not choose it.
                objTransaction.Header.VoucherType = objPurchaseOrderPostingStruct.iPostingVoucherType;

                List<TransBody> lstTransBody = new List<TransBody>();
                TransBody objTransBody;

                // One body line per purchase order line, in array order, so body tag set i belongs
                // to purchase line i.
                for (int i = 0; i < objPurchaseOrderPostingStruct.arrPurchaseOrderData.Length; i++)
                {
                    objTransBody = new TransBody();
                    // Collects tags other than FA, inventory and due date. Header tags are added
                    // to it after the body tags.
                    List<IdNamePair> transPairs = new List<IdNamePair>();
                    if (objPurchaseOrderPostingStruct.arrFocusBodyTags != null)
                    {
                        for (int j = 0; j < objPurchaseOrderPostingStruct.arrFocusBodyTags[i].Count; j++)
                        {
                            // When one line's tags contain the same master type twice, the later
                            // value wins for FA, inventory and due date.
                            if (objPurchaseOrderPostingStruct.arrFocusBodyTags[i][j].iMasterType == objPurchaseOrderPostingStruct.iFATag)
                            {
                                objTransBody.FATag = objPurchaseOrderPostingStruct.arrFocusBodyTags[i][j].FieldValue;
                            }
                            else if (objPurchaseOrderPostingStruct.arrFocusBodyTags[i][j].iMasterType == objPurchaseOrderPostingStruct.iInvTag)
                            {
                                objTransBody.InvTag = objPurchaseOrderPostingStruct.arrFocusBodyTags[i][j].FieldValue;
                            }
                            else if (objPurchaseOrderPostingStruct.arrFocusBodyTags[i][j].iMasterType == -2)
                            {
                                // Master type -2 carries the due date, not a tag.
                                objTransBody.DueDate = objPurchaseOrderPostingStruct.arrFocusBodyTags[i][j].FieldValue;
                            }
                            else
                            {
                                IdNamePair transPair = new IdNamePair();
                                transPair.ID = objPurchaseOrderPostingStruct.arrFocusBodyTags[i][j].iMasterType;
                                transPair.Tag = objPurchaseOrderPostingStruct.arrFocusBodyTags[i][j].FieldValue;
                                transPairs.Add(transPair);
                            }
                        }
                    }

                    // Header tags are applied after body tags, so a header FA or inventory tag
                    // replaces the body value on every line.
                    if (objPurchaseOrderPostingStruct.arrFocusHeaderTags != null)
                    {
                        // Header tags are added to every line, so a voucher with three lines gets
                        // the header tag list three times, once per line.
                        for (int j = 0; j < objPurchaseOrderPostingStruct.arrFocusHeaderTags.Length; j++)
                        {
                            if (objPurchaseOrderPostingStruct.arrFocusHeaderTags[j].iMasterType == objPurchaseOrderPostingStruct.iFATag)
                            {
                                objTransBody.FATag = objPurchaseOrderPostingStruct.arrFocusHeaderTags[j].FieldValue;
                            }
                            else if (objPurchaseOrderPostingStruct.arrFocusHeaderTags[j].iMasterType == objPurchaseOrderPostingStruct.iInvTag)
                            {
                                objTransBody.InvTag = objPurchaseOrderPostingStruct.arrFocusHeaderTags[j].FieldValue;
                            }
                            else
                            {
                                IdNamePair transPair = new IdNamePair();
                                transPair.ID = objPurchaseOrderPostingStruct.arrFocusHeaderTags[j].iMasterType;
                                transPair.Tag = objPurchaseOrderPostingStruct.arrFocusHeaderTags[j].FieldValue;
                                transPairs.Add(transPair);
                            }
                        }
                    }
                    // Body tags come first in the array and header tags after them.
                    objTransBody.Tags = transPairs.ToArray();
                    // The vendor of the line is posted as the Book of that body line.
                    objTransBody.Book = objPurchaseOrderPostingStruct.arrPurchaseOrderData[i].iVendorID;
                    objTransBody.Sales = new TransSales();
                    // Unit, quantity, product and rate come straight from the purchase line.
                    // OrigRate is given the purchase line's rate as is.
                    objTransBody.Sales.Unit = objPurchaseOrderPostingStruct.arrPurchaseOrderData[i].iUnitID;
                    objTransBody.Sales.Quantity = objPurchaseOrderPostingStruct.arrPurchaseOrderData[i].dQty;
                    objTransBody.Sales.Product = objPurchaseOrderPostingStruct.arrPurchaseOrderData[i].iProductID;
                    objTransBody.Sales.OrigRate = objPurchaseOrderPostingStruct.arrPurchaseOrderData[i].dRate;

                    lstTransBody.Add(objTransBody);
                }
                // Body lines keep the order of arrPurchaseOrderData.
                objTransaction.BodyData = lstTransBody.ToArray();

                Focus.Transactions.BL.Transactions objTrans = new Focus.Transactions.BL.Transactions();
                // bInfPresent is set before posting, and the call uses the log id from the posting
                // structure, not the login id.
                objTrans.bInfPresent = true;
                // The returned status, not an exception, tells whether the voucher posted. sError
                // may be filled by the posting call.
                VoucherPostStatus objPostStatus = objTrans.PostVoucherWithTrans(objTransaction, objPurchaseOrderPostingStruct.iLogId, iCompanyId, iLogInId, ref  sError, false, false);

                if (objPostStatus.Posted)
                {
                    // The posted voucher number is stored on the posting structure for the caller
                    // to read.
                    objPurchaseOrderPostingStruct.sVoucherNo = objPostStatus.VoucherNo;
                    // TransIds is replaced with a new list and not added to.
                    TransIds = objPostStatus.TransIds.ToList();
                    return objPostStatus;
                }

                // An unposted status is returned as is. Callers check Posted and read Messages
                // themselves.
                return objPostStatus;
            }
            catch (Exception ex)
            {
                // Connection and remote-server failures are both reported as an expired session,
                // so the user is asked to log in again.
                if (ex.Message.Contains(@"Unable to connect to the remote server"))
                    sError = "Your session has been expired Please Relogin";
                else if (ex.Message.Contains(@"Server was unable to process request"))
                    sError = "Your session has been expired Please Relogin";
                else
                {
                    // Any other exception message is passed through unchanged.
                    sError = ex.Message;
                }
                // Returned on any exception, so callers get a status object instead of an
                // exception.
                return new VoucherPostStatus();
            }
        }

        /// <summary>
        /// Restores the PIO detail's quantity and due date to their actual values and clears the
        /// replan flag. The quantity is restored only when dActualQuantity is non-zero. The voucher
        /// number is matched as text against sDocNo.
        /// </summary>
        public bool MRPPIODisCardChanges(int iVoucherNo, int iProductID, int PIOID, int iCompanyId)
        {
            // All four locals start null. The transaction is created only after the connection
            // opens.
            Database db = null;
            DbTransaction objDbTransaction = null;
            DbConnection objDbConnection = null;
            DbCommand dbDBCmd = null;
            db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            try
            {
                using (objDbConnection = db.CreateConnection())
                {
                    objDbConnection.Open();
                    // objDbTransaction is still null at this point, so a new transaction always
                    // begins here.
                    if (objDbTransaction == null)
                    {
                        objDbTransaction = objDbConnection.BeginTransaction(IsolationLevel.ReadUncommitted);
                    }

                    // With dActualQuantity 50, fQuantity becomes 50 and dActualQuantity is reset
                    // to 0. With dActualQuantity 0, fQuantity keeps its value. The due date
                    // returns to iActualDueDate in both cases.
                    string strQuery = string.Format(@"Update tMrp_PIODetails{3} set fQuantity=(case when dActualQuantity !=0 then dActualQuantity else fQuantity end),dActualQuantity=0,
                                               iDueDate=iActualDueDate, bRePlanRequired=0
                                                where iPIOId in (select iPIOId from tMrp_PIO{3} where sDocNo='{0}') and iProductID={1} and iId={2}",
                                            iVoucherNo, iProductID, PIOID,FConvert.GetSuffix(iCompanyId));
                    // All three keys must match: the PIO header found by document number, the
                    // product and the detail id.
                    dbDBCmd = db.GetSqlStringCommand(strQuery);
                    // A single statement, so the count is the number of detail rows restored.
                    int iStatus = Convert.ToInt32(db.ExecuteNonQuery(dbDBCmd, objDbTransaction));
                    // No matching row counts as failure and is rolled back.
                    if (iStatus == 0)
                    {
                        objDbTransaction.Rollback();
                        return false;
                    }
                    else
                    {
                        // Commits when at least one row matched.
                        objDbTransaction.Commit();
                        return true;
                    }
                }
            }
            catch (Exception)
            {
                // The connection is disposed by the using block whether or not a rollback runs.
                if (objDbTransaction != null) objDbTransaction.Rollback();
                return false;
            }
        }

        /// <summary>
        /// To Adjust PO that are partially children have produced items with close PO option
        /// </summary>
        /// <param name="iPOId">Production order id</param>
        /// <param name="iMainProduct">Main Product</param>
        /// <param name="dProducedQty">Qty Produced</param>
        /// <param name="iOptionType">Cancel and post? 2. yes 3. no</param>
        /// <param name="objPurchaseOrderPostingStruct">Posting Structure For Savings</param>
        /// <param name="sError">Catching System Error</param>
        /// <returns>false - Failure, true - Success</returns>
        public bool AdjustCloseMRPPO(long iPOId, int iMainProduct, decimal dProducedQty, int iOptionType,
            MRPPurchaseOrderPostingStructReplan objPurchaseOrderPostingStruct, ref string sError,int loginId,int iCompanyId,int iUserId=0, ProdPreferences objProdPreferences=null)
        {
            // Both transaction and connection are set inside the try, but this method's catch does
            // not use them.
            Database db = null;
            DbConnection dbConnection = null;
            DbTransaction transaction = null;
            DbCommand dbDBCmd = null;
            db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);

            // Reads the module bit mask for the current year id before the connection opens.
            int iModulesImplemented = Convert.ToInt32(db.ExecuteScalar(CommandType.Text, "select iModulesImplemented from tCore_Company_Details where iYearId = " + FConvert.GetYearId(iCompanyId)));
            bool blnVmi = (iModulesImplemented & (int)Modules.VMI) > 0;
            bool blnMRP = (iModulesImplemented & (int)Modules.Mrp) > 0;

            try
            {
                using (dbConnection = db.CreateConnection())
                {
                    dbConnection.Open();
                    
                    // Only the status updates below run on this transaction.
                    transaction = dbConnection.BeginTransaction(IsolationLevel.ReadUncommitted);
                    string strQuery;
                    int iStatus = 0;
                    int iVariantId = 0;

                    // Only when the caller passes no preferences.
                    if (objProdPreferences == null)
                    {
                        // Builds default preferences from the company currency's round-off and
                        // rounding type and the number of quantity decimals.
                        // RefreshProductionRates uses these.
                        DefaultCurrency objDefCurrency = MRPGlobal.GetDefCurrency(iCompanyId);
                        objProdPreferences = new ProdPreferences();
                        objProdPreferences.DecimalsInQty = (byte)MRPGlobal.GetNoOfDecimalsInQuantity(iCompanyId);
                        objProdPreferences.GeneralRoundOff = objDefCurrency.GeneralRoundOff;
                        objProdPreferences.RoundingType = (Focus.Common.DataStructs.RoundingType)(int)objDefCurrency.RoundingType;
                    }

                    // The variant is read outside the transaction. An order with no variant
                    // returns false before any change.
                    strQuery = string.Format("select IsNull(iVaraintId,0) from tmrp_ProdOrder{1} where iProdOrderId={0}", iPOId,FConvert.GetSuffix(iCompanyId));
                    dbDBCmd = db.GetSqlStringCommand(strQuery);
                    iVariantId = Convert.ToInt32(db.ExecuteScalar(dbDBCmd));

                    if (iVariantId > 0)
                    {
                        bool blnStat = true;
                        // Release and suspension run only when the Mrp or VMI bit is set. The rate
                        // refresh inside the loop checks Production or VMI instead, so a mask with
                        // Mrp but not Production suspends orders without refreshing rates.
                        bool blnPlanning = (iModulesImplemented & (int)Modules.Mrp) > 0 || (iModulesImplemented & (int)Modules.VMI)>0;
                        if (blnPlanning)
                        {
                            ReleaseStocks objReleaseStocks = new ReleaseStocks();
                            RaiseProductionOrder objRaise = new RaiseProductionOrder();

                            // Unlike the functions CancelPO uses, this hierarchy function receives
                            // the order id as a bare number, not as quoted text.
                            strQuery = string.Format("Select Master_Id From fMrp_GetCompleteProductionHierarchy{0}({1})", FConvert.GetSuffix(iCompanyId), iPOId);
                            dbDBCmd = db.GetSqlStringCommand(strQuery);
                            dbDBCmd.CommandType = CommandType.Text;

                            // The reader stays open across the loop, while other commands run for
                            // each order.
                            IDataReader dr = db.ExecuteReader(dbDBCmd);
                            Focus.Transactions.BL.Transactions txnCost = new Focus.Transactions.BL.Transactions();

                            // One refresh request is shared by every order in the loop. Only the
                            // order id passed to RefreshProductionRates changes.
                            RefreshRatesData refData = new RefreshRatesData();
                            // Rates are refreshed for today only, so start and end are the same
                            // day.
                            refData.iStartDate = (int)new Date().GetToday(MRPGlobal.GetCalType(iCompanyId));
                            refData.iEndDate = (int)new Date().GetToday(MRPGlobal.GetCalType(iCompanyId));
                            // loginId and iUserId are separate parameters, and iUserId defaults to
                            // 0 when the caller leaves it out.
                            refData.iLogId = loginId;
                            refData.iUserId = iUserId;

                            while (dr.Read())
                            {
                                // Only the result for the last order in the hierarchy survives in
                                // blnStat. Stock release and rate refresh do not take this
                                // transaction, so a later rollback leaves them done.
                                blnStat = objRaise.ReleaseReserveStockFromClosePO(Convert.ToInt64(dr[0]), iCompanyId, loginId);
                                if ((iModulesImplemented & (int)Modules.Production) > 0 || (iModulesImplemented & (int)Modules.VMI) > 0)
                                    txnCost.RefreshProductionRates(refData, objProdPreferences, iCompanyId, true, Convert.ToInt64(dr[0]));

                                // Closing suspends orders with status 6 instead of cancelling them
                                // with status 4. iStatus holds only the count from the last order
                                // updated.
                                strQuery = string.Format("update tMrp_ProdOrder{1} Set bSuspended =1, iOrderStatus = 6 where  iProdOrderId in ({0})", Convert.ToInt64(dr[0]),FConvert.GetSuffix(iCompanyId));
                                dbDBCmd = db.GetSqlStringCommand(strQuery);
                                // The update runs inside the transaction, so a later rollback
                                // undoes the suspensions but not the stock release or rate
                                // refresh.
                                iStatus = db.ExecuteNonQuery(dbDBCmd, transaction);
                            }


                            // Closed after the loop, before anything commits or rolls back.
                            dr.Close();

                        }

                        // Both checks see only the last order of the loop. When planning is off,
                        // no update runs, iStatus stays 0 and the call fails with "Problem in PO
                        // Status Update".
                        if (blnStat)
                        {
                            if (iStatus > 0)
                            {
                                // Option 2 posts the voucher and commits. Unlike CancelPO, it
                                // inserts no reservation for the posted voucher.
                                if (iOptionType == 2)
                                {
                                    List<long> lstTransId = new List<long>();
                                    VoucherPostStatus objPostStatus = PostingToFocus8(objPurchaseOrderPostingStruct, ref sError,loginId, iCompanyId, ref lstTransId);

                                    if (objPostStatus.Posted)
                                    {
                                        // Commits the suspensions only after the voucher has
                                        // posted.
                                        transaction.Commit();
                                    }
                                    else
                                    {
                                        transaction.Rollback();
                                        // Returns false with the first message from the posting
                                        // status.
                                        sError = objPostStatus.Messages[0].ToString();
                                        return false;
                                    }
                                }
                                else
                                {
                                    // Any option other than 2 commits the suspensions without
                                    // posting.
                                    transaction.Commit();
                                }
                            }
                            else
                            {
                                sError = "Problem in PO Status Update";
                                transaction.Rollback();

                                return false;
                            }
                        }
                        else
                        {
                            sError = "Problem in Stock Delete";
                            transaction.Rollback();

                            return false;
                        }
                    }
                    else
                    {
                        // An order with no variant returns false with sError unchanged.
                        return false;
                    }
                }

                // Reached only after a commit.
                return true;
            }
            catch (Exception)
            {
                // sError is left unchanged on this path. The open transaction ends with the
                // connection's disposal in the using block.
                return false;
            }
            finally
            {
            }
        }

        /// <summary>
        /// With the default variant and routing of 0, GetRoutingHierarchyQuery looks both up from
        /// the product. Passing non-zero values skips those lookups.
        /// </summary>
        public List<Hierarchy> MRPRoutingHierarchy(int iProductId, decimal dQuantity, int iCompanyId, int iVariantId = 0, int iRoutingId = 0)
        {
            Database db;
            IDataReader dataReader = null;
            DbCommand dbCmd = null;
            // Returned empty when the query fails before any row is read.
            List<Hierarchy> lstRoutingHierarchy = new List<DravaTra.DataStructs.Hierarchy>();
            try
            {
                db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
                // Unlike MRPGetRoutingHierarchyRePlanOrder, this path resolves the variant and
                // routing itself and reads quantities as double.
                string strQuery = GetRoutingHierarchyQuery(iProductId, dQuantity, iVariantId, iRoutingId);
                // The query text already holds every value, so the command has no parameters.
                dbCmd = db.GetSqlStringCommand(strQuery);
                dataReader = db.ExecuteReader(dbCmd);
                while (dataReader.Read())
                {
                    // dQuantity is read as double here, while the replan-order version reads it as
                    // decimal.
                    DravaTra.DataStructs.Hierarchy lstRouting = new DravaTra.DataStructs.Hierarchy()
                    {
                        iRoutingId = Convert.ToInt32(dataReader["iRoutingID"]),
                        iParentRoutingId = Convert.ToInt32(dataReader["iParentRoutingId"]),
                        iProduct = Convert.ToInt32(dataReader["iProduct"]),
                        dQty = Convert.ToDouble(dataReader["dQuantity"])
                    };
                    lstRoutingHierarchy.Add(lstRouting);
                }

                // The reader is closed only on success. The catch returns the rows already added.
                dataReader.Close();
                return lstRoutingHierarchy;
            }
            catch (Exception)
            {
                // Failures give back the rows gathered so far, not null.
                return lstRoutingHierarchy;
            }
        }

        /// <summary>
        /// When the variant is 0, the product's BOM on tree 0 supplies it. When there is a variant
        /// but no routing, the default routing of that BOM supplies it. The result is the top
        /// product row with parent 0, child 1 and level 0, followed by the rows of the replan BOM
        /// and routing function.
        /// </summary>
        private string GetRoutingHierarchyQuery(int iProductId, decimal dQuantity, int iVariantId, int iRoutingId)
        {
            // If no variant is found, the Else branch selects one placeholder row with routing 0
            // and quantity 0 as the first result set, which is the one MRPRoutingHierarchy reads.
            // @Table is then returned empty as a second result set. The quantity is formatted with
            // the current culture and read into DECIMAL(20,9).
            string strQuery = string.Format(
                                                              "declare   @iProductId int = {0},@dQuantity DECIMAL(20,9)={1} \r\n                                              "
                                                            + "declare   @iVariantId int = {2},  @iRoutingId int = {3}\r\n                                                "
                                                            + "if (@iVariantId = 0)\r\n                                                Begin"
                                                            + "\r\n                                                "
                                                            + "Select @iVariantId = iBom From vmCore_Product where iMasterId = @iProductId And vmCore_Product.iTreeId = 0\r\n                                                End\r\n"
                                                            + "if(@iVariantId>0 and @iRoutingId=0)\r\n                                                begin\r\n"
                                                            + "Select @iRoutingId = iRoutingID From vmCore_Product   \r\n                                                Inner "
                                                            + "Join mMRP_RoutingHeader on iBomId = iBOM and mMRP_RoutingHeader.bSetAsDefault=1  \r\n                                                "
                                                            + "where iMasterId=@iProductId  And vmCore_Product.iTreeId = 0\r\n                                                end\r\n                                                "
                                                            + "if (@iVariantId > 0)\r\n                                                Begin\r\n                                                "
                                                            + "declare @Table table (iProduct int, iVariantId int, bIsBOM bit, iRoutingID int, iParentRoutingId int, "
                                                            + "ParentID int, ChildID int, BOMLevel int, dQuantity DECIMAL(20,9))  \r\n                                                "
                                                            + "Insert into @Table\r\n                                                "
                                                            + "Select iMasterId,iBom,case when iBOM > 0 then 1 else 0 End bIsBOM, iRoutingID,0 iParentRoutingId ,0 ParentID,1 ChildID,0 BOMLevel, @dQuantity "
                                                            + "From vmCore_Product\r\n"
                                                            + "Inner Join mMRP_RoutingHeader on iBomId = iBOM and mMRP_RoutingHeader.bSetAsDefault = 1\r\n"
                                                            + "where iMasterId = @iProductId And vmCore_Product.iTreeId = 0\r\n"
                                                            + "Union All\r\n"
                                                            + "Select iProduct,"
                                                            + " iVariantId, bIsBOM, iRoutingID, iParentRoutingId, ParentID, ChildID, BOMLevel, dQuantity From dbo."
                                                            + "fMRP_GetBOMVariantAndRoutingsForReplan(@iProductId, @iVariantId, 1, 1, 1, @iRoutingId, @dQuantity)\r\n"
                                                            + "End\r\n                                                Else\r\n"
                                                            + "Begin\r\n                                                Select @iProductId, 0 ,0 bIsBOM , 0 iRoutingID ,0 iParentRoutingId ,0 ParentID , 0 ChildID , 0 BOMLevel,0.00 dQuantity\r\n"
                                                            + "End\r\n                                                Select* "
                                                            + "From @Table", iProductId, dQuantity, iVariantId, iRoutingId);

            // The text is only built here. MRPRoutingHierarchy runs it.
            return strQuery;
        }


    }
}

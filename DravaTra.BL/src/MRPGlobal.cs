/*
 * Gathers the lookups that production and job order screens draw on: voucher tag definitions,
 * stock figures (available, clear and total), production, buying, selling, average, job and BOM
 * rates, the tag values of a line, a user's tag filter, audit stamps and message logging. Most
 * database methods build SQL text with string.Format against company-suffixed tables named through
 * FConvert.GetSuffix. They run that text through an Enterprise Library Database obtained from
 * DatabaseWrapper, and many of them turn an exception into a neutral result such as 0, null, false
 * or a partial list. GetRateandStockForProductionOrder and GetRateandStockForJobOrder call the
 * separate stock and rate helpers one after another and collect the figures in one StocksStruct.
 * Two static fields are shared by every instance and call: the calendar type, cached by GetCalType
 * and UpdateProductionTable, and the log file name, used by GetTagValuesByBodyId,
 * SaveMRPMessageLog and GenerateLogMessage.
 */
#region Using
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using System.Diagnostics;

using Focus.Common.DataStructs;
using Focus.Common.BL;
using Focus.DatabaseFactory;
using DravaTra.DataStructs;
using Focus.RD.DataStructs;
using Focus.QC.BL;
using Focus.Transactions.BL;
using Focus.Masters.DataStructs;
using Focus.Masters.BL;
using Focus.CoreMasters.BL;
using Focus.CoreMasters.DataStructs;
using Focus.TranSettings.DataStructs;
using VoucherType = DravaTra.DataStructs.VoucherType;
using Inventory = DravaTra.DataStructs.Inventory;

#endregion


namespace DravaTra.BL
{
    /// <summary>
    /// Apart from the two static fields the class keeps no state, so instances are cheap to create,
    /// and several methods here create fresh MRPGlobal instances just to reach the rate lookups.
    /// </summary>
    public class MRPGlobal
    {
        /// <summary>
        /// The log file name carries the day, month and year at type initialisation, so a
        /// long-running process keeps writing to the first day's file.
        /// </summary>
        private static string strLogFile = string.Format("MRP{0:d2}{1:d2}{2:d2}.txt", DateTime.Now.Day, DateTime.Now.Month, DateTime.Now.Year);

        /// <summary>
        /// CalendarType.None is the "not loaded yet" marker for GetCalType and
        /// UpdateProductionTable; once a real value is stored nothing here resets it, and the field
        /// is public, so any code can overwrite it.
        /// </summary>
        public static CalendarType m_objCalType = CalendarType.None;

        #region Get default Tags based on VoucherType

        /// <summary>
        /// Builds a FocusTagStruct in three steps: an optional widening of the voucher type filter
        /// for sales-order-related vouchers, the tag masters defined for those vouchers with
        /// captions in iLanguageId, and the account settings of iVoucherType itself. Example:
        /// iVoucherType 5 with bRelatesToSO false filters the tag query on iVoucherType in (5);
        /// with bRelatesToSO true and link nodes for types 5 and 7 it filters on in (5,7), while
        /// the account row is still read for type 5.
        /// </summary>
        public FocusTagStruct GetFocusTags(int iVoucherType, int iCompanyId, bool bRelatesToSO = false, int iLanguageId = 0)
        {
            Database db;
            // Declared outside the try so the finally block can still close its connection;
            // because the variable is reassigned, only the connection of the last command built is
            // checked there.
            DbCommand Command = null;
            try
            {
                // Returns null on any failure, so callers must check the result before use.
                string strSql = "";
                string sSufix = "";
                // Starts as the single requested type; the bRelatesToSO branch replaces it with a
                // comma-separated list that is later dropped unquoted into the IN (...) of the tag
                // query.
                string sVouchertype = iVoucherType.ToString();
                // The suffix is appended to table names, so every query in this method reads the
                // per-company copies of the core tables.
                sSufix = FConvert.GetSuffix(iCompanyId);

                FocusTagStruct objfocustag = new FocusTagStruct();

                List<FocusTags> List = new List<FocusTags>();

                db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                // One reader variable serves all three queries; each reader is closed before the
                // next one is opened.
                IDataReader dr = null;
                if (bRelatesToSO)
                {
                    // With bRelatesToSO set, the tags are gathered for every voucher type whose
                    // link path is marked as related to a sales order; if none is found, the sales
                    // order voucher type is used.
                    sVouchertype = "";
                    // Both placeholders receive the same suffix; each matching link path adds its
                    // from-voucher type, so a type reached by several paths is repeated in the
                    // list, which the IN filter accepts.
                    strSql = string.Format("Select FromLink.iVoucherType FromVoucherType, iRelatesTo\r\n                    from mCore_LinkPath{0} LP\r\n                    inner join mCore_LinkNodes{1} FromLink on LP.iFromLinkId = FromLink.iLinkId\r\n                    where iRelatesTo = 1", sSufix, sSufix);
                    dr = db.ExecuteReader(System.Data.CommandType.Text, strSql);
                    while (dr.Read())
                    {
                        // The separator is added only once the string holds something: rows 5, 7
                        // and 5 give "5,7,5".
                        sVouchertype = sVouchertype + (sVouchertype.Length > 0 ? "," : "") + dr[0].ToString();
                    }
                    dr.Close();

                    if (sVouchertype == string.Empty)
                    {
                        // GetHashCode on an int-based enum gives its underlying value, so this
                        // yields the numeric sales order voucher type as text.
                        sVouchertype = VoucherType.SalesOrder.GetHashCode().ToString();
                    }
                }

                // The FA tag and inventory tag master types come from preference fields 0 and 1 of
                // the FA category; matching masters are flagged on each tag below.
                strSql = string.Format("select iValue from cCore_PreferenceVal{0} where iCategory = {1} and iFieldId = {2}", FConvert.GetSuffix(iCompanyId),Category.FA.GetHashCode(),0);
                // A missing preference row gives a null scalar, which Convert.ToInt32 turns into
                // 0, so iFA is 0 whenever no FA tag is configured.
                int iFA = Convert.ToInt32(db.ExecuteScalar(System.Data.CommandType.Text, strSql));

                strSql = string.Format("select iValue from cCore_PreferenceVal{0} where iCategory = {1} and iFieldId = {2}", FConvert.GetSuffix(iCompanyId), Category.FA.GetHashCode(), 1);
                // Same lookup as above with field 1; these two values are compared against every
                // tag row read below.
                int iINV = Convert.ToInt32(db.ExecuteScalar(System.Data.CommandType.Text, strSql));

                // Distinct merges identical rows that come from several voucher types in the list,
                // but a master whose caption, position or mandatory flag differs between those
                // vouchers still appears once per variant. The replace strips spaces from the
                // master name to form sFieldName, so "Cost Center" becomes "CostCenter".
                strSql = string.Format(@"Select Distinct iMasterType,iPos,replace (vCore_GetMaster.sMasterName,' ','') sFieldName,isnull(sCaption,'' ) sMasterName, isnull(bMandatory,0 )  bMandatory From cCore_VoucherMasters{1}
                inner join vCore_GetMaster on vCore_GetMaster.iMasterTypeId=cCore_VoucherMasters{1}.iMasterType
                inner join cCore_LanguageSupported on vCore_GetMaster.iLanguageId=cCore_LanguageSupported.iLanguageId
                where vCore_GetMaster.iLanguageId={2}  and cCore_VoucherMasters{1}.iVoucherType in ({0})", sVouchertype, FConvert.GetSuffix(iCompanyId),iLanguageId);
                Command = db.GetSqlStringCommand(strSql);
                // A CommandTimeout of 0 lets the command run without a time limit.
                Command.CommandTimeout = 0;
                dr = db.ExecuteReader(Command);

                FocusTags objTags;
                while (dr.Read())
                {
                    objTags = new FocusTags();
                    objTags.iMasterType = Convert.ToInt32(dr["iMasterType"]);

                    // A tag carries both flags only if the two preferences point at the same
                    // master type.
                    if (iFA == objTags.iMasterType)
                        objTags.FATag = true;

                    if (iINV == objTags.iMasterType)
                        objTags.InvTag = true;

                    objTags.iPos = Convert.ToInt32(dr["iPos"]);
                    objTags.MasterName = Convert.ToString(dr["sMasterName"]);
                    // isnull(bMandatory,0) in the query keeps DBNull out of this conversion.
                    objTags.bMandatory = Convert.ToBoolean(dr["bMandatory"]);
                    objTags.FieldName = Convert.ToString(dr["sFieldName"]);

                    List.Add(objTags);

                }

                dr.Close();

                // The array keeps the order in which the reader returned the rows; iPos travels on
                // each tag for any ordering the caller needs.
                objfocustag.arrFocusTags = List.ToArray();

                // The second select in this batch reads the inventory master type, which is taken
                // only when the voucher row itself exists.
                strSql = string.Format("Select bUpdateFA,bAccInLine,iDefAcc DefaultStockAccount,iDefACc2 DefaultWIPAccount,iDueDate From cCore_Vouchers{0}  where iVoucherType ={1}\r\n                select iValue from cCore_PReferenceVal{0} where iCategory=0 and iFieldId=1\r\n                ", FConvert.GetSuffix(iCompanyId), iVoucherType);
                // Command is replaced here, so from now on the finally block sees this second
                // command's connection only.
                Command = db.GetSqlStringCommand(strSql);
                Command.CommandTimeout = 0;
                dr = db.ExecuteReader(Command);
                // If no voucher row matches, the FAUpdate keeps its default field values and the
                // second result set is never read.
                FAUpdate objfaupdate = new FAUpdate();
                if (dr.Read())
                {
                    // A DBNull in any of these five columns makes its conversion throw, and the
                    // whole method then returns null through the catch.
                    objfaupdate.UpdateFA = Convert.ToBoolean(dr["bUpdateFA"]);
                    objfaupdate.LineWise = Convert.ToBoolean(dr["bAccInLine"]);
                    objfaupdate.DefaultStockAccount = Convert.ToInt32(dr["DefaultStockAccount"]);
                    objfaupdate.DefaultWIPAccount = Convert.ToInt32(dr["DefaultWIPAccount"]);
                    objfaupdate.DueDate = Convert.ToInt32(dr["iDueDate"]);

                    // NextResult moves the reader to the second SELECT of the batch, the single
                    // preference value.
                    dr.NextResult();
                    if (dr.Read())
                        objfaupdate.InvMasterTypeId = Convert.ToInt32(dr["iValue"]);
                }

                objfocustag.Accounts = objfaupdate;

                dr.Close();

                // Closed here on success; the finally block repeats the same check for the failure
                // paths.
                if (Command.Connection.State == System.Data.ConnectionState.Open)
                    Command.Connection.Close();

                return objfocustag;
            }
            catch (Exception)
            {
                // The exception is discarded, so a null result gives no hint of its cause.
                return null;
            }
            finally
            {
                if (Command != null && Command.Connection != null && Command.Connection.State == System.Data.ConnectionState.Open)
                    Command.Connection.Close();
            }

        }

        #endregion

        #region Get Rate and Stocks For Production Order
        /// <summary>
        /// Fills a StocksStruct for one product of a production order by calling the stock and rate
        /// helpers in turn. Each helper opens its own database access and turns its own errors into
        /// 0, so one failing figure leaves the others intact. iDate goes to the buying, selling and
        /// average rate lookups, where 0 means today; iBatchId reaches only the average rate, and
        /// dTotalStock is left unset here.
        /// </summary>
        public StocksStruct GetRateandStockForProductionOrder(int iProductId, long iProductionOrderId, int iProcessId, int iInvTagId, int iDate, int iUnit, int iPDRID, ref string strError, int iCompanyId, long iBatchId = 0)
        {
            // Voucher type 0 becomes the single entry of the price book's voucher-type array in
            // both rate lookups below.
            int iVoucherType = 0;
            StocksStruct objstock = new StocksStruct();
            objstock.iProductId = iProductId;
            objstock.iProductionOrderId = iProductionOrderId;
            objstock.iProcessId = iProcessId;
            objstock.iUnitId = iUnit;
            // The available-stock query filters on iPDRID and iInvTagId, so the figure is tied to
            // the planned dependent requirement rather than to the order id.
            objstock.dAvailableStock = GetAvailableStockForProductionOrder(objstock.iProductId, objstock.iProductionOrderId, iInvTagId, iPDRID, null, iCompanyId, objstock.iUnitId);
            // This result is overwritten on the next line by GetClearStockNew, so only the second
            // computation reaches the caller.
            objstock.dClearStock = GetClearStock(objstock.iProductId, objstock.iProductionOrderId, iInvTagId, iDate, iCompanyId, objstock.iUnitId);
            // GetClearStockNew nets on-hand balances against open dependent-requirement
            // reservations for the product and warehouse, independent of this production order.
            objstock.dClearStock = GetClearStockNew(objstock.iProductId, iInvTagId, null, iCompanyId, objstock.iUnitId);
            // Rate of the same product recorded as WIP at the process that feeds iProcessId in
            // this order's routing.
            objstock.dProductionRate = GetRateForProductionOrder(objstock.iProductId, objstock.iProductionOrderId, objstock.iProcessId, null, iCompanyId, objstock.iUnitId);

            // The buying and selling rate calls pass voucher type 0; the first element of the
            // returned array is taken as the rate, and a null or empty array leaves the field at
            // its default.
            decimal[] iBuyingRate = new MRPGlobal().GeBuyingRate(0, iProductId, iInvTagId, iDate, 0, iUnit, ref strError, iVoucherType, iCompanyId);
            if (iBuyingRate != null && iBuyingRate.Length > 0)
                objstock.dBuyingRate = iBuyingRate[0];

            decimal[] iSellingRate = new MRPGlobal().GetSellingRate(0, iProductId, iInvTagId, iDate, 0, iUnit, ref strError, iVoucherType, iCompanyId);
            if (iSellingRate != null && iSellingRate.Length > 0)
                objstock.dSelleingRate = iSellingRate[0];

            // The average rate is read at iDate (today when 0) and, when given, for batch
            // iBatchId; FA tag 0 is passed.
            objstock.dAvaerageRate = GetAveragerate(iProductId, iInvTagId, 0, null, iCompanyId, iBatchId, iDate);


            return objstock;
        }

        #endregion
        #region Get Production Rate
        /// <summary>
        /// Returns the first positive WIP rate of iProductId recorded on this production order at a
        /// node that feeds directly into process iProcessId, or 0 when none exists or the query
        /// fails. Example: with routing paths A to B and B to C, asking for C looks for WIP rows at
        /// node B, while asking for start node A looks for rows stored against node 0, through the
        /// synthetic 0 to A row.
        /// </summary>
        public decimal GetRateForProductionOrder(int iProductId, long iProductionOrderId, int iProcessId, Database db, int iCompanyId,int iUnit)
        {
            DbCommand cmd = null;
            try
            {
                // A caller may pass its own Database for reuse; otherwise one is resolved for the
                // company.
                if (db == null)
                    db = DatabaseWrapper.GetDatabase(iCompanyId,-1);

                IDataReader dr = null;
                // Stays 0 when the query returns no row.
                decimal Rate = 0;
                // The routing path table holds FromNode -> ToNode pairs for the order's routing; a
                // synthetic 0 -> node row is added for every node nobody feeds into, so the first
                // process of the route also finds a predecessor.
                string strSql = string.Format(@"CREATE TABLE #RoutingPath (FromNodeId int,ToNodeId int)
                                        declare @RowCount int
                                        insert into #RoutingPath 
                                        Select FromNode.iBodyId FromNodeId,ToNode.iBodyId ToNodeId from mMRP_RoutingPath  RoutingPath
                                        inner join mMRP_RoutingHeader RoutingHeader on RoutingHeader.iRoutingId=RoutingPath.iHeaderId
                                        inner join mMRP_RoutingNodes  FromNode on RoutingHeader.iRoutingId=FromNode.iHeaderId and FromNode.iNodeSeq=RoutingPath.iFrom
                                        inner join mMRP_RoutingNodes ToNode on RoutingHeader.iRoutingId=ToNode.iHeaderId and ToNode.iNodeSeq=RoutingPath.iTo
                                        inner join tMrp_ProdOrder{0} ProdOrder with(readuncommitted) on RoutingHeader.iRoutingId= ProdOrder.iRoutingID
                                        where  ProdOrder.iProdOrderId={2}
                                        INSERT INTO #RoutingPath SELECT 0, FromNodeId FROM #RoutingPath WHERE FromNodeId NOT IN(SELECT ToNodeId FROM #RoutingPath)  
                                        SELECT @RowCount = COUNT(*) FROM #RoutingPath  
                                        if @RowCount=0
                                        begin
                                        insert into #RoutingPath 
                                        select 0 ,iBodyId 
                                        from mMRP_RoutingNodes RoutingNodes
                                        inner join tMrp_ProdOrder{0} ProdOrder with(readuncommitted) on RoutingNodes.iHeaderId=ProdOrder.iRoutingID
                                        where ProdOrder.iProdOrderId={2} 
                                        end
                                        Select top 1 dRate From tmrp_WIPBody{0} WIPBody with(readuncommitted)
                                        where iProdOrder = {2} and iProductId = {1} And WIPBody.iProcessNode in (Select FromNodeId From #RoutingPath where ToNodeId = {3}) And dRate > 0
                                        Drop Table #RoutingPath", FConvert.GetSuffix(iCompanyId), iProductId, iProductionOrderId, iProcessId);

                // The batch creates and drops its temp table within this one command. With a
                // routing that has no path rows at all, every node of the routing gets a 0
                // predecessor, so single-step routings still match WIP rows stored against node 0.
                cmd = db.GetSqlStringCommand(strSql);
                // No time limit, since the batch builds and scans a temp table before selecting.
                cmd.CommandTimeout = 0;
                dr = db.ExecuteReader(cmd);

                // The query selects top 1, so at most one row is read.
                if (dr.Read())
                {
                    Rate = Convert.ToDecimal(dr[0]);
                }
                dr.Close();

                // Closed on success; the finally block covers the error path.
                if (cmd.Connection.State == ConnectionState.Open)
                    cmd.Connection.Close();

                return Rate;
            }
            catch (Exception)
            {
                // Errors yield the same 0 as "no rate found", so callers cannot tell the two
                // apart.
                return 0;
            }
            finally
            {
                if (cmd != null && cmd.Connection != null && cmd.Connection.State == ConnectionState.Open)
                    cmd.Connection.Close();
            }
        }

        #endregion
        #region Get ClearStock(From PODependent)
        /// <summary>
        /// Returns clear stock of iProductId in warehouse iInvTagId, or in all warehouses when it
        /// is 0; db may be null. Example: on-hand groups of 30 and -5 become 30 and 0, and a
        /// reservation of 12 with 2 released contributes -10, so the result is 20. A negative
        /// total, such as 5 on hand against 8 reserved, comes back as 0.
        /// </summary>
        public decimal GetClearStockNew(int iProductId, int iInvTagId, Database db, int iCompanyId, int iUnit)
        {
            // Resolved before the try, so a failure to get the database reaches the caller instead
            // of becoming 0.
            if (db == null)
                db = DatabaseWrapper.GetDatabase(iCompanyId,-1);

            DbCommand cmd = null;
            try
            {
                string strSql = string.Empty;

                // Clear stock here is on-hand balance per warehouse (negative balances floored at
                // 0 per group) minus quantity still reserved against planned dependent
                // requirements of production orders with status below 4; an InvTag of 0 means all
                // warehouses.
                strSql = string.Format(@"Declare  @Item int = {0}, @InvTag int ={1}
                    Select Sum(Stock)ClearStock From (

                    Select iProduct, Case when dStock > 0 then dStock Else 0 End Stock
                    From (
                    SELECT     iProduct, SUM(ISNULL(fQrec, 0) - ISNULL(ABS(fQiss), 0) - ISNULL(fQCQty, 0)) AS dStock
                    FROM   vCore_ibals{2} a
                    where iProduct=@Item And a.iInvTag = Case when @InvTag = 0 then a.iInvTag Else @InvTag End
                    GROUP BY iProduct, iInvTag,case when iDate <= dbo.DateToInt(getDate())	then dbo.DateToInt(getDate()) else iDate End
                    ) as Stock
                    Union All
                    Select E.iProductId,-Sum(Case when (res.fResQuantity)< res.fRelQuantity Then 0 Else (res.fResQuantity)- res.fRelQuantity End) [Consumed/Reserved]
                    From    
                    (
	                    Select  Sum(case when bReserveOrRelease = 0 then fQuantity else 0 end) fResQuantity,
	                    Sum(case when bReserveOrRelease = 1 then fQuantity else 0 end) fRelQuantity
	                    ,iReqTransactionId,iResDocType,Min(iType)  iType,Case When bReserveOrRelease = 1 And iType = 0 then 0 else iTransactionId End  iTransactionId 
	                    From tCore_ReservedStock{2}
	                    where iResDocType =3 And iType in (0)
	                    Group by iReqTransactionId,iResDocType,Case When bReserveOrRelease = 1 And iType = 0 then 0 else iTransactionId End
                    ) Res 
                    Join  tMRP_PDRStockReservationLink{2} D On D.iPDRSTRId = Res.iReqTransactionId  And res.iType = 0  And iResDocType =3
                    Join tMRP_PlannedDependentRequirement{2} E On D.iPDRId = E.iPDRId 
                    Join tMRP_IssueToProduction{2} F on F.iPDRID = E.iPDRId
                    Join tMrp_ProdOrder{2} Pr on Pr.iProdOrderId = F.iProdOrderId 
                    Left Join tCore_Data{2} G on G.iTransactionId = Res.iTransactionId
                    where E.iProductId =@Item	And Pr.iOrderStatus < 4  
                    And Case when ISNULL(iInvTag,0) > 0 then iInvTag Else D.iWarehouseId End = Case when @InvTag = 0 then Case when ISNULL(iInvTag,0) > 0 then iInvTag Else D.iWarehouseId End Else  @InvTag End
                    Group By E.iProductId,Case when ISNULL(iInvTag,0) > 0 then iInvTag Else D.iWarehouseId End,Res.iTransactionId,Pr.sProdOrderNo
                    Having Sum(Case when (res.fResQuantity)< res.fRelQuantity Then 0 Else (res.fResQuantity)- res.fRelQuantity End) > 0
                    ) as a", iProductId, iInvTagId, FConvert.GetSuffix(iCompanyId));

                cmd = db.GetSqlStringCommand(strSql);
                IDataReader dr = db.ExecuteReader(cmd);
                decimal iStock = 0;

                // The query returns a single summed row, but the loop still accumulates in case
                // more rows come back; a negative total is clamped to 0 below.
                while (dr.Read())
                {
                    // With no rows in either branch the outer SUM is NULL, this conversion throws,
                    // and the catch returns 0, the same value an empty stock gives.
                    iStock += Convert.ToDecimal(dr[0]);
                }

                if (iStock < 0)
                    iStock = 0;

                dr.Close();

                return iStock;
            }
            catch (Exception)
            {
                // Any query or conversion error is reported as zero clear stock.
                return 0;
            }
            finally
            {
                if (cmd != null)
                    if (cmd.Connection.State == ConnectionState.Open)
                        cmd.Connection.Close();
            }
        }
        #endregion
        #region Get AvailableStock(From PODependent)
        /// <summary>
        /// Returns the net reserved quantity for planned dependent requirement iPDRID, limited to
        /// warehouse (stock branch) or inventory tag (inward branch) iInvTagId when it is above 0.
        /// Each branch yields one row per reservation request, and the loop adds them up. Example:
        /// request 101 reserved 10 and released 3 from stock (7), request 102 reserved 5 against an
        /// inward document (5), so the result is 12; a net below 0 comes back as 0.
        /// </summary>
        public decimal GetAvailableStockForProductionOrder(int iProductId, long iProductionOrderId, int iInvTagId, int iPDRID, Database db, int iCompanyId, int iUnit)
        {
            // Resolved outside the try, so a failure here propagates to the caller.
            if (db == null)
                db = DatabaseWrapper.GetDatabase(iCompanyId,-1);

            DbCommand cmd = null;
            try
            {
                string strSql = string.Empty;
                // Placeholders {0}, {1}, {5}, {6} and {7} all take this suffix, {2} and {8} take
                // iPDRID, and {3}, {4}, {9} and {10} take iInvTagId, so the argument list must
                // stay in this exact order.
                string sSufix = FConvert.GetSuffix(iCompanyId);

                // Available stock is the net reserved quantity (reserves minus releases) for this
                // planned dependent requirement: the first half covers reservations from stock on
                // hand filtered by warehouse, the second covers reservations against inward
                // documents filtered by the document's InvTag.
                strSql = string.Format(@"Select Isnull(SUM(Case when bReserveOrRelease = 1 then -(Res.fQuantity) Else Res.fQuantity  End),0),iReqTransactionId From tCore_ReservedStock{0} Res 
                            Inner Join tMRP_PDRStockReservationLink{1} PDRL On PDRL.iPDRSTRId = Res.iReqTransactionId 
                            where iResDocType = 3 And Res.iType = 0 And iPDRId = {2} And iWareHouseId = Case when {3} > 0 then {4} Else iWareHouseId End And iInwardResTransId = 0
                            Group by iReqTransactionId
                            Union All
                            Select Isnull(SUM(Case when bReserveOrRelease = 1 then -(Res.fQuantity) Else Res.fQuantity  End),0),iReqTransactionId From tCore_ReservedStock{5} Res 
                            Inner Join tMRP_PDRStockReservationLink{6} PDRL On PDRL.iPDRSTRId = Res.iReqTransactionId 
                            Inner Join tCore_Data{7} d on d.iTransactionId = Res.iTransactionId 
                            where iResDocType = 3 And Res.iType = 0 And iPDRId =  {8} And iInvTag = Case when {9} > 0 then {10} Else iInvTag End And iInwardResTransId > 0
                            Group by iReqTransactionId", sSufix, sSufix, iPDRID, iInvTagId, iInvTagId, sSufix, sSufix, sSufix, iPDRID, iInvTagId, iInvTagId);

                cmd = db.GetSqlStringCommand(strSql);
                IDataReader dr = db.ExecuteReader(cmd);
                decimal iStock = 0;

                while (dr.Read())
                {
                    // ISNULL in each branch keeps DBNull out of the conversion, and with no rows
                    // at all the loop never runs and 0 is returned.
                    iStock += Convert.ToDecimal(dr[0]);
                }

                if (iStock < 0)
                    iStock = 0;

                dr.Close();

                return iStock;
            }
            catch (Exception)
            {
                return 0;
            }
            finally
            {
                if (cmd != null)
                    if (cmd.Connection.State == ConnectionState.Open)
                        cmd.Connection.Close();
            }
        }

        #endregion
        #region Get ClearStock
        /// <summary>
        /// Computes clear stock of iProductId as of today for one warehouse or, with iInvTagId 0,
        /// all warehouses, using a Database it resolves itself. Rows pass the outer ReserveType 0
        /// filter from QNo 1 (on hand), from QNo 7 when the grouped reservation type is 0, and from
        /// QNo 8. Example: 50 on hand in warehouse 3 and a stock reservation link of 20 there give
        /// rows 50 and -20, so 30; with 15 on hand the sum -5 fails the HAVING and 0 is returned.
        /// </summary>
        public decimal GetClearStock(int iProductId, long iProductionOrderId, int iInvTagId, int iDate, int iCompanyId, int iUnit)
        {
            // Obtained before the try, so an error getting the database propagates rather than
            // returning 0.
            Database db = DatabaseWrapper.GetDatabase(iCompanyId,-1);
            DbCommand cmd = null;
            try
            {
                // Clear stock is built as a union of stock sources and demands (on hand, open
                // production orders, purchase orders, dependent requirements, reservations), each
                // tagged with a QNo, but the outer filter keeps only rows whose ReserveType is 0,
                // so only those branches feed the total.
                string strSql = string.Format(@"declare @bWarehousewiseProduction bit=0
												  declare @iProductionOrderId bigint={2}
                    Declare @iDueDate int =  dbo.DateToInt(GetDate()),@iProduct int = {1}, @iInvTag int = {3},@iGetDate int = dbo.DateToInt(GetDate())
                    Select Case When SUM(dStock) > 0  then SUM(dStock) else 0 end as ClearStockQty 
                    from (  
                    SELECT     iProduct, 'Stock In Hand' AS sStockType,case when iDate <= dbo.DateToInt(GETDATE())	then dbo.DateToInt(GETDATE()) else iDate End iDate,
                    SUM(ISNULL(fQrec, 0) - ISNULL(ABS(fQiss), 0) - ISNULL(fQCQty, 0)) AS dStock, iInvTag,  0 iTransactionId , 0 ReserveType ,1 QNo
                    FROM         dbo.vCore_ibals{0} where iProduct=@iProduct And iInvTag = Case when @iInvTag = 0 then iInvTag else @iInvTag End
                    GROUP BY iProduct, iInvTag,case when iDate <= dbo.DateToInt(GETDATE())	then dbo.DateToInt(GETDATE()) else iDate End 
                    Union all
                    Select tMrp_ProdOrderBody{0}.iItem ,'Production Orders',
                    case when tMrp_ProdOrder{0}.iEndDate <=@iGetDate then @iGetDate else tMrp_ProdOrder{0}.iEndDate end ,
                    fQuantity-isnull(resQuantity,0)	Stock
                    , 0 , tMrp_ProdOrderBody{0}.iMasterID TransactionID , 11 ReserveType, 2 QNo
                    from tMrp_ProdOrder{0}
                    inner join tMrp_ProdOrderBody{0} on tMrp_ProdOrderBody{0}.iProdOrderId= tMrp_ProdOrder{0}.iProdOrderId And iOrderStatus < 4 
                    Left Join (Select -(Sum(Case when bReserveOrRelease =1 then -fQuantity	 else fQuantity End))resQuantity, iInwardResTransId 
                    From tCore_ReservedStock{0} where bReserveOrRelease =1 And iResDocType < 3
					
                    Group by iInwardResTransId,bReserveOrRelease,iResDocType) res on res.iInwardResTransId = iMasterID
                    
                    where tMrp_ProdOrderBody{0}.bMainProduct=1 and tMrp_ProdOrder{0}.bRollBack=0 and ISNULL(tMrp_ProdOrder{0}.bCancelled,0)=0  
					And tMrp_ProdOrder{0}.iDueDate <=@iDueDate
                    and  tMrp_ProdOrderBody{0}.iItem= @iProduct
                    --and iWareHouseId in( case when @WarehouseID > 0 then (SELECT WarehouseID FROM   #WarehouseTable) else iWareHouseID end )
                    Union All
                    Select b.iItem,'Production Orders',iDueDate,-(Sum(Case when bReserveOrRelease =1 then -a.fQuantity	 else a.fQuantity End))fQuantity,
                    iWareHouseId,iInwardResTransId,11, 3 QNo From tCore_ReservedStock{0} a
					--inner join tmrp_PDRStockReservationLink{0} PDRStkLink on PDRStkLink.iPDRId=a.iReqTransactionId
                    Inner Join tMrp_ProdOrderBody{0} b On a.iInwardResTransId = b.iMasterID
                    Inner Join tMrp_ProdOrder{0} c on c.iProdOrderId = b.iProdOrderId And iOrderStatus < 4
                    where iDueDate <= @iDueDate And bMainProduct=1 and bRollBack=0 and ISNULL(bCancelled,0)=0  
                    and  iItem= @iProduct
                    Group by iReqTransactionId,iWareHouseId,iInwardResTransId,iDueDate,iItem

                    Union All

     --              Select ProductID, sStockType,DueDate,PendingQuantity,iInvTag,TransactionID,iType,Qno From (
					--	Select Case when isnull(iReqTransactionId,0) = 0 then  TransactionID else isnull(iReqTransactionId,0) End iReqTransactionId ,ProductID,'Purchase Orders' sStockType
					--	,DueDate,SUM(PendingQuantity) PendingQuantity,iInvTag,max(TransactionID)TransactionID, 1 iType,3 Qno
					--	from v_PendingPO{0}
					--	Left Join tCore_ReservedStock{0} on iTransactionId = TransactionID
					--	where ProductID=@iProduct and iInvTag=  Case when  @iInvTag = 0 then iInvTag else @iInvTag end and DueDate<=@iDueDate
					--	group by ProductID,DueDate,iInvTag,Case when isnull(iReqTransactionId,0) = 0 then  TransactionID else isnull(iReqTransactionId,0) End
					--) as POrder 

					Select ProductID, sStockType,DueDate,PendingQuantity,iInvTag,TransactionID,iType,Qno From (
						Select Case when isnull(iReqTransactionId,0) = 0 then  TransactionID else isnull(iReqTransactionId,0) End iReqTransactionId 
						,ProductID,'Purchase Orders' sStockType
						,DueDate,SUM(tCore_ReservedStock{0}.fQuantity) PendingQuantity,iInvTag,TransactionID, 1 iType,4 Qno
						from tCore_ReservedStock{0}
						--inner join tmrp_PDRStockReservationLink{0} PDRStkLink on PDRStkLink.iPDRId=tCore_ReservedStock{0}.iReqTransactionId
						Left Join v_PendingPO{0} on iTransactionId = TransactionID
						where ProductID=@iProduct  and iInvTag=  Case when  @iInvTag = 0 then iInvTag else @iInvTag end and DueDate<=@iDueDate
						group by ProductID,DueDate,iInvTag,Case when isnull(iReqTransactionId,0) = 0 then  TransactionID else isnull(iReqTransactionId,0) End,TransactionID
					) as POrder 


                    Union All

					
					--Select ProductID,sStockType, Max(DueDate) DueDate , Sum(PendingQuantity) -SUm(fResQuantity) PendingQuantity, Case when iType = 0 then iWareHouseId else iInvTag End iInvTag,TransactionID ,1 ,5 QNo
					--From v_PendingPO{0}  
					--Left Join (Select iProductId,'Excess Purchase Order' sStockType, Sum(Case when bReserveOrRelease = 0 then a.fQuantity else -a.fQuantity End) fResQuantity,PDRStkLink.iWareHouseId,iType
					--,Max(iTransactionId) iTransactionId 
					--From tCore_ReservedStock{0} a
					--inner join tmrp_PDRStockReservationLink{0} PDRStkLink on PDRStkLink.iPDRId=iReqTransactionId
					--join tMRP_PlannedDependentRequirement{0} b on b.iPDRId = PDRStkLink.iPDRId and iResDocType = 3 And iProductId = @iProduct 
					--and b.iWareHouseId=  Case when  @iInvTag = 0 then PDRStkLink.iWareHouseId else @iInvTag end and iDueDate<=@iDueDate
					--Group by iProductId,PDRStkLink.iWareHouseId,iType) as res on res.iProductId = ProductID And iTransactionId = TransactionID
					--where iProductId = @iProduct  and iInvTag=  Case when  @iInvTag = 0 then iInvTag else @iInvTag end and DueDate<=@iDueDate
					--Group by ProductID,Case when iType = 0 then iWareHouseId else iInvTag End,TransactionID,sStockType
					Select ProductID,sStockType, Max(DueDate) DueDate , Sum(PendingQuantity) -SUm(fResQuantity) PendingQuantity, Case when iType = 0 then iWareHouseId else iInvTag End iInvTag,TransactionID ,1 ,5 QNo
					From v_PendingPO{0}  
					Left Join (
							Select iProductId,'Excess Purchase Order' sStockType, Sum(Case when bReserveOrRelease = 0 then a.fQuantity else -a.fQuantity End) fResQuantity,PDRStkLink.iWareHouseId,iType
							,iTransactionId 
							From tCore_ReservedStock{0} a
							inner join tmrp_PDRStockReservationLink{0} PDRStkLink on PDRStkLink.iPDRSTRId=iReqTransactionId
							join tMRP_PlannedDependentRequirement{0} b on b.iPDRId = PDRStkLink.iPDRId
							where iProductId = @iProduct  And iType = 1
							and PDRStkLink.iWareHouseId=  Case when  @iInvTag = 0 then PDRStkLink.iWareHouseId else @iInvTag end 
							Group by iProductId,PDRStkLink.iWareHouseId,iType,iTransactionId 
							
							) as res on res.iProductId = ProductID And iTransactionId = TransactionID
							where iProductId = @iProduct  and iInvTag=  Case when  @iInvTag = 0 then iInvTag else @iInvTag end and DueDate<=@iDueDate
					Group by ProductID,Case when iType = 0 then iWareHouseId else iInvTag End,TransactionID,sStockType		
                    having (Sum(PendingQuantity) -SUm(fResQuantity))	>0
					Union ALl

                    Select tMRP_DependentRequirements{0}.iProductId,'Dependent Requirements',case when tMRP_DependentRequirements{0}.iDueDate<= @iGetDate then @iGetDate else tMRP_DependentRequirements{0}.iDueDate End,
                    (SUM(tMRP_DependentRequirements{0}.fQuantity)-Sum(isnull(tMRP_DepReqLinks{0}.fQuantity,0))),tMRP_DependentRequirements{0}.iWareHouseId,tMRP_DependentRequirements{0}.iDRId TransactionID , 12 ReserveType,6 QNo
                    from tMRP_DependentRequirements{0}
                    Inner Join tMrp_ProdOrder{0} On tMrp_ProdOrder{0}.iProdOrderId = tMRP_DependentRequirements{0}.iProdOrderId and tMrp_ProdOrder{0}.iOrderStatus < 4 
                    Left Join tMRP_DepReqLinks{0} On tMRP_DepReqLinks{0}.iDRId = tMRP_DependentRequirements{0}.iDRId
                    where ISNULL(bStatus,0)=0 and iProductId=@iProduct and tMRP_DependentRequirements{0}.iDueDate<=@iDueDate
                    and Case when tMRP_DependentRequirements{0}.iWareHouseId = 0 then @iInvTag else tMRP_DependentRequirements{0}.iWareHouseId End = @iInvTag
                    group by tMRP_DependentRequirements{0}.iWareHouseId,tMRP_DependentRequirements{0}.iDRId, tMRP_DependentRequirements{0}.iProductId
                    ,case when tMRP_DependentRequirements{0}.iDueDate<= @iGetDate then @iGetDate else tMRP_DependentRequirements{0}.iDueDate End
                    Union All
                    --Select iProductId,Case when Reserve.iType = 0 then'Stock In Hand' when Reserve.iType = 1 then 'Purchase Orders'
                    --when  Reserve.iType = 12 then 'Dependent Requirements' End,PDR.iDate,Reserve.fQuantity,reserve.iInvTag,Case when Reserve.iType = 0 then 0 else Reserve.iInwardResTransId End,Reserve.iType,7 QNo  From (
                    --Select iReqTransactionId,-(Sum(Case when bReserveOrRelease =1 then -fQuantity else fQuantity End))fQuantity,ISNULL(b.iInvTag,0)iInvTag,max(Case when bReserveOrRelease =1 then 0 else iInwardResTransId End) iInwardResTransId
                    --,Case when Sum(isnull(PendingQuantity,0)) > 0 And (a.iType) = 1 then 1 when Sum(isnull(PendingQuantity,0)) = 0 And (a.iType) = 1 then 0 else (a.iType) End iType 
                    --From tCore_ReservedStock{0} a with(Readuncommitted)
                    --Left Join tCore_Data{0} b on a.iTransactionId = b.iTransactionId
                    --Left Join v_PendingPO{0} c On iInwardResTransId = TransactionID where  a.iType <> 11
                    --Group by iReqTransactionId,a.iType,ISNULL(b.iInvTag,0)
                    --having (Sum(Case when bReserveOrRelease =1 then -fQuantity else fQuantity End)) > 0
                    --) as Reserve
                    --inner Join tMRP_PlannedDependentRequirement{0} PDR on iPDRId = iReqTransactionId
                    --and iProductId=@iProduct and PDR.iDate<=@iDueDate
					 Select iProductId,
					Case when Reserve.iType = 0 then'Stock In Hand' when Reserve.iType = 1 then 'Purchase Orders'when  Reserve.iType = 12 then 'Dependent Requirements' End,
					PDR.iDate,
					Case when Reserve.iType = 0 And iInwardResTransId = 0 then -PDR.fQuantity else Reserve.fQuantity End fQuantity,
					Case when Reserve.iType = 0 And iInwardResTransId = 0 then PDR.iWareHouseId else Reserve.iInvTag End iInvTag, 
					Case when Reserve.iType = 0 then 0 else Reserve.iInwardResTransId End
					,Reserve.iType,7 QNo  
					From (
						Select iReqTransactionId,Sum(fQuantity)fQuantity,Max(iInvTag) iInvTag,Max(iInwardResTransId) iInwardResTransId,iType 
							From
							(
							Select  
							iReqTransactionId,-(Sum(Case when bReserveOrRelease =1 then -fQuantity else fQuantity End))fQuantity,Max(ISNULL(b.iInvTag,0))iInvTag,(Case when bReserveOrRelease =1 then 0 else iInwardResTransId End) iInwardResTransId
							,Case when Sum(isnull(PendingQuantity,0)) > 0 And (a.iType) = 1 then 1 when Sum(isnull(PendingQuantity,0)) = 0 And (a.iType) = 1 then 0 else (a.iType) End iType 
							From tCore_ReservedStock{0} a with(Readuncommitted)
							Left Join tCore_Data{0} b on a.iTransactionId = b.iTransactionId
							Left Join v_PendingPO{0} c On iInwardResTransId = TransactionID 
							where  a.iType <> 11 
							Group by iReqTransactionId,a.iType,(Case when bReserveOrRelease =1 then 0 else iInwardResTransId End)
							) a
							Group by iReqTransactionId,iType 
							having Sum(Abs(fQuantity)) > 0
						) as Reserve
                    inner Join (Select PDRStkLink.iPDRSTRId,PDRStkLink.iWareHouseId,PDRStkLink.fQuantity,PDR.iProductId,PDR.iDueDate,PDR.iDate  From tMRP_PlannedDependentRequirement{0} PDR
					inner join tmrp_PDRStockReservationLink{0} PDRStkLink on PDRStkLink.iPDRId=PDR.iPDRId ) PDR on PDR.iPDRSTRId= iReqTransactionId
				    Where iProductId=@iProduct and PDR.iDate<=@iDueDate
					Union All
					Select iProduct,'Stock In Hand' sStockType,f.iDate,-sum(Case when bReserveOrRelease = 0 then a.fQuantity else -a.fQuantity End),
					iInvTag,0,0,8 QNo
					From tCore_ReservedStock{0} a with (readuncommitted) 
					Join tCore_Data{0} b on a.iReqTransactionId = b.iTransactionId
					join tCore_Indta{0} c  on b.iBodyId = c.iBodyId
					join tCore_Header{0} f  on f.iHeaderId = b.iHeaderId
					join tMrp_ProdOrderBody{0} d with (readuncommitted) on d.iMasterID = a.iInwardResTransId
					join tMrp_ProdOrder{0} e with (readuncommitted) on e.iProdOrderId = d.iProdOrderId and iOrderStatus = 4
					where a.iType in (0,11) and iInvTag = Case when @iInvTag = 0 then iInvTag else @iInvTag End and f.iDate <= @iDueDate And c.iProduct = @iProduct
                    
					Group by iProduct,iReqTransactionId,iInvTag,f.iDate
                    ) as a   where iProduct=@iProduct  And ReserveType = 0 And a.iInvTag = Case when @iInvTag = 0 then a.iInvTag else @iInvTag End
                    Group By Case when @iInvTag>0 then a.iInvTag else @iInvTag end
                    Having Sum(dStock) > 0", FConvert.GetSuffix(iCompanyId), iProductId, iProductionOrderId, iInvTagId);

                cmd = db.GetSqlStringCommand(strSql);
                IDataReader dr = db.ExecuteReader(cmd);
                decimal iStock = 0;

                // The query returns at most one group: the chosen warehouse, or all warehouses
                // together when the InvTag is 0.
                while (dr.Read())
                {
                    // Plain assignment, not +=, so if more than one row arrived the last one would
                    // win.
                    iStock = Convert.ToDecimal(dr[0]);
                }

                // The HAVING clause already drops non-positive totals; with no row the value
                // simply stays 0.
                if (iStock < 0)
                    iStock = 0;

                dr.Close();

                return iStock;
            }
            catch (Exception)
            {
                return 0;
            }
            finally
            {
                if (cmd != null)
                    if (cmd.Connection.State == ConnectionState.Open)
                        cmd.Connection.Close();
            }
        }
        #endregion

        #region Get Buying Rate
        /// <summary>
        /// Thin wrapper over PriceBook.GetRates for buying rates: iValue becomes the one-element
        /// voucher-type array, RateType.Default is fixed, and the returned array is handed back
        /// unchanged for the caller to read. A nonzero iDate and any invTagId other than -1 are
        /// passed through as they are.
        /// </summary>
        public decimal[] GeBuyingRate(int iAccountId, int iProductId, int invTagId, int iDate, int iDefaultCurrency, int iUnit, ref string strError, int iValue, int iCompanyId)
        {
            // A new PriceBook is created on each call.
            PriceBook objBL = new PriceBook();
            // An InvTag of -1 is mapped to 0 and a date of 0 to today's date in the company
            // calendar before asking the price book; the bool after the voucher-type array selects
            // buying (true) or selling (false) rates.
            decimal[] Rate = objBL.GetRates(iAccountId, iProductId, (invTagId == -1 ? 0 : invTagId), (iDate == 0 ? (new Date().GetToday(GetCalType(iCompanyId)).Value) : iDate), iDefaultCurrency, iUnit, 0, new int[] { iValue }, true, ref strError, iCompanyId, RateType.Default);
            return Rate;

        }

        #endregion
        #region Get Selling Rate
        /// <summary>
        /// Selling counterpart of GeBuyingRate: the same -1 tag and 0 date mapping, with the buying
        /// flag passed as false.
        /// </summary>
        public decimal[] GetSellingRate(int iAccountId, int iProductId, int invTagId, int iDate, int iDefaultCurrency, int iUnit, ref string strError, int iValue, int iCompanyId)
        {
            PriceBook objBL = new PriceBook();
            decimal[] Rate = objBL.GetRates(iAccountId, iProductId, (invTagId == -1 ? 0 : invTagId), (iDate == 0 ? (new Date().GetToday(GetCalType(iCompanyId)).Value) : iDate), iDefaultCurrency, iUnit, 0, new int[] { iValue }, false, ref strError, iCompanyId, RateType.Default);

            return Rate;

        }
        #endregion
        #region Get Average Rate
        /// <summary>
        /// Returns the average rate from Transactions.GetStock for this product, warehouse
        /// iInvTagId, FA tag iFaTagId and batch iBatchId at iDate; db may be null and is handed on
        /// as it stands.
        /// </summary>
        public decimal GetAveragerate(int iProductId, int iInvTagId, int iFaTagId, Database db, int iCompanyId, long iBatchId = 0, int iDate = 0)
        {
            try
            {
                // A new Transactions object is built on each call; the scalar locals below exist
                // only to receive GetStock's ref outputs.
                Focus.Transactions.BL.Transactions objTransaction = new Focus.Transactions.BL.Transactions();
                decimal iStock = 0;
                decimal iStockRate = 0;
                decimal iBatchStock = 0;
                decimal iAverageRate = 0;

                // GetStock reports stock and stock rate through ref arguments, but only its return
                // value is used here as the average rate; a date of 0 means today. Any exception
                // gives 0.
                iAverageRate = objTransaction.GetStock(iProductId, iDate == 0 ? (new Date().GetToday(GetCalType(iCompanyId)).Value) : iDate, ref iStock, ref iStockRate, true, iInvTagId, iFaTagId, ref iBatchStock, 0, 0, iBatchId, iCompanyId, 1, db, true, false);

                return iAverageRate;
            }
            catch (Exception)
            {
                return 0;
            }

        }
        #endregion
        #region Get TotalStock of all warehouse
        /// <summary>
        /// Returns received minus issued quantity of iProductId up to today, for warehouse
        /// iWareHouseId or all warehouses; unlike the clear stock queries, QC quantity is not
        /// subtracted here. Example: a receipt of 100 and an issue stored as -40 give 100 - 40 =
        /// 60, because ABS makes the sign of fQiss irrelevant.
        /// </summary>
        public decimal GetTotalStock(int iProductId, int iWareHouseId, int iCompanyId, Database db, int iUnit)
        {
            DbCommand cmd = null;
            try
            {
                // A caller may pass its own Database; otherwise one is resolved for the company.
                if (db == null)
                    db = DatabaseWrapper.GetDatabase(iCompanyId,-1);

                decimal dStock = 0;

                // Only the Stock column is read; the Rate column (value divided by stock, 0 when
                // either is 0) is computed by the query but ignored here. A warehouse id of 0 or
                // less sums all warehouses, and only entries dated up to today count.
                string strSql = string.Format(@"Select Stock,Case when Rate = 0 OR Stock = 0 then 0 else Rate/Stock end as Rate From
                                                (                                                              
                                                Select ISNULL(SUM(ISNULL(fQrec, 0) - ISNULL(ABS(fQiss), 0) ),0) AS Stock, ISNULL(Sum(mVal),0) 
                                                as Rate From(  SELECT iProduct , iDate , fQrec, fQiss, 0 AS MasterType, iInvTag ,fQCQty, mVal FROM dbo.vCore_ibals{0}
                                                Where iProduct = {1}
                                                and iDate <= dbo.DateToInt(GetDate())  And iInvTag = case when {2} >0 then {2} else iInvTag end) as A) B", FConvert.GetSuffix(iCompanyId),iProductId,iWareHouseId);
                cmd = db.GetSqlStringCommand(strSql);
                
                IDataReader dr = db.ExecuteReader(cmd);

                // An aggregate without GROUP BY always returns exactly one row, and the ISNULL
                // wrapper turns an empty set into 0, so this loop runs once.
                while(dr.Read())
                {
                    // Stock is rounded to 6 decimals; the unit argument is not applied to the
                    // quantity.
                    dStock = System.Math.Round(Convert.ToDecimal(dr["Stock"]), 6);
                }

                dr.Close();

                return dStock;

            }
            catch (Exception)
            {
                // Errors come back as 0, the same as an empty stock.
                return 0;
            }
            finally
            {
                if (cmd != null)
                    if (cmd.Connection.State == ConnectionState.Open)
                        cmd.Connection.Close();
            }
        }

        #endregion
        #region GetRateandStockForJobOrder
        /// <summary>
        /// Same assembly as the production-order variant, with three differences: it uses
        /// GetClearStock, it fills dTotalStock from GetTotalStock, and it prices and averages at
        /// today's date rather than at iDate. No batch is passed to the average rate.
        /// </summary>
        public StocksStruct GetRateandStockForJobOrder(int iProductId, long iProductionOrderId, int iProcessId, int iInvTagId, int iDate, int iUnit, int iPDRID, ref string strError, int iCompanyId)
        {
            int iVoucherType = 0;
            StocksStruct objstock = new StocksStruct();
            // A second instance is created for the two rate lookups; the other helpers run on this
            // one.
            MRPGlobal obj = new MRPGlobal();
            objstock.iProductId = iProductId;
            objstock.iProductionOrderId = iProductionOrderId;
            objstock.iProcessId = iProcessId;
            objstock.iUnitId = iUnit;
            objstock.dAvailableStock = GetAvailableStockForProductionOrder(objstock.iProductId, objstock.iProductionOrderId, iInvTagId, iPDRID, null, iCompanyId, objstock.iUnitId);
            objstock.dClearStock = GetClearStock(objstock.iProductId, objstock.iProductionOrderId, iInvTagId, iDate, iCompanyId, objstock.iUnitId);
            // iInvTagId is used as the warehouse id of the total, so 0 or less covers all
            // warehouses.
            objstock.dTotalStock = GetTotalStock(objstock.iProductId, iInvTagId, iCompanyId, null, objstock.iUnitId);
            objstock.dProductionRate = GetRateForProductionOrder(objstock.iProductId, objstock.iProductionOrderId, objstock.iProcessId, null, iCompanyId, objstock.iUnitId);


            // Unlike the production-order variant, these calls index [0] directly, so a null or
            // empty rate array throws here; the date is passed as 0, which the rate helpers turn
            // into today.
            objstock.dBuyingRate = obj.GeBuyingRate(0, iProductId, iInvTagId, 0, 0, iUnit, ref strError, iVoucherType, iCompanyId)[0];
            objstock.dSelleingRate = obj.GetSellingRate(0, iProductId, iInvTagId, 0, 0, iUnit, ref strError, iVoucherType, iCompanyId)[0];

            // The average rate uses the default date 0, which GetAveragerate turns into today, and
            // the default batch 0.
            objstock.dAvaerageRate = GetAveragerate(iProductId, iInvTagId, 0, null, iCompanyId);




            return objstock;
        }

        #endregion
        #region Get Job order Rate
        /// <summary>
        /// Returns the rate given by the SQL function fCore_GetRateFromSpecificPriceBook;
        /// iPriceBookId, iProductId and iVendor fill its first three arguments and iDate its fifth,
        /// all formatted as plain numbers into the call.
        /// </summary>
        public decimal GetJobRate(int iProductId, int iVendor, int iPriceBookId, int iDate, int iCompanyId)
        {
            Database db;
            DbCommand cmd = null;
            decimal returnvalue = 0;
            db = DatabaseWrapper.GetDatabase(iCompanyId,-1);

            // The price book function is called with fixed literal values in its remaining
            // positions; a DBNull result would make Convert.ToDecimal throw, and this method has
            // no catch.
            string strSql = string.Format("select dbo.fCore_GetRateFromSpecificPriceBook({0},{1},{2},0,{3},0,0,1,0,0)", iPriceBookId,iProductId,iVendor,iDate);

            cmd = db.GetSqlStringCommand(strSql);
            // No time limit on the price book function call.
            cmd.CommandTimeout = 0;
            // ExecuteScalar takes the single value the SELECT returns.
            returnvalue = Convert.ToDecimal(db.ExecuteScalar(cmd));

            return returnvalue;

        }

        #endregion

        #region UpdateProductionTable
        /// <summary>
        /// Stamps the audit columns of one row: created date, time and user when bUpdate is false,
        /// the modified ones when it is true. Example: PrimaryColumn iProdOrderId and
        /// PrimaryColumnId 42 give the clause where iProdOrderId=42; the id goes in through its
        /// text form without quotes, so a numeric id is expected. Returns false on any error.
        /// </summary>
        public static bool UpdateProductionTable(string strTableName, string PrimaryColumn, object PrimaryColumnId, bool bUpdate, int iUser, int iCompanyId,DbTransaction Trans = null)
        {
            Database db;
            DbCommand cmd = null;
            try
            {
                // Resolved inside the try, so a failure here also yields false.
                db = DatabaseWrapper.GetDatabase(iCompanyId,-1);

                // The calendar type is cached in a static field for the whole process, so the
                // first company to load it fixes the value for every later company.
                if (m_objCalType == CalendarType.None)
                {
                    m_objCalType = GetCalType(iCompanyId);
                }
                string strSql;

                // Table and column names are spliced into the SQL text, so callers must pass real
                // identifiers. On update, the modified time is set from the date value ({0}), not
                // from the time value ({1}) used for creation.
                if (bUpdate)
                    strSql = string.Format(@"update {3} set iModifiedDate={0},iModifiedTime={0},iModifiedBy={2}
                where {4}={5} ", new Date().GetToday(m_objCalType).Value, (int)Time.Now, iUser, strTableName, PrimaryColumn, PrimaryColumnId);
                else
                    strSql = string.Format(@"update {3} set iCreatedDate={0},iCreatedTime={1},iCreatedBy={2}
                where {4}={5} ", new Date().GetToday(m_objCalType).Value, (int)Time.Now, iUser, strTableName, PrimaryColumn, PrimaryColumnId);

                cmd = db.GetSqlStringCommand(strSql);
                // No time limit on the update.
                cmd.CommandTimeout = 0;
                // When a transaction is supplied, the update joins it and commit or rollback is
                // left to the caller.
                if (Trans == null)
                {
                    // Without a transaction the update runs and is committed on its own.
                    db.ExecuteNonQuery(cmd);
                }
                else
                {
                    db.ExecuteNonQuery(cmd, Trans);
                }

                // true means only that the statement ran; an id that matches no row still returns
                // true, since the affected count is not read.
                return true;

            }
            catch (Exception)
            {
                // The exception is dropped; the caller only sees false.
                return false;
            }
        }
        #endregion
        #region Get CalendarType
        /// <summary>
        /// Cached after the first read; a null calendar type in the company table falls back to 1.
        /// </summary>
        public static CalendarType GetCalType(int iCompanyId)
        {
            if (m_objCalType == CalendarType.None)
            {
                Database db = DatabaseWrapper.GetDatabase(iCompanyId, -1);

                // mCore_Company is read without a suffix or a WHERE clause, and ExecuteScalar
                // takes the first column of the first row it returns.
                string strSql = "select ISNULL(iCalendarType, 1) from mCore_Company";
                // Convert.ToByte throws if the stored value does not fit in a byte, and there is
                // no catch here, so the exception reaches the caller.
                m_objCalType = (CalendarType)Convert.ToByte(db.ExecuteScalar(CommandType.Text, strSql));

            }
            return m_objCalType;
        }
        #endregion
        #region GetNoOfDecimalsInQuantity()
        /// <summary>
        /// Reads the quantity-decimals inventory preference on every call, with no caching; a
        /// missing row gives 0, and database errors propagate to the caller.
        /// </summary>
        public static int GetNoOfDecimalsInQuantity(int iCompanyId)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompanyId, -1);

            string strSql = string.Format("SELECT iValue FROM cCore_PreferenceVal{0}  where iFieldId ={1} and iCategory = {2}", FConvert.GetSuffix(iCompanyId), Convert.ToInt32(Inventory.QuantityDecimal), (int)PreferenceCategory.Inventory);
            int iValue = Convert.ToInt32(db.ExecuteScalar(CommandType.Text, strSql));

            return iValue;
        }
        #endregion
        #region GetDefCurrency
        /// <summary>
        /// Two reads: the default currency id from the general preferences, then that currency's
        /// number of decimals, general round-off and rounding type. A missing preference row gives
        /// currency id 0, which is then looked up like any other id; errors are not caught here.
        /// </summary>
        public static DefaultCurrency GetDefCurrency(int iCompanyId)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompanyId,-1);

            // If the currency row is missing, the returned DefaultCurrency keeps its default field
            // values.
            string strSql = string.Format("select iValue from cCore_PreferenceVal{0} where iCategory = {1} and iFieldId = {2}", FConvert.GetSuffix(iCompanyId), Category.All.GetHashCode(), PreferenceFields.All_DefaultCurrency.GetHashCode());
            int iCurrency = Convert.ToInt32(db.ExecuteScalar(CommandType.Text, strSql));
            DefaultCurrency dfcurrency = new DefaultCurrency();
            strSql = string.Format("select iNoOfDecimals, fGeneralRoundOff, iRoundingType from mCore_Currency where iCurrencyId = {0}", iCurrency);
            // Only the first currency row is read.
            IDataReader dr = db.ExecuteReader(CommandType.Text, strSql);
            if (dr.Read())
            {
                dfcurrency.NoofDecimals = Convert.ToInt32(dr[0]);
                dfcurrency.GeneralRoundOff = Convert.ToDecimal(dr[1]);
                // The rounding type must fit in a byte; a larger stored value makes Convert.ToByte
                // throw.
                dfcurrency.RoundingType = Convert.ToByte(dr[2]);
            }
            dr.Close();

            return dfcurrency;
        }

        #endregion
        #region Get Bodytags By BodyId
        /// <summary>
        /// Returns the tag values of one transaction line as IdNamePair entries: ID is the master
        /// type, Name the master name and Tag the stored value. bSalesOrder decides which tables
        /// hold the line. Example: FA tag master 10, inventory tag master 11 and voucher masters
        /// 10, 11, 15 and 20 give the list [10, 11, 15, 20], and one further query fills entries 15
        /// and 20 from columns iTag15 and iTag20.
        /// </summary>
        public List<IdNamePair> GetTagValuesByBodyId(long iBoydId, bool bSalesOrder, int iFaTagMasterType, int iInvTagMasterType, int iCompanyId, int iLanguageId = 0)
        {
            // Resolved outside the try, so a failure here reaches the caller instead of returning
            // a partial list.
            Database db = DatabaseWrapper.GetDatabase(iCompanyId,-1);
            // The list always starts with the FA tag entry at index 0, followed by the inventory
            // tag; the filling loops start at index 1 and skip those two entries by ID.
            List<IdNamePair> obj = new List<IdNamePair>();
            string sSuffix = FConvert.GetSuffix(iCompanyId);
            IDataReader dr = null;

            try
            {


                // Sales-order lines read their tags from tCore_Data and tCore_Data_Tags; other
                // lines read them from tMrp_PIODetails and tMrp_PIOTags, taking the tag list from
                // the sales-order voucher definitions.
                if (bSalesOrder)
                {
                    // Get FA Tag Name
                    string strSql = string.Format("select isnull(sMasterName,'') sMasterName  from cCore_MasterDef where iMasterTypeId={0}", iFaTagMasterType);
                    // A missing master definition gives a null scalar, which Convert.ToString
                    // turns into an empty name.
                    string masterName = Convert.ToString(db.ExecuteScalar(CommandType.Text, strSql));
                    string sTags = string.Empty;
                    strSql = string.Format("Select iFaTag From tCore_Data{0} where iBodyId = {1}", sSuffix, iBoydId);
                    // A missing line gives a null scalar, so the FA tag value becomes 0.
                    int iFaTag = Convert.ToInt32(db.ExecuteScalar(CommandType.Text, strSql));
                    IdNamePair FaTagnp = new IdNamePair();
                    FaTagnp.ID = iFaTagMasterType;
                    FaTagnp.Tag = iFaTag;
                    FaTagnp.Name = masterName;
                    obj.Add(FaTagnp);

                    strSql = string.Format("select isnull(sMasterName,'') sMasterName  from cCore_MasterDef where iMasterTypeId={0}", iInvTagMasterType);
                    masterName = Convert.ToString(db.ExecuteScalar(CommandType.Text, strSql));
                    sTags = string.Empty;
                    strSql = string.Format("Select iInvTag From tCore_Data{0} where iBodyId = {1}", sSuffix, iBoydId);
                    int iinvTag = Convert.ToInt32(db.ExecuteScalar(CommandType.Text, strSql));
                    IdNamePair invTagnp = new IdNamePair();
                    invTagnp.ID = iInvTagMasterType;
                    invTagnp.Tag = iinvTag;
                    invTagnp.Name = masterName;
                    obj.Add(invTagnp);

                    // The line's own header decides which voucher definition supplies the
                    // remaining tags.
                    strSql = string.Format(@"Select iVoucherType  From tCore_Header{0} where iHeaderId = (Select iHeaderId From tCore_Data{1} where iBodyId = {2})", sSuffix, sSuffix, iBoydId);
                    int iVoucherType = Convert.ToInt32(db.ExecuteScalar(CommandType.Text, strSql));

                    // Names here come from cCore_MasterDef, whereas the other branch uses the
                    // captions returned by GetFocusTags.
                    strSql = string.Format(@"Select iMasterType,sMasterName From cCore_VoucherMasters{0}
                            inner join cCore_MasterDef on cCore_MasterDef.iMasterTypeId = cCore_VoucherMasters{1}.iMasterType
                            where iVoucherType = {2}", sSuffix, sSuffix, iVoucherType);
                    dr = db.ExecuteReader(CommandType.Text, strSql);

                    while (dr.Read())
                    {
                        // The FA and inventory masters are skipped because their values were
                        // already read from the dedicated iFaTag and iInvTag columns.
                        if (Convert.ToInt32(dr["iMasterType"]) == iFaTagMasterType || Convert.ToInt32(dr["iMasterType"]) == iInvTagMasterType)
                            continue;
                        IdNamePair nps = new IdNamePair();
                        nps.ID = Convert.ToInt32(dr["iMasterType"]);
                        nps.Name = Convert.ToString(dr["sMasterName"]);
                        // Builds a comma-separated column list such as "iTag5,iTag7,"; the
                        // trailing comma is removed before the query runs.
                        sTags = sTags + @"iTag" + nps.ID + @",";
                        obj.Add(nps);
                    }

                    dr.Close();

                    // When the voucher defines no other masters, the tag table is not queried and
                    // the list holds just the two fixed entries.
                    if (sTags.Length > 0)
                    {
                        // Removes the trailing comma: "iTag15,iTag20," becomes "iTag15,iTag20".
                        sTags = sTags.Substring(0, sTags.Length - 1);
                        strSql = string.Format("Select {0} From tCore_Data_Tags{1} where iBodyId = {2}", sTags, sSuffix, iBoydId);
                        dr = db.ExecuteReader(CommandType.Text, strSql);
                        // If the line has no tag row, the added entries keep an unset Tag.
                        if (dr.Read())
                        {
                            for (int i = 1; i < obj.Count; i++)
                            {
                                if (obj[i].ID == iFaTagMasterType || obj[i].ID == iInvTagMasterType)
                                    continue;
                                // Tag values are assigned as the raw reader object, so a DBNull
                                // can reach the caller on the sales-order path; the other path
                                // wraps each column in isnull(...,0).
                                obj[i].Tag = dr["iTag" + obj[i].ID];

                            }
                        }
                        dr.Close();
                    }
                }
                else
                {
                    string strSql = string.Format("select isnull(sMasterName,'') sMasterName  from cCore_MasterDef where iMasterTypeId={0}", iFaTagMasterType);
                    string masterName = Convert.ToString(db.ExecuteScalar(CommandType.Text, strSql));
                    string sTags = string.Empty;
                    // In this branch iBoydId is matched against the iId of a tMrp_PIODetails row.
                    strSql = string.Format("Select iFaTag From tMrp_PIODetails{0} where iId = {1}", sSuffix, iBoydId);
                    int iFaTag = Convert.ToInt32(db.ExecuteScalar(CommandType.Text, strSql));
                    IdNamePair FaTagnp = new IdNamePair();
                    FaTagnp.ID = iFaTagMasterType;
                    FaTagnp.Tag = iFaTag;
                    FaTagnp.Name = masterName;
                    obj.Add(FaTagnp);

                    strSql = string.Format("select isnull(sMasterName,'') sMasterName  from cCore_MasterDef where iMasterTypeId={0}", iInvTagMasterType);
                    masterName = Convert.ToString(db.ExecuteScalar(CommandType.Text, strSql));
                    sTags = string.Empty;
                    strSql = string.Format("Select iInvTag From tMrp_PIODetails{0} where iId = {1}", sSuffix, iBoydId);
                    int iinvTag = Convert.ToInt32(db.ExecuteScalar(CommandType.Text, strSql));
                    IdNamePair invTagnp = new IdNamePair();
                    invTagnp.ID = iInvTagMasterType;
                    invTagnp.Tag = iinvTag;
                    invTagnp.Name = masterName;
                    obj.Add(invTagnp);

                    // The sales order type is passed as iVoucherType; with bRelatesToSO true
                    // below, GetFocusTags widens the tag list to every voucher type linked as
                    // sales-order related.
                    int iVoucherType = (int)VoucherType.SalesOrder;

                    // A null result from GetFocusTags makes the loop below throw into the catch,
                    // which leaves only the two fixed entries in the returned list.
                    FocusTagStruct TagStruct = GetFocusTags(iVoucherType, iCompanyId, true, iLanguageId);

                    for (int i = 0; i < TagStruct.arrFocusTags.Length; i++)
                    {
                        if (TagStruct.arrFocusTags[i].iMasterType == iFaTagMasterType || TagStruct.arrFocusTags[i].iMasterType == iInvTagMasterType)
                            continue;
                        IdNamePair nps = new IdNamePair();
                        nps.ID = TagStruct.arrFocusTags[i].iMasterType;
                        nps.Name = TagStruct.arrFocusTags[i].MasterName;
                        // For master 15 this appends "isnull(iTag15,0) iTag15,"; the alias keeps
                        // the column name that the fill loop looks up.
                        sTags = sTags + @"isnull(iTag" + nps.ID.ToString() + @",0) iTag" + nps.ID.ToString() + @",";
                        obj.Add(nps);
                    }

                    if (sTags.Length > 0)
                    {
                        sTags = sTags.Substring(0, sTags.Length - 1);
                        // Tag rows of this branch are keyed by iPIODetailId, the same id used
                        // above for the detail row.
                        strSql = string.Format("Select {0} From tMrp_PIOTags{1} where iPIODetailId = {2}", sTags, sSuffix, iBoydId);
                        dr = db.ExecuteReader(CommandType.Text, strSql);
                        if (dr.Read())
                        {
                            for (int i = 1; i < obj.Count; i++)
                            {
                                if (obj[i].ID == iFaTagMasterType || obj[i].ID == iInvTagMasterType)
                                    continue;
                                // The isnull wrapper in the column list means a missing value
                                // arrives here as 0, not DBNull.
                                obj[i].Tag = dr["iTag" + obj[i].ID];

                            }
                        }
                        dr.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // On error, the entries gathered so far are returned, so callers may receive a
                // partial list.
                FConvert.LogFile(strLogFile, ex.Message);
                return obj;
            }

            return obj;
        }
        #endregion
        #region Get BOM Item Rate

        /// <summary>
        /// Returns fRate of the BOM body row for this variant and product, and 0 when no row
        /// matches (a null scalar) or on any error; mMRP_BOMBody is queried without the company
        /// suffix.
        /// </summary>
        public decimal GetBOMItemRate(int iProductId, int iVarientId, int iCompanyId)
        {
            DbCommand cmd = null;
            Database db = null;
            try
            {
                // db is a local that starts as null, so a Database is always resolved here.
                if (db == null)
                    db = DatabaseWrapper.GetDatabase(iCompanyId,-1);
                string strSql = string.Format(@"select fRate from mMRP_BOMBody where iVariantId = {0} and iProductId = {1}", iVarientId, iProductId);
                cmd = db.GetSqlStringCommand(strSql);
                // No time limit on the lookup.
                cmd.CommandTimeout = 0;
                decimal dValue = Convert.ToDecimal(db.ExecuteScalar(cmd));

                return dValue;
            }
            catch (Exception)
            {
                return 0;
            }
            finally
            {
                if (cmd != null)
                    if (cmd.Connection.State == ConnectionState.Open)
                        cmd.Connection.Close();
            }
        }

        #endregion

        /// <summary>
        /// Finds the reservation request fulfilled by the top-level order of iProductionOrderId:
        /// document type 0 rows are tagged bSalesOrder 1 and type 1 rows are tagged 0. Example: if
        /// the hierarchy function gives iMainProdId 20 for order 30 and 0 for order 20, the search
        /// runs against order 20. Only the first row read is used, and with no rows the pair keeps
        /// its default values.
        /// </summary>
        public LongIdNamePair GetTransactionIdBasedOnPO(long iProductionOrderId,int iCompanyId)
        {
            try
            {
                Database db = DatabaseWrapper.GetDatabase(iCompanyId,-1);
                IDataReader dr = null;
                DbCommand cmd = null;
                string strSql = "";
                LongIdNamePair objReqTransaction = new LongIdNamePair();

                // Walks up the production order hierarchy until a parent id of 0 is reached, so
                // reservations are looked up against the top-level order.
                strSql = string.Format(@"declare @iProductionOrderId bigint  = {1}, @iMainProductionOrderId bigint = 0
                                            while @iProductionOrderId <> 0
                                            begin
                                            set @iMainProductionOrderId = @iProductionOrderId
                                            set @iProductionOrderId = (select top 1 isnull(iMainProdId, 0) from fnMR_GetCompleteProductionOrderHierarchy{0}(@iMainProductionOrderId))
                                            end
                                            --select @iMainProductionOrderId

                                            select iReqTransactionId,1 bSalesOrder from tCore_ReservedStock{0} stocks
                                            inner join tMrp_ProdOrderBody{0} Body on stocks.iFullfillTransId = Body.iMasterID
                                            inner join tMrp_ProdOrder{0} ProdOrder on Body.iProdOrderId = ProdOrder.iProdOrderId
                                            where ProdOrder.iProdOrderId = @iMainProductionOrderId and iResDocType = 0 and stocks.iType = 11
                                            union all
                                            select iReqTransactionId,0 bSalesOrder from tCore_ReservedStock{0} stocks
                                            inner join tMrp_ProdOrderBody{0} Body on stocks.iFullfillTransId = Body.iMasterID
                                            inner join tMrp_ProdOrder{0} ProdOrder on Body.iProdOrderId = ProdOrder.iProdOrderId
                                            where ProdOrder.iProdOrderId = @iMainProductionOrderId and iResDocType = 1 and stocks.iType = 11"
                    , FConvert.GetSuffix(iCompanyId), iProductionOrderId);
                cmd = db.GetSqlStringCommand(strSql);
                dr = db.ExecuteReader(cmd);

                // Only the first row is taken, even when both halves of the union return rows.
                if(dr.Read())
                {
                    objReqTransaction.ID = Convert.ToInt64(dr["iReqTransactionId"]);
                    // bSalesOrder is the literal 1 or 0 from the query and fits in a byte.
                    objReqTransaction.Tag = Convert.ToByte(dr["bSalesOrder"]);
                }
                dr.Close();
                // Closed on the success path; the catch returns without touching the connection.
                cmd.Connection.Close();
                return objReqTransaction;
            }
            catch (Exception ex)
            {
                // An error is reported as ID -1 with the exception message as the name, not
                // thrown.
                return new LongIdNamePair(-1, ex.Message);
            }
        }

        /// <summary>
        /// Builds a SQL subquery text of the production order ids that user iUserId may see under
        /// their master rights. Example: with FA tag rights 1,2 and rights 7 on master 15, the text
        /// reads " Select iProdOrderId From vMRP_ProdOrderWithTags&lt;suffix&gt; Where 1=1  And
        /// isnull(iFaTag,0) in (1,2) And isnull(iTag15,0) in (7)".
        /// </summary>
        public string GetPOFilterOnUser(int iUserId, int iCompanyId)
        {
            // This overload is called with the company id alone, unlike the -1 form used elsewhere
            // in the class.
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            string strCondition = "";

            // User ids of 1 or less get no restriction and an empty string is returned.
            if (iUserId > 1)
            {
                string strSql = string.Format("select iValue from cCore_PreferenceVal{0} with (ReadUnCommitted) where iCategory = {1} and iFieldId = {2}", FConvert.GetSuffix(iCompanyId), Category.FA.GetHashCode(), 0);
                // Same FA tag preference that GetFocusTags reads; it decides which right maps onto
                // the iFaTag column.
                int faTag = Convert.ToInt32(db.ExecuteScalar(CommandType.Text, strSql));

                strSql = string.Format("select iValue from cCore_PreferenceVal{0} with (ReadUnCommitted) where iCategory = {1} and iFieldId = {2}", FConvert.GetSuffix(iCompanyId), Category.FA.GetHashCode(), 1);
                // Inventory tag preference; the matching right maps onto the iInvTag column.
                int invTag = Convert.ToInt32(db.ExecuteScalar(CommandType.Text, strSql));

                // The column list of the tag view decides which iTag columns may be filtered, so
                // rights on masters without a column in that view are skipped.
                strSql = string.Format(@"Select a.name From sys.columns a
                            join sys.views b on a.object_id = b.object_id where b.name = 'vMRP_ProdOrderWithTags{0}'", FConvert.GetSuffix(iCompanyId));

                // Column names of the tag view are read from the SQL Server catalog views
                // sys.columns and sys.views.
                IDataReader dr = db.ExecuteReader(CommandType.Text, strSql);
                List<string> tags = new List<string>();
                while (dr.Read())
                {
                    tags.Add(dr[0].ToString());
                }
                dr.Close();

                // The result is a subquery text selecting permitted production order ids, meant to
                // be embedded in an IN clause by the caller; each right adds an AND condition with
                // its allowed tag list.
                strCondition = string.Format(" Select iProdOrderId From vMRP_ProdOrderWithTags{0} Where 1=1 ", FConvert.GetSuffix(iCompanyId));


                List<FieldData> lstFldDtls = new List<FieldData>(); //to generate TLookUp string
                COptionbase objOption = new COptionbase();
                // The roles argument "1,3,5,7" is passed as it stands; each returned right holds
                // the master type in ID and the permitted values in Tag, which is spliced into the
                // IN list. lstFldDtls is filled by reference.
                List<MasterRights> lstMasters = objOption.CheckRoleMasters(iUserId, "1,3,5,7", ref lstFldDtls, db, iCompanyId);

                for (int i = 0; i < lstMasters.Count; i++)
                {
                    // The FA and inventory masters map onto fixed columns, and every other master
                    // maps onto its own iTag<n> column.
                    if (lstMasters[i].ID == faTag)
                    {
                        strCondition += string.Format(" And isnull(iFaTag,0) in ({0})", lstMasters[i].Tag);
                    }
                    else if (lstMasters[i].ID == invTag)
                    {
                        strCondition += string.Format(" And isnull(iInvTag,0) in ({0})", lstMasters[i].Tag);
                    }
                    else
                    {
                        // The check uses exact string matching against the column names read from
                        // the catalog.
                        if (tags.Contains(string.Format("iTag{0}", lstMasters[i].ID)))
                            strCondition += string.Format(" And isnull(iTag{0},0) in ({1})", lstMasters[i].ID, lstMasters[i].Tag);
                    }
                }
                // "Where 1=1" lets every condition start with And; a user with no rights gets the
                // unfiltered subquery.
                return strCondition;
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the same master rights list that GetPOFilterOnUser turns into SQL, but without
        /// the user id threshold; the empty list created first is replaced by the call's result.
        /// </summary>
        public List<MasterRights> LoadMasterRestrictions(int iUserId, int iCompanyId)
        {
            List<MasterRights> lstMasterRights = new List<MasterRights>();
            
            List<FieldData> lstFldDtls = new List<FieldData>(); 
            COptionbase objOption = new COptionbase();
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            // Uses the same role list "1,3,5,7" as GetPOFilterOnUser, so both see the same rights.
            lstMasterRights = objOption.CheckRoleMasters(iUserId, "1,3,5,7", ref lstFldDtls, db, iCompanyId);
                        

            return lstMasterRights;
        }

        #region MRP Message Log
        /// <summary>
        /// Inserts one row into cMRP_CriticalMessagesLog stamped with today's date in the company
        /// calendar, the current time and objMRPLogInfo.iCreatedBy. Returns true when at least one
        /// row was affected and false on any error, after writing the message to the MRP log file.
        /// </summary>
        public bool SaveMRPMessageLog(MRPLogInfo objMRPLogInfo, int iCompanyId, DbTransaction Trans = null, Database db = null)
        {
            DbCommand cmd = null;
            DbConnection cn = null;
            string strSql = string.Empty;
            // Records whether this method owns the transaction; only then does it commit or roll
            // back.
            bool bCommitTrans = false;

            if (db == null)
            {
                // Without a caller's Database the short GetDatabase overload is used.
                db = DatabaseWrapper.GetDatabase(iCompanyId);
            }

            bool bValue = false;

            try
            {
                // The using block disposes the connection after the commit or after an exception.
                using (cn = db.CreateConnection())
                {
                    // The connection is opened even when a caller's transaction is supplied.
                    cn.Open();
                    if (Trans == null)
                    {
                        // A local transaction is opened only when the caller gave none, and only
                        // that local one is committed or rolled back here.
                        Trans = cn.BeginTransaction(IsolationLevel.ReadUncommitted);
                        bCommitTrans = true;
                    }
                    // Record, screen and user ids are formatted into the SQL while the free-text
                    // fields go in as parameters; null texts are stored as empty strings.
                    strSql = string.Format(@"insert into cMRP_CriticalMessagesLog (sMesage,iRecordId,iScreenId,sPreviousValue,sChangedValue,sChangedText,iCreatedDate,iCreatedTime,iCreatedBy)
                                            values (@sMessage,{0},{1},@sPreviousValue,@sChangedValue,@sChangedText,{2},{3},{4})", objMRPLogInfo.iRecordId,
                                                        objMRPLogInfo.iScreenId,
                                                        new Date().GetToday(GetCalType(iCompanyId)).Value, (int)Time.Now, objMRPLogInfo.iCreatedBy);
                    cmd = db.GetSqlStringCommand(strSql);
                    cmd.CommandTimeout = 0;
                    // The message is stored through a parameter, so its text needs no quoting.
                    db.AddInParameter(cmd, "@sMessage", DbType.String, objMRPLogInfo.sMessage ?? string.Empty);
                    db.AddInParameter(cmd, "@sPreviousValue", DbType.String, objMRPLogInfo.sPreviousValue ?? string.Empty);
                    db.AddInParameter(cmd, "@sChangedValue", DbType.String, objMRPLogInfo.sChangedValue ?? string.Empty);
                    db.AddInParameter(cmd, "@sChangedText", DbType.String, objMRPLogInfo.sChangedText ?? string.Empty);

                    // When the caller supplies Trans, the command runs on that transaction's
                    // connection, and the connection opened above is not used for it.
                    bValue = Convert.ToInt32(db.ExecuteNonQuery(cmd, Trans)) > 0;

                    // Commits only the transaction created above; a caller's transaction is left
                    // open for the caller.
                    if (bCommitTrans)
                        Trans.Commit();

                    return bValue;
                }
            }
            catch (Exception ex)
            {
                // bCommitTrans turns true only after BeginTransaction succeeds, so a failure while
                // opening the connection skips the rollback.
                if (bCommitTrans)
                    Trans.Rollback();
                // Only the exception message goes to the log file; the stack trace is not written.
                FConvert.LogFile(strLogFile, ex.Message);
                return false;
            }
        }

        #endregion

        #region LogFile For MRP

        /// <summary>
        /// Builds a new StackTrace of the current thread on each call.
        /// </summary>
        public static string GetCurrentMethodName()
        {
            StackTrace st = new StackTrace();
            // Frame 1 is the caller of this method, so the name returned is that of the method
            // that called GetCurrentMethodName.
            StackFrame sf = st.GetFrame(1);
            return sf.GetMethod().Name;
        }

        /// <summary>
        /// Writes through FConvert.LogFile to the file name fixed at type initialisation; with the
        /// default sCurrentMethod the header reads " Method Name :  : ", followed by a new line and
        /// the message.
        /// </summary>
        public static void GenerateLogMessage(string sMessage, string sCurrentMethod = "")
        {

            FConvert.LogFile(strLogFile, " Method Name : " + sCurrentMethod + " : " + Environment.NewLine + sMessage);
        }
        #endregion
    }
}

/*
 * Loads one page of the line-wise allocation grid for a single screen type and returns it with a
 * row count and a column layout. The one method runs in a fixed order. It writes a view audit
 * entry, checks that the gate tag column exists, reads the decimal-places preference and seeds the
 * default grid columns. In pending mode it then collects the still-open transaction ids, either in
 * code by comparing line quantities with allocated quantities or through a stored procedure, and
 * loads them into a temp table. It then sends one batch holding a numbered, paged select and a
 * count select, reads both result sets into element 0, attaches the layout and writes a closing
 * audit entry.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using Focus.Common.DataStructs;
using System.Linq;
using System.Data.Common;
using Focus.Common.BL;


namespace Focus.CoreTransaction.BL
{
  public partial class clsAssignedUsers : iAllocatedUsers
    {

        /// <summary>
        /// Builds the allocation grid for one screen type and returns rows that are either still
        /// pending (bAllocated false) or already assigned to a worker (bAllocated true). Only
        /// element 0 of the returned array carries DataArray, the count, the next group-pick id and
        /// the column layout. The other elements are placeholders, one per row read. On any
        /// exception this returns null and strErrorMsg holds the exception message.
        /// </summary>
        public DataStructs.AssignedUsers[] LoadAllocatedUserDetailsLinewise(int iPageNo, DataStructs.AllocationType AllocType, bool bAllocated, bool bCustomizationData, int iCompanyId, DataStructs.AllocationDataFilter ADF, ref string strErrorMsg, int iLanguageId,bool CartonWise)
        {
            // Used as a bit mask on iFieldId to keep only document-level fields when building the
            // customizable columns.
            const int iDocumentField = 67108864;
            // Masking a voucher type with 0xFF00 keeps its high byte, so related types compare
            // equal. For example, 8960 & 0xFF00 = 8960, and 9985 & 0xFF00 = 9984.
            const int iValidVouchers = 0xFF00;

            // Left null on purpose so the grid customization query further down always runs.
            List<DataStructs.GridCustomization> lstTreeCustomization = null;

            // Stores the company's database wrapper in the objDB field before any query runs.
            // Every ExecuteScalar, ExecuteReader, ExecuteNonQuery, GetSqlStringCommand and
            // AddInParameter call further down goes through this object, so this assignment must
            // come first.
            this.objDB = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

            // yearId is the numeric suffix of the year-specific tables and views. It fills the {0}
            // slot in names such as tCore_Header_{0}, tCore_Indta_{0} and vCore_TranData_{0}. For
            // example, a year id of 3 turns tCore_Header_{0} into tCore_Header_3.
            int yearId = Common.DataStructs.FConvert.GetYearId(iCompanyId);

            // Collects the entries that become the returned array. Only index 0 receives
            // DataArray, iVouchersCount, sGroupPickId, lstAllocationLineWise and
            // lstTreeCustomization. The guards below make sure index 0 exists before any of these
            // is written, so the array always has at least one element on the success path.
            List<DataStructs.AssignedUsers> lstDataTables = new List<DataStructs.AssignedUsers>();



            // This layout list is the one returned to the caller through lstTreeCustomization of
            // entry 0. It is separate from the local lstTreeCustomization, which only drives the
            // extra select columns. It gets one entry per distinct field name, or one empty entry
            // when no layout is requested.
            List<DataStructs.GridCustomization> lstAllocationCustomization = new List<DataStructs.GridCustomization>();
            // The same Utilities instance writes the first audit entry. A new instance is created
            // for the closing entry near the end.
            Common.BL.Utilities objUtils = new Common.BL.Utilities();
            // One SecurityLog object is filled once and reused for both audit entries. Between the
            // two UpdateLog calls only ActionId and ActionType are reassigned, so the ScreenId
            // chosen by the switch carries into the second entry.
            Common.DataStructs.SecurityLog SecurityDetails = new Common.DataStructs.SecurityLog();
            // iLogCnt is passed into UpdateLog and replaced by its return value. This threads the
            // count from the opening audit entry into the closing one.
            int iLogCnt = 0;

            // The connection is created here and closed in the finally block if it is open. The
            // queries themselves go through objDB's Execute methods, which take no connection
            // argument.
            using (DbConnection cnn = this.objDB.CreateConnection())
            {
                // A plain text command that later carries the main batch. In pending mode for
                // types other than GateIn and ProductMerge, it is replaced by the command built
                // for the candidate-line query. Either way, its text is overwritten just before
                // the main read.
                DbCommand cmd = this.objDB.DbProviderFactory.CreateCommand();
                cmd.CommandType = CommandType.Text;
                // oData is reused as a scratch reference for every placeholder entry added to
                // lstDataTables.
                DataStructs.AssignedUsers oData = null;

                // Any exception from here on, including SQL errors in the generated text, is
                // caught below. The method then returns null with the message in strErrorMsg.
                try
                {

                    // Extra select columns produced from the customized grid fields. Each piece
                    // starts with a comma, so the whole string can be appended right after the
                    // fixed column list and before FROM.
                    string strSelectFields = string.Empty;
                    // The same customized columns, minus the placeholders, in comma-led form. They
                    // are appended after the GROUP BY list so that every non-aggregated selected
                    // column is grouped.
                    string strAdditionalFields = string.Empty;
                    // Holds the WHERE clause and the GROUP BY column list of the main query. It is
                    // chosen by screen type further down.
                    string strADW = string.Empty;
                    // One object array per row of the main result set, in select order. It becomes
                    // DataArray of entry 0.
                    List<object[]> ResultsList = new List<object[]>(); 
                    // Comma-separated pending transaction ids. The text is embedded as a string
                    // literal and split by fCore_GetTableFromString into #Table. When no ids are
                    // found, it stays empty and #Table receives whatever that function returns for
                    // an empty string.
                    StringBuilder lstTransId = new StringBuilder();
                    // The voucher type codes each screen works with. After masking with 0xFF00,
                    // Dispatch (9984) and Others (9985) both become 9984, and that collision is
                    // why those two are compared without the mask in the filters below.
                    int iReceiptVoucher = 8960;
                    int iPutawayVoucher = 12032;
                    int iProductMergeVoucher = 11008;
                    int iPackingVoucher = 9472;
                    int iPickandPackVoucher = 10496;
                    int iDispatchVoucher = 9984;
                    int iPostDispatchVoucher = 11520;
                    int iOthersVoucher = 9985;
                    // The ReadUncommitted hint is added for ordinary databases and left out when
                    // IsMemoryDb is true. Every query that inserts {1} or sQryWithNoLock depends
                    // on this choice.
                    string sQryWithNoLock = IsMemoryDb(FConvert.GetYearId(iCompanyId)) ? " " : " with (ReadUncommitted) ";
                    // ViewScreen with the default action type marks the opening of the screen. The
                    // closing entry reuses the same object with ActionWithoutSaving.
                    SecurityDetails.ActionId = Common.DataStructs.LogActions.ViewScreen;
                    SecurityDetails.ActionType = default(Common.DataStructs.AuditActionType);
                    SecurityDetails.IntVal = 0;
                    SecurityDetails.LogId = LogId;
                    SecurityDetails.ModuleId = Common.DataStructs.MenuTypes.Transactions;
                    SecurityDetails.Source = iActionSource;
                    SecurityDetails.RecordId = 0;
                    // Stays 0 when AllocType matches no case below. The link id lookup and every
                    // voucher-type filter built from it then run with 0.
                    int iVoucherType = 0;
                    #region  Customizing Columns
                    // Picks the voucher type that the query filters on and the screen id written
                    // to the audit log. PickListGeneration reuses the receipt voucher type. An
                    // AllocType not listed here leaves iVoucherType at 0 and the ScreenId unset.
                    switch (AllocType)
                    {
                        case DataStructs.AllocationType.GateIn:
                            iVoucherType = iReceiptVoucher;
                            SecurityDetails.ScreenId = 17;
                            break;
                        case DataStructs.AllocationType.Putaway:
                            iVoucherType = iPutawayVoucher;
                            SecurityDetails.ScreenId = 18;
                            break;
                        case DataStructs.AllocationType.ProductMerge:
                            iVoucherType = iProductMergeVoucher;
                            SecurityDetails.ScreenId = 19;
                            break;
                         case DataStructs.AllocationType.PickListGeneration:
                            iVoucherType = iReceiptVoucher;
                            SecurityDetails.ScreenId = 6;
                            break;
                         case DataStructs.AllocationType.PickandPack:
                             iVoucherType = iPickandPackVoucher;
                             SecurityDetails.ScreenId = 20;
                            break;
                         case DataStructs.AllocationType.Packing:
                             iVoucherType = iPackingVoucher;
                             SecurityDetails.ScreenId = 21;
                            break;
                         case DataStructs.AllocationType.Dispatch:
                             iVoucherType = iDispatchVoucher;
                             SecurityDetails.ScreenId = 22;
                            break;
                         case DataStructs.AllocationType.PostDispatch:
                             iVoucherType = iPostDispatchVoucher;
                             SecurityDetails.ScreenId = 23;
                            break;
                         // Others keeps its own code, 9985. Its customized columns are still
                         // looked up from the Dispatch document fields further down, because both
                         // types share one branch there.
                         case DataStructs.AllocationType.Others:
                            iVoucherType = iOthersVoucher;
                            SecurityDetails.ScreenId = 29;
                            break;
                            
                    }
                    // First audit entry, written before any data query, so the view is logged even
                    // if loading fails later.
                    iLogCnt = objUtils.UpdateLog(SecurityDetails, iCompanyId, iLogCnt, m_objCalType);

                    #endregion
                    // The link id drives the pending/closed checks through tCore_Links_0, so it
                    // must match the voucher type chosen above.
                    Int64 iLinkid = GetLinkIdForVoucherType(iVoucherType);
                  
                    // Every data query below selects Tags.iTag1007. If that column is missing, the
                    // method stops early and returns one empty entry with an empty grid
                    // customization, so callers still get index 0.
                    string sSql = string.Format(@" IF COL_LENGTH('tCore_Data_Tags_{0}', 'iTag1007') IS NOT NULL
                                                BEGIN select 1 END else begin select 0 end  ", FConvert.GetYearId(iCompanyId));
                    // The batch returns 1 when the column exists and 0 otherwise. Any value of 0
                    // or below takes the early-return path.
                    if (Convert.ToInt16(objDB.ExecuteScalar(CommandType.Text, sSql)) <= 0)
                    {
                        // On this path strErrorMsg is set, yet an array is still returned instead
                        // of null. Callers need to check the message as well as the result.
                        strErrorMsg = "Create Gate field in ASN ";
                        oData = new DataStructs.AssignedUsers();
                        lstDataTables.Add(oData);
                        lstDataTables[0].DataArray = ResultsList.ToArray();
                        DataStructs.GridCustomization objGC = new DataStructs.GridCustomization();
                        lstAllocationCustomization.Add(objGC);
                        lstDataTables[0].lstTreeCustomization = lstAllocationCustomization;
                        return lstDataTables.ToArray();  
                    }

                    // Refilled on every pass of the customized-column loop. The value left by the
                    // last pass is what the layout step near the end uses to look up each column's
                    // data type.
                    TranSettings.DataStructs.VWVoucherFields[] objVWVocuherFields = null;
                    
                    // Reads the decimal-places preference. It is used as the scale in the
                    // decimal(18,n) casts, so allocated and document quantities are rounded alike
                    // before they are compared.
                    string sSql1 = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};",
                        FConvert.GetYearId(iCompanyId), 6, 0);
                    // Convert.ToInt32 turns a null scalar into 0. So when no preference row
                    // exists, the casts become decimal(18,0) and quantities are compared as whole
                    // numbers. With a value of 3, a quantity of 2.5005 is cast to 2.501 on both
                    // sides before any comparison.
                    int Deciaml_Places = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, sSql1));

                    // Returns 1 only when the header data table has a Customers column. The
                    // account filter and the mCore_Account join for ProductMerge depend on this
                    // flag; without the column, those references would fail.
                    string sCustomers = string.Format(@"if not exists (Select name from sys.columns where object_id = (select object_id from sys.tables where name = 'tCore_HeaderData11008_{0}') And name = 'Customers')
                                                    Begin SELECT 0 End ELSE BEGIN SELECT 1 END", FConvert.GetYearId(iCompanyId));
                    // Convert.ToBoolean maps the returned 1 to true and 0 to false.
                    Boolean Customers = Convert.ToBoolean(objDB.ExecuteScalar(CommandType.Text, sCustomers));
                    
                    //gridcustomizations
                    // to make taskcolumn,iHeaderId,voucherno,column customizable
                    #region initial Customization
                    string sInitCustQry = "";
                    
                    // Seeds the default columns 0 to 9 for this screen type. The rows are rebuilt
                    // only when fewer than 10 exist, so user-added columns at index 10 and above
                    // survive once the defaults are complete. The Gate No column gets width 100
                    // only on GateIn and width 0 elsewhere. The date caption switches between
                    // Receiving Date and Due Date.
                    sInitCustQry = string.Format(@"
                        if(select count(*) from cCore_AllocateUserCustomization where iScreenTypeId={0})<10
                        begin
                             Delete from cCore_AllocateUserCustomization where iScreenTypeId={0}
                            insert into cCore_AllocateUserCustomization values({0},null,'bLineWiseAllocation','Line wise allocation',0,0)
                            insert into cCore_AllocateUserCustomization values({0},null,'iHeaderId','Header Id',0,1)
                            insert into cCore_AllocateUserCustomization values({0},null,'sVoucherNo','{1}',150,2)                            
                            insert into cCore_AllocateUserCustomization values({0},null,'ExpectedRecDate','{2}',170,3)
                            insert into cCore_AllocateUserCustomization values({0},null,'Qty','Volume',100,4)
                            insert into cCore_AllocateUserCustomization values({0},null,'iAllocatedUserId','Assigned To',150,5)       
                            insert into cCore_AllocateUserCustomization values({0},null,'iPriority','Priority',100,6)
                            insert into cCore_AllocateUserCustomization values({0},null,'sGroupPickId','Group Id',100,7)
                            insert into cCore_AllocateUserCustomization values({0},null,'iGateId','Gate No',{3},8)
                            insert into cCore_AllocateUserCustomization values({0},null,'iInvTag','iInvTag',0,9)
                        end
                        
                         ", (int)AllocType, "Voucher No", AllocType == DataStructs.AllocationType.GateIn ? "Receiving Date" : "Due Date", AllocType == DataStructs.AllocationType.GateIn ? 100 : 0);
                    // Runs on every call. Once ten or more rows exist for the screen type, the IF
                    // guard makes it a no-op. Below ten, it deletes and rebuilds the defaults,
                    // which also removes any user-added rows at that moment.
                    objDB.ExecuteNonQuery(CommandType.Text, sInitCustQry);

                    #endregion
                    // Candidate lines from the year table, each with its quantity and from/to
                    // bins. They are compared below against the allocated quantities per
                    // transaction and bin pair.
                    List<DataStructs.AllocateUserTableDetails> lstTranBin = new List<DataStructs.AllocateUserTableDetails>();
                    // Collects the ids of pending transactions into lstTransId. This list later
                    // feeds #Table, which restricts the main query.
                    if (bAllocated == false)
                    {
                        // Builds the non-GateIn candidate query as one batch. It declares the
                        // table variable of completed lines, optionally adds related lines, then
                        // selects every line of the voucher type whose id is not in that table.
                        StringBuilder allocatedTransId = new StringBuilder();
                        // bAllocated is always false here, so this test reduces to "not
                        // ProductMerge". ProductMerge gets its ids from a stored procedure further
                        // down instead.
                        if (bAllocated == true || AllocType != DataStructs.AllocationType.ProductMerge)
                        {
                            // GateIn pending uses its own query, which decides pendency entirely
                            // in SQL, so no bin comparison in code follows for it.
                            if (bAllocated == false && AllocType == DataStructs.AllocationType.GateIn)
                            {
                                #region RDC


                                // The result is a single column of distinct iTransactionId values.
                                // Only that column is read below.
                                string sql = string.Empty;
                                // GateIn pending lines: the link balance (base minus consumed)
                                // must still be positive and the link must not be closed. Child
                                // lines tied through iMainBodyId are added as well. Lines that
                                // already have any allocation row with status 3 or lower are
                                // excluded. The format arguments are not referenced by this text,
                                // which uses fixed table suffix 0 and fixed values instead.
                                sql = string.Format(@" 
                        IF OBJECT_ID('tempdb..#tabTransIds') IS NOT NULL DROP TABLE #tabTransIds
						Create table #tabTransIds (iTransactionId bigint,iBodyId int)
                    insert into #tabTransIds 
                    select iTransactionId,iBodyId from tCore_Data_0 D 
                    --join tCore_Header_0 H on D.iHeaderId=H.iHeaderId
                    join 
                    (
	                    select irefid--,sum(case when bBase = 1 then fValue else -fValue end)  
	                    from tCore_Links_0 L 
	                    where iLinkId = 587211776
	                    group by iRefId
	                    having sum(case when bBase = 1 then fValue else -fValue end)>0)A on  A.iRefId=D.iTransactionId   
                         join (select iRefId from tCore_Links_0 where iLinkId=587211776 and bClosed=0
			                              )Link on Link.iRefId=D.iTransactionId --where iVoucherType=8960 

					insert  #tabTransIds  (iTransactionId,iBodyId )
			        select D.iTransactionId,D.iBodyId  from dbo.tCore_Data_0 D  
			        inner join #tabTransIds a on D.iMainBodyId=a.iBodyId  

					--contains pending vouchers
					--select * from #tabTransIds

					Select distinct Transactions.iTransactionId
			        from (
			        Select distinct CD.iTransactionId, 0 iBin, 0 iBin2, cast(abs(CI.fQuantityInBase) as decimal(18,7)) fQuantity   
			        from dbo.tCore_Header_0 CH   
			        inner join   
                                                    dbo.tCore_Data_0 CD  on CH.iHeaderId=CD.iHeaderId --and CH.iDate>132319233  
		            --inner join   
                                                   -- dbo.tCore_Bins_0 B  on  B.iBodyId=CD.iBodyId  inner JOIN  
                                                    --dbo.tCore_Bins_0 B2   on  B2.iBodyId=CD.iMainBodyId   
                                                    join dbo.tCore_Indta_0 CI  on CI.iBodyId=CD.iBodyId  
                                                    join #tabTransIds AA on AA.iBodyId=CD.iBodyId                                                                                               
			        left join (select tCore_AllocateUserDetails_0.iTransactionId, 0 iBinId,0 iToBinId,abs(isnull(sum(dAllocatedQty),0)) dAllocatedQty  
                                                        from dbo.tCore_AllocateUserDetails_0 
												        join dbo.tCore_Header_0  on tCore_AllocateUserDetails_0.iHeaderId=tCore_Header_0.iHeaderId  
                    where iVoucherType = 8960  and   
                    iStatus <=3 group by tCore_AllocateUserDetails_0.iTransactionId) AllocatedDetails on  
                    AllocatedDetails.iTransactionId= CD.iTransactionId 
					--and AllocatedDetails.iBinId=B.iBin and AllocatedDetails.iToBinId= B2.iBin    
                    left join (select iRefId from dbo.tCore_Data_0  D join dbo.tCore_Links_0 L on D.iTransactionId=L.iRefId  
                    where iLinkId =587211776  
                    and bBase = 1 and bClosed = 1)CloseTransIds on CloseTransIds.iRefId = CD.iTransactionId  
               
                    WHERE   
                    CH.iVoucherType = 8960   
                    and CloseTransIds.iRefId  IS  NULL  
                    and CI.fQuantity > 0 and isnull(CI.fQuantity,0)>isnull(AllocatedDetails.dAllocatedQty,0)  
                    and (AllocatedDetails.iTransactionId is null )  --or AllocatedDetails.iBinId is null or AllocatedDetails.iToBinId is null
			        ) Transactions
			        left join (select a.iTransactionId,0 iBinId, 0 iToBinId,sum(dAllocatedQty) dAllocatedQty
				        from dbo.tCore_AllocateUserDetails_0 a
				        join dbo.tCore_Header_0 h on a.iHeaderId=h.iHeaderId
				        where iVoucherType=8960 
				        and istatus <=3 
				        group by A.iTransactionId
			        ) AllocQty on Transactions.iTransactionId= AllocQty.iTransactionId 
					--and Transactions.iBin= AllocQty.iBinId 
			         and Transactions.fQuantity<= isnull(AllocQty.dAllocatedQty ,0) 
					 --and Transactions.iBin2= AllocQty.iToBinId ", Deciaml_Places, sQryWithNoLock, iVoucherType);


                                // Each id read here is appended to lstTransId, which later fills
                                // #Table for the main query.
                                IDataReader idrLoad = objDB.ExecuteReader(CommandType.Text, sql);
                                while (idrLoad.Read())
                                {
                                    // Builds a comma-separated id list with no leading comma. For
                                    // example, ids 5, 9 and 12 give " 5 ,9 ,12".
                                    if (lstTransId.Length <= 0)
                                    {
                                        lstTransId.Append(string.Format(" {0}", Convert.ToInt64(idrLoad["iTransactionId"])));
                                    }
                                    else
                                    {
                                        lstTransId.Append(string.Format(" ,{0}", Convert.ToInt64(idrLoad["iTransactionId"])));
                                    }
                                }
                                // The reader is closed before the next query is issued on the same
                                // database object.
                                idrLoad.Close();

                                #endregion
                            }
                            else
                            {
                                // The table variable collects lines whose link balance is exactly
                                // zero, meaning fully consumed. These lines are left-joined below
                                // and excluded where AA.iTransactionId is null.
                                allocatedTransId.Append(string.Format(@" Declare @tabTransIds as table(iTransactionId bigint,iBodyId int)
                    insert into @tabTransIds 
                    select iTransactionId,iBodyId from tCore_Data_0 D 
                    join tCore_Header_0 H on D.iHeaderId=H.iHeaderId
                    join 
                    (
	                    select irefid--,sum(case when bBase = 1 then fValue else -fValue end)  
	                    from tCore_Links_0 L 
	                    where iLinkId = {1}
	                    group by iRefId
	                    having sum(case when bBase = 1 then fValue else -fValue end)=0
                        ", FConvert.GetYearId(iCompanyId), iLinkid));
                                // For these types, a base link explicitly marked closed also
                                // counts as completed, even when its balance is not zero.
                                switch (AllocType)
                                {
                                    // The union adds base links marked closed to the completed
                                    // set, next to the zero-balance lines. For example, a line
                                    // with base 10 and 4 consumed has a balance of 6, yet it still
                                    // counts as completed once its base link is closed.
                                    case DataStructs.AllocationType.GateIn:
                                    case DataStructs.AllocationType.Dispatch:
                                    case DataStructs.AllocationType.ProductMerge:
                                        allocatedTransId.Append(string.Format(@" union select iRefId from tCore_Links_0 where iLinkId={1} and bBase=1 and bClosed=1
                            ", FConvert.GetYearId(iCompanyId), iLinkid));
                                        break;
                                }

                                // Closes the derived table A that the completed-line insert joins
                                // on. The trailing voucher-type condition sits behind a SQL
                                // comment marker, so it does not filter.
                                allocatedTransId.Append(string.Format(@" )A on A.iRefId=D.iTransactionId --where iVoucherType={1} 
                            ", FConvert.GetYearId(iCompanyId), iVoucherType));
                                // this is allocation type of only not allocated transaction ids , so need to filter pending vouchers here
                                if (AllocType == DataStructs.AllocationType.Packing ||
                                    AllocType == DataStructs.AllocationType.Dispatch ||
                                    AllocType == DataStructs.AllocationType.Others ||
                                    AllocType == DataStructs.AllocationType.PickandPack ||
                                    AllocType == DataStructs.AllocationType.ProductMerge ||
                                    AllocType == DataStructs.AllocationType.Putaway)
                                {


                                    // Lines whose iMainBodyId points at a completed line are
                                    // marked completed too, so that both rows of the pair drop out
                                    // together.
                                    allocatedTransId.Append(string.Format(@" 
                        --Inserting Positive transactionIds which are completed by using Negative completed transactionids. So that they should be considered as completed
                        insert into @tabTransIds
                        --select itransactionid,ibodyid from tCore_Data_{0}  where iMainBodyId in (select ibodyid from @tabTransIds )
                        select tCore_Data_{0}.iTransactionId,tCore_Data_{0}.iBodyId  from tCore_Data_{0}  inner join @tabTransIds a on tCore_Data_{0}.iMainBodyId=a.iBodyId
                        ", FConvert.GetYearId(iCompanyId)));
                                }
                                // The shape of the quantity differs by type. GateIn uses the
                                // signed base quantity with no bins. PostDispatch and Putaway use
                                // the absolute base quantity with the source bin. All others use
                                // the absolute quantity of the main line's bin B2, paired with
                                // both bins.
                                if (AllocType == DataStructs.AllocationType.GateIn)
                                {
                                    allocatedTransId.Append(string.Format(@"Select distinct CD.iTransactionId, 0 iBin, 0 iBin2, cast(CI.fQuantityInBase as decimal(18,{1})) fQuantity from tCore_Header_{0} CH inner join 
                                               tCore_Data_{0} CD on CH.iHeaderId=CD.iHeaderId inner join 
                                               tCore_Indta_{0} CI on CI.iBodyId=CD.iBodyId
                                               left join @tabTransIds AA on AA.iTransactionId=CD.iTransactionId ", FConvert.GetYearId(iCompanyId), Deciaml_Places));
                                }
                                else if (AllocType == DataStructs.AllocationType.PostDispatch ||
                                    AllocType == DataStructs.AllocationType.Putaway)
                                {
                                    // These two types read only the source bin B and use a left
                                    // join to tCore_Indta. iBin2 is the literal 0, so the
                                    // allocation rows they are compared with must also carry a
                                    // to-bin of 0 to match.
                                    allocatedTransId.Append(string.Format(@"Select distinct CD.iTransactionId, B.iBin, 0 iBin2, cast(abs(CI.fQuantityInBase) as decimal(18,{1})) fQuantity from tCore_Header_{0} CH inner join 
                                               tCore_Data_{0} CD on CH.iHeaderId=CD.iHeaderId inner join 
                                               tCore_Bins_{0} B on  B.iBodyId=CD.iBodyId  left join 
                                               tCore_Indta_{0} CI on CI.iBodyId=CD.iBodyId 
                                               left join @tabTransIds AA on AA.iTransactionId=CD.iTransactionId ", FConvert.GetYearId(iCompanyId), Deciaml_Places));
                                }
                                else
                                {
                                    // The inner join to B2 on iMainBodyId keeps only lines whose
                                    // main line has a bin row. The quantity compared is that bin
                                    // row's quantity, not the line's own quantity.
                                    allocatedTransId.Append(string.Format(@"Select distinct CD.iTransactionId, B.iBin, B2.iBin iBin2, cast(abs(B2.fQuantity) as decimal(18,{1})) fQuantity from tCore_Header_{0} CH inner join 
                                               tCore_Data_{0} CD on CH.iHeaderId=CD.iHeaderId inner join 
                                               tCore_Bins_{0} B on  B.iBodyId=CD.iBodyId  inner join 
                                               tCore_Indta_{0} CI on CI.iBodyId=CD.iBodyId inner JOIN
                                               tCore_Bins_{0} B2 on  B2.iBodyId=CD.iMainBodyId 
                                               left join @tabTransIds AA on AA.iTransactionId=CD.iTransactionId ", FConvert.GetYearId(iCompanyId), Deciaml_Places));
                                }

                                // Others and Dispatch compare the voucher type exactly. Masking
                                // would turn 9985 into 9984 and merge the two types.
                                if (iVoucherType == iOthersVoucher || iVoucherType == iDispatchVoucher)
                                {
                                    allocatedTransId.Append(string.Format(@" WHERE CH.iVoucherType = ({0}) AND AA.iTransactionId  IS  NULL  ", iVoucherType, iValidVouchers));
                                }
                                else
                                {
                                    // Masking lets every code sharing the high byte match. For
                                    // example, a code of 12033 masks to 12032 and is treated as
                                    // Putaway.
                                    allocatedTransId.Append(string.Format(@" WHERE CH.iVoucherType&{1} = ({0}) AND AA.iTransactionId  IS  NULL  ", iVoucherType, iValidVouchers));
                                }
                                switch (AllocType)
                                {

                                    case DataStructs.AllocationType.Packing:
                                    case DataStructs.AllocationType.Dispatch:
                                    case DataStructs.AllocationType.Others:
                                    case DataStructs.AllocationType.PickandPack:
                                    case DataStructs.AllocationType.ProductMerge:
                                    case DataStructs.AllocationType.Putaway:
                                        // Only lines with a positive quantity count as pending for
                                        // these types.
                                        allocatedTransId.Append(string.Format(" and CI.fQuantity > 0 "));
                                        break;
                                }
                                // The command is created from the complete text, so the DECLARE,
                                // the inserts and the select run as one batch. The table variable
                                // therefore exists when the select runs.
                                cmd = objDB.GetSqlStringCommand(allocatedTransId.ToString());
                                // A timeout of 0 means no limit, because this query can scan every
                                // line of the year table.
                                cmd.CommandTimeout = 0;

                                // One row per distinct transaction and bin pair. A transaction
                                // with several bin rows yields several candidates.
                                IDataReader idrLoad = objDB.ExecuteReader(cmd);
                                DataStructs.AllocateUserTableDetails oAUD = new DataStructs.AllocateUserTableDetails();
                                while (idrLoad.Read())
                                {
                                    oAUD = new DataStructs.AllocateUserTableDetails();
                                    // Each candidate keeps its transaction id, its quantity
                                    // already cast to the preference scale, and both bins.
                                    // PostDispatch and Putaway candidates carry ToBin 0 because
                                    // their query selects the literal 0.
                                    oAUD.TransactionId = Convert.ToInt64(idrLoad["iTransactionId"]);
                                    oAUD.Quantity = Convert.ToDecimal(idrLoad["fQuantity"]);
                                    oAUD.FromBin = Convert.ToInt32(idrLoad["iBin"]);
                                    oAUD.ToBin = Convert.ToInt32(idrLoad["iBin2"]);
                                    lstTranBin.Add(oAUD);
                                }
                                idrLoad.Close();

                                List<DataStructs.AllocateUserTableDetails> lstAllocDetails = new List<DataStructs.AllocateUserTableDetails>();
                                if (bAllocated == false)
                                {
                                    string sQry = string.Empty;
                                    // Sums the allocated quantity per transaction and bin pair.
                                    // Rows with status 4 or 5 are left out. Only this voucher type
                                    // is counted.
                                    sQry = string.Format("select iTransactionId,iBinId,iToBinId, cast(abs(isnull(sum(dAllocatedQty),0)) as decimal(18,{0})) dAllocatedQty from tCore_AllocateUserDetails_0 {1}\r\n\t\t\t\t\t\t                            --where istatus not in (4,5) group by iTransactionId,iBinId,iToBinId \r\n                                                    join tCore_Header_0  on tCore_AllocateUserDetails_0.iHeaderId=tCore_Header_0.iHeaderId\r\n\t\t\t\t\t\t                            where iVoucherType={2} and istatus not in (4,5) group by iTransactionId,iBinId,iToBinId ", Deciaml_Places, sQryWithNoLock, iVoucherType);
                                    // Allocated quantities come from the fixed _0 detail table,
                                    // joined to the header, so that only allocations of this
                                    // voucher type are summed. The sums are cast to the same scale
                                    // as the candidate quantities so that both sides compare
                                    // equally.
                                    idrLoad = objDB.ExecuteReader(CommandType.Text, sQry);
                                    oAUD = new DataStructs.AllocateUserTableDetails();

                                    while (idrLoad.Read())
                                    {
                                        oAUD = new DataStructs.AllocateUserTableDetails();
                                        oAUD.TransactionId = Convert.ToInt64(idrLoad["iTransactionId"]);
                                        // Here Quantity holds the summed allocated quantity for
                                        // the bin pair, not a document quantity.
                                        oAUD.Quantity = Convert.ToDecimal(idrLoad["dAllocatedQty"]);
                                        oAUD.FromBin = Convert.ToInt32(idrLoad["iBinId"]);
                                        oAUD.ToBin = Convert.ToInt32(idrLoad["iToBinId"]);
                                        lstAllocDetails.Add(oAUD);
                                    }
                                    idrLoad.Close();
                                }
                                // A line stays pending unless one allocation row has the same
                                // transaction and both bins and covers its whole quantity. For
                                // example, a line of 10 with 6 allocated stays; with 10 or more
                                // allocated it is dropped.
                                for (int iTran = 0; iTran < lstTranBin.Count; iTran++)
                                {
                                    // Allocations are summed per bin pair and never across pairs.
                                    // For example, a line with bins (4,7) and quantity 10 stays
                                    // pending when 10 is allocated to bins (4,8), because no row
                                    // matches (4,7).
                                    if (!lstAllocDetails.Any(p => p.TransactionId == lstTranBin[iTran].TransactionId && p.FromBin == lstTranBin[iTran].FromBin && p.ToBin == lstTranBin[iTran].ToBin && lstTranBin[iTran].Quantity <= p.Quantity))
                                    {
                                        if (lstTransId.Length <= 0)
                                        {
                                            lstTransId.Append(string.Format(" {0}", lstTranBin[iTran].TransactionId));
                                        }
                                        else
                                        {
                                            lstTransId.Append(string.Format(" ,{0}", lstTranBin[iTran].TransactionId));
                                        }
                                    }

                                }
                            }
                        }
                    }

                    #region Data
                    // Collects the whole batch sent to the database: the temp table setup when
                    // pending, the numbered CTE with its paged select, and the count select.
                    StringBuilder sUserDetails = new StringBuilder();
                    // The pending ProductMerge ids come from the stored procedure, keyed by link
                    // id and voucher type, rather than from lstTransId.
                    if (bAllocated == false && AllocType == DataStructs.AllocationType.ProductMerge)
                    {
                        // The procedure's output rows are inserted directly into #Table, so in
                        // pending ProductMerge mode lstTransId plays no part.
                        sUserDetails.Append(string.Format(@"IF OBJECT_ID('tempdb..#Table') IS NOT NULL DROP TABLE #Table
                            Create Table #Table(Id bigint)

                            insert into #Table(Id )
                            exec pCore_GetAllocationTransactionIds_{0} {1} , {2}
                            ", FConvert.GetYearId(iCompanyId), GetLinkIdForVoucherType(iVoucherType), iVoucherType));
                    }
                    else if (bAllocated == false)
                    {
                        // Splits the comma list built above into #Table. The main query then
                        // inner-joins #Table, so only those transactions can appear.
                        sUserDetails.Append(string.Format(@" IF OBJECT_ID('tempdb..#Table') IS NOT NULL DROP TABLE #Table
                                            Create table #Table(Id bigint)
                                            insert into #Table   
                                            Select value from [dbo].[fCore_GetTableFromString]('{1}',',') ", FConvert.GetYearId(iCompanyId), lstTransId.ToString()));
                    }
                    // Rows are numbered by priority first and then by due date, both descending.
                    // The paging below depends on this numbering being stable.
                    sUserDetails.Append(" ;with temp as (select ROW_NUMBER() over(order by AU.iPriority desc,CD.iDueDate desc)sequence, ");

                    #region selecting documentColumns
                    // ProductMerge and Dispatch take quantity per header from
                    // fn_GetQtywithHeaderId. The other types sum the line quantities. Assigned
                    // rows show the allocated user and force bLineWiseAllocation to 0. Pending
                    // rows show user 0.
                    if (AllocType == DataStructs.AllocationType.ProductMerge || AllocType == DataStructs.AllocationType.Dispatch)
                    {

                        if (bAllocated == true)
                        {
                            // In assigned mode an extra iOldAllocatedUserId column follows
                            // iAllocatedUserId. Every later column therefore sits one position
                            // further right in DataArray than it does in pending mode, and readers
                            // of the array must allow for that.
                            sUserDetails.Append(string.Format(" 0 bLineWiseAllocation, CH.iHeaderId, CH.sVoucherNo, CD.iDueDate ExpectedRecDate, cast((select dbo.fn_GetQtywithHeaderId(CH.iHeaderId))as decimal(18,{0})) Qty, isnull(AU.iAllocatedUserId,0) iAllocatedUserId,0 iOldAllocatedUserId ,isnull(vPay_Employee.sName,'')sName,isnull(AU.iPriority,2)iPriority,AU.sGroupPickId, isnull(Tags.iTag1007,0) iGateId, CD.iInvTag ", Deciaml_Places));
                        }
                        else
                        {
                            // Qty comes from a scalar function per header and is not summed. Each
                            // grouped row of the same header shows the same header-level quantity.
                            sUserDetails.Append(string.Format(" isnull(AU.bLineWiseAllocation,0) bLineWiseAllocation, CH.iHeaderId, CH.sVoucherNo, CD.iDueDate ExpectedRecDate, cast((select dbo.fn_GetQtywithHeaderId(CH.iHeaderId))as decimal(18,{0})) Qty, 0 iAllocatedUserId,isnull(vPay_Employee.sName,'')sName,isnull(AU.iPriority,2) iPriority,AU.sGroupPickId, isnull(Tags.iTag1007,0) iGateId, CD.iInvTag  ", Deciaml_Places));
                        }
                    }
                    else
                    {
                        if (bAllocated == true)
                        {
                            // Qty is the absolute value of the summed line quantities in the
                            // group. For example, lines of 4 and 6 give 10, and lines of -4 and -6
                            // also give 10.
                            sUserDetails.Append(string.Format(" 0 bLineWiseAllocation, CH.iHeaderId, CH.sVoucherNo, CD.iDueDate ExpectedRecDate, cast(isnull(abs(sum(CI.fQuantity)),0) as decimal(18,{0})) Qty, isnull(AU.iAllocatedUserId,0) iAllocatedUserId,0 iOldAllocatedUserId ,isnull(vPay_Employee.sName,'')sName,isnull(AU.iPriority,2)iPriority,AU.sGroupPickId, isnull(Tags.iTag1007,0) iGateId, CD.iInvTag ", Deciaml_Places));
                        }
                        else
                        {
                            sUserDetails.Append(string.Format(" isnull(AU.bLineWiseAllocation,0) bLineWiseAllocation, CH.iHeaderId, CH.sVoucherNo, CD.iDueDate ExpectedRecDate, cast(isnull(abs(sum(CI.fQuantity)),0) as decimal(18,{0})) Qty, 0 iAllocatedUserId,isnull(vPay_Employee.sName,'')sName,isnull(AU.iPriority,2) iPriority,AU.sGroupPickId, isnull(Tags.iTag1007,0) iGateId, CD.iInvTag  ", Deciaml_Places));
                        }
                    }
                    #endregion
                    // Supplies the document field lists used to decide where each customized
                    // column is read from.
                    TranSettings.BL.VoucherWiz objVocuherWiz = new TranSettings.BL.VoucherWiz();
                    if (lstTreeCustomization == null)
                    {
                        StringBuilder sGridCustQry = new StringBuilder();

                        // Only user-added columns (index above 9) are appended to the select. The
                        // defaults 0 to 9 are already part of the fixed column list.
                        sGridCustQry.Append(string.Format("select iScreenTypeId,isnull(iFieldId,0)iFieldId,sFieldName,sHeaderText,iWidth,iColumnIndex from cCore_AllocateUserCustomization where iColumnIndex > 9 and iScreenTypeId =" + Convert.ToInt16(AllocType)));
                        // Each row becomes a selected GridCustomization with its field id, field
                        // name and caption. Width and column index are not read here, because this
                        // list only decides the extra select columns.
                        IDataReader sqlReaderGridCust = objDB.ExecuteReader(CommandType.Text, sGridCustQry.ToString());
                        lstTreeCustomization = new List<DataStructs.GridCustomization>();
                        while (sqlReaderGridCust.Read())
                        {
                            DataStructs.GridCustomization objGridCustomization = new DataStructs.GridCustomization();
                            objGridCustomization.FieldId = Convert.ToInt32(sqlReaderGridCust["iFieldId"]);
                            objGridCustomization.FieldName = Convert.ToString(sqlReaderGridCust["sFieldName"]);
                            objGridCustomization.IsSelected = true;
                            objGridCustomization.Caption = Convert.ToString(sqlReaderGridCust["sHeaderText"]);
                            lstTreeCustomization.Add(objGridCustomization);
                        }
                        sqlReaderGridCust.Close();
                    }
                    #region generating userCustomizedSql
                    // The loop adds one select expression per customized column, in the order the
                    // rows were read. That order fixes their positions at the end of each
                    // DataArray row.
                    if (lstTreeCustomization != null)
                    {
                        // Each customized column maps to a source. Account columns become
                        // CD.iBookNo. Known document fields are read from the transaction view
                        // (the header view for PickListGeneration). Anything else becomes a typed
                        // placeholder: blank text for data types 0, 8 and 10, and 0 otherwise. The
                        // same field names also go into strAdditionalFields, which is appended to
                        // the GROUP BY.
                        for (int i = 0; i < lstTreeCustomization.Count; i++)
                        {
                            // Each branch below refetches the document field list for its screen
                            // type on every column. The fetch runs once per customized column.
                            DataStructs.GridCustomization objGF = lstTreeCustomization[i];
                            #region Document Fields For Screen Types
                            if (AllocType == DataStructs.AllocationType.GateIn)
                            {
                                // Each screen type asks for the document fields of its own masked
                                // voucher type. Only the fields flagged by iDocumentField are
                                // kept, plus the one account field named per type.
                                objVWVocuherFields = objVocuherWiz.GetDocFields(iReceiptVoucher & 0xFF00, iCompanyId, 0, iLanguageId);
                                if (objVWVocuherFields != null)
                                {
                                    // Keeps the fields whose id has the document-level bit set,
                                    // plus VendorAC, which the account test in the next lines
                                    // handles.
                                    objVWVocuherFields = objVWVocuherFields.Where(p => (p.iFieldId & iDocumentField) > 0 || p.sFieldName == "VendorAC").ToArray();
                                }
                                // Account columns read the line's book number under the customized
                                // name. Every such column appends CD.iBookNo to the grouping
                                // again, which leaves the grouping unchanged.
                                if (objGF.FieldName == "CustomerAC" || objGF.FieldName == "VendorAC" || objGF.FieldName == "SalesAC")
                                {
                                    strAdditionalFields += string.Format(",CD.iBookNo");
                                    strSelectFields = strSelectFields + string.Format(",CD.iBookNo") + " as " +objGF.FieldName;
                                }
                                else if (objVWVocuherFields.Where(p => p.sFieldName == objGF.FieldName).Count() >= 1)
                                {
                                    // Known document fields are read from the transaction view
                                    // that the main query left-joins on iBodyId. Each needs an
                                    // entry in the GROUP BY as well.
                                    strAdditionalFields = strAdditionalFields + string.Format(",vCore_TranData_{0}.", yearId) + objGF.FieldName;
                                    strSelectFields = strSelectFields + string.Format(",vCore_TranData_{0}.", yearId) + objGF.FieldName + " as " + objGF.FieldName;
                                }
                                else
                                {
                                    // In this branch the field is not in the filtered list, so the
                                    // lookup finds nothing and FirstOrDefault returns 0. The
                                    // blank-text case is the one taken, and no GROUP BY entry is
                                    // added because the value is constant.
                                    switch (objVWVocuherFields.Where(p => p.sFieldName == objGF.FieldName).Select(p => p.iDataTypeId).FirstOrDefault())
                                    {
                                        case 0:
                                        case 8:
                                        case 10:
                                            strSelectFields = strSelectFields + ",' ' as " + objGF.FieldName;
                                            break;
                                        default:
                                            strSelectFields = strSelectFields + ",0 as " + objGF.FieldName;
                                            break;
                                    }
                                }
                            }
                            else if (AllocType == DataStructs.AllocationType.Putaway)
                            {
                                // Putaway keeps CustomerAC alongside the document-level fields.
                                objVWVocuherFields = objVocuherWiz.GetDocFields(iPutawayVoucher & 0xFF00, iCompanyId, 0, iLanguageId);
                                if (objVWVocuherFields != null)
                                {
                                    objVWVocuherFields = objVWVocuherFields.Where(p => (p.iFieldId & iDocumentField) > 0 || p.sFieldName == "CustomerAC").ToArray();
                                }
                                // For Putaway, only CustomerAC maps to the book number. VendorAC
                                // and SalesAC go through the document field lookup like any other
                                // name.
                                if (objGF.FieldName == "CustomerAC")
                                {
                                    strAdditionalFields += string.Format(",CD.iBookNo");
                                    strSelectFields = strSelectFields + string.Format(",CD.iBookNo") + " as " +objGF.FieldName;
                                }
                                else if (objVWVocuherFields.Where(p => p.sFieldName == objGF.FieldName).Count() >= 1)
                                {
                                    strAdditionalFields = strAdditionalFields + string.Format(",vCore_TranData_{0}.", yearId) + objGF.FieldName;
                                    strSelectFields = strSelectFields + string.Format(",vCore_TranData_{0}.", yearId) + objGF.FieldName + " as " + objGF.FieldName;
                                }
                                else
                                {
                                    switch (objVWVocuherFields.Where(p => p.sFieldName == objGF.FieldName).Select(p => p.iDataTypeId).FirstOrDefault())
                                    {
                                        case 0:
                                        case 8:
                                        case 10:
                                            strSelectFields = strSelectFields + ",' ' as " + objGF.FieldName;
                                            break;
                                        default:
                                            strSelectFields = strSelectFields + ", 0 as " + objGF.FieldName;
                                            break;
                                    }

                                }
                            }
                            else if (AllocType == DataStructs.AllocationType.ProductMerge)
                            {
                                // ProductMerge uses the same account mapping as GateIn but keeps
                                // CustomerAC, not VendorAC, in its filtered field list.
                                objVWVocuherFields = objVocuherWiz.GetDocFields(iProductMergeVoucher & 0xFF00, iCompanyId, 0, iLanguageId);

                                if (objVWVocuherFields != null)
                                {
                                    objVWVocuherFields = objVWVocuherFields.Where(p => (p.iFieldId & iDocumentField) > 0 || p.sFieldName == "CustomerAC").ToArray();
                                }
                                if (objGF.FieldName == "CustomerAC" || objGF.FieldName == "VendorAC" || objGF.FieldName == "SalesAC")
                                {
                                    strAdditionalFields += string.Format(",CD.iBookNo");
                                    strSelectFields = strSelectFields + string.Format(",CD.iBookNo") + " as " +objGF.FieldName;
                                }
                                else if (objVWVocuherFields.Where(p => p.sFieldName == objGF.FieldName).Count() >= 1)
                                {
                                    strAdditionalFields = strAdditionalFields + string.Format(",vCore_TranData_{0}.", yearId) + objGF.FieldName;
                                    strSelectFields = strSelectFields + string.Format(",vCore_TranData_{0}.", yearId) + objGF.FieldName + " as " + objGF.FieldName;
                                }
                                else
                                {
                                    switch (objVWVocuherFields.Where(p => p.sFieldName == objGF.FieldName).Select(p => p.iDataTypeId).FirstOrDefault())
                                    {
                                        case 0:
                                        case 8:
                                        case 10:
                                            strSelectFields = strSelectFields + ",' ' as " + objGF.FieldName;
                                            break;
                                        default:
                                            strSelectFields = strSelectFields + ", 0 as " + objGF.FieldName;
                                            break;
                                    }
                                }
                            }
                            else if (AllocType == DataStructs.AllocationType.PickListGeneration)
                            {
                                // This call passes language 0 where the other branches pass
                                // iLanguageId.
                                objVWVocuherFields = objVocuherWiz.GetDocFields(iReceiptVoucher & 0xFF00, iCompanyId, 0, 0);

                                if (objVWVocuherFields != null)
                                {
                                    objVWVocuherFields = objVWVocuherFields.Where(p => (p.iFieldId & iDocumentField) > 0 || p.sFieldName == "VendorAC").ToArray();
                                }
                                if (objGF.FieldName == "CustomerAC" || objGF.FieldName == "VendorAC" || objGF.FieldName == "SalesAC")
                                {
                                    strAdditionalFields += string.Format(",CD.iBookNo");
                                    strSelectFields = strSelectFields + string.Format(",CD.iBookNo") + " as " +objGF.FieldName;
                                }
                                else if (objVWVocuherFields.Where(p => p.sFieldName == objGF.FieldName).Count() >= 1)
                                {
                                    strAdditionalFields = strAdditionalFields + string.Format(",vCore_HeaderData_{0}.", yearId) + objGF.FieldName;
                                    strSelectFields = strSelectFields + string.Format(",vCore_HeaderData_{0}.", yearId) + objGF.FieldName + " as " + objGF.FieldName;
                                }
                                else
                                {
                                    switch (objVWVocuherFields.Where(p => p.sFieldName == objGF.FieldName).Select(p => p.iDataTypeId).FirstOrDefault())
                                    {
                                        case 0:
                                        case 8:
                                        case 10:
                                            strSelectFields = strSelectFields + ",' ' as " + objGF.FieldName;
                                            break;
                                        default:
                                            strSelectFields = strSelectFields + ",0 as " + objGF.FieldName;
                                            break;
                                    }
                                }
                            }
                            else if (AllocType == DataStructs.AllocationType.PickandPack)
                            {
                                // PickandPack keeps only document-level fields and has no account
                                // mapping. An account column here ends up as a placeholder unless
                                // it is itself flagged as a document field.
                                objVWVocuherFields = objVocuherWiz.GetDocFields(iPickandPackVoucher & 0xFF00, iCompanyId, 0, iLanguageId);
                                if (objVWVocuherFields != null)
                                {
                                    objVWVocuherFields = objVWVocuherFields.Where(p => (p.iFieldId & iDocumentField) > 0).ToArray();
                                }
                                // The same lookup decides between the view column and a
                                // placeholder, as in the branches above.
                                if (objVWVocuherFields.Where(p => p.sFieldName == objGF.FieldName).Count() >= 1)
                                {
                                    strAdditionalFields = strAdditionalFields + string.Format(",vCore_TranData_{0}.", yearId) + objGF.FieldName;
                                    strSelectFields = strSelectFields + string.Format(",vCore_TranData_{0}.", yearId) + objGF.FieldName + " as " + objGF.FieldName;
                                }
                                else
                                {
                                    switch (objVWVocuherFields.Where(p => p.sFieldName == objGF.FieldName).Select(p => p.iDataTypeId).FirstOrDefault())
                                    {
                                        case 0:
                                        case 8:
                                        case 10:
                                            strSelectFields = strSelectFields + ",' ' as " + objGF.FieldName;
                                            break;
                                        default:
                                            strSelectFields = strSelectFields + ", 0 as " + objGF.FieldName;
                                            break;
                                    }
                                }
                            }
                            else if (AllocType == DataStructs.AllocationType.Packing)
                            {
                                // Packing follows the same pattern as PickandPack: document-level
                                // fields only, with no account mapping.
                                objVWVocuherFields = objVocuherWiz.GetDocFields(iPackingVoucher & 0xFF00, iCompanyId, 0, iLanguageId);
                                if (objVWVocuherFields != null)
                                {
                                    objVWVocuherFields = objVWVocuherFields.Where(p => (p.iFieldId & iDocumentField) > 0).ToArray();
                                }
                                if (objVWVocuherFields.Where(p => p.sFieldName == objGF.FieldName).Count() >= 1)
                                {
                                    strAdditionalFields = strAdditionalFields + string.Format(",vCore_TranData_{0}.", yearId) + objGF.FieldName;
                                    strSelectFields = strSelectFields + string.Format(",vCore_TranData_{0}.", yearId) + objGF.FieldName + " as " + objGF.FieldName;
                                }
                                else
                                {
                                    switch (objVWVocuherFields.Where(p => p.sFieldName == objGF.FieldName).Select(p => p.iDataTypeId).FirstOrDefault())
                                    {
                                        case 0:
                                        case 8:
                                        case 10:
                                            strSelectFields = strSelectFields + ",' ' as " + objGF.FieldName;
                                            break;
                                        default:
                                            strSelectFields = strSelectFields + ", 0 as " + objGF.FieldName;
                                            break;
                                    }
                                }
                            }
                            else if (AllocType == DataStructs.AllocationType.Dispatch || AllocType == DataStructs.AllocationType.Others)
                            {
                                // Dispatch and Others share this branch and both fetch fields for
                                // 9984 & 0xFF00. Since 9985 & 0xFF00 is also 9984, the two would
                                // get the same list either way.
                                objVWVocuherFields = objVocuherWiz.GetDocFields(iDispatchVoucher & 0xFF00, iCompanyId, 0, iLanguageId);
                                if (objVWVocuherFields != null)
                                {
                                    objVWVocuherFields = objVWVocuherFields.Where(p => (p.iFieldId & iDocumentField) > 0).ToArray();
                                }
                                if (objVWVocuherFields.Where(p => p.sFieldName == objGF.FieldName).Count() >= 1)
                                {
                                    strAdditionalFields = strAdditionalFields + string.Format(",vCore_TranData_{0}.", yearId) + objGF.FieldName;
                                    strSelectFields = strSelectFields + string.Format(",vCore_TranData_{0}.", yearId) + objGF.FieldName + " as " + objGF.FieldName;
                                }
                                else
                                {
                                    switch (objVWVocuherFields.Where(p => p.sFieldName == objGF.FieldName).Select(p => p.iDataTypeId).FirstOrDefault())
                                    {
                                        case 0:
                                        case 8:
                                        case 10:
                                            strSelectFields = strSelectFields + ",' ' as " + objGF.FieldName;
                                            break;
                                        default:
                                            strSelectFields = strSelectFields + ", 0 as " + objGF.FieldName;
                                            break;
                                    }
                                }
                            }
                            else if (AllocType == DataStructs.AllocationType.PostDispatch)
                            {
                                // PostDispatch keeps CustomerAC and maps all three account names
                                // to the book number, as GateIn and ProductMerge do.
                                objVWVocuherFields = objVocuherWiz.GetDocFields(iPostDispatchVoucher & 0xFF00, iCompanyId, 0, iLanguageId);
                                if (objVWVocuherFields != null)
                                {
                                    objVWVocuherFields = objVWVocuherFields.Where(p => (p.iFieldId & iDocumentField) > 0 || p.sFieldName == "CustomerAC").ToArray();
                                }
                                if (objGF.FieldName == "CustomerAC" || objGF.FieldName == "VendorAC" || objGF.FieldName == "SalesAC")
                                {
                                    strAdditionalFields += string.Format(",CD.iBookNo");
                                    strSelectFields = strSelectFields + string.Format(",CD.iBookNo") + " as " + objGF.FieldName;
                                }
                                else if (objVWVocuherFields.Where(p => p.sFieldName == objGF.FieldName).Count() >= 1)
                                {
                                    strAdditionalFields = strAdditionalFields + string.Format(",vCore_TranData_{0}.", yearId) + objGF.FieldName;
                                    strSelectFields = strSelectFields + string.Format(",vCore_TranData_{0}.", yearId) + objGF.FieldName + " as " + objGF.FieldName;
                                }
                                else
                                {
                                    switch (objVWVocuherFields.Where(p => p.sFieldName == objGF.FieldName).Select(p => p.iDataTypeId).FirstOrDefault())
                                    {
                                        case 0:
                                        case 8:
                                        case 10:
                                            strSelectFields = strSelectFields + ",' ' as " + objGF.FieldName;
                                            break;
                                        default:
                                            strSelectFields = strSelectFields + ", 0 as " + objGF.FieldName;
                                            break;
                                    }
                                }
                            }
                            #endregion
                        }
                    }
                    #endregion
                    // Fills the {1} slot of every WHERE format below. It is empty, so it adds
                    // nothing to the SQL text.
                    string strAUDW = "";

                    // Extra AND conditions shared by the main query and the count query. Each
                    // starts with " and ", so it can follow the fixed conditions directly.
                    StringBuilder sAddQry = new StringBuilder();
                    // Numeric filters are inlined, and each applies only when the value is
                    // positive. The voucher number and group number go through @Param0 and
                    // @Param1. The group and user filters apply only to assigned rows, because AU
                    // is not required otherwise.
                    if (ADF.iProductId > 0)
                    {
                        // The product filter applies per line through CI. A header then shows only
                        // the lines of that product, and its Qty sums only those lines, except
                        // where Qty comes from the header-level function.
                        sAddQry.Append(" and CI.iProduct = " + ADF.iProductId + " ");
                    }
                    // With the Customers column present, the ProductMerge account filter matches
                    // the header's customer rather than the line's book number.
                    if (ADF.iAccountId > 0 && AllocType == DataStructs.AllocationType.ProductMerge && Customers)
                    {
                        // This condition relies on the TT join, which is added under the same
                        // ProductMerge and Customers test further down.
                        sAddQry.Append(" and TT.Customers = " + ADF.iAccountId + " ");
                    }
                    else if (ADF.iAccountId > 0)
                    {
                        // For every other case, the account filter matches the line's book number.
                        sAddQry.Append(" and CD.iBookNo = " + ADF.iAccountId + " ");
                    }
                    if (ADF.sVoucherNo != null && ADF.sVoucherNo.Trim() != "")
                    {
                        // The voucher number is matched exactly through a parameter. A value of
                        // only spaces is treated as no filter.
                        sAddQry.Append(" and CH.sVoucherNo = @Param0 ");
                    }
                    if (ADF.sGroupNo != null && ADF.sGroupNo.Trim() != "" && bAllocated == true)
                    {
                        sAddQry.Append(" and AU.sGroupPickId = @Param1 ");
                    }
                    if (ADF.iUserId > 0 && bAllocated == true)
                    {
                        // The user filter needs AU, which is inner-joined only in assigned mode.
                        sAddQry.Append(" and AU.iAllocatedUserId = " + ADF.iUserId + " ");
                    }
                    // The skid, bin and category filters need the B2 and VB joins that are added
                    // below for these same types.
                    switch (AllocType)
                    {
                        case DataStructs.AllocationType.Putaway:
                        case DataStructs.AllocationType.Dispatch:
                        case DataStructs.AllocationType.Packing:
                        case DataStructs.AllocationType.ProductMerge:
                        case DataStructs.AllocationType.PostDispatch:
                        case DataStructs.AllocationType.PickandPack:
                        case DataStructs.AllocationType.Others:
                            if (ADF.iSkidId > 0)
                            {
                                // isnull maps a missing main-line bin to 0. A positive skid filter
                                // therefore drops lines without a B2 row. For example, a filter of
                                // 5 keeps only rows whose B2 skid is 5.
                                sAddQry.Append(" and ( isnull(B2.iSkidId,0) = " + ADF.iSkidId + " ) ");
                            }
                            if (ADF.iBinId > 0)
                            {
                                sAddQry.Append(" and ( isnull(B2.iBin,0) = " + ADF.iBinId + " ) ");
                            }
                            if (ADF.iCategoryId > 0)
                            {
                                // VB is joined only when a category filter is set, which matches
                                // this condition.
                                sAddQry.Append(" and VB.iCategory = " + ADF.iCategoryId + " ");
                            }
                            break;
                    }



                    // Empty in pending mode, so the {4} slot of the WHERE formats adds nothing
                    // there.
                    string strCloseTransIds = "";
                    // Assigned rows whose base link has been closed are hidden. The CloseTransIds
                    // join is added only in this case.
                    if (bAllocated == true)
                    {
                        strCloseTransIds = " and CloseTransIds.iRefId  IS  NULL  ";
                    }
                    // Each branch shares one shape: positive quantity, not suspended, not
                    // cancelled, authorized, voucher type matched, optional filters, then a
                    // grouping on the displayed columns. GateIn omits CD.itype=0, and PostDispatch
                    // omits the positive-quantity check.
                    if (AllocType == DataStructs.AllocationType.GateIn)
                    {
                        // Slot order in these formats: {0} voucher code, {1} strAUDW, {2} the
                        // optional filters, {3} the mask and {4} the closed-link condition. For
                        // GateIn this renders as CH.iVoucherType&65280 IN (8960), since 0xFF00 is
                        // 65280.
                        strADW = string.Format(" WHERE CI.fQuantity > 0 {4} and  CH.bSuspended = 0 and CH.bCancelled=0  and CD.iAuthStatus=1 and CH.iVoucherType&{3} IN ({0}) {1}{2}  group by bLineWiseAllocation,CH.sVoucherNo,CD.iDueDate,CH.iHeaderId,AU.iAllocatedUserId,vPay_Employee.sName,AU.iPriority,AU.sGroupPickId, Tags.iTag1007 , CD.iInvTag ", iReceiptVoucher, strAUDW, sAddQry, iValidVouchers, strCloseTransIds);

                    }
                    else if (AllocType == DataStructs.AllocationType.Putaway)
                    {
                        // Putaway adds CD.itype=0 to the common shape and masks its code, 12032.
                        strADW = string.Format(" WHERE CI.fQuantity > 0  {4} and CD.itype=0 and  CH.bSuspended = 0 and CH.bCancelled=0  and CD.iAuthStatus=1 and CH.iVoucherType&{3} IN ({0}) {1}{2} group by bLineWiseAllocation,CH.sVoucherNo,CD.iDueDate,CH.iHeaderId,AU.iAllocatedUserId,vPay_Employee.sName,AU.iPriority,AU.sGroupPickId, Tags.iTag1007, CD.iInvTag ", iPutawayVoucher, strAUDW, sAddQry, iValidVouchers, strCloseTransIds);
                    }
                    else if (AllocType == DataStructs.AllocationType.ProductMerge && bAllocated == false)
                    {
                        // Both ProductMerge branches build the same text. The pending and assigned
                        // forms differ only through the joins, the closed-link slot and the HAVING
                        // clause added later.
                        strADW = string.Format(" WHERE CI.fQuantity > 0  {4} and CD.itype=0 and  CH.bSuspended = 0 and CH.bCancelled=0  and CD.iAuthStatus=1 and CH.iVoucherType&{3} IN ({0}) {1}{2} group by bLineWiseAllocation,CH.sVoucherNo,CD.iDueDate,CH.iHeaderId,AU.iAllocatedUserId,vPay_Employee.sName,AU.iPriority,AU.sGroupPickId, Tags.iTag1007, CD.iInvTag    ", iProductMergeVoucher, strAUDW, sAddQry, iValidVouchers, strCloseTransIds);
                    }
                    else if (AllocType == DataStructs.AllocationType.ProductMerge)
                    {
                        strADW = string.Format(" WHERE CI.fQuantity > 0  {4} and CD.itype=0 and  CH.bSuspended = 0 and CH.bCancelled=0  and CD.iAuthStatus=1 and CH.iVoucherType&{3} IN ({0}) {1}{2} group by bLineWiseAllocation,CH.sVoucherNo,CD.iDueDate,CH.iHeaderId,AU.iAllocatedUserId,vPay_Employee.sName,AU.iPriority,AU.sGroupPickId, Tags.iTag1007, CD.iInvTag  ", iProductMergeVoucher, strAUDW, sAddQry, iValidVouchers, strCloseTransIds);
                    }
                    else if (AllocType == DataStructs.AllocationType.PickListGeneration)
                    {
                        // PickListGeneration filters on the receipt code 8960, the same as GateIn,
                        // but adds CD.itype=0.
                        strADW = string.Format(" WHERE CI.fQuantity > 0 {4} and CD.itype=0 and  CH.bSuspended = 0 and CH.bCancelled=0  and CD.iAuthStatus=1 and CH.iVoucherType&{3} IN ({0}) {1}{2}  group by bLineWiseAllocation,CH.sVoucherNo,CD.iDueDate,CH.iHeaderId,AU.iAllocatedUserId,vPay_Employee.sName,AU.iPriority,AU.sGroupPickId, Tags.iTag1007, CD.iInvTag  ", iReceiptVoucher, strAUDW, sAddQry, iValidVouchers, strCloseTransIds);
                    }
                    else if (AllocType == DataStructs.AllocationType.PickandPack)
                    {
                        // PickandPack masks its code, 10496, under the same common shape.
                        strADW = string.Format(" WHERE CI.fQuantity > 0 {4} and CD.itype=0 and  CH.bSuspended = 0 and CH.bCancelled=0  and CD.iAuthStatus=1 and CH.iVoucherType&{3} IN ({0}) {1}{2} group by bLineWiseAllocation,CH.sVoucherNo,CD.iDueDate,CH.iHeaderId,AU.iAllocatedUserId,vPay_Employee.sName,AU.iPriority,AU.sGroupPickId, Tags.iTag1007, CD.iInvTag  ", iPickandPackVoucher, strAUDW, sAddQry, iValidVouchers, strCloseTransIds);
                    }
                    else if (AllocType == DataStructs.AllocationType.Packing)
                    {
                        // Packing masks its code, 9472, under the same common shape.
                        strADW = string.Format(" WHERE CI.fQuantity > 0 {4} and CD.itype=0 and  CH.bSuspended = 0 and CH.bCancelled=0  and CD.iAuthStatus=1 and CH.iVoucherType&{3} IN ({0}) {1}{2} group by bLineWiseAllocation,CH.sVoucherNo,CD.iDueDate,CH.iHeaderId,AU.iAllocatedUserId,vPay_Employee.sName,AU.iPriority,AU.sGroupPickId, Tags.iTag1007, CD.iInvTag  ", iPackingVoucher, strAUDW, sAddQry, iValidVouchers, strCloseTransIds);
                    }
                    else if (AllocType == DataStructs.AllocationType.Dispatch)
                    {
                        // Dispatch and Others match the voucher type exactly, for the reason given
                        // above.
                        strADW = string.Format(" WHERE CI.fQuantity > 0 {4} and CD.itype=0 and  CH.bSuspended = 0 and CH.bCancelled=0  and CD.iAuthStatus=1 and CH.iVoucherType IN ({0}) {1}{2} group by bLineWiseAllocation,CH.sVoucherNo,CD.iDueDate,CH.iHeaderId,AU.iAllocatedUserId,vPay_Employee.sName,AU.iPriority,AU.sGroupPickId, Tags.iTag1007, CD.iInvTag  ", iDispatchVoucher, strAUDW, sAddQry, iValidVouchers, strCloseTransIds);
                    }
                    else if (AllocType == DataStructs.AllocationType.Others)
                    {
                        // Others compares 9985 exactly. With the mask it would also match the
                        // Dispatch code 9984.
                        strADW = string.Format(" WHERE CI.fQuantity > 0 {4} and CD.itype=0 and  CH.bSuspended = 0 and CH.bCancelled=0  and CD.iAuthStatus=1 and CH.iVoucherType IN ({0}) {1}{2} group by bLineWiseAllocation,CH.sVoucherNo,CD.iDueDate,CH.iHeaderId,AU.iAllocatedUserId,vPay_Employee.sName,AU.iPriority,AU.sGroupPickId, Tags.iTag1007, CD.iInvTag  ", iOthersVoucher, strAUDW, sAddQry, iValidVouchers, strCloseTransIds);
                    }
                    else if (AllocType == DataStructs.AllocationType.PostDispatch)
                    {
                        // PostDispatch drops the positive-quantity check, so lines with zero or
                        // negative quantities are also listed. Its Qty is still the absolute value
                        // of the summed quantities.
                        strADW = string.Format(" WHERE CD.itype=0  {4} and  CH.bSuspended = 0 and CH.bCancelled=0  and CD.iAuthStatus=1 and CH.iVoucherType&{3} IN ({0}) {1}{2} group by bLineWiseAllocation,CH.sVoucherNo,CD.iDueDate,CH.iHeaderId,AU.iAllocatedUserId,vPay_Employee.sName,AU.iPriority,AU.sGroupPickId, Tags.iTag1007, CD.iInvTag  ", iPostDispatchVoucher, strAUDW, sAddQry, iValidVouchers, strCloseTransIds);
                    }

                    // The customized columns go right after the fixed ones and before FROM. Their
                    // positions in each DataArray row follow the order of the customization rows.
                    sUserDetails.Append(strSelectFields);
                    // The header joins lines and line quantities. The inner join to tCore_Indta
                    // drops lines that have no quantity row.
                    sUserDetails.Append(string.Format(" FROM tCore_Header_{0} CH inner join tCore_Data_{0} CD on CH.iHeaderId=CD.iHeaderId ", yearId)
                                                         + string.Format(" inner join tCore_Indta_{0} CI on CI.iBodyId=CD.iBodyId   ", yearId));
                    // Pending mode limits rows to #Table and adds a left join to B2. The main-line
                    // bin join below is then added only in assigned mode when bin filters apply.
                    if (bAllocated == false)
                    {
                        sUserDetails.Append(string.Format(" inner join #Table T on CD.iTransactionId=T.Id left join tCore_Bins_0 B2  on B2.iBodyId=CD.iMainBodyId    ", FConvert.GetYearId(iCompanyId)));
                    }
                    // A left join keeps lines that have no row in the view. Their customized view
                    // columns come back as null.
                    sUserDetails.Append(string.Format("   left join vCore_TranData_{0} on vCore_TranData_{0}.iBodyId=CD.iBodyId ", yearId));

                    // Bin joins are added only for these types, and only when a skid, bin or
                    // category filter is set. Without a filter, the main query in assigned mode
                    // has no B2 join at all.
                    if ((ADF.iSkidId > 0 || ADF.iBinId > 0 || ADF.iCategoryId > 0) && (AllocType == DataStructs.AllocationType.Putaway || AllocType == DataStructs.AllocationType.Dispatch
                        || AllocType == DataStructs.AllocationType.Packing || AllocType == DataStructs.AllocationType.ProductMerge || AllocType == DataStructs.AllocationType.PostDispatch
                        || AllocType == DataStructs.AllocationType.PickandPack || AllocType == DataStructs.AllocationType.Others))
                    {
                        // The inner join to B drops lines without a bin row. In pending mode B2 is
                        // already joined by the #Table step, so only assigned mode adds it here.
                        sUserDetails.Append(string.Format(@" inner join tCore_Bins_{0} B   on B.iBodyId=CD.iBodyId
                        {1} ", yearId, bAllocated == true ? string.Format(" left join tCore_Bins_{0} B2   on  B2.iBodyId=CD.iMainBodyId ", yearId) : ""));


                        if (ADF.iCategoryId > 0)
                        {
                            // The category filter works on the main-line bin B2, through its
                            // master record in vmCore_Bins.
                            sUserDetails.Append(string.Format(" join vmCore_Bins_{0} VB on B2.iBin=VB.iMasterId ", yearId));
                        }
                    }

                    if (bAllocated == true)
                    {
                        // Pairs with the closed-link condition in strADW. A line whose base link
                        // is closed finds a match here and is then excluded by the IS NULL test.
                        sUserDetails.Append(string.Format(@" left join (select iRefId from tCore_Links_0  where iLinkId ={1}
                        and bBase = 1 and bClosed = 1) CloseTransIds on CloseTransIds.iRefId = CD.iTransactionId  ", yearId, GetLinkIdForVoucherType(iVoucherType)));
                    }
                    // An inner join in assigned mode keeps only headers that have an active
                    // assignment (status not 4 or 5). A left join in pending mode keeps unassigned
                    // headers as well.
                    sUserDetails.Append(string.Format(@" {1} tCore_AllocateUser_{0} AU on AU.iHeaderId=CH.iHeaderId and  AU.iStatus not in (4,5)  ", yearId, bAllocated == true ? " inner join " : " left join "));
                    // Starts the employee join. Both branches below continue this text with
                    // vPay_Employee, so it must stay in front of them.
                    sUserDetails.Append(" left join ");
                    // Pending ProductMerge replaces the AD existence join with AUD, which carries
                    // allocated quantities per bin pair for the HAVING clause.
                    if (bAllocated == false && AllocType == DataStructs.AllocationType.ProductMerge)
                    {
                        // For pending ProductMerge, AUD holds the allocated quantity per bin pair.
                        // It feeds the HAVING clause that drops lines already fully allocated.
                        sUserDetails.Append(string.Format(@" vPay_Employee on AU.iAllocatedUserId=vPay_Employee.iMasterId and AU.iStatus not in (4,5) 
							 left join tCore_Data_Tags_0 Tags on Tags.iBodyId= CD.iBodyId  
							 --left join  (select distinct iTransactionId from tCore_AllocateUserDetails_0  {2}  where iStatus in (0,2)) AD on CD.iTransactionId=AD.iTransactionId   
							 
							 left join  (select distinct iTransactionId,iBinId,iToBinId,iToTransactionId, sum(dAllocatedQty) dAllocatedQty from tCore_AllocateUserDetails_0  {2} 
                           where iStatus not in (4,5)    group by  iTransactionId,iBinId,iToBinId,iToTransactionId )   AUD on AUD.iTransactionId=CD.iTransactionId     and B2.iBin = AUD.iToBinId   ", yearId, bAllocated == true ? " inner join " : " left join ", sQryWithNoLock));
                    }
                    else
                    {
                        // In assigned mode AD becomes an inner join. A header then appears only
                        // while at least one of its lines has a detail row with status 0 or 2. In
                        // pending mode the left join filters nothing.
                        sUserDetails.Append(string.Format(@" vPay_Employee on AU.iAllocatedUserId=vPay_Employee.iMasterId and AU.iStatus not in (4,5) left join tCore_Data_Tags_{0} Tags on Tags.iBodyId= CD.iBodyId {1} (select distinct iTransactionId from tCore_AllocateUserDetails_{0} {2} where iStatus in (0,2)) AD on CD.iTransactionId=AD.iTransactionId  ", yearId, bAllocated == true ? " inner join " : " left join ", sQryWithNoLock));
                    }
                    if (AllocType == DataStructs.AllocationType.ProductMerge && Customers)
                    {
                        // Both joins are inner joins. A ProductMerge header is listed only when
                        // its header-data row exists and its Customers value matches an account
                        // record.
                        sUserDetails.Append(string.Format(@" inner join tCore_HeaderData{1}_{0} TT On TT.iHeaderId = CH.iHeaderId                       
                        inner join mCore_Account A on TT.Customers=A.iMasterId                        
                         ", FConvert.GetYearId(iCompanyId), 11008));
                    }

                    // strADW ends with the GROUP BY column list, so the customized columns
                    // appended next extend that same list.
                    sUserDetails.Append(strADW);
                    sUserDetails.Append("");
                    // The customized field columns must appear in the GROUP BY because they are
                    // selected next to aggregates.
                    sUserDetails.Append(strAdditionalFields);
                    if (AllocType == DataStructs.AllocationType.ProductMerge && bAllocated == false)
                    {
                        // Keeps a ProductMerge group only while its main-line bin quantity exceeds
                        // what is allocated. For example, 12 against 12 allocated is hidden, and
                        // 12 against 7 is shown.
                        sUserDetails.Append(" having cast(isnull(abs(sum(B2.fQuantity)),0) as decimal(18,5))- ISNULL(sum(AUD.dAllocatedQty),0) >0 ");
                    }


                    // Closes the CTE that numbers every matching group. The outer select then cuts
                    // one page out of that numbering.
                    sUserDetails.Append(" )	SELECT * FROM temp ");
                    // Page size for the grid. Together with iPageNo it sets the window of sequence
                    // numbers returned.
                    int iRowLimit = 20;
                    if (iRowLimit > 0)
                    {
                        // Page n, counted from 0, returns sequences n*20+1 through n*20+20. For
                        // example, page 2 returns rows 41 to 60.
                        sUserDetails.Append(" where temp.sequence>" + iPageNo + "*" + iRowLimit + " and temp.sequence<=" + iPageNo + "*" + iRowLimit + "+" + iRowLimit + " ");
                        // Only ProductMerge and Dispatch sort the returned page, by iInvTag. The
                        // sequence numbers that pick the page still come from priority and due
                        // date.
                        if (AllocType == DataStructs.AllocationType.ProductMerge ||
                            AllocType == DataStructs.AllocationType.Dispatch)


                            sUserDetails.Append(@" Order by iInvTag; ");
                       

                    }
                    // A second result set counts distinct headers under the same filters, for the
                    // pager total. Its joins must be kept in step with the main query, or the
                    // count and the pages will disagree.
                    sUserDetails.Append(@" Select count(distinct CH.iHeaderId) RowsCount from tCore_Header_" + FConvert.GetYearId(iCompanyId) + @" CH inner join tCore_Data_" + FConvert.GetYearId(iCompanyId) + @" CD
   on CH.iHeaderId=CD.iHeaderId   ");
                    // The count is limited to the same pending transactions as the main query,
                    // through #Table.
                    if (bAllocated == false)
                    {
                        sUserDetails.Append(string.Format(" inner join #Table T on CD.iTransactionId=T.Id  ", yearId));
                    }
                    // Unlike the main query, the bin joins here are added for every non-GateIn
                    // type even without a bin filter. For ProductMerge they are added only when a
                    // filter is set.
                    if ((ADF.iSkidId > 0 || ADF.iBinId > 0 || ADF.iCategoryId > 0) && AllocType == DataStructs.AllocationType.ProductMerge
                        || ((AllocType == DataStructs.AllocationType.Putaway || AllocType == DataStructs.AllocationType.Dispatch
                        || AllocType == DataStructs.AllocationType.Packing || AllocType == DataStructs.AllocationType.PostDispatch
                        || AllocType == DataStructs.AllocationType.PickandPack || AllocType == DataStructs.AllocationType.Others)))
                    {
                        // The count joins B and B2 for these types whether or not a bin filter is
                        // set. The inner join to B drops lines that have no bin row from the
                        // count.
                        sUserDetails.Append(string.Format(@" inner join tCore_Bins_{0} B   on B.iBodyId=CD.iBodyId  
                        left join tCore_Bins_{0} B2   on  B2.iBodyId=CD.iMainBodyId ", yearId));


                        if (ADF.iCategoryId > 0)
                        {
                            sUserDetails.Append(string.Format(" join vmCore_Bins_{0} VB on B2.iBin=VB.iMasterId ", yearId));
                        }
                    }
                    if (bAllocated == true)
                    {
                        // Same closed-link join as in the main query. It gives the IS NULL test in
                        // the count's WHERE clause something to check.
                        sUserDetails.Append(string.Format(@" left join (select iRefId from tCore_Links_0  where iLinkId ={1}
                        and bBase = 1 and bClosed = 1) CloseTransIds on CloseTransIds.iRefId = CD.iTransactionId  ", yearId, GetLinkIdForVoucherType(iVoucherType)));
                    }
                    // In the count query tCore_Indta is a left join. The CI.fQuantity > 0
                    // condition in the WHERE clause still removes lines without a quantity row,
                    // except for PostDispatch, which has no such condition.
                    sUserDetails.Append(string.Format(@"  left join tCore_Indta_{0} CI on CI.iBodyId=CD.iBodyId {1} tCore_AllocateUser_{0} AU on AU.iHeaderId=CH.iHeaderId and  AU.iStatus not in (4,5) ", yearId, bAllocated == true ? " inner join " : " left join "));
                    // In assigned mode the employee and AD joins become inner joins here. A header
                    // is counted only when its assigned user has an employee row and one of its
                    // lines has a detail row with status 0 or 2.
                    sUserDetails.Append(string.Format(@" {1} vPay_Employee on AU.iAllocatedUserId=vPay_Employee.iMasterId and AU.iStatus not in (4,5) left join tCore_Data_Tags_{0} Tags on Tags.iBodyId= CD.iBodyId
                    {1} (select distinct iTransactionId from tCore_AllocateUserDetails_{0} {2} where iStatus in (0,2)) AD on CD.iTransactionId=AD.iTransactionId ", yearId, bAllocated == true ? " inner join " : " left join ", sQryWithNoLock));
                    if (AllocType == DataStructs.AllocationType.ProductMerge && Customers)
                    {
                        sUserDetails.Append(string.Format(@" inner join tCore_HeaderData{1}_{0} TT On TT.iHeaderId = CH.iHeaderId                       
                        inner join mCore_Account A on TT.Customers=A.iMasterId                        
                         ", FConvert.GetYearId(iCompanyId), 11008));
                    }
                    if (AllocType == DataStructs.AllocationType.GateIn)
                    {
                        // The slot order differs from strADW: here {2} is the mask and {3} holds
                        // the optional filters. There is no GROUP BY, because the select only
                        // counts distinct headers.
                        sUserDetails.Append(string.Format(@" WHERE CI.fQuantity > 0 {4} and  CH.bSuspended = 0 and CH.bCancelled=0  and CD.iAuthStatus=1 and CH.iVoucherType&{2} IN ({0}) {1} {3} ", iReceiptVoucher, strAUDW, iValidVouchers, sAddQry, strCloseTransIds));

                    }
                    else if (AllocType == DataStructs.AllocationType.Putaway)
                    {
                        // Putaway's count uses the masked code 12032 with the same common
                        // conditions.
                        sUserDetails.Append(string.Format(@" WHERE CI.fQuantity > 0  {4} and  CH.bSuspended = 0 and CH.bCancelled=0  and CD.iAuthStatus=1 and CH.iVoucherType&{2} IN ({0}) {1} {3}", iPutawayVoucher, strAUDW, iValidVouchers, sAddQry, strCloseTransIds));
                    }
                    else if (AllocType == DataStructs.AllocationType.ProductMerge)
                    {
                        // One count text serves both pending and assigned ProductMerge. #Table and
                        // the join kinds set the difference.
                        sUserDetails.Append(string.Format(@" WHERE CI.fQuantity > 0  {4} and  CH.bSuspended = 0 and CH.bCancelled=0  and CD.iAuthStatus=1 and CH.iVoucherType&{2} IN ({0}) {1} {3}", iProductMergeVoucher, strAUDW, iValidVouchers, sAddQry, strCloseTransIds));
                    }
                    else if (AllocType == DataStructs.AllocationType.PickListGeneration)
                    {
                        sUserDetails.Append(string.Format(@" WHERE CI.fQuantity > 0  {4} and  CH.bSuspended = 0 and CH.bCancelled=0  and CD.iAuthStatus=1 and CH.iVoucherType&{2} IN ({0}) {1} {3} ", iReceiptVoucher, strAUDW, iValidVouchers, sAddQry, strCloseTransIds));
                    }
                    else if (AllocType == DataStructs.AllocationType.PickandPack)
                    {
                        sUserDetails.Append(string.Format(@" WHERE CI.fQuantity > 0 {4} and  CH.bSuspended = 0 and CH.bCancelled=0  and CD.iAuthStatus=1 and CH.iVoucherType&{2} IN ({0}) {1} {3}", iPickandPackVoucher, strAUDW, iValidVouchers, sAddQry, strCloseTransIds));
                    }
                    else if (AllocType == DataStructs.AllocationType.Packing)
                    {
                        sUserDetails.Append(string.Format(@" WHERE CI.fQuantity > 0 {4} and  CH.bSuspended = 0 and CH.bCancelled=0  and CD.iAuthStatus=1 and CH.iVoucherType&{2} IN ({0}) {1} {3}", iPackingVoucher, strAUDW, iValidVouchers, sAddQry, strCloseTransIds));
                    }
                    else if (AllocType == DataStructs.AllocationType.Dispatch)
                    {
                        // Dispatch compares 9984 exactly here too, matching the main query.
                        sUserDetails.Append(string.Format(@" WHERE CI.fQuantity > 0 {4} and  CH.bSuspended = 0 and CH.bCancelled=0  and CD.iAuthStatus=1 and CH.iVoucherType IN ({0}) {1} {3}", iDispatchVoucher, strAUDW, iValidVouchers, sAddQry, strCloseTransIds));
                    }
                    else if (AllocType == DataStructs.AllocationType.Others)
                    {
                        sUserDetails.Append(string.Format(@" WHERE CI.fQuantity > 0 {4} and  CH.bSuspended = 0 and CH.bCancelled=0  and CD.iAuthStatus=1 and CH.iVoucherType IN ({0}) {1} {3}", iOthersVoucher, strAUDW, iValidVouchers, sAddQry, strCloseTransIds));
                    }
                    else if (AllocType == DataStructs.AllocationType.PostDispatch)
                    {
                        // PostDispatch counts headers without any quantity condition, in line with
                        // its main query.
                        sUserDetails.Append(string.Format(@" WHERE CH.bSuspended = 0 {4} and CH.bCancelled=0  and CD.iAuthStatus=1 and CH.iVoucherType&{2} IN ({0}) {1} {3}", iPostDispatchVoucher, strAUDW, iValidVouchers, sAddQry, strCloseTransIds));
                    }

                    #endregion
                    // Both parameters are always added, even when the SQL text does not reference
                    // them. cmd may be the command created for the pending-id query, reused here.
                    objDB.AddInParameter(cmd, "@Param0", DbType.String, ADF.sVoucherNo);
                    // A null sVoucherNo or sGroupNo is passed unchanged as the parameter value.
                    objDB.AddInParameter(cmd, "@Param1", DbType.String, ADF.sGroupNo);
                    cmd.CommandText = sUserDetails.ToString();
                    // No time limit, since the batch may number every matching group before
                    // cutting out one page.
                    cmd.CommandTimeout = 0;
                    // The reader returns the paged rows first and the header count second, in the
                    // order the selects appear in the batch.
                    IDataReader idrUserDetails = objDB.ExecuteReader(cmd);

                    object[] results = null;
                    // Every row adds its raw values and one placeholder AssignedUsers. Only index
                    // 0 receives the collected data later.
                    while (idrUserDetails.Read())
                    {
                        // GetValues copies every column of the row, including the sequence number
                        // in front. Null columns arrive as DBNull.Value.
                        results = new object[idrUserDetails.FieldCount];
                        idrUserDetails.GetValues(results);
                        ResultsList.Add(results);
                        oData = new DataStructs.AssignedUsers();
                        lstDataTables.Add(oData);

                    }
                    // The count result set is read only if present. A count of 0 leaves both
                    // iVouchersCount and sGroupPickId unset.
                    if (idrUserDetails.NextResult())
                    {
                        // Makes sure index 0 exists before the count is written. This matters when
                        // the page returned no rows.
                        if (lstDataTables.Count == 0)
                        {
                            oData = new DataStructs.AssignedUsers();
                            lstDataTables.Add(oData);
                        }
                        while (idrUserDetails.Read())
                        {
                            // A RowsCount of 0 leaves iVouchersCount at its default and skips the
                            // group-pick number lookup.
                            if (Convert.ToInt32(idrUserDetails["RowsCount"]) > 0)
                            {
                                // The count is of distinct headers across all pages, not of the
                                // rows on this page.
                                lstDataTables[0].iVouchersCount = Convert.ToInt32(idrUserDetails["RowsCount"]);
                                // The next group-pick number is fetched only when there are rows
                                // to group.
                                lstDataTables[0].sGroupPickId = GetNextVoucherNo(iCompanyId, ref strErrorMsg, "tCore_AllocateUser_0", "sGroupPickId");
                            }
                        }
                    }

                    // Closes the reader once both result sets have been consumed.
                    idrUserDetails.Close();
                    if (ResultsList.Count > 0)
                    {
                        // The collected rows are attached to entry 0 only. Entry 0 also counts as
                        // one of the per-row placeholders.
                        lstDataTables[0].DataArray = ResultsList.ToArray();

                        List<DataStructs.AllocationLineWise> lstAllocationLineWise = new List<DataStructs.AllocationLineWise>();
                        // An empty line-wise list is attached so that callers find a list object
                        // instead of null.
                        lstDataTables[0].lstAllocationLineWise = lstAllocationLineWise;
                    }
                    else
                    {
                        // With no rows, one entry is added so that index 0 exists and carries an
                        // empty DataArray.
                        oData = new DataStructs.AssignedUsers();
                        // This entry is appended after any entry already added for the count.
                        // Index 0 stays the one that receives the empty DataArray.
                        lstDataTables.Add(oData);
                        lstDataTables[0].DataArray = ResultsList.ToArray();

                    }
                    // When the layout is requested, every customization row for the screen type is
                    // read, including the defaults 0 to 9, in column-index order.
                    if (bCustomizationData == true)
                    {
                        sUserDetails = new StringBuilder();
                        // Unlike the earlier query, this one has no index filter. Defaults and
                        // user-added columns arrive together, sorted by iColumnIndex.
                        sUserDetails.Append(string.Format("select iScreenTypeId,isnull(iFieldId,0)iFieldId,sFieldName,sHeaderText,iWidth,iColumnIndex from cCore_AllocateUserCustomization where iScreenTypeId =" + Convert.ToInt16(AllocType) + " order by iColumnIndex"));
                        // A fresh command is created for the layout query, leaving the main batch
                        // command as it was.
                        cmd = objDB.GetSqlStringCommand(sUserDetails.ToString());
                        IDataReader sqlReader = objDB.ExecuteReader(cmd);
                        while (sqlReader.Read())
                        {
                            // Skips any field name already taken, so duplicate customization rows
                            // yield one column.
                            if (lstAllocationCustomization.FindAll(p => p.FieldName == Convert.ToString(sqlReader["sFieldName"])).Count < 1)
                            {
                                DataStructs.GridCustomization objTreeCustomization = new DataStructs.GridCustomization();
                                // Exist is set to true for every column read from the
                                // customization table.
                                objTreeCustomization.Exist = true;
                                objTreeCustomization.FieldId = Convert.ToInt32(sqlReader["iFieldId"]);
                                objTreeCustomization.FieldName = Convert.ToString(sqlReader["sFieldName"]);
                                objTreeCustomization.HeaderText = Convert.ToString(sqlReader["sHeaderText"]);
                                // A null or DBNull width becomes 0. For example, a row with no
                                // width stored gives a column of width 0.
                                objTreeCustomization.Width = sqlReader["iWidth"] == null || sqlReader["iWidth"] == DBNull.Value ? 0 : Convert.ToInt32(sqlReader["iWidth"]);
                                // A missing column index likewise becomes 0, which places that
                                // column with the first default column.
                                objTreeCustomization.ColumnIndex = sqlReader["iColumnIndex"] == null || sqlReader["iColumnIndex"] == DBNull.Value ? 0 : Convert.ToInt32(sqlReader["iColumnIndex"]);
                                if (objVWVocuherFields != null)
                                {
                                    // The data type comes from the document fields of the last
                                    // branch processed. It is 0 when the field is unknown or when
                                    // no customized columns existed.
                                    int DataType = objVWVocuherFields.Where(p => p.sFieldName == objTreeCustomization.FieldName).Select(p => p.iDataTypeId).FirstOrDefault();
                                    objTreeCustomization.DataType = DataType;
                                }
                                // The first row read for a field name wins. Since rows arrive
                                // sorted by column index, the lowest index is the one kept.
                                lstAllocationCustomization.Add(objTreeCustomization);
                            }
                        }
                        sqlReader.Close();
                        // Guards index 0 before the layout is attached, even though the paths
                        // above have already added at least one entry.
                        if (lstDataTables.Count <= 0)
                        {
                            oData = new DataStructs.AssignedUsers();
                            lstDataTables.Add(oData);

                        }
                        // The layout goes on entry 0 alongside the data, so callers read both from
                        // the same element.
                        lstDataTables[0].lstTreeCustomization = lstAllocationCustomization;
                    }
                    else
                    {

                        // Callers expect at least one customization entry even when no layout is
                        // requested.
                        DataStructs.GridCustomization objGridCustomization = new DataStructs.GridCustomization(); // keeping temp values back
                        // The empty entry keeps the list non-empty for callers that read its first
                        // element.
                        lstAllocationCustomization.Add(objGridCustomization);
                        lstDataTables[0].lstTreeCustomization = lstAllocationCustomization;
                    }


                    idrUserDetails.Close();
                    idrUserDetails.Dispose();

                    // A new Utilities instance writes the closing audit entry. It reuses
                    // SecurityDetails and the iLogCnt returned by the first entry.
                    objUtils = new Common.BL.Utilities();
                    SecurityDetails.ActionId = Common.DataStructs.LogActions.ViewScreen;
                    // ActionWithoutSaving tells the closing entry apart from the opening one,
                    // which used the default action type.
                    SecurityDetails.ActionType = Common.DataStructs.AuditActionType.ActionWithoutSaving;
                    // The second audit entry marks the view as finished without saving.
                    iLogCnt = objUtils.UpdateLog(SecurityDetails, iCompanyId, iLogCnt, m_objCalType);
                    // On success the array is at least one long. Element 0 holds the page rows,
                    // the header count, the next group-pick id and the layout.
                    return lstDataTables.ToArray();

                }
                catch (Exception oEX)
                {
                    // Any failure, whether in the SQL text, a conversion or a lookup, ends here.
                    // The caller receives null and reads the reason from strErrorMsg.
                    strErrorMsg = oEX.Message;
                    return null;
                }
                finally
                {
                    // The finally block closes the connection even when the catch block returns
                    // null.
                    if (cnn.State == ConnectionState.Open) cnn.Close();
                }
            }
        }
    }
}

/*
 * Builds SQL and imports a workflow design for one company. pCore_CreateLinkAmtView only returns
 * script text, with the year id in every object name, that creates a procedure. When that
 * procedure runs, a recursive query follows paths whose iRelatesTo is 1, plus the paths reachable
 * from them, and groups them into chains by starting node. Each chain with a bUpdateFA path gets a
 * view of PendingAmt per source transaction. The chain views are unioned into v_PendingSOAmt, and
 * the same joins, filtered by book and FA tag, form fCore_GetPendingSOAmt. ImportDesignWorkflow
 * reads a bundled XML design and hands it to ImportWorkFlow.
 */
using System;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using Focus.CoreMasters.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Masters.BL;
using Focus.Common.BL;
using Focus.Common.DataStructs;

namespace Focus.CoreMasters.BL
{
    /// <summary>
    /// Business Logic class to handle the Work Flow
    /// </summary>
    public partial class WorkFlow : IWorkFlow
    {
        /// <summary>
        /// pCore_CreateLinkAmtView
        /// </summary>
        /// <param name="iYearId">Year Id</param>
        public string pCore_CreateLinkAmtView(int iYearId)
        {
            // The {0} placeholder is replaced by the year id in every table, view and procedure
            // name. This makes the generated procedure specific to one year's tables. Because
            // string.Format treats braces as placeholders, any literal brace added to this SQL
            // must be written as {{ or }}.
            return string.Format(@"create Procedure [dbo].[pCore_CreateLinkAmtView_{0}]
as
begin
	declare @iRelatesTo int=1
	declare @iLoop int =1    
	declare @iWorkFlowId int =0   
	declare @iRowCount int =0    
	declare @iWLoop int =1    
	declare @iWRowCount int =0    
	declare @Query varchar(max)=''    
	declare @InnerQuery varchar(max)=''    
	declare @FromVouherType int=0  
	declare @FromVouherTypeId int=0  
	declare @ToVoucherType  int =0    
	declare @ToVoucherTypeId  int =0    
	declare @FunctionName varchar(10)  
	declare @ViewName varchar(10)  
	declare @FullViewName varchar(100)   
	declare @sFunctionQuery varchar(max) = ''
	declare @sFinalQuery varchar(max) = ''
	Declare @WorkFlowId Table (Id int identity(1,1),iWorkFlowId int)  
	declare @WLinksTable Table (Id int identity(1,1),iWorkFlowId int,iLinkPathId int, iFromVoucherType int ,iToVoucherType  int , bUpdateFA bit,iUniqueRow_No int,iRelTo int)    
    IF  EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'dbo.[fCore_GetPendingSOAmt]') AND type in (N'FN', N'IF', N'TF', N'FS', N'FT'))
    begin
        DROP function dbo.[fCore_GetPendingSOAmt]
    end
	set @sFinalQuery = 'create function dbo.fCore_GetPendingSOAmt(@iBook int, @iFATag int) returns numeric(38,10) as
							begin
							declare @val numeric(38,10) = 0
							SELECT @val = ISNULL(SUM(PendingAmt), 0) FROM
							(
								'
	declare @bFirst tinyint = 1
    if @iRelatesTo=1    
    begin    
    set @FunctionName='SalesAmt'
    set @ViewName='SOAmt'    
    end    
    else if @iRelatesTo=2    
    begin    
    set @FunctionName='Purchase'    
    Set @ViewName='PO'    
    end    
  
  
    ;with RecursionCTE (iWorkFlowId,iLinkPathId , iFromVoucherType ,iToVoucherType  , bUpdateFA,iUniqueRow_No, iRelatesTo)    
    as    
    (    
		Select iWorkFlowId, iLinkPathId, FromLink.iVoucherType FromVoucherType,ToLink.iVoucherType ToVoucherType , bUpdateFA,FromLink.iLinkId iUniqueRow_No,iRelatesTo  
		from mCore_LinkPath_{0}    
		inner join mCore_LinkNodes_{0} FromLink on mCore_LinkPath_{0}.iFromLinkId=FromLink.iLinkId    
		inner join mCore_LinkNodes_{0} ToLink on mCore_LinkPath_{0}.iToLinkId=ToLink.iLinkId    
		inner join cCore_Vouchers_{0} on cCore_Vouchers_{0}.iVoucherType= ToLink.iVoucherType    
		where iRelatesTo=@iRelatesTo   
		union all    
		Select R1.iWorkFlowId, R1.iLinkPathId,R1.iFromVoucherType,R1.iToVoucherType,R1.bUpdateFA,R2.iUniqueRow_No,R1.iRelatesTo 
		from
		(
			Select iWorkFlowId,iLinkPathId, FromLink.iVoucherType iFromVoucherType,ToLink.iVoucherType iToVoucherType , bUpdateFA,0 iUniqueRow_No,iRelatesTo  
			from mCore_LinkPath_{0}    
			inner join mCore_LinkNodes_{0} FromLink on mCore_LinkPath_{0}.iFromLinkId=FromLink.iLinkId    
			inner join mCore_LinkNodes_{0} ToLink on mCore_LinkPath_{0}.iToLinkId=ToLink.iLinkId    
			inner join cCore_Vouchers_{0} on cCore_Vouchers_{0}.iVoucherType= ToLink.iVoucherType    
			where iRelatesTo<>@iRelatesTo    
		) R1    
		join RecursionCTE as R2 on R2.iToVoucherType = R1.iFromVoucherType    
    )  
  
    insert into @WLinksTable (iWorkFlowId,iLinkPathId , iFromVoucherType ,iToVoucherType  , bUpdateFA ,iUniqueRow_No,iRelTo)    
    select iWorkFlowId,iLinkPathId , iFromVoucherType ,iToVoucherType  , bUpdateFA,iUniqueRow_No,iRelatesTo 
	from RecursionCTE r Order by iUniqueRow_No,Case when iRelatesTo > 1 then 0 else iRelatesTo End desc,iWorkFlowId  OPTION (MAXRECURSION 0)    
  
    Set @iRowCount=@@rowcount    
    set @iLoop=1    
    Declare @iUniqueRow_No int = 0  
    Declare @iTUniqueRow_No int = 0  
    Declare @iWFId int = 0  
    Declare @TiWFId int = 0  , @bFUpdateStk bit = 0,@bstopUpdateStk bit = 0
                    
	while @iLoop<=@iRowCount    
    begin  
		Select @iTUniqueRow_No = iUniqueRow_No,@iWFId = iWorkFlowId,@bFUpdateStk = bUpdateFA from @WLinksTable where Id = @iLoop  
		if @iTUniqueRow_No > 0 And @iTUniqueRow_No <> @iUniqueRow_No   
		Begin  
			Select @iUniqueRow_No=iUniqueRow_No from @WLinksTable where Id = @iLoop  
			Set @iTUniqueRow_No = 0   
			Set @bstopUpdateStk =0
			Set @TiWFId = @iWFId  
			Set @iLoop +=1  
			continue  
		End  
		update @WLinksTable set  iUniqueRow_No = @iUniqueRow_No where Id = @iLoop 
		if (@bFUpdateStk =0 and @bstopUpdateStk = 0 )
			update @WLinksTable set  iRelTo = @iRelatesTo where Id = @iLoop 
		else if (@bFUpdateStk =1 and @bstopUpdateStk = 0 )
		begin
			update @WLinksTable set  iRelTo = @iRelatesTo where Id = @iLoop 
			set @bstopUpdateStk = 1
		End
		Set @iLoop +=1  
    End 
					
	Declare @sFieldofUpdateStkQty Varchar(max) = '',@sFieldofUpdateStkQtyInBase Varchar(max) = ''
	Declare @UpdateStock bit = 0
    Select * From @WLinksTable  
    Insert into @WorkFlowId   
    Select Distinct iUniqueRow_No from @WLinksTable  
    Set @iWRowCount=@@rowcount    
    set @iWLoop=1
    set @iLoop=1

    Create Table #ViewNames (Id int identity(1,1),sLinkViewName varchar(100))   
    declare @sQuery varchar(max)=''    
    declare @iUpdateStockRow int =0    


    while @iWLoop <= @iWRowCount    
    begin   
  
		Select @iWorkFlowId =iWorkFlowId from @WorkFlowId where Id = @iWLoop  
		Create Table #LinksTable  (Id int identity(1,1),iLinkPathId int, FromVoucherType int ,ToVoucherType  int , bUpdateFA bit)    
		Insert into #LinksTable  
		Select iLinkPathId , iFromVoucherType ,iToVoucherType  , bUpdateFA From @WLinksTable where iUniqueRow_No = @iWorkFlowId And iRelTo = @iRelatesTo  Order By iRelTo Desc
		Set @iRowCount = @@ROWCOUNT
		Select * From #LinksTable  
		Set @sQuery=''  
		Set @iUpdateStockRow =0    
		set @ToVoucherType=0    
		set @FromVouherType=0    
		set @iLoop=1    
		Set @sFieldofUpdateStkQty = ''
		Set @sFieldofUpdateStkQtyInBase = ''
		Declare @bUpdateFAAvailable bit = 0  
		while @iLoop<=@iRowCount    
		begin    
		    if(Select bUpdateFA  from #LinksTable where id =@iLoop ) =1  
		    Begin  
		    Set @bUpdateFAAvailable = 1  
		    break  
		    End  
		    Set @iLoop +=1  
        END  
        if(@bUpdateFAAvailable = 0)  
        Begin  
			Set @iWLoop +=1  
			Drop Table #LinksTable  
			continue  
        End  

		declare @fa int = 0
        set @iLoop=1    
        while @iLoop <= @iRowCount    
        begin    
			--Select @FromVouherType= FromVoucherType,@ToVoucherType= case when bUpdateFA =1  then ToVoucherType else 0 end, @ToVoucherTypeId = ToVoucherType from #LinksTable where id =@iLoop    
			Select @FromVouherType= FromVoucherType,@ToVoucherType= ToVoucherType, @ToVoucherTypeId = ToVoucherType, @fa = bUpdateFA from #LinksTable where id =@iLoop    
			if @iLoop=1     
			begin    
				set @sQuery ='(    
				select Distinct tCore_Links_{0}.iTransactionId,tCore_Links_{0}.iRefId ,     
				fQuantity,fQuantityInBase,tCore_Header_{0}.iVoucherType,tCore_Indta_{0}.iProduct ,tCore_Data_{0}.iDueDate ,tCore_Data_{0}.iFATag, tCore_Data_{0}.iBookNo, tCore_Data_{0}.mAmount2
				from tCore_Header_{0}     
				inner join tCore_Data_{0}  on tCore_Data_{0}.iHeaderId=tCore_Header_{0}.iHeaderId    
				inner join tCore_Indta_{0}  on tCore_Indta_{0}.iBodyId= tCore_Data_{0}.iBodyId    
				inner join tCore_Links_{0}  on tCore_Data_{0}.iTransactionId=tCore_Links_{0}.iTransactionId    
				where tCore_Header_{0}.iVoucherType='+ cast(@FromVouherType as varchar(10))+'  and  tCore_Links_{0}.iTransactionId= tCore_Links_{0}.iRefId And tCore_Data_{0}.iAuthStatus < 2 And tCore_Header_{0}.bSuspended = 0 And tCore_Header_{0}.bVersion = 0 
				And ISNULL(tCore_Links_{0}.iUserId,0) = 0) as a' + cast(@FromVouherType as varchar(10)) 
				Set @FromVouherTypeId = @FromVouherType

				set @sFunctionQuery = '
				(    
				select Distinct tCore_Links_{0}.iTransactionId,tCore_Links_{0}.iRefId ,     
				fQuantity,fQuantityInBase,tCore_Header_{0}.iVoucherType,tCore_Indta_{0}.iProduct ,tCore_Data_{0}.iDueDate ,tCore_Data_{0}.iFATag, tCore_Data_{0}.iBookNo, tCore_Data_{0}.mAmount2
				from tCore_Header_{0}     
				inner join tCore_Data_{0}  on tCore_Data_{0}.iHeaderId=tCore_Header_{0}.iHeaderId    
				inner join tCore_Indta_{0}  on tCore_Indta_{0}.iBodyId= tCore_Data_{0}.iBodyId    
				inner join tCore_Links_{0}  on tCore_Data_{0}.iTransactionId=tCore_Links_{0}.iTransactionId    
				where tCore_Header_{0}.iVoucherType='+ cast(@FromVouherType as varchar(10))+' and tCore_Data_{0}.iBookNo = @iBook and iFATag= case when @iFATag > 0 then @iFATag else iFATAg end and  tCore_Links_{0}.iTransactionId= tCore_Links_{0}.iRefId And tCore_Data_{0}.iAuthStatus < 2 And tCore_Header_{0}.bSuspended = 0 And tCore_Header_{0}.bVersion = 0 
				And ISNULL(tCore_Links_{0}.iUserId,0) = 0) as a' + cast(@FromVouherType as varchar(10)) 
			end    
									   
			if @ToVoucherType=0     
			begin    
				IF(SELECT Count(FromVoucherType) From #LinksTable where FromVoucherType = @ToVoucherTypeId And Id >=@iLoop    ) > 0
				Begin
					set @sQuery =@sQuery+ '    
					Left Join tCore_Links_{0} a'+cast(@ToVoucherTypeId as varchar(10))+' on a'+cast(@ToVoucherTypeId as varchar(10))+'.iRefId = a'+ cast(@FromVouherType as varchar(10))+'.iTransactionId And a'+cast(@FromVouherType as varchar(10))+'.iTransactionId <> a'+cast(@ToVoucherTypeId as varchar(10))+'.iRefId'    
				END
			END    
			else if @ToVoucherType>0
			begin
				set @sQuery =@sQuery+ '     
				Left Join 
				(
					select tCore_Data_{0}.iTransactionId, fQuantity,fQuantityInBase,tCore_Links_{0}.iRefId, tCore_Data_{0}.iBookNo, tCore_Data_{0}.mAmount2
					from tCore_Header_{0}     
					inner join tCore_Data_{0}   on tCore_Data_{0}.iHeaderId=tCore_Header_{0}.iHeaderId    
					inner join tCore_Indta_{0}  on tCore_Indta_{0}.iBodyId= tCore_Data_{0}.iBodyId    
					inner join tCore_Links_{0}  on tCore_Data_{0}.iTransactionId=tCore_Links_{0}.iTransactionId    
					where tCore_Header_{0}.iVoucherType='+ cast(@ToVoucherType as varchar(10))+'  And tCore_Data_{0}.iAuthStatus < 2 And tCore_Header_{0}.bSuspended = 0 And tCore_Header_{0}.bVersion = 0 And ISNULL(tCore_Links_{0}.iUserId,0) = 0 
				) a'+cast(@ToVoucherType as varchar(10))+' On a'+cast(@ToVoucherType as varchar(10))+'.iRefId = a'+ cast(@FromVouherType as varchar(10))  +'.iTransactionId '    
		                
				set @sFunctionQuery += '     
				Left Join 
				(
					select tCore_Data_{0}.iTransactionId, fQuantity,fQuantityInBase,tCore_Links_{0}.iRefId, tCore_Data_{0}.iBookNo, tCore_Data_{0}.mAmount2
					from tCore_Header_{0}     
					inner join tCore_Data_{0}   on tCore_Data_{0}.iHeaderId=tCore_Header_{0}.iHeaderId    
					inner join tCore_Indta_{0}  on tCore_Indta_{0}.iBodyId= tCore_Data_{0}.iBodyId    
					inner join tCore_Links_{0}  on tCore_Data_{0}.iTransactionId=tCore_Links_{0}.iTransactionId    
					where tCore_Header_{0}.iVoucherType='+ cast(@ToVoucherType as varchar(10))+' and tCore_Data_{0}.iBookNo = @iBook and iFATag= case when @iFATag > 0 then @iFATag else iFATAg end And tCore_Data_{0}.iAuthStatus < 2 And tCore_Header_{0}.bSuspended = 0 And tCore_Header_{0}.bVersion = 0 And ISNULL(tCore_Links_{0}.iUserId,0) = 0 
				) a'+cast(@ToVoucherType as varchar(10))+' On a'+cast(@ToVoucherType as varchar(10))+'.iRefId = a'+ cast(@FromVouherType as varchar(10))  +'.iTransactionId '    
							
				if @fa = 1
				begin
					if(@sFieldofUpdateStkQty = '')
					Begin
						set @sFieldofUpdateStkQty = 'sum(isnull(Abs(a'+cast(@ToVoucherType as varchar(10))+'.mAmount2),0))'
						set @sFieldofUpdateStkQtyInBase = 'sum(isnull(Abs(a'+cast(@ToVoucherType as varchar(10))+'.fQuantityInBase),0))'
					End
					else
					Begin
						set @sFieldofUpdateStkQty += '+sum(isnull(Abs(a'+cast(@ToVoucherType as varchar(10))+'.mAmount2),0))'
						set @sFieldofUpdateStkQtyInBase += '+sum(isnull(Abs(a'+cast(@ToVoucherType as varchar(10))+'.fQuantityInBase),0))'
					End
				end

				Set @iUpdateStockRow=@iLoop
			end    
						
			set @iLoop=@iLoop+1    
        end    

        Set @FullViewName = 'v_Pending'+@ViewName+CAST(@iWorkFlowId as varchar(20)) + '_{0}'  
   
	    Exec('IF  EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID('''+ @FullViewName + '''))    
            DROP VIEW dbo.'+@FullViewName )    
        
		if @iRowCount>0    
        begin    
			set @sQuery = ' CREATE View '+@FullViewName+ '  
            as    
            Select a'+ cast(@FromVouherTypeId as varchar(10))+'.iTransactionId TransactionID,
			Case when (Abs(a'+ cast(@FromVouherTypeId as varchar(10))+'.fQuantityInBase)- ('+ @sFieldofUpdateStkQtyInBase +')) > 0 Then (Abs(a'+ cast(@FromVouherTypeId as varchar(10))+'.mAmount2)- ('+ @sFieldofUpdateStkQty +')) Else 0 End PendingAmt
            ,a'+ cast(@FromVouherTypeId as varchar(10))+'.iFATag,a'+ cast(@FromVouherTypeId as varchar(10))+'.iDuedate DueDate, iProduct ProductID,a'+cast(@FromVouherTypeId as varchar(10))+'. iBookNo From ' +@sQuery +'
            Group By a'+ cast(@FromVouherTypeId as varchar(10))+'.iTransactionId ,a'+ cast(@FromVouherTypeId as varchar(10))+'.fQuantity,a'+ cast(@FromVouherTypeId as varchar(10))+'.iFATag,a'+ cast(@FromVouherTypeId as varchar(10))+'.iDuedate,iProduct,a'+ cast(@FromVouherTypeId as varchar(10))+'.fQuantityInBase, a'+ cast(@FromVouherTypeId as varchar(10))+'.iBookNo, a'+ cast(@FromVouherTypeId as varchar(10))+'.mAmount2
            having a'+ cast(@FromVouherTypeId as varchar(10))+'.fQuantity- ('+ @sFieldofUpdateStkQty+ ')<>0'    
    
            --Print (@sQuery)    
            Exec(@sQuery)
						
			if @bFirst = 0
			BEGIN
				SET @sFinalQuery += '
				UNION ALL
				'
			END

			SET @sFinalQuery += 'Select a'+ cast(@FromVouherTypeId as varchar(10))+'.iTransactionId TransactionID,
			Case when (Abs(a'+ cast(@FromVouherTypeId as varchar(10))+'.fQuantityInBase)- ('+ @sFieldofUpdateStkQtyInBase +')) > 0 Then (Abs(a'+ cast(@FromVouherTypeId as varchar(10))+'.mAmount2)- ('+ @sFieldofUpdateStkQty +')) Else 0 End PendingAmt
            ,a'+ cast(@FromVouherTypeId as varchar(10))+'.iFATag,a'+ cast(@FromVouherTypeId as varchar(10))+'.iDuedate DueDate, iProduct ProductID,a'+cast(@FromVouherTypeId as varchar(10))+'.iBookNo From ' +@sFunctionQuery +'
            Group By a'+ cast(@FromVouherTypeId as varchar(10))+'.iTransactionId ,a'+ cast(@FromVouherTypeId as varchar(10))+'.fQuantity,a'+ cast(@FromVouherTypeId as varchar(10))+'.iFATag,a'+ cast(@FromVouherTypeId as varchar(10))+'.iDuedate,iProduct,a'+ cast(@FromVouherTypeId as varchar(10))+'.fQuantityInBase, a'+ cast(@FromVouherTypeId as varchar(10))+'.iBookNo, a'+ cast(@FromVouherTypeId as varchar(10))+'.mAmount2
            having a'+ cast(@FromVouherTypeId as varchar(10))+'.fQuantity- ('+ @sFieldofUpdateStkQty+ ') <> 0'

			SET @bFirst = 0
        end    
        else    
        begin    
            set @sQuery = ' CREATE View '+@FullViewName+ '  
                as    
                Select 0 TransactionID,0 PendingAmt,0 PendingSOQuantityInBase,0 iFATag,0 DueDate, 0 ProductID, 0 iBookNo '    
            Exec(@sQuery)    
            end    
            Insert into #ViewNames   
            Select @FullViewName  
            drop Table #LinksTable  
                    
            Set @iWLoop +=1  
            END  
  
            Set @iWRowCount=0  
            set @iWLoop=1    
            Set @sQuery = ''  
  
            Select @iWRowCount =COUNT(id) From #ViewNames  
            if @iWRowCount > 0  
            Begin  
                while @iWLoop<=@iWRowCount    
                Begin  
                Select @FullViewName = sLinkViewName From #ViewNames where Id = @iWLoop  
                if @iWLoop > 1  
                Begin  
                Set @InnerQuery = @InnerQuery + '   
                        Union All  
                            '  
            End   
                    
			Set @InnerQuery = @InnerQuery + '  
            Select * From ' + @FullViewName   
  
            Set @iWLoop +=1  
        End  
                    
        exec( 'IF  EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(''v_PendingSOAmt''))    
            DROP VIEW dbo.[v_PendingSOAmt]')    
        set @sQuery = ' CREATE View v_Pending' + @ViewName + '
            AS '   
            + @InnerQuery  
        --Print @sQuery  
        exec(@sQuery)   
  
    End  
    Drop Table #ViewNames  
  
	if @bFirst = 1
		SET @sFinalQuery += 'Select 0 PendingAmt'

	SET @sFinalQuery += '
	)Data
	RETURN @val
	END'

	--print @sFinalQuery
	exec(@sFinalQuery)   
End", iYearId);
        }
        /// <summary>
        /// Loads the default warehouse workflow design from XMLFiles/WMSWorkFlowSetting.xml, found
        /// next to the executing assembly, and imports it for the given company. Failures are
        /// reported through strErrorMessage and are not thrown.
        /// </summary>
        public void ImportDesignWorkflow(int iCompanyId, ref string strErrorMessage)
        {
            // Any exception is turned into a message for the caller, so callers must check
            // strErrorMessage and not rely on a catch block.
            try
            {
                // This object is created inside the try, so an exception from its constructor is
                // caught below and reported through strErrorMessage like every other failure in
                // this method.
                MasterCustomization objMaster = new MasterCustomization();
                // Receives the duplicate count from ImportWorkFlow. This method does not return it
                // to the caller.
                int iDuplicateCount = 0;

                // CodeBase is a URI string. Wrapping it in Uri gives an unescaped local file path
                // through LocalPath, which the folder lookup below depends on.
                Uri assemblyLocation = new Uri(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase);

                // Assembly.ToString gives the assembly's display name, which is not a file path.
                // The XML file is found through assemblyLocation, not this value.
                string sLocation = System.Reflection.Assembly.GetExecutingAssembly().ToString();

                // The directory of the local path is the assembly's folder, so the XML
                // file must be deployed in an XMLFiles subfolder beside the assembly.
                // Deserialization problems are written to strErrorMessage by XMLDeSerializer.
                WorkFlowInfo[] aWorkFlowInfo = XMLDeSerializer<WorkFlowInfo[]>(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(assemblyLocation.LocalPath), "XMLFiles", "WMSWorkFlowSetting.xml"), ref strErrorMessage);
                // The same strErrorMessage is passed on, so a message left by deserialization may
                // be overwritten or added to by the import.
                ImportWorkFlow(aWorkFlowInfo, iCompanyId, ref iDuplicateCount, ref strErrorMessage);
            }
            catch (Exception excp)
            {
                // Only the message is kept. The stack trace and any inner exception are dropped.
                strErrorMessage = excp.Message;
            }
        }
    }
}

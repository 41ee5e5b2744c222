/*
 * Copies one kind of master record from an older company database into the current company's
 * tables by building one T-SQL batch and running it. InsertMainTableData asks objMasterGeneration
 * for the target table name. It then picks a batch template by the exact master type name and
 * fills it with that name, m_sF7CompanyCode, the source table and m_iYearId. The batch runs
 * through m_F8db. Each batch follows the same order: fill @MasterIds, insert the main rows with
 * IDENTITY_INSERT on, then insert the language rows, tree rows and type-specific rows, all
 * filtered by that same id set. Failures are logged when bWriteLog is set and handed back through
 * strError.
 */
using System;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.BL;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;

namespace Focus.Masters.BL
{
    public partial class Migration
    {
        /// <summary>
        /// Copies one master type from the older company database into the current company's tables
        /// as a single SQL batch. sMasterName picks the column mapping and the extra tables to
        /// fill. Any other name gets the common master, language and tree inserts only. Errors are
        /// not rethrown: they are logged and returned through strError. strError is only assigned
        /// on failure, so callers should clear it before calling.
        /// </summary>
        public void InsertMainTableData(int iMasterTypeId, string sF7TableName, string sMasterName, int iCompanyId, ref string strError)
        {
            // GetMasterName also sits inside this try, so an exception there ends up in strError
            // like a failed batch. Every batch filters by year id through @MasterIds and {4}. When
            // m_iYearId is 0, @MasterIds holds only 0 and {4} is " not ", so the filter reads
            // "MasterId not in (0)" and every source row except id 0 is copied. Otherwise
            // @MasterIds holds the source ids missing from {0}, {4} is empty, and only those rows
            // are copied. For example, with year 5, source ids 0, 1 and 2, and target ids 0 and 1,
            // only id 2 is copied.
            try
            {
                // The target table name is {0} in every batch below. The Language, TreeDetails and
                // _Props tables are found by appending a suffix to it, so this name must be the
                // bare master table name.
                string strMasterName = objMasterGeneration.GetMasterName(iMasterTypeId, iCompanyId, ref strError);
                // The format arguments are the same in every branch. {0} is the target table, {1}
                // the source company database, {2} the source table and {3} the year id. {4} is "
                // not " when the year id is 0 and empty otherwise.
                string strSql = string.Empty;
                // The names compared here are exact and case-sensitive. A master type spelled
                // differently falls through to the generic batch.
                if (sMasterName == "Account")
                {
                    // In the Account batch, the account type comes from the low four bits of Type.
                    // For example, Type 0x95 (149) gives 5, which maps to 3. Low values 11 to 15
                    // match no branch, so the CASE yields NULL. The tree level is (Type / 16) & 7,
                    // so 149 / 16 = 9 and 9 & 7 = 1, unlike the other batches, which write 0. The
                    // _Props credit-total display uses Attribute & 0x18, so Attribute 0x10 gives
                    // 16, which maps to 2. For languages, the default language gets Name, and
                    // every other language gets Code, or Name when Code is empty. sCode is filled
                    // from Code2.
                    strSql = string.Format(@" declare @MasterIds Table (iMasterId int)
                                        declare @iYearId int
                                        Set @iYearId={3}
                                        if @iYearId=0
                                        begin
                                        insert into @MasterIds values (0)
                                        end
                                        else 
                                        begin
                                            insert into @MasterIds 
                                            Select MasterId from {1}..{2} where MasterId not in( Select iMasterId from {0})
                                        end
                                        SET IDENTITY_INSERT dbo.{0} ON
                                        insert into {0}(iMasterId,sName,sCode,iAccountType,fCreditLimit,iCreditDays,bGroup,iStatus,bDoNotRestrict,iCreatedBy,iModifiedBy,iCreatedDate,iModifiedDate,iLocationId,
                                        bEditedFrom,iClosingDate,bAllowOtherCompaniesToViewRecord,iAuthStatus,iEditingLocation,iSyncReceivedDate)
                                        Select MasterId,Name,Code2,
                                        case (Type & 0x0f) when 0 then 1 when 1 then 2 when 2 then 36 when 3 then 7 when 4 then 37 when 5 then 3 when 6 then 4 when 7 then 38 
                                        when 8 then 33 when 9 then 34 when 10 then 16 end AccountType,case when Limit > 999999999999999 then 0 else Limit end Limit, CreditDays,
                                        case when type & 0x80 >0 then 0 else 1 end bGroup,case Attribute & 0x20 when 32 then 5 else 0 end iStatus,case Attribute & 0x80 when 128 then 1 else 0 end bDoNotRestrict,1,1, 
                                        dbo.fCore_DateTimeToInt(dbo.fCore_GetDate()),dbo.fCore_DateTimeToInt(dbo.fCore_GetDate()),0,0,0,1,1,0,0
                                          from {1}..{2}
                                          where MasterId {4} in (Select iMasterId from @MasterIds)
                                          order by MasterId
                                          
                                        SET IDENTITY_INSERT dbo.{0} OFF
                                        
                                        insert into {0}Language(iMasterId,iLanguageId,sName)
                                        Select MasterId, iLanguageId, Name from {1}..{2}
                                        cross join (Select * from cCore_LanguageSupported where bDefault=1)cCore_LanguageSupported
                                        where MasterId {4} in (Select iMasterId from @MasterIds)

                                        insert into {0}Language(iMasterId,iLanguageId,sName)
                                        Select MasterId, iLanguageId, case Code when '' then Name else Code end from {1}..{2}
                                        cross join (Select * from cCore_LanguageSupported where bDefault=0)cCore_LanguageSupported
                                        where MasterId {4} in (Select iMasterId from @MasterIds)


                                        insert into {0}TreeDetails (iTreeId,iMasterId,iParentId,iSequence,iLevel)
                                        Select 0,MasterId,case L2 when -1 then null else l2 end ,Sequence,((Type / 16) & 0x07) AS iLevel
                                        from {1}..{2}
                                        where MasterId {4} in (Select iMasterId from @MasterIds)

                                        insert into {0}_Props (iMasterId,iDisplayCreditTotal,bShowAcctSummary,bClubTranOfSameName,bHideItemsUnderGrpInReports,bClubTranOfGrpWhenDispInLedger,
                                        iConsolidationoftransactions,bSuspendCreditLimit,bGenerateLedgerByCurrency,bDisplayUnRealizeGainLossInLedger,bSendSmsEmailWhereverAcDebitedCredited)
                                        Select MasterId ,case Attribute & 0x18 when 0 then 0 when 8 then 1 when 16 then 2 when 24 then 3 end iDisplayCreditTotal,case Attribute & 0x40 when 64 then 1 else 0 end iAccountSummary,
                                        case Attribute & 0x200 when 512 then 1 else 0 end bClubTranOfSameName,case Attribute & 0x1 when 1 then 1 else 0 end bHideItemsUnderGrpInReports,
                                        case Attribute & 0x2 when 2 then 1 else 0 end bClubTranOfGrpWhenDispInLedger,case Attribute & 0x4 when 4 then 1 else 0 end iConsolidationoftransactions,0,case Attribute & 0x2000  when 8192 then 1 else 0 end  bGenerateLedgerByCurrency,
                                        case Attribute & 0x800  when 2048 then 1 else 0 end bDisplayUnRealizeGainLossInLedger,case Attribute & 0xFFFFFFFFFFFF8000  when -32768 then 1 else 0 end bSendSmsEmailWhereverAcDebitedCredited
                                        from {1}..{2}
                                        where MasterId {4} in (Select iMasterId from @MasterIds) ",
                                        strMasterName, m_sF7CompanyCode, sF7TableName, m_iYearId, (m_iYearId == 0 ? " not " : ""));
                }
                else if (sMasterName == "Product" || sMasterName=="Item")
                {     

                    // Item batch. The product type combines the low two bits of Type with
                    // Type/256. For example, Type 0x102 gives 2|1 = 3, which maps to 4. The
                    // valuation method is bits 2 and 3, so Type 8 gives 2, which maps to 3.
                    // muCore_Product_Settings and muCore_Product read their ids from the target
                    // table {0}. They must run after the main insert, or the new items get no rows
                    // there. The attribute tables are filtered by the same id set as the items.
                    // The Units section is not filtered by year id and runs on every call. It
                    // collects distinct upper-cased names from the fourteen Units columns, drops
                    // empty names, and numbers the rest from 1. Only names not already in
                    // mCore_Units are inserted, with their ids placed after the highest existing
                    // unit id. The unit language and tree rows for every id above
                    // 0 are then deleted and rebuilt from mCore_Units. That keeps them in step
                    // with the units table on reruns, and row 0 is left untouched.
                    strSql = string.Format(@"declare @MasterIds Table (iMasterId int)
                                        declare @iYearId int
                                        Set @iYearId={3}
                                        if @iYearId=0
                                        begin
                                        insert into @MasterIds values (0)
                                        end
                                        else 
                                        begin
                                            insert into @MasterIds 
                                            Select MasterId from {1}..{2} where MasterId not in( Select iMasterId from {0})
                                        end
                                        SET IDENTITY_INSERT dbo.{0} ON
                                        insert into {0}(iMasterId,sName,sCode,iProductType,fReorderLevel,
                                        iBinCapacity,iValuationMethod,bIsAttribute,bGroup,iStatus,bDoNotRestrict,iCreatedBy,iModifiedBy,iCreatedDate,iModifiedDate,iLocationId,
                                        bEditedFrom,iClosingDate,bAllowOtherCompaniesToViewRecord,iAuthStatus,iEditingLocation,iSyncReceivedDate)
                                        Select MasterId,Name,Code2,
                                        case ((Type & 0x03) | Type/256)  when 0 then 1 when 1 then 2 when 2 then 3 when 3 then 4 when 4 then 7 when 5 then 8 end  iProductType,case when Limit > 999999999999999 then 0 else Limit end fReorderLevel, Limit2 iBinCapacity,
                                        case (Type & 0xc)/4 when 0 then 1 when 1 then 4 when 2 then 3 when 3 then 5 end iValuationMethod,CASE Attribute & 0x400 WHEN 0x400 THEN 1 ELSE 0 END AS bIsAttribute,
                                        case when type & 0x80 >0 then 0 else 1 end bGroup,
                                        case Attribute & 0x20 when 32 then 5 else 0 end iStatus,case Attribute & 0x80 when 128 then 1 else 0 end bDoNotRestrict,1,1, 
                                        dbo.fCore_DateTimeToInt(dbo.fCore_GetDate()),dbo.fCore_DateTimeToInt(dbo.fCore_GetDate()),0,0,0,1,1,0,0
                                          from {1}..{2}
                                          where MasterId {4} in (Select iMasterId from @MasterIds)
                                          order by MasterId
                                          
                                        SET IDENTITY_INSERT dbo.{0} OFF
                                         
                                        insert into {0}Language(iMasterId,iLanguageId,sName)
                                        Select MasterId, iLanguageId, Name from {1}..{2}
                                        cross join (Select * from cCore_LanguageSupported where bDefault=1)cCore_LanguageSupported
                                        where MasterId {4} in (Select iMasterId from @MasterIds)

                                        insert into {0}Language(iMasterId,iLanguageId,sName)
                                        Select MasterId, iLanguageId, case Code when '' then Name else Code end from {1}..{2}
                                        cross join (Select * from cCore_LanguageSupported where bDefault=0)cCore_LanguageSupported
                                        where MasterId {4} in (Select iMasterId from @MasterIds)


                                        insert into {0}TreeDetails (iTreeId,iMasterId,iParentId,iSequence,iLevel)
                                        Select 0,MasterId,case L2 when -1 then null else l2 end ,Sequence,0
                                        from {1}..{2}
                                        where MasterId {4} in (Select iMasterId from @MasterIds)

                                        insert into {0}_Props (iMasterId,bDontMaintainStockbyBatch,bInputBreakupCategoriesWise,bDontMaintainStocksByRMA,bDonotPrintInBill,bNotAllowedforHomeDelivery,
                                        bStarProduct,bDonotUpdateStock,bIgnoreExpiryforthisItem,bIgnoreMfgDateforthisItem,iInventoryAllocation,fNegativeTolerance,fTolerance,iToleranceType,bDoNotAllowSalesReturnOrExchange)
                                        Select MasterId ,case Attribute & 0x1 when 1 then 1 else 0 end bDontMaintainStockbyBatch ,case Attribute & 0x2 when 2 then 1 else 0 end  bInputBreakupCategoriesWise,
                                                                                case Attribute & 0x40 when 64 then 1 else 0 end bDontMaintainStocksByRMA,0,0,0,0,case Attribute & 0x1000 when 4096 then 1 else 0 end bIgnoreExpiryforthisItem,case Attribute & 0x1000 when 4096 then 1 else 0 end bIgnoreMfgDateforthisItem,0,0,0,0,0
                                        from {1}..{2}
                                        where MasterId {4} in (Select iMasterId from @MasterIds)

                                        
                                        insert into [mCore_Product_Attrs](iMasterId,iAttrNo,sName,sCode)
                                        Select MasterId,AttrNo,Name,Code from  {1}..[prodattrs]
                                        where MasterId {4} in (Select iMasterId from @MasterIds)

    
                                        insert into [mCore_Product_AttrsMap](iMasterId,iProductGroupId,sAttr0,sAttr1,sAttr2,sAttr3,sAttr4,sAttr5)
                                        Select MasterId,ProductGroupId,Attr0,Attr1,Attr2,Attr3,Attr4,'' from  {1}..[prodattrsmap]
                                        where MasterId {4} in (Select iMasterId from @MasterIds)


                                        insert into muCore_Product_Settings (iMasterId,fStandardCost,fOverheadCost,fIndirectCost,fProfit,iDontshowproductexpireddays)
                                        Select iMasterId,0 fStandardCost,0 fOverheadCost,0 fIndirectCost,0 fProfit,0 iDontshowproductexpireddays
                                        from {0}
                                        where iMasterId  {4} in (Select iMasterId from @MasterIds)

                                        insert into muCore_Product(iMasterId,iCategory,iProductMake,Printer,sDescription,pImage,pImageName)
                                        Select iMasterId,0 iCategory,0 iProductMake,'' Printer,'' sDescription,0x pImage,'' pImageName
                                        from {0}
                                        where iMasterId  {4} in (Select iMasterId from @MasterIds)

                                        ------------------------Units---------------------------------------------
                                        declare @Units table (MasterId int identity (1,1), Name Varchar(60))
                                        insert into @Units  (Name)
                                        Select distinct Units  from (
                                        select Upper(Units13) Units from  {1}..units 
                                        union
                                        select Upper(Units0) Units from  {1}..units 
                                        union
                                        select Upper(Units1) Units from  {1}..units 
                                        union
                                        select Upper(Units2) Units from  {1}..units 
                                        union
                                        select Upper(Units3) Units from  {1}..units 
                                        union
                                        select Upper(Units4) Units from  {1}..units 
                                        union
                                        select Upper(Units5) Units from  {1}..units 
                                        union
                                        select Upper(Units6) Units from  {1}..units 
                                        union
                                        select Upper(Units7) Units from  {1}..units 
                                        union
                                        select Upper(Units8) Units from  {1}..units 
                                        union
                                        select Upper(Units9) Units from  {1}..units 
                                        union
                                        select Upper(Units10) Units from  {1}..units 
                                        union
                                        select Upper(Units11) Units from  {1}..units 
                                        union
                                        select Upper(Units12) Units from  {1}..units 
                                        ) As Units where Units<>''


                                        declare @iUnitIdBase int
                                        Select @iUnitIdBase = isnull(max(iMasterId),0) from mCore_Units
                                        SET IDENTITY_INSERT dbo.mCore_Units ON
                                        insert into mCore_Units(iMasterId,sName,sCode,iNoOfDecimals,iRoundingType,bGroup,iStatus,bDoNotRestrict,iCreatedBy,iModifiedBy,iCreatedDate,iModifiedDate,iLocationId,bEditedFrom,iClosingDate,
                                        bAllowOtherCompaniesToViewRecord,iAuthStatus,iEditingLocation,iSyncReceivedDate)
                                        Select MasterId + @iUnitIdBase,Name,Name Code,2,0,
                                        0 bGroup,0 iStatus,1 bDoNotRestrict,1,1, 
                                        dbo.fCore_DateTimeToInt(dbo.fCore_GetDate()),dbo.fCore_DateTimeToInt(dbo.fCore_GetDate()),0,0,0,1,1,0,0
                                          from @Units
                                          where MasterId >0 and Name not in (Select sName from mCore_Units)
                                          order by MasterId
                                          
                                        SET IDENTITY_INSERT dbo.mCore_Units OFF
                                        delete from mCore_UnitsLanguage where iMasterId >0

                                        insert into mCore_UnitsLanguage(iMasterId,iLanguageId,sName)
                                        Select iMasterId, iLanguageId, sName from mCore_Units
                                        cross join (Select * from cCore_LanguageSupported where bDefault=1)cCore_LanguageSupported
                                        where iMasterId >0

                                        insert into mCore_UnitsLanguage(iMasterId,iLanguageId,sName)
                                        Select iMasterId, iLanguageId,  sName from mCore_Units
                                        cross join (Select * from cCore_LanguageSupported where bDefault=0)cCore_LanguageSupported
                                        where iMasterId >0
                                        
                                        delete from mCore_UnitsTreeDetails where iMasterId >0
                                        insert into mCore_UnitsTreeDetails (iTreeId,iMasterId,iParentId,iSequence,iLevel)
                                        Select 0,iMasterId,null,iMasterId,0
                                        from mCore_Units
                                        where iMasterId >0
                                        ------------------------Units---------------------------------------------

                                        ",
                    strMasterName, m_sF7CompanyCode, sF7TableName, m_iYearId, (m_iYearId == 0 ? " not " : ""));

                }
                else if (sMasterName == "Bins")
                {
                    // Bins batch. It uses the common master, language and tree inserts, plus one
                    // muCore_Bins row per bin. iType is 1 only when Type is exactly 129 (0x81).
                    // That value has the 0x80 bit set, so such a bin is never a group. A capacity
                    // above 999999999999999 is stored as 0.
                    strSql= string.Format(@"declare @MasterIds Table (iMasterId int)
                                        declare @iYearId int
                                        Set @iYearId={3}
                                        if @iYearId=0
                                        begin
                                        insert into @MasterIds values (0)
                                        end
                                        else 
                                        begin
                                            insert into @MasterIds 
                                            Select MasterId from {1}..{2} where MasterId not in( Select iMasterId from {0})
                                        end
                                        SET IDENTITY_INSERT dbo.{0} ON
                                        insert into {0}(iMasterId,sName,sCode,bGroup,iStatus,bDoNotRestrict,iCreatedBy,iModifiedBy,iCreatedDate,iModifiedDate,iLocationId,bEditedFrom,iClosingDate,
                                        bAllowOtherCompaniesToViewRecord,iAuthStatus,iEditingLocation,iSyncReceivedDate)
                                        Select MasterId,Name,Code2,
                                        case when type & 0x80 >0 then 0 else 1 end bGroup,
                                        case Attribute & 0x20 when 32 then 5 else 0 end iStatus,case Attribute & 0x80 when 128 then 1 else 0 end bDoNotRestrict,1,1, 
                                        dbo.fCore_DateTimeToInt(dbo.fCore_GetDate()),dbo.fCore_DateTimeToInt(dbo.fCore_GetDate()),0,0,0,1,1,0,0
                                          from {1}..{2}
                                          where MasterId {4} in (Select iMasterId from @MasterIds)
                                          order by MasterId
                                          
                                        SET IDENTITY_INSERT dbo.{0} OFF
                                         
                                        insert into {0}Language(iMasterId,iLanguageId,sName)
                                        Select MasterId, iLanguageId, Name from {1}..{2}
                                        cross join (Select * from cCore_LanguageSupported where bDefault=1)cCore_LanguageSupported
                                        where MasterId {4} in (Select iMasterId from @MasterIds)

                                        insert into {0}Language(iMasterId,iLanguageId,sName)
                                        Select MasterId, iLanguageId, case Code when '' then Name else Code end from {1}..{2}
                                        cross join (Select * from cCore_LanguageSupported where bDefault=0)cCore_LanguageSupported
                                        where MasterId {4} in (Select iMasterId from @MasterIds)


                                        insert into {0}TreeDetails (iTreeId,iMasterId,iParentId,iSequence,iLevel)
                                        Select 0,MasterId,case L2 when -1 then null else l2 end ,Sequence,0
                                        from {1}..{2}
                                        where MasterId {4} in (Select iMasterId from @MasterIds)
                                        
                                        insert into [muCore_Bins](iMasterId,iType,iDistance,iCapacity,iCategory,ibinLevel)
                                        Select MasterId,case Type when 129 then 1 else 0 end, 0 iDistance,case when Limit > 999999999999999 then 0 else Limit end iCapacity,0 iCategory,0 ibinLevel from  {1}..{2}
                                        where MasterId {4} in (Select iMasterId from @MasterIds)

                                        ", strMasterName, m_sF7CompanyCode, sF7TableName, m_iYearId, (m_iYearId == 0 ? " not " : ""));

                }
                else if (sMasterName == "Fixed Asset")
                {
                    // Fixed asset batch. It holds only the common master, language and tree
                    // inserts, with the same year-id filter and IDENTITY_INSERT order as the other
                    // batches. Every tree level is written as 0.
                    strSql = string.Format(@"declare @MasterIds Table (iMasterId int)
                                        declare @iYearId int
                                        Set @iYearId={3}
                                        if @iYearId=0
                                        begin
                                        insert into @MasterIds values (0)
                                        end
                                        else 
                                        begin
                                            insert into @MasterIds 
                                            Select MasterId from {1}..{2} where MasterId not in( Select iMasterId from {0})
                                        end
                                        SET IDENTITY_INSERT dbo.{0} ON
                                        insert into {0}(iMasterId,sName,sCode,bGroup,iStatus,bDoNotRestrict,iCreatedBy,iModifiedBy,iCreatedDate,iModifiedDate,iLocationId,bEditedFrom,iClosingDate,
                                        bAllowOtherCompaniesToViewRecord,iAuthStatus,iEditingLocation,iSyncReceivedDate)
                                        Select MasterId,Name,Code2,
                                        case when type & 0x80 >0 then 0 else 1 end bGroup,
                                        case Attribute & 0x20 when 32 then 5 else 0 end iStatus,case Attribute & 0x80 when 128 then 1 else 0 end bDoNotRestrict,1,1, 
                                        dbo.fCore_DateTimeToInt(dbo.fCore_GetDate()),dbo.fCore_DateTimeToInt(dbo.fCore_GetDate()),0,0,0,1,1,0,0
                                          from {1}..{2}
                                          where MasterId {4} in (Select iMasterId from @MasterIds)
                                          order by MasterId
                                          
                                        SET IDENTITY_INSERT dbo.{0} OFF
                                         
                                        insert into {0}Language(iMasterId,iLanguageId,sName)
                                        Select MasterId, iLanguageId, Name from {1}..{2}
                                        cross join (Select * from cCore_LanguageSupported where bDefault=1)cCore_LanguageSupported
                                        where MasterId {4} in (Select iMasterId from @MasterIds)

                                        insert into {0}Language(iMasterId,iLanguageId,sName)
                                        Select MasterId, iLanguageId, case Code when '' then Name else Code end from {1}..{2}
                                        cross join (Select * from cCore_LanguageSupported where bDefault=0)cCore_LanguageSupported
                                        where MasterId {4} in (Select iMasterId from @MasterIds)


                                        insert into {0}TreeDetails (iTreeId,iMasterId,iParentId,iSequence,iLevel)
                                        Select 0,MasterId,case L2 when -1 then null else l2 end ,Sequence,0
                                        from {1}..{2}
                                        where MasterId {4} in (Select iMasterId from @MasterIds)

                                        ", strMasterName, m_sF7CompanyCode, sF7TableName, m_iYearId, (m_iYearId == 0 ? " not " : ""));

                }
                else
                {
                    // Every other master type uses the common batch. It copies the main row with
                    // its source MasterId and writes one language row per supported language. It
                    // adds one tree row with parent null when L2 is -1. No type-specific table is
                    // filled here.
                    strSql = string.Format(@"declare @MasterIds Table (iMasterId int)
                                        declare @iYearId int
                                        Set @iYearId={3}
                                        if @iYearId=0
                                        begin
                                        insert into @MasterIds values (0)
                                        end
                                        else 
                                        begin
                                            insert into @MasterIds 
                                            Select MasterId from {1}..{2} where MasterId not in( Select iMasterId from {0})
                                        end
                                        SET IDENTITY_INSERT dbo.{0} ON
                                        insert into {0}(iMasterId,sName,sCode,bGroup,iStatus,bDoNotRestrict,iCreatedBy,iModifiedBy,iCreatedDate,iModifiedDate,iLocationId,bEditedFrom,iClosingDate,
                                        bAllowOtherCompaniesToViewRecord,iAuthStatus,iEditingLocation,iSyncReceivedDate)
                                        Select MasterId,Name,Code2,
                                        case when type & 0x80 >0 then 0 else 1 end bGroup,
                                        case Attribute & 0x20 when 32 then 5 else 0 end iStatus,case Attribute & 0x80 when 128 then 1 else 0 end bDoNotRestrict,1,1, 
                                        dbo.fCore_DateTimeToInt(dbo.fCore_GetDate()),dbo.fCore_DateTimeToInt(dbo.fCore_GetDate()),0,0,0,1,1,0,0
                                          from {1}..{2}
                                          where MasterId {4} in (Select iMasterId from @MasterIds)
                                          order by MasterId
                                          
                                        SET IDENTITY_INSERT dbo.{0} OFF
                                         
                                        insert into {0}Language(iMasterId,iLanguageId,sName)
                                        Select MasterId, iLanguageId, Name from {1}..{2}
                                        cross join (Select * from cCore_LanguageSupported where bDefault=1)cCore_LanguageSupported
                                        where MasterId {4} in (Select iMasterId from @MasterIds)

                                        insert into {0}Language(iMasterId,iLanguageId,sName)
                                        Select MasterId, iLanguageId, case Code when '' then Name else Code end from {1}..{2}
                                        cross join (Select * from cCore_LanguageSupported where bDefault=0)cCore_LanguageSupported
                                        where MasterId {4} in (Select iMasterId from @MasterIds)


                                        insert into {0}TreeDetails (iTreeId,iMasterId,iParentId,iSequence,iLevel)
                                        Select 0,MasterId,case L2 when -1 then null else l2 end ,Sequence,0
                                        from {1}..{2}
                                        where MasterId {4} in (Select iMasterId from @MasterIds)",
                                        strMasterName, m_sF7CompanyCode, sF7TableName, m_iYearId, (m_iYearId == 0 ? " not " : ""));
                }
               // The batch runs on m_F8db, which must be the target company's database because {0}
               // and the other target tables are unqualified. The source is reached through the
               // three-part {1}..{2} names, so the source database must be reachable by name on
               // the same SQL Server instance. strSql is always set by one of the five branches
               // before this point, so exactly one batch is sent.
               System.Data.Common.DbCommand dbComd = null;
               dbComd = m_F8db.DbProviderFactory.CreateCommand();
               dbComd.CommandType = CommandType.Text;

               // The command that actually runs comes from GetSqlStringCommand. The whole batch is
               // sent as one text command.
               dbComd = m_F8db.GetSqlStringCommand(strSql.ToString());
               // A timeout of 0 means ADO.NET waits without limit. The batches copy whole source
               // tables and can run long.
               dbComd.CommandTimeout = 0;
               // The batch is not wrapped in an explicit transaction here. If a statement fails
               // partway through, the earlier inserts stay in place.
               m_F8db.ExecuteNonQuery(dbComd);
            }
            catch (Exception ex)
            {
                // The full exception text goes to MigrationLog.txt only when bWriteLog is set.
                if (bWriteLog) FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "InsertMainTableData", ex.ToString()));
                // The caller sees the failure only through strError. The exception is swallowed.
                strError = ex.ToString(); 
            }
        }
    }
}

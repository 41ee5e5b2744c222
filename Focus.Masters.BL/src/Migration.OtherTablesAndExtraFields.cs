/*
 * Copies product, fixed-asset, account and unit data from a source company database, named by
 * m_sF7CompanyCode, into the target database reached through m_F8db. Each import method builds one
 * large T-SQL batch, puts the source database name into it with string.Format, and runs it as a
 * single command with no time limit. ImportExtraFieldsData first calls GetMigrateTableInfo, which
 * fills the shared m_strMasterName, m_strMainTableName and m_strExtraTableName fields that its
 * script then reads. Every method catches its own exceptions, logs them when bWriteLog is set, and
 * reports them through a ref string instead of throwing. Callers must therefore check that string.
 * ValidateDefaultValue and ValidateFieldName are string cleaners that strip punctuation and
 * spaces.
 */
using System;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using System.Data;
using System.Reflection;
using Focus.Common.DataStructs;

namespace Focus.Masters.BL
{
    public partial class Migration
    {
        #region: Methods :

        #region: Migrate Code :

        #region: Import Other tables Data :

        /// <summary>
        /// Rebuilds the target's product, fixed-asset and account side tables from source tables
        /// such as prdet, product_vendors, ProductReorder, units and astrg. Most sections delete
        /// the target rows for the source's master ids and then insert fresh rows, so running it
        /// again replaces those rows rather than adding to them. The batch also updates and deletes
        /// rows in the source database itself before copying them. On failure strError holds the
        /// full exception text, and the method returns normally.
        /// </summary>
        private void ImportOtherTableData(ref string strError)
        {
            try
            {
                string strSQl = string.Empty;
                // {0} is the source database, used in three-part names such as {0}..prdet, with
                // the default schema. The batch contains no other braces, which string.Format
                // would reject. Order matters in several places. The account columns Cogs,
                // PurchasesAc and SalesAc in prdet are reset to 0 when they point at no
                // mCore_Account row, and only then copied into muCore_Product_OtherDetails.
                // product_vendors rows whose MasterId is not in mr001 are deleted, and VendorID is
                // reset to 0 when it is not in mr000, before the vendor rows are inserted. Credit
                // limits above 999999999999999 become 0, so 5000 stays 5000 while 1e16 is stored
                // as 0.
                strSQl = string.Format(@" 

                                        delete from muCore_Product_Replenishment where iMasterId in (Select MasterId from {0}..prdet) and iMasterId>0

                                        insert into [muCore_Product_Replenishment](iMasterId,iDefaultReplenishment,iManufacturePolicy,iPackingBOM,iBOM,iFlushing)
                                        select MasterId,sDefaultReplenishment,sManufacturePolicy ,Bom,0,sFlushing from {0}..prdet 
                                        where MasterId >0


                                        delete from muCore_Product_Replenishment_Details where iMasterId in (Select MasterId from {0}..prdet) and iMasterId>0

                                        insert into [dbo].[muCore_Product_Replenishment_Details](iRowIndex,iMasterId,irWarehouse,iReorderPolicy,fSafetyStock,iSafetyLeadTime,
                                        fReordercycle,fReorderPoint,fReorderQuantity,fMaxInventoryLevel,iDefaultVendor,fMinOrderQuantity,fMaxOrderQuantity,fOrderMultiple)
                                        select 0 iRowIndex,MasterId iMasterId,0 irWarehouse,sOrderPolicy iReorderPolicy,dSafetyStock fSafetyStock, sSafetyTime iSafetyLeadTime,
                                        sReorderCycle fReordercycle,dReorderPoint fReorderPoint,dReorderQuantity fReorderQuantity,dMaxInventoryLevel fMaxInventoryLevel,
                                        nVendor iDefaultVendor,dMinOrderQuantity fMinOrderQuantity,dMaxOrderQuantity fMaxOrderQuantity,dOrderMultiple fOrderMultiple from {0}..prdet 
                                        where MasterId >0


                                        delete from muCore_Product_Classification where iMasterId >0
                                        insert into  [dbo].[muCore_Product_Classification] (iMasterId,iABCCodeValue,iABCCodeMargin,iABCCodeRevenue,iABCCodeCarryingCost,sBarcode1,sBarcode2,sBarcode3)
                                        Select iMasterId,0 iABCCodeValue,0 iABCCodeMargin,0 iABCCodeRevenue,0 iABCCodeCarryingCost,'' sBarcode1, '' sBarcode2, '' sBarcode3 from mCore_Product
                                        where iMasterId >0


                                        delete from muCore_Product_Classification_Details where iMasterId >0
                                        insert into [muCore_Product_Classification_Details](iRowIndex,iMasterId,iUnit,sBarcode,sBatch)
                                        Select 0 iRowIndex,iMasterId,0 iUnit, '' sBarcode, '' sBatch from mCore_Product
                                        where iMasterId >0

                                        update  {0}..prdet set Cogs=0 where Cogs not in (Select iMasterId from mCore_Account with (readuncommitted))
                                        update  {0}..prdet set PurchasesAc=0 where PurchasesAc not in (Select iMasterId from mCore_Account with (readuncommitted))
                                        update  {0}..prdet set SalesAc=0 where SalesAc not in (Select iMasterId from mCore_Account with (readuncommitted))

                                        delete from muCore_Product_OtherDetails where iMasterId in (Select MasterId from {0}..prdet) and iMasterId>0
                                        insert into [muCore_Product_OtherDetails](iMasterId,iCostOfIssueAccount,iStocksAccount,iSalesAccount,iWIPAccount)
                                        Select MasterId iMasterId,Cogs iCostOfIssueAccount,PurchasesAc iStocksAccount, SalesAc iSalesAccount,0 iWIPAccount from {0}..prdet
                                        where MasterId >0



                                        delete from muCore_Product_OtherDetails_Details where iMasterId in (Select MasterId from {0}..product_vendors) and iMasterId>0
                                        
                                        delete from {0}..product_vendors
                                        where MasterId not in(Select MasterId from {0}..mr001)

                                        Update {0}..product_vendors set VendorID= 0 where VendorID not in(select MasterId from {0}..mr000)

                                        insert into [muCore_Product_OtherDetails_Details](iRowIndex,iMasterId,ioWarehouse,iSupplier,sSupCode,iStartDate,iEndDate,fRate,iTolerance,iLeadTime,iCreditDays,
                                        iCreditLimit,LeastDeliveryDate)
                                        Select 0 iRowIndex,MasterId iMasterId,0 ioWarehouse,VendorID iSupplier,Code sSupCode,0 iStartDate,0 iEndDate,Rate fRate,Tolerance iTolerance, LeadTime iLeadTime, Creditdays iCreditDays,
                                        case when Limit > 999999999999999 then 0 else Limit end iCreditLimit, LeastDeliveryDate LeastDeliveryDate
                                        from  {0}..product_vendors
                                        where MasterId >0

                                        
                                        delete from muCore_Product_Reorder_Details where iMasterId in (Select iProductID from {0}..ProductReorder) and iMasterId>0
                                        
                                        Insert Into muCore_Product_Reorder_Details(iRowIndex,iMasterId,iInvTag,fReorderQuantity1,fReorderQuantity2,iLeadtimeindays,fInvReorderLevel)
                                        Select ROW_NUMBER() OVER(PARTITION BY iProductID ORDER BY iProductID asc)iRowIndex, iProductID,iTagID iInvTag,Reorder fReorderQuantity1,
                                        Reorder fReorderQuantity2,sSafetyTime iLeadtimeindays,MaxLevel fInvReorderLevel
                                        from {0}..ProductReorder
                                        where iProductID >0


                                        insert into muCore_Product_Units(iMasterId,iDefaultBaseUnit,iDefaultSalesUnit,iDefaultPurchaseUnit)
                                        Select MasterId iMasterId,iMasterId iDefaultBaseUnit,iMasterId iDefaultSalesUnit,iMasterId iDefaultPurchaseUnit from
                                        (select iMasterId,{0}..units.MasterId from  {0}..units 
                                        inner join mCore_Units on Upper(Units13) collate SQL_Latin1_General_CP1_CI_AS=mCore_Units.sCode) Units
                                        where MasterId >0

                                        update {0}..astrg set Location=0 where Location not in (Select iMasterId from mCore_Department with (readuncommitted))

                                        delete from muFixA_FixedAsset where iMasterId in (Select MasterId from {0}..astrg) and iMasterId>0
                                        
                                        insert into muFixA_FixedAsset (iMasterId,iParentAsset,iAssetType,iTag0,iTag2,iTag1,iVendor,iAllottedTo,iProduct,iPurchaseDate,fPrice,iQuantity,iAsOf,fCumulativeDepreciation,
                                        fScrapValue,fITDepreciationRate,ITAccruedValue,pPhoto,pPhotoName,bCreateadifferentfixedAssetforeachQty)
                                        Select MasterId iMasterId,Parent iParentAsset,
                                        Case AssetType when 0 then 4 when 1 then 2 when 2 then 5 when 3 then 4 when 4 then 0 when 5 then 1 when 6 then 3 end iAssetType,
                                        Location iTag0,0 iTag2,0 iTag1, Vendor iVendor,0 iAllottedTo, 0 iProduct,dbo.DateToInt( {0}.dbo.ConvertFocusDate(PurchaseDate)) iPurchaseDate,Price fPrice, Qty iQuantity, 
                                        0 iAsOf,AccruedDepreciation fCumulativeDepreciation,
                                        ScrapValue fScrapValue, ITDepRate fITDepreciationRate,ITAccruedDepreciation ITAccruedValue,0x pPhoto,'' pPhotoName, 0 bCreateadifferentfixedAssetforeachQty  
                                        from {0}..astrg
                                        where MasterId >0


                                        delete from muFixA_FixedAsset_Depreciation where iMasterId in (Select MasterId from {0}..astrg) and iMasterId>0
                                        
                                        insert into muFixA_FixedAsset_Depreciation(iMasterId,iDepreciationMethod,iUnitOfUsage,fRateOfDepreciation,iDepreciationInYears,iDepreciationInMonths,iDateOfCommencement,
                                        fStartingUnit,bPickUsageFromProduction,MaximumusageLimit)
                                        Select MasterId iMasterId,case DepreciationMethod  when 0 then 1 when 1 then 3  when 2 then 4 when 3 then 2 when 4 then 1 when 5 then 0 when 6 then 2 end iDepreciationMethod,
                                        case UnitOfUsage when 0 then 0 when 1 then 1 when 2 then 2 when 3 then 4 when 4 then 3 end iUnitOfUsage,100/ case isnull(RateOfDepre,0) when 0 then 1 else RateOfDepre end fRateOfDepreciation,
                                        RateOfDepre iDepreciationInYears,0 iDepreciationInMonths,dbo.DateToInt( {0}.dbo.ConvertFocusDate(Commencement))  iDateOfCommencement,
                                        StartingUnit fStartingUnit,0 bPickUsageFromProduction,0 MaximumusageLimit
                                        from {0}..astrg
                                        where MasterId>0


                                        delete from muFixA_FixedAsset_AccountingLinks where iMasterId in (Select MasterId from {0}..astrg) and iMasterId>0
                                        
                                        insert into muFixA_FixedAsset_AccountingLinks (iMasterId,iAssetACCode,iAccumulatedDepreciation,iDepreciationPLCode,iSalesAccount,iDisposalGain,iDisposalLoss)
                                        Select MasterId iMasterId,AssetACCode iAssetACCode,depreCode iAccumulatedDepreciation,DeprePlCode iDepreciationPLCode, 0 iSalesAccount,SalesAccount iDisposalGain, SalesAccount2 iDisposalLoss
                                        from {0}..astrg
                                        where MasterId >0


                                        delete from muFixA_FixedAsset_InsuranceDetails where iMasterId in (Select MasterId from {0}..astrg) and iMasterId>0
                                        
                                        insert into muFixA_FixedAsset_InsuranceDetails(iMasterId,iInsuranceCompanyName,sInsuranceNumber,iEffectiveDate,iExpiryDate,iInsuranceType,InsuredValue,AnnualPremium,
                                        sPolicyCoverage,bInsuranceBlocked,sDescription,iAlertDays)
                                        Select MasterId iMasterId,0 iInsuranceCompanyName,'' sInsuranceNumber,0 iEffectiveDate,0 iExpiryDate,0 iInsuranceType,0 InsuredValue,0 AnnualPremium,
                                        '' sPolicyCoverage,0 bInsuranceBlocked,''sDescription,0 iAlertDays
                                        from {0}..astrg
                                        where MasterId not in(Select iMasterId from muFixA_FixedAsset_InsuranceDetails)


                                        delete from muFixA_FixedAsset_Maintenance where iMasterId in (Select MasterId from {0}..astrg) and iMasterId>0
                                        
                                        insert into muFixA_FixedAsset_Maintenance (iMasterId,iMaintenanceType,fDownTimeInHrs,sServiceCenter,bUnderWarrenty,iMaintenanceExpiryDate,iMaintenanceAlertDays,
                                        iFrontWeelAP,iBackWeelAP,iNoofKmStd)
                                        Select MasterId iMasterId,0 iMaintenanceType,0 fDownTimeInHrs,'' sServiceCenter,0 bUnderWarrenty,0 iMaintenanceExpiryDate,0 iMaintenanceAlertDays,
                                        0 iFrontWeelAP,0 iBackWeelAP,0 iNoofKmStd
                                        from {0}..astrg
                                        where MasterId >0
                                        
                                        insert into muCore_Account_Settings (iMasterId,iDebitCreditProposal,iDebitCreditRequired,iExchangeAdjustmentGainAC,iExchangeAdjustmentLossAC,iPrimaryAccount,iDefaultCurrency,iConsolidationMethod,iPaymentTerms,iReminderTerms,iFinanceChargeTerms)
                                        Select iMasterId,0 iDebitCreditProposal,0 iDebitCreditRequired, 0 iExchangeAdjustmentGainAC, 0 iExchangeAdjustmentLossAC,0 iPrimaryAccount, 0 iDefaultCurrency, 0 iConsolidationMethod, 0 iPaymentTerms,0 iReminderTerms,0 iFinanceChargeTerms from mCore_Account
                                        where iMasterId not in(Select iMasterId from muCore_Account_Settings)

                                        insert into muCore_Account_Details(iMasterId,sAddress,iCity,sPin,sDeliveryAddress,iDeliveryCity,sDeliveryPin,bSendEmailtocustomer,sEMail)
                                        Select iMasterId,'' sAddress,0 iCity,'' sPin,'' sDeliveryAddress,0 iDeliveryCity,'' sDeliveryPin,0 bSendEmailtocustomer,'' sEMail from mCore_Account
                                        where iMasterId not in(Select iMasterId from muCore_Account_Details)
                                        ", m_sF7CompanyCode);

                DbCommand cmd = null;
                cmd = this.m_F8db.DbProviderFactory.CreateCommand();
                cmd.CommandType = CommandType.Text;
                // GetSqlStringCommand returns a new command, so the command built from
                // DbProviderFactory on the lines above is replaced here and is not the one
                // executed.
                cmd = this.m_F8db.GetSqlStringCommand(strSQl.ToString());
                // A CommandTimeout of 0 means ADO.NET waits without limit, which this long
                // multi-table batch may need.
                cmd.CommandTimeout = 0;
                // The whole batch is sent as one command, and this method opens no transaction
                // around it.
                this.m_F8db.ExecuteNonQuery(cmd);

            }
            catch (Exception ex)
            {
                // Logging happens only when bWriteLog is set, but strError is set either way, so
                // callers always see the failure.
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", System.DateTime.Now, "ImportOtherTableData", ex.ToString()));
                // ex.ToString() keeps the stack trace in the message given back to the caller,
                // unlike GetMigrateTableInfo, which returns only ex.Message.
                strError = ex.ToString();
            }
        }

        #endregion: Import Other tables Data :

        #region: Import ExtraFields Data :

        /// <summary>
        /// Copies user-defined extra fields for one master type. Target and source table names come
        /// from cCore_MasterDef through GetMigrateTableInfo. The generated script makes one insert
        /// per field group, or tab, listed in the source custflds table. If the master type has no
        /// extra table name, it returns without doing anything or setting strError.
        /// </summary>
        private void ImportExtraFieldsData(int iMasterTypeId, ref string strError)
        {
            try
            {
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt", string.Format("Method : {1} Import ExtraFields Data Starts at {0}", DateTime.Now, "ImportExtraFieldsData"));
                // Fills m_strMasterName, m_strMainTableName and m_strExtraTableName, which the
                // script below uses as {0}, {1} and {2}. If this lookup fails, it only sets
                // strError, and the method goes on with whatever values the fields already held.
                GetMigrateTableInfo(iMasterTypeId, ref strError);
                // An extra table name stored as NULL reaches here as an empty string, because
                // DBNull.ToString returns "", so this check catches both cases.
                if (m_strExtraTableName == null || m_strExtraTableName == string.Empty)
                {
                    return;
                }

                string strSQl = string.Empty;
                // Placeholders: {0} is the target base table ('mu' + module + '_' + master name),
                // {1} the source main table, {2} the source extra table, {3} the source database.
                // Tabs are the distinct group names in custflds for this extra table, ignoring
                // '$Image', and an empty group name is read as 'Others'. For each tab, the field
                // names get 'YH' appended, and the target table is {0} for 'General' or
                // {0}_TabName otherwise. For example, group 'Pricing' with fields A and B becomes
                // "Insert into X_Pricing(iMasterId,AYH,BYH) Select MasterId,AYH,BYH from ...".
                strSQl = string.Format(@"declare @TableName varchar(60)
                                    declare @MainTableName varchar(60)
                                    declare @FieldName varchar(60)
                                    declare @F8TableName varchar(100)

                                    Set @F8TableName='{0}'
                                    Set @TableName='{2}'
                                    Set @MainTableName='{1}'

                                    declare @Query varchar(max)=''
                                    declare @Delete varchar(max)=''
                                    declare @Insert varchar(max)=''
                                    declare @Values varchar(max)=''

                                    declare @Tabs table (id int identity (1,1), sName varchar(60))
                                    declare @TabRowCount int , @TabLoop int
                                    declare @FieldRowCount int , @FieldLoop int
                                    declare @TabName varchar(60)=''
                                    Set @TabRowCount=0
                                    set @TabLoop =1
                                    Set @FieldRowCount =0
                                    Set @FieldLoop =1
                                    
                                    insert into  @Tabs (sName )
                                    Select distinct case when {3}.dbo.GetF7FieldName(GroupName) collate SQL_Latin1_General_CP1_CI_AS  ='' then 'Others' else 
			                                {3}.dbo.GetF7FieldName(GroupName) collate SQL_Latin1_General_CP1_CI_AS end TabCaption
                                                from {3}..[custflds] 
                                                where TableName collate SQL_Latin1_General_CP1_CI_AS =@TableName and Name  collate SQL_Latin1_General_CP1_CI_AS <>'$Image'
                                                
                                    Set @TabRowCount=@@rowcount
                                    while @TabLoop<=@TabRowCount
                                    begin
                                        Set @FieldRowCount=0
                                        create table #Fields (id int identity (1,1), sName varchar(60))
                                        Select @TabName= sName from @Tabs where id=@TabLoop
                                        insert into  #Fields(sName )
                                        Select  {3}.dbo.GetF7FieldName(Name)+'YH' collate SQL_Latin1_General_CP1_CI_AS FieldName
                                        from {3}..[custflds] 
                                        where TableName collate SQL_Latin1_General_CP1_CI_AS =@TableName and case when {3}.dbo.GetF7FieldName(GroupName) collate SQL_Latin1_General_CP1_CI_AS ='' then 'Others' else 
			                                                {3}.dbo.GetF7FieldName(GroupName) collate SQL_Latin1_General_CP1_CI_AS end =@TabName and Name  collate SQL_Latin1_General_CP1_CI_AS <>'$Image'
                                        Set @FieldRowCount=@@rowcount
                                        Set @Insert=''
                                        Set @Values=''
                                        Set @Query=''
                                        if @FieldRowCount>0
                                        begin
                                            Set @Insert='Insert into  '+ @F8TableName + case @TabName when 'General' then '' else  '_' + @TabName end +'(iMasterId'
                                            Set @Values='Select MasterId'
                                        end
                                        set @FieldLoop=1
                                        while @FieldLoop<=@FieldRowCount
                                        begin
                                            Select @FieldName=sName from #Fields where id=@FieldLoop
                                            Set @Insert=@Insert+','+@FieldName	
                                            Set @Values=@Values+','+@FieldName	collate SQL_Latin1_General_CP1_CI_AS
                                            set @FieldLoop=@FieldLoop+1
                                        end
                                        Set @Delete='delete from '+ @F8TableName + case @TabName when 'General' then '' else  '_' + @TabName end +' where iMasterId in(Select MasterId from {3}..'+@MainTableName+') and  iMasterId>0 '
                                        exec(@Delete)
                                        if @Insert<>''
                                        begin   
                                            Set @Query=@Insert +') ' + @Values +' from {3}..'+@TableName +' u right join {3}..'+@MainTableName +' m on u.ExtraId= m.Eoff  where MasterId >0'
                                            print @Query
                                            exec(@Query)
                                        end
                                        drop table #Fields
                                        Set @TabLoop=@TabLoop+1
                                    end", m_strMasterName,m_strMainTableName,m_strExtraTableName,m_sF7CompanyCode);

                DbCommand cmd = null;
                cmd = this.m_F8db.DbProviderFactory.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd = this.m_F8db.GetSqlStringCommand(strSQl.ToString());
                cmd.CommandTimeout = 0;
                // This runs the whole generated script as one command with no timeout. The dynamic
                // statements inside it run through exec.
                this.m_F8db.ExecuteNonQuery(cmd);

            }
            catch (Exception ex)
            {
                // Errors here go to both the general migration log and a separate extra-field log,
                // which makes failures for one master type easier to find.
                if (bWriteLog)
                {
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", System.DateTime.Now, "ImportExtraFieldsData", ex.ToString()));
                    FConvert.LogFile("MigrationExtraFieldLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", System.DateTime.Now, "ImportExtraFieldsData", ex.ToString()));
                }
                // strError is overwritten with this exception, replacing any message that
                // GetMigrateTableInfo set earlier in the same call.
                strError = ex.ToString();
            }

        }

        #endregion:Import ExtraFields Data :

        /// <summary>
        /// Removes every character in the list below, then all spaces, and returns what is left.
        /// For example, "1,000.50 Rs" becomes "100050Rs". A null input throws inside the try and
        /// comes back as "".
        /// </summary>
        private string ValidateDefaultValue(string strDefaultValue)
        {
            try
            {
                // Characters not in this list, including letters, digits, underscore, backslash
                // and tabs, pass through unchanged.
                string strCharactersTobeRemoved = ".,/;`~!@#$%^&*()-+=<>?|}{[]':\"";

                // Each listed character is removed everywhere it appears, one character at a time,
                // so the order of the list does not change the result.
                for (int j = 0; j < strCharactersTobeRemoved.Length; j++)
                {
                    if (strDefaultValue.Contains(strCharactersTobeRemoved.Substring(j, 1)))
                    {
                        strDefaultValue = strDefaultValue.Replace(strCharactersTobeRemoved.Substring(j, 1), "");
                    }
                }
                // Only plain spaces are removed. Other whitespace such as tabs is kept.
                return strDefaultValue.Replace(" ", "");
            }
            catch (Exception ex)
            {
                if (bWriteLog) FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", System.DateTime.Now, MethodInfo.GetCurrentMethod().Name, ex.ToString()));
                // Any failure, including a null input, is logged when enabled and turned into an
                // empty string, so callers cannot tell a failure from an input that was all
                // punctuation.
                return "";
            }
        }

        /// <summary>
        /// Builds a column name by stripping the same punctuation as ValidateDefaultValue. A
        /// leading digit 1 to 9 is replaced by the letter B to J, and spaces are removed. For
        /// example, "2nd Rate" becomes "Cnd Rate" and then "CndRate". A null input is caught and
        /// returns "".
        /// </summary>
        private string ValidateFieldName(string FieldName)
        {
            try
            {
                string strCharactersTobeRemoved = ".,/;`~!@#$%^&*()-+=<>?|}{[]':\"";
                for (int j = 0; j < strCharactersTobeRemoved.Length; j++)
                {
                    if (FieldName.Contains(strCharactersTobeRemoved.Substring(j, 1)))
                    {
                        FieldName = FieldName.Replace(strCharactersTobeRemoved.Substring(j, 1), "");
                    }
                }

                string s = "";
                // If nothing but spaces is left after stripping, the result is the empty string.
                // This also keeps the Substring calls below from running on an empty value.
                if (FieldName.Trim() == "")
                {
                    return FieldName.Replace(" ", "");
                }
                // Only the first character is checked, and this happens before spaces are removed.
                // So "0Qty" keeps its leading 0, and " 3x" becomes "3x" because its first
                // character is the space.
                switch (FieldName.Substring(0, 1))
                {
                    case "1":
                        s = "B";
                        break;
                    case "2":
                        s = "C";
                        break;
                    case "3":
                        s = "D";
                        break;
                    case "4":
                        s = "E";
                        break;
                    case "5":
                        s = "F";
                        break;
                    case "6":
                        s = "G";
                        break;
                    case "7":
                        s = "H";
                        break;
                    case "8":
                        s = "I";
                        break;
                    case "9":
                        s = "J";
                        break;
                    // Any first character other than 1 to 9 is kept as it is, including 0.
                    default:
                        s = FieldName.Substring(0, 1);
                        break;
                }
                // The rest of the name after the first character is appended unchanged. For a
                // one-character name, the Substring length is 0 and returns "".
                FieldName = s + FieldName.Substring(1, FieldName.Length - 1);
                return FieldName.Replace(" ", "");
            }
            catch (Exception ex)
            {
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", System.DateTime.Now, "ValidateFieldName", ex.ToString()));
                // Failures return "", the same as an empty cleaned name, so callers cannot tell
                // the two apart.
                return "";
            }
        }

        /// <summary>
        /// Looks up the target base table name, the source main table and the source extra table
        /// for one master type in cCore_MasterDef. It stores them in the shared fields that
        /// ImportExtraFieldsData uses. It returns nothing, and on failure it leaves the fields as
        /// they were and puts ex.Message in strError.
        /// </summary>
        public void GetMigrateTableInfo(int iMasterTypeId, ref string strError)
        {

            try
            {
                string strSQL = "";
                // The target name is built in SQL as 'mu' + sModule + '_' + sMasterName.
                // iMasterTypeId is an int, so formatting it into the text can only add digits.
                strSQL = string.Format("select 'mu'+sModule+'_'+sMasterName sMasterName,sMainTableName,sExtraTableName from cCore_MasterDef  With (ReadUncommitted)" +
                  "   where iMasterTypeId={0}", iMasterTypeId);
                using (IDataReader dr = this.m_F8db.ExecuteReader(CommandType.Text, strSQL))
                {
                    // If several rows match, the last one read wins. If none match, the three
                    // fields keep their values from an earlier call.
                    while (dr.Read())
                    {
                        m_strMasterName = dr["sMasterName"].ToString();
                        m_strMainTableName = dr["sMainTableName"].ToString();
                        m_strExtraTableName = dr["sExtraTableName"].ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", System.DateTime.Now, "GetMigrateTableInfo", ex.ToString()));
                strError = ex.Message;
            }
        }
        #endregion: Migrate Code :

        /// <summary>
        /// Adds rows to mCore_UnitConversion from the source units table, one for each non-empty
        /// conversion slot of each product. It has no delete step, so running it twice adds the
        /// rows a second time. On failure strErrorMsg gets the full exception text.
        /// </summary>
        public void MigrateUnitConversion(ref string strErrorMsg)
        {
            try
            {
                string strSQl = string.Empty;
                // The thirteen selects turn the Units0 to Units12 and Conversion0 to Conversion12
                // slots into rows, each paired with the base unit in Units13, with every code
                // upper-cased. UNION drops rows that are exact duplicates. Both codes must match
                // an mCore_Units.sCode under Latin1_General_CI_AS, and only factors above 0 are
                // kept. For example, base "NOS", Units2 "BOX" and Conversion2 12 give one row with
                // factor 12, while a slot with factor 0 or an unknown code is skipped. Created and
                // modified dates are the current time converted with dbo.fCore_DateTimeToInt.
                strSQl = string.Format(@"insert into mCore_UnitConversion(iBaseUnitId,iProductId,iUnitId,fXFactor,fAdditionalQty,fRoundOff,iCreatedDate,iModifiedDate,bIsDeleted,bEditedFrom,iLocationId,iSyncReceivedDate,iEditingLocation)
                                        Select BaseUnit.iMasterId iBaseUnitId,  MasterId iProductId ,ConversionUnit.iMasterId iUnitId,Conversion fXFactor,
                                        0 fAdditionalQty,0 fRoundOff, dbo.fCore_DateTimeToInt(dbo.fCore_GetDate()) iCreatedDate, dbo.fCore_DateTimeToInt(dbo.fCore_GetDate()) iModifiedDate,
                                        0 bIsDeleted,0 bEditedFrom,0 iLocationId,0 iSyncReceivedDate,0 iEditingLocation from(
                                        select MasterId, Upper(Units13) sBaseUnits, Upper(Units0) Unit, Conversion0 Conversion from  {0}..units 
                                        union
                                        select MasterId, Upper(Units13) sBaseUnits, Upper(Units1) Unit, Conversion1 Conversion from  {0}..units 
                                        union
                                        select MasterId, Upper(Units13) sBaseUnits, Upper(Units2) Unit, Conversion2 Conversion from  {0}..units 
                                        union
                                        select MasterId, Upper(Units13) sBaseUnits, Upper(Units3) Unit, Conversion3 Conversion from  {0}..units 
                                        union
                                        select MasterId, Upper(Units13) sBaseUnits, Upper(Units4) Unit, Conversion4 Conversion from  {0}..units 
                                        union
                                        select MasterId, Upper(Units13) sBaseUnits, Upper(Units5) Unit, Conversion5 Conversion from  {0}..units 
                                        union
                                        select MasterId, Upper(Units13) sBaseUnits, Upper(Units6) Unit, Conversion6 Conversion from  {0}..units 
                                        union
                                        select MasterId, Upper(Units13) sBaseUnits, Upper(Units7) Unit, Conversion7 Conversion from  {0}..units 
                                        union
                                        select MasterId, Upper(Units13) sBaseUnits, Upper(Units8) Unit, Conversion8 Conversion from  {0}..units 
                                        union
                                        select MasterId, Upper(Units13) sBaseUnits, Upper(Units9) Unit, Conversion9 Conversion from  {0}..units 
                                        union
                                        select MasterId, Upper(Units13) sBaseUnits, Upper(Units10) Unit,Conversion10 Conversion from  {0}..units 
                                        union
                                        select MasterId, Upper(Units13) sBaseUnits, Upper(Units11) Unit, Conversion11 Conversion from  {0}..units 
                                        union
                                        select MasterId, Upper(Units13) sBaseUnits, Upper(Units12) Unit, Conversion12 Conversion from  {0}..units ) UnitConversion
                                        inner join mCore_Units BaseUnit on BaseUnit.sCode = UnitConversion.sBaseUnits collate Latin1_General_CI_AS
                                        inner join mCore_Units ConversionUnit on ConversionUnit.sCode = UnitConversion.Unit collate Latin1_General_CI_AS
                                        where Conversion >0", m_sF7CompanyCode);

                DbCommand cmd = null;
                cmd = this.m_F8db.DbProviderFactory.CreateCommand();
                cmd.CommandType = CommandType.Text;
                // As in the other imports, this command from GetSqlStringCommand replaces the one
                // created just above, and it runs without a timeout limit.
                cmd = this.m_F8db.GetSqlStringCommand(strSQl.ToString());
                cmd.CommandTimeout = 0;
                this.m_F8db.ExecuteNonQuery(cmd);

            }
            catch (Exception ex)
            {
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", System.DateTime.Now, "MigrateUnitConversion", ex.ToString()));
                // The exception is reported through strErrorMsg and not thrown, so the caller has
                // to check this value to find out whether the insert ran.
                strErrorMsg = ex.ToString();
            }
        }
        #endregion: Methods :
    }
}

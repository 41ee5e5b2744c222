/*
 * Recomputes the exchange-rate fields on the tCore_Refrn rows of one body, found by item.BodyId,
 * using the currency rate for today's date. It first reads two currency ids from a year's
 * preference table, then builds a single T-SQL batch with string.Format and runs it once inside
 * the caller's transaction. Which batch is built depends on whether item.YearId is the company's
 * current year. The same-year batch reads and writes one year's reference table. The cross-year
 * batch takes the original rates from iBasePDCTransactionYearId's table and updates
 * iConvertedTransactionYearId's table. When bReversePosting is true the batch still runs, but its
 * body is skipped.
 */
using System;
using System.Data;
using System.Linq;
using Focus.CoreTransaction.BL;
using System.Data.Common;
using Focus.CoreTransaction.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.TranSettings.BL;
using Focus.Common.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Focus.CoreTransaction.BL
{
    public partial class PDCToVoucherConversion : IPDCToVoucherConversion
    {
        #region Update
        /// <summary>
        /// The caller owns m_objDB and objDbTransaction, and every statement here runs through
        /// them. The two double year ids are only used as table-name suffixes. With string.Format,
        /// a whole value such as 5.0 prints as "5", which gives tCore_Refrn_5.
        /// </summary>
        public void UpdateExchangeRateInRefrn(int iCompanyId, Database m_objDB, DbTransaction objDbTransaction, PDCTransDetails item,
                                                double iConvertedTransactionYearId, double iBasePDCTransactionYearId, bool bReversePosting)
        {
            // The same sQuery string is reused for each scalar lookup, and each lookup runs right
            // after its text is built.
            string sQuery;
            
            // The year id is put into the table name and the category and field numbers into the
            // filter. The query returns the preference value only when it matches an existing
            // currency row, because of the inner join.
            sQuery = string.Format(@"
                        select iValue from cCore_PreferenceVal_{0} inner join mCore_Currency on mCore_Currency.iCurrencyId = cCore_PreferenceVal_{0}.iValue
                        where iCategory={1} and iFieldId ={2}", FConvert.GetYearId(iCompanyId), 4, 10);
            // If no preference row matches, ExecuteScalar yields null, and Convert.ToInt32 turns
            // null into 0.
            int iLocalCurrencyId = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, sQuery));

            sQuery = string.Format(@"
                        select iValue from cCore_PreferenceVal_{0} inner join mCore_Currency on mCore_Currency.iCurrencyId = cCore_PreferenceVal_{0}.iValue
                        where iCategory={1} and iFieldId ={2}", FConvert.GetYearId(iCompanyId), 4, 24);
            // This id is only tested as {4} > 0 inside the batch. For example, a missing
            // preference gives 0, so the local rate lookup is skipped and mLocalExchangeDiff is
            // written as 0.
            int iBaseCurrencyId = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, sQuery));

            // Today's date as an integer is the date argument passed to fCore_GetCurrencyRate, so
            // every rate in the batch is the one in force on the day this runs.
            int iToday = Convert.ToInt32(new Date().GetToday(m_objCalType));

            // Both branches below replace this value, so the batch run at the end is never empty.
            string sQueryRefrn = string.Empty;
            // The choice is made on the body's own year against the company's current year. It is
            // not made on the two year ids passed in.
            if (item.YearId == (FConvert.GetYearId(iCompanyId)))
            {
                

                // For a reversal ({2}=1) the whole batch is skipped and nothing is updated. For
                // each iRef on this body, the original rate and currency come from the iRefType 0
                // row, and today's rate is compared against it. Example: mAmount 100, stored rate
                // 3.65, current rate 3.67 gives mExDiff 2.0 and mBaseAmount 367. The local
                // exchange difference is only worked out when a base currency id is set ({4} > 0),
                // once for each reference on its own. The base difference is worked out
                // again for each reference. If the rate is unchanged, the reference is left as it
                // is.
                sQueryRefrn = string.Format(@"
                       
                        declare @iNewBodyId int={1} -- Receipt Body Id
                        declare @iAdjustmentiRef bigint
                        declare @iAdjustedExRate numeric(28,10)
                        declare @iAdjustedCurrency int
                        declare @CurrentExRate numeric(28,10)
                       
                        declare @iAdjustedLocalExRate numeric(28,10)
						declare @iAdjustedLocalCurrency int = 0
						declare @CurrentExRateLocal numeric(28,10) = 0
                        declare @mExDiff numeric(28,10) =0
						declare @mLocalExDiff numeric(28,10) =0
                        declare @mAmount numeric(28,10)
                        
                        if({2}=0)
                        begin
                            DECLARE db_cursor CURSOR FOR
							select iRef from tCore_Refrn_{0} with (readuncommitted) where iBodyId = @iNewBodyId
							OPEN db_cursor   
							FETCH NEXT FROM db_cursor INTO @iAdjustmentiRef   

							WHILE @@FETCH_STATUS = 0   
							BEGIN   
                                select @iAdjustedExRate =  mConversionRate from tCore_Refrn_{0} with (readuncommitted) where iRef = @iAdjustmentiRef AND iRefType = 0
                                select @iAdjustedLocalExRate =  mLocalConversionRate from tCore_Refrn_{0} with (readuncommitted) where iRef = @iAdjustmentiRef and iBodyId = @iNewBodyId --iRefType = 2
                                select @iAdjustedCurrency = iCurrencyId from tCore_Refrn_{0} with (readuncommitted) where iRef = @iAdjustmentiRef and  iRefType = 0
                                select @CurrentExRate = dbo.fCore_GetCurrencyRate({3}, @iAdjustedCurrency, {5})
                                select @mAmount = mAmount from tCore_Refrn_{0} with (readuncommitted) where iRef = @iAdjustmentiRef and iBodyId = @iNewBodyId and iRefType = 2
                                if({4} > 0)
                                begin                            
                                    select @iAdjustedLocalCurrency = iLocalCurrencyId from tCore_Refrn_{0} with (readuncommitted) where iBodyId  =  @iNewBodyId and iRef = @iAdjustmentiRef
							        select @CurrentExRateLocal =  dbo.fCore_GetCurrencyRate(@iAdjustedLocalCurrency, @iAdjustedCurrency, {5})
                                    set @mLocalExDiff = ((@CurrentExRateLocal - @iAdjustedLocalExRate) * @mAmount)
                                end                              
                                
                                if(@CurrentExRate <> @iAdjustedExRate)
                                begin
                                    set @mExDiff = ((@CurrentExRate - @iAdjustedExRate) * @mAmount)
                                    if((select iRefType from tCore_Refrn_{0} with (readuncommitted) where iBodyId = @iNewBodyId and iRef = @iAdjustmentiRef) = 2)
                                    begin
                                        update tCore_Refrn_{0} set  mBaseAmount = (mAmount * @CurrentExRate), mExchangeDiff = @mExDiff, mLocalExchangeDiff = @mLocalExDiff,  mConversionRate = @CurrentExRate 
                                        where iBodyId = @iNewBodyId and iRef = @iAdjustmentiRef
                                    end
                                    else
                                    begin
                                        select @mAmount = mAmount from tCore_Refrn_{0} with (readuncommitted) where iRef = @iAdjustmentiRef -- and iRefType in(0,1)
                                        update tCore_Refrn_{0} set mBaseAmount = (mAmount * @CurrentExRate), mLocalAmount = (mAmount * @CurrentExRateLocal), 
                                        mConversionRate = @CurrentExRate 
                                        where iBodyId = @iNewBodyId and iRef = @iAdjustmentiRef
                                    end
                                end                                  
                                
                                FETCH NEXT FROM db_cursor INTO @iAdjustmentiRef   
							END   

							CLOSE db_cursor   
							DEALLOCATE db_cursor 
                            
                        end ", FConvert.GetYearId(iCompanyId), item.BodyId, (bReversePosting) ? 1 : 0, iLocalCurrencyId, iBaseCurrencyId, iToday);

            }
            else
            {
                // In this branch, this value picks the preference table that the two currency ids
                // are read from.
                double iTransactionYearId = 0;
                if(iBasePDCTransactionYearId < iConvertedTransactionYearId)
                {
                    iTransactionYearId = iBasePDCTransactionYearId;
                    
                }
                else
                {
                    iTransactionYearId = iBasePDCTransactionYearId;
                }

                sQuery = string.Format(@"
                        select iValue from cCore_PreferenceVal_{0} inner join mCore_Currency on mCore_Currency.iCurrencyId = cCore_PreferenceVal_{0}.iValue
                        where iCategory={1} and iFieldId ={2}", iTransactionYearId, 4, 10);
                 // This overwrites the current-year value read earlier, so {3} in the cross-year
                 // batch uses the currency from the chosen year's preferences.
                 iLocalCurrencyId = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, sQuery));

                 sQuery = string.Format(@"
                        select iValue from cCore_PreferenceVal_{0} inner join mCore_Currency on mCore_Currency.iCurrencyId = cCore_PreferenceVal_{0}.iValue
                        where iCategory={1} and iFieldId ={2}", iTransactionYearId, 4, 24);
                 // As in the same-year branch, a result of 0 disables the local-currency part of
                 // the batch, and @CurrentExRateLocal stays at its declared 0.
                 iBaseCurrencyId = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, sQuery));

                 // Here the original rates come from the PDC year's iRefType 0 rows ({5}), while
                 // the amounts and currencies come from the converted year's iRefType 2 rows
                 // ({0}). The differences are worked out for each reference, and that reference's
                 // row on the body is updated inside the loop with its own rates.
                 sQueryRefrn = string.Format(@"
                       
                        
                        declare @iNewBodyId int={1} -- Receipt Body Id
                        declare @iReceiptiRef bigint
                        declare @iReceiptExRate numeric(28,10)
                        declare @iPDCCurrency int
                        declare @CurrentExRate numeric(28,10)
                        declare @iReceiptLocalExRate numeric(28,10)
						declare @iPDCLocalCurrency int = 0
						declare @CurrentExRateLocal numeric(28,10) = 0
                        declare @mExDiff numeric(28,10) =0
						declare @mLocalExDiff numeric(28,10) =0
                        declare @mAmount numeric(28,10)
                        if ({2}=0)
                        begin
                            DECLARE db_cursor CURSOR FOR
							select iRef from tCore_Refrn_{0} with (readuncommitted) where iBodyId = @iNewBodyId
							OPEN db_cursor   
							FETCH NEXT FROM db_cursor INTO @iReceiptiRef   

							WHILE @@FETCH_STATUS = 0   
							BEGIN   
                                --select @iReceiptiRef = (select iRef from tCore_Refrn_{0} with (readuncommitted) where iBodyId = @iNewBodyId)
                                select @iReceiptExRate = (select mConversionRate from tCore_Refrn_{5} with (readuncommitted) where iRef = @iReceiptiRef and iRefType=0)
                                select @iReceiptLocalExRate = (select mLocalConversionRate from tCore_Refrn_{5} with (readuncommitted) where iRef = @iReceiptiRef and iRefType=0)
                                select @iPDCCurrency = (select iCurrencyId from tCore_Refrn_{0} with (readuncommitted) where iBodyId  =  @iNewBodyId and iRefType = 2 and iRef = @iReceiptiRef)
                                select @CurrentExRate = (select dbo.fCore_GetCurrencyRate({3}, @iPDCCurrency, {6}))
                                select @mAmount = mAmount from tCore_Refrn_{0} with (readuncommitted) where iBodyId  =  @iNewBodyId and iRef = @iReceiptiRef
                                if({4} > 0)
                                begin
                                    select @iPDCLocalCurrency = iLocalCurrencyId from tCore_Refrn_{0} with (readuncommitted) where iBodyId  =  @iNewBodyId and iRefType = 2 and iRef = @iReceiptiRef
							        select @CurrentExRateLocal = (select dbo.fCore_GetCurrencyRate(@iPDCLocalCurrency, @iPDCCurrency, {6}))
                                    set @mLocalExDiff = ((@CurrentExRateLocal - @iReceiptLocalExRate) * @mAmount)
                                end  
                                set @mExDiff = ((@CurrentExRate - @iReceiptExRate) * @mAmount)
                                update tCore_Refrn_{0} set mBaseAmount = (mAmount * @CurrentExRate), mExchangeDiff = @mExDiff, 
                                mLocalExchangeDiff = @mLocalExDiff,
                                mLocalAmount = (mAmount * @CurrentExRateLocal) where iBodyId = @iNewBodyId and iRef = @iReceiptiRef
                            FETCH NEXT FROM db_cursor INTO @iReceiptiRef   
							END   

							CLOSE db_cursor   
							DEALLOCATE db_cursor 
                        End ", iConvertedTransactionYearId, item.BodyId, (bReversePosting) ? 1 : 0, iLocalCurrencyId, iBaseCurrencyId, iBasePDCTransactionYearId, iToday);
                        
            }
            // The batch joins objDbTransaction, so its updates commit or roll back with the
            // caller's other work. The same-year batch skips a reference whose rate is unchanged,
            // while the cross-year batch rewrites every reference. A reverse posting sends the
            // batch but changes no rows.
            m_objDB.ExecuteNonQuery(objDbTransaction, CommandType.Text, sQueryRefrn);

        }

        #endregion
    }
}

/*
 * These members of the DayInDayOut partial class support end-of-day processing for point-of-sale
 * outlets. They read outlet field setup, advance an outlet's serial number, read the
 * local-currency preference, list currency denominations and load consolidated posting voucher
 * settings. They share the m_Db field: several methods point it at the company's database
 * themselves, while PostingType and GetConsolidatedPostingDetails use whatever database it last
 * held. Failures are written to EODLog.txt or reported through a ref message, and the caller gets
 * null or false.
 */
using System;
using System.Collections.Generic;
using Focus.CoreTransaction.DataStructs;
using Focus.Common.BL;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using System.Data.Common;
using Focus.Transactions.BL;
using Focus.Common.DataStructs;
using Focus.RD.DataStructs;
using Focus.DatabaseFactory;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.Masters.DataStructs;
using Focus.CoreMasters.BL;
using Focus.TranSettings.BL;

namespace Focus.CoreTransaction.BL
{
    public partial class DayInDayOut: IDayInDayOut
    {
        #region  Get coloumn names added in sftware

       /// <summary>
       /// Builds a column list from the outlet master's configured fields and opens a query for
       /// them, but every path returns null. On the normal path iErrorNo ends as -1 and
       /// strErrorMessage holds the comma-joined field names. If an exception arises before the
       /// second reader opens, iErrorNo stays 0.
       /// </summary>
       public string[] GetSalesNetAmtWithoutGST(int iUserId, int iLocationId, int iOutletId, int iCounterId,
            int iCompanyId, ref string strErrorMessage, ref int iErrorNo)
        {
            iErrorNo = 0;
            string[] arrStr = new string[8];
            List<string> sFields = new List<string>(); 
            int iSerialNoIndex = -1;
            int iDateFormatIndex = -1;
            

            m_Db = DatabaseWrapper.GetDatabase(iCompanyId);
         
            try
            {


                // Keeps only non-internal fields whose names are among the eight listed. Ordering
                // by iFieldOrder fixes the column order of the second query. The format argument
                // has no placeholder in this text.
                string sql=String.Format(@"
                                        Select   cCore_MasterFields.sFieldName  
                                        From     vmuCore_MasterFields with (readUncommitted) join 
                                                 cCore_MasterFields with (readUncommitted) on cCore_MasterFields.iFieldId=vmuCore_MasterFields.iFieldId  
                                        Where    iMasterId =1100 and cCore_MasterFields.bInternalStdField=0 and 
                                                 cCore_MasterFields.sFieldName in ('sMallCode','sAssetId','sTenantCode','sTillNo','sMachineCode','iSerialNo','sDateFormat','FileExtn')
                                        Order By cCore_MasterFields.iFieldOrder", iOutletId);

                IDataReader drFieldNames = m_Db.ExecuteReader(CommandType.Text, sql);

                while (drFieldNames.Read())
                {
                    sFields.Add(drFieldNames["sFieldName"].ToString());
                }
                drFieldNames.Close();
                drFieldNames.Dispose();

                // IndexOf gives -1 when a field is not configured for the outlet.
                iSerialNoIndex = sFields.IndexOf("iSerialNo");
                iDateFormatIndex = sFields.IndexOf("sDateFormat");

                sql = string.Empty;
                // Placeholder {1} takes the joined field names as the select list, and {0} takes
                // the outlet id. If no fields matched, the select list is empty, the statement
                // fails, and the catch block handles it.
                sql = string.Format(@"select {1} from vmPos_Outlet with (readUncommitted) where iOutletType=6 and iMasterId={0}", iOutletId, string.Join(",", sFields.ToArray()));

                IDataReader drOutletValues = m_Db.ExecuteReader(CommandType.Text, sql);

                iErrorNo = -1;
                strErrorMessage = string.Join(",", sFields.ToArray()) ?? "";
                drOutletValues.Close();


                return null;

             }
             catch (Exception ex)
             {
                 // The log line records the time, the message and the method name, matching the
                 // other EOD methods.
                 FConvert.LogFile("EODLog.txt", string.Format("EOD-Log:\t{0}\t ERROR:{1}\t BLMethod:{2},",
                                                                     DateTime.Now,
                                                                     ex.Message,
                                                                     "GetSalesNetAmtWithoutGST"));

                 strErrorMessage = ex.Message.ToString();

                 return null;
             }

          }
        #endregion

        #region Update Output serial No
        /// <summary>
        /// Stores the incoming serial number plus one. For example, a serial of 41 is written as
        /// 42.
        /// </summary>
        private bool UpdateOutletSerialNo(int iSerialNo, int iOutletId, int iCompanyId, ref string strErrorMsg)
        {
         
            m_Db = DatabaseWrapper.GetDatabase(iCompanyId);
            iSerialNo = iSerialNo + 1;
            
            DbConnection conn = m_Db.CreateConnection();


            try
            {
                conn.Open();

                // Both statements run as one batch. The first saves the new serial and the second
                // stamps the outlet's modified date using the database's own date functions.
                string sSql = string.Format(
                   @"update muPos_Outlet set iSerialNo={1} where iMasterId={0}
                update mPos_Outlet set iModifiedDate=dbo.fCore_DateTimeToInt(dbo.fCore_GetDate()) where iMasterId={0}",iOutletId,iSerialNo);
                // The statement runs through m_Db rather than through conn. ExecuteNonQuery
                // returns the affected row count, so an outlet id that matches nothing gives 0,
                // which still counts as success.
                int iResult = Convert.ToInt32(m_Db.ExecuteNonQuery(CommandType.Text, sSql));

                conn.Close();

                if (iResult > -1) { return true; }
                else { return false; }
             }

            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                FConvert.LogFile("EODLog.txt", string.Format("EOD-Log:\t{0}\t ERROR:{1}\t BLMethod:{2},",
                                                    DateTime.Now, ex.Message, "UpdateOutletSerialNo"));
                return false;
            }
            finally
            {
                // Closes the connection if an exception struck between Open and the normal Close.
                if (conn != null && conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }
        #endregion 
        #region EnableLocalCurrency

        /// <summary>
        /// Reads the local-currency notation flag from the preference table for the company's
        /// current year.
        /// </summary>
        private bool EnableLocalCurrency(int iCompanyId)
        {
            try
            {
                m_Db = DatabaseWrapper.GetDatabase(iCompanyId);
                string strSql = string.Format("select iValue from cCore_PreferenceVal_{0} with (readUncommitted) where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.MISCELLENOUS), Convert.ToInt32(Miscelleneous.LocalCurrencyNotation));
                // ExecuteScalar yields null when no row matches, and Convert.ToBoolean(null) is
                // false. Any non-zero numeric value gives true.
                return Convert.ToBoolean(m_Db.ExecuteScalar(CommandType.Text, strSql));
            }
            catch (Exception Ex)
            {
                // Any error, such as a missing year table, is swallowed and treated as "not
                // enabled".
                Ex.ToString();
                return false;
            }

                
        }
        #endregion 
        #region Get denominal details by currency

        /// <summary>
        /// Returns the currency's denominations numbered 1, 2, 3 in the order the reader yields
        /// them; the query has no ORDER BY. An unknown currency gives an empty list. An error gives
        /// null with the full exception text in strErrorMsg.
        /// </summary>
        public List<DenominationStruct> GetDenominalDetByCurrency(int iCurrencyId, int iCompnayId, 
            ref string strErrorMsg)
        {
            List<DenominationStruct> loDenominationList = new List<DenominationStruct>();
            DenominationStruct loDenominationDetail;
            int i = 1;
            string strSql = string.Empty;

            try
            {

                strSql = @" SELECT [iDenominationId] ,[iCurrencyId] , [sDenominationCode] 
                        ,[fDenominationValue] FROM [dbo].[mCore_DenominationDetails] 
                        WHERE [iCurrencyId] = " + iCurrencyId;
                
                m_Db = DatabaseWrapper.GetDatabase(iCompnayId);
                IDataReader dr = m_Db.ExecuteReader(
                    CommandType.Text, strSql);

                while (dr.Read())
                {
                    loDenominationDetail = new DenominationStruct();
                    loDenominationDetail.SNo = i;
                    loDenominationDetail.DenominationId = Convert.ToInt32(dr["iDenominationId"].ToString());
                    loDenominationDetail.CurrencyId = Convert.ToInt32(dr["iCurrencyId"].ToString());
                    loDenominationDetail.DCode = dr["sDenominationCode"].ToString();
                    loDenominationDetail.DenominationValue = Convert.ToDecimal(dr["fDenominationValue"].ToString());
                    
                    loDenominationList.Add(loDenominationDetail);
                    i = i + 1;
                }
                
                dr.Close();
                dr.Dispose();

                return loDenominationList;
            }
            catch (Exception Ex)
            {
                strErrorMsg = Ex.ToString();
                return null;
            }
            finally
            {
                // The return value has already been evaluated when finally runs, so clearing these
                // locals does not affect the list the caller receives.
                loDenominationList = null;
                strSql = null;
                loDenominationDetail = null;
            }
        }
        #endregion 
        #region Consolidated Posting Changes..
       /// <summary>
       /// Returns true only when the counter's outlet is set to posting type 1, which is the value
       /// the consolidated posting path checks for. It uses m_Db as last assigned, so an earlier
       /// call must have pointed it at this company.
       /// </summary>
       private bool PostingType(int iCompanyId, int iCounterId)
        {
            try
            {
                // The query finds the marker 'TYOFPO$P#' in the outlet's general settings string
                // and reads the single character 9 positions after the marker's start, just past
                // the marker. For example, "...TYOFPO$P#1~..." yields 1. A missing marker selects
                // 0.
                string strSQL = String.Format(
                    @" Declare @string nvarchar(max) = '', @index1 int, @index2 int, @value nvarchar(10), @iTypeOfPosting int;
                                                         Select  @string = sSetting from mPos_OutletPreferences_{0} 
                                                         Where sPrefType = 'GNRL' and 
                                                               iOutletId = (select iOutlet   from vmPos_Counter where iTreeId=0 and iMasterId= {1})
                                                         Select @index1 = PATINDEX('%TYOFPO$P#%', @string)
                                                         if @index1 > 0
                                                            Begin
                                                                Select @index2 =  charindex('~', @string, @index1 + 9)
                                                                select @value = SUBSTRING(@string, @index1 + 9, 1) 
                                                                Set @iTypeOfPosting = Cast(@value as int)
                                                                select @iTypeOfPosting
                                                            End
                                                        Else
                                                            Begin
                                                                Select 0
                                                            End
                                                            ",
                    FConvert.GetYearId(iCompanyId), iCounterId);
                // A non-digit after the marker makes the cast fail, and the catch block then
                // returns false.
                int iPostingType = Convert.ToInt32(m_Db.ExecuteScalar(CommandType.Text, strSQL));
                if (iPostingType == 1) { return true; } else { return false; }
            }
            catch(Exception ex)
            {
                FConvert.LogFile("EODLog.txt", string.Format("EOD-Log:\t{0}\t ERROR:{1}\t BLMethod:{2},",
                                                                       DateTime.Now,
                                                                       ex.Message,
                                                                       "PostingType-Consolidated Posting"));
                
                return false;
            }
        }
       #endregion
        #region Post Consolidated Posted Data

       /// <summary>
       /// Returns false only when the voucher settings could not be loaded. Otherwise it returns
       /// true once EODConsolidatedPosting has been called for the transaction range.
       /// </summary>
       public bool PostConsolidateData(int iCompanyId, long iFromTransId, long iToTransId, int iUserId)
        {
           int iYearId=FConvert.GetYearId(iCompanyId);
            List<ConsolidatedPostingVType> loTypes=GetConsolidatedPostingDetails(iYearId);
            // A null list means no consolidated settings could be read, so posting is skipped and
            // the method returns false.
            if(loTypes==null)
                return false;
            EODConsolidatedPosting(loTypes, iCompanyId,iFromTransId,iToTransId,iUserId);
            return true;
         }

       /// <summary>
       /// Maps each row of the year's voucher-type function to a ConsolidatedPostingVType, then
       /// appends voucher types 19 and 20. The returned list therefore has two more entries than
       /// the function's rows.
       /// </summary>
       private List<ConsolidatedPostingVType> GetConsolidatedPostingDetails(int iYearId)
        {
           try
           {
               string strSql = string.Format
                ("select * from fPos_PosPreferenceVoucherType_{0}();", iYearId);
               IDataReader dr = m_Db.ExecuteReader(CommandType.Text, strSql);
               List<ConsolidatedPostingVType> loTypes = new List<ConsolidatedPostingVType>();
               while(dr.Read())
               {
                   ConsolidatedPostingVType loType=new ConsolidatedPostingVType();
                   loType.VoucherType = Convert.ToInt32(dr["iVoucherType"]);
                   // The raw reader value is cast straight to the enum. This needs the column's
                   // boxed type to match the enum's underlying type, or an InvalidCastException
                   // reaches the catch block.
                   loType.PostVoucherType = (PosPrefVType)dr["iPosVoucherId"];
                   loType.ConsVoucherType =Convert.ToInt32(dr["iConsolidatedVooucherId"]);
                   loTypes.Add(loType);
               }

               dr.Close();

               // Types 19 and 20 copy their posting and consolidated voucher ids from the first
               // row. If the function returned no rows, loTypes[0] throws, the error is logged,
               // and null is returned, so PostConsolidateData returns false.
               loTypes.Add(new ConsolidatedPostingVType()
               {
                   VoucherType = 19,
                   PostVoucherType = loTypes[0].PostVoucherType,
                   ConsVoucherType = loTypes[0].ConsVoucherType
               });

               loTypes.Add(new ConsolidatedPostingVType()
               {
                   VoucherType = 20,
                   PostVoucherType = loTypes[0].PostVoucherType,
                   ConsVoucherType = loTypes[0].ConsVoucherType
               });
                return loTypes;
           }
           catch (Exception ex)
           { 
             FConvert.LogFile("EODLog.txt", string.Format("EOD-Log:\t{0}\t ERROR:{1}\t BLMethod:{2},",
                                                                    DateTime.Now,
                                                                    ex.Message,
                                                                    "GetConsolidatedPostingDetails"));
             return null;
           }
        }

       #endregion
    }
}

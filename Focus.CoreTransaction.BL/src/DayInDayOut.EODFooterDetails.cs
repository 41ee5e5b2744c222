/*
 * Totals the footer-screen values of a POS counter's transactions, one total per footer field, for
 * an end-of-day summary. A single SQL batch finds the counter's template and that template's
 * footer fields for the voucher type. For each field it sums the mapped value column over the
 * qualifying transactions of the current year's tables. The reader then turns each result row into
 * an EODFooterDetails entry, and errors are logged and turned into a null result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using Focus.DatabaseFactory;
using System.Xml.Serialization;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.RD.DataStructs;

using Focus.Common;
using Focus.Transactions.DataStructs;

using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;

using Focus.CoreTransaction.DataStructs;
using Focus.Common.DataStructs;

using Focus.Transactions.BL;
namespace Focus.CoreTransaction.BL
{
    public partial class DayInDayOut : IDayInDayOut
    {

        /// <summary>
        /// Returns the footer totals for the given counter, voucher type and location, counting
        /// only transactions with an id above iOpeningTransId; on any exception it returns null
        /// instead of an empty array.
        /// </summary>
        private EODFooterDetails[] GetFooterDetails(int iOutletId, int iCounterId, int iVoucherType, long iOpeningTransId, int iLocationId, int iCompanyId)
        {
            // Points the shared m_Db field at the company's database; the command and reader below
            // are built from it, so this must happen first.
            m_Db = DatabaseWrapper.GetDatabase(iCompanyId);

            OtherEODDetails oOtherData = new OtherEODDetails();

            using (DbConnection con = m_Db.CreateConnection())
            {
                List<EODFooterDetails> FooterList = new List<EODFooterDetails>();
                // Declared outside the try block so the catch block can write the query text to
                // the log.
                string strQuery = "";

                try
                {
                    con.Open();

                    // The cursor walks the template's body-panel rows with iType 2, and each row's
                    // iColMap picks the footer column to sum, so iColMap 3 sums mVal3. Table names
                    // get the company's year id as a suffix. The location is the upper 32 bits of
                    // iTransactionId: masking and dividing by 2^32 turns 0x0000000300000005 into
                    // 3. Joining only data rows with iSerialNo 0 keeps a header's footer value
                    // from being repeated for each of its other data rows. Suspended, cancelled
                    // and non-stock-updating vouchers are excluded.
                    strQuery = $@" Declare @iCounterId Int = 0, @TEMPLATEID INT = 0, @Query NVARCHAR(max) = '', @FooterVal DECIMAL(18,7)
                                                    Set @iCounterId = {iCounterId}

                                                    SELECT @TEMPLATEID = iTemplate FROM muPos_Counter WHERE iMasterId = @iCounterId

                                                    DECLARE @FooterTable TABLE(sName NVARCHAR(50), dValue DECIMAL(18, 7))

                                                    DECLARE @MyCursor CURSOR;
                                                    DECLARE @sFieldName NVARCHAR(50), @iColMap INT
                                                    BEGIN
	                                                    SET @MyCursor = CURSOR FOR
	                                                    SELECT sName, iColMap FROM cPos_BodyPanel 
	                                                    WHERE iTemplateId = @TEMPLATEID AND iVoucherType = {iVoucherType} AND iType = 2

	                                                    OPEN @MyCursor   
	                                                    FETCH NEXT FROM @MyCursor INTO @sFieldName, @iColMap   

	                                                    WHILE @@FETCH_STATUS = 0   
	                                                    BEGIN
		                                                    SET @Query = 'SELECT @FooterVal = sum(isnull(mVal' + CAST(@iColMap AS VARCHAR(5)) + ',0)) From tCore_IndtaFooterScreenData_{FConvert.GetYearId(iCompanyId)} A Join 
													                             tCore_Header_{FConvert.GetYearId(iCompanyId)} H  On H.iHeaderId = A.iHeaderId Join  
			                                                                     tCore_Data_{FConvert.GetYearId(iCompanyId)} D  On D.iHeaderId  = H.iHeaderId AND iSerialNo =0  Join 
                                                                                 tCore_Data_Tags_{FConvert.GetYearId(iCompanyId)} Tag  On Tag.iBodyId = D.iBodyId 
                                                                          Where  iTransactionId > {iOpeningTransId} and cast((iTransactionId&0xffffffff00000000)/4294967296 as int) = {iLocationId} and 
                                                                                 Tag.iTag1101 = {iCounterId} and bUpdateFA = 1 and H.iVoucherType = {iVoucherType} AND H.bSuspended = 0 and H.bCancelled = 0 and H.bUpdateStocks = 1 '
		                                                    EXEC sp_executesql @Query, N'@FooterVal decimal(18,7) OUTPUT', @FooterVal = @FooterVal output;
	   
		                                                    INSERT INTO @FooterTable VALUES(@sFieldName, @FooterVal)
		                                                    FETCH NEXT FROM @MyCursor INTO @sFieldName, @iColMap      
	                                                    END   

	                                                    CLOSE @MyCursor   
	                                                    DEALLOCATE @MyCursor
                                                    END

                                                    SELECT * FROM @FooterTable
                                                    ";

                    DbCommand DbCmd = m_Db.GetSqlStringCommand(strQuery);
                    // A timeout of 0 lets the batch run without a time limit, because the cursor
                    // runs one dynamic query per footer field.
                    DbCmd.CommandTimeout = 0;
                    DbCmd.CommandType = CommandType.Text;

                    IDataReader rdr = m_Db.ExecuteReader(DbCmd);

                    while (rdr.Read())
                    {
                        EODFooterDetails oFooterData = new EODFooterDetails();
                        oFooterData.FooterFieldName = Convert.ToString(rdr[0]);
                        // SUM over no matching rows yields NULL, so a field with no transactions
                        // comes back as 0 rather than failing the conversion.
                        oFooterData.Amount = (rdr[1] == DBNull.Value) ? 0 : Convert.ToDecimal(rdr[1]);

                        FooterList.Add(oFooterData);
                    }

                    rdr.Close();

                    // Holds one entry per footer field, in the order the cursor returned them.
                    return FooterList.ToArray();
                }
                catch (Exception ex)
                {
                    // The log line records the time, the exception message and the full query, so
                    // a failing batch can be rerun by hand.
                    FConvert.LogFile("EODLog.txt", $@"EOD-Log:{"\t"}{DateTime.Now}{"\t"} ERROR:{ex.Message}{"\t"} Index:{ex.Message.ToString()} Qury:{strQuery},");
                    return null;
                }
                finally
                {
                    // Closes the connection if it was opened, whether the read succeeded or
                    // failed.
                    if (con != null && con.State == ConnectionState.Open)
                    {
                        con.Close();
                    }
                }
            }
        }
    }
}

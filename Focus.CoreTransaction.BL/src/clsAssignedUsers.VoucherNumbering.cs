/*
 * Works out identifiers for voucher allocation. One method asks the database to pack a voucher
 * type and its linked voucher type into a single 64-bit link id. The other builds the next group
 * pick number by adding one to the number at the end of the newest allocation record whose status
 * is not 4 or 5. Neither method throws: on failure they return -1, or an empty string with the
 * message passed back through the ref parameter.
 */
using System;
using System.Data;
using System.Transactions;
using Microsoft.Practices.EnterpriseLibrary.Data;

using Focus.Common;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.Masters.DataStructs;
using Focus.DatabaseFactory;
using Focus.Common.BL;
using Focus.TranSettings.DataStructs;
using Focus.CoreMasters.DataStructs;
using Focus.CoreMasters.BL;
using System.Linq;
using Focus.Transactions.BL;
using Focus.Printing;

namespace Focus.CoreTransaction.BL
{
    public partial class clsAssignedUsers :iAllocatedUsers
    {
        private long GetLinkIdForVoucherType(int iCurrentVoucherType)
        {
            try
            {
                // The link id puts the voucher type in the high 16 bits and the linked type in the
                // low bits, so type 3 linked to 5 gives 3*65536|5 = 196613. The listed types use
                // fixed partners; any other type takes the first LinkVoucherId found for it in
                // vmCore_links_0.
                string sQry = string.Format(@"
                Declare @iVoucherType int={0}
                Declare @LinkVoucherid int=(select top 1 LinkVoucherId from vmCore_links_0 where BaseVoucherId=@iVoucherType)--Getting link voucher type
                select CASE @iVoucherType 
                  WHEN 11008 THEN (select 11008 * power(2,16) | 11264)--11008--11264--pick list
                  WHEN 9472 THEN (select 9472 * power(2,16) | 9728)--9472--9728--putway
                  WHEN 9984 THEN (select 9984 * power(2,16) | 10240)--9984--10240--Move
                  WHEN 9985 THEN (select 9985 * power(2,16) | 5376)--9985--5376--Disposal Request
                  WHEN 10496 THEN (select 10496 * power(2,16) | 10752)--10496--10752--Replnishment
                  WHEN 11520 THEN (select 11520 * power(2,16) | 11776)--11520--11776--Dispatch
                  WHEN 12032 THEN (select 12032 * power(2,16) | 12288)--12032--12288--Sales return note
                  WHEN 8960 THEN (select 8960 * power(2,16) | 9216)--8960--9216--ASN--RTS
                  ELSE  --(select 11008 * power(2,16) | 11264)
                        (select @iVoucherType * power(2,16) | @LinkVoucherid)--Getting Link id				  
                END as LinkId " , iCurrentVoucherType );
                return Convert.ToInt64(objDB.ExecuteScalar(CommandType.Text,sQry));
            }
            catch (Exception)
            {
                // Any failure to build or run the query gives -1 rather than an exception.
                return -1;
            }
        }

        public string GetNextVoucherNo(int iCompanyId, ref string strErrorMsg, string TableName, string sColumnName)
        {
            try
            {
                string strGroupPickId = string.Empty;
                Database objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                using (objDB.CreateConnection())
                {
                    // The allocation table is split by year, so its name ends in the company's
                    // current year id.
                    System.Data.Common.DbCommand sqlDbCmd = objDB.GetSqlStringCommand(string.Format(" select top 1 ISNULL(sGroupPickId,'') sGroupPickId  from tCore_AllocateUser_{0} where iStatus not in (4,5) order by iCreatedDate desc  ",FConvert.GetYearId(iCompanyId)));
                    System.Data.IDataReader drGroupPickId = objDB.ExecuteReader(sqlDbCmd);
                    // With top 1 there is at most one row; if there is none, the pick id stays
                    // empty.
                    while (drGroupPickId.Read())
                    {
                        strGroupPickId = Convert.ToString(drGroupPickId["sGroupPickId"]);
                    }
                    drGroupPickId.Close(); drGroupPickId.Dispose();
                }
                int iAutoCaseNo = 0;
                string strCaseNo = string.Empty; int iCount = 0;
                // Counts the run of digits at the end, stopping at the first character that is not
                // a digit.
                for (int i = strGroupPickId.Length - 1; i >= 0; --i)
                {
                    if (!Char.IsDigit(strGroupPickId[i]))
                    {
                        break;
                    }
                    iCount += 1;
                }
                strCaseNo = strGroupPickId.Substring((strGroupPickId.Length) - iCount);
                string chars = string.Empty;
                chars = strGroupPickId.Substring(0, strGroupPickId.Length - iCount);
       
                // An id of "GP009" splits into "GP" and 9 and gives "GP10", so leading zeros are
                // dropped. An empty id gives "1". A tail too long for an int throws, and the catch
                // below handles it.
                iAutoCaseNo = Convert.ToInt32(strCaseNo != string.Empty ? strCaseNo : "0");
                return Convert.ToString(chars + (iAutoCaseNo + 1));
            }
            catch (Exception Ex)
            {
                strErrorMsg = Ex.Message.ToString();
                return string.Empty;
            }
        }
    }
}

/*
 * Reads the numbers and names of two fixed voucher types from a company's database and hands them
 * back through ref parameters. GetPDCDocNames gets a Database for the company, opens a connection
 * held in instance fields, reads cCore_Vouchers rows into PDCConversionDetails objects and closes
 * the connection in its finally block. Failures come back as an error code and message instead of
 * an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using System.Data;
using System.Data.SqlClient;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.DatabaseFactory;

namespace Focus.CreditManagement.BL
{
   public class PDCToVoucherConversion:IPDCToVoucherConversion
    {
        /// <summary>
        /// Set on each call and reset to null in the finally block, so it does not outlive a call.
        /// </summary>
        Database m_objDB;
        /// <summary>
        /// Closed but not cleared in the finally block of GetPDCDocNames.
        /// </summary>
        DbConnection m_Connection ;

        #region GetPDCDocNames
        /// <summary>
        /// function to return docnames
        /// </summary>
        /// <param name="iCompanyId">int</param>
        /// <param name="arrPDCConversionDet">PDCConversionDetails[]</param>
        /// <param name="iErrorNo">int</param>
        /// <param name="strErrorMsg">string </param>
        public void GetPDCDocNames(int iCompanyId, ref PDCConversionDetails[] arrPDCConversionDet, ref int iErrorNo,
            ref string strErrorMsg)
        {
            IDataReader objDR;
            List<PDCConversionDetails> arrPDC=new List<PDCConversionDetails>();
            // On success, iErrorNo and strErrorMsg keep the values the caller passed in, because
            // only the catch block writes them.
            try
                {
                    m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                    m_Connection = m_objDB.CreateConnection();
                    m_Connection.Open();
                    string strQuery = "";

                    // The query has no ORDER BY, so the array's order is whatever order the
                    // database returns.
                    strQuery = string.Format(@"SELECT iVoucherType, sName FROM cCore_Vouchers 
                                WHERE cCore_Vouchers.iVoucherType IN (5888,7168);");
                    objDR = m_objDB.ExecuteReader(CommandType.Text, strQuery);
                    // Each matching row adds one entry, and no matches give an empty array rather
                    // than null.
                    while(objDR.Read())
                    {
                        PDCConversionDetails objpdc=new PDCConversionDetails();
                        objpdc.PDCDocNo =Convert.ToInt32(objDR["iVoucherType"]);
                        objpdc.PDCDocName = Convert.ToString(objDR["sName"]);
                        arrPDC.Add(objpdc);
                    }
                objDR.Dispose();
                arrPDCConversionDet = arrPDC.ToArray();
                    return;

                }
             catch (Exception ex)
                {
                    // The catch block sets -1 together with a null array, so callers should check
                    // iErrorNo before using arrPDCConversionDet.
                    iErrorNo = -1;
                    strErrorMsg = ex.Message;
                    arrPDCConversionDet = null;
                    return;
                }
                finally
                {
                    // Runs after either return, so the connection is closed whether the query
                    // succeeded or threw.
                    if (m_Connection != null)
                        m_Connection.Close();
                    m_objDB = null;

                }
            }

        }
        #endregion

    }

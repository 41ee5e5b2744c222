/*
 * Lists voided, not-yet-checked POS lines for one voucher type and date range, and marks chosen
 * lines as checked. The two methods work as a pair: lines come from the year's transaction tables
 * with bChecked=0, and the update sets bChecked=1 so those lines drop out of later lists. Both
 * resolve the company's year id through FConvert to pick year-specific tables. When
 * FConvert.ContainsLog() is true, both write the query or exception message to the
 * "VoidAdjustment" log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Focus.Common.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using System.Data.Common;
using Focus.CoreTransaction.DataStructs;
namespace Focus.CoreTransaction.BL
{
    public class POSVoidAdjustments
    {
        /// <summary>
        /// {0} is the year id and {1} the voucher type, which together pick the per-type tables.
        /// For example, voucher type 10 in year 2 reads tCore_HeaderData10_2 and tCore_Data10_2.
        /// iDate must fall within [iFromDate, iToDate], both ends included. All joins are inner
        /// joins, so a line without an employee tag, employee record or void remark is not
        /// returned.
        /// </summary>
        public List<VoidAdjustment> GetVoidAdjustmentItems(int iVoucherTypeId,int iFromDate,int iToDate, ref string strErrorMsg, int iCompnayId)
        {
            string strSQL = string.Empty;

            strSQL = string.Format(@"select sVoucherNo,tCore_Data_{0}.iTransactionId as TransactionId,mCore_Product.sCode as ProductCode,mCore_Product.sName as ProductName,mCore_Units.sCode as UnitCode,mCore_Units.sName as UnitName,
	            tCore_Indta_{0}.fQuantity as Qty,tCore_Indta_{0}.mRate as Rate,tCore_Indta_{0}.mGross as Gross ,mPos_VoidRemarks.sName  sVoidRemarks,
                IsNull(vmPay_Employee.sName,'') Employee ,IsNull(vmPay_Employee.iEmployeeAccount,0) iEmployeeAccount,IsNull(vmPay_Employee.iEmployeeAccountName,'') EmployeeAccountName
                from tCore_Header_{0}
                Inner Join tCore_HeaderData{1}_{0} on tCore_HeaderData{1}_{0}.iHeaderId = tCore_Header_{0}.iHeaderId
                Inner Join tCore_Data_{0} on tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId
                Inner Join tCore_Indta_{0} On tCore_Indta_{0}.iBodyId = tCore_Data_{0}.iBodyId 
                Inner Join mCore_Product On mCore_Product.iMasterId=tCore_Indta_{0}.iProduct
                Inner Join mCore_Units on mCore_Units.iMasterId=tCore_Indta_{0}.iUnit
                Inner Join (select iBodyId,iTag800  from tCore_Data_Tags_{0}   ) EmployeeTag on EmployeeTag.iBodyId = tCore_Data_{0}.iBodyId
                Inner Join vmPay_Employee on vmPay_Employee.iMasterId=EmployeeTag.iTag800
                inner join tCore_Data{1}_{0} on tCore_Data{1}_{0}.iBodyId =tCore_Data_{0}.iBodyId 
                inner join mPos_VoidRemarks on tCore_Data{1}_{0}.iVoidRemarks =mPos_VoidRemarks.iMasterId
                Where iDate between  {2} and {3}  and iVoucherType={1} 
                and bVoid=1  and bChecked=0 and tCore_HeaderData{1}_{0}.iStatus in (2,3) ", FConvert.GetYearId(iCompnayId),iVoucherTypeId,iFromDate,iToDate);
            if (FConvert.ContainsLog())
            {
                FConvert.LogFile("VoidAdjustment", string.Format("Query:-{0}", strSQL));
            }
            List<VoidAdjustment> lstVoidAdjustment = new List<VoidAdjustment>();
            VoidAdjustment objVA = null;
            try
            {
                using (IDataReader dr = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompnayId, -1, false).ExecuteReader(CommandType.Text, strSQL))
                {
                    while (dr.Read())
                    {
                       objVA = new VoidAdjustment();
                       objVA.DocumentNo  = Convert.ToString(dr["sVoucherNo"]);
                       objVA.Product = Convert.ToString(dr["ProductCode"]);
                       objVA.ProductName = Convert.ToString(dr["ProductName"]);
                       objVA.TrnsactionId= Convert.ToInt64(dr["TransactionId"]);
                       objVA.Unit = Convert.ToString(dr["UnitCode"]);
                       objVA.UnitName = Convert.ToString(dr["UnitName"]);
                       // The stored quantity may carry a sign; the absolute value is shown, so -2
                       // becomes 2.
                       objVA.Quantity = Math.Abs(Convert.ToDecimal(dr["Qty"]));
                       objVA.Rate = Convert.ToDecimal(dr["Rate"]);
                       objVA.Gross = Convert.ToDecimal(dr["Gross"]);
                       objVA.VoidRemarks = Convert.ToString(dr["sVoidRemarks"]);
                       objVA.Employee = Convert.ToString(dr["Employee"]);
                       // The query maps a missing employee account to 0 through IsNull.
                       objVA.EmpAccountId = Convert.ToInt32(dr["iEmployeeAccount"]);
                       lstVoidAdjustment.Add(objVA);



                    }
                }
            }
            catch (Exception exc)
            {
                strErrorMsg = exc.Message;
                if (FConvert.ContainsLog())
                {
                    FConvert.LogFile("VoidAdjustment", string.Format("MethodName:{1} Exception:-{0}", exc.Message, "GetVoidAdjustmentItems"));
                }
            }


            // On an exception the list keeps the rows read before the failure, and strErrorMsg
            // carries the message.
            return lstVoidAdjustment;
        }


        /// <summary>
        /// Each id is matched against iBodyId in the year's tCore_Data table and sets bChecked=1,
        /// so GetVoidAdjustmentItems no longer returns that line. A null or empty list runs no
        /// statement and returns true. A duplicate id simply updates the same row twice. Each
        /// update runs as its own statement, so a failure part-way keeps the earlier updates.
        /// </summary>
        public bool UpdatetVoidAdjustmentVoucherStatus(List<long> lstVAItems, ref string strErrorMsg, int iCompnayId)
        {
            try
            {
                Database db = null;
                db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompnayId, -1, false);
                string strQuery = string.Empty;
                int iResult = 0;

                using (DbConnection dbcon = db.CreateConnection())
                {
                    if (lstVAItems != null)
                    {
                        foreach (long L in lstVAItems)
                        {
                            strQuery = string.Format(@"update tCore_Data_{0} set bChecked=1 where iBodyId={1}",FConvert.GetYearId(iCompnayId),L);
                            DbCommand dbCom = db.GetSqlStringCommand(strQuery);
                            dbCom.CommandType = CommandType.Text;
                            dbCom.CommandTimeout = 0;

                            iResult = db.ExecuteNonQuery(dbCom);

                        }
                    }
                }
                // Only the last update's count is tested. An id that matches no row still gives 0,
                // which counts as success.
                if (iResult >= 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception exc)
            {
                strErrorMsg = exc.Message;
                if (FConvert.ContainsLog())
                {
                    FConvert.LogFile("VoidAdjustment", string.Format("MethodName:{1} Exception:-{0}", exc.Message, "UpdatetVoidAdjustmentVoucherStatus"));
                }
                return false;
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.DatabaseFactory;

namespace Focus.CoreTransaction.BL
{
    /// <summary>
    /// The bank reconciliation that 010's screens reach through 241's masters services: the
    /// receipt/payment voucher types the reconciliation raises, and a statement line's cheque
    /// number written to its voucher line (wndBRSImport); the statement, its posting and its grid
    /// columns are in 289's pieces.
    /// </summary>
    public partial class BankReconciliation : IBankReconciliation
    {
        /// <summary>
        /// The company's voucher types of the receipt and payment classes (the type's high byte).
        /// </summary>
        public BRSVoucherType[] GetBRSVouchersType(int iCompanyId)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            DbCommand dbCmd = objDb.GetSqlStringCommand("select iVoucherType, sName, sAbbr from cCore_Vouchers_0 where (iVoucherType & @Class) in (@Receipt, @Payment) order by iVoucherType");
            objDb.AddInParameter(dbCmd, "@Class", DbType.Int32, VocherClasses.SubClass);
            objDb.AddInParameter(dbCmd, "@Receipt", DbType.Int32, (int)VTTYPE.RECEIPT);
            objDb.AddInParameter(dbCmd, "@Payment", DbType.Int32, (int)VTTYPE.PAYMENT);
            List<BRSVoucherType> lstTypes = new List<BRSVoucherType>();
            foreach (DataRow dr in objDb.ExecuteDataSet(dbCmd).Tables[0].Rows)
            {
                lstTypes.Add(new BRSVoucherType { iVoucherType = Convert.ToInt32(dr["iVoucherType"]), sName = Convert.ToString(dr["sName"]), sAbbr = Convert.ToString(dr["sAbbr"]) });
            }
            return lstTypes.ToArray();
        }

        /// <summary>
        /// Writes the statement's cheque number to the voucher line (its body id) in the line's
        /// voucher-type table of the login year (tCore_Data{type}_{year}, as 018's migration fills
        /// sChequeNo). Returns the error, empty when written.
        /// </summary>
        public string UpdateChequeNumber(ChequeNumber objCheckNumber, int iCompanyId)
        {
            try
            {
                byte iYearId = FConvert.GetYearId(iCompanyId);
                Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
                DbCommand dbTypeCmd = objDb.GetSqlStringCommand(string.Format("select H.iVoucherType from tCore_Data_{0} D join tCore_Header_{0} H on H.iHeaderId = D.iHeaderId where D.iBodyId = @BodyId", iYearId));
                objDb.AddInParameter(dbTypeCmd, "@BodyId", DbType.Int32, objCheckNumber.BodyId);
                object objType = objDb.ExecuteScalar(dbTypeCmd);
                if (objType == null || objType == DBNull.Value)
                    return "Voucher line " + objCheckNumber.BodyId + " not found";

                DbCommand dbCmd = objDb.GetSqlStringCommand(string.Format("update tCore_Data{0}_{1} set sChequeNo = @ChequeNo where iBodyId = @BodyId", Convert.ToInt32(objType), iYearId));
                objDb.AddInParameter(dbCmd, "@ChequeNo", DbType.String, objCheckNumber.ChequeNo ?? string.Empty);
                objDb.AddInParameter(dbCmd, "@BodyId", DbType.Int32, objCheckNumber.BodyId);
                objDb.ExecuteNonQuery(dbCmd);
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
    }
}

/*
 * Declares one operation that fills a caller-supplied array of PDC conversion details by ref.
 */
using Focus.CoreTransaction.DataStructs;
using Focus.Common.DataStructs;

namespace Focus.CreditManagement.BL
{
    public interface IPDCToVoucherConversion
    {
        void GetPDCDocNames(int iCompanyId, ref PDCConversionDetails[] arrPDCConversionDet, ref int iErrorNo, ref string strErrorMsg);
    }
}

using System.Linq;
using Focus.MRP.DataStructs;
using BOMExplodedDataFirstLevel = Focus.CoreMasters.DataStructs.BOMExplodedDataFirstLevel;

namespace Focus.Transactions.Web
{
    /// <summary>
    /// 028's voucher entry asks a bill of materials exploded for a quantity, to fill its lines:
    /// RequestBOM for a variant chosen in its BOM popup (sent negated; the production voucher's
    /// BOMDetails sends its production order and is answered as GetIssueDocData). The variant's first level
    /// for the quantity (BOMDefinition), its alternates left out as the production-order issue
    /// leaves them, laid out as voucher lines by Transactions.GetBOMInput, as 020's release of a
    /// production order lays out its lines.
    /// </summary>
    public partial class Transaction
    {
        private ProductionReturnData BOMDetails(long iVariant, decimal dQuantity, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            BOMExplodedDataFirstLevel[] arrLines = GetBOMExplodedDataAtFirstLevel(0, (int)-iVariant, dQuantity, strSessionId);
            Focus.Transactions.BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            objTrans.m_objCalType = GetCalType(strSessionId);
            decimal dTotalCost = 0;
            return new ProductionReturnData { arrTransBody = objTrans.GetBOMInput(arrLines.Where(l => l.iAlternateOf == 0).ToArray(), null, 0, dQuantity, iCompanyId, ref dTotalCost) };
        }
    }
}

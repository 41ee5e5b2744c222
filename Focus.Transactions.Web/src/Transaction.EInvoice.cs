using Focus.Common.DataStructs;

namespace Focus.Transactions.Web
{
    /// <summary>
    /// The e-invoice wizard's save (piece 4 dispatches SaveEInvoiceWizard to it, beside the GST,
    /// TDS and MRP wizards of piece 3): e-invoicing is enabled for the session's company through
    /// TranSettings.BL's Preference, as the other wizards save through it. True when it was.
    /// </summary>
    public partial class Transaction
    {
        private bool SaveEInvoiceWizard(string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            TranSettings.BL.Preference objPref = ClassFactory.Instance.CreatePreferenceObject();
            objPref.m_objCalType = GetCalType(strSessionId);
            return objPref.EnableEInvoice(iCompanyId);
        }
    }
}

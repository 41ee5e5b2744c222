using FControls;

namespace Focus.Masters.UI
{
    /// <summary>
    /// The masters of one master type in a window of their own (the PDC conversion's and bank
    /// reconciliation's "Bank"/"Account" links open the account masters): 216's ucMasterHome for
    /// the type, as a report view when asked.
    /// </summary>
    public class DesignMasterLayout : FPopupWindow
    {
        public DesignMasterLayout(int iMasterTypeId, bool bReportView)
        {
            Title = "Masters";
            Width = 640;
            Height = 480;
            Content = new ucMasterHome { MasterTypeId = iMasterTypeId, IsReportView = bReportView };
        }
    }
}

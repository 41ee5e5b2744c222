using System.Windows.Controls;

namespace Focus.Transactions.UI.VoucherTypeActions
{
    /// <summary>
    /// The EDI file generation screen FVWindow opens (menu id 149, beside the EDI template screen
    /// wndEDI, 9). No part holds its job (no BL method or service code generates an EDI file from
    /// a template): only the constructor FVWindow calls; it shows nothing.
    /// </summary>
    public class wndGenerateEDI : Grid
    {
        public wndGenerateEDI()
        {
        }
    }
}

using System.Windows.Controls.Primitives;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// The popups a voucher entry's host window keeps for it: the master look-up popup (also the
    /// keys help), the print options and the printing-service popups, and the master details
    /// popup Alt+Down and F2 open under a body cell.
    /// </summary>
    public class TransactionPopups
    {
        public Popup PopupMaster { get; } = new Popup { StaysOpen = false };

        public Popup PopupPrinting { get; } = new Popup { StaysOpen = false };

        public Popup PopupPrintingService { get; } = new Popup { StaysOpen = false };

        public Popup PopupCustom { get; } = new Popup { StaysOpen = false, Placement = PlacementMode.RelativePoint };
    }
}

using System.Linq;
using Focus.Transactions.DataStructs;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// The stock reservation popup's member its OK calls and no piece holds.
    /// </summary>
    public partial class wndStockReservation
    {
        /// <summary>
        /// After Cancel has cancelled the selected line's reservation on the server, OK hands back
        /// that line alone, reserving nothing: its base part (the copy keeps no list) with no
        /// quantity.
        /// </summary>
        private void CancelledResStock()
        {
            Reservations objCancelled = new Reservations(arrReservations.Where(p => p.IsSelected).First());
            objCancelled.Quantity = 0;
            StockReservationDetails = new Reservations[] { objCancelled };
        }
    }
}

/*
 * Empty class that implements IStockReservation; it declares no members, so it adds no behavior of
 * its own.
 */
using System.Data.Common;
using Focus.DatabaseFactory;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.SqlClient;
using Focus.Common.BL;
using Focus.CoreTransaction.DataStructs;
using Focus.Common.DataStructs;
using Focus.Common;

namespace Focus.CoreTransaction.BL
{
  public class StockReservation : IStockReservation
  {
  }
}

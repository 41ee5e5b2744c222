using System.Reflection;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using Xunit;

namespace Focus.Tests.TransactionsBL
{
    // The reservation popup casts each line of GetReservationDetails' reply to the list of its
    // reserve type (2 stock; 3 by bin, bin-batch, batch or RMA): the reply is built so (no server needed).
    public class ReservationReplyTests
    {
        private static Reservations Reply(Reservations objLine, decimal dStock, decimal dReserved)
        {
            return (Reservations)typeof(VoucherPopups).GetMethod("ReservationReply", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { objLine, 3, dStock, dReserved, 2 });
        }

        [Theory]
        [InlineData(2, false, false, false, typeof(StockReservationList))]
        [InlineData(3, true, false, false, typeof(BinReservationList))]
        [InlineData(3, true, true, false, typeof(BatchReservationList))]
        [InlineData(3, false, true, false, typeof(BatchReservationList))]
        [InlineData(3, false, true, true, typeof(RMAReservationList))]
        [InlineData(3, false, false, true, typeof(RMAReservationList))]
        public void EachLineComesAsTheListOfItsReserveType(int iType, bool bBin, bool bBatch, bool bRMA, System.Type typList)
        {
            Reservations objReply = Reply(new Reservations { ReserveType = iType, ReserveByBin = bBin, ReserveByBatch = bBatch, ReserveByRMA = bRMA, IsSelected = true, Quantity = 8 }, 10, 4);
            Assert.IsType(typList, objReply);
            Assert.True(objReply.IsSelected);
            Assert.Equal(6m, objReply.Quantity);
        }

        [Fact]
        public void TheStockRowHoldsWhatIsLeftToAllocate()
        {
            StockReservationList objReply = (StockReservationList)Reply(new Reservations { ReserveType = 2, ProductId = 7, Quantity = 5 }, 10, 4);
            Assert.Equal(5m, objReply.Quantity);
            Assert.Equal(6m, Assert.Single(objReply.StockList).BalanceQty);
            Assert.Empty(((StockReservationList)Reply(new Reservations { ReserveType = 2, Quantity = 5 }, 4, 4)).StockList);
        }
    }
}

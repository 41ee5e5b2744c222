/*
 * Builds a Reservation popup without running its constructor and sets only the private fields the
 * allocation code reads. It then calls private allocation methods by reflection and checks how
 * they filled the line's batch or RMA list in place.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Focus.Transactions.DataStructs;
using Focus.Transactions.UI.VoucherPopups;
using Xunit;

namespace Focus.Tests.TransactionsUI
{
    // The reservation made without the popup fills the selected line by itself: a batch-and-bin
    // line takes each of its bins from the batch lines in turn, each up to its own balance, and an
    // RMA line is offered only the RMA numbers that still have a balance.
    public class ReservationAllocationTests
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        private static Reservation NewReservation(Reservations[] arrLines)
        {
            // GetUninitializedObject skips every constructor, so no UI is created and every field
            // keeps its default until it is set below.
            Reservation objReservation = (Reservation)FormatterServices.GetUninitializedObject(typeof(Reservation));
            // Every test gets one blank line in arrRes and has both bin and batch handling
            // switched on.
            foreach (var field in new Dictionary<string, object> { { "arrReservations", arrLines }, { "arrRes", new[] { new Reservations() } }, { "m_bBinEnabled", true }, { "m_bBatchEnabled", true } })
                typeof(Reservation).GetField(field.Key, Private).SetValue(objReservation, field.Value);
            return objReservation;
        }

        [Fact]
        public void ABinLargerThanABatchLineTakesTheRestFromTheNextLine()
        {
            BatchReservationList objLine = new BatchReservationList
            {
                ReserveType = 3, ReserveByBatch = true, ReserveByBin = true, IsSelected = true, Quantity = 8,
                Bins = new[] { new BinsQuantity { BinId = 1, Quantity = 8 } },
                BatchList = new List<BatchWiseReservationDetails>
                {
                    new BatchWiseReservationDetails { BinId = 1, AvailableForReserveQty = 5, BalanceQty = 5 },
                    new BatchWiseReservationDetails { BinId = 1, AvailableForReserveQty = 10, BalanceQty = 10 }
                }
            };
            // The method takes no arguments and works on arrReservations. The 8 in bin 1 takes the
            // whole balance of 5 from the first batch line, then the remaining 3 from the second.
            typeof(Reservation).GetMethod("AutoAllocationReservation", Private).Invoke(NewReservation(new Reservations[] { objLine }), null);

            Assert.Equal(new[] { 5m, 3m }, objLine.BatchList.Select(p => p.ReserveQty));
        }

        [Theory]
        [InlineData("AssignRMABatchReservedValue", true)]
        [InlineData("AssignRMAReservedValue", false)]
        public void AnRmaNumberReservedInFullIsNotOfferedAgain(string strMethod, bool bByBatch)
        {
            RMAReservationList objLine = new RMAReservationList
            {
                ReserveType = 3, ReserveByBatch = bByBatch, ReserveByRMA = true, IsSelected = true, Quantity = 1,
                RMAList = new List<RMAWiseReservationDetails>
                {
                    new RMAWiseReservationDetails { RMANo = "R1", RMAQty = 2, ReservedQty = 2 },
                    new RMAWiseReservationDetails { RMANo = "R2", RMAQty = 1 }
                }
            };
            Reservations[] arrLines = { objLine };
            // Both the by-batch and the plain RMA method get the lines, one blank Reservations
            // array and 0. R1, already reserved for its full 2, must be dropped, and R2 with its
            // balance of 1 must be kept.
            typeof(Reservation).GetMethod(strMethod, Private).Invoke(NewReservation(arrLines), new object[] { arrLines, new[] { new Reservations() }, 0 });

            Assert.Equal(new[] { "R2" }, objLine.RMAList.Select(p => p.RMANo));
        }
    }
}

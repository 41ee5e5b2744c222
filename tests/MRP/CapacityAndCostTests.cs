/*
 * Drives AdvanceScheduling's private clash check, the plan cost, the next-number rule and the
 * costing's failure path with hand-built data. The clash check is reached by reflection, so
 * renaming it breaks the test at run time instead of at build. The costing test passes a recording
 * transaction by ref and keeps its own reference, so it can read the rollback flag afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Reflection;
using DravaTra.BL;
using DravaTra.DataStructs;
using Focus.Common.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using Xunit;

namespace Focus.Tests.MRP
{
    // A re-schedule moves an order whose capacity slots clash with a work centre's bookings
    // (AdvanceScheduling's clash check); a pre-schedule plan's cost is its input material at rate
    // times quantity and its out-sourced processes' quantity at the job rate; production order
    // and plan numbers count on from the last one (FConvert.GetNextNo); a receipt's costing
    // (MRPCosting.ProductCostingNew) that fails undoes the caller's transaction and reports it.
    public class CapacityAndCostTests
    {
        /// <summary>
        /// Both ends fall on the same day, so the whole hours alone define the slot.
        /// </summary>
        static TimeData Slot(int iFrom, int iTo)
        {
            return new TimeData { dtStart = new FDateTime(new DateTime(2024, 3, 4, iFrom, 0, 0), CalendarType.Gregorian), dtEnd = new FDateTime(new DateTime(2024, 3, 4, iTo, 0, 0), CalendarType.Gregorian) };
        }

        /// <summary>
        /// Builds objSlot as the only time of a capacity on work centre 1, and objBooked as the
        /// only booking of iWorkCenter. The invoked check returns true when the two don't clash and
        /// false when they do, as the four cases below show.
        /// </summary>
        static bool Free(int iWorkCenter, TimeData objSlot, TimeData objBooked)
        {
            var arrNodes = new[] { new NodeCapacitiesData { arrCapacities = new List<CapacitiesData> { new CapacitiesData { iWorkCenter = 1, arrTimeData = new[] { objSlot } } } } };
            var objBooking = new Allocations { iWorkCenter = iWorkCenter };
            objBooking.Data.Add(new AllocationData { arrTimeData = new List<TimeData> { objBooked } });
            MethodInfo objCheck = typeof(AdvanceScheduling).GetMethod("CheckForClash", BindingFlags.NonPublic | BindingFlags.Instance);
            return (bool)objCheck.Invoke(new AdvanceScheduling(), new object[] { arrNodes, new List<Allocations> { objBooking } });
        }

        [Fact]
        public void ASlotClashesWithABookingItOverlapsOnTheSameWorkCentre()
        {
            // A partial overlap on the same centre is a clash.
            Assert.False(Free(1, Slot(10, 12), Slot(11, 13)));
            Assert.False(Free(1, Slot(9, 14), Slot(10, 11)));   // holds the booking whole
            // A slot that starts at the hour a booking ends is free, because touching ends don't
            // overlap.
            Assert.True(Free(1, Slot(11, 12), Slot(10, 11)));
            // A booking on centre 2 never blocks a slot on centre 1, however much they overlap.
            Assert.True(Free(2, Slot(9, 14), Slot(10, 11)));
        }

        [Fact]
        public void PlanCostIsInputMaterialAndOutSourcedJobWork()
        {
            var arrBom = new[] { new PreSchedulePlanBOMData { bInput = true, dRate = 10, dQuantity = 3 }, new PreSchedulePlanBOMData { bInput = false, dRate = 7, dQuantity = 1 } };
            var arrProcesses = new[] { new ProcessInfo { bOutSource = true, dJobRate = 2.5m, arrQuantity = new[] { 4m, 6m } } };
            // 30 is the input row's 10 × 3. The non-input row costs 0. 25 is the job rate 2.5 × (4
            // + 6), summed over both process quantities.
            Assert.Equal(new[] { 30m, 0m, 25m }, new PreSchedulePlan().CalculatePreScheduleCostForBOM(1, arrProcesses, arrBom, 1, 1, 1));
            // The method also writes the input row's cost back into dTotalRate.
            Assert.Equal(30m, arrBom[0].dTotalRate);
        }

        [Theory]
        [InlineData("PO009", "PO010")]
        [InlineData("PLAN", "PLAN1")]
        [InlineData("", "1")]
        [InlineData("R99999999999999999999", "Value was either too large or too small for an Int64.")]
        [InlineData("R9223372036854775807", "Value was either too large or too small for an Int64.")]
        public void TheNextNumberCountsOnInTheDigitsWidth(string strLast, string strNext)
        {
            // PO009 keeps its three-digit width as PO010. Text without digits gets 1 appended, and
            // an empty string gives 1. A numeric tail beyond the Int64 range, or long.MaxValue,
            // which adding 1 would overflow, returns the overflow exception's message text
            // instead.
            Assert.Equal(strNext, FConvert.GetNextNo(strLast));
        }

        class RecordingTransaction : DbTransaction
        {
            /// <summary>
            /// Set by Rollback, so the test can see that the costing undid the transaction.
            /// </summary>
            public bool bRolledBack;
            /// <summary>
            /// No connection behind it: the fake only records a rollback, and Commit does nothing.
            /// </summary>
            protected override DbConnection DbConnection { get { return null; } }
            public override IsolationLevel IsolationLevel { get { return IsolationLevel.ReadUncommitted; } }
            public override void Commit() { }
            public override void Rollback() { bRolledBack = true; }
        }

        [Fact]
        public void ACostingThatFailsRollsBackAndThrows()
        {
            // Connect Timeout=1 limits any connection attempt to one second.
            Database db = new SqlDatabase("Data Source=127.0.0.1;Connect Timeout=1");
            RecordingTransaction objTran = new RecordingTransaction();
            // tran is passed by ref and the callee may replace it, so objTran keeps the original
            // instance whose flag is read afterwards.
            DbTransaction tran = objTran;
            string strCostIds = "", strCapCostIds = "";
            // Any exception type passes; the test only needs the failure to escape after the
            // rollback.
            Assert.ThrowsAny<Exception>(() => new MRPCosting().ProductCostingNew(new Costing { ProductionOrderId = 5, ProductId = 11, iNode = 2, dDone = 4 }, false, 0, ref db, ref tran,
                new ArrayList(), false, 0, 0, ref strCostIds, new List<TotalPlannedDetailsAtThisLevel>(), ref strCapCostIds, new List<DetailCosting>(), 72));
            Assert.True(objTran.bRolledBack);
        }
    }
}

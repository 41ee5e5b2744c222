/*
 * Drives WorkFlow's private UpdateSequence through reflection. UpdateSequence sets each link
 * node's NodeSeq from the LinkPath edges between voucher types. A node takes the level it is last
 * reached at, and a node with no paths sits at level 1. Later nodes of a voucher type already seen
 * keep 0. A cycle in the paths must not keep the numbering running.
 */
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Focus.CoreMasters.BL;
using Focus.CoreMasters.DataStructs;
using Xunit;

namespace Focus.Tests.CoreMastersBL
{
    // A workflow's save numbers its documents by level before writing them (no server needed).
    public class WorkFlowTests
    {
        private static LinkPath Path(int iFrom, int iTo)
        {
            // A path names voucher types, not node positions, so it links every node of those
            // types.
            return new LinkPath { FVoucher = iFrom, TVoucher = iTo };
        }

        private static void UpdateSequence(WorkFlowInfo objFlow)
        {
            // UpdateSequence is a non-public instance method; it changes objFlow in place and
            // returns nothing.
            typeof(WorkFlow).GetMethod("UpdateSequence", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new WorkFlow(), new object[] { objFlow });
        }

        [Fact]
        public void NodesAreNumberedByTheLevelTheyAreLastReachedAt()
        {
            // Quote (1) -> order (2) -> invoice (3), and quote -> invoice directly; a stand-alone
            // receipt (9) is a level-1 document too.
            WorkFlowInfo objFlow = new WorkFlowInfo
            {
                LinkInfo = new[] { 1, 2, 3, 9 }.Select(v => new LinkNodes { VoucherType = v }).ToArray(),
                LinkPath = new[] { Path(1, 2), Path(2, 3), Path(1, 3) }
            };
            UpdateSequence(objFlow);
            // Trace: quote is 1 and order is 2. The invoice is reached at 2 by the direct path and
            // at 3 through the order, and it ends at 3. The receipt has no paths and stays at 1.
            Assert.Equal(new[] { 1, 2, 3, 1 }, objFlow.LinkInfo.Select(p => p.NodeSeq).ToArray());
        }

        [Fact]
        public void OnlyTheFirstNodeOfAVoucherTypeIsNumbered()
        {
            WorkFlowInfo objFlow = new WorkFlowInfo
            {
                LinkInfo = new[] { 5, 5, 6 }.Select(v => new LinkNodes { VoucherType = v }).ToArray(),
                LinkPath = new[] { Path(5, 6) }
            };
            UpdateSequence(objFlow);
            // The second node of type 5 stays at 0 because only the first node of a type is
            // numbered; type 6, reached from 5, gets 2.
            Assert.Equal(new[] { 1, 0, 2 }, objFlow.LinkInfo.Select(p => p.NodeSeq).ToArray());
        }

        [Fact]
        public void NumberingEndsWhenPathsLeadBackToAnEarlierDocument()
        {
            // Quote (1) -> order (2) -> invoice (3) -> order (2) again.
            WorkFlowInfo objFlow = new WorkFlowInfo
            {
                LinkInfo = new[] { 1, 2, 3 }.Select(v => new LinkNodes { VoucherType = v }).ToArray(),
                LinkPath = new[] { Path(1, 2), Path(2, 3), Path(3, 2) }
            };
            // Runs on another task, so a run that never ends fails the test after 10 seconds
            // instead of hanging the test run.
            Task objRun = Task.Run(() => UpdateSequence(objFlow));
            Assert.True(objRun.Wait(10000));
            // Only the start node's number is pinned once a cycle is present.
            Assert.Equal(1, objFlow.LinkInfo[0].NodeSeq);
        }
    }
}

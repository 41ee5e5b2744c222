using System.Collections.Generic;
using Focus.CoreTransaction.BL;
using Focus.CoreTransaction.DataStructs;
using Xunit;

namespace Focus.Tests.CoreTransactionBL
{
    // No SQL Server runs here: the allocation screen's save (what the service's SaveAssignedUsers
    // answers) when the company database can't be opened: -1 and the error, where it rolled back a
    // transaction never begun and threw a NullReferenceException.
    public class AssignedUsersTests
    {
        [Fact]
        public void SaveReportsTheFailureWhenTheDatabaseCannotBeOpened()
        {
            string strError = string.Empty;
            List<AllocationData> lstDocs = new List<AllocationData> { new AllocationData { HeaderId = 5, UserId = 2 } };
            Assert.Equal(-1, new clsAssignedUsers().SaveAllocateUsersDetails(72, lstDocs, AllocationType.PickList, ref strError, 1));
            Assert.NotEmpty(strError);
        }

        [Fact]
        public void DesktopStatusUpdateReportsTheFailureWhenTheDatabaseCannotBeOpened()
        {
            string strError = string.Empty;
            AllocationBodyProgress[] arrLines = { new AllocationBodyProgress { TransactionId = 5 } };
            Assert.Equal(-1, new clsAssignedUsers().UpdateAllocatedStatusfromDesktop(arrLines, ref strError, 72));
            Assert.NotEmpty(strError);
        }

        // The memory database flag is read from the company asked, not from the database an
        // earlier call of the same object opened for another company.
        [Fact]
        public void MemoryDbFlagIsNotReadFromTheCompanyOfAnEarlierCall()
        {
            var objDb = new NotedDb();
            objDb.Into(new clsAssignedUsers(), "objDB").IsMemoryDb(72);
            Assert.Empty(objDb.Sql);
        }
    }
}

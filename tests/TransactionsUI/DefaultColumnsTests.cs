using System.Linq;
using Focus.Common.DataStructs;
using Focus.RD.DataStructs;
using Xunit;

namespace Focus.Tests.TransactionsUI
{
    // The voucher browse, the link window and the pending-link status ask RDDefault for their
    // columns when no layout is saved; the server reads the rows by these field ids.
    public class DefaultColumnsTests
    {
        [Fact]
        public void LinkListStartsWithTheLinkFieldAndTheDate()
        {
            ReportColumn[] arrColumns = new RDDefault().GetTransactionColumns(0, (int)LinkType.Link, (int)VTFIELDID.VTFIELDID_USERREFERENCE);
            Assert.Equal(new[] { (int)VTFIELDID.VTFIELDID_USERREFERENCE, (int)VTFIELDID.VTFIELDID_VOUCHERDATE }, arrColumns.Select(p => p.FieldId));
            Assert.Equal(MasterDataType.Date, arrColumns[1].DataType);
            Assert.True(new RDDefault().GetTransactionColumns(0, (int)LinkType.PendingLinkStatus, (int)VTFIELDID.VTFIELDID_DOCNO).Length > arrColumns.Length);
        }

        [Fact]
        public void BooleansPrintAsThePreferenceSays()
        {
            object oYes = true, oOne = "0", oOther = "abc";
            FConvert.PrintBooleanAs(0, ref oYes, null);
            FConvert.PrintBooleanAs(1, ref oOne, null);
            FConvert.PrintBooleanAs(0, ref oOther, null);
            Assert.Equal("Yes", oYes);
            Assert.Equal("False", oOne);
            Assert.Equal("abc", oOther);
        }
    }
}

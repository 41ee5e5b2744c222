/*
 * Checks how VoucherFields maps between field ids, field names and the table column each field is
 * read from, including the fallbacks for ids and names it does not know.
 */
using Focus.TranSettings.BL;
using Xunit;

namespace Focus.Tests.TranSettings
{
    /// <summary>
    /// Voucher field ids, names and the year table each field is stored in (company 75 is year 3).
    /// </summary>
    public class VoucherFieldsTests
    {
        [Fact]
        public void FieldColumnsTakeTheYearSuffixExceptTheLoyaltyPointViews()
        {
            var objFields = new VoucherFields();
            // Year tables take the company's year as a suffix, so field 16 on company 75 reads
            // tCore_Data_3. The vPos_MemberPoints columns carry no suffix, and field 8 has no
            // column at all.
            Assert.Equal("tCore_Data_3.mAmount1", objFields.GetTableName(16, 75));
            Assert.Equal("vPos_MemberPoints.Points", objFields.GetTableName(103, 75));
            Assert.Equal("vPos_MemberPoints.RedPoints", objFields.GetTableName(101, 75));
            Assert.Equal("", objFields.GetTableName(8, 75));
            Assert.Equal("vPos_MemberPoints.Points", objFields.GetTableName("Point earned", 75));
        }

        [Fact]
        public void UnknownIdsAndNamesFallBackToTheDocumentNumber()
        {
            var objFields = new VoucherFields();
            Assert.Equal("Body Amount", objFields.GetFieldName(16));
            Assert.Equal(16, objFields.GetFieldId("Body Amount"));
            Assert.Equal("Document No", objFields.GetFieldName(999));
            // The name lookup is case-sensitive: "body amount" in lower case finds no field and
            // falls back to id 1.
            Assert.Equal(1, objFields.GetFieldId("body amount"));
            Assert.Equal("tCore_Header_3.sVoucherNo", objFields.GetTableName(999, 75));
        }
    }
}

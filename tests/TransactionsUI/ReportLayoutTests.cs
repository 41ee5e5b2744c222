using Focus.Common.DataStructs;
using Focus.RD.DataStructs;
using Xunit;

namespace Focus.Tests.TransactionsUI
{
    // The links and copy-document windows lay a report page out by its saved layout (cell i + 1
    // under layout column i, cell 0 kept for the row's own data) and search it with the refine
    // window's operator.
    public class ReportLayoutTests
    {
        [Fact]
        public void LayoutShowsEachCellAsItsColumnSays()
        {
            // amount: 2 decimals (alignment bits 0-2), divided by 1000 (bit 11), reversed (bit 8)
            _Column objAmount = new _Column { DataTypeId = MasterDataType.Double, ColumnAlignment = 2, Miscelleneous = (1 << 11) | (1 << 8) };
            // date: format DDMMMYYYY (bits 20-23) joined by '-' (bits 24-31)
            _Column objDate = new _Column { DataTypeId = MasterDataType.Date, Miscelleneous = ('-' << 24) | ((int)StandardDataFormat.DDMMMYYYY << 20) };
            RepRecord objRecord = new RepRecord { ReportCustomize = new _Reports { Layout = new _ReportLayout { Columns = new[] { objAmount, objDate } } } };
            object objLink = new object();
            ReportMatrix objMatrix = new ReportMatrix { ColumnData = new[] { new LineData { CellData = new object[] { objLink, 12345.678m, (2024 << 16) | (3 << 8) | 1, "rest" } } } };

            ReportMatrix objResult = new RDConversion(CalendarType.Gregorian).ApplyCustomization(objMatrix, objRecord, new RDPreferenceData());

            Assert.Single(objResult.ColumnData);
            Assert.Same(objLink, objResult.ColumnData[0].CellData[0]);
            Assert.Equal("-12.35", objResult.ColumnData[0].CellData[1]);
            Assert.Equal("01-Mar-2024", objResult.ColumnData[0].CellData[2]);
            Assert.Equal("rest", objResult.ColumnData[0].CellData[3]);
        }

        [Theory]
        [InlineData(10, "9", Operator.GreaterThan, true)]      // numbers compare as numbers
        [InlineData("10", "9", Operator.LessThan, false)]
        [InlineData("Invoice 12", "voice", Operator.Contains, true)]
        [InlineData("Invoice 12", "INV", Operator.BeginWith, true)]
        [InlineData(null, "", Operator.IsBlank, true)]
        public void SearchComparesByTheOperator(object objCell, string strSearch, Operator eOperator, bool bMatch)
        {
            Assert.Equal(bMatch, RDCommon.CompareValues(objCell, strSearch, eOperator));
        }
    }
}

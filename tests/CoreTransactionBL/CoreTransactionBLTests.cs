using System.Collections.Generic;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.BL;
using Focus.CoreTransaction.DataStructs;
using Xunit;

namespace Focus.Tests.CoreTransactionBL
{
    public class CoreTransactionBLTests
    {
        [Fact]
        public void DeepCopyMakesNewObjectsAndKeepsSharedOnesShared()
        {
            IdNamePair objPair = new IdNamePair(5, "Cash");
            List<IdNamePair> lstCopy = new List<IdNamePair> { objPair, objPair }.DeepCopy();
            Assert.NotSame(objPair, lstCopy[0]);
            Assert.Same(lstCopy[0], lstCopy[1]);
            Assert.Equal("Cash", lstCopy[1].Name);
        }

        // A deleted-row list that is not all numbers stops the save before any statement runs.
        [Fact]
        public void PrinterConfigurationSaveRejectsANonNumericDeletedId()
        {
            string strError = string.Empty;
            PrinterConfigHeader objHeader = new PrinterConfigHeader { lstPrinterConfig = new List<PrinterConfig>() };
            Assert.False(new POSPrinterConfiguration().SavePosPrinterConfiguration(objHeader, "3, x", ref strError, 72));
            Assert.NotEmpty(strError);
        }
    }
}

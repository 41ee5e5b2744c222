/*
 * Runs three PriceBook operations with no reachable database. SavePriceBook must report through
 * its ref error pair. SaveViewPriceCustomizeFields must return a non-empty string. The XML export
 * must still page through a file left in the temp folder and delete that file when it finishes.
 */
using Focus.CoreMasters.BL;
using Focus.CoreMasters.DataStructs;
using Xunit;

namespace Focus.Tests.CoreMastersBL
{
    // The price book's save with no server behind the company's database: the failure comes back
    // through the error pair, as its callers check it, and nothing is thrown.
    public class PriceBookTests
    {
        [Fact]
        public void SaveReportsAnUnreachableDatabaseThroughTheErrorPair()
        {
            // The error pair starts at 0 and empty, so any change to it comes from the save.
            int iErrorNo = 0;
            string strErrorMsg = string.Empty;
            PriceBookHeader objHeader = new PriceBookHeader { PriceBookName = "Retail", sAbbr = "", PBDetails = new[] { new PriceBookDetails { ProductId = 4, Val0 = 10m } } };
            // The failure is written into the ref pair; the test shows that no exception reaches
            // the caller.
            new PriceBook().SavePriceBook(75, ref iErrorNo, ref strErrorMsg, objHeader, false);
            // The save reports this failure as -1.
            Assert.Equal(-1, iErrorNo);
            Assert.NotEqual(string.Empty, strErrorMsg);
            // A failed save leaves the header without an assigned id.
            Assert.True(objHeader.PriceBookId <= 0);
        }

        [Fact]
        public void SavingTheRateGridLayoutReportsAnUnreachableDatabase()
        {
            SaveGridCustomization objLayout = new SaveGridCustomization { iScreenTypeId = 1, GridCustomization = new[] { new PBGridCustomization { sFieldName = "Val1", sHeaderText = "Rate A", iWidth = 80 } } };
            // For this method, a non-empty returned string is how the failure shows, so callers
            // cannot treat a non-null result as success.
            string strResult = new PriceBook().SaveViewPriceCustomizeFields(objLayout, 75);
            Assert.False(string.IsNullOrEmpty(strResult));
        }

        [Fact]
        public void XmlExportRemovesTheFileOnceItsLastFullChunkIsRead()
        {
            // The test writes the file that the selling export reads from the temp folder, so
            // producing its contents needs no server.
            string strFilePath = System.IO.Path.GetTempPath() + "SellerPriceBookData.xml";
            // The 65536 zero bytes make the file exactly as long as the single chunk that the
            // asserts expect one call to return.
            System.IO.File.WriteAllBytes(strFilePath, new byte[65536]);
            try
            {
                int iErrorNo = 0;
                string strErrorMsg = string.Empty;
                // OffSet 0 asks for the first chunk; the returned object carries the new offset
                // and the file's size.
                PriceBookXmlExport objChunk = new PriceBook().ExportPriceBookDataToXML(75, 0, PriceBookType.Selling, string.Empty, ref iErrorNo, ref strErrorMsg, new PriceBookXmlExport { OffSet = 0 });
                // After one call the offset has reached the size, 65536 = 65536, so this was the
                // last full chunk.
                Assert.Equal(65536, objChunk.OffSet);
                Assert.Equal(65536, objChunk.fileSize);
                // Reading the last chunk deletes the file.
                Assert.False(System.IO.File.Exists(strFilePath));
            }
            finally
            {
                // Removes the file if the export stopped before deleting it, so a later run does
                // not find a stale one.
                if (System.IO.File.Exists(strFilePath))
                    System.IO.File.Delete(strFilePath);
            }
        }
    }
}

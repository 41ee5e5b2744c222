/*
 * Checks the master import reader on XML text and on a file path. A well-formed file must give one
 * master per Master element, with its header attributes, its tables' field list and its records'
 * rows. A truncated file must give an empty list with the error filled in. The last test checks,
 * for both outcomes, that the file the reader opened can be reopened exclusively afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Xunit;

namespace Focus.Tests.Masters
{
    /// <summary>
    /// The master import file: masters, their tables and fields, and the records' rows as
    /// attribute name/value pairs. (The reader is internal and started by nothing yet: reached
    /// through reflection.)
    /// </summary>
    public class FXMLReaderTests
    {
        /// <summary>
        /// Calls FDataImport with path, XML text and an error string. Reflection copies a by-ref
        /// argument's final value back into the argument array, so the error is read from its third
        /// slot after the call.
        /// </summary>
        private static List<MDIE> Read(string strXml, out string strError, string strFilePath = null)
        {
            Type objType = typeof(AI).Assembly.GetType("Focus.Masters.BL.FXMLReader");
            object[] arrArgs = { strFilePath, strXml, "" };
            var lstMasters = (List<MDIE>)objType.GetMethod("FDataImport").Invoke(Activator.CreateInstance(objType), arrArgs);
            strError = (string)arrArgs[2];
            return lstMasters;
        }

        [Fact]
        public void MastersTablesAndRowsAreReadFromTheImportFile()
        {
            string strError;
            var lstMasters = Read(@"<Masters IsExportFromMaster=""True""><Master MasterName=""Item"" ModuleName=""Core"" MasterTypeId=""3"" SearchBy=""True"">
                <Table TableName=""mCore_Item"" TableType=""0""><Fields><Field FieldName=""sName"" DataType=""varchar""/><Field FieldName=""iUnit"" DataType=""int""/></Fields></Table>
                <Data><Record><TableData TableName=""mCore_Item""><Row sName=""Bolt_x0020_M8"" iUnit=""2""/><Row sName=""Nut"" iUnit=""1""/></TableData></Record></Data></Master></Masters>", out strError);

            Assert.Equal("", strError);
            MDIE objItem = Assert.Single(lstMasters);
            Assert.Equal(3, objItem.MasterTypeId);
            Assert.True(objItem.SearchBy);
            // The field names keep the file's order, sName before iUnit.
            Assert.Equal(new[] { "sName", "iUnit" }, Array.ConvertAll(objItem.MDIETables[0].MDIEFields, p => p.FieldName));
            MDIETableData objData = objItem.MDIERecord[0].MDIETableData[0];
            Assert.Equal("mCore_Item", objData.TableName);
            Assert.Equal(2, objData.MDIEFieldDataRow.Length);
            // The first row's name is written with the XML name escape for a space, and the reader
            // must decode it to "Bolt M8". Attribute values come back as strings, so the int field
            // iUnit reads as "2".
            Assert.Equal("Bolt M8", objData.MDIEFieldDataRow[0].MDIEFieldNameValue[0].Value);
            Assert.Equal("2", objData.MDIEFieldDataRow[0].MDIEFieldNameValue[1].Value);
        }

        [Fact]
        public void AnUnclosedMasterGivesNothingAndTheError()
        {
            string strError;
            // The Table element is never closed, so parsing fails, and the reader must return an
            // empty list rather than null or an exception.
            Assert.Empty(Read(@"<Masters><Master MasterName=""Item""><Table TableName=""mCore_Item"">", out strError));
            Assert.NotEqual("", strError);
        }

        [Fact]
        public void TheImportFileIsReleasedAfterTheImport()
        {
            string strPath = Path.GetTempFileName();
            try
            {
                // One well-formed and one truncated file, so the release is checked on both the
                // success path and the error path.
                foreach (string strXml in new[] { @"<Masters><Master MasterName=""Item""></Master></Masters>", @"<Masters><Master MasterName=""Item"">" })
                {
                    File.WriteAllText(strPath, strXml);
                    string strError;
                    Read(null, out strError, strPath);
                    // Opening with FileShare.None fails with an IOException while any other handle
                    // to the file is still open, so this open succeeding shows the reader closed
                    // its handle.
                    using (new FileStream(strPath, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                    {
                    }
                }
            }
            finally
            {
                File.Delete(strPath);
            }
        }
    }
}

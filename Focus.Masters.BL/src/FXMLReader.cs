/*
 * Turns a master-data import XML document, read from a file path or from an in-memory string, into
 * a list of MDIE objects in one forward-only XmlTextReader pass. FDataImport handles element start
 * and end events by tag name, keeping the current master, table, table data, record and tree lists
 * in local variables. Start tags read their attributes through the private Get* helpers, and end
 * tags attach the collected lists to their parent objects. The IsExportFromMaster value is set
 * during the pass from the root Masters element, so it is only meaningful after FDataImport
 * returns. Any exception ends the parse, reports its message through the ref parameter and empties
 * the result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;
using System.Linq;

namespace Focus.Masters.BL
{
    /// <summary>
    /// Holds one piece of state across calls, the export flag; everything else lives in locals of
    /// FDataImport.
    /// </summary>
    class FXMLReader
    {
        #region Export
        /// <summary>
        /// Built once, when the type is initialised, under the current user's temp directory.
        /// </summary>
        private static string ExportFILEPATH = string.Format(@"{0}\MasterDataImport.xml", Path.GetTempPath());

        #endregion

        public FXMLReader()
        {

        }


        /// <summary>
        /// Set as a side effect of FDataImport when the root Masters element is read; it keeps its
        /// previous value when a document has no Masters element.
        /// </summary>
        public bool IsExportFromMaster
        {
            get { return m_bIsExportFromMaster; }
            set { m_bIsExportFromMaster = value; }
        }
        /// <summary>
        /// Starts true, so a document with no Masters element leaves it true; a Masters element
        /// without the attribute sets it to false through GetExportType.
        /// </summary>
        private bool m_bIsExportFromMaster = true;
        /// <summary>
        /// Returns one MDIE per Master element, in document order; strFilePath wins when it is
        /// non-empty, otherwise strXMLVal is parsed as the XML text. Nesting matters: Fields must
        /// sit inside a Table, and Record and TableData inside Data, because end tags attach lists
        /// to whatever object is current at that moment.
        /// </summary>
        public List<MDIE> FDataImport(string strFilePath, string strXMLVal, ref string strError)
        {
            List<MDIE> objList = new List<MDIE>();
            XmlTextReader objTextReader = null;
            try
            {
                MDIETableData objTableData = new MDIETableData();
                List<MDIETableData> listTableData = new List<MDIETableData>();
                MDIE objMDIE = new MDIE();
                MDIERecord objRecord = new MDIERecord();
                List<MDIERecord> listRecord = new List<MDIERecord>();
                MDIETreeFieldData objTreeFieldData = new MDIETreeFieldData();
                MDIETreeFieldDataRow objTreeFieldRow = new MDIETreeFieldDataRow();
                List<MDIETreeFieldDataRow> listTreeFieldDataRow = new List<MDIETreeFieldDataRow>();
                MDIETreeData objTreeData = new MDIETreeData(); List<MDIEFieldNameValue> listRow = new List<MDIEFieldNameValue>();
                MDIETreeFieldNameValue objTreeRow = new MDIETreeFieldNameValue();
                List<MDIETreeFieldNameValue> listTreeRow = new List<MDIETreeFieldNameValue>();
                MDIEFieldNameValue objRow = new MDIEFieldNameValue();

                List<MDIERecord> listDataRecord = new List<MDIERecord>();
                MDIERecord objDataRecord = new MDIERecord();

                MDIETables objTables = new MDIETables();
                List<MDIETables> listTables = new List<MDIETables>();

                MDIEFields objFields = new MDIEFields();
                List<MDIEFields> listFields = new List<MDIEFields>();

                // A null or empty path falls back to the string; if that string is also null,
                // constructing the StringReader throws, the catch fills strError and an empty list
                // is returned.
                if ((strFilePath != null) && (strFilePath.ToString().Length > 0))
                {
                    objTextReader = new XmlTextReader(strFilePath);
                }
                else
                {
                    objTextReader = new XmlTextReader(new StringReader(strXMLVal));
                }
                // With no resolver, the reader fetches no external resources such as DTDs or
                // external entities while parsing.
                objTextReader.XmlResolver = null;

                MDIEFieldDataRow objDataRow = new MDIEFieldDataRow();
                List<MDIEFieldDataRow> listDataRow = new List<MDIEFieldDataRow>();

                // Read returns false at end of input, while malformed XML throws XmlException and
                // ends in the catch below. After a helper has moved onto an attribute, Read still
                // continues with the node that follows the element.
                while (objTextReader.Read())
                {
                    XmlNodeType nType = objTextReader.NodeType;
                    int iDepth = objTextReader.Depth;
                    switch (nType)
                    {
                        case XmlNodeType.Element:
                            switch (objTextReader.Name)
                            {
                                // Only the root's IsExportFromMaster attribute is used; the
                                // Masters end tag does nothing.
                                case "Masters":
                                    m_bIsExportFromMaster = GetExportType(objTextReader);
                                    break;
                                // Starts a new master from its attributes and clears the table and
                                // row lists, so nothing from the previous master carries over.
                                case "Master":
                                    objMDIE = new MDIE();
                                    objMDIE = GetMasterDtls(objTextReader);
                                    listTables = new List<MDIETables>();
                                    listDataRow = new List<MDIEFieldDataRow>();
                                    break;
                                // The Table's own attributes give TableType and TableName; it is
                                // added to listTables only at its end tag.
                                case "Table":
                                    listTreeFieldDataRow = new List<MDIETreeFieldDataRow>();
                                    objTables = new MDIETables();
                                    objTables = GetMasterTables(objTextReader);
                                    break;
                                case "Fields":

                                    listFields = new List<MDIEFields>();
                                    objFields = new MDIEFields();
                                    break;
                                // Each Field is parsed from attributes and appended to the list
                                // that the enclosing Fields end tag attaches to the current table.
                                case "Field":
                                    objFields = new MDIEFields();
                                    objFields = GetMasterFields(objTextReader);
                                    listFields.Add(objFields);
                                    break;
                                case "TreeData":
                                    objTreeData = new MDIETreeData();
                                    listTreeRow = new List<MDIETreeFieldNameValue>();
                                    break;
                                // Each TreeRow becomes one tree definition; its boolean attributes
                                // default to false when empty.
                                case "TreeRow":
                                    objTreeRow = new MDIETreeFieldNameValue();
                                    objTreeRow = GetMasterTreeRow(objTextReader);
                                    listTreeRow.Add(objTreeRow);
                                    break;
                                case "TreeFieldData":
                                    objTreeData = new MDIETreeData();
                                    listTreeRow = new List<MDIETreeFieldNameValue>();
                                    break;
                                // TreeFieldRow entries accumulate until the TreeFieldData end tag;
                                // Table start and end tags also clear this list, so these rows
                                // must not span a Table boundary.
                                case "TreeFieldRow":
                                    objTreeFieldRow = new MDIETreeFieldDataRow();
                                    objTreeFieldRow = GetMasterTreeFieldRow(objTextReader);
                                    listTreeFieldDataRow.Add(objTreeFieldRow);
                                    break;
                                case "Data":
                                    break;
                                case "Record":
                                    objRecord = new MDIERecord();
                                    break;
                                // Starts a new table-data block named by its TableName attribute,
                                // with an empty row list.
                                case "TableData":
                                    listDataRow = new List<MDIEFieldDataRow>();
                                    objTableData = new MDIETableData();
                                    objTableData.TableName = GetTableName(objTextReader);
                                    break;

                                // Row elements carry data as attributes. After each row, the table
                                // data's row array is rebuilt from the whole list, so it is
                                // already complete even if the Row has no end tag.
                                case "Row":
                                    try
                                    {
                                        objDataRow = new MDIEFieldDataRow();
                                        // The helper already returns an array; ToArray makes a
                                        // further copy.
                                        objDataRow.MDIEFieldNameValue = GetMasterTableDataRow(objTextReader).ToArray();
                                        listDataRow.Add(objDataRow);
                                        objTableData.MDIEFieldDataRow = listDataRow.ToArray();

                                    }
                                    catch (Exception)
                                    {
                                    }
                                    break;

                            }
                            break;
                        // Self-closing elements such as <Row .../> raise no EndElement with
                        // XmlTextReader, so these branches run only for elements written with a
                        // separate closing tag.
                        case XmlNodeType.EndElement:
                            switch (objTextReader.Name)
                            {
                                case "Masters":
                                    break;
                                // Completes the current master by attaching its tables and adding
                                // it to the result; the MDIE built at the Master start tag is the
                                // one added here.
                                case "Master":
                                    objMDIE.MDIETables = listTables.ToArray();
                                    objList.Add(objMDIE);
                                    listTables = new List<MDIETables>();
                                    listTableData = new List<MDIETableData>();
                                    break;
                                // Adds the table whose Fields array was attached when the Fields
                                // end tag was read.
                                case "Table":
                                    listTreeFieldDataRow = new List<MDIETreeFieldDataRow>();
                                    listTables.Add(objTables);
                                    break;
                                case "Fields":
                                    objTables.MDIEFields = listFields.ToArray();
                                    break;
                                case "Field":
                                    listFields.Add(objFields);
                                    break;
                                // Publishes the collected tree rows as the master's tree
                                // definition and clears the row lists for what follows.
                                case "TreeData":
                                    objTreeData.MDIETreeRow = listTreeRow.ToArray();
                                    listTreeRow = new List<MDIETreeFieldNameValue>();
                                    objMDIE.MDIETree = objTreeData;
                                    listDataRow = new List<MDIEFieldDataRow>();
                                    break;
                                case "TreeRow":
                                    break;
                                // Stores the collected tree field rows on the master, then swaps
                                // in fresh objects so a later TreeFieldData block cannot change
                                // this one.
                                case "TreeFieldData":
                                    objTreeFieldData.MDIETreeFieldDataRow = listTreeFieldDataRow.ToArray();
                                    objMDIE.MDIETreeFieldData = objTreeFieldData;
                                    objTreeFieldData = new MDIETreeFieldData();
                                    listTreeFieldDataRow = new List<MDIETreeFieldDataRow>();
                                    break;
                                case "TreeFieldRow":
                                    break;

                                // Ends one record. The next record starts with an empty table-data
                                // list, and records build up until the Data end tag.
                                case "Record":
                                    listRecord.Add(objRecord);
                                    listTableData = new List<MDIETableData>();
                                    objRecord = new MDIERecord();
                                    break;

                                // The record's table-data array is rebuilt from the full list
                                // after each TableData. For example, two TableData blocks in one
                                // record leave MDIETableData with two entries.
                                case "TableData":
                                    listTableData.Add(objTableData);
                                    objRecord.MDIETableData = listTableData.ToArray();
                                    objTableData = new MDIETableData();
                                    break;

                                case "Row":
                                    break;

                                // Moves all records read inside this Data block onto the current
                                // master and starts a new record list for the next master.
                                case "Data":
                                    objTableData.MDIEFieldDataRow = listDataRow.ToArray();
                                    objMDIE.MDIERecord = listRecord.ToArray();
                                    listRecord = new List<MDIERecord>();
                                    break;

                            }
                            break;

                    }

                }
            }
            catch (Exception ex)
            {
                // The caller sees only the message; partial results are cleared so that no
                // half-built masters are returned.
                strError = ex.Message;
                objList.Clear();
            }
            finally
            {
                // Runs on both success and failure, so the file handle or string reader is always
                // released.
                if (objTextReader != null)
                    objTextReader.Close();
            }
            return objList;
        }

        /// <summary>
        /// Encoding to UTF-8 bytes and loading from a stream lets XmlDocument read the encoding
        /// from the bytes and any declaration. Unparseable text returns null rather than throwing.
        /// </summary>
        private XmlDocument CreateXmlDocFromString(string strXML)
        {
            XmlDocument objXmlDocNew = new XmlDocument();
            try
            {
                byte[] objBytes = Encoding.UTF8.GetBytes(strXML);
                MemoryStream objMemoryStream = new MemoryStream(objBytes);
                objMemoryStream.Flush();
                objMemoryStream.Position = 0;
                objXmlDocNew.Load(objMemoryStream);
            }
            catch (Exception)
            {
                return null;
            }
            return objXmlDocNew;
        }


        /// <summary>
        /// Reads a Master element's attributes into a new MDIE, and unknown attributes are ignored.
        /// A SearchBy other than true or false, or a MasterTypeId that is not an integer, throws;
        /// the exception reaches FDataImport's catch and aborts the whole import.
        /// </summary>
        private MDIE GetMasterDtls(XmlTextReader objTextReader)
        {
            MDIE MasterDtls = new MDIE();
            if (objTextReader.HasAttributes)
            {
                // Walking attributes by index leaves the reader on the last attribute; the Read
                // call in FDataImport then continues with the next node.
                for (int i = 0; i < objTextReader.AttributeCount; i++)
                {
                    objTextReader.MoveToAttribute(i);
                    switch (objTextReader.Name)
                    {

                        case "SearchBy":
                            MasterDtls.SearchBy = Convert.ToBoolean(objTextReader.Value);
                            break;
                        case "MasterName":
                            MasterDtls.MasterName = Convert.ToString(objTextReader.Value);
                            break;
                        case "MasterTypeId":
                            MasterDtls.MasterTypeId = ((objTextReader.Value) == null ? 0 : Convert.ToInt32(objTextReader.Value));
                            break;
                        case "ModuleName":
                            MasterDtls.ModuleName = ((objTextReader.Value) == null ? "" : Convert.ToString(objTextReader.Value));
                            break;
                    }
                }
            }
            return MasterDtls;


        }
        /// <summary>
        /// Reads TableType as an integer and TableName as text; a non-numeric TableType throws and
        /// aborts the import.
        /// </summary>
        private MDIETables GetMasterTables(XmlTextReader objTextReader)
        {
            MDIETables Tables = new MDIETables();
            if (objTextReader.HasAttributes)
            {
                for (int i = 0; i < objTextReader.AttributeCount; i++)
                {
                    objTextReader.MoveToAttribute(i);
                    switch (objTextReader.Name)
                    {
                        case "TableType":
                            Tables.TableType = Convert.ToInt32(objTextReader.Value);
                            break;
                        case "TableName":
                            Tables.TableName = objTextReader.Value.ToString();
                            break;

                    }
                }
            }
            return Tables;
        }
        /// <summary>
        /// Takes DataType and FieldName as text, with no check that the data type name is one the
        /// caller knows.
        /// </summary>
        private MDIEFields GetMasterFields(XmlTextReader objTextReader)
        {
            MDIEFields Fields = new MDIEFields();
            if (objTextReader.HasAttributes)
            {
                for (int i = 0; i < objTextReader.AttributeCount; i++)
                {
                    objTextReader.MoveToAttribute(i);
                    switch (objTextReader.Name)
                    {
                        case "DataType":
                            Fields.DataTypeName = objTextReader.Value.ToString();
                            break;

                        case "FieldName":
                            Fields.FieldName = objTextReader.Value.ToString();
                            break;
                    }
                }
            }
            return Fields;

        }

        /// <summary>
        /// Defaults to false, so a Masters element without IsExportFromMaster turns the flag off. A
        /// value other than true or false, in any letter case, throws.
        /// </summary>
        private bool GetExportType(XmlTextReader objTextReader)
        {
            bool isExportFromMaster = false;

            if (objTextReader.HasAttributes)
            {
                for (int i = 0; i < objTextReader.AttributeCount; i++)
                {
                    objTextReader.MoveToAttribute(i);
                    if (string.Compare(objTextReader.Name, "IsExportFromMaster") == 0)
                    {
                        isExportFromMaster = Convert.ToBoolean(objTextReader.Value);
                    }
                }
            }

            return isExportFromMaster;
        }

        /// <summary>
        /// Maps the prefixed attribute names onto the tree fields, for example iFromTreeId becomes
        /// CopyFromTreeId. Integer attributes must be numeric; boolean attributes treat an empty
        /// string as false and otherwise need true or false.
        /// </summary>
        private MDIETreeFieldNameValue GetMasterTreeRow(XmlTextReader objTextReader)
        {
            MDIETreeFieldNameValue TreeRow = new MDIETreeFieldNameValue();
            if (objTextReader.HasAttributes)
            {
                for (int i = 0; i < objTextReader.AttributeCount; i++)
                {
                    objTextReader.MoveToAttribute(i);
                    switch (objTextReader.Name)
                    {
                        case "iTreeId":
                            TreeRow.TreeId = Convert.ToInt32(objTextReader.Value);
                            break;
                        case "sTreeName":
                            TreeRow.TreeName = objTextReader.Value.ToString();
                            break;
                        case "bIsAuto":
                            // Example: bIsAuto="" gives false, bIsAuto="True" gives true, and
                            // bIsAuto="1" throws a FormatException.
                            TreeRow.bIsAuto = ((objTextReader.Value == "") ? false : Convert.ToBoolean(objTextReader.Value));
                            break;
                        case "bSort":
                            TreeRow.bSort = ((objTextReader.Value == "") ? false : Convert.ToBoolean(objTextReader.Value));
                            break;
                        case "bAlwaysAtZeroLevel":
                            TreeRow.bAlwaysAtZeroLevel = ((objTextReader.Value == "") ? false : Convert.ToBoolean(objTextReader.Value));
                            break;
                        case "bAutoGroup":
                            TreeRow.bAutoGroup = ((objTextReader.Value == "") ? false : Convert.ToBoolean(objTextReader.Value));
                            break;
                        case "bIncludeGroups":
                            TreeRow.bIncludeGroups = ((objTextReader.Value == "") ? false : Convert.ToBoolean(objTextReader.Value));
                            break;
                        case "iFromTreeId":
                            TreeRow.CopyFromTreeId = Convert.ToInt32(objTextReader.Value);
                            break;
                    }
                }
            }
            return TreeRow;

        }

        /// <summary>
        /// Reads the tree id, sequence and field name that link a field to a tree; a non-numeric
        /// iTreeId or iSequence throws and aborts the import.
        /// </summary>
        private MDIETreeFieldDataRow GetMasterTreeFieldRow(XmlTextReader objTextReader)
        {
            MDIETreeFieldDataRow TreeFieldRow = new MDIETreeFieldDataRow();
            if (objTextReader.HasAttributes)
            {
                for (int i = 0; i < objTextReader.AttributeCount; i++)
                {
                    objTextReader.MoveToAttribute(i);
                    switch (objTextReader.Name)
                    {
                        case "iTreeId":
                            TreeFieldRow.TreeId = Convert.ToInt32(objTextReader.Value);
                            break;
                        case "iSequence":
                            TreeFieldRow.Sequence = Convert.ToInt32(objTextReader.Value);
                            break;
                        case "sFieldName":
                            TreeFieldRow.FieldName = Convert.ToString(objTextReader.Value);
                            break;

                    }
                }
            }
            return TreeFieldRow;

        }

        /// <summary>
        /// Every attribute becomes one name/value pair in document order, with no filtering by
        /// name. For example, &lt;Row Code="A1" Name="Cash"/&gt; gives the pairs Code and Name,
        /// with each value passed through FConvert.GetStringFromXMLCompatableString.
        /// </summary>
        private MDIEFieldNameValue[] GetMasterTableDataRow(XmlTextReader objTextReader)
        {

            List<MDIEFieldNameValue> listRow = new List<MDIEFieldNameValue>();
            MDIEFieldNameValue objRow = new MDIEFieldNameValue();
            if (objTextReader.HasAttributes)
            {
                for (int i = 0; i < objTextReader.AttributeCount; i++)
                {
                    objTextReader.MoveToAttribute(i);
                    objRow = new MDIEFieldNameValue();
                    objRow.FieldName = objTextReader.Name.ToString();
                    objRow.Value = FConvert.GetStringFromXMLCompatableString(objTextReader.Value);
                    listRow.Add(objRow);
                }
            }
            return listRow.ToArray();
        }
        /// <summary>
        /// Builds the same pairs as GetMasterTableDataRow but wraps them in a row object. On an
        /// exception it returns that object with MDIEFieldNameValue left unassigned, and it does
        /// not rethrow.
        /// </summary>
        private MDIEFieldDataRow GetMasterTableDataRowTemp(XmlTextReader objTextReader)
        {
            MDIEFieldDataRow objMDIEFieldRecord = new MDIEFieldDataRow();
            try
            {
                List<MDIEFieldNameValue> listRow = new List<MDIEFieldNameValue>();
                MDIEFieldNameValue objRow = new MDIEFieldNameValue();
                if (objTextReader.HasAttributes)
                {
                    for (int i = 0; i < objTextReader.AttributeCount; i++)
                    {
                        objTextReader.MoveToAttribute(i);
                        string strName = objTextReader.Name;
                        objRow = new MDIEFieldNameValue();
                        objRow.FieldName = objTextReader.Name.ToString();
                        objRow.Value = FConvert.GetStringFromXMLCompatableString(objTextReader.Value);
                        listRow.Add(objRow);
                    }
                }
                objMDIEFieldRecord.MDIEFieldNameValue = listRow.ToArray();
            }
            catch (Exception)
            { }
            return objMDIEFieldRecord;
        }
        /// <summary>
        /// Returns the first TableName attribute's value, or an empty string when the element has
        /// none.
        /// </summary>
        private string GetTableName(XmlTextReader objTextReader)
        {
            string strTableName = "";
            if (objTextReader.HasAttributes)
            {
                for (int i = 0; i < objTextReader.AttributeCount; i++)
                {
                    objTextReader.MoveToAttribute(i);
                    if (String.Compare(objTextReader.Name, "TableName") == 0)
                    {
                        strTableName = objTextReader.Value.ToString();
                        break;
                    }
                }
            }
            return strTableName;
        }
    }
}

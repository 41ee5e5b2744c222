/*
 * Supplies the data, SQL text and saved settings behind an advanced filter screen. FilterClass
 * describes each filter field and the per-control settings it carries. FilterCommon builds a
 * compare-with list and a date-range tree from enums, finds a chosen node in a ComboTreeViewModel
 * tree, and turns an array of AdvanceFilterQuery rows into a condition string. That string relies
 * on the id-to-SQL Hashtables filled by LoadIdAsKey, so conjunction and operator ids must stay
 * aligned with those tables. Field choices are saved as XML in one file per company, and small
 * helpers build Grid rows, columns and headers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Focus.Common.DataStructs;
using System.Linq;
using Focus.Common;

namespace FControls
{
    public class FilterClass
    {
        /// <summary>
        /// Each alias below shares its target's underlying value, so parsing any of these names
        /// yields the same control value, and code switching on the value cannot tell an alias from
        /// its target; ToString on such a value may return any of its names.
        /// </summary>
        public enum FilterControlType
        {
            DatePicker,  //For Date Types
            OptionControl,
            TextBox,    //For Text Types
            ComboBox,
            TimePicker,
            CheckBox,
            FComboBox,
            TreeComboBox,
            // the names other screens give the same inputs
            Option = OptionControl,
            Textbox = TextBox,
            Checkbox = CheckBox,
            DateD = DatePicker,
            TimeTime = TimePicker,
            Combo = ComboBox,
            DateTimePicker = DatePicker,
            Combobox = ComboBox,
            Date = DatePicker,
            DateTime = DatePicker,
            CTLTextBox = TextBox,
            CTLCheckBox = CheckBox,
            CTLDateTimePicker = DatePicker,
            CTLTimePicker = TimePicker,
            CTlLookUpAddEdit = OptionControl,
            DatePickerEX = DatePicker,
            OptionInt = OptionControl,
            // the names 028's copy-document screen gives the same inputs
            FTextBox = TextBox,
            FDateTime = DatePicker,
            FOptionControl = OptionControl,
            FCheckBox = CheckBox
        }

        public class DatePickerDet
        {
            public bool ShowCheckBox { get; set; }
        }

        public class OptionControlDet
        {
            public OptionControlType OptionType { get; set; }
            public int MasterTypeId { get; set; }
            public string TableOrViewName { get; set; }
            public string DisplayColumn { get; set; }
            public string PrimaryColumn { get; set; }
            public string Filter { get; set; }
            public GroupType IncludeGroups { get; set; }
        }

        public class ComboboxDet
        {
            public IdNamePair[] ComboItemSource { get; set; }
            public bool IsMandatory { get; set; }
        }

        public class TextBoxDet
        {
            public FTextBox.FTextBoxType TextBoxType { get; set; }
            public string WaterMark { get; set; }
            public bool IsMandatory { get; set; }
            public bool IsFTextBox { get; set; }
            public Int16 DecimalPrecision { get; set; }
        }

        public class TreeViewDet
        {
            public List<ComboTreeViewModel> TreeViewModelSource { get; set; }
        }

        /// <summary>
        /// FilterCommon's name lookup matches a tree node by FieldName together with ParentId, so
        /// the same name may appear under different parents.
        /// </summary>
        public class DynamicFilterFields
        {
            public int Id { get; set; }
            public string FieldName { get; set; }
            public string FieldHeader { get; set; }
            public bool IsDefault { get; set; }
            public FilterControlType ControlType { get; set; }
            public OptionControlDet OptionControlSettings { get; set; }
            public ComboboxDet ComboBoxSettings { get; set; }
            public TextBoxDet TextboxSettings { get; set; }
            public DatePickerDet DatePickerSettings { get; set; }
            public string Value { get; set; }
            public int ISelectedId { get; set; }
            public MasterDataType MasterDataType { get; set; }
            public bool IsChecked { get; set; }
            public string DefaultValue { get; set; }
            public TreeViewDet TreeViewSettings { get; set; }
            /// <summary>
            /// Compared by the GetSelectedField overloads; in the id lookup a value of 0 or less
            /// passed as the search ParentId means the parent is ignored.
            /// </summary>
            public int ParentId { get; set; }           
        }
    }

    /// <summary>
    /// Root object of the per-company XML settings file; XmlSerializer writes and reads it through
    /// CreateXMLFileForAdvanceSearch and GetAdvanceSearchCriteria, so it relies on the implicit
    /// public constructor and the public Fields list.
    /// </summary>
    [Serializable]
    public class FilterCustomizationDetails
    {
        public List<IdNameTag> Fields { get; set; }
    }

    public static class FilterCommon
    {
        /// <summary>
        /// Lists every CompareWith member except Child as id/name pairs, taking the name from the
        /// member name rather than any description; returns null if anything throws.
        /// </summary>
        public static List<IdNamePair> GetCompareWithDetails()
        {
            try
            {
                // Values are converted to int so each can be compared with Child's value and
                // stored as an IdNamePair ID.
                List<int> lstComparer = Enum.GetValues(typeof(CompareWith)).Cast<CompareWith>().Select(v => Convert.ToInt32(v)).ToList();
                List<IdNamePair> lstItems = new List<IdNamePair>(10);
                foreach (int item in lstComparer)
                {
                    // Child is left out, so it never appears in this list or in the compare-with
                    // Hashtables filled from it.
                    if (item != ((Int32)CompareWith.Child))
                    {
                        IdNamePair objItem = new IdNamePair()
                        {
                            ID = item,
                            Name = ((CompareWith)item).ToString()
                        };
                        lstItems.Add(objItem);
                    }
                }
                return lstItems;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Builds a two-level tree for a date-range picker: five parent nodes (Fiscal Year, Fiscal
        /// Quarter, Calendar Month, Calendar Week, Day), each holding one leaf per member of its
        /// enum, with the member's int value as Id and its description as label. Returns null if
        /// anything throws.
        /// </summary>
        public static List<ComboTreeViewModel> GetDateRangeDetails()
        {
            try
            {
                List<ComboTreeViewModel> objListsRoot = new List<ComboTreeViewModel>(10);               

                #region FiscalYear

                List<int> lstFiscalYear = Enum.GetValues(typeof(FiscalYear)).Cast<FiscalYear>().Select(v => Convert.ToInt32(v)).ToList();
                List<ComboTreeViewModel> lstChilds = null;
                lstChilds = new List<ComboTreeViewModel>(10);
                foreach (int item in lstFiscalYear)
                {
                    // ToDescription falls back to the member name, so members without a
                    // Description attribute still get a label.
                    lstChilds.Add(new ComboTreeViewModel(((FiscalYear)item).ToDescription(), null) { Id = item });
                }
                // Parent nodes are flagged IsParent and start expanded; no Id is assigned to them.
                objListsRoot.Add(new ComboTreeViewModel("Fiscal Year", lstChilds) { IsParent = true, IsExpanded = true });
                #endregion

                #region FiscalQuarter

                List<int> lstFiscalQuarter = Enum.GetValues(typeof(FiscalQuarter)).Cast<FiscalQuarter>().Select(v => Convert.ToInt32(v)).ToList();
                lstChilds = new List<ComboTreeViewModel>(10);
                foreach (int item in lstFiscalQuarter)
                {
                    lstChilds.Add(new ComboTreeViewModel(((FiscalQuarter)item).ToDescription(), null) { Id = item });
                }
                objListsRoot.Add(new ComboTreeViewModel("Fiscal Quarter", lstChilds) { IsParent = true, IsExpanded = true });
                #endregion

                #region CalendarMonth

                List<int> lstCalendarMonth = Enum.GetValues(typeof(CalendarMonth)).Cast<CalendarMonth>().Select(v => Convert.ToInt32(v)).ToList();
                lstChilds = new List<ComboTreeViewModel>(10);
                foreach (int item in lstCalendarMonth)
                {
                    lstChilds.Add(new ComboTreeViewModel(((CalendarMonth)item).ToDescription(), null) { Id = item });
                }
                objListsRoot.Add(new ComboTreeViewModel("Calendar Month", lstChilds) { IsParent = true, IsExpanded = true });
                #endregion

                #region CalendarWeek

                List<int> lstCalendarWeek = Enum.GetValues(typeof(CalendarWeek)).Cast<CalendarWeek>().Select(v => Convert.ToInt32(v)).ToList();
                lstChilds = new List<ComboTreeViewModel>(10);
                foreach (int item in lstCalendarWeek)
                {
                    lstChilds.Add(new ComboTreeViewModel(((CalendarWeek)item).ToDescription(), null) { Id = item });
                }
                objListsRoot.Add(new ComboTreeViewModel("Calendar Week", lstChilds) { IsParent = true, IsExpanded = true });
                #endregion

                #region CalendarDay

                List<int> lstCalendarDay = Enum.GetValues(typeof(CalendarDay)).Cast<CalendarDay>().Select(v => Convert.ToInt32(v)).ToList();
                lstChilds = new List<ComboTreeViewModel>(10);
                foreach (int item in lstCalendarDay)
                {
                    lstChilds.Add(new ComboTreeViewModel(((CalendarDay)item).ToDescription(), null) { Id = item });
                }
                objListsRoot.Add(new ComboTreeViewModel("Day", lstChilds) { IsParent = true, IsExpanded = true });
                #endregion

                return objListsRoot;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Fills the table with CompareWith id to name. Hashtable.Add throws on a key already
        /// present, so the table must start empty, and the list from GetCompareWithDetails must not
        /// be null.
        /// </summary>
        public static void LoadCompareWithIdAsKeyToHashTable(ref System.Collections.Hashtable CompareWithHashTable)
        {
            List<IdNamePair> lstItems = GetCompareWithDetails();
            for (int i = 0; i < lstItems.Count; i++)
            {
                CompareWithHashTable.Add(lstItems[i].ID, lstItems[i].Name);
            }
        }

        /// <summary>
        /// Same list the other way round, name to id, for turning a shown name back into its
        /// CompareWith id; the empty-table rule holds here too.
        /// </summary>
        public static void LoadCompareWithIdAsValueToHashTable(ref System.Collections.Hashtable CompareWithHashTable)
        {
            List<IdNamePair> lstItems = GetCompareWithDetails();
            for (int i = 0; i < lstItems.Count; i++)
            {
                CompareWithHashTable.Add(lstItems[i].Name, lstItems[i].ID);
            }
        }

        /// <summary>
        /// Depth-first, pre-order search: each node is tested before its children, and the first
        /// match in that order wins. A node matches when its Id equals FieldId and either ParentId
        /// is 0 or less or its DynamicField.ParentId equals ParentId; a node without a DynamicField
        /// never matches a positive ParentId, because the null-conditional yields null. Returns
        /// null when nothing matches or anything throws.
        /// </summary>
        public static ComboTreeViewModel GetSelectedField(List<ComboTreeViewModel> DataSource, int FieldId, int ParentId)
        {
            try
            {
                for (int i = 0; i < DataSource.Count; i++)
                {
                    if (DataSource[i].Id == FieldId)
                    {
                        // For FieldId 5 and ParentId 0 the first node with Id 5 is returned
                        // wherever it sits; with ParentId 2, a node with Id 5 whose
                        // DynamicField.ParentId is 3 is passed over and the search goes on into
                        // its children.
                        if (ParentId <= 0 || DataSource[i].DynamicField?.ParentId == ParentId)
                        {
                            return DataSource[i];
                        }
                    }
                    if (DataSource[i].Children != null)
                    {
                        ComboTreeViewModel selectedField = GetSelectedField(DataSource[i].Children, FieldId, ParentId);
                        if (selectedField != null)
                            return selectedField;
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }


        /// <summary>
        /// Same depth-first search keyed on DynamicField.FieldName, compared with the ordinal,
        /// case-sensitive string ==, and on an exact ParentId, so 0 here only matches fields whose
        /// ParentId is 0. Nodes without a DynamicField cannot match, but their children are still
        /// searched.
        /// </summary>
        public static ComboTreeViewModel GetSelectedField(List<ComboTreeViewModel> DataSource, string FieldName, int ParentId)
        {
            try
            {
                for (int i = 0; i < DataSource.Count; i++)
                {
                    if (DataSource[i].DynamicField != null)
                    {
                        if (DataSource[i].DynamicField.FieldName == FieldName && DataSource[i].DynamicField.ParentId == ParentId)
                        {
                            return DataSource[i];
                        }
                    }
                    if (DataSource[i].Children != null)
                    {
                        ComboTreeViewModel selectedField = GetSelectedField(DataSource[i].Children, FieldName, ParentId);
                        if (selectedField != null)
                            return selectedField;
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Finds the node a saved AdvanceFilterQuery row points at, in the same depth-first order,
        /// by FieldId plus where the node sits in the tree. Without TreeData only a root node, one
        /// with no Parent, can match.
        /// </summary>
        public static ComboTreeViewModel GetSelectedField(List<ComboTreeViewModel> DataSource, AdvanceFilterQuery AdvFilterQuery, int ParentId)
        {
            try
            {
                for (int i = 0; i < DataSource.Count; i++)
                {
                    if (DataSource[i].Id == AdvFilterQuery.FieldId)
                    {
                        if (AdvFilterQuery.TreeData != null)
                        {
                            // A node with a grandparent is matched on the grandparent's Id against
                            // TreeData.ParentId when that is positive; otherwise its direct
                            // parent's Id must equal TreeData.SubParentId. A root node is matched
                            // on its DynamicField.ParentId against SubParentId instead. A node
                            // whose grandparent test fails is not retried against SubParentId.
                            if (DataSource[i].Parent != null)
                            {
                                if (DataSource[i].Parent.Parent != null && AdvFilterQuery.TreeData.ParentId > 0)
                                {
                                    // For TreeData with ParentId 4 and SubParentId 9, a leaf under
                                    // parent 9 under grandparent 4 matches, while the same leaf
                                    // under grandparent 7 does not, even though its parent is 9.
                                    if (DataSource[i].Parent.Parent.Id == AdvFilterQuery.TreeData.ParentId)
                                    {
                                        return DataSource[i];
                                    }
                                }
                                else if (DataSource[i].Parent.Id == AdvFilterQuery.TreeData.SubParentId)
                                {
                                    return DataSource[i];
                                }
                            }
                            else if (DataSource[i].DynamicField != null && DataSource[i].DynamicField.ParentId == AdvFilterQuery.TreeData.SubParentId)
                            {
                                return DataSource[i];
                            }
                        }
                        else if (AdvFilterQuery.TreeData == null && DataSource[i].Parent == null)
                        {
                            return DataSource[i];
                        }
                    }
                    if (DataSource[i].Children != null)
                    {
                        ComboTreeViewModel selectedField = GetSelectedField(DataSource[i].Children, AdvFilterQuery, ParentId);
                        if (selectedField != null)
                            return selectedField;
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Fills three empty Hashtables keyed by id for GetFilterString: conjunction ids 0 to 10
        /// map to SQL keywords and the bracket forms that open or close groups, operator ids 0 to
        /// 10 to SQL operator text, and compare-with ids to names. Hashtable.Add throws on
        /// duplicate keys, so each table must be new.
        /// </summary>
        public static void LoadIdAsKey(ref System.Collections.Hashtable objConjunction, ref System.Collections.Hashtable objOperators, ref System.Collections.Hashtable objCompareWith)
        {
            objConjunction.Add(0, "WHERE");
            objConjunction.Add(1, "WHERE(");
            objConjunction.Add(2, "AND");
            objConjunction.Add(3, "AND(");
            objConjunction.Add(4, ") AND");
            objConjunction.Add(5, ") AND (");
            objConjunction.Add(6, "OR");
            objConjunction.Add(7, "OR (");
            objConjunction.Add(8, ") OR");
            objConjunction.Add(9, ") OR (");
            objConjunction.Add(10, ")");

            objOperators.Add(0, "=");
            objOperators.Add(1, "<>");
            objOperators.Add(2, "<");
            objOperators.Add(3, ">");
            objOperators.Add(4, "<=");
            objOperators.Add(5, ">=");
            // GetFilterString writes its own null-or-blank test for operators 6 and 7 and never
            // reads these two entries.
            objOperators.Add(6, "=''");
            objOperators.Add(7, "<>''");
            objOperators.Add(8, "LIKE");
            objOperators.Add(9, "NOT LIKE");
            // Contains opens a quoted pattern and a LOWER call here, and GetFilterString closes
            // both with %') after the value: for column Title and value ab the result is
            // LOWER(Title) LIKE LOWER(N'%ab%').
            objOperators.Add(10, "LIKE LOWER(N'%");

            FilterCommon.LoadCompareWithIdAsKeyToHashTable(ref objCompareWith);
        }

        /// <summary>
        /// Reverse tables for mapping selections back to ids. Conjunctions are keyed by the same
        /// SQL text, but operators are keyed by labels such as Equal to rather than by SQL symbols,
        /// so the two operator tables are not inverses of each other. Ids follow the same 0 to 10
        /// order as LoadIdAsKey.
        /// </summary>
        public static void LoadIdAsValue(ref System.Collections.Hashtable objConjunction, ref System.Collections.Hashtable objOperators, ref System.Collections.Hashtable objCompareWith)
        {
            objConjunction.Add("WHERE", 0);
            objConjunction.Add("WHERE(", 1);
            objConjunction.Add("AND", 2);
            objConjunction.Add("AND(", 3);
            objConjunction.Add(") AND", 4);
            objConjunction.Add(") AND (", 5);
            objConjunction.Add("OR", 6);
            objConjunction.Add("OR (", 7);
            objConjunction.Add(") OR", 8);
            objConjunction.Add(") OR (", 9);
            objConjunction.Add(")", 10);

            objOperators.Add("Equal to", 0);
            objOperators.Add("Not Equal to", 1);
            objOperators.Add("Less than", 2);
            objOperators.Add("Greater than", 3);
            objOperators.Add("Less than or equal to", 4);
            objOperators.Add("Greater than or equal to", 5);
            objOperators.Add("Is Blank", 6);
            objOperators.Add("Is Not Blank", 7);
            objOperators.Add("Begin With", 8);
            objOperators.Add("Does Not Begin With", 9);
            objOperators.Add("Contains", 10);

            FilterCommon.LoadCompareWithIdAsValueToHashTable(ref objCompareWith);
        }

        /// <summary>
        /// Turns filter rows into one SQL condition string in array order: each row adds its
        /// conjunction text and then, unless that conjunction is the bare closing bracket, a
        /// condition on detail.Name. Brackets balance only if the rows' conjunctions open and close
        /// them in pairs. Null or empty input gives an empty string.
        /// </summary>
        public static string GetFilterString(AdvanceFilterQuery[] objAdvFilter)
        {
            if (objAdvFilter == null || objAdvFilter.Length == 0)
                return string.Empty;

            StringBuilder QualifiedStrBuilder = new StringBuilder();

            try
            {
                System.Collections.Hashtable objConjunction = new System.Collections.Hashtable();
                System.Collections.Hashtable objOperators = new System.Collections.Hashtable();
                System.Collections.Hashtable objCompareWith = new System.Collections.Hashtable();

                FilterCommon.LoadIdAsKey(ref objConjunction, ref objOperators, ref objCompareWith);

                foreach (var detail in objAdvFilter)
                {
                    if (objAdvFilter != null)
                    {
                        // The id must be a key loaded by LoadIdAsKey; an unknown id returns null
                        // from the Hashtable, ToString then throws, and the catch rethrows it.
                        QualifiedStrBuilder.Append(objConjunction[detail.Conjunction].ToString() + " ");

                        // Conjunction 10 only closes a bracket group, so such a row adds no
                        // condition.
                        if (detail.Conjunction != 10)
                        {
                            // Blank tests replace the operator entirely: ISNULL treats NULL as
                            // empty and LTRIM/RTRIM makes whitespace-only values count as blank,
                            // so the compare value is not used.
                            if (detail.Operator == 6) //For empty
                            {
                                QualifiedStrBuilder.Append(string.Format("(ISNULL({0}, '') = '' OR LEN(LTRIM(RTRIM({0}))) = 0) ", detail.Name));
                            }
                            else if (detail.Operator == 7) //For not empty
                            {
                                QualifiedStrBuilder.Append(string.Format("(ISNULL({0}, '') <> '' OR LEN(LTRIM(RTRIM({0}))) <> 0) ", detail.Name));
                            }
                            else
                            {
                                // Contains lowercases the column so that, together with the LOWER
                                // around the pattern, the match ignores case.
                                if (detail.Operator != 10)
                                {
                                    QualifiedStrBuilder.Append(string.Format("{0} ", detail.Name));
                                }
                                else
                                {
                                    //For contains
                                    QualifiedStrBuilder.Append(string.Format("LOWER({0}) ", detail.Name));
                                }
                                // The value type decides the literal form: numeric-like types get
                                // an unquoted number, string types a quoted Unicode literal or a
                                // raw expression.
                                switch (detail.iValueType)
                                {
                                    case MasterDataType.Check:
                                    case MasterDataType.Tag:
                                    case MasterDataType.Numeric:
                                    case MasterDataType.Numeric_Percentage:
                                    case MasterDataType.Currency:
                                    case MasterDataType.Boolean:
                                    case MasterDataType.RPM_Sequence:
                                    case MasterDataType.ReportFilter_Text:
                                    case MasterDataType.ReportFilter_Number:
                                        {
                                            QualifiedStrBuilder.Append(objOperators[detail.Operator].ToString() + " ");
                                            decimal value = default(decimal);
                                            // TryParse leaves 0 when the text is not a number, so
                                            // operator 3 with CompareValue 12.5 on column Amount
                                            // gives Amount > 12.5, while abc gives Amount > 0.
                                            decimal.TryParse(detail.CompareValue, out value);
                                            QualifiedStrBuilder.Append(value + " ");
                                            break;
                                        }
                                    case MasterDataType.String:
                                    case MasterDataType.Text:
                                        {
                                            // A comma in the value swaps the operator for IN, and
                                            // the branches below still append the value.
                                            if (detail.CompareValue.Contains(","))
                                                QualifiedStrBuilder.Append(" IN");
                                            else
                                                QualifiedStrBuilder.Append(objOperators[detail.Operator].ToString() ?? "");

                                            // Begin With and its negation, ids 8 and 9, append a
                                            // prefix pattern: for column Name, value O'Brien and
                                            // CompareWith.Value the text is Name LIKE
                                            // N'O''Brien%', with single quotes doubled so the
                                            // value stays one literal. For other compare-with
                                            // kinds the value is appended as written, as an SQL
                                            // expression.
                                            if (detail.Operator == 8 || detail.Operator == 9)
                                            {
                                                if (detail.CompareWith == (int)CompareWith.Value)
                                                    QualifiedStrBuilder.Append(" N'" + detail.CompareValue.Replace("'", "''") + "%' ");
                                                else
                                                    QualifiedStrBuilder.Append(" " + detail.CompareValue + " ");
                                            }
                                            else if (detail.Operator == 10)
                                            {
                                                if (detail.CompareWith == (int)CompareWith.Value)
                                                    QualifiedStrBuilder.Append(detail.CompareValue.Replace("'", "''") + "%') ");
                                                else
                                                    QualifiedStrBuilder.Append(" " + detail.CompareValue + " ");
                                            }
                                            else if (detail.Operator == 6 || detail.Operator == 7)
                                            {
                                                QualifiedStrBuilder.Append(" " + detail.CompareValue + " ");
                                            }
                                            else if (detail.CompareWith == (int)CompareWith.Value)
                                            {
                                                // A group node's CompareValue is appended unquoted,
                                                // so it must already be valid SQL text; a plain
                                                // value with operator 0 gives, for example, Name =
                                                // N'abc'.
                                                if (detail.TreeData != null && detail.TreeData.IsGroup)
                                                    QualifiedStrBuilder.Append(detail.CompareValue);
                                                else
                                                    QualifiedStrBuilder.Append(" N'" + detail.CompareValue.Replace("'", "''") + "' ");
                                            }
                                            else
                                                QualifiedStrBuilder.Append(" " + detail.CompareValue + " ");
                                            break;
                                        }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            return QualifiedStrBuilder.ToString();
        }

        //Get XML File path
        public static string GetAdvanceSearchPath()
        {
            // One settings file per company, named with GlobalPref.iCompId and kept under ERPXML
            // in the application base directory.
            return AppDomain.CurrentDomain.BaseDirectory + "ERPXML\\AdvFilterSettings" + GlobalPref.iCompId + ".xml";
        }

        public static string GetPrevAdvanceSearchPath()
        {
            // Path without a company suffix, read only so an existing file there can be moved to
            // the company path.
            return AppDomain.CurrentDomain.BaseDirectory + "ERPXML\\AdvFilterSettings.xml";
        }

        //Get XML File details
        public static FilterCustomizationDetails GetAdvanceSearchCriteria()
        {
            // When the company file is missing, the shared file is moved, not copied, to the
            // company name, so whichever company loads first takes over those settings and later
            // companies find nothing to move; with neither file present the result is null.
            string strFilePath = GetAdvanceSearchPath();
            if (!File.Exists(strFilePath))
            {
                string strPrevFilePath = GetPrevAdvanceSearchPath();
                if (File.Exists(strPrevFilePath))
                {
                    File.Move(strPrevFilePath, strFilePath);
                }
                else
                    return null;
            }

            XmlTextReader xmlreader = null;
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(FilterCustomizationDetails));
                xmlreader = new XmlTextReader(strFilePath);
                // Any read or format error returns null, the same as a missing file, and the
                // finally block closes the reader either way.
                return (FilterCustomizationDetails)serializer.Deserialize(xmlreader);
            }
            catch (Exception ex)
            {
                return null;
            }
            finally
            {
                if (xmlreader != null)
                    xmlreader.Close();
            }
        }

        /// <summary>
        /// Writes the criteria as XML to the company path, replacing any existing file; a null
        /// argument throws at GetType.
        /// </summary>
        public static void CreateXMLFileForAdvanceSearch(FilterCustomizationDetails AdvanceSearchCriteria)
        {
            XmlSerializer serializer = null;            

            serializer = new XmlSerializer(AdvanceSearchCriteria.GetType());
            string strFilePath = GetAdvanceSearchPath();
            // The file is deleted first because FileMode.OpenOrCreate does not truncate, so a
            // shorter document written over a longer one would leave stale bytes after it and
            // break later deserialization.
            if (File.Exists(strFilePath))
                File.Delete(strFilePath);

            using (FileStream fs = new FileStream(strFilePath, FileMode.OpenOrCreate))
            {
                using (StreamWriter assetWriter = new StreamWriter(fs))
                {
                    serializer.Serialize(assetWriter, AdvanceSearchCriteria);
                    assetWriter.Close();
                }
            }
        }

        // Add a Row to Grid.RowDefinitions
        public static RowDefinition AddRow(string StrSize)
        {
            RowDefinition LocalRD = new RowDefinition();
            System.Windows.GridLengthConverter LocalConv = new System.Windows.GridLengthConverter();

            try
            {
                // GridLengthConverter accepts forms such as Auto, 120 or 2*; any string it rejects
                // falls back to a single star share.
                LocalRD.Height = (System.Windows.GridLength)LocalConv.ConvertFromString(StrSize);
            }
            catch
            {
                LocalRD.Height = (System.Windows.GridLength)LocalConv.ConvertFromString("*");
            }
            return LocalRD;
        }
        // Add a Column to the Grid.ColumnDefinitions
        public static ColumnDefinition AddColumn(string StrSize)
        {
            ColumnDefinition LocalCD = new ColumnDefinition();
            System.Windows.GridLengthConverter LocalConv = new System.Windows.GridLengthConverter();

            try
            {
                // Same parse as AddRow with the same single-star fallback, applied to Width.
                LocalCD.Width = (System.Windows.GridLength)LocalConv.ConvertFromString(StrSize);
            }
            catch
            {
                LocalCD.Width = (System.Windows.GridLength)LocalConv.ConvertFromString("*");
            }
            return LocalCD;
        }

        /// <summary>
        /// Prefixes the field header with a non-blank parent header, so Customer and Name give
        /// Customer - Name; a null, empty or whitespace parent returns the field header alone.
        /// </summary>
        public static string GetMasterControlHeader(string ParentHeader, FilterClass.DynamicFilterFields objField)
        {
            string ControlHeader = objField.FieldHeader;
            if (!string.IsNullOrWhiteSpace(ParentHeader))
            {
                return string.Format("{0} - {1}", ParentHeader, objField.FieldHeader);
            }
            else
                return ControlHeader;
        }
    }
}

/*
 * Wraps the advanced-filter grid grdAdvanced and converts between the program's _Filter records
 * and the grid's AdvanceFilterQuery rows. Callers set options such as date range, voucher-specific
 * mode, report id, compare fields and master fields first, because the private LoadVoucherFields
 * reads them when it pushes the field list to the grid. A load ends by writing the stored filters
 * into the grid and returning its display text. Reading FilterSource goes the other way and
 * rebuilds the filters from whatever the grid holds at that moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using Focus.Common.DataStructs;
using Focus.Common.UI;
using FControls;
using Focus.RD.DataStructs;

namespace Focus.Common.UI
{
    public partial class grdReportFilter : Grid
    {
        /// <summary>
        /// Field list offered to the grid; GetFieldName also searches it to turn field ids into
        /// display names.
        /// </summary>
        IdNamePair[] m_arrFilterDataSource;
        /// <summary>
        /// Stored filters; while this is null, SetFilter pushes no rows and returns an empty
        /// string.
        /// </summary>
        _Filter[] m_arrFilter;
        /// <summary>
        /// Set only by the three-argument LoadVoucherFields; any value other than Normal makes the
        /// grid load voucher-specific fields, just as m_bVoucherSpecific does.
        /// </summary>
        TransactionSetType m_objTransactionSetType;
        IdNamePair[] m_arrCompareData = null;
        TranMasterData[] m_arrTotalMasterFields = null;
        uint m_iReportId;
        /// <summary>
        /// Write-only; it reaches the grid's EnableBetweenDates only at the next field load, not at
        /// once.
        /// </summary>
        public bool IsDateRangeOption
        {
            set { m_bDateRangeOption = value; }
        }

        private bool m_bDateRangeOption;
        private bool m_bVoucherSpecific;
        /// <summary>
        /// Write-only; it is read only at the next field load.
        /// </summary>
        public bool VoucherSpecific
        {
            set { m_bVoucherSpecific = value; }
        }
        public bool EnableBetweenDocNos
        {
            set { grdAdvanced.EnableBetweenDocNos = value; }
        }

        public uint ReportId
        {
            get { return m_iReportId; }
            set { m_iReportId = value; }
        }

        public IdNamePair[] CompareDataSource
        {
            get { return m_arrCompareData; }
            set { m_arrCompareData = value; }
        }

        public TranMasterData[] TotalMasterFields
        {
            get { return m_arrTotalMasterFields; }
            set { m_arrTotalMasterFields = value; }
        }

        /// <summary>
        /// Setting this reloads the grid at once, so options changed afterwards need RefreshFilter
        /// to take effect.
        /// </summary>
        public IdNamePair[] FilterDataSource
        {
            set
            {
                m_arrFilterDataSource = value;
                LoadVoucherFields();
            }
        }
        /// <summary>
        /// The getter rebuilds the array from the grid on every read, so edits made in the grid are
        /// returned; the setter stores the array and pushes it into the grid.
        /// </summary>
        public _Filter[] FilterSource
        {
            get
            {
                GetFilter();
                return m_arrFilter;
            }
            set
            {
                m_arrFilter = value;
                SetFilter();
            }
        }
        public grdReportFilter()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Drops both stored arrays and empties the grid, while options such as ReportId and the
        /// compare fields stay set.
        /// </summary>
        public void clear()
        {
            m_arrFilter = null;
            m_arrFilterDataSource = null;
            grdAdvanced.Clear();
        }
        /// <summary>
        /// Keeps the field list but discards the stored filters, so the reload pushes no filter
        /// rows and returns an empty string.
        /// </summary>
        public void RefreshFilter()
        {
            m_arrFilter = null;
            LoadVoucherFields();
        }

        public string LoadVoucherFields(IdNamePair[] arrFields)
        {
            // Round-trips the fields through FConvert's byte conversion and keeps the result; the
            // as-cast gives null when the result is not an IdNamePair array.
            m_arrFilterDataSource = FConvert.ByteArrayToObject(FConvert.ObjectToByteArray(arrFields)) as IdNamePair[];
            return LoadVoucherFields();
        }

        /// <summary>
        /// Unlike the one-argument overload, this also replaces the stored filters and the
        /// transaction set type, which defaults to Normal.
        /// </summary>
        public string LoadVoucherFields(IdNamePair[] arrFields,_Filter[] arrFilter, TransactionSetType objTransactionSetType=TransactionSetType.Normal)
        {
            m_objTransactionSetType = objTransactionSetType;
            m_arrFilter = arrFilter;
            m_arrFilterDataSource = FConvert.ByteArrayToObject(FConvert.ObjectToByteArray(arrFields)) as IdNamePair[];
            return LoadVoucherFields();
        }
        string LoadVoucherFields()
        {
            // Options are copied onto the grid on every load, which is why changes to them wait
            // for the next load.
            grdAdvanced.EnableBetweenDates = m_bDateRangeOption;
            // The advanced filter opens on loading only when there is at least one field; a null
            // or empty list keeps it closed.
            grdAdvanced.ShowAdvanceFilterOnLoading = m_arrFilterDataSource != null && m_arrFilterDataSource.Length > 0;
            // When master fields are present they go to the field builder as a second source; in
            // both calls the last argument is true when either voucher-specific flag applies.
            if (m_arrTotalMasterFields != null && m_arrTotalMasterFields.Length > 0)
            {
                grdAdvanced.FilterDataSourceExt = GeneralCommon.LoadAdvanceFilterFieldsEx(m_arrFilterDataSource, m_arrTotalMasterFields,
                                                                    m_bVoucherSpecific || m_objTransactionSetType != TransactionSetType.Normal);
            }
            else
            {
                grdAdvanced.FilterDataSourceExt = GeneralCommon.LoadAdvanceFilterFieldsEx(m_arrFilterDataSource,
                                                                    m_bVoucherSpecific || m_objTransactionSetType != TransactionSetType.Normal);
            }

            // A report id of zero counts as none and leaves the grid's ScreenId unchanged.
            if (m_iReportId > 0)
                grdAdvanced.ScreenId = (int)m_iReportId;
            if (m_arrCompareData != null)
                grdAdvanced.CompareWithFieldDataSource = GetCompareFields();

            // Pushes the stored filters last, after the grid has its new fields, so GetFieldName
            // resolves ids against the current list.
            return SetFilter();
        }

        private void GetFilter()
        {
            int iCount;
            _Filter objFilter = null;
            List<_Filter> lstFilters = new List<_Filter>();
            AdvanceFilterQuery[] objAdvanceFilter = null;
            objAdvanceFilter = grdAdvanced.AdvanceFilterQuery;

            if (objAdvanceFilter != null)
            {
                for (iCount = 0; iCount < objAdvanceFilter.Length; iCount++)
                {
                    objFilter = new _Filter();
                    // The grid's integer codes are cast straight to the enums, so both sides must
                    // use the same numbering.
                    objFilter.Conjuction = (Conjuction)objAdvanceFilter[iCount].Conjunction;
                    objFilter.FieldId = objAdvanceFilter[iCount].FieldId;
                    objFilter.CompareValue = objAdvanceFilter[iCount].CompareValue;
                    // For a row without tree data, CompareText, DataType and SubParentId stay at
                    // their defaults.
                    if (objAdvanceFilter[iCount].TreeData != null)
                    {
                        objFilter.SubParentId = objAdvanceFilter[iCount].TreeData.SubParentId;
                        if (objAdvanceFilter[iCount].TreeData.DataType == (int)FieldDataType.VoucherRefType)
                        {
                            objFilter.CompareText = objAdvanceFilter[iCount].CompareText;
                            // A voucher-reference row named "Name" is typed as Voucher; other
                            // voucher-reference rows keep their data type code cast to
                            // MasterDataType.
                            if (objAdvanceFilter[iCount].Name == "Name")
                                objFilter.DataType = MasterDataType.Voucher;
                            else
                                objFilter.DataType = (MasterDataType)objAdvanceFilter[iCount].TreeData.DataType;
                            objFilter.SubParentId = objAdvanceFilter[iCount].TreeData.SubParentId;
                            objFilter.IsGroup = objAdvanceFilter[iCount].TreeData.IsGroup;
                        }
                        else if (objAdvanceFilter[iCount].TreeData.DataType == (int)FieldDataType.Numeric ||
                                    objAdvanceFilter[iCount].TreeData.DataType == (int)FieldDataType.ControlGroup)
                        {
                            objFilter.CompareText = objAdvanceFilter[iCount].CompareText;
                            objFilter.DataType = (MasterDataType)objAdvanceFilter[iCount].TreeData.DataType;
                        }
                        else
                        {
                            objFilter.CompareText = objAdvanceFilter[iCount].CompareText;
                            objFilter.DataType = (MasterDataType)objAdvanceFilter[iCount].TreeData.DataType;
                        }
                    }
                    // Operator and compare mode are copied for every row, whether or not it has
                    // tree data.
                    objFilter.Operator = (Operator)objAdvanceFilter[iCount].Operator;
                    objFilter.CompareWith = (CompareWith)objAdvanceFilter[iCount].CompareWith;
                    lstFilters.Add(objFilter);
                }
            }
            m_arrFilter = lstFilters.ToArray();
        }

        private string SetFilter()
        {
            int iCount;
            AdvanceFilterQuery objFilter = null;
            List<AdvanceFilterQuery> lstFilters = null;

            if (m_arrFilter != null)
            {
                lstFilters = new List<AdvanceFilterQuery>();
                for (iCount = 0; iCount < m_arrFilter.Length; iCount++)
                {
                    objFilter = new AdvanceFilterQuery();
                    // Each row gets a fresh TreeHierarchyDetails that carries only FieldId and
                    // SubParentId; data type and group flag are not written back here.
                    objFilter.TreeData = new TreeHierarchyDetails();
                    objFilter.TreeData.FieldId = objFilter.FieldId = m_arrFilter[iCount].FieldId;
                    objFilter.FieldName = GetFieldName(m_arrFilter[iCount].FieldId);
                    objFilter.Conjunction = Convert.ToInt32(m_arrFilter[iCount].Conjuction);
                    objFilter.CompareWith = Convert.ToInt32(m_arrFilter[iCount].CompareWith);
                    objFilter.Operator = Convert.ToInt32(m_arrFilter[iCount].Operator);
                    objFilter.CompareValue = m_arrFilter[iCount].CompareValue;
                    objFilter.CompareText = m_arrFilter[iCount].CompareText;
                    objFilter.TreeData.SubParentId = m_arrFilter[iCount].SubParentId;
                    lstFilters.Add(objFilter);
                }
                grdAdvanced.AdvanceFilterQuery = lstFilters.ToArray();
                return grdAdvanced.DisplayFilterText?.Replace("WHERE ", string.Empty);
            }
            else
                return string.Empty;
        }

        private string GetFieldName(int iFieldId)
        {
            int iCount = 0;
            if (m_arrFilterDataSource != null)
            {
                for (iCount = 0; iCount < m_arrFilterDataSource.Length; iCount++)
                {
                    if (m_arrFilterDataSource[iCount].ID == iFieldId)
                        return m_arrFilterDataSource[iCount].Name;
                }
            }
            return iFieldId.ToString();
        }

        private FilterClass.DynamicFilterFields[] GetCompareFields()
        {
            int iCount = 0;
            FilterClass.DynamicFilterFields objFilter = null;
            List<FilterClass.DynamicFilterFields> lstFilter = null;

            lstFilter = new List<FilterClass.DynamicFilterFields>();
            if (m_arrCompareData != null)
            {
                for (iCount = 0; iCount < m_arrCompareData.Length; iCount++)
                {
                    objFilter = new FilterClass.DynamicFilterFields();
                    objFilter.FieldName = objFilter.FieldHeader = m_arrCompareData[iCount].Name;
                    objFilter.Id = m_arrCompareData[iCount].ID;
                    // The exact type check means only a Tag whose type is TranMasterInfo itself
                    // sets MasterDataType; subclasses and other tags leave it at its default.
                    if (m_arrCompareData[iCount].Tag != null && m_arrCompareData[iCount].Tag.GetType() == typeof(TranSettings.DataStructs.TranMasterInfo))
                    {
                        objFilter.MasterDataType = (MasterDataType)((m_arrCompareData[iCount].Tag as TranSettings.DataStructs.TranMasterInfo).DataType);
                    }
                    lstFilter.Add(objFilter);
                }
            }
            return lstFilter.ToArray();
        }
    }
}

/*
 * Describes a voucher as header metadata plus a grid of body cells. MetaDataVoucher wraps a Data
 * object whose header list carries session, company and field definitions, and whose Body holds
 * rows as lists of MetaDataRows cells. ObjExtra adds a row and column position and extra input.
 * Every member is a plain property, so no shape or count is checked here.
 */
using System.Collections.Generic;

namespace DradeVel.DataStructs
{
    public class Body
    {
        /// <summary>
        /// The outer list holds the rows and each inner list the cells of one row, so rows may
        /// differ in cell count.
        /// </summary>
        public List<List<MetaDataRows>> rows { get; set; }
    }

    public class MetaDataRows
    {
        /// <summary>
        /// Typed as object, so the text and the value may hold any type and must be cast or
        /// converted by whoever reads them.
        /// </summary>
        public object FieldText { get; set; }

        public object FieldValue { get; set; }

        /// <summary>
        /// Nullable, so a cell may carry no field id or position at all.
        /// </summary>
        public int? iFieldId { get; set; }

        public string sFieldName { get; set; }

        public int? iPosition { get; set; }
    }

    public class RowsInfo
    {
        public int iTotalRows { get; set; }

        public int iValidRows { get; set; }
    }

    public class MetaDataHeader
    {
        public int iFieldId { get; set; }

        public string sFieldName { get; set; }

        public int iDataTypeId { get; set; }

        public bool bMandatory { get; set; }

        public bool bHidden { get; set; }

        public int iColMap { get; set; }
    }

    /// <summary>
    /// Has the same members as MetaDataHeader but is a separate type, so a list of one cannot be
    /// assigned to a list of the other.
    /// </summary>
    public class MetaDataBody
    {
        public int iFieldId { get; set; }

        public string sFieldName { get; set; }

        public int iDataTypeId { get; set; }

        public bool bMandatory { get; set; }

        public bool bHidden { get; set; }

        public int iColMap { get; set; }
    }

    public class Header
    {
        public int iVoucherType { get; set; }

        public string sVoucherAbbreviation { get; set; }

        public int iFATag { get; set; }

        public int iInvTag { get; set; }

        public RowsInfo RowsInfo { get; set; }

        public string SessionId { get; set; }

        public int CompanyId { get; set; }

        public int LoginId { get; set; }

        public string UserName { get; set; }

        public int LanguageId { get; set; }

        public int AltLanguageId { get; set; }

        public int CalendarType { get; set; }

        public int AccountingDate { get; set; }

        public bool LiteVersion { get; set; }

        public List<MetaDataHeader> MetaDataHeader { get; set; }

        public List<MetaDataBody> MetaDataBody { get; set; }

        /// <summary>
        /// Footer entries are untyped, unlike the header and body field definitions.
        /// </summary>
        public List<object> MetaDataFooter { get; set; }

        public object FieldText { get; set; }

        public object FieldValue { get; set; }

        public int? iFieldId { get; set; }

        public string sFieldName { get; set; }

        public int? iPosition { get; set; }
    }

    public class Data
    {
        public List<Header> header { get; set; }

        public Body body { get; set; }
    }

    public class MetaDataVoucher
    {
        public Data data { get; set; }

        public int Row { get; set; }

        public ObjExtra objExtra { get; set; }
    }

    public class ObjExtra
    {
        public int iRow { get; set; }

        public int iColumn { get; set; }

        public ObjExtraData Data { get; set; }
    }

    public class ObjExtraData
    {
        public bool bHomePage { get; set; }
        public List<int> Input { get; set; }
        public int VoucherType { get; set; }
    }
}

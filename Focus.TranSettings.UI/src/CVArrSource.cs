using System.Linq;
using Focus.Common.DataStructs;
using Focus.Conn;
using Focus.RD.DataStructs;
using Focus.TranSettings.DataStructs;

namespace Focus.TranSettings.UI
{
    /// <summary>
    /// The voucher settings' source of field lists: the fields of a voucher type as the
    /// transaction service gives them (TransMethods.GetDocFields), listed as id (the field id) and
    /// name (its caption), each field's data type and linked master type in its Tag.
    /// </summary>
    public class CVArrSource
    {
        /// <summary>
        /// The voucher type's settings the settings tabs show and edit.
        /// </summary>
        public VWVoucherSettings m_VoucherSettings;

        public IdNamePair[] GetDocFields(int iVoucherType)
        {
            Input objInput = new Input();
            objInput.Params = new object[] { TransMethods.GetDocFields, iVoucherType };
            VWVoucherFields[] arrFields = Connection.ServeRequest(ServiceType.Transaction, objInput).ReturnData as VWVoucherFields[];
            if (arrFields == null)
                return new IdNamePair[0];

            return arrFields.Select(p => new IdNamePair(p.iFieldId, p.sCaption, new TranMasterInfo() { DataType = p.iDataTypeId, MasterType = p.iMasterTypeId })).ToArray();
        }

        /// <summary>
        /// The fields of a voucher type, each marked as a body or a header field when bMarkBody is
        /// set (the voucher print tells its header fields from its body fields by it).
        /// </summary>
        public IdNamePair[] GetDocFields(int iVoucherType, bool bMarkBody)
        {
            return bMarkBody ? GetDocFieldsForHome(iVoucherType) : GetDocFields(iVoucherType);
        }

        /// <summary>
        /// The fields of a voucher type for the home views' filters: as GetDocFields, each marked
        /// as a body or a header field.
        /// </summary>
        public IdNamePair[] GetDocFieldsForHome(int iVoucherType)
        {
            Input objInput = new Input();
            objInput.Params = new object[] { TransMethods.GetDocFields, iVoucherType };
            VWVoucherFields[] arrFields = Connection.ServeRequest(ServiceType.Transaction, objInput).ReturnData as VWVoucherFields[];
            if (arrFields == null)
                return new IdNamePair[0];

            return arrFields.Select(p => new IdNamePair(p.iFieldId, p.sCaption, new TranMasterInfo() { DataType = p.iDataTypeId, MasterType = p.iMasterTypeId, IsBodyField = p.bBody })).ToArray();
        }
    }
}

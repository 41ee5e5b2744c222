using System;
using System.Collections.Generic;
using System.Data;
using DradeVel.DataStructs;

namespace DradeVel.BL
{
    /// <summary>
    /// The screen fields of a voucher type that 015's ClsDradeVel posts a GSTR-2 line's taxes into; no piece
    /// holds the read.
    /// </summary>
    public partial class BLGSTR2
    {
        /// <summary>
        /// The voucher type's screen fields (cCore_VoucherScreenFields_ joined to cCore_Fields, as
        /// BL_General.GetScreenFieldIds reads them, all of them): the field id, its column and its caption.
        /// Null when the query fails, the reason in strError.
        /// </summary>
        public List<ClsScreenFields> GetScreenFieldsFieldId(int iCompId, int iVoucherType, ref string strError)
        {
            DataSet ds = new BL_Registry().GetData("select VF.iFieldId, VF.iColMap, F.sCaption from cCore_Fields F join cCore_VoucherScreenFields_" + GetiYearID.iYearID.ToString()
                + " VF on F.iFieldId = VF.iUniqueId where VF.iVoucherType = @iVoucherType", ref strError, iCompId, "@iVoucherType", iVoucherType);
            if (ds == null)
            {
                return null;
            }
            List<ClsScreenFields> lstFields = new List<ClsScreenFields>();
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                lstFields.Add(new ClsScreenFields { iFieldId = Convert.ToInt32(row["iFieldId"]), iColMap = Convert.ToInt32(row["iColMap"]), sCaption = Convert.ToString(row["sCaption"]) });
            }
            return lstFields;
        }
    }
}

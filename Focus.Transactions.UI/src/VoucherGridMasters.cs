using FControls;
using Focus.Common.DataStructs;
using FieldProperties = Focus.Transactions.DataStructs.FieldProperties;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// The masters picked in the voucher entry's body: the master of the current cell of a row
    /// (its column's master type, the id in the cell) with its name and code read through the
    /// transaction service.
    /// </summary>
    public class VoucherGridMasters
    {
        private readonly FGrid m_grdBody;

        public VoucherGridMasters(FGrid grdBody)
        {
            m_grdBody = grdBody;
        }

        public MasterRow[] CurrentCellMasterRow(int iRowIndex)
        {
            int iCol = m_grdBody.CurrentColumnIndex;
            FieldProperties objField = iCol < 0 ? null : m_grdBody.Columns[iCol].Tag as FieldProperties;
            if (objField == null || objField.MasterTypeId <= 0)
                return new MasterRow[0];
            int iMasterId = m_grdBody.GetValue(iRowIndex, iCol);
            return new[]
            {
                new MasterRow
                {
                    MasterTypeId = objField.MasterTypeId,
                    MasterId = iMasterId,
                    MasterData = new[]
                    {
                        new IdNamePair(0, GlobalPref.GetResourceValueResx("Name"), GlobalPref.GetMasterCode(objField.MasterTypeId, iMasterId, GlobalPref.LanguageId)),
                        new IdNamePair(1, GlobalPref.GetResourceValueResx("Code"), GlobalPref.GetMasterCode(objField.MasterTypeId, iMasterId, 0))
                    }
                }
            };
        }
    }
}

using Focus.Masters.DataStructs;

namespace Focus.Masters.BL
{
    public partial class MasterCustomization
    {
        /// <summary>
        /// The TDS masters of a settings archive (TDSDetailsData.xml), saved into the company. No
        /// source gives the TDS masters' tables (204's TDS module set-up is a stand-in that
        /// refuses), so nothing can be saved: false, with the reason in strErrorMsg.
        /// </summary>
        public bool ImportOtherMasters(TDSDetails objTDSDetails, int iCompanyId, ref string strErrorMsg)
        {
            strErrorMsg = "The TDS masters' tables are not part of this installation.";
            return false;
        }
    }
}

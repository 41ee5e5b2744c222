using Focus.Masters.DataStructs;

namespace Focus.Masters.BL
{
    public partial class Authorization
    {
        /// <summary>
        /// The authorization flows of the type iAuthorizationType (the settings export passes
        /// AppScreens.Vouchers, the transaction flows) for the documents given (their voucher
        /// types), as GetAllAuthorization reads them, for a settings archive
        /// (AuthorizationData.xml, which ImportAuthorizationFlow saves back).
        /// </summary>
        public AuthorizationMasterTrans[] ExportAuthorizationFlow(int iAuthorizationType, int[] arrDocumentIds, int iCompanyId, ref int iErrorNo, ref string strErrorMsg)
        {
            return GetAllAuthorization(iAuthorizationType, arrDocumentIds, iCompanyId, ref iErrorNo, ref strErrorMsg);
        }
    }
}

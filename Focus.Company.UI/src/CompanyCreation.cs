using System;
using Focus.Common.DataStructs;
using Focus.Company.DataStructs;
using Focus.Conn;

namespace Focus.Company.UI
{
    /// <summary>
    /// Builds a new company's database: the database maintenance service creates its tables,
    /// procedures and first data (DbMntMethods.CreateDatabase) for the company, its language,
    /// the su password, its country and currency.
    /// </summary>
    public class CompanyCreation
    {
        /// <summary>
        /// The failures of the objects that could not be created come back in objErrorInfo, a
        /// failed call in strErrorMsg.
        /// </summary>
        public void CreateDatabase(int iCompanyId, int iLanguageId, string strPassword, CompanyPair[] arrCountryCurrency, bool bFromTemplate, ref ErrorInfo objErrorInfo, ref string strErrorMsg)
        {
            try
            {
                Output objOutput = Connection.CallServeRequest(ServiceType.DBMnt, DbMntMethods.CreateDatabase, iCompanyId, iLanguageId, strPassword, arrCountryCurrency, bFromTemplate);
                strErrorMsg = objOutput.Message ?? string.Empty;
                objErrorInfo = objOutput.ReturnData as ErrorInfo;
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
            }
        }
    }
}

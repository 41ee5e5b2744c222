namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Base of the settings classes (Preference, VoucherWiz): the names of a company's
    /// year tables.
    /// </summary>
    public class FBase
    {
        /// <summary>
        /// The suffix of the company's year tables, for example "_3" for year 3.
        /// </summary>
        protected string GetSuffix(int iCompanyId)
        {
            return FConvert.GetSuffix(iCompanyId);
        }

        /// <summary>
        /// The year table of a base table name, for example tCore_Data12 and year 3 give tCore_Data12_3.
        /// </summary>
        protected string GetTableName(string sTableName, byte iYearId)
        {
            return sTableName + "_" + iYearId;
        }
    }
}

using System.Data;

namespace DradeVel.BL
{
    /// <summary>
    /// The first row of a DataSet as an object, which 016's DataImportExportW.GetImportSettings calls
    /// (the row of mGST_ImpExpSettings); no piece holds it.
    /// </summary>
    public partial class BL_General
    {
        /// <summary>
        /// The first table's first row as a T (ConvertToList's mapping: the properties take the
        /// columns of the same name, DBNull leaves the default).
        /// </summary>
        public T ConvertToObject<T>(DataSet ds)
        {
            return ConvertToList<T>(ds)[0];
        }
    }
}

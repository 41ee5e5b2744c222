using System;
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
        /// A new T whose properties take the first table's first row's columns of the same name
        /// (DBNull leaves the default), as DataImportExportW.ConvertToList does for each row.
        /// </summary>
        public T ConvertToObject<T>(DataSet ds)
        {
            T objT = Activator.CreateInstance<T>();
            DataRow row = ds.Tables[0].Rows[0];
            foreach (var pro in typeof(T).GetProperties())
            {
                if (ds.Tables[0].Columns.Contains(pro.Name) && row[pro.Name] != DBNull.Value && pro.CanWrite)
                {
                    pro.SetValue(objT, Convert.ChangeType(row[pro.Name], Nullable.GetUnderlyingType(pro.PropertyType) ?? pro.PropertyType));
                }
            }
            return objT;
        }
    }
}

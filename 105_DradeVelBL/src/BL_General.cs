using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace DradeVel.BL
{
    /// <summary>
    /// The members of BL_General that its callers use and no piece of 013 holds.
    /// </summary>
    public partial class BL_General
    {
        /// <summary>
        /// Maps each row to a new T, setting each public property whose name is a column of the
        /// table (DBNull leaves the property unset).
        /// </summary>
        public List<T> ConvertToList<T>(DataTable dt)
        {
            var columnNames = dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToList();
            var properties = typeof(T).GetProperties();
            return dt.Rows.Cast<DataRow>().Select(row =>
            {
                var objT = Activator.CreateInstance<T>();
                foreach (var pro in properties)
                {
                    if (columnNames.Contains(pro.Name) && row[pro.Name] != DBNull.Value && pro.CanWrite)
                    {
                        Type type = Nullable.GetUnderlyingType(pro.PropertyType) ?? pro.PropertyType;
                        pro.SetValue(objT, Convert.ChangeType(row[pro.Name], type));
                    }
                }
                return objT;
            }).ToList();
        }

        /// <summary>
        /// The rows of the data set's first table as a list of T.
        /// </summary>
        public List<T> ConvertToList<T>(DataSet ds)
        {
            return ConvertToList<T>(ds.Tables[0]);
        }
    }
}

using System;
using System.Data;
using Focus.DatabaseFactory;
using DravaTra.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace DravaTra.BL
{
    /// <summary>
    /// Reads the MRP preferences (the one row of cMRP_Preferences) of a company.
    /// </summary>
    public class MRPPreferences
    {
        /// <summary>
        /// The company's MRP preferences: each column of cMRP_Preferences fills the MRPPreference
        /// property of the same name; a column that is null, or a preference with no column,
        /// keeps its default.
        /// </summary>
        public MRPPreference GetPreferencesData(int iCompanyId)
        {
            MRPPreference objPref = new MRPPreference();
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            using (IDataReader reader = db.ExecuteReader(CommandType.Text, "select top 1 * from cMRP_Preferences"))
            {
                if (reader.Read())
                {
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        var prop = typeof(MRPPreference).GetProperty(reader.GetName(i));
                        if (prop == null || reader.IsDBNull(i))
                            continue;
                        Type type = prop.PropertyType;
                        if (type == typeof(bool))
                            prop.SetValue(objPref, Convert.ToBoolean(reader.GetValue(i)), null);
                        else if (type == typeof(int) || type == typeof(long) || type == typeof(decimal) || type == typeof(double) || type == typeof(string))
                            prop.SetValue(objPref, Convert.ChangeType(reader.GetValue(i), type), null);
                    }
                }
            }
            return objPref;
        }
    }
}

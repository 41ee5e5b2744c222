using System;
using System.Data.Common;
using System.Reflection;
using System.Xml.XPath;
using Focus.Common.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;

namespace Focus.DatabaseFactory
{
    /// <summary>
    /// Hands out the SQL Server database of a company. The server and the login come from the
    /// active Database element of XMLFiles/DbConfig.xml beside this assembly: each child element
    /// is one connection-string key, underscores standing for spaces (Data_Source,
    /// Initial_Catalog, User_ID, Password, ...). The Initial_Catalog value is the prefix of every
    /// company database: a company's database is the prefix followed by its company code, so all
    /// years of a company share one database.
    /// Company id -2 is the program's own database (prefix + "ERP"), -1 the server's master
    /// database, and any other negative id the older company whose code is the negated id
    /// ("Focus5" + code).
    /// </summary>
    public static class DatabaseWrapper
    {
        private const string CONFIG_FILE = "XMLFiles/DbConfig.xml";
        private const int ERP_DATABASE = -2;
        private const int SERVER_DATABASE = -1;

        public static Database GetDatabase(int iCompanyId)
        {
            return GetDatabase(iCompanyId, -1, false);
        }

        public static Database GetDatabase(int iCompanyId, int iType)
        {
            return GetDatabase(iCompanyId, iType, false);
        }

        public static Database GetDatabase(int iCompanyId, AppType eAppType, bool bKeep)
        {
            return GetDatabase(iCompanyId, (int)eAppType, bKeep);
        }

        /// <summary>
        /// iType (-1 for none) and bKeep are what the callers pass about themselves; the
        /// connection depends on the company only.
        /// </summary>
        public static Database GetDatabase(int iCompanyId, int iType, bool bKeep)
        {
            return new SqlDatabase(BuildConnectionString(iCompanyId));
        }

        /// <summary>
        /// The name of the company's database on the server.
        /// </summary>
        public static string GetDataBaseName(int iCompanyId)
        {
            return GetDataBaseName(iCompanyId, ReadSettings());
        }

        /// <summary>
        /// The code that follows the prefix in the company's database name: the company code of
        /// the company's first year, empty for company 0.
        /// </summary>
        public static string GetCompanyCode(int iCompanyId)
        {
            if (iCompanyId == 0)
                return string.Empty;
            return FConvert.CompanyCodeFromId(iCompanyId - FConvert.GetYearId(iCompanyId));
        }

        private static string GetDataBaseName(int iCompanyId, DbConnectionStringBuilder objSettings)
        {
            object objPrefix;
            objSettings.TryGetValue("Initial Catalog", out objPrefix);
            switch (iCompanyId)
            {
                case ERP_DATABASE:
                    return objPrefix + "ERP";
                case SERVER_DATABASE:
                    return "master";
            }
            if (iCompanyId < 0)
                return "Focus5" + FConvert.CompanyCodeFromId(-iCompanyId);
            return objPrefix + GetCompanyCode(iCompanyId);
        }

        private static string BuildConnectionString(int iCompanyId)
        {
            DbConnectionStringBuilder objSettings = ReadSettings();
            objSettings["Initial Catalog"] = GetDataBaseName(iCompanyId, objSettings);
            return objSettings.ConnectionString;
        }

        /// <summary>
        /// The keys of the first Database element with Active="1" (its child elements). A Password starting with "~" is
        /// stored encrypted and is decrypted here.
        /// </summary>
        private static DbConnectionStringBuilder ReadSettings()
        {
            Uri uriPath = new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase);
            string strFile = Uri.UnescapeDataString(uriPath.AbsolutePath.Substring(0, uriPath.AbsolutePath.LastIndexOf('/') + 1)) + CONFIG_FILE;
            XPathNodeIterator nodeIt = new XPathDocument(strFile).CreateNavigator().Select("(/DatabaseConfig/Database[@Active='1'])[1]/*");
            if (nodeIt.Count == 0)
                throw new InvalidOperationException("No active database with settings in " + strFile);

            DbConnectionStringBuilder objSettings = new DbConnectionStringBuilder();
            while (nodeIt.MoveNext())
            {
                string strName = nodeIt.Current.Name.Replace("_", " ");
                string strValue = nodeIt.Current.Value;
                if (strName == "Database")
                    strName = "Initial Catalog";
                if (strName.Equals("password", StringComparison.OrdinalIgnoreCase) && strValue.StartsWith("~"))
                    strValue = FEncryption.Decrypt(strValue.Substring(1));
                objSettings[strName] = strValue;
            }
            return objSettings;
        }
    }
}

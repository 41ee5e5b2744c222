using System;
using System.Linq;
using System.Data.SqlClient;
using Focus.Common.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Reflection;
using System.Data.Common;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;

namespace DradeVel.BL
{
    //  Purpose:   Holds the databse connection information. If you need to change the connection 
    //             information then you would change it here. 
    public class DBFactory : IDisposable
    {
        /// <summary>
        /// Static, so GetConnection uses the last company set through GetCompanyid when its own
        /// iCompanyId argument is 0.
        /// </summary>
        private static int Companyid;
        private static SqlConnection _con;
        /// <summary>
        /// Gets the connection to the SQL Server database used by FOCUS
        /// </summary>
        /// <returns></returns>
        public static Database GetConnection(int iCompanyId = 0)
        {
            return DatabaseWrapper.GetDatabase(iCompanyId != 0 ? iCompanyId : Companyid);
        }

        /// <summary>
        /// This reset the connection every time.
        /// Required to use full in testing after restoring database
        /// because if the old existing connection can't be reused once the database is restored.
        /// </summary>
        public static void ResetConnection() //This public interface is used only by the testing harness.
        {
            if (_con != null)
            {
                _con.Close();
                _con = null;
            }
        }
        public static void GetCompanyid(int compid)
        {
            Companyid = compid;
        }
        public void Dispose()
        {
        }
    }

    public abstract class DatabaseWrapper
    {
        static GenericDatabase _database = null;
        /// <summary>
        /// Reads the config file that sits next to this assembly. Each child of an active Database
        /// element with Active="1" becomes a connection-string key, with underscores turned into
        /// spaces. The company code is appended to Initial_Catalog and Database, and to a
        /// Data_Source that is not the first child. If no element is active, the result is null
        /// and the caller throws.
        /// </summary>
        private static DbConnectionStringBuilder BuildConnectionString(int iCompId, string XMLFilePath, out string DatabaseType)
        {
            XmlDocument xmlDoc = new XmlDocument();
            Uri RootLocalPath = new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase);
            string strRoot = Assembly.GetExecutingAssembly().ToString();
            string strSubRoot = Uri.UnescapeDataString(RootLocalPath.AbsolutePath.Substring(0, RootLocalPath.AbsolutePath.LastIndexOf('/') + 1));
            strSubRoot = strSubRoot + XMLFilePath;
            xmlDoc.Load(strSubRoot);
            DbConnectionStringBuilder DbConnectionStringProps = null;
            DatabaseType = string.Empty;
            XPathNavigator nav;
            XPathDocument docNav = new XPathDocument(strSubRoot);
            nav = docNav.CreateNavigator();
            XPathNodeIterator DBItr;
            string DBPath = "/DatabaseConfig/Database";
            DBItr = nav.Select(DBPath);
            while (DBItr.MoveNext())
            {
                string sActive = DBItr.Current.GetAttribute("Active", "");
                if (sActive.Equals("1"))
                {
                    DatabaseType = DBItr.Current.GetAttribute("Type", "");
                    DbConnectionStringProps = new DbConnectionStringBuilder();
                    XPathNavigator ParamItr = null;
                    // A first child that names the catalog gets the company code like its later
                    // siblings. A first Data_Source, the server, is added unchanged. An active
                    // element with no children leaves ParamItr null, and MoveToNext then throws.
                    if (DBItr.Current.MoveToFirstChild())
                    {
                        ParamItr = DBItr.Current;
                        string strParName = ParamItr.Name.ToString();
                        string strParVal = ParamItr.Value;
                        if (strParName == "Initial_Catalog" || strParName == "Database")
                        {
                            strParVal = strParVal + GetCompanyCode(iCompId);
                        }
                        strParName = strParName.Replace("_", " ");
                        DbConnectionStringProps.Add(strParName, strParVal);
                    }
                    while (ParamItr.MoveToNext())
                    {
                        string strParName = ParamItr.Name.ToString();
                        string strParVal = ParamItr.Value;
                        if (strParName == "Initial_Catalog" || strParName == "Database" || strParName == "Data_Source")
                        {
                            strParVal = strParVal + GetCompanyCode(iCompId);
                        }
                        strParName = strParName.Replace("_", " ");
                        DbConnectionStringProps.Add(strParName, strParVal);
                    }
                }

            }

            return DbConnectionStringProps;
        }
        public static Database GetDatabase(int iCompId)
        {
            // The year id is subtracted from the company id before it is encoded. Company 19141
            // skips that subtraction.
            int iYearId = FConvert.GetYearId(iCompId);
            if (iCompId == 19141) iYearId = 0;
            string XMLFilePath = "XMLFiles/DbConfig.xml";
            string dbType;

            DbConnectionStringBuilder connBuilder = BuildConnectionString(iCompId-iYearId, XMLFilePath, out dbType);
            // Adding these keys after the config values overwrites any of them that the config
            // already set.
            connBuilder.Add("Persist Security Info", false);
            connBuilder.Add("Connection Timeout", 100);
            connBuilder.Add("Connection Lifetime", 0);
            connBuilder.Add("Enlist", true);
            connBuilder.Add("Max Pool Size", 5);
            connBuilder.Add("Min Pool Size", 1);
            connBuilder.Add("Pooling", true);
            connBuilder.Add("Application Name", "GST");
            // A new GenericDatabase replaces the shared static field on every call. dbType is the
            // provider invariant name taken from the Type attribute.
            _database = new GenericDatabase(connBuilder.ConnectionString, DbProviderFactories.GetFactory(dbType));
            return _database;
        }
        /// <summary>
        /// Converts Int to char
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        private static char IToC(int i)
        {
            // Maps 0-9 to '0'-'9' and 10-35 to 'A'-'Z'. At 36 it gives '[', which falls outside
            // the base-36 digits. Anything else gives '\0'.
            if (i >= 0 && i <= 9)
                return (char)(((ushort)'0') + (ushort)i);
            else if (i >= 10 && i <= 36)
                return (char)(((ushort)'A') + (ushort)(i - 10));
            else
                return '\0';
        }
        /// <summary>
        /// Encodes the given Companyid to DBase format 
        /// </summary>
        /// <param name="iCompId"></param>
        /// <returns></returns>
        private static string GetCompanyCode(int iCompId)
        {
            if (iCompId != 0)
            {
                // Three base-36 digits. For example, 100 = 0*1296 + 2*36 + 28 gives "02S". Ids of
                // 46656 or more do not fit in three digits.
                return string.Format("{0}{1}{2}", IToC(iCompId / (36 * 36)), IToC((iCompId % (36 * 36)) / 36), IToC(iCompId % 36));
            }
            else
            {
                return "";
            }
        }
    }
}

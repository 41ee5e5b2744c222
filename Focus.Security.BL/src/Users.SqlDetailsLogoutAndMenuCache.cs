/*
 * Reads the active database's connection details from an XML config file beside the assembly, and
 * records the logout time of a login session. It also declares process-wide state shared by every
 * Users instance: one Redis connection and a list of cached menu sets, each keyed by user,
 * language, company and version flag.
 */
using System;
using System.Data.Common;
using System.Reflection;
using System.Xml;
using System.Xml.XPath;
using Focus.Common.BL;

using Focus.Common.DataStructs;
using Focus.Security.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using StackExchange.Redis;

namespace Focus.Security.BL
{
    public partial class Users : IUsers
    {
        #region IUsers Members

        /// <summary>
        /// Returns IdNamePair entries with id 0 and names such as "Data Source" or "Password". The
        /// data source is read only from the first child of each active Database element, and a
        /// password only from the later siblings.
        /// </summary>
        public System.Collections.Generic.List<IdNamePair> GetSQLDetails()
        {

            XmlDocument xmldoc = new XmlDocument();
            // CodeBase gives the assembly's location as a URI, so the path has to be cut to its
            // directory.
            Uri uri = new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase);
            string strDLLName = Assembly.GetExecutingAssembly().ToString();

            System.Collections.Generic.List<IdNamePair> arrPair = new System.Collections.Generic.List<IdNamePair>();

            // For example, ".../bin/Focus.Security.BL.dll" becomes ".../bin/", ending with a slash
            // so the relative file name can be appended.
            string strXMLPath = uri.AbsolutePath.Substring(0, uri.AbsolutePath.LastIndexOf('/') + 1);
            // The URI path keeps spaces encoded as %20, and they must be restored before the file
            // can be loaded.
            strXMLPath = strXMLPath.Replace("%20", " ");
            strXMLPath = strXMLPath + "XMLFiles/DbConfig.xml";

            xmldoc.Load(strXMLPath);

            //Create an XPathDocument
            XPathDocument objXpathDoc = new XPathDocument(strXMLPath);

            //Create a navigator to query based on the xpath
            XPathNavigator objNav = objXpathDoc.CreateNavigator();
            XPathNodeIterator XPNoteIterator;
            string strxPath = "/DatabaseConfig/Database";
            XPNoteIterator = objNav.Select(strxPath);

            while (XPNoteIterator.MoveNext())
            {

                // Only Database elements whose Active attribute is exactly "1" are read; all
                // others are skipped.
                if (XPNoteIterator.Current.GetAttribute("Active", "").Equals("1"))
                {

                    XPathNavigator objNvgtr = null;

                    // This moves the iterator's current node down to the first child. The loop's
                    // next MoveNext still advances to the next Database element.
                    if (XPNoteIterator.Current.MoveToFirstChild())
                    {
                        objNvgtr = XPNoteIterator.Current;

                        string strFirstPropName = objNvgtr.Name.ToString();
                        string strFirstPropVal = objNvgtr.Value;
                        // Element names use underscores in place of spaces, so "Data_Source" turns
                        // into "Data Source" before the case-insensitive compare.
                        strFirstPropName = strFirstPropName.Replace("_", " ");

                        if (strFirstPropName.ToLower() == "data source")
                        {

                            arrPair.Add(new Focus.Common.DataStructs.IdNamePair(0, strFirstPropName, strFirstPropVal));
                        }

                        while (objNvgtr.MoveToNext())
                        {

                            string strPropName = objNvgtr.Name.ToString();
                            string strPropVal = objNvgtr.Value;
                            strPropName = strPropName.Replace("_", " ");
                            if (strPropName.ToLower() == "password")
                            {
                                // A leading "~" marks an encrypted value, which is decrypted
                                // without the marker. A value without it is returned as written.
                                if (strPropVal.StartsWith("~"))
                                {
                                    strPropVal = Focus.DatabaseFactory.FEncryption.Decrypt(strPropVal.Substring(1));

                                }
                            }
                            if (strPropName.ToLower() == "password")
                                arrPair.Add(new Focus.Common.DataStructs.IdNamePair(0, strPropName, strPropVal));
                        }
                    }
                }
            }

            return arrPair;
        }

        public bool UpdateUserLogTableonlogout(int iSessionId, int iCompanyId)
        {
            DbCommand dbCmd = null;
            try
            {
                // Sets the shared db field to the database for this company before building the
                // command.
                db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

                // The date and time are stored as integers, computed from the server's local clock
                // when the call runs.
                string strSql = string.Format("update tSec_UserLog set iLogoutDate={0}, iLogoutTime={1} where iSessionId={2}", Date.DateToInt(DateTime.Now), Time.TimeToInt(DateTime.Now), iSessionId);
                dbCmd = db.GetSqlStringCommand(strSql);
                // Returns true only when at least one row has that session id. An unknown session
                // gives false.
                if (Convert.ToInt32(db.ExecuteNonQuery(dbCmd)) > 0)
                    return true;
                else
                    return false;

            }
            catch (Exception)
            {
                // Any exception also gives false, so a caller cannot tell a failure apart from a
                // missing session.
                return false;
            }

            finally
            {
                // Closes the command's connection only when one exists and is open, so the call is
                // safe when the command was never created.
                if (dbCmd?.Connection?.State == System.Data.ConnectionState.Open)
                    dbCmd.Connection.Close();
            }
        }

        /// <summary>
        /// One cached menu result, identified by user, language, company and version flag together.
        /// </summary>
        public class UserMenus
        {
            public int UserId { get; set; }
            public int LanguageId { get; set; }
            public int CompId { get; set; }
            public bool LiteVersion { get; set; }
            public DetailedMenuPermission[] Menus;
        }

        /// <summary>
        /// Created once, when the Users type is first initialized, and shared by all instances. A
        /// failure to connect here fails that initialization.
        /// </summary>
        public static ConnectionMultiplexer redis = ConnectionMultiplexer.Connect(Focus.Common.DataStructs.FConvert.GetRedisServer());
        /// <summary>
        /// A static list, so its entries are shared by every Users instance in the process.
        /// </summary>
        public static System.Collections.Generic.List<UserMenus> lstUserMenus = new System.Collections.Generic.List<UserMenus>();
        #endregion
    }
}

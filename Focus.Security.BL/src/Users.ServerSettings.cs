/*
 * Serializes a ServSetting object to XMLFiles/ServerSettings.xml in the folder of the executing
 * assembly. The folder is created when needed, and any failure is returned as a message through
 * the caller's error string.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Security.BL
{
    public partial class Users
    {
        /// <summary>
        /// Writes the server settings to XMLFiles/ServerSettings.xml beside this assembly; a
        /// failure comes back in strError.
        /// </summary>
        public void UpdateServerSettings(ServSetting objServSetting, ref string strError)
        {
            try
            {
                // CodeBase is a file URI, so LocalPath turns it into an ordinary path before the
                // folder name is taken from it.
                Uri uriPath = new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase);
                string strDir = Path.Combine(Path.GetDirectoryName(uriPath.LocalPath), "XMLFiles");
                // CreateDirectory does nothing when the folder already exists, and the
                // StreamWriter then overwrites any earlier file.
                Directory.CreateDirectory(strDir);
                using (StreamWriter objWriter = new StreamWriter(Path.Combine(strDir, "ServerSettings.xml")))
                {
                    new XmlSerializer(typeof(ServSetting)).Serialize(objWriter, objServSetting);
                }
            }
            catch (Exception ex)
            {
                // On success strError keeps whatever value the caller passed in.
                strError = ex.Message;
            }
        }
    }
}

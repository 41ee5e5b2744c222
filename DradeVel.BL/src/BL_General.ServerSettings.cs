using System;
using System.IO;
using System.Xml.Serialization;
using Focus.Common.DataStructs;

namespace DradeVel.BL
{
    public partial class BL_General
    {
        /// <summary>
        /// The server the program's REST API answers on (its callers call
        /// "http://" + name + "/Focus8API/…"): the masters server of the server settings file
        /// (ERPXML\ServerSettings.xml, the ServSetting that the security service writes). Empty
        /// when the file can't be read or names no server.
        /// </summary>
        public string GetServerNameFromServerSettings(string sFilePath)
        {
            try
            {
                using (StreamReader objReader = new StreamReader(sFilePath))
                {
                    ServSetting objSetting = (ServSetting)new XmlSerializer(typeof(ServSetting)).Deserialize(objReader);
                    return objSetting.MasterServer == null ? string.Empty : (objSetting.MasterServer.ServerName ?? string.Empty);
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BL_General] GetServerNameFromServerSettings : " + ex.Message);
                return string.Empty;
            }
        }
    }
}

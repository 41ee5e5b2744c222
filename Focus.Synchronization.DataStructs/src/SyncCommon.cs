using System;
using System.IO;
using System.Xml.Serialization;

namespace Focus.Synchronization.DataStructs
{
    /// <summary>
    /// Writes an object to an XML file and reads it back (XmlSerializer), as the synchronisation
    /// files and the screens' saved filters are kept.
    /// </summary>
    public class SyncCommon
    {
        /// <summary>
        /// Writes the object to the file; false with the message in strError when it can't.
        /// </summary>
        public bool WriteToXML<T>(T objData, string strFilePath, ref string strError)
        {
            try
            {
                using (StreamWriter sw = new StreamWriter(strFilePath, false))
                {
                    new XmlSerializer(typeof(T)).Serialize(sw, objData);
                }
                return true;
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Reads the object back from the file; the type's default (null) with the message in
        /// strError when it can't.
        /// </summary>
        public T XMLDeserializer<T>(string strFilePath, ref string strError)
        {
            try
            {
                using (StreamReader sr = new StreamReader(strFilePath))
                {
                    return (T)new XmlSerializer(typeof(T)).Deserialize(sr);
                }
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return default(T);
            }
        }
    }
}

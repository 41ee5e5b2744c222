using System;
using System.IO;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Writes a settings object to a file and reads it back (the voucher wizard's export and
    /// import of a voucher type's settings), as the data contract's XML.
    /// </summary>
    public static class ExportImport
    {
        public static void Export(string strFileName, object objData)
        {
            using (FileStream fs = File.Create(strFileName))
            {
                new DataContractSerializer(objData.GetType()).WriteObject(fs, objData);
            }
        }

        /// <summary>The object of the type the file holds; null when the file holds no such object.</summary>
        public static object Import(string strFileName, Type objType)
        {
            try
            {
                using (FileStream fs = File.OpenRead(strFileName))
                {
                    return new DataContractSerializer(objType).ReadObject(fs);
                }
            }
            catch (SerializationException)
            {
                return null;
            }
        }
    }
}

using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization.Formatters.Binary;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Packs any serializable object graph into a Param (binary serialization, then GZip) and
    /// unpacks it again.
    /// </summary>
    public static class Compression
    {
        public static Param Convert(object objValue)
        {
            using (MemoryStream objStream = new MemoryStream())
            {
                using (GZipStream objZip = new GZipStream(objStream, CompressionMode.Compress, true))
                {
                    new BinaryFormatter().Serialize(objZip, objValue);
                }
                return new Param { Data = objStream.ToArray() };
            }
        }

        public static object DeConvert(Param objParam)
        {
            using (GZipStream objZip = new GZipStream(new MemoryStream(objParam.Data), CompressionMode.Decompress))
            {
                return new BinaryFormatter().Deserialize(objZip);
            }
        }

        /// <summary>
        /// The packed object as its own type (029's release of production orders unpacks its
        /// posting so).
        /// </summary>
        public static T DeConvert<T>(Param objParam)
        {
            return (T)DeConvert(objParam);
        }

        public static IEnumerable<T> DeConvertToArray<T>(Param objParam)
        {
            return (T[])DeConvert(objParam);
        }
    }
}

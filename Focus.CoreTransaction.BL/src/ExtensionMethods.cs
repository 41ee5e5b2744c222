/*
 * Deep-clones an object by serializing it with DataContractSerializer into memory and reading it
 * back as a new object graph.
 */
using System.Runtime.Serialization;
using System.IO;

namespace Focus.CoreTransaction.BL
{
    public static class ExtensionMethods
    {
        public static T DeepCopy<T>(this T item)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                DataContractSerializer formatter = new DataContractSerializer(typeof(T),
                    new DataContractSerializerSettings { PreserveObjectReferences = true });
                formatter.WriteObject(ms, item);
                // Rewind to the start, or ReadObject would begin reading at the end of the written
                // data.
                ms.Position = 0;
                return (T)formatter.ReadObject(ms);
            }
        }
    }
}

using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// All masters' customisation for export (IMasterCustomization.AllMastersCustomization).
    /// </summary>
    [Serializable, DataContract]
    public class ImportExportMain
    {
    }
}

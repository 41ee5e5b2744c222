using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// The TDS masters of a settings archive (TDSDetailsData.xml), which the settings import hands
    /// to MasterCustomization.ImportOtherMasters. No source writes the file or names the TDS
    /// masters' fields or tables (204's TDS module set-up is a stand-in), so it carries none.
    /// </summary>
    [Serializable, DataContract]
    public class TDSDetails
    {
    }
}

using System;
using System.Runtime.Serialization;


namespace Focus.CoreMasters.DataStructs
{
    /// <summary>
    /// The values are explicit, which keeps any stored numbers stable if entries are reordered.
    /// </summary>
    [Serializable]
    public enum ExportSettingScreens
    {
        [EnumMember]
        ExportSettings = 0,
        [EnumMember]
        CompanyTemplate = 1,
        [EnumMember]
        SyncSettings=2,
        [EnumMember]
        MasterSetting = 3,
        /// <summary>
        /// An import of an archive from any other place (the path is the caller's, and the
        /// extracted folder is kept). Numbered on: no source gives its value.
        /// </summary>
        [EnumMember]
        Others = 4
    }
}

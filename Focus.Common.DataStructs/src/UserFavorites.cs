using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// What the user's program remembers between sessions (FConvert.ReadFavorites/WriteFavorites):
    /// the folder last used for documents and the default voucher views.
    /// </summary>
    [Serializable, DataContract]
    public class UserFavorites
    {
        [DataMember]
        public string DocViewerPath { get; set; }

        [DataMember]
        public DefualtVoucherView[] DefaultView { get; set; }
    }
}

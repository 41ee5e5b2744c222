/*
 * A serializable record for one rejected sync entry: a message, the rejection time, the scheme
 * name and the screen name.
 */
using System;
using System.Runtime.Serialization;
namespace Focus.Pos.BusinessObjects
{
    #region Namespaces

    #endregion

    [Serializable]
    [DataContract]
    public class SchemesSyncLogBody
    {
        #region Properties
        [DataMember]
        public String Message { get; set; }

        /// <summary>
        /// RejectedDateTime is a string, so no date parsing happens on serialization.
        /// </summary>
        [DataMember]
        public string RejectedDateTime { get; set; }

        [DataMember]
        public String SchemeName { get; set; }

        [DataMember]
        public String ScreenName { get; set; }
        #endregion
    }
}

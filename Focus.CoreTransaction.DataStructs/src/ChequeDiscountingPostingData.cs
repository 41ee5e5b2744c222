/*
 * Request contract for posting discounted cheques: the user, log and language ids, plus a list of
 * PostingData rows, each describing one transaction to post.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace Focus.CoreTransaction.DataStructs
{
    [Serializable, DataContract]
    public class ChequeDiscountingPostingData
    {
        [DataMember]
        public int UserId
        {
            get;
            set;
        }

        [DataMember]
        public int LogId
        {
            get;
            set;
        }

        [DataMember]
        public int LanguageId
        {
            get;
            set;
        }

        /// <summary>
        /// No initializer, so this is null until a caller assigns it.
        /// </summary>
        [DataMember]
        public List<PostingData> Data
        {
            get;
            set;
        }
    }

}

/*
 * Bundles an array of FocusTags with one FAUpdate so that both travel as a single contract; each
 * stays null until it is assigned.
 */
using System;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    [DataContract]
    [Serializable]
    public class FocusTagStruct
    {
        [DataMember]
        public FocusTags[] arrFocusTags { get; set; }

        [DataMember]
        public FAUpdate Accounts { get; set; }
                    
    }

}

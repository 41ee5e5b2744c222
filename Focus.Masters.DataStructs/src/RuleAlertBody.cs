/*
 * For one rule alert, int members hold its dashboard, email, Gtalk, popup and SMS settings, and
 * SendSpecificMessage says whether SpecificMessage is to be used.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class RuleAlertBody
    {
        [DataMember]
        public int DashBoard { get; set; }

        [DataMember]
        public int Email { get; set; }

        [DataMember]
        public int Gtalk { get; set; }

        [DataMember]
        public int Popup { get; set; }

        [DataMember]
        public int SMS { get; set; }

        [DataMember]
        public bool SendSpecificMessage { get; set; }

        [DataMember]
        public string SpecificMessage { get; set; }

        /// <summary>
        /// Type is a byte and TypeId an int; what the pair refers to is not fixed here.
        /// </summary>
        [DataMember]
        public byte Type { get; set; }

        [DataMember]
        public int TypeId { get; set; }
    }
}

/*
 * Holds four strings for the finger-print scanner as a serializable data contract. Every property
 * is sent, and the class neither loads nor runs any of them.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Security.DataStructs
{
    /// <summary>
    /// The scripts that drive the finger-print scanner.
    /// </summary>
    [Serializable, DataContract]
    public class FingerScannerSettings
    {
        [DataMember]
        public string sJSpath { get; set; }

        [DataMember]
        public string sInitialiseDevice { get; set; }

        [DataMember]
        public string sCapture { get; set; }

        [DataMember]
        public string sVerify { get; set; }
    }
}

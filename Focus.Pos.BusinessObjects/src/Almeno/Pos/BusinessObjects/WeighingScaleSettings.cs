/*
 * Serializable serial-port settings for a weighing scale, using System.IO.Ports types for parity,
 * stop bits and handshake.
 */
using System;
using System.Runtime.Serialization;
using System.IO.Ports;

namespace Focus.Pos.BusinessObjects
{
    [DataContract]
    [Serializable]
    public class WeighingScaleSettings
    {
        /// <summary>
        /// DriverName is an int, not text, despite its name.
        /// </summary>
        [DataMember]
        public int DriverName { get; set; }

        [DataMember]
        public string PortName { get; set; }

        [DataMember]
        public int BaudRate { get; set; }

        [DataMember]
        public Parity Parity { get; set; }
        
        [DataMember]
        public int DataBits { get; set; }

        /// <summary>
        /// StopsBits keeps its spelling; renaming it changes the default data member name used when
        /// serialized.
        /// </summary>
        [DataMember]
        public StopBits StopsBits { get; set; }

        [DataMember]
        public Handshake HandShake { get; set; }

        [DataMember]
        public string DeviceName { get; set; }

        [DataMember]
        public string ScannerName { get; set; }
    }
}

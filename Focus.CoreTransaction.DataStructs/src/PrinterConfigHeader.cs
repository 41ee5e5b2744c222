/*
 * Wraps a list of PrinterConfig entries together with a bConsAllItems flag.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.CoreTransaction.DataStructs
{
    [Serializable, DataContract]
    public class PrinterConfigHeader
    {
        [DataMember]
        public bool bConsAllItems { get; set; }

        /// <summary>
        /// This list has no initializer, so it is null until assigned.
        /// </summary>
        [DataMember]
        public List<PrinterConfig> lstPrinterConfig { get; set; }

    }
}

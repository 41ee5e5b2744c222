/*
 * Defines two property-only classes: ResultRootObject wraps a list of ResultData entries with an
 * overall numeric result and an untyped message.
 */
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Collections.Generic;

namespace DradeVel.BL
{
    public class ResultData
    {
        public string Result { get; set; }
        public int Value { get; set; }
        public string StatusMessage { get; set; }
        public int iResult { get; set; }
    }
    public class ResultRootObject
    {

        /// <summary>
        /// Starts null because nothing creates the list, so callers must assign it before adding
        /// entries.
        /// </summary>
        public List<ResultData> data { get; set; }
        public int result { get; set; }
        public object message { get; set; }
    }
}

/*
 * Carries the issue and receipt lines of a back-flushed job order, together with a count of open
 * production orders, as one data-contract message; both lists start null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    [Serializable]
    [DataContract]
    public class BackFlushJobOrderdata
    {
        #region Construction

        #endregion Construction

        [DataMember]
        public List<MRPIssueToJobWorker> Issues
        {
            get;
            set;
        }

        [DataMember]
        public List<RFJWBody> Receipts
        {
            get;
            set;
        }

        [DataMember]
        public int iOpenProudctionOrderCount
        {
            get;
            set;
        }
    }
}

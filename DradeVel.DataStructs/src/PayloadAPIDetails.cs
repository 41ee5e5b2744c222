/*
 * Records one GST API call: GSTIN and user, return period, API name and action, reference id,
 * status, machine name, and created and modified times as longs.
 */
namespace DradeVel.DataStructs
{
    public class PayloadAPIDetails
    {
        public int Pid { get; set; }
        public string sGSTN { get; set; }
        public string sGSTNUserName { get; set; }

        public string RetPeriod { get; set; }
        public string APIName { get; set; }
        public string APIAction { get; set; }
        public string ReferenceId { get; set; }

        public string Status { get; set; }
        public string MachineName { get; set; }

        public long iCreatedDateTime { get; set; }
        public long iModifiedDateTime { get; set; }
    }
}

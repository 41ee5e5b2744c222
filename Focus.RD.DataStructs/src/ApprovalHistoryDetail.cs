using System;

namespace Focus.RD.DataStructs
{
    /// <summary>
    /// One line of a document's approval history as shown: the level (-1 for the creation or a
    /// modification), who, when, its status and the remarks.
    /// </summary>
    [Serializable]
    public class ApprovalHistoryDetail
    {
        public int Level { get; set; }

        public string User { get; set; }

        public string Date { get; set; }

        public AprrovalStatus Status { get; set; }

        public string Remarks { get; set; }
    }
}

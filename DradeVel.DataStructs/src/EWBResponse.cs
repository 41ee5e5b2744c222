namespace DradeVel.DataStructs
{
    /// <summary>
    /// E-way bill part of an e-invoice API answer.
    /// </summary>
    public class EWBResponse
    {
        public string cancelDate { get; set; }
        public string EwbNo { get; set; }
        public string EwbDt { get; set; }
        public string EwbValidTill { get; set; }
        public string Distance { get; set; }
    }
}

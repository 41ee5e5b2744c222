namespace DradeVel.DataStructs
{
    /// <summary>
    /// E-way bill part of an e-invoice API answer.
    /// </summary>
    public class EWBResponse
    {
        public string cancelDate { get; set; }
    }
}

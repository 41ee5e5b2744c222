namespace DradeVel.DataStructs
{
    /// <summary>
    /// How the e-way bill is sent (iSendMsgType, as the GST preferences set it: 1 SMS, 2 online through the e-way bill/e-invoice access).
    /// </summary>
    public enum EWayBillSendMessageType
    {
        eway_einvoice = 2
    }
}

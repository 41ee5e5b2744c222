namespace DradeVel.UI
{
    /// <summary>
    /// How the e-way bill is sent (iSendMsgType, as the GST preferences set it: 0 neither SMS nor online, 1 SMS, 2 online).
    /// </summary>
    public enum EWBSendMsgType
    {
        MANUAL = 0
    }
}

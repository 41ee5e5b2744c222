namespace DradeVel.UI
{
    /// <summary>
    /// The bit of a voucher field's id that marks a body extra field (0x01000000, as 013's preferences set it).
    /// </summary>
    public enum BRowExtraCols
    {
        Body = 0x01000000
    }
}

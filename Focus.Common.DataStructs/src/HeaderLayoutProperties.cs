namespace Focus.Common.DataStructs
{
    /// <summary>
    /// HeaderLayoutProperties: the names 028's voucher entry screen uses; no source gives their numbers: bits in name order.
    /// </summary>
    public static class HeaderLayoutProperties
    {
        public enum _Field
        {
            AcTagMask = 0x00000001,
            DocRefNo = 0x00000002,
            PartyRef = 0x00000004,
            ProdSize = 0x00000008,
        }
    }
}

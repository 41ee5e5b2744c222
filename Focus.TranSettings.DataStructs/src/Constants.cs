namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Constants of the settings classes: the point-of-sale voucher types, the voucher master
    /// sections, module bits, the id mask of voucher field ids. The source gives no numbers for
    /// the enums; the voucher types take voucher classes no other voucher type uses (from 0x4000),
    /// the module bits free bits of iModulesImplemented, the others are numbered in order.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The low 24 bits of a voucher field id: the id stored without its flag bits.
        /// </summary>
        public const int IDMASK = 0x00FFFFFF;

        public enum Vouchertype
        {
            RetailSale = 0x4000,
            RetailReturn = 0x4100,
            RetailReplacementSale = 0x4200,
            PreOrder = 0x4300,
            PreOrderCollectionReceipt = 0x4400,
            RestaurantOrder = 0x4500
        }

        public enum MasterSectionCategory
        {
            Account_From_Name,
            Account_To_Name,
            Custom_field_from_name
        }

        public enum MasterType
        {
            Account = 1
        }

        /// <summary>
        /// Module bits of tCore_Company_Details.iModulesImplemented.
        /// </summary>
        public enum Modules
        {
            MRP = 0x10,
            READYMADE = 0x20
        }

        public enum ePreference
        {
            iOutletMasterId
        }

        public enum ePosition
        {
            Header,
            Body,
            Footer
        }

        /// <summary>
        /// Module bits of tCore_Company_Details.iModulesImplemented that the point-of-sale set-up adds.
        /// </summary>
        public enum eModules
        {
            Pos = 0x40,
            Restaurant = 0x80
        }

        public enum PreferenceReturnType
        {
            Success,
            CatchExceptionFromPreference
        }
    }
}

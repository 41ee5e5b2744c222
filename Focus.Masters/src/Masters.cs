namespace Focus.Masters
{
    /// <summary>
    /// Numbers of the masters' customisation that the WMS set-up (006's WorkFlow) adds its tabs
    /// and fields with.
    /// </summary>
    public static class Masters
    {
        /// <summary>
        /// A field's data type (Fields.DataTypeId), as the masters' fields store them (FDataType;
        /// 12 a link to another master).
        /// </summary>
        public enum _DataType
        {
            MasterString = 0,
            Date = 4,
            Decimal = 6,
            Bit = 10,
            Combo = 12
        }

        /// <summary>
        /// A field's control (Fields.DisplayControlId): a text box 0, as the masters' text and date
        /// fields set it, a check box 1 and a calendar 3 as the voucher fields number them.
        /// </summary>
        public enum _DisplayControl
        {
            TextBox = 0,
            CheckBox = 1,
            Calender = 3
        }

        /// <summary>
        /// The masters by their master type ids (MasterTypes): the item 2, units 11, bins 12.
        /// </summary>
        public enum _Masters
        {
            Item = 2,
            Units = 11,
            Bin = 12
        }

        /// <summary>
        /// The master views the WMS fields are shown in (AddField.ViewId); numbered from 1, no
        /// source gives them.
        /// </summary>
        public enum _Views
        {
            ItemMasterUnitsView = 1,
            BinMasterParentDetails
        }
    }
}

/*
 * Describes one voucher field: its id, name, caption, position, data type, linked master, column
 * map, and debit and credit accounts for posting.
 */
namespace DradeVel.DataStructs
{
    public class ClsVoucherFields
    {
        public int iFieldId { get; set; }
        public string sFieldName { get; set; }
        public string sCaption { get; set; }
        public int iFieldPosition { get; set; }
        public int iDataTypeId { get; set; }
        public int iLinkMasterId { get; set; }
        public int iHBSFM { get; set; }
        public int iColMap { get; set; }
        public int iDebitAccount { get; set; }
        public int iCreditAccount { get; set; }
        /// <summary>
        /// Typed int, not bool, unlike bMandatory below.
        /// </summary>
        public int bPostToAccount { get; set; }
        public bool bMandatory { get; set; }
        public int iMasterId { get; set; }
    }
}

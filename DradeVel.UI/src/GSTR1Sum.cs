/*
 * Holds one row of strings, a name and description plus one value per named category, with no
 * logic of its own, so callers do any parsing or formatting.
 */
namespace DradeVel.UI
{
    public class GSTR1Sum
    {

        public string sPName { get; set; }
        public string sDescription { get; set; }

        /// <summary>
        /// Values are kept as strings, so callers must parse them before any arithmetic, and any
        /// property not set stays null.
        /// </summary>
        public string sValue { get; set; }
        public string B2BValue { get; set; }
        public string B2BAValue { get; set; }
        public string CDNRValue { get; set; }
        public string CDNRAValue { get; set; }
        public string B2CLValue { get; set; }
        public string CDNURValue { get; set; }
        public string TXPDAValue { get; set; }
        public string ATValue { get; set; }
        public string HSNValue { get; set; }
        public string B2CSValue { get; set; }
        public string B2CSAValue { get; set; }
        public string EXPValue { get; set; }
        public string EXPAValue { get; set; }   

    }
}

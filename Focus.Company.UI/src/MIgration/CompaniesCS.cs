/*
 * Data shapes for XML serialization of a company list: a root holding company entries, each with
 * name, code, accounting settings, currencies with decimal and symbol details, tag names and
 * nested child companies.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Focus.Company.UI.MIgration
{
    public class companies
    {
        public company[] company { get; set; }
    }
    public class company
    {
        public string CompanyName { get; set; }
        public string CompanyCode { get; set; }
        public int AccountingDate { get; set; }
        /// <summary>
        /// Uses the same type as the parent, so companies can nest to any depth.
        /// </summary>
        public company[] companychild { get; set; }
        public int WeekStartsOn { get; set; }
        public Currency[] Currencies { get; set; }
        public TagNames TagNames { get; set; }
        public string AllowDuplicateNames { get; set; }
        public bool bMaintainInForeign { get; set; }
    }
    public class TagNames
    {
        /// <summary>
        /// Makes each string serialize as a repeated Name element directly inside TagNames, with no
        /// extra element wrapping the list.
        /// </summary>
        [XmlElement("Name")]
        public List<string> TabNames { get; set; }
    }
    public class Currency
    {
        public string Name { get; set; }
        public string Paise { get; set; }
        public int NoDecimals { get; set; }
        public string Symb { get; set; }

    }
   
}

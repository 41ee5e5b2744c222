using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Focus.Company.DataStructs
{
    /// <summary>
    /// The currencies a company can keep its accounts in, from the regions the system knows: the
    /// ISO code as Code and the English name as Name, by name.
    /// </summary>
    public class DefaultCurrencyList : List<CompanyPair>
    {
        public DefaultCurrencyList()
        {
            AddRange(CultureInfo.GetCultures(CultureTypes.SpecificCultures)
                .Select(p => new RegionInfo(p.Name))
                .GroupBy(p => p.ISOCurrencySymbol)
                .Select(p => p.First())
                .OrderBy(p => p.CurrencyEnglishName)
                .Select(p => new CompanyPair { Code = p.ISOCurrencySymbol, Name = p.CurrencyEnglishName }));
        }
    }
}

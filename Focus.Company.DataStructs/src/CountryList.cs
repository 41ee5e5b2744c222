using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Focus.Company.DataStructs
{
    /// <summary>
    /// The countries a company can be in, from the regions the system knows: the region code as
    /// Code, its English name as Name and its currency's ISO code as CurrencyCode, by name.
    /// </summary>
    public class CountryList : List<CompanyPair>
    {
        public CountryList()
        {
            AddRange(CultureInfo.GetCultures(CultureTypes.SpecificCultures)
                .Select(p => new RegionInfo(p.Name))
                .GroupBy(p => p.TwoLetterISORegionName)
                .Select(p => p.First())
                .OrderBy(p => p.EnglishName)
                .Select(p => new CompanyPair { Code = p.TwoLetterISORegionName, Name = p.EnglishName, CurrencyCode = p.ISOCurrencySymbol }));
        }
    }
}

// Part of the DotNet.Highcharts replacement: the legend: shown or not.
using DotNet.Highcharts.Interfaces;

namespace DotNet.Highcharts.Options
{
    public class Legend : IOptions
    {
        public bool? Enabled { get; set; }
    }
}

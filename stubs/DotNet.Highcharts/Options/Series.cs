// Part of the DotNet.Highcharts replacement: one series: its name and values.
using DotNet.Highcharts.Helpers;
using DotNet.Highcharts.Interfaces;

namespace DotNet.Highcharts.Options
{
    public class Series : IOptions
    {
        public string Name { get; set; }

        public Data Data { get; set; }
    }
}

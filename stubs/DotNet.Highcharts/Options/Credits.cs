// Part of the DotNet.Highcharts replacement: the credits line under the chart: shown or not.
using DotNet.Highcharts.Interfaces;

namespace DotNet.Highcharts.Options
{
    public class Credits : IOptions
    {
        public bool? Enabled { get; set; }
    }
}

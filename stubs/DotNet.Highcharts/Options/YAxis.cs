// Part of the DotNet.Highcharts replacement: the y axis: its title.
using DotNet.Highcharts.Interfaces;

namespace DotNet.Highcharts.Options
{
    public class YAxis : IOptions
    {
        public Title Title { get; set; }
    }
}

// Part of the DotNet.Highcharts replacement: the x axis: its category names and title.
using DotNet.Highcharts.Interfaces;

namespace DotNet.Highcharts.Options
{
    public class XAxis : IOptions
    {
        public string[] Categories { get; set; }

        public Title Title { get; set; }
    }
}

// Part of the DotNet.Highcharts replacement: a title: of the chart, or of an axis.
using DotNet.Highcharts.Interfaces;

namespace DotNet.Highcharts.Options
{
    public class Title : IOptions
    {
        public string Text { get; set; }
    }
}

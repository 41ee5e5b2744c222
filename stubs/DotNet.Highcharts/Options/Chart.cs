// Part of the DotNet.Highcharts replacement: the chart itself: its kind and height (the element it draws in is set by Highcharts).
using DotNet.Highcharts.Enums;
using DotNet.Highcharts.Interfaces;

namespace DotNet.Highcharts.Options
{
    public class Chart : IOptions
    {
        public ChartTypes? Type { get; set; }

        public int? Height { get; set; }
    }
}

// Part of the DotNet.Highcharts replacement: options for column series: their value labels.
using DotNet.Highcharts.Interfaces;

namespace DotNet.Highcharts.Options
{
    public class PlotOptionsColumn : IOptions
    {
        public DataLabels DataLabels { get; set; }
    }
}

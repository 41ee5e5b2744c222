// Part of the DotNet.Highcharts replacement: options for all series of a kind (columns).
using DotNet.Highcharts.Interfaces;

namespace DotNet.Highcharts.Options
{
    public class PlotOptions : IOptions
    {
        public PlotOptionsColumn Column { get; set; }
    }
}

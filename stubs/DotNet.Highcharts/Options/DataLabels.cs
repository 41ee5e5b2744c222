// Part of the DotNet.Highcharts replacement: value labels on the points: shown or not.
using DotNet.Highcharts.Interfaces;

namespace DotNet.Highcharts.Options
{
    public class DataLabels : IOptions
    {
        public bool? Enabled { get; set; }
    }
}

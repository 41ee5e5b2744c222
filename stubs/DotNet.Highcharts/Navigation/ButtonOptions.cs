// Part of the DotNet.Highcharts replacement: the navigation options' buttonOptions (whether the chart's menu buttons show).
using DotNet.Highcharts.Interfaces;

namespace DotNet.Highcharts.Navigation
{
    public class ButtonOptions : IOptions
    {
        public bool? Enabled { get; set; }
    }
}

// Part of the DotNet.Highcharts replacement: the kinds of chart; written into the options in lower case ("column").
namespace DotNet.Highcharts.Enums
{
    public enum ChartTypes
    {
        Line,
        Column,
        Bar,
        Pie
    }
}

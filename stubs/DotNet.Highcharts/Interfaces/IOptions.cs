// Part of the DotNet.Highcharts replacement: marks a class whose set properties are written out as one object of the chart's options.
namespace DotNet.Highcharts.Interfaces
{
    internal interface IOptions
    {
    }
}

// Replacement for DotNet.Highcharts (library not served here): the category names along a chart's x axis.
namespace DotNet.Highcharts.Options
{
    public class XAxis
    {
        public string[] Categories { get; set; }
    }
}

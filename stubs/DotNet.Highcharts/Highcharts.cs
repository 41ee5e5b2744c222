// Replacement for DotNet.Highcharts (library not served here): the chart type that GSTController's e-invoice dashboard holds (Chart1..Chart3); no file of the source calls a member of it, so it has none.
namespace DotNet.Highcharts
{
    public class Highcharts
    {
    }
}

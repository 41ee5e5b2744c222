// Replacement for DotNet.Highcharts (library not served here): the title shown above a chart.
namespace DotNet.Highcharts.Options
{
    public class Title
    {
        public string Text { get; set; }
    }
}

// Replacement for DotNet.Highcharts (library not served here): one named series of a chart; its points are values, or [name, value] pairs for a pie.
namespace DotNet.Highcharts.Options
{
    public class Series
    {
        public string Name { get; set; }
        public object[] Data { get; set; }
    }
}

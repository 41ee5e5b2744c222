// Replacement for DotNet.Highcharts (library not served here): the kind of chart drawn ("column", "pie", …, as the Highcharts script names them).
namespace DotNet.Highcharts.Options
{
    public class Chart
    {
        public string Type { get; set; }
    }
}

using DotNet.Highcharts;

namespace NorvaRa.Models
{
    /// <summary>
    /// The e-invoice dashboard's three charts (GSTController.Dashboard): e-invoices generated
    /// (Chart1), cancelled (Chart2) and the two years' consumption (Chart3); none is set when the
    /// access point sent no credits.
    /// </summary>
    public class ChartModel
    {
        public Highcharts Chart1 { get; set; }
        public Highcharts Chart2 { get; set; }
        public Highcharts Chart3 { get; set; }
    }
}

// Replacement for DotNet.Highcharts' Highcharts (library not served here): gathers a chart's options and renders the container and script that draw it with Highcharts in the page.
using System.Text;
using System.Web;
using DotNet.Highcharts.Compress;
using DotNet.Highcharts.Navigation;
using DotNet.Highcharts.Options;

namespace DotNet.Highcharts
{
    public class Highcharts : IHtmlString
    {
        private readonly string m_sName;
        private Chart m_objChart;
        private Title m_objTitle;
        private XAxis m_objXAxis;
        private YAxis m_objYAxis;
        private Series[] m_arrSeries;
        private Legend m_objLegend;
        private PlotOptions m_objPlotOptions;
        private Credits m_objCredits;
        private ButtonOptions m_objButtonOptions;

        // The name is the page's JavaScript variable holding the drawn chart; the chart is drawn
        // in the element "<name>_container".
        public Highcharts(string name)
        {
            m_sName = name;
        }

        public Highcharts InitChart(Chart chart)
        {
            m_objChart = chart;
            return this;
        }

        public Highcharts SetTitle(Title title)
        {
            m_objTitle = title;
            return this;
        }

        public Highcharts SetXAxis(XAxis xAxis)
        {
            m_objXAxis = xAxis;
            return this;
        }

        public Highcharts SetYAxis(YAxis yAxis)
        {
            m_objYAxis = yAxis;
            return this;
        }

        public Highcharts SetSeries(Series series)
        {
            m_arrSeries = new Series[] { series };
            return this;
        }

        public Highcharts SetSeries(Series[] series)
        {
            m_arrSeries = series;
            return this;
        }

        public Highcharts SetLegend(Legend legend)
        {
            m_objLegend = legend;
            return this;
        }

        public Highcharts SetPlotOptions(PlotOptions plotOptions)
        {
            m_objPlotOptions = plotOptions;
            return this;
        }

        public Highcharts SetCredits(Credits credits)
        {
            m_objCredits = credits;
            return this;
        }

        public Highcharts SetNavigation(ButtonOptions buttonOptions)
        {
            m_objButtonOptions = buttonOptions;
            return this;
        }

        // The container and a script that draws the chart into it once the page (and with it the
        // Highcharts script) has loaded, or at once when it already has.
        public string ToHtmlString()
        {
            string sContainer = m_sName + "_container";
            StringBuilder sb = new StringBuilder();
            sb.Append("<div id=\"").Append(HttpUtility.HtmlAttributeEncode(sContainer)).Append("\"></div>\n");
            sb.Append("<script type=\"text/javascript\">\n(function(){var draw=function(){window[");
            ScriptWriter.WriteString(sb, m_sName);
            sb.Append("]=new Highcharts.Chart({chart:{renderTo:");
            ScriptWriter.WriteString(sb, sContainer);
            if (m_objChart != null)
                ScriptWriter.WriteMembers(sb, m_objChart, false);
            sb.Append('}');
            WriteOption(sb, "title", m_objTitle);
            WriteOption(sb, "xAxis", m_objXAxis);
            WriteOption(sb, "yAxis", m_objYAxis);
            WriteOption(sb, "series", m_arrSeries);
            WriteOption(sb, "legend", m_objLegend);
            WriteOption(sb, "plotOptions", m_objPlotOptions);
            WriteOption(sb, "credits", m_objCredits);
            if (m_objButtonOptions != null)
            {
                sb.Append(",navigation:{buttonOptions:");
                ScriptWriter.WriteValue(sb, m_objButtonOptions);
                sb.Append('}');
            }
            sb.Append("});};if(document.readyState===\"complete\"){draw();}else{window.addEventListener(\"load\",draw);}})();\n</script>");
            return sb.ToString();
        }

        private static void WriteOption(StringBuilder sb, string sKey, object value)
        {
            if (value == null)
                return;
            sb.Append(',').Append(sKey).Append(':');
            ScriptWriter.WriteValue(sb, value);
        }
    }
}

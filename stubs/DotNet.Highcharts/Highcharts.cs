// Replacement for DotNet.Highcharts (library not served here): a chart's options (type, title, categories, series) built up by the GST dashboard and written out as the HTML and script that draw it with the Highcharts JavaScript library on the page.
using System.Collections.Generic;
using System.Web;
using System.Web.Script.Serialization;
using DotNet.Highcharts.Options;

namespace DotNet.Highcharts
{
    public class Highcharts : IHtmlString
    {
        private readonly string m_sName;
        private Chart m_objChart;
        private Title m_objTitle;
        private XAxis m_objXAxis;
        private Series[] m_arrSeries = new Series[0];

        /// <summary>
        /// A chart drawn into the page element of this name (its id).
        /// </summary>
        public Highcharts(string sName)
        {
            m_sName = sName;
        }

        public Highcharts InitChart(Chart objChart)
        {
            m_objChart = objChart;
            return this;
        }

        public Highcharts SetTitle(Title objTitle)
        {
            m_objTitle = objTitle;
            return this;
        }

        public Highcharts SetXAxis(XAxis objXAxis)
        {
            m_objXAxis = objXAxis;
            return this;
        }

        public Highcharts SetSeries(params Series[] arrSeries)
        {
            m_arrSeries = arrSeries ?? new Series[0];
            return this;
        }

        /// <summary>
        /// The chart's options as the Highcharts script reads them (JSON); options not set are left out.
        /// </summary>
        public string ToJson()
        {
            Dictionary<string, object> dicOptions = new Dictionary<string, object>();
            if (m_objChart != null)
            {
                dicOptions["chart"] = new Dictionary<string, object> { { "type", m_objChart.Type } };
            }
            dicOptions["title"] = new Dictionary<string, object> { { "text", m_objTitle == null ? null : m_objTitle.Text } };
            if (m_objXAxis != null)
            {
                dicOptions["xAxis"] = new Dictionary<string, object> { { "categories", m_objXAxis.Categories } };
            }
            List<object> lstSeries = new List<object>();
            foreach (Series objSeries in m_arrSeries)
            {
                lstSeries.Add(new Dictionary<string, object> { { "name", objSeries.Name }, { "data", objSeries.Data } });
            }
            dicOptions["series"] = lstSeries;
            return new JavaScriptSerializer().Serialize(dicOptions);
        }

        /// <summary>
        /// The page element the chart is drawn into and the script that draws it.
        /// </summary>
        public string ToHtmlString()
        {
            string sId = HttpUtility.HtmlAttributeEncode(m_sName);
            return "<div id=\"" + sId + "\"></div><script type=\"text/javascript\">Highcharts.chart(" + new JavaScriptSerializer().Serialize(m_sName) + ", " + ToJson() + ");</script>";
        }

        public override string ToString()
        {
            return ToHtmlString();
        }
    }
}

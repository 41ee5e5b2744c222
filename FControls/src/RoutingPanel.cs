using System.Windows.Controls;

namespace FControls
{
    /// <summary>
    /// The canvas the routing grid lays its nodes on; OpenDetails says whether clicking a node
    /// opens its details.
    /// </summary>
    public class RoutingPanel : Canvas
    {
        public bool OpenDetails { get; set; }
    }
}

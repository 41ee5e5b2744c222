/*
 * Plain data for a resizer panel: title, collapsed and expanded widths, and items pairing an
 * inline element with a popup element.
 */
using System.Windows;
using System.Windows.Controls;


namespace FControls
{
    public class FResizer
    {
        public ResizerItems[] ResizerItems{get;set;}
        public string Tittle {get;set;}
        public double MinWidth { get; set; }
        public double MaxWidth { get; set; }
    }

    public class ResizerItems
    {
        public string Header { get; set; }
        public FrameworkElement Control { get; set; }
        public FrameworkElement PopUpControl { get; set; }
        /// <summary>
        /// ucResizer matches inline rows to popups by this value.
        /// </summary>
        public int Tag { get; set; }
        public string Source { get; set; }
    }
}

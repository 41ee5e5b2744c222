/*
 * Serializable data holder for a from/to date range with an info string and a display text; the
 * constructor sets nothing.
 */
using FControls;
using System.Windows;
using System.Windows.Controls;
using System;
using System.Windows.Threading;
namespace FControls
{
    [Serializable]
    public class CPayrollVenue
    {
        public DateTime dtFrom { get; set; }
        public DateTime dtTo { get; set; }
        public string strInfo { get; set; }
        public string strDisplayText { get; set; }
        public CPayrollVenue()
        {
        }
    }
}

/*
 * A TabControl with nothing added, so it behaves exactly like one.
 */
using System.Windows;
using System.Windows.Controls;

namespace FControls
{
    public class FMDITabPanel : TabControl
    {
    }
}

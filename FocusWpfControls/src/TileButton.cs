using System.Windows.Controls;

namespace FocusWpfControls
{
    /// <summary>
    /// The program's tile-style button.
    /// </summary>
    public class TileButton : Button
    {
    }
}

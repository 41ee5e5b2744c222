/*
 * Declares two ContentControl subclasses that add no members of their own.
 */
using System.Windows;
using System.Windows.Controls;

namespace FControls
{
    public class FHeaderLabel : ContentControl
    {
        #region constructors

#endregion      

    }

    public class FHeaderTextBlock : ContentControl
    {
        #region constructors

#endregion      

    }
}

using System;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Raised by a tab screen (ITabMdi.CloseInitiated) when it wants its tab closed.
    /// </summary>
    public delegate void Closing(ITabMdi sender, EventArgs e);
}

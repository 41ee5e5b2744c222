using System;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Raised by a tab screen (ITabMdi.StretchInitiated) when it wants its tab stretched.
    /// </summary>
    public delegate void Stretching(ITabMdi sender, EventArgs e);
}

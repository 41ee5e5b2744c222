using System;

namespace Focus.Common.DataStructs
{
    public enum CalendarType
    {
    }
}

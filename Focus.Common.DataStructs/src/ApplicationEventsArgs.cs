using System;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// An application event and the value that goes with it (the voucher, menu or report).
    /// </summary>
    public class ApplicationEventsArgs : EventArgs
    {
        public ApplicationEventsArgs(AplicationEvents eEvent)
            : this(eEvent, null)
        {
        }

        public ApplicationEventsArgs(AplicationEvents eEvent, object objValue)
        {
            Event = eEvent;
            Value = objValue;
        }

        public AplicationEvents Event { get; private set; }

        public object Value { get; private set; }
    }
}

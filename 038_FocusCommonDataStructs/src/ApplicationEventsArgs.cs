using System;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// An application event and the object it concerns (a transaction to edit, a report input, …).
    /// </summary>
    public class ApplicationEventsArgs : EventArgs
    {
        public ApplicationEventsArgs(AplicationEvents eEvent)
        {
            Event = eEvent;
        }

        public ApplicationEventsArgs(AplicationEvents eEvent, object objData)
        {
            Event = eEvent;
            Data = objData;
        }

        public AplicationEvents Event { get; private set; }
        public object Data { get; private set; }
    }
}

using System;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The program's event channel (kept in the application property "EventObject"): windows
    /// raise events through OnApplicationEvents, the main window listens to ApplicationEvents.
    /// </summary>
    public class AppEvents
    {
        public event EventHandler<ApplicationEventsArgs> ApplicationEvents;

        public void OnApplicationEvents(ApplicationEventsArgs e)
        {
            EventHandler<ApplicationEventsArgs> handler = ApplicationEvents;
            if (handler != null)
                handler(this, e);
        }
    }
}

using System;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The program-wide event object (Application.Current.Properties["EventObject"]): a screen
    /// raises an application event through it and the main window, which listens, acts on it.
    /// </summary>
    public class AppEvents
    {
        public event EventHandler<ApplicationEventsArgs> ApplicationEvents;

        public void OnApplicationEvents(ApplicationEventsArgs e)
        {
            if (ApplicationEvents != null)
                ApplicationEvents(this, e);
        }
    }
}

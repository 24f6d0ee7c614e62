// Stand-in for the Amplitude analytics SDK (global Amplitude): keeps the logged events in a list instead of sending them.
using System.Collections.Generic;

public class Amplitude
{
    private static Amplitude s_instance;

    // The events logged so far, in order: name and properties (stand-in only).
    public readonly List<KeyValuePair<string, IDictionary<string, object>>> Events =
        new List<KeyValuePair<string, IDictionary<string, object>>>();

    public static Amplitude Instance
    {
        get
        {
            if (s_instance == null) s_instance = new Amplitude();
            return s_instance;
        }
    }

    public void logEvent(string eventName, IDictionary<string, object> properties)
    {
        Events.Add(new KeyValuePair<string, IDictionary<string, object>>(eventName, properties));
    }
}

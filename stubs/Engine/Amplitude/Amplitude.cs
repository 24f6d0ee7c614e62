// Stand-in for the Amplitude analytics SDK (global Amplitude): events are neither sent nor kept (nothing reads them).
using System.Collections.Generic;

public class Amplitude
{
    private static Amplitude s_instance;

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
    }
}

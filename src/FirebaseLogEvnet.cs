/*
 * Sends Firebase Analytics events through one lazily created shared instance. Its three overloads
 * pass to FirebaseAnalytics.LogEvent either an event name alone, a name with one string parameter,
 * or a name with any number of Parameter objects.
 */
using Firebase.Analytics;
using System.Runtime.CompilerServices;
public class FirebaseLogEvnet
{
    static public FirebaseLogEvnet Instance
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            // The first access creates the instance, and every later access returns that same
            // object.
            if (null != _Instance)
            {
                return _Instance;
            }
            return _Instance = new FirebaseLogEvnet();
        }
    }
    static FirebaseLogEvnet _Instance;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void FirebaseLogEvent(string pEventLog)
    {
        FirebaseAnalytics.LogEvent(pEventLog);
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void FirebaseLogEvent(string pEventName,string pEventParameterName, string pEventParameterValue)
    {
        FirebaseAnalytics.LogEvent(pEventName, pEventParameterName, pEventParameterValue);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void FirebaseLogEvent(string pEventLog, params Parameter[] parameters)
    {
        FirebaseAnalytics.LogEvent(pEventLog, parameters);
    }
}

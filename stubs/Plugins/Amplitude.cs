// Stand-in for the Amplitude analytics SDK: keeps its key, opt-out and logging flag; sends nothing.
using UnityEngine;

public class Amplitude
{
    static Amplitude instance;

    public bool logging;

    static Amplitude()
    {
        Engine.Resetting += () => instance = null;
    }

    public static Amplitude Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new Amplitude();
            }
            return instance;
        }
    }

    // Stand-in only, for tests.
    public string ApiKey { get; private set; }

    // Stand-in only, for tests.
    public bool OptOut { get; private set; }

    public void setOptOut(bool enabled)
    {
        OptOut = enabled;
    }

    public void init(string apiKey)
    {
        ApiKey = apiKey;
        Debug.Log("Amplitude: init " + apiKey);
    }
}

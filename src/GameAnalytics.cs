/*
 * Offers logging calls taking an event name and up to four key and value pairs; each overload's
 * body is empty, so a call has no effect.
 */
using UnityEngine;

public static class GameAnalytics
{
    public static void Log(string name)
    {
    }

    public static void Log(string name, string key1, object value1)
    {
    }

    public static void Log(string name, string key1, object value1, string key2, object value2)
    {
    }

    public static void Log(string name, string key1, object value1, string key2, object value2, string key3, object value3)
    {
    }

    public static void Log(string name, string key1, object value1, string key2, object value2, string key3, object value3, string key4, object value4)
    {
    }
}

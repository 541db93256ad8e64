// Stand-in for the Unity engine: Application, Debug logging, Time, Input and the editor attributes.
using System;
using System.Diagnostics;
using System.IO;

namespace UnityEngine;

public static class Application
{
    public delegate void LogCallback(string condition, string stackTrace, LogType type);

    public static event LogCallback logMessageReceived;

    /// <summary>
    /// This path can be set here, but Unity's Application.dataPath has only a getter.
    /// </summary>
    public static string dataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Assets");

    public static string persistentDataPath { get; internal set; } =
        Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") is string path && path.Length > 0
            ? path
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game");

    public static void Quit()
    {
        Engine.SendToAll("OnApplicationQuit");
        Engine.QuitRequested = true;
    }

    // No browser here: the address is logged.
    public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);

    internal static bool HasLogListeners => logMessageReceived != null;

    internal static void RaiseLog(string condition, string stackTrace, LogType type) =>
        logMessageReceived?.Invoke(condition, stackTrace, type);
}

public enum LogType
{
    Error,
    Assert,
    Warning,
    Log,
    Exception
}

// Each call prints one line to standard output and raises Application.logMessageReceived.
public static class Debug
{
    public static void Log(object message) => Write(LogType.Log, message);

    /// <summary>
    /// The context is ignored here and in the other overloads that take one. The Unity editor uses
    /// it to highlight that object.
    /// </summary>
    public static void Log(object message, Object context) => Write(LogType.Log, message);

    public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));

    public static void LogFormat(Object context, string format, params object[] args) => Write(LogType.Log, string.Format(format, args));

    public static void LogWarning(object message) => Write(LogType.Warning, message);

    public static void LogError(object message) => Write(LogType.Error, message);

    public static void LogError(object message, Object context) => Write(LogType.Error, message);

    /// <summary>
    /// This draws nothing, while Unity draws the line in the Scene view.
    /// </summary>
    public static void DrawLine(Vector3 start, Vector3 end, Color color)
    {
    }

    static void Write(LogType type, object message) =>
        Write(type, message == null ? "Null" : message.ToString(), null);

    internal static void Write(LogType type, string text, string stackTrace)
    {
        string prefix = type == LogType.Warning ? "Warning: " : type == LogType.Log ? "" : "Error: ";
        Console.Out.WriteLine(prefix + text);
        if (Application.HasLogListeners)
        {
            Application.RaiseLog(text, stackTrace ?? new StackTrace(3, false).ToString(), type);
        }
    }
}

public static class Time
{
    public static float time => (float)Engine.time;

    public static float deltaTime => Engine.deltaTime;

    public static float unscaledDeltaTime => Engine.unscaledDeltaTime;

    public static int frameCount => Engine.frameCount;

    public static float timeScale
    {
        get { return Engine.timeScale; }
        set { Engine.timeScale = value; }
    }
}

public enum KeyCode
{
    None = 0,
    Escape = 27,
    F12 = 293
}

public struct Touch
{
    public int fingerId { get; set; }

    public Vector2 position { get; set; }
}

public static class Input
{
    public static bool GetKeyDown(KeyCode key) => Engine.keys.Contains(key);

    public static int touchCount => Engine.touches.Length;

    /// <summary>
    /// fingerId equals the index here, so when an earlier finger lifts the later ones take new ids.
    /// Unity keeps a finger's id for as long as it touches.
    /// </summary>
    public static Touch GetTouch(int index) => new Touch { fingerId = index, position = Engine.touches[index] };

    // No mouse wheel here: it never turns.
    public static Vector2 mouseScrollDelta => Vector2.zero;
}

public enum SystemLanguage
{
    Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
    Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
    Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
    Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
}

[AttributeUsage(AttributeTargets.Field)]
public sealed class SerializeField : Attribute
{
}

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public sealed class HideInInspector : Attribute
{
}

[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public sealed class HeaderAttribute : Attribute
{
    public HeaderAttribute(string header)
    {
    }
}

[AttributeUsage(AttributeTargets.Field)]
public sealed class TooltipAttribute : Attribute
{
    public TooltipAttribute(string tooltip)
    {
    }
}

[AttributeUsage(AttributeTargets.Field)]
public sealed class RangeAttribute : Attribute
{
    public RangeAttribute(float min, float max)
    {
    }
}

[AttributeUsage(AttributeTargets.Method)]
public sealed class ContextMenu : Attribute
{
    public ContextMenu(string itemName)
    {
    }
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class CreateAssetMenuAttribute : Attribute
{
    public string fileName { get; set; }

    public string menuName { get; set; }
}

/*
 * Hooks Unity's log event and formats each message as a newline, the log type, a tab, the message,
 * a newline and the stack trace, then hands the text to Print, whose body is empty.
 */
using System;
using System.Text;
using UnityEngine;

public static class IosLogger
{
    private static Application.LogCallback LogFunc;

    public static void Init()
    {
        if (LogFunc == null)
        {
            LogFunc = new Application.LogCallback(Log);
        }

        // The delegate is built once, but each Init call subscribes it again.
        Application.logMessageReceived += LogFunc;
    }

    private static void Log(string condition, string stackTrace, LogType type)
    {
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append(Environment.NewLine);
        stringBuilder.Append(type);
        stringBuilder.Append("\t");
        stringBuilder.Append(condition);
        stringBuilder.Append(Environment.NewLine);
        stringBuilder.Append(stackTrace);

        Print(stringBuilder.ToString());
    }

    private static void Print(string message)
    {
    }
}

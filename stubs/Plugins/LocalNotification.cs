// Stand-in for the LocalNotification plugin: keeps and logs the scheduled notifications; none is ever shown.
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification
{
    public enum AndroidSmallIcon
    {
        Info
    }

    static readonly List<(int Id, long Delay, string Title, string Text)> scheduled = new List<(int Id, long Delay, string Title, string Text)>();

    static LocalNotification()
    {
        Engine.Resetting += () => scheduled.Clear();
    }

    // Stand-in only: the notifications waiting, in the order they were sent.
    public static IReadOnlyList<(int Id, long Delay, string Title, string Text)> Scheduled
    {
        get { return scheduled; }
    }

    public static void SendNotification(int id, long delay, string title, string message, AndroidSmallIcon smallIcon, Texture2D largeIcon, bool sound, bool vibrate)
    {
        scheduled.Add((id, delay, title, message));
        Debug.Log("Notification " + id + " in " + delay + " s: " + title + " - " + message);
    }

    public static void CancelNotification(int id)
    {
        scheduled.RemoveAll(n => n.Id == id);
        Debug.Log("Notification " + id + " cancelled");
    }
}

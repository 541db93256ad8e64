/*
 * Shared game values: whole seconds of local time since a fixed epoch, plus tuning numbers for
 * coin bonuses.
 */
using UnityEngine;


public static class Constants
{
    public static long Timestamp
    {
        get
        {
            return (long)(System.DateTime.Now - new System.DateTime(2000, 1, 1)).TotalSeconds;
        }
    }

    public static readonly Vector3 Vector3One = Vector3.one;

    public static long TimeToDoubleCoinsAfterVideo = 1 * 60 * 60;
    public static float DoublerForParkVideo = 1.5f;
}

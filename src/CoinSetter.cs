/*
 * Credits idle coins every five seconds. For each park it multiplies the per-second rate by the
 * seconds since PlayerData.LastTimeCoinsGot. Time that overlaps the park's doubler window is
 * multiplied again by the doubler. The floored total is then added to PlayerData.Coins and the
 * current time is stored.
 */
using System;
using UnityEngine;
using Dordevel;

public class CoinSetter : MonoBehaviour
{
    private ParkInfo[] parks;

    private void Awake()
    {
        InvokeRepeating("AddCoins", 0, 5f);
    }

    private void AddCoins()
    {
        // The repeating call has no listener, so onAddedCoins is null on this path.
        AddCoins(null);
    }

    private void AddCoins(Action<long> onAddedCoins)
    {
        if (parks == null)
        {
            parks = ServiceLocator.Instance.ResourceLoader.GetParksCollection();
        }

        var lastTime = PlayerData.LastTimeCoinsGot;
        var now = Constants.Timestamp;
        // With no stored time the interval is zero, so the first run credits nothing and only
        // starts the clock.
        if (lastTime == 0)
        {
            lastTime = now;
        }

        var coins = 0f;
        for (var i = 0; i < parks.Length; i++)
        {
            var startTime = parks[i].GetDoublerStartTime();
            var endTime = startTime + Constants.TimeToDoubleCoinsAfterVideo;

            if (startTime == 0)
            {
                var dif = now - lastTime;
                coins += parks[i].GetCoinsPerSeconds() * dif;
            }
            else
            {
                // Splits the interval around the window; e.g. last 100, now 200 and a window of
                // 150–180 give 50, 30 and 20 seconds, and the doubler applies only to the 30.
                var beforeVideo = Max(0, startTime - lastTime);
                var inVideo = Max(0, Min(now, endTime) - Max(lastTime, startTime));
                var afterVideo = Max(0, now - Max(lastTime, endTime));
                coins += parks[i].GetCoinsPerSeconds() * afterVideo + parks[i].GetCoinsPerSeconds() * beforeVideo;
                coins += parks[i].GetCoinsPerSeconds() * inVideo * Constants.DoublerForParkVideo;
            }
        }

        if (coins > 0)
        {
            var longCoins = (long) Mathf.Floor(coins);
            if (onAddedCoins != null)
            {
                onAddedCoins(longCoins);
            }

            PlayerData.Coins += longCoins;
        }

        PlayerData.LastTimeCoinsGot = now;
    }

    private long Max(long a, long b)
    {
        return a > b ? a : b;
    }

    private long Min(long a, long b)
    {
        return a < b ? a : b;
    }
}

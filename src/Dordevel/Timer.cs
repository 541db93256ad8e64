/*
 * Pooled countdown timers that run as coroutines on persistent GameObjects. StartTimer reuses the
 * first timer marked free or creates a new one, then Play resets its callbacks and starts
 * TimerCoroutine. Each frame the coroutine subtracts scaled or unscaled frame time, fires the
 * update callback at step intervals, and fires the end callback when time runs out. Stop halts the
 * coroutine, deactivates the object and marks it free for reuse. The static list holds every timer
 * for all callers, and OnDestroy takes a destroyed timer out of it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Example:
/// StartTimer(5f, () => { Debug.Log("Timer completed!"); }, false, (timeLeft) => { Debug.Log("Time left is: " + timeLeft); }, 1f);
/// </summary>
public class Timer : MonoBehaviour
{
    /// <summary>
    /// Shared pool of every Timer created; an entry stays in it until its GameObject is destroyed.
    /// </summary>
    static List<Timer> _coroutineObjects = new List<Timer>();
    static GameObject _timerParent;
    Action _onTimerEnd;
    Action<float> _onUpdate;
    /// <summary>
    /// Stop sets this flag and Play clears it; StartTimer hands out only timers that have it set.
    /// </summary>
    bool _free = false;
    bool _unscaledTime = false;
    float _updateStep = 0f;

    public float TimeLeft { get; private set; }

    public static Timer StartTimer(float seconds, Action onTimerEnd, bool unscaledTime = true, Action<float> onUpdate = null, float stepSize = 0f)
    {
        // FirstOrDefault returns null when the pool is empty or every timer is busy, which leads
        // to creating a new one below.
        var timerToPlay = _coroutineObjects.FirstOrDefault(x => x._free);
        if (timerToPlay == null)
        {
            // Create timer.
            timerToPlay = new GameObject("Timer").AddComponent<Timer>();
            DontDestroyOnLoad(timerToPlay);

            // Store.
            _coroutineObjects.Add(timerToPlay);

            // Set parent.
            if (_timerParent == null)
            {
                _timerParent = new GameObject("TimerParent");
                DontDestroyOnLoad(_timerParent);
            }
            else
            {
                // DontDestroyOnLoad applies only to root objects, so a timer moved under this
                // parent is kept because the parent itself is marked persistent.
                timerToPlay.transform.parent = _timerParent.transform;
            }
        }

        // New and reused timers both go through Play, so every field left from a previous run is
        // overwritten.
        timerToPlay.Play(seconds, onTimerEnd, unscaledTime, onUpdate, stepSize);
        return timerToPlay;
    }

    public static void Stop(Timer timer)
    {
        timer.Stop();
    }

    public static void StopAll()
    {
        // Stops every pooled timer, busy or free; for a free timer this only repeats the
        // deactivation.
        for (int i = 0; i < _coroutineObjects.Count; i++)
        {
            _coroutineObjects[i].Stop();
        }
    }

    void Play(float seconds, Action onTimerEnd, bool unscaledTime = true, Action<float> onUpdate = null, float stepSize = 0f)
    {
        _onTimerEnd = onTimerEnd;
        _free = false;
        _onUpdate = onUpdate;
        TimeLeft = seconds;
        _updateStep = stepSize;
        _unscaledTime = unscaledTime;
        // The object is activated first because Unity cannot start a coroutine on an inactive
        // GameObject.
        gameObject.SetActive(true);
        StartCoroutine("TimerCoroutine");
    }

    IEnumerator TimerCoroutine()
    {
        float currTime = 0f;
        float deltaTime;
        // If seconds is zero or negative the loop is skipped, so the end callback runs during the
        // StartTimer call itself.
        while (TimeLeft > 0)
        {
            deltaTime = _unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            TimeLeft -= deltaTime;
            currTime -= deltaTime;
            // Example: with stepSize 1 the first frame fires, currTime resets to 1, and it fires
            // again about one second later, once currTime drops below 0.
            if (currTime < 0)
            {
                // TimeLeft is not clamped, so on the last frame the value passed here can be
                // negative.
                if (_onUpdate != null) _onUpdate(TimeLeft);
                // With the default stepSize 0, currTime goes back to 0 and is negative again after
                // the next subtraction, so onUpdate fires every frame.
                currTime = _updateStep;
            }
            yield return null;
        }

        // The end callback runs before Stop while the timer is still busy, so a StartTimer call
        // made inside it gets a different timer.
        if (_onTimerEnd != null) _onTimerEnd();
        Stop();
    }

    void Stop()
    {
        StopAllCoroutines();
        gameObject.SetActive(false);
        _free = true;
    }

    void OnDestroy()
    {
        // Removing the timer here stops StartTimer from handing out a destroyed timer later.
        _coroutineObjects.Remove(this);
    }
}

namespace Dordevel
{
    /// <summary>
    /// Starts one 5-second unscaled timer that logs the remaining time every frame (stepSize
    /// defaults to 0) and logs again at the end. The field is never cleared, so later StartTimer
    /// calls do nothing.
    /// </summary>
    public class TimerExample : MonoBehaviour
    {
        private Timer timer;

        public void StartTimer()
        {
            if (timer == null)
            {
                timer = Timer.StartTimer(5, OnTimerEnds, true, OnTimerTick);
            }
        }

        private void OnTimerEnds()
        {
            Debug.Log("Timer stop");
        }

        private void OnTimerTick(float timeLeft)
        {
            Debug.Log("Left: " + timeLeft);
        }
    }
}

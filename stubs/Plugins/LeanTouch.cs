// Stand-in for Lean Touch (Lean.Touch): fingers that follow the input touches, their filters and the two-finger gestures.
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Touch
{
    public class LeanFinger
    {
        public int Index;
        public Vector2 ScreenPosition;
        public Vector2 LastScreenPosition;
        /// <summary>
        /// This stub never sets StartedOverGui or IsOverGui, so both stay false and the GUI filters
        /// in GetFingers drop nothing. Lean Touch sets them from a UI raycast.
        /// </summary>
        public bool StartedOverGui;
        public bool IsOverGui;
    }

    public class LeanTouch : MonoBehaviour
    {
        static readonly List<LeanFinger> fingers = new List<LeanFinger>();
        static int frame = -1;

        static LeanTouch()
        {
            Engine.Resetting += () =>
            {
                fingers.Clear();
                frame = -1;
            };
        }

        // Brought up to date from the touches once a frame, on first use.
        public static List<LeanFinger> Fingers
        {
            get
            {
                if (frame != Time.frameCount)
                {
                    frame = Time.frameCount;
                    List<LeanFinger> held = new List<LeanFinger>();
                    for (int i = 0; i < Input.touchCount; i++)
                    {
                        UnityEngine.Touch touch = Input.GetTouch(i);
                        LeanFinger finger = fingers.Find(f => f.Index == touch.fingerId);
                        if (finger == null)
                        {
                            finger = new LeanFinger { Index = touch.fingerId, ScreenPosition = touch.position, LastScreenPosition = touch.position };
                        }
                        else
                        {
                            finger.LastScreenPosition = finger.ScreenPosition;
                            finger.ScreenPosition = touch.position;
                        }
                        held.Add(finger);
                    }
                    // A lifted finger drops out here at the next refresh. Lean Touch keeps it in
                    // the list for the frame it goes up.
                    fingers.Clear();
                    fingers.AddRange(held);
                }
                return fingers;
            }
        }

        public static List<LeanFinger> GetFingers(bool ignoreIfStartedOverGui, bool ignoreIfOverGui, int requiredFingerCount = 0)
        {
            List<LeanFinger> result = new List<LeanFinger>();
            foreach (LeanFinger finger in Fingers)
            {
                if ((ignoreIfStartedOverGui && finger.StartedOverGui) || (ignoreIfOverGui && finger.IsOverGui))
                {
                    continue;
                }
                result.Add(finger);
            }
            if (requiredFingerCount > 0 && result.Count != requiredFingerCount)
            {
                result.Clear();
            }
            return result;
        }
    }

    public class LeanSelectable : MonoBehaviour
    {
        public bool IsSelected;

        public static List<LeanFinger> GetFingers(bool ignoreIfStartedOverGui, bool ignoreIfOverGui, int requiredFingerCount = 0, LeanSelectable requiredSelectable = null)
        {
            List<LeanFinger> result = LeanTouch.GetFingers(ignoreIfStartedOverGui, ignoreIfOverGui, requiredFingerCount);
            if (requiredSelectable != null && !requiredSelectable.IsSelected)
            {
                result.Clear();
            }
            return result;
        }

        public static List<LeanFinger> GetFingersOrClear(bool ignoreIfStartedOverGui, bool ignoreIfOverGui, int requiredFingerCount = 0, LeanSelectable requiredSelectable = null)
        {
            return GetFingers(ignoreIfStartedOverGui, ignoreIfOverGui, requiredFingerCount, requiredSelectable);
        }
    }

    public static class LeanGesture
    {
        public static Vector2 GetScreenCenter(List<LeanFinger> fingers)
        {
            return Center(fingers, false);
        }

        public static Vector2 GetLastScreenCenter(List<LeanFinger> fingers)
        {
            return Center(fingers, true);
        }

        // The average distance of the fingers to their centre.
        public static float GetScaledDistance(List<LeanFinger> fingers)
        {
            // This is plain screen pixels here, while Lean Touch multiplies by its DPI scaling
            // factor. The factor cancels in GetPinchRatio but not in this raw distance.
            return Distance(fingers, false);
        }

        public static float GetLastScaledDistance(List<LeanFinger> fingers)
        {
            return Distance(fingers, true);
        }

        // The average signed turn of each finger around the centre since the last frame; anticlockwise is positive.
        public static float GetTwistDegrees(List<LeanFinger> fingers)
        {
            if (fingers.Count == 0)
            {
                return 0;
            }
            Vector2 center = GetScreenCenter(fingers);
            Vector2 lastCenter = GetLastScreenCenter(fingers);
            float radians = 0;
            foreach (LeanFinger finger in fingers)
            {
                Vector2 a = finger.LastScreenPosition - lastCenter;
                Vector2 b = finger.ScreenPosition - center;
                radians += System.MathF.Atan2(a.x * b.y - a.y * b.x, a.x * b.x + a.y * b.y);
            }
            return radians / fingers.Count * (180 / Mathf.PI);
        }

        // Last distance over current distance (below 1 when the fingers spread); the wheel scales it too.
        public static float GetPinchRatio(List<LeanFinger> fingers, float wheelSensitivity = 0)
        {
            float ratio = 1;
            float distance = GetScaledDistance(fingers);
            float lastDistance = GetLastScaledDistance(fingers);
            if (fingers.Count >= 2 && distance > 0 && lastDistance > 0)
            {
                ratio = lastDistance / distance;
            }
            return ratio * (1 - wheelSensitivity * Input.mouseScrollDelta.y);
        }

        static Vector2 Center(List<LeanFinger> fingers, bool last)
        {
            if (fingers.Count == 0)
            {
                return Vector2.zero;
            }
            float x = 0;
            float y = 0;
            foreach (LeanFinger finger in fingers)
            {
                Vector2 position = last ? finger.LastScreenPosition : finger.ScreenPosition;
                x += position.x;
                y += position.y;
            }
            return new Vector2(x / fingers.Count, y / fingers.Count);
        }

        static float Distance(List<LeanFinger> fingers, bool last)
        {
            if (fingers.Count == 0)
            {
                return 0;
            }
            Vector2 center = Center(fingers, last);
            float sum = 0;
            foreach (LeanFinger finger in fingers)
            {
                Vector2 position = last ? finger.LastScreenPosition : finger.ScreenPosition;
                sum += (position - center).magnitude;
            }
            return sum / fingers.Count;
        }
    }
}

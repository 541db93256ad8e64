/*
 * Keeps navigation state on a hidden MonoBehaviour that survives scene loads and is created on
 * first use. Show<T> can load a scene first, then runs Init once on each AbstractScreen it has not
 * seen and finds the screen by exact type. A popup is stacked in history, while a panel is only
 * tracked in a separate list. A full screen becomes the new top after the popups above the old
 * screen, the panels and the old screen are hidden. GoBack drops the top entry, and when that was
 * a full screen it returns to the previous one, finding it again or reloading its scene if its
 * object was destroyed. Escape is routed through Update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Dordevel.UI
{
    /// <summary>
    /// Opens screens, popups and panels and keeps the history of screens and popups for Back.
    /// </summary>
    public static class ScreenController
    {
        private static ScreenControllerState state;

        /// <summary>
        /// Every public method goes through this property. DontDestroyOnLoad keeps the history
        /// alive across scene loads.
        /// </summary>
        private static ScreenControllerState State
        {
            get
            {
                // Unity's null rule: the holder is made again once it has been destroyed.
                if (state == null)
                {
                    var holder = new GameObject("ScreenController");
                    Object.DontDestroyOnLoad(holder);
                    state = holder.AddComponent<ScreenControllerState>();
                }
                return state;
            }
        }

        public static void Show<T>(object[] args = null, string sceneName = null) where T : AbstractScreen
        {
            var controller = State;
            if (sceneName != null)
            {
                SceneManager.LoadScene(sceneName);
            }
            controller.InitNewScreens();

            // Matches the exact runtime type, so a subclass of T is not found. Inactive objects
            // count, and the first match wins.
            IScreen screen = controller.Find(typeof(T));
            if (screen == null)
            {
                Debug.LogError("ScreenController: no screen " + typeof(T).Name);
                return;
            }

            var entry = new HistoryEntry(screen, typeof(T), args);
            // Removing any earlier entry for the same screen object moves a re-shown popup to the
            // top instead of duplicating it. The screen beneath is not hidden.
            if (screen.IsPopup())
            {
                controller.History.RemoveAll(e => e.Screen == screen);
                controller.History.Add(entry);
                screen.Show(args);
                return;
            }
            // Panels never enter history, so Back never reaches them. They are closed whenever the
            // full screen changes or is left by GoBack.
            if (screen.IsPanel())
            {
                if (!controller.Panels.Contains(screen))
                {
                    controller.Panels.Add(screen);
                }
                screen.Show(args);
                return;
            }

            // -1 when history is empty or holds only popups. In that case the new screen is shown
            // directly and nothing is hidden.
            int currentIndex = controller.TopScreenIndex();
            // Added before the show, so that a Show called from inside it lands after this entry.
            controller.History.Add(entry);
            if (currentIndex < 0)
            {
                screen.Show(args);
                return;
            }

            var previous = controller.History[currentIndex];
            // Starts at Count - 2 to skip the entry just added and removes the popups stacked on
            // the old screen. For example, with [A, p1, p2], showing B gives [A, p1, p2, B] and
            // currentIndex 0. Then i = 2 removes p2 and i = 1 removes p1, leaving [A, B].
            for (int i = controller.History.Count - 2; i > currentIndex; i--)
            {
                var popup = controller.History[i].Screen;
                controller.History.RemoveAt(i);
                if (IsAlive(popup))
                {
                    popup.Hide(null);
                }
            }
            controller.ClosePanels();
            // The new screen is shown only from the old screen's Hide callback. The old screen's
            // entry stays in history so that GoBack can return to it.
            previous.Screen.Hide(() => screen.Show(args));
        }

        public static void GoBack()
        {
            var controller = State;
            var history = controller.History;
            if (history.Count == 0)
            {
                return;
            }

            var top = history[history.Count - 1];
            // A popup is removed and hidden without touching the screen under it, which gets
            // neither Return nor Show.
            if (top.IsPopup)
            {
                history.RemoveAt(history.Count - 1);
                if (IsAlive(top.Screen))
                {
                    top.Screen.Hide(null);
                }
                return;
            }
            // A lone full screen stays as the root of history, and Back does nothing.
            if (history.Count < 2)
            {
                return;
            }

            var earlier = history[history.Count - 2];
            history.RemoveAt(history.Count - 1);
            controller.ClosePanels();
            // The top entry is removed before hiding. The earlier screen is restored only once the
            // hide completes.
            top.Screen.Hide(() => ReturnTo(earlier));
        }

        /// <summary>
        /// A live screen gets Return instead of Show. A destroyed one is found again, stored back
        /// into the entry so later Backs use the new object, and shown with the entry's original
        /// args.
        /// </summary>
        private static void ReturnTo(HistoryEntry entry)
        {
            if (IsAlive(entry.Screen))
            {
                entry.Screen.Return();
                return;
            }

            var controller = State;
            IScreen screen = null;
            // Its scene is loaded again unless it is the active one and still holds a screen of that type.
            if (SceneManager.GetActiveScene().name == entry.SceneName)
            {
                controller.InitNewScreens();
                screen = controller.Find(entry.Type);
            }
            if (screen == null)
            {
                SceneManager.LoadScene(entry.SceneName);
                controller.InitNewScreens();
                screen = controller.Find(entry.Type);
            }
            if (screen == null)
            {
                Debug.LogError("ScreenController: no screen " + entry.Type.Name + " in scene " + entry.SceneName);
                return;
            }
            entry.Screen = screen;
            screen.Show(entry.Args);
        }

        /// <summary>
        /// Casting to UnityEngine.Object makes the comparison use Unity's overloaded null check, so
        /// destroyed screens count as dead. An IScreen that is not a UnityEngine.Object also counts
        /// as dead, because the cast yields null.
        /// </summary>
        private static bool IsAlive(IScreen screen)
        {
            return (screen as Object) != null;
        }

        /// <summary>
        /// Scene name and popup flag are captured when the entry is made. Type and Args let
        /// ReturnTo rebuild the screen after its object is gone.
        /// </summary>
        private class HistoryEntry
        {
            public IScreen Screen;
            public readonly Type Type;
            public readonly object[] Args;
            public readonly string SceneName;
            public readonly bool IsPopup;

            public HistoryEntry(IScreen screen, Type type, object[] args)
            {
                Screen = screen;
                Type = type;
                Args = args;
                SceneName = screen.GetSceneName();
                IsPopup = screen.IsPopup();
            }
        }

        private class ScreenControllerState : MonoBehaviour
        {
            public readonly List<HistoryEntry> History = new List<HistoryEntry>();
            public readonly List<IScreen> Panels = new List<IScreen>();
            /// <summary>
            /// Guarantees Init runs once per screen object. Purging destroyed objects first keeps
            /// the list from holding dead references after scene changes.
            /// </summary>
            private readonly List<AbstractScreen> initialized = new List<AbstractScreen>();

            public void InitNewScreens()
            {
                initialized.RemoveAll(s => s == null);
                foreach (var screen in Object.FindObjectsOfType<AbstractScreen>(true))
                {
                    if (!initialized.Contains(screen))
                    {
                        initialized.Add(screen);
                        ((IScreen)screen).Init();
                    }
                }
            }

            public IScreen Find(Type type)
            {
                foreach (var screen in Object.FindObjectsOfType<AbstractScreen>(true))
                {
                    if (screen.GetType() == type)
                    {
                        return screen;
                    }
                }
                return null;
            }

            /// <summary>
            /// For example, history [A, p1, B, p2] gives 2, the index of B.
            /// </summary>
            public int TopScreenIndex()
            {
                for (int i = History.Count - 1; i >= 0; i--)
                {
                    if (!History[i].IsPopup)
                    {
                        return i;
                    }
                }
                return -1;
            }

            public void ClosePanels()
            {
                // Copying and clearing before hiding matters because a Hide that changes Panels
                // during a foreach over the same list would throw.
                var panels = new List<IScreen>(Panels);
                Panels.Clear();
                foreach (var panel in panels)
                {
                    if (IsAlive(panel))
                    {
                        panel.Hide(null);
                    }
                }
            }

            /// <summary>
            /// Only the top entry, popup or screen, receives Escape. If its object is gone, the
            /// press acts as GoBack.
            /// </summary>
            private void Update()
            {
                if (!Input.GetKeyDown(KeyCode.Escape) || History.Count == 0)
                {
                    return;
                }
                var top = History[History.Count - 1].Screen;
                if (IsAlive(top))
                {
                    top.OnBackPressed();
                }
                else
                {
                    GoBack();
                }
            }
        }
    }
}

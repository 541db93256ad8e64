// Stand-in for the Unity engine: UI (Text, Image, Button, ScrollRect, CanvasScaler), pointer events and UnityEvent.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField] Color m_Color = Color.white;

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }

        // No font engine: ten units a character.
        public float preferredWidth => m_Text.Length * 10f;
    }

    public class Image : Graphic
    {
        [SerializeField] float m_FillAmount = 1f;

        [field: SerializeField] public Sprite sprite { get; set; }

        [field: SerializeField] public bool preserveAspect { get; set; }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }
    }

    public class Selectable : MonoBehaviour
    {
        [field: SerializeField] public bool interactable { get; set; } = true;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [field: SerializeField] public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && interactable)
            {
                onClick.Invoke();
            }
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        [field: SerializeField] public RectTransform content { get; set; }
    }

    public class CanvasScaler : MonoBehaviour
    {
    }
}

namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public Vector2 position { get; set; }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public class UnityEvent
    {
        internal readonly List<UnityAction> calls = new List<UnityAction>();

        // Stand-in only: the listeners, for debug helpers.
        public IReadOnlyList<UnityAction> Listeners => calls;

        public void AddListener(UnityAction call) => calls.Add(call);

        public void RemoveListener(UnityAction call) => calls.Remove(call);

        public void RemoveAllListeners() => calls.Clear();

        /// <summary>
        /// Calls only listeners added in code, over a copy of the list so a handler may add or
        /// remove listeners; Unity's UnityEvent also calls persistent listeners set in the
        /// Inspector.
        /// </summary>
        public void Invoke()
        {
            foreach (UnityAction call in calls.ToArray())
            {
                call();
            }
        }
    }
}

// Stand-in for the Unity player: what the editor does when it lays out a scene or prefab (objects, UI, serialized fields).
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Build
{
    public static GameObject Obj(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        go.SetActive(active);
        return go;
    }

    public static GameObject Obj(string name, Transform parent, Vector3 localPosition)
    {
        var go = Obj(name, parent);
        go.transform.localPosition = localPosition;
        return go;
    }

    public static GameObject Ui(string name, Transform parent, bool active = true)
    {
        var go = Obj(name, parent, active);
        go.AddComponent<RectTransform>().sizeDelta = new Vector2(200, 100);
        return go;
    }

    public static RectTransform Canvas(string name)
    {
        var canvas = Ui(name, null);
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<CanvasScaler>();
        var rect = canvas.GetComponent<RectTransform>();
        rect.sizeDelta = new Vector2(1920, 1080);
        return rect;
    }

    public static Text Text(string name, Transform parent, string text = "")
    {
        var label = Ui(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    public static Image Image(string name, Transform parent)
    {
        return Ui(name, parent).AddComponent<Image>();
    }

    /// <summary>
    /// A button with a "Label" child, its onClick wired as the scene's persistent call would be.
    /// </summary>
    public static Button Button(string name, Transform parent, UnityAction onClick, string label = null)
    {
        var go = Ui(name, parent);
        go.AddComponent<Image>();
        var button = go.AddComponent<Button>();
        button.onClick.AddListener(onClick);
        if (label != null)
        {
            Text("Label", go.transform, label);
        }
        return button;
    }

    /// <summary>
    /// A faded tip: a CanvasGroup with a "Label" or "Message" text.
    /// </summary>
    public static CanvasGroup Tip(string name, Transform parent, string textName = "Label")
    {
        var tip = Ui(name, parent).AddComponent<CanvasGroup>();
        Text(textName, tip.transform);
        return tip;
    }

    /// <summary>
    /// Sets a serialized field, private ones included, as the inspector does.
    /// </summary>
    public static void Set(object target, string field, object value)
    {
        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            var info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (info != null)
            {
                info.SetValue(target, value);
                return;
            }
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }
}

// Stand-in for gmTerminator, the debug helper and Android bridge: sets labels, logs what it inspects, records what it would send to Android.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class gmTerminator
{
    public static gmTerminator gm = new gmTerminator();

    // Stand-in only: every message sent, as "method:message".
    public static List<string> SentToAndroid = new List<string>();

    static gmTerminator()
    {
        Engine.Resetting += () => SentToAndroid.Clear();
    }

    // n changes nothing.
    public void gmst_findChangeText2(GameObject root, string path, string text, int n = 0)
    {
        Transform child = root.transform.Find(path);
        Text label = child != null ? child.GetComponent<Text>() : null;
        if (label == null)
        {
            Debug.Log("gmTerminator: no Text at " + root.name + "/" + path);
            return;
        }
        label.text = text;
    }

    // No answer ever comes back.
    public void gmst_SendMsgToAndroid(string method, string message)
    {
        Debug.Log("Android <- " + method + "(" + message + ")");
        SentToAndroid.Add(method + ":" + message);
    }

    public void gmst_keydown(Action callback)
    {
        if (Input.GetKeyDown(KeyCode.F12))
        {
            callback();
        }
    }

    public void gmst_showNowSencen()
    {
        Debug.Log("gmTerminator: scene " + SceneManager.GetActiveScene().name);
    }

    public void gmst_getGameObjectScript(GameObject target)
    {
        if (target == null)
        {
            Debug.Log("gmTerminator: no object");
            return;
        }
        List<string> names = new List<string>();
        foreach (MonoBehaviour script in target.GetComponents<MonoBehaviour>())
        {
            names.Add(script.GetType().Name);
        }
        Debug.Log("gmTerminator: " + target.name + " scripts: " + string.Join(", ", names));
    }

    public void gmst_getTheButtonScript(GameObject target)
    {
        Button button = target != null ? target.GetComponent<Button>() : null;
        if (button == null)
        {
            Debug.Log("gmTerminator: no button");
            return;
        }
        List<string> names = new List<string>();
        foreach (Delegate listener in button.onClick.Listeners)
        {
            names.Add(listener.Method.DeclaringType.Name + "." + listener.Method.Name);
        }
        Debug.Log("gmTerminator: " + target.name + " listeners: " + string.Join(", ", names));
    }
}

/*
 * Animates a Text that shows a number. SetValue counts from the displayed value to the target over
 * TimeToSet seconds in a coroutine, or writes the target at once when the object is inactive.
 * ForceSetValue cancels any running count and writes immediately.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TextCounterView : MonoBehaviour
{
    private Text _text;
    public float TimeToSet = 1f;
    
    
    public void ForceSetValue<T>(T value)
    {
        StopAllCoroutines();
        InitText();
        
        if(_text != null)
            _text.text = value.ToString();

    }
    
    public void SetValue(long value)
    {
        InitText();

        if (_text != null)
        {
            StopAllCoroutines();
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(UpdateValue(value));
            }
            else
            {
                // A coroutine cannot start on an inactive object, so the value is written directly
                // instead.
                ForceSetValue(value);
            }
        }
    }

    IEnumerator UpdateValue(long targetValue)
    {
        long lastValue = 0;

        // Empty or non-numeric text leaves lastValue at 0, so the count starts from zero.
        long.TryParse(_text.text, out lastValue);
        
        var dt = 0.04f;
        var wait = new WaitForSeconds(dt);
        var time = 0f;
        while (time < TimeToSet)
        {
            // Linear interpolation: from 100 to 200 with TimeToSet 1, time 0.4 shows 140. The line
            // after the loop then writes the exact target.
            _text.text = ((long) (lastValue + (time / TimeToSet) * (targetValue - lastValue))).ToString();
            yield return wait;
            time += dt;
        }

        _text.text = targetValue.ToString();
    }

    void InitText()
    {
        if (_text == null)
        {
            _text = GetComponent<Text>();
        }
    }

    public long GetValue()
    {
        InitText();
        // Non-numeric text reads as 0, as in UpdateValue.
        long value = 0;
        long.TryParse(_text.text, out value);
        return value;
    }
}

/*
 * Lays out a text label and an icon side by side inside this object's rect. The pair is aligned as
 * one group to the left, centre or right, with the icon before or after the text and a gap
 * between. A repeating timer started in Awake calls SetSizes every 0.05 seconds. SetSizes returns
 * early unless the label text or the rect's width has changed since the last layout. Label and
 * icon get left-edge anchors and pivots, so each anchored x is an offset from the rect's left
 * side, and an optional background is placed after the pair.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class CentrifiedLabelWithIcon : MonoBehaviour 
{
	public Text         Label;
	public Image        Icon;
	public RectTransform Bg;
	
	public AlignmentType Alignment = AlignmentType.Center;
	public bool          IconAtRight  = true;
	public int           Spacing      = 5;
	
	/// <summary>
	/// The text and width from the last layout; comparing against them lets the polled SetSizes
	/// skip work when nothing has changed.
	/// </summary>
	string        _resizedText;
	float         _rtLastWidth;
	
	RectTransform _rt;
	RectTransform _labelRt;
	RectTransform _iconRt;

    void Awake()
    {
        InvokeRepeating("SetSizes", 0.01f, 0.05f);
    }

	#region Context Actions

    [ContextMenu("Set Sizes")]
    void DoSize()
    {
        // Clearing the cached text forces a full relayout even when the text and width are
        // unchanged.
        _resizedText = null;
        SetSizes();
    }

    #endregion

	void SetSizes()
	{
		if (_resizedText == Label.text && _rt != null && Mathf.Approximately(_rtLastWidth, _rt.sizeDelta.x))
			return;

		_resizedText = Label.text;

		_labelRt = InitRectTransform(_labelRt, Label);
		_iconRt = InitRectTransform(_iconRt, Icon);
		_rt = InitRectTransform(_rt, this);

		_labelRt.anchorMin = _iconRt.anchorMin = new Vector2(0, 0);
		_labelRt.anchorMax = _iconRt.anchorMax = new Vector2(0, 1);
		_labelRt.pivot = _iconRt.pivot = new Vector2(0, 0.5f);

		float lblWidth = Label.preferredWidth;
		// A hidden icon takes no width, but Spacing is still counted in the group width.
		float actW = _iconRt.gameObject.activeSelf ? _iconRt.sizeDelta.x : 0;
		_rtLastWidth = _rt.sizeDelta.x;

		float startPos = 0;
		switch (Alignment)
		{
			case AlignmentType.Left:
				startPos = 0;
				break;
			case AlignmentType.Center:
				// Example: rect width 200, label 80, icon 20 and spacing 5 give 100 - 105/2 =
				// 47.5, so the group spans 47.5 to 152.5.
				startPos = _rt.sizeDelta.x / 2 - (lblWidth + actW + Spacing) / 2;
				break;
			case AlignmentType.Right:
				startPos = _rt.sizeDelta.x - (lblWidth + actW + Spacing);
				break;
			default:
				// Reached only when Alignment holds a value outside the three enum members, such
				// as a cast integer.
				throw new ArgumentOutOfRangeException();
		}

		if (IconAtRight)
		{
			_labelRt.anchoredPosition = new Vector2(startPos, _labelRt.anchoredPosition.y);
			_iconRt.anchoredPosition = new Vector2(startPos + lblWidth + Spacing, _iconRt.anchoredPosition.y);
		}
		else
		{
			_labelRt.anchoredPosition = new Vector2(startPos + actW + Spacing, _labelRt.anchoredPosition.y);
			_iconRt.anchoredPosition = new Vector2(startPos, _iconRt.anchoredPosition.y);
		}
		
		if (ReferenceEquals(this.Bg, null) == false)
		{
			Bg.anchoredPosition = new Vector2(startPos + actW + Spacing * 3 + lblWidth, _labelRt.anchoredPosition.y);
			// The fill is the share of the background's width that covers the label, three
			// spacings and half the icon.
			Bg.GetComponent<Image>().fillAmount = (lblWidth + Spacing * 3 + actW / 2) / Bg.sizeDelta.x;
		}
	}

	/// <summary>
	/// Looks up the RectTransform only while the passed field is still null, so each field is
	/// searched once and then reused.
	/// </summary>
	RectTransform InitRectTransform(RectTransform rt, Component component)
	{
		// rt is only a local copy, so callers must store the return value.
		if (ReferenceEquals(rt, null))
		{
			rt = component.GetComponent<RectTransform>();
		}
		return rt;
	}

	public enum AlignmentType
	{
		Left,
		Center,
		Right
	}
}

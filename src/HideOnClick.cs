/*
 * Deactivates its own object when the pointer clicks it, through the event system's click
 * interface.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class HideOnClick : MonoBehaviour , IPointerClickHandler
{

    public void OnPointerClick(PointerEventData eventData)
    {
        this.gameObject.SetActive(false);
    }
}

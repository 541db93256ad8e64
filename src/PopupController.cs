/*
 * Modal message popup: Show fills in the text, the optional icon and the callbacks, then activates
 * the object. The OK and close handlers hide it before running the stored callback, and Awake
 * hides it at start.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopupController : MonoBehaviour
{
    public Text Message;
    private System.Action _onClose;
    private System.Action _onOk;
    public GameObject CancelButton;

    public Image Icon;

    private void Awake()
    {
        Hide();
    }
    
    public void Show(string message, Action onClose = null, Action onOk = null, Sprite spriteIcon = null)
    {
        if (spriteIcon)
        {
            Icon.sprite = spriteIcon;
            Icon.preserveAspect = true;
        }
        // The sprite converts to bool through Unity's object check, so a null icon hides the
        // image.
        Icon.gameObject.SetActive(spriteIcon);
        // The cancel button appears only when an OK callback is given, and without one OK behaves
        // like close.
        CancelButton.SetActive(onOk != null);
        gameObject.SetActive(true);
        Message.text = message;
        _onClose = onClose;
        _onOk = onOk;
        gmTerminator.gm.gmst_getGameObjectScript(gameObject);
        // The buttons are relabelled by path, and if a child is missing Find returns null and the
        // resulting exception is ignored so the popup still shows.
        try
        {

            transform.Find("Panel/Buttons/OK (1)/Label").GetComponent<Text>().text = "确认";
            transform.Find("Panel/Buttons/Cancel/Label").GetComponent<Text>().text = "取消";
        }
        catch (System.Exception)
        {

        }


    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void OnCloseClick()
    {
        Hide();
        InvokeOnCloseCallback();
    }

    public void OnOkClick()
    {
        Hide();
        if (_onOk != null)
        {
            _onOk();
        }
        else
        {
            InvokeOnCloseCallback();
        }
    }

    private void InvokeOnCloseCallback()
    {
        if (_onClose != null)
        {
            _onClose();
        }
    }
}

/*
 * Keeps its GameObject visible until the special offer is bought. On each enable it subscribes its
 * handler to SpecialOfferPopup.OnBuy and runs the handler once right away, so the object hides at
 * once if the offer was already bought. Disabling the object, or a completed purchase,
 * unsubscribes it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerDataEventsListener : MonoBehaviour
{
    enum EventType
    {
        OnSpecialOfferBuyed
    }

    [SerializeField] private EventType                                  eventType;
    /// <summary>
    /// Both dictionaries are keyed by the serialized eventType. One maps to the subscribing action
    /// and the other to the handler, and OnEnable rebuilds both on every enable.
    /// </summary>
    private Dictionary<EventType, Action>                               EventsHandlerMethods;
    private Dictionary<EventType, Action> EventsListener;

    private void InitDicts()
    {
        EventsHandlerMethods = new Dictionary<EventType, Action> ()
        {
            { EventType.OnSpecialOfferBuyed,   OnSpecialOfferBuyed }
        };

        EventsListener = new Dictionary<EventType, Action> ()
        {
            { EventType.OnSpecialOfferBuyed, () =>
            {
                Debug.Log("OnSubscribe");
                SpecialOfferPopup.OnBuy += OnSpecialOfferBuyed;
                Debug.LogFormat("SpecialOfferPopup.OnBuy = {0}", SpecialOfferPopup.OnBuy);
            }}
        };
    }

    private void OnSpecialOfferBuyed ()
    {
        // Sends one of two message codes when the GiftBuyed pref is 0 or 1. Any other value sends
        // nothing.
        if (PlayerPrefs.GetInt("GiftBuyed", 0) == 0)
        {
            gmTerminator.gm.gmst_SendMsgToAndroid("u3dToJava_msg", "90");
        }
        else if (PlayerPrefs.GetInt("GiftBuyed", 0) == 1)
        {
            gmTerminator.gm.gmst_SendMsgToAndroid("u3dToJava_msg", "91");
        }
        Debug.Log("OnSpecialOfferBuyed");
        gameObject.SetActive(!Dordevel.PlayerData.SpecialOfferIsBued);

        if (Dordevel.PlayerData.SpecialOfferIsBued)
        {
            UnSubscribe();
        }
    }

    private void UnSubscribe ()
    {
        SpecialOfferPopup.OnBuy -= OnSpecialOfferBuyed;
        Debug.Log("UnSubscribe", this);
    }

    private void OnEnable ()
    {
        InitDicts();
        EventsListener[eventType].Invoke();
        EventsHandlerMethods[ eventType ].Invoke ();
    }

    private void OnDisable ()
    {
        UnSubscribe();
    }
}

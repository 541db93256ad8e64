/*
 * Schedules local notifications: a free-hint reminder a day after the first launch, and a park
 * reminder set on pause. The park reminder is timed for the moment current earnings should cover
 * the next locked park.
 */
using UnityEngine;
using Dordevel;

public class NotificationsController : MonoBehaviour
{
    enum NotificationId
    {
        HaveCoinsToUnlockPark2 = 0,
        GetFreeHint = 1
    }

    /// <summary>
    /// 24 hours expressed in seconds, used as the free-hint delay.
    /// </summary>
    private const int TimeForFreeHint = 24 * 60 * 60;

    [SerializeField]
    Texture2D notificationIcon;

    // Use this for initialization
    void Start()
    {
        // A trigger reading of 0 marks the first launch. Only then is the free-hint notification
        // sent and LastFreeHint set to now.
        bool isFirstTimeGameLaunch = PlayerData.CheckTrigger("FirstTimeFreeHintNotificationLaunch") == 0;
        Debug.LogFormat("FirstTimeGameLaunch = {0}", isFirstTimeGameLaunch);
        if (isFirstTimeGameLaunch){
            SendAboutNewFreeHint();
            PlayerData.LastFreeHint = System.DateTime.Now;
            return;
        }
    }

    public void SendAboutNewFreeHint(){
        LocalNotification.SendNotification((int)NotificationId.GetFreeHint, TimeForFreeHint,
                                                   Localizator.localized("notification_free_hint_title"),
                                                   Localizator.localized("notification_free_hint_text"),
                                                   LocalNotification.AndroidSmallIcon.Info, notificationIcon, true, false);
    }

    void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus)
        {
            CancelParkNotification();
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Unpausing cancels the park reminder and pausing schedules it again, so each pause
        // recomputes the delay from the current coins.
        if (!pauseStatus){
            CancelParkNotification();
        }
        else{
            Schedule();
        }
    }

    // Only the park notification is cancelled on return; it is scheduled again at the next pause,
    // while the free hint one is sent only at the first launch and must stay.
    void CancelParkNotification()
    {
        LocalNotification.CancelNotification((int)NotificationId.HaveCoinsToUnlockPark2);
    }

    void Schedule()
    {
        var timeToEnoughMoney = GetTimeToEnoughMoney();
        // Nothing is scheduled when the computed wait is 0.
        if (timeToEnoughMoney > 0){
            LocalNotification.SendNotification((int)NotificationId.HaveCoinsToUnlockPark2, timeToEnoughMoney,
                                               Localizator.localized("notification_park_money_title"),
                                               Localizator.localized("notification_park_money_text"),
                                               LocalNotification.AndroidSmallIcon.Info, notificationIcon, true, false);
        }
    }

    long GetTimeToEnoughMoney(){
        // Earning speed is the sum of every park's coins per second. The first park that costs
        // coins, is not bought and has no uncompleted OpenAfterLevel decides the result: the
        // missing coins divided by speed, rounded. For example, a price of 1000 with 400 coins and
        // speed 2 gives 300 seconds. If that park is already affordable, or no park qualifies, the
        // result is 0.
        var parks = ServiceLocator.Instance.ResourceLoader.GetParksCollection();
        float speed = 0;
        for (int i = 0; i < parks.Length; i++){
            speed += parks[i].GetCoinsPerSeconds();
        }
        for (int i = 0; i < parks.Length; i++){
            //if park is not for free
            if (parks[i].Price > 0 && !parks[i].GetSaveInfo().IsBuyed)
            {
                //if park is not opened earlier
                if (parks[i].OpenAfterLevel != null && !parks[i].OpenAfterLevel.GetSaveInfo().IsCompleted)
                    continue;

                var needToAddCoins =  parks[i].Price - PlayerData.Coins;
                if (needToAddCoins > 0){
                    return Mathf.RoundToInt(needToAddCoins / speed);
                }
                break;
            }
        }
        return 0;
    }
}

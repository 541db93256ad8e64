/*
 * Shows the parks list, switches to menu music and sums each park's coin income per second,
 * doubling parks with the doubler active, to fill the coin label and decide whether to fade in a
 * tip. It also sends the hint count and a code of bought parks to the Android side when the
 * special offer is opened.
 */
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Dordevel;
using Dordevel.UI;

public class ParksListScreenController : AbstractScreen
{
    [SerializeField] private ParksListViewController parksListView;
    [SerializeField] private GameObject SpecialOfferButton;
    [SerializeField] private Text coins;
    [SerializeField] private GameObject coinsLabel;
    [SerializeField] private CanvasGroup CoinsTip;

    public override void Show(object[] args = null)
    {
        base.Show(args);

        ServiceLocator.Instance.FaderController.FadeOut(null, .5f);

        var parkCollection = ServiceLocator.Instance.ResourceLoader.GetParksCollection();
        parksListView.Init(parkCollection);
        GameAnalytics.Log("screen_parks");
        SoundController.Stop("gameMusic");
        SoundController.Play("menuMusic", true);

        SpecialOfferButton.SetActive(!PlayerData.SpecialOfferIsBued);

        // Считаем количество монет в секунду
        float coinsPerSec = parkCollection.Sum((park) =>
        {
            var coins = park.GetCoinsPerSeconds();
            // A park with an active doubler counts Constants.DoublerForParkVideo times its own
            // rate.
            return park.IsDoublerActivated() ? Constants.DoublerForParkVideo * coins : coins;
        });

        // Выводим количество монет в секунду
        bool showCoins = coinsPerSec > 0;
        // With no income the label is hidden and its text left as is.
        coinsLabel.SetActive(showCoins);
        if (showCoins)
        {
            // Mathf.RoundToInt rounds halves to even, so 2.5 shows 2 and 3.5 shows 4.
            coins.text = string.Format("{0}星币/秒", Mathf.RoundToInt(coinsPerSec));
        }
        // The threshold is above 1, so a rate of exactly 1 shows the label but no tip.
        if(coinsPerSec > 1 &&
            PlayerData.CheckTrigger("levelsCoinsTipShown") == 0)
        {
            ShowTip(2);
        }
        else
        {
            CoinsTip.gameObject.SetActive(false);
        }
    }

    public void ShowTip(float delay)
    {
        CoinsTip.gameObject.SetActive(true);
        // Alpha is reset to 0 so the one-second fade starts from invisible after the delay.
        CoinsTip.alpha = 0;
        CoinsTip.DOFade(1, 1).SetDelay(delay).Play();
        
        gmTerminator.gm.gmst_findChangeText2(CoinsTip.gameObject, "Message", "你将从所有通过的关卡中得到星币", 0);

    }

    public void ShowTip()
    {
        ShowTip(0);
    }

    public override void OnBackPressed()
    {
        // Back on this screen quits the application.
        Application.Quit();
    }

    public void ShowSettings()
    {
        ScreenController.Show<SettingsPopupController>(null, null);
        SoundController.Play("click");
    }

    public void OpenSpecialOfferPopup()
    {
        Debug.Log("u3dToJava_openTheShop");
        // Encodes bought parks as bits: 1 for collection[1], 2 for collection[2], so both give 3;
        // the collection needs at least 3 parks.
        int FirstBuyed = 0;
        var collection = ServiceLocator.Instance.ResourceLoader.GetParksCollection();
        if (collection[1].GetSaveInfo().IsBuyed)
        {
            FirstBuyed += 1;
        }
        if (collection[2].GetSaveInfo().IsBuyed)
        {
            FirstBuyed += 2;
        }
        gmTerminator.gm.gmst_SendMsgToAndroid("u3dToJava_HintsCount", "" + PlayerData.HintsCount);
        gmTerminator.gm.gmst_SendMsgToAndroid("u3dToJava_openTheShop", "" + FirstBuyed);
    }
}

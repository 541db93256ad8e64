/*
 * Runs the special-offer popup. Show activates it, logs analytics and polls every 0.5 s until the
 * purchaser reports the shop available, then shows the offer's price. BuySpecial asks the
 * purchaser to buy the product and then runs the grant. The grant adds 10 hints, marks unbought
 * parks with a price other than -1 as bought, disables ads, refreshes any parks list on screen,
 * records the offer, hides the popup and raises OnBuy.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Dordevel;
using Dordevel.Purchasing;
using Dordevel.UI;
using ScreenController = Dordevel.UI.ScreenController;

public class SpecialOfferPopup : AbstractPopup
{
    private const string ProductId = "specialoffer";

    [SerializeField] private Text price;

    private Purchaser purchaser
    {
        get { return Purchaser.Instance as Purchaser; }
    }

    public override void Show(object[] args)
    {
        gameObject.SetActive(true);
        StartCoroutine(CheckForShopReady());
        GameAnalytics.Log("button_SpecialOffer");
    }

    public void Close()
    {
        ScreenController.GoBack();
    }

    protected override void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Has no time limit; Unity stops the coroutine if the popup's GameObject is deactivated first.
    /// </summary>
    private IEnumerator CheckForShopReady()
    {
        while (!purchaser.IsShopAvailable())
        {
            yield return new WaitForSeconds(0.5f);
        }

        // Shows an empty string when the purchaser instance is not a Purchaser.
        price.text = Purchaser.Instance as Purchaser != null
            ? (Purchaser.Instance as Purchaser).GetPurchasesInfo().ToList()
            .Find(p => p.IsMyID(ProductId)).PriceString
            : "";
    }

    public void BuySpecial()
    {
        Purchaser.Instance.BuyProductWithId(ProductId);
        OnBuyedSpecial();
    }


    /// <summary>
    /// Static, so subscribers stay attached across popup instances until they are removed. It may
    /// be null, hence the check before the call.
    /// </summary>
    public static Action OnBuy;

    private void OnBuyedSpecial()
	{
        Debug.Log("OnBuyedSpecial");
		PlayerData.HintsCount += 10;

		ParkInfo[] parkInfo = ServiceLocator.Instance.ResourceLoader.GetParksCollection();

		foreach (ParkInfo park in parkInfo)
		{
			var parkSaveInfo = park.GetSaveInfo();
			// Parks priced -1 are skipped and keep their current flag.
			if (!parkSaveInfo.IsBuyed && park.Price != -1)
			{
				parkSaveInfo.IsBuyed = true;
			}
		}

		DordevelLocator.getPlugin().DisableAds();

		var parksListViewController = FindObjectOfType<ParksListViewController>();
		if (parksListViewController)
		{
			parksListViewController.Init(ServiceLocator.Instance.ResourceLoader.GetParksCollection());
		}

		PlayerData.SpecialOfferIsBued = true;
		gameObject.SetActive(false);
		Debug.LogFormat("OnBuy = {0}", OnBuy);
		if (OnBuy != null)
			OnBuy();

    }
}

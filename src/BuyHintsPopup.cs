/*
 * Runs the hint-purchase popup. Init stores the park and reads the purchaser's product list for
 * the four hint price labels. BuyHints maps a count of 10, 20, 30 or -1 to a product id and asks
 * the purchaser to buy it. It then adds the hints to PlayerData.HintsCount, logs an analytics
 * event with the park's name, refreshes the game screen's hint buttons and hides the popup. The
 * chosen count is kept in a field so the crediting step can read it. Init must run first, because
 * crediting reads the stored park.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Dordevel;
using Dordevel.Purchasing;

public class BuyHintsPopup : MonoBehaviour
{
    [SerializeField] private GameScreenController gameController;

    [SerializeField] private Text Hints10;
    [SerializeField] private Text Hints20;
    [SerializeField] private Text Hints30;
    [SerializeField] private Text HintsInfinity;

    private int countHints;
    private ParkInfo parkInfo;

    public void Init(ParkInfo parkInfo)
    {
        this.parkInfo = parkInfo;
        var allProducts = Purchaser.Instance.GetPurchasesInfo().ToList();

        InitPrice(allProducts, Hints10, "hints10");
        InitPrice(allProducts, Hints20, "hints20");
        InitPrice(allProducts, Hints30, "hints30");
        InitPrice(allProducts, HintsInfinity, "hintsinfinity");

    }

    private static void InitPrice(List<PurchaseInfo> purchases, Text text, string productID)
    {
    }

    /// <summary>
    /// A count with no entry makes the dictionary indexer throw KeyNotFoundException, which the
    /// catch below turns into a logged error, so nothing is bought or credited. For example, 20
    /// selects "hints20", while 15 only logs.
    /// </summary>
    public void BuyHints(int countHints)
    {
        this.countHints = countHints;
        Debug.LogFormat("this.countHints = {0}", this.countHints);
        try
        {
            Dictionary<int, Action> dictionary = new Dictionary<int, Action>();
            dictionary.Add(10, () =>
            {
                BuyHintsProduct("hints10");
            });
            dictionary.Add(20, () =>
            {
                BuyHintsProduct("hints20");
            });
            dictionary.Add(30, () =>
            {
                BuyHintsProduct("hints30");
            });
            dictionary.Add(-1, () =>
            {
                BuyHintsProduct("hintsinfinity");
            });

            var byAction = dictionary[countHints];
            Debug.LogFormat("byAction = {0}", byAction);
            byAction.Invoke();
        } catch (Exception e)
        {
            Debug.LogError("Непраильно указаны значения на входе BuyHintsPopup.BuyHints\n смотри скрипт BuyHintsPopup", this);
        }
    }

    private void BuyHintsProduct(string productID) {
        Debug.LogFormat("productID = {0}", productID);

        Purchaser.Instance.BuyProductWithId(productID);
        // OnHintsBuyed runs straight after BuyProductWithId returns, within the same call.
        OnHintsBuyed();
    }

    /// <summary>
    /// -1 stands for unlimited hints: it overwrites HintsCount instead of adding to it, and the
    /// analytics event then logs "infinitely" in place of a number.
    /// </summary>
    private void OnHintsBuyed()
    {
        if (countHints != -1)
        {
            PlayerData.HintsCount += countHints;
            GameAnalytics.Log("button_hints", "id", parkInfo.name, "number", countHints);
        }
        else
        {
            PlayerData.HintsCount = -1;
            GameAnalytics.Log("button_hints", "id", parkInfo.name, "number", "infinitely");
        }

        gameController.ResetHintsButtons();
        gameObject.SetActive(false);
    }
}

/*
 * Displays one park tile in the park list and handles buying or opening it. Init first unlocks for
 * free a park whose OpenAfterLevel is completed. It then fills in the tile and subscribes to coin
 * changes, so the price badge stays current until OnDestroy unsubscribes. OnClick opens owned or
 * free parks through the callback. If the player can afford the price, it asks for confirmation
 * before spending coins; otherwise it shows a message.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Dordevel;

public class ParkInfoItemController : CachedMonoBehavoiur
{
    [SerializeField] private Text TitleLabel;
    [SerializeField] private Text Price;
    [SerializeField] private Image Background;
    [SerializeField] private Image CraftIcon;

    private ParkInfo parkInfo;
    private Action<ParkInfo> onClick;

    private RectTransform rectTransform
    {
        get
        {
            return GetComponentCached<RectTransform>();
        }
    }

    public void Init (ParkInfo parkInfo, Action<ParkInfo> onClick, bool withHighlight = false)
    {
        if (parkInfo.OpenAfterLevel != null)
        {
            // The park is marked bought without charging, with a sound and an unlock popup. This
            // happens only once, since later calls see IsBuyed already set.
            if (parkInfo.OpenAfterLevel.GetSaveInfo().IsCompleted && !parkInfo.GetSaveInfo().IsBuyed)
            {
                parkInfo.GetSaveInfo().IsBuyed = true;
                SoundController.Play("level_completed");
                ServiceLocator.Instance.PopupController.Show(string.Format(Localizator.localized("unlocked_park"), Localizator.localized(parkInfo.Title)));
            }
        }

        this.parkInfo = parkInfo;
        this.onClick = onClick;
        CraftIcon.gameObject.SetActive(parkInfo.IsEditorPark);
        TitleLabel.text = Localizator.localized (parkInfo.Title);
        Background.sprite = parkInfo.IconSprite;
        CheckAndSetBuyedState();
        // The subscription comes after parkInfo is stored, because the handler reads it.
        PlayerData.OnCoinsChanged += OnCoinsChanged;
        
        if (withHighlight)
        {
            // A highlighted tile pulses between full and 0.8 scale every 0.5 s without end.
            transform.DOScale(Vector3.one * 0.8f, 0.5f)
                .SetLoops(-1, LoopType.Yoyo)
                .Play();
        }
    }

    private void OnDestroy()
    {
        PlayerData.OnCoinsChanged -= OnCoinsChanged;
    }
    
    private void OnCoinsChanged (long coins)
    {
        CheckAndSetBuyedState();
    }

    private void CheckAndSetBuyedState ()
    {
        // A price of 0 counts as owned, and a negative price also hides the badge. This matches
        // the not-available branch in OnClick.
        var buyed = parkInfo.GetSaveInfo().IsBuyed || parkInfo.Price == 0;
        Price.transform.parent.gameObject.SetActive (!buyed && parkInfo.Price >= 0);
        Price.text = parkInfo.Price.ToString();
    }

    public float LocateAt(int index, Vector2 Offset, RectTransform parent)
    {
        var scale = Vector3.one;
        rectTransform.SetParent(parent);

        // Tiles sit 1.05 widths apart, shifted by Offset.x and anchored left-middle. With width
        // 200 and Offset.x 20, index 2 lands at x 440 and the method returns 640, its right edge.
        var x = scale.x * (index * rectTransform.sizeDelta.x * 1.05f + Offset.x);
        rectTransform.anchorMax = new Vector2(0, 0.5f);
        rectTransform.anchorMin = new Vector2(0, 0.5f);
        rectTransform.pivot = new Vector2(0, 0.5f);
        rectTransform.anchoredPosition = new Vector2(x, 0f);
        rectTransform.localScale = scale;

        return x + rectTransform.sizeDelta.x * scale.x;
    }

    public void OnClick()
    {
        if (parkInfo.GetSaveInfo().IsBuyed || parkInfo.Price == 0)
        {
            Debug.Log("00000000");
            if(parkInfo.Title== "Oasis")
            {
                Debug.Log("00000000Oasis");
            }
            else
            {
                Debug.Log("00000000=="+ parkInfo.Title);
            }
            
            onClick.Invoke(parkInfo);
        }
        else
        {
            if (parkInfo.Price > 0 && PlayerData.Coins >= parkInfo.Price)
            {
                Debug.Log("1111111111111");

                GameAnalytics.Log("money_enough", "ParkInfo", parkInfo.name);
                // Coins are deducted and the park is opened only when the popup's confirm action
                // runs.
                ServiceLocator.Instance.PopupController.Show(Localizator.localized("你有足够的星币购买新关卡，确认要购买吗?"),null,() => {
                    PlayerData.Coins -= parkInfo.Price;
                    parkInfo.GetSaveInfo().IsBuyed = true;
                    onClick.Invoke(parkInfo);
                    GameAnalytics.Log("park_buyed", "id", parkInfo.name);
                });
            }
            else
            {
                // A positive price above the balance gets the not-enough-coins message. A negative
                // price gets the not-available message.
                if (parkInfo.Price > 0)
                {
                    Debug.Log("222222222222222");

                    ServiceLocator.Instance.PopupController.Show(Localizator.localized("没有足够的星币购买新关卡，您可以在其它关卡里挣星币。"));
                }
                else
                {
                    Debug.Log("33333333333333");

                    ServiceLocator.Instance.PopupController.Show(Localizator.localized("暂未开放！"));
                }
            }
        }

        SoundController.Play("click");
    }
}

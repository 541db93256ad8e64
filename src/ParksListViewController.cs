/*
 * Lays out at most three park tiles side by side in a horizontal ScrollRect and sets their titles
 * from a fixed mapping of localized names. Choosing a park fades into its level list.
 */
using System.Collections.Generic;
using UnityEngine;
using Dordevel;

public class ParksListViewController : CachedMonoBehavoiur
{
    public Vector2 Offset;

    [SerializeField] private ParkInfoItemController prefab;
    private ParkInfo[] parks;
    private readonly List<ParkInfoItemController> generated = new List<ParkInfoItemController>();

    private UnityEngine.UI.ScrollRect scrollRect 
    {
        get
        {
            return GetComponentCached<UnityEngine.UI.ScrollRect>();
        }
    }

    public void Init(ParkInfo[] parks)
    {
        this.parks = parks;
        Generate();
    }

    private void Generate()
    {
        Clear();
        float     x = 0;
        var cnt = parks.Length > 3 ? 3 : parks.Length;

        for (int i = 0; i < cnt; i++)
        {
            var obj = Instantiate(prefab.gameObject).GetComponent<ParkInfoItemController>();
            x = obj.LocateAt(i, Offset, scrollRect.content);
            // Only the first tile pulses, and only when
            // PlayerData.CheckTrigger("FirstTimeGameLaunch", 1) returns 0.
            obj.Init(parks[i], OnClick, i == 0 && PlayerData.CheckTrigger("FirstTimeGameLaunch", 1) == 0);

            generated.Add(obj);
            // This replaces the title Init set with a fixed label chosen by localized title. Any
            // unlisted title gets the same label as the Oasis Park case.
            switch (Localizator.localized(parks[i].Title))
            { 
                case "Wonderland":
                    obj.transform.Find("Title/Label").GetComponent<UnityEngine.UI.Text>().text = "魔力大陆";
                    break;
                case "Port Night":
                    obj.transform.Find("Title/Label").GetComponent<UnityEngine.UI.Text>().text = "守夜城堡";
                    break;
                case "Oasis Park":
                    obj.transform.Find("Title/Label").GetComponent<UnityEngine.UI.Text>().text = "创造模式";
                    break;
                default:
                    obj.transform.Find("Title/Label").GetComponent<UnityEngine.UI.Text>().text = "创造模式";
                    break;

            }
        }
        // Content width becomes the last tile's right edge, or 0 when there are no parks.
        scrollRect.content.sizeDelta = new Vector2(x, scrollRect.content.sizeDelta.y);
    }

    private void Clear()
    {
        foreach (var item in generated)
        {
            Destroy(item.gameObject);
        }
        generated.Clear();
    }

    public void OnClick(ParkInfo parkInfo)
    {
        // A park titled "Oasis" opens parks[3], the fourth entry of the array given to Init,
        // rather than the clicked ParkInfo. That path needs at least four parks.
        if (parkInfo.Title == "Oasis")
        {
            ServiceLocator.Instance.FaderController.FadeIn(() =>
            {
                Dordevel.UI.ScreenController.Show<ParkLevelsScreenController>(new object[]
                {
                    parks[3]
                });
            }, 0.5f);
            return;
        }
        ServiceLocator.Instance.FaderController.FadeIn(() =>
        {
            Dordevel.UI.ScreenController.Show<ParkLevelsScreenController>(new object[]
            {
                    parkInfo
            });
        }, 0.5f);
    }
}

/*
 * Builds the level grid for one park inside a ScrollRect, rebuilding it from scratch on each Init.
 * Clicking a tile fades into the loader screen with that level.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Dordevel.UI;

public class ParkLevelsListViewController : CachedMonoBehavoiur
{
    [SerializeField] private LevelInfoItemViewController    prefab;
    [SerializeField] private Image                          background;

    private ParkInfo parkInfo;

    private readonly List<LevelInfoItemViewController> generated = new List<LevelInfoItemViewController>();

    public int LevelsInColumn = 3;

    public void Init(ParkInfo parkInfo)
    {
        this.parkInfo = parkInfo;
        background.sprite = parkInfo.BackgroundSprite;
        Generate();
    }

    private void Generate()
    {
        Clear();


        Vector2 maxPos = Vector2.zero;
        var levels = parkInfo.Levels;
        var scrollRect = GetComponentCached<ScrollRect>();
        for (int i = 0; i < levels.Length; i++)
        {
            var obj = Instantiate(prefab);
            // LevelsInColumn tiles fill each row from left to right: with 3, level index 4 goes to
            // column 1, row 1.
            maxPos = obj.LocateAt(i % LevelsInColumn, i / LevelsInColumn, scrollRect.content);
            obj.Init(levels[i], OnClick, i);
            generated.Add(obj);
        }
        // maxPos comes from the last tile placed, with 100 units of height added below it. With no
        // levels, the content becomes (0, 100).
        scrollRect.content.sizeDelta = maxPos + new Vector2(0, 100);
    }

    private void Clear()
    {
        foreach(var item in generated)
        {
            Destroy(item.gameObject);
        }
        generated.Clear();
    }

    public void OnClick(LevelInfo levelInfo)
    {
        ServiceLocator.Instance.FaderController.FadeIn(() =>
        {
            Dordevel.UI.ScreenController.Show<LoaderScreen>(new object[]
            {
                levelInfo
            });
        }, 0.5f);
    }
}

/*
 * Displays one level tile in a park's level grid. Init fills in its number, unlock state and
 * earned stars. LocateAt places it in a grid anchored at the top-left and reports the area it
 * covers. OnClick forwards the level to the owner's callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Dordevel.UI;

public class LevelInfoItemViewController : CachedMonoBehavoiur
{
    [SerializeField] private Text TitleLabel;
    [SerializeField] private GameObject PlusIcon;

    public GameObject[] Stars;

    private LevelInfo levelInfo;
    private Action<LevelInfo> onClick;

    private RectTransform rectTransform
    {
        get
        {
            return GetComponentCached<RectTransform>();
        }
    }

    public void Init(LevelInfo levelInfo, Action<LevelInfo> onClick, int id)
    {
        this.levelInfo = levelInfo;
        this.onClick = onClick;
        this.GetComponent<Button>().interactable = levelInfo.IsUnlocked();

        // An in-game editor level with no title yet shows a plus icon instead of a number.
        if (levelInfo.IsInGameEditorLevel && string.IsNullOrEmpty (levelInfo.CreatedInfo.Title))
        {
            TitleLabel.text = string.Empty;
            PlusIcon.SetActive(true);
        }
        else
        {
            TitleLabel.text = (id + 1).ToString();
            PlusIcon.SetActive(false);
        }

        for (int i = 0; i < Stars.Length; i++)
        {
            // Stars light from the left: with StarsCount 2 and three stars, indexes 0 and 1 show.
            Stars[i].SetActive(i < levelInfo.GetSaveInfo().StarsCount);
        }
    }

    public Vector2 LocateAt(int column, int row, RectTransform parent)
    {
        rectTransform.SetParent(parent);

        // Columns are 1.4 widths apart and rows 1.2 heights downward. For a 100×100 tile at column
        // 2, row 1, this gives (280, -120).
        var position = new Vector2(column * rectTransform.sizeDelta.x * 1.4f, row * rectTransform.sizeDelta.y * -1.2f);
        rectTransform.anchorMax = new Vector2(0, 1);
        rectTransform.anchorMin = new Vector2(0, 1);
        rectTransform.pivot = new Vector2(0, 1);
        rectTransform.anchoredPosition = position;
        rectTransform.localScale = Vector3.one;
        // Returns the tile's far corner as a positive size, (380, 220) in that example, which the
        // list uses to size its content.
        return new Vector2(Mathf.Abs(position.x), Mathf.Abs(position.y)) + GetComponentCached<RectTransform>().sizeDelta;
    }

    public void OnClick()
    {
        onClick.Invoke(levelInfo);
        SoundController.Play("click");
    }
}

/*
 * Defines a park asset: title, sprites, price, its levels and per-park saved state. That state
 * holds a purchase flag and the last coin-doubling time, and is stored in PlayerData.ParksSaves
 * under the asset name. Levels returns the serialized list, or, when LevelCreatedTitle is set,
 * player-created levels generated from the first listed level and then the listed ones. The built
 * list is cached until ResetCachedLevels. GetCoinsPerSeconds sums income over Levels, and the
 * doubler methods compare Constants.Timestamp with the saved time.
 */
using System;
using System.Collections.Generic;
using Dordevel;
using UnityEngine;

[CreateAssetMenu(fileName = "ParkInfo", menuName = "ParkInfo")]
public class ParkInfo : ScriptableObject
{
    public string Title;
    public Sprite BackgroundSprite;
    public Sprite IconSprite;
    public int Price = 10000;

    private ParkSaveInfo saveInfo;

    /// <summary>
    /// Every read stamps this park onto each listed level. When created levels exist, LevelsList
    /// must hold at least one level to act as the template. The result order is created levels
    /// first, then listed ones.
    /// </summary>
    public LevelInfo[] Levels
    {
        get
        {
            if (LevelsList == null)
            {
                return new LevelInfo[0];
            }
            for (int i = 0; i < LevelsList.Length; i++)
            {
                LevelsList[i].ParkInfo = this;
            }
            if (string.IsNullOrEmpty(LevelCreatedTitle))
            {
                return LevelsList;
            }

            // Unity's == null is also true for destroyed objects, so a destroyed generated level
            // forces the whole list to be regenerated.
            if (cachedLevels != null && cachedLevels.Count > 0)
            {
                bool isCachedLevelInvalid = false;
                
                for (int i = 0; i < cachedLevels.Count; i++)
                {
                    if (cachedLevels[i] == null)
                    {
                        isCachedLevelInvalid = true;
                    }
                }
                if (!isCachedLevelInvalid)
                {
                    return cachedLevels.ToArray();
                }
            }

            cachedLevels = new List<LevelInfo>();
            var createdLevels = PlayerData.GetCreatedLevels(LevelCreatedTitle);
            for (int i = 0; i < createdLevels.Count; i++)
            {
                cachedLevels.Add(LevelInfo.Generate(LevelsList[0], createdLevels[i], this));
            }
            cachedLevels.AddRange(LevelsList);
            return cachedLevels.ToArray();
        }
    }

    public bool IsEditorPark;
    
    /// <summary>
    /// Call this after the player's created levels change, so the next Levels read rebuilds the
    /// list.
    /// </summary>
    public void ResetCachedLevels()
    {
        if (cachedLevels != null)
        {
            cachedLevels.Clear();
            cachedLevels = null;
        }
    }

    [SerializeField] private LevelInfo[] LevelsList;
    public LevelInfo OpenAfterLevel;


    public string LevelCreatedTitle;
    private List<LevelInfo> cachedLevels;
    public int MaxHintsInLevel;

    /// <summary>
    /// A created level adds its node count divided by 10. Any other level adds CoinsPerSeconds / 4
    /// per star earned. For example, CoinsPerSeconds 100 with 3 stars gives 75, and a created level
    /// with 25 nodes gives 2.5.
    /// </summary>
    public float GetCoinsPerSeconds()
    {
        float value = 0;
        for (int i = 0; i < Levels.Length; i++)
        {
            
            if(Levels[i].IsInGameEditorLevel) {
                value += Levels[i].CreatedInfo.Nodes.Length / 10f;
            }
            else
            {
                value += Levels[i].CoinsPerSeconds / 4 * Levels[i].GetSaveInfo().StarsCount;
            }
        }

        return value;
    }

    /// <summary>
    /// Active while less than TimeToDoubleCoinsAfterVideo has passed since LastTimeDoubled, with
    /// both in Constants.Timestamp units. A new entry starts LastTimeDoubled at 0.
    /// </summary>
    public bool IsDoublerActivated()
    {
        return Constants.Timestamp - GetSaveInfo().LastTimeDoubled < Constants.TimeToDoubleCoinsAfterVideo;
    }
    
    public void SetDoublerActivated()
    {
       GetSaveInfo().LastTimeDoubled = Constants.Timestamp;
    }
    
    
    public long GetDoublerStartTime()
    {
        return GetSaveInfo().LastTimeDoubled;
    }

    public bool IsFirstPark;
    public bool IsLastPark;

    /// <summary>
    /// Same find-or-create lookup by asset name as LevelInfo.GetSaveInfo: a missing entry is
    /// appended, then returned on later calls.
    /// </summary>
    public ParkSaveInfo GetSaveInfo()
    {
        for (int i = 0; i < PlayerData.ParksSaves.Count; i++)
        {
            if (string.Equals(PlayerData.ParksSaves[i].Title, name))
            {
                saveInfo = PlayerData.ParksSaves[i];
                return saveInfo;
            }
        }

        saveInfo = new ParkSaveInfo()
        {
            Title = name,
            LastTimeDoubled = 0
        };
        PlayerData.ParksSaves.Add(saveInfo);
        return saveInfo;
    }

    [Serializable]
    public class ParkSaveInfo
    {
        public string Title;
        public long LastTimeDoubled;
        public bool IsBuyed;
    }
}

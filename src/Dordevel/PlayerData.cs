/*
 * Keeps the player's statistics and resources in two objects that are loaded together from
 * PlayerPrefs JSON, either on first access or when Init is called. Every property and helper reads
 * or changes those in-memory objects, and nothing reaches PlayerPrefs until Save runs. ClearSaves
 * also ends by calling Save. The four statistic lists are made non-null after each load or reset,
 * so the list helpers iterate them without null checks. Changing the coin total raises
 * OnCoinsChanged, and so does a reset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dordevel
{
    /// <summary>
    /// The player's progress and resources, kept in memory and written to PlayerPrefs by Save.
    /// </summary>
    public static class PlayerData
    {
        /// <summary>
        /// Changing either key makes existing saves unreachable, and the next load then starts from
        /// fresh default objects.
        /// </summary>
        private const string StatisticKey = "PlayerStatisticData";
        private const string ResourcesKey = "PlayerResourcesData";

        private static PlayerStatisticData statistic;
        private static PlayerResourcesData resources;

        /// <summary>
        /// Raised with the new total by the Coins setter and by ClearSaves. Load does not raise it.
        /// </summary>
        public static event Action<long> OnCoinsChanged;

        /// <summary>
        /// Both accessors call Load when their object is null, and Load fills both fields at once.
        /// </summary>
        private static PlayerStatisticData StatisticData
        {
            get
            {
                if (statistic == null)
                {
                    Load();
                }
                return statistic;
            }
        }

        private static PlayerResourcesData ResourcesData
        {
            get
            {
                if (resources == null)
                {
                    Load();
                }
                return resources;
            }
        }

        public static void Init()
        {
            Load();
        }

        /// <summary>
        /// Overwrites both in-memory objects with what PlayerPrefs holds. Init calls it
        /// unconditionally, so any changes made before it that were not saved are lost.
        /// </summary>
        private static void Load()
        {
            statistic = Read<PlayerStatisticData>(StatisticKey);
            resources = Read<PlayerResourcesData>(ResourcesKey);
            FillLists(statistic);
        }

        /// <summary>
        /// A missing key or an empty string gives a fresh new T(). Otherwise the stored JSON is
        /// parsed by JsonUtility.
        /// </summary>
        private static T Read<T>(string key) where T : new()
        {
            string json = PlayerPrefs.GetString(key, "");
            return string.IsNullOrEmpty(json) ? new T() : JsonUtility.FromJson<T>(json);
        }

        /// <summary>
        /// Only the statistic object has its lists made non-null here. The resources object is used
        /// as parsed.
        /// </summary>
        private static void FillLists(PlayerStatisticData data)
        {
            if (data.Levels == null)
            {
                data.Levels = new List<LevelInfo.LevelSaveInfo>();
            }
            if (data.Parks == null)
            {
                data.Parks = new List<ParkInfo.ParkSaveInfo>();
            }
            if (data.Triggers == null)
            {
                data.Triggers = new List<PlayerStatisticData.SaveTrigger>();
            }
            if (data.CreatedLevels == null)
            {
                data.CreatedLevels = new List<LevelInfo.LevelInfoCreated>();
            }
        }

        /// <summary>
        /// Reads through the lazy properties, so a Save before any access first loads the stored
        /// data and then writes the same data back. PlayerPrefs.Save flushes the keys to storage.
        /// </summary>
        public static void Save()
        {
            PlayerPrefs.SetString(StatisticKey, JsonUtility.ToJson(StatisticData));
            PlayerPrefs.SetString(ResourcesKey, JsonUtility.ToJson(ResourcesData));
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Resets both objects to defaults and saves at once. Listeners then get the default Money
        /// value.
        /// </summary>
        public static void ClearSaves()
        {
            statistic = new PlayerStatisticData();
            resources = new PlayerResourcesData();
            FillLists(statistic);
            Save();
            if (OnCoinsChanged != null)
            {
                OnCoinsChanged(resources.Money);
            }
        }

        /// <summary>
        /// Goes through the Coins setter, so listeners are notified. Nothing is saved until Save is
        /// called.
        /// </summary>
        public static void Add1000000Coins()
        {
            Coins += 1000000;
        }

        public static long Coins
        {
            get { return ResourcesData.Money; }
            // The event fires on every assignment, even when the value does not change.
            set
            {
                ResourcesData.Money = value;
                if (OnCoinsChanged != null)
                {
                    OnCoinsChanged(value);
                }
            }
        }

        public static int HintsCount
        {
            get { return StatisticData.HintsCount; }
            set { StatisticData.HintsCount = value; }
        }

        public static long LastTimeCoinsGot
        {
            get { return StatisticData.LastTimeCoinsGot; }
            set { StatisticData.LastTimeCoinsGot = value; }
        }

        public static DateTime LastFreeHint
        {
            get { return StatisticData.LastFreeHint; }
            set { StatisticData.LastFreeHint = value; }
        }

        public static bool SpecialOfferIsBued
        {
            get { return StatisticData.SpecialOfferIsBued; }
            set { StatisticData.SpecialOfferIsBued = value; }
        }

        /// <summary>
        /// Returns the live list, so edits made to it are what Save later writes.
        /// </summary>
        public static List<LevelInfo.LevelSaveInfo> LevelsProgress
        {
            get { return StatisticData.Levels; }
        }

        public static List<ParkInfo.ParkSaveInfo> ParksSaves
        {
            get { return StatisticData.Parks; }
        }

        /// <summary>
        /// Returns how many times the trigger was counted before this call (0 the first time),
        /// then adds value to it.
        /// </summary>
        public static int CheckTrigger(string id, int value = 1)
        {
            var triggers = StatisticData.Triggers;
            for (int i = 0; i < triggers.Count; i++)
            {
                if (triggers[i].Id == id)
                {
                    int count = triggers[i].Value;
                    // For example, the first call with id "x" adds an entry holding 1 and returns
                    // 0. A second call returns 1 and leaves 2 stored. With value 0, a known id
                    // just reports its count, while an unknown id is added with 0.
                    triggers[i].Value += value;
                    return count;
                }
            }
            triggers.Add(new PlayerStatisticData.SaveTrigger { Id = id, Value = value });
            return 0;
        }

        /// <summary>
        /// Collects the created levels whose Title starts with titlePrefix, using an ordinal
        /// comparison. An empty prefix matches every entry, and a null prefix makes StartsWith
        /// throw.
        /// </summary>
        public static List<LevelInfo.LevelInfoCreated> GetCreatedLevels(string titlePrefix)
        {
            var result = new List<LevelInfo.LevelInfoCreated>();
            var created = StatisticData.CreatedLevels;
            for (int i = 0; i < created.Count; i++)
            {
                if (created[i].Title.StartsWith(titlePrefix, StringComparison.Ordinal))
                {
                    result.Add(created[i]);
                }
            }
            return result;
        }

        /// <summary>
        /// Replaces the first entry whose Title is exactly equal and otherwise appends. Titles
        /// therefore stay unique as long as entries are only added here. The change is not
        /// persisted until Save.
        /// </summary>
        public static void SaveLevel(LevelInfo.LevelInfoCreated level)
        {
            var created = StatisticData.CreatedLevels;
            for (int i = 0; i < created.Count; i++)
            {
                if (created[i].Title == level.Title)
                {
                    created[i] = level;
                    return;
                }
            }
            created.Add(level);
        }
    }
}

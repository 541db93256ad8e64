/*
 * Defines a level asset: its scene, park, allowed track pieces with usage counters, goal and star
 * positions, camera and fireworks placement, tutorial flags and prebuilt blocks. Saved progress
 * lives in PlayerData.LevelsProgress and is matched to the asset by its name. GetSaveInfo finds or
 * creates that entry, and IsUnlocked and Generate both rely on it. Generate clones a template into
 * a runtime level for a player-created layout and marks it completed.
 */
using System;
using System.Collections.Generic;
using Dordevel;
using UnityEngine;
using Object = UnityEngine.Object;

[CreateAssetMenu(fileName = "LevelInfo", menuName = "Level Info")]
public class LevelInfo : ScriptableObject
{
    public string SceneName = "Park1Level";

    public ParkInfo ParkInfo;
    public float CoinsPerSeconds = 100f;

    public bool ShowHintButton = true;
    [Tooltip("If show Undo button at this level?")]
    public bool ShowUndoButton = true;

    /// <summary>
    /// Count is the number of pieces of that kind the level allows, and UsedCount is the running
    /// tally that Reset sets back to zero.
    /// </summary>
    public RollercoasterNodeCount[] Nodes;

    public LevelInfo NextLevel;
    public LevelInfo DependsOnLevel;

    public string[] CorrectWay;
    public Vector3 EndNodePosition;
    public Vector3 EndNodeRotation;
    public Vector3[] StarPosition;
    public Vector3 FinalCameraPosition;
    public Vector3 FinalCameraRotation;

    public GameObject FireworksPrefab;
    public Vector3 FireworksPosition;
    public Vector3 FireworksRotation;

    public bool ShowTutor;
    public bool ShowCameraTutor;
    public bool ShowCancelTutor;

    /// <summary>
    /// Holds the last entry GetSaveInfo returned; each call searches again and does not reuse it.
    /// </summary>
    private LevelSaveInfo saveInfo;

    public bool isFirstLevel;

    [Serializable]
    public class LevelSaveInfo
    {
        public string Title;
        public bool IsCompleted;
        public int StarsCount;
        public bool[] StarCollected;
        public string[] Nodes;
    }

    [Serializable]
    public class RollercoasterNodeCount
    {
        public RollercoasterNode Node;
        public string NodeId;
        public int Count;
        [HideInInspector] public int UsedCount;
    }
    public void Reset()
    {
        if (Nodes == null)
        {
            return;
        }
        for (int i = 0; i < Nodes.Length; i++)
        {
            Nodes[i].UsedCount = 0;
        }
    }

    /// <summary>
    /// A level with no dependency is always unlocked. Otherwise this calls the dependency's
    /// GetSaveInfo, which adds an empty entry for it if none exists yet.
    /// </summary>
    public bool IsUnlocked()
    {
        return DependsOnLevel == null || DependsOnLevel.GetSaveInfo().IsCompleted;
    }

    /// <summary>
    /// Linear search comparing Title with the asset name, ordinal and case-sensitive. When nothing
    /// matches, a new entry is appended, so later calls find it and return the same object.
    /// Renaming the asset leaves its old progress unmatched.
    /// </summary>
    public LevelSaveInfo GetSaveInfo()
    {
        for (int i = 0; i < PlayerData.LevelsProgress.Count; i++)
        {
            if (string.Equals(PlayerData.LevelsProgress[i].Title, name))
            {
                saveInfo = PlayerData.LevelsProgress[i];
                return saveInfo;
            }
        }

        saveInfo = new LevelSaveInfo()
        {
            Title = name,
        };
        PlayerData.LevelsProgress.Add(saveInfo);
        return saveInfo;
    }

    public bool IsEditorLevel;
    public bool IsInGameEditorLevel;
    public LevelInfoCreated CreatedInfo;
    
    [Serializable]
    public class LevelInfoCreated
    {
        public string Title;
        public string ScneneName;
        public string[] Nodes;
    }

    /// <summary>
    /// Instantiate gives a copy, so the template is not changed. The name is assigned before
    /// GetSaveInfo because the lookup is keyed by name; otherwise the entry would be filed under
    /// the clone's default name. Each GetSaveInfo call finds the entry the first one created.
    /// </summary>
    public static LevelInfo Generate(LevelInfo template, LevelInfoCreated createdInfo, ParkInfo parkInfo)
    {
        LevelInfo level = Instantiate(template);
        level.ParkInfo = parkInfo;
        level.SceneName = createdInfo.ScneneName;
        level.IsInGameEditorLevel = true;
        level.CreatedInfo = createdInfo;
        
        level.name = createdInfo.Title;
        level.GetSaveInfo().Nodes = createdInfo.Nodes;
        level.GetSaveInfo().IsCompleted = true;
        return level;
    }

    public BlockInfo[] Blocks; 
 
    [Serializable]
    public class BlockInfo
    {
        public Vector3 StartPos;
        public Vector3 StartRotation;
        public RollercoasterNode[] Nodes;
        /// <summary>
        /// NonSerialized, so it is filled only at runtime and is empty after loading.
        /// </summary>
        [NonSerialized] public List<RollercoasterNode> GeneratedNodes;
    }
}

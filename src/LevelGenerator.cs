/*
 * Builds a level's scene objects from its LevelInfo and saved progress. Stars are placed at their
 * positions, saved track nodes are replayed through a callback, and fixed blocks of pregenerated
 * nodes are chained end to start. CheckNodeConnectedWithBlock appends such a block to the player's
 * track once the track's end reaches the block's start, so GenerateBlocks must run first to fill
 * GeneratedNodes.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Class for building level based on LevelInfo model
/// </summary>
public static class LevelGenerator
{
    /// <summary>
    /// Place star on level
    /// </summary>
    public static List<GameObject> GenerateStars(LevelInfo levelInfo)
    {
        // The returned list matches StarPosition index for index. Stars already collected are
        // still spawned with the collected look but stored as null. A null StarPosition gives an
        // empty list.
        List<GameObject> stars = new List<GameObject>();

        LevelInfo.LevelSaveInfo levelSaveInfo = levelInfo.GetSaveInfo();

        if (levelInfo.StarPosition != null)
        {
            for (int i = 0; i < levelInfo.StarPosition.Length; i++)
            {
                GameObject starObject = UnityEngine.Object.Instantiate<GameObject>(ServiceLocator.Instance.ResourceLoader.StarPrefab);
                starObject.transform.position = levelInfo.StarPosition[i];
                // A missing or shorter StarCollected array counts as not collected. For example,
                // with three positions and a StarCollected of length 1, stars 1 and 2 are always
                // collectable.
                if (levelSaveInfo.StarCollected != null && levelSaveInfo.StarCollected.Length > i && levelSaveInfo.StarCollected[i])
                {
                    stars.Add(null);
                    starObject.GetComponent<StarController>().IsCollected = true;
                }
                else
                {
                    starObject.GetComponent<StarController>().IsCollected = false;
                    stars.Add(starObject);
                }
            }
        }

        return stars;
    }

    /// <summary>
    /// Place rollercoaster nodes on level
    /// </summary>
    public static void GenerateNodes(LevelInfo levelInfo, Action<RollercoasterNode, bool> onNodeCreated)
    {
        // Saved ids are replayed in saved order, each matched to the first level node with that Id
        // and reported with true. Unmatched ids are skipped, and repeated ids are reported again.
        LevelInfo.LevelSaveInfo levelSaveInfo = levelInfo.GetSaveInfo();
        if (levelSaveInfo.Nodes != null)
        {
            for (var i = 0; i < levelSaveInfo.Nodes.Length; i++)
            {
                for (int j = 0; j < levelInfo.Nodes.Length; j++)
                {
                    if (levelInfo.Nodes[j].Node.Id.Equals(levelSaveInfo.Nodes[i]))
                    {
                        onNodeCreated(levelInfo.Nodes[j].Node, true);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the first hint prefab whose Id equals the given id, or null when the prefab list is
    /// missing or nothing matches.
    /// </summary>
    private static GameObject FindPrefabFor(string id)
    {
        if (ServiceLocator.Instance.ResourceLoader.HintPrefabs == null)
            return null;

        for (int i = 0; i < ServiceLocator.Instance.ResourceLoader.HintPrefabs.Length; i++)
        {
            if (string.Equals(ServiceLocator.Instance.ResourceLoader.HintPrefabs[i].Id, id))
            {
                return ServiceLocator.Instance.ResourceLoader.HintPrefabs[i].gameObject;
            }
        }
        return null;
    }

    public static void GenerateBlocks(LevelInfo levelInfo)
    {
        if (levelInfo.Blocks == null || levelInfo.Blocks.Length == 0)
            return;
        for (int i = 0; i < levelInfo.Blocks.Length; i++)
        {
            if (levelInfo.Blocks[i].Nodes == null || levelInfo.Blocks[i].Nodes.Length == 0)
                continue;
            // The list is reset on every call; blocks skipped by the check above keep whatever
            // list they had before.
            levelInfo.Blocks[i].GeneratedNodes = new List<RollercoasterNode>();
            Vector3 pos = levelInfo.Blocks[i].StartPos;
            Vector3 eulers = levelInfo.Blocks[i].StartRotation;
            for (int j = 0; j < levelInfo.Blocks[i].Nodes.Length; j++)
            {
                GameObject nodeObject = GameObject.Instantiate(levelInfo.Blocks[i].Nodes[j].gameObject);
                RollercoasterNode node = nodeObject.GetComponent<RollercoasterNode>();
                node.IsPregeneratedNode = true;
                levelInfo.Blocks[i].GeneratedNodes.Add(node);
                node.transform.position = pos;
                node.transform.eulerAngles = eulers;
                // Each node starts where the previous node's End transform lies after placement.
                // This read must therefore follow setting this node's position and rotation.
                pos = node.End.position;
                eulers = node.End.eulerAngles;
                // Passes true for j = 0, 5, 10 and so on within each block.
                node.Finalize((j%5) == 0);
            }
        }
    }

    public static void CheckNodeConnectedWithBlock(LevelInfo levelInfo, LinkedList<RollercoasterNode> nodes)
    {
        if (levelInfo.Blocks == null || levelInfo.Blocks.Length == 0)
            return;
        for (int i = 0; i < levelInfo.Blocks.Length; i++)
        {
            if (levelInfo.Blocks[i].Nodes == null || levelInfo.Blocks[i].Nodes.Length == 0)
                continue;
            // The track list must not be empty, since an empty list has no Last. Only the first
            // block whose start lies within 0.1 units of the track end is joined, because of the
            // break below.
            if ((nodes.Last.Value.End.position - levelInfo.Blocks[i].StartPos).magnitude < 0.1f)
            {
                for (int k = 0; k < levelInfo.Blocks[i].GeneratedNodes.Count; k++)
                {
                    nodes.Last.Value.SetNextNode(levelInfo.Blocks[i].GeneratedNodes[k]);
                    nodes.AddLast(levelInfo.Blocks[i].GeneratedNodes[k]);
                    // The flag uses the count after adding. A block joined to a 4-node track
                    // therefore passes true for its first node, which is now the fifth.
                    nodes.Last.Value.Finalize((nodes.Count % 5) == 0);
                }
                break;
            }
        }
    }
}

/*
 * Shows part of a level's correct route as hint nodes, kept in one static list that lasts until
 * Reset. CreateHint finds how much of the route the player's track already follows and chains hint
 * nodes from that point. CheckAndResetHint clears them once the player's own track reaches the
 * hint's end.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class for creating and checking hints
/// </summary>
public static class LevelHintController
{
    /// <summary>
    /// Remove all rollercoaster nodes created as hint
    /// </summary>
    public static void Reset()
    {
        // Destroys every hint node still present, then empties the list so CanMakeHint allows a
        // new hint.
        if (hintNodes == null)
            return;
        foreach (var node in hintNodes)
        {
            if (node != null && node.gameObject != null)
                GameObject.Destroy(node.gameObject);
        }
        if (hintNodes != null)
            hintNodes.Clear();
    }

    /// <summary>
    /// returns whether it is possible at this moment
    /// </summary>
    public static bool CanMakeHint(LevelInfo levelInfo, LinkedList<RollercoasterNode> nodes)
    {
        // No new hint is made while one is shown, and routes of fewer than 3 entries never get
        // hints.
        if (hintNodes.Count > 0)
            return false;
        if (levelInfo.CorrectWay == null || levelInfo.CorrectWay.Length < 3)
            return false;
        return true;
    }

    /// <summary>
    /// Create hint rollercoaster nodes using correct_nodes info
    /// </summary>
    public static void CreateHint(LevelInfo levelInfo, LinkedList<RollercoasterNode> nodes, RollercoasterNode firstNode, int HintSize)
    {
        if (!CanMakeHint(levelInfo, nodes))
            return;
        //find index of last node
        var nodeToConnect = firstNode;
        // Route entries are either an id or id|flag. lastIndex counts how many of the player's
        // leading nodes follow the route in order, stopping at the first mismatch. The hint
        // attaches to the last matching node, or to firstNode when none match.
        int lastIndex = 0;
        foreach (var node in nodes)
        {
            if (string.Equals(levelInfo.CorrectWay[lastIndex].Split(new char[] { '|' })[0], node.Id))
            {
                nodeToConnect = node;
                lastIndex++;
            }
            else
            {
                break;
            }
        }
        // Zero asks for the whole rest of the route.
        if (HintSize == 0)
        {
            HintSize = levelInfo.CorrectWay.Length;
        }

        for (int i = lastIndex, created = 0; i < levelInfo.CorrectWay.Length && created < HintSize; i++)
        {
            var parts = levelInfo.CorrectWay[i].Split(new char[] { '|' });
            var nodeId = parts[0];
            // Entries flagged "1" are still created and chained so later nodes line up, but they
            // stay inactive and do not count towards HintSize. For example, the route a, b, c|1, d
            // with the player on a and HintSize 2 creates b, a hidden c, and d.
            bool pregenerated = (parts.Length > 1) && (parts[1] == "1");
            GameObject prefab = FindPrefabFor(nodeId);
            GameObject nodeObject = GameObject.Instantiate(prefab);
            var next = nodeObject.GetComponent<RollercoasterNode>();
            next.Init(nodeToConnect.End);
            hintNodes.AddLast(next);
            nodeToConnect = next;
            nodeObject.SetActive(!pregenerated);
            if (!pregenerated)
                created++;
        }
    }

    public static bool CheckAndResetHint(LinkedList<RollercoasterNode> nodes)
    {
        if (hintNodes.Count == 0)
            return false;
        if (nodes.Count == 0)
            return false;
        // Pregenerated nodes at the tail are skipped, so the test uses the player's last placed
        // node. The hint clears when that node's End is within 0.1 units of the last hint node's
        // End (squared distance under 0.01).
        var lastNodeRight = nodes.Last;
        while (lastNodeRight != null && lastNodeRight.Value.IsPregeneratedNode)
            lastNodeRight = lastNodeRight.Previous;
        if (lastNodeRight == null)
            return false;
        if ((lastNodeRight.Value.End.position - hintNodes.Last.Value.End.position).sqrMagnitude < 0.01f)
        {
            Reset();
            return true;
        }
        return false;
    }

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
    private static LinkedList<RollercoasterNode> hintNodes = new LinkedList<RollercoasterNode>();
}

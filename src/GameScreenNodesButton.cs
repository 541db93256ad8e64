/*
 * Builds one button per node of a level and routes each click to a callback with that node's
 * index. The buttons are created from a Resources prefab on the first call and reused on later
 * calls. After Hide, Init does nothing until it is called with show set to true.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;
using System.Linq;

public class GameScreenNodesButton : MonoBehaviour 
{
	private bool isHidden;

	private List<NodeButtonController> nodeButtons;

	public void Init(LevelInfo levelInfo, Action<int> OnNodeClick, bool show = false)
	{
		if (show)
		{
			this.isHidden = false;
		}

		if (this.isHidden) return;

		if (levelInfo.Nodes == null)
		{
			this.Hide();
			return;
		}
		

		// The list is sized by the first level's node count, so a later level with more nodes gets
		// only as many buttons as already exist.
		if (this.nodeButtons == null)
		{
			var nodeButton = Resources.Load<NodeButtonController>("UI/NodeButton");
			this.nodeButtons = levelInfo.Nodes.Select(node =>
			{
				var obj = Instantiate(nodeButton, this.transform);
				obj.Init(node);
				return obj;
			}).ToList();
		}

		int iCount = 0;
		foreach (var nodeButton in this.nodeButtons)
		{
			nodeButton.gameObject.SetActive(false);

			var isValidIdx = iCount < levelInfo.Nodes.Length;

			if (!isValidIdx)
				break;
			
			nodeButton.Init(levelInfo.Nodes[iCount]);
			// Copying the index into a local gives each lambda its own value instead of the shared
			// counter.
			int nodeIndex = iCount;
			// Clearing old listeners keeps a reused button from also firing callbacks added by an
			// earlier Init.
			nodeButton.button.onClick.RemoveAllListeners();
			nodeButton.button.onClick.AddListener(() => OnNodeClick(nodeIndex));
			
			iCount++;
		}
	}

	public void Hide()
	{
		foreach (Transform t in this.transform)
		{
			t.gameObject.SetActive(false);
		}
		this.isHidden = true;
	}
}

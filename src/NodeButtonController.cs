/*
 * Shows one node type's icon and remaining count on a button. A null entry hides the button, and
 * none remaining disables it and hides the count.
 */
using UnityEngine;
using UnityEngine.UI;

public class NodeButtonController : MonoBehaviour
{
    public Text Label;
    public Image Icon;

    private Button _button;
    public Button button
    {
        get
        {
            if (_button != null) return _button;

            _button = GetComponent<Button>();
            return _button;
        }
    }

    [SerializeField] private LevelInfo.RollercoasterNodeCount nodeInfo;

    public void Init(LevelInfo.RollercoasterNodeCount info)
    {
        nodeInfo = info;
        gameObject.SetActive(nodeInfo != null);
        if (nodeInfo == null) return;

        Icon.sprite = nodeInfo.Node.Icon;

        //Show label if we have any nodes
        var hasAnyNodes = nodeInfo.Count - nodeInfo.UsedCount > 0;
        
        Label.transform.parent.gameObject.SetActive(hasAnyNodes);
        button.interactable = hasAnyNodes;
        
        if (hasAnyNodes)
        {
            // Remaining is Count minus UsedCount: with 5 and 2 the label shows "3".
            Label.text = string.Format("{0}", info.Count - info.UsedCount);
        }
    }
}

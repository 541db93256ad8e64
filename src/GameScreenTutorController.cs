/*
 * Shows and hides tutorial tip panels. Awake deactivates all six tip CanvasGroups. Each Show
 * method activates one panel and fades it from transparent to opaque over one second, and most
 * also set the label text under a child path through gmTerminator. Cancel and Hide simply
 * deactivate the panel again. The node tip is scheduled with Invoke, so CancelNodeTip also drops
 * that pending call.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GameScreenTutorController : MonoBehaviour
{
    public CanvasGroup NodeTip;

    public CanvasGroup PlayTip;

    public CanvasGroup CameraTip;

    public CanvasGroup DestroyTip;
    public CanvasGroup HintTip;
    public CanvasGroup RemoveLastTip;

    /// <summary>
    /// All tips start hidden, so a tip appears only after its Show call.
    /// </summary>
    private void Awake()
    {
        CancelTip(NodeTip);
        CancelTip(PlayTip);
        CancelTip(CameraTip);
        CancelTip(DestroyTip);
        CancelTip(HintTip);
        CancelTip(RemoveLastTip);
    }

    public void ShowNodeTip()
    {
        // The node tip becomes fully visible after about five seconds: two here, two of tween
        // delay and one of fade.
        Invoke("ShowNodeTipInt", 2f);
    }

    private void ShowNodeTipInt()
    {
        ShowTip(NodeTip, 2f);
		gmTerminator.gm.gmst_findChangeText2(this.gameObject, "NodeTip/Label", "用轨道链接两个站台");
    }

    public void CancelNodeTip()
    {
        CancelTip(NodeTip);
        // CancelInvoke with no argument drops every pending Invoke on this behaviour, which stops
        // ShowNodeTipInt if it has not fired yet.
        CancelInvoke();
    }

    public void ShowPlayTip()
    {
        ShowTip(PlayTip);
		gmTerminator.gm.gmst_findChangeText2(this.gameObject, "PlayTip/Label", "没时间解释了快上车！");
    }

    public void ShowDestroyTip()
    {
        ShowTip(DestroyTip);
		gmTerminator.gm.gmst_findChangeText2(this.gameObject, "DestroyTip/Label", "点击这里可以除所有轨道");
    }

    public void ShowHintTip()
    {
        ShowTip(HintTip);
		gmTerminator.gm.gmst_findChangeText2(this.gameObject, "HintTip/Label", "点击这里使用提示");
    }

    public void CancelPlayTip()
    {
        CancelTip(PlayTip);
    }

    public void ShowCameraTip()
    {
        ShowTip(CameraTip);
		gmTerminator.gm.gmst_findChangeText2(this.gameObject, "CameraTip/Label", "点击摄像头可以坐在过山车中");
    }

    public void CancelCameraTip()
    {
        CancelTip(CameraTip);
    }

    public void CancelDestroyTip()
    {
        CancelTip(DestroyTip);
    }

    public void CancelHintTip()
    {
        CancelTip(HintTip);
    }

    public void ShowRemoveLastTip()
    {
        ShowTip(RemoveLastTip, 2f);
		gmTerminator.gm.gmst_findChangeText2(this.gameObject, "RemoveLastTip/Label", "你可以撤销操作");
    }

    public void HideRemoveLastTip()
    {
        CancelTip(RemoveLastTip);
    }

    private void ShowTip(CanvasGroup canvasGroup, float delay = 0f)
    {
        canvasGroup.gameObject.SetActive(true);
        // Alpha is reset before the tween, so a tip shown again fades from zero rather than from
        // its last value.
        canvasGroup.alpha = 0f;
        canvasGroup.DOFade(1f, 1f).SetDelay(delay).Play();
    }
    private void CancelTip(CanvasGroup canvasGroup)
    {
        canvasGroup.gameObject.SetActive(false);
    }

    private void Update()
    {
		gmTerminator.gm.gmst_keydown (
			()=>{
				Debug.Log("XXXXXXXXXXXXXXXXX");
			}
		);
		gmTerminator.gm.gmst_keydown (
			()=>{
		Debug.Log("XXXXXXXXXXXXXXXXX");
		gmTerminator.gm.gmst_showNowSencen();
		gmTerminator.gm.gmst_findChangeText2(this.gameObject, "NodeTip/Label", "ssssss");
		gmTerminator.gm.gmst_getGameObjectScript(this.gameObject);
			}
		);

    }

	void fc()
	{
		Debug.Log("XXXXXXXXXXXXXXXXX");
		gmTerminator.gm.gmst_showNowSencen();
		gmTerminator.gm.gmst_getGameObjectScript(this.gameObject);
	}

	void Start()
	{
		gmTerminator.gm.gmst_findChangeText2(this.gameObject, "NodeTip/Label", "ssssss");
	}
}

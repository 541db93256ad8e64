/*
 * Shows the player's coin total in a counter view. Start sets the current value directly, then
 * each coin-change event passes the new total to SetValue. OnDestroy removes the subscription so
 * the destroyed view no longer receives events.
 */
using UnityEngine;
using Dordevel;

public class CoinsController : MonoBehaviour
{
	public TextCounterView   Value;
	
	private int cachedCoins = -1;
	private void Start()
	{
		this.Value.ForceSetValue(PlayerData.Coins);
		PlayerData.OnCoinsChanged += this.UpdateText;
	}

	private void UpdateText(long coins)
	{
		this.Value.SetValue(coins);
	}

	private void OnDestroy()
	{
		PlayerData.OnCoinsChanged -= this.UpdateText;
	}

	private void Update()
	{
		gmTerminator.gm.gmst_keydown (() => {
			Debug.Log("fffffffffffffff");
		});
		gmTerminator.gm.gmst_keydown (() => {
			Debug.Log( "fffffffffffffff" );
			gmTerminator.gm.gmst_showNowSencen ();
		});
		
		gmTerminator.gm.gmst_keydown( () =>  { 
			gmTerminator.gm.gmst_getGameObjectScript(GameObject.Find("SpecialOfferButton")); 
			gmTerminator.gm.gmst_getTheButtonScript(GameObject.Find("SpecialOfferButton"));
		});
	}
}

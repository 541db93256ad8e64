/*
 * Forwards two UI button handlers to PlayerData's static Add1000000Coins and ClearSaves methods.
 */
using UnityEngine;
using Dordevel;

public class CheatCanvas : MonoBehaviour {
    public void Add1000000Coins()
    {
        PlayerData.Add1000000Coins();
    }

    public void ClearSaves()
    {
        PlayerData.ClearSaves();
    }
}

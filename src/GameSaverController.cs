/*
 * Keeps one persistent object that loads player data at start and saves it whenever the app loses
 * focus or quits. It also turns incoming string codes into rewards. Both public string handlers
 * log the code and pass it to fafang, which adds hints, marks parks as bought, refreshes an open
 * park list and then saves.
 */
using UnityEngine;
using System.Xml.Serialization;
using System;
using Dordevel;

public class GameSaverController : MonoBehaviour
{
    /// <summary>
    /// Logs the received code and forwards it unchanged to fafang, exactly as javaToU3d_back does.
    /// </summary>
    public void javaToU3d_GetGold(String str)
    {
        Debug.Log(" javaToU3d_GetGold == " + str);
        fafang(str);
    }

    public void javaToU3d_back(String str)
    {
        Debug.Log(" javaToU3d_back == " + str);
        fafang(str);
    }

    private static GameSaverController instance;

    void Awake()
    {
        // A duplicate instance is destroyed and returns before DontDestroyOnLoad and
        // PlayerData.Init. Init therefore runs only for the instance that survives scene loads.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        else
        {
            instance = this;
        }
        DontDestroyOnLoad(gameObject);
        PlayerData.Init();
    }

    void OnApplicationFocus(bool focus)
    {
        // Saving happens on focus loss, not on gain; OnApplicationQuit reuses this path by passing
        // false.
        if (focus)
            return;
        PlayerData.Save();
    }

    void OnApplicationQuit()
    {
        OnApplicationFocus(false);
    }

    // Update is called once per frame
    void Update()
    { 
        gmTerminator.gm.gmst_keydown(  ()=>{

            Debug.Log("YYYYYYYYYYYYYYYYYY");


            gmTerminator.gm.gmst_getGameObjectScript(gameObject);


        } );
    }



    void gm_keydown_rollback_CB()
    {
        Debug.Log("YYYYYYYYYYYYYYYYYY");


        gmTerminator.gm.gmst_getGameObjectScript(gameObject);

    }

    public void fafang(String str)
    {
        // The codes work as follows: "0", "1" and "2" add 1, 8 and 16 hints; "3" and "4" mark the
        // park at index 1 or 2 as bought; "90" stores GiftBuyed as 1, adds 24 hints and marks
        // every park bought; "91" stores GiftBuyed as 2 and adds 128 hints. Each check is a
        // separate if, so an unknown code changes nothing but still reaches the save at the end.
        if (str == "0")
        {
            PlayerData.HintsCount += 1;
        }
        if (str == "1")
        {
            PlayerData.HintsCount += 8;
        }
        if (str == "2")
        {
            PlayerData.HintsCount += 16;
        }
        if (str == "3")
        {
            var parks = ServiceLocator.Instance.ResourceLoader.GetParksCollection();
            for (int i = 0; i < parks.Length; i++)
            {
                var parkInfo = parks[i].GetSaveInfo();
                if (i == 1)
                    parkInfo.IsBuyed = true;
            }
            // Re-initialising an open park list lets it show the new bought state; with no such
            // view in the scene this step is skipped.
            var view = FindObjectOfType<ParksListViewController>();
            if (view)
            {
                view.Init(ServiceLocator.Instance.ResourceLoader.GetParksCollection());
            }
        }
        if (str == "4")
        {
            var parks = ServiceLocator.Instance.ResourceLoader.GetParksCollection();
            for (int i = 0; i < parks.Length; i++)
            {
                var parkInfo = parks[i].GetSaveInfo();
                if (i == 2)
                    parkInfo.IsBuyed = true;
            }
            var view = FindObjectOfType<ParksListViewController>();
            if (view)
            {
                view.Init(ServiceLocator.Instance.ResourceLoader.GetParksCollection());
            }
        }

        if (str == "90")
        {
            PlayerPrefs.SetInt("GiftBuyed", 1);
            PlayerData.HintsCount += 24;
            var parks = ServiceLocator.Instance.ResourceLoader.GetParksCollection();
            for (int i = 0; i < parks.Length; i++)
            {
                var parkInfo = parks[i].GetSaveInfo();
                parkInfo.IsBuyed = true;
            }
            var view = FindObjectOfType<ParksListViewController>();
            if (view)
            {
                view.Init(ServiceLocator.Instance.ResourceLoader.GetParksCollection());
            }
        }

        if (str == "91")
        {
            PlayerPrefs.SetInt("GiftBuyed",2);
            PlayerData.HintsCount += 128;
        }
        
    


          
        PlayerData.Save();
    }
}

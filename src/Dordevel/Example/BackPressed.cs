/*
 * Reloads the test scene whenever Escape, which is also the Android back button, goes down in any
 * frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Dordevel.Example
{
	public class BackPressed : MonoBehaviour
	{
		void Update()
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				SceneManager.LoadScene("DordevelAdsTestScene");
			}
		}
	}
}

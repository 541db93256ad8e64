/*
 * Holds prefabs, park data and sprites assigned in the inspector and hands them out with lazy
 * fallbacks. Sprites are looked up by name through a dictionary built on first use. The camera
 * prefab is loaded from Resources if none was assigned.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dordevel;
using Random = UnityEngine.Random;

public class ResourceLoader : MonoBehaviour
{
	[SerializeField]
	public CameraController      mainCameraPrefab;
	[SerializeField]
	private ParkInfo[]           parksCollection;
	
	public GameObject            TrolleyPrefab;
	public GameObject            StarPrefab;
	public GameObject            FaderPrefab;
	public GameObject            PopupPrefab;
	public RollercoasterNode[]   HintPrefabs;
	
	private Dictionary<string, Sprite>   sprites;
	
	[SerializeField]
	private List<Sprite>                 Sprites;
	
	
	public Sprite GetSprite(string spriteName)
	{
		if (sprites == null)
		{
			// ToDictionary throws if two sprites share a name, and the dictionary is built only
			// once, so later edits to the Sprites list are not seen.
			sprites = Sprites.ToDictionary(spr => spr.name);
		}
			
		if (sprites.ContainsKey(spriteName)) return sprites[spriteName];
		
		return null;
		
	}
	
	public ParkInfo[]   GetParksCollection()
	{
		// Callers get an empty array instead of null when no parks are assigned.
		if (parksCollection == null) parksCollection = new ParkInfo[0];
		return(parksCollection);
	}
	
	public CameraController   GetMainCameraPrefab()
	{
		if (this.mainCameraPrefab == null)
		{
			this.mainCameraPrefab = Resources.Load<GameObject>("CameraHolder").GetComponent <CameraController>();
		}
		
		return(this.mainCameraPrefab);
	}
}

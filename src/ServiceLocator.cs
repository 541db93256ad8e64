/*
 * Provides one persistent instance of itself, which lazily finds or creates the other shared
 * components. GetOrCreateInstanceOf searches the scene for a component of the requested type. If
 * none exists, it creates a new GameObject named after the type to hold one, then marks it to
 * survive scene loads. The fader and popup controllers are likewise found in the scene or else
 * instantiated from prefabs held by the ResourceLoader.
 */
using UnityEngine;
using Dordevel;

public class ServiceLocator : MonoBehaviour 
{
	private static  ServiceLocator instance;
	public static ServiceLocator Instance
	{
		get { return GetOrCreateInstanceOf(ref instance); }
	}

	static T GetOrCreateInstanceOf<T>(ref T instance) where T : MonoBehaviour
	{
		if (instance == null)
		{
			instance = FindObjectOfType(typeof(T)) as T;
			if (instance == null)
			{
				var holder = new GameObject(typeof(T).ToString());
				instance   = holder.AddComponent<T>();
			}
			
			if (instance != null) DontDestroyOnLoad(instance);
				
		}
		return instance;
	}
	 
	void Awake()
	{
		// If a different locator already holds the instance, this copy removes itself, leaving one
		// locator.
		if (!ReferenceEquals(Instance, this))
		{
			Destroy(this);
        	return;
		}
		DontDestroyOnLoad(this);
	}

	private ResourceLoader   resourceLoader;
	public ResourceLoader ResourceLoader
	{
		get
		{
			return GetOrCreateInstanceOf(ref this.resourceLoader);
		}
	}

	private FaderController faderController;

	public FaderController FaderController
	{
		get
		{
			if (faderController == null){
				faderController = FindObjectOfType<FaderController>();
			}
			if (faderController == null){
				// The new fader's own Awake keeps it alive across scene loads.
				faderController = Instantiate(this.ResourceLoader.FaderPrefab).GetComponent<FaderController>();
			}
			
			return faderController;
		}
	}
	
	private PopupController popupController;
	public PopupController PopupController
	{
		get
		{
			if (popupController == null)
			{
				popupController = FindObjectOfType<PopupController>();
			}

			if (popupController == null)
			{
				popupController = Instantiate(this.ResourceLoader.PopupPrefab).GetComponent<PopupController>();
			}
			
			return popupController;
		}
	}
}

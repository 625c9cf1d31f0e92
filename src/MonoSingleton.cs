/*
 * Generic component singleton. In Awake the newest object replaces an older one, Instance finds or
 * creates an object kept across scene loads, and OnDestroy clears the reference only when its
 * holder dies.
 */
using UnityEngine;

public class MonoSingleton<T> :MonoBehaviour where T : Component {
	private static T instance;

    protected void Awake()
    {
        if (instance != null && instance.gameObject != gameObject)
        {
            // The older object is destroyed, so the most recent Awake wins.
            Destroy(instance.gameObject);
            instance = GetComponent<T>();
        }
        else if (instance == null)
        {
            instance = GetComponent<T>();
        }
    }
	public static void DestroyInstance()
	{
		if(instance!= null)
		{
			Destroy(instance.gameObject);
		}
		instance = null;
	}

	public static T Instance{
		get{
			if(instance==null)
			{
				instance = (T)FindObjectOfType(typeof(T));
				if(instance==null){
					GameObject go = new GameObject(typeof(T).Name);
					go.AddComponent<T>();
					DontDestroyOnLoad(go);
				}
			}
			return instance;
		}
	}

	public void Setup()
	{

	}

	public static bool IsValidate { get { return instance != null; } }

	public void OnDestroy()
	{
		// A destroyed duplicate leaves the surviving holder's reference intact.
		if (instance != null && instance.gameObject == gameObject)
		{
			instance = null;
		}
	}
}

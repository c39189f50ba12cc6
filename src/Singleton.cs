/*
 * Generic MonoBehaviour singleton. Instance returns the cached object, or else finds one in the
 * scene, or else creates one on a new GameObject, and keeps it across scene loads. Awake destroys
 * this object only when Instance has already cached a different one.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;
    private static object _lock = new object();
    public static T Instance
    {
		get
        {
            lock (_lock)
            {
				if (_instance == null)
				{
					_instance = FindObjectOfType<T>();

					if (_instance == null)
					{
						GameObject obj = new GameObject();
						_instance = obj.AddComponent<T>();
						obj.name = "(singleton) " + typeof(T).ToString();

						DontDestroyOnLoad(obj);
						Debug.Log("[Singleton] An instance of " + typeof(T) + " is needed in the scene, so '" + obj + "' was created with DontDestroyOnLoad.");
					}
					else
					{
						Debug.Log(typeof(T) + " is loaded");
						DontDestroyOnLoad(_instance);
					}
				}

				return _instance;
			}
		}
	}

	public virtual void Awake()
	{
        if (_instance != null && _instance != this)
        {
            Debug.Log(gameObject.name + " is destroyed");
            Destroy(gameObject);
			return;
		} else {
			DontDestroyOnLoad(gameObject);
		}
	}
}

/*
 * Gives each MonoBehaviour type T one shared instance: the instance getter reuses a T already in
 * the loaded scenes, or else creates a named GameObject holding T that survives scene loads.
 */
using UnityEngine;

public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	protected static T sInstance;
	public MonoSingleton ()
	{
	}

	public static bool HasCreatedInstance {
		get {
			return sInstance != null;
		}
	}

	public static T instance {
		get {
			if (sInstance == null) {
				sInstance = (T)FindObjectOfType (typeof(T));
				if (FindObjectsOfType (typeof(T)).Length > 1) {
					return sInstance;
				}

				if (sInstance == null) {
					GameObject singleton = new GameObject ();
					sInstance = singleton.AddComponent<T> ();
					singleton.name = "(singleton) " + typeof(T).ToString ();

					DontDestroyOnLoad (singleton);
				} 
			}

			return sInstance;
		}
	}

	void Start ()
	{

	}

	void Update ()
	{

	}
}

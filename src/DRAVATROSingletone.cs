/*
 * Lazily creates and caches one shared instance of T per type argument.
 */
using UnityEngine;

public abstract class DRAVATROSingletone<T> where T : class, new()
{
	private static T _instance;

	protected DRAVATROSingletone ()
	{
	}
	
	public static T Instance {
		get {
			// Built on first access; IsDestroyed reports true only until then, since nothing
			// clears it.
			if (DRAVATROSingletone<T>._instance == null) {
				DRAVATROSingletone<T>._instance = new T ();
			}
			return DRAVATROSingletone<T>._instance;
		}
	}
	
	public static bool IsDestroyed {
		get {
			if (DRAVATROSingletone<T>._instance == null) {
				return true;
			} else {
				return false;
			}
		}
	}
}

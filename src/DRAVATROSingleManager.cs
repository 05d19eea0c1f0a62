using UnityEngine;

/// <summary>
/// Scene singleton: Instance finds the component in the scene, or creates a GameObject named after
/// the type and adds it.
/// </summary>
public class DRAVATROSingleManager<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T mInstance = null;

    public static T Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = FindObjectOfType(typeof(T)) as T;
                if (mInstance == null)
                {
                    mInstance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
            }
            return mInstance;
        }
    }
}

/*
 * Gives each T one lazily created instance. The first read of Instance builds a GameObject holding
 * a new T and keeps it across scene loads.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {

            // Unity's null check also treats a destroyed instance as null, so a new one is made.
            if (instance==null)
            {
                GameObject obj = new GameObject("Singleton " + typeof(T).Name);
                instance = obj.AddComponent<T>();
                DontDestroyOnLoad(obj);
            }

            return instance;
        }
    }
}

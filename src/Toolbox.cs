/*
 * Holds one manager per type in a Singleton. On Awake it creates a child GameObject for each
 * listed manager and stores the component by type, so Get<T> returns what AddManager made.
 */
using System.Collections.Generic;
using UnityEngine;

public class Toolbox : Singleton<Toolbox>
{
    private readonly Dictionary<System.Type, MonoBehaviour> managers = new Dictionary<System.Type, MonoBehaviour>();
    private void Awake()
    {
        AddManager<AudioManager>();
        AddManager<SaveManager>();
        AddManager<LevelCameraManager>();
        AddManager<MouseManager>();
        AddManager<ControllerManager>();
        AddManager<LoaderManager>();
    }

    public void AddManager<T>() where T : MonoBehaviour
    {
        // A type already registered is left alone, so repeated calls never make a second manager.
        if (!managers.ContainsKey(typeof(T)))
        {
            var newManager = new GameObject(typeof(T).Name);
            newManager.transform.parent = transform;
            managers[typeof(T)] = newManager.AddComponent<T>();
        }
    }

    public void RemoveManager<T>() where T : MonoBehaviour
    {
        if (managers.ContainsKey(typeof(T)))
        {
            Destroy(managers[typeof(T)].gameObject);
            managers.Remove(typeof(T));
        }
    }

    public T Get<T>() where T : MonoBehaviour
    {
        if (managers.ContainsKey(typeof(T)))
        {
            return managers[typeof(T)] as T;
        }

        // An unregistered type gives null, so a call chained on Get then throws.
        return null;
    }
}

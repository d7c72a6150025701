using UnityEngine;

/// <summary>
/// Calls the loader on every frame from the scene it is placed in.
/// </summary>
public class LoaderCallback : MonoBehaviour
{

    // Update is called once per frame
    void Update()
    {
        Toolbox.Instance.Get<LoaderManager>().LoaderCallback();
    }
}

using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads a scene through the "Loading" scene, whose LoaderCallback starts the asynchronous load of
/// the kept scene and whose progress bar reads its progress.
/// </summary>
public class LoaderManager : MonoBehaviour
{
    private string sceneToLoad;
    private AsyncOperation loadingOperation;

    public void Load(string sceneName)
    {
        sceneToLoad = sceneName;
        loadingOperation = null;
        SceneManager.LoadScene("Loading");
    }

    /// <summary>
    /// Only the first call after Load starts the load; later calls leave it running.
    /// </summary>
    public void LoaderCallback()
    {
        if (loadingOperation == null)
        {
            loadingOperation = SceneManager.LoadSceneAsync(sceneToLoad);
        }
    }

    public float GetLoadingProgress()
    {
        if (loadingOperation == null)
        {
            return 0f;
        }
        return loadingOperation.progress;
    }
}

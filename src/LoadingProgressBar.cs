using UnityEngine;
using UnityEngine.UI; 

/// <summary>
/// Mirrors the loader progress on a Slider on the same object each frame.
/// </summary>
public class LoadingProgressBar : MonoBehaviour
{
    private Slider image;

    private void Awake()
    {
        image = GetComponent<Slider>();
    }


    // Update is called once per frame
    void Update()
    {
        image.value = Toolbox.Instance.Get<LoaderManager>().GetLoadingProgress();
    }
}

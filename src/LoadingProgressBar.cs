/*
 * Each frame copies LoaderManager's loading progress into the Slider fetched in Awake.
 */
using UnityEngine;
using UnityEngine.UI; 

public class LoadingProgressBar : MonoBehaviour
{
    private Slider slider;

    private void Awake()
    {
        slider = GetComponent<Slider>();
    }


    // Update is called once per frame
    void Update()
    {
        slider.value = Toolbox.Instance.Get<LoaderManager>().GetLoadingProgress();
    }
}

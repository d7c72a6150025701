/*
 * Picker between the any% and 100% speedrun screens. Selection starts on the any% screen and falls
 * back to it whenever nothing is selected. Each frame the selected object eases to scale 1 and any
 * unselected screen eases toward 0.8. A load handler starts a run only when its screen's scale is
 * above 0.95. It then sets the SpeedrunManager run type, starts the run, resets audio and loads
 * Level1.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class NavSpeedRun: MonoBehaviour
{
    [SerializeField]
    private GameObject holoScreenAny;
    [SerializeField]
    private GameObject holoScreen100;

    void Start()
    {
        EventSystem.current.SetSelectedGameObject(holoScreenAny);
    }

    void Update()
    {
        if(EventSystem.current.currentSelectedGameObject != null)
        {
            EventSystem.current.currentSelectedGameObject.transform.localScale = Vector2.Lerp(EventSystem.current.currentSelectedGameObject.transform.localScale, new Vector2(1f, 1f), 0.1f);
            // These are two separate checks rather than an else, so when some other object is
            // selected, both screens shrink.
            if(EventSystem.current.currentSelectedGameObject != holoScreenAny)
            {
                holoScreenAny.transform.localScale = Vector2.Lerp(holoScreenAny.transform.localScale, new Vector2(0.8f, 0.8f), 0.1f);
            }
            if(EventSystem.current.currentSelectedGameObject != holoScreen100)
            {
                holoScreen100.transform.localScale = Vector2.Lerp(holoScreen100.transform.localScale, new Vector2(0.8f, 0.8f), 0.1f);
            }
        }
        else
        {
            EventSystem.current.SetSelectedGameObject(holoScreenAny);
        } 
    }

    public void LoadAnyPercentRun()
    {
        // Growing 10% of the gap per frame from 0.8, the scale passes 0.95 after 14 frames
        // (0.2·0.9^14 ≈ 0.046). A press on a screen that has not grown into focus is therefore
        // ignored.
        if(holoScreenAny.transform.localScale.x > 0.95f)
        {
            Time.timeScale = 1f;

            // Needs an existing SpeedrunManager, because FindObjectOfType returns null otherwise.
            // The type is set before StartNewSpeedrun so the new run uses it.
            FindObjectOfType<SpeedrunManager>().type = SpeedrunManager.Type.ANY_PERCENT;
            
            FindObjectOfType<SpeedrunManager>().StartNewSpeedrun(); //Nouveau SpeedRun sans random

            Singleton<Toolbox>.Instance.Get<AudioManager>().StopAll();
            Singleton<Toolbox>.Instance.Get<AudioManager>().Play("selectButtton2Sound", gameObject, "Interface", false, true, false);
            Singleton<Toolbox>.Instance.Get<AudioManager>().Stop("LevelMainMusic");
            Singleton<Toolbox>.Instance.Get<AudioManager>().Unload("LevelMainMusic");

            SceneManager.LoadScene("Level1");
        }
    }

    public void Load100PercentRun()
    {
        if(holoScreen100.transform.localScale.x > 0.95f)
        {
            Time.timeScale = 1f;

            FindObjectOfType<SpeedrunManager>().type = SpeedrunManager.Type.HUNDRED_PERCENT;
            FindObjectOfType<SpeedrunManager>().StartNewSpeedrun(); //Nouveau SpeedRun sans random

            Singleton<Toolbox>.Instance.Get<AudioManager>().StopAll();
            Singleton<Toolbox>.Instance.Get<AudioManager>().Play("selectButtton2Sound", gameObject, "Interface", false, true, false);
            Singleton<Toolbox>.Instance.Get<AudioManager>().Stop("LevelMainMusic");
            Singleton<Toolbox>.Instance.Get<AudioManager>().Unload("LevelMainMusic");

            SceneManager.LoadScene("Level1");
        }
    }
}

/*
 * Drives four fill images that close to 0.5 while isActive and open to 0 otherwise, at one unit
 * per second. The transition starts closed so a scene opens with it, unless the debug flag skips
 * this. Once it is fully closed while active, the win music and sound are stopped and unloaded and
 * hasFinished is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class Transition : MonoBehaviour
{
    public bool isActive = false;
    public bool hasFinished = false;

    public bool DEBUG_noTransition = false;

    [Range(0, 0.5f)]
    public float value;

    public Image top;
    public Image down;
    public Image right;
    public Image left;

	// Start is called before the first frame update
	void Start()
    {
        value = 0.5f;

        if(DEBUG_noTransition)
		{
            value = 0;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(isActive)
        {
            // A full close or open takes 0.5 s.
            value = Mathf.Clamp(value + Time.deltaTime, 0, 0.5f);
        }
        else
        {
            value = Mathf.Clamp(value - Time.deltaTime, 0, 0.5f);
        }
        top.fillAmount = value;
        down.fillAmount = value;
        right.fillAmount = value;
        left.fillAmount = value;

        // The exact comparison works because Clamp returns exactly 0.5 at the bound. This block
        // repeats every frame while the transition stays closed, and nothing here clears
        // hasFinished.
        if (isActive && value == 0.5f)
        {
            Singleton<Toolbox>.Instance.Get<AudioManager>().Stop("LevelWinMusic");
            Singleton<Toolbox>.Instance.Get<AudioManager>().Unload("LevelWinMusic");
            Singleton<Toolbox>.Instance.Get<AudioManager>().Stop("LevelWinSound");
            Singleton<Toolbox>.Instance.Get<AudioManager>().Unload("LevelWinSound");

            hasFinished = true;
        }
    }
}

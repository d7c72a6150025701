/*
 * Plays the end-of-level recap as a timed sequence once screenAppear is disabled. Every half
 * second curEvent advances and reveals the next entry of objects: the first, then each medium gem
 * the LevelManager counts as collected, sliding it to a fixed spot, then further entries depending
 * on SpeedrunManager and thereIsNewRecord, and finally the last one, when the gem sounds loaded in
 * Awake are unloaded. A step with nothing to show sets timer to 1 so the next step fires on the
 * following frame.
 */
using UnityEngine;

public class WinUI : MonoBehaviour
{
    public GameObject canvasWin;
    public GameObject[] objects;
    public ScreenAppear screenAppear;
    public bool thereIsNewRecord;
    private LevelManager levelManager;

    /// <summary>
    /// Slide targets for the three medium gems, filled in Start; objects needs at least seven
    /// entries since indices up to 6 are used.
    /// </summary>
    Vector3[] mediumGemFinalPos = new Vector3[3];

    private void Awake() {
        screenAppear = canvasWin.GetComponentInChildren<ScreenAppear>();
        levelManager = FindObjectOfType<LevelManager>();
        Toolbox.Instance.Get<AudioManager>().Load("gems1","LevelsSounds/RecapEndLevel/RecapGems1");
        Toolbox.Instance.Get<AudioManager>().Load("gems2","LevelsSounds/RecapEndLevel/RecapGems2");
        Toolbox.Instance.Get<AudioManager>().Load("gems3","LevelsSounds/RecapEndLevel/RecapGems3");
        Toolbox.Instance.Get<AudioManager>().Load("gems4","LevelsSounds/RecapEndLevel/RecapGems4");
    }

    private float timer;
    private int curEvent;
    private Vector3 mediumGemBasePos;

    void Start() {
        // Starting at 0.5 with a rate of 2 per second, the first reveal comes after a quarter
        // second.
        timer = 0.5f;
        curEvent = -1;

        for (int i = 0; i < objects.Length; i++)
        {
            objects[i].SetActive(false);
        }
        canvasWin.SetActive(false);

        // x values -1, 1 and 3 at height 1.5; each gem keeps its own z.
        mediumGemFinalPos[0] = new Vector3(-1f, 1.5f, objects[1].transform.position.z);
        mediumGemFinalPos[1] = new Vector3(1f, 1.5f, objects[2].transform.position.z);
        mediumGemFinalPos[2] = new Vector3(3f, 1.5f, objects[3].transform.position.z);
    }

    void Update()
    {
        if (!screenAppear.enabled)
        {
            // timer goes from 0 to 1 in half a second and is clamped, so it doubles as the slide
            // fraction.
            timer = Mathf.Clamp01(timer + Time.deltaTime * 2);
            // While a gem step is current, its object slides from where it was shown to its slot,
            // indexed curEvent - 1.
            if(1 <= curEvent && curEvent <= 3)
            {
                objects[curEvent].transform.position = Vector3.Lerp(mediumGemBasePos, mediumGemFinalPos[curEvent - 1], timer);
            }

            if (timer >= 1)
            {
                timer = 0;
                // Pre-increment: the first tick takes curEvent from -1 to 0.
                switch (++curEvent)
                {
                    case 0:
                        objects[0].SetActive(true);
                        break;
                    case 1:
                        // mediumGemCount is read per gem; only a value of exactly 1 shows that
                        // gem.
                        if (levelManager.mediumGemCount[0] == 1)
                        {
                            mediumGemBasePos = objects[1].transform.position;
                            objects[1].SetActive(true);
                            Toolbox.Instance.Get<AudioManager>().Play("gems1", gameObject, "InGame/MainSFX");
                        }
                        else
                            timer = 1;
                        break;
                    case 2:
                        if (levelManager.mediumGemCount[1] == 1)
                        {
                            mediumGemBasePos = objects[2].transform.position;
                            objects[2].SetActive(true);
                            Toolbox.Instance.Get<AudioManager>().Play("gems2", gameObject, "InGame/MainSFX");
                        }
                        else
                            timer = 1;
                        break;
                    case 3:
                        if (levelManager.mediumGemCount[2] == 1)
                        {
                            mediumGemBasePos = objects[3].transform.position;
                            objects[3].SetActive(true);
                            Toolbox.Instance.Get<AudioManager>().Play("gems3", gameObject, "InGame/MainSFX");
                        }
                        else
                            timer = 1;
                        break;
                    case 4:
                        // The gem summary is skipped when a SpeedrunManager exists; gems4 plays
                        // only when all three medium gems count 1.
                        if (!FindObjectOfType<SpeedrunManager>())
                        {
                            objects[4].SetActive(true);
                            if(levelManager.mediumGemCount[0] == 1 && levelManager.mediumGemCount[1] == 1 && levelManager.mediumGemCount[2] == 1)
                                Toolbox.Instance.Get<AudioManager>().Play("gems4", gameObject, "InGame/MainSFX");
                        }
                        else timer = 1;
                        break;
                    case 5:
                        if (thereIsNewRecord && !FindObjectOfType<SpeedrunManager>())
                            objects[5].SetActive(true);
                        else timer = 1;
                        break;
                    case 6:
                        objects[6].SetActive(true);
                        Toolbox.Instance.Get<AudioManager>().Unload("gems1");
                        Toolbox.Instance.Get<AudioManager>().Unload("gems2");
                        Toolbox.Instance.Get<AudioManager>().Unload("gems3");
                        Toolbox.Instance.Get<AudioManager>().Unload("gems4");
                        break;
                    // Past 6 every tick lands here, so the sequence ends.
                    default:
                        break;
                }
            }
        }
    }
}

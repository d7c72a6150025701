/*
 * Animates collectible gems and handles pickup by the player. Small and medium gems spin and bob,
 * while a big gem spins its central crystal and three whirling crystals at random speeds and bobs
 * each one separately. On contact, small and medium gems play a sound, leave a short-lived flare
 * and report to the UI or LevelManager. A big gem ends the level, unless a hundred-percent
 * speedrun still has a medium gem left uncollected. Medium gem ids come from Collectibles.
 */
using UnityEngine;

public class Gem : MonoBehaviour
{
    public enum Type { SMALL, MEDIUM, BIG}

    public bool isDecorative = false;

    public Type type;
    /// <summary>
    /// Spin rate in degrees per second; for a big gem it also sets the random speed range of the
    /// whirling crystals.
    /// </summary>
    public float speed;

    public bool spawnFlare = false;
    public GameObject flare;

    public GameObject visual;
    /// <summary>
    /// Set by Collectibles for non-decorative medium gems and passed to LevelManager.FindMediumGem
    /// on pickup.
    /// </summary>
    public int id;

    /// <summary>
    /// Recorded in Awake but not read by the bobbing, which moves the visual relative to where it
    /// is.
    /// </summary>
    public float baseY;
    /// <summary>
    /// Phase of the bobbing wave, randomised so gems do not move in sync.
    /// </summary>
    private float varY;

    public LevelManager levelManager;
    public GameObject fireworks = null;

    //Spécifique aux Big Gem
    public GameObject centralCrystal;
    /// <summary>
    /// Entry 0 is the central crystal and entries 1 to 3 are the whirling crystals, each with its
    /// own base offset and phase.
    /// </summary>
    private float[] basesY = new float[4];
    private float[] varsY = new float[4];

    public GameObject[] whirlingCrystal;
    private float[] speeds = new float[3];

    void Awake()
    {
        Singleton<Toolbox>.Instance.Get<AudioManager>().Load("LittleGemSound", "LevelsSounds/Interactiv/LittleGem");
        Singleton<Toolbox>.Instance.Get<AudioManager>().Load("MediumGemSound", "LevelsSounds/Interactiv/MediumGem");

        if (type != Type.BIG)
        {
            baseY = transform.position.y;
            varY = Random.Range(0f, 360f);
            // Starts each small or medium gem at a random yaw.
            transform.Rotate(Vector3.up * Random.Range(0f, 1000f));
        }

        levelManager = FindObjectOfType<LevelManager>();
    }

    // Start is called before the first frame update
    void Start()
    {
        if(type == Type.BIG) //Big gem updates
        {
            // The local heights are read in Start and then used as distances along visual.up when
            // placing crystals each frame.
            basesY[0] = centralCrystal.transform.localPosition.y;
            basesY[1] = whirlingCrystal[0].transform.localPosition.y;
            basesY[2] = whirlingCrystal[1].transform.localPosition.y;
            basesY[3] = whirlingCrystal[2].transform.localPosition.y;

            for (int _i = 0; _i < varsY.Length; _i++)
            {
                varsY[_i] = Random.Range(0f, 360f);
            }

            for (int _i = 0; _i < speeds.Length; _i++)
            {
                // Each whirling crystal spins between speed/1.5 and speed*1.5 with a random
                // direction; speed 90 gives 60 to 135 degrees per second.
                speeds[_i] = Random.Range(speed / 1.5f, speed * 1.5f);
                if(Random.Range(0,2) == 1)
                {
                    speeds[_i] *= -1;
                }
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(type != Type.BIG)
        {
            transform.Rotate(Vector3.up * speed * Time.deltaTime);

            // The phase grows 2 radians per second, so one bob takes about 3.14 seconds.
            varY += 2 * Time.deltaTime;

            // Moving at cos(phase)/4 per second gives a displacement of sin(phase)/8, so the
            // visual rises and falls 0.125 units around its start.
            visual.transform.Translate(Vector3.up * Mathf.Cos(varY) / 4 * Time.deltaTime);
        }
        else//Big gem update
        {
            //Central
            centralCrystal.transform.Rotate(Vector3.up * speed / 2 * Time.deltaTime);

            //Whirling
            whirlingCrystal[0].transform.Rotate(Vector3.up * speeds[0] * Time.deltaTime);
            whirlingCrystal[1].transform.Rotate(Vector3.up * speeds[1] * Time.deltaTime);
            whirlingCrystal[2].transform.Rotate(Vector3.up * speeds[2] * Time.deltaTime);

            //Oscillations
            varsY[0] += 1.5f * Time.deltaTime;
            varsY[1] += 2 * Time.deltaTime;
            varsY[2] += 2 * Time.deltaTime;
            varsY[3] += 2 * Time.deltaTime;

            // Unlike small gems, big crystals are set to an absolute position each frame: base
            // offset plus cos(phase)/8 along visual.up.
            centralCrystal.transform.position = visual.transform.position + visual.transform.up * (basesY[0] + Mathf.Cos(varsY[0]) / 8);
            whirlingCrystal[0].transform.position = visual.transform.position + visual.transform.up * (basesY[1] + Mathf.Cos(varsY[1]) / 8);
            whirlingCrystal[1].transform.position = visual.transform.position + visual.transform.up * (basesY[2] + Mathf.Cos(varsY[2]) / 8);
            whirlingCrystal[2].transform.position = visual.transform.position + visual.transform.up * (basesY[3] + Mathf.Cos(varsY[3]) / 8);
        }
    }

    /// <summary>
    /// True as soon as any of the first three entries of LevelManager.mediumGemCount is zero, so
    /// the array must hold at least three.
    /// </summary>
    bool IsThereMediumGem()
    {
        for (int _i = 0; _i < 3; _i++)
        {
            if (FindObjectOfType<LevelManager>().mediumGemCount[_i] == 0)
            {
                return true;
            }
        }

        return false;
    }

    void OnTriggerEnter(Collider collider)
    {
        if (collider.GetComponent<PlayerControler>())
        {
            // Setting the flag here means both flare branches below always run on pickup.
            spawnFlare = true;
            // Unity destroys the object only at the end of the frame, so the rest of this method
            // still runs with the gem present.
            Destroy(gameObject);

            switch(type)
            {
                case Type.SMALL:
                    Singleton<Toolbox>.Instance.Get<AudioManager>().Play("LittleGemSound", gameObject, "InGame/MainSFX", false, true, false);

                    if (spawnFlare)
                    {
                        // The flare is spawned at the gem, then unparented so it survives the
                        // gem's removal. It is lifted about 0.67 units and removed after 2
                        // seconds.
                        GameObject _flare = Instantiate(flare, transform);
                        _flare.transform.parent = null;
                        _flare.transform.position += Vector3.up / 1.5f;
                        Destroy(_flare, 2);
                    }

                    FindObjectOfType<UI3D>().SpawnLittleGem();
                    break;

                case Type.MEDIUM:
                    Singleton<Toolbox>.Instance.Get<AudioManager>().Play("MediumGemSound", gameObject, "InGame/MainSFX", false, true, false);
                    
                    if (spawnFlare)
                    {
                        GameObject _flare = Instantiate(flare, transform);
                        _flare.transform.parent = null;
                        _flare.transform.position += Vector3.up / 1.5f;
                        Destroy(_flare, 2);
                    }

                    levelManager.FindMediumGem(id);
                    break;

                case Type.BIG:
                    // In a hundred-percent speedrun the big gem kills the player while a medium
                    // gem is still uncollected, and return skips the win.
                    if (FindObjectOfType<SpeedrunManager>()){
                        if (FindObjectOfType<SpeedrunManager>().type == SpeedrunManager.Type.HUNDRED_PERCENT && IsThereMediumGem())
                        {
                            //Mort du joueur
                            FindObjectOfType<PlayerControler>().Die("PlayerNormalDeath");
                            return;
                        }
                    }

                    //Win
                    if (levelManager != null)
                    {
                        // Fireworks come from Collectibles. They are moved to this gem before
                        // activation so they play where it was collected.
                        if(fireworks != null)
                        {
                            fireworks.SetActive(true);
                            fireworks.transform.position = transform.position;
                        }
                        
                        levelManager.LevelWinned();
                    }

                    if(gameObject != null)
                    {
                        Destroy(gameObject);
                    }

                    break;
            }
        }
    }
}

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Runs one level: the record timer, small and medium gems, the restart and win flows, and the fade
/// out to the next scene.
/// </summary>
public class LevelManager : MonoBehaviour
{
    /* =============================== VARIABLES ==============================================*/
    public int littleGemCount;                  // variable containing the amout of small gems
    /// <summary>
    /// One entry per medium gem id, 1 once taken. After Start it is the same array object as the
    /// save's gems for this level, so FindMediumGem also writes into currentSaveData.
    /// </summary>
    public int[] mediumGemCount = new int[3];   // variable containing the id of medium gems
    /// <summary>
    /// Counts every frame until BeginTransition is called, then stays frozen for the win screen and
    /// the save.
    /// </summary>
    public float timerRecord;                   // variable containing the time of the players inside the level
    public GameObject collectibles;             // gameobject containing all medium gems inside the level
    public Material HologramObjectMat;          // prefab of the material of the hologram
    public string MusicPath = "LevelsMusic/odyssey"; // music of the level

    public bool IsLastLevel;                    //check if it's the last level of the game or not

    InGameUI inGameUI;                          // Reference to the in game ui

    //Transition
    Transition transition;                      // reference to the transition script

    //Audio
    AudioManager audioManager;                  // reference to the audio manager toolbox

    //SaveManager
    SaveManager saveManager;                    // reference to the save manager toolbox

    //PlayerControler
    PlayerControler playerControler;            // reference to the player controler

    //Level camera manager
    LevelCameraManager levelEntrance;           // reference to the level camera manager

    /* =============================== PUBLIC VARIABLES =============================================*/

    public bool isTransitionGoing;              // variable to check if screen is black when going back to the level choice menu when the level is finished
    public bool isLevelWinned;                  // is the level finished

    /* =============================== PRIVATE VARIABLES ==============================================*/

    float timerRestart;                         // the time of the restart state
    /// <summary>
    /// Counts up to 1.5 s after BeginTransition before the fade starts.
    /// </summary>
    float timerLevelWinned;                     // the time of the black screen before going to the level transition screen

    void Awake()
    {
        inGameUI = FindObjectOfType<InGameUI>();
        transition = inGameUI.GetComponentInChildren<Transition>();
        playerControler = FindObjectOfType<PlayerControler>();

        audioManager = Toolbox.Instance.Get<AudioManager>();
        saveManager = Toolbox.Instance.Get<SaveManager>();
        levelEntrance = Toolbox.Instance.Get<LevelCameraManager>();

        Toolbox.Instance.Get<AudioManager>().Stop("LevelChoiceMenuMusic");
        Toolbox.Instance.Get<AudioManager>().Unload("LevelChoiceMenuMusic");
        Toolbox.Instance.Get<AudioManager>().Load("PuzzleComplete", "LevelsSounds/PuzzleComplete");
        Toolbox.Instance.Get<AudioManager>().Load("LevelWinSound", "LevelsSounds/win sound");
        Toolbox.Instance.Get<AudioManager>().Load("LevelWinMusic", "LevelsSounds/winMusic(vicious)");
        Toolbox.Instance.Get<AudioManager>().Load("LevelMainMusic", MusicPath);
        Toolbox.Instance.Get<AudioManager>().Play("LevelMainMusic", Camera.main.gameObject, "Musics", loop: true, positional: false);
        Toolbox.Instance.Get<SaveManager>().IsWorldChoiceMenu = false;
        Toolbox.Instance.Get<AudioManager>().StopAll("LevelMainMusic"); //Stop the level music before even loading the scene due to it being delayed to perfectly join the level
    }

    // Start is called before the first frame update
    void Start()
    {
        // Rereads the slot file so the gem state placed below matches what is on disk.
        saveManager.LoadSave(saveManager.currentSave);

        PlacePreviouslyTakenGem();

        // With no entrance camera move, the transition starts at 0.5 instead of its default.
        if (levelEntrance.noCameraMovement)
        {
            transition.value = 0.5f;
        }
    }

    // Update is called once per frame
    void Update()
    {
        Inputs();

        // && binds tighter than ||, so this reads as (faded out, no win transition) or (player
        // dead).
        if (transition.isActive && transition.hasFinished && !isTransitionGoing || playerControler.isDead)
        {
            // When dead, waits 2 s before fading. RestartLevel presets 2, so a manual restart
            // reloads as soon as the fade ends.
            timerRestart += Time.deltaTime;
            if (timerRestart > 2)
            {
                transition.isActive = true;
                if (transition.hasFinished)
                {
                    Toolbox.Instance.Get<AudioManager>().StopAll("LevelMainMusic");
                    // Reloading the active scene resets every level object, including both timers
                    // and the gem counts.
                    SceneManager.LoadScene(SceneManager.GetActiveScene().name);
                }
            }
        }

        if(isTransitionGoing)
        {
            if(timerLevelWinned >= 1.5f)
            {
                transition.isActive = true;
                if (transition.hasFinished)
                {
                    Toolbox.Instance.Get<AudioManager>().StopAll();
                    // The first clear of the last level goes to the outro. The flag is set on the
                    // in-memory save only.
                    if(IsLastLevel && !saveManager.currentSaveData.isSpeedRunUnlocked)
                    {
                        saveManager.currentSaveData.isSpeedRunUnlocked = true;
                        SceneManager.LoadScene("Outro");
                    }
                    else
                    {
                        SceneManager.LoadScene("LevelChoiceMenu");
                    }
                }
            }
            else
            {
                timerLevelWinned += Time.deltaTime;
            }
        }
        else
        {
            timerRecord += Time.deltaTime;
        }
    }

    /// <summary>
    /// Skipped in speedrun mode, so runs ignore saved gems. Gems taken earlier get the hologram
    /// material and show in the 3D UI.
    /// </summary>
    void PlacePreviouslyTakenGem()
    {
        if (!FindObjectOfType<SpeedrunManager>())
        {
            mediumGemCount = saveManager.GetGemState();
            // mediumGemCount must be at least as long as mediumGems; saves hold 3.
            for (int i = 0; i < collectibles.GetComponent<Collectibles>().mediumGems.Length; i++)
            {
                if (mediumGemCount[i] == 1)
                {
                    GameObject gemVFX = collectibles.GetComponent<Collectibles>().mediumGems[i].gameObject.transform.GetChild(0).gameObject;
                    // One hologram material per slot keeps the renderer's slot count unchanged.
                    Material[] orbMat = new Material[gemVFX.GetComponent<Renderer>().sharedMaterials.Length];
                    for (int j = 0; j < gemVFX.GetComponent<Renderer>().sharedMaterials.Length; j++)
                    {
                        orbMat[j] = HologramObjectMat;
                    }
                    collectibles.GetComponent<Collectibles>().mediumGems[i].gameObject.GetComponentInChildren<Renderer>().sharedMaterials = orbMat;
                    FindObjectOfType<UI3D>().SpawnMediumGem(i);
                }
            }
        }
    }

    /// <summary>
    /// R always restarts. F5 saves, F4 reloads and F3 resets the slot, but only when the current
    /// slot is not 0.
    /// </summary>
    void Inputs()
    {
        if(Input.GetKeyDown(KeyCode.R))
        {
            RestartLevel();
        }

        if (Toolbox.Instance.Get<SaveManager>().currentSave != 0)
        {
            if (Input.GetKeyDown(KeyCode.F5))
            {
                // SaveProgress also marks the level finished and adds the whole timer to
                // totalTime.
                saveManager.SaveProgress(mediumGemCount[0], mediumGemCount[1], mediumGemCount[2]);
            }

            if( Input.GetKeyDown(KeyCode.F4))
            {
                saveManager.LoadSave(saveManager.currentSave);
            }

            if(Input.GetKeyDown(KeyCode.F3))
            {
                // Overwrites the current slot with a fresh save, losing its progress.
                saveManager.CreateSave(Toolbox.Instance.Get<SaveManager>().currentSave, "doragonne");
            }
        }
    }

    public void RestartLevel()
    {
        if (transition.DEBUG_noTransition)
        {
            Toolbox.Instance.Get<AudioManager>().StopAll("LevelMainMusic");
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }
        else
        {
            transition.isActive = true;
            timerRestart = 2;
        }
    }

    public void AddLittleGem(int value)
    {
        littleGemCount += value;
    }
    /// <summary>
    /// id must be 0 to 2, or the array index throws.
    /// </summary>
    public void FindMediumGem(int id)
    {
        mediumGemCount[id] = 1;
        FindObjectOfType<UI3D>().SpawnMediumGem(id);
    }

    public void LevelWinned()
    {
        isLevelWinned = true;
        // The level is left won, so the next one plays its entrance even after a death here.
        levelEntrance.noCameraMovement = false;
        playerControler.Celebrate();
        FindObjectOfType<CameraKit>().ChangeAnimatorState((int)CameraKit.AnimatorState.CLOSE_UP);
        Toolbox.Instance.Get<AudioManager>().StopAll();
        Toolbox.Instance.Get<AudioManager>().Play("LevelWinMusic", Camera.main.gameObject, "Musics", loop: true, positional: false);
        Toolbox.Instance.Get<AudioManager>().Play("LevelWinSound", Camera.main.gameObject, "InGame/MainSFX", loop: false, positional: false);
        FindObjectOfType<WinUI>().canvasWin.SetActive(true);
        FindObjectOfType<WinUI>().screenAppear.enabled = true;

        // Compared against the file before SaveProgress below lowers it. A never-finished level
        // holds int.MaxValue, so its first clear is always a new record.
        if (saveManager.GetSave(saveManager.currentSave).worlds[saveManager.currentWorldId].levels[saveManager.currentLevelId].timerRecord > timerRecord)
        {
            FindObjectOfType<WinUI>().thereIsNewRecord = true;
        }

        // Example: 3725.4 s gives hours "01", minutes "02", seconds "05", shown as 01:02:05.
        string seconds = Mathf.Floor(timerRecord % 60f).ToString("00");
        string minutes = Mathf.Floor((timerRecord / 60f) % 60f).ToString("00");
        string hours = Mathf.Floor((timerRecord / 60f) / 60f).ToString("00");

        // Hours are shown only from one hour up.
        if (timerRecord >= 3600f)
        {
            Text timerTxt = FindObjectOfType<WinUI>().objects[4].GetComponentInChildren<Text>();
            // Appends to the label's existing text.
            timerTxt.text = timerTxt.text + hours + ":";
        }

        Text timerTxtFinal = FindObjectOfType<WinUI>().objects[4].GetComponentInChildren<Text>();
        timerTxtFinal.text = timerTxtFinal.text + minutes + ":" + seconds;

        // Each call rereads the file, so UnlockNextLevel sees what SaveProgress wrote.
        saveManager.SaveProgress(mediumGemCount[0], mediumGemCount[1], mediumGemCount[2]);

        if(!IsLastLevel)
        {
            saveManager.UnlockNextLevel();
        }

    }

    /// <summary>
    /// Freezes timerRecord and starts the 1.5 s wait before the fade.
    /// </summary>
    public void BeginTransition()
    {
        isTransitionGoing = true;
    }
}

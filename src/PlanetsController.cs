/*
 * Lays the levels of one world out on a ring around this object and lets the player turn the ring
 * to choose one. Awake loads the menu sounds, starts the music, builds the ring through
 * CreatePlanets and, unless the save says the world choice menu is active, aims at the stored
 * level. Each frame, while isControllerEnabled is set and no camera blend runs, UpdateMidButton
 * highlights the level that has reached the front slot and fills the hologram texts.
 * ChangeButtonsPositions then reads input, calls Navigation to move the target angle and eases the
 * ring toward it. Confirming loads the level's scene, and B hands control back to world selection.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Cinemachine;

public class PlanetsController : MonoBehaviour
{
    /// <summary>
    /// Number of ring slots, taken from LevelsPrefabs in Awake; every per-level array is sized from
    /// it.
    /// </summary>
    int nbLevel;
    public int worldId;
    public int nbGemsToUnlock = 10;
    public Material matLockedLevels;
    public GameObject WorldSelectionCam;
    public GameObject defaultLevelPrefab;
    public GameObject HologramScreen;
    public GameObject Arrows;
    public GameObject screenTexts;
    public GameObject[] LevelsPrefabs;
   
    /// <summary>
    /// Index of the level the ring is turning toward; Navigation wraps it, so it stays within 0 to
    /// nbLevel - 1.
    /// </summary>
    public int currentMidButtonIndex;

    /// <summary>
    /// Front-slot position used to detect arrival; CreatePlanets writes the same point into every
    /// entry.
    /// </summary>
    Vector3[] buttonPos;
    GameObject[] Levels;

    /// <summary>
    /// Target yaw in degrees that the ring is eased toward each frame.
    /// </summary>
    float rotatePos = 0;
    /// <summary>
    /// Ring radius in world units.
    /// </summary>
    float offSet;
    /// <summary>
    /// Seconds left before another left or right step is accepted; 0 means input is allowed.
    /// </summary>
    float inputTimer;

    /// <summary>
    /// Angle between neighbouring levels, e.g. 5 levels give 72 degrees.
    /// </summary>
    float distance;
    float levelRotationSpeed;

    public bool isControllerEnabled;

    private void Awake()
    {

        Toolbox.Instance.Get<AudioManager>().Load("navButttonSound", "Menus/UI/navButton");
        Toolbox.Instance.Get<AudioManager>().Load("selectButtton2Sound", "Menus/UI/selectButton2");
        Toolbox.Instance.Get<AudioManager>().Load("disabledButton", "Menus/UI/disabledButton");
        Toolbox.Instance.Get<AudioManager>().Load("LevelChoiceMenuMusic", "Menus/man-down");
        Toolbox.Instance.Get<AudioManager>().Play("LevelChoiceMenuMusic", gameObject, "Musics", true);

        nbLevel = LevelsPrefabs.Length;
        Levels = new GameObject[nbLevel];
        currentMidButtonIndex = 0;
        inputTimer = 0.3f;
        levelRotationSpeed = 20;
        buttonPos = new Vector3[nbLevel];
        offSet = 15;
        distance = 360f / nbLevel;


        CreatePlanets();

        // Coming back from a level restores its index, so the ring opens on it instead of level 0.
        if (!Toolbox.Instance.Get<SaveManager>().IsWorldChoiceMenu)
        {
            currentMidButtonIndex = (Toolbox.Instance.Get<SaveManager>().currentLevelId);
        }

        // Rotating the root by distance * index brings that level to the angle-zero slot; e.g. 4
        // levels and index 2 give a target of 180 degrees.
        transform.rotation = Quaternion.Euler(0, rotatePos, 0);
        rotatePos = transform.eulerAngles.y + distance * currentMidButtonIndex;
    }

    void Update()
    {
       

        
        // Input and highlighting wait until the Cinemachine blend into this world's camera has
        // finished.
        if(isControllerEnabled&& Camera.main.GetComponent<CinemachineBrain>().ActiveBlend == null)
        {
            inputTimer -= Time.deltaTime;
            if(inputTimer <= 0)
            {
                inputTimer = 0;
            }
            UpdateMidButton();

            ChangeButtonsPositions();
        }

        
    }

    /// <summary>
    /// Takes "right" or "left", from the stick handler; any other string does nothing.
    /// </summary>
    public void Navigation(string direction)
    {
        //Navigation
        if(direction == "right")
        {
            // The 0.3 s delay keeps a held stick from skipping several levels per press.
            if (inputTimer <= 0)
            {
                Toolbox.Instance.Get<AudioManager>().Play("navButttonSound", Camera.main.gameObject, "Interface", false, true);
                inputTimer = 0.3f;
                // Snapping to the old target and reading eulerAngles.y back keeps the base angle
                // within one turn before the step is added, so rotatePos does not grow without
                // bound.
                transform.rotation = Quaternion.Euler(0, rotatePos, 0);
                rotatePos = transform.eulerAngles.y + (distance * 1f);
                if(HologramScreen.activeSelf)
                {
                    HologramScreen.GetComponent<ScreenDisappear>().CloseMenuTab(false);
                }
                
                // Stepping right past the last level wraps to the first.
                if (currentMidButtonIndex < Levels.Length - 1)
                {
                    currentMidButtonIndex++;
                }
                else
                {
                    currentMidButtonIndex = 0;
                }

                //arrows
                Arrows.transform.GetChild(0).GetComponent<Image>().color = new Color(Arrows.transform.GetChild(0).GetComponent<Image>().color.r, Arrows.transform.GetChild(0).GetComponent<Image>().color.g, Arrows.transform.GetChild(0).GetComponent<Image>().color.b, 1f);
            }


        }
        else if (direction == "left")
        {
            
            if (inputTimer <= 0)
            {
                Toolbox.Instance.Get<AudioManager>().Play("navButttonSound", Camera.main.gameObject, "Interface", false, true);
                inputTimer = 0.3f;
                transform.rotation = Quaternion.Euler(0, rotatePos, 0);
                rotatePos = transform.eulerAngles.y + (distance * -1f);
                if (HologramScreen.activeSelf)
                {
                    HologramScreen.GetComponent<ScreenDisappear>().CloseMenuTab(false);
                }
                // Stepping left from the first level wraps to the last.
                if (currentMidButtonIndex > 0)
                {
                    currentMidButtonIndex--;
                }
                else
                {
                    currentMidButtonIndex = Levels.Length - 1;
                }
                Arrows.transform.GetChild(1).GetComponent<Image>().color = new Color(Arrows.transform.GetChild(1).GetComponent<Image>().color.r, Arrows.transform.GetChild(1).GetComponent<Image>().color.g, Arrows.transform.GetChild(1).GetComponent<Image>().color.b, 1f);
            }

        }
    }

    /// <summary>
    /// The branches are exclusive, so while the stick is held, confirm and back presses in the same
    /// frame are ignored.
    /// </summary>
    void ChangeButtonsPositions()
    {
        //Navigation
        if (Input.GetAxisRaw("Horizontal") > 0f)
        {
            Navigation("right");
        }
        else if (Input.GetAxisRaw("Horizontal") < 0f)
        {
            Navigation("left");
        }
        //Level lauching
        else if (Input.GetButtonDown("ButtonA") || Input.GetButtonDown("Submit"))
        {
           // Locked levels only play the disabled sound.
           if(!Toolbox.Instance.Get<SaveManager>().GetLevelData(worldId, currentMidButtonIndex).isLocked)
            {
               // Converts the per-world index into a global one by adding the level counts of all
               // earlier worlds.
               int id = 0;
               for(int i = 0; i < worldId; i++)
                {
                    id += Toolbox.Instance.Get<SaveManager>().currentSaveData.worlds[i].levels.Length;
                }
               // Example: worlds of 5 and 4 levels, worldId 1 and index 2 give 5 + 2 = 7, so build
               // scene 8 is loaded.
               int actualLevelId = id + currentMidButtonIndex;
                Toolbox.Instance.Get<AudioManager>().Play("selectButtton2Sound", Camera.main.gameObject, "Interface", false, true);
                SceneManager.LoadScene(actualLevelId + 1);

            }
            else
            {
                Toolbox.Instance.Get<AudioManager>().Play("disabledButton", Camera.main.gameObject, "Interface", false, true);

            }
        }

        //Exitting to world choice
        else if(Input.GetButtonDown("ButtonB"))
        {
            // Disabling the controller stops this object's Update work, and the reactivated
            // WorldSelectionCam takes over the menu.
            isControllerEnabled = false;
            inputTimer = 0.3f;
            WorldSelectionCam.SetActive(true);
            Arrows.SetActive(false);

        }

        //arrows tri
        else
        {
            Arrows.transform.GetChild(0).GetComponent<Image>().color = new Color(Arrows.transform.GetChild(0).GetComponent<Image>().color.r, Arrows.transform.GetChild(0).GetComponent<Image>().color.g, Arrows.transform.GetChild(0).GetComponent<Image>().color.b, .5f);
            Arrows.transform.GetChild(1).GetComponent<Image>().color = new Color(Arrows.transform.GetChild(1).GetComponent<Image>().color.r, Arrows.transform.GetChild(1).GetComponent<Image>().color.g, Arrows.transform.GetChild(1).GetComponent<Image>().color.b, .5f);
        }
        // Eases toward the target by a factor of deltaTime * 10 each frame, so the turn slows as
        // it closes in.
        transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(0, rotatePos, 0), Time.deltaTime * 10f); 
    }

    /// <summary>
    /// Only acts once the chosen level sits within 0.2 units of the front slot on both x and z, so
    /// nothing is shown or saved while the ring is still turning.
    /// </summary>
    void UpdateMidButton()
    {
        if (Levels[currentMidButtonIndex].transform.position.x < buttonPos[currentMidButtonIndex].x + 0.2f && Levels[currentMidButtonIndex].transform.position.x > buttonPos[currentMidButtonIndex].x - 0.2f &&
            Levels[currentMidButtonIndex].transform.position.z < buttonPos[currentMidButtonIndex].z + 0.2f && Levels[currentMidButtonIndex].transform.position.z > buttonPos[currentMidButtonIndex].z - 0.2f)
        {

            // Records the level in the save, which Awake reads back when the menu is reopened from
            // a level.
            Toolbox.Instance.Get<SaveManager>().SetLevelId(worldId, currentMidButtonIndex);
            // Assumes the ring's children are the planets in creation order, so child i is
            // Levels[i]; the chosen one grows toward scale 3 and spins.
            transform.GetChild(currentMidButtonIndex).localScale = Vector3.Lerp(transform.GetChild(currentMidButtonIndex).localScale, new Vector3(3f, 3f, 3f), .1f);
            transform.GetChild(currentMidButtonIndex).Rotate(0, Time.deltaTime * levelRotationSpeed, 0, Space.Self);
            HologramScreen.SetActive(true);
            Arrows.SetActive(true);

            UpdateTexts(screenTexts);
            for (int i = 0; i < Levels.Length; i++)
            {
                if (i != currentMidButtonIndex)
                {
                    // Each other level shrinks toward 1.5 by 10 % of the gap per frame.
                    transform.GetChild(i).localScale = Vector3.Lerp(transform.GetChild(i).localScale, new Vector3(1.5f, 1.5f, 1.5f), .1f);
                }
            }
            
        }
    }

    /// <summary>
    /// Fills the hologram text children: 0 title, 1 gem label with one icon child per gem, 2 record
    /// time, 3 a marker shown only when every gem is collected.
    /// </summary>
    void UpdateTexts(GameObject go)
    {
        
            // A locked level shows only "Locked"; children 1 to 3 are hidden.
            if (Toolbox.Instance.Get<SaveManager>().GetLevelData(worldId, currentMidButtonIndex).isLocked)
            {
                go.transform.GetChild(0).gameObject.GetComponentInChildren<Text>().text = ("Locked");
                go.transform.GetChild(1).gameObject.SetActive(false);
                go.transform.GetChild(2).gameObject.SetActive(false);
                go.transform.GetChild(3).gameObject.SetActive(false);
            }
            else
            {
                if (!Toolbox.Instance.Get<SaveManager>().GetLevelData(worldId, currentMidButtonIndex).isFinished)
                {
                    go.transform.GetChild(1).gameObject.SetActive(true);
                    go.transform.GetChild(2).gameObject.SetActive(true);
                    go.transform.GetChild(0).GetComponent<Text>().text = ((currentMidButtonIndex + 1) + " - " + Levels[currentMidButtonIndex].GetComponent<LevelData>().lvlName);
                    go.transform.GetChild(1).GetComponent<Text>().text = ("Unexplored");

                    // An unexplored level hides every gem icon.
                    for (int i = 0; i < Toolbox.Instance.Get<SaveManager>().GetLevelData(worldId, currentMidButtonIndex).gems.Length; i++)
                    {
                        go.transform.GetChild(1).GetChild(i).gameObject.SetActive(false);
                    }
                    go.transform.GetChild(2).GetComponent<Text>().text = ("Record : none");
                    go.transform.GetChild(3).gameObject.SetActive(false);
                }
                else
                {
                    go.transform.GetChild(1).gameObject.SetActive(true);
                    go.transform.GetChild(2).gameObject.SetActive(true);
                    go.transform.GetChild(0).GetComponent<Text>().text = ((currentMidButtonIndex + 1) + " - " + Levels[currentMidButtonIndex].GetComponent<LevelData>().lvlName);
                    int nbCollectibles = 0;
                    go.transform.GetChild(1).GetComponent<Text>().text = ("Gems collected :");
                    for (int i = 0; i < Toolbox.Instance.Get<SaveManager>().GetLevelData(worldId, currentMidButtonIndex).gems.Length; i++)
                    {

                        go.transform.GetChild(1).GetChild(i).gameObject.SetActive(true);
                        // A gem counts as collected when its saved value is above 0; missing gems
                        // keep half opacity.
                        if (Toolbox.Instance.Get<SaveManager>().GetLevelData(worldId, currentMidButtonIndex).gems[i] > 0)
                        {
                            go.transform.GetChild(1).GetChild(i).GetComponent<RawImage>().color = new Color(1, 1, 1, 1);
                            nbCollectibles += 1;
                        }
                        else
                        {
                            go.transform.GetChild(1).GetChild(i).GetComponent<RawImage>().color = new Color(1, 1, 1, .5f);
                        }
                    }

                    
                    float t = Toolbox.Instance.Get<SaveManager>().GetLevelData(worldId, currentMidButtonIndex).timerRecord;
                    // Splits seconds into h:m:s, e.g. 3725 s gives hours 01, minutes 02, seconds
                    // 05.
                    string seconds = Mathf.Floor(t % 60).ToString("00");
                    string minutes = Mathf.Floor((t / 60) % 60).ToString("00");
                    string hours = Mathf.Floor((t / 60) / 60).ToString("00");

                    go.transform.GetChild(2).GetComponent<Text>().text = ("Record : " + hours + ":" + minutes + ":" + seconds);
                    
                    // With a gem array of length 0 the test is 0 >= 0, so the marker is shown.
                    if (nbCollectibles >= Toolbox.Instance.Get<SaveManager>().GetLevelData(worldId, currentMidButtonIndex).gems.Length)
                    {
                        go.transform.GetChild(3).gameObject.SetActive(true);

                    }
                    else
                    {
                        go.transform.GetChild(3).gameObject.SetActive(false);

                    }
                    
                }
            }
        
    }



    /// <summary>
    /// Needs nbLevel, Levels, buttonPos, distance and offSet set first, which Awake does before
    /// calling it.
    /// </summary>
    public void CreatePlanets()
    {
        for (int i = 0; i < nbLevel; i++)
        {
            //instantiate
            if (LevelsPrefabs[i] != null)
            {
                Levels[i] = Instantiate(LevelsPrefabs[i], transform);
            }
            else
            {
                // An empty prefab slot is filled with the default, so the material lookup below
                // reads a real prefab.
                Levels[i] = Instantiate(defaultLevelPrefab, transform);
                LevelsPrefabs[i] = defaultLevelPrefab;
            }

            // Level i sits at angle distance * i on the ring; with offSet 15, level 0 lands 15
            // units behind the root on z, and with 4 levels level 1 lands 15 units along x.
            float x = -(Mathf.Cos(distance * i * Mathf.Deg2Rad)) * offSet;
            float z = Mathf.Sin(distance * i * Mathf.Deg2Rad) * offSet;
            Vector3 posDelta = new Vector3(z, 0, x);
            Levels[i].transform.position = posDelta + transform.position;

            //rotate
            x = -(Mathf.Cos(transform.eulerAngles.y * Mathf.Deg2Rad)) * offSet;
            z = Mathf.Sin(transform.eulerAngles.y * Mathf.Deg2Rad) * offSet;
            posDelta = new Vector3(z, 0, x);
            buttonPos[i] = posDelta + transform.position;
           
            // Locked levels have every material slot replaced by matLockedLevels.
            if(Toolbox.Instance.Get<SaveManager>().GetLevelData(worldId, i).isLocked)
            {
                if (Levels[i].GetComponent<Renderer>() != null)
                {
                    // The array length comes from the prefab's renderer, not from the instance.
                    Material[] sharedMatArray = new Material[LevelsPrefabs[i].GetComponent<Renderer>().sharedMaterials.Length];

                    for (int j = 0; j < LevelsPrefabs[i].GetComponent<Renderer>().sharedMaterials.Length; j++)
                    {
                        sharedMatArray[j] = matLockedLevels;

                    }

                    Levels[i].GetComponent<Renderer>().sharedMaterials = sharedMatArray;

                }

                // GetComponentsInChildren also returns the root renderer, so it is overwritten a
                // second time here.
                foreach (Renderer r in Levels[i].GetComponentsInChildren<Renderer>())
                {
                    Material[] sharedMatArray = new Material[r.gameObject.GetComponent<Renderer>().sharedMaterials.Length];

                    for (int j = 0; j < r.gameObject.GetComponent<Renderer>().sharedMaterials.Length; j++)
                    {
                        sharedMatArray[j] = matLockedLevels;

                    }

                    r.sharedMaterials = sharedMatArray;
                }
            }

        }
    }
    
}

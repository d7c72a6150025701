/*
 * Runs the world choice menu. A Cinemachine virtual camera on this object looks at the browsed
 * world, and left and right move between worlds without wrapping. While the hologram screen is
 * hidden, each frame recounts the browsed world's progress; while it is shown, the screen is
 * refilled from those counts. Input is read only after camera blends finish. Confirming an
 * unlocked world enables that world's PlanetsController and camera and deactivates this object.
 * The PlanetsController's B button brings back the object it holds as WorldSelectionCam.
 */
using UnityEngine;
using Cinemachine;
using UnityEngine.UI;

public class WorldSelectionController : MonoBehaviour
{

    public GameObject[] worldsObject;

    public GameObject HologramScreenWorld;
    public GameObject screenText;
    public GameObject Arrows;

    /// <summary>
    /// Index into worldsObject and into the save's world data; Navigation clamps it to the array.
    /// </summary>
    int currentWorldLookAt;
    float inputTimer;

    /// <summary>
    /// Progress counts for the browsed world, filled by CollectInformationsForText and shown by
    /// UpdateTexts.
    /// </summary>
    int nbLevelExplored;
    int nbGemsCollected;
    int nbGems;
    // Start is called before the first frame update
    void Start()
    {
        Toolbox.Instance.Get<AudioManager>().Load("navButttonSound", "Menus/UI/navButton");

        // Coming back from a level skips the menu and goes straight to the stored world.
        if (!Toolbox.Instance.Get<SaveManager>().IsWorldChoiceMenu)
        {
            SelectWorld(Toolbox.Instance.Get<SaveManager>().currentWorldId);
        }
    }

    // Update is called once per frame
    void Update()
    {
        GetComponent<CinemachineVirtualCamera>().LookAt = worldsObject[currentWorldLookAt].transform;

        inputTimer -= Time.deltaTime;
        if (inputTimer <= 0)
        {
            inputTimer = 0;
        }

        // Navigation closes the screen, so the counts are rebuilt for the new world before it
        // reopens.
        if (!HologramScreenWorld.activeSelf)
        {
            CollectInformationsForText();

        }
        else
        {
            UpdateTexts();
        }
            // Once no blend runs, every world camera is switched off so this object's camera is
            // the one in use.
            if (Camera.main.GetComponent<CinemachineBrain>().ActiveBlend == null)
        {
            for(int i = 0; i < worldsObject.Length; i++)
            {
               worldsObject[i].GetComponentInChildren<CinemachineVirtualCamera>(true).gameObject.SetActive(false);
            }
            HologramScreenWorld.SetActive(true);
            Arrows.SetActive(true);
            SelectionInput();
        }
    }

    public void Navigation(string direction)
    {

        if (direction == "right")
        {
            if (inputTimer <= 0)
            {
                inputTimer = 0.3f;
                // Movement stops at the ends instead of wrapping, and the sound plays only when
                // the index changes.
                if (currentWorldLookAt < worldsObject.Length - 1)
                {
                    if (HologramScreenWorld.activeSelf)
                    {
                        HologramScreenWorld.GetComponent<ScreenDisappear>().CloseMenuTab(false);
                    }
                    Toolbox.Instance.Get<AudioManager>().Play("navButttonSound", Camera.main.gameObject, "Interface", false, true);
                    currentWorldLookAt++;

                }
            }
            //arrows
            Arrows.transform.GetChild(0).GetComponent<Image>().color = new Color(Arrows.transform.GetChild(0).GetComponent<Image>().color.r, Arrows.transform.GetChild(0).GetComponent<Image>().color.g, Arrows.transform.GetChild(0).GetComponent<Image>().color.b, 1f);

        }
        else if(direction == "left")
        {
            if (inputTimer <= 0)
            {
                inputTimer = 0.3f;
                if (currentWorldLookAt > 0)
                {
                    if (HologramScreenWorld.activeSelf)
                    {
                        HologramScreenWorld.GetComponent<ScreenDisappear>().CloseMenuTab(false);
                    }
                    Toolbox.Instance.Get<AudioManager>().Play("navButttonSound", Camera.main.gameObject, "Interface", false, true);
                    currentWorldLookAt--;
                }
            }
            //arrows
            Arrows.transform.GetChild(1).GetComponent<Image>().color = new Color(Arrows.transform.GetChild(1).GetComponent<Image>().color.r, Arrows.transform.GetChild(1).GetComponent<Image>().color.g, Arrows.transform.GetChild(1).GetComponent<Image>().color.b, 1f);
        }
    }


    void SelectionInput()
    {
        if (Input.GetAxisRaw("Horizontal") > 0f)
        {
            Navigation("right");
        }
        else if (Input.GetAxisRaw("Horizontal") < 0f)
        {
            Navigation("left");
        }

        else if (Input.GetButtonDown("ButtonA") || Input.GetButtonDown("Submit"))
        {
            // A world counts as unlocked when its first level is unlocked.
            if (!Toolbox.Instance.Get<SaveManager>().GetLevelData(currentWorldLookAt, 0).isLocked)
            {
                Toolbox.Instance.Get<AudioManager>().Play("selectButtton2Sound", Camera.main.gameObject, "Interface", false, true);
                Arrows.SetActive(false);
                SelectWorld(currentWorldLookAt);
            }
            else
            {
                Toolbox.Instance.Get<AudioManager>().Play("disabledButton", Camera.main.gameObject, "Interface", false, true);

            }
        }


        //arrows tri
        else
        {
            Arrows.transform.GetChild(0).GetComponent<Image>().color = new Color(Arrows.transform.GetChild(0).GetComponent<Image>().color.r, Arrows.transform.GetChild(0).GetComponent<Image>().color.g, Arrows.transform.GetChild(0).GetComponent<Image>().color.b, .5f);
            Arrows.transform.GetChild(1).GetComponent<Image>().color = new Color(Arrows.transform.GetChild(1).GetComponent<Image>().color.r, Arrows.transform.GetChild(1).GetComponent<Image>().color.g, Arrows.transform.GetChild(1).GetComponent<Image>().color.b, .5f);
        }
        
    }

    void SelectWorld(int worldID)
    {
        // The true argument lets GetComponentInChildren find the controller and camera on inactive
        // objects.
        worldsObject[worldID].GetComponentInChildren<PlanetsController>(true).isControllerEnabled = true;
        worldsObject[worldID].GetComponentInChildren<PlanetsController>(true).worldId = worldID;
        worldsObject[worldID].GetComponentInChildren<CinemachineVirtualCamera>(true).gameObject.SetActive(true);
        if (HologramScreenWorld.activeSelf)
        {
            HologramScreenWorld.GetComponent<ScreenDisappear>().CloseMenuTab(false);
        }

        // Deactivating this object stops its Update, so the world's controller alone handles
        // input.
        this.gameObject.SetActive(false);
    }

    void CollectInformationsForText()
    {
        nbLevelExplored = 0;
        nbGemsCollected = 0;
        nbGems = 0;
        // Level count comes from the world's PlanetsController prefab array.
        for (int i = 0; i < worldsObject[currentWorldLookAt].GetComponentInChildren<PlanetsController>(true).LevelsPrefabs.Length; i++)
        {
            // Every gem counts toward the total, but collected ones are counted only in levels
            // that are unlocked and finished. Example: 3 levels with 2 gems each, two finished
            // holding 1 and 2 gems, give 2 explored, 3 collected, 6 total.
            nbGems += Toolbox.Instance.Get<SaveManager>().GetLevelData(currentWorldLookAt, i).gems.Length;

            if (!Toolbox.Instance.Get<SaveManager>().GetLevelData(currentWorldLookAt, i).isLocked && Toolbox.Instance.Get<SaveManager>().GetLevelData(currentWorldLookAt, i).isFinished)
            {
                nbLevelExplored += 1;
                for (int j = 0; j < Toolbox.Instance.Get<SaveManager>().GetLevelData(currentWorldLookAt, i).gems.Length; j++)
                {
                    if (Toolbox.Instance.Get<SaveManager>().GetLevelData(currentWorldLookAt, i).gems[j] > 0)
                    {
                        nbGemsCollected++;
                    }
                }
            }

        }

    }

    /// <summary>
    /// Fills screenText children: 0 title, 1 explored count, 2 gem count, 3 to 6 extra messages;
    /// highlighted counts turn cyan (0, 245/255, 1).
    /// </summary>
    void UpdateTexts()
    {
        screenText.transform.GetChild(0).gameObject.GetComponentInChildren<Text>().text = ("World - " + (currentWorldLookAt + 1));

        if (!Toolbox.Instance.Get<SaveManager>().GetLevelData(currentWorldLookAt, 0).isLocked)
        {
            screenText.transform.GetChild(1).gameObject.GetComponent<Text>().text = ("Planet explored : " + nbLevelExplored + "/" + worldsObject[currentWorldLookAt].GetComponentInChildren<PlanetsController>(true).LevelsPrefabs.Length);
            screenText.transform.GetChild(2).gameObject.SetActive(true);
            screenText.transform.GetChild(2).gameObject.GetComponent<Text>().text = ("Gems collected : " + nbGemsCollected + "/" + nbGems);
            screenText.transform.GetChild(3).gameObject.SetActive(false);

            // Every level explored turns the explored line cyan and shows child 4.
            if (nbLevelExplored == worldsObject[currentWorldLookAt].GetComponentInChildren<PlanetsController>(true).LevelsPrefabs.Length)
            {
                screenText.transform.GetChild(1).gameObject.GetComponent<Text>().color = new Color(0, (245f / 255f), 1, 1);
                screenText.transform.GetChild(4).gameObject.SetActive(true);//congratulations

                if (nbGemsCollected != nbGems)
                {
                    screenText.transform.GetChild(2).gameObject.GetComponent<Text>().color = Color.white;
                    screenText.transform.GetChild(3).gameObject.SetActive(false);

                    // Counts, among the first nbLevelExplored levels, those holding at least one
                    // gem; the local nbGemsCollected shadows the field, so the field's total is
                    // unchanged.
                    int nbPerfectlyFinished = 0;
                    for (int i = 0; i < nbLevelExplored; i++)
                    {
                        int nbGemsCollected = 0;
                        for(int j = 0; j < Toolbox.Instance.Get<SaveManager>().GetLevelData(currentWorldLookAt, i).gems.Length; j++)
                        {
                            if(Toolbox.Instance.Get<SaveManager>().GetLevelData(currentWorldLookAt, i).gems[j] > 0)
                            {
                                nbGemsCollected++;
                            }
                        }
                        if(nbGemsCollected > 0)
                        {
                            nbPerfectlyFinished++;
                        }
                    }
                    
                    
                    // Child 5 is shown only when each of those levels has at least one gem.
                    if(nbPerfectlyFinished == nbLevelExplored)
                    {
                        screenText.transform.GetChild(5).gameObject.SetActive(true);//go back to get the final gem
                        screenText.transform.GetChild(6).gameObject.SetActive(false);
                    }
                    else
                    {
                        screenText.transform.GetChild(5).gameObject.SetActive(false);
                        screenText.transform.GetChild(6).gameObject.SetActive(false);
                    }


                }
                else
                {
                    // All gems collected shows children 3 to 6.
                    screenText.transform.GetChild(2).gameObject.GetComponent<Text>().color = new Color(0, (245f / 255f), 1, 1);
                    screenText.transform.GetChild(3).gameObject.SetActive(true);//congratulations
                    screenText.transform.GetChild(4).gameObject.SetActive(true);//congratulations
                    screenText.transform.GetChild(5).gameObject.SetActive(true);//congratulations
                    screenText.transform.GetChild(6).gameObject.SetActive(true);//congratulations
                }

            }
            else
            {
                screenText.transform.GetChild(1).gameObject.GetComponent<Text>().color = Color.white;
                screenText.transform.GetChild(2).gameObject.GetComponent<Text>().color = Color.white;
                screenText.transform.GetChild(3).gameObject.SetActive(false);
                screenText.transform.GetChild(4).gameObject.SetActive(false);//congratulations
                screenText.transform.GetChild(5).gameObject.SetActive(false);//congratulations
                screenText.transform.GetChild(6).gameObject.SetActive(false);//congratulations
            }
        }
        else
        {
            // Locked worlds show only the title and this message; the gem line is hidden.
            screenText.transform.GetChild(1).gameObject.GetComponent<Text>().text = ("Locked\nYou have to explore all world 1 planets to unlock");
            screenText.transform.GetChild(1).gameObject.GetComponent<Text>().color = Color.white;
            screenText.transform.GetChild(2).gameObject.GetComponent<Text>().color = Color.white;
            screenText.transform.GetChild(2).gameObject.SetActive(false);
            screenText.transform.GetChild(3).gameObject.SetActive(false);//congratulations
            screenText.transform.GetChild(4).gameObject.SetActive(false);//congratulations
            screenText.transform.GetChild(5).gameObject.SetActive(false);//congratulations
            screenText.transform.GetChild(6).gameObject.SetActive(false);//congratulations
        }
    }
}

/*
 * Scene-level menu controller. On start it loads the click sounds and the main menu music, then
 * uses the active scene name to decide whether to play that music and which tracks to stop or
 * unload. In Update, a "ButtonB" press returns to previousSceneName when no ScreenDisappear is
 * present, or when LastObjectBack is one of them. Public handlers called from UI open overlay
 * screens, start a speedrun or a story load, erase the current save and quit. The handlers that
 * change scene reset timeScale to 1 first.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


//Charge des scenes

public class Menus : MonoBehaviour
{
    public string previousSceneName;
    public GameObject LastObjectBack;

    private void Start()
    {
        Singleton<Toolbox>.Instance.Get<AudioManager>().Load("selectButtton1Sound", "Menus/UI/selectButton1");
        Singleton<Toolbox>.Instance.Get<AudioManager>().Load("selectButtton2Sound", "Menus/UI/selectButton2");
        Singleton<Toolbox>.Instance.Get<AudioManager>().Load("MainMenuMusic", "Menus/lithium");

        // MainMenu, SaveChoiceMenu and SpeedrunRecap share the menu music, while LevelChoiceMenu
        // only stops it. Any other scene name is treated as gameplay: both menu tracks are
        // stopped, and the menu and level music are unloaded.
        if (SceneManager.GetActiveScene().name == "MainMenu")
        {
            Singleton<Toolbox>.Instance.Get<AudioManager>().Play("MainMenuMusic", Camera.main.gameObject, "Musics", true, false, false);
            Singleton<Toolbox>.Instance.Get<AudioManager>().Stop("LevelChoiceMenuMusic");
        }
        else if(SceneManager.GetActiveScene().name == "SaveChoiceMenu")
        {
            Singleton<Toolbox>.Instance.Get<AudioManager>().Stop("LevelChoiceMenuMusic");
            Singleton<Toolbox>.Instance.Get<AudioManager>().Play("MainMenuMusic", Camera.main.gameObject, "Musics", true, false, false);
        }
        else if(SceneManager.GetActiveScene().name == "SpeedrunRecap")
        {
            Singleton<Toolbox>.Instance.Get<AudioManager>().Stop("LevelChoiceMenuMusic");
            Singleton<Toolbox>.Instance.Get<AudioManager>().Play("MainMenuMusic", Camera.main.gameObject, "Musics", true, false, false);
        }
        else if (SceneManager.GetActiveScene().name == "LevelChoiceMenu")
        {
            Singleton<Toolbox>.Instance.Get<AudioManager>().Stop("MainMenuMusic");
        }
        else
        {
            Singleton<Toolbox>.Instance.Get<AudioManager>().Stop("MainMenuMusic");
            Singleton<Toolbox>.Instance.Get<AudioManager>().Stop("LevelChoiceMenuMusic");
            Singleton<Toolbox>.Instance.Get<AudioManager>().Unload("MainMenuMusic");
            Singleton<Toolbox>.Instance.Get<AudioManager>().Unload("LevelMainMusic");
        }
    }

    private void Update()
    {
        if (Input.GetButtonDown("ButtonB"))
        {
            // With no ScreenDisappear present, B goes straight back to the previous scene.
            if(FindObjectsOfType<ScreenDisappear>().Length == 0)
            {
                if(previousSceneName != null && previousSceneName != "")
                {
                   SceneManager.LoadScene(previousSceneName); 
                }
                else
                {
                    Debug.LogWarning("/!\\ Attention tu n'as pas mit de PreviousSceneName à l'objet @Menu !");
                }
            }
            else
            {
                // With screens present, B leaves only if LastObjectBack is among them. If there is
                // no match, nothing happens here.
                for(int i = 0 ; i < FindObjectsOfType<ScreenDisappear>().Length ; i++)
                {
                    if(FindObjectsOfType<ScreenDisappear>()[i].gameObject == LastObjectBack)
                    {
                        if (previousSceneName != null && previousSceneName != "")
                        {
                            SceneManager.LoadScene(previousSceneName);
                        }
                        else
                        {
                            Debug.LogWarning("/!\\ Attention tu n'as pas mit de PreviousSceneName à l'objet @Menu !");
                        }
                    }
                }
                
            }
        }
    }

    public void OpenScreen(GameObject go)
    {
        // The object is activated first because ScreenAppear only updates on an active object. go
        // must carry a ScreenAppear, and enabling it starts the move-in animation.
        go.SetActive(true);

        go.GetComponent<ScreenAppear>().enabled = true;

        Singleton<Toolbox>.Instance.Get<AudioManager>().Play("selectButtton1Sound", gameObject, "Interface", false, true, false);
    }

    public void LoadSpeedRun()
    {

        // Undoes a pause, since StartMenu sets timeScale to 0.
        Time.timeScale = 1f;

        // Makes sure a SpeedrunManager exists before FindObjectOfType looks it up. The run type is
        // left as it is.
        Singleton<Toolbox>.Instance.AddManager<SpeedrunManager>();

        FindObjectOfType<SpeedrunManager>().StartNewSpeedrun(); //Nouveau SpeedRun sans random

        // Everything is stopped before the click sound plays, so the click itself is not cut off.
        Singleton<Toolbox>.Instance.Get<AudioManager>().StopAll();
        Singleton<Toolbox>.Instance.Get<AudioManager>().Play("selectButtton2Sound", gameObject, "Interface", false, true, false);
        Singleton<Toolbox>.Instance.Get<AudioManager>().Stop("LevelMainMusic");
        Singleton<Toolbox>.Instance.Get<AudioManager>().Unload("LevelMainMusic");

        SceneManager.LoadScene("Level1");
    }

    public void LoadScene(string _name)
    {
        Time.timeScale = 1f;
        Singleton<Toolbox>.Instance.Get<AudioManager>().StopAll();
        Singleton<Toolbox>.Instance.Get<AudioManager>().Play("selectButtton2Sound", gameObject, "Interface", false, true, false);
        Singleton<Toolbox>.Instance.Get<AudioManager>().Stop("LevelMainMusic");
        Singleton<Toolbox>.Instance.Get<AudioManager>().Unload("LevelMainMusic");
        // Camera movement is re-enabled and the SaveManager flag is set before the load, so the
        // next scene sees both.
        Singleton<Toolbox>.Instance.Get<LevelCameraManager>().noCameraMovement = false;
        Singleton<Toolbox>.Instance.Get<SaveManager>().IsWorldChoiceMenu = true;
        // Story play starts here, so a speedrun opened or finished before ends.
        Singleton<Toolbox>.Instance.RemoveManager<SpeedrunManager>();
        // Goes through LoaderManager rather than SceneManager.LoadScene, unlike
        // LoadSceneWithMusic.
        Singleton<Toolbox>.Instance.Get<LoaderManager>().Load(_name);
    }

    public void LoadSceneWithMusic(string _name)
    {

        // Unlike LoadScene, no audio is stopped and SpeedrunManager is kept, so the current music
        // continues across the load.
        Singleton<Toolbox>.Instance.Get<AudioManager>().Play("selectButtton2Sound", gameObject, "Interface", false, true, false);
        Time.timeScale = 1f;
        Singleton<Toolbox>.Instance.Get<LevelCameraManager>().noCameraMovement = false;
        Singleton<Toolbox>.Instance.Get<SaveManager>().IsWorldChoiceMenu = true;

        SceneManager.LoadScene(_name);
    }

    public void EraseSaveButton()
    {
        // Erases whichever slot SaveManager.currentSave points to, then refreshes every slot
        // display.
        Singleton<Toolbox>.Instance.Get<SaveManager>().EraseSave(Singleton<Toolbox>.Instance.Get<SaveManager>().currentSave);

        foreach(GetSaveInformation _obj in FindObjectsOfType<GetSaveInformation>())
        {
            _obj.updateText();
        }
    }

    public void QuitGame()
    {
        Debug.Log("jeu quitté");
        // Application.Quit has no effect in the Unity editor, which is why the log line is useful
        // there.
        Application.Quit();
    }

    private void OnDestroy()
    {
    }
}

/*
 * In-level pause menu. While the player is alive and the level is not won, "Cancel" instantiates
 * the startMenu prefab under this object and sets timeScale to 0. While it is open, "Cancel" or
 * "ButtonB" closes it. CloseStartMenu, which UI can also call, destroys the instance and restores
 * timeScale to 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StartMenu : MonoBehaviour
{
    public GameObject startMenu;
    GameObject startMenuInstance;
    PlayerControler Player;
    LevelManager LM;

    // Start is called before the first frame update
    void Start()
    {
        Player = FindObjectOfType<PlayerControler>();
        Singleton<Toolbox>.Instance.Get<AudioManager>().Load("selectButtton1Sound", "Menus/UI/selectButton1");
        Singleton<Toolbox>.Instance.Get<AudioManager>().Load("closeScreen", "Menus/UI/closeScreen");
        LM = FindObjectOfType<LevelManager>();


    }

    // Update is called once per frame
    void Update()
    {
        // Player and LM are looked up once in Start, so both must exist in the level. After death
        // or a win, the menu can neither open nor close through input.
        if (!Player.isDead && !LM.isLevelWinned)
        {
            if (startMenuInstance != null)
            {
                if (Input.GetButtonDown("ButtonB"))
                {
                    CloseStartMenu();
                }
                if (Input.GetButtonDown("Cancel"))
                {
                    CloseStartMenu();
                }
            }
            else
            {
                if (Input.GetButtonDown("Cancel"))
                {

                    Singleton<Toolbox>.Instance.Get<AudioManager>().Play("selectButtton1Sound", gameObject, "Interface", false, true, false);


                    // The instance reference doubles as the open/closed state. Unity's == reports
                    // a destroyed object as null, so Destroy in CloseStartMenu makes the menu
                    // count as closed.
                    startMenuInstance = Instantiate(startMenu, gameObject.transform);
                    // With timeScale at 0, Update and input still run, which is what lets this
                    // script unpause.
                    Time.timeScale = 0f;
                }
            }
        }
    }



    public void CloseStartMenu()
    {
        Singleton<Toolbox>.Instance.Get<AudioManager>().Play("closeScreen", gameObject, "Interface", false, true, false);
        Destroy(startMenuInstance);
        Time.timeScale = 1f;
    }
}

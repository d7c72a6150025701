/*
 * Scrolls end credits upward at 100 units per second, or 300 while Space is held. This object
 * rises until it reaches startCreditsPos, then endText rises until it reaches endCreditsPos. Only
 * after both have stopped does any key press unlock speedrun mode in the save and load the level
 * choice menu.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EndCredits: MonoBehaviour
{
    float speed = 100;
    public GameObject endText;
    public Transform startCreditsPos;
    public Transform endCreditsPos;

    void Start()
    {

    }
    void Update()
    {
        // The speed is reset every frame, so the faster speed lasts only while Space is held.
        speed = 100;

        if (Input.GetKey(KeyCode.Space))
        {
            speed = 300;
        }

        
        if (GetComponent<RectTransform>().transform.position.y < startCreditsPos.position.y)
        {
            GetComponent<RectTransform>().transform.position += new Vector3(0, Time.deltaTime * speed, 0);
        }
        else if (endText.GetComponent<RectTransform>().transform.position.y < endCreditsPos.position.y)
        {
            endText.GetComponent<RectTransform>().transform.position += new Vector3(0, Time.deltaTime * speed, 0);
        }
        else if(Input.anyKeyDown)
        {
            Singleton<Toolbox>.Instance.Get<SaveManager>().UnlockSpeedrun();
            Singleton<Toolbox>.Instance.Get<LoaderManager>().Load("LevelChoiceMenu");

        }

    }
}

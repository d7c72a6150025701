/*
 * Plays the main menu music over an intro and moves to the MainMenu scene either on a key press
 * after five seconds, or once a fade that starts at 25 seconds has run out and this object's
 * visual effect has no live particles.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class IntroBehaviour : MonoBehaviour
{
    [SerializeField] GameObject FadingStarsGo;
    [SerializeField] GameObject ControllerFading;
    [SerializeField] GameObject ControllerText;

    /// <summary>
    /// Seconds before any held key may skip to MainMenu.
    /// </summary>
    float InputTimer = 5.0f;
    float fadeTimer = 25.0f;
    float alpha = 1;

    void Start()
    {
        Toolbox.Instance.Get<AudioManager>().Load("MainMenuMusic", "Menus/lithium");
        Toolbox.Instance.Get<AudioManager>().Play("MainMenuMusic", Camera.main.gameObject, "Musics", loop: true, positional: false);
    }

    void Update()
    {
        InputTimer -= Time.deltaTime;

        fadeTimer -= Time.deltaTime;

        if (InputTimer < 0 && Input.anyKey)
        {
            SceneManager.LoadScene("MainMenu");
        }

        if (fadeTimer < 0)
        {
            // Alpha falls 0.5 per second from 1, so the stars are clear after 2 s. The controller
            // image and text use alpha + 2, which drops below 1 after 4 s and below 0 after 6 s,
            // so the earliest exit is about 31 s in.
            alpha -= Time.deltaTime * 0.5f;
            FadingStarsGo.GetComponent<Image>().color = new Color(0, 0, 0, alpha);
            ControllerFading.GetComponent<Image>().color = new Color(1, 1, 1, alpha + 2);
            ControllerText.GetComponent<Text>().color = new Color(1, 1, 1, alpha + 2);

            // Both conditions are needed, so a live visual effect keeps the intro on screen after
            // the controller has faded.
            if (ControllerFading.GetComponent<Image>().color.a < 0 && GetComponent<UnityEngine.Experimental.VFX.VisualEffect>().aliveParticleCount <= 0)
            {
                SceneManager.LoadScene("MainMenu");
            }
        }

    }
}

/*
 * Opens and closes a door, either by sliding its visual between two marker objects or by shrinking
 * its height, with an optional countdown that closes it again. Interact and Switch only set
 * isOpen, and restart the countdown for a timed door. Update turns that flag into a 0–1 progress
 * value, applies it, and runs the timed door's countdown, fill feedback and clock sounds. Interact
 * also plays the door sound; Switch does not. Start has to run first so audioManager is set and
 * the sound keys are loaded.
 */
using UnityEngine;
using UnityEngine.UI;

public class Door : MonoBehaviour, IInteractable, ISwitchable
{
    enum ObjectType
    {
        metal,
        rock
    }

    [SerializeField]
    private float speed;
    [SerializeField]
    private float openTime;
    [SerializeField]
    private bool isTimed;
    [SerializeField]
    private Image timerFeedback;
    [SerializeField]
    private GameObject basePosition;
    [SerializeField]
    private GameObject openPosition;
    [SerializeField]
    private GameObject visual;
    [SerializeField]
    private ObjectType objectType;
    /// <summary>
    /// Desired state; the visible state follows it through timer.
    /// </summary>
    public bool isOpen;

    private AudioManager audioManager;
    /// <summary>
    /// Opening progress from 0 (closed, at basePosition) to 1 (open, at openPosition).
    /// </summary>
    private float timer;
    /// <summary>
    /// Seconds left before a timed door closes itself.
    /// </summary>
    private float timeOpened;

    [SerializeField]
    private bool scaleMode;

    public void Interact()
    {
        // The key is built from the enum name, for example "metalDoor", matching the key loaded in
        // Start.
        audioManager.Play(objectType+"Door", Camera.main.gameObject, "InGame/SecondarySFX", false, true, false);
        // A timed door is always opened with its countdown restarted, never toggled shut.
        if (isTimed)
        {
            audioManager.Stop("ClockSlow");
            audioManager.Stop("ClockFast");

            audioManager.Play("ClockBegin", Camera.main.gameObject, "InGame/MainSFX", false, false, false);
            audioManager.Play("ClockSlow", Camera.main.gameObject, "InGame/MainSFX", true, false, false);

            timeOpened = openTime;
            isOpen = true;
            timerFeedback.enabled = true;
        }
        else
        {
            isOpen = !isOpen;
        }
            
    }

    public void Switch()
    {
        if (isTimed)
        {
            timeOpened = openTime;
            isOpen = true;
            timerFeedback.enabled = true;
        }
        else
        {
            isOpen = !isOpen;
        }
    }

    private void Start()
    {
        audioManager = Singleton<Toolbox>.Instance.Get<AudioManager>();
        if (objectType == ObjectType.metal)
        {
            audioManager.Load(objectType + "Door", "LevelsSounds/Interactiv/MetalDoor");
        }
        
        if(objectType == ObjectType.rock)
        {
            audioManager.Load(objectType + "Door", "LevelsSounds/Interactiv/RockDoor");
        }

        if (isTimed)
        {
            audioManager.Load("ClockBegin", "LevelsSounds/Interactiv/Clock/Clock(begin)");
            audioManager.Load("ClockEnd", "LevelsSounds/Interactiv/Clock/Clock(end)");
            audioManager.Load("ClockSlow", "LevelsSounds/Interactiv/Clock/Clock(slow)");
            audioManager.Load("ClockFast", "LevelsSounds/Interactiv/Clock/Clock(fast)");
        }

        // The closed position is moved to where the door stands at start.
        basePosition.transform.position = this.transform.position;
    }


    private void Update()
    {
        // Lerp(-1, 1, 0 or 1) gives -1 when closed and +1 when open, so progress moves toward the
        // target at speed per second and is clamped to 0–1. With speed 2 a full swing takes 0.5 s.
        timer = Mathf.Clamp01(timer += (speed * Time.deltaTime) * Mathf.Lerp(-1f, 1f, System.Convert.ToInt32(isOpen)));

        if (scaleMode)
        {
            Vector3 tempScale = this.transform.localScale;
            // In scale mode a fully open door has a y scale of 0, and the marker positions are not
            // used.
            tempScale.y = 1 - timer;
            this.transform.localScale = tempScale;
        }
        else
        {
            visual.transform.position = Vector3.Lerp(basePosition.transform.position, openPosition.transform.position, timer);
        }
        

        if (isTimed && isOpen)
        {
            // The feedback shows the remaining fraction, for example 0.5 with 3 of 6 s left.
            timerFeedback.fillAmount = timeOpened / openTime;
            timeOpened -= Time.deltaTime;
            // On expiry the door closes, the feedback hides, and the end-of-clock and door sounds
            // play.
            if(timeOpened < 0){
                audioManager.Stop("ClockSlow");
                audioManager.Stop("ClockFast");

                isOpen = false;
                timerFeedback.enabled = false;
                audioManager.Play("ClockEnd", Camera.main.gameObject, "InGame/MainSFX", false, false, false);
                audioManager.Play(objectType + "Door", Camera.main.gameObject, "InGame/SecondarySFX", false, true, false);
            }
            // With under a third of openTime left (under 2 s of 6), the slow tick is replaced by
            // the fast one.
            if(timeOpened > 0 && timeOpened < openTime/3)
            {
                audioManager.Stop("ClockSlow");
                audioManager.Play("ClockFast", Camera.main.gameObject, "InGame/MainSFX", true, false, false);
            }
            
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        // Draws the closed and open positions as blue and red cubes at the door's scale.
        Gizmos.DrawCube(basePosition.transform.position, this.transform.localScale*0.99f);
        Gizmos.color = Color.red;
        Gizmos.DrawCube(openPosition.transform.position, this.transform.localScale * 0.99f);
    }
}

/*
 * A trigger volume that plays or stops a named sound through AudioManager. It reacts when an
 * object whose name equals gameObjectTriggerCompare's name enters, exits, or both, as triggerMode
 * sets. An ephemeral volume removes itself after its first matching event. Start loads the sound
 * and stops it.
 */
using UnityEngine;

public class TriggeredCubeMusic : MonoBehaviour
{

    #region Attributes

    [SerializeField]
    private string musicMode = "Play";
    [SerializeField]
    private string triggerMode = "Enter";

    /// <summary>
    /// Matched by name only, so any object with that name triggers it. Leaving this null disables
    /// the volume.
    /// </summary>
    [SerializeField]
    private GameObject gameObjectTriggerCompare;

    [SerializeField]
    private string musicName = "";
    [SerializeField]
    private string musicPath = "";
    [SerializeField]
    private string soundMixer = "InGame/MainSFX";
    [SerializeField]
    private bool loop = true;
    [SerializeField]
    private bool IsInterrupt = false;
    [SerializeField]
    private bool IsEphemeral = false;

    #endregion

    #region Methods

    void Start()
    {
        Singleton<Toolbox>.Instance.Get<AudioManager>().Load(musicName, musicPath);
        // Stopped right after loading, so playback only comes from a trigger.
        Singleton<Toolbox>.Instance.Get<AudioManager>().Stop(musicName);
    }

    void Update()
    {
       
    }

    void OnTriggerEnter(Collider other)
    {
        if (triggerMode == "Enter" || triggerMode == "Both")
        {
            if (gameObjectTriggerCompare != null)
            {
                if(other.name == gameObjectTriggerCompare.name)
                {
                    if (musicMode == "Play")
                    {
                        // loop and IsInterrupt are passed to Play as set in the inspector.
                        Singleton<Toolbox>.Instance.Get<AudioManager>().Play(musicName, gameObject, soundMixer, loop, IsInterrupt);
                    }
                    else if (musicMode == "Stop")
                    {
                        Singleton<Toolbox>.Instance.Get<AudioManager>().Stop(musicName);
                    }

                    // Destroys itself after the first match, so in Both mode an ephemeral volume
                    // never sees the matching exit.
                    if (IsEphemeral)
                    {
                        Destroy(gameObject);
                    }
                }
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (triggerMode == "Exit" || triggerMode == "Both")
        {
            if (gameObjectTriggerCompare != null)
            {
                if (other.name == gameObjectTriggerCompare.name)
                {
                    if (musicMode == "Play")
                    {
                        Singleton<Toolbox>.Instance.Get<AudioManager>().Play(musicName, gameObject, soundMixer, loop, IsInterrupt);
                    }
                    else if (musicMode == "Stop")
                    {
                        Singleton<Toolbox>.Instance.Get<AudioManager>().Stop(musicName);
                    }

                    // Same rule for exits: the first match ends the volume.
                    if (IsEphemeral)
                    {
                        Destroy(gameObject);
                    }
                }
            }
        }
    }

    #endregion   
}

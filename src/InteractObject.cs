/*
 * Abstract base for scene objects the player activates by standing inside the object's trigger,
 * facing it, and pressing the ButtonA axis. Update asks IsUsable, runs the subclass's Activate on
 * a press and restarts the optional cooldown. LateUpdate then adds a highlight material to linked
 * objects and places an on-screen prompt whose icon follows ControllerManager. The trigger
 * callbacks supply isTriggered and playerTransform, which IsUsable depends on. A subclass that
 * declares its own Start or Update hides these methods, so it must call base.Start and
 * base.Update, or the prompt and controller references stay unset.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class InteractObject : MonoBehaviour
{
    #region properties

    //Use a timer for next use
    [SerializeField]
    public bool useTimer;

    //Time to next use for interactObject
    [SerializeField]
    protected float useTime;

    //Time to next use for interactObject
    [SerializeField]
    protected float useTimerValue;

    //Only can use it once
    [SerializeField]
    protected bool singleActivation;

    //Offset from the object
    [SerializeField]
    protected Vector3 UI_offset;

    //Need a key to activate the object
    [SerializeField]
    protected bool interactWithObject;

    //Other object to „interact with
    [SerializeField]
    protected List<GameObject> interactableObjects = new List<GameObject>();

    //Brightenning Material when interactable
    protected Material BrighteningMat;

    [SerializeField]
    protected bool isHighLighting = true;

    //allObjectChldren
    Renderer[] allChildrens;

    Material[] tempAttachedObjectsMat = new Material[2];

    string[] propertiesInBaseClass = { "useTimer", "useTime", "useTimerValue", "UI_offset", "interactWithObject", "interactableObjects",
                "singleActivation"
    };

    //UI for interaction
    GameObject UICanvas;
    GameObject UI_button;

    bool isTriggered;

    protected Transform playerTransform;

    bool hasBeenActivated;

    bool isUsable;

    bool canBeUsed;

    ControllerManager cManager;

    Camera camera;

    #endregion properties

    #region methods

    private void OnEnable()
    {
        // Replaces the literal list with the name of every instance field reflection returns for
        // InteractObject, public or not.
        var infoFields = typeof(InteractObject).GetFields(System.Reflection.BindingFlags.Public |
       System.Reflection.BindingFlags.Instance |
       System.Reflection.BindingFlags.NonPublic);

        propertiesInBaseClass = new string[infoFields.Length];
        for (int i = 0; i < infoFields.Length; i++)
        {
            propertiesInBaseClass[i] = infoFields[i].Name;
        }

    }

    // Start is called before the first frame update
    protected void Start()
    {
        BrighteningMat = Resources.Load("BrighteningMat") as Material;

        camera = Camera.main;

        cManager = Toolbox.Instance.Get<ControllerManager>();

        // One prompt is instantiated per object; its first child is the element moved to the
        // object's screen position.
        UICanvas = Instantiate(Resources.Load("InteractObjectUI") as GameObject);
        UI_button = UICanvas.transform.GetChild(0).gameObject;

        switch (cManager.controllerType)
        {
            case ControllerManager.ControllerType.None:
                {
                    Debug.Log("Error no controller");
                    break;
                }
            case ControllerManager.ControllerType.Keyboard:
                {
                    UICanvas.GetComponentInChildren<Image>().overrideSprite = Resources.Load("E_Keyboard_Key", typeof(Sprite)) as Sprite;
                    break;
                }
            case ControllerManager.ControllerType.Joystick:
                {
                    UICanvas.GetComponentInChildren<Image>().overrideSprite = Resources.Load("A_Joystick_Button", typeof(Sprite)) as Sprite;
                    break;
                }
        }
    }

    // Update is called once per frame
    protected void Update()
    {
        IsUsable();

        if (isUsable)
        {
            if (Input.GetAxisRaw("ButtonA") == 1)
            {
                Activate();

                //reset activation timer
                if (useTimer)
                {
                    // Restarting the countdown makes IsUsable false on the following frames until
                    // it runs out.
                    useTimerValue = useTime;
                }

                hasBeenActivated = true;
            }
        }
        else
        {
            //use activation timer
            if (useTimer)
            {
                // The countdown only runs while unusable and stops once it drops just below zero,
                // which is when IsUsable accepts it again. For example, useTime 1 with 0.02 s
                // frames takes about 50 frames.
                if (useTimerValue >= 0)
                {
                    useTimerValue -= Time.deltaTime;
                }
            }
        }
        // Rechecked after Activate. On an unusable frame, each renderer of every linked object
        // gets two slots both holding its first material, which removes the highlight LateUpdate
        // put in slot 1.
        if (! IsUsable())
        {
            foreach (GameObject li in interactableObjects)
            {
                if (li != null)
                {
                    allChildrens = li.GetComponentsInChildren<Renderer>();
                    foreach (Renderer item in allChildrens)
                    {
                        tempAttachedObjectsMat[0] = item.sharedMaterials[0];
                        tempAttachedObjectsMat[1] = item.sharedMaterials[0];

                        item.sharedMaterials = tempAttachedObjectsMat;
                    }
                }
            }
        }
    }

    private void LateUpdate()
    {
        // While usable, slot 1 of each linked renderer becomes BrighteningMat and slot 0 keeps the
        // renderer's first material.
        if (IsUsable() && isHighLighting)
        {
            foreach (GameObject li in interactableObjects)
            {
                if (li != null)
                {
                    allChildrens = li.GetComponentsInChildren<Renderer>();
                    foreach (Renderer item in allChildrens)
                    {
                        tempAttachedObjectsMat[0] = item.sharedMaterials[0];
                        tempAttachedObjectsMat[1] = BrighteningMat;

                        item.sharedMaterials = tempAttachedObjectsMat;
                    }
                }
            }
        }

        UpdateUI();
    }

    //Check if player is facing the object to interact
    private bool isPlayerFacingButton()
    {
        // Only the horizontal offset counts. The player faces the object when the object lies
        // within 70° either side of the player's forward, or when it is closer than about 0.45
        // units (squared distance under 0.2).
        Vector3 objectPosition = transform.position - playerTransform.position;
        objectPosition.y = 0;
        float angle = Vector3.SignedAngle(objectPosition, playerTransform.forward, Vector3.up);

        return ((angle < 70 && angle > -70) || objectPosition.sqrMagnitude < 0.2f);
    }

    //Check all requirements to be used
    protected bool IsUsable()
    {
        isUsable = false;

        // The && keeps isPlayerFacingButton from running while the player is outside the trigger
        // and playerTransform is null.
        if (isTriggered && isPlayerFacingButton())
        {
            if (!singleActivation || !hasBeenActivated)
            {
                // Without a timer, usability comes only from SetIsUsable. canBeUsed starts false,
                // so such an object stays unusable until SetIsUsable(true) is called. With a
                // timer, canBeUsed is ignored.
                if (!useTimer)
                {
                    isUsable = canBeUsed;
                }
                else
                {
                    if (useTimerValue < 0)
                    {
                        isUsable = true;
                    }
                }
            }
        }

        return isUsable;
    }

    //Execute the main code of interactObject
    public abstract void Activate();

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            isTriggered = true;
            playerTransform = other.gameObject.transform;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            isTriggered = false;
            playerTransform = null;
        }
    }

    private void UpdateUI()
    {
        // ControllerManager clears hasChanged in its Update and this runs in LateUpdate, so the
        // icon is swapped once, in the frame the type flips.
        if (cManager.hasChanged)
        {
            switch (cManager.controllerType)
            {
                case ControllerManager.ControllerType.None:
                    {
                        Debug.Log("Error no controller");
                        break;
                    }
                case ControllerManager.ControllerType.Keyboard:
                    {
                        UICanvas.GetComponentInChildren<Image>().overrideSprite = Resources.Load("E_Keyboard_Key", typeof(Sprite)) as Sprite;
                        break;
                    }
                case ControllerManager.ControllerType.Joystick:
                    {
                        UICanvas.GetComponentInChildren<Image>().overrideSprite = Resources.Load("A_Joystick_Button", typeof(Sprite)) as Sprite;
                        break;
                    }
            }
        }

        if (isUsable)
        {
            // Uses isUsable from the IsUsable call just made in LateUpdate. The object's position
            // plus UI_offset is projected to screen space and z is dropped.
            Vector3 UI_position = camera.WorldToScreenPoint(gameObject.transform.position + UI_offset);
            UI_position.z = 0;

            UI_button.transform.position = UI_position;
            UICanvas.SetActive(true);
        }
        else
        {
            UICanvas.SetActive(false);
        }
    }

    /// <summary>
    /// Only matters when useTimer is false.
    /// </summary>
    public void SetIsUsable(bool value)
    {
        canBeUsed = value;
    }


    #endregion methods
}

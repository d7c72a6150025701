/*
 * Each frame, shows the keyboard-and-mouse prompts or the controller prompts based on
 * ControllerManager's current controller type.
 */
using UnityEngine;

public class HUD : MonoBehaviour
{
    ControllerManager cManager;

    [SerializeField]
    private GameObject InputsController;
    [SerializeField]
    private GameObject InputsMouse;

    // Start is called before the first frame update
    void Start()
    {
        // Cached once; Update depends on it being set before its first run.
        cManager = Singleton<Toolbox>.Instance.Get<ControllerManager>();
    }

    // Update is called once per frame
    void Update()
    {
        switch (cManager.controllerType)
        {
            case ControllerManager.ControllerType.None:
                // With no controller, this logs every frame and leaves both prompt sets as they
                // were.
                Debug.Log("Error no controller");
                break;
            case ControllerManager.ControllerType.Keyboard:
                InputsMouse.SetActive(true);
                InputsController.SetActive(false);
                break;
            case ControllerManager.ControllerType.Joystick:
                InputsController.SetActive(true);
                InputsMouse.SetActive(false);
                break;
            default:
                break;
        }
    }
}
